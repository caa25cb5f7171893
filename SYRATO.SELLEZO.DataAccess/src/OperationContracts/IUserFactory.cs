/*
 * Contract that turns a User entity into a UserDto.
 */
using SYRATO.SELLEZO.DataAccess_.Context;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.DataAccess_.OperationContracts
{
    public interface IUserFactory
    {
        UserDto CreateUser(User user);
    }
}
