/*
 * Defines three data-contract commands that each wrap a single value: transfer data for an
 * additional customer, or an AdditionalCustomerPerRegistrationDto to remove or to add. Each value
 * is set only by its constructor and exposed through a getter-only property.
 */
using System.Runtime.Serialization;

using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class TransferAdditionalCustomerCommand : ICommand
    {
        /// <summary>
        /// Expression-bodied constructor that stores the transfer data unchanged.
        /// </summary>
        public TransferAdditionalCustomerCommand(TransferAdditionalCustomerData transferAdditionalCustomerData) =>
            TransferAdditionalCustomerData = transferAdditionalCustomerData;

        [DataMember]
        public TransferAdditionalCustomerData TransferAdditionalCustomerData { get; }
    }

    [DataContract]
    public class RemoveAdditionalCustomerNumberCommand : ICommand
    {
        /// <summary>
        /// The same DTO type serves for removal here and for addition in
        /// AddAdditionalCustomerNumberPerRegistrationCommand; only the command type tells them
        /// apart.
        /// </summary>
        public RemoveAdditionalCustomerNumberCommand(AdditionalCustomerPerRegistrationDto additionalCustomer) => AdditionalCustomer = additionalCustomer;

        [DataMember]
        public AdditionalCustomerPerRegistrationDto AdditionalCustomer { get; }
    }

    [DataContract]
    public class AddAdditionalCustomerNumberPerRegistrationCommand : ICommand
    {
        public AddAdditionalCustomerNumberPerRegistrationCommand(
            AdditionalCustomerPerRegistrationDto selectedAdditionalCustomer) =>
            SelectedAdditionalCustomer = selectedAdditionalCustomer;

        [DataMember]
        public AdditionalCustomerPerRegistrationDto SelectedAdditionalCustomer { get; }
    }
}
