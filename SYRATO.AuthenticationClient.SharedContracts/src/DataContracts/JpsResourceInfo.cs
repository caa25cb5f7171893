/*
 * Lookup result holding a CompanyId and ResourceId pair together with the FullName.
 */
namespace SYRATO.AuthenticationClientShared_.DataContracts
{
    public class JpsResourceInfo
    {
        public int CompanyId { get; set; }
        public int ResourceId { get; set; }
        public string FullName { get; set; }
    }
}
