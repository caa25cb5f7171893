/*
 * BCrypt-hashes the password prefix joined with the JSON text at work factor 4; the random salt
 * makes every call's key differ.
 */
namespace SYRATO.SELLEZO.SharedComponents_
{
    using BCrypt.Net;
    using SYRATO.OlsSyncClient.SharedContracts.OperationContracts;

    public class AuthKeyGenerator : IAuthKeyGenerator
    {
        public string GetAuthKey(string passwordPrefix, string json)
        {
            return BCrypt.HashPassword(passwordPrefix + json, 4);
        }
    }
}
