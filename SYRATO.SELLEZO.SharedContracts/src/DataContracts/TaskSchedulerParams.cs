using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    [DataContract]
    public class TaskSchedulerParams
    {
        [DataMember(Order = 1)]
        public FileInformationDto FileInfo { get; set; }
        [DataMember(Order = 2)]
        public string FilePath { get; set; }
        [DataMember(Order = 3)]
        public string User { get; set; }
        [DataMember(Order = 4)]
        public string Password { get; set; }
    }
}
