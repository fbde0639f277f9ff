// Stand-in for SQL Server: a small TDS listener on 127.0.0.1:14330 that hands every statement to MariaDB
// (its connection string is the first argument) and sends the results back as TDS. It answers only what
// the project's client sends: PRELOGIN, LOGIN7, SQL batches and the RPC sp_executesql.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using MySqlConnector;

namespace SqlServer
{
    class Program
    {
        // PRELOGIN options VERSION, ENCRYPTION (0x02: not supported), INSTOPT, THREADID, MARS, then their data.
        static readonly byte[] PreLoginReply = { 0, 0, 26, 0, 6, 1, 0, 32, 0, 1, 2, 0, 33, 0, 1, 3, 0, 34, 0, 0, 4, 0, 34, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2, 0, 0 };
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        static void Main(string[] args)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 14330);
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => Serve(client, args[0])).Start();
            }
        }

        static void Serve(TcpClient client, string sMariaDb)
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            using (MySqlConnection con = new MySqlConnection(sMariaDb))
            {
                try
                {
                    while (true)
                    {
                        byte type;
                        byte[] msg = ReadMessage(stream, out type);
                        BinaryWriter reply = new BinaryWriter(new MemoryStream());
                        BinaryReader r = new BinaryReader(new MemoryStream(msg));
                        if (type == 0x12)
                        {
                            reply.Write(PreLoginReply);
                        }
                        else if (type == 0x10)
                        {
                            // Any LOGIN7 is accepted here without reading its user, password or
                            // database, unlike SQL Server, which checks them; the session runs
                            // instead on the MariaDB connection given as the program's argument.
                            con.Open();
                            byte[] name = Encoding.Unicode.GetBytes("stand-in");
                            reply.Write((byte)0xAD); reply.Write((ushort)(10 + name.Length));
                            reply.Write(new byte[] { 1, 0x74, 0, 0, 4, (byte)(name.Length / 2) }); reply.Write(name); reply.Write(new byte[] { 1, 0, 0, 0 });
                            reply.Write((byte)0xE3); reply.Write((ushort)8); reply.Write((byte)7); reply.Write((byte)5); reply.Write(Collation); reply.Write((byte)0);
                            Done(reply, 0, 0);
                        }
                        else
                        {
                            r.ReadBytes(r.ReadInt32() - 4); // ALL_HEADERS
                            List<MySqlParameter> pars = new List<MySqlParameter>();
                            string sql;
                            if (type == 0x01)
                            {
                                sql = Encoding.Unicode.GetString(r.ReadBytes(msg.Length));
                            }
                            else
                            {
                                r.ReadBytes(6); // FF FF 0A 00 (sp_executesql) and the option flags
                                // Only NVARCHAR and NTEXT parameters are read here, while SQL
                                // Server takes every parameter type in sp_executesql.
                                while (r.BaseStream.Position < msg.Length)
                                {
                                    string sName = Encoding.Unicode.GetString(r.ReadBytes(r.ReadByte() * 2));
                                    r.ReadByte();
                                    pars.Add(new MySqlParameter(sName, ReadValue(r)));
                                }
                                sql = (string)pars[0].Value;
                                pars.RemoveRange(0, 2); // the statement and its declaration
                            }
                            Run(con, sql, pars, reply);
                        }
                        Send(stream, ((MemoryStream)reply.BaseStream).ToArray());
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        static byte[] ReadMessage(Stream stream, out byte type)
        {
            MemoryStream msg = new MemoryStream();
            byte[] head = new byte[8];
            do
            {
                stream.ReadExactly(head);
                byte[] body = new byte[(head[2] << 8 | head[3]) - 8];
                stream.ReadExactly(body);
                msg.Write(body);
            } while ((head[1] & 1) == 0);
            type = head[0];
            return msg.ToArray();
        }

        static void Send(Stream stream, byte[] data)
        {
            for (int i = 0, n; ; i += n)
            {
                n = Math.Min(4088, data.Length - i);
                bool last = i + n == data.Length;
                stream.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, (byte)(i / 4088 + 1), 0 });
                stream.Write(data, i, n);
                if (last) return;
            }
        }

        // An NVARCHAR parameter (past 4000 characters as PLP chunks) or an NTEXT one.
        static object ReadValue(BinaryReader r)
        {
            byte type = r.ReadByte();
            int max = type == 0xE7 ? r.ReadUInt16() : r.ReadInt32();
            r.ReadBytes(5);
            if (type == 0xE7 && max == 0xFFFF)
            {
                if (r.ReadInt64() == -1) return DBNull.Value;
                MemoryStream value = new MemoryStream();
                for (int n; (n = r.ReadInt32()) > 0; ) value.Write(r.ReadBytes(n));
                return Encoding.Unicode.GetString(value.ToArray());
            }
            int len = type == 0xE7 ? r.ReadUInt16() : r.ReadInt32();
            return len == 0xFFFF || len == -1 ? DBNull.Value : Encoding.Unicode.GetString(r.ReadBytes(len));
        }

        static void Run(MySqlConnection con, string sql, List<MySqlParameter> pars, BinaryWriter w)
        {
            // The statement is rewritten into MariaDB syntax, so a whole exec statement becomes
            // call and select into becomes create table select, instead of being run as T-SQL the
            // way SQL Server would run it.
            sql = Regex.Replace(sql, @"^\s*exec\s+(\w+)\s*(.*?)\s*;?\s*$", "call $1($2)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            sql = Regex.Replace(sql, @"\bselect\s+([^;]*?)\s+into\s+(\w+)\s+from\b", "create table $2 select $1 from", RegexOptions.IgnoreCase);
            try
            {
                using (MySqlCommand cmd = new MySqlCommand(sql, con))
                {
                    cmd.Parameters.AddRange(pars.ToArray());
                    using (MySqlDataReader reader = cmd.ExecuteReader())
                    {
                        do
                        {
                            if (reader.FieldCount == 0) continue;
                            w.Write((byte)0x81); w.Write((ushort)reader.FieldCount);
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // Every column is declared NVARCHAR(max) and each value is sent as
                                // its invariant-culture text, unlike SQL Server, which sends each
                                // column with its own type.
                                w.Write(0); w.Write((ushort)1); w.Write((byte)0xE7); w.Write((ushort)0xFFFF); w.Write(Collation);
                                w.Write((byte)reader.GetName(i).Length); w.Write(Encoding.Unicode.GetBytes(reader.GetName(i)));
                            }
                            long rows = 0;
                            for (; reader.Read(); rows++)
                            {
                                w.Write((byte)0xD1);
                                for (int i = 0; i < reader.FieldCount; i++)
                                {
                                    if (reader.IsDBNull(i)) { w.Write(-1L); continue; }
                                    byte[] value = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                                    w.Write((long)value.Length);
                                    if (value.Length > 0) { w.Write(value.Length); w.Write(value); }
                                    w.Write(0);
                                }
                            }
                            Done(w, 0x11, rows);
                        } while (reader.NextResult());
                    }
                }
                // Statements without a result set get no affected-row count in this stub, unlike
                // SQL Server.
                Done(w, 0, 0);
            }
            catch (MySqlException ex)
            {
                byte[] text = Encoding.Unicode.GetBytes(ex.Message);
                w.Write((byte)0xAA); w.Write((ushort)(14 + text.Length));
                // Errors carry the MariaDB error number and message with a fixed severity of 16,
                // not SQL Server's own error numbers.
                w.Write(ex.Number); w.Write((byte)1); w.Write((byte)16); w.Write((ushort)ex.Message.Length); w.Write(text);
                w.Write((ushort)0); w.Write(0);
                Done(w, 2, 0);
            }
        }

        static void Done(BinaryWriter w, ushort status, long rows)
        {
            w.Write((byte)0xFD); w.Write(status); w.Write((ushort)0); w.Write(rows);
        }
    }
}
