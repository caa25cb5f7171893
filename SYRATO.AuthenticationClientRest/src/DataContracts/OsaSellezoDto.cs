using System;

namespace SYRATO.AuthenticationClientRest.DataContracts
{
    /// <summary>
    /// The setters are private, so Newtonsoft.Json fills this type through the constructor. It
    /// matches the JSON properties to osaId and sellezoId by name.
    /// </summary>
    public class OsaSellezoDto
    {
        public Guid OsaId { get; private set; }
        public string SellezoId { get; private set; }

        public OsaSellezoDto(Guid osaId, string sellezoId)
        {
            OsaId = osaId;
            SellezoId = sellezoId;
        }
    }
}
