// Stand-in for RazorGenerator.Mvc (package not served): the view engine for views compiled into an assembly
// (classes deriving from WebPageRenderingBase). A view's path is its [PageVirtualPath], else the one its class
// name spells (_Page_Views_Home_Register_cshtml -> ~/Views/Home/Register.cshtml). As the package's App_Start
// file does, the engine is put first in ViewEngines.Engines at application start (for all assemblies in bin);
// .cshtml files on disk are still found by the other engines.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.Compilation;
using System.Web.Mvc;
using System.Web.WebPages;

[assembly: PreApplicationStartMethod(typeof(RazorGenerator.Mvc.PrecompiledMvcEngine), nameof(RazorGenerator.Mvc.PrecompiledMvcEngine.Start))]

namespace RazorGenerator.Mvc
{
    public class PrecompiledMvcEngine : VirtualPathProviderViewEngine
    {
        private readonly Dictionary<string, Type> _views;

        public PrecompiledMvcEngine(params Assembly[] assemblies)
        {
            _views = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
            foreach (var type in assemblies.SelectMany(TypesOf).Where(IsView))
            {
                var path = type.GetCustomAttribute<PageVirtualPathAttribute>()?.VirtualPath ?? PathFromClassName(type.Name);
                if (path != null && !_views.ContainsKey(path))
                    _views.Add(path, type);
            }

            AreaViewLocationFormats = AreaPartialViewLocationFormats = AreaMasterLocationFormats =
                new[] { "~/Areas/{2}/Views/{1}/{0}.cshtml", "~/Areas/{2}/Views/Shared/{0}.cshtml" };
            ViewLocationFormats = PartialViewLocationFormats = MasterLocationFormats =
                new[] { "~/Views/{1}/{0}.cshtml", "~/Views/Shared/{0}.cshtml" };
            FileExtensions = new[] { "cshtml" };
        }

        public static void Start()
        {
            var assemblies = BuildManager.GetReferencedAssemblies().Cast<Assembly>().Where(a => !a.IsDynamic).ToArray();
            ViewEngines.Engines.Insert(0, new PrecompiledMvcEngine(assemblies));
        }

        private static IEnumerable<Type> TypesOf(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static bool IsView(Type type)
        {
            try
            {
                return typeof(WebPageRenderingBase).IsAssignableFrom(type) && !type.IsAbstract;
            }
            catch (TypeLoadException)
            {
                // A type whose fields need an assembly that is not there (System.Web.Helpers' Chart) is no view.
                return false;
            }
        }

        private static string PathFromClassName(string name)
        {
            const string prefix = "_Page_Views_", suffix = "_cshtml";
            if (!name.StartsWith(prefix, StringComparison.Ordinal) || !name.EndsWith(suffix, StringComparison.Ordinal))
                return null;
            var parts = name.Substring(prefix.Length, name.Length - prefix.Length - suffix.Length).Split(new[] { '_' }, 2);
            return parts.Length == 2 ? $"~/Views/{parts[0]}/{parts[1]}.cshtml" : null;
        }

        protected override bool FileExists(ControllerContext controllerContext, string virtualPath) => _views.ContainsKey(virtualPath);

        protected override IView CreatePartialView(ControllerContext controllerContext, string partialPath) =>
            new PrecompiledView(_views[partialPath], partialPath, null, false);

        protected override IView CreateView(ControllerContext controllerContext, string viewPath, string masterPath) =>
            new PrecompiledView(_views[viewPath], viewPath, masterPath, true);

        private sealed class PrecompiledView : IView
        {
            private readonly Type _type;
            private readonly string _path;
            private readonly string _layout;
            private readonly bool _runViewStart;

            public PrecompiledView(Type type, string path, string layout, bool runViewStart)
            {
                _type = type;
                _path = path;
                _layout = layout;
                _runViewStart = runViewStart;
            }

            public void Render(ViewContext viewContext, TextWriter writer)
            {
                var page = (WebViewPage)Activator.CreateInstance(_type);
                page.VirtualPath = _path;
                page.ViewContext = viewContext;
                page.ViewData = viewContext.ViewData;
                page.InitHelpers();
                if (!string.IsNullOrEmpty(_layout))
                    typeof(WebViewPage).GetProperty("OverridenLayoutPath", BindingFlags.Instance | BindingFlags.NonPublic)?.SetValue(page, _layout);

                WebPageRenderingBase startPage = null;
                if (_runViewStart)
                    startPage = StartPage.GetStartPage(page, "_ViewStart", new[] { "cshtml" });
                page.ExecutePageHierarchy(new WebPageContext(viewContext.HttpContext, null, null), writer, startPage);
            }
        }
    }
}
