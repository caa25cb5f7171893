using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class SerializableVersion
    {
        [DataMember(Order = 1)]
        public int Major { get; set; }
        [DataMember(Order = 2)]
        public int Minor { get; set; }
        [DataMember(Order = 3)]
        public int Build { get; set; }
        [DataMember(Order = 4)]
        public int Revision { get; set; }

        public SerializableVersion()
        {
        }

        public SerializableVersion(int major, int minor, int build, int revision)
        {
            Major = major;
            Minor = minor;
            Build = build;
            Revision = revision;
        }

        public Version AsSystemDotVersion()
        {
            return new Version(Major, Minor, Build, Revision);
        }
    }
}
