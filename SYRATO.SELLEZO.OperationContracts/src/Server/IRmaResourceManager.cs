using System.Collections.Generic;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    public interface IRmaResourceManager
    {
        IReadOnlyList<RmaResource> GetAllResources();

        IReadOnlyList<RmaResourceData> GetRmaResourcesByPlanningGroups(IReadOnlyList<RmaResource> allResources);
    }
}
