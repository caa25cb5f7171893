/*
 * CQRS command that pairs an OsaId Guid with a customer number. Both values are set once in the
 * constructor and exposed through get-only properties.
 */
using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Commands
{
    public class LinkOsaIdToCustomerCommand : ICommand
    {
        public LinkOsaIdToCustomerCommand(Guid osaId, int customerNumber)
        {
            OsaId = osaId;
            CustomerNumber = customerNumber;
        }

        public Guid OsaId { get; }

        public int CustomerNumber { get; }
    }
}
