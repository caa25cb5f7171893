using System;
using SYRATO.ConnectionInfoServiceShared.DataContracts;

namespace SYRATO.SELLEZO.ServerApp_.ViewModels
{
    /// <summary>
    /// A connection as the connections page edits it.
    /// </summary>
    public class ConnectionInfoViewModel
    {
        public string Name { get; set; }
        public int ApplicationId { get; set; }
        public Kind ConnectionType { get; set; }
        public string Server { get; set; }
        public string Database { get; set; }
        public bool IsWinAuth { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string ServiceAddress { get; set; }
    }

    public class VcsCompanyDescriptionChangeViewModel : ConnectionInfoViewModel
    {
        public string Description { get; set; }
        public string PostalCode { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public Guid OsaId { get; set; }
    }
}
