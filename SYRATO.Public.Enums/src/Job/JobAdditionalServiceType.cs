/*
 * Kinds of additional job service with implicit values from Fetch 0 to RentCar 4; inserting a
 * member renumbers those after it.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum JobAdditionalServiceType
    {
        [Description("Holen")]
        Fetch,

        [Description("Bringen")]
        Bring,

        [Description("Fzg.-Reinigung")]
        Clean,

        [Description("Abschleppen")]
        Towing,

        [Description("Ersatzwagen")]
        RentCar
    }
}
