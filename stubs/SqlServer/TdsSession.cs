// Stand-in for SQL Server: the part of TDS 7.4 that Microsoft.Data.SqlClient speaks for this project.
// PRELOGIN (no encryption), LOGIN7 (any login), RPC requests, and errors as ERROR tokens.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Serves one client connection until it closes.
    /// </summary>
    public class TdsSession
    {
        private const byte PreLogin = 0x12, Login7 = 0x10, Rpc = 0x03, Attention = 0x06, Reply = 0x04;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        // SQL_Latin1_General_CP1_CI_AS
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpClient client;
        private readonly Database database;
        private Stream stream;
        private int packetSize = 4096;

        public TdsSession(TcpClient client, Database database)
        {
            this.client = client;
            this.database = database;
        }

        /// <summary>
        /// Answers each message the client sends.
        /// </summary>
        public void Run()
        {
            using (client)
            {
                stream = client.GetStream();
                try
                {
                    byte type;
                    byte[] message;
                    while ((message = ReadMessage(out type)) != null)
                    {
                        // Only PRELOGIN, LOGIN7, RPC and ATTENTION are handled; a SQL batch or any
                        // other request gets error 40000 here instead of being run as SQL Server
                        // would run it.
                        if (type == PreLogin)
                            Send(PreLoginReply());
                        else if (type == Login7)
                            Send(LoginReply(message));
                        else if (type == Rpc)
                            Send(RpcReply(message));
                        else if (type == Attention)
                            Send(Done(new BinaryWriter(new MemoryStream()), 0xFD, DoneAttention, 0));
                        else
                            Send(ErrorReply(0xFD, new ServerError(40000, "This server only runs stored procedures.")));
                    }
                }
                catch (IOException)
                {
                }
            }
        }

        #region messages
        /// <summary>
        /// Encryption is always refused and MARS always off, whatever the client asks, so a client
        /// that requires encryption cannot connect here.
        /// </summary>
        private byte[] PreLoginReply()
        {
            // Options VERSION, ENCRYPTION (2: not supported) and MARS (0: off), then their data.
            return new byte[]
            {
                0x00, 0, 16, 0, 6,
                0x01, 0, 22, 0, 1,
                0x04, 0, 23, 0, 1,
                0xFF,
                16, 0, 0, 0, 0, 0,
                0x02,
                0x00
            };
        }

        /// <summary>
        /// No credential is checked, so every login succeeds. The database named in the login
        /// becomes current even if no such database exists, where SQL Server would fail the login.
        /// </summary>
        private byte[] LoginReply(byte[] login)
        {
            int requested = BitConverter.ToInt32(login, 8);
            int databaseAt = BitConverter.ToUInt16(login, 68), databaseLength = BitConverter.ToUInt16(login, 70);
            string databaseName = databaseLength > 0 ? Encoding.Unicode.GetString(login, databaseAt, databaseLength * 2) : "master";

            BinaryWriter w = new BinaryWriter(new MemoryStream());
            EnvChange(w, 1, BVarChar(databaseName), BVarChar("master"));
            EnvChange(w, 7, BVarByte(Collation), BVarByte(new byte[0]));
            EnvChange(w, 4, BVarChar(requested.ToString()), BVarChar(packetSize.ToString()));

            byte[] name = BVarChar("SQL Server stand-in");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + name.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            w.Write(name);
            w.Write(new byte[] { 16, 0, 0, 0 });
            byte[] reply = Done(w, 0xFD, 0, 0);
            // The requested packet size is taken as is, with no limiting to the range SQL Server
            // allows.
            packetSize = requested;
            return reply;
        }

        private byte[] RpcReply(byte[] m)
        {
            try
            {
                int pos = BitConverter.ToInt32(m, 0);
                int nameLength = BitConverter.ToUInt16(m, pos);
                pos += 2;
                if (nameLength == 0xFFFF)
                    throw new ServerError(2812, "Procedures by id are not served.");
                string procedure = Encoding.Unicode.GetString(m, pos, nameLength * 2);
                pos += nameLength * 2 + 2;

                Dictionary<string, object> parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                // Only the first RPC in a message is run, and calls after a 0x80 or 0xFF separator
                // are ignored, whereas SQL Server runs each in turn. Each parameter's status byte
                // is skipped, so output parameters are never sent back.
                while (pos < m.Length && m[pos] != 0x80 && m[pos] != 0xFF)
                {
                    int length = m[pos++];
                    string name = Encoding.Unicode.GetString(m, pos, length * 2);
                    pos += length * 2 + 1;
                    parameters[name] = ReadValue(m, ref pos);
                }

                Result result = database.Execute(procedure, parameters);
                BinaryWriter w = new BinaryWriter(new MemoryStream());
                if (result.Columns != null)
                    WriteResultSet(w, result);
                Done(w, 0xFF, (ushort)(DoneMore | DoneCount), result.Count);
                w.Write((byte)0x79);
                w.Write(0);
                return Done(w, 0xFE, 0, 0);
            }
            catch (ServerError e)
            {
                return ErrorReply(0xFE, e);
            }
        }

        private byte[] ErrorReply(byte doneToken, ServerError e)
        {
            BinaryWriter w = new BinaryWriter(new MemoryStream());
            byte[] text = UsVarChar(e.Message), server = BVarChar("standin"), proc = BVarChar("");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + text.Length + server.Length + proc.Length + 4));
            w.Write(e.Number);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write(text);
            w.Write(server);
            w.Write(proc);
            w.Write(1);
            return Done(w, doneToken, DoneError, 0);
        }
        #endregion

        #region values
        private static object ReadValue(byte[] m, ref int pos)
        {
            byte type = m[pos++];
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                    {
                        pos++;
                        int length = m[pos++];
                        long value = 0;
                        for (int i = length - 1; i >= 0; i--)
                            value = (value << 8) | m[pos + i];
                        pos += length;
                        if (length == 0) return null;
                        if (type == 0x68) return value != 0;
                        return length == 8 ? value : length == 4 ? (object)(int)value : length == 2 ? (object)(short)value : (object)(byte)value;
                    }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                    {
                        int maxLength = BitConverter.ToUInt16(m, pos);
                        pos += 2 + 5;
                        Encoding encoding = type == 0xE7 || type == 0xEF ? Encoding.Unicode : Encoding.Latin1;
                        if (maxLength != 0xFFFF)
                        {
                            int length = BitConverter.ToUInt16(m, pos);
                            pos += 2;
                            if (length == 0xFFFF) return null;
                            pos += length;
                            return encoding.GetString(m, pos - length, length);
                        }
                        // PLP: total length (all ones for NULL), then chunks until a zero length.
                        ulong total = BitConverter.ToUInt64(m, pos);
                        pos += 8;
                        if (total == ulong.MaxValue) return null;
                        MemoryStream data = new MemoryStream();
                        int chunk;
                        while ((chunk = BitConverter.ToInt32(m, pos)) != 0)
                        {
                            data.Write(m, pos + 4, chunk);
                            pos += 4 + chunk;
                        }
                        pos += 4;
                        return encoding.GetString(data.ToArray());
                    }
                // Only integer, bit and character parameters are read; any other type, such as
                // datetime, decimal or varbinary, ends the call with error 8016 where SQL Server
                // would accept it.
                default:
                    throw new ServerError(8016, string.Format("Parameter type 0x{0:X2} is not served.", type));
            }
        }

        private static void WriteResultSet(BinaryWriter w, Result result)
        {
            w.Write((byte)0x81);
            w.Write((ushort)result.Columns.Count);
            foreach (Column c in result.Columns)
            {
                w.Write(0u);
                w.Write((ushort)0x0001);
                if (c.Type == "nvarchar")
                {
                    w.Write((byte)0xE7);
                    w.Write((ushort)(c.Length * 2));
                    w.Write(Collation);
                }
                else
                {
                    w.Write((byte)0x26);
                    w.Write((byte)Size(c));
                }
                w.Write(BVarChar(c.Name));
            }
            foreach (object[] row in result.Rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                {
                    Column c = result.Columns[i];
                    if (c.Type == "nvarchar")
                    {
                        if (row[i] == null)
                            w.Write((ushort)0xFFFF);
                        else
                            w.Write(UsBytes(Encoding.Unicode.GetBytes((string)row[i])));
                    }
                    else if (row[i] == null)
                        w.Write((byte)0);
                    else
                    {
                        w.Write((byte)Size(c));
                        long value = Convert.ToInt64(row[i]);
                        for (int b = 0; b < Size(c); b++)
                            w.Write((byte)(value >> (8 * b)));
                    }
                }
            }
        }

        private static int Size(Column c)
        {
            return c.Type == "bigint" ? 8 : c.Type == "smallint" ? 2 : 4;
        }
        #endregion

        #region framing
        private static byte[] Done(BinaryWriter w, byte token, ushort status, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write((ushort)0);
            w.Write(count);
            return ((MemoryStream)w.BaseStream).ToArray();
        }

        private static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }

        private static byte[] BVarChar(string text)
        {
            byte[] bytes = Encoding.Unicode.GetBytes(text);
            byte[] result = new byte[bytes.Length + 1];
            result[0] = (byte)text.Length;
            bytes.CopyTo(result, 1);
            return result;
        }

        private static byte[] BVarByte(byte[] bytes)
        {
            byte[] result = new byte[bytes.Length + 1];
            result[0] = (byte)bytes.Length;
            bytes.CopyTo(result, 1);
            return result;
        }

        private static byte[] UsVarChar(string text)
        {
            byte[] bytes = UsBytes(Encoding.Unicode.GetBytes(text));
            bytes[0] = (byte)text.Length;
            bytes[1] = (byte)(text.Length >> 8);
            return bytes;
        }

        private static byte[] UsBytes(byte[] bytes)
        {
            byte[] result = new byte[bytes.Length + 2];
            result[0] = (byte)bytes.Length;
            result[1] = (byte)(bytes.Length >> 8);
            bytes.CopyTo(result, 2);
            return result;
        }

        // A message is one or more packets: an 8-byte header (type, status with 0x01 on the last,
        // big-endian length with the header) and the payload.
        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            while (true)
            {
                if (!ReadFully(header))
                    return null;
                type = header[0];
                byte[] payload = new byte[((header[2] << 8) | header[3]) - 8];
                if (!ReadFully(payload))
                    return null;
                message.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                    return message.ToArray();
            }
        }

        private bool ReadFully(byte[] buffer)
        {
            int read = 0, n;
            while (read < buffer.Length)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
                read += n;
            }
            return true;
        }

        private void Send(byte[] payload)
        {
            int room = packetSize - 8, offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(room, payload.Length - offset);
                bool last = offset + length == payload.Length;
                stream.Write(new byte[] { Reply, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 }, 0, 8);
                stream.Write(payload, offset, length);
                offset += length;
            }
            while (offset < payload.Length);
            stream.Flush();
        }
        #endregion
    }
}
