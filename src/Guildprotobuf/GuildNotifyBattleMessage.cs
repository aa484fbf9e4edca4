/*
 * Reads and writes a guild battle notice in the protocol buffer wire format: one guild id string
 * plus four repeated string lists. Each Deserialize variant either creates an instance or fills
 * the caller's. It first replaces any null list with an empty one, then reads key bytes and routes
 * each to its field, skipping unknown fields. The variants differ only in where reading stops: at
 * end of stream, at a varint length prefix read first, or at a byte count the caller gives.
 * Serialize writes the fields in key order, and SerializeLengthDelimited adds the length framing
 * that DeserializeLengthDelimited reads.
 */
namespace Guildprotobuf {

    [global::System.Serializable]
    public class GuildNotifyBattleMessage {
        public GuildNotifyBattleMessage() {}
        
        /// <summary>
        /// GuildId is the only field Serialize insists on and throws if it is null. Deserializing
        /// leaves it null when the data has no key 10.
        /// </summary>
        public string GuildId {
            get;
            set;
        }
        
        /// <summary>
        /// Each list collects every occurrence of its key in arrival order. Serialize writes
        /// nothing for a null or empty list.
        /// </summary>
        public global::System.Collections.Generic.List<string> HostMulti {
            get;
            set;
        }
        
        public global::System.Collections.Generic.List<string> HostEvraRio {
            get;
            set;
        }
        
        public global::System.Collections.Generic.List<string> HostEvraRioRuleArena {
            get;
            set;
        }
        
        public global::System.Collections.Generic.List<string> HostHeroChallenge {
            get;
            set;
        }
        /// <summary>
        /// Reads until the stream ends, so the stream must hold exactly one message and nothing
        /// after it.
        /// </summary>
        public static GuildNotifyBattleMessage Deserialize(global::System.IO.Stream stream)
        {
            var instance = new GuildNotifyBattleMessage();
            Deserialize(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Expects a varint byte count ahead of the message, as written by
        /// SerializeLengthDelimited.
        /// </summary>
        public static GuildNotifyBattleMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            var instance = new GuildNotifyBattleMessage();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Reads exactly length bytes from the current position, so the stream must support
        /// Position.
        /// </summary>
        public static GuildNotifyBattleMessage DeserializeLength(global::System.IO.Stream stream, int length)
        {
            var instance = new GuildNotifyBattleMessage();
            DeserializeLength(stream, length, instance);
            return instance;
        }
        
        /// <summary>
        /// Wraps the array in a MemoryStream, so the whole array is parsed as one message.
        /// </summary>
        public static GuildNotifyBattleMessage Deserialize(byte[] buffer)
        {
            var instance = new GuildNotifyBattleMessage();
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Merges into the caller's instance: lists are appended to, and GuildId is replaced only
        /// if the data carries it.
        /// </summary>
        public static GuildNotifyBattleMessage Deserialize(byte[] buffer, GuildNotifyBattleMessage instance)
        {
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        public static GuildNotifyBattleMessage Deserialize(global::System.IO.Stream stream, GuildNotifyBattleMessage instance)
        {
            // Null lists are replaced so the Add calls below never hit a null list. Existing items
            // are kept, not cleared, so reusing an instance accumulates entries.
            if(instance.HostMulti == null)
                instance.HostMulti = new global::System.Collections.Generic.List<string>();
            if(instance.HostEvraRio == null)
                instance.HostEvraRio = new global::System.Collections.Generic.List<string>();
            if(instance.HostEvraRioRuleArena == null)
                instance.HostEvraRioRuleArena = new global::System.Collections.Generic.List<string>();
            if(instance.HostHeroChallenge == null)
                instance.HostHeroChallenge = new global::System.Collections.Generic.List<string>();
            while(true)
            {
                // End of stream is the normal way out here, while the bounded variants treat it as
                // an error.
                var b = stream.ReadByte();
                if (b == -1)
                    break;

                switch (b)
                {
                    
                    // Each case byte is a whole one-byte key: the field number times eight plus
                    // wire type 2 for length-prefixed data. For example, 10 = 1*8+2 is field 1 and
                    // 42 = 5*8+2 is field 5. A repeated field 1 overwrites the earlier value, so
                    // the last one wins.
                    case 10:
                        instance.GuildId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        // Every string in a repeated field arrives under its own key and is
                        // appended in turn.
                        instance.HostMulti.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 26:
                        instance.HostEvraRio.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 34:
                        instance.HostEvraRioRuleArena.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 42:
                        instance.HostHeroChallenge.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    default:
                        // Any other byte starts a key that may span more bytes. ReadKey finishes
                        // decoding it and SkipKey steps over its value, so fields this class does
                        // not know are passed over rather than rejected.
                        var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)b, stream);
                        // Field number 0 is never valid, so reaching it means the reader is
                        // misaligned or the data is corrupt.
                        if (key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;

                }

            }
            
            return instance;
        }
        
        public static GuildNotifyBattleMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildNotifyBattleMessage instance)
        {
            if(instance.HostMulti == null)
                instance.HostMulti = new global::System.Collections.Generic.List<string>();
            if(instance.HostEvraRio == null)
                instance.HostEvraRio = new global::System.Collections.Generic.List<string>();
            if(instance.HostEvraRioRuleArena == null)
                instance.HostEvraRioRuleArena = new global::System.Collections.Generic.List<string>();
            if(instance.HostHeroChallenge == null)
                instance.HostHeroChallenge = new global::System.Collections.Generic.List<string>();            long length = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            // The varint length prefix was read just before this, and limit marks where the
            // message ends. For example, a prefix of 12 that leaves Position at 40 gives limit 52.
            long limit = stream.Position + length;
            while(true)
            {
                // Landing exactly on limit ends the message. Going past it means the last field's
                // length ran over the frame, and that is reported rather than eating into whatever
                // follows.
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                var b = stream.ReadByte();
                // Running out of bytes before limit means the frame is truncated.
                if (b == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (b)
                {
                    
                    case 10:
                        instance.GuildId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.HostMulti.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 26:
                        instance.HostEvraRio.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 34:
                        instance.HostEvraRioRuleArena.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 42:
                        instance.HostHeroChallenge.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    default:
                        var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)b, stream);
                        if (key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;

                }

            }
            
            return instance;
        }
        
        /// <summary>
        /// Same loop as the length-delimited form, but the caller supplies the byte count instead
        /// of it being read from the stream.
        /// </summary>
        public static GuildNotifyBattleMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildNotifyBattleMessage instance)
        {
            if(instance.HostMulti == null)
                instance.HostMulti = new global::System.Collections.Generic.List<string>();
            if(instance.HostEvraRio == null)
                instance.HostEvraRio = new global::System.Collections.Generic.List<string>();
            if(instance.HostEvraRioRuleArena == null)
                instance.HostEvraRioRuleArena = new global::System.Collections.Generic.List<string>();
            if(instance.HostHeroChallenge == null)
                instance.HostHeroChallenge = new global::System.Collections.Generic.List<string>();            var limit = stream.Position + length;
            // A length of 0 ends the loop at once, leaving only the emptied lists and GuildId
            // untouched.
            while(true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                var b = stream.ReadByte();
                if (b == -1)
                    throw new global::System.IO.EndOfStreamException();

                switch (b)
                {
                    
                    case 10:
                        instance.GuildId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.HostMulti.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 26:
                        instance.HostEvraRio.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 34:
                        instance.HostEvraRioRuleArena.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    case 42:
                        instance.HostHeroChallenge.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
                    default:
                        var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)b, stream);
                        if (key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;

                }

            }
            
            return instance;
        }
        
        public static void Serialize(global::System.IO.Stream stream, GuildNotifyBattleMessage instance)
        {
            var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
            // Checked before anything is written, so a missing GuildId throws with the target
            // stream unchanged.
            if(instance.GuildId == null)
                throw new global::System.ArgumentNullException("GuildId", "Required by proto specification.");
            // Fields are written in the order 10, 18, 26, 34, 42. Each string is written as a
            // varint byte count followed by its UTF-8 bytes.
            stream.WriteByte((byte)10);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.GuildId));
            if(instance.HostMulti != null)
            {
                // One key and one string go out per element, so a three-item list writes key 18
                // three times. Reading the data back rebuilds the list in the same order.
                foreach(var element in instance.HostMulti)
                {
                    stream.WriteByte((byte)18);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
                }
            }
            if(instance.HostEvraRio != null)
            {
                foreach(var element in instance.HostEvraRio)
                {
                    stream.WriteByte((byte)26);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
                }
            }
            if(instance.HostEvraRioRuleArena != null)
            {
                foreach(var element in instance.HostEvraRioRuleArena)
                {
                    stream.WriteByte((byte)34);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
                }
            }
            if(instance.HostHeroChallenge != null)
            {
                foreach(var element in instance.HostHeroChallenge)
                {
                    stream.WriteByte((byte)42);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
                }
            }
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
        }
        
        public static byte[] SerializeToBytes(GuildNotifyBattleMessage instance)
        {
            // Serializing into a temporary buffer gives the complete encoded message as an array,
            // whose length is then known.
            using (var ms = new global::System.IO.MemoryStream())
            {
                Serialize(ms, instance);
                return ms.ToArray();
            }
        }

        public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildNotifyBattleMessage instance)
        {
            // The message is built in full first because its length has to be written ahead of it.
            // For a 7-byte message the output is the single varint byte 7 followed by those 7
            // bytes.
            var data = SerializeToBytes(instance);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
            stream.Write(data, 0, data.Length);
        }
    }

}
