/*
 * Filters a semicolon-separated connection string down to the key=value entries whose keys name a
 * login, password, security option, server or database, and returns them joined with semicolons.
 */
using System;
using System.Linq;

namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    public static class AdoConnectionStringFunctions
    {
        public static string ConvertToAdoConnectionString(string connection)
        {
            // Null, blank and semicolon-free input all throw. A single entry such as "Server=x"
            // with no ";" is therefore rejected rather than filtered.
            if (connection == null)
            {
                throw new ArgumentNullException(nameof(connection));
            }

            string result = string.Empty;

            if (string.IsNullOrWhiteSpace(connection))
            {
                throw new ArgumentException("Kein ADO Connectionstring übergeben", nameof(connection));
            }

            if (!connection.Contains(";"))
            {
                throw new ArgumentException("Ungültiger ADO Connectionstring übergeben", nameof(connection));
            }

            // Empty segments from doubled or trailing semicolons are dropped before any key is
            // read.
            foreach (var item in connection.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] part = item.Split(new[] { "=" }, StringSplitOptions.RemoveEmptyEntries);

                bool ISAdo = false;
                // Only the key part is normalized, lowercased and with spaces removed, so "Data
                // Source", "DATASOURCE" and "data source" all match "datasource".
                switch (part[0].ToLower().Replace(" ", ""))
                {
                    case "userid":
                        ISAdo = true;
                        break;
                    case "password":
                        ISAdo = true;
                        break;
                    case "integratedsecurity":
                        ISAdo = true;
                        break;
                    case "persistsecurityinfo":
                        ISAdo = true;
                        break;
                    case "initialcatalog":
                        ISAdo = true;
                        break;
                    case "datasource":
                        ISAdo = true;
                        break;
                    case "server":
                        ISAdo = true;
                        break;
                    case "database":
                        ISAdo = true;
                        break;
                    case "uid":
                        ISAdo = true;
                        break;
                    case "pwd":
                        ISAdo = true;
                        break;
                    default:
                        break;
                }
                if (ISAdo)
                {
                    // The entry is appended in its original spelling, value included. Example:
                    // "Provider=SQLOLEDB;Data Source=srv;User ID=u" gives "Data Source=srv;User
                    // ID=u;" at this point, and the Provider entry is dropped.
                    result += $"{item};";
                }
            }

            // If no key matched, the empty result is returned as is. Otherwise the one trailing
            // semicolon added by the loop is cut off.
            if (result.Length == 0)
            {
                return result;
            }

            return result.Substring(0, result.Length - 1);
        }
    }
}
