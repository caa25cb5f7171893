using System;
using System.Runtime.Serialization;
using SYRATO.DHSerializer_;
using Xunit;

namespace Foundation.Tests
{
    [DataContract]
    public class Lizenz
    {
        [DataMember] public string Produkt { get; set; }
        [DataMember] public int Anzahl { get; set; }
    }

    public class DHSerializerTests
    {
        [Fact]
        public void DataContractSerialization_RoundTrip()
        {
            var xml = DataContractSerialization.Serialize(new Lizenz { Produkt = "VCS", Anzahl = 3 });
            Assert.Contains("<Produkt>VCS</Produkt>", xml);
            var back = DataContractSerialization.DeSerialize<Lizenz>(xml);
            Assert.Equal(("VCS", 3), (back.Produkt, back.Anzahl));
            Assert.Throws<ArgumentNullException>(() => DataContractSerialization.DeSerialize<Lizenz>(null));
        }
    }
}
