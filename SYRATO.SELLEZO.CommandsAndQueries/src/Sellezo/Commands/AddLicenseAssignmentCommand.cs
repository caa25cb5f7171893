using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddLicenseAssignmentCommand : ICommand
    {
        public int ProductId { get; }

        public Guid UserId { get; }

        public AddLicenseAssignmentCommand(int productId, Guid userId)
        {
            ProductId = productId;
            UserId = userId;
        }
    }
}
