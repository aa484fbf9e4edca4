/*
 * Holds one battle's state as a protocol buffer message and moves it between objects and streams
 * using the SilentOrbit ProtocolParser helpers. The Deserialize family reads keys one at a time
 * and routes each field number to a property. Repeated fields are appended to lists, and nested
 * messages are merged into any object already present. Serialize walks the properties in
 * increasing field-number order and writes key, length and payload for each. Fields 1 to 15 have
 * one-byte keys, matched directly on the raw byte. Fields 16 to 32 need two-byte keys, which
 * ProtocolParser.ReadKey decodes before a second switch on the field number. Serialize borrows a
 * scratch MemoryStream from ProtocolParser.Stack to measure each nested message and pushes it back
 * when done.
 */
#pragma warning disable CS1591, CS0612, CS3021

namespace BattleProto
{
    [global::System.Serializable]
    public partial class Battle
    {
        /// <summary>
        /// Leaves every list and nested message null and every scalar at its default. The
        /// stream-based Deserialize overloads create the empty lists they need before reading, so a
        /// fresh instance can be filled directly.
        /// </summary>
        public Battle() {}
        
        /// <summary>
        /// Field 1, repeated Team. Decoding matches key byte 10 (1 &lt;&lt; 3 | wire type 2) and
        /// appends one Team per occurrence. Serialize writes one keyed, length-prefixed entry per
        /// element and writes nothing when the list is null.
        /// </summary>
        private global::System.Collections.Generic.List<global::BattleProto.Team> _Teams;
        public global::System.Collections.Generic.List<global::BattleProto.Team> Teams
        {
            get { return _Teams; }
            set { _Teams = value; }
        }
    
        /// <summary>
        /// Field 2, repeated Character, key byte 18 (2 &lt;&lt; 3 | 2). Element order is kept in
        /// both directions, because decoding appends and encoding iterates the list in order.
        /// </summary>
        private global::System.Collections.Generic.List<global::BattleProto.Character> _Characters;
        public global::System.Collections.Generic.List<global::BattleProto.Character> Characters
        {
            get { return _Characters; }
            set { _Characters = value; }
        }
    
        /// <summary>
        /// Field 3, repeated Wave, key byte 26. RemovedWaves uses the same Wave type under field
        /// 16, so only the field number keeps the two lists apart on the wire.
        /// </summary>
        private global::System.Collections.Generic.List<global::BattleProto.Wave> _Waves;
        public global::System.Collections.Generic.List<global::BattleProto.Wave> Waves
        {
            get { return _Waves; }
            set { _Waves = value; }
        }
    
        /// <summary>
        /// Field 4, repeated Reward, key byte 34. Field 5 has no case in the readers, so a key for
        /// it goes through ReadKey and is skipped as unknown.
        /// </summary>
        private global::System.Collections.Generic.List<global::BattleProto.Reward> _LstDropReward;
        public global::System.Collections.Generic.List<global::BattleProto.Reward> LstDropReward
        {
            get { return _LstDropReward; }
            set { _LstDropReward = value; }
        }
    
        /// <summary>
        /// Field 6, a single UTF-8 string with key byte 50. A null Stage is not written at all, so
        /// after a round trip it is still null. When the field occurs more than once in a stream,
        /// the last occurrence wins.
        /// </summary>
        private string _Stage;
        public string Stage
        {
            get { return _Stage; }
            set { _Stage = value; }
        }
        /// <summary>
        /// Field 7, repeated string with key byte 58. Each element is written as its own
        /// length-prefixed UTF-8 entry. Elements must be non-null, because Encoding.UTF8.GetBytes
        /// throws ArgumentNullException on a null string.
        /// </summary>
        private global::System.Collections.Generic.List<string> _SortTurnCode;
        public global::System.Collections.Generic.List<string> SortTurnCode
        {
            get { return _SortTurnCode; }
            set { _SortTurnCode = value; }
        }
    
        /// <summary>
        /// Field 8, a nested Turn with key byte 66. If the object already holds a Turn when the
        /// field is read, the new bytes are merged into that same object instead of replacing it.
        /// Repeated occurrences therefore accumulate into one instance.
        /// </summary>
        private global::BattleProto.Turn _LstTurn = null;
        public global::BattleProto.Turn LstTurn
        {
            get { return _LstTurn; }
            set { _LstTurn = value; }
        }
        /// <summary>
        /// Field 9, a second Turn under key byte 74. It is read, merged and written like LstTurn;
        /// only the field number differs.
        /// </summary>
        private global::BattleProto.Turn _CurTurn = null;
        public global::BattleProto.Turn CurTurn
        {
            get { return _CurTurn; }
            set { _CurTurn = value; }
        }
    
        /// <summary>
        /// Field 10, a varint with key byte 80, written even when zero. A negative value is cast to
        /// ulong and sign-extended, so -1 becomes 0xFFFFFFFFFFFFFFFF and takes ten varint bytes.
        /// Reading casts the ulong back to int, which keeps the low 32 bits and restores -1.
        /// </summary>
        private int _FeverGold;
        public int FeverGold
        {
            get { return _FeverGold; }
            set { _FeverGold = value; }
        }
    
        /// <summary>
        /// Field 11, a varint with key byte 88, encoded like FeverGold, including the ten-byte form
        /// for negative values.
        /// </summary>
        private int _BattleInfo;
        public int BattleInfo
        {
            get { return _BattleInfo; }
            set { _BattleInfo = value; }
        }
        /// <summary>
        /// Field 12, a nested BattleResultAction with key byte 98. It is merged into an existing
        /// object on read and omitted on write when null.
        /// </summary>
        private global::BattleProto.BattleResultAction _BattleResult = null;
        public global::BattleProto.BattleResultAction BattleResult
        {
            get { return _BattleResult; }
            set { _BattleResult = value; }
        }
        /// <summary>
        /// Field 13, repeated string with key byte 106. It is written and read like SortTurnCode
        /// but kept as a separate list.
        /// </summary>
        private global::System.Collections.Generic.List<string> _AllSortTurnCode;
        public global::System.Collections.Generic.List<string> AllSortTurnCode
        {
            get { return _AllSortTurnCode; }
            set { _AllSortTurnCode = value; }
        }
    
        /// <summary>
        /// Field 14, a bool with key byte 112 (14 &lt;&lt; 3 | wire type 0). Serialize writes it
        /// whatever its value, so false still appears on the wire.
        /// </summary>
        private bool _IsContinue;
        public bool IsContinue
        {
            get { return _IsContinue; }
            set { _IsContinue = value; }
        }
        /// <summary>
        /// Field 15, repeated Player with key byte 122. It is the last field number whose key fits
        /// in one byte; every field above it needs a two-byte key.
        /// </summary>
        private global::System.Collections.Generic.List<global::BattleProto.Player> _Players;
        public global::System.Collections.Generic.List<global::BattleProto.Player> Players
        {
            get { return _Players; }
            set { _Players = value; }
        }
    
        /// <summary>
        /// Field 16, repeated Wave. Its key 16 &lt;&lt; 3 | 2 = 130 exceeds 127, so it is encoded
        /// as the varint bytes 130, 1. It is decoded only after ReadKey assembles the field number,
        /// and only for the length-delimited wire type.
        /// </summary>
        private global::System.Collections.Generic.List<global::BattleProto.Wave> _RemovedWaves;
        public global::System.Collections.Generic.List<global::BattleProto.Wave> RemovedWaves
        {
            get { return _RemovedWaves; }
            set { _RemovedWaves = value; }
        }
    
        /// <summary>
        /// Field 17, a long sent as a varint with key bytes 136, 1 and written whatever its value.
        /// A negative value round-trips through the ulong cast on write and the long cast on read.
        /// </summary>
        private long _StartDate;
        public long StartDate
        {
            get { return _StartDate; }
            set { _StartDate = value; }
        }
        /// <summary>
        /// Field 18, repeated int sent as individual varints, each element preceded by its own key
        /// bytes 144, 1. The reader's case takes only the varint wire type for this field.
        /// </summary>
        private global::System.Collections.Generic.List<int> _TutorialSteps;
        public global::System.Collections.Generic.List<int> TutorialSteps
        {
            get { return _TutorialSteps; }
            set { _TutorialSteps = value; }
        }
    
        /// <summary>
        /// Field 19, a bool with key bytes 152, 1, written whatever its value.
        /// </summary>
        private bool _IsUpdateStamina;
        public bool IsUpdateStamina
        {
            get { return _IsUpdateStamina; }
            set { _IsUpdateStamina = value; }
        }
    
        /// <summary>
        /// Field 20, a bool with key bytes 160, 1, written whatever its value.
        /// </summary>
        private bool _IsGachi;
        public bool IsGachi
        {
            get { return _IsGachi; }
            set { _IsGachi = value; }
        }
    
        /// <summary>
        /// Field 21, a bool with key bytes 168, 1.
        /// </summary>
        private bool _IsProcessTicket;
        public bool IsProcessTicket
        {
            get { return _IsProcessTicket; }
            set { _IsProcessTicket = value; }
        }
    
        /// <summary>
        /// Field 22, an int varint with key bytes 176, 1. Negative values take the ten-byte
        /// sign-extended form, as with FeverGold.
        /// </summary>
        private int _TotalContinue;
        public int TotalContinue
        {
            get { return _TotalContinue; }
            set { _TotalContinue = value; }
        }
    
        /// <summary>
        /// Field 23, a long varint with key bytes 184, 1, read back through the same long cast as
        /// StartDate.
        /// </summary>
        private long _StartAutoDate;
        public long StartAutoDate
        {
            get { return _StartAutoDate; }
            set { _StartAutoDate = value; }
        }
        /// <summary>
        /// Field 24, a UTF-8 string with key bytes 194, 1 (24 &lt;&lt; 3 | 2 = 194, whose low seven
        /// bits 66 plus the continuation bit give 194, followed by 194 &gt;&gt; 7 = 1). It is
        /// omitted when null.
        /// </summary>
        private string _SeasonId;
        public string SeasonId
        {
            get { return _SeasonId; }
            set { _SeasonId = value; }
        }
    
        /// <summary>
        /// Field 25, a bool with key bytes 200, 1.
        /// </summary>
        private bool _IsPvpArenaRule;
        public bool IsPvpArenaRule
        {
            get { return _IsPvpArenaRule; }
            set { _IsPvpArenaRule = value; }
        }
    
        /// <summary>
        /// Field 26, a long varint with key bytes 208, 1.
        /// </summary>
        private long _TotalHpEffect;
        public long TotalHpEffect
        {
            get { return _TotalHpEffect; }
            set { _TotalHpEffect = value; }
        }
    
        /// <summary>
        /// Field 27, a bool with key bytes 216, 1.
        /// </summary>
        private bool _IsTrainingArena;
        public bool IsTrainingArena
        {
            get { return _IsTrainingArena; }
            set { _IsTrainingArena = value; }
        }
    
        /// <summary>
        /// Field 28, a bool with key bytes 224, 1.
        /// </summary>
        private bool _IsScoreBattle;
        public bool IsScoreBattle
        {
            get { return _IsScoreBattle; }
            set { _IsScoreBattle = value; }
        }
    
        /// <summary>
        /// Field 29, a bool with key bytes 232, 1.
        /// </summary>
        private bool _IsStartWave;
        public bool IsStartWave
        {
            get { return _IsStartWave; }
            set { _IsStartWave = value; }
        }
        /// <summary>
        /// Field 30, a nested HeroChallengeFinalResult with key bytes 242, 1 (30 &lt;&lt; 3 | 2 =
        /// 242). Like the other single nested messages, it is merged into an existing object on
        /// read.
        /// </summary>
        private global::BattleProto.HeroChallengeFinalResult _FinalResult = null;
        public global::BattleProto.HeroChallengeFinalResult FinalResult
        {
            get { return _FinalResult; }
            set { _FinalResult = value; }
        }
        /// <summary>
        /// Field 31, a nested HeroChallengeWaveResult with key bytes 250, 1, merged on read like
        /// FinalResult.
        /// </summary>
        private global::BattleProto.HeroChallengeWaveResult _CurWaveResult = null;
        public global::BattleProto.HeroChallengeWaveResult CurWaveResult
        {
            get { return _CurWaveResult; }
            set { _CurWaveResult = value; }
        }
        /// <summary>
        /// Field 32, a string whose key value 258 is encoded as 130, 2. It shares the first byte
        /// 130 with RemovedWaves, and only the second byte tells them apart. This is why both are
        /// decoded through ReadKey rather than by their first byte.
        /// </summary>
        private string _HeroChallengeSeasonId;
        public string HeroChallengeSeasonId
        {
            get { return _HeroChallengeSeasonId; }
            set { _HeroChallengeSeasonId = value; }
        }

        /// <summary>
        /// Reads to the end of the stream into a new instance. Nothing bounds the message, so any
        /// bytes following it in the stream are parsed as more Battle fields.
        /// </summary>
        public static Battle Deserialize(global::System.IO.Stream stream)
        {
            // Starts from a new object, so every scalar not present in the stream stays at its
            // default.
            var instance = new Battle();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Expects a varint length prefix, as written by SerializeLengthDelimited. It stops exactly
        /// at the end of that many bytes, leaving the stream positioned right after the message.
        /// </summary>
        public static global::BattleProto.Battle DeserializeLengthDelimited(global::System.IO.Stream stream)
        {
            global::BattleProto.Battle instance = new global::BattleProto.Battle();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// For when the caller already knows the byte count and no prefix precedes the message.
        /// Reading stops after length bytes from the current position.
        /// </summary>
        public static global::BattleProto.Battle DeserializeLength(global::System.IO.Stream stream, int length)
        {
            global::BattleProto.Battle instance = new global::BattleProto.Battle();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        /// <summary>
        /// Wraps the buffer in a MemoryStream and reads to its end, so the whole array must hold
        /// one unprefixed message.
        /// </summary>
        public static global::BattleProto.Battle Deserialize(byte[] buffer)
        {
            global::BattleProto.Battle instance = new global::BattleProto.Battle();
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Decodes into the given instance instead of a new one. Lists keep their current elements
        /// and gain the decoded ones, nested messages are merged, and scalars present in the buffer
        /// overwrite existing values. The same instance is returned.
        /// </summary>
        public static global::BattleProto.Battle Deserialize(byte[] buffer, global::BattleProto.Battle instance)
        {
            using (var ms = new global::System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Core reader for an unbounded message. Its loop ends only when ReadByte returns -1, so
        /// the stream must end where the message ends. Unknown fields are skipped; field number 0
        /// throws.
        /// </summary>
        public static global::BattleProto.Battle Deserialize(global::System.IO.Stream stream, global::BattleProto.Battle instance)
        {
            // Creates any missing list first, because the field cases below call Add without a
            // null check. Lists already present are kept and appended to.
            if (instance.Teams == null)
            {
                instance.Teams = new global::System.Collections.Generic.List<global::BattleProto.Team>();
            }

            if (instance.Characters == null)
            {
                instance.Characters = new global::System.Collections.Generic.List<global::BattleProto.Character>();
            }

            if (instance.Waves == null)
            {
                instance.Waves = new global::System.Collections.Generic.List<global::BattleProto.Wave>();
            }

            if (instance.LstDropReward == null)
            {
                instance.LstDropReward = new global::System.Collections.Generic.List<global::BattleProto.Reward>();
            }

            if (instance.SortTurnCode == null)
            {
                instance.SortTurnCode = new global::System.Collections.Generic.List<string>();
            }

            if (instance.AllSortTurnCode == null)
            {
                instance.AllSortTurnCode = new global::System.Collections.Generic.List<string>();
            }

            if (instance.Players == null)
            {
                instance.Players = new global::System.Collections.Generic.List<global::BattleProto.Player>();
            }

            if (instance.RemovedWaves == null)
            {
                instance.RemovedWaves = new global::System.Collections.Generic.List<global::BattleProto.Wave>();
            }

            if (instance.TutorialSteps == null)
            {
                instance.TutorialSteps = new global::System.Collections.Generic.List<int>();
            }

            // Each pass reads one key. Fields 1 to 15 with their expected wire type have one-byte
            // keys and are matched on the raw byte. Any other byte falls out of this switch to the
            // general key path below.
            while (true)
            {
                int num = stream.ReadByte();
                switch (num)
                {
                    // -1 is ReadByte's end-of-stream result and the only way out of this loop. End
                    // of stream between fields counts as a complete message, since the format has
                    // no end marker.
                    case -1:
                        return instance;
                    // 10 is field 1 with wire type 2. The nested reader consumes its own length
                    // prefix and payload, leaving the stream at the next key.
                    case 10:
                    {
       
                        instance.Teams.Add(global::BattleProto.Team.DeserializeLengthDelimited(stream));                        
                        continue;
                    }

                    // 18 is field 2 with wire type 2; each occurrence adds one Character.
                    case 18:
                    {
       
                        instance.Characters.Add(global::BattleProto.Character.DeserializeLengthDelimited(stream));                        
                        continue;
                    }

                    case 26:
                    {
       
                        instance.Waves.Add(global::BattleProto.Wave.DeserializeLengthDelimited(stream));                        
                        continue;
                    }

                    case 34:
                    {
       
                        instance.LstDropReward.Add(global::BattleProto.Reward.DeserializeLengthDelimited(stream));                        
                        continue;
                    }

                    // 50 is field 6 with wire type 2. ReadString consumes the string's length
                    // prefix and then its UTF-8 bytes. Byte 42, field 5, has no case here and
                    // takes the key path below.
                    case 50:
                    {
       
                        instance.Stage = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                        continue;
                    }

                    // Each occurrence of key 58 appends one string, so the list grows by exactly
                    // the number of entries read.
                    case 58:
                    {
       
                        instance.SortTurnCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));                        
                        continue;
                    }

                    case 66:
                    {
       
                        // Merges into an existing Turn rather than replacing it, matching the
                        // protocol buffers rule that repeated occurrences of a message field are
                        // merged.
                        if(instance.LstTurn == null)
                            instance.LstTurn = global::BattleProto.Turn.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.Turn.DeserializeLengthDelimited(stream, instance.LstTurn);                        
                        continue;
                    }

                    case 74:
                    {
       
                        if(instance.CurTurn == null)
                            instance.CurTurn = global::BattleProto.Turn.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.Turn.DeserializeLengthDelimited(stream, instance.CurTurn);                        
                        continue;
                    }

                    // 80 is field 10 with the varint wire type. The 64-bit value is narrowed by
                    // the int cast; for example, 4294967297 (2^32 + 1) becomes 1.
                    case 80:
                    {
       
                        instance.FeverGold = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }

                    case 88:
                    {
       
                        // 88 is field 11 as a varint, with the same narrowing cast as FeverGold.
                        instance.BattleInfo = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }

                    case 98:
                    {
       
                        // BattleResult merges into an existing object, like LstTurn.
                        if(instance.BattleResult == null)
                            instance.BattleResult = global::BattleProto.BattleResultAction.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.BattleResultAction.DeserializeLengthDelimited(stream, instance.BattleResult);                        
                        continue;
                    }

                    case 106:
                    {
       
                        instance.AllSortTurnCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));                        
                        continue;
                    }

                    // 112 is field 14 with the varint wire type, read as a bool.
                    case 112:
                    {
       
                        instance.IsContinue = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }

                    // 122 is the largest one-byte key handled directly; higher field numbers reach
                    // the ReadKey path below.
                    case 122:
                    {
       
                        instance.Players.Add(global::BattleProto.Player.DeserializeLengthDelimited(stream));                        
                        continue;
                    }

                }
                
                // A byte not matched above begins a key of any length. ReadKey combines it with
                // any continuation bytes into a field number and wire type. For example, bytes
                // 136, 1 give 8 + (1 << 7) = 136, which is field 136 >> 3 = 17 with wire type 136
                // & 7 = 0.
                global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                switch (key.Field)
                {
                    // Unknown field numbers, and one-byte keys whose wire type matched no case
                    // above, are passed to SkipKey. It uses the wire type to step over the value,
                    // and the loop goes on. For example, byte 8 is field 1 with wire type 0 and
                    // ends up here.
                    default:
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        break;
                    // Field number 0 is never valid in protocol buffers. Reaching it means the
                    // reader is out of step with the data, and decoding stops with an exception.
                    case 0:
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                    // Field 16 is read only when the wire type is length-delimited. Its first key
                    // byte 130 is shared with field 32, which differs only in the second byte.
                    case 16:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        instance.RemovedWaves.Add(global::BattleProto.Wave.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    // Field 17 reads a 64-bit varint and casts it to long, which restores negative
                    // values written by Serialize.
                    case 17:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.StartDate = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    // Field 18 here is the two-byte key 144, 1, distinct from the one-byte 18
                    // above that selects Characters (field 2). The outer switch sees raw bytes,
                    // while this one sees field numbers.
                    case 18:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.TutorialSteps.Add((int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));                        
                        continue;
                    }
                    case 19:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsUpdateStamina = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 20:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsGachi = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 21:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsProcessTicket = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 22:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.TotalContinue = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    // StartAutoDate uses the same varint-to-long cast as StartDate.
                    case 23:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.StartAutoDate = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    // Field 24 is a string, so this case checks for the length-delimited wire type
                    // rather than varint.
                    case 24:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        instance.SeasonId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                        continue;
                    }
                    case 25:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsPvpArenaRule = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    // TotalHpEffect is a long on the same varint path as StartDate.
                    case 26:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.TotalHpEffect = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 27:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsTrainingArena = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 28:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsScoreBattle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 29:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsStartWave = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    // Fields 30 and 31 hold nested messages and merge into any object already set,
                    // as LstTurn does.
                    case 30:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        if(instance.FinalResult == null)
                            instance.FinalResult = global::BattleProto.HeroChallengeFinalResult.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.HeroChallengeFinalResult.DeserializeLengthDelimited(stream, instance.FinalResult);                        
                        continue;
                    }
                    case 31:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        if(instance.CurWaveResult == null)
                            instance.CurWaveResult = global::BattleProto.HeroChallengeWaveResult.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.HeroChallengeWaveResult.DeserializeLengthDelimited(stream, instance.CurWaveResult);                        
                        continue;
                    }
                    // Field 32 arrives as bytes 130, 2, which ReadKey decodes to 2 + 2 × 128 =
                    // 258: field 258 >> 3 = 32 with wire type 2.
                    case 32:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        instance.HeroChallengeSeasonId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                        continue;
                    }
                }
            }
        }

        /// <summary>
        /// Bounded version of the reader. It takes the message length from a varint prefix and
        /// needs a stream that reports Position, which it uses to find where the message ends.
        /// </summary>
        public static global::BattleProto.Battle DeserializeLengthDelimited(global::System.IO.Stream stream, global::BattleProto.Battle instance)
        {
            if (instance.Teams == null)
            {
                instance.Teams = new global::System.Collections.Generic.List<global::BattleProto.Team>();
            }

            if (instance.Characters == null)
            {
                instance.Characters = new global::System.Collections.Generic.List<global::BattleProto.Character>();
            }

            if (instance.Waves == null)
            {
                instance.Waves = new global::System.Collections.Generic.List<global::BattleProto.Wave>();
            }

            if (instance.LstDropReward == null)
            {
                instance.LstDropReward = new global::System.Collections.Generic.List<global::BattleProto.Reward>();
            }

            if (instance.SortTurnCode == null)
            {
                instance.SortTurnCode = new global::System.Collections.Generic.List<string>();
            }

            if (instance.AllSortTurnCode == null)
            {
                instance.AllSortTurnCode = new global::System.Collections.Generic.List<string>();
            }

            if (instance.Players == null)
            {
                instance.Players = new global::System.Collections.Generic.List<global::BattleProto.Player>();
            }

            if (instance.RemovedWaves == null)
            {
                instance.RemovedWaves = new global::System.Collections.Generic.List<global::BattleProto.Wave>();
            }

            if (instance.TutorialSteps == null)
            {
                instance.TutorialSteps = new global::System.Collections.Generic.List<int>();
            }

            // The prefix is read as a uint32 varint, and adding the position after the prefix
            // gives the absolute end. For example, prefix byte 5 read at position 0 leaves
            // Position at 1, so limit is 6. The loop then stops once the five message bytes have
            // been consumed.
            long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                // Checked before every key, so a zero-length message reads no fields. Landing
                // exactly on the limit ends the message. Being past it means a field ran across
                // the boundary, which is reported rather than accepted.
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;

                    throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }

                int num = stream.ReadByte();
                switch (num)
                {
                    // Unlike the unbounded reader, end of stream before the limit means the data
                    // is cut short, so it throws instead of returning.
                    case -1:
                        throw new global::System.IO.EndOfStreamException();
                    // Field cases mirror the unbounded reader. Each nested reader must finish at
                    // or before limit for the check at the top of the loop to pass.
                    case 10:
                    {

                        instance.Teams.Add(global::BattleProto.Team.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 18:
                    {

                        instance.Characters.Add(global::BattleProto.Character.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 26:
                    {

                        instance.Waves.Add(global::BattleProto.Wave.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 34:
                    {

                        instance.LstDropReward.Add(global::BattleProto.Reward.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 50:
                    {

                        instance.Stage = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                        continue;
                    }
                    case 58:
                    {

                        instance.SortTurnCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));                        
                        continue;
                    }
                    case 66:
                    {

                        if(instance.LstTurn == null)
                            instance.LstTurn = global::BattleProto.Turn.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.Turn.DeserializeLengthDelimited(stream, instance.LstTurn);                        
                        continue;
                    }
                    case 74:
                    {

                        if(instance.CurTurn == null)
                            instance.CurTurn = global::BattleProto.Turn.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.Turn.DeserializeLengthDelimited(stream, instance.CurTurn);                        
                        continue;
                    }
                    case 80:
                    {

                        instance.FeverGold = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 88:
                    {

                        instance.BattleInfo = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 98:
                    {

                        if(instance.BattleResult == null)
                            instance.BattleResult = global::BattleProto.BattleResultAction.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.BattleResultAction.DeserializeLengthDelimited(stream, instance.BattleResult);                        
                        continue;
                    }
                    case 106:
                    {

                        instance.AllSortTurnCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));                        
                        continue;
                    }
                    case 112:
                    {

                        instance.IsContinue = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 122:
                    {

                        instance.Players.Add(global::BattleProto.Player.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                }

                // Same two-byte key handling as in the unbounded reader. Any field read or skipped
                // here still advances Position, and the limit check catches an overrun on the next
                // pass.
                global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                switch (key.Field)
                {
                    default:
                        global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        break;
                    case 0:
                        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                    case 16:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        instance.RemovedWaves.Add(global::BattleProto.Wave.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 17:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.StartDate = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 18:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.TutorialSteps.Add((int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));                        
                        continue;
                    }
                    case 19:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsUpdateStamina = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 20:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsGachi = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 21:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsProcessTicket = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 22:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.TotalContinue = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 23:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.StartAutoDate = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 24:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        instance.SeasonId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                        continue;
                    }
                    case 25:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsPvpArenaRule = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 26:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.TotalHpEffect = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 27:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsTrainingArena = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 28:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsScoreBattle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 29:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                            break;

                        instance.IsStartWave = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 30:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        if(instance.FinalResult == null)
                            instance.FinalResult = global::BattleProto.HeroChallengeFinalResult.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.HeroChallengeFinalResult.DeserializeLengthDelimited(stream, instance.FinalResult);                        
                        continue;
                    }
                    case 31:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        if(instance.CurWaveResult == null)
                            instance.CurWaveResult = global::BattleProto.HeroChallengeWaveResult.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.HeroChallengeWaveResult.DeserializeLengthDelimited(stream, instance.CurWaveResult);                        
                        continue;
                    }
                    case 32:
                    {

                        if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                            break;

                        instance.HeroChallengeSeasonId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                        continue;
                    }
                }
            }

            // Reached only through the break taken when Position equals limit.
            return instance;
        }

        /// <summary>
        /// Like DeserializeLengthDelimited, but the length comes from the caller and no prefix is
        /// read. The stream must still report Position.
        /// </summary>
        public static global::BattleProto.Battle DeserializeLength(global::System.IO.Stream stream, int length, global::BattleProto.Battle instance)
        {
            // Prepares lists exactly as the other stream readers do, so instances from any of them
            // have non-null lists.
            if (instance.Teams == null)
            {
                instance.Teams = new global::System.Collections.Generic.List<global::BattleProto.Team>();
            }

            if (instance.Characters == null)
            {
                instance.Characters = new global::System.Collections.Generic.List<global::BattleProto.Character>();
            }

            if (instance.Waves == null)
            {
                instance.Waves = new global::System.Collections.Generic.List<global::BattleProto.Wave>();
            }

            if (instance.LstDropReward == null)
            {
                instance.LstDropReward = new global::System.Collections.Generic.List<global::BattleProto.Reward>();
            }

            if (instance.SortTurnCode == null)
            {
                instance.SortTurnCode = new global::System.Collections.Generic.List<string>();
            }

            if (instance.AllSortTurnCode == null)
            {
                instance.AllSortTurnCode = new global::System.Collections.Generic.List<string>();
            }

            if (instance.Players == null)
            {
                instance.Players = new global::System.Collections.Generic.List<global::BattleProto.Player>();
            }

            if (instance.RemovedWaves == null)
            {
                instance.RemovedWaves = new global::System.Collections.Generic.List<global::BattleProto.Wave>();
            }

            if (instance.TutorialSteps == null)
            {
                instance.TutorialSteps = new global::System.Collections.Generic.List<int>();
            }

            // For example, at Position 40 with length 12, reading stops at 52, and a nested field
            // that ends at 53 throws on the next check.
            long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;

                    throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }

                int num = stream.ReadByte();
                switch (num)
                {
                    // End of stream before length bytes are consumed is treated as truncation.
                    case -1:
                        throw new global::System.IO.EndOfStreamException();
                    case 10:
                    {

                        instance.Teams.Add(global::BattleProto.Team.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 18:
                    {

                        instance.Characters.Add(global::BattleProto.Character.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 26:
                    {

                        instance.Waves.Add(global::BattleProto.Wave.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 34:
                    {

                        instance.LstDropReward.Add(global::BattleProto.Reward.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    case 50:
                    {

                        instance.Stage = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                        continue;
                    }
                    case 58:
                    {

                        instance.SortTurnCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));                        
                        continue;
                    }
                    case 66:
                    {

                        if(instance.LstTurn == null)
                            instance.LstTurn = global::BattleProto.Turn.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.Turn.DeserializeLengthDelimited(stream, instance.LstTurn);                        
                        continue;
                    }
                    case 74:
                    {

                        if(instance.CurTurn == null)
                            instance.CurTurn = global::BattleProto.Turn.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.Turn.DeserializeLengthDelimited(stream, instance.CurTurn);                        
                        continue;
                    }
                    case 80:
                    {

                        instance.FeverGold = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 88:
                    {

                        instance.BattleInfo = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                        continue;
                    }
                    case 98:
                    {

                        if(instance.BattleResult == null)
                            instance.BattleResult = global::BattleProto.BattleResultAction.DeserializeLengthDelimited(stream);
	                    else
                            global::BattleProto.BattleResultAction.DeserializeLengthDelimited(stream, instance.BattleResult);                        
                        continue;
                    }
                    case 106:
                    {

                        instance.AllSortTurnCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));                        
                        continue;
                    }
                    case 112:
                    {

                        instance.IsContinue = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                        continue;
                    }
                    case 122:
                    {

                        instance.Players.Add(global::BattleProto.Player.DeserializeLengthDelimited(stream));                        
                        continue;
                    }
                    // Here the general key path sits in the default arm of the outer switch rather
                    // than after it. The one-byte cases and the key path are therefore exclusive
                    // branches, and each key is handled as in the other two readers.
                    default:
                    {
                        global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        switch (key.Field)
                        {
                            default:
                                global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                                break;
                            case 0:
                                throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                            case 16:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                                    break;

                                instance.RemovedWaves.Add(global::BattleProto.Wave.DeserializeLengthDelimited(stream));                        
                                // continue jumps straight back to the limit check, bypassing the
                                // break at the end of the default arm.
                                continue;
                            }
                            case 17:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.StartDate = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                                continue;
                            }
                            case 18:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.TutorialSteps.Add((int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));                        
                                continue;
                            }
                            case 19:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.IsUpdateStamina = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                                continue;
                            }
                            case 20:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.IsGachi = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                                continue;
                            }
                            case 21:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.IsProcessTicket = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                                continue;
                            }
                            case 22:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.TotalContinue = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                                continue;
                            }
                            case 23:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.StartAutoDate = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                                continue;
                            }
                            case 24:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                                    break;

                                instance.SeasonId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                                continue;
                            }
                            case 25:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.IsPvpArenaRule = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                                continue;
                            }
                            case 26:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.TotalHpEffect = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);                            
                                continue;
                            }
                            case 27:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.IsTrainingArena = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                                continue;
                            }
                            case 28:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.IsScoreBattle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                                continue;
                            }
                            case 29:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.Varint)
                                    break;

                                instance.IsStartWave = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);                            
                                continue;
                            }
                            case 30:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                                    break;

                                if(instance.FinalResult == null)
                                    instance.FinalResult = global::BattleProto.HeroChallengeFinalResult.DeserializeLengthDelimited(stream);
	                            else
                                    global::BattleProto.HeroChallengeFinalResult.DeserializeLengthDelimited(stream, instance.FinalResult);                        
                                continue;
                            }
                            case 31:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                                    break;

                                if(instance.CurWaveResult == null)
                                    instance.CurWaveResult = global::BattleProto.HeroChallengeWaveResult.DeserializeLengthDelimited(stream);
	                            else
                                    global::BattleProto.HeroChallengeWaveResult.DeserializeLengthDelimited(stream, instance.CurWaveResult);                        
                                continue;
                            }
                            case 32:
                            {

                                if(key.WireType != global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
                                    break;

                                instance.HeroChallengeSeasonId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);                            
                                continue;
                            }
                        }

                        // Leaves the outer switch after a skipped field or an unread case and
                        // returns to the limit check.
                        break;
                    }
                }
            }

            // Reached only through the break taken when Position equals limit.
            return instance;
        }

        /// <summary>
        /// Writes each field in increasing field-number order. Nested messages cannot go straight
        /// to the output, because their length must come before them. Each one is first serialized
        /// into a scratch stream whose length then becomes the prefix.
        /// </summary>
        public static void Serialize(global::System.IO.Stream stream, global::BattleProto.Battle instance)
        {
            // Borrows a reusable MemoryStream from the library's shared stack; it is pushed back
            // at the end of the method.
            var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
            if (instance.Teams != null)
            {
                foreach (var element in instance.Teams)
                {
                    // Writes the key byte first, then serializes the element into the cleared
                    // scratch stream so its size is known.
                    stream.WriteByte(10); 
                    // Clearing is needed before each element; without it the previous element's
                    // bytes would be measured and copied again.
                    msField.SetLength(0);
                    global::BattleProto.Team.Serialize(msField, element);
                    // For example, a Team serializing to 300 bytes gets the varint prefix 0xAC
                    // 0x02 (300 = 0x2C + 2 × 128) after key byte 10, followed by the 300 bytes.
                    uint length = (uint)msField.Length;
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                    // GetBuffer returns the scratch stream's whole backing array, which can be
                    // longer than its content, so only the first length bytes are copied.
                    stream.Write(msField.GetBuffer(), 0, (int)length);
                }
            }

            // Characters, Waves and LstDropReward follow the same per-element pattern with key
            // bytes 18, 26 and 34.
            if (instance.Characters != null)
            {
                foreach (var element in instance.Characters)
                {
                    stream.WriteByte(18); 
                    msField.SetLength(0);
                    global::BattleProto.Character.Serialize(msField, element);
                    uint length = (uint)msField.Length;
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                    stream.Write(msField.GetBuffer(), 0, (int)length);
                }
            }

            if (instance.Waves != null)
            {
                foreach (var element in instance.Waves)
                {
                    stream.WriteByte(26); 
                    msField.SetLength(0);
                    global::BattleProto.Wave.Serialize(msField, element);
                    uint length = (uint)msField.Length;
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                    stream.Write(msField.GetBuffer(), 0, (int)length);
                }
            }

            if (instance.LstDropReward != null)
            {
                foreach (var element in instance.LstDropReward)
                {
                    stream.WriteByte(34); 
                    msField.SetLength(0);
                    global::BattleProto.Reward.Serialize(msField, element);
                    uint length = (uint)msField.Length;
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                    stream.Write(msField.GetBuffer(), 0, (int)length);
                }
            }

            // The string is UTF-8 encoded and written by WriteBytes as a length followed by the
            // bytes, which ReadString reads back. A null Stage writes nothing.
            if (instance.Stage != null)
            {
                stream.WriteByte(50);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Stage));
            }

            // A null list writes nothing, and so does an empty one; both decode to an empty list.
            if (instance.SortTurnCode != null)
            {
                foreach (var element in instance.SortTurnCode)
                {
                    stream.WriteByte(58);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
                }
            }

            // Same scratch-stream pattern as the list elements, used here for a single optional
            // message.
            if (instance.LstTurn != null)
            {
                stream.WriteByte(66); 
                msField.SetLength(0);
                global::BattleProto.Turn.Serialize(msField, instance.LstTurn);
                uint length = (uint)msField.Length;
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                stream.Write(msField.GetBuffer(), 0, (int)length);
            }

            if (instance.CurTurn != null)
            {
                stream.WriteByte(74); 
                msField.SetLength(0);
                global::BattleProto.Turn.Serialize(msField, instance.CurTurn);
                uint length = (uint)msField.Length;
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                stream.Write(msField.GetBuffer(), 0, (int)length);
            }

            // Scalars are written unconditionally, so zero and false values still appear on the
            // wire and overwrite the target's value when decoded.
            stream.WriteByte(80);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.FeverGold);
            stream.WriteByte(88);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.BattleInfo);
            if (instance.BattleResult != null)
            {
                stream.WriteByte(98); 
                msField.SetLength(0);
                global::BattleProto.BattleResultAction.Serialize(msField, instance.BattleResult);
                uint length = (uint)msField.Length;
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                stream.Write(msField.GetBuffer(), 0, (int)length);
            }

            // AllSortTurnCode is written the same way as SortTurnCode, under key 106.
            if (instance.AllSortTurnCode != null)
            {
                foreach (var element in instance.AllSortTurnCode)
                {
                    stream.WriteByte(106);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
                }
            }

            stream.WriteByte(112);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsContinue);
            // Players use the last one-byte key, 122.
            if (instance.Players != null)
            {
                foreach (var element in instance.Players)
                {
                    stream.WriteByte(122); 
                    msField.SetLength(0);
                    global::BattleProto.Player.Serialize(msField, element);
                    uint length = (uint)msField.Length;
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                    stream.Write(msField.GetBuffer(), 0, (int)length);
                }
            }

            if (instance.RemovedWaves != null)
            {
                foreach (var element in instance.RemovedWaves)
                {
                    // Field 16's key does not fit in one byte, so it is written as the two varint
                    // bytes 130, 1. Every field from here on uses a two-byte key.
                    stream.WriteByte(130);
                    stream.WriteByte(1); 
                    msField.SetLength(0);
                    global::BattleProto.Wave.Serialize(msField, element);
                    uint length = (uint)msField.Length;
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                    stream.Write(msField.GetBuffer(), 0, (int)length);
                }
            }

            // Field 17 uses key 136, 1. The long is cast to ulong, so negative values are written
            // in the ten-byte sign-extended form.
            stream.WriteByte(136);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.StartDate);
            if (instance.TutorialSteps != null)
            {
                // Each element gets its own key, matching the one-entry-per-value form the reader
                // expects for field 18.
                foreach (var element in instance.TutorialSteps)
                {
                    stream.WriteByte(144);
                    stream.WriteByte(1);
                    global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)element);
                }
            }

            // Fields 19 to 29 follow except the string at 24. Each is a fixed two-byte key
            // followed by its value, written whatever that value is.
            stream.WriteByte(152);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsUpdateStamina);
            stream.WriteByte(160);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsGachi);
            stream.WriteByte(168);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsProcessTicket);
            stream.WriteByte(176);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalContinue);
            stream.WriteByte(184);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.StartAutoDate);
            // SeasonId uses key 194, 1 with the length-delimited wire type and is skipped when
            // null.
            if (instance.SeasonId != null)
            {
                stream.WriteByte(194);
                stream.WriteByte(1);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.SeasonId));
            }

            stream.WriteByte(200);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsPvpArenaRule);
            stream.WriteByte(208);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalHpEffect);
            stream.WriteByte(216);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsTrainingArena);
            stream.WriteByte(224);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsScoreBattle);
            stream.WriteByte(232);
            stream.WriteByte(1);
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsStartWave);
            // Fields 30 and 31 reuse the scratch-stream pattern with the two-byte keys 242, 1 and
            // 250, 1.
            if (instance.FinalResult != null)
            {
                stream.WriteByte(242);
                stream.WriteByte(1); 
                msField.SetLength(0);
                global::BattleProto.HeroChallengeFinalResult.Serialize(msField, instance.FinalResult);
                uint length = (uint)msField.Length;
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                stream.Write(msField.GetBuffer(), 0, (int)length);
            }

            if (instance.CurWaveResult != null)
            {
                stream.WriteByte(250);
                stream.WriteByte(1); 
                msField.SetLength(0);
                global::BattleProto.HeroChallengeWaveResult.Serialize(msField, instance.CurWaveResult);
                uint length = (uint)msField.Length;
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
                stream.Write(msField.GetBuffer(), 0, (int)length);
            }

            if (instance.HeroChallengeSeasonId != null)
            {
                // Field 32's key value is 258 = 2 + 2 × 128, hence the bytes 130, 2.
                stream.WriteByte(130);
                stream.WriteByte(2);
                global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.HeroChallengeSeasonId));
            }

            // Returns the scratch stream to the shared stack for the next Serialize call.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }

        /// <summary>
        /// Serializes into a new MemoryStream and returns its contents. The bytes carry no length
        /// prefix and match what Deserialize(byte[]) reads.
        /// </summary>
        public static byte[] SerializeToBytes(global::BattleProto.Battle instance)
        {
            using (var ms = new global::System.IO.MemoryStream())
            {
                Serialize(ms, instance);
                // ToArray copies the contents before the using block disposes the stream.
                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes the message length as a varint and then the message, the framing that
        /// DeserializeLengthDelimited reads back. The whole message is built in memory first,
        /// because its length must come before it.
        /// </summary>
        public static void SerializeLengthDelimited(global::System.IO.Stream stream, global::BattleProto.Battle instance)
        {
            byte[] buffer = SerializeToBytes(instance);
            // The length is cast to uint for the varint writer. For example, a 100-byte body gets
            // the single prefix byte 100, since values below 128 fit in one byte.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }
    }
    
}

#pragma warning restore CS1591, CS0612, CS3021
