using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Job
{
	#region KDEnum JobWorkState
#pragma warning disable 1591

  /// <summary>
  /// Legt die Tätigkeit zum Fahrzeug fest.
  /// </summary>
  [
  ComVisible(true),
  Guid("2C8C07D6-BCBA-45F0-97C8-C67E7230C29D")
  ]
	public enum JobWorkState
	{
        /// <summary>
        /// NoStatement
        /// </summary>
      [Description("")]
      [DispId(1)]
      Undefined = 0,
        
        /// <summary>
        /// not in Work
        /// </summary>
      [Description("Nicht in Arbeit")]
      [DispId(2)]
      NotInWork = 10,
        
        /// <summary>
        /// In Progress
        /// </summary>
      [Description("In Arbeit")]
      [DispId(3)]
      InProgress = 20,
        
        /// <summary>
        /// Vehicle repair is completed
        /// </summary>
      [Description("Bearbeitung ist abgeschlossen")]
      [DispId(4)]
      WorkIsCompleted = 30,
        
        /// <summary>
        /// work interrupted
        /// </summary>
      [Description("Arbeit unterbrochen")]
      [DispId(5)]
      WorkInterrupted = 40,

    } 
#pragma warning restore 1591
	#endregion

}
