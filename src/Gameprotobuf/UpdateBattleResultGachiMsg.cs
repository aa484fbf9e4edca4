/*
 * Converts a seven-field message, including a repeated list of GachiResultData entries, to and
 * from protocol buffer bytes with SilentOrbit's ProtocolParser. The Deserialize overloads share
 * three loops: until end of stream, up to a varint length prefix, or up to a length the caller
 * gives. Each nested entry is read through GachiResultData.DeserializeLengthDelimited. Serialize
 * writes the fields in number order. It encodes each list entry into a MemoryStream borrowed from
 * ProtocolParser.Stack to learn its length before writing it. SerializeLengthDelimited wraps the
 * whole result in a length prefix for DeserializeLengthDelimited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace Gameprotobuf
{
  [Serializable]
  public class UpdateBattleResultGachiMsg
  {
    public UpdateBattleResultGachiMsg()
    {
    }

    public string SeasonId { get; set; }

    public string WinType { get; set; }

    /// <summary>
    /// Field 3, repeated: each entry is its own length-prefixed record on the wire. The
    /// deserializers create the list when it is null but never clear it.
    /// </summary>
    public List<GachiResultData> Result { get; set; }

    public bool IsOverTime { get; set; }

    public bool IsBotBattle { get; set; }

    public bool IsOfflineSeason { get; set; }

    public int TotalTurn { get; set; }

    public static UpdateBattleResultGachiMsg Deserialize(Stream stream)
    {
      var instance = new UpdateBattleResultGachiMsg();
      Deserialize(stream, instance);
      return instance;
    }

    public static UpdateBattleResultGachiMsg DeserializeLengthDelimited(Stream stream)
    {
      UpdateBattleResultGachiMsg instance = new UpdateBattleResultGachiMsg();
      UpdateBattleResultGachiMsg.DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static UpdateBattleResultGachiMsg DeserializeLength(Stream stream, int length)
    {
      UpdateBattleResultGachiMsg instance = new UpdateBattleResultGachiMsg();
      UpdateBattleResultGachiMsg.DeserializeLength(stream, length, instance);
      return instance;
    }

    public static UpdateBattleResultGachiMsg Deserialize(byte[] buffer)
    {
      UpdateBattleResultGachiMsg instance = new UpdateBattleResultGachiMsg();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Reuses instance, so entries already in Result stay, and the decoded ones are appended after
    /// them.
    /// </summary>
    public static UpdateBattleResultGachiMsg Deserialize(byte[] buffer, UpdateBattleResultGachiMsg instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static UpdateBattleResultGachiMsg Deserialize(Stream stream, UpdateBattleResultGachiMsg instance)
    {
      // Guarantees a non-null Result, which stays empty when the input carries no field 3.
      if (instance.Result == null)
        instance.Result = new List<GachiResultData>();
      while(true)
      {
        // Keys 10, 18 and 26 are fields 1 to 3 with wire type 2 (length-prefixed); 32, 40, 48 and
        // 56 are fields 4 to 7 with wire type 0 (varint). End of stream here ends the message.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        switch (keyByte)
        {
          case 10:
            instance.SeasonId = ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.WinType = ProtocolParser.ReadString(stream);
            continue;
          case 26:
            // Each field-3 occurrence adds one entry, so the list keeps the order in which entries
            // appear in the stream.
            instance.Result.Add(GachiResultData.DeserializeLengthDelimited(stream));
            continue;
          case 32:
            instance.IsOverTime = ProtocolParser.ReadBool(stream);
            continue;
          case 40:
            instance.IsBotBattle = ProtocolParser.ReadBool(stream);
            continue;
          case 48:
            instance.IsOfflineSeason = ProtocolParser.ReadBool(stream);
            continue;
          case 56:
            // The 64-bit varint is truncated to int, so a negative TotalTurn written sign-extended
            // reads back unchanged.
            instance.TotalTurn = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            // Multi-byte keys and unexpected wire types land here. Field 0 is rejected as corrupt
            // data, and any other field is skipped.
            Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field)
            {
              case 0:
                throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
              default:
                ProtocolParser.SkipKey(stream, key);
                continue;
            }
        }
      }
      return instance;
    }

    public static UpdateBattleResultGachiMsg DeserializeLengthDelimited(Stream stream, UpdateBattleResultGachiMsg instance)
    {
      if (instance.Result == null)
        instance.Result = new List<GachiResultData>();
      // limit is the position after the prefix plus the body length the prefix states; the
      // stream's Position must be readable.
      long limit = (long) ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while(true)
      {
        if (stream.Position < limit)
        {
          int keyByte = stream.ReadByte();
          // Running out of data before limit means the message was cut short, so this throws
          // instead of stopping.
          if (keyByte == -1)
            throw new EndOfStreamException();
          switch (keyByte)
          {
            case 10:
              instance.SeasonId = ProtocolParser.ReadString(stream);
              continue;
            case 18:
              instance.WinType = ProtocolParser.ReadString(stream);
              continue;
            case 26:
              instance.Result.Add(GachiResultData.DeserializeLengthDelimited(stream));
              continue;
            case 32:
              instance.IsOverTime = ProtocolParser.ReadBool(stream);
              continue;
            case 40:
              instance.IsBotBattle = ProtocolParser.ReadBool(stream);
              continue;
            case 48:
              instance.IsOfflineSeason = ProtocolParser.ReadBool(stream);
              continue;
            case 56:
              instance.TotalTurn = (int)ProtocolParser.ReadUInt64(stream);
              continue;
            default:
              Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
              switch (key.Field)
              {
                case 0:
                  throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                default:
                  ProtocolParser.SkipKey(stream, key);
                  continue;
              }
          }
        }
        else
        {
          // An overshoot leaves Position beyond limit and is rejected, for example a nested entry
          // whose own length reached past this message's end.
          if (stream.Position != limit)
            throw new ProtocolBufferException("Read past max limit");
          break;
        }
      }
      return instance;
    }

    public static UpdateBattleResultGachiMsg DeserializeLength(Stream stream, int length, UpdateBattleResultGachiMsg instance)
    {
      if (instance.Result == null)
        instance.Result = new List<GachiResultData>();
      // length is counted from the current position; no prefix is read from the stream.
      long limit = stream.Position + length;
      while(true)
      {
        if (stream.Position < limit)
        {
          int keyByte = stream.ReadByte();
          if (keyByte == -1)
            throw new EndOfStreamException();
          switch (keyByte)
          {
            case 10:
              instance.SeasonId = ProtocolParser.ReadString(stream);
              continue;
            case 18:
              instance.WinType = ProtocolParser.ReadString(stream);
              continue;
            case 26:
              instance.Result.Add(GachiResultData.DeserializeLengthDelimited(stream));
              continue;
            case 32:
              instance.IsOverTime = ProtocolParser.ReadBool(stream);
              continue;
            case 40:
              instance.IsBotBattle = ProtocolParser.ReadBool(stream);
              continue;
            case 48:
              instance.IsOfflineSeason = ProtocolParser.ReadBool(stream);
              continue;
            case 56:
              instance.TotalTurn = (int)ProtocolParser.ReadUInt64(stream);
              continue;
            default:
              Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
              switch (key.Field)
              {
                case 0:
                  throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                default:
                  ProtocolParser.SkipKey(stream, key);
                  continue;
              }
          }
        }
        else
        {
          if (stream.Position != limit)
            throw new ProtocolBufferException("Read past max limit");
          break;
        }
      }
      return instance;
    }

    public static void Serialize(Stream stream, UpdateBattleResultGachiMsg instance)
    {
      // Scratch buffer for list entries, taken from ProtocolParser's pool and pushed back at the
      // end of the method.
      MemoryStream memoryStream = ProtocolParser.Stack.Pop();
      // SeasonId and WinType are required and throw when null. If only WinType is null, SeasonId's
      // bytes are already written by then.
      if (instance.SeasonId == null)
        throw new ArgumentNullException("SeasonId", "Required by proto specification.");
      stream.WriteByte((byte) 10);
      ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.SeasonId));
      if (instance.WinType == null)
        throw new ArgumentNullException("WinType", "Required by proto specification.");
      stream.WriteByte((byte) 18);
      ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.WinType));
      // A null or empty Result writes nothing for field 3, and both read back as an empty list.
      if (instance.Result != null)
      {
        foreach (GachiResultData example in instance.Result)
        {
          stream.WriteByte((byte) 26);
          // Reset before each entry so the scratch stream holds only the current entry's bytes.
          memoryStream.SetLength(0L);
          GachiResultData.Serialize(memoryStream, example);
          // The entry's byte count becomes its length prefix: a 12-byte entry is written as key
          // 26, prefix 12, then those 12 bytes.
          uint num = (uint) memoryStream.Length;
          ProtocolParser.WriteUInt32(stream, num);
          // GetBuffer exposes the backing array, which can be longer than the data, so only num
          // bytes are copied.
          stream.Write(memoryStream.GetBuffer(), 0, (int) num);
        }
      }
      // The bools and TotalTurn are always written, even when false or zero.
      stream.WriteByte((byte) 32);
      ProtocolParser.WriteBool(stream, instance.IsOverTime);
      stream.WriteByte((byte) 40);
      ProtocolParser.WriteBool(stream, instance.IsBotBattle);
      stream.WriteByte((byte) 48);
      ProtocolParser.WriteBool(stream, instance.IsOfflineSeason);
      stream.WriteByte((byte) 56);
      ProtocolParser.WriteUInt64(stream, (ulong) instance.TotalTurn);
      ProtocolParser.Stack.Push(memoryStream);
    }

    public static byte[] SerializeToBytes(UpdateBattleResultGachiMsg instance)
    {
      using (var ms = new MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    public static void SerializeLengthDelimited(Stream stream, UpdateBattleResultGachiMsg instance)
    {
      // The whole message is buffered first because its length prefix has to come before it.
      byte[] data = UpdateBattleResultGachiMsg.SerializeToBytes(instance);
      ProtocolParser.WriteUInt32(stream, (uint) data.Length);
      stream.Write(data, 0, data.Length);
    }

  }

}
