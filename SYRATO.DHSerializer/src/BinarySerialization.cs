/*
 * Converts a serializable object to a byte array with BinaryFormatter and back, each call working
 * on its own MemoryStream. Serialize and DeSerialize form a pair: bytes written by one are read by
 * the other. The cast in DeSerialize only succeeds if the stored object is a T.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;


namespace SYRATO.DHSerializer_
{
    /// <summary>
    /// Klasse stellt statische Binär(De)serializierungsmethoden zur Verfügung.
    /// </summary>
    internal static class BinarySerialization
    {
        /// <summary>
        /// Serialisiert ein Objekt vom Typ T in ein Byte-Array.
        /// </summary>
        /// <typeparam name="T">Typ des Objektes, welches serialisiert werden soll</typeparam>
        /// <param name="obj">Serialisierbares Objekt, welches serialisiert wird</param>
        /// <returns>Das serialisierte Byte-Array des Objektes vom Typ T</returns>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="System.Runtime.Serialization.Formatters.Binary.BinaryFormatter.Serialize" />
        /// <exception cref="MemoryStream.Write" />
        /// <exception cref="MemoryStream.Seek" />
        internal static byte[] Serialize<T>(T obj)
        {
            // Null is rejected before the formatter runs; for a value-type T this check is always
            // false.
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            using (var memoryStream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(memoryStream, obj);
                // ToArray copies everything written, whatever the current position is, so no
                // rewind is needed here.
                var serialized = memoryStream.ToArray();
                return serialized;
            }
        }
        /// <summary>
        /// Deserialisiert ein gegebenes Byte-Array in ein Objekt von Typ T.
        /// </summary>
        /// <typeparam name="T">Typ des Objektes, welches deserialisiert werden soll</typeparam>
        /// <param name="serialized">Byte-Array kodiertes Objekt vom Typ T</param>
        /// <returns>Das durch das serialisiertes Byte-Array bestimmte Objekt vom Typ T</returns>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="System.Runtime.Serialization.Formatters.Binary.BinaryFormatter.Deserialize" />
        /// <exception cref="MemoryStream.Write" />
        /// <exception cref="MemoryStream.Seek" />
        internal static T DeSerialize<T>(byte[] serialized)
        {
            if (serialized == null)
                throw new ArgumentNullException(nameof(serialized));
            using (var memoryStream = new MemoryStream())
            {
                // Writing the bytes leaves the stream position at the end.
                memoryStream.Write(serialized, 0, serialized.Length);
                // Seek rewinds to 0 so that Deserialize reads from the first byte; without it the
                // formatter would start at the end and find no data.
                memoryStream.Seek(0, SeekOrigin.Begin);
                var obj = new BinaryFormatter().Deserialize(memoryStream);
                // A stored object that is not a T throws InvalidCastException here, and
                // ExecuteServiceMethod does not catch that type.
                return (T)obj;
            }
        }
    }
}
