/*
 * Job progress stages whose gapped values rise in declaration order, from cost estimate at 30 to
 * invoiced at 100, with 0 as undefined. The gaps let a new stage sit between existing ones without
 * renumbering.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum JobProgress
    {
        [Description("")]
        Undefined = 0,

        [Description("Kostenvoranschlag erstellen")]
        CreateCostEstimate = 30,

        [Description("Rep. Freigabe einholen")]
        GetRepairApproval = 40,

        [Description("Beauftragt")]
        Instructed = 50,

        [Description("Fertig zur Abrechnung")]
        ReadyForBilling = 90,

        [Description("Fakturiert")]
        Invoiced = 100
    }
}
