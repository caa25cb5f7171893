// SQL Server stand-in: runs a T-SQL batch or RPC for one session. Control flow (IF/ELSE, BEGIN...END, WHILE),
// variables, USE, transactions, EXEC, and the engine-only statements (CREATE/DROP/ALTER DATABASE, BACKUP, DBCC,
// sp_spaceused, xp_instance_regread) are done here; every other statement is translated and run on PostgreSQL.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace SqlServerStandIn
{
    internal sealed class Var
    {
        public object Value;
        public NpgsqlDbType Type;
        public Col Tds;
        public string PgType;
    }

    internal sealed class ResultSet
    {
        public List<string> Names = new List<string>();
        public List<string> Types = new List<string>();
        public List<object[]> Rows = new List<object[]>();
    }

    internal sealed class ReturnException : Exception { }

    internal sealed class Executor : IDisposable
    {
        private string _db;
        private NpgsqlConnection _pg;
        private readonly int _spid;
        private Dictionary<string, Var> _vars = new Dictionary<string, Var>();
        private readonly HashSet<string> _tableVars = new HashSet<string>();
        private long _rowCount;
        private bool _inTx;
        private long _txId;
        private TdsWriter _w;
        private byte _doneToken = 0xFD;
        private List<ResultSet> _capture;

        public Executor(string db, int spid)
        {
            _db = db;
            _spid = spid;
            _pg = Backend.Open(db);
        }

        public void Dispose()
        {
            try { if (_inTx) Pg("ROLLBACK"); } catch (Exception) { }
            _pg?.Dispose();
        }

        public void Reset(string loginDb)
        {
            if (_inTx) { Pg("ROLLBACK"); _inTx = false; }
            if (!string.Equals(_db, loginDb, StringComparison.OrdinalIgnoreCase)) Use(loginDb, null);
            Pg("DISCARD TEMP");
        }

        private void Pg(string sql)
        {
            Backend.TraceSql("[" + _spid + "] " + sql);
            using var cmd = new NpgsqlCommand(sql, _pg);
            cmd.ExecuteNonQuery();
        }

        private byte[] TxDescriptor => BitConverter.GetBytes(_txId);

        public void Begin(TdsWriter w)
        {
            if (_inTx) return;
            Pg("BEGIN");
            _inTx = true;
            _txId = DateTime.UtcNow.Ticks ^ _spid;
            w.EnvChangeBytes(8, TxDescriptor, null);
        }

        public void Commit(TdsWriter w)
        {
            if (!_inTx) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            _inTx = false;
            Pg("COMMIT");
            w.EnvChangeBytes(9, null, TxDescriptor);
        }

        public void Rollback(TdsWriter w)
        {
            if (!_inTx) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            _inTx = false;
            Pg("ROLLBACK");
            w.EnvChangeBytes(10, null, TxDescriptor);
        }

        private void Use(string db, TdsWriter w)
        {
            if (!Backend.DatabaseExists(db))
                throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            if (_inTx) throw new SqlError(3902, "USE inside a transaction is not supported by the stand-in.");
            var c = Backend.Open(db);
            _pg.Dispose();
            _pg = c;
            var old = _db;
            _db = Backend.GetComment(db)[0];
            w?.EnvChange(1, _db, old);
        }

        // ---- entry points ---------------------------------------------------------------------------------------

        public void RunBatch(string sql, List<RpcParam> ps, TdsWriter w, bool inProc)
        {
            _w = w;
            _doneToken = inProc ? (byte)0xFF : (byte)0xFD;
            _vars = new Dictionary<string, Var>();
            if (ps != null) foreach (var p in ps) _vars[p.Name.TrimStart('@').ToLowerInvariant()] = FromRpc(p);
            Backend.TraceSql("[" + _spid + "] T-SQL: " + sql);
            var ok = true;
            try
            {
                var stmts = Lexer.Parse(Lexer.Tokenize(sql));
                ExecList(stmts);
            }
            catch (ReturnException) { }
            catch (Exception e)
            {
                ok = false;
                ReportError(e);
            }
            finally
            {
                foreach (var t in _tableVars) { try { Pg("DROP TABLE IF EXISTS \"" + t + "\""); } catch (Exception) { } }
                _tableVars.Clear();
            }
            if (!inProc) w.Done(0xFD, 0, 0, 0);
            else LastOk = ok;
        }

        public bool LastOk;

        private void ReportError(Exception e)
        {
            if (_inTx && !(e is SqlError)) { try { Pg("ROLLBACK TO SAVEPOINT tds_stmt"); } catch (Exception) { } }
            int number; byte cls = 16; string msg;
            switch (e)
            {
                case SqlError se: number = se.Number; cls = se.Class; msg = se.Message; break;
                case PostgresException pe: (number, msg) = MapError(pe, _lastTr); Backend.Log("[" + _spid + "] " + pe.SqlState + " " + pe.MessageText + " in: " + pe.InternalQuery + " " + LastSql); break;
                default: number = 50000; msg = e.Message; Backend.Log("[" + _spid + "] " + e); break;
            }
            _w.Message(true, number, cls, msg);
            _w.Done(_doneToken, 0x02 | 0x01, 0, 0);
        }

        private string LastSql;

        private Translator _lastTr;

        private (int, string) MapError(PostgresException e, Translator tr)
        {
            string Spelled(string n) => tr != null && tr.Mentioned.TryGetValue(n, out var m) ? m : Names.Restore(n);
            string Quoted(string s)
            {
                var a = s.IndexOf('"'); var b = a >= 0 ? s.IndexOf('"', a + 1) : -1;
                return b > a ? s.Substring(a + 1, b - a - 1) : s;
            }
            var obj = Names.Restore(e.TableName ?? "");
            switch (e.SqlState)
            {
                case "23505":
                    return (2627, "Violation of " + (e.ConstraintName != null && e.ConstraintName.StartsWith("pk", StringComparison.OrdinalIgnoreCase) ? "PRIMARY KEY" : "UNIQUE KEY") + " constraint '" + Names.Restore(e.ConstraintName ?? "") +
                                  "'. Cannot insert duplicate key in object '" + (e.SchemaName ?? "dbo") + "." + obj + "'. " + e.Detail);
                case "23503":
                    return (547, "The statement conflicted with the FOREIGN KEY constraint \"" + Names.Restore(e.ConstraintName ?? "") + "\". The conflict occurred in database \"" + _db + "\", table \"" + (e.SchemaName ?? "dbo") + "." + obj + "\". " + e.Detail);
                case "23502":
                    return (515, "Cannot insert the value NULL into column '" + Names.Restore(e.ColumnName ?? "") + "', table '" + _db + "." + (e.SchemaName ?? "dbo") + "." + obj + "'; column does not allow nulls. INSERT fails.");
                case "42P01": return (208, "Invalid object name '" + Spelled(Quoted(e.MessageText)) + "'.");
                case "42703": return (207, "Invalid column name '" + Spelled(Quoted(e.MessageText).Split('.').Last()) + "'.");
                case "42P07": return (2714, "There is already an object named '" + Names.Restore(Quoted(e.MessageText)) + "' in the database.");
                case "22001": return (8152, "String or binary data would be truncated.");
                case "22012": return (8134, "Divide by zero error encountered.");
                case "40P01": return (1205, "Transaction was deadlocked on lock resources with another process and has been chosen as the deadlock victim. Rerun the transaction.");
                case "42601": return (102, "Incorrect syntax: " + e.MessageText);
                case "42883": return (195, e.MessageText + " (not a recognized built-in function name)");
                case "22P02": case "22007": case "22008": return (245, "Conversion failed: " + e.MessageText);
                default: return (50000, e.MessageText);
            }
        }

        public void RunRpc(string proc, List<RpcParam> ps, TdsWriter w)
        {
            _w = w;
            var name = proc.Split('.').Last().Trim('[', ']').ToLowerInvariant();
            var ok = true;
            if (name == "sp_executesql")
            {
                var sql = ps.Count > 0 ? Convert.ToString(ps[0].Value) : "";
                var rest = ps.Skip(2).ToList();
                RunBatch(sql, rest, w, true);
                ok = LastOk;
                w.ReturnStatus(ok ? 0 : 1);
                ReturnValues(rest);
            }
            else if (name == "sp_reset_connection" || name == "sp_prepare" || name == "sp_unprepare")
            {
                w.ReturnStatus(0);
            }
            else
            {
                _doneToken = 0xFF;
                _vars = new Dictionary<string, Var>();
                foreach (var p in ps) _vars[p.Name.TrimStart('@').ToLowerInvariant()] = FromRpc(p);
                try
                {
                    Procedure(name, ps.Select(p => (p.Name.TrimStart('@').ToLowerInvariant(), _vars[p.Name.TrimStart('@').ToLowerInvariant()])).ToList());
                }
                catch (Exception e) { ok = false; ReportError(e); }
                w.ReturnStatus(ok ? 0 : 1);
                ReturnValues(ps);
            }
            w.Done(0xFE, ok ? 0 : 0x02, 0, 0);
        }

        private void ReturnValues(List<RpcParam> ps)
        {
            for (var i = 0; i < ps.Count; i++)
            {
                var p = ps[i];
                if (!p.Output) continue;
                var v = _vars.TryGetValue(p.Name.TrimStart('@').ToLowerInvariant(), out var x) ? x.Value : DBNull.Value;
                _w.B(0xAC);
                _w.U16(i);
                _w.BVarChar(p.Name);
                _w.B(1);
                _w.I32(0);
                _w.U16(0x0009);
                var c = p.Type;
                if (c.Type == 0x30 || c.Type == 0x34 || c.Type == 0x38 || c.Type == 0x7F) c = new Col { Type = 0x26, Len = c.Type == 0x30 ? 1 : c.Type == 0x34 ? 2 : c.Type == 0x38 ? 4 : 8 };
                if (c.Type == 0xA7 || c.Type == 0xAF || c.Type == 0xEF) c = new Col { Type = 0xE7, Len = c.Len, Plp = c.Plp };
                _w.TypeInfo(c);
                _w.Value(c, v is DBNull ? null : v);
            }
        }

        private static Var FromRpc(RpcParam p)
        {
            var v = new Var { Value = p.Value ?? DBNull.Value, Tds = p.Type };
            switch (p.Type.Type)
            {
                case 0x30: case 0x34: v.Type = NpgsqlDbType.Smallint; if (v.Value is short s) v.Value = s; break;
                case 0x38: v.Type = NpgsqlDbType.Integer; break;
                case 0x7F: v.Type = NpgsqlDbType.Bigint; break;
                case 0x26: v.Type = p.Type.Len == 8 ? NpgsqlDbType.Bigint : p.Type.Len == 4 ? NpgsqlDbType.Integer : NpgsqlDbType.Smallint; break;
                case 0x32: case 0x68: v.Type = NpgsqlDbType.Boolean; break;
                case 0x3B: v.Type = NpgsqlDbType.Real; break;
                case 0x3E: v.Type = NpgsqlDbType.Double; break;
                case 0x6D: v.Type = p.Type.Len == 4 ? NpgsqlDbType.Real : NpgsqlDbType.Double; break;
                case 0x24: v.Type = NpgsqlDbType.Uuid; break;
                case 0x3A: case 0x3D: case 0x6F: case 0x2A: v.Type = NpgsqlDbType.Timestamp; break;
                case 0x28: v.Type = NpgsqlDbType.Date; break;
                case 0x29: v.Type = NpgsqlDbType.Time; break;
                case 0x2B: v.Type = NpgsqlDbType.TimestampTz; if (v.Value is DateTimeOffset o) v.Value = o.ToUniversalTime(); break;
                case 0x6A: case 0x6C: case 0x3C: case 0x7A: case 0x6E: v.Type = NpgsqlDbType.Numeric; break;
                case 0xA5: case 0xAD: case 0x22: v.Type = NpgsqlDbType.Bytea; break;
                default: v.Type = NpgsqlDbType.Unknown; break;
            }
            if (v.Value is short sh && v.Type == NpgsqlDbType.Smallint) v.Value = sh;
            return v;
        }

        // ---- statements -----------------------------------------------------------------------------------------

        private void ExecList(List<Stmt> list)
        {
            foreach (var s in list) Exec(s);
        }

        private void Exec(Stmt s)
        {
            switch (s)
            {
                case Block b: ExecList(b.Body); break;
                case IfStmt i:
                    if (Condition(i.Cond)) { if (i.Then != null) Exec(i.Then); }
                    else if (i.Else != null) Exec(i.Else);
                    break;
                case WhileStmt wh:
                    for (var n = 0; n < 100000 && Condition(wh.Cond); n++) Exec(wh.Body);
                    break;
                case Simple sm: Simple(sm.Toks); break;
            }
        }

        private bool Condition(List<Tok> cond)
        {
            var t = new List<Tok> { Tok.Raw("select case when") };
            t.AddRange(cond);
            t.Add(Tok.Raw("then 1 else 0 end"));
            var rs = Query(t);
            return rs.Rows.Count > 0 && Convert.ToInt32(rs.Rows[0][0]) == 1;
        }

        private object Scalar(List<Tok> expr)
        {
            var t = new List<Tok> { Tok.Raw("select") };
            t.AddRange(expr);
            var rs = Query(t);
            return rs.Rows.Count > 0 ? rs.Rows[0][0] : DBNull.Value;
        }

        private ResultSet Query(List<Tok> t)
        {
            var save = _capture;
            _capture = new List<ResultSet>();
            try
            {
                RunTranslated(t, true);
                return _capture.Count > 0 ? _capture[0] : new ResultSet();
            }
            finally { _capture = save; }
        }

        private static List<List<Tok>> SplitTop(List<Tok> t, int from, int to, string sep = ",")
        {
            var res = new List<List<Tok>>();
            var cur = new List<Tok>();
            var depth = 0;
            for (var i = from; i < to; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")")) depth--;
                if (depth == 0 && t[i].IsOp(sep)) { res.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(t[i]);
            }
            if (cur.Count > 0) res.Add(cur);
            return res;
        }

        private void Simple(List<Tok> t)
        {
            var first = t[0].L;
            var second = t.Count > 1 ? t[1].L : "";
            switch (first)
            {
                case "use": Use(t[1].T, _w); return;
                case "declare": Declare(t); return;
                case "set":
                    if (t.Count > 2 && t[1].K == TK.Var) { SetVar(t); return; }
                    return; // session options (NOCOUNT, XACT_ABORT, ANSI_*, IDENTITY_INSERT, isolation level, ...)
                case "begin": Begin(_w); return;
                case "commit": if (_inTx) Commit(_w); return;
                case "rollback":
                    if (t.Count > 2 && (second == "tran" || second == "transaction") && t[2].K != TK.Op && _inTx)
                    {
                        Pg("ROLLBACK TO SAVEPOINT \"" + t[2].L + "\"");
                        return;
                    }
                    Rollback(_w); return;
                case "save":
                    if (_inTx) Pg("SAVEPOINT \"" + t[t.Count - 1].L + "\"");
                    return;
                case "exec": case "execute": Execute(t, 1); return;
                case "print": _w.Message(false, 0, 0, Convert.ToString(Scalar(t.Skip(1).ToList()))); return;
                case "raiserror": RaisError(t); return;
                case "throw":
                {
                    var parts = SplitTop(t, 1, t.Count);
                    throw new SqlError(Convert.ToInt32(Scalar(parts[0])), Convert.ToString(Scalar(parts[1])));
                }
                case "return": throw new ReturnException();
                case "backup": Backup(t); return;
                case "restore":
                {
                    // RESTORE VERIFYONLY FROM DISK = 'file': the dump file must be there and readable.
                    if (second != "verifyonly") throw new SqlError(3101, "RESTORE is not supported by the SQL Server stand-in.");
                    var file = NameArg(t[t.FindIndex(k => k.Is("disk")) + 2]);
                    var local = Backend.LocalPath(file);
                    if (!File.Exists(local) || new FileInfo(local).Length == 0)
                        throw new SqlError(3201, "Cannot open backup device '" + file + "'. Operating system error 2(The system cannot find the file specified.).");
                    _w.Message(false, 0, 0, "The backup set on file 1 is valid.");
                    _w.Done(_doneToken, 0x01, 0, 0);
                    return;
                }
                case "dbcc": Dbcc(t); return;
                case "checkpoint": case "grant": case "revoke": case "deny": return;
                case "waitfor":
                    if (second == "delay") System.Threading.Thread.Sleep(TimeSpan.Parse(Convert.ToString(Scalar(t.Skip(2).ToList())), CultureInfo.InvariantCulture));
                    return;
                case "truncate":
                    RunTranslated(t.Concat(new[] { Tok.Raw("restart identity") }).ToList(), false);
                    return;
            }
            if (second == "database" && (first == "create" || first == "drop" || first == "alter")) { Database(t); return; }
            if ((first == "create" || first == "alter") && (second == "procedure" || second == "proc" || second == "or")) { DefineProcedure(t); return; }
            if (first == "drop" && (second == "procedure" || second == "proc")) { DropProcedure(t); return; }
            if (first == "create" && (second == "function" || second == "trigger"))
                throw new SqlError(50000, "CREATE " + second.ToUpperInvariant() + " is not supported by the SQL Server stand-in.");
            if (first == "alter" && second == "index")
            {
                // ALTER INDEX ALL|name ON table REBUILD|REORGANIZE: the table's indexes are rebuilt.
                var on = t.FindIndex(k => k.Is("on"));
                if (t.Any(k => k.Is("rebuild")))
                    RunTranslated(new List<Tok> { Tok.Raw("reindex table") }.Concat(t.Skip(on + 1).TakeWhile(k => !k.Is("rebuild") && !k.Is("with"))).ToList(), false);
                else _w.Done(_doneToken, 0x01, 0, 0);
                return;
            }
            if (first == "select" && t.Count > 2 && t[1].K == TK.Var && t[2].IsOp("=")) { SelectAssign(t); return; }
            if (first == "insert")
            {
                var ex = IndexTop(t, k => k.Is("exec") || k.Is("execute"));
                if (ex > 0) { InsertExec(t, ex); return; }
            }
            var tr = RunTranslated(t, false);
            if (first == "create" || first == "alter")
            {
                foreach (var (table, column) in tr.TableColumns) Names.RecordColumn(table, column);
                Backend.SaveNames(_pg, t.Where(Translator.IsNameToken).Select(k => (k.T.ToLowerInvariant(), k.T))
                    .Concat(tr.TableColumns.Select(x => ((x.Item1 + "." + x.Item2).ToLowerInvariant(), x.Item2))).Distinct());
            }
        }

        private static int IndexTop(List<Tok> t, Func<Tok, bool> f)
        {
            var depth = 0;
            for (var i = 0; i < t.Count; i++)
            {
                if (t[i].IsOp("(")) depth++;
                else if (t[i].IsOp(")")) depth--;
                else if (depth == 0 && f(t[i])) return i;
            }
            return -1;
        }

        private void Declare(List<Tok> t)
        {
            foreach (var item in SplitTop(t, 1, t.Count))
            {
                var name = item[0].L.TrimStart('@');
                var i = 1;
                if (i < item.Count && item[i].Is("as")) i++;
                if (i < item.Count && item[i].Is("table"))
                {
                    var tv = "@" + name;
                    _tableVars.Add(tv);
                    var create = new List<Tok> { new Tok { K = TK.Word, T = "create" }, new Tok { K = TK.Word, T = "table" }, new Tok { K = TK.Word, T = "#" + tv } };
                    create.AddRange(item.Skip(i + 1));
                    var tr = new Translator { CurrentDatabase = _db };
                    var sql = tr.Translate(create).Replace("\"#@", "\"@");
                    Pg("DROP TABLE IF EXISTS \"" + tv + "\"");
                    Pg(sql);
                    continue;
                }
                if (i < item.Count && item[i].Is("cursor")) continue;
                var typeName = i < item.Count ? item[i].T : "sql_variant";
                var args = new List<string>();
                var j = i + 1;
                if (j < item.Count && item[j].IsOp("("))
                {
                    while (j < item.Count && !item[j].IsOp(")")) { if (item[j].K == TK.Num || item[j].Is("max")) args.Add(item[j].L); j++; }
                    j++;
                }
                var pgType = Translator.MapType(typeName, args) ?? "text";
                var v = new Var { Value = DBNull.Value, PgType = pgType, Type = NpgsqlType(pgType) };
                _vars[name] = v;
                if (j < item.Count && item[j].IsOp("=")) Assign(v, Scalar(Cast(item.Skip(j + 1).ToList(), pgType)));
            }
        }

        private static List<Tok> Cast(List<Tok> expr, string pgType)
        {
            var t = new List<Tok> { Tok.Raw("cast((") };
            t.AddRange(expr);
            t.Add(Tok.Raw(") as " + pgType + ")"));
            return t;
        }

        private static NpgsqlDbType NpgsqlType(string pg)
        {
            if (pg.StartsWith("timestamp(") || pg == "timestamp") return NpgsqlDbType.Timestamp;
            if (pg.StartsWith("numeric")) return NpgsqlDbType.Numeric;
            return pg switch
            {
                "integer" => NpgsqlDbType.Integer, "bigint" => NpgsqlDbType.Bigint, "smallint" => NpgsqlDbType.Smallint,
                "boolean" => NpgsqlDbType.Boolean, "uuid" => NpgsqlDbType.Uuid, "date" => NpgsqlDbType.Date, "time" => NpgsqlDbType.Time,
                "timestamptz" => NpgsqlDbType.TimestampTz, "double precision" => NpgsqlDbType.Double, "real" => NpgsqlDbType.Real,
                "bytea" => NpgsqlDbType.Bytea, _ => NpgsqlDbType.Unknown
            };
        }

        private static void Assign(Var v, object value)
        {
            v.Value = value ?? DBNull.Value;
            if (v.Type == NpgsqlDbType.Unknown && value is string) return;
            if (value is DBNull) return;
            if (v.Type == NpgsqlDbType.Unknown || v.PgType == null)
                v.Type = value switch
                {
                    int _ => NpgsqlDbType.Integer, long _ => NpgsqlDbType.Bigint, short _ => NpgsqlDbType.Smallint, bool _ => NpgsqlDbType.Boolean,
                    Guid _ => NpgsqlDbType.Uuid, DateTime _ => NpgsqlDbType.Timestamp, decimal _ => NpgsqlDbType.Numeric, double _ => NpgsqlDbType.Double,
                    byte[] _ => NpgsqlDbType.Bytea, _ => NpgsqlDbType.Unknown
                };
            if (v.Type == NpgsqlDbType.Unknown && !(value is string)) v.Value = Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private Var GetVar(string name)
        {
            if (!_vars.TryGetValue(name.TrimStart('@').ToLowerInvariant(), out var v))
                throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".", 15);
            return v;
        }

        private void SetVar(List<Tok> t)
        {
            var v = GetVar(t[1].T);
            var op = t[2].T;
            var expr = t.Skip(3).ToList();
            if (op.Length == 2)
            {
                var e = new List<Tok> { t[1], new Tok { K = TK.Op, T = op.Substring(0, 1) }, Tok.Raw("(") };
                e.AddRange(expr);
                e.Add(Tok.Raw(")"));
                expr = e;
            }
            Assign(v, Scalar(v.PgType != null ? Cast(expr, v.PgType) : expr));
        }

        // SELECT @a = expr, @b = expr FROM ...: the last row's values go into the variables.
        private void SelectAssign(List<Tok> t)
        {
            var from = IndexTop(t, k => k.Is("from") || k.Is("where") || k.Is("order"));
            var end = from < 0 ? t.Count : from;
            var targets = new List<string>();
            var q = new List<Tok> { t[0] };
            var items = SplitTop(t, 1, end);
            for (var i = 0; i < items.Count; i++)
            {
                targets.Add(items[i][0].T);
                if (i > 0) q.Add(new Tok { K = TK.Op, T = "," });
                q.AddRange(items[i].Skip(2));
            }
            if (from >= 0) q.AddRange(t.Skip(from));
            var rs = Query(q);
            if (rs.Rows.Count == 0) return;
            var row = rs.Rows[rs.Rows.Count - 1];
            for (var i = 0; i < targets.Count; i++) Assign(GetVar(targets[i]), row[i]);
        }

        private void RaisError(List<Tok> t)
        {
            var open = t.FindIndex(k => k.IsOp("("));
            var parts = SplitTop(t, open + 1, t.Count - 1);
            var msg = Convert.ToString(Scalar(parts[0]));
            var severity = parts.Count > 1 ? Convert.ToInt32(Scalar(parts[1])) : 16;
            for (var i = 3; i < parts.Count; i++)
            {
                var arg = Convert.ToString(Scalar(parts[i]), CultureInfo.InvariantCulture);
                var at = msg.IndexOf('%');
                if (at < 0) break;
                var stop = at + 1;
                while (stop < msg.Length && !char.IsLetter(msg[stop])) stop++;
                msg = msg.Substring(0, at) + arg + msg.Substring(Math.Min(msg.Length, stop + 1));
            }
            if (severity <= 10) { _w.Message(false, 50000, (byte)severity, msg); return; }
            throw new SqlError(50000, msg, (byte)severity);
        }

        // ---- EXEC -----------------------------------------------------------------------------------------------

        private void Execute(List<Tok> t, int at)
        {
            if (at < t.Count && t[at].IsOp("("))
            {
                // EXEC ('dynamic sql' + ...)
                var sql = Convert.ToString(Scalar(t.Skip(at).ToList()));
                var saveDb = _db;
                try { RunNested(sql, null); }
                finally { if (!string.Equals(_db, saveDb, StringComparison.OrdinalIgnoreCase) && !_inTx) Use(saveDb, null); }
                return;
            }
            Var rc = null;
            if (t[at].K == TK.Var && at + 1 < t.Count && t[at + 1].IsOp("=")) { rc = GetVar(t[at].T); at += 2; }
            if (t[at].K == TK.Str || t[at].K == TK.Var && at + 1 == t.Count)
            {
                RunNested(Convert.ToString(t[at].K == TK.Str ? t[at].T : GetVar(t[at].T).Value), null);
                return;
            }
            var nameEnd = at + 1;
            while (nameEnd < t.Count && (t[nameEnd].IsOp(".") || (t[nameEnd - 1].IsOp(".") && t[nameEnd].IsName))) nameEnd++;
            var name = t[nameEnd - 1].L;
            var args = new List<(string, Var)>();
            var outputs = new List<(Var, string)>();
            foreach (var a in SplitTop(t, nameEnd, t.Count))
            {
                if (a.Count == 0) continue;
                string pname = null;
                var expr = a;
                if (a.Count > 2 && a[0].K == TK.Var && a[1].IsOp("=")) { pname = a[0].L.TrimStart('@'); expr = a.Skip(2).ToList(); }
                var isOut = expr.Count > 1 && (expr[expr.Count - 1].Is("output") || expr[expr.Count - 1].Is("out"));
                if (isOut) expr = expr.Take(expr.Count - 1).ToList();
                var v = new Var { Type = NpgsqlDbType.Unknown };
                Assign(v, expr.Count == 1 && expr[0].K == TK.Var ? GetVar(expr[0].T).Value : Scalar(expr));
                if (isOut && expr.Count == 1 && expr[0].K == TK.Var) outputs.Add((v, expr[0].T));
                args.Add((pname, v));
            }
            if (name == "sp_executesql")
            {
                var sql = Convert.ToString(args[0].Item2.Value);
                var ps = args.Skip(2).Where(a => a.Item1 != null).ToDictionary(a => a.Item1, a => a.Item2);
                RunNested(sql, ps);
            }
            else Procedure(name, args);
            foreach (var (v, target) in outputs) Assign(GetVar(target), v.Value);
            if (rc != null) Assign(rc, 0);
        }

        private void RunNested(string sql, Dictionary<string, Var> ps)
        {
            var saveVars = _vars;
            if (ps != null) _vars = new Dictionary<string, Var>(ps);
            try { ExecList(Lexer.Parse(Lexer.Tokenize(sql))); }
            catch (ReturnException) { }
            finally { if (ps != null) _vars = saveVars; }
        }

        // CREATE [OR ALTER] PROCEDURE name [(] @p type [= default] [OUTPUT], ... [)] AS body: kept in public.tds_procs.
        private void DefineProcedure(List<Tok> t)
        {
            var i = t.FindIndex(k => k.Is("procedure") || k.Is("proc")) + 1;
            var nameEnd = i + 1;
            while (nameEnd + 1 < t.Count && t[nameEnd].IsOp(".")) nameEnd += 2;
            var name = t[nameEnd - 1].L;
            var asAt = IndexTop(t, k => k.Is("as"));
            var ps = t.Skip(nameEnd).Take(asAt - nameEnd).ToList();
            if (ps.Count > 0 && ps[0].IsOp("(") && ps[ps.Count - 1].IsOp(")")) ps = ps.Skip(1).Take(ps.Count - 2).ToList();
            var insert = t[0].Is("create") && !t[1].Is("or")
                ? "INSERT INTO public.tds_procs (name, params, body) VALUES (@n, @p, @b)"
                : "INSERT INTO public.tds_procs (name, params, body) VALUES (@n, @p, @b) ON CONFLICT (name) DO UPDATE SET params = excluded.params, body = excluded.body";
            using var cmd = new NpgsqlCommand(insert, _pg);
            cmd.Parameters.AddWithValue("n", name);
            cmd.Parameters.AddWithValue("p", Lexer.Text(ps));
            cmd.Parameters.AddWithValue("b", Lexer.Text(t.Skip(asAt + 1)));
            try { cmd.ExecuteNonQuery(); }
            catch (PostgresException e) when (e.SqlState == "23505")
            {
                throw new SqlError(2714, "There is already an object named '" + t[nameEnd - 1].T + "' in the database.");
            }
            _w.Done(_doneToken, 0x01, 0, 0);
        }

        private void DropProcedure(List<Tok> t)
        {
            var ifExists = t.Count > 2 && t[2].Is("if");
            using var cmd = new NpgsqlCommand("DELETE FROM public.tds_procs WHERE name = @n", _pg);
            cmd.Parameters.AddWithValue("n", t[t.Count - 1].L);
            if (cmd.ExecuteNonQuery() == 0 && !ifExists)
                throw new SqlError(3701, "Cannot drop the procedure '" + t[t.Count - 1].T + "', because it does not exist or you do not have permission.", 11);
            _w.Done(_doneToken, 0x01, 0, 0);
        }

        // Runs a procedure kept in public.tds_procs: arguments by position or name, defaults, OUTPUT parameters.
        private bool StoredProcedure(string name, List<(string, Var)> args)
        {
            string ps, body;
            using (var cmd = new NpgsqlCommand("SELECT params, body FROM public.tds_procs WHERE name = @n", _pg))
            {
                cmd.Parameters.AddWithValue("n", name);
                using var r = cmd.ExecuteReader();
                if (!r.Read()) return false;
                ps = r.GetString(0);
                body = r.GetString(1);
            }
            var decl = Lexer.Tokenize(ps);
            var scope = new Dictionary<string, Var>();
            var outputs = new List<(Var, Var)>();
            var position = 0;
            foreach (var item in SplitTop(decl, 0, decl.Count))
            {
                var pname = item[0].L.TrimStart('@');
                var typeAt = item.Count > 1 && item[1].Is("as") ? 2 : 1;
                var typeArgs = new List<string>();
                if (typeAt + 1 < item.Count && item[typeAt + 1].IsOp("("))
                    typeArgs.AddRange(item.Skip(typeAt + 2).TakeWhile(k => !k.IsOp(")")).Where(k => k.K == TK.Num || k.Is("max")).Select(k => k.L));
                var pgType = Translator.MapType(item[typeAt].T, typeArgs) ?? "text";
                var v = new Var { Value = DBNull.Value, PgType = pgType, Type = NpgsqlType(pgType) };
                var eq = item.FindIndex(k => k.IsOp("="));
                var isOut = item.Any(k => k.Is("output") || k.Is("out"));
                var given = args.FirstOrDefault(a => a.Item1 == pname).Item2 ?? (position < args.Count && args[position].Item1 == null ? args[position].Item2 : null);
                position++;
                if (given != null)
                {
                    Assign(v, given.Value);
                    if (isOut) outputs.Add((v, given));
                }
                else if (eq > 0)
                {
                    var def = item.Skip(eq + 1).Where(k => !k.Is("output") && !k.Is("out") && !k.Is("readonly")).ToList();
                    Assign(v, Scalar(Cast(def, pgType)));
                }
                else throw new SqlError(201, "Procedure or function '" + name + "' expects parameter '@" + item[0].T.TrimStart('@') + "', which was not supplied.");
                scope[pname] = v;
            }
            var saveVars = _vars;
            var saveDb = _db;
            _vars = scope;
            try { ExecList(Lexer.Parse(Lexer.Tokenize(body))); }
            catch (ReturnException) { }
            finally
            {
                _vars = saveVars;
                if (!string.Equals(_db, saveDb, StringComparison.OrdinalIgnoreCase) && !_inTx) Use(saveDb, null);
            }
            foreach (var (inner, outer) in outputs) Assign(outer, inner.Value);
            return true;
        }

        private void Procedure(string name, List<(string, Var)> args)
        {
            object Arg(int i) => i < args.Count ? args[i].Item2.Value : DBNull.Value;
            if (StoredProcedure(name, args)) return;
            switch (name)
            {
                case "sp_msforeachtable":
                {
                    var tables = new List<string>();
                    using (var cmd = new NpgsqlCommand("SELECT '[' || table_schema || '].[' || table_name || ']' FROM tds_is.tables WHERE table_type = 'BASE TABLE'", _pg))
                    using (var r = cmd.ExecuteReader())
                        while (r.Read()) tables.Add(r.GetString(0));
                    foreach (var table in tables) RunNested(Convert.ToString(Arg(0)).Replace("?", table), null);
                    return;
                }
                case "sp_updatestats":
                    Pg("ANALYZE");
                    _w.Message(false, 0, 0, "Statistics for all tables have been updated.");
                    return;
                case "xp_delete_file":
                {
                    // xp_delete_file 0, folder, extension, cutoff date[, subfolders]: backup files older than the date are deleted.
                    var folder = Backend.LocalPath(Convert.ToString(Arg(1)));
                    var ext = "." + Convert.ToString(Arg(2)).TrimStart('.');
                    var cutoff = Arg(3) is DateTime d ? d : DateTime.Parse(Convert.ToString(Arg(3)), CultureInfo.InvariantCulture);
                    var deep = args.Count > 4 && Convert.ToString(Arg(4)) == "1";
                    if (Directory.Exists(folder))
                        foreach (var f in Directory.GetFiles(folder, "*" + ext, deep ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
                            if (File.GetLastWriteTime(f) < cutoff) File.Delete(f);
                    return;
                }
                case "sp_spaceused":
                {
                    using var cmd = new NpgsqlCommand("SELECT pg_database_size(current_database())", _pg);
                    var size = Convert.ToInt64(cmd.ExecuteScalar());
                    var rs = new ResultSet();
                    rs.Names.AddRange(new[] { "database_name", "database_size", "unallocated space" });
                    rs.Types.AddRange(new[] { "text", "text", "text" });
                    rs.Rows.Add(new object[] { _db, (size / 1048576.0).ToString("0.00", CultureInfo.InvariantCulture) + " MB", "0.00 MB" });
                    Emit(rs, 0xC1);
                    var rs2 = new ResultSet();
                    rs2.Names.AddRange(new[] { "reserved", "data", "index_size", "unused" });
                    rs2.Types.AddRange(new[] { "text", "text", "text", "text" });
                    rs2.Rows.Add(new object[] { size / 1024 + " KB", size / 1024 + " KB", "0 KB", "0 KB" });
                    Emit(rs2, 0xC1);
                    return;
                }
                case "sp_rename":
                {
                    // sp_rename 'schema.table[.column|.index]', 'new name', 'OBJECT'|'COLUMN'|'INDEX'
                    var parts = Convert.ToString(Arg(0)).Split('.').Select(x => x.Trim('[', ']')).ToList();
                    var newName = Convert.ToString(Arg(1));
                    var kind = Convert.ToString(Arg(2)).ToUpperInvariant();
                    string Q(string x) => "\"" + x.ToLowerInvariant().Replace("\"", "\"\"") + "\"";
                    var schema = parts.Count > (kind == "COLUMN" || kind == "INDEX" ? 2 : 1) ? Q(parts[0]) + "." : "";
                    if (kind == "COLUMN")
                        Pg("ALTER TABLE " + schema + Q(parts[parts.Count - 2]) + " RENAME COLUMN " + Q(parts[parts.Count - 1]) + " TO " + Q(newName));
                    else if (kind == "INDEX")
                        Pg("ALTER INDEX " + schema + Q(parts[parts.Count - 2] + "$" + parts[parts.Count - 1]) + " RENAME TO " + Q(parts[parts.Count - 2] + "$" + newName));
                    else
                        Pg("ALTER TABLE " + schema + Q(parts[parts.Count - 1]) + " RENAME TO " + Q(newName));
                    Backend.SaveNames(_pg, new[] { (newName.ToLowerInvariant(), newName) });
                    Names.Record(newName);
                    return;
                }
                case "xp_instance_regread": case "xp_regread":
                {
                    // The only key the code reads is the instance's default backup directory.
                    var value = string.Equals(Convert.ToString(Arg(2)), "BackupDirectory", StringComparison.OrdinalIgnoreCase) ? Backend.BackupDirectory : null;
                    if (args.Count > 3) Assign(args[3].Item2, value);
                    else
                    {
                        var rs = new ResultSet();
                        rs.Names.AddRange(new[] { "Value", "Data" });
                        rs.Types.AddRange(new[] { "text", "text" });
                        rs.Rows.Add(new object[] { Arg(2), value });
                        Emit(rs, 0xC1);
                    }
                    return;
                }
                case "databasebackup": case "databaseintegritycheck": case "indexoptimize":
                    MaintenanceProcedure(name, args.Where(a => a.Item1 != null).ToDictionary(a => a.Item1, a => Convert.ToString(a.Item2.Value, CultureInfo.InvariantCulture)));
                    return;
                default:
                    throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            }
        }

        // The maintenance procedures the code calls by name (DatabaseBackup, DatabaseIntegrityCheck, IndexOptimize with
        // @Databases, @Directory, @BackupType, @CleanupTime): each database is backed up, checked or vacuumed.
        private void MaintenanceProcedure(string name, Dictionary<string, string> p)
        {
            string P(string key) => p.TryGetValue(key, out var v) && !string.IsNullOrEmpty(v) ? v : null;
            var all = new List<string>();
            using (var cmd = new NpgsqlCommand("SELECT name FROM sys.databases ORDER BY database_id", _pg))
            using (var r = cmd.ExecuteReader())
                while (r.Read()) all.Add(r.GetString(0));
            var system = new[] { "master", "msdb" };
            var dbs = new List<string>();
            foreach (var item in (P("databases") ?? "").Split(',').Select(x => x.Trim()).Where(x => x != ""))
            {
                var key = item.ToUpperInvariant();
                if (key == "ALL_DATABASES") dbs.AddRange(all);
                else if (key == "SYSTEM_DATABASES") dbs.AddRange(all.Where(d => system.Contains(d, StringComparer.OrdinalIgnoreCase)));
                else if (key == "USER_DATABASES") dbs.AddRange(all.Where(d => !system.Contains(d, StringComparer.OrdinalIgnoreCase)));
                else if (item.StartsWith("-")) dbs.RemoveAll(d => d.Equals(item.Substring(1), StringComparison.OrdinalIgnoreCase));
                else dbs.Add(all.FirstOrDefault(d => d.Equals(item, StringComparison.OrdinalIgnoreCase)) ?? throw new SqlError(50000, "The following databases in the @Databases parameter do not exist: [" + item + "]."));
            }
            if (dbs.Count == 0) throw new SqlError(50000, "The value for the parameter @Databases is not supported.");
            foreach (var db in dbs.Distinct(StringComparer.OrdinalIgnoreCase))
            {
                if (name == "databaseintegritycheck")
                {
                    Dbcc(new List<Tok> { Tok.Raw("dbcc"), new Tok { K = TK.Word, T = "checkdb" }, new Tok { K = TK.Op, T = "(" }, new Tok { K = TK.Str, T = db }, new Tok { K = TK.Op, T = ")" } });
                    continue;
                }
                if (name == "indexoptimize")
                {
                    using (var c = Backend.Open(db)) Backend.Run(c, "VACUUM ANALYZE");
                    _w.Message(false, 0, 0, "IndexOptimize: " + db);
                    continue;
                }
                var type = (P("backuptype") ?? "FULL").ToUpperInvariant();
                var model = Backend.GetComment(db)[1];
                var isSystem = system.Contains(db, StringComparer.OrdinalIgnoreCase);
                if (type != "FULL" && (P("changebackuptype") ?? "N") == "Y" && !HasFullBackup(db)) type = "FULL";
                if (type == "LOG" && !model.Equals("FULL", StringComparison.OrdinalIgnoreCase) || type != "FULL" && isSystem)
                {
                    _w.Message(false, 50000, 10, "The database " + db + " is skipped for " + type + " backups (recovery model " + model + ").");
                    continue;
                }
                var dir = Path.Combine(Backend.LocalPath(P("directory") ?? Backend.BackupDirectory), Backend.ServerName, db, type);
                Directory.CreateDirectory(dir);
                var file = Path.Combine(dir, Backend.ServerName + "_" + db + "_" + type + "_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + (type == "LOG" ? ".trn" : ".bak"));
                var t = new List<Tok> { Tok.Raw("backup"), new Tok { K = TK.Word, T = type == "LOG" ? "log" : "database" }, new Tok { K = TK.Quoted, T = db },
                    new Tok { K = TK.Word, T = "to" }, new Tok { K = TK.Word, T = "disk" }, new Tok { K = TK.Op, T = "=" }, new Tok { K = TK.Str, T = file } };
                if (type == "DIFF") { t.Add(new Tok { K = TK.Word, T = "with" }); t.Add(new Tok { K = TK.Word, T = "differential" }); }
                Backup(t);
                if (int.TryParse(P("cleanuptime"), out var hours) && hours > 0)
                    foreach (var old in Directory.GetFiles(dir).Where(f => f != file && File.GetLastWriteTime(f) < DateTime.Now.AddHours(-hours)))
                        File.Delete(old);
            }
        }

        private static bool HasFullBackup(string db)
        {
            using var msdb = Backend.Open("msdb");
            using var cmd = new NpgsqlCommand("SELECT count(*) FROM dbo.backupset WHERE database_name = @d AND type = 'D' AND NOT is_copy_only", msdb);
            cmd.Parameters.AddWithValue("d", db);
            return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
        }

        // INSERT [INTO] t (cols) EXEC ...: the procedure's first result set is inserted row by row.
        private void InsertExec(List<Tok> t, int ex)
        {
            var save = _capture;
            _capture = new List<ResultSet>();
            try { Execute(t, ex + 1); }
            finally
            {
                var rs = _capture;
                _capture = save;
                var ins = t.Take(ex).ToList();
                long n = 0;
                foreach (var set in rs.Take(1))
                    foreach (var row in set.Rows)
                    {
                        var stmt = new List<Tok>(ins) { Tok.Raw("values (") };
                        for (var i = 0; i < row.Count(); i++)
                        {
                            if (i > 0) stmt.Add(new Tok { K = TK.Op, T = "," });
                            var vn = "__row" + i;
                            _vars[vn] = new Var();
                            Assign(_vars[vn], row[i]);
                            stmt.Add(new Tok { K = TK.Var, T = "@" + vn });
                        }
                        stmt.Add(Tok.Raw(")"));
                        RunTranslated(stmt, true);
                        n++;
                    }
                _rowCount = n;
                _w.Done(_doneToken, 0x10 | 0x01, 0xC3, n);
            }
        }

        // ---- engine-only statements -----------------------------------------------------------------------------

        private string NameArg(Tok k) => k.K == TK.Var ? Convert.ToString(GetVar(k.T).Value) : k.K == TK.Str ? k.T : k.T;

        private void Database(List<Tok> t)
        {
            var first = t[0].L;
            var name = NameArg(t[2]);
            if (first == "create")
            {
                if (_inTx) throw new SqlError(226, "CREATE DATABASE statement not allowed within multi-statement transaction.");
                Backend.CreateDatabase(name);
            }
            else if (first == "drop")
            {
                var ifExists = t[2].Is("if");
                if (ifExists) name = NameArg(t[4]);
                if (string.Equals(name, _db, StringComparison.OrdinalIgnoreCase))
                    throw new SqlError(3702, "Cannot drop database \"" + name + "\" because it is currently in use.");
                if (!ifExists || Backend.DatabaseExists(name)) Backend.DropDatabase(name);
            }
            else
            {
                if (name.Equals("current", StringComparison.OrdinalIgnoreCase)) name = _db;
                if (!Backend.DatabaseExists(name)) throw new SqlError(5011, "User does not have permission to alter database '" + name + "', the database does not exist, or the database is not in a state that allows access checks.", 14);
                var rec = t.FindIndex(k => k.Is("recovery"));
                if (rec > 0 && rec + 1 < t.Count) Backend.SetComment(name, null, t[rec + 1].T.ToUpperInvariant(), null);
            }
            _w.Done(_doneToken, 0x01, 0, 0);
        }

        // BACKUP DATABASE|LOG db TO DISK = 'file' [WITH DIFFERENTIAL, COPY_ONLY, ...]: pg_dump writes the file, msdb records it.
        private void Backup(List<Tok> t)
        {
            var isLog = t[1].Is("log");
            var db = NameArg(t[2]);
            if (!Backend.DatabaseExists(db)) throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            var disk = t.FindIndex(k => k.Is("disk"));
            if (disk < 0) throw new SqlError(3201, "The stand-in writes backups to DISK only.");
            var file = NameArg(t[disk + 2]);
            var opts = t.Skip(t.FindIndex(k => k.Is("with")) + 1).Where(k => k.K == TK.Word).Select(k => k.L).ToList();
            var copyOnly = opts.Contains("copy_only");
            var differential = opts.Contains("differential");
            var comment = Backend.GetComment(db);
            if (isLog && !comment[1].Equals("FULL", StringComparison.OrdinalIgnoreCase))
                throw new SqlError(4208, "The statement BACKUP LOG is not allowed while the recovery model is SIMPLE. Use BACKUP DATABASE or change the recovery model using ALTER DATABASE.");
            var path = Backend.LocalPath(file);
            var start = DateTime.Now;
            var dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                throw new SqlError(3201, "Cannot open backup device '" + file + "'. Operating system error 3(The system cannot find the path specified.).");
            var b = Backend.Base;
            var psi = new ProcessStartInfo(Backend.PgDump) { RedirectStandardError = true, UseShellExecute = false };
            foreach (var a in new[] { "-Fc", "-f", path, "-h", b.Host ?? "127.0.0.1", "-p", b.Port.ToString(), "-U", b.Username ?? "postgres", Backend.PgName(db) })
                psi.ArgumentList.Add(a);
            if (!string.IsNullOrEmpty(b.Password)) psi.Environment["PGPASSWORD"] = b.Password;
            using (var p = Process.Start(psi))
            {
                var err = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new SqlError(3013, "BACKUP DATABASE is terminating abnormally. " + err.Trim());
            }
            var size = new FileInfo(path).Length;
            using (var msdb = Backend.Open("msdb"))
            using (var cmd = new NpgsqlCommand(
                       "WITH m AS (INSERT INTO dbo.backupmediaset (name) VALUES (NULL) RETURNING media_set_id), " +
                       "f AS (INSERT INTO dbo.backupmediafamily (media_set_id, physical_device_name, device_type) SELECT media_set_id, @file, 2 FROM m) " +
                       "INSERT INTO dbo.backupset (media_set_id, database_name, server_name, machine_name, name, user_name, type, backup_start_date, backup_finish_date, " +
                       "backup_size, compressed_backup_size, is_copy_only, recovery_model) SELECT media_set_id, @db, @srv, @srv, @db || '-Full Database Backup', 'sa', @type, @start, @end, @size, @size, @copy, @model FROM m", msdb))
            {
                cmd.Parameters.AddWithValue("file", file);
                cmd.Parameters.AddWithValue("db", comment[0]);
                cmd.Parameters.AddWithValue("srv", Backend.ServerName);
                cmd.Parameters.AddWithValue("type", isLog ? "L" : differential ? "I" : "D");
                cmd.Parameters.AddWithValue("start", NpgsqlDbType.Timestamp, start);
                cmd.Parameters.AddWithValue("end", NpgsqlDbType.Timestamp, DateTime.Now);
                cmd.Parameters.AddWithValue("size", (decimal)size);
                cmd.Parameters.AddWithValue("copy", copyOnly);
                cmd.Parameters.AddWithValue("model", comment[1]);
                cmd.ExecuteNonQuery();
            }
            _w.Message(false, 3014, 0, "BACKUP DATABASE successfully processed " + size / 8192 + " pages in " + (DateTime.Now - start).TotalSeconds.ToString("0.000", CultureInfo.InvariantCulture) + " seconds.");
            _w.Done(_doneToken, 0x01, 0, 0);
        }

        private void Dbcc(List<Tok> t)
        {
            var cmd = t[1].L;
            var comment = Backend.GetComment(_db);
            switch (cmd)
            {
                case "checkdb":
                {
                    var db = t.Count > 3 && !t[3].IsOp(")") ? NameArg(t[3]) : _db;
                    if (t.Count > 3 && t[3].K == TK.Num) db = _db;
                    if (!Backend.DatabaseExists(db)) throw new SqlError(2520, "Could not find database '" + db + "'. The database either does not exist, or was dropped before a statement tried to use it.");
                    using (var c = Backend.Open(db))
                    using (var q = new NpgsqlCommand("SELECT count(*) FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE c.relkind = 'r' AND n.nspname NOT IN ('pg_catalog', 'information_schema')", c))
                    {
                        var tables = Convert.ToInt64(q.ExecuteScalar());
                        _w.Message(false, 8989, 0, "CHECKDB found 0 allocation errors and 0 consistency errors in database '" + db + "' (" + tables + " tables checked).");
                    }
                    Backend.SetComment(db, null, null, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture));
                    _w.Done(_doneToken, 0x01, 0, 0);
                    return;
                }
                case "dbinfo":
                {
                    var rs = new ResultSet();
                    rs.Names.AddRange(new[] { "ParentObject", "Object", "Field", "VALUE" });
                    rs.Types.AddRange(new[] { "text", "text", "text", "text" });
                    void Row(string f, string v) => rs.Rows.Add(new object[] { "DBINFO STRUCTURE:", "DBINFO @0x0000", f, v });
                    Row("dbi_dbname", comment[0]);
                    Row("dbi_version", "852");
                    Row("dbi_createVersion", "852");
                    Row("dbi_dbccLastKnownGood", comment[2] == "" ? "1900-01-01 00:00:00.000" : comment[2]);
                    Row("dbi_RecoveryModel", comment[1]);
                    Emit(rs, 0xC1);
                    return;
                }
                case "shrinkfile": case "shrinkdatabase":
                {
                    Pg("VACUUM");
                    using var q = new NpgsqlCommand("SELECT (pg_database_size(current_database()) / 8192)::integer", _pg);
                    var pages = Convert.ToInt32(q.ExecuteScalar());
                    var rs = new ResultSet();
                    rs.Names.AddRange(new[] { "DbId", "FileId", "CurrentSize", "MinimumSize", "UsedPages", "EstimatedPages" });
                    rs.Types.AddRange(new[] { "integer", "integer", "integer", "integer", "integer", "integer" });
                    rs.Rows.Add(new object[] { 5, 2, 128, 128, 128, 128 });
                    rs.Rows[0][4] = pages;
                    Emit(rs, 0xC1);
                    return;
                }
                default:
                    _w.Message(false, 2528, 0, "DBCC execution completed. If DBCC printed error messages, contact your system administrator.");
                    _w.Done(_doneToken, 0x01, 0, 0);
                    return;
            }
        }

        // ---- translated statements ------------------------------------------------------------------------------

        private string SysVar(string name)
        {
            switch (name)
            {
                case "@@rowcount": return _rowCount.ToString(CultureInfo.InvariantCulture);
                case "@@identity": return "dbo.scope_identity()";
                case "@@version": return "'" + Backend.Version.Replace("'", "''") + "'::citext";
                case "@@servername": return "'" + Backend.ServerName.Replace("'", "''") + "'::citext";
                case "@@servicename": return "'MSSQLSERVER'::citext";
                case "@@spid": return _spid.ToString();
                case "@@trancount": return _inTx ? "1" : "0";
                case "@@error": return "0";
                case "@@language": return "'us_english'::citext";
                case "@@fetch_status": return "-1";
                default: return "null";
            }
        }

        private Translator RunTranslated(List<Tok> t, bool capture)
        {
            var tr = new Translator
            {
                CurrentDatabase = _db,
                IsTableVar = n => _tableVars.Contains(n),
                SysVar = SysVar
            };
            _lastTr = tr;
            var sql = tr.Translate(t);
            LastSql = sql;
            Backend.TraceSql("[" + _spid + "] PG: " + sql);
            NpgsqlConnection conn = _pg;
            var other = tr.OtherDatabases.Count == 1 ? tr.OtherDatabases[0] : null;
            if (other != null)
            {
                if (!Backend.DatabaseExists(other)) throw new SqlError(911, "Database '" + other + "' does not exist. Make sure that the name is entered correctly.");
                conn = Backend.Open(other);
            }
            var useSavepoint = _inTx && conn == _pg;
            try
            {
                if (useSavepoint) Pg("SAVEPOINT tds_stmt");
                using var cmd = new NpgsqlCommand(sql, conn);
                foreach (var p in tr.Params)
                {
                    var v = GetVar(p);
                    var np = v.PgType == "citext" ? new NpgsqlParameter(p, v.Value ?? DBNull.Value) { DataTypeName = "citext" } : new NpgsqlParameter(p, v.Type) { Value = v.Value ?? DBNull.Value };
                    if (v.Type == NpgsqlDbType.Unknown && !(v.Value is string) && !(v.Value is DBNull))
                        np.Value = Convert.ToString(v.Value, CultureInfo.InvariantCulture);
                    cmd.Parameters.Add(np);
                }
                var curCmd = t[0].L switch { "insert" => 0xC3, "update" => 0xC5, "delete" => 0xC4, "select" => 0xC1, "with" => 0xC1, _ => 0xC6 };
                using (var r = cmd.ExecuteReader())
                {
                    do
                    {
                        if (r.FieldCount > 0)
                        {
                            var rs = new ResultSet();
                            for (var i = 0; i < r.FieldCount; i++)
                            {
                                var n = r.GetName(i);
                                // An alias keeps its spelling, a column the spelling of its CREATE TABLE; an unnamed expression has no name.
                                string col = null;
                                foreach (var table in tr.Mentioned.Keys)
                                    if (Names.TryGet(table.ToLowerInvariant() + "." + n, out col)) break;
                                rs.Names.Add(tr.Aliases.TryGetValue(n, out var a) ? a : col ?? (Names.TryGet(n, out var c) ? c : tr.Mentioned.TryGetValue(n, out var m) ? m : tr.SelectStar ? n : ""));
                                rs.Types.Add(r.GetDataTypeName(i));
                            }
                            while (r.Read())
                            {
                                var row = new object[r.FieldCount];
                                for (var i = 0; i < row.Length; i++)
                                    row[i] = r.IsDBNull(i) ? DBNull.Value : r.GetDataTypeName(i) == "date" ? r.GetFieldValue<DateTime>(i) : r.GetValue(i);
                                rs.Rows.Add(row);
                            }
                            _rowCount = rs.Rows.Count;
                            if (capture || _capture != null) (_capture ?? new List<ResultSet>()).Add(rs);
                            else Emit(rs, 0xC1);
                        }
                        else
                        {
                            _rowCount = Math.Max(0, r.RecordsAffected);
                            if (!capture) _w.Done(_doneToken, curCmd == 0xC6 ? 0x01 : 0x11, curCmd, _rowCount);
                        }
                    } while (r.NextResult());
                }
                if (useSavepoint) Pg("RELEASE SAVEPOINT tds_stmt");
            }
            catch (PostgresException) when (useSavepoint)
            {
                Pg("ROLLBACK TO SAVEPOINT tds_stmt");
                throw;
            }
            finally
            {
                if (conn != _pg) conn.Dispose();
            }
            return tr;
        }

        private void Emit(ResultSet rs, int curCmd)
        {
            if (_capture != null) { _capture.Add(rs); return; }
            var cols = new List<Col>();
            for (var i = 0; i < rs.Names.Count; i++) cols.Add(TdsWriter.Describe(rs.Names[i], rs.Types[i], rs.Rows, i));
            _w.ColMetadata(cols);
            foreach (var row in rs.Rows) _w.Row(cols, row);
            _w.Done(_doneToken, 0x11, curCmd, rs.Rows.Count);
        }
    }
}
