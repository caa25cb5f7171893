// Stand-in for the Owin 1.0.0 package (not served): the IAppBuilder interface that Microsoft.Owin's
// AppBuilder implements and SignalR / the Startup classes use. Unsigned; the build rewrites the references
// of Microsoft.Owin and SignalR.Core to it (stubs/OwinTokenRewriter).
using System;
using System.Collections.Generic;
using System.Reflection;

[assembly: AssemblyVersion("1.0.0.0")]

namespace Owin
{
    public interface IAppBuilder
    {
        IDictionary<string, object> Properties { get; }

        IAppBuilder Use(object middleware, params object[] args);

        object Build(Type returnType);

        IAppBuilder New();
    }
}
