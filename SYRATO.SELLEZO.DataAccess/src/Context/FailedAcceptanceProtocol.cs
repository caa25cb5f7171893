using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class FailedAcceptanceProtocol
    {
        public Guid Id { get; set; } = Guid.NewGuid();
        public string TestDescription { get; set; }
    }
}
