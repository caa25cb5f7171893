/*
 * Result entry of GetJpsResourceInfosByJpsResourceKeys, repeating the CompanyId and ResourceId of
 * a JpsResourceKey and adding a full name.
 */
namespace SYRATO.AuthenticationClientRest.DataContracts
{
    public class JpsResourceInfo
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

        public string FullName
        {
            get;
            set;
        }
    }
}
