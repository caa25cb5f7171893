using System;
using SYRATO.SELLEZO.OperationContracts_.CQRS;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.CommandsAndQueries_.Sellezo.Commands
{
    /// <summary>
    /// Adds a user and returns its id. With CustomHash set, that hash is stored instead of hashing UserDto.Password.
    /// </summary>
    public class AddUserCommand : ICommandWithReturnValue<Guid>
    {
        public UserDto UserDto { get; }

        public string CustomHash { get; set; }

        public AddUserCommand(UserDto userDto)
        {
            UserDto = userDto;
        }
    }
}
