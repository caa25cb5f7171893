using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class FileInformation
    {
        /// <summary>
        /// Chosen by the caller, so the file store and the database share one id per file.
        /// </summary>
        public Guid Id { get; set; }
        public string FileName { get; set; }
        public string Alias { get; set; }
        public string CompanyName { get; set; }
        public int FileMajorPart { get; set; }
        public int FileMinorPart { get; set; }
        public int FileBuildPart { get; set; }
        public int FilePrivatePart { get; set; }
        public string Parameters { get; set; }
        public long Size { get; set; }
        public byte[] Sha256Hash { get; set; }
        public DateTime TimeStamp { get; set; }
        public bool IsUploadManually { get; set; }
    }
}
