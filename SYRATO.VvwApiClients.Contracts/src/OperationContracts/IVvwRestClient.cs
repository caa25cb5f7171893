using SYRATO.VvwApiClients.Contracts.DataContracts;

namespace SYRATO.VvwApiClients.Contracts.OperationContracts
{
    /// <summary>
    /// Sends requests to a controller of the server at IConfigAccess.ServerAddress.
    /// </summary>
    public interface IVvwRestClient
    {
        /// <summary>
        /// Sendet eine Anfrage an die Methode <paramref name="requestMethod"/> des Controllers <paramref name="targetController"/>
        /// und gibt das deserialisierte Ergebnis zurück.
        /// Siehe <see cref="OperationContracts.IConfigAccess.ServerAddress"/>
        /// </summary>
        /// <param name="requestMethod"></param>
        /// <param name="targetController">ohne Angabe der ApiAdmin-Controller</param>
        /// <returns></returns>
        TResult SendRequest<TResult>(string requestMethod, TargetController targetController = TargetController.ApiAdmin);

        /// <summary>
        /// Sendet eine Anfrage, die einem Objekt entspricht.
        /// Das Objekt darf generisch sein.
        /// Siehe <see cref="OperationContracts.IConfigAccess.ServerAddress"/>
        /// </summary>
        /// <param name="requestMethod"></param>
        /// <param name="objectToSerialize"></param>
        /// <param name="targetController">ohne Angabe der ApiAdmin-Controller</param>
        /// <returns></returns>
        TResult SendRequest<TResult>(string requestMethod, object objectToSerialize, TargetController targetController = TargetController.ApiAdmin);

        /// <summary>
        /// Sendet einen Methodenaufruf an den im <see cref="OperationContracts.IConfigAccess.ServerAddress"/>
        /// hinterlegten Webserver mit dem body <paramref name="objectToSerialize"/>.
        /// Diese Methode benötigt keinen Rückgabewert.
        /// </summary>
        /// <param name="requestMethod"></param>
        /// <param name="objectToSerialize"></param>
        /// <param name="targetController"></param>
        void SendRequest(string requestMethod, object objectToSerialize, TargetController targetController);
    }
}
