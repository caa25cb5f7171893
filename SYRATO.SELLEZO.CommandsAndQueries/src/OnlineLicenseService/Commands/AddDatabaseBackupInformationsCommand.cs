/*
 * Wraps a CustomerSqlMaintenanceInformation value in a data-contract ICommand; the class name
 * speaks of backups, but the payload type holds SQL maintenance information.
 */
using System.Runtime.Serialization;

using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddDatabaseBackupInformationsCommand : ICommand
    {
        [DataMember]
        public CustomerSqlMaintenanceInformation CustomerSqlMaintenanceInformation { get; }

        /// <summary>
        /// Stores the argument as given; the getter-only property cannot be reassigned later.
        /// </summary>
        public AddDatabaseBackupInformationsCommand(CustomerSqlMaintenanceInformation customerSqlMaintenanceInformation)
        {
            CustomerSqlMaintenanceInformation = customerSqlMaintenanceInformation;
        }
    }
}
