/*
 * Holds one game message record and converts it to and from the protocol buffers wire format using
 * the SilentOrbit ProtocolParser helpers. The three stream decoders share one field switch and
 * differ only in where they stop: at end of stream, at a varint length prefix read first, or at a
 * byte count the caller passes in. The byte-array and no-instance overloads only create the
 * instance or a MemoryStream and hand off to those decoders. Encoding goes through the single
 * Serialize method, and the byte-array and length-prefixed forms build on it.
 */
namespace Gameprotobuf
{
    [global::System.Serializable]
    public class GameTalkMsg
    {
        public GameTalkMsg() {}
        
        public string SenderId { get; set; }
        
        public string SenderName { get; set; }
        
        /// <summary>
        /// Required when encoding: Serialize throws ArgumentNullException if this is null, while
        /// decoding leaves it null when field 3 is absent.
        /// </summary>
        public byte[] Data { get; set; }
        
        public uint DataType { get; set; }
        
        /// <summary>
        /// Order and SequenceId read as -1 after decoding when the input omits them, because every
        /// stream decoder sets that default before parsing.
        /// </summary>
        public int Order { get; set; }
        
        public bool SaveMsg { get; set; }
        
        public int SequenceId { get; set; }
    
        /// <summary>
        /// Reads until the stream reports its end, so the stream must hold exactly one message and
        /// nothing after it.
        /// </summary>
        public static GameTalkMsg Deserialize(global::System.IO.Stream stream)
        {
            GameTalkMsg instance = new GameTalkMsg();
            Deserialize(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Expects a varint byte count in front of the message, the layout SerializeLengthDelimited
        /// produces.
        /// </summary>
        public static GameTalkMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            GameTalkMsg instance = new GameTalkMsg();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Reads exactly length bytes from the current position, with the size supplied by the
        /// caller instead of a prefix.
        /// </summary>
        public static GameTalkMsg DeserializeLength(global::System.IO.Stream stream, int length)
        {
            GameTalkMsg instance = new GameTalkMsg();
            DeserializeLength(stream, length, instance);
            return instance;
        }
        
        public static GameTalkMsg Deserialize(byte[] buffer)
        {
            GameTalkMsg instance = new GameTalkMsg();
            // The MemoryStream covers the whole array, so every byte of the buffer is parsed as
            // part of one message.
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Fills a caller-supplied instance, so fields absent from the buffer keep what the
        /// instance already held, apart from the three fields the decoder resets.
        /// </summary>
        public static GameTalkMsg Deserialize(byte[] buffer, GameTalkMsg instance)
        {
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
    
        public static GameTalkMsg Deserialize(global::System.IO.Stream stream, GameTalkMsg instance)
        {
            // Resetting before the loop makes a reused instance report -1, false and -1 when the
            // input omits these fields; SenderId, SenderName, Data and DataType are not reset.
            instance.Order = (int)-1;
            instance.SaveMsg = (bool)false;
            instance.SequenceId = (int)-1;
            while (true)
            {
                // ReadByte returns -1 only at end of stream, which is the normal end of a message
                // for this decoder.
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;
                
                // Each case label is a whole one-byte key, (field number << 3) | wire type: 10, 18
                // and 26 are fields 1 to 3 as length-delimited (type 2), and 32, 40, 48 and 56 are
                // fields 4 to 7 as varints (type 0).
                switch (keyByte)
                {
                    
                    case 10:
                        instance.SenderId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.SenderName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
                        continue;
                    case 32:
                        instance.DataType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
                        continue;
                    case 40:
                        // The varint is read as 64 bits and cast to int, keeping the low 32 bits,
                        // so a -1 written as 0xFFFFFFFFFFFFFFFF comes back as -1.
                        instance.Order = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.SaveMsg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 56:
                        instance.SequenceId = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        // Any other byte begins an unknown field or a known field with another
                        // wire type; ReadKey may consume further bytes of a multi-byte key, and
                        // SkipKey discards the value by its wire type so the next read starts on a
                        // key.
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        // Field number 0 is not valid in the format, so a zero key means the
                        // stream is misaligned or corrupt.
                        if (key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
    
        public static GameTalkMsg DeserializeLengthDelimited(global::System.IO.Stream stream, GameTalkMsg instance)
        {
            instance.Order = (int)-1;
            instance.SaveMsg = (bool)false;
            instance.SequenceId = (int)-1;
            // The prefix is a varint, and limit is the absolute position where this message ends,
            // e.g. length 5 read with Position at 100 gives limit 105; the stream must support
            // Position.
            long length = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            long limit = stream.Position + length;
            while (true)
            {
                // Landing exactly on limit ends the message; being past it means a field's own
                // length ran across the message boundary.
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                // End of stream before limit is an error here, because the prefix promised more
                // bytes.
                if (keyByte == -1)
                    throw new global::System.IO.EndOfStreamException();
                
                switch (keyByte)
                {
                    
                    case 10:
                        instance.SenderId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.SenderName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
                        continue;
                    case 32:
                        instance.DataType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
                        continue;
                    case 40:
                        instance.Order = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.SaveMsg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 56:
                        instance.SequenceId = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        if (key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
        
        public static GameTalkMsg DeserializeLength(global::System.IO.Stream stream, int length, GameTalkMsg instance)
        {
            instance.Order = (int)-1;
            instance.SaveMsg = (bool)false;
            instance.SequenceId = (int)-1;
            // length counts from the current position with no prefix read; a length of 0 returns
            // at once with only the three defaults set.
            long limit = stream.Position + length;
            
            while (true)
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
                        instance.SenderId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.SenderName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
                        continue;
                    case 32:
                        instance.DataType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
                        continue;
                    case 40:
                        instance.Order = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.SaveMsg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 56:
                        instance.SequenceId = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        if (key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
        
        
        /// <summary>
        /// Writes fields in field-number order so decoders see keys in ascending order, without any
        /// outer length prefix.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, GameTalkMsg instance)
        {
            var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
            // Optional strings are written as a key byte plus UTF-8 length-delimited bytes and
            // left out entirely when null, so a decoder leaves them null.
            if (instance.SenderId != null)
            {
                    stream.WriteByte(10);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.SenderId));
            }
            if (instance.SenderName != null)
            {
                    stream.WriteByte(18);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.SenderName));
            }
            // The throw can come after SenderId and SenderName have already reached the stream,
            // leaving a partial message there.
            if (instance.Data == null)
                throw new global::System.ArgumentNullException("Data", "Required by proto specification.");
            stream.WriteByte(26);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.Data);
            // DataType, Order, SaveMsg and SequenceId are written every time, even when they hold
            // their default values.
            stream.WriteByte(32);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.DataType);
            stream.WriteByte(40);
            // Casting a negative int to ulong sign-extends it, so -1 becomes 0xFFFFFFFFFFFFFFFF
            // and takes the full ten-byte varint.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Order);
            stream.WriteByte(48);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.SaveMsg);
            stream.WriteByte(56);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.SequenceId);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }
    
        /// <summary>
        /// Encodes into a fresh MemoryStream and copies its contents out with ToArray.
        /// </summary>
        public static byte[] SerializeToBytes(GameTalkMsg instance)
        {
            using (var ms = new global::System.IO.MemoryStream())
            {
                Serialize(ms, instance);
                return ms.ToArray();
            }
        }
        
        public static void SerializeLengthDelimited(global::System.IO.Stream stream, GameTalkMsg instance)
        {
            // The body is encoded first because its byte count has to be written as a varint
            // prefix ahead of it.
            byte[] buffer = SerializeToBytes(instance);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }
    }   
}
