using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;
using Microsoft.AspNet.Identity.EntityFramework;

namespace SYRATO.SELLEZO.ServerApp_.Models
{
    /// <summary>
    /// A SELLEZO administrator as the read-only CustomUserStore hands it out; Id and UserName are
    /// both the user name.
    /// </summary>
    public class ApplicationUser : IdentityUser
    {
        public async Task<ClaimsIdentity> GenerateUserIdentityAsync(UserManager<ApplicationUser> manager)
        {
            // The authentication type must match the one of the cookie authentication.
            return await manager.CreateIdentityAsync(this, DefaultAuthenticationTypes.ApplicationCookie);
        }
    }
}
