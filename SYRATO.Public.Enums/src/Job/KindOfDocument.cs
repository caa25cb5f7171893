/*
 * Three document kinds valued 0 to 2. The default value 0 is the first print kind, not Document.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
    public enum KindOfDocument
    {
      [Description("AX-Ausdruck")]
      OriginalAudaNetPrint = 0,

      [Description("SD II-Ausdruck")]
      OriginalSilverDatPrint = 1,

      [Description("Dokument")]
      Document = 2
    } 
}
