/*
 * States of a time stamp with German display texts. NotProcessed is 0 and the default, Processed
 * is 1, and the three deleted states are negative (−2, −3, −100). The transfer pair differs only
 * in sign: 999 and −999. Declaration order does not follow value order.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
  public enum StampState
  {
    [Description("Noch nicht verarbeitet")]
    NotProcessed = 0,

    [Description("Verarbeitet")]
    Processed = 1,

    [Description("Nach der Verarbeitung geändert")]
    ChangedAfterProcessing = -1,

    [Description("Gelöscht")]
    Deleted = -3,

    [Description("Gelöscht durch Benutzer")]
    DeletedByUser = -2,

    [Description("Gelöscht durch ZE")]
    DeletedByTimeRecording = -100,

    [Description("Muss an die Zeiterfassung übertragen werden")]
    MustBeTransferredToTimeRecording = 999,

    [Description("An Zeiterfassung übertragen")]
    TransferredToTimeRecording = -999,

    [Description("JPS2 Stempelung konnte nicht übernommen werden")]
		Jps2StampCouldNotBeTakenOver = 1000
  }
}
