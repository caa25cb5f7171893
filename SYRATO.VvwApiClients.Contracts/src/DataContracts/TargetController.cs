namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    ///     Gibt an, welcher Controller des VVW mit einer Anfrage angesprochen wird.
    /// </summary>
    public enum TargetController
    {
        /// <summary>
        /// Explicit values keep Undefined at 0, the default, even though it is declared last.
        /// </summary>
        ApiAdmin = 1,
        Query = 2,
        Undefined = 0,
    }
}
