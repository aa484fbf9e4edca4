/*
 * Converts a monster record to and from the Protocol Buffers wire format by hand, using the
 * SilentOrbit ProtocolParser helpers for varints, strings, keys and skipping. Three readers run
 * the same field loop and differ only in where the message ends. Deserialize stops at the end of
 * the stream. DeserializeLengthDelimited first reads a varint length prefix, DeserializeLength
 * takes the length from the caller, and both stop exactly at that end position. The factory
 * overloads create a fresh instance and pass it to these readers. Serialize writes the fields in
 * field-number order, SerializeToBytes collects that output into an array, and
 * SerializeLengthDelimited prefixes it with its length so DeserializeLengthDelimited can read it
 * back.
 */
#pragma warning disable CS1591, CS0612, NUnit1032, NUnit2005
#region Designer generated code

using System.Collections.Generic;
using System.IO;
using pb = global::SilentOrbit.ProtocolBuffers;
using ItemNum = global::CommonObj.ItemNum;
namespace BattleProto {
  #region Messages
  /// <summary>
  /// Each property maps to one protobuf field number. The wire key for a field is (field &lt;&lt;
  /// 3) | wire type, and the readers and Serialize below hard-code those keys as raw bytes.
  /// </summary>
  [global::System.Serializable]
  public class UserMonster {
    /// <summary>
    /// Every property starts at its default, so ActiveSkillList is null until a deserializer
    /// creates it.
    /// </summary>
    public UserMonster() {}

    /// <summary>
    /// 生成されたモンスターデータのid
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Field 2, a length-delimited string with key byte 18.
    /// </summary>
    public string MonsterId { get; set; }
    /// <summary>
    /// Field 3, a varint with key byte 24. It is always written, even when 0.
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// Field 4, repeated. Each element is written with its own key byte 34 and its own length
    /// prefix, and the readers append one element per occurrence.
    /// </summary>
    public List<ItemNum> ActiveSkillList { get; set; }

    /// <summary>
    /// PersonalityType and the eight Effort and Rebirth properties are fields 5 through 13, all
    /// varints. Their key bytes run from 40 to 104 in steps of 8.
    /// </summary>
    public int PersonalityType { get; set; }
    public long EffortHp { get; set; }
    public long EffortAtk { get; set; }
    public long EffortDef { get; set; }
    public long EffortSpeed { get; set; }
    public long RebirthHp { get; set; }
    public long RebirthAtk { get; set; }
    public long RebirthDef { get; set; }
    public long RebirthSpeed { get; set; }

    /// <summary>
    /// このモンスターが着ている装備id
    /// </summary>
    public string ItemId { get; set; }

    /// <summary>
    /// Field 15, key byte 120. This is the highest field number whose key still fits in one byte.
    /// </summary>
    public long Atk { get; set; }

    /// <summary>
    /// Field 16 is the first field that needs a two-byte key (128, 1). The readers therefore decode
    /// it through ReadKey, not through the raw-byte switch.
    /// </summary>
    public long Def { get; set; }

    /// <summary>
    /// Field 17, varint.
    /// </summary>
    public long Speed { get; set; }

    /// <summary>
    /// Field 18, varint. Do not confuse it with the raw key byte 18, which means MonsterId.
    /// </summary>
    public long Hp { get; set; }

    /// <summary>
    /// Field 19, varint.
    /// </summary>
    public long TotalMonsterValue { get; set; }


    /// <summary>
    /// Field 20, varint, key bytes 160, 1.
    /// </summary>
    public int OverLimitLevel { get; set; }
    /// <summary>
    /// Field 21, a length-delimited string, key bytes 170, 1.
    /// </summary>
    public string AttributeType { get; set; }
    // 転生した回数
    public int RebirthTime { get; set; }

    /// <summary>
    /// Field 23, a length-delimited string, key bytes 186, 1. It is written only when non-null.
    /// </summary>
    public string ItemId2 { get; set; }
    /// <summary>
    /// Field 24, varint. Do not confuse it with the raw key byte 24, which means Level.
    /// </summary>
    public int Awake { get; set; }
    /// <summary>
    /// Field 25, fixed32. It is stored as four raw bytes, not as a varint.
    /// </summary>
    public float ArenaLimitFactor { get; set; }

    /// <summary>
    /// Reads until the stream ends, so the message must be the last data in the stream. If more
    /// data follows, use the length-delimited or explicit-length forms.
    /// </summary>
    public static UserMonster Deserialize(Stream stream) {
      var instance = new UserMonster();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// Expects a varint length prefix like the one SerializeLengthDelimited writes.
    /// </summary>
    public static UserMonster DeserializeLengthDelimited(Stream stream) {
      var instance = new UserMonster();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// The length is counted from the stream's current Position, so the stream must support
    /// Position.
    /// </summary>
    public static UserMonster DeserializeLength(Stream stream, int length) {
      var instance = new UserMonster();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    /// <summary>
    /// The whole array is treated as one message.
    /// </summary>
    public static UserMonster Deserialize(byte[] buffer) {
      var instance = new UserMonster();
      using (var ms = new MemoryStream(buffer)) {
        Deserialize(ms, instance);
      }
      return instance;
    }

    /// <summary>
    /// Merges into a caller-supplied instance. Fields absent from the buffer keep their old values,
    /// and skills are appended to any existing list.
    /// </summary>
    public static UserMonster Deserialize(byte[] buffer, UserMonster instance) {
      using (var ms = new MemoryStream(buffer)) {
        Deserialize(ms, instance);
      }
      return instance;
    }

    /// <summary>
    /// Reads key/value pairs until ReadByte returns -1. A protobuf message has no terminator, so
    /// end of stream at a key boundary is the normal end here.
    /// </summary>
    public static UserMonster Deserialize(Stream stream, UserMonster instance) {
      // The reader is used only for field 25. BinaryReader reads a float as four little-endian
      // bytes, which matches protobuf fixed32.
      var reader = new BinaryReader(stream);
      // The repeated field appends, so the list must exist before the loop. An existing list is
      // not cleared, so reusing an instance accumulates skills.
      if (instance.ActiveSkillList == null) {
        instance.ActiveSkillList = new List<ItemNum>();
      }
      while (true) {
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          break;
        }
        // Fast path: each case is a complete one-byte key. For example, 34 = 4 << 3 | 2 means
        // field 4 length-delimited, and 120 = 15 << 3 | 0 means field 15 varint. Fields 1 to 15
        // with these exact wire types are handled without decoding a key.
        switch (keyByte) {
          case 10:
            instance.Id = pb.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.MonsterId = pb.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            // Serialize casts to ulong, so a negative int such as -1 goes out as
            // 0xFFFFFFFFFFFFFFFF in ten varint bytes. The (int) cast here truncates it back to -1.
            instance.Level = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            // Each occurrence of key 34 carries one length-prefixed ItemNum, which is appended in
            // stream order.
            instance.ActiveSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
            continue;
          case 40:
            instance.PersonalityType = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 48:
            instance.EffortHp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 56:
            instance.EffortAtk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 64:
            instance.EffortDef = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 72:
            instance.EffortSpeed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 80:
            instance.RebirthHp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.RebirthAtk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.RebirthDef = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.RebirthSpeed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 114:
            instance.ItemId = pb.ProtocolParser.ReadString(stream);
            continue;
          case 120:
            instance.Atk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
        }
        // A byte not matched above is decoded into a full key, passing in the byte already
        // consumed. This includes the first byte of any two-byte key. For example, bytes 128, 1
        // decode to 16 << 3 | 0, which is field 16 varint.
        pb.Key key = pb.ProtocolParser.ReadKey((byte)keyByte, stream);
        // This switch is on the field number, not the raw byte. So case 18 here is Hp, not the
        // MonsterId key byte, and case 24 is Awake, not Level.
        switch (key.Field) {
          case 0:
            // Field number 0 is never valid in protobuf. Reaching it usually means reading has
            // lost its place in the stream.
            throw new pb.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          case 16:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Def = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 17:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Speed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Hp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 19:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.TotalMonsterValue = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 20:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.OverLimitLevel = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 21:
            if (key.WireType != pb.Wire.LengthDelimited) {
              break;
            }
            instance.AttributeType = pb.ProtocolParser.ReadString(stream);
            continue;
          case 22:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.RebirthTime = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 23:
            if (key.WireType != pb.Wire.LengthDelimited) {
              break;
            }
            instance.ItemId2 = pb.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Awake = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 25:
            if (key.WireType != pb.Wire.Fixed32) {
              break;
            }
            // ReadSingle takes exactly the four bytes of the fixed32 value.
            instance.ArenaLimitFactor = reader.ReadSingle();
            continue;
          default:
            // Unknown field numbers are skipped according to their wire type, so messages that
            // carry fields this class lacks still parse.
            pb.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      return instance;
    }

    /// <summary>
    /// Same field loop as Deserialize(Stream, UserMonster), but bounded by a varint length prefix
    /// so that data after the message is left unread.
    /// </summary>
    public static UserMonster DeserializeLengthDelimited(Stream stream, UserMonster instance) {
      var reader = new BinaryReader(stream);
      if (instance.ActiveSkillList == null) {
        instance.ActiveSkillList = new List<ItemNum>();
      }
      // The prefix is read as a varint, and adding Position turns it into an absolute end offset.
      // Example: at Position 5 a one-byte prefix of 42 leaves Position at 6, so limit is 48.
      long limit = pb.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (true) {
        // Landing exactly on the limit is the normal end. Going past it means a value ran across
        // the declared boundary, which throws.
        if (stream.Position >= limit) {
          if (stream.Position == limit) {
            break;
          }
          throw new pb.ProtocolBufferException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          // Running out of data before the limit means the message was truncated. The whole-stream
          // reader, by contrast, treats end of stream as a normal end.
          throw new EndOfStreamException();
        }
        // The dispatch here matches the other two readers, so any field change must be made in all
        // three.
        switch (keyByte) {
          case 10:
            instance.Id = pb.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.MonsterId = pb.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.Level = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            instance.ActiveSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
            continue;
          case 40:
            instance.PersonalityType = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 48:
            instance.EffortHp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 56:
            instance.EffortAtk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 64:
            instance.EffortDef = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 72:
            instance.EffortSpeed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 80:
            instance.RebirthHp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.RebirthAtk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.RebirthDef = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.RebirthSpeed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 114:
            instance.ItemId = pb.ProtocolParser.ReadString(stream);
            continue;
          case 120:
            instance.Atk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
        }
        pb.Key key = pb.ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field) {
          case 0:
            throw new pb.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          case 16:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Def = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 17:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Speed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Hp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 19:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.TotalMonsterValue = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 20:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.OverLimitLevel = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 21:
            if (key.WireType != pb.Wire.LengthDelimited) {
              break;
            }
            instance.AttributeType = pb.ProtocolParser.ReadString(stream);
            continue;
          case 22:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.RebirthTime = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 23:
            if (key.WireType != pb.Wire.LengthDelimited) {
              break;
            }
            instance.ItemId2 = pb.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Awake = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 25:
            if (key.WireType != pb.Wire.Fixed32) {
              break;
            }
            instance.ArenaLimitFactor = reader.ReadSingle();
            continue;
          default:
            pb.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      return instance;
    }

    /// <summary>
    /// Like DeserializeLengthDelimited but reads no prefix. Example: at Position 100 with length
    /// 20, reading stops at Position 120.
    /// </summary>
    public static UserMonster DeserializeLength(Stream stream, int length, UserMonster instance) {
      var reader = new BinaryReader(stream);
      if (instance.ActiveSkillList == null) {
        instance.ActiveSkillList = new List<ItemNum>();
      }
      long limit = stream.Position + length;
      while (true) {
        if (stream.Position >= limit) {
          if (stream.Position == limit) {
            break;
          }
          throw new pb.ProtocolBufferException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        if (keyByte == -1) {
          throw new EndOfStreamException();
        }
        switch (keyByte) {
          case 10:
            instance.Id = pb.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.MonsterId = pb.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.Level = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            instance.ActiveSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
            continue;
          case 40:
            instance.PersonalityType = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 48:
            instance.EffortHp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 56:
            instance.EffortAtk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 64:
            instance.EffortDef = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 72:
            instance.EffortSpeed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 80:
            instance.RebirthHp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.RebirthAtk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 96:
            instance.RebirthDef = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.RebirthSpeed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 114:
            instance.ItemId = pb.ProtocolParser.ReadString(stream);
            continue;
          case 120:
            instance.Atk = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
        }
        pb.Key key = pb.ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field) {
          case 0:
            throw new pb.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          case 16:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Def = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 17:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Speed = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Hp = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 19:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.TotalMonsterValue = (long)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 20:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.OverLimitLevel = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 21:
            if (key.WireType != pb.Wire.LengthDelimited) {
              break;
            }
            instance.AttributeType = pb.ProtocolParser.ReadString(stream);
            continue;
          case 22:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.RebirthTime = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 23:
            if (key.WireType != pb.Wire.LengthDelimited) {
              break;
            }
            instance.ItemId2 = pb.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            if (key.WireType != pb.Wire.Varint) {
              break;
            }
            instance.Awake = (int)pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 25:
            if (key.WireType != pb.Wire.Fixed32) {
              break;
            }
            instance.ArenaLimitFactor = reader.ReadSingle();
            continue;
          default:
            pb.ProtocolParser.SkipKey(stream, key);
            break;
        }
      }
      return instance;
    }

    /// <summary>
    /// Writes numeric fields every time, even when zero. Strings and the skill list are written
    /// only when non-null, so a null string reads back as null and an empty string reads back as
    /// empty.
    /// </summary>
    public static void Serialize(Stream stream, UserMonster instance) {
      var writer = new BinaryWriter(stream);
      // msField is borrowed from a shared pool of MemoryStreams. It serves as scratch space for
      // nested ItemNum messages and goes back to the pool at the end.
      MemoryStream msField = pb.ProtocolParser.Stack.Pop();
      if (instance.Id != null) {
        // Key 10 marks field 1 as length-delimited, so the UTF-8 bytes of Id follow their length.
        stream.WriteByte(10);
        pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Id));
      }
      if (instance.MonsterId != null) {
        stream.WriteByte(18);
        pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.MonsterId));
      }
      // Level = 0 still produces the two bytes 24, 0.
      stream.WriteByte(24);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.Level);
      if (instance.ActiveSkillList != null) {
        foreach (var skill in instance.ActiveSkillList) {
          stream.WriteByte(34);
          // Clearing the scratch stream means each skill is measured on its own, without bytes
          // left over from the previous one.
          msField.SetLength(0);
          ItemNum.Serialize(msField, skill);
          // A nested message's length must come before its bytes. So the skill is serialized to
          // scratch first, measured, and then copied out.
          uint fieldLength = (uint)msField.Length;
          pb.ProtocolParser.WriteUInt32(stream, fieldLength);
          // GetBuffer returns the underlying array, which can be longer than the data, so only
          // fieldLength bytes are copied.
          stream.Write(msField.GetBuffer(), 0, (int)fieldLength);
        }
      }
      stream.WriteByte(40);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.PersonalityType);
      stream.WriteByte(48);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffortHp);
      stream.WriteByte(56);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffortAtk);
      stream.WriteByte(64);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffortDef);
      stream.WriteByte(72);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffortSpeed);
      stream.WriteByte(80);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthHp);
      stream.WriteByte(88);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthAtk);
      stream.WriteByte(96);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthDef);
      stream.WriteByte(104);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthSpeed);
      if (instance.ItemId != null) {
        stream.WriteByte(114);
        pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.ItemId));
      }
      stream.WriteByte(120);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.Atk);
      // 16 << 3 = 128 does not fit in seven bits. Its varint is 128 (low bits 0 plus the
      // continuation bit) followed by 1.
      stream.WriteByte(128);
      stream.WriteByte(1);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.Def);
      stream.WriteByte(136);
      stream.WriteByte(1);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.Speed);
      stream.WriteByte(144);
      stream.WriteByte(1);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.Hp);
      stream.WriteByte(152);
      stream.WriteByte(1);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalMonsterValue);
      stream.WriteByte(160);
      stream.WriteByte(1);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.OverLimitLevel);
      if (instance.AttributeType != null) {
        // 21 << 3 | 2 = 170, which marks field 21 as length-delimited.
        stream.WriteByte(170);
        stream.WriteByte(1);
        pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.AttributeType));
      }
      stream.WriteByte(176);
      stream.WriteByte(1);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthTime);
      if (instance.ItemId2 != null) {
        stream.WriteByte(186);
        stream.WriteByte(1);
        pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.ItemId2));
      }
      stream.WriteByte(192);
      stream.WriteByte(1);
      pb.ProtocolParser.WriteUInt64(stream, (ulong)instance.Awake);
      // 25 << 3 | 5 = 205, which is fixed32. writer.Write(float) then emits four little-endian
      // bytes that ReadSingle reads back.
      stream.WriteByte(205);
      stream.WriteByte(1);
      writer.Write(instance.ArenaLimitFactor);
      // Returns the scratch stream to the pool, which must come after msField's last use.
      pb.ProtocolParser.Stack.Push(msField);
    }

    /// <summary>
    /// ToArray copies only the bytes written, not the stream's whole internal buffer.
    /// </summary>
    public static byte[] SerializeToBytes(UserMonster instance) {
      using (var ms = new MemoryStream()) {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// The body is built first because its length must come before it. Example: a 300-byte body
    /// gets the prefix bytes 0xAC, 0x02 (300 &amp; 0x7F = 0x2C plus the continuation bit, then 300
    /// &gt;&gt; 7 = 2).
    /// </summary>
    public static void SerializeLengthDelimited(Stream stream, UserMonster instance) {
      byte[] data = SerializeToBytes(instance);
      pb.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }
  }
  #endregion
}

#pragma warning restore CS1591, CS0612, NUnit1032, NUnit2005
#endregion
