using System;
using System.Collections.Generic;
using System.ServiceModel;
using SYRATO.SELLEZO.SharedContracts_.DataContracts;

namespace SYRATO.SELLEZO.OperationContracts_.Server
{
    /// <summary>
    /// User, role and permission administration of the ServerService.
    /// </summary>
    [ServiceContract]
    public interface IUserAdministration
    {
        [OperationContract]
        Guid AddUser(UserDto user);

        [OperationContract]
        void AddUserWithCustomHash(UserDto user, string customHash);

        [OperationContract]
        void UpdateUser(UserDto user);

        [OperationContract]
        void UpdateUserPassword(Guid id, string password);

        [OperationContract]
        IEnumerable<RoleDto> GetRoles();

        [OperationContract]
        IEnumerable<RoleDto> GetUserRoles(Guid userId);

        [OperationContract]
        IEnumerable<UserDto> GetRoleUsers(Guid roleId);

        [OperationContract]
        IEnumerable<RoleDto> GetAddableRoles(Guid userId);

        [OperationContract]
        IEnumerable<UserDto> GetAddableUsers(Guid roleId);

        [OperationContract]
        void AddRole(string name);

        [OperationContract]
        void DeleteRole(Guid roleId);

        [OperationContract]
        void AddUserRoles(Guid userId, IEnumerable<RoleDto> roles);

        [OperationContract]
        void AddRoleUsers(RoleDto role, IEnumerable<Guid> userIds);

        [OperationContract]
        void RemoveUserRole(Guid userId, RoleDto role);

        [OperationContract]
        IEnumerable<ApplicationDto> GetApplications();

        [OperationContract]
        IEnumerable<RolePermissionDto> GetRolePermissions(RoleDto role, ApplicationDto application);

        [OperationContract]
        void UpdateRolePermissions(RoleDto role, ApplicationDto application, IEnumerable<RolePermissionDto> rolePermissions);

        [OperationContract]
        IEnumerable<PermissionDto> GetEffectiveUserPermissions(Guid userId);

        [OperationContract]
        UserDto GetUser(Guid userId);

        [OperationContract]
        void RemoveUser(Guid userId);

        [OperationContract]
        void RemoveAllUsers();

        [OperationContract]
        IEnumerable<UserDto> GetUsers();
    }
}
