using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// Calls of the service host into the ServerService.
    /// </summary>
    [ServiceContract]
    public interface ISvcHostToSvc
    {
        [OperationContract]
        void RefreshUseOldLicenseMethodBool();
    }
}
