/*
 * Pairs a software Guid with the new name to give it.
 */
using System;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class RenameProductParam
    {
        public Guid SoftwareId { get; set; }
        public string NewName { get; set; }
    }
}
