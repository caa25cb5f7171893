/*
 * Defines two enums over the same job events. TransmittedData is a bit set of the events reported,
 * and TypeOfHistoryDate names one kind of dated entry per value. Both carry German display texts
 * in Description attributes. Members with the same name have different numbers in the two enums,
 * so values must be mapped by name, not cast.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
	#region KDEnum TransmittedData
	
    /// <summary>
    /// Every member except NotSpecified is a distinct bit from 1 to 32768, so CustomerReached |
    /// VehicleArrival is 1 + 16 = 17. A combined value like this has no Description of its own.
    /// </summary>
    [System.Flags]
	public enum TransmittedData
	{
    [Description("Keine Angabe")]
		NotSpecified = 0,
    [Description("Kunde erreicht")]
		CustomerReached = 1,
    [Description("Besichtigungstermin")]
		ViewingAppointment = 2,
    [Description("Gutachter bestellt")]
		ExpertAppointed = 4,
    [Description("Reparatur Freigabe")]
		PermissionToRepair = 8,
    [Description("Fahrzeug Eingang")]
		VehicleArrival = 16,
    [Description("Fahrzeug Ausgang")]
		VehicleDelivery = 32,
    [Description("Voraussichtliches Reparaturende")]
		PlannedRepairEnd = 64,
    [Description("Mietwagen Ausgabe")]
		RentalCarExit = 128,
    [Description("Mietwagen Rücknahme")]
		RentalCarEntrance = 256,
    [Description("Reparaturbeginn")]
		StartOfWork = 512,
    [Description("Reparaturende")]
		CompletionOfWork = 1024,
    [Description("Teile bestellt")]
		OrderAppointed = 2048,
    [Description("Teilebestellung vollständig erhalten")]
		OrderDelivered = 4096,
    /// <summary>
    /// ExpertAppointed and TransmissionCompleted have no counterpart in TypeOfHistoryDate.
    /// </summary>
    [Description("Übertragung abgeschlossen")]
		TransmissionCompleted = 8192,
    [Description("Voraussichtlicher Fahrzeug Eingang")]
		PlannedVehicleArrival = 16384,
    [Description("Voraussichtlicher Fahrzeug Ausgang")]
		PlannedVehicleDelivery = 32768
	}
	#endregion

	#region KDEnum TypeOfHistoryDate

  /// <summary>
  /// Plain sequential values 0 to 16, not bits. Casting TransmittedData.VehicleArrival (16) to this
  /// type yields RecalculationDone, not VehicleArrival (5).
  /// </summary>
  public enum TypeOfHistoryDate
	{
    [Description("Nicht gesetzt")]
		Undefined = 0,
    [Description("Kunde erreicht")]
		CustomerReached = 1,
    [Description("Besichtigungstermin")]
		ViewingAppointment = 2,
    [Description("Voraussichtlicher Reparaturstart")]
		PlannedStartOfWork = 3,
    [Description("Reparatur Freigabe")]
		PermissionToRepair = 4,
    [Description("Fahrzeug Eingang real")]
		VehicleArrival = 5,
    [Description("Fahrzeug Ausgang real")]
		VehicleDelivery = 6,
    [Description("Voraussichtliches Reparaturende")]
		PlannedEndOfWork = 7,
    [Description("Mietwagen Ausgabe")]
		RentalCarExit = 8,
    [Description("Mietwagen Rücknahme")]
		RentalCarEntrance = 9,
    [Description("Reparaturbeginn")]
		StartOfWork = 10,
    [Description("Reparaturende")]
		CompletionOfWork = 11,
    [Description("Teile bestellt")]
		OrderAppointed = 12,
    [Description("Teilebestellung vollständig erhalten")]
		OrderDelivered = 13,
    [Description("Voraussichtlicher Fahrzeug Eingang")]
		PlannedVehicleArrival = 14,
    [Description("Voraussichtlicher Fahrzeug Ausgang")]
		PlannedVehicleDelivery = 15,
    [Description("Nachkalkulation erledigt")]
    RecalculationDone = 16
	}
	#endregion

}
