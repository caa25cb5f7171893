/*
 * Declares a read-only Uri server address that implementers must provide.
 */
using System;

namespace SYRATO.PCSv2Clients.SharedContracts.OperationContracts
{
    public interface IConfigAccess
    {
        Uri ServerAddress { get; }
    }
}
