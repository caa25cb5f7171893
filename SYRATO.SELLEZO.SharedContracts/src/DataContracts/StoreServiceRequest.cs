using System;
using System.Runtime.Serialization;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts
{
    /// <summary>
    /// Asks the server hub for the endpoint of a store service.
    /// </summary>
    [DataContract]
    public class StoreServiceRequest
    {
        [DataMember(Order = 1)]
        public Guid RequestId { get; set; }
        [DataMember(Order = 2)]
        public string MethodName { get; set; }
        [DataMember(Order = 3)]
        public string ServiceContractName { get; set; }
        [DataMember(Order = 4)]
        public bool UseSignalR { get; set; }
    }

    [DataContract]
    [KnownType(typeof(StoreServiceResponseError))]
    [KnownType(typeof(StoreServiceResponseOkEmpty))]
    public class StoreServiceResponse
    {
    }

    [DataContract]
    public class StoreServiceResponseError : StoreServiceResponse
    {
        [DataMember(Order = 1)]
        public string ErrorMessage { get; set; }
    }

    [DataContract]
    public class StoreServiceResponseOkEmpty : StoreServiceResponse
    {
        [DataMember(Order = 1)]
        public string Message { get; set; }
        [DataMember(Order = 2)]
        public string EndpointUrl { get; set; }
    }
}
