using System;

namespace SYRATO.Public.Enums.Job
{
  #region KDEnum ProcessingInstructionSparePart

  /// <summary>
  /// The flags skip 0x2, which only the labour and lacquer variants define; combining LinkToRecord
  /// with LinkToAndTakeAllFromRecord gives 0x5.
  /// </summary>
  [Flags]
  public enum ProcessingInstructionSparePart
  {
    /// <summary>
    /// Zero means no flag is set; with Flags, HasFlag(NoProcessing) is always true, so test it by
    /// equality.
    /// </summary>
    NoProcessing = 0,

    /// <summary>
    /// Verknüpfung zum Datensatz
    /// </summary>
    LinkToRecord = 0x1,

    /// <summary>
    /// Verknüpfung zum Datensatz <i>und</i> alle Felder übernehmen
    /// </summary>
    LinkToAndTakeAllFromRecord = 0x4
  }

  #endregion
  
  #region KDEnum ProcessingInstructionAdditionalPart

  [Flags]
  public enum ProcessingInstructionAdditionalPart
  {
    NoProcessing = 0,

    /// <summary>
    /// Verknüpfung zum Datensatz
    /// </summary>
    LinkToRecord = 0x1,

    /// <summary>
    /// Verknüpfung zum Datensatz <i>und</i> alle Felder übernehmen
    /// </summary>
    LinkToAndTakeAllFromRecord = 0x4
  }

  #endregion
  
  #region KDEnum ProcessingInstructionAdditionalServcie

  [Flags]
  public enum ProcessingInstructionAdditionalServcie
  {
    NoProcessing = 0,

    /// <summary>
    /// Verknüpfung zum Datensatz
    /// </summary>
    LinkToRecord = 0x1,

    /// <summary>
    /// Verknüpfung zum Datensatz <i>und</i> alle Felder übernehmen
    /// </summary>
    LinkToAndTakeAllFromRecord = 0x4
  }

  #endregion
  
  #region KDEnum ProcessingInstructionLabourTime

  /// <summary>
  /// Adds 0x2 for taking over the time calculation, sitting between plain linking and taking over
  /// all fields.
  /// </summary>
  [Flags]
  public enum ProcessingInstructionLabourTime
  {
    NoProcessing = 0,

    /// <summary>
    /// Verknüpfung zum Datensatz
    /// </summary>
    LinkToRecord = 0x1,

    /// <summary>
    /// Verknüpfung zum Datensatz <i>und</i> Arbeitswertdaten übernehmen
    /// </summary>
    LinkToAndTakeTimeCalculationFromRecord = 0x2,

    /// <summary>
    /// Verknüpfung zum Datensatz <i>und</i> alle Felder übernehmen
    /// </summary>
    LinkToAndTakeAllFromRecord = 0x4
  }

  #endregion

  #region KDEnum ProcessingInstructionLacquer

  [Flags]
	public enum ProcessingInstructionLacquer
	{
    NoProcessing = 0,

    /// <summary>
    /// Verknüpfung zum Datensatz
    /// </summary>
    LinkToRecord = 0x1,

    /// <summary>
    /// Verknüpfung zum Datensatz <i>und</i> Lackierzeitdaten übernehmen
    /// </summary>
    LinkToAndTakeTimeCalculationFromRecord = 0x2,

    /// <summary>
    /// Verknüpfung zum Datensatz <i>und</i> alle Felder übernehmen
    /// </summary>
    LinkToAndTakeAllFromRecord = 0x4
  }
  #endregion

}
