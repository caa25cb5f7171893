namespace SYRATO.SELLEZO.DataAccess_.Context
{
    using System;

    public class AntivirusSoftware
    {
        public AntivirusSoftware()
        {
        }

        /// <summary>
        /// Each new instance gets a fresh Guid on the client, since the mapping does not mark this
        /// key as database generated.
        /// </summary>
        public Guid AntivirusSoftwareId { get; set; } = Guid.NewGuid();
        public Guid SecurityId { get; set; }
        public string Name { get; set; }

        public virtual Security Security { get; set; }
    }
}
