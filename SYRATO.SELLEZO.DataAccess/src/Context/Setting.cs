using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class Setting
    {
        public Guid Id { get; set; }
        public string Parameter { get; set; }
    }
}
