using System;
using System.ComponentModel;
using System.Reflection;

namespace SYRATO.CommonExtensions
{
    public static class EnumExtensions
    {
        /// <summary>
        /// The text of the value's DescriptionAttribute, or its name when it has none. A value that
        /// is no member of the enum throws.
        /// </summary>
        public static string GetEnumDescription(this Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString()).GetCustomAttribute<DescriptionAttribute>();
            return attribute?.Description ?? value.ToString();
        }
    }
}
