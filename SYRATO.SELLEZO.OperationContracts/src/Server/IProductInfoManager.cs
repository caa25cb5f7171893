using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public interface IProductInfoManager
    {
        IReadOnlyList<SyratoProductInfo> GetSyratoProducts();

        IReadOnlyList<SyratoProductId2VvwIdMapping> GetSyratoProductsId2VvwIdMapping();

        IReadOnlyList<SyratoProductInfo> GetSyratoProductsProvidedByLicense();
    }
}
