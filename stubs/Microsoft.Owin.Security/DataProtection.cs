// Stand-in for Microsoft.Owin.Security's data protection (package not served): the types SignalR.Core 2.4.1
// references (it protects its connection tokens with them) and the ServerApp's Startup calls
// (app.GetDataProtectionProvider()). Protection is done with ProtectedData (DPAPI; Mono keeps the key in the
// user's profile), the purposes go into the entropy.
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using Owin;

[assembly: AssemblyVersion("2.1.0.0")]

namespace Microsoft.Owin.Security.DataProtection
{
    public interface IDataProtector
    {
        byte[] Protect(byte[] userData);

        byte[] Unprotect(byte[] protectedData);
    }

    public interface IDataProtectionProvider
    {
        IDataProtector Create(params string[] purposes);
    }

    public static class AppBuilderExtensions
    {
        private const string DataProtectionProviderKey = "security.DataProtectionProvider";

        public static void SetDataProtectionProvider(this IAppBuilder app, IDataProtectionProvider dataProtectionProvider)
        {
            app.Properties[DataProtectionProviderKey] = dataProtectionProvider;
        }

        /// <summary>
        /// The provider set on the app, else one keyed to the app's name (host.AppName).
        /// </summary>
        public static IDataProtectionProvider GetDataProtectionProvider(this IAppBuilder app)
        {
            if (app.Properties.TryGetValue(DataProtectionProviderKey, out var provider) && provider is IDataProtectionProvider dataProtectionProvider)
                return dataProtectionProvider;
            return new DpapiDataProtectionProvider(app.Properties.TryGetValue("host.AppName", out var appName) ? appName as string ?? "Owin" : "Owin");
        }

        public static IDataProtector CreateDataProtector(this IAppBuilder app, params string[] purposes)
        {
            return app.GetDataProtectionProvider().Create(purposes);
        }
    }

    public class DpapiDataProtectionProvider : IDataProtectionProvider
    {
        private readonly string _appName;

        public DpapiDataProtectionProvider()
            : this(Assembly.GetEntryAssembly()?.GetName().Name ?? "Owin")
        {
        }

        public DpapiDataProtectionProvider(string appName)
        {
            _appName = appName;
        }

        public IDataProtector Create(params string[] purposes)
        {
            var all = new List<string> { _appName };
            all.AddRange(purposes);
            return new DpapiDataProtector(Encoding.UTF8.GetBytes(string.Join("|", all)));
        }

        private class DpapiDataProtector : IDataProtector
        {
            private readonly byte[] _entropy;

            public DpapiDataProtector(byte[] entropy)
            {
                _entropy = entropy;
            }

            public byte[] Protect(byte[] userData) => ProtectedData.Protect(userData, _entropy, DataProtectionScope.CurrentUser);

            public byte[] Unprotect(byte[] protectedData) => ProtectedData.Unprotect(protectedData, _entropy, DataProtectionScope.CurrentUser);
        }
    }
}
