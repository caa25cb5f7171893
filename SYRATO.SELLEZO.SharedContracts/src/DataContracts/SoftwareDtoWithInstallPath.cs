using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    /// <summary>
    /// Equal when all five values are equal, so Union and HashSet drop repeated registry entries.
    /// </summary>
    [DataContract]
    public class SoftwareDtoWithInstallPath : SoftwareDto
    {
        [DataMember(Order = 5)]
        public string InstallLocation { get; set; }

        public override bool Equals(object obj)
        {
            return obj is SoftwareDtoWithInstallPath other
                   && Name == other.Name && Version == other.Version && Publisher == other.Publisher
                   && InstallationDate == other.InstallationDate && InstallLocation == other.InstallLocation;
        }

        public override int GetHashCode()
        {
            return (Name, Version, Publisher, InstallationDate, InstallLocation).GetHashCode();
        }
    }
}
