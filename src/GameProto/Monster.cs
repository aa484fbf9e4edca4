/*
 * Converts a monster record between its properties and protocol buffer wire format using the
 * SilentOrbit ProtocolParser helpers. Id, UserId and Desc are UTF-8 strings in length-delimited
 * fields 1, 2 and 4. Attri, the four integer properties and IsEnemy are varint fields 5 to 10. The
 * three instance-taking readers hold the parsing loops, and the other read overloads create an
 * instance or wrap a byte array before calling them. Serialize rejects a record with no Id and
 * leaves out UserId and Desc when they are null.
 */
namespace GameProto {

    [System.Serializable]
    public class Monster
    {
        public Monster() {}
        public string Id { get; set; }
        public string UserId { get; set; }
        public string Desc { get; set; }
        /// <summary>
        /// Read and written as a varint cast to and from the enum. The cast does not check the
        /// value, so a number the enum does not name is kept as it is.
        /// </summary>
        public Attribute Attri { get; set; }
        public int MaxHp { get; set; }
        public int Hp { get; set; }
        public int MaxMp { get; set; }
        public int Mp { get; set; }
        /// <summary>
        /// Carried as a varint boolean in field 10, key byte 80.
        /// </summary>
        public bool IsEnemy { get; set; }
        
        /// <summary>
        /// Consumes the stream to its end, so nothing may follow the message.
        /// </summary>
        public static Monster Deserialize(System.IO.Stream stream)
        {
            var instance = new Monster();
            Deserialize(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Reads a varint byte count first, then parses only the message bytes it covers.
        /// </summary>
        public static Monster DeserializeLengthDelimited(System.IO.Stream stream)
        {
            var instance = new Monster();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static Monster DeserializeLength(System.IO.Stream stream, int length)
        {
            var instance = new Monster();
            DeserializeLength(stream, length, instance);
            return instance;
        }
        
        public static Monster Deserialize(byte[] buffer)
        {
            var instance = new Monster();
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Reuses the given instance. Attri is reset to NONE first, but Id, the other strings, the
        /// integers and IsEnemy keep their old values when the buffer lacks them.
        /// </summary>
        public static Monster Deserialize(byte[] buffer, Monster instance)
        {
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        public static Monster Deserialize(System.IO.Stream stream, Monster instance)
        {
            // Resetting here makes a missing field 5 read as NONE, even when an instance is
            // reused.
            instance.Attri = Attribute.NONE;
            while (true)
            {
                // Known fields are matched on the one-byte key, which is the field number times
                // eight plus the wire type. For example, 10 is field 1 with type 2 (a
                // length-delimited string) and 40 is field 5 with type 0 (a varint).
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                switch (keyByte)
                {
                    case 10:
                        // ReadString takes a varint length and then that many UTF-8 bytes. A
                        // repeated field replaces the earlier value.
                        instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 34:
                        instance.Desc = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 40:
                        instance.Attri = (Attribute)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        // The varint is read as 64 bits and narrowed by the cast, which in an
                        // unchecked context keeps negative values written by Serialize intact.
                        instance.MaxHp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.Hp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 64:
                        instance.MaxMp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.Mp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.IsEnemy = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    default:
                        // Any other key byte starts a key that ReadKey finishes decoding. Its data
                        // is skipped by wire type, so fields this class does not know are ignored,
                        // while field number 0 signals a corrupt stream.
                        var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        if(key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
        
        public static Monster DeserializeLengthDelimited(System.IO.Stream stream, Monster instance)
        {
            instance.Attri = Attribute.NONE;
            // The limit is the prefix plus the position after the prefix, so a prefix of 20 ending
            // at position 3 gives a limit of 23. This requires a stream that reports Position.
            long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                // Running out of data before the limit means the message was cut short.
                if (keyByte == -1)
                    throw new System.IO.EndOfStreamException();
                switch (keyByte)
                {
                    case 10:
                        instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 34:
                        instance.Desc = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 40:
                        instance.Attri = (Attribute)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.MaxHp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.Hp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 64:
                        instance.MaxMp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.Mp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.IsEnemy = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    default:
                        var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        if(key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            // If the last field's data crossed the limit, Position ends past it and the message is
            // rejected. Without this check it would be accepted with bytes taken from whatever
            // follows.
            if(stream.Position != limit)
                throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
            
            return instance;
        }
        
        public static Monster DeserializeLength(System.IO.Stream stream, int length, Monster instance)
        {
            instance.Attri = Attribute.NONE;
            // The limit comes from the caller's length rather than a prefix in the stream. A
            // length of 0 returns the instance with only Attri reset, and a negative length skips
            // the loop and fails the final check.
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new System.IO.EndOfStreamException();
                switch (keyByte)
                {
                    case 10:
                        instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 34:
                        instance.Desc = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 40:
                        instance.Attri = (Attribute)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.MaxHp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.Hp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 64:
                        instance.MaxMp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.Mp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 80:
                        instance.IsEnemy = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    default:
                        var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        if(key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            if(stream.Position != limit)
                throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
            
            return instance;
        }

        public static void Serialize(System.IO.Stream stream, Monster instance)
        {
            var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
            // Id is required, and a null Id throws before any byte reaches the output stream.
            if(instance.Id == null)
                throw new System.ArgumentNullException("Id", "Required by proto specification.");
            stream.WriteByte(10);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Id));
            // UserId and Desc are optional and are left out of the output entirely when null, but
            // an empty string is still written. A reader then leaves a left-out property null on a
            // new instance.
            if(instance.UserId != null)
            {
                stream.WriteByte(18);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.UserId));
            }
            if(instance.Desc != null)
            {
                stream.WriteByte(34);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Desc));
            }
            // Attri and the four integers are always written, even when zero or NONE, each as a
            // key byte followed by a varint of the value cast to ulong.
            stream.WriteByte(40);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Attri);
            stream.WriteByte(48);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxHp);
            stream.WriteByte(56);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Hp);
            stream.WriteByte(64);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxMp);
            stream.WriteByte(72);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Mp);
            stream.WriteByte(80);
            // IsEnemy is written even when false, so every encoded record ends with field 10.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsEnemy);
            
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }

        public static byte[] SerializeToBytes(Monster instance)
        {
            using(var ms = new System.IO.MemoryStream())
            {
                Serialize(ms, instance);
                // ToArray returns exactly the written bytes, not the stream's spare capacity.
                return ms.ToArray();
            }
        }
        
        public static void SerializeLengthDelimited(System.IO.Stream stream, Monster instance)
        {
            // Serializing to a byte array first gives the exact length for the varint prefix that
            // DeserializeLengthDelimited reads back.
            var data = SerializeToBytes(instance);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
            stream.Write(data, 0, data.Length);
        }
        
    }

}
