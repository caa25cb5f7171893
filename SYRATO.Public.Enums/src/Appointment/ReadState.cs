/*
 * Read or unread flag; NotRead is 0 and so is the default value.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Appointment
{
    public enum ReadState
    {
        [Description("nicht gelesen")]
        NotRead = 0,

        [Description("gelesen")]
        Read = 1
    }
}
