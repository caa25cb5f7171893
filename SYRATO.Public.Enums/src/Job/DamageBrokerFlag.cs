/*
 * Combinable bit flags that record whether a cost estimate or an invoice was transmitted and
 * through which channel a job came in. For example, CostEstimateTransmitted | InvoiceTransmitted =
 * 3.
 */
using System;
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    [Flags]
    public enum DamageBrokerFlag
    {
        /// <summary>
        /// Zero is the empty set, and HasFlag(NotSpecified) returns true for any value, so test for
        /// it with equality.
        /// </summary>
        [Description("Keine Angabe")]
        NotSpecified = 0,

        [Description("KV übertragen")]
        CostEstimateTransmitted = 1,

        [Description("RE übertragen")]
        InvoiceTransmitted = 2,

        [Description("über HUK eingesteuert")]
        HukControlled = 4,

        [Description("über EuroGarant eingesteuert")]
        EuroGarantControlled = 8,

        [Description("über InnovationGroup eingesteuert")]
        InnovationGroupControlled = 16,

        [Description("über Schadenvermittler eingesteuert")]
        DamageBrokerControlled = 32,

        [Description("über Gateway eingesteuert")]
        GatewayControlled = 64
    }
}
