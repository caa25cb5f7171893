/*
 * Marks an appointment as binding or not binding. Binding has value 0, so it is the default, while
 * its DispId is 1.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SYRATO.Public.Enums.Job
{
  [
  ComVisible(true),
  Guid("25E70A84-7D32-4078-B3B5-F0F9E8C7962A")
  ]
  public enum KindOfAppointment
  {
    [Description("Verbindlich")]
    [DispId(1)]
    Binding = 0,

    [Description("Unverbindlich")]
    [DispId(2)]
    NotBinding = 1
  } 

}
