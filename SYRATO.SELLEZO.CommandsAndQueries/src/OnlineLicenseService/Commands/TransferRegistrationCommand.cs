/*
 * Pairs OsaSellezoTransferIds with a user string in one serializable ICommand; both are
 * getter-only and set in the constructor.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class TransferRegistrationCommand : ICommand
    {
        [DataMember]
        public OsaSellezoTransferIds OsaSellezoTransferIds { get; }

        /// <summary>
        /// Plain string taken as the second constructor argument; no check is applied to it here.
        /// </summary>
        [DataMember]
        public string User { get; }

        public TransferRegistrationCommand(OsaSellezoTransferIds osaSellezoTransferIds, string user)
        {
            OsaSellezoTransferIds = osaSellezoTransferIds;
            User = user;
        }
    }
}
