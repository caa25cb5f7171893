using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class AddOrUpdateFileInformationCommand : ICommand
    {
        public FileInformationDto FileInformationDto { get; }

        public AddOrUpdateFileInformationCommand(FileInformationDto fileInformationDto)
        {
            FileInformationDto = fileInformationDto;
        }
    }
}
