/*
 * Serializable data contract pairing a server public key with a payload, both as byte arrays.
 */
using System.Runtime.Serialization;

namespace SYRATO.DHSerializer.Contracts.SharedContracts
{
    [DataContract]
    public class DHSerializerResponse<T>
    {
        [DataMember]
        public byte[] ServerPublicKey { get; set; }

        [DataMember]
        public byte[] Payload { get; set; }
    }
}
