using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE
{
    [DataContract]
    public class TseProtocolEntryInfoForExport : TseProtocolEntryInfo
    {
        [DataMember(Order = 1)]
        public byte[] TseData { get; set; }
    }
}
