using System.Collections.Generic;

namespace SYRATO.CommonExtensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// True when the value equals the default of its type (null, 0, or a struct with all fields
        /// at their defaults, e.g. the KeyValuePair FirstOrDefault returns when nothing matches).
        /// </summary>
        public static bool IsDefault<T>(this T value)
        {
            return EqualityComparer<T>.Default.Equals(value, default(T));
        }
    }
}
