// SQL Server stand-in: one client connection. Reads TDS messages (pre-login without encryption, LOGIN7, SQL batch,
// RPC, transaction manager requests, attention) and answers them through the Executor.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class RpcParam
    {
        public string Name;
        public bool Output;
        public Col Type;
        public object Value;
    }

    internal sealed class TdsSession
    {
        private readonly TcpClient _client;
        private readonly int _spid;
        private Stream _stream;
        private int _packetSize = 4096;
        private Executor _exec;
        private string _loginDatabase;

        public TdsSession(TcpClient client, int spid)
        {
            _client = client;
            _spid = spid;
        }

        public void Run()
        {
            try
            {
                _stream = _client.GetStream();
                while (true)
                {
                    var msg = ReadMessage(out var type, out var status);
                    if (msg == null) break;
                    var w = new TdsWriter();
                    try
                    {
                        if ((status & 0x08) != 0 && _exec != null)
                        {
                            _exec.Reset(_loginDatabase);
                            w.EnvChangeBytes(18, null, null);
                        }
                        Handle(type, msg, w);
                    }
                    catch (Exception e)
                    {
                        Backend.Log("session " + _spid + ": " + e);
                        w.Message(true, 50000, 16, e.Message);
                        w.Done(0xFD, 0x02, 0, 0);
                    }
                    w.Flush(_stream, _packetSize, type == 0x12 ? (byte)0x04 : (byte)0x04);
                }
            }
            catch (IOException) { }
            catch (Exception e) { Backend.Log("session " + _spid + " ended: " + e); }
            finally
            {
                _exec?.Dispose();
                _client.Close();
            }
        }

        private byte[] ReadMessage(out byte type, out byte status)
        {
            var body = new MemoryStream();
            type = 0; status = 0;
            var first = true;
            while (true)
            {
                var hdr = ReadExact(8);
                if (hdr == null) return null;
                if (first) { type = hdr[0]; status = hdr[1]; first = false; }
                var len = (hdr[2] << 8) | hdr[3];
                var data = ReadExact(len - 8);
                if (data == null) return null;
                body.Write(data, 0, data.Length);
                if ((hdr[1] & 0x01) != 0) return body.ToArray();
            }
        }

        private byte[] ReadExact(int n)
        {
            var b = new byte[n];
            var pos = 0;
            while (pos < n)
            {
                var r = _stream.Read(b, pos, n - pos);
                if (r <= 0) return null;
                pos += r;
            }
            return b;
        }

        private void Handle(byte type, byte[] msg, TdsWriter w)
        {
            switch (type)
            {
                case 0x12: PreLogin(w); break;
                case 0x10: Login(msg, w); break;
                case 0x01:
                {
                    var pos = SkipAllHeaders(msg);
                    var sql = Encoding.Unicode.GetString(msg, pos, msg.Length - pos);
                    _exec.RunBatch(sql, null, w, false);
                    break;
                }
                case 0x03: Rpc(msg, w); break;
                case 0x0E: TransactionManager(msg, w); break;
                case 0x06: w.Done(0xFD, 0x20, 0, 0); break;
                default: throw new NotSupportedException("TDS message type " + type);
            }
        }

        private void PreLogin(TdsWriter w)
        {
            // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator.
            var opts = new List<(byte, byte[])>
            {
                (0, new byte[] { 13, 0, 0x0F, 0xA1, 0, 0 }),
                (1, new byte[] { 2 }),
                (2, new byte[] { 0 }),
                (3, new byte[0]),
                (4, new byte[] { 0 }),
            };
            var offset = opts.Count * 5 + 1;
            foreach (var (token, data) in opts)
            {
                w.B(token); w.B((byte)(offset >> 8)); w.B((byte)offset); w.B((byte)(data.Length >> 8)); w.B((byte)data.Length);
                offset += data.Length;
            }
            w.B(0xFF);
            foreach (var (_, data) in opts) w.Bytes(data);
        }

        private static string LoginString(byte[] msg, int at)
        {
            int ib = BitConverter.ToUInt16(msg, at), cch = BitConverter.ToUInt16(msg, at + 2);
            return cch == 0 ? "" : Encoding.Unicode.GetString(msg, ib, cch * 2);
        }

        private void Login(byte[] msg, TdsWriter w)
        {
            var packetSize = BitConverter.ToInt32(msg, 8);
            var user = LoginString(msg, 40);
            var database = LoginString(msg, 68);
            if (string.IsNullOrEmpty(database)) database = "master";
            if (!Backend.DatabaseExists(database))
            {
                w.Message(true, 4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
                w.Message(true, 18456, 14, "Login failed for user '" + user + "'.");
                w.Done(0xFD, 0x02, 0, 0);
                return;
            }
            _loginDatabase = database;
            _exec = new Executor(database, _spid);
            w.EnvChange(1, database, "master");
            w.EnvChangeBytes(7, TdsWriter.Collation, null);
            w.EnvChange(2, "us_english", "");
            if (packetSize >= 512 && packetSize <= 32767) _packetSize = packetSize;
            w.EnvChange(4, _packetSize.ToString(), "4096");
            w.LoginAck();
            w.Done(0xFD, 0, 0, 0);
        }

        private static int SkipAllHeaders(byte[] msg)
        {
            if (msg.Length < 4) return 0;
            var total = BitConverter.ToInt32(msg, 0);
            return total >= 4 && total <= msg.Length ? total : 0;
        }

        private void TransactionManager(byte[] msg, TdsWriter w)
        {
            var pos = SkipAllHeaders(msg);
            var request = BitConverter.ToUInt16(msg, pos);
            switch (request)
            {
                case 5: _exec.Begin(w); break;
                case 7:
                case 8:
                {
                    // name, then flags: fBeginXact (0x01) starts a new transaction after this one.
                    var p = pos + 2;
                    var nameLen = msg[p];
                    p += 1 + nameLen * 2;
                    var flags = p < msg.Length ? msg[p] : (byte)0;
                    if (request == 7) _exec.Commit(w); else _exec.Rollback(w);
                    if ((flags & 1) != 0) _exec.Begin(w);
                    break;
                }
                case 9: _exec.RunBatch("SAVE TRANSACTION " + ReadBVarChar(msg, pos + 2), null, w, true); break;
                default: throw new NotSupportedException("Transaction manager request " + request);
            }
            w.Done(0xFD, 0, 0, 0);
        }

        private static string ReadBVarChar(byte[] msg, int pos) => Encoding.Unicode.GetString(msg, pos + 1, msg[pos] * 2);

        private void Rpc(byte[] msg, TdsWriter w)
        {
            var pos = SkipAllHeaders(msg);
            while (pos < msg.Length)
            {
                string proc;
                var nameLen = BitConverter.ToUInt16(msg, pos); pos += 2;
                if (nameLen == 0xFFFF)
                {
                    var id = BitConverter.ToUInt16(msg, pos); pos += 2;
                    proc = id == 10 ? "sp_executesql" : "procid" + id;
                }
                else
                {
                    proc = Encoding.Unicode.GetString(msg, pos, nameLen * 2); pos += nameLen * 2;
                }
                pos += 2; // option flags
                var ps = new List<RpcParam>();
                while (pos < msg.Length && msg[pos] != 0x80 && msg[pos] != 0xFF && msg[pos] != 0xFE)
                    ps.Add(ReadParam(msg, ref pos));
                _exec.RunRpc(proc, ps, w);
                if (pos < msg.Length) pos++;
            }
        }

        private static RpcParam ReadParam(byte[] msg, ref int pos)
        {
            var p = new RpcParam { Name = ReadBVarChar(msg, pos) };
            pos += 1 + msg[pos] * 2;
            p.Output = (msg[pos++] & 1) != 0;
            var c = new Col { Type = msg[pos++] };
            p.Type = c;
            switch (c.Type)
            {
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3B: case 0x3E: case 0x3D: case 0x3A: case 0x3C: case 0x7A:
                {
                    var n = c.Type switch { 0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x7F => 8, 0x3B => 4, 0x3E => 8, 0x3D => 8, 0x3A => 4, 0x3C => 8, _ => 4 };
                    p.Value = Fixed(c.Type, msg, pos, n);
                    pos += n;
                    break;
                }
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    c.Len = msg[pos++];
                    var n = msg[pos++];
                    if (n == 0) { p.Value = DBNull.Value; break; }
                    var t = c.Type switch
                    {
                        0x26 => n == 1 ? (byte)0x30 : n == 2 ? (byte)0x34 : n == 4 ? (byte)0x38 : (byte)0x7F,
                        0x68 => (byte)0x32, 0x6D => n == 4 ? (byte)0x3B : (byte)0x3E,
                        0x6E => n == 4 ? (byte)0x7A : (byte)0x3C, 0x6F => n == 4 ? (byte)0x3A : (byte)0x3D, _ => (byte)0x24
                    };
                    p.Value = t == 0x24 ? new Guid(new ReadOnlySpan<byte>(msg, pos, 16)) : Fixed(t, msg, pos, n);
                    pos += n;
                    break;
                }
                case 0x6A: case 0x6C:
                {
                    c.Len = msg[pos++]; c.Prec = msg[pos++]; c.Scale = msg[pos++];
                    var n = msg[pos++];
                    if (n == 0) { p.Value = DBNull.Value; break; }
                    var sign = msg[pos];
                    var mag = new byte[n];
                    Array.Copy(msg, pos + 1, mag, 0, n - 1);
                    var m = new System.Numerics.BigInteger(mag);
                    var d = (decimal)m;
                    for (var i = 0; i < c.Scale; i++) d /= 10m;
                    p.Value = sign == 0 ? -d : d;
                    pos += n;
                    break;
                }
                case 0x28:
                {
                    var n = msg[pos++];
                    if (n == 0) { p.Value = DBNull.Value; break; }
                    p.Value = DateTime.MinValue.AddDays(msg[pos] | (msg[pos + 1] << 8) | (msg[pos + 2] << 16));
                    pos += n;
                    break;
                }
                case 0x29: case 0x2A: case 0x2B:
                {
                    c.Scale = msg[pos++];
                    var n = msg[pos++];
                    if (n == 0) { p.Value = DBNull.Value; break; }
                    var tlen = c.Scale <= 2 ? 3 : c.Scale <= 4 ? 4 : 5;
                    long units = 0;
                    for (var i = 0; i < tlen; i++) units |= (long)msg[pos + i] << (8 * i);
                    for (var i = c.Scale; i < 7; i++) units *= 10;
                    if (c.Type == 0x29) p.Value = new TimeSpan(units);
                    else
                    {
                        var dp = pos + tlen;
                        var dt = DateTime.MinValue.AddDays(msg[dp] | (msg[dp + 1] << 8) | (msg[dp + 2] << 16)).AddTicks(units);
                        if (c.Type == 0x2B)
                        {
                            var offMin = BitConverter.ToInt16(msg, dp + 3);
                            p.Value = new DateTimeOffset(dt.AddMinutes(offMin), TimeSpan.FromMinutes(offMin));
                        }
                        else p.Value = dt;
                    }
                    pos += n;
                    break;
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    c.Len = BitConverter.ToUInt16(msg, pos); pos += 2;
                    var isText = c.Type != 0xA5 && c.Type != 0xAD;
                    if (isText) pos += 5;
                    byte[] data;
                    if (c.Len == 0xFFFF) { c.Plp = true; data = ReadPlp(msg, ref pos); }
                    else
                    {
                        var n = BitConverter.ToUInt16(msg, pos); pos += 2;
                        if (n == 0xFFFF) data = null;
                        else { data = new byte[n]; Array.Copy(msg, pos, data, 0, n); pos += n; }
                    }
                    var unicode = c.Type == 0xE7 || c.Type == 0xEF;
                    p.Value = data == null ? DBNull.Value : isText ? (unicode ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data)) : data;
                    break;
                }
                case 0x63: case 0x23: case 0x22:
                {
                    pos += 4;
                    if (c.Type != 0x22) pos += 5;
                    var n = BitConverter.ToInt32(msg, pos); pos += 4;
                    if (n < 0) { p.Value = DBNull.Value; break; }
                    p.Value = c.Type == 0x63 ? Encoding.Unicode.GetString(msg, pos, n) : c.Type == 0x23 ? Encoding.Latin1.GetString(msg, pos, n) : (object)msg[pos..(pos + n)];
                    pos += n;
                    break;
                }
                case 0xF1:
                {
                    var schema = msg[pos++];
                    if (schema != 0) throw new NotSupportedException("xml schema collections");
                    c.Plp = true;
                    var data = ReadPlp(msg, ref pos);
                    p.Value = data == null ? DBNull.Value : Encoding.Unicode.GetString(data);
                    break;
                }
                default: throw new NotSupportedException("RPC parameter type 0x" + c.Type.ToString("X2"));
            }
            return p;
        }

        private static byte[] ReadPlp(byte[] msg, ref int pos)
        {
            var total = BitConverter.ToUInt64(msg, pos); pos += 8;
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                var n = BitConverter.ToInt32(msg, pos); pos += 4;
                if (n == 0) break;
                ms.Write(msg, pos, n); pos += n;
            }
            return ms.ToArray();
        }

        private static object Fixed(byte type, byte[] msg, int pos, int n)
        {
            switch (type)
            {
                case 0x30: return (short)msg[pos];
                case 0x32: return msg[pos] != 0;
                case 0x34: return BitConverter.ToInt16(msg, pos);
                case 0x38: return BitConverter.ToInt32(msg, pos);
                case 0x7F: return BitConverter.ToInt64(msg, pos);
                case 0x3B: return BitConverter.ToSingle(msg, pos);
                case 0x3E: return BitConverter.ToDouble(msg, pos);
                case 0x3D:
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(msg, pos))
                        .AddTicks((long)Math.Round(BitConverter.ToUInt32(msg, pos + 4) * (10000000m / 300m)));
                case 0x3A:
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(msg, pos)).AddMinutes(BitConverter.ToUInt16(msg, pos + 2));
                case 0x3C: return ((decimal)(((long)BitConverter.ToInt32(msg, pos) << 32) | BitConverter.ToUInt32(msg, pos + 4))) / 10000m;
                case 0x7A: return BitConverter.ToInt32(msg, pos) / 10000m;
                default: throw new NotSupportedException("type " + type);
            }
        }
    }
}
