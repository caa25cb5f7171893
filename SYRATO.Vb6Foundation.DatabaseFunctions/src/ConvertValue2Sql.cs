/*
 * Turns one .NET value into the text of a SQL literal, picking the form by the value's runtime
 * type, so it can be spliced into a statement string. Both SaveParameter methods use it to append
 * the new RecordID to their INSERT text.
 */
using System;
using System.Globalization;
namespace SYRATO.Vb6Foundation.DatabaseFunctions_
{
    public static class ConvertValue2Sql
    {
        public static string GetConvertValue2Sql(this object value)
        {
            if (value == null)
            {
                // Null yields an empty string, not NULL; only DBNull gives NULL.
                return "";
            }
            else if (value is string)
            {
                string vs = (string)value;
                // Doubling single quotes keeps the literal closed, so it's becomes 'it''s'.
                vs = vs.Replace("'", "''");
                return "'" + vs + "'";
            }
            else if (value is bool)
            {
                return (bool)value ? "1" : "0";
            }
            else if (value is DateTime)
            {
                DateTime vdt = (DateTime)value;
                // Earlier dates are raised to 1753-01-01, the lowest value SQL Server DATETIME
                // accepts.
                if (vdt < new DateTime(1753, 1, 1))
                    vdt = new DateTime(1753, 1, 1);
                // nur Datum?
                if (vdt.Hour == 0 && vdt.Minute == 0 && vdt.Second == 0)
                {
                    // Style 20 reads yyyy-mm-dd hh:mi:ss. A value at exactly midnight is written
                    // date-only, and milliseconds are dropped in both forms.
                    return "CONVERT(DATETIME,'" + vdt.ToString("yyyy\\-MM\\-dd", CultureInfo.InvariantCulture) + "',20)";
                }
                // Datum mit Zeitangabe
                return "CONVERT(DATETIME,'" + vdt.ToString("yyyy\\-MM\\-dd", CultureInfo.InvariantCulture) + " " + vdt.ToString("HH\\:mm\\:ss", CultureInfo.InvariantCulture) + "',20)";
            }
            else if (value is short)
            {
                return ((short)value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is int)
            {
                var vi = (int)value;
                return vi.ToString(CultureInfo.InvariantCulture);
            }
            else if (value.GetType().IsEnum)
            {
                // A boxed enum fails the int check, so it lands here as its numeric value.
                return Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is decimal)
            {
                return ((decimal)value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is double)
            {
                // The invariant culture keeps '.' as the decimal separator, so 1.5 never becomes
                // 1,5.
                return ((double)value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is float)
            {
                return ((float)value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is byte)
            {
                return ((byte)value).ToString(CultureInfo.InvariantCulture);
            }
            else if (value is Guid)
            {
                Guid vguid = (Guid)value;
                return "'" + vguid + "'";
            }
            else if (value is DBNull)
            {
                return "NULL";
            }

            // Any other type, such as long or char, throws.
            throw new Exception("The value can not be converted to an equal SQL-expression.");
        }
    }
}
