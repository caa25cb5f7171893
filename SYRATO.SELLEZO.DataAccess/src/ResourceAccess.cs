using System.IO;
using System.Linq;
using System.Reflection;

namespace SYRATO.SELLEZO.DataAccess_
{
    internal static class ResourceAccess
    {
        public static string GetEmbeddedResource(string resourceFileName)
        {
            var assembly = Assembly.GetExecutingAssembly();
            // Matches by suffix, so the first resource whose name ends with the given file name
            // wins.
            var file = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(resourceFileName));
            
            // A missing resource gives null rather than an exception.
            if(string.IsNullOrEmpty(file)) return null;
            using (var stream = assembly.GetManifestResourceStream(file))
            {
                if (stream == null) return null;
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
