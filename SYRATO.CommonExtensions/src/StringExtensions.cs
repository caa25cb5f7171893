/*
 * String helpers that take up to a given number of characters from either end, and that join a
 * sequence with a separator.
 */
using System.Collections.Generic;
using System.Linq;

namespace SYRATO.CommonExtensions
{
    public static class StringExtensions
    {
        public static string Left(this string text, int leftSize)
        {
            // A size at or beyond the length returns the text unchanged. Null text or a negative
            // size makes the call throw.
            if (text.Length <= leftSize)
                return text;

            return text.Substring(0, leftSize);
        }

        public static string Right(this string text, int rightSize)
        {
            if (text.Length <= rightSize)
                return text;

            return text.Substring(text.Length - rightSize, rightSize);
        }

        public static string SeparatedBy(this IEnumerable<string> source, string separator)
        {
            return string.Join(separator, source);
        }
    }
}
