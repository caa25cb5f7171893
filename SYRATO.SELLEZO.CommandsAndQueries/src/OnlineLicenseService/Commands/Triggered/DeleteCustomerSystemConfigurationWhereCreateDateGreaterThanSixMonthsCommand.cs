/*
 * Parameterless command whose type alone makes up the request; it holds no fields.
 */
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.OnlineLicenseService.Commands.Triggered
{
    public class DeleteCustomerSystemConfigurationWhereCreateDateGreaterThanSixMonthsCommand : ICommand
    {
    }
}
