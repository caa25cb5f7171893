/*
 * Names 22 wage types with contiguous values 0 to 21. LaborN has value N−1, PaintN has value 14+N,
 * and the two fixed types close the range at 20 and 21.
 */
namespace SYRATO.Public.Enums.Job
{
	#region KDEnum JobWageType
#pragma warning disable 1591

	public enum JobWageType
	{
	  Labor1 = 0
    , Labor2 = 1
    , Labor3 = 2
	, Labor4 = 3
	, Labor5 = 4
	, Labor6 = 5
	, Labor7 = 6
	, Labor8 = 7
	, Labor9 = 8
	, Labor10 = 9
	, Labor11 = 10
	, Labor12 = 11
	, Labor13 = 12
    , Labor14 = 13
    , Labor15 = 14
    , Paint1 = 15
	, Paint2 = 16
	, Paint3 = 17
	, Paint4 = 18
	, Paint5 = 19
	, LaborFix = 20
	, PaintFix = 21
	}
#pragma warning restore 1591
	#endregion

}
