/*
 * Procurement state of a job part, exposed to COM under a fixed GUID. Values step by 10 and each
 * DispId is value / 10 + 1; for example, Ordered 20 has DispId 3.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Job
{
    [ComVisible(true)]
    [Guid("6FFB8FA7-4EF5-42E6-A0DE-AF85059E6B7E")]
    public enum JobPartState
    {
        [DispId(1)]
        [Description("")]
        Undefined = 0,

        [DispId(2)]
        [Description("Beschaffen")]
        Procure = 10,

        [DispId(3)]
        [Description("Bestellt")]
        Ordered = 20,

        [DispId(4)]
        [Description("Vollständig")]
        Completed = 30
    }
}
