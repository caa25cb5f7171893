/*
 * Pair of company id and resource id, sent in lookup lists and held on SyratoUser.
 */
namespace SYRATO.AuthenticationClientRest.DataContracts
{
    public class JpsResourceKey
    {
        public int CompanyId
        {
            get;
            set;
        }

        public int ResourceId
        {
            get;
            set;
        }
    }
}
