/*
 * Supplies the server base URI that the REST client sends its requests against.
 */
using System;

namespace SYRATO.VvwApiClients.Contracts.OperationContracts
{
    public interface IConfigAccess
    {
        Uri ServerAddress { get; }
    }
}
