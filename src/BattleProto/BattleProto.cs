/*
 * Defines two battle messages, a monster record and a team record, and converts each to and from
 * the protocol buffer wire format through the SilentOrbit ProtocolParser helpers. Serialize writes
 * every field as a key byte followed by a varint or a length-prefixed value. SerializeToBytes runs
 * Serialize into a MemoryStream, and SerializeLengthDelimited adds a varint length before those
 * bytes. The three reading loops read the same fields and differ only in where they stop: at end
 * of stream, at a varint length prefix read first, or at a length the caller passes. Nested
 * elements, ItemNum for monsters and RouletteItemResult for teams, are always read and written
 * with their own length prefix. Serialize borrows a scratch MemoryStream from ProtocolParser.Stack
 * and pushes it back when it ends.
 */
#pragma warning disable 1591, 0612, 0618, 3021

using scg = global::System.Collections.Generic;
using ItemNum = global::CommonObj.ItemNum;
namespace BattleProto {

  #region Messages
  /// <summary>
  /// One monster in a battle, carried as a protocol buffer message with fields 1 to 17. Field 1 is
  /// UserMonsterId and field 17 is TotalDie, as the key bytes in the readers and Serialize show.
  /// </summary>
  [System.Serializable]
  public class MonsterObj
  {
    public string UserMonsterId { get; set; }
    public string MasterMonsterId { get; set; }
    public int Level { get; set; }
    public int AttributeType { get; set; }
    public string Position { get; set; }
    public string MonsterName { get; set; }
    public int RarityType { get; set; }
    public string OwnerId { get; set; }
    /// <summary>
    /// Repeated field 9. Each element is written as its own length-delimited ItemNum, so a list of
    /// three gives three separate key-74 entries on the wire.
    /// </summary>
    public scg::List<ItemNum> CountUsedSkillList { get; set; }
    public int Overlimit { get; set; }
    public int RebirthTime { get; set; }
    public string ItemId { get; set; }
    public int EffortHp { get; set; }
    public int EffortDef { get; set; }
    public int EffortSpd { get; set; }
    public int EffortAtk { get; set; }
    public int TotalDie { get; set; }
    /// <summary>
    /// Reads fields until the stream ends, so the stream must hold this one message and nothing
    /// after it.
    /// </summary>
    public static MonsterObj Deserialize(System.IO.Stream stream)
    {
      var instance = new MonsterObj();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// Expects a varint byte count before the message body, which is the layout
    /// SerializeLengthDelimited writes.
    /// </summary>
    public static MonsterObj DeserializeLengthDelimited(System.IO.Stream stream)
    {
      var instance = new MonsterObj();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// Reads exactly length bytes from the current position, for a caller that has already read the
    /// size itself.
    /// </summary>
    public static MonsterObj DeserializeLength(System.IO.Stream stream, int length)
    {
      var instance = new MonsterObj();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static MonsterObj Deserialize(byte[] buffer)
    {
      var instance = new MonsterObj();
      using(var ms = new System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Reads into an existing instance, so the rules of the stream overload apply: scalars are
    /// overwritten and list entries are appended.
    /// </summary>
    public static MonsterObj Deserialize(byte[] buffer, MonsterObj instance)
    {
      using(var ms = new System.IO.MemoryStream(buffer))
        return Deserialize(ms, instance);
    }

    /// <summary>
    /// Core reader with no length limit. Returns the same instance it was given after filling it
    /// in.
    /// </summary>
    public static MonsterObj Deserialize(System.IO.Stream stream, MonsterObj instance)
    {
                // Creates the list only when it is null, so a list the caller supplies keeps its
                // entries and new ones are added after them.
                if(instance.CountUsedSkillList == null)
          instance.CountUsedSkillList = new global::System.Collections.Generic.List<ItemNum>();
      while (true)
      {
        // Most keys fit in one byte, (field << 3) | wire type, so that byte is matched directly.
        // Longer keys go through the default branch.
        int keyByte = stream.ReadByte();
        // End of stream is the normal end of the message here. The length-bounded readers treat it
        // as an error instead.
        if (keyByte == -1)
          break;
        switch (keyByte)
        {
          // 10 is field 1 with wire type 2, length-delimited. ReadString reads a varint byte count
          // and then that many bytes as text.
          case 10:
            instance.UserMonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.MasterMonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            // 24 is field 3 with wire type 0, varint. The 64-bit value is cast to int and keeps
            // its low 32 bits, so -1, written as ten varint bytes, reads back as -1.
            instance.Level = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.AttributeType = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 42:
            instance.Position = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 50:
            instance.MonsterName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 56:
            instance.RarityType = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 66:
            instance.OwnerId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          // 74 is field 9 with wire type 2. Each occurrence adds one more element, and the element
          // reads its own length prefix.
          case 74:
            instance.CountUsedSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
            continue;
          case 80:
            instance.Overlimit = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.RebirthTime = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 98:
            instance.ItemId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 104:
            instance.EffortHp = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.EffortDef = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.EffortSpd = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          // Any key byte not listed above ends up here. This covers fields whose key needs two
          // bytes and listed field numbers that arrive with another wire type. For example, field
          // 1 sent as a varint has key byte 8 and is skipped.
          default:
          {
            // ReadKey takes the first key byte already read and reads any further varint key bytes
            // to get the field number and wire type.
            var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              // A field number of 0 never appears in a valid message, so reading it means the
              // stream is out of step with the message layout.
              case 0:
                throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
              // Field 16 has the key value 16 << 3 = 128, which takes two varint bytes (128, 1).
              // For that reason it cannot be one of the single-byte cases above.
              case 16:
              {
                if(key.WireType != SilentOrbit.ProtocolBuffers.Wire.Varint)
                  break;
                instance.EffortAtk = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              }
              // Field 17 has the key value 136, written as the two bytes 136, 1 by Serialize.
              case 17:
              {
                if(key.WireType != SilentOrbit.ProtocolBuffers.Wire.Varint)
                  break;
                instance.TotalDie = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              }
              // Unknown field numbers have their value skipped according to the wire type, so
              // newer senders with extra fields can still be read.
              default:
                SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                break;
            }
            break;
          }
        }
      }
      return instance;
    }

    /// <summary>
    /// Reads a varint length and then the message body, stopping exactly at that boundary. For each
    /// field it uses the same key handling as the unbounded reader.
    /// </summary>
    public static MonsterObj DeserializeLengthDelimited(System.IO.Stream stream, MonsterObj instance)
    {
                if(instance.CountUsedSkillList == null)
          instance.CountUsedSkillList = new global::System.Collections.Generic.List<ItemNum>();
      // Example: a prefix byte of 5 read at position 0 leaves Position at 1, so limit becomes 6
      // and reading stops after six bytes in all. Position must be readable on this stream.
      long limit = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (true)
      {
        // Reaching the limit ends the message. Going beyond it means a field value ran over the
        // stated length, and the code throws rather than return a partly read message.
        if(stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          
          throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        }
        
        // Inside a length-bounded message the stream should not end before the limit, so a -1 here
        // is treated as truncated input.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.UserMonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.MasterMonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.Level = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.AttributeType = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 42:
            instance.Position = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 50:
            instance.MonsterName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 56:
            instance.RarityType = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 66:
            instance.OwnerId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 74:
            instance.CountUsedSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
            continue;
          case 80:
            instance.Overlimit = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.RebirthTime = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 98:
            instance.ItemId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 104:
            instance.EffortHp = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.EffortDef = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.EffortSpd = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
          {
            var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
              case 16:
              {
                if(key.WireType != SilentOrbit.ProtocolBuffers.Wire.Varint)
                  break;
                instance.EffortAtk = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              }
              case 17:
              {
                if(key.WireType != SilentOrbit.ProtocolBuffers.Wire.Varint)
                  break;
                instance.TotalDie = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              }
              default:
                SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                break;
            }
            break;
          }
        }
      }
      return instance;
    }

    /// <summary>
    /// Same as the length-prefixed reader, except the caller gives the byte count, so no prefix is
    /// read.
    /// </summary>
    public static MonsterObj DeserializeLength(System.IO.Stream stream, int length, MonsterObj instance)
    {
                if(instance.CountUsedSkillList == null)
          instance.CountUsedSkillList = new global::System.Collections.Generic.List<ItemNum>();
      // The limit is absolute within the stream. With Position 20 and length 7, reading stops at
      // 27.
      long limit = stream.Position + length;
      while (true)
      {
        if(stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          
          throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        }
        
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.UserMonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.MasterMonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.Level = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.AttributeType = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 42:
            instance.Position = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 50:
            instance.MonsterName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 56:
            instance.RarityType = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 66:
            instance.OwnerId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 74:
            instance.CountUsedSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
            continue;
          case 80:
            instance.Overlimit = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 88:
            instance.RebirthTime = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 98:
            instance.ItemId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 104:
            instance.EffortHp = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.EffortDef = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.EffortSpd = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
          {
            var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
              case 16:
              {
                if(key.WireType != SilentOrbit.ProtocolBuffers.Wire.Varint)
                  break;
                instance.EffortAtk = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              }
              case 17:
              {
                if(key.WireType != SilentOrbit.ProtocolBuffers.Wire.Varint)
                  break;
                instance.TotalDie = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                continue;
              }
              default:
                SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                break;
            }
            break;
          }
        }
      }
      return instance;
    }

    /// <summary>
    /// Writes fields in ascending field order. Null strings are left out entirely, while every int
    /// is always written, even when it is zero.
    /// </summary>
    public static void Serialize(System.IO.Stream stream, MonsterObj instance)
    {
      // Scratch buffer used to measure each nested element before its length is written. It is
      // returned to the shared stack at the end of the method.
      var msbuffer = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
      if(instance.UserMonsterId != null)
      {
        stream.WriteByte(10);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.UserMonsterId));
      }
      if(instance.MasterMonsterId != null)
      {
        stream.WriteByte(18);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.MasterMonsterId));
      }
      // Ints are written as their ulong cast, so a negative value sign-extends and takes ten
      // varint bytes.
      stream.WriteByte(24);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.Level));
      stream.WriteByte(32);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.AttributeType));
      if(instance.Position != null)
      {
        stream.WriteByte(42);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Position));
      }
      if(instance.MonsterName != null)
      {
        stream.WriteByte(50);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.MonsterName));
      }
      stream.WriteByte(56);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.RarityType));
      if(instance.OwnerId != null)
      {
        stream.WriteByte(66);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.OwnerId));
      }
      // A null list writes nothing, and the readers then give back an empty list rather than null.
      if(instance.CountUsedSkillList != null)
        foreach(var j in instance.CountUsedSkillList)
        {
          stream.WriteByte(74);
          // The buffer is cleared before each element so that its length covers only the current
          // element.
          msbuffer.SetLength(0);
          ItemNum.Serialize(msbuffer, j);
          // The element has to be serialized first because the wire format puts its byte length
          // before its bytes.
          uint msize = (uint) msbuffer.Length;
          SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msize);
          // GetBuffer returns the whole underlying array, which can be larger than the data, so
          // only the first msize bytes are copied.
          stream.Write(msbuffer.GetBuffer(), 0, (int)msize);
        }
      stream.WriteByte(80);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.Overlimit));
      stream.WriteByte(88);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.RebirthTime));
      if(instance.ItemId != null)
      {
        stream.WriteByte(98);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.ItemId));
      }
      stream.WriteByte(104);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.EffortHp));
      stream.WriteByte(112);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.EffortDef));
      stream.WriteByte(120);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.EffortSpd));
      // Fields 16 and 17 need two-byte keys. 16 << 3 = 128 is the varint bytes 128, 1, and 17 << 3
      // = 136 is the bytes 136, 1, which the reader's default branch decodes with ReadKey.
      stream.WriteByte(128);
      stream.WriteByte(1);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.EffortAtk));
      stream.WriteByte(136);
      stream.WriteByte(1);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.TotalDie));
      // Gives the borrowed buffer back so the next Serialize call can reuse it.
      SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msbuffer);
    }

    /// <summary>
    /// Serializes into a fresh MemoryStream and returns a copy of exactly the bytes written.
    /// </summary>
    public static byte[] SerializeToBytes(MonsterObj instance)
    {
      using(var ms = new System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Builds the whole byte array first so that its length is known for the varint prefix.
    /// DeserializeLengthDelimited reads back this exact layout.
    /// </summary>
    public static void SerializeLengthDelimited(System.IO.Stream stream, MonsterObj instance)
    {
      var data = SerializeToBytes(instance);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint) data.Length);
      stream.Write(data, 0, data.Length);
    }
  }

  /// <summary>
  /// Battle state for one team: fever gauge values, co-op flags, roulette results and turn flags,
  /// carried as protocol buffer fields 1 to 8.
  /// </summary>
  [System.Serializable]
  public class Team
  {
    public int TeamEnum { get; set; }
    public int FeverGauge { get; set; }
    public int FeverGaugeMax { get; set; }
    /// <summary>
    /// Repeated bool, field 4, written unpacked: each entry gets its own key byte 32 and a one-byte
    /// value.
    /// </summary>
    public scg::List<bool> CoopFilled { get; set; }
    public bool IsFever { get; set; }
    public bool IsCoop { get; set; }
    /// <summary>
    /// Repeated field 7. Each result is written as its own length-delimited message under key byte
    /// 58.
    /// </summary>
    public scg::List<RouletteItemResult> RouletteItems { get; set; }
    public bool IsFirstTurn { get; set; }
    /// <summary>
    /// Reads until end of stream, so the stream must contain only this message.
    /// </summary>
    public static Team Deserialize(System.IO.Stream stream)
    {
      var instance = new Team();
      Deserialize(stream, instance);
      return instance;
    }

    public static Team DeserializeLengthDelimited(System.IO.Stream stream)
    {
      var instance = new Team();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static Team DeserializeLength(System.IO.Stream stream, int length)
    {
      var instance = new Team();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static Team Deserialize(byte[] buffer)
    {
      var instance = new Team();
      using(var ms = new System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static Team Deserialize(byte[] buffer, Team instance)
    {
      using(var ms = new System.IO.MemoryStream(buffer))
        return Deserialize(ms, instance);
    }

    /// <summary>
    /// Unbounded reader. Like the MonsterObj reader, it overwrites scalars and appends to lists on
    /// the instance it is given.
    /// </summary>
    public static Team Deserialize(System.IO.Stream stream, Team instance)
    {
                // Both lists are created only when null, so reading into an existing Team adds to
                // any entries it already holds.
                if(instance.CoopFilled == null)
          instance.CoopFilled = new global::System.Collections.Generic.List<bool>();
                        if(instance.RouletteItems == null)
          instance.RouletteItems = new global::System.Collections.Generic.List<RouletteItemResult>();
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        switch (keyByte)
        {
          // 8 is field 1, varint. Every Team field number fits in a one-byte key, and 64 for field
          // 8 is the largest.
          case 8:
            instance.TeamEnum = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.FeverGauge = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.FeverGaugeMax = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            // Each key-32 entry appends one bool in arrival order. A packed encoding of the same
            // field would arrive as key byte 34 and be skipped by the default branch.
            instance.CoopFilled.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream));
            continue;
          case 40:
            instance.IsFever = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 48:
            instance.IsCoop = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 58:
            instance.RouletteItems.Add(RouletteItemResult.DeserializeLengthDelimited(stream));
            continue;
          case 64:
            instance.IsFirstTurn = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          default:
          {
            // Team has no fields that need a two-byte key, so every other key is checked for field
            // 0 and then skipped.
            var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            }
            // Skips a value of any field this type does not list, including listed fields sent
            // with another wire type.
            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
          }
        }
      }
      return instance;
    }

    /// <summary>
    /// Length-prefixed variant. The varint length is read first and added to the current Position
    /// to give the stopping point.
    /// </summary>
    public static Team DeserializeLengthDelimited(System.IO.Stream stream, Team instance)
    {
                if(instance.CoopFilled == null)
          instance.CoopFilled = new global::System.Collections.Generic.List<bool>();
                        if(instance.RouletteItems == null)
          instance.RouletteItems = new global::System.Collections.Generic.List<RouletteItemResult>();
      // The prefix is read as a uint32 and widened to long before Position is added, so the sum
      // does not overflow.
      long limit = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (true)
      {
        if(stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          
          throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        }
        
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.TeamEnum = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.FeverGauge = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.FeverGaugeMax = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.CoopFilled.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream));
            continue;
          case 40:
            instance.IsFever = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 48:
            instance.IsCoop = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 58:
            instance.RouletteItems.Add(RouletteItemResult.DeserializeLengthDelimited(stream));
            continue;
          case 64:
            instance.IsFirstTurn = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          default:
          {
            var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            }
            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
          }
        }
      }
      return instance;
    }

    /// <summary>
    /// Reads exactly length bytes, for a caller that has already read the message size.
    /// </summary>
    public static Team DeserializeLength(System.IO.Stream stream, int length, Team instance)
    {
                if(instance.CoopFilled == null)
          instance.CoopFilled = new global::System.Collections.Generic.List<bool>();
                        if(instance.RouletteItems == null)
          instance.RouletteItems = new global::System.Collections.Generic.List<RouletteItemResult>();
      long limit = stream.Position + length;
      while (true)
      {
        if(stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          
          throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        }
        
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.TeamEnum = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.FeverGauge = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.FeverGaugeMax = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.CoopFilled.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream));
            continue;
          case 40:
            instance.IsFever = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 48:
            instance.IsCoop = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 58:
            instance.RouletteItems.Add(RouletteItemResult.DeserializeLengthDelimited(stream));
            continue;
          case 64:
            instance.IsFirstTurn = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          default:
          {
            var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            }
            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            break;
          }
        }
      }
      return instance;
    }

    /// <summary>
    /// Writes all fields in field order. The scalars and bools are always written, even when they
    /// are 0 or false. The lists are skipped only when they are null.
    /// </summary>
    public static void Serialize(System.IO.Stream stream, Team instance)
    {
      // Borrowed scratch buffer used to measure each RouletteItemResult before its length prefix
      // is written.
      var msbuffer = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
      stream.WriteByte(8);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.TeamEnum));
      stream.WriteByte(16);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.FeverGauge));
      stream.WriteByte(24);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, ((ulong) instance.FeverGaugeMax));
      // Writes one key and one bool per entry, so a list of [true, false] gives the bytes 32, 1,
      // 32, 0.
      if(instance.CoopFilled != null)
        foreach(var j in instance.CoopFilled)
        {
          stream.WriteByte(32);
          SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, j);
        }
      stream.WriteByte(40);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsFever);
      stream.WriteByte(48);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsCoop);
      // Each element is serialized into the scratch buffer first, because its byte length has to
      // come before its content on the wire.
      if(instance.RouletteItems != null)
        foreach(var j in instance.RouletteItems)
        {
          stream.WriteByte(58);
          // Clears the leftovers of the previous element so that msize counts this element only.
          msbuffer.SetLength(0);
          RouletteItemResult.Serialize(msbuffer, j);
          uint msize = (uint) msbuffer.Length;
          SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, msize);
          stream.Write(msbuffer.GetBuffer(), 0, (int)msize);
        }
      stream.WriteByte(64);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsFirstTurn);
      // Returns the scratch buffer to the shared stack for reuse by later Serialize calls.
      SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msbuffer);
    }

    public static byte[] SerializeToBytes(Team instance)
    {
      using(var ms = new System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Writes the varint byte count and then the body, which is the layout
    /// DeserializeLengthDelimited expects.
    /// </summary>
    public static void SerializeLengthDelimited(System.IO.Stream stream, Team instance)
    {
      var data = SerializeToBytes(instance);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint) data.Length);
      stream.Write(data, 0, data.Length);
    }
  }

  #endregion
}

#pragma warning restore 1591, 0612, 0618, 3021
