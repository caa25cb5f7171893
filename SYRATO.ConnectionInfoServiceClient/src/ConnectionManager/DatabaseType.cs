namespace SYRATO.ConnectionManager.Contracts.DataContracts
{
    /// <summary>
    /// Art der Datenbank einer konfigurierten Verbindung. Der Wert ist die Anwendungs-ID, unter der der
    /// Verbindungsinformationsdienst die Verbindungen führt (z.B. 9000 = VCS-Datenbank).
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// Kein Filter: alle konfigurierten Verbindungen.
        /// </summary>
        Invalid = 0,
    }
}
