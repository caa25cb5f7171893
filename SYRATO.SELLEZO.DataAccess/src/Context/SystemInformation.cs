using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class SystemInformation
    {
        public Guid SystemInfoId { get; set; }
        public DateTime Date { get; set; }
        public string SystemInfo { get; set; }
    }
}
