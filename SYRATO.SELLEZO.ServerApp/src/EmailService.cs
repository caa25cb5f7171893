/*
 * An Identity message service whose send completes immediately and delivers nothing.
 */
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class EmailService : IIdentityMessageService
    {
        public Task SendAsync(IdentityMessage message)
        {
            return Task.FromResult(0);
        }
    }
}
