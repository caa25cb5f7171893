/*
 * Refers to a file solely through its Guid FileId.
 */
using System;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class File
    {
        public Guid FileId { get; set; }
    }
}
