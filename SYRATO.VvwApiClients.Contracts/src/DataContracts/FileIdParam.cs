/*
 * Pairs a release with one file Guid for the AddFileId and RemoveFileId calls.
 */
using System;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class FileIdParam : IParam
    {
        public ReleaseIdentifier ReleaseIdentifier { get; set; }
        public Guid FileId { get; set; }
    }
}
