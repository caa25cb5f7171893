using System;

namespace SYRATO.SELLEZO.SharedContracts_.Exceptions
{
    /// <summary>
    /// Thrown while the connection to the server is being retried.
    /// </summary>
    [Serializable]
    public class RetryingToConnectException : Exception
    {
        public RetryingToConnectException()
            : base("Verbindung zum Server wird erneut aufgebaut.")
        {
        }
    }
}
