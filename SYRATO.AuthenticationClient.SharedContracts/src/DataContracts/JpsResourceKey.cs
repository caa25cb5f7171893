/*
 * Composite key of two integers, CompanyId and ResourceId, that identifies one resource.
 */
namespace SYRATO.AuthenticationClientShared_.DataContracts
{
    public class JpsResourceKey
    {
        public int CompanyId { get; set; }
        public int ResourceId { get; set; }
    }
}
