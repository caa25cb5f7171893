/*
 * Bundles a connection string with company and address ids, read-only once built.
 */
namespace SYRATO.Vb6Foundation.DataContracts
{
    public class GetListParams
    {
        /// <summary>
        /// No argument is validated; companyId comes before addressId and both are int, so swapped
        /// arguments go unnoticed.
        /// </summary>
        public GetListParams(string vxsConnectionString, int companyId, int addressId)
        {
            VxsConnectionString = vxsConnectionString;
            CompanyId = companyId;
            AddressId = addressId;
        }

        public string VxsConnectionString { get; private set; }
        public int CompanyId { get; private set; }
        public int AddressId { get; private set; }
    }
}
