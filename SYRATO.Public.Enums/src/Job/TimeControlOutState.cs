/*
 * Processing states toward a time system. The values 0, 1 and −1 match StampState's NotProcessed,
 * Processed and ChangedAfterProcessing, while the sync and refresh requests take −2 to −4.
 */
using System.ComponentModel;

namespace SYRATO.Public.Enums.Job
{
  public enum TimeControlOutState
	{
    [Description("Von TimeSystem noch nicht verarbeitet")]
    NotProcessedByTimeControl = 0,

    [Description("Von TimeSystem verarbeitet")]
    ProcessedByTimeControl = 1,

    [Description("Nach TimeSystem Verarbeitung nochmals geändert")]
    ChangedAfterProcessedByTimeControl = -1,

    [Description("Alle Daten zum Auftrag erneut synchronisieren")]
    SyncAllDataForJob = -2,

    [Description("Neue Daten zum Auftrag sofort synchronisieren")]
    SyncNewDataForJobImmediately = -3,

    [Description("Projektzuordnung aktualisieren")]
    RefreshProjectAssign = -4
  }
}
