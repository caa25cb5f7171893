/*
 * Holds several independent enums: application identifiers, intended and explicit edit actions, an
 * item state, calculation keys for labour time, lacquer material, lacquer time and other costs,
 * and link areas. Each member carries a display text in its Description attribute. Only ItemState
 * carries ComVisible and a Guid, and its DispIds are its values plus one. All non-zero calculation
 * keys are negative, and no two of them share a value, including AdditionalCostsCalculationKey.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Miscellaneous
{
	#region KDEnum ApplicationId
  
#pragma warning disable 1591
  /// <summary>
  /// welche KServices stellen einen JobService oder Event zur Verfügung
  /// </summary>
  public enum ApplicationId
  {
    /// <summary>
    /// Every identifier is a distinct multiple of 1000. The members are not declared in numeric
    /// order, so a new value must be checked against the whole list.
    /// </summary>
    [Description("Keine Angabe")]
    NotSpecified = 0,

    [Description("Vehicle Calculation System")]
    Vcs = 9000,
    
    [Description("Job Planning System 2")]
    Jps2 = 150000,
    
    [Description("Services API (KSA)")]
    Ksa = 180000,
    
    [Description("JobInformation Service (MAI)")]
    Mai = 186000,
    
    [Description("Ressource Manager")]
    Rma = 195000,
    
        /// <summary>
        /// Declared after Rma but numerically between SellezoClient (174000) and Eas (176000).
        /// </summary>
        [Description("Mobile Worker")]
    Mow = 175000,
    
    [Description("Key Manager")]
    Kmg = 201000,
    
    [Description("Innovation Group Gateway Service")]
    IgGatewayService = 209000,
    
    [Description("Cloud API (KCA)")]
    Kca = 207000,
    
    [Description("Business Services Host")]
    Bsh = 197000,
    
    [Description("Rabbit Queue")]
    RabbitMq = 196000,
    
    [Description("Software Management Center Server")]
    SellezoServer = 184000,
    
    [Description("Software Management Center Client")]
    SellezoClient = 174000,
    
    [Description("Picture Service")]
    PictureService = 202000,
    
    [Description("Erfassungsassistent (EAS)")]
    Eas = 176000
  }
#pragma warning restore 1591
	#endregion

	#region KDEnum IntendedAction
  /// <summary>
  /// Starts at 0, so the default value is Add, and an uninitialised field reads as Add.
  /// </summary>
  public enum IntendedAction
	{
    [Description("Neuanlage")]
		Add = 0,
    [Description("Ändern")]
    Edit = 1,
    [Description("Löschen")]
    Delete = 2
	}

  /// <summary>
  /// Shifts the actions of IntendedAction up by one to make room for NotSpecified at 0. Delete is 2
  /// there but 3 here, so a cast from IntendedAction turns Delete into Edit. AddFailed and
  /// EditFailed have no counterpart.
  /// </summary>
  public enum IntendedActionExplicit
  {
    [Description("Keine Angabe")]
    NotSpecified = 0,

    [Description("Neuanlage")]
    Add = 1,

    [Description("Ändern")]
    Edit = 2,

    [Description("Löschen")]
    Delete = 3,

    [Description("Neuanlage fehlgeschlagen")]
    AddFailed = 4,

    [Description("Änderung fehlgeschlagen")]
    EditFailed = 5
  }
	#endregion

	#region KDEnum ItemState
	/// <summary>
	/// beschreibt den Status eines Datensatzes
	/// </summary>
  [
    ComVisible(true),
    Guid("2F010CF8-84AE-481F-A8FE-ABF19CCEF06B")
  ]
  public enum ItemState
	{
    /// <summary>
    /// unknown State
    /// </summary>
    [Description("Nicht definiert")]
    [DispId(1)]
    Undefined = 0,
    /// <summary>
    /// The item was added, so it must be stored by call AddDataSetRecords
    /// </summary>
    [Description("Hinzugefügt")]
    [DispId(2)]
		Added = 1,
    /// <summary>
    /// the item was changed, so it must be stored by call AddDataSetRecords 
    /// </summary>
    [Description("Geändert")]
    [DispId(3)]
		Changed = 2,

    /// <summary>
    /// must be stored by call DeleteDataSetRecords
    /// </summary>
    [Description("Gelöscht")]
    [DispId(4)]
		Deleted = 3,

    /// <summary>
    /// the item was unchanged
    /// </summary>
    [Description("Unverändert")]
    [DispId(5)]
    Unchanged = 4

	}
	#endregion

	#region KDEnum LabourTimeCalculationKey
  /// <summary>
  /// Keys One to Three are −21 to −23 and Flat is −24. From Four on, key N is −(200 + N): Nine is
  /// −209.
  /// </summary>
  public enum LabourTimeCalculationKey
	{
    [Description("Nicht definiert")]
    Undefined = 0,
    [Description("Arbeitswert 1")]
    One = -21,
    [Description("Arbeitswert 2")]
    Two = -22,
    [Description("Arbeitswert 3")]
    Three = -23,
    [Description("Arbeitswert Fix")]
    Flat = -24,
    [Description("Arbeitswert 4")]
    Four = -204,
    [Description("Arbeitswert  5")]
    Five = -205,
    [Description("Arbeitswert 6")]
    Six = -206,
    [Description("Arbeitswert 7")]
    Seven = -207,
    [Description("Arbeitswert 8")]
    Eight = -208,
    [Description("Arbeitswert 9")]
    Nine = -209,
    [Description("Arbeitswert 10")]
    Ten = -210,
    [Description("Arbeitswert 11")]
    Eleven = -211,
    [Description("Arbeitswert 12")]
    Twelve = -212,
    [Description("Arbeitswert 13")]
    Thirteen = -213,
    [Description("Arbeitswert 14")]
    Fourteen = -214,
    [Description("Arbeitswert 15")]
    Fifteen = -215
	}
	#endregion

	#region KDEnum LacquerMaterialCalculationKey
  /// <summary>
  /// Only two material keys, −31 and −32; the default 0 is Undefined.
  /// </summary>
  public enum LacquerMaterialCalculationKey
	{
    [Description("Nicht definiert")]
    Undefined = 0,
    [Description("Lackmaterial 1")]
    One = -31,
    [Description("Lackmaterial 2")]
    Two = -32
	}
	#endregion

	#region KDEnum LacquerTimeCalculationKey
  /// <summary>
  /// Key One is −4 and Flat is −44. From Two on, key N is −(400 + N): Five is −405.
  /// </summary>
  public enum LacquerTimeCalculationKey
	{
    [Description("Nicht definiert")]
    Undefined = 0,
    [Description("Lackierzeit 1")]
    One = -4,
    /// <summary>
    /// Description numbers follow declaration order, not member names: Flat shows Lackierzeit 2 and
    /// Two shows Lackierzeit 3.
    /// </summary>
    [Description("Lackierzeit 2")]
    Flat = -44,
    [Description("Lackierzeit 3")]
    Two = -402,
    [Description("Lackierzeit 4")]
    Three = -403,
    [Description("Lackierzeit 5")]
    Four = -404,
    [Description("Lackierzeit 6")]
    Five = -405,
	}
	#endregion

	#region KDEnum LinkArea
	
  /// <summary>
  /// Areas a link can point to. Values are declared out of order and leave gaps, and Appointment
  /// stands apart at 999.
  /// </summary>
  public enum LinkArea
	{
    [Description("Keine Angabe")]
    NotSpecified = 0,

    [Description("Fahrzeug")]
    Vehicle = 1,
    
    [Description("Auftrag")]
    Job = 12,

    [Description("Termin")]
    Appointment = 999,

    [Description("Fahrzeugankauf")]
    VehiclePurchase = 2,

    [Description("Fahrzeugverkauf")]
    VehicleSale = 3,

    [Description("Vertrag")]
    Contract = 5,
   
    [Description("Dokument")]
    Document = 6,

    [Description("Serienbrief")]
    SerialLetter = 10,
    
    [Description("Einzelbrief")]
    SingleLetter = 11,
    
    [Description("Job (Teilvorgang)")]
    JobSubProcess = 13,
    
    [Description("Externe Dateien")]
    ExternalFiles = 15,
    
    [Description("Bestellung")]
    Order = 17,
    
    [Description("Kontakt")]
    Contact = 23,
    
    [Description("Fahrzeugzulassung")]
    VehicleRegistration = 24,
    
    [Description("Fahrzeugangebot")]
    VehicleOffer = 25,
    
    [Description("Fahrzeugbewertung")]
    VehicleValuation = 26,
    
    [Description("JPS-Projekt")]
    JpsProject = 27,
    
    [Description("Ersatzteil")]
    SparePart = 29,
    
    [Description("Dienstleistung")]
    Service = 30,
    
    [Description("Formular")]
    Form = 31,
    
    [Description("Reifenservice")]
    TireService = 33,
    
    [Description("Inventur")]
    Inventory = 34,
    
    [Description("Datenschutzerklärung")]
    DataProtection = 35,
    
    [Description("Fahrzeugschein")]
    VehicleRegistrationDocument = 36,
    
    [Description("Nutzungsvertrag")]
    ContractOfUse = 37,
  };
	#endregion

	#region KDEnum OtherCostsCalculationKey
  /// <summary>
  /// A single other-cost key at −5, next to AdditionalCostsCalculationKey.One at −6 and
  /// LacquerTimeCalculationKey.One at −4.
  /// </summary>
  public enum OtherCostsCalculationKey
	{
    [Description("Nicht definiert")]
    Undefined = 0,
    [Description("Sonstige Kosten")]
    One = -5,
	}
	#endregion

}
