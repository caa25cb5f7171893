/*
 * Kinds of damage with German display texts. Apart from Undefined at 0, all values are negative
 * and not contiguous, so no value can be derived from another.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
	#region KDEnum KindOfDamage
#pragma warning disable 1591

  /// <summary>
  /// Schadensart
  /// </summary>
  public enum KindOfDamage
  {
	[Description("")]
	Undefined = 0,
	[Description("Haftpflicht")]
	Liability = -285,
	[Description("Teilkasko")]
	PartInsurance = -284,
	[Description("Vollkasko")]
	ComprehensiveCoverage = -704,
	[Description("Selbstzahler")]
	DirectPayer = -1066,
	}
#pragma warning restore 1591
  #endregion

}
