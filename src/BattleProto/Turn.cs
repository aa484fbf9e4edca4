/*
 * Holds one battle turn as a protocol buffer message and converts it to and from the binary wire
 * format through SilentOrbit's ProtocolParser. Every static Deserialize entry point ends in one of
 * three reading loops, which differ only in where they stop: at end of stream, after a varint
 * length prefix, or after a length the caller gives. Each loop dispatches on the key byte and
 * hands nested messages to their own types' DeserializeLengthDelimited. It appends repeated
 * entries to lists that it creates when they are null. Serialize writes the same field numbers
 * back, borrowing a scratch MemoryStream from ProtocolParser.Stack to measure each nested message
 * before its length prefix is written.
 */
namespace BattleProto {
    using System;
    using System.IO;
    using System.Text;
    using System.Collections.Generic;
    using SilentOrbit.ProtocolBuffers;

    [System.Serializable()]
    public class Turn
    {
      /// <summary>
      /// Wire field 1, a nested message; its key byte 10 is (1 &lt;&lt; 3) | 2, the field number
      /// shifted left three bits plus wire type 2 for length-delimited.
      /// </summary>
      private TurnInfo _Info;

      /// <summary>
      /// Field 2, key 18; _TargetEnemy and _TargetAlly use the same Character type as fields 3 and
      /// 4, keys 26 and 34.
      /// </summary>
      private Character _Character;

      private Character _TargetEnemy;

      private Character _TargetAlly;

      /// <summary>
      /// Fields 5 and 6 are varint booleans, keys 40 and 48; Serialize writes both even when false,
      /// so they are never absent from its output.
      /// </summary>
      private bool _ISkip;

      private bool _IFullCoop;

      /// <summary>
      /// Field 7, a nested message with key 58.
      /// </summary>
      private Skill _UserSkill;

      /// <summary>
      /// Field 8, varint key 64; a negative value is cast to ulong on write, so -1 becomes a
      /// ten-byte varint that the (int) cast on read turns back into -1.
      /// </summary>
      private int _RouletteCycle;

      /// <summary>
      /// Repeated fields 9, 10 and 12 use keys 74, 82 and 98. Each element carries its own key and
      /// length-delimited body, and the readers create these lists when they are null.
      /// </summary>
      private List<EffectResult> _Effects;

      private List<SkillResult> _Skills;

      private List<PassiveEffectResult> _PassiveEffects;

      /// <summary>
      /// Fields 13 and 15 are UTF-8 strings with keys 106 and 122. A null string is omitted on
      /// write while an empty one is still written, so null and empty stay distinct after a round
      /// trip.
      /// </summary>
      private string _OverStar;

      /// <summary>
      /// Field 14, a nested message with key 114.
      /// </summary>
      private Result _RouletteResult;

      private string _CharacterCode;

      /// <summary>
      /// Fields 16 to 18 need a two-byte key varint: 16 &lt;&lt; 3 | 2 is 130, written as bytes 130
      /// and 1 and decoded by ReadKey in the default branch of the readers.
      /// </summary>
      private string _TargetEnemyCode;

      private string _TargetAllyCode;

      private string _SummonMonster;

      /// <summary>
      /// Field 19, varint, key bytes 152 and 1.
      /// </summary>
      private int _ItemType;

      /// <summary>
      /// Field 20, varint, key bytes 160 and 1; written through a ulong cast, so a negative value
      /// takes ten bytes.
      /// </summary>
      private long _StartTurnDate;

      public Turn()
      {
      }

      public TurnInfo Info
      {
        get { return _Info; }
        set { _Info = value; }
      }

      public Character Character
      {
        get { return _Character; }
        set { _Character = value; }
      }

      public Character TargetEnemy
      {
        get { return _TargetEnemy; }
        set { _TargetEnemy = value; }
      }

      public Character TargetAlly
      {
        get { return _TargetAlly; }
        set { _TargetAlly = value; }
      }

      public bool ISkip
      {
        get { return _ISkip; }
        set { _ISkip = value; }
      }

      public bool IFullCoop
      {
        get { return _IFullCoop; }
        set { _IFullCoop = value; }
      }

      public Skill UserSkill
      {
        get { return _UserSkill; }
        set { _UserSkill = value; }
      }

      public int RouletteCycle
      {
        get { return _RouletteCycle; }
        set { _RouletteCycle = value; }
      }

      /// <summary>
      /// Readers append to whatever list is here, so a reused instance keeps its earlier entries
      /// unless the caller clears or replaces the list.
      /// </summary>
      public List<EffectResult> Effects
      {
        get { return _Effects; }
        set { _Effects = value; }
      }

      public List<SkillResult> Skills
      {
        get { return _Skills; }
        set { _Skills = value; }
      }

      public List<PassiveEffectResult> PassiveEffects
      {
        get { return _PassiveEffects; }
        set { _PassiveEffects = value; }
      }

      public string OverStar
      {
        get { return _OverStar; }
        set { _OverStar = value; }
      }

      public Result RouletteResult
      {
        get { return _RouletteResult; }
        set { _RouletteResult = value; }
      }

      public string CharacterCode
      {
        get { return _CharacterCode; }
        set { _CharacterCode = value; }
      }

      public string TargetEnemyCode
      {
        get { return _TargetEnemyCode; }
        set { _TargetEnemyCode = value; }
      }

      public string TargetAllyCode
      {
        get { return _TargetAllyCode; }
        set { _TargetAllyCode = value; }
      }

      public string SummonMonster
      {
        get { return _SummonMonster; }
        set { _SummonMonster = value; }
      }

      public int ItemType
      {
        get { return _ItemType; }
        set { _ItemType = value; }
      }

      public long StartTurnDate
      {
        get { return _StartTurnDate; }
        set { _StartTurnDate = value; }
      }

      /// <summary>
      /// Reads until the stream reports end of data, so the whole rest of the stream must be this
      /// one message; for a message followed by other data, use DeserializeLengthDelimited.
      /// </summary>
      public static Turn Deserialize(Stream stream)
      {
        Turn instance = new Turn();
        Deserialize(stream, instance);
        return instance;
      }

      /// <summary>
      /// Expects a varint byte count before the message, in the form SerializeLengthDelimited
      /// writes it.
      /// </summary>
      public static Turn DeserializeLengthDelimited(Stream stream)
      {
        Turn instance = new Turn();
        DeserializeLengthDelimited(stream, instance);
        return instance;
      }

      /// <summary>
      /// Reads exactly length bytes from the current position, so the stream must support Position.
      /// </summary>
      public static Turn DeserializeLength(Stream stream, int length)
      {
        Turn instance = new Turn();
        DeserializeLength(stream, length, instance);
        return instance;
      }

      /// <summary>
      /// Wraps the buffer in a MemoryStream so that the end-of-stream rule of Deserialize(Stream,
      /// Turn) treats the entire array as one message.
      /// </summary>
      public static Turn Deserialize(byte[] buffer)
      {
        Turn instance = new Turn();
        using (var ms = new MemoryStream(buffer))
          Deserialize(ms, instance);
        return instance;
      }

      /// <summary>
      /// Merges into an existing instance: scalars and strings present in the buffer overwrite,
      /// nested messages merge into the existing objects, and list entries are appended.
      /// </summary>
      public static Turn Deserialize(byte[] buffer, Turn instance)
      {
        using (var ms = new MemoryStream(buffer))
          Deserialize(ms, instance);
        return instance;
      }

      /// <summary>
      /// Core reader with no length limit: it stops cleanly only when ReadByte returns -1 at a key
      /// boundary, and running out inside a field is left to the nested readers and ProtocolParser.
      /// </summary>
      public static Turn Deserialize(Stream stream, Turn instance)
      {
        // Lists are created up front so the repeated cases can call Add without null checks; after
        // this method returns they are never null, even if the stream held no entries.
        if(instance.Effects == null)
          instance.Effects = new List<EffectResult>();
        if(instance.Skills == null)
          instance.Skills = new List<SkillResult>();
        if(instance.PassiveEffects == null)
          instance.PassiveEffects = new List<PassiveEffectResult>();
        while(true)
        {
          // Most keys fit in one byte because field numbers 1 to 15 shifted left three bits plus a
          // wire type stay below 128, so the byte itself is matched against the precomputed key.
          int keyByte = stream.ReadByte();
          if (keyByte == -1)
          {
            break;
          }

          // Each case byte encodes both field and wire type, so a known field arriving with an
          // unexpected wire type matches no case and reaches the default branch.
          switch (keyByte)
          {
            case 10:
              // A repeated occurrence of a nested message merges into the existing object instead
              // of replacing it, following protobuf merge rules; on a fresh instance the first
              // occurrence creates the object.
              if(instance.Info == null)
                instance.Info = TurnInfo.DeserializeLengthDelimited(stream);
              else
                TurnInfo.DeserializeLengthDelimited(stream, instance.Info);
              continue;
            case 18:
              if(instance.Character == null)
                instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
              continue;
            case 26:
              if(instance.TargetEnemy == null)
                instance.TargetEnemy = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.TargetEnemy);
              continue;
            case 34:
              if(instance.TargetAlly == null)
                instance.TargetAlly = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.TargetAlly);
              continue;
            case 40:
              instance.ISkip = ProtocolParser.ReadBool(stream);
              continue;
            case 48:
              instance.IFullCoop = ProtocolParser.ReadBool(stream);
              continue;
            case 58:
              if(instance.UserSkill == null)
                instance.UserSkill = Skill.DeserializeLengthDelimited(stream);
              else
                Skill.DeserializeLengthDelimited(stream, instance.UserSkill);
              continue;
            case 64:
              // Worked trace: bytes 64 then 5 give field 8 the varint value 5; a value above the
              // int range is truncated by the cast to its low 32 bits.
              instance.RouletteCycle = (int)ProtocolParser.ReadUInt64(stream);
              continue;
            case 74:
              // Each occurrence adds one element, so entries keep their order in the stream.
              instance.Effects.Add(EffectResult.DeserializeLengthDelimited(stream));
              continue;
            case 82:
              instance.Skills.Add(SkillResult.DeserializeLengthDelimited(stream));
              continue;
            case 98:
              instance.PassiveEffects.Add(PassiveEffectResult.DeserializeLengthDelimited(stream));
              continue;
            case 106:
              // If the field appears more than once, the last occurrence wins.
              instance.OverStar = ProtocolParser.ReadString(stream);
              continue;
            case 114:
              if(instance.RouletteResult == null)
                instance.RouletteResult = Result.DeserializeLengthDelimited(stream);
              else
                Result.DeserializeLengthDelimited(stream, instance.RouletteResult);
              continue;
            case 122:
              instance.CharacterCode = ProtocolParser.ReadString(stream);
              continue;
            default:
              // Keys for field 16 and above, and known fields with another wire type, are decoded
              // here; ReadKey takes the byte already read plus the stream and returns the field
              // number and wire type.
              Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
              switch (key.Field)
              {
                // Zero is not a legal protobuf field number, so a zero field means the reader has
                // lost its place in the bytes.
                case 0:
                  throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                case 16:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.TargetEnemyCode = ProtocolParser.ReadString(stream);
                  continue;
                case 17:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.TargetAllyCode = ProtocolParser.ReadString(stream);
                  continue;
                case 18:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.SummonMonster = ProtocolParser.ReadString(stream);
                  continue;
                case 19:
                  if(key.WireType != Wire.Varint)
                    break;
                  // Same int truncation as RouletteCycle: the value was written through a ulong
                  // cast, so a negative ItemType survives the round trip.
                  instance.ItemType = (int)ProtocolParser.ReadUInt64(stream);
                  continue;
                case 20:
                  if(key.WireType != Wire.Varint)
                    break;
                  // The long cast reinterprets all 64 bits, so any long written by Serialize reads
                  // back unchanged.
                  instance.StartTurnDate = (long)ProtocolParser.ReadUInt64(stream);
                  continue;
                default:
                  // Unknown fields, such as field 11, are skipped according to their wire type so
                  // that later fields stay aligned.
                  ProtocolParser.SkipKey(stream, key);
                  break;
              }
              continue;
          }
        }
        return instance;
      }

      /// <summary>
      /// Reads a varint length first, then parses fields until Position reaches the start position
      /// plus that length; nested messages are read by their own types' length-delimited readers.
      /// </summary>
      public static Turn DeserializeLengthDelimited(Stream stream, Turn instance)
      {
        if(instance.Effects == null)
          instance.Effects = new List<EffectResult>();
        if(instance.Skills == null)
          instance.Skills = new List<SkillResult>();
        if(instance.PassiveEffects == null)
          instance.PassiveEffects = new List<PassiveEffectResult>();
        // The length is measured from the byte after the prefix: a prefix of 12, read when
        // Position becomes 40, sets the end at 52.
        long length = ProtocolParser.ReadUInt32(stream);
        length += stream.Position;
        while(true)
        {
          // Equality is the normal exit; a nested read that overshoots lands past the end and
          // throws instead of going on into the next message's bytes.
          if(stream.Position == length)
            break;
          if(stream.Position > length)
            throw new ProtocolBufferException("Read past max limit");
          int keyByte = stream.ReadByte();
          // Unlike the unbounded reader, running out before the declared length is an error,
          // because the prefix promised more bytes.
          if(keyByte == -1)
            throw new EndOfStreamException();
          switch (keyByte)
          {
            case 10:
              if(instance.Info == null)
                instance.Info = TurnInfo.DeserializeLengthDelimited(stream);
              else
                TurnInfo.DeserializeLengthDelimited(stream, instance.Info);
              continue;
            case 18:
              if(instance.Character == null)
                instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
              continue;
            case 26:
              if(instance.TargetEnemy == null)
                instance.TargetEnemy = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.TargetEnemy);
              continue;
            case 34:
              if(instance.TargetAlly == null)
                instance.TargetAlly = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.TargetAlly);
              continue;
            case 40:
              instance.ISkip = ProtocolParser.ReadBool(stream);
              continue;
            case 48:
              instance.IFullCoop = ProtocolParser.ReadBool(stream);
              continue;
            case 58:
              if(instance.UserSkill == null)
                instance.UserSkill = Skill.DeserializeLengthDelimited(stream);
              else
                Skill.DeserializeLengthDelimited(stream, instance.UserSkill);
              continue;
            case 64:
              instance.RouletteCycle = (int)ProtocolParser.ReadUInt64(stream);
              continue;
            case 74:
              instance.Effects.Add(EffectResult.DeserializeLengthDelimited(stream));
              continue;
            case 82:
              instance.Skills.Add(SkillResult.DeserializeLengthDelimited(stream));
              continue;
            case 98:
              instance.PassiveEffects.Add(PassiveEffectResult.DeserializeLengthDelimited(stream));
              continue;
            case 106:
              instance.OverStar = ProtocolParser.ReadString(stream);
              continue;
            case 114:
              if(instance.RouletteResult == null)
                instance.RouletteResult = Result.DeserializeLengthDelimited(stream);
              else
                Result.DeserializeLengthDelimited(stream, instance.RouletteResult);
              continue;
            case 122:
              instance.CharacterCode = ProtocolParser.ReadString(stream);
              continue;
            default:
              Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
              switch (key.Field)
              {
                case 0:
                  throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                case 16:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.TargetEnemyCode = ProtocolParser.ReadString(stream);
                  continue;
                case 17:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.TargetAllyCode = ProtocolParser.ReadString(stream);
                  continue;
                case 18:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.SummonMonster = ProtocolParser.ReadString(stream);
                  continue;
                case 19:
                  if(key.WireType != Wire.Varint)
                    break;
                  instance.ItemType = (int)ProtocolParser.ReadUInt64(stream);
                  continue;
                case 20:
                  if(key.WireType != Wire.Varint)
                    break;
                  instance.StartTurnDate = (long)ProtocolParser.ReadUInt64(stream);
                  continue;
                default:
                  ProtocolParser.SkipKey(stream, key);
                  break;
              }
              continue;
          }
        }
        return instance;
      }

      /// <summary>
      /// Same loop as DeserializeLengthDelimited, but the caller supplies the byte count instead of
      /// reading a prefix from the stream.
      /// </summary>
      public static Turn DeserializeLength(Stream stream, int length, Turn instance)
      {
        if(instance.Effects == null)
          instance.Effects = new List<EffectResult>();
        if(instance.Skills == null)
          instance.Skills = new List<SkillResult>();
        if(instance.PassiveEffects == null)
          instance.PassiveEffects = new List<PassiveEffectResult>();
        // The limit is fixed from the position at entry, so the stream must already sit on the
        // first key byte; a length of 0 returns at once with only the lists initialised.
        long limit = stream.Position + length;
        while(true)
        {
          if(stream.Position == limit)
            break;
          if(stream.Position > limit)
            throw new ProtocolBufferException("Read past max limit");
          int keyByte = stream.ReadByte();
          if(keyByte == -1)
            throw new EndOfStreamException();
          switch (keyByte)
          {
            case 10:
              if(instance.Info == null)
                instance.Info = TurnInfo.DeserializeLengthDelimited(stream);
              else
                TurnInfo.DeserializeLengthDelimited(stream, instance.Info);
              continue;
            case 18:
              if(instance.Character == null)
                instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
              continue;
            case 26:
              if(instance.TargetEnemy == null)
                instance.TargetEnemy = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.TargetEnemy);
              continue;
            case 34:
              if(instance.TargetAlly == null)
                instance.TargetAlly = BattleProto.Character.DeserializeLengthDelimited(stream);
              else
                BattleProto.Character.DeserializeLengthDelimited(stream, instance.TargetAlly);
              continue;
            case 40:
              instance.ISkip = ProtocolParser.ReadBool(stream);
              continue;
            case 48:
              instance.IFullCoop = ProtocolParser.ReadBool(stream);
              continue;
            case 58:
              if(instance.UserSkill == null)
                instance.UserSkill = Skill.DeserializeLengthDelimited(stream);
              else
                Skill.DeserializeLengthDelimited(stream, instance.UserSkill);
              continue;
            case 64:
              instance.RouletteCycle = (int)ProtocolParser.ReadUInt64(stream);
              continue;
            case 74:
              instance.Effects.Add(EffectResult.DeserializeLengthDelimited(stream));
              continue;
            case 82:
              instance.Skills.Add(SkillResult.DeserializeLengthDelimited(stream));
              continue;
            case 98:
              instance.PassiveEffects.Add(PassiveEffectResult.DeserializeLengthDelimited(stream));
              continue;
            case 106:
              instance.OverStar = ProtocolParser.ReadString(stream);
              continue;
            case 114:
              if(instance.RouletteResult == null)
                instance.RouletteResult = Result.DeserializeLengthDelimited(stream);
              else
                Result.DeserializeLengthDelimited(stream, instance.RouletteResult);
              continue;
            case 122:
              instance.CharacterCode = ProtocolParser.ReadString(stream);
              continue;
            default:
              Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
              switch (key.Field)
              {
                case 0:
                  throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                case 16:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.TargetEnemyCode = ProtocolParser.ReadString(stream);
                  continue;
                case 17:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.TargetAllyCode = ProtocolParser.ReadString(stream);
                  continue;
                case 18:
                  if(key.WireType != Wire.LengthDelimited)
                    break;
                  instance.SummonMonster = ProtocolParser.ReadString(stream);
                  continue;
                case 19:
                  if(key.WireType != Wire.Varint)
                    break;
                  instance.ItemType = (int)ProtocolParser.ReadUInt64(stream);
                  continue;
                case 20:
                  if(key.WireType != Wire.Varint)
                    break;
                  instance.StartTurnDate = (long)ProtocolParser.ReadUInt64(stream);
                  continue;
                default:
                  ProtocolParser.SkipKey(stream, key);
                  break;
              }
              continue;
          }
        }
        return instance;
      }

      /// <summary>
      /// Writes fields in ascending field-number order. Null nested messages, lists and strings are
      /// omitted, while the two booleans and the three integer fields are always written, even at
      /// their default values.
      /// </summary>
      public static void Serialize(Stream stream, Turn instance)
      {
        // The scratch stream comes from a shared pool and is returned at the end; it is reused for
        // every nested field because each one clears it with SetLength(0) before writing.
        var msField = ProtocolParser.Stack.Pop();
        if (instance.Info != null)
        {
          stream.WriteByte(10);
          msField.SetLength(0);
          // A nested message is written to the scratch stream first because its length prefix must
          // come before the body, and the length is known only after writing.
          TurnInfo.Serialize(msField, instance.Info);
          uint Infokey = (uint)msField.Length;
          ProtocolParser.WriteUInt32(stream, Infokey);
          // GetBuffer exposes the whole backing array, which can be longer than the data, so only
          // the first Infokey bytes are copied.
          stream.Write(msField.GetBuffer(), 0, (int)Infokey);
        }

        if (instance.Character != null)
        {
          stream.WriteByte(18);
          msField.SetLength(0);
          BattleProto.Character.Serialize(msField, instance.Character);
          uint Characterkey = (uint)msField.Length;
          ProtocolParser.WriteUInt32(stream, Characterkey);
          stream.Write(msField.GetBuffer(), 0, (int)Characterkey);
        }

        if (instance.TargetEnemy != null)
        {
          stream.WriteByte(26);
          msField.SetLength(0);
          BattleProto.Character.Serialize(msField, instance.TargetEnemy);
          uint TargetEnemykey = (uint)msField.Length;
          ProtocolParser.WriteUInt32(stream, TargetEnemykey);
          stream.Write(msField.GetBuffer(), 0, (int)TargetEnemykey);
        }

        if (instance.TargetAlly != null)
        {
          stream.WriteByte(34);
          msField.SetLength(0);
          BattleProto.Character.Serialize(msField, instance.TargetAlly);
          uint TargetAllykey = (uint)msField.Length;
          ProtocolParser.WriteUInt32(stream, TargetAllykey);
          stream.Write(msField.GetBuffer(), 0, (int)TargetAllykey);
        }

        // The booleans go out unconditionally: false is written as key 40 followed by a zero byte
        // rather than being left out.
        stream.WriteByte(40);
        ProtocolParser.WriteBool(stream, instance.ISkip);
        stream.WriteByte(48);
        ProtocolParser.WriteBool(stream, instance.IFullCoop);
        if (instance.UserSkill != null)
        {
          stream.WriteByte(58);
          msField.SetLength(0);
          Skill.Serialize(msField, instance.UserSkill);
          uint UserSkillkey = (uint)msField.Length;
          ProtocolParser.WriteUInt32(stream, UserSkillkey);
          stream.Write(msField.GetBuffer(), 0, (int)UserSkillkey);
        }

        stream.WriteByte(64);
        // Casting an int to ulong sign-extends, so -1 becomes 0xFFFFFFFFFFFFFFFF and takes the
        // maximum of ten varint bytes.
        ProtocolParser.WriteUInt64(stream, (ulong)instance.RouletteCycle);
        // Each element gets its own key and length; an empty list writes nothing, which the reader
        // turns back into an empty list.
        if (instance.Effects != null)
        {
          foreach (var iEffects in instance.Effects)
          {
            stream.WriteByte(74);
            msField.SetLength(0);
            EffectResult.Serialize(msField, iEffects);
            uint Effectskey = (uint)msField.Length;
            ProtocolParser.WriteUInt32(stream, Effectskey);
            stream.Write(msField.GetBuffer(), 0, (int)Effectskey);
          }
        }

        if (instance.Skills != null)
        {
          foreach (var iSkills in instance.Skills)
          {
            stream.WriteByte(82);
            msField.SetLength(0);
            SkillResult.Serialize(msField, iSkills);
            uint Skillskey = (uint)msField.Length;
            ProtocolParser.WriteUInt32(stream, Skillskey);
            stream.Write(msField.GetBuffer(), 0, (int)Skillskey);
          }
        }

        if (instance.PassiveEffects != null)
        {
          foreach (var iPassiveEffects in instance.PassiveEffects)
          {
            stream.WriteByte(98);
            msField.SetLength(0);
            PassiveEffectResult.Serialize(msField, iPassiveEffects);
            uint PassiveEffectskey = (uint)msField.Length;
            ProtocolParser.WriteUInt32(stream, PassiveEffectskey);
            stream.Write(msField.GetBuffer(), 0, (int)PassiveEffectskey);
          }
        }

        if (instance.OverStar != null)
        {
          stream.WriteByte(106);
          // The string is converted to UTF-8 before writing, and the readers decode it with
          // ProtocolParser.ReadString.
          ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.OverStar));
        }

        if (instance.RouletteResult != null)
        {
          stream.WriteByte(114);
          msField.SetLength(0);
          Result.Serialize(msField, instance.RouletteResult);
          uint RouletteResultkey = (uint)msField.Length;
          ProtocolParser.WriteUInt32(stream, RouletteResultkey);
          stream.Write(msField.GetBuffer(), 0, (int)RouletteResultkey);
        }

        if (instance.CharacterCode != null)
        {
          stream.WriteByte(122);
          ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.CharacterCode));
        }

        if (instance.TargetEnemyCode != null)
        {
          // Field 16 needs the key value 130, which as a varint is the byte 0x82 followed by 0x01;
          // both bytes are written by hand.
          stream.WriteByte(130);
          stream.WriteByte(1);
          ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.TargetEnemyCode));
        }

        if (instance.TargetAllyCode != null)
        {
          stream.WriteByte(138);
          stream.WriteByte(1);
          ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.TargetAllyCode));
        }

        if (instance.SummonMonster != null)
        {
          stream.WriteByte(146);
          stream.WriteByte(1);
          ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.SummonMonster));
        }

        // Bytes 152 and 1 decode to 152, which is (19 << 3) | 0, the varint key for ItemType.
        stream.WriteByte(152);
        stream.WriteByte(1);
        ProtocolParser.WriteUInt64(stream, (ulong)instance.ItemType);
        stream.WriteByte(160);
        stream.WriteByte(1);
        ProtocolParser.WriteUInt64(stream, (ulong)instance.StartTurnDate);
        // Returning the scratch stream to the pool lets later Serialize calls reuse it.
        ProtocolParser.Stack.Push(msField);
      }

      /// <summary>
      /// ToArray copies only the written bytes, unlike GetBuffer, so the returned array is exactly
      /// the message.
      /// </summary>
      public static byte[] SerializeToBytes(Turn instance)
      {
        using (var ms = new MemoryStream())
        {
          Serialize(ms, instance);
          return ms.ToArray();
        }
      }

      /// <summary>
      /// The whole message is serialized to an array first because its length must be written
      /// before it; the output is what DeserializeLengthDelimited reads.
      /// </summary>
      public static void SerializeLengthDelimited(Stream stream, Turn instance)
      {
        byte[] buffer = Turn.SerializeToBytes(instance);
        ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
        stream.Write(buffer,0,buffer.Length);
      }
    }
  }
