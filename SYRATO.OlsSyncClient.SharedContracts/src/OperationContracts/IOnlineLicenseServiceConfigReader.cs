/*
 * Gives read-only access to a password prefix and a server address.
 */
using System;

namespace SYRATO.OlsSyncClient.SharedContracts.OperationContracts
{
    public interface IOnlineLicenseServiceConfigReader
    {
        string PasswordPrefix { get; }
        Uri ServerAddress { get; }
    }
}
