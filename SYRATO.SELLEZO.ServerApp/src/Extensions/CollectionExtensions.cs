using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace SYRATO.SELLEZO.ServerApp_.Extensions
{
    public static class CollectionExtensions
    {
        /// <summary>
        /// Full outer excluding join: the elements of source whose key is not in other and the
        /// elements of other whose key is not in source; the missing side is passed as default.
        /// </summary>
        public static IEnumerable<TResult> OuterExcludingJoin<TSource, TOther, TKey, TResult>(this IEnumerable<TSource> source,
            IEnumerable<TOther> other, Func<TSource, TKey> sourceKeySelector, Func<TOther, TKey> otherKeySelector,
            Func<TSource, TOther, TResult> resultSelector)
        {
            var sourceList = source.ToList();
            var otherList = other.ToList();
            var sourceKeys = new HashSet<TKey>(sourceList.Select(sourceKeySelector));
            var otherKeys = new HashSet<TKey>(otherList.Select(otherKeySelector));

            return sourceList.Where(x => !otherKeys.Contains(sourceKeySelector(x))).Select(x => resultSelector(x, default(TOther)))
                .Concat(otherList.Where(x => !sourceKeys.Contains(otherKeySelector(x))).Select(x => resultSelector(default(TSource), x)))
                .ToList();
        }

        /// <summary>The bytes as upper-case hex digits without separators (empty for null).</summary>
        public static string ToHexString(this byte[] bytes)
        {
            return bytes == null ? string.Empty : BitConverter.ToString(bytes).Replace("-", string.Empty);
        }

        public static string RemoveWhitespace(this string text)
        {
            return text == null ? null : Regex.Replace(text, @"\s+", string.Empty);
        }
    }
}
