/*
 * Query whose result type is bool, carrying one EvsaNexDto that the constructor stores unchecked
 * and exposes read-only.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class CheckIsCustomerRegisteredOrAdditionalCustomerQuery : IQuery<bool>
    {
        public EvsaNexDto SelectedEvsaNex { get; }

        public CheckIsCustomerRegisteredOrAdditionalCustomerQuery(EvsaNexDto selectedEvsaNex)
        {
            SelectedEvsaNex = selectedEvsaNex;
        }
    }
}
