using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class TseArchive
    {
        public Guid Id { get; set; }
        public int CompanyId { get; set; }
        public string CashTerminalSerialNumber { get; set; }
        public DateTime CreateDate { get; set; }
        public DateTime Date { get; set; }
        public byte[] TseData { get; set; }
    }
}
