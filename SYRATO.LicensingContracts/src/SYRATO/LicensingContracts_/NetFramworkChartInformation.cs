using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class NetFramworkChartInformation
    {
        [DataMember(Order = 1)]
        public int Amount { get; set; }
        [DataMember(Order = 2)]
        public int LabelText { get; set; }
    }
}
