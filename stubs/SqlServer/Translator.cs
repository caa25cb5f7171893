// SQL Server stand-in: rewrites one T-SQL statement (as EF6's SQL Server provider and the SELLEZO code write them)
// into PostgreSQL. Identifiers become lower-case quoted names (SQL Server's are case-insensitive), string columns
// citext, bit boolean, TOP a LIMIT, CONVERT/ISNULL/COUNT/SUM/DATEDIFF etc. their PostgreSQL forms or the helper
// functions that Backend.Setup creates in every database.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class Translator
    {
        private static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "select", "from", "where", "and", "or", "not", "null", "is", "in", "as", "on", "join", "inner", "left", "right", "outer",
            "full", "cross", "order", "by", "group", "having", "asc", "desc", "distinct", "union", "all", "except", "intersect",
            "exists", "case", "when", "then", "else", "end", "like", "escape", "between", "insert", "into", "values", "update", "set",
            "delete", "create", "table", "unique", "primary", "foreign", "references", "constraint", "cascade",
            "alter", "add", "drop", "offset", "fetch", "over", "partition", "cast", "true", "false",
            "current_timestamp", "current_date", "collate", "any", "some", "lateral", "returning", "similar"
        };

        // Words that are keywords only right after another keyword or a number (else they are names).
        private static readonly HashSet<string> SoftKeywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "first", "next", "row", "rows", "only", "nulls", "last", "key", "default", "column", "index", "schema", "view",
            "check", "no", "action", "generated", "always", "identity", "include", "temp", "temporary", "if", "recursive",
            "database", "restrict", "using", "limit", "precision", "varying", "with"
        };

        public readonly HashSet<string> Params = new HashSet<string>();
        public readonly List<string> OtherDatabases = new List<string>();
        public Func<string, bool> IsTableVar = _ => false;
        public Func<string, string> SysVar = _ => "null";
        public string CurrentDatabase;
        public readonly Dictionary<string, string> Aliases = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public readonly Dictionary<string, string> Mentioned = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public bool SelectStar;
        public readonly List<(string, string)> TableColumns = new List<(string, string)>();
        private string _table;
        private List<Tok> _t;

        public string Translate(List<Tok> toks)
        {
            _t = new List<Tok>(toks);
            for (var i = 0; i < _t.Count; i++)
            {
                var k = _t[i];
                if (IsNameToken(k) && (_t[0].Is("create") || _t[0].Is("alter"))) Names.Record(k.T);
                if (i > 0 && _t[i - 1].Is("as") && (k.IsName || k.K == TK.Str)) Aliases[k.T] = k.T;
                else if (IsNameToken(k) && !(i + 1 < _t.Count && _t[i + 1].IsOp("(")) && !Mentioned.ContainsKey(k.T)) Mentioned[k.T] = k.T;
                if (k.IsOp("*") && i > 0 && (_t[i - 1].Is("select") || _t[i - 1].IsOp(",") || _t[i - 1].IsOp(".") || _t[i - 1].Is("distinct"))) SelectStar = true;
            }
            var first = _t[0].L;
            if (first == "create") CreateStatement();
            else if (first == "alter" && _t.Count > 1 && _t[1].Is("table")) AlterTable();
            else if (first == "drop" && _t.Count > 1 && _t[1].Is("index")) DropIndex();
            if (first == "insert" && _t.Count > 1 && !_t[1].Is("into")) _t.Insert(1, new Tok { K = TK.Word, T = "into", Sp = true });
            if (first == "delete" && _t.Count > 1 && !_t[1].Is("from") && !_t[1].Is("top")) _t.Insert(1, new Tok { K = TK.Word, T = "from", Sp = true });
            if ((first == "update" || first == "delete") && _t.Count > 1) UpdateDeleteTopOrFrom();
            ThreePartNames();
            TableHints();
            Apply();
            Pivot();
            Top();
            Output();
            OpenRowset();
            return Emit();
        }

        public static bool IsNameToken(Tok k) =>
            k.K == TK.Quoted || (k.K == TK.Word && !Keywords.Contains(k.T) && !SoftKeywords.Contains(k.T));

        // ---- structural rewrites -------------------------------------------------------------------------------

        private int Match(int open)
        {
            var depth = 0;
            for (var i = open; i < _t.Count; i++)
            {
                if (_t[i].IsOp("(")) depth++;
                else if (_t[i].IsOp(")") && --depth == 0) return i;
            }
            throw new SqlError(102, "Incorrect syntax near '('.");
        }

        private static string ShortName(string n)
        {
            n = n.ToLowerInvariant();
            if (Encoding.UTF8.GetByteCount(n) <= 63) return n;
            var h = (uint)n.Aggregate(17, (a, ch) => a * 31 + ch);
            return n.Substring(0, 50) + "_" + h.ToString("x8");
        }

        private static Tok Ident(string n) => Tok.Raw("\"" + ShortName(n).Replace("\"", "\"\"") + "\"");

        public static string MapType(string name, List<string> args)
        {
            var a = args.Count > 0 ? "(" + string.Join(",", args) + ")" : "";
            switch (name.ToLowerInvariant())
            {
                case "int": case "integer": return "integer";
                case "bigint": return "bigint";
                case "smallint": case "tinyint": return "smallint";
                case "bit": return "boolean";
                case "nvarchar": case "varchar": case "nchar": case "char": case "ntext": case "text": case "sysname": case "xml": case "character":
                    return "citext";
                case "uniqueidentifier": return "uuid";
                case "datetime": return "timestamp(3)";
                case "datetime2": return "timestamp";
                case "smalldatetime": return "timestamp(0)";
                case "date": return "date";
                case "time": return "time";
                case "datetimeoffset": return "timestamptz";
                case "decimal": case "numeric": return "numeric" + (args.Count > 0 && args[0] != "max" ? a : "");
                case "money": return "numeric(19,4)";
                case "smallmoney": return "numeric(10,4)";
                case "float": return args.Count > 0 && int.TryParse(args[0], out var p) && p <= 24 ? "real" : "double precision";
                case "real": return "real";
                case "varbinary": case "binary": case "image": case "rowversion": case "timestamp": return "bytea";
                case "sql_variant": return "text";
                default: return null;
            }
        }

        // Replaces the type at _t[i] (name plus optional "(args)") by its PostgreSQL type; returns the next index.
        private int ReplaceType(int i)
        {
            if (i >= _t.Count || !_t[i].IsName) return i;
            var args = new List<string>();
            var end = i + 1;
            if (end < _t.Count && _t[end].IsOp("("))
            {
                var close = Match(end);
                args.AddRange(_t.Skip(end + 1).Take(close - end - 1).Where(k => !k.IsOp(",")).Select(k => k.L));
                end = close + 1;
            }
            var pg = MapType(_t[i].T, args);
            if (pg == null) return i + 1;
            _t.RemoveRange(i, end - i);
            _t.Insert(i, Tok.Raw(pg));
            return i + 1;
        }

        private void CreateStatement()
        {
            var i = 1;
            var unique = false;
            while (i < _t.Count && (_t[i].Is("unique") || _t[i].Is("clustered") || _t[i].Is("nonclustered")))
            {
                if (_t[i].Is("unique")) { unique = true; i++; }
                else _t.RemoveAt(i);
            }
            if (i < _t.Count && _t[i].Is("index"))
            {
                // CREATE [UNIQUE] INDEX name ON table (cols) -> index names are per table in SQL Server, per schema here.
                var on = _t.FindIndex(i, k => k.Is("on"));
                var name = _t[i + 1].T;
                var tableEnd = _t.FindIndex(on, k => k.IsOp("("));
                var table = _t[tableEnd - 1].T;
                _t[i + 1] = Ident(table + "$" + name);
                var close = Match(tableEnd);
                for (var j = tableEnd; j < close; j++) if (_t[j].Is("asc")) { _t.RemoveAt(j); j--; close--; }
                var with = _t.FindIndex(close, k => k.Is("with") || (k.Is("on") && k != _t[on]));
                if (with > 0) _t.RemoveRange(with, _t.Count - with);
                return;
            }
            if (unique || i >= _t.Count || !_t[i].Is("table")) return;
            if (_t[i + 1].T.StartsWith("#")) _t.Insert(i, Tok.Raw("temp"));
            var open = _t.FindIndex(i, k => k.IsOp("("));
            if (open < 0) return;
            _table = _t[open - 1].T;
            var end = Match(open);
            _t.RemoveRange(end + 1, _t.Count - end - 1); // ON [PRIMARY], TEXTIMAGE_ON ...
            ColumnDefinitions(open, end);
        }

        // Rewrites the comma-separated column and constraint definitions between _t[open] and _t[close].
        private void ColumnDefinitions(int open, int close)
        {
            var i = open + 1;
            while (i < _t.Count && !(_t[i].IsOp(")") && i >= close))
            {
                var itemStart = i;
                if (_t[i].Is("constraint") || _t[i].Is("primary") || _t[i].Is("unique") || _t[i].Is("foreign") || _t[i].Is("check") || _t[i].Is("index"))
                {
                    i = ConstraintTail(i);
                }
                else
                {
                    if (_table != null) TableColumns.Add((_table, _t[i].T));
                    i = ReplaceType(i + 1);
                    i = ColumnTail(i);
                }
                if (i < _t.Count && _t[i].IsOp(",")) i++;
                else break;
                if (i == itemStart) break;
            }
        }

        // Rest of a column definition: IDENTITY, ROWGUIDCOL, CLUSTERED, COLLATE; stops at the item's end (',' or ')').
        private int ColumnTail(int i)
        {
            var depth = 0;
            while (i < _t.Count)
            {
                var k = _t[i];
                if (k.IsOp("(")) depth++;
                else if (k.IsOp(")")) { if (depth == 0) return i; depth--; }
                else if (k.IsOp(",") && depth == 0) return i;
                else if (k.Is("identity"))
                {
                    var n = 1;
                    if (i + 1 < _t.Count && _t[i + 1].IsOp("(")) n = Match(i + 1) - i + 1;
                    _t.RemoveRange(i, n);
                    _t.Insert(i, Tok.Raw("generated by default as identity"));
                }
                else if (k.Is("rowguidcol") || k.Is("clustered") || k.Is("nonclustered") || k.Is("sparse")) { _t.RemoveAt(i); continue; }
                else if (k.Is("collate")) { _t.RemoveRange(i, 2); continue; }
                else if (k.Is("as") && depth == 0) // computed column
                {
                    _t.Insert(i, Tok.Raw("generated always"));
                    i++;
                }
                i++;
            }
            return i;
        }

        private int ConstraintTail(int i)
        {
            var depth = 0;
            while (i < _t.Count)
            {
                var k = _t[i];
                if (k.IsOp("(")) depth++;
                else if (k.IsOp(")")) { if (depth == 0) return i; depth--; }
                else if (k.IsOp(",") && depth == 0) return i;
                else if ((k.Is("asc") || k.Is("clustered") || k.Is("nonclustered")) ) { _t.RemoveAt(i); continue; }
                else if (k.Is("desc") && depth > 0) { _t.RemoveAt(i); continue; }
                else if (k.Is("with") && i + 1 < _t.Count && _t[i + 1].IsOp("(")) { _t.RemoveRange(i, Match(i + 1) - i + 1); continue; }
                else if (k.Is("on") && i + 1 < _t.Count && _t[i + 1].IsName && !_t[i + 1].Is("delete") && !_t[i + 1].Is("update")) { _t.RemoveRange(i, 2); continue; }
                i++;
            }
            return i;
        }

        private void AlterTable()
        {
            // ALTER TABLE t ADD CONSTRAINT c DEFAULT expr FOR col  ->  ALTER TABLE t ALTER COLUMN col SET DEFAULT expr
            var add = _t.FindIndex(k => k.Is("add"));
            var alterCol = _t.FindIndex(2, k => k.Is("alter"));
            var forIdx = _t.FindIndex(k => k.Is("for"));
            var def = _t.FindIndex(k => k.Is("default"));
            if (add > 0 && def > add && forIdx > def)
            {
                var col = _t[forIdx + 1];
                var expr = _t.GetRange(def + 1, forIdx - def - 1);
                _t.RemoveRange(add, _t.Count - add);
                _t.Add(Tok.Raw("alter column"));
                _t.Add(col);
                _t.Add(Tok.Raw("set default"));
                _t.AddRange(expr);
                return;
            }
            if (add > 0 && add + 1 < _t.Count && !_t[add + 1].Is("constraint") && !_t[add + 1].Is("primary") && !_t[add + 1].Is("foreign") && !_t[add + 1].Is("unique") && !_t[add + 1].Is("check"))
            {
                // ADD col type ..., col2 type ...
                var i = add + 1;
                while (i < _t.Count)
                {
                    TableColumns.Add((_t[add - 1].T, _t[i].T));
                    i = ReplaceType(i + 1);
                    i = ColumnTail(i);
                    if (i < _t.Count && _t[i].IsOp(",")) { _t.Insert(i + 1, Tok.Raw("add")); i += 2; }
                    else break;
                }
                return;
            }
            if (add > 0) { ConstraintTail(add + 1); return; }
            if (alterCol > 0 && alterCol + 2 < _t.Count && _t[alterCol + 1].Is("column"))
            {
                // ALTER COLUMN c type [NOT] NULL  ->  ALTER COLUMN c TYPE t USING c::t, ALTER COLUMN c SET/DROP NOT NULL
                var col = _t[alterCol + 2];
                var typeAt = alterCol + 3;
                ReplaceType(typeAt);
                var pgType = _t[typeAt].T;
                var rest = _t.Skip(typeAt + 1).Select(k => k.L).ToList();
                var notNull = rest.Contains("not");
                var nullable = !notNull && rest.Contains("null");
                _t.RemoveRange(alterCol, _t.Count - alterCol);
                var c = Ident(col.T).T;
                _t.Add(Tok.Raw("alter column " + c + " type " + pgType + " using " + c + "::" + pgType));
                if (notNull) _t.Add(Tok.Raw(", alter column " + c + " set not null"));
                if (nullable) _t.Add(Tok.Raw(", alter column " + c + " drop not null"));
                return;
            }
            var drop = _t.FindIndex(k => k.Is("drop"));
            if (drop > 0 && drop + 2 < _t.Count && _t[drop + 1].Is("constraint"))
            {
                // The names sys.default_constraints gives are "<table>_<column>_df": such a constraint is the column default.
                var cname = _t[drop + 2].L;
                var table = _t[drop - 1].L;
                if (cname.StartsWith(table + "_") && cname.EndsWith("_df"))
                {
                    var col = cname.Substring(table.Length + 1, cname.Length - table.Length - 4);
                    _t.RemoveRange(drop, _t.Count - drop);
                    _t.Add(Tok.Raw("alter column " + Ident(col).T + " drop default"));
                    return;
                }
            }
            if (drop > 0 && drop + 1 < _t.Count && !_t[drop + 1].Is("constraint") && !_t[drop + 1].Is("column"))
                _t.Insert(drop + 1, Tok.Raw("column"));
        }

        private void DropIndex()
        {
            // DROP INDEX [name] ON [schema].[table]
            var on = _t.FindIndex(k => k.Is("on"));
            if (on < 0) return;
            var name = _t[2].T;
            var table = _t[_t.Count - 1].T;
            var schema = on + 2 < _t.Count - 1 ? _t[on + 1] : null;
            _t.RemoveRange(2, _t.Count - 2);
            if (schema != null) { _t.Add(schema); _t.Add(new Tok { K = TK.Op, T = "." }); }
            _t.Add(Ident(table + "$" + name));
        }

        // db.schema.object and db..object: the current database is dropped; another database is noted.
        private void ThreePartNames()
        {
            for (var i = 0; i + 3 < _t.Count; i++)
            {
                if (!_t[i].IsName || !_t[i + 1].IsOp(".") || (i > 0 && _t[i - 1].IsOp("."))) continue;
                int objAt;
                if (_t[i + 2].IsOp(".") && _t[i + 3].IsName) objAt = i + 3;
                else if (_t[i + 2].IsName && _t[i + 3].IsOp(".") && i + 4 < _t.Count && _t[i + 4].IsName && !(i + 5 < _t.Count && _t[i + 5].IsOp("."))) objAt = i + 4;
                else continue;
                if (i + 4 < _t.Count && objAt == i + 4 && _t[i + 4].IsName && i + 5 < _t.Count && _t[i + 5].IsOp(".")) continue;
                var before = i > 0 ? _t[i - 1] : null;
                if (before == null || !(before.Is("from") || before.Is("join") || before.Is("into") || before.Is("update") || before.Is("table") ||
                                        before.Is("exec") || before.Is("execute") || before.Is("delete") || before.Is("insert") || before.IsOp(","))) continue;
                if (_t[i].Is("sys")) continue;
                var db = _t[i].T;
                var sys = objAt == i + 4 && _t[i + 2].Is("sys");
                if (!sys && !string.Equals(db, CurrentDatabase, StringComparison.OrdinalIgnoreCase) && !OtherDatabases.Contains(db, StringComparer.OrdinalIgnoreCase))
                    OtherDatabases.Add(db);
                if (objAt == i + 3) _t.RemoveRange(i, 3);
                else _t.RemoveRange(i, 2);
            }
        }

        private void TableHints()
        {
            for (var i = 1; i + 1 < _t.Count; i++)
            {
                if (_t[i].Is("with") && _t[i + 1].IsOp("(") && i + 2 < _t.Count && (_t[i + 2].Is("nolock") || _t[i + 2].Is("rowlock") || _t[i + 2].Is("updlock") || _t[i + 2].Is("readpast") || _t[i + 2].Is("holdlock") || _t[i + 2].Is("tablock") || _t[i + 2].Is("readuncommitted")))
                {
                    _t.RemoveRange(i, Match(i + 1) - i + 1);
                }
                else if (_t[i].IsOp("(") && (_t[i + 1].Is("nolock") || _t[i + 1].Is("readuncommitted")) && i + 2 < _t.Count && _t[i + 2].IsOp(")") && _t[i - 1].IsName)
                {
                    _t.RemoveRange(i, 3);
                }
            }
        }

        // CROSS APPLY -> CROSS JOIN LATERAL, OUTER APPLY -> LEFT JOIN LATERAL ... ON TRUE
        private void Apply()
        {
            for (var i = 0; i + 1 < _t.Count; i++)
            {
                if (!_t[i + 1].Is("apply") || !(_t[i].Is("cross") || _t[i].Is("outer"))) continue;
                var outer = _t[i].Is("outer");
                _t[i] = Tok.Raw(outer ? "left join lateral" : "cross join lateral");
                _t.RemoveAt(i + 1);
                if (!outer) continue;
                var end = i + 1;
                if (_t[end].IsOp("(")) end = Match(end) + 1; else end++;
                if (end < _t.Count && _t[end].Is("as")) end++;
                if (end < _t.Count && _t[end].IsName && !Keywords.Contains(_t[end].T)) end++;
                _t.Insert(end, Tok.Raw("on true"));
            }
        }

        // (SELECT a, b, c FROM ...) AS s PIVOT (AGG(c) FOR b IN (x, y)) AS p -> (SELECT a, AGG(c) FILTER (WHERE b = 'x') AS x,
        // ... FROM (SELECT ...) AS s GROUP BY a) AS p: grouped by the source's other columns.
        private void Pivot()
        {
            var p = _t.FindIndex(k => k.Is("pivot"));
            if (p < 0) return;
            var srcClose = _t.FindLastIndex(p, k => k.IsOp(")"));
            var srcOpen = Enumerable.Range(0, srcClose).Last(j => _t[j].IsOp("(") && Match(j) == srcClose);
            var close = Match(p + 1);
            var aggClose = Match(p + 3);
            var agg = _t.GetRange(p + 2, aggClose - p - 1);
            var col = _t[aggClose + 2];
            var used = _t.GetRange(p + 2, aggClose - p + 1).Select(k => k.L).ToList();
            var groups = new List<Tok>();
            for (int j = srcOpen + 2, depth = 0; !(depth == 0 && _t[j - 1].Is("from")); j++)
            {
                if (_t[j].IsOp("(")) depth++;
                else if (_t[j].IsOp(")")) depth--;
                else if (depth == 0 && (_t[j].IsOp(",") || _t[j].Is("from")) && !used.Contains(_t[j - 1].L)) groups.AddRange(new[] { _t[j - 1], Tok.Raw(",") });
            }
            var sel = new List<Tok> { new Tok { K = TK.Op, T = "(" }, Tok.Raw("select") };
            sel.AddRange(groups);
            foreach (var v in _t.GetRange(aggClose + 5, close - aggClose - 6).Where(k => !k.IsOp(",")))
            {
                sel.AddRange(agg);
                sel.AddRange(new[] { Tok.Raw("filter (where"), col, Tok.Raw("="), new Tok { K = TK.Str, T = v.T }, Tok.Raw(") as"), new Tok { K = TK.Quoted, T = v.T }, Tok.Raw(",") });
            }
            sel[sel.Count - 1] = Tok.Raw("from");
            sel.AddRange(_t.GetRange(srcOpen, p - srcOpen));
            sel.Add(Tok.Raw("group by"));
            sel.AddRange(groups.Take(groups.Count - 1));
            sel.Add(new Tok { K = TK.Op, T = ")" });
            _t.RemoveRange(srcOpen, close - srcOpen + 1);
            _t.InsertRange(srcOpen, sel);
        }

        // SELECT [DISTINCT] TOP (n) ... -> ... LIMIT n at the end of that SELECT's scope.
        private void Top()
        {
            for (var i = 0; i < _t.Count; i++)
            {
                if (!_t[i].Is("select")) continue;
                var at = i + 1;
                if (at < _t.Count && (_t[at].Is("distinct") || _t[at].Is("all"))) at++;
                if (at >= _t.Count || !_t[at].Is("top")) continue;
                List<Tok> n;
                if (_t[at + 1].IsOp("("))
                {
                    var close = Match(at + 1);
                    n = _t.GetRange(at + 1, close - at);
                    _t.RemoveRange(at, close - at + 1);
                }
                else
                {
                    n = new List<Tok> { _t[at + 1] };
                    _t.RemoveRange(at, 2);
                }
                if (at < _t.Count && _t[at].Is("percent")) _t.RemoveAt(at);
                var depth = 0;
                var end = i + 1;
                for (; end < _t.Count; end++)
                {
                    if (_t[end].IsOp("(")) depth++;
                    else if (_t[end].IsOp(")")) { if (depth == 0) break; depth--; }
                    else if (depth == 0 && (_t[end].IsOp(";") || _t[end].Is("union") || _t[end].Is("except") || _t[end].Is("intersect"))) break;
                }
                _t.Insert(end, Tok.Raw("limit"));
                _t.InsertRange(end + 1, n);
            }
        }

        // UPDATE/DELETE TOP (n) and UPDATE ... FROM (join naming the target table) -> WHERE ctid IN (SELECT ...).
        private void UpdateDeleteTopOrFrom()
        {
            var first = _t[0].L;
            var i = 1;
            List<Tok> top = null;
            if (_t[i].Is("top"))
            {
                var close = _t[i + 1].IsOp("(") ? Match(i + 1) : i + 1;
                top = _t.GetRange(i + 1, close - i);
                _t.RemoveRange(i, close - i + 1);
            }
            if (first == "delete")
            {
                if (!_t[1].Is("from")) _t.Insert(1, new Tok { K = TK.Word, T = "from", Sp = true });
                i = 2;
            }
            // target name (possibly schema.name)
            var targetEnd = i + 1;
            while (targetEnd + 1 < _t.Count && _t[targetEnd].IsOp(".")) targetEnd += 2;
            var target = _t.GetRange(i, targetEnd - i);
            var depth = 0;
            int from = -1, where = -1;
            for (var j = targetEnd; j < _t.Count; j++)
            {
                if (_t[j].IsOp("(")) depth++;
                else if (_t[j].IsOp(")")) depth--;
                else if (depth == 0 && _t[j].Is("from") && from < 0) from = j;
                else if (depth == 0 && _t[j].Is("where") && where < 0) where = j;
            }
            if (from < 0 && top == null) return;
            var targetName = target[target.Count - 1].T;
            var sub = new List<Tok> { Tok.Raw("where ctid in (select") };
            var alias = targetName;
            List<Tok> fromPart;
            if (from >= 0)
            {
                fromPart = _t.GetRange(from, _t.Count - from);
                // UPDATE a SET ... FROM T a: the real table is the one aliased a.
                for (var j = 1; j < fromPart.Count; j++)
                {
                    if (!fromPart[j].IsName || !string.Equals(fromPart[j].T, targetName, StringComparison.OrdinalIgnoreCase)) continue;
                    var prev = fromPart[j - 1];
                    if (prev.Is("as")) prev = fromPart[j - 2];
                    if (prev.IsName && !Keywords.Contains(prev.T) && j >= 2 && !fromPart[j - 1].IsOp("."))
                    {
                        _t[i + target.Count - 1] = prev;
                    }
                    break;
                }
            }
            else
            {
                fromPart = new List<Tok> { Tok.Raw("from") };
                fromPart.AddRange(target);
                if (where >= 0) fromPart.AddRange(_t.GetRange(where, _t.Count - where));
            }
            sub.Add(Ident(alias));
            sub.Add(new Tok { K = TK.Op, T = "." });
            sub.Add(Tok.Raw("ctid"));
            sub.AddRange(fromPart);
            if (top != null) { sub.Add(Tok.Raw("limit")); sub.AddRange(top); }
            sub.Add(Tok.Raw(")"));
            var cut = from >= 0 ? from : where >= 0 ? where : _t.Count;
            _t.RemoveRange(cut, _t.Count - cut);
            _t.AddRange(sub);
        }

        // INSERT ... OUTPUT inserted.x [INTO @t] VALUES ... -> RETURNING, or a CTE that fills the table variable.
        private void Output()
        {
            var o = _t.FindIndex(k => k.Is("output"));
            if (o < 0 || !_t[0].Is("insert") && !_t[0].Is("update") && !_t[0].Is("delete")) return;
            var end = o + 1;
            var depth = 0;
            for (; end < _t.Count; end++)
            {
                if (_t[end].IsOp("(")) depth++;
                else if (_t[end].IsOp(")")) depth--;
                else if (depth == 0 && (_t[end].Is("into") || _t[end].Is("values") || _t[end].Is("select") || _t[end].Is("where") || _t[end].Is("from") || _t[end].Is("default"))) break;
            }
            var cols = _t.GetRange(o + 1, end - o - 1).Where(k => !k.Is("inserted") && !k.Is("deleted") && !(k.IsOp("."))).ToList();
            List<Tok> into = null;
            var removeEnd = end;
            if (end < _t.Count && _t[end].Is("into"))
            {
                into = new List<Tok> { _t[end + 1] };
                removeEnd = end + 2;
                if (removeEnd < _t.Count && _t[removeEnd].IsOp("(")) { var c = Match(removeEnd); into.AddRange(_t.GetRange(removeEnd, c - removeEnd + 1)); removeEnd = c + 1; }
            }
            _t.RemoveRange(o, removeEnd - o);
            _t.Add(Tok.Raw("returning"));
            _t.AddRange(cols);
            if (into == null) return;
            _t.Insert(0, Tok.Raw("with \"__out\" as ("));
            _t.Add(Tok.Raw(") insert into"));
            _t.AddRange(into);
            _t.Add(Tok.Raw("select * from \"__out\""));
        }

        // OPENROWSET(BULK 'file', SINGLE_CLOB|SINGLE_NCLOB|SINGLE_BLOB): the file is read here and given as a VALUES row.
        private void OpenRowset()
        {
            for (var i = 0; i + 4 < _t.Count; i++)
            {
                if (!_t[i].Is("openrowset") || !_t[i + 2].Is("bulk")) continue;
                var close = Match(i + 1);
                var file = _t[i + 3].T;
                var kind = _t[close - 1].L;
                string value;
                try
                {
                    value = kind == "single_blob"
                        ? "'\\x" + System.Convert.ToHexString(System.IO.File.ReadAllBytes(Backend.LocalPath(file))) + "'::bytea"
                        : "'" + System.IO.File.ReadAllText(Backend.LocalPath(file)).Replace("'", "''") + "'";
                }
                catch (Exception)
                {
                    throw new SqlError(4860, "Cannot bulk load. The file \"" + file + "\" does not exist or you don't have file access rights.");
                }
                _t.RemoveRange(i, close - i + 1);
                _t.Insert(i, Tok.Raw("(values (" + value + "))"));
                if (i + 2 < _t.Count && _t[i + 1].Is("as") && _t[i + 2].IsName && !(i + 3 < _t.Count && _t[i + 3].IsOp("(")))
                    _t.Insert(i + 3, Tok.Raw("(bulkcolumn)"));
            }
        }

        // ---- emit ---------------------------------------------------------------------------------------------

        private string Emit()
        {
            var sb = new StringBuilder();
            for (var i = 0; i < _t.Count; i++)
            {
                var k = _t[i];
                var next = i + 1 < _t.Count ? _t[i + 1] : null;
                var prev = i > 0 ? _t[i - 1] : null;
                string s;
                switch (k.K)
                {
                    case TK.Raw: s = k.T; break;
                    case TK.Str:
                        s = prev != null && prev.Is("as") ? Ident(k.T).T : "'" + k.T.Replace("'", "''") + "'";
                        break;
                    case TK.Num: s = k.T; break;
                    case TK.Bin: s = "'\\x" + k.T + "'::bytea"; break;
                    case TK.Op:
                        s = k.T == "!<" ? ">=" : k.T == "!>" ? "<=" : k.T;
                        break;
                    case TK.Var:
                        if (k.T.StartsWith("@@")) s = SysVar(k.L);
                        else if (IsTableVar(k.L)) s = Ident(k.L).T;
                        else
                        {
                            Params.Add(k.L.Substring(1));
                            s = "@" + k.L.Substring(1) + (next != null && next.Is("is") ? "::text" : "");
                        }
                        break;
                    case TK.Quoted:
                        s = k.L == "information_schema" && next != null && next.IsOp(".") ? "tds_is" : Ident(k.T).T;
                        break;
                    default:
                        s = Word(i, k, prev, next);
                        if (s == null) continue;
                        break;
                }
                if (sb.Length > 0 && !(k.IsOp(".") || (prev != null && prev.IsOp(".")))) sb.Append(' ');
                sb.Append(s);
            }
            return sb.ToString();
        }

        private string Word(int i, Tok k, Tok prev, Tok next)
        {
            var l = k.L;
            if (next != null && next.IsOp("(") && (prev == null || !prev.IsOp(".") || l == "nextval"))
            {
                switch (l)
                {
                    case "isnull": return "coalesce";
                    case "count_big": return "count";
                    case "len": return "dbo.len";
                    case "count":
                    {
                        var close = Match(i + 1);
                        _t.Insert(close + 1, Tok.Raw("as integer)"));
                        return "cast(count";
                    }
                    case "sum": return "dbo.tsum";
                    case "serverproperty":
                        if (_t[i + 2].K == TK.Str && _t[i + 3].IsOp(")"))
                        {
                            var prop = Backend.ServerProperty(_t[i + 2].T);
                            _t.RemoveRange(i + 1, 3);
                            return prop == null ? "null::citext" : prop is int n ? n.ToString() : "'" + prop.ToString().Replace("'", "''") + "'::citext";
                        }
                        return "null::citext";
                    case "convert": return Convert(i);
                    case "datediff": case "dateadd": case "datepart": case "datename": case "datediff_big":
                        if (_t[i + 2].K == TK.Word) _t[i + 2] = Tok.Raw("'" + _t[i + 2].L + "'");
                        return "dbo." + l;
                    case "cast":
                    {
                        var close = Match(i + 1);
                        var depth = 0;
                        for (var j = i + 2; j < close; j++)
                        {
                            if (_t[j].IsOp("(")) depth++;
                            else if (_t[j].IsOp(")")) depth--;
                            else if (depth == 0 && _t[j].Is("as")) { ReplaceType(j + 1); break; }
                        }
                        return "cast";
                    }
                    case "iif":
                    {
                        var close = Match(i + 1);
                        var commas = TopLevelCommas(i + 1, close);
                        _t[close] = Tok.Raw("end)");
                        _t[commas[1]] = Tok.Raw("else");
                        _t[commas[0]] = Tok.Raw("then");
                        return "(case when";
                    }
                    default:
                        return Keywords.Contains(l) || SoftKeywords.Contains(l) || l == "exists" || l == "in" || l == "values" ? l : Ident(l).T.Trim('"') == l && IsPlain(l) ? l : Ident(l).T;
                }
            }
            if (l.StartsWith("#")) return Ident(l).T;
            if (l == "information_schema" && next != null && next.IsOp(".")) return "tds_is";
            if (prev != null && prev.Is("as")) return Ident(k.T).T;
            if (Keywords.Contains(l)) return l;
            if (SoftKeywords.Contains(l) && (prev == null || prev.K == TK.Num || prev.K == TK.Raw || (prev.K == TK.Word && (Keywords.Contains(prev.T) || SoftKeywords.Contains(prev.T))) || prev.IsOp(")") || prev.K == TK.Var))
                return l;
            if (l == "getdate" || l == "current_timestamp") return l;
            return Ident(k.T).T;
        }

        private static bool IsPlain(string l) => l.All(ch => char.IsLetterOrDigit(ch) || ch == '_');

        private List<int> TopLevelCommas(int open, int close)
        {
            var list = new List<int>();
            var depth = 0;
            for (var j = open + 1; j < close; j++)
            {
                if (_t[j].IsOp("(")) depth++;
                else if (_t[j].IsOp(")")) depth--;
                else if (depth == 0 && _t[j].IsOp(",")) list.Add(j);
            }
            return list;
        }

        // CONVERT(type, expr [, style]) -> CAST(expr AS type), or to_char for styles 20/120/121/23/104/108 to strings.
        private string Convert(int i)
        {
            var open = i + 1;
            var close = Match(open);
            var commas = TopLevelCommas(open, close);
            var typeToks = _t.GetRange(open + 1, commas[0] - open - 1);
            var typeName = typeToks[0].T;
            var args = typeToks.Skip(1).Where(k => k.K == TK.Num || k.Is("max")).Select(k => k.L).ToList();
            var pg = MapType(typeName, args) ?? typeName;
            string style = null;
            var exprEnd = close;
            if (commas.Count > 1)
            {
                style = _t[commas[1] + 1].T;
                exprEnd = commas[1];
            }
            var fmt = style switch
            {
                "20" or "120" => "YYYY-MM-DD HH24:MI:SS", "21" or "121" => "YYYY-MM-DD HH24:MI:SS.MS", "23" => "YYYY-MM-DD",
                "102" => "YYYY.MM.DD", "104" => "DD.MM.YYYY", "108" => "HH24:MI:SS", "112" => "YYYYMMDD", "103" => "DD/MM/YYYY", "126" => "YYYY-MM-DD\"T\"HH24:MI:SS.MS",
                _ => null
            };
            var expr = _t.GetRange(commas[0] + 1, exprEnd - commas[0] - 1);
            _t.RemoveRange(open + 1, close - open - 1);
            _t.InsertRange(open + 1, expr);
            var at = open + 1 + expr.Count;
            if (fmt != null && pg == "citext")
            {
                _t.Insert(at, Tok.Raw(", '" + fmt + "')::citext"));
                _t.RemoveAt(at + 1); // the ')'
                return "to_char";
            }
            _t.Insert(at, Tok.Raw("as " + pg));
            return "cast";
        }
    }

    // Spelling of every identifier seen, so result columns keep SQL Server's case (PostgreSQL gives lower case).
    internal static class Names
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, string> Map = new System.Collections.Concurrent.ConcurrentDictionary<string, string>();

        public static void Record(string name)
        {
            if (name.Length == 0 || name.StartsWith("#")) return;
            var l = name.ToLowerInvariant();
            if (l == name) Map.TryAdd(l, name); else Map[l] = name;
        }

        public static bool TryGet(string pgName, out string name) => Map.TryGetValue(pgName, out name);

        // The spelling of a column in the CREATE TABLE of its table (key "table.column").
        public static void RecordColumn(string table, string column) => Map[(table + "." + column).ToLowerInvariant()] = column;

        public static string Restore(string pgName) =>
            pgName == "?column?" ? "" : Map.TryGetValue(pgName, out var n) ? n : pgName;
    }
}
