/*
 * Query typed to return one CustomerClientDto, keyed by an OsaSellezoMachineDto rather than the
 * OsaSellezoDto used by the sibling client queries.
 */
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries
{
    public class GetCustomerClientDetailsQuery : IQuery<CustomerClientDto>
    {
        /// <summary>
        /// Fixed after construction; null passes through unchecked.
        /// </summary>
        public OsaSellezoMachineDto OsaSellezoMachine { get; }

        public GetCustomerClientDetailsQuery(OsaSellezoMachineDto osaSellezoMachine)
        {
            OsaSellezoMachine = osaSellezoMachine;
        }
    }
}
