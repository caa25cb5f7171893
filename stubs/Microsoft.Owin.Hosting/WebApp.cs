// Stand-in for Microsoft.Owin.Hosting (package not served): WebApp.Start(url) as the ServerService calls it.
// It finds the app's startup class ([assembly: OwinStartup], else a class named Startup with a public
// Configuration(IAppBuilder) method, in the entry assembly first), builds the pipeline with Microsoft.Owin's
// AppBuilder and serves it on an HttpListener (OwinHttpListenerServer) until the returned object is disposed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Owin.Builder;
using Owin;

namespace Microsoft.Owin.Hosting
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class WebApp
    {
        public static IDisposable Start(string url)
        {
            var startupType = FindStartupType();
            var uri = new Uri(url);
            var appDisposing = new CancellationTokenSource();

            var app = new AppBuilder();
            app.Properties["host.AppName"] = startupType.FullName;
            app.Properties["host.OnAppDisposing"] = appDisposing.Token;
            app.Properties["host.Addresses"] = new List<IDictionary<string, object>>
            {
                new Dictionary<string, object> { ["scheme"] = uri.Scheme, ["host"] = uri.Host, ["port"] = uri.Port.ToString(), ["path"] = uri.AbsolutePath.TrimEnd('/') }
            };
            app.Properties["server.Capabilities"] = new Dictionary<string, object> { ["server.Name"] = typeof(WebApp).Assembly.GetName().Name };

            var startup = Activator.CreateInstance(startupType);
            startupType.GetMethod("Configuration", new[] { typeof(IAppBuilder) }).Invoke(startup, new object[] { app });

            var server = new OwinHttpListenerServer((AppFunc)app.Build(typeof(AppFunc)), url);
            server.Start();
            return new Running(server, appDisposing);
        }

        private static Type FindStartupType()
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            var attribute = entryAssembly?.GetCustomAttribute<OwinStartupAttribute>();
            if (attribute != null)
                return attribute.StartupType;

            var assemblies = new[] { entryAssembly }.Concat(AppDomain.CurrentDomain.GetAssemblies().Where(x => !x.IsDynamic)).Where(x => x != null);
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(x => x != null).ToArray();
                }

                var startup = types.FirstOrDefault(x => x.Name == "Startup" && x.GetMethod("Configuration", new[] { typeof(IAppBuilder) }) != null);
                if (startup != null)
                    return startup;
            }

            throw new EntryPointNotFoundException("No OWIN startup class (Startup with Configuration(IAppBuilder)) was found.");
        }

        private sealed class Running : IDisposable
        {
            private readonly OwinHttpListenerServer _server;
            private readonly CancellationTokenSource _appDisposing;

            public Running(OwinHttpListenerServer server, CancellationTokenSource appDisposing)
            {
                _server = server;
                _appDisposing = appDisposing;
            }

            public void Dispose()
            {
                _server.Stop();
                _appDisposing.Cancel();
            }
        }
    }
}
