using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    public class UpdateUserCommand : ICommand
    {
        public UserDto UserDto { get; }

        public UpdateUserCommand(UserDto userDto)
        {
            UserDto = userDto;
        }
    }
}
