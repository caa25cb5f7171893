/*
 * Names three sort orders, by host, by contract type name and by scope.
 */
using SYRATO.SELLEZO.OperationContracts_;
using SYRATO.SELLEZO.ServerApp_.EventBroker;
using SYRATO.SELLEZO.ServerApp_.ViewModels;
using SYRATO.SELLEZO.ServerComponents_;
using SYRATO.SELLEZO.SharedContracts_;
using LazyCache;
using System.Web.Mvc;

namespace SYRATO.SELLEZO.ServerApp_.Controllers
{
    /// <summary>
    /// The values are fixed from 0 to 2, so stored numbers keep their meaning if the members are
    /// reordered.
    /// </summary>
    enum SortEnums
    {
        ByHost   = 0x00,
        ByContractTypeName = 0x01,
        ByScope = 0x02
    }

}
