using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Job
{
	#region KDEnum JobVehicleState
#pragma warning disable 1591
	
		/// <summary>
		/// legt das aktuelle Fahrzeugstatus fest.
		/// </summary>
	[
  ComVisible(true),
  Guid("DDFB0BBF-EA02-41DF-9715-E08D612DDB28")
  ]
    public enum JobVehicleState
	{
        /// <summary>
        /// NoStatement
        /// </summary>
      [Description("")]
      [DispId(1)]
      Undefined = 0,
        
        /// <summary>
        /// viewing Agreed
        /// </summary>
      [Description("Besichtigung vereinbart")]
      [DispId(2)]
      ViewingAgreed = 5,
	/// <summary>
	/// Appointment Agreed
	/// </summary>
      [Description("Termin vereinbart")]
      [DispId(3)]
      AppointmentAgreed = 10,

        /// <summary>
        /// Appointment agreed after preliminary work
        /// </summary>
      [Description("Termin vereinbart nach Vorarbeiten")]
      [DispId(4)]
	  AppointmentAgreedAfterPreliminaryWork = 20,
        
      /// <summary>
      /// This member alone lacks a summary; the description text gives its meaning.
      /// </summary>
      [Description("Auf Abruf")]
      [DispId(5)]
	  OnCall = 30,
        
        /// <summary>
        /// Vehicle in House
        /// </summary>
      [Description("Fahrzeug im Haus")]
      [DispId(6)]
	  VehicleInHouse = 40,
        
        /// <summary>
        /// Vehicle ready for pick up
        /// </summary>
      [Description("Fahrzeug fertig zur Abholung")]
      [DispId(7)]
	  VehicleReadyForPickUp = 50,
        
      /// <summary>
      /// Vehicle picked up
      /// </summary>
      [Description("Fahrzeug abgeholt")]
      [DispId(8)]
	  VehiclePickedUp=60,

      /// <summary>
      /// Teileauftrag (ohne reales Fahrzeug)
      /// </summary>
      [Description("Teileauftrag (ohne reales Fahrzeug)")]
      [DispId(9)]
      PartJobNoRealVehicle = 70,
    } 
#pragma warning restore 1591
	#endregion

}
