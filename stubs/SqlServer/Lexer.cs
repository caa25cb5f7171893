// SQL Server stand-in: T-SQL tokens, and the split of a batch into statements (IF/ELSE, BEGIN...END blocks).
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    internal enum TK { Word, Quoted, Var, Str, Num, Bin, Op, Raw }

    internal sealed class Tok
    {
        public TK K;
        public string T;
        public bool Sp;
        public string L => K == TK.Word || K == TK.Quoted || K == TK.Var ? T.ToLowerInvariant() : T;
        public bool Is(string word) => K == TK.Word && string.Equals(T, word, StringComparison.OrdinalIgnoreCase);
        public bool IsOp(string op) => K == TK.Op && T == op;
        public bool IsName => K == TK.Word || K == TK.Quoted;
        public override string ToString() => T;
        public static Tok Raw(string s) => new Tok { K = TK.Raw, T = s, Sp = true };
    }

    internal abstract class Stmt { }
    internal sealed class Simple : Stmt { public List<Tok> Toks; }
    internal sealed class Block : Stmt { public List<Stmt> Body = new List<Stmt>(); }
    internal sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }
    internal sealed class WhileStmt : Stmt { public List<Tok> Cond; public Stmt Body; }

    internal static class Lexer
    {
        public static List<Tok> Tokenize(string s)
        {
            var list = new List<Tok>();
            var i = 0;
            var sp = false;
            while (i < s.Length)
            {
                var c = s[i];
                if (char.IsWhiteSpace(c)) { sp = true; i++; continue; }
                if (c == '-' && i + 1 < s.Length && s[i + 1] == '-')
                {
                    while (i < s.Length && s[i] != '\n') i++;
                    sp = true; continue;
                }
                if (c == '/' && i + 1 < s.Length && s[i + 1] == '*')
                {
                    var depth = 0;
                    do
                    {
                        if (s[i] == '/' && i + 1 < s.Length && s[i + 1] == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && i + 1 < s.Length && s[i + 1] == '/') { depth--; i += 2; }
                        else i++;
                    } while (depth > 0 && i < s.Length);
                    sp = true; continue;
                }
                var t = new Tok { Sp = sp };
                sp = false;
                if ((c == 'N' || c == 'n') && i + 1 < s.Length && s[i + 1] == '\'') { i++; c = '\''; }
                if (c == '\'')
                {
                    t.K = TK.Str; t.T = Quoted(s, ref i, '\'', '\'');
                }
                else if (c == '[')
                {
                    t.K = TK.Quoted; t.T = Quoted(s, ref i, '[', ']');
                }
                else if (c == '"')
                {
                    t.K = TK.Quoted; t.T = Quoted(s, ref i, '"', '"');
                }
                else if (c == '0' && i + 1 < s.Length && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    var st = i + 2; i = st;
                    while (i < s.Length && Uri.IsHexDigit(s[i])) i++;
                    t.K = TK.Bin; t.T = s.Substring(st, i - st);
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < s.Length && char.IsDigit(s[i + 1])))
                {
                    var st = i;
                    while (i < s.Length && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < s.Length && (s[i] == 'e' || s[i] == 'E') && i + 1 < s.Length && (char.IsDigit(s[i + 1]) || s[i + 1] == '-' || s[i + 1] == '+'))
                    {
                        i += 2;
                        while (i < s.Length && char.IsDigit(s[i])) i++;
                    }
                    t.K = TK.Num; t.T = s.Substring(st, i - st);
                }
                else if (c == '@' || c == '#' || c == '_' || char.IsLetter(c))
                {
                    var st = i;
                    i++;
                    while (i < s.Length && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    t.T = s.Substring(st, i - st);
                    t.K = c == '@' ? TK.Var : TK.Word;
                }
                else
                {
                    var two = i + 1 < s.Length ? s.Substring(i, 2) : "";
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>" || two == "+=" || two == "-=" || two == "*=" || two == "/=")
                    {
                        t.T = two; i += 2;
                    }
                    else { t.T = c.ToString(); i++; }
                    t.K = TK.Op;
                }
                list.Add(t);
            }
            return list;
        }

        private static string Quoted(string s, ref int i, char open, char close)
        {
            var sb = new StringBuilder();
            i++;
            while (i < s.Length)
            {
                if (s[i] == close)
                {
                    if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; }
                    i++;
                    return sb.ToString();
                }
                sb.Append(s[i++]);
            }
            throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.");
        }

        private static readonly HashSet<string> Starters = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "insert", "update", "delete", "create", "alter", "drop", "declare", "set", "if", "else", "begin", "end",
            "commit", "rollback", "exec", "execute", "use", "print", "backup", "dbcc", "return", "while", "truncate", "with",
            "save", "raiserror", "throw", "go", "restore", "merge", "grant", "revoke", "deny", "checkpoint", "waitfor", "break", "continue"
        };

        private static bool IsCte(List<Tok> t, int i) =>
            i + 2 < t.Count && t[i + 1].IsName && (t[i + 2].Is("as") || t[i + 2].IsOp("("));

        // End (exclusive) of the simple statement that starts at t[start].
        public static int StatementEnd(List<Tok> t, int start)
        {
            var first = t[start].L;
            if ((first == "create" || first == "alter") && start + 1 < t.Count &&
                (t[start + 1].Is("procedure") || t[start + 1].Is("proc") || (t[start + 1].Is("or") && start + 3 < t.Count && (t[start + 3].Is("procedure") || t[start + 3].Is("proc")))))
                return t.Count; // CREATE PROCEDURE is the whole batch
            var depth = 0;
            var caseDepth = 0;
            var seenBody = false; // INSERT's SELECT/EXEC/VALUES, WITH's main statement, UPDATE's SET
            for (var i = start + 1; i < t.Count; i++)
            {
                var k = t[i];
                if (k.IsOp("(")) { depth++; continue; }
                if (k.IsOp(")")) { depth--; continue; }
                if (depth > 0) continue;
                if (k.IsOp(";")) return i;
                if (k.K != TK.Word) continue;
                var w = k.L;
                if (w == "case") { caseDepth++; continue; }
                if (w == "end" && caseDepth > 0) { caseDepth--; continue; }
                if (first == "insert" && w == "values") seenBody = true;
                if (caseDepth > 0 || !Starters.Contains(w)) continue;
                var prev = t[i - 1];
                if ((prev.Is("on") && (w == "delete" || w == "update")) || prev.Is("union") || prev.Is("all") || prev.Is("except") || prev.Is("intersect")) continue;
                if (w == "with" && !IsCte(t, i)) continue;
                if (first == "begin" || first == "commit" || first == "rollback" || first == "save")
                {
                    if (w == "transaction" || w == "tran") continue;
                }
                if ((first == "create" || first == "alter") && (prev.Is("as") || w == "set" || w == "with" || w == "drop" || w == "alter")) continue;
                if ((first == "insert") && !seenBody && (w == "select" || w == "exec" || w == "execute" || w == "with")) { seenBody = true; continue; }
                if (first == "update" && !seenBody && w == "set") { seenBody = true; continue; }
                if (first == "with" && !seenBody && (w == "select" || w == "insert" || w == "update" || w == "delete")) { seenBody = true; if (w == "update") first = "update"; continue; }
                if (first == "declare" && (w == "select" || w == "set") && prev.IsOp("=")) continue;
                if (first == "backup" || first == "restore") { if (w == "with") continue; }
                return i;
            }
            return t.Count;
        }

        // T-SQL text of tokens (to store a procedure body and parse it again when the procedure runs).
        public static string Text(IEnumerable<Tok> toks)
        {
            var sb = new StringBuilder();
            foreach (var k in toks)
            {
                if (sb.Length > 0 && (k.Sp || ((k.K == TK.Word || k.K == TK.Var || k.K == TK.Num) && (char.IsLetterOrDigit(sb[sb.Length - 1]) || sb[sb.Length - 1] == '_'))))
                    sb.Append(' ');
                sb.Append(k.K switch
                {
                    TK.Quoted => "[" + k.T.Replace("]", "]]") + "]",
                    TK.Str => "N'" + k.T.Replace("'", "''") + "'",
                    TK.Bin => "0x" + k.T,
                    _ => k.T
                });
            }
            return sb.ToString();
        }

        public static List<Stmt> Parse(List<Tok> t)
        {
            var pos = 0;
            var list = new List<Stmt>();
            while (pos < t.Count)
            {
                var s = ParseOne(t, ref pos);
                if (s != null) list.Add(s);
            }
            return list;
        }

        private static Stmt ParseOne(List<Tok> t, ref int pos)
        {
            while (pos < t.Count && t[pos].IsOp(";")) pos++;
            if (pos >= t.Count) return null;
            var k = t[pos];
            if (k.Is("go")) { pos++; return null; }
            if (k.Is("begin") && !(pos + 1 < t.Count && (t[pos + 1].Is("tran") || t[pos + 1].Is("transaction") || t[pos + 1].Is("distributed"))))
            {
                var b = new Block();
                pos++;
                var isTry = pos < t.Count && (t[pos].Is("try") || t[pos].Is("catch"));
                if (isTry) pos++;
                while (pos < t.Count && !t[pos].Is("end"))
                {
                    var s = ParseOne(t, ref pos);
                    if (s != null) b.Body.Add(s);
                    while (pos < t.Count && t[pos].IsOp(";")) pos++;
                }
                pos++; // END
                if (isTry && pos < t.Count && (t[pos].Is("try") || t[pos].Is("catch"))) pos++;
                return b;
            }
            if (k.Is("if") || k.Is("while"))
            {
                var isIf = k.Is("if");
                pos++;
                var start = pos;
                var depth = 0;
                while (pos < t.Count)
                {
                    var c = t[pos];
                    if (c.IsOp("(")) depth++;
                    else if (c.IsOp(")")) depth--;
                    else if (depth == 0 && c.K == TK.Word && Starters.Contains(c.T) && pos > start && !t[pos - 1].Is("not") && !c.Is("end")) break;
                    pos++;
                }
                var cond = t.GetRange(start, pos - start);
                var then = ParseOne(t, ref pos);
                if (!isIf) return new WhileStmt { Cond = cond, Body = then };
                var save = pos;
                while (pos < t.Count && t[pos].IsOp(";")) pos++;
                Stmt els = null;
                if (pos < t.Count && t[pos].Is("else")) { pos++; els = ParseOne(t, ref pos); }
                else pos = save;
                return new IfStmt { Cond = cond, Then = then, Else = els };
            }
            var end = StatementEnd(t, pos);
            var st = new Simple { Toks = t.GetRange(pos, end - pos) };
            pos = end;
            return st;
        }
    }

    internal sealed class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class;
        public SqlError(int number, string message, byte cls = 16) : base(message) { Number = number; Class = cls; }
    }
}
