using System;
using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public interface ISetupProvider
    {
        IReadOnlyList<SyratoProductInfoWithVersion> GetAvailableUpdateForActiveClients();

        IReadOnlyList<ProductSetupInformation> GetOffers(bool allSetups);

        void Download(Guid setupId);
    }
}
