using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    /// <summary>
    /// A SELLEZO server found in the client's scope.
    /// </summary>
    [DataContract]
    public class Server
    {
    }
}
