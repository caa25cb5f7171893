using System;
using System.Collections.Generic;
using SYRATO.AuthenticationClientRest.DataContracts;

namespace SYRATO.AuthenticationClientRest.OperationContracts
{
    /// <summary>
    /// Operations against the authentication service. A user can be looked up by username string,
    /// TCS Guid, integer PIN or stuart key, and each lookup returns a single SyratoUser.
    /// </summary>
    public interface IAuthentication
    {
        /// <summary>
        /// Gets an authenticated user by id. 
        /// </summary>
        SyratoUser GetUserById(string username);

        /// <summary>
        /// Gets the user by tcs user identifier.
        /// </summary>
        /// <param name="tcsUserId">The TCS user identifier.</param>
        SyratoUser GetUserByTcsUserId(Guid tcsUserId);

        /// <summary>
        /// Changes the password for the user given the old password is correct
        /// </summary>
        bool ChangePassword(string username, string oldPassword, string newPassword);

        /// <summary>
        /// Tests the password for the user.
        /// </summary>
        bool VerifyPassword(string username, string password);

        /// <summary>
        /// Takes no filter, so which languages count as active is left to the implementation.
        /// </summary>
        IEnumerable<Language> GetActiveLanguages();

        /// <summary>
        /// Gets the users
        /// </summary>
        IEnumerable<SyratoUser> GetUsers();

        /// <summary>
        /// Lists groups with no parameters. A single group is fetched by its Guid through
        /// GetGroupById.
        /// </summary>
        IEnumerable<Group> GetGroups();

        /// <summary>
        /// Gets the group by its id
        /// </summary>
        Group GetGroupById(Guid groupId);

        /// <summary>
        /// Takes no arguments, so any filtering of roles is left to the implementation.
        /// </summary>
        IEnumerable<Role> GetRoles();

        /// <summary>
        /// Gets Osa Sellezo Ids.
        /// </summary>
        OsaSellezoDto GetOsaSellezoIds();

        /// <summary>
        /// Get Jps ResourceInfo by Jps ResourceKey.
        /// </summary>
        /// <param name="jpsResourceKeys">Jps ResourceInfo Key</param>
        /// <returns>IEnumerable of JpsResourceInfo</returns>
        IEnumerable<JpsResourceInfo> GetJpsResourceInfosByJpsResourceKeys(IEnumerable<JpsResourceKey> jpsResourceKeys);

        /// <summary>
        /// Gets the user by pin.
        /// </summary>
        /// <param name="pin">The PIN.</param>
        SyratoUser GetUserByPin(int pin);

        /// <summary>
        /// Gets the user by stuart key.
        /// </summary>
        /// <param name="stuartKey">The stuart key.</param>
        SyratoUser GetUserByStuartKey(string stuartKey);

        /// <summary>
        /// Checks if the license is active
        /// </summary>
        bool HasActiveLicense(int licenseId);

        /// <summary>
        /// Get Rma ResourceInfo by Rma Resource ids.
        /// </summary>
        /// <param name="rmaResourceIds">Rma Resource id</param>
        IEnumerable<RmaResourceInfo> GetRmaResourceInfosByRmaResourceIds(IEnumerable<Guid> rmaResourceIds);
    }
}
