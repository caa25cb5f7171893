/*
 * An Identity message service for SMS whose send completes immediately and delivers nothing.
 */
using System.Threading.Tasks;
using Microsoft.AspNet.Identity;

namespace SYRATO.SELLEZO.ServerApp_
{
    public class SmsService : IIdentityMessageService
    {
        public Task SendAsync(IdentityMessage message)
        {
            return Task.FromResult(0);
        }
    }
}
