/*
 * Holds a single CustomerEmails value in a data-contract ICommand; the constructor sets it and
 * only a getter exposes it, so it cannot be swapped after construction.
 */
using System.Runtime.Serialization;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddOrUpdateCustomerEmailsCommand : ICommand
    {
        [DataMember]
        public CustomerEmails CustomerEmails { get; }

        public AddOrUpdateCustomerEmailsCommand(CustomerEmails customerEmails)
        {
            CustomerEmails = customerEmails;
        }
    }
}
