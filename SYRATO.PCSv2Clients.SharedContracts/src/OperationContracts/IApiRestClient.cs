namespace SYRATO.PCSv2Clients.SharedContracts.OperationContracts
{
    /// <summary>
    /// Shared contract between RestClient and FilteringApiRestClient.
    /// </summary>
    public interface IApiRestClient
    {
        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <param name="requestMethod">The request method.</param>
        /// <param name="objectToSerialize">The object to serialize.</param>
        TResult SendRequest<TResult>(string requestMethod, object objectToSerialize);

        /// <summary>
        /// Sends the request.
        /// </summary>
        /// <param name="requestMethod">The request method.</param>
        /// <param name="objectToSerialize">The object to serialize.</param>
        void SendRequest(string requestMethod, object objectToSerialize);
    }
}
