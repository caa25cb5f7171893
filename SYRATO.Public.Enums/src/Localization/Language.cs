/*
 * Languages exposed to COM under a fixed Guid. The values 0, 1, 5 and 6 skip numbers, and no
 * member's value equals its DispId.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Localization
{
	#region KDEnum Language
  [
    ComVisible(true),
    Guid("0a1d66a2-bd84-465b-b0f2-ad13250c943b")
  ]
  public enum Language
	{
    [Description("Nicht definiert")]
    [DispId(1)]
    Undefined = 0,

    [Description("Deutsch")]
    [DispId(2)]
    German = 1,

    [Description("Französisch")]
    [DispId(3)]
    French = 5,

    [Description("Italienisch")]
    [DispId(4)]
    Italian = 6
	}

	#endregion
}
