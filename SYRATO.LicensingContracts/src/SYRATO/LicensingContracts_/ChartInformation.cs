using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    [DataContract]
    public class ChartInformation
    {
        [DataMember(Order = 1)]
        public int Amount { get; set; }
        [DataMember(Order = 2)]
        public string LabelText { get; set; }
    }
}
