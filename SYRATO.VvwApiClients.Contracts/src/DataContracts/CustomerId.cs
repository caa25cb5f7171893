using SYRATO.VvwApiClients.Contracts.OperationContracts;

namespace SYRATO.VvwApiClients.Contracts.DataContracts
{
    /// <summary>
    /// Identifies the requesting customer system.
    /// </summary>
    public class CustomerId
    {
        /// <summary>
        /// Eindeutige Id des Kunden, der diese Anfrage startet. z.B. 12345
        /// </summary>
        public string OsaId { get; set; }

        /// <summary>
        /// OPTIONAL: Notwendig, wenn das Produkt kundenspezifisch ist.
        /// </summary>
        public string SellezoId { get; set; }
    }
}
