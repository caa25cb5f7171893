/*
 * Additional-cost calculation keys: Undefined is the default 0, and One carries the negative key
 * −6.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Miscellaneous
{
#pragma warning disable 1591
	public enum AdditionalCostsCalculationKey
	{
    [Description("Nicht definiert")]
    Undefined = 0,
    [Description("Nebenkosten")]
    One = -6,
  }
#pragma warning restore 1591
}
