/*
 * Countries exposed to COM under a fixed Guid. The values 0, 1, 5 and 8 are not contiguous, and
 * the DispIds 1 to 4 run independently of them.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Localization
{
	#region KDEnum Country

  [
    ComVisible(true),
    Guid("42789332-dffa-43a5-bb6a-7567d41243ce")
  ]
	public enum Country
	{
    [Description("Nicht definiert")]
    [DispId(1)]
		Undefined = 0,
    [Description("Deutschland")]
    [DispId(2)]
		Germany = 1,
    [Description("Schweiz")]
    [DispId(3)]
		Switzerland = 5,
    [Description("Österreich")]
    [DispId(4)]
		Austria = 8
	}
	#endregion

}
