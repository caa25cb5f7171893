/*
 * Holds a prefix and a server URI as a data contract whose members serialize in the fixed order
 * Prefix, then ServerAddress.
 */
using System;
using System.Runtime.Serialization;
using SYRATO.OlsSyncClient.SharedContracts.OperationContracts;

namespace SYRATO.OlsSyncClient.SharedContracts.DataContracts
{
    [DataContract]
    public class PcsOlsConfig
    {
        [DataMember(Order = 1)] public string Prefix { get; set; }
        [DataMember(Order = 2)] public Uri ServerAddress { get; set; }
    }
}
