/*
 * Carries two strings, ChangedBy and an Action text, as serialized members of one ICommand.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddRegistrationLogCommand : ICommand
    {

        /// <summary>
        /// Argument order matters: changedBy comes first and action second, and both are plain
        /// strings.
        /// </summary>
        public AddRegistrationLogCommand(string changedBy, string action)
        {
            ChangedBy = changedBy;
            Action = action;
        }

        [DataMember]
        public string ChangedBy { get; }

        [DataMember]
        public string Action { get; }
    }
}
