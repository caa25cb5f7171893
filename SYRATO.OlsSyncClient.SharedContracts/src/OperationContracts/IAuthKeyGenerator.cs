namespace SYRATO.OlsSyncClient.SharedContracts.OperationContracts
{
    /// <summary>
    /// Implementierungen dieses Interfaces erzeugen basierend auf Passwortprefix und JSON einen Authentifizierungsschluessel
    /// </summary>
    public interface IAuthKeyGenerator
    {
        /// <summary>
        /// Erzeugt den AuthKey
        /// </summary>
        /// <param name="passwordPrefix">PasswordPrefix</param>
        /// <param name="json">Inhalt der Anfrage als JSON</param>
        /// <returns>AuthKey</returns>
        string GetAuthKey(string passwordPrefix, string json);
    }
}
