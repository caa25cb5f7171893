/*
 * Generic envelope pairing an operation kind with its parameter; BulkImportParams uses it with T
 * as IParam.
 */
using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    public class OperationWithParam<T>
    {
        public KindOfOperation KindOfOperation { get; set; }
        public T Param { get; set; }
    }
}
