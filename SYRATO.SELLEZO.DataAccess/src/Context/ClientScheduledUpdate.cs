using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class ClientScheduledUpdate
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string MachineName { get; set; }
        public Guid UpdateFileId { get; set; }
        public DateTime? ScheduledUpdateTime { get; set; }
    }
}
