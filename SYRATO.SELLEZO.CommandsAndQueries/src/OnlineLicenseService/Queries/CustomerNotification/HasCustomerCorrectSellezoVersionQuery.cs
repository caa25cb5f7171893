/*
 * CQRS query that returns a bool for a customer number and a minimum System.Version.
 */
using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Queries.CustomerNotification
{
    public class HasCustomerCorrectSellezoVersionQuery : IQuery<bool>
    {
        public HasCustomerCorrectSellezoVersionQuery(int customerNumber, Version minVersion)
        {
            CustomerNumber = customerNumber;
            MinVersion = minVersion;
        }

        public int CustomerNumber { get; set; }
        /// <summary>
        /// The constructor does not check this value, so MinVersion may be null.
        /// </summary>
        public Version MinVersion { get; set; }
    }
}
