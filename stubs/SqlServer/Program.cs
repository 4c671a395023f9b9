// SQL Server stand-in (stubs/SqlServer/): SQL Server, which can't be had here. It listens on
// 127.0.0.1 (port 1433, or the first argument), one thread a connection, and speaks the part of its
// wire protocol that SqlClient uses for a plain SQL batch: PRELOGIN without encryption, LOGIN7
// (any login is taken), SQL batches and ATTENTION. Its tables live in one in-memory SQLite
// connection with InfinityPOS and InfinitySystem attached, created and seeded from seed.sql. A batch
// is rewritten for SQLite in the plainest way (A..B to A.B, no WITH(NOLOCK), N'' to ''), split into
// statements where a line starts with SELECT or INSERT, and each statement's result goes back in
// order, every value as NVARCHAR text.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public static class Program
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static SqliteConnection mDb;

        public static void Main(string[] args)
        {
            mDb = new SqliteConnection("Data Source=:memory:");
            mDb.Open();
            using (var cmd = mDb.CreateCommand())
            {
                cmd.CommandText = "ATTACH DATABASE ':memory:' AS InfinityPOS; ATTACH DATABASE ':memory:' AS InfinitySystem;\n"
                    + File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.sql"));
                cmd.ExecuteNonQuery();
            }
            var listener = new TcpListener(IPAddress.Loopback, args.Length > 0 ? int.Parse(args[0]) : 1433);
            listener.Start();
            Console.WriteLine("SQL Server stand-in: 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    byte type;
                    byte[] msg;
                    while ((msg = ReadMessage(stream, out type)) != null)
                    {
                        var res = new MemoryStream();
                        if (type == 0x12) PreLogin(res);
                        else if (type == 0x10) Login(res);
                        else if (type == 0x01) Batch(res, msg);
                        else if (type == 0x06) Done(res, 0x20, 0);
                        else Error(res, "Unsupported message type " + type);
                        Send(stream, res.ToArray());
                    }
                }
                catch (IOException) { }
            }
        }

        #region Packets
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var msg = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadFull(stream, header, 8)) return null;
                type = header[0];
                byte[] body = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFull(stream, body, body.Length)) return null;
                msg.Write(body, 0, body.Length);
            } while ((header[1] & 0x01) == 0);
            return msg.ToArray();
        }

        private static bool ReadFull(Stream stream, byte[] buf, int count)
        {
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buf, read, count - read)) <= 0) return false;
            return true;
        }

        private static void Send(Stream stream, byte[] data)
        {
            byte id = 1;
            int offset = 0;
            do
            {
                int len = Math.Min(4096 - 8, data.Length - offset);
                bool last = offset + len == data.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, id++, 0 }, 0, 8);
                stream.Write(data, offset, len);
                offset += len;
            } while (offset < data.Length);
            stream.Flush();
        }
        #endregion

        #region Tokens
        private static void PreLogin(Stream res)
        {
            // VERSION, ENCRYPTION = not supported, INSTOPT, THREADID (empty), MARS; then their data.
            byte[][] options = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[0], new byte[] { 0 } };
            int offset = options.Length * 5 + 1;
            for (int i = 0; i < options.Length; i++)
            {
                res.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)options[i].Length }, 0, 5);
                offset += options[i].Length;
            }
            res.WriteByte(0xFF);
            foreach (byte[] option in options) res.Write(option, 0, option.Length);
        }

        /// <summary>
        /// The LOGIN7 body is ignored. Any user, password and database is accepted and the session
        /// always reports InfinitySystem, unlike SQL Server, which checks the login and switches to
        /// the requested database.
        /// </summary>
        private static void Login(Stream res)
        {
            EnvChange(res, 1, BVarChar("InfinitySystem"), BVarChar("master"));
            EnvChange(res, 7, Concat(new byte[] { 5 }, Collation), new byte[] { 0 });
            EnvChange(res, 4, BVarChar("4096"), BVarChar("4096"));
            byte[] ack = Concat(new byte[] { 1, 0x74, 0x00, 0x00, 0x04 }, BVarChar("SQL Server stand-in"), new byte[] { 15, 0, 0x07, 0xD0 });
            Token(res, 0xAD, ack);
            Done(res, 0, 0);
        }

        private static void EnvChange(Stream res, byte type, byte[] newValue, byte[] oldValue)
        {
            Token(res, 0xE3, Concat(new[] { type }, newValue, oldValue));
        }

        private static void Error(Stream res, string message)
        {
            byte[] text = Encoding.Unicode.GetBytes(message);
            Token(res, 0xAA, Concat(BitConverter.GetBytes(50000), new byte[] { 1, 16 }, BitConverter.GetBytes((ushort)message.Length), text,
                BVarChar("127.0.0.1"), BVarChar(""), BitConverter.GetBytes(1)));
            Done(res, 0x02, 0);
        }

        private static void Done(Stream res, ushort status, long rows)
        {
            res.WriteByte(0xFD);
            Write(res, BitConverter.GetBytes(status), BitConverter.GetBytes((ushort)0), BitConverter.GetBytes(rows));
        }

        private static void Token(Stream res, byte token, byte[] data)
        {
            res.WriteByte(token);
            Write(res, BitConverter.GetBytes((ushort)data.Length), data);
        }

        private static byte[] BVarChar(string value)
        {
            return Concat(new[] { (byte)value.Length }, Encoding.Unicode.GetBytes(value));
        }

        private static byte[] Concat(params byte[][] parts)
        {
            var all = new MemoryStream();
            Write(all, parts);
            return all.ToArray();
        }

        private static void Write(Stream res, params byte[][] parts)
        {
            foreach (byte[] part in parts) res.Write(part, 0, part.Length);
        }
        #endregion

        #region SQL
        private static void Batch(Stream res, byte[] msg)
        {
            int skip = BitConverter.ToInt32(msg, 0);
            string sql = Encoding.Unicode.GetString(msg, skip, msg.Length - skip);
            sql = Regex.Replace(sql, @"(\w)\.\.(\w)", "$1.$2");
            sql = Regex.Replace(sql, @"WITH\s*\(\s*NOLOCK\s*\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bN'", "'");
            string[] statements = Regex.Split(sql, @"(?m)^(?=\s*(?:SELECT|INSERT)\b)", RegexOptions.IgnoreCase);
            var todo = new List<string>();
            foreach (string statement in statements)
                if (statement.Trim().Length > 0) todo.Add(statement);

            // Batches from every connection run one at a time on one shared SQLite connection,
            // unlike SQL Server, which runs sessions concurrently.
            lock (mDb)
            {
                for (int i = 0; i < todo.Count; i++)
                {
                    ushort more = (ushort)(i < todo.Count - 1 ? 0x01 : 0);
                    try { Statement(res, todo[i], more); }
                    catch (SqliteException ex)
                    {
                        Error(res, ex.Message);
                        return;
                    }
                }
                if (todo.Count == 0) Done(res, 0, 0);
            }
        }

        private static void Statement(Stream res, string sql, ushort more)
        {
            var rows = new MemoryStream();
            long count = 0;
            using (var cmd = mDb.CreateCommand())
            {
                cmd.CommandText = sql;
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.FieldCount == 0)
                    {
                        Done(res, (ushort)(0x10 | more), reader.RecordsAffected);
                        return;
                    }
                    rows.WriteByte(0x81);
                    Write(rows, BitConverter.GetBytes((ushort)reader.FieldCount));
                    for (int c = 0; c < reader.FieldCount; c++)
                        Write(rows, new byte[] { 0, 0, 0, 0, 0x01, 0x00, 0xE7, 0x40, 0x1F }, Collation, BVarChar(reader.GetName(c)));
                    for (; reader.Read(); count++)
                    {
                        rows.WriteByte(0xD1);
                        for (int c = 0; c < reader.FieldCount; c++)
                        {
                            if (reader.IsDBNull(c)) { Write(rows, new byte[] { 0xFF, 0xFF }); continue; }
                            byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(c), CultureInfo.InvariantCulture));
                            Write(rows, BitConverter.GetBytes((ushort)value.Length), value);
                        }
                    }
                }
            }
            Write(res, rows.ToArray());
            Done(res, (ushort)(0x10 | more), count);
        }
        #endregion
    }
}
