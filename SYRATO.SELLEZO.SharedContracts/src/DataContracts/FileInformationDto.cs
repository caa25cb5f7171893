using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    /// <summary>
    /// File of the server's update store. FileVersionComputed is built from the four version parts.
    /// </summary>
    [DataContract]
    public class FileInformationDto
    {
        [DataMember(Order = 1)]
        public Guid Id { get; set; }
        [DataMember(Order = 2)]
        public string FileName { get; set; }
        [DataMember(Order = 3)]
        public string Alias { get; set; }
        [DataMember(Order = 4)]
        public string CompanyName { get; set; }
        [DataMember(Order = 5)]
        public int FileMajorPart { get; set; }
        [DataMember(Order = 6)]
        public int FileMinorPart { get; set; }
        [DataMember(Order = 7)]
        public int FileBuildPart { get; set; }
        [DataMember(Order = 8)]
        public int FilePrivatePart { get; set; }
        [DataMember(Order = 9)]
        public string Parameters { get; set; }
        [DataMember(Order = 10)]
        public long Size { get; set; }
        [DataMember(Order = 11)]
        public byte[] Sha256Hash { get; set; }
        [DataMember(Order = 12)]
        public DateTime TimeStamp { get; set; }
        [DataMember(Order = 13)]
        public bool IsUploadManually { get; set; }
        [DataMember(Order = 14)]
        public IEnumerable<string> SyratoProducts { get; set; }
        [DataMember(Order = 15)]
        public Uri DownloadLink { get; set; }
        [DataMember(Order = 16)]
        public string FileVersion { get; set; }

        public Version FileVersionComputed => new Version(FileMajorPart, FileMinorPart, FileBuildPart, FilePrivatePart);
    }
}
