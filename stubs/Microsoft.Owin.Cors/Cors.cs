// Stand-in for Microsoft.Owin.Cors (package not served): CorsOptions.AllowAll and app.UseCors(options) as the
// ServerService's Startup uses them. Written from that caller: a plain OWIN middleware that allows every origin,
// method and header (credentials too) and answers preflight requests itself.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Owin.Cors;

namespace Microsoft.Owin.Cors
{
    public class CorsOptions
    {
        public static CorsOptions AllowAll => new CorsOptions { AllowAnyOrigin = true };

        public bool AllowAnyOrigin { get; set; }
    }
}

namespace Owin
{
    using AppFunc = Func<IDictionary<string, object>, Task>;

    public static class CorsExtensions
    {
        public static IAppBuilder UseCors(this IAppBuilder app, CorsOptions options)
        {
            Func<AppFunc, AppFunc> middleware = next => env =>
            {
                var requestHeaders = (IDictionary<string, string[]>)env["owin.RequestHeaders"];
                var responseHeaders = (IDictionary<string, string[]>)env["owin.ResponseHeaders"];
                if (!options.AllowAnyOrigin || !requestHeaders.TryGetValue("Origin", out var origin))
                    return next(env);

                responseHeaders["Access-Control-Allow-Origin"] = origin;
                responseHeaders["Access-Control-Allow-Credentials"] = new[] { "true" };

                // A preflight is answered here and goes no further down the pipeline.
                if (string.Equals((string)env["owin.RequestMethod"], "OPTIONS", StringComparison.OrdinalIgnoreCase)
                    && requestHeaders.TryGetValue("Access-Control-Request-Method", out var method))
                {
                    responseHeaders["Access-Control-Allow-Methods"] = method;
                    if (requestHeaders.TryGetValue("Access-Control-Request-Headers", out var headers))
                        responseHeaders["Access-Control-Allow-Headers"] = headers;
                    env["owin.ResponseStatusCode"] = 200;
                    return Task.CompletedTask;
                }

                return next(env);
            };
            return app.Use(middleware);
        }
    }
}
