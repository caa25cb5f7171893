/*
 * Ten security levels whose value matches the digit in the name and description, from Level0 = 0
 * to Level9 = 9. Level0 is the default, and numeric comparisons follow declaration order.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum SecurityLevel
    {
        [Description("Security Level 0")]
        Level0 = 0,

        [Description("Security Level 1")]
        Level1 = 1,

        [Description("Security Level 2")]
        Level2 = 2,

        [Description("Security Level 3")]
        Level3 = 3,

        [Description("Security Level 4")]
        Level4 = 4,

        [Description("Security Level 5")]
        Level5 = 5,

        [Description("Security Level 6")]
        Level6 = 6,

        [Description("Security Level 7")]
        Level7 = 7,

        [Description("Security Level 8")]
        Level8 = 8,

        [Description("Security Level 9")]
        Level9 = 9
    }
}
