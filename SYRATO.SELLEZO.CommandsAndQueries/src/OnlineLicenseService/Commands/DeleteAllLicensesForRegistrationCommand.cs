/*
 * Pairs a license package Guid with LicenseChangeLogInfo in a serializable ICommand; both are
 * getter-only and set once by the constructor.
 */
using System;
using System.Runtime.Serialization;

using SYRATO.LicensingContracts_;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class DeleteAllLicensesForRegistrationCommand : ICommand
    {
        /// <summary>
        /// Takes the package id before the change-log info; no value is validated here.
        /// </summary>
        public DeleteAllLicensesForRegistrationCommand(Guid licensePackageId, LicenseChangeLogInfo licenseChangeLogInfo)
        {
            LicensePackageId = licensePackageId;
            LicenseChangeLogInfo = licenseChangeLogInfo;
        }

        [DataMember]
        public LicenseChangeLogInfo LicenseChangeLogInfo { get; }

        [DataMember]
        public Guid LicensePackageId { get; }
    }
}
