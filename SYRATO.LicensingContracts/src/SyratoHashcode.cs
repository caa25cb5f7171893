using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.LicensingContracts_
{
    /// <summary>
    /// The products a SYRATO hashcode was requested for, and per action (Neuanlage/Update of
    /// Auftrag, Fahrzeug, Adresse) the products it names.
    /// </summary>
    [DataContract]
    public class SyratoHashcode
    {
        [DataMember(Order = 1)]
        public List<string> Products { get; set; }
        [DataMember(Order = 2)]
        public List<string> NeuanlageAuftrag { get; set; }
        [DataMember(Order = 3)]
        public List<string> NeuanlageFahrzeug { get; set; }
        [DataMember(Order = 4)]
        public List<string> NeuanlageAdresse { get; set; }
        [DataMember(Order = 5)]
        public List<string> UpdateAuftrag { get; set; }
        [DataMember(Order = 6)]
        public List<string> UpdateFahrzeug { get; set; }
        [DataMember(Order = 7)]
        public List<string> UpdateAdresse { get; set; }
    }
}
