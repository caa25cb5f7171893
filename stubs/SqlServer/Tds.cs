// SQL Server stand-in: TDS token writer and the column types it sends (INTN, BITN, NVARCHAR, GUID, DATETIME2N,
// DATEN, DECIMALN, FLTN, BIGVARBINARY), built from the values PostgreSQL returned.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    internal sealed class Col
    {
        public string Name;
        public byte Type;
        public int Len;
        public byte Prec, Scale;
        public bool Plp;
    }

    internal sealed class TdsWriter
    {
        private readonly MemoryStream _ms = new MemoryStream();
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // Latin1_General_CI_AS

        public long Length => _ms.Length;
        public void B(byte b) => _ms.WriteByte(b);
        public void Bytes(byte[] b) => _ms.Write(b, 0, b.Length);
        public void U16(int v) { B((byte)v); B((byte)(v >> 8)); }
        public void I32(int v) => Bytes(BitConverter.GetBytes(v));
        public void I64(long v) => Bytes(BitConverter.GetBytes(v));
        public void BVarChar(string s) { s ??= ""; B((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        public void UsVarChar(string s) { s ??= ""; U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        // Token with a ushort length prefix: body is written by the callback.
        private void Sized(byte token, Action<TdsWriter> body)
        {
            var inner = new TdsWriter();
            body(inner);
            B(token);
            U16((int)inner._ms.Length);
            inner._ms.WriteTo(_ms);
        }

        public void EnvChange(byte type, string newValue, string oldValue) =>
            Sized(0xE3, w => { w.B(type); w.BVarChar(newValue); w.BVarChar(oldValue); });

        public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue) =>
            Sized(0xE3, w =>
            {
                w.B(type);
                w.B((byte)(newValue?.Length ?? 0)); if (newValue != null) w.Bytes(newValue);
                w.B((byte)(oldValue?.Length ?? 0)); if (oldValue != null) w.Bytes(oldValue);
            });

        public void LoginAck() =>
            Sized(0xAD, w =>
            {
                w.B(1);
                w.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                w.BVarChar("Microsoft SQL Server");
                w.Bytes(new byte[] { 13, 0, 0x0F, 0xA1 }); // 13.0.4001
            });

        public void Message(bool error, int number, byte cls, string text, string proc = "") =>
            Sized(error ? (byte)0xAA : (byte)0xAB, w =>
            {
                w.I32(number); w.B(1); w.B(cls); w.UsVarChar(text);
                w.BVarChar(Backend.ServerName); w.BVarChar(proc); w.I32(1);
            });

        public void Done(byte token, int status, int curCmd, long rows)
        {
            B(token); U16(status); U16(curCmd); I64(rows);
        }

        public void ReturnStatus(int value) { B(0x79); I32(value); }

        public void ColMetadata(List<Col> cols)
        {
            B(0x81);
            U16(cols.Count);
            foreach (var c in cols)
            {
                I32(0);
                U16(0x0009); // nullable, updateable unknown
                TypeInfo(c);
                BVarChar(c.Name);
            }
        }

        public void TypeInfo(Col c)
        {
            B(c.Type);
            switch (c.Type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x24: case 0x6F: B((byte)c.Len); break;
                case 0x6A: case 0x6C: B(17); B(c.Prec); B(c.Scale); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: B(c.Scale); break;
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: U16(c.Plp ? 0xFFFF : c.Len); Bytes(Collation); break;
                case 0xA5: case 0xAD: U16(c.Plp ? 0xFFFF : c.Len); break;
            }
        }

        public void Row(List<Col> cols, object[] values)
        {
            B(0xD1);
            for (var i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
        }

        public void Value(Col c, object v)
        {
            var isNull = v == null || v is DBNull;
            switch (c.Type)
            {
                case 0x26:
                    if (isNull) { B(0); break; }
                    B((byte)c.Len);
                    var l = Convert.ToInt64(v);
                    if (c.Len == 1) B((byte)l); else if (c.Len == 2) U16((int)l); else if (c.Len == 4) I32((int)l); else I64(l);
                    break;
                case 0x68:
                    if (isNull) { B(0); break; }
                    B(1); B(Convert.ToBoolean(v) ? (byte)1 : (byte)0);
                    break;
                case 0x6D:
                    if (isNull) { B(0); break; }
                    if (c.Len == 4) { B(4); Bytes(BitConverter.GetBytes(Convert.ToSingle(v))); }
                    else { B(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
                    break;
                case 0x24:
                    if (isNull) { B(0); break; }
                    B(16); Bytes(((Guid)v).ToByteArray());
                    break;
                case 0x28:
                    if (isNull) { B(0); break; }
                    B(3); Days3(ToDate(v));
                    break;
                case 0x2A:
                {
                    if (isNull) { B(0); break; }
                    var d = ToDate(v);
                    B(8); Time5(d.TimeOfDay.Ticks); Days3(d);
                    break;
                }
                case 0x29:
                    if (isNull) { B(0); break; }
                    B(5); Time5(v is TimeSpan ts ? ts.Ticks : ToDate(v).TimeOfDay.Ticks);
                    break;
                case 0x6A: case 0x6C:
                {
                    if (isNull) { B(0); break; }
                    var d = Math.Round(Convert.ToDecimal(v), c.Scale);
                    var bits = decimal.GetBits(d);
                    var scale = (bits[3] >> 16) & 0xFF;
                    var m = new System.Numerics.BigInteger(new decimal(bits[0], bits[1], bits[2], false, 0));
                    for (; scale < c.Scale; scale++) m *= 10;
                    B(17); B(d < 0 ? (byte)0 : (byte)1);
                    var mb = m.ToByteArray();
                    var buf = new byte[16];
                    Array.Copy(mb, buf, Math.Min(16, mb.Length));
                    Bytes(buf);
                    break;
                }
                case 0xE7:
                {
                    var b = isNull ? null : Encoding.Unicode.GetBytes(Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture));
                    if (c.Plp) Plp(b); else if (b == null) U16(0xFFFF); else { U16(b.Length); Bytes(b); }
                    break;
                }
                case 0xA5:
                {
                    var b = isNull ? null : (byte[])v;
                    if (c.Plp) Plp(b); else if (b == null) U16(0xFFFF); else { U16(b.Length); Bytes(b); }
                    break;
                }
                default: throw new NotSupportedException("type " + c.Type);
            }
        }

        private static DateTime ToDate(object v) => v is DateTimeOffset o ? o.DateTime : v is DateOnly d ? d.ToDateTime(TimeOnly.MinValue) : (DateTime)v;

        private void Days3(DateTime d)
        {
            var days = (int)(d.Date - DateTime.MinValue).TotalDays;
            B((byte)days); B((byte)(days >> 8)); B((byte)(days >> 16));
        }

        private void Time5(long ticks)
        {
            for (var i = 0; i < 5; i++) B((byte)(ticks >> (8 * i)));
        }

        private void Plp(byte[] b)
        {
            if (b == null) { I64(-1); return; }
            I64(b.Length);
            if (b.Length > 0) { I32(b.Length); Bytes(b); }
            I32(0);
        }

        // Sends the buffer as TDS packets of the given type and size, the last one flagged end of message.
        public void Flush(Stream s, int packetSize, byte type = 0x04)
        {
            var data = _ms.ToArray();
            _ms.SetLength(0);
            var max = packetSize - 8;
            var pos = 0;
            byte id = 1;
            do
            {
                var n = Math.Min(max, data.Length - pos);
                var last = pos + n >= data.Length;
                var hdr = new byte[8];
                hdr[0] = type; hdr[1] = (byte)(last ? 1 : 0);
                hdr[2] = (byte)((n + 8) >> 8); hdr[3] = (byte)(n + 8);
                hdr[6] = id++;
                s.Write(hdr, 0, 8);
                s.Write(data, pos, n);
                pos += n;
            } while (pos < data.Length);
            s.Flush();
        }

        // Chooses the TDS column type for a PostgreSQL column from its type name and values.
        public static Col Describe(string name, string pgType, List<object[]> rows, int ordinal)
        {
            var c = new Col { Name = name };
            switch (System.Text.RegularExpressions.Regex.Replace(pgType, @"\([^)]*\)", "").Replace("  ", " ").Trim())
            {
                case "integer": case "int4": c.Type = 0x26; c.Len = 4; break;
                case "bigint": case "int8": c.Type = 0x26; c.Len = 8; break;
                case "smallint": case "int2": c.Type = 0x26; c.Len = 2; break;
                case "boolean": case "bool": c.Type = 0x68; c.Len = 1; break;
                case "double precision": case "float8": c.Type = 0x6D; c.Len = 8; break;
                case "real": case "float4": c.Type = 0x6D; c.Len = 4; break;
                case "uuid": c.Type = 0x24; c.Len = 16; break;
                case "date": c.Type = 0x28; break;
                case "time without time zone": case "time": c.Type = 0x29; c.Scale = 7; break;
                case "timestamp without time zone": case "timestamp": case "timestamp with time zone": case "timestamptz":
                    c.Type = 0x2A; c.Scale = 7; break;
                case "numeric": case "money":
                {
                    c.Type = 0x6A; c.Prec = 38;
                    byte scale = 0;
                    foreach (var r in rows)
                        if (r[ordinal] is decimal d) scale = Math.Max(scale, (byte)((decimal.GetBits(d)[3] >> 16) & 0xFF));
                    c.Scale = Math.Min(scale, (byte)18);
                    break;
                }
                case "bytea":
                {
                    c.Type = 0xA5; c.Len = 8000;
                    foreach (var r in rows) if (r[ordinal] is byte[] b && b.Length > 8000) c.Plp = true;
                    break;
                }
                default:
                {
                    c.Type = 0xE7; c.Len = 8000;
                    foreach (var r in rows)
                        if (r[ordinal] is string s && s.Length > 4000) c.Plp = true;
                        else if (!(r[ordinal] is string) && !(r[ordinal] is DBNull) && r[ordinal] != null)
                            r[ordinal] = Convert.ToString(r[ordinal], System.Globalization.CultureInfo.InvariantCulture);
                    break;
                }
            }
            return c;
        }
    }
}
