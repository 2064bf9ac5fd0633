// Stand-in for Microsoft SQL Server: the TDS 7.4 side of one client connection (PRELOGIN without
// encryption, LOGIN7 against the one SQL login, SQL batches and RPC calls, result tokens).
using System.Net.Sockets;
using System.Text;

namespace SqlServer
{
    /// <summary>
    /// Handles one client connection: it reads TDS messages, answers prelogin and login, and passes
    /// SQL batches and RPC calls to a Session, then writes result tokens back. Run loops over
    /// messages that ReadMessage joins from packets. Each handler writes tokens into the _out
    /// buffer through the U8 to U64 writers, and Send splits that buffer into packets. Batch and
    /// Rpc use the Session that a successful Login creates. While it runs, the Session calls back
    /// through ResultSet and RowCount, and _inProc chooses between DONEINPROC and DONE for row
    /// counts.
    /// </summary>
    internal class TdsConnection : IOutput
    {
        /// <summary>
        /// The packet size is fixed at 4096 and reported to the client at login, whatever size
        /// LOGIN7 asks for, whereas SQL Server honours the requested size within its limits.
        /// </summary>
        private const int PacketSize = 4096;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly TcpClient _client;
        private readonly Stream _stream;
        private readonly string _dataFolder, _user, _password;
        private readonly MemoryStream _out = new MemoryStream();
        private Session _session;
        private bool _inProc;

        public TdsConnection(TcpClient client, string dataFolder, string user, string password)
        {
            _client = client;
            _stream = client.GetStream();
            _dataFolder = dataFolder;
            _user = user;
            _password = password;
        }

        public void Run()
        {
            try
            {
                byte type, status;
                // A pooled connection's first request carries the reset flag (0x08 in status);
                // no session state outlives a request here, so there is nothing to reset.
                while (ReadMessage(out type, out status, out byte[] message))
                {
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login(message)) return; break;
                        case 0x01: Batch(message); break;
                        case 0x03: Rpc(message); break;
                        case 0x06: Done(0xFD, 0x0020, 0); Send(); break;
                    }
                }
            }
            catch (IOException) { }
            catch (SocketException) { }
            catch (Exception e) { Console.Error.WriteLine(e); }
            finally
            {
                if (_session != null) _session.Dispose();
                _client.Close();
            }
        }

        #region Packets

        /// <summary>Reads one message, joining its packets up to the one marked end of message.</summary>
        private bool ReadMessage(out byte type, out byte status, out byte[] message)
        {
            MemoryStream ms = new MemoryStream();
            type = 0; status = 0;
            byte[] header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!ReadExactly(header)) { message = null; return false; }
                if (first) { type = header[0]; status = header[1]; first = false; }
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadExactly(body)) { message = null; return false; }
                ms.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            message = ms.ToArray();
            return true;
        }

        private bool ReadExactly(byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = _stream.Read(buffer, read, buffer.Length - read);
                if (n == 0) return false;
                read += n;
            }
            return true;
        }

        /// <summary>Sends what the tokens wrote as one tabular-result message.</summary>
        private void Send()
        {
            byte[] data = _out.ToArray();
            _out.SetLength(0);
            int offset = 0;
            byte packetID = 1;
            do
            {
                int length = Math.Min(PacketSize - 8, data.Length - offset);
                bool last = offset + length >= data.Length;
                // The SPID field is always 0x33 in this stub, while SQL Server puts the session's
                // own id there.
                byte[] header = { 0x04, (byte)(last ? 0x01 : 0x00), (byte)((length + 8) >> 8), (byte)(length + 8), 0x00, 0x33, packetID++, 0x00 };
                _stream.Write(header, 0, 8);
                _stream.Write(data, offset, length);
                offset += length;
            } while (offset < data.Length);
            _stream.Flush();
        }

        private void U8(int v) { _out.WriteByte((byte)v); }
        private void U16(int v) { U8(v); U8(v >> 8); }
        private void U32(long v) { U16((int)(v & 0xFFFF)); U16((int)(v >> 16)); }
        private void U64(long v) { U32(v & 0xFFFFFFFF); U32(v >> 32); }
        private void Bytes(byte[] b) { _out.Write(b, 0, b.Length); }
        private void BVarChar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
        private void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

        #endregion

        #region Login

        private void PreLogin()
        {
            // Options: VERSION, ENCRYPTION (not supported, so nothing is ever encrypted), INSTOPT, MARS.
            byte[] options = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF,
                               16, 0, 0, 0, 0, 0, 0x02, 0x00, 0x00 };
            Bytes(options);
            Send();
        }

        private static string LoginString(byte[] m, int at)
        {
            int offset = m[at] | (m[at + 1] << 8), length = m[at + 2] | (m[at + 3] << 8);
            return Encoding.Unicode.GetString(m, offset, length * 2);
        }

        private bool Login(byte[] m)
        {
            bool integrated = (m[25] & 0x80) != 0;
            string user = LoginString(m, 40);
            int pwdOffset = m[44] | (m[45] << 8), pwdLength = (m[46] | (m[47] << 8)) * 2;
            byte[] pwd = new byte[pwdLength];
            for (int i = 0; i < pwdLength; i++)
            {
                int b = m[pwdOffset + i] ^ 0xA5;
                pwd[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            string database = LoginString(m, 68);
            if (database == string.Empty) database = "master";
            // Integrated (Windows) authentication is always refused in this stub, whereas SQL
            // Server can accept it.
            if (integrated || user != _user || Encoding.Unicode.GetString(pwd) != _password)
            {
                Error(18456, 14, string.Format("Login failed for user '{0}'.", user));
                Done(0xFD, 0x0002, 0);
                Send();
                return false;
            }
            _session = new Session(_dataFolder, database);

            U8(0xE3); byte[] env = EnvChange(1, database, "master"); U16(env.Length); Bytes(env);
            U8(0xE3); U16(3 + 5); U8(7); U8(5); Bytes(Collation); U8(0);
            U8(0xE3); env = EnvChange(4, PacketSize.ToString(), PacketSize.ToString()); U16(env.Length); Bytes(env);
            string progName = "Microsoft SQL Server";
            U8(0xAD); U16(1 + 4 + 1 + progName.Length * 2 + 4);
            U8(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(progName); Bytes(new byte[] { 15, 0, 0, 0 });
            Done(0xFD, 0x0000, 0);
            Send();
            return true;
        }

        private static byte[] EnvChange(int type, string newValue, string oldValue)
        {
            MemoryStream ms = new MemoryStream();
            ms.WriteByte((byte)type);
            ms.WriteByte((byte)newValue.Length); ms.Write(Encoding.Unicode.GetBytes(newValue));
            ms.WriteByte((byte)oldValue.Length); ms.Write(Encoding.Unicode.GetBytes(oldValue));
            return ms.ToArray();
        }

        #endregion

        #region Requests

        private static int SkipAllHeaders(byte[] m)
        {
            return BitConverter.ToInt32(m, 0);
        }

        private void Batch(byte[] m)
        {
            int start = SkipAllHeaders(m);
            string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
            _inProc = false;
            try
            {
                _session.ExecuteBatch(sql, this);
                Done(0xFD, 0x0000, 0);
            }
            catch (Exception e)
            {
                Error((e as SqlError)?.Number ?? 50000, 16, e.Message);
                Done(0xFD, 0x0002, 0);
            }
            Send();
        }

        private void Rpc(byte[] m)
        {
            int p = SkipAllHeaders(m);
            _inProc = true;
            try
            {
                int nameLength = BitConverter.ToUInt16(m, p); p += 2;
                // SQL Server also accepts calls by well-known procedure id, such as sp_executesql,
                // but this stub rejects them.
                if (nameLength == 0xFFFF) throw new SqlError(2812, "Only stored procedures called by name are supported.");
                string name = Encoding.Unicode.GetString(m, p, nameLength * 2); p += nameLength * 2;
                p += 2; // option flags
                List<KeyValuePair<string, object>> args = new List<KeyValuePair<string, object>>();
                while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF)
                {
                    int length = m[p++];
                    string paramName = Encoding.Unicode.GetString(m, p, length * 2); p += length * 2;
                    p++; // status flags
                    args.Add(new KeyValuePair<string, object>(paramName, ReadValue(m, ref p)));
                }
                _session.ExecuteProcedure(name, args, this);
                // The return status is always 0 and no output parameter values are sent back,
                // unlike SQL Server, which returns the procedure's status and its output
                // parameters.
                U8(0x79); U32(0);
                Done(0xFE, 0x0000, 0);
            }
            catch (Exception e)
            {
                Error((e as SqlError)?.Number ?? 50000, 16, e.Message);
                Done(0xFE, 0x0002, 0);
            }
            Send();
        }

        /// <summary>Reads one parameter's TYPE_INFO and value; integers come back as long.</summary>
        private static object ReadValue(byte[] m, ref int p)
        {
            byte type = m[p++];
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
                {
                    p++; // maximum length
                    int length = m[p++];
                    object value = (length == 0) ? DBNull.Value : Fixed(type, length, m, p);
                    p += length;
                    return value;
                }
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3E: case 0x3D:
                {
                    int length = (type == 0x30 || type == 0x32) ? 1 : (type == 0x34) ? 2 : (type == 0x38) ? 4 : 8;
                    object value = Fixed(type, length, m, p);
                    p += length;
                    return value;
                }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: // NVARCHAR, NCHAR, VARCHAR, CHAR
                {
                    int maxLength = BitConverter.ToUInt16(m, p); p += 2 + 5;
                    Encoding encoding = (type == 0xE7 || type == 0xEF) ? Encoding.Unicode : Encoding.Latin1;
                    if (maxLength != 0xFFFF)
                    {
                        int length = BitConverter.ToUInt16(m, p); p += 2;
                        if (length == 0xFFFF) return DBNull.Value;
                        string s = encoding.GetString(m, p, length); p += length;
                        return s;
                    }
                    ulong total = BitConverter.ToUInt64(m, p); p += 8;
                    if (total == ulong.MaxValue) return DBNull.Value;
                    MemoryStream ms = new MemoryStream();
                    for (int chunk = BitConverter.ToInt32(m, p); chunk != 0; chunk = BitConverter.ToInt32(m, p))
                    {
                        ms.Write(m, p + 4, chunk);
                        p += 4 + chunk;
                    }
                    p += 4;
                    return encoding.GetString(ms.ToArray());
                }
                // Only the types listed above are read. Other parameter types that SQL Server
                // accepts, such as decimal or varbinary, fail here with error 8016.
                default:
                    throw new SqlError(8016, string.Format("The parameter type 0x{0:X2} is not supported.", type));
            }
        }

        private static object Fixed(byte type, int length, byte[] m, int p)
        {
            switch (type)
            {
                case 0x6D: case 0x3E: return length == 4 ? BitConverter.ToSingle(m, p) : BitConverter.ToDouble(m, p);
                case 0x6F: case 0x3D:
                    return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(m, p)).AddMilliseconds(BitConverter.ToUInt32(m, p + 4) * 10 / 3.0);
                case 0x68: case 0x32: return m[p] != 0;
                default:
                    return length == 1 ? m[p] : length == 2 ? BitConverter.ToInt16(m, p) : length == 4 ? BitConverter.ToInt32(m, p) : BitConverter.ToInt64(m, p);
            }
        }

        #endregion

        #region Tokens

        private void Done(int token, int status, long count)
        {
            U8(token); U16(status); U16(0xC1); U64(count);
        }

        private void Error(int number, int severity, string message)
        {
            string server = "SQLSERVER";
            U8(0xAA);
            U16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            // The server name, the empty procedure name, the state of 1 and the line number of 1
            // are fixed here, while SQL Server reports its own instance name and the real state
            // and line.
            U32(number); U8(1); U8(severity); UsVarChar(message); BVarChar(server); BVarChar(string.Empty); U32(1);
        }

        public void RowCount(long count)
        {
            Done(_inProc ? 0xFF : 0xFD, 0x0011, count);
        }

        public void ResultSet(Result result)
        {
            U8(0x81); U16(result.Columns.Count);
            foreach (Column c in result.Columns)
            {
                // Every column is marked nullable, and every column that is not Int, BigInt, Bit,
                // Float or DateTime goes out as nvarchar(max). SQL Server instead sends each
                // column's declared type and nullability.
                U32(0); U16(0x0001); // user type; nullable
                switch (c.Type)
                {
                    case ColType.Int: U8(0x26); U8(4); break;
                    case ColType.BigInt: U8(0x26); U8(8); break;
                    case ColType.Bit: U8(0x68); U8(1); break;
                    case ColType.Float: U8(0x6D); U8(8); break;
                    case ColType.DateTime: U8(0x6F); U8(8); break;
                    default: U8(0xE7); U16(0xFFFF); Bytes(Collation); break;
                }
                BVarChar(c.Name);
            }
            foreach (object[] row in result.Rows)
            {
                U8(0xD1);
                for (int i = 0; i < row.Length; i++) WriteValue(result.Columns[i].Type, row[i]);
            }
            RowCount(result.Rows.Count);
        }

        private void WriteValue(ColType type, object value)
        {
            if (value == null || value is DBNull)
            {
                if (type == ColType.NVarChar) U64(-1); else U8(0);
                return;
            }
            switch (type)
            {
                case ColType.Int: U8(4); U32((int)value); break;
                case ColType.BigInt: U8(8); U64((long)value); break;
                case ColType.Bit: U8(1); U8((bool)value ? 1 : 0); break;
                case ColType.Float: U8(8); Bytes(BitConverter.GetBytes((double)value)); break;
                case ColType.DateTime:
                    DateTime d = (DateTime)value;
                    U8(8); U32((d.Date - new DateTime(1900, 1, 1)).Days); U32((long)Math.Round(d.TimeOfDay.TotalMilliseconds * 3 / 10)); break;
                default:
                    byte[] b = Encoding.Unicode.GetBytes((string)value);
                    U64(b.Length);
                    if (b.Length > 0) { U32(b.Length); Bytes(b); }
                    U32(0);
                    break;
            }
        }

        #endregion
    }
}
