namespace SYRATO.ConnectionManager.Contracts.DataContracts
{
    /// <summary>
    /// Eine konfigurierte Verbindung, wie sie zur Auswahl angeboten wird.
    /// </summary>
    public class ConfigIdentifier
    {
        /// <summary>
        /// Der Name der Verbindung (Anzeige).
        /// </summary>
        public string ConfigName { get; set; }

        /// <summary>
        /// Der Verbindungsstring der Verbindung (Wert).
        /// </summary>
        public string Identifier { get; set; }

        public override string ToString()
        {
            return ConfigName;
        }
    }
}
