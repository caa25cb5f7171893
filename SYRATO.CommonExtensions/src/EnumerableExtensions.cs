using System;
using System.Collections.Generic;
using System.Linq;

namespace SYRATO.CommonExtensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Left excluding join: yields the elements of source whose key matches no key of other.
        /// resultSelector gets default(TOther) as its second argument.
        /// </summary>
        public static IEnumerable<TResult> LeftExcludingJoin<TSource, TOther, TKey, TResult>(this IEnumerable<TSource> source, IEnumerable<TOther> other,
            Func<TSource, TKey> sourceKeySelector, Func<TOther, TKey> otherKeySelector, Func<TSource, TOther, TResult> resultSelector)
        {
            var otherKeys = new HashSet<TKey>(other.Select(otherKeySelector));
            return source.Where(x => !otherKeys.Contains(sourceKeySelector(x))).Select(x => resultSelector(x, default(TOther)));
        }
    }
}
