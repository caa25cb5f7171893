/*
 * Reads SQL text from resources embedded in the assembly that contains this class. Both public
 * methods follow the same path. They first append ".sql" when it is missing, then pick the first
 * manifest resource whose name ends with that string. They then open the resource stream and read
 * it to the end, synchronously or asynchronously. A missing resource or a stream that cannot be
 * opened raises a plain Exception.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace SYRATO.EmployeeManager.DataAccess
{
   internal static class ResourceAccess
   {
      public static string GetSqlCommand(string filename)
      {
         var fixedFilename = FixFilename(filename);

         var assembly = Assembly.GetExecutingAssembly();
         var resourceName = FindAndEvaluateFile(fixedFilename, assembly);

         using (var stream = assembly.GetManifestResourceStream(resourceName))
         {
            if (stream == null)
            {
               throw new Exception("Embedded Resource couldn't be loaded");
            }

            using (var streamreader = new StreamReader(stream))
            {
               return streamreader.ReadToEnd();
            }
         }
      }

      /// <summary>
      /// The suffix test is case-sensitive, so "GetEmployees" becomes "GetEmployees.sql", and
      /// "Query.SQL" becomes "Query.SQL.sql".
      /// </summary>
      private static string FixFilename(string filename)
      {
         if (!filename.EndsWith(".sql"))
         {
            filename += ".sql";
         }

         return filename;
      }

      /// <summary>
      /// Manifest names carry namespace and folder prefixes, so this matches by suffix.
      /// "GetEmployees.sql" matches both "A.GetEmployees.sql" and "A.MyGetEmployees.sql", and the
      /// first one listed wins.
      /// </summary>
      private static string FindAndEvaluateFile(string filename, Assembly assembly)
      {
         var name = assembly.GetManifestResourceNames().FirstOrDefault(x => x.EndsWith(filename));
         if (String.IsNullOrWhiteSpace(name))
         {
            throw new Exception("Resource not found");
         }

         return name;
      }

      public static async Task<string> GetSqlCommandAsync(string filename)
      {
         var fixedFilename = FixFilename(filename);

         var assembly = Assembly.GetExecutingAssembly();
         var resourceName = FindAndEvaluateFile(fixedFilename, assembly);

         using (var resourceStream = assembly.GetManifestResourceStream(resourceName))
         {
            if (resourceStream == null)
            {
               throw new Exception("Embedded Resource couldn't be loaded");
            }
            using (var streamreader = new StreamReader(resourceStream))
            {
               // ConfigureAwait(false) lets the rest of the method continue without returning to
               // the caller's synchronization context.
               return await streamreader.ReadToEndAsync().ConfigureAwait(false);
            }
         }
      }
   }
}
