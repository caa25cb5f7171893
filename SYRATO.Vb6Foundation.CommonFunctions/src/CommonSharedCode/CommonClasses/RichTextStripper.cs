using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CommonSharedCode.CommonClasses
{
    /// <summary>
    /// Turns RTF into plain text: groups without text (font and colour tables, pictures, "\*"
    /// destinations, ...) are dropped, \par and \line become line breaks, \tab a tab, \'hh a
    /// character of code page 1252 and \uN its Unicode character. Text that does not start with
    /// "{\rtf" is returned unchanged.
    /// </summary>
    public static class RichTextStripper
    {
        private static readonly string[] SkippedDestinations =
        {
            "fonttbl", "colortbl", "stylesheet", "info", "pict", "header", "footer", "headerl", "headerr", "footerl", "footerr",
            "listtable", "listoverridetable", "rsidtbl", "generator", "xmlnstbl", "themedata", "colorschememapping", "datastore", "latentstyles", "object", "fldinst"
        };

        public static string StripRichTextFormat(string rtf)
        {
            if (string.IsNullOrEmpty(rtf) || !rtf.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal))
            {
                return rtf;
            }

            var text = new StringBuilder();
            var groups = new Stack<Tuple<bool, int>>();
            var skip = false;       // current group holds no text
            var ucLength = 1;       // characters that follow \uN as its fallback
            var fallbackLeft = 0;

            Action<char> append = c =>
            {
                if (skip) return;
                if (fallbackLeft > 0) { fallbackLeft--; return; }
                text.Append(c);
            };

            for (var i = 0; i < rtf.Length; i++)
            {
                var c = rtf[i];
                if (c == '{') { groups.Push(Tuple.Create(skip, ucLength)); continue; }
                if (c == '}') { if (groups.Count > 0) { var g = groups.Pop(); skip = g.Item1; ucLength = g.Item2; } continue; }
                if (c == '\r' || c == '\n') continue;
                if (c != '\\' || i + 1 >= rtf.Length) { append(c); continue; }

                c = rtf[++i];
                if (c == '\\' || c == '{' || c == '}') { append(c); continue; }
                if (c == '~') { append('\u00A0'); continue; }
                if (c == '_') { append('-'); continue; }
                if (c == '*') { skip = true; continue; }
                if (c == '\r' || c == '\n') { if (!skip) text.AppendLine(); continue; }
                if (c == '\'')
                {
                    if (i + 2 < rtf.Length) append(Encoding.GetEncoding(1252).GetChars(new[] { Convert.ToByte(rtf.Substring(i + 1, 2), 16) })[0]);
                    i += 2;
                    continue;
                }
                if (!char.IsLetter(c)) continue;

                // Control word: letters, an optional signed number, and one space that belongs to it.
                var start = i;
                while (i < rtf.Length && char.IsLetter(rtf[i])) i++;
                var word = rtf.Substring(start, i - start);
                start = i;
                if (i < rtf.Length && rtf[i] == '-') i++;
                while (i < rtf.Length && char.IsDigit(rtf[i])) i++;
                int? number = i > start ? int.Parse(rtf.Substring(start, i - start)) : (int?)null;
                if (i >= rtf.Length || rtf[i] != ' ') i--;

                if (SkippedDestinations.Contains(word)) skip = true;
                else if (word == "uc") ucLength = number ?? 1;
                else if (skip) continue;
                else if (word == "par" || word == "line") text.AppendLine();
                else if (word == "tab") text.Append('\t');
                else if (word == "u" && number.HasValue) { text.Append((char)(number.Value < 0 ? number.Value + 65536 : number.Value)); fallbackLeft = ucLength; }
            }

            return text.ToString();
        }
    }
}
