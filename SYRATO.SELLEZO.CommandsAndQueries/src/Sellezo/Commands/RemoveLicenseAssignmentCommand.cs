using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class RemoveLicenseAssignmentCommand : ICommand
    {
        public int ProductId { get; }

        public Guid UserId { get; }

        public RemoveLicenseAssignmentCommand(int productId, Guid userId)
        {
            ProductId = productId;
            UserId = userId;
        }
    }
}
