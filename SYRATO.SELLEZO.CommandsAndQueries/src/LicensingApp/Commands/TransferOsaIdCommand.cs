/*
 * CQRS command that names an old OsaId, a new OsaId and a customer number, all held in get-only
 * properties.
 */
using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.LicensingApp.Commands
{
    public class TransferOsaIdCommand : ICommand
    {
        /// <summary>
        /// Both Guids share a type, so swapping oldOsaId and newOsaId still compiles. Callers must
        /// pass the old one first.
        /// </summary>
        public TransferOsaIdCommand(Guid oldOsaId, Guid newOsaId, int customerNumber)
        {
            OldOsaId = oldOsaId;
            NewOsaId = newOsaId;
            CustomerNumber = customerNumber;
        }

        public Guid OldOsaId { get; }

        public Guid NewOsaId { get; }

        public int CustomerNumber { get; }
    }
}
