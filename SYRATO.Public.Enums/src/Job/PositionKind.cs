/*
 * Kinds of calculation position, valued 1 to 9, with German display texts. No member has value 0,
 * so default(PositionKind) is an unnamed value for which Enum.IsDefined returns false and no
 * Description exists.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
	#region KDEnum PositionKind
#pragma warning disable 1591

  public enum PositionKind
	{
    [Description("Ersatzteil")]
    SparePart = 1,
   
    [Description("Arbeitswert")]
    Labor = 2,
    
    [Description("Lackierzeit")]
    Lacquer = 3,

    [Description("Lackiermaterial")]
    PaintMaterial = 4,
   
    [Description("Sonstige Kosten")]
    OtherCost = 5,

    [Description("Nebenkosten")]
    AdditionalCost = 6,
    
    [Description("Fahrzeug Ankauf")]
    VehiclePurchase = 7,
   
    [Description("Fahrzeug Verkauf")]
    VehicleSale = 8,

    [Description("System")]
    System = 9
  }
#pragma warning restore 1591
	#endregion

}
