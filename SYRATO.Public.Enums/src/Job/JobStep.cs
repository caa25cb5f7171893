/*
 * Lists the processing steps of a job with German display texts. Values rise from 0 to 100 in
 * declaration order and leave numbers unused, such as 51 to 89.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
	#region KDEnum JobStep
#pragma warning disable 1591

	public enum JobStep
	{
		/// <summary>
		/// NotSpecified is the default value 0.
		/// </summary>
		[Description("Keine Angabe")]
		NotSpecified = 0,
		[Description("Kostenvoranschlag erstellen")]
		CreateCostEstimate = 30,
		[Description("Rep. Freigabe einholen")]
		RepairReleaseObtain = 40,
		[Description("Kostenvoranschlag inaktiv")]
		CostEstimateInactive = 45,
		[Description("Auftragsbestätigung inaktiv")]
		ConfirmationOrderInactive = 46,
		[Description("Beauftragt")]
		Commission = 50,
		[Description("Fertig zur Abrechnung")]
		ReadyForBilling = 90,
		[Description("Nachkalkulation erledigt")]
		RecalculationDone = 95,
		[Description("Fakturiert")]
		Invoiced = 100
	}
#pragma warning restore 1591
	#endregion
}
