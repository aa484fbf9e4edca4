/*
 * Holds a private message between a sender and an opponent and converts it to and from the
 * protocol buffers wire format through SilentOrbit ProtocolParser. All five fields are strings
 * carried as length-delimited values. The three stream decoders share one field switch and differ
 * in where they stop: at end of stream, at a varint length prefix, or at a caller-given byte
 * count, and the other overloads only wrap them. Serialize writes the fields in order, and
 * SerializeToBytes and SerializeLengthDelimited reuse it. OpponentId and Msg must be set before
 * encoding.
 */
namespace Gameprotobuf
{
    [global::System.Serializable]
    public class PrivateTalkMsg
    {
        public PrivateTalkMsg() {}
        
        public string SenderId { get; set; }
        
        public string SenderName { get; set; }
        
        /// <summary>
        /// Required when encoding: Serialize throws ArgumentNullException if this is null.
        /// </summary>
        public string OpponentId { get; set; }
        
        public string OpponentName { get; set; }
        
        /// <summary>
        /// Required when encoding in the same way as OpponentId.
        /// </summary>
        public string Msg { get; set; }
    
        /// <summary>
        /// Consumes the stream up to its end as a single message.
        /// </summary>
        public static PrivateTalkMsg Deserialize(global::System.IO.Stream stream)
        {
            PrivateTalkMsg instance = new PrivateTalkMsg();
            Deserialize(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Reads a varint length first, matching the output of SerializeLengthDelimited.
        /// </summary>
        public static PrivateTalkMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            PrivateTalkMsg instance = new PrivateTalkMsg();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static PrivateTalkMsg DeserializeLength(global::System.IO.Stream stream, int length)
        {
            PrivateTalkMsg instance = new PrivateTalkMsg();
            DeserializeLength(stream, length, instance);
            return instance;
        }
        
        public static PrivateTalkMsg Deserialize(byte[] buffer)
        {
            PrivateTalkMsg instance = new PrivateTalkMsg();
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// No field is reset before parsing, so a reused instance keeps every value the buffer does
        /// not overwrite.
        /// </summary>
        public static PrivateTalkMsg Deserialize(byte[] buffer, PrivateTalkMsg instance)
        {
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
    
        /// <summary>
        /// Nothing is defaulted before the loop, so absent fields stay as the instance had them,
        /// which is null for a new instance.
        /// </summary>
        public static PrivateTalkMsg Deserialize(global::System.IO.Stream stream, PrivateTalkMsg instance)
        {
            while (true)
            {
                int keyByte = stream.ReadByte();
                // End of stream is the normal stop for this decoder, not an error.
                if (keyByte == -1)
                    break;
                
                // Keys 10, 18, 26, 34 and 42 are fields 1 to 5 with wire type 2
                // (length-delimited), computed as (field << 3) | 2.
                switch (keyByte)
                {
                    
                    case 10:
                        instance.SenderId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.SenderName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 26:
                        instance.OpponentId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 34:
                        instance.OpponentName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 42:
                        instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        // Other bytes start an unknown key, possibly several bytes long; SkipKey
                        // drops its value by wire type so parsing stays aligned on the next key.
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        // A field number of 0 cannot occur in valid input, so it signals a
                        // misaligned or corrupt stream.
                        if (key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
    
        public static PrivateTalkMsg DeserializeLengthDelimited(global::System.IO.Stream stream, PrivateTalkMsg instance)
        {
            // limit is the absolute end position, e.g. a prefix of 12 read with Position at 40
            // gives limit 52; this needs a stream that supports Position.
            long length = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            long limit = stream.Position + length;
            while (true)
            {
                // Stopping exactly on limit ends the message, while overshooting means a string's
                // own length ran past the message boundary.
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                // Running out of stream before limit is an error because the prefix promised more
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
                        instance.OpponentId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 34:
                        instance.OpponentName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 42:
                        instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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
        
        public static PrivateTalkMsg DeserializeLength(global::System.IO.Stream stream, int length, PrivateTalkMsg instance)
        {
            // The byte count starts at the current position with no prefix read; a length of 0
            // returns the instance untouched.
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
                        instance.OpponentId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 34:
                        instance.OpponentName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 42:
                        instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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
        /// Writes fields in field-number order without any outer length prefix.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, PrivateTalkMsg instance)
        {
            var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
            // Optional strings are UTF-8 encoded after their key byte and left out entirely when
            // null.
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
            // A null required field throws, possibly after the optional sender fields have already
            // been written to the stream.
            if (instance.OpponentId == null)
                throw new global::System.ArgumentNullException("OpponentId", "Required by proto specification.");
            stream.WriteByte(26);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.OpponentId));
            // OpponentName is optional and is written between the two required fields to keep the
            // keys in ascending order.
            if (instance.OpponentName != null)
            {
                    stream.WriteByte(34);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.OpponentName));
            }
            if (instance.Msg == null)
                throw new global::System.ArgumentNullException("Msg", "Required by proto specification.");
            stream.WriteByte(42);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Msg));
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }
    
        /// <summary>
        /// Encodes into a fresh MemoryStream and returns a copy of its contents.
        /// </summary>
        public static byte[] SerializeToBytes(PrivateTalkMsg instance)
        {
            using (var ms = new global::System.IO.MemoryStream())
            {
                Serialize(ms, instance);
                return ms.ToArray();
            }
        }
        
        public static void SerializeLengthDelimited(global::System.IO.Stream stream, PrivateTalkMsg instance)
        {
            // The body is encoded first because its byte count has to precede it as a varint
            // prefix.
            byte[] buffer = SerializeToBytes(instance);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }
    }   
}
