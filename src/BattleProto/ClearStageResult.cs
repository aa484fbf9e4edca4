/*
 * Maps a stage-clear result message to and from the protocol buffer wire format using the
 * SilentOrbit ProtocolParser helpers. Each field is tagged by a key made of the field number
 * shifted left three bits plus a wire type, so fields 1 to 15 fit in one key byte and fields 16 to
 * 19 need two. The three reading loops share one layout: a fast switch on the raw key byte, then a
 * general switch on the decoded key for two-byte keys and anything unexpected. The deserializers
 * merge into an instance and append to its lists, while Serialize borrows a scratch stream from
 * ProtocolParser.Stack to size nested messages before writing them.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace BattleProto
{
  /// <summary>
  /// Holds one decoded message. The properties are plain auto-properties, so the static methods
  /// below do all reading and writing, and the lists stay null until a deserializer or caller fills
  /// them.
  /// </summary>
  [global::System.Serializable]
  public class ClearStageResult
  {
    /// <summary>Default constructor</summary>
    public ClearStageResult() {}

    /// <summary>
    /// Field 1 is a repeated string with key byte 10 (1&lt;&lt;3 | 2, length-delimited). Each
    /// occurrence in the input appends one entry.
    /// </summary>
    public List<string> UserList { get; set; }
    /// <summary>
    /// Fields 2 to 4 are varints with key bytes 16, 24 and 32. Serialize writes them even when they
    /// are zero.
    /// </summary>
    public int GainUserExp { get; set; }
    public int ObtainGold { get; set; }
    public int GainWaveExp { get; set; }
    /// <summary>
    /// Field 5 is a single nested Reward under key byte 42. If it occurs more than once, later
    /// occurrences merge into the same object instead of replacing it.
    /// </summary>
    public Reward BonusReward { get; set; }
    /// <summary>
    /// Field 6 is a repeated nested Reward under key byte 50. Unlike BonusReward, each occurrence
    /// becomes a new list entry.
    /// </summary>
    public List<Reward> MultiReward { get; set; }
    public Reward PerfectReward { get; set; }
    public List<Reward> DropRewardList { get; set; }
    /// <summary>
    /// Field 9 is a nested MonsterValue under key byte 74, merged the same way as BonusReward.
    /// </summary>
    public MonsterValue EffortValue { get; set; }
    public List<string> MonsterList { get; set; }
    /// <summary>
    /// Field 11 uses key byte 88 and is read and written as a varint boolean.
    /// </summary>
    public bool IsMulti { get; set; }
    public int PassiveBonusGold { get; set; }
    public int PassiveBonusUserExp { get; set; }
    public int PassiveBonusWaveExp { get; set; }
    /// <summary>
    /// Field 15 is the highest number with a one-byte key: 15&lt;&lt;3 | 0 = 120.
    /// </summary>
    public int CampaignBonusGold { get; set; }
    /// <summary>
    /// Fields 16 and 17 need two-byte keys. For example, 16&lt;&lt;3 = 128 is written as the varint
    /// bytes 128, 1, so the fast switch never sees it and the decoded-key switch handles it.
    /// </summary>
    public int CampaignBonusUserExp { get; set; }
    public int CampaignBonusWaveExp { get; set; }
    /// <summary>
    /// Fields 18 and 19 are strings with keys 146,1 and 154,1 (18&lt;&lt;3 | 2 = 146, 19&lt;&lt;3 |
    /// 2 = 154). They stay null unless present in the input and are omitted on output when null.
    /// </summary>
    public string UserAreaInfo { get; set; }
    public string UserStageInfo { get; set; }

    /// <summary>
    /// Reads a fresh instance from the current position to the end of the stream, so the stream
    /// must hold exactly one message with nothing after it.
    /// </summary>
    public static ClearStageResult Deserialize(Stream stream)
    {
      var instance = new ClearStageResult();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// Reads a varint length prefix first and stops after that many bytes, so several messages can
    /// follow each other in one stream.
    /// </summary>
    public static ClearStageResult DeserializeLengthDelimited(Stream stream)
    {
      var instance = new ClearStageResult();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// Works like DeserializeLengthDelimited, but the caller supplies the byte count instead of a
    /// prefix read from the stream.
    /// </summary>
    public static ClearStageResult DeserializeLength(Stream stream, int length)
    {
      var instance = new ClearStageResult();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    /// <summary>
    /// Wraps the array in a MemoryStream and reads it whole. An empty array yields an instance with
    /// empty lists and every other property at its default.
    /// </summary>
    public static ClearStageResult Deserialize(byte[] buffer)
    {
      var instance = new ClearStageResult();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Merges the array into an existing instance rather than a new one. List entries already
    /// present are kept and new ones are appended.
    /// </summary>
    public static ClearStageResult Deserialize(byte[] buffer, ClearStageResult instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Makes sure the four list properties exist so the cases below can append without null checks.
    /// Lists that already hold entries are not cleared.
    /// </summary>
    public static ClearStageResult Deserialize(Stream stream, ClearStageResult instance)
    {
      if (instance.UserList == null)
        instance.UserList = new List<string>();

      if (instance.MultiReward == null)
        instance.MultiReward = new List<Reward>();

      if (instance.DropRewardList == null)
        instance.DropRewardList = new List<Reward>();

      if (instance.MonsterList == null)
        instance.MonsterList = new List<string>();

      // End of stream is the only normal exit here; unlike the length-bounded readers, reading -1
      // is not an error.
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        // This is the fast path: a single-byte key for fields 1 to 15 with the expected wire type
        // is matched directly, without calling ReadKey.
        switch (keyByte)
        {
          case 10:
          instance.UserList.Add(ProtocolParser.ReadString(stream));
          continue;
          case 16:
          // The varint is read as 64 bits and cast to int unchecked. For example, -1 written by
          // Serialize as (ulong)-1, a varint of all one bits, casts back to -1 here, while values
          // above the int range wrap.
          instance.GainUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 24:
          instance.ObtainGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 32:
          instance.GainWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          // A second occurrence of this field merges into the existing Reward rather than
          // allocating a new one.
          case 42:
          if (instance.BonusReward == null)
            instance.BonusReward = Reward.DeserializeLengthDelimited(stream);
          else
            Reward.DeserializeLengthDelimited(stream, instance.BonusReward);
          continue;
          case 50:
          instance.MultiReward.Add(Reward.DeserializeLengthDelimited(stream));
          continue;
          case 58:
          if (instance.PerfectReward == null)
            instance.PerfectReward = Reward.DeserializeLengthDelimited(stream);
          else
            Reward.DeserializeLengthDelimited(stream, instance.PerfectReward);
          continue;
          case 66:
          instance.DropRewardList.Add(Reward.DeserializeLengthDelimited(stream));
          continue;
          case 74:
          if (instance.EffortValue == null)
            instance.EffortValue = MonsterValue.DeserializeLengthDelimited(stream);
          else
            MonsterValue.DeserializeLengthDelimited(stream, instance.EffortValue);
          continue;
          case 82:
          instance.MonsterList.Add(ProtocolParser.ReadString(stream));
          continue;
          case 88:
          instance.IsMulti = ProtocolParser.ReadBool(stream);
          continue;
          case 96:
          instance.PassiveBonusGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 104:
          instance.PassiveBonusUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 112:
          instance.PassiveBonusWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 120:
          instance.CampaignBonusGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
        }
        // Reached for two-byte keys, or for a fast-path field that arrives with an unexpected wire
        // type. ReadKey uses the byte already read as the first byte of the key varint.
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          // Field number 0 is never valid in protobuf, so it signals a corrupt or misaligned
          // stream.
          case 0:
          throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          case 16:
          if (key.WireType != Wire.Varint)
            break;
          instance.CampaignBonusUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 17:
          if (key.WireType != Wire.Varint)
            break;
          instance.CampaignBonusWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 18:
          if (key.WireType != Wire.LengthDelimited)
            break;
          instance.UserAreaInfo = ProtocolParser.ReadString(stream);
          continue;
          case 19:
          if (key.WireType != Wire.LengthDelimited)
            break;
          instance.UserStageInfo = ProtocolParser.ReadString(stream);
          continue;
          // Unknown field numbers are skipped using their wire type so later fields still parse.
          // This includes fields 1 to 15 whose wire type did not match the fast switch.
          default:
          ProtocolParser.SkipKey(stream, key);
          break;
        }
      }
      return instance;
    }

    /// <summary>
    /// Handles fields the same way as Deserialize(Stream, ClearStageResult), but the read is
    /// bounded by a varint length prefix. The bound uses stream.Position, so the stream must
    /// support reading its position.
    /// </summary>
    public static ClearStageResult DeserializeLengthDelimited(Stream stream, ClearStageResult instance)
    {
      if (instance.UserList == null)
        instance.UserList = new List<string>();

      if (instance.MultiReward == null)
        instance.MultiReward = new List<Reward>();

      if (instance.DropRewardList == null)
        instance.DropRewardList = new List<Reward>();

      if (instance.MonsterList == null)
        instance.MonsterList = new List<string>();

      // The prefix counts only the bytes after itself, so adding the position reached after
      // reading it gives the absolute end offset. For example, a prefix of 20 read at offset 100
      // leaves Position at 101 and sets the limit to 121.
      long limit = ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (true)
      {
        // Landing exactly on the limit ends the message. Passing it means a field ran across the
        // boundary, which is reported as an error rather than silently accepted.
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          else
            throw new ProtocolBufferException("Read past max limit");
        }
        // Inside a bounded message, running out of bytes before the limit is an error, unlike in
        // the unbounded reader.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new EndOfStreamException();
        switch (keyByte)
        {
          case 10:
          instance.UserList.Add(ProtocolParser.ReadString(stream));
          continue;
          case 16:
          instance.GainUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 24:
          instance.ObtainGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 32:
          instance.GainWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 42:
          if (instance.BonusReward == null)
            instance.BonusReward = Reward.DeserializeLengthDelimited(stream);
          else
            Reward.DeserializeLengthDelimited(stream, instance.BonusReward);
          continue;
          case 50:
          instance.MultiReward.Add(Reward.DeserializeLengthDelimited(stream));
          continue;
          case 58:
          if (instance.PerfectReward == null)
            instance.PerfectReward = Reward.DeserializeLengthDelimited(stream);
          else
            Reward.DeserializeLengthDelimited(stream, instance.PerfectReward);
          continue;
          case 66:
          instance.DropRewardList.Add(Reward.DeserializeLengthDelimited(stream));
          continue;
          case 74:
          if (instance.EffortValue == null)
            instance.EffortValue = MonsterValue.DeserializeLengthDelimited(stream);
          else
            MonsterValue.DeserializeLengthDelimited(stream, instance.EffortValue);
          continue;
          case 82:
          instance.MonsterList.Add(ProtocolParser.ReadString(stream));
          continue;
          case 88:
          instance.IsMulti = ProtocolParser.ReadBool(stream);
          continue;
          case 96:
          instance.PassiveBonusGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 104:
          instance.PassiveBonusUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 112:
          instance.PassiveBonusWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 120:
          instance.CampaignBonusGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
        }
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          case 0:
          throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          case 16:
          if (key.WireType != Wire.Varint)
            break;
          instance.CampaignBonusUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 17:
          if (key.WireType != Wire.Varint)
            break;
          instance.CampaignBonusWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 18:
          if (key.WireType != Wire.LengthDelimited)
            break;
          instance.UserAreaInfo = ProtocolParser.ReadString(stream);
          continue;
          case 19:
          if (key.WireType != Wire.LengthDelimited)
            break;
          instance.UserStageInfo = ProtocolParser.ReadString(stream);
          continue;
          default:
          ProtocolParser.SkipKey(stream, key);
          break;
        }
      }
      return instance;
    }

    /// <summary>
    /// Performs a bounded read like DeserializeLengthDelimited, but takes the length from the
    /// argument and consumes no prefix.
    /// </summary>
    public static ClearStageResult DeserializeLength(Stream stream, int length, ClearStageResult instance)
    {
      if (instance.UserList == null)
        instance.UserList = new List<string>();

      if (instance.MultiReward == null)
        instance.MultiReward = new List<Reward>();

      if (instance.DropRewardList == null)
        instance.DropRewardList = new List<Reward>();

      if (instance.MonsterList == null)
        instance.MonsterList = new List<string>();

      // The limit is counted from the current position, so the caller must pass the length of the
      // message body starting exactly here.
      long limit = stream.Position + length;
      while (true)
      {
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          else
            throw new ProtocolBufferException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new EndOfStreamException();
        switch (keyByte)
        {
          case 10:
          instance.UserList.Add(ProtocolParser.ReadString(stream));
          continue;
          case 16:
          instance.GainUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 24:
          instance.ObtainGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 32:
          instance.GainWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 42:
          if (instance.BonusReward == null)
            instance.BonusReward = Reward.DeserializeLengthDelimited(stream);
          else
            Reward.DeserializeLengthDelimited(stream, instance.BonusReward);
          continue;
          case 50:
          instance.MultiReward.Add(Reward.DeserializeLengthDelimited(stream));
          continue;
          case 58:
          if (instance.PerfectReward == null)
            instance.PerfectReward = Reward.DeserializeLengthDelimited(stream);
          else
            Reward.DeserializeLengthDelimited(stream, instance.PerfectReward);
          continue;
          case 66:
          instance.DropRewardList.Add(Reward.DeserializeLengthDelimited(stream));
          continue;
          case 74:
          if (instance.EffortValue == null)
            instance.EffortValue = MonsterValue.DeserializeLengthDelimited(stream);
          else
            MonsterValue.DeserializeLengthDelimited(stream, instance.EffortValue);
          continue;
          case 82:
          instance.MonsterList.Add(ProtocolParser.ReadString(stream));
          continue;
          case 88:
          instance.IsMulti = ProtocolParser.ReadBool(stream);
          continue;
          case 96:
          instance.PassiveBonusGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 104:
          instance.PassiveBonusUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 112:
          instance.PassiveBonusWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 120:
          instance.CampaignBonusGold = (int)ProtocolParser.ReadUInt64(stream);
          continue;
        }
        var key = ProtocolParser.ReadKey((byte)keyByte, stream);
        switch (key.Field)
        {
          case 0:
          throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          case 16:
          if (key.WireType != Wire.Varint)
            break;
          instance.CampaignBonusUserExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 17:
          if (key.WireType != Wire.Varint)
            break;
          instance.CampaignBonusWaveExp = (int)ProtocolParser.ReadUInt64(stream);
          continue;
          case 18:
          if (key.WireType != Wire.LengthDelimited)
            break;
          instance.UserAreaInfo = ProtocolParser.ReadString(stream);
          continue;
          case 19:
          if (key.WireType != Wire.LengthDelimited)
            break;
          instance.UserStageInfo = ProtocolParser.ReadString(stream);
          continue;
          default:
          ProtocolParser.SkipKey(stream, key);
          break;
        }
      }
      return instance;
    }

    /// <summary>
    /// Writes fields in ascending field-number order. Varint and boolean fields are always written,
    /// even at zero, while nested messages, strings and lists are written only when non-null.
    /// </summary>
    public static void Serialize(Stream stream, ClearStageResult instance)
    {
      // Takes a scratch MemoryStream from the shared pool. Nested messages are serialized into it
      // first because their length prefix must be written before their bytes.
      var msField = ProtocolParser.Stack.Pop();

      if (instance.UserList != null)
      {
        foreach (var element in instance.UserList)
        {
          stream.WriteByte(10);
          // Strings are written as a varint byte-length prefix followed by their UTF-8 bytes. A
          // null element makes Encoding.UTF8.GetBytes throw.
          ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(element));
        }
      }

      stream.WriteByte(16);
      // Negative ints are cast to ulong with sign extension, so they take the maximum varint
      // length on the wire and round-trip through the int cast in the readers.
      ProtocolParser.WriteUInt64(stream, (ulong)instance.GainUserExp);
      stream.WriteByte(24);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.ObtainGold);
      stream.WriteByte(32);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.GainWaveExp);
      if (instance.BonusReward != null)
      {
        stream.WriteByte(42);
        // Resets the scratch stream so bytes from an earlier nested field are not counted or
        // written again.
        msField.SetLength(0);
        Reward.Serialize(msField, instance.BonusReward);
        ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
        // GetBuffer returns the whole backing array, which can be longer than the data, so only
        // msField.Length bytes are copied.
        stream.Write(msField.GetBuffer(), 0, (int)msField.Length);
      }

      if (instance.MultiReward != null)
      {
        foreach (var element in instance.MultiReward)
        {
          stream.WriteByte(50);
          msField.SetLength(0);
          Reward.Serialize(msField, element);
          ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
          stream.Write(msField.GetBuffer(), 0, (int)msField.Length);
        }
      }

      if (instance.PerfectReward != null)
      {
        stream.WriteByte(58);
        msField.SetLength(0);
        Reward.Serialize(msField, instance.PerfectReward);
        ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
        stream.Write(msField.GetBuffer(), 0, (int)msField.Length);
      }

      if (instance.DropRewardList != null)
      {
        foreach (var element in instance.DropRewardList)
        {
          stream.WriteByte(66);
          msField.SetLength(0);
          Reward.Serialize(msField, element);
          ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
          stream.Write(msField.GetBuffer(), 0, (int)msField.Length);
        }
      }

      if (instance.EffortValue != null)
      {
        stream.WriteByte(74);
        msField.SetLength(0);
        MonsterValue.Serialize(msField, instance.EffortValue);
        ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
        stream.Write(msField.GetBuffer(), 0, (int)msField.Length);
      }

      if (instance.MonsterList != null)
      {
        foreach (var element in instance.MonsterList)
        {
          stream.WriteByte(82);
          ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(element));
        }
      }

      stream.WriteByte(88);
      ProtocolParser.WriteBool(stream, instance.IsMulti);
      stream.WriteByte(96);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.PassiveBonusGold);
      stream.WriteByte(104);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.PassiveBonusUserExp);
      stream.WriteByte(112);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.PassiveBonusWaveExp);
      stream.WriteByte(120);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.CampaignBonusGold);
      // A field-16 varint needs the two-byte key 128, 1. Writing only 128 would leave the
      // continuation bit set and corrupt the key.
      stream.WriteByte(128);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.CampaignBonusUserExp);
      stream.WriteByte(136);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.CampaignBonusWaveExp);
      if (instance.UserAreaInfo != null)
      {
        stream.WriteByte(146);
        stream.WriteByte(1);
        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.UserAreaInfo));
      }

      if (instance.UserStageInfo != null)
      {
        stream.WriteByte(154);
        stream.WriteByte(1);
        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.UserStageInfo));
      }

      // Returns the scratch stream to the pool for the next Serialize call.
      ProtocolParser.Stack.Push(msField);
    }

    /// <summary>
    /// Serializes into a new MemoryStream and returns a copy of exactly the bytes written, with no
    /// length prefix.
    /// </summary>
    public static byte[] SerializeToBytes(ClearStageResult instance)
    {
      using (var ms = new MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Prefixes the message with its byte length as a varint, the layout DeserializeLengthDelimited
    /// reads. The message is fully buffered first because its length must be known before writing.
    /// </summary>
    public static void SerializeLengthDelimited(Stream stream, ClearStageResult instance)
    {
      var data = SerializeToBytes(instance);
      ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }
  }
}
