/*
 * Converts any data-contract object to compact binary XML bytes and back with
 * DataContractSerializer; both calls must use the same T, because that type decides the contract
 * the reader expects.
 */
namespace SYRATO.SELLEZO.SharedComponents_
{
    using System.IO;
    using System.Runtime.Serialization;
    using System.Xml;

    public static class BinarySerializer
    {
        public static byte[] Serialize<T>(T obj)
        {
            var dcs = new DataContractSerializer(typeof(T));
            var stream = new MemoryStream();
            using (XmlDictionaryWriter writer = XmlDictionaryWriter.CreateBinaryWriter(stream))
            {
                dcs.WriteObject(writer, obj);
            }
            // Read after the using block so the writer has flushed every byte;
            // MemoryStream.ToArray still works once the stream is closed.
            return stream.ToArray();
        }

        public static T Deserialize<T>(byte[] data)
        {
            var dcs = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream(data))
            {
                // Max quotas lift the reader's size limits, so large payloads are not rejected.
                using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
                {
                    return (T)dcs.ReadObject(reader);
                }
            }
        }
    }
}
