/*
 * Lists the kinds of job document, each with a German display text in its Description attribute
 * and a DispId for COM clients, which see the enum under a fixed Guid. The values are spaced
 * apart, while the DispIds run from 1 to 24 in declaration order, so a DispId never equals its
 * member's value: CostEstimate has DispId 2 but value 100.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Job
{
  [
    ComVisible(true),
    Guid("c6e6fa1e-c96e-49b8-9032-fa6503168cd5")
  ]
  public enum JobStatus
  {
    /// <summary>
    /// Value 0 makes None the result of default(JobStatus) and of any uninitialised field.
    /// </summary>
    [Description("Unbekannt")]
    [DispId(1)]
    None = 0,

    [Description("Kostenvoranschlag")]
    [DispId(2)]
    CostEstimate = 100,

    [Description("Auftragsbestätigung")]
    [DispId(3)]
    ConfirmationOrder = 150,

    [Description("Gewährleistungsantrag")]
    [DispId(4)]
    GuaranteeOrder = 175,

    [Description("Lieferschein")]
    [DispId(5)]
    ShippingOrder = 200,

    [Description("Sammelrechnung")]
    [DispId(6)]
    CollectiveBill = 300,

    [Description("Interner Auftrag")]
    [DispId(7)]
    InternalOrder = 350,

    [Description("Rechnung")]
    [DispId(8)]
    Bill = 400,

    /// <summary>
    /// Sits 10 above Bill (400), just as ExcessCancellation (610) sits 10 above Cancellation (600).
    /// </summary>
    [Description("Rechnung SB")]
    [DispId(9)]
    ExcessBill = 410,

    [Description("Gutschrift")]
    [DispId(10)]
    Credit = 500,

    [Description("Stornierung")]
    [DispId(11)]
    Cancellation = 600,

    [Description("Stornierung SB")]
    [DispId(12)]
    ExcessCancellation = 610,

    [Description("Fahrzeug Ankaufvorgang")]
    [DispId(13)]
    VehiclePurchase = 2000,

    [Description("Fahrzeug Verkaufvorgang")]
    [DispId(14)]
    VehicleSale = 2100,

    [Description("Fahrzeugangebot")]
    [DispId(15)]
    VehicleOffer = 2200,

    [Description("Bestellung")]
    [DispId(16)]
    Ordering = 3000,

    /// <summary>
    /// Each Parts member is its counterpart plus 4000: CostEstimate 100 becomes 4100, and Bill 400
    /// becomes 4400.
    /// </summary>
    [Description("Teile Kostenvoranschlag")]
    [DispId(17)]
    PartsCostEstimate = 4100,

    [Description("Teile Auftragsbestätigung")]
    [DispId(18)]
    PartsConfirmationOrder = 4150,

    [Description("Teile Lieferschein")]
    [DispId(19)]
    PartsShippingOrder = 4200,

    [Description("Teile Sammelrechnung")]
    [DispId(20)]
    PartsCollectiveBill = 4300,

    [Description("Teile Rechnung")]
    [DispId(21)]
    PartsBill = 4400,

    [Description("Teile Gutschrift")]
    [DispId(22)]
    PartsCredit = 4500,

    [Description("Teile Stornierung")]
    [DispId(23)]
    PartsCancellation = 4600,

    [Description("Fahrzeugbewertung")]
    [DispId(24)]
    VehicleEvaluation = 5000
  } 
}
