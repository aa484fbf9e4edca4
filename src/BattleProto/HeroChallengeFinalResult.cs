/*
 * Converts a hero challenge's final score breakdown to and from protocol buffer wire format using
 * the SilentOrbit ProtocolParser helpers. Five integer bonuses are varint fields 1 to 5, and each
 * wave result is a nested length-delimited message in field 6 that HeroChallengeWaveResult reads
 * and writes. The instance-taking Deserialize, DeserializeLengthDelimited and DeserializeLength
 * hold the three parsing loops. The other read overloads only create an instance or wrap a byte
 * array in a MemoryStream, then call one of those loops. All writing goes through Serialize, and
 * SerializeToBytes and SerializeLengthDelimited build on it.
 */
namespace BattleProto {

    [System.Serializable]
    public class HeroChallengeFinalResult
    {
        public HeroChallengeFinalResult() {}
        /// <summary>
        /// Integer fields are written as 64-bit varints. In an unchecked context a negative value
        /// such as -1 becomes ulong 0xFFFFFFFFFFFFFFFF on write, and the (int) cast on read narrows
        /// it back to -1.
        /// </summary>
        public int AliveMonsterPoint { get; set; }
        public int CrushingTurnBonus { get; set; }
        public int HpBonus { get; set; }
        public int DifferentMonsterBonus { get; set; }
        public int HighestDamageBonus { get; set; }
        /// <summary>
        /// The readers append one entry for each field 6 record. They create the list when it is
        /// null, so it is never null after any Deserialize call.
        /// </summary>
        public System.Collections.Generic.List<HeroChallengeWaveResult> WaveResults { get; set; }
        
        /// <summary>
        /// Reads until the stream ends, so the stream must hold exactly one message with nothing
        /// after it.
        /// </summary>
        public static HeroChallengeFinalResult Deserialize(System.IO.Stream stream)
        {
            var instance = new HeroChallengeFinalResult();
            Deserialize(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Expects a varint byte count before the message, as written by SerializeLengthDelimited.
        /// </summary>
        public static HeroChallengeFinalResult DeserializeLengthDelimited(System.IO.Stream stream)
        {
            var instance = new HeroChallengeFinalResult();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// The caller supplies the byte count instead of the stream holding a prefix. The stream
        /// must report Position.
        /// </summary>
        public static HeroChallengeFinalResult DeserializeLength(System.IO.Stream stream, int length)
        {
            var instance = new HeroChallengeFinalResult();
            DeserializeLength(stream, length, instance);
            return instance;
        }
        
        public static HeroChallengeFinalResult Deserialize(byte[] buffer)
        {
            var instance = new HeroChallengeFinalResult();
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Fills the given instance rather than a new one. Fields absent from the buffer keep their
        /// earlier values, and wave results are added after any already in the list.
        /// </summary>
        public static HeroChallengeFinalResult Deserialize(byte[] buffer, HeroChallengeFinalResult instance)
        {
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        public static HeroChallengeFinalResult Deserialize(System.IO.Stream stream, HeroChallengeFinalResult instance)
        {
            // Creating the list up front lets the field 6 case add entries without a null check.
            // An existing list is kept, not cleared.
            if(instance.WaveResults == null)
                instance.WaveResults = new System.Collections.Generic.List<HeroChallengeWaveResult>();
            while (true)
            {
                // Most keys fit in one byte: the field number shifted left three bits plus the
                // wire type. Known fields are therefore matched on the raw byte, so 8 is field 1
                // as a varint and 50 is field 6 with wire type 2.
                int keyByte = stream.ReadByte();
                // In this overload the end of the stream is the normal end of a message, so it
                // breaks instead of throwing.
                if (keyByte == -1)
                    break;

                switch (keyByte)
                {
                    case 8:
                        // A later copy of a field overwrites an earlier one, so the last value in
                        // the stream wins.
                        instance.AliveMonsterPoint = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.CrushingTurnBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.HpBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.DifferentMonsterBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 40:
                        instance.HighestDamageBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 50:
                        // Each wave result carries its own length prefix, which the nested reader
                        // consumes.
                        instance.WaveResults.Add(HeroChallengeWaveResult.DeserializeLengthDelimited(stream));
                        continue;
                    default:
                        // Keys not matched above, including multi-byte keys for higher field
                        // numbers, are decoded fully and their data is skipped by wire type, so
                        // unknown fields do not stop parsing. A field number of 0 cannot be valid
                        // and is reported as a corrupt stream.
                        var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        if(key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
        
        public static HeroChallengeFinalResult DeserializeLengthDelimited(System.IO.Stream stream, HeroChallengeFinalResult instance)
        {
            if(instance.WaveResults == null)
                instance.WaveResults = new System.Collections.Generic.List<HeroChallengeWaveResult>();
            // The prefix counts from the position just after it. For example, a prefix of 5 read
            // at position 10 leaves Position at 11, so the limit is 16.
            long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                // Inside a declared length, the stream ending early is an error, unlike in the
                // unprefixed reader.
                if (keyByte == -1)
                    throw new System.IO.EndOfStreamException();
                switch (keyByte)
                {
                    case 8:
                        instance.AliveMonsterPoint = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.CrushingTurnBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.HpBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.DifferentMonsterBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 40:
                        instance.HighestDamageBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 50:
                        instance.WaveResults.Add(HeroChallengeWaveResult.DeserializeLengthDelimited(stream));
                        continue;
                    default:
                        var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
                        if(key.Field == 0)
                            throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            // A field whose data ran past the limit leaves Position beyond it. The loop then
            // exits, and this check rejects the message.
            if(stream.Position != limit)
                throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
            
            return instance;
        }
        
        public static HeroChallengeFinalResult DeserializeLength(System.IO.Stream stream, int length, HeroChallengeFinalResult instance)
        {
            if(instance.WaveResults == null)
                instance.WaveResults = new System.Collections.Generic.List<HeroChallengeWaveResult>();
            // A length of 0 reads no fields and returns the instance with only the list ensured. A
            // negative length puts the limit below Position, so the loop is skipped and the check
            // below throws.
            long limit = stream.Position + length;
            while (stream.Position < limit)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    throw new System.IO.EndOfStreamException();
                switch (keyByte)
                {
                    case 8:
                        instance.AliveMonsterPoint = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.CrushingTurnBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.HpBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.DifferentMonsterBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 40:
                        instance.HighestDamageBonus = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 50:
                        instance.WaveResults.Add(HeroChallengeWaveResult.DeserializeLengthDelimited(stream));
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

        public static void Serialize(System.IO.Stream stream, HeroChallengeFinalResult instance)
        {
            // A scratch MemoryStream from the parser's shared pool holds each nested wave result
            // so its length can be measured before it is written. The scratch stream is returned
            // to the pool at the end.
            var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
            // All five integers are written even when zero, each as a one-byte key followed by a
            // varint.
            stream.WriteByte(8);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.AliveMonsterPoint);
            stream.WriteByte(16);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.CrushingTurnBonus);
            stream.WriteByte(24);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.HpBonus);
            stream.WriteByte(32);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.DifferentMonsterBonus);
            stream.WriteByte(40);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.HighestDamageBonus);
            if(instance.WaveResults != null)
            {
                foreach(var i in instance.WaveResults)
                {
                    stream.WriteByte(50);
                    // Clearing the scratch stream before each element keeps the previous wave
                    // result's bytes out of this one.
                    msField.SetLength(0);
                    HeroChallengeWaveResult.Serialize(msField, i);
                    uint size1 = (uint)msField.Length;
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, size1);
                    // GetBuffer returns the scratch stream's whole internal array, which can be
                    // longer than its data, so only size1 bytes are copied.
                    stream.Write(msField.GetBuffer(), 0, (int)size1);
                }
            }
            
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }

        public static byte[] SerializeToBytes(HeroChallengeFinalResult instance)
        {
            using(var ms = new System.IO.MemoryStream())
            {
                Serialize(ms, instance);
                // ToArray copies just the written bytes, not the stream's spare capacity.
                return ms.ToArray();
            }
        }
        
        public static void SerializeLengthDelimited(System.IO.Stream stream, HeroChallengeFinalResult instance)
        {
            // The message is serialized first so its exact length is known for the prefix that
            // DeserializeLengthDelimited reads back.
            var data = SerializeToBytes(instance);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
            stream.Write(data, 0, data.Length);
        }
        
    }

}
