/*
 * Adds string helpers: Left takes a prefix of at most len characters, and ToPlainText passes the
 * string to RichTextStripper.
 */
using System;
using CommonSharedCode.CommonClasses;

namespace SYRATO.Vb6Foundation.CommonFunctions_.ClassExtensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Null throws; a len of 0 or less gives an empty string; a len at or beyond the length
        /// returns s itself, so "abc".Left(5) is "abc".
        /// </summary>
        public static string Left(this string s, int len)
        {
            if(s == null)
            {
                throw new NullReferenceException();
            }

            if(len <= 0)
            {
                return string.Empty;
            }

            if(len < s.Length)
            {
                return s.Substring(0, len);
            }

            return s;
        }

        public static string ToPlainText(this string s)
        {
            return RichTextStripper.StripRichTextFormat(s);
        }
    }
}
