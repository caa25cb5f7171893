// Stand-in for SimpleInjector.Integration.Web (package not served): the per-web-request lifestyle the admin web app
// uses. The scope lives in HttpContext.Items and is disposed by SimpleInjectorWebRequestModule at the end of the
// request (Mono's HttpContext has no DisposeOnPipelineCompleted); web.config registers the module.
using System;
using System.Web;

namespace SimpleInjector.Integration.Web
{
    public sealed class WebRequestLifestyle : ScopedLifestyle
    {
        internal const string ScopeKey = "SimpleInjector.Integration.Web.Scope";

        public WebRequestLifestyle() : base("Web Request")
        {
        }

        protected override Func<Scope> CreateCurrentScopeProvider(Container container) => () => GetOrCreateScope(container);

        protected override Scope GetCurrentScopeCore(Container container) => GetOrCreateScope(container);

        private static Scope GetOrCreateScope(Container container)
        {
            var context = HttpContext.Current;
            if (context == null)
                return null;

            var scope = (Scope)context.Items[ScopeKey];
            if (scope == null)
                context.Items[ScopeKey] = scope = new Scope(container);
            return scope;
        }
    }

    /// <summary>Disposes the request's scope (and so its scoped instances) when the request ends.</summary>
    public sealed class SimpleInjectorWebRequestModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            context.EndRequest += (sender, e) =>
            {
                var items = ((HttpApplication)sender).Context.Items;
                (items[WebRequestLifestyle.ScopeKey] as Scope)?.Dispose();
                items.Remove(WebRequestLifestyle.ScopeKey);
            };
        }

        public void Dispose()
        {
        }
    }
}
