/*
 * Language record returned by GetActiveLanguages and held in SyratoUser.UserLanguage; the names,
 * direction and icon are all kept as plain settable strings.
 */
namespace SYRATO.AuthenticationClientRest.DataContracts
{
    public class Language
    {
        public string Shortcut
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string NativeName
        {
            get;
            set;
        }

        public string Direction
        {
            get;
            set;
        }

        public string SvgIcon
        {
            get;
            set;
        }
    }
}
