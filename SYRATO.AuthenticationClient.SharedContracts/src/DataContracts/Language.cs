/*
 * Serializable language description whose five string members are emitted in the order given by
 * Order 1 to 5.
 */
using System.Runtime.Serialization;

namespace SYRATO.AuthenticationClientShared_.DataContracts
{
    [DataContract]
    public class Language
    {
        [DataMember(Order = 1)]
        public string Shortcut { get; set; }
        [DataMember(Order = 2)]
        public string Name { get; set; }
        [DataMember(Order = 3)]
        public string NativeName { get; set; }
        /// <summary>
        /// Direction is free text, and nothing here limits the values it may take.
        /// </summary>
        [DataMember(Order = 4)]
        public string Direction { get; set; }
        [DataMember(Order = 5)]
        public string SvgIcon { get; set; }
    }
}
