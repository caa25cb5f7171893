/*
 * Wraps a CustomerInstallReportData in a data-contract ICommand; the property is named ReportData,
 * so that is its serialized member name.
 */
using System.Runtime.Serialization;

using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands
{
    [DataContract]
    public class AddInstallReportDataCommand : ICommand
    {
        [DataMember]
        public CustomerInstallReportData ReportData { get; }

        public AddInstallReportDataCommand(CustomerInstallReportData reportData)
        {
            ReportData = reportData;
        }
    }
}
