using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class TaskEventRecord
    {
        public Guid Id { get; set; }
        public string MachineName { get; set; }
        public string TaskName { get; set; }
        public DateTime TimeStamp { get; set; }
        public string Xml { get; set; }
    }
}
