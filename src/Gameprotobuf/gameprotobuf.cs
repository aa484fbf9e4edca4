/*
 * Encodes and decodes two message types, SortedField and PlayerDto, in the protocol buffer wire
 * format, using the SilentOrbit ProtocolParser helpers for varints, strings and skipping fields.
 * Each type has three read modes over a stream: read until end of stream, read a message preceded
 * by its own varint length, or read a byte count the caller gives; the byte-array overloads wrap a
 * MemoryStream and use the read-until-end mode. Every reader loops over key bytes, assigns the
 * matching property and skips any other key through ReadKey and SkipKey, so a repeated field
 * overwrites the earlier value. Writers emit fields in ascending field-number order, and the
 * length-delimited writer serializes into memory first so it can write the size before the body.
 * The bounded readers compare against stream.Position, so they need a stream that reports its
 * position.
 */
namespace Gameprotobuf
{
    /// <summary>
    /// Message with a required string in field 1 and a double in field 2 that is stored as a fixed
    /// 8-byte value rather than as a varint.
    /// </summary>
    [global::System.Serializable]
    public class SortedField
    {
        public SortedField() {}
        public string Key { get; set; }

        /// <summary>
        /// Field 2. A message that omits it leaves the property at whatever the instance already
        /// held, which is 0 for a fresh instance.
        /// </summary>
        public double Value { get; set; }

        /// <summary>
        /// Reads until the stream ends, so the stream should hold exactly one message: any bytes
        /// after it would be parsed as more fields of this one.
        /// </summary>
        public static SortedField Deserialize(global::System.IO.Stream stream)
        {
            SortedField instance = new SortedField();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Expects a varint byte count before the message and stops at that count, which leaves the
        /// stream positioned at whatever follows.
        /// </summary>
        public static SortedField DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            SortedField instance = new SortedField();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// For callers that already know the message size and have consumed any prefix themselves.
        /// </summary>
        public static SortedField DeserializeLength(global::System.IO.Stream stream, int length)
        {
            SortedField instance = new SortedField();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        /// <summary>
        /// The whole buffer is treated as one message.
        /// </summary>
        public static SortedField Deserialize(byte[] buffer)
        {
            SortedField instance = new SortedField();
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Fills the given instance instead of a new one, so properties that are absent from the
        /// buffer keep their previous values.
        /// </summary>
        public static SortedField Deserialize(byte[] buffer, SortedField instance)
        {
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Reading stops only when ReadByte returns -1 where a key is expected. No length is
        /// checked.
        /// </summary>
        public static SortedField Deserialize(global::System.IO.Stream stream, SortedField instance)
        {
            // Used only for the double. BinaryReader.ReadDouble reads 8 bytes in little-endian
            // order, which matches the protobuf 64-bit fixed layout.
            global::System.IO.BinaryReader br = new global::System.IO.BinaryReader(stream);
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                // Single-byte keys are (field << 3) | wire type. Here 10 is field 1 with wire type
                // 2 (length-delimited), and 17 is field 2 with wire type 1 (64-bit).
                switch (keyByte)
                {
                    case 10:
                        // ReadString reads a varint length and then that many bytes. A second
                        // field-1 entry replaces the first.
                        instance.Key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 17:
                        instance.Value = br.ReadDouble();
                        continue;
                    default:
                        // Any other first byte lands here, including field 1 or 2 sent with a
                        // different wire type. The byte is combined with any continuation bytes
                        // into a full key, and that field's value is skipped rather than assigned.
                        SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        // Field number 0 is not valid in the wire format, so a zero here means
                        // reading has fallen out of step with the data.
                        if (field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        // SkipKey consumes the value according to the key's wire type, so the next
                        // pass of the loop starts on a key byte.
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            return instance;
        }
        
        public static SortedField DeserializeLengthDelimited(global::System.IO.Stream stream, SortedField instance)
        {
            global::System.IO.BinaryReader br = new global::System.IO.BinaryReader(stream);
            // The varint prefix is widened to long and offset by the current position, which gives
            // an absolute end offset. For example, prefix 13 read when Position is then 5 gives a
            // limit of 18.
            long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while(true)
            {
                // Checked before each key. Landing exactly on the limit ends the message; going
                // past it means a value ran across the declared length.
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                // Unlike the unbounded reader, end of stream here is an error, because the
                // declared length has not yet been reached.
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                
                switch (keyByte)
                {
                    case 10:
                        instance.Key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 17:
                        instance.Value = br.ReadDouble();
                        continue;
                    default:
                        SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            return instance;
        }

        /// <summary>
        /// Same loop as the length-delimited reader, but no prefix is read. A length of 0 sets the
        /// limit equal to Position, so the method returns at once with the instance unchanged.
        /// </summary>
        public static SortedField DeserializeLength(global::System.IO.Stream stream, int length, SortedField instance)
        {
            global::System.IO.BinaryReader br = new global::System.IO.BinaryReader(stream);
            // A negative length puts the limit below Position, so the first check throws Read past
            // max limit.
            long limit = stream.Position + length;
            while(true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                
                switch (keyByte)
                {
                    case 10:
                        instance.Key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 17:
                        instance.Value = br.ReadDouble();
                        continue;
                    default:
                        SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            return instance;
        }

        /// <summary>
        /// Writes field 1 and then field 2 with no length prefix. A null Key throws before any byte
        /// reaches the stream.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, SortedField instance)
        {
            // Writes the double as 8 little-endian bytes after key 17, the same layout the readers
            // expect.
            global::System.IO.BinaryWriter bw = new global::System.IO.BinaryWriter(stream);
            // The item taken from the shared ProtocolParser.Stack is pushed back at the end of the
            // method.
            var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
            if (instance.Key == null)
                throw new global::System.ArgumentNullException("Key", "Required by proto specification.");
            stream.WriteByte(10);
            // The string is UTF-8 encoded and WriteBytes writes its byte count before the bytes,
            // so Key "ab" goes out as 10, then 2, then the two encoded bytes.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Key));

            stream.WriteByte(17);
            // Always written, even when the value is 0.
            bw.Write(instance.Value);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }
        
        /// <summary>
        /// Serializes into a fresh MemoryStream and returns its contents. The result has no length
        /// prefix and can be read back with Deserialize(byte[]).
        /// </summary>
        public static byte[] SerializeToBytes(SortedField instance)
        {
            using (var ms = new global::System.IO.MemoryStream())
            {
                Serialize(ms, instance);
                return ms.ToArray();
            }
        }


        /// <summary>
        /// The body is built in memory first because the varint prefix has to state its size before
        /// the body is written. For example, Key "ab" gives 1 + 1 + 2 + 1 + 8 = 13 body bytes, so
        /// the stream receives the byte 13 followed by those 13 bytes.
        /// </summary>
        public static void SerializeLengthDelimited(global::System.IO.Stream stream, SortedField instance)
        {
            byte[] data = SerializeToBytes(instance);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint) data.Length);
            stream.Write(data, 0, data.Length);
        }
                
    }
}


namespace Gameprotobuf
{
    /// <summary>
    /// Message with fifteen fields. Id is required; Name, CustomData, ArenaClass and StatusLeague
    /// are optional; the numeric and bool fields are written on every serialize.
    /// </summary>
    [global::System.Serializable]
    public class PlayerDto
    {
        public PlayerDto() {}
        public string Id { get; set; }

        public string Name { get; set; }

        public bool Ready { get; set; }

        public bool Master { get; set; }

        /// <summary>
        /// Field 5, read and written as a 32-bit varint to match the uint type.
        /// </summary>
        public uint Slot { get; set; }

        /// <summary>
        /// Field 6, carried as a varint of the enum's numeric value. The cast on read stores any
        /// number, even one with no named member.
        /// </summary>
        public PlayerTeam Team { get; set; }

        public ulong Point { get; set; }

        /// <summary>
        /// Field 8. It is written only when not null, and a reader leaves it unchanged when the
        /// field is absent.
        /// </summary>
        public byte[] CustomData { get; set; }

        public bool Win { get; set; }

        public bool Bot { get; set; }

        /// <summary>
        /// Field 11, a signed value sent as an unsigned varint. The casts in both directions keep
        /// its bits, so -1 goes out as a ten-byte varint and comes back as -1.
        /// </summary>
        public long TotalPoint { get; set; }

        /// <summary>
        /// Field 12. The reader keeps only the low 32 bits of the varint in an unchecked context,
        /// so -1, written as 2^64 - 1, returns as -1, while a varint above int range wraps to its
        /// low 32 bits.
        /// </summary>
        public int BoostItem { get; set; }

        /// <summary>
        /// Field 13, encoded and decoded the same way as BoostItem.
        /// </summary>
        public int ArenaRank { get; set; }

        public string ArenaClass { get; set; }
        
        public string StatusLeague { get; set; }
        
        public static PlayerDto Deserialize(global::System.IO.Stream stream)
        {
            PlayerDto instance = new PlayerDto();
            Deserialize(stream, instance);
            return instance;
        }

        public static PlayerDto DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            PlayerDto instance = new PlayerDto();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static PlayerDto DeserializeLength(global::System.IO.Stream stream, int length)
        {
            PlayerDto instance = new PlayerDto();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static PlayerDto Deserialize(byte[] buffer)
        {
            PlayerDto instance = new PlayerDto();
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Reuses the caller's instance. Ready, Master, Team and Point are reset by the stream
        /// overload, but every other property keeps its old value unless the buffer sets it.
        /// </summary>
        public static PlayerDto Deserialize(byte[] buffer, PlayerDto instance)
        {
            using(var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Resets Ready, Master, Team and Point before reading, so a reused instance does not carry
        /// those four over from an earlier message. Other properties keep their old values unless
        /// the stream sets them.
        /// </summary>
        public static PlayerDto Deserialize(global::System.IO.Stream stream, PlayerDto instance)
        {
            instance.Ready = false;
            instance.Master = false;
            instance.Team = PlayerTeam.None;
            instance.Point = 0UL;
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                // Keys are single bytes for field numbers 1 to 15. For example, 66 is (8 << 3) |
                // 2, field 8 as length-delimited bytes, and 88 is (11 << 3) | 0, field 11 as a
                // varint.
                switch (keyByte)
                {
                    case 10:
                        instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 24:
                        instance.Ready = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 32:
                        instance.Master = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 40:
                        instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
                        continue;
                    case 48:
                        // The varint is cast straight to the enum, with no range check.
                        instance.Team = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.Point = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 66:
                        // Reads a varint length and then that many bytes, replacing any earlier
                        // CustomData.
                        instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
                        continue;
                    case 72:
                        instance.Win = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 80:
                        instance.Bot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 88:
                        // Casting ulong to long keeps the bit pattern, which undoes the cast in
                        // Serialize.
                        instance.TotalPoint = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 96:
                        instance.BoostItem = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 104:
                        instance.ArenaRank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 114:
                        instance.ArenaClass = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 122:
                        instance.StatusLeague = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        // Keys for fields above 15 need more than one byte and always arrive here.
                        // A known field sent with an unexpected wire type also lands here. Both
                        // are skipped, so such data never reaches a property.
                        SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            return instance;
        }
        
        /// <summary>
        /// The four resets happen before the prefix is read. Fields decode exactly as in
        /// Deserialize, but the loop stops at the prefixed length, so a following message in the
        /// same stream is left unread.
        /// </summary>
        public static PlayerDto DeserializeLengthDelimited(global::System.IO.Stream stream, PlayerDto instance)
        {
            instance.Ready = false;
            instance.Master = false;
            instance.Team = PlayerTeam.None;
            instance.Point = 0UL;
            // Varint byte count of the body, which SerializeLengthDelimited writes.
            long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while(true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                // End of stream before the limit is reached means the message is truncated, so
                // this throws instead of returning a partial result.
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                
                switch (keyByte)
                {
                    case 10:
                        instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 24:
                        instance.Ready = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 32:
                        instance.Master = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 40:
                        instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
                        continue;
                    case 48:
                        instance.Team = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.Point = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 66:
                        instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
                        continue;
                    case 72:
                        instance.Win = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 80:
                        instance.Bot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 88:
                        instance.TotalPoint = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 96:
                        instance.BoostItem = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 104:
                        instance.ArenaRank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 114:
                        instance.ArenaClass = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 122:
                        instance.StatusLeague = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            return instance;
        }

        /// <summary>
        /// With a length of 0, this only applies the four resets and returns.
        /// </summary>
        public static PlayerDto DeserializeLength(global::System.IO.Stream stream, int length, PlayerDto instance)
        {
            instance.Ready = false;
            instance.Master = false;
            instance.Team = PlayerTeam.None;
            instance.Point = 0UL;
            // The caller's length counts from the current position. For example, Position 20 with
            // length 7 means reading stops at offset 27.
            long limit = stream.Position + length;
            while(true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                
                switch (keyByte)
                {
                    case 10:
                        instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 24:
                        instance.Ready = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 32:
                        instance.Master = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 40:
                        instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
                        continue;
                    case 48:
                        instance.Team = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.Point = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 66:
                        instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
                        continue;
                    case 72:
                        instance.Win = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 80:
                        instance.Bot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 88:
                        instance.TotalPoint = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 96:
                        instance.BoostItem = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 104:
                        instance.ArenaRank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 114:
                        instance.ArenaClass = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 122:
                        instance.StatusLeague = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        if (field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            return instance;
        }

        /// <summary>
        /// Writes fields in ascending field-number order. A null Id throws before any byte is
        /// written, while a null Name, CustomData, ArenaClass or StatusLeague is left out.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, PlayerDto instance)
        {
            var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
            if (instance.Id == null)
                throw new global::System.ArgumentNullException("Id", "Required by proto specification.");
            stream.WriteByte(10);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Id));

            // Optional string. When it is omitted, a reader leaves Name unchanged.
            if (instance.Name != null)
            {
                stream.WriteByte(18);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Name));
            }
            // Bools and numbers are always emitted, even when false or zero, so a reader always
            // receives all ten of them.
            stream.WriteByte(24);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Ready);

            stream.WriteByte(32);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Master);

            stream.WriteByte(40);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.Slot);

            stream.WriteByte(48);
            // The enum is written through its numeric value, which the reader casts back to
            // PlayerTeam.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Team);

            stream.WriteByte(56);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.Point);

            if (instance.CustomData != null)
            {
                stream.WriteByte(66);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.CustomData);
            }

            stream.WriteByte(72);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Win);

            stream.WriteByte(80);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Bot);

            stream.WriteByte(88);
            // Casting long to ulong keeps the bit pattern, so a negative total takes the full
            // ten-byte varint.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalPoint);

            stream.WriteByte(96);
            // The cast sign-extends, so BoostItem -1 becomes 2^64 - 1 on the wire, and the
            // reader's cast to int cuts it back to -1. A small positive value such as 5 goes out
            // as the single byte 5.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.BoostItem);

            stream.WriteByte(104);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ArenaRank);

            // Optional string field 14, written only when not null.
            if (instance.ArenaClass != null)
            {
                stream.WriteByte(114);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.ArenaClass));
            }

            // Optional string field 15, written last.
            if (instance.StatusLeague != null)
            {
                stream.WriteByte(122);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.StatusLeague));
            }

            // Returns the item that was popped at the start of the method.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }
        
        /// <summary>
        /// A null Id makes Serialize throw inside the using block, so the exception reaches the
        /// caller and the MemoryStream is still disposed.
        /// </summary>
        public static byte[] SerializeToBytes(PlayerDto instance)
        {
            using (var ms = new global::System.IO.MemoryStream())
            {
                Serialize(ms, instance);
                return ms.ToArray();
            }
        }


        /// <summary>
        /// Prefix and body are written only after the body is complete in memory, so if Serialize
        /// throws, nothing at all is written to the target stream.
        /// </summary>
        public static void SerializeLengthDelimited(global::System.IO.Stream stream, PlayerDto instance)
        {
            byte[] data = SerializeToBytes(instance);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint) data.Length);
            stream.Write(data, 0, data.Length);
        }
                
    }
    
}
#pragma warning restore CS1591, CS0612, CS3021, IDE1006
