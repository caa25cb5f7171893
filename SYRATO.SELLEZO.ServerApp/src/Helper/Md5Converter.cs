using System.Security.Cryptography;
using System.Text;

namespace SYRATO.SELLEZO.ServerApp_.Helper
{
    public static class Md5Converter
    {
        /// <summary>MD5 of the UTF-8 text as lower-case hex.</summary>
        public static string CreateMd5(string input)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
                var builder = new StringBuilder(hash.Length * 2);
                foreach (var b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }
    }
}
