// Stand-in for Microsoft SQL Server, which these machines lack. It listens on 127.0.0.1 and speaks
// the part of the TDS protocol that the managed System.Data.SqlClient uses for VigiaKhipu's calls:
// PRELOGIN (no encryption), LOGIN7, SQL batches and RPC calls with input and output parameters.
// Every request is handed to PostgreSQL with the login's own user, password and database: an RPC
// becomes a call of the PostgreSQL function of the same name with named arguments passed as
// untyped text, a batch runs as it is. Rows, output parameters and errors sent back are what
// PostgreSQL computed; an output parameter takes the first row's value of the result column of
// its name.
using System.Buffers.Binary;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;
using NpgsqlTypes;

sealed class SqlServerStandIn
{
    const byte Batch = 0x01, Rpc = 0x03, Attention = 0x06, Login7 = 0x10, PreLogin = 0x12;
    const ushort DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
    static readonly Regex Identifier = new(@"^[A-Za-z_][A-Za-z0-9_]*(\.[A-Za-z_][A-Za-z0-9_]*)?$");

    readonly int port;
    readonly string postgres;

    public SqlServerStandIn(int port, string postgres)
    {
        this.port = port;
        this.postgres = postgres;
    }

    public void Run()
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"sqlserver stand-in on 127.0.0.1:{port}");
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    void Serve(TcpClient client)
    {
        NpgsqlConnection pg = null;
        try
        {
            using NetworkStream stream = client.GetStream();
            while (ReadMessage(stream) is var (type, message))
            {
                var reply = new TokenWriter();
                switch (type)
                {
                    case PreLogin: WritePreLogin(reply); break;
                    case Login7: pg = LogIn(message, reply); break;
                    case Batch:
                        int start = SkipHeaders(message);
                        Execute(new NpgsqlCommand(Encoding.Unicode.GetString(message, start, message.Length - start), pg), reply, 0xFD);
                        break;
                    case Rpc: ExecuteRpc(pg, message, reply); break;
                    case Attention: reply.Done(0xFD, DoneAttention, 0); break;
                    // Packet types other than these five, such as transaction manager requests,
                    // end the connection here, where SQL Server would serve them.
                    default: throw new InvalidDataException($"TDS packet type {type} is not handled");
                }
                reply.Send(stream);
                if (type == Login7 && pg == null) break;
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine($"sqlserver stand-in: {ex.Message}");
        }
        finally
        {
            pg?.Dispose();
            client.Dispose();
        }
    }

    /// <summary>One client message, joined from its packets; null when the client has gone.</summary>
    static (byte, byte[])? ReadMessage(Stream stream)
    {
        var message = new MemoryStream();
        byte[] header = new byte[8];
        while (true)
        {
            if (!ReadExactly(stream, header)) return null;
            byte[] body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!ReadExactly(stream, body)) return null;
            message.Write(body);
            if ((header[1] & 0x01) != 0) return (header[0], message.ToArray());
        }
    }

    static bool ReadExactly(Stream stream, byte[] buffer)
    {
        try
        {
            stream.ReadExactly(buffer);
            return true;
        }
        catch (EndOfStreamException)
        {
            return false;
        }
    }

    /// <summary>
    /// The ENCRYPTION option is always answered with 2, not supported, so the login and everything
    /// after it travel unencrypted; a real SQL Server answers with its own setting and, when the
    /// client does not refuse it, encrypts at least the LOGIN7 packet.
    /// </summary>
    static void WritePreLogin(TokenWriter reply)
    {
        // Options VERSION, ENCRYPTION (2: not supported), INSTOPT and MARS, then their data.
        byte[][] data = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
        byte[] tokens = { 0, 1, 2, 4 };
        int offset = tokens.Length * 5 + 1;
        for (int i = 0; i < tokens.Length; i++)
        {
            reply.Byte(tokens[i]);
            reply.UInt16BigEndian((ushort)offset);
            reply.UInt16BigEndian((ushort)data[i].Length);
            offset += data[i].Length;
        }
        reply.Byte(0xFF);
        foreach (byte[] option in data) reply.Bytes(option);
    }

    NpgsqlConnection LogIn(byte[] login, TokenWriter reply)
    {
        string Field(int at, bool password = false)
        {
            int offset = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(at));
            int length = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(at + 2)) * 2;
            byte[] text = login.AsSpan(offset, length).ToArray();
            if (password)
            {
                // LOGIN7 hides the password: each byte has its nibbles swapped, then is XORed with 0xA5.
                for (int i = 0; i < text.Length; i++)
                {
                    int b = text[i] ^ 0xA5;
                    text[i] = (byte)((b >> 4) | ((b & 0x0F) << 4));
                }
            }
            return Encoding.Unicode.GetString(text);
        }

        string user = Field(40), database = Field(68);
        var pg = new NpgsqlConnection(new NpgsqlConnectionStringBuilder(postgres)
        {
            Username = user,
            Password = Field(44, true),
            Database = database
        }.ConnectionString);
        try
        {
            pg.Open();
        }
        catch (NpgsqlException ex)
        {
            pg.Dispose();
            reply.Error(18456, $"Login failed for user '{user}'. {ex.Message}", "");
            reply.Done(0xFD, DoneError, 0);
            return null;
        }

        reply.EnvChange(1, database);
        reply.Byte(0xE3); // ENVCHANGE 7: the collation of the database
        reply.UInt16((ushort)(3 + TokenWriter.Collation.Length));
        reply.Byte(7);
        reply.Byte((byte)TokenWriter.Collation.Length);
        reply.Bytes(TokenWriter.Collation);
        reply.Byte(0);

        const string server = "VigiaKhipu SQL Server stand-in";
        reply.Byte(0xAD); // LOGINACK: TDS 7.4, version 15.0.2000
        reply.UInt16((ushort)(1 + 4 + 1 + server.Length * 2 + 4));
        reply.Byte(1);
        reply.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        reply.BVarChar(server);
        reply.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
        reply.Done(0xFD, 0, 0);
        return pg;
    }

    /// <summary>Where the statement starts, past the ALL_HEADERS block of batches and RPCs.</summary>
    static int SkipHeaders(byte[] message) => (int)BinaryPrimitives.ReadUInt32LittleEndian(message);

    void ExecuteRpc(NpgsqlConnection pg, byte[] message, TokenWriter reply)
    {
        var reader = new TdsReader(message, SkipHeaders(message));
        int nameLength = reader.UInt16();
        if (nameLength == 0xFFFF) throw new InvalidDataException("RPC by procedure id is not handled");
        string name = reader.Unicode(nameLength);
        reader.UInt16(); // option flags

        var arguments = new List<string>();
        var command = new NpgsqlCommand { Connection = pg };
        var outputs = new List<(int ordinal, string name, int maxLength)>();
        for (int ordinal = 0; !reader.End; ordinal++)
        {
            string parameter = reader.Unicode(reader.Byte());
            bool output = (reader.Byte() & 0x01) != 0;
            var (value, maxLength) = reader.Value();
            string argument = parameter.TrimStart('@');
            if (!Identifier.IsMatch(argument)) throw new InvalidDataException($"parameter name {parameter}");
            if (output)
            {
                outputs.Add((ordinal, parameter, maxLength));
                continue;
            }
            command.Parameters.Add(new NpgsqlParameter { Value = (object)value ?? DBNull.Value, NpgsqlDbType = NpgsqlDbType.Unknown });
            arguments.Add($"{argument} => ${command.Parameters.Count}");
        }

        // Only a bare name or a one-dot name of letters, digits and underscores is accepted; a
        // bracketed name such as [dbo].[sp_x] or a three-part name gets error 2812 here, although
        // SQL Server would run it.
        if (!Identifier.IsMatch(name))
        {
            reply.Error(2812, $"Could not find stored procedure '{name}'.", name);
            reply.Done(0xFE, DoneError, 0);
            return;
        }
        command.CommandText = $"SELECT * FROM {name}({string.Join(", ", arguments)})";
        Execute(command, reply, 0xFE, name, outputs);
    }

    /// <summary>
    /// Runs the batch text or the RPC's command and writes each result set, then for an RPC its
    /// return status and output values; a PostgreSQL error is written instead as a TDS error.
    /// </summary>
    static void Execute(NpgsqlCommand command, TokenWriter reply, byte done, string procedure = "",
        List<(int ordinal, string name, int maxLength)> outputs = null)
    {
        var results = new TokenWriter();
        var firstRow = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        try
        {
            using (command)
            using (NpgsqlDataReader reader = command.ExecuteReader())
            {
                do
                {
                    if (reader.FieldCount == 0) continue;
                    results.ColumnMetadata(reader);
                    long rows = 0;
                    while (reader.Read())
                    {
                        results.Row(reader);
                        for (int i = 0; rows == 0 && i < reader.FieldCount; i++) firstRow.TryAdd(reader.GetName(i), reader.GetValue(i));
                        rows++;
                    }
                    results.Done(done == 0xFE ? (byte)0xFF : (byte)0xFD, DoneMore | DoneCount, rows);
                } while (reader.NextResult());
            }
        }
        catch (NpgsqlException ex)
        {
            reply.Error(50000, ex.Message, procedure);
            reply.Done(done, DoneError, 0);
            return;
        }

        reply.Bytes(results.ToArray());
        if (outputs != null)
        {
            // The return status is always 0, whereas SQL Server sends the value of the procedure's
            // RETURN statement.
            reply.Byte(0x79); // RETURNSTATUS
            reply.Int32(0);
            foreach (var (ordinal, name, maxLength) in outputs)
            {
                firstRow.TryGetValue(name.TrimStart('@'), out object value);
                reply.ReturnValue(ordinal, name, maxLength, value is null or DBNull ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }
        reply.Done(done, 0, 0);
    }
}

/// <summary>Reads the parameters of an RPC request.</summary>
sealed class TdsReader
{
    readonly byte[] data;
    int at;

    public TdsReader(byte[] data, int at)
    {
        this.data = data;
        this.at = at;
    }

    public bool End => at >= data.Length;

    public byte Byte() => data[at++];

    public ushort UInt16()
    {
        at += 2;
        return BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(at - 2));
    }

    public string Unicode(int characters)
    {
        at += characters * 2;
        return Encoding.Unicode.GetString(data, at - characters * 2, characters * 2);
    }

    ReadOnlySpan<byte> Take(int length)
    {
        at += length;
        return data.AsSpan(at - length, length);
    }

    /// <summary>A parameter's TYPE_INFO and value, as the text handed to PostgreSQL.</summary>
    public (string value, int maxLength) Value()
    {
        byte type = Byte();
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6F: // DATETIMEN
            {
                int maxLength = Byte();
                int length = Byte();
                ReadOnlySpan<byte> value = Take(length);
                if (length == 0) return (null, maxLength);
                if (type == 0x6F)
                {
                    // Days since 1900-01-01 and three-hundredths of a second since midnight.
                    DateTime date = new DateTime(1900, 1, 1).AddDays(BinaryPrimitives.ReadInt32LittleEndian(value))
                        .AddMilliseconds(BinaryPrimitives.ReadUInt32LittleEndian(value.Slice(4)) * 10 / 3.0);
                    return (date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture), maxLength);
                }
                long number = length switch
                {
                    1 => value[0],
                    2 => BinaryPrimitives.ReadInt16LittleEndian(value),
                    4 => BinaryPrimitives.ReadInt32LittleEndian(value),
                    _ => BinaryPrimitives.ReadInt64LittleEndian(value)
                };
                return (number.ToString(CultureInfo.InvariantCulture), maxLength);
            }
            case 0xE7: // NVARCHAR
            case 0xEF: // NCHAR
            {
                int maxLength = UInt16();
                Take(5); // collation
                if (maxLength == 0xFFFF) return (PartiallyLengthPrefixed(), maxLength);
                int length = UInt16();
                return (length == 0xFFFF ? null : Encoding.Unicode.GetString(Take(length)), maxLength);
            }
            default:
                // Parameter types other than int, bit, datetime, nvarchar and nchar, such as
                // decimal, varbinary or datetime2, throw here and the connection is closed, where
                // SQL Server accepts them.
                throw new InvalidDataException($"TDS parameter type 0x{type:X2} is not handled");
        }
    }

    /// <summary>An nvarchar(max) value: its total length, then chunks until one of length 0.</summary>
    string PartiallyLengthPrefixed()
    {
        ulong total = BinaryPrimitives.ReadUInt64LittleEndian(Take(8));
        if (total == ulong.MaxValue) return null;
        var text = new MemoryStream();
        for (int chunk; (chunk = (int)BinaryPrimitives.ReadUInt32LittleEndian(Take(4))) != 0;) text.Write(Take(chunk));
        return Encoding.Unicode.GetString(text.ToArray());
    }
}

/// <summary>Writes TDS tokens and sends them as tabular result packets.</summary>
sealed class TokenWriter
{
    readonly MemoryStream buffer = new();
    readonly BinaryWriter writer;
    // Latin1_General, case-insensitive (LCID 0x0409, sort id 52): the collation string values carry.
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public TokenWriter() => writer = new BinaryWriter(buffer);

    public byte[] ToArray() => buffer.ToArray();
    public void Byte(byte value) => writer.Write(value);
    public void Bytes(byte[] value) => writer.Write(value);
    public void UInt16(ushort value) => writer.Write(value);
    public void UInt16BigEndian(ushort value) => writer.Write(BinaryPrimitives.ReverseEndianness(value));
    public void Int32(int value) => writer.Write(value);
    public void Int64(long value) => writer.Write(value);

    public void BVarChar(string text)
    {
        Byte((byte)text.Length);
        Bytes(Encoding.Unicode.GetBytes(text));
    }

    void USVarChar(string text)
    {
        UInt16((ushort)text.Length);
        Bytes(Encoding.Unicode.GetBytes(text));
    }

    public void EnvChange(byte type, string value)
    {
        Byte(0xE3);
        UInt16((ushort)(3 + value.Length * 2));
        Byte(type);
        BVarChar(value);
        Byte(0);
    }

    public void Done(byte token, ushort status, long rows)
    {
        Byte(token);
        UInt16(status);
        UInt16(0);
        Int64(rows);
    }

    public void Error(int number, string message, string procedure)
    {
        const string server = "127.0.0.1";
        Byte(0xAA);
        UInt16((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + procedure.Length * 2 + 4));
        Int32(number);
        Byte(1);  // state
        Byte(16); // class: an error the user can correct, raised as SqlException
        USVarChar(message);
        BVarChar(server);
        BVarChar(procedure);
        Int32(1);
    }

    enum Kind { Int, Long, Bit, Text }

    static Kind KindOf(Type type) =>
        type == typeof(int) || type == typeof(short) ? Kind.Int : type == typeof(long) ? Kind.Long : type == typeof(bool) ? Kind.Bit : Kind.Text;

    /// <summary>COLMETADATA: integers as int or bigint, booleans as bit, anything else as nvarchar(4000).</summary>
    public void ColumnMetadata(NpgsqlDataReader reader)
    {
        Byte(0x81);
        UInt16((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            Int32(0);         // user type
            UInt16(0x0001);   // nullable
            // Columns that PostgreSQL returns as dates, timestamps or numerics reach the client as
            // nvarchar text, so a DataTable filled from them holds strings where SQL Server would
            // give DateTime or decimal columns.
            Kind kind = KindOf(reader.GetFieldType(i));
            if (kind == Kind.Text)
            {
                Byte(0xE7);
                UInt16(8000);
                Bytes(Collation);
            }
            else
            {
                Byte(kind == Kind.Bit ? (byte)0x68 : (byte)0x26);
                Byte(kind == Kind.Long ? (byte)8 : kind == Kind.Int ? (byte)4 : (byte)1);
            }
            BVarChar(reader.GetName(i));
        }
    }

    public void Row(NpgsqlDataReader reader)
    {
        Byte(0xD1);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            Kind kind = KindOf(reader.GetFieldType(i));
            bool isNull = reader.IsDBNull(i);
            switch (kind)
            {
                case Kind.Text:
                    if (isNull) UInt16(0xFFFF);
                    else Unicode(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
                    break;
                case Kind.Bit:
                    Byte(isNull ? (byte)0 : (byte)1);
                    if (!isNull) Byte(reader.GetBoolean(i) ? (byte)1 : (byte)0);
                    break;
                case Kind.Int:
                    Byte(isNull ? (byte)0 : (byte)4);
                    if (!isNull) Int32(Convert.ToInt32(reader.GetValue(i)));
                    break;
                default:
                    Byte(isNull ? (byte)0 : (byte)8);
                    if (!isNull) Int64(reader.GetInt64(i));
                    break;
            }
        }
    }

    void Unicode(string text)
    {
        byte[] bytes = Encoding.Unicode.GetBytes(text);
        UInt16((ushort)bytes.Length);
        Bytes(bytes);
    }

    /// <summary>RETURNVALUE of an output parameter, sent as nvarchar.</summary>
    public void ReturnValue(int ordinal, string name, int maxLength, string value)
    {
        Byte(0xAC);
        UInt16((ushort)ordinal);
        BVarChar(name);
        Byte(0x01);    // output parameter
        Int32(0);      // user type
        UInt16(0x0001);
        Byte(0xE7);
        UInt16((ushort)Math.Max(maxLength, 2));
        Bytes(Collation);
        if (value == null) UInt16(0xFFFF);
        else Unicode(value);
    }

    /// <summary>Sends the tokens as tabular result packets of at most 4096 bytes.</summary>
    public void Send(Stream stream)
    {
        byte[] data = buffer.ToArray();
        int offset = 0;
        byte packet = 1;
        do
        {
            int length = Math.Min(4096 - 8, data.Length - offset);
            byte[] header = { 0x04, (byte)(offset + length == data.Length ? 1 : 0), 0, 0, 0, 0, packet++, 0 };
            BinaryPrimitives.WriteUInt16BigEndian(header.AsSpan(2), (ushort)(length + 8));
            stream.Write(header);
            stream.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
    }
}
