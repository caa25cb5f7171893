/*
 * Input for BulkImport: a sequence of operations, each pairing a KindOfOperation tag with an
 * IParam payload.
 */
using System.Collections.Generic;
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class BulkImportParams
    {
        public IEnumerable<OperationWithParam<IParam>> OperationWithParams { get; set; }
    }
}
