/*
 * Bundles a connection string with company and user ids, read-only after construction.
 */
namespace SYRATO.Vb6Foundation.DataContracts
{
    public class GetUserListParams
    {
        /// <summary>
        /// Nothing is validated; companyId comes before userId and both are int, so swapped
        /// arguments still compile.
        /// </summary>
        public GetUserListParams(string vxsConnectionString, int companyId, int userId)
        {
            VxsConnectionString = vxsConnectionString;
            CompanyId = companyId;
            UserId = userId;
        }

        public string VxsConnectionString { get; private set; }
        public int CompanyId { get; private set; }
        public int UserId { get; private set; }
    }
}
