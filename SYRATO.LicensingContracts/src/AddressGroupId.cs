/*
 * Named address groups for ten releases, each with a fixed numeric id and a display text in a
 * DescriptionAttribute. The ids rise by 100, so NewRelease n is 29701 + 100·n; for example,
 * NewRelease3 is 29701 + 300 = 30001. Undefined = 0 is the value of an unset field.
 */
using System.ComponentModel;

namespace SYRATO.LicensingContracts_
{
    public enum AddressGroupId
    {
        [Description("New Release 1")]
        NewRelease1 = 29801,
        [Description("New Release 2")]
        NewRelease2 = 29901,
        [Description("New Release 3")]
        NewRelease3 = 30001,
        [Description("New Release 4")]
        NewRelease4 = 30101,
        [Description("New Release 5")]
        NewRelease5 = 30201,
        [Description("New Release 6")]
        NewRelease6 = 30301,
        [Description("New Release 7")]
        NewRelease7 = 30401,
        [Description("New Release 8")]
        NewRelease8 = 30501,
        [Description("New Release 9")]
        NewRelease9 = 30601,
        [Description("New Release 10")]
        NewRelease10 = 30701,

        Undefined = 0
    }
}
