/*
 * Custom attribute carrying a type string and a category string, both set once in the constructor
 * and read-only afterwards.
 */
using System;

namespace SYRATO.Public.Enums.Vehicle
{
    public class VehicleTypeAttribute : Attribute
    {
        public VehicleTypeAttribute(string type, string category)
        {
            Type = type;
            Category = category;
        }

        public string Type { get; }
        public string Category { get; }
    }
}
