/*
 * Command message carrying a sequence of TseArchiveProtocolDto items, fixed at construction
 * through a get-only property.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;
using System.Collections.Generic;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands.Tse
{
    public class AddTseArchiveProtocolCommand : ICommand
    {
        /// <summary>
        /// Stored as the reference passed in, not copied into a list, so a lazy sequence is
        /// evaluated again each time it is enumerated.
        /// </summary>
        public IEnumerable<TseArchiveProtocolDto> TseArchiveProtocols { get; }

        public AddTseArchiveProtocolCommand(IEnumerable<TseArchiveProtocolDto> tseArchiveProtocols)
        {
            TseArchiveProtocols = tseArchiveProtocols;
        }
    }
}
