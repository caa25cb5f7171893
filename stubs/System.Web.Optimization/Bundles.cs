// Stand-in for Microsoft.AspNet.Web.Optimization (package not served): bundles that render their files.
// Scripts.Render / Styles.Render write one <script>/<link> tag per file a bundle includes (as the package does
// with optimizations off), in the order included; "{version}" and "*" match files in the web root.
// As the package's default orderer does, well-known base libraries (jQuery, jQuery UI, validation, Modernizr, ...)
// come first, in that order; the other files keep the order they were included in. Source maps (.map) are not
// stylesheets and are left out of the tags.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Hosting;

namespace System.Web.Optimization
{
    public interface IBundleTransform
    {
        void Process(BundleContext context, BundleResponse response);
    }

    public class BundleContext
    {
    }

    public class BundleResponse
    {
        public string Content { get; set; }
        public string ContentType { get; set; }
    }

    public class Bundle
    {
        private readonly List<string> _includes = new List<string>();

        public Bundle(string virtualPath)
        {
            Path = virtualPath;
        }

        public string Path { get; }

        public IList<IBundleTransform> Transforms { get; } = new List<IBundleTransform>();

        public virtual Bundle Include(params string[] virtualPaths)
        {
            _includes.AddRange(virtualPaths);
            return this;
        }

        private static readonly string[] KnownFirst =
        {
            "reset.css", "normalize.css", "jquery.js", "jquery-min.js", "jquery-*", "jquery-ui*", "jquery.ui*",
            "jquery.unobtrusive*", "jquery.validate*", "modernizr-*", "dojo.*", "mootools-core*", "mootools-*",
            "prototype.js", "prototype-*", "scriptaculous-*", "ext.js", "ext-*"
        };

        /// <summary>Virtual paths of the files the includes match, base libraries first, each once.</summary>
        public IEnumerable<string> EnumerateFiles()
        {
            var files = EnumerateIncludedFiles().ToList();
            var ordered = new List<string>();
            foreach (var pattern in KnownFirst)
            {
                var regex = new Regex("^" + Regex.Escape(pattern).Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
                ordered.AddRange(files.Where(f => !ordered.Contains(f) && regex.IsMatch(f.Substring(f.LastIndexOf('/') + 1))));
            }

            return ordered.Concat(files.Where(f => !ordered.Contains(f)));
        }

        private IEnumerable<string> EnumerateIncludedFiles()
        {
            var seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var include in _includes)
            {
                var slash = include.LastIndexOf('/');
                var dir = include.Substring(0, slash);
                var pattern = include.Substring(slash + 1);
                var physicalDir = HostingEnvironment.MapPath(dir);
                if (physicalDir == null || !Directory.Exists(physicalDir))
                    continue;
                var regex = new Regex("^" + Regex.Escape(pattern).Replace(@"\{version}", @"(\d+(\.\d+)*(-[a-z0-9.-]+)?)").Replace(@"\*", ".*") + "$", RegexOptions.IgnoreCase);
                foreach (var file in Directory.GetFiles(physicalDir).Select(System.IO.Path.GetFileName).Where(f => regex.IsMatch(f)).OrderBy(f => f, StringComparer.Ordinal))
                {
                    // "jquery-{version}.js" must not match "jquery-ui.js"; "*" picks the full file when a .min exists too.
                    if (pattern.Contains("*") && file.Contains(".min.") && Directory.GetFiles(physicalDir, file.Replace(".min.", ".")).Any())
                        continue;
                    var virtualPath = dir + "/" + file;
                    if (seen.Add(virtualPath))
                        yield return virtualPath;
                }
            }
        }
    }

    public class ScriptBundle : Bundle
    {
        public ScriptBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class StyleBundle : Bundle
    {
        public StyleBundle(string virtualPath) : base(virtualPath)
        {
        }
    }

    public class BundleCollection : IEnumerable<Bundle>
    {
        private readonly List<Bundle> _bundles = new List<Bundle>();

        public void Add(Bundle bundle)
        {
            _bundles.RemoveAll(b => string.Equals(b.Path, bundle.Path, StringComparison.OrdinalIgnoreCase));
            _bundles.Add(bundle);
        }

        public Bundle GetBundleFor(string virtualPath) =>
            _bundles.FirstOrDefault(b => string.Equals(b.Path, virtualPath, StringComparison.OrdinalIgnoreCase));

        public IEnumerator<Bundle> GetEnumerator() => _bundles.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class BundleTable
    {
        public static BundleCollection Bundles { get; } = new BundleCollection();

        public static bool EnableOptimizations { get; set; }
    }

    public static class Scripts
    {
        public static IHtmlString Render(params string[] paths) => Tags.Render("<script src=\"{0}\"></script>", paths);

        public static IHtmlString Url(string virtualPath) => new HtmlString(VirtualPathUtility.ToAbsolute(virtualPath));
    }

    public static class Styles
    {
        public static IHtmlString Render(params string[] paths) => Tags.Render("<link href=\"{0}\" rel=\"stylesheet\"/>", paths);

        public static IHtmlString Url(string virtualPath) => new HtmlString(VirtualPathUtility.ToAbsolute(virtualPath));
    }

    internal static class Tags
    {
        public static IHtmlString Render(string format, string[] paths)
        {
            var html = new StringBuilder();
            foreach (var path in paths)
            {
                var bundle = BundleTable.Bundles.GetBundleFor(path);
                var files = bundle != null ? bundle.EnumerateFiles() : new[] { path };
                foreach (var file in files.Where(f => !f.EndsWith(".map", StringComparison.OrdinalIgnoreCase)))
                    html.AppendLine(string.Format(format, HttpUtility.HtmlAttributeEncode(VirtualPathUtility.ToAbsolute(file))));
            }

            return new HtmlString(html.ToString());
        }
    }
}
