/*
 * Adds a Contains overload that takes a StringComparison: a blank source gives false, an empty
 * search value gives true, otherwise IndexOf decides.
 */
using System;

namespace WcfDiscoveryHelperCli
{
    public static class StringExtensions
    {
        public static bool Contains(this string source, string searchValue, StringComparison stringComparison)
        {
            if (string.IsNullOrWhiteSpace(source))
                return false;

            if (String.IsNullOrEmpty(searchValue)) return true;

            return source.IndexOf(searchValue, stringComparison) >= 0;
        }
    }
}
