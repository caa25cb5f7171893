using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts.TSE;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands.TSE
{
    public class AddTseDataCommand : ICommand
    {
        public TseArchiveDto TseArchiveDto { get; }

        public AddTseDataCommand(TseArchiveDto tseArchiveDto)
        {
            TseArchiveDto = tseArchiveDto;
        }
    }
}
