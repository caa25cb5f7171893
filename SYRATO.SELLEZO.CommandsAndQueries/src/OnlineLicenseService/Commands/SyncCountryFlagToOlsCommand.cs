/*
 * Carries a read-only list of EvsaNexDto items in a data-contract ICommand.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class SyncCountryFlagToOlsCommand : ICommand
    {
        public SyncCountryFlagToOlsCommand(IReadOnlyList<EvsaNexDto> evsaNexDtos)
        {
            EvsaNexDtos = evsaNexDtos;
        }

        /// <summary>
        /// The list interface is read-only, but the property has a public setter, so the whole list
        /// can be swapped after construction.
        /// </summary>
        [DataMember]
        public IReadOnlyList<EvsaNexDto> EvsaNexDtos { get; set; }
    }
}
