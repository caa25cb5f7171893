using System;

namespace SYRATO.SELLEZO.SharedContracts_.DataContracts.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// string.Contains with a StringComparison, which .NET Framework lacks. False for a null source.
        /// </summary>
        public static bool Contains(this string source, string value, StringComparison comparison)
        {
            return source?.IndexOf(value, comparison) >= 0;
        }
    }
}
