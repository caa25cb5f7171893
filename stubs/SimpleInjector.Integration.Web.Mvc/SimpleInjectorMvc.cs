// Stand-in for SimpleInjector.Integration.Web.Mvc (package not served): what the admin web app calls —
// SimpleInjectorDependencyResolver, RegisterMvcControllers and RegisterMvcIntegratedFilterProvider.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Web.Mvc;

namespace SimpleInjector.Integration.Web.Mvc
{
    public class SimpleInjectorDependencyResolver : IDependencyResolver
    {
        public SimpleInjectorDependencyResolver(Container container)
        {
            Container = container;
        }

        public Container Container { get; }

        public object GetService(Type serviceType) => ((IServiceProvider)Container).GetService(serviceType);

        public IEnumerable<object> GetServices(Type serviceType) =>
            ((IServiceProvider)Container).GetService(typeof(IEnumerable<>).MakeGenericType(serviceType)) as IEnumerable<object> ?? Enumerable.Empty<object>();
    }

    /// <summary>Filter attributes get their properties injected by the container.</summary>
    internal sealed class SimpleInjectorFilterAttributeFilterProvider : FilterAttributeFilterProvider
    {
        private readonly Container _container;

        public SimpleInjectorFilterAttributeFilterProvider(Container container) : base(false)
        {
            _container = container;
        }

        public override IEnumerable<Filter> GetFilters(ControllerContext controllerContext, ActionDescriptor actionDescriptor)
        {
            var filters = base.GetFilters(controllerContext, actionDescriptor).ToArray();
            foreach (var filter in filters)
                _container.GetRegistration(filter.Instance.GetType(), true).Registration.InitializeInstance(filter.Instance);
            return filters;
        }
    }
}

namespace SimpleInjector
{
    using SimpleInjector.Integration.Web.Mvc;

    public static class SimpleInjectorMvcExtensions
    {
        public static void RegisterMvcControllers(this Container container, params Assembly[] assemblies)
        {
            foreach (var type in assemblies.SelectMany(a => a.GetExportedTypes())
                         .Where(t => typeof(IController).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition
                                     && t.Name.EndsWith("Controller", StringComparison.Ordinal)))
            {
                var registration = Lifestyle.Transient.CreateRegistration(type, container);
                // MVC disposes its controllers itself.
                registration.SuppressDiagnosticWarning(SimpleInjector.Diagnostics.DiagnosticType.DisposableTransientComponent, "MVC disposes controllers");
                container.AddRegistration(type, registration);
            }
        }

        public static void RegisterMvcIntegratedFilterProvider(this Container container)
        {
            var old = FilterProviders.Providers.OfType<FilterAttributeFilterProvider>().ToList();
            foreach (var provider in old)
                FilterProviders.Providers.Remove(provider);
            FilterProviders.Providers.Add(new SimpleInjectorFilterAttributeFilterProvider(container));
        }
    }
}
