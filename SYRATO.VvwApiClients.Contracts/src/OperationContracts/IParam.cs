namespace SYRATO.VvwApiClients.Contracts.OperationContracts
{
    /// <summary>
    /// Marks a class as the parameter of a VVW operation (see <see cref="DataContracts.OperationWithParam{T}"/>).
    /// </summary>
    public interface IParam
    {
    }
}
