using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class RemoveAllLicenseAssignmentsCommand : ICommand
    {
        public Guid UserId { get; }

        public RemoveAllLicenseAssignmentsCommand(Guid userId)
        {
            UserId = userId;
        }
    }
}
