/*
 * Serves one TCP client as SQL Server would over TDS. Run reads whole messages and passes
 * pre-login, login, batch, RPC, transaction and attention requests to their handlers. Each reply
 * is built in memory and sent in packets of the size agreed at login. SQL text goes through
 * TSql.Translate and runs on the MariaDB connection opened at login, and the results are written
 * back as TDS tokens.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

namespace SqlServer
{
    /// <summary>
    /// One client connection: reads its TDS messages, runs what they ask on MariaDB and answers with
    /// TDS tokens. Facts on the protocol are from the public [MS-TDS] specification.
    /// </summary>
    public class TdsSession
    {
        private const byte PreLogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, TransactionManager = 0x0E, Attention = 0x06;
        private const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private static readonly DateTime SqlEpoch = new DateTime(1900, 1, 1);

        private readonly TcpClient client;
        private readonly NetworkStream stream;
        private MySqlConnection connection;
        private int packetSize = 4096;
        private long transaction;

        public TdsSession(TcpClient client)
        {
            this.client = client;
            stream = client.GetStream();
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    BinaryWriter reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    switch (type)
                    {
                        case PreLogin: WritePreLogin(reply); break;
                        case Login7: WriteLogin(reply, message); break;
                        case SqlBatch: RunBatch(reply, message); break;
                        case Rpc: RunRpc(reply, message); break;
                        case TransactionManager: RunTransaction(reply, message); break;
                        // Attention only gets a DONE with the attention bit. Each request runs to
                        // its end before the next message is read, so nothing is cancelled, unlike
                        // SQL Server, which stops the running request.
                        case Attention: WriteDone(reply, 0xFD, DoneAttention, 0, 0); break;
                        // Unknown message types end the session through the catch below, and no
                        // error token is sent.
                        default: throw new InvalidDataException("TDS message type " + type);
                    }
                    Send(((MemoryStream)reply.BaseStream).ToArray());
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is InvalidDataException)
            {
                Console.WriteLine("Connection closed: " + e.Message);
            }
            finally
            {
                connection?.Dispose();
                client.Dispose();
            }
        }

        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            do
            {
                if (!ReadExactly(header))
                    return null;
                type = header[0];
                byte[] data = new byte[(header[2] << 8 | header[3]) - 8];
                if (!ReadExactly(data))
                    return null;
                message.Write(data, 0, data.Length);
            }
            while ((header[1] & 0x01) == 0);
            return message.ToArray();
        }

        private bool ReadExactly(byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
            {
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            }
            return true;
        }

        /// <summary>Sends a reply as packets of type 0x04, split at the agreed packet size.</summary>
        private void Send(byte[] reply)
        {
            byte packetId = 1;
            int offset = 0;
            do
            {
                int length = Math.Min(packetSize - 8, reply.Length - offset);
                bool last = offset + length == reply.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                packet[5] = 0x34;
                packet[6] = packetId++;
                Array.Copy(reply, offset, packet, 8, length);
                stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < reply.Length);
        }

        private static int SkipHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private static void WritePreLogin(BinaryWriter reply)
        {
            // Options: VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS; then the data.
            byte[][] values = { new byte[] { 10, 50, 0x06, 0x40, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                reply.Write((byte)i);
                reply.Write(BigEndian((ushort)offset));
                reply.Write(BigEndian((ushort)values[i].Length));
                offset += values[i].Length;
            }
            reply.Write((byte)0xFF);
            foreach (byte[] value in values)
                reply.Write(value);
        }

        private void WriteLogin(BinaryWriter reply, byte[] login)
        {
            // Only the packet size and database name are read from LOGIN7. User name and password
            // are never checked, unlike SQL Server, so any login reaches Program.Connect.
            packetSize = Math.Max(512, Math.Min(32767, BitConverter.ToInt32(login, 8)));
            string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
            Console.WriteLine("Login to database '" + database + "'");
            try
            {
                connection = Program.Connect(database);
            }
            catch (MySqlException e)
            {
                // MariaDB's message goes out under SQL Server's login-failure number 18456.
                WriteError(reply, e.Message, 18456, 14);
                WriteDone(reply, 0xFD, DoneError, 0, 0);
                return;
            }

            WriteEnvChange(reply, 1, BVarChar(database), BVarChar(""));
            WriteEnvChange(reply, 7, new[] { (byte)Collation.Length }.Concat(Collation).ToArray(), new byte[] { 0 });
            WriteEnvChange(reply, 4, BVarChar(packetSize.ToString()), BVarChar("4096"));

            byte[] program = BVarChar("Microsoft SQL Server");
            reply.Write((byte)0xAD);
            reply.Write((ushort)(1 + 4 + program.Length + 4));
            reply.Write((byte)1);
            reply.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            reply.Write(program);
            reply.Write(new byte[] { 10, 50, 0x06, 0x40 });
            WriteDone(reply, 0xFD, 0, 0, 0);
        }

        private void RunTransaction(BinaryWriter reply, byte[] message)
        {
            int offset = SkipHeaders(message);
            ushort request = BitConverter.ToUInt16(message, offset);
            byte[] none = { 0 };
            if (request == 5)
                transaction++;
            // The descriptor is this session's count of begun transactions, not an identifier
            // taken from the database.
            byte[] descriptor = new[] { (byte)8 }.Concat(BitConverter.GetBytes(transaction)).ToArray();
            // Only begin, commit and rollback are served; save points and other requests end the
            // connection.
            switch (request)
            {
                case 5:
                    // All three run on the one MariaDB connection, where a second BEGIN commits
                    // the open transaction, so nesting is not kept as SQL Server keeps it.
                    Execute("BEGIN");
                    WriteEnvChange(reply, 8, descriptor, none);
                    break;
                case 7:
                    Execute("COMMIT");
                    WriteEnvChange(reply, 9, none, descriptor);
                    break;
                case 8:
                    Execute("ROLLBACK");
                    WriteEnvChange(reply, 10, none, descriptor);
                    break;
                default:
                    throw new InvalidDataException("Transaction manager request " + request);
            }
            WriteDone(reply, 0xFD, 0, 0, 0);
        }

        private void Execute(string sql)
        {
            Console.WriteLine("> " + sql);
            new MySqlCommand(sql, connection).ExecuteNonQuery();
        }

        private void RunBatch(BinaryWriter reply, byte[] message)
        {
            int offset = SkipHeaders(message);
            string batch = Encoding.Unicode.GetString(message, offset, message.Length - offset);
            Console.WriteLine("Batch: " + batch);
            RunStatements(reply, batch, new List<MySqlParameter>(), 0xFD);
            if (reply.BaseStream.Length == 0)
                WriteDone(reply, 0xFD, 0, 0, 0);
        }

        /// <summary>
        /// An RPC call: only sp_executesql (procedure id 10), whose parameters are the statement,
        /// the declarations and the values.
        /// </summary>
        private void RunRpc(BinaryWriter reply, byte[] message)
        {
            BinaryReader reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
            reader.BaseStream.Position = SkipHeaders(message);
            ushort nameLength = reader.ReadUInt16();
            if (nameLength != 0xFFFF || reader.ReadUInt16() != 10)
                throw new InvalidDataException("Only sp_executesql is served");
            reader.ReadUInt16();

            List<MySqlParameter> parameters = new List<MySqlParameter>();
            while (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                string name = new string(reader.ReadChars(reader.ReadByte()));
                reader.ReadByte();
                parameters.Add(new MySqlParameter(name, ReadValue(reader)));
            }
            string statement = (string)parameters[0].Value;
            parameters = parameters.Skip(2).ToList();
            Console.WriteLine("sp_executesql: " + statement + " " + string.Join(", ", parameters.Select(p => p.ParameterName + "=" + p.Value)));

            bool failed = RunStatements(reply, statement, parameters, 0xFF);
            // The return status is always 0 and no output parameters are sent back, unlike
            // sp_executesql in SQL Server, which returns OUTPUT values. The status byte of each
            // parameter is skipped when reading.
            reply.Write((byte)0x79);
            reply.Write(0);
            WriteDone(reply, 0xFE, failed ? DoneError : (ushort)0, 0, 0);
        }

        /// <summary>
        /// Runs each MariaDB statement of the batch and writes its rows and count; stops at the first
        /// error. Returns whether one failed.
        /// </summary>
        private bool RunStatements(BinaryWriter reply, string batch, List<MySqlParameter> parameters, byte doneToken)
        {
            List<string> statements = TSql.Translate(batch);
            for (int s = 0; s < statements.Count; s++)
            {
                ushort more = doneToken == 0xFD && s == statements.Count - 1 ? (ushort)0 : DoneMore;
                Console.WriteLine("  -> " + statements[s]);
                try
                {
                    MySqlCommand command = new MySqlCommand(statements[s], connection);
                    foreach (MySqlParameter parameter in parameters)
                        command.Parameters.Add(parameter.Clone());
                    using (MySqlDataReader reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                        {
                            WriteDone(reply, doneToken, (ushort)(more | DoneCount), 0, Math.Max(0, reader.RecordsAffected));
                            continue;
                        }
                        int rows = WriteRows(reply, reader);
                        WriteDone(reply, doneToken, (ushort)(more | DoneCount), 0xC1, rows);
                    }
                }
                catch (MySqlException e)
                {
                    Console.WriteLine("  !! " + e.Message);
                    // Every MariaDB error is reported as number 50000 with severity 16, not under
                    // SQL Server's own error numbers.
                    WriteError(reply, e.Message, 50000, 16);
                    WriteDone(reply, doneToken, (ushort)(DoneError | (doneToken == 0xFD ? 0 : DoneMore)), 0, 0);
                    return true;
                }
            }
            return false;
        }

        private enum Column { Int, Bit, Float, Decimal, DateTime, Date, Text }

        private static int WriteRows(BinaryWriter reply, MySqlDataReader reader)
        {
            System.Collections.ObjectModel.ReadOnlyCollection<DbColumn> schema = reader.GetColumnSchema();
            Column[] columns = new Column[reader.FieldCount];
            int[] scales = new int[columns.Length];
            reply.Write((byte)0x81);
            reply.Write((ushort)columns.Length);
            for (int i = 0; i < columns.Length; i++)
            {
                Type type = reader.GetFieldType(i);
                // Integer columns of any width are sent as 4-byte INTN, unlike SQL Server, which
                // sends bigint and tinyint at their own sizes. Byte arrays and all other types
                // become NVARCHAR(MAX) text.
                columns[i] = type == typeof(bool) ? Column.Bit
                    : type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(sbyte) || type == typeof(byte) || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort) ? Column.Int
                    : type == typeof(double) || type == typeof(float) ? Column.Float
                    : type == typeof(decimal) ? Column.Decimal
                    : type == typeof(DateTime) ? (reader.GetDataTypeName(i) == "DATE" ? Column.Date : Column.DateTime)
                    : Column.Text;
                reply.Write(0);
                reply.Write((ushort)0x0001);
                switch (columns[i])
                {
                    case Column.Int: reply.Write(new byte[] { 0x26, 4 }); break;
                    case Column.Bit: reply.Write(new byte[] { 0x68, 1 }); break;
                    case Column.Float: reply.Write(new byte[] { 0x6D, 8 }); break;
                    case Column.DateTime: reply.Write(new byte[] { 0x6F, 8 }); break;
                    case Column.Date: reply.Write((byte)0x28); break;
                    case Column.Decimal:
                        scales[i] = Math.Min(38, schema[i].NumericScale ?? 0);
                        reply.Write(new byte[] { 0x6A, 17, 38, (byte)scales[i] });
                        break;
                    default:
                        reply.Write((byte)0xE7);
                        reply.Write((ushort)0xFFFF);
                        reply.Write(Collation);
                        break;
                }
                reply.Write(BVarChar(reader.GetName(i)));
            }

            int rows = 0;
            for (; reader.Read(); rows++)
            {
                reply.Write((byte)0xD1);
                for (int i = 0; i < columns.Length; i++)
                {
                    bool isNull = reader.IsDBNull(i);
                    if (isNull && columns[i] == Column.Text)
                        reply.Write(ulong.MaxValue);
                    else if (isNull)
                        reply.Write((byte)0);
                    else
                        WriteValue(reply, columns[i], scales[i], reader.GetValue(i));
                }
            }
            return rows;
        }

        private static void WriteValue(BinaryWriter reply, Column column, int scale, object value)
        {
            switch (column)
            {
                case Column.Int:
                    reply.Write((byte)4);
                    reply.Write(Convert.ToInt32(value));
                    break;
                case Column.Bit:
                    reply.Write((byte)1);
                    reply.Write((bool)value);
                    break;
                case Column.Float:
                    reply.Write((byte)8);
                    reply.Write(Convert.ToDouble(value));
                    break;
                case Column.DateTime:
                    DateTime dateTime = (DateTime)value;
                    reply.Write((byte)8);
                    reply.Write((int)(dateTime.Date - SqlEpoch).TotalDays);
                    reply.Write((int)Math.Round(dateTime.TimeOfDay.TotalMilliseconds * 0.3));
                    break;
                case Column.Date:
                    int days = (int)(((DateTime)value).Date - DateTime.MinValue).TotalDays;
                    reply.Write(new byte[] { 3, (byte)days, (byte)(days >> 8), (byte)(days >> 16) });
                    break;
                case Column.Decimal:
                    decimal number = (decimal)value;
                    for (int i = 0; i < scale; i++)
                        number *= 10;
                    int[] bits = decimal.GetBits(decimal.Truncate(Math.Round(Math.Abs(number))));
                    reply.Write((byte)17);
                    reply.Write((byte)(number < 0 ? 0 : 1));
                    reply.Write(bits[0]);
                    reply.Write(bits[1]);
                    reply.Write(bits[2]);
                    reply.Write(0);
                    break;
                default:
                    byte[] text = Encoding.Unicode.GetBytes(value is byte[] bytes ? Encoding.UTF8.GetString(bytes) : Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture));
                    reply.Write((ulong)text.Length);
                    if (text.Length > 0)
                    {
                        reply.Write(text.Length);
                        reply.Write(text);
                    }
                    reply.Write(0);
                    break;
            }
        }

        /// <summary>Reads one RPC parameter's TYPE_INFO and value.</summary>
        private static object ReadValue(BinaryReader reader)
        {
            byte type = reader.ReadByte();
            switch (type)
            {
                case 0x1F: return DBNull.Value;
                case 0x30: return reader.ReadByte();
                case 0x32: return reader.ReadByte() != 0;
                case 0x34: return reader.ReadInt16();
                case 0x38: return reader.ReadInt32();
                case 0x7F: return reader.ReadInt64();
                case 0x3B: return reader.ReadSingle();
                case 0x3E: return reader.ReadDouble();
                case 0x3D: return ReadDateTime(reader, 8);
                case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x24:
                {
                    reader.ReadByte();
                    byte length = reader.ReadByte();
                    if (length == 0)
                        return DBNull.Value;
                    switch (type)
                    {
                        case 0x26: return length == 1 ? reader.ReadByte() : length == 2 ? reader.ReadInt16() : length == 4 ? reader.ReadInt32() : (object)reader.ReadInt64();
                        case 0x68: return reader.ReadByte() != 0;
                        case 0x6D: return length == 4 ? reader.ReadSingle() : (object)reader.ReadDouble();
                        case 0x6E: return length == 4 ? reader.ReadInt32() / 10000m : ((long)reader.ReadInt32() << 32 | reader.ReadUInt32()) / 10000m;
                        case 0x6F: return ReadDateTime(reader, length);
                        default: return new Guid(reader.ReadBytes(16));
                    }
                }
                case 0x6A: case 0x6C:
                {
                    reader.ReadByte();
                    reader.ReadByte();
                    byte scale = reader.ReadByte();
                    byte length = reader.ReadByte();
                    if (length == 0)
                        return DBNull.Value;
                    bool positive = reader.ReadByte() == 1;
                    byte[] magnitude = reader.ReadBytes(length - 1).Concat(new byte[16]).ToArray();
                    decimal number = new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4), BitConverter.ToInt32(magnitude, 8), !positive, scale);
                    return number;
                }
                case 0x28:
                {
                    if (reader.ReadByte() == 0)
                        return DBNull.Value;
                    byte[] date = reader.ReadBytes(3);
                    return DateTime.MinValue.AddDays(date[0] | date[1] << 8 | date[2] << 16);
                }
                case 0x29: case 0x2A: case 0x2B:
                {
                    byte scale = reader.ReadByte();
                    byte length = reader.ReadByte();
                    if (length == 0)
                        return DBNull.Value;
                    byte[] data = reader.ReadBytes(length).Concat(new byte[8]).ToArray();
                    int timeLength = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    long time = BitConverter.ToInt64(data, 0) & ((1L << (8 * timeLength)) - 1);
                    TimeSpan timeOfDay = TimeSpan.FromTicks(time * (long)Math.Pow(10, 7 - scale));
                    if (type == 0x29)
                        return timeOfDay;
                    int days = data[timeLength] | data[timeLength + 1] << 8 | data[timeLength + 2] << 16;
                    return DateTime.MinValue.AddDays(days) + timeOfDay;
                }
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                {
                    ushort maxLength = reader.ReadUInt16();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text)
                        reader.ReadBytes(5);
                    byte[] data;
                    if (maxLength == 0xFFFF)
                    {
                        if (reader.ReadUInt64() == ulong.MaxValue)
                            return DBNull.Value;
                        MemoryStream chunks = new MemoryStream();
                        for (int chunk; (chunk = reader.ReadInt32()) > 0;)
                            chunks.Write(reader.ReadBytes(chunk), 0, chunk);
                        data = chunks.ToArray();
                    }
                    else
                    {
                        ushort length = reader.ReadUInt16();
                        if (length == 0xFFFF)
                            return DBNull.Value;
                        data = reader.ReadBytes(length);
                    }
                    if (!text)
                        return data;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                }
                case 0x22: case 0x23: case 0x63:
                {
                    reader.ReadInt32();
                    if (type != 0x22)
                        reader.ReadBytes(5);
                    int length = reader.ReadInt32();
                    if (length == -1)
                        return DBNull.Value;
                    byte[] data = reader.ReadBytes(length);
                    return type == 0x63 ? Encoding.Unicode.GetString(data) : type == 0x23 ? Encoding.Latin1.GetString(data) : (object)data;
                }
                default:
                    throw new InvalidDataException("Parameter type 0x" + type.ToString("X2"));
            }
        }

        /// <summary>
        /// DATETIME: days since 1900-01-01 and 1/300 seconds since midnight, kept to whole
        /// milliseconds as MariaDB's DATETIME(3) stores them.
        /// </summary>
        private static DateTime ReadDateTime(BinaryReader reader, int length)
        {
            if (length == 4)
                return SqlEpoch.AddDays(reader.ReadUInt16()).AddMinutes(reader.ReadUInt16());
            int days = reader.ReadInt32();
            return SqlEpoch.AddDays(days).AddMilliseconds(Math.Round(reader.ReadUInt32() / 0.3));
        }

        private static void WriteEnvChange(BinaryWriter reply, byte type, byte[] newValue, byte[] oldValue)
        {
            reply.Write((byte)0xE3);
            reply.Write((ushort)(1 + newValue.Length + oldValue.Length));
            reply.Write(type);
            reply.Write(newValue);
            reply.Write(oldValue);
        }

        private static void WriteError(BinaryWriter reply, string text, int number, byte severity)
        {
            byte[] message = Encoding.Unicode.GetBytes(text);
            byte[] server = BVarChar("SqlServerStandIn");
            reply.Write((byte)0xAA);
            reply.Write((ushort)(4 + 1 + 1 + 2 + message.Length + server.Length + 1 + 4));
            reply.Write(number);
            reply.Write((byte)1);
            reply.Write(severity);
            reply.Write((ushort)text.Length);
            reply.Write(message);
            reply.Write(server);
            reply.Write((byte)0);
            reply.Write(1);
        }

        private static void WriteDone(BinaryWriter reply, byte token, ushort status, ushort command, long count)
        {
            reply.Write(token);
            reply.Write(status);
            reply.Write(command);
            reply.Write(count);
        }

        private static byte[] BVarChar(string text)
        {
            return new[] { (byte)text.Length }.Concat(Encoding.Unicode.GetBytes(text)).ToArray();
        }

        private static byte[] BigEndian(ushort value)
        {
            return new[] { (byte)(value >> 8), (byte)value };
        }
    }
}
