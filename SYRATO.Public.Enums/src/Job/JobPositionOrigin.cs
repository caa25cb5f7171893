/*
 * Where a job position came from: unknown, manual entry, one of three external calculation
 * systems, or the parts catalog, numbered 0 to 5.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum JobPositionOrigin
    {
        [Description("Unbekannt")]
        Unkown = 0,

        [Description("Manuell")]
        Manually = 1,

        [Description("Audatex")]
        Audatex = 2,

        [Description("Eurotax")]
        Eurotax = 3,

        [Description("DAT")]
        Dat = 4,

        [Description("Teilekatalog")]
        PartsCatalog = 5
    }
}
