/*
 * Holds one CustomerLog in a data-contract ICommand; the log is assigned once in the constructor
 * and is read-only afterwards.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddCustomerLogCommand : ICommand
    {
        [DataMember]
        public CustomerLog CustomerLog { get; }

        public AddCustomerLogCommand(CustomerLog customerLog)
        {
            CustomerLog = customerLog;
        }
    }
}
