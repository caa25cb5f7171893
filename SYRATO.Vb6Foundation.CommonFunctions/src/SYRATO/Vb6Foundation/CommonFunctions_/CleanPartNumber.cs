/*
 * Normalizes a part number by removing each given substring, upper-casing the result and dropping
 * all spaces.
 */
using System;
using System.Linq;
using SYRATO.Vb6Foundation.DataContracts.GetCleanPartNumber;

namespace SYRATO.Vb6Foundation.CommonFunctions_
{
    public class CleanPartNumber
    {
        public static string GetCleanPartNumber(GetCleanPartNumberParams getCleanPartNumberParams)
        {
            if(getCleanPartNumberParams is null)
            {
                throw new ArgumentNullException(nameof(getCleanPartNumberParams));
            }

            if(string.IsNullOrWhiteSpace(getCleanPartNumberParams.NumberString))
            {
                return string.Empty;
            }

            // Without a list of strings to eliminate, the number comes back unchanged, neither
            // upper-cased nor stripped of spaces.
            if(getCleanPartNumberParams.StringsToEliminate is null)
            {
                return getCleanPartNumberParams.NumberString;
            }

            // Removal runs in list order and before ToUpper, so it is case-sensitive: "ab-1 c"
            // with ["-"] becomes "ab1 c", then "AB1 C", then "AB1C".
            return getCleanPartNumberParams
                       .StringsToEliminate
                       .Aggregate(getCleanPartNumberParams.NumberString, (current, stringToEliminate) => current.Replace(stringToEliminate, string.Empty))
                       .ToUpper()
                       .Replace(" ", "");

        }
    }
}
