using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;

namespace SYRATO.CommonLoggingLoupeAdapter
{
    /// <summary>
    /// Simple wrapper for your standard enum that makes the TryParse pattern available for all enums.
    /// </summary>
    public static class ParsableEnum<T> where T : struct //.NET 3.5 in Unity only supports enum constraint by virtue of struct catchall
    {
        private static Dictionary<string, T> _nameToValueLookup;
        private static Dictionary<T, string> _valueToNameLookup;

        static ParsableEnum()
        {
            var type = typeof(T);
            _nameToValueLookup = new Dictionary<string, T>();
            _valueToNameLookup = new Dictionary<T, string>();
            // If two enum names share one value, the Add on the value map throws. A throw in the
            // type initializer makes every later use of this type fail.
            foreach (T en in Enum.GetValues(type))
            {
                var enumName = Enum.GetName(type, en);
                _valueToNameLookup.Add(en, enumName);
                // Names are stored uppercased so that lookups can ignore case. For example,
                // "debug" and "DEBUG" both find Debug.
                _nameToValueLookup.Add(enumName.ToUpper(), en);
            }
        }

        /// <summary>
        /// Parses the specified enum name value, ignoring case. Returns false if a value from the enum is not found.
        /// </summary>
        public static bool TryParse(string name, out T value)
        {
            if (name == null)
            {
                // Null gives default(T) and false, instead of throwing from ToUpper.
                value = default(T);
                return false;
            }

            lock (_nameToValueLookup)
            {
                // ToUpper uses the current culture, so under some cultures a name can uppercase
                // differently than it did when the lookup was built, and the match fails.
                return _nameToValueLookup.TryGetValue(name.ToUpper(), out value);
            }
        }

        public static string ToCachedString(T value)
        {
            lock (_valueToNameLookup)
            {
                // A value that is not a named member of the enum throws KeyNotFoundException
                // rather than returning a string.
                return _valueToNameLookup[value];
            }
        }
    }
}
