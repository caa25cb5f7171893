using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class CustomerEmails
    {
        [DataMember(Order = 1)]
        public string SellezoId { get; set; }
        [DataMember(Order = 2)]
        public Guid OsaId { get; set; }
        [DataMember(Order = 3)]
        public List<Tuple<string, EmailType>> Emails { get; set; }
    }
}
