/*
 * Names a release and the new date passed to ChangeReleaseDate, which answers with a product
 * release.
 */
using System;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class ReleaseDateParam : IParam
    {
        public ReleaseIdentifier ReleaseIdentifier { get; set; }
        public DateTime Date { get; set; }
    }
}
