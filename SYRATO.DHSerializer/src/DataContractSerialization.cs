/*
 * Converts an object to an XML string with DataContractSerializer and reads it back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace SYRATO.DHSerializer_
{
    public static class DataContractSerialization
    {
        public static string Serialize<T>(T obj)
        {
            if (obj == null)
                throw new ArgumentNullException(nameof(obj));
            // Uses the runtime type of obj, not T, so a derived type is written with its own
            // contract; DeSerialize reads with typeof(T), which must accept that root element.
            var serializer = new DataContractSerializer(obj.GetType());
            var builder = new StringBuilder();
            using (var writer = XmlWriter.Create(builder))
            {
                serializer.WriteObject(writer, obj);
                // Flush pushes buffered XML into builder before it is read.
                writer.Flush();
                return builder.ToString();
            }
        }
        public static T DeSerialize<T>(string serialized)
        {
            if (serialized == null)
                throw new ArgumentNullException(nameof(serialized));
            var serializer = new DataContractSerializer(typeof(T));
            var obj = (T)serializer.ReadObject(XmlReader.Create(new StringReader(serialized)));
            return obj;
        }
    }
}
