using System;

namespace SYRATO.SELLEZO.DataAccess_.Context
{
    public class OsaRegistration
    {
        public Guid Osa { get; set; }
        public string Name { get; set; }
        public string Street { get; set; }
        public string Postal { get; set; }
        public string City { get; set; }
        public string Email { get; set; }
        public string TechEmail { get; set; }
        public string UpdatesEmail { get; set; }
    }
}
