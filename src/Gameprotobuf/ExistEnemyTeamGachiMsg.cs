/*
 * Reads and writes a protocol-buffer message that holds one required string, RoomIdJoin. It is
 * stored as field 2 with the length-delimited wire type, so its key byte is 18. The static
 * overloads lead into three decoding loops: one reads to end of stream, one first reads a varint
 * length prefix, and one takes the length from the caller. Unknown fields are skipped, field
 * number 0 throws, and if field 2 appears more than once the last value wins.
 * SerializeLengthDelimited prefixes Serialize's output with its byte count so that
 * DeserializeLengthDelimited can read it back.
 */
namespace Gameprotobuf
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Text;
  using SilentOrbit.ProtocolBuffers;
  
  [global::System.Serializable]
  public class ExistEnemyTeamGachiMsg
  {
    public ExistEnemyTeamGachiMsg()
    {
    }
    
    /// <summary>
    /// Stays null after decoding if the input has no field 2, and Serialize then throws, so a
    /// decoded message does not always encode again.
    /// </summary>
    public string RoomIdJoin { get; set; }

    public static ExistEnemyTeamGachiMsg Deserialize(Stream stream)
    {
      ExistEnemyTeamGachiMsg instance = new ExistEnemyTeamGachiMsg();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static ExistEnemyTeamGachiMsg DeserializeLengthDelimited(Stream stream)
    {
      ExistEnemyTeamGachiMsg instance = new ExistEnemyTeamGachiMsg();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static ExistEnemyTeamGachiMsg DeserializeLength(Stream stream, int length)
    {
      ExistEnemyTeamGachiMsg instance = new ExistEnemyTeamGachiMsg();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static ExistEnemyTeamGachiMsg Deserialize(byte[] buffer)
    {
      ExistEnemyTeamGachiMsg instance = new ExistEnemyTeamGachiMsg();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Fills an instance the caller supplies, and fields missing from the buffer keep whatever
    /// value the instance already had.
    /// </summary>
    public static ExistEnemyTeamGachiMsg Deserialize(byte[] buffer, ExistEnemyTeamGachiMsg instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    public static ExistEnemyTeamGachiMsg Deserialize(Stream stream, ExistEnemyTeamGachiMsg instance)
    {
      while (true)
      {
        // Each key is first matched as a single byte. Any other byte goes to ReadKey as the start
        // of a varint key, so larger field numbers still parse.
        int key = stream.ReadByte();
        if (key == -1)
          break;

        if (key != 18)
        {
          Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
          uint field = keyStruct.Field;
          // Field 0 never occurs in valid protobuf input, so it marks a corrupt or misaligned
          // stream. Any other unknown field is skipped according to its wire type.
          if (field == 0U)
            throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          else
            ProtocolParser.SkipKey(stream, keyStruct);
        }
        else
          instance.RoomIdJoin = ProtocolParser.ReadString(stream);
      }
      return instance;
    }
    
    public static ExistEnemyTeamGachiMsg DeserializeLengthDelimited(Stream stream, ExistEnemyTeamGachiMsg instance)
    {
      // The prefix is read before Position is sampled, so the end mark is the offset after the
      // prefix plus the length. For example, a prefix byte 5 read at offset 0 leaves Position at
      // 1, giving an end of 6. The stream must support Position.
      long num = (long) ProtocolParser.ReadUInt32(stream) + stream.Position;
      while (true)
      {
        if (stream.Position >= num)
        {
          // Landing exactly on the end mark finishes the message. Going past it means a field ran
          // beyond the declared length, and the method throws.
          if (stream.Position == num)
            break;
          else
            throw new ProtocolBufferException("Read past max limit");
        }
        else
        {
          int key = stream.ReadByte();
          // Unlike the unbounded overload, reaching end of stream before the end mark is an error
          // here.
          if (key == -1)
            throw new EndOfStreamException();
          else if (key != 18)
          {
            Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
            uint field = keyStruct.Field;
            if (field == 0U)
              throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            else
              ProtocolParser.SkipKey(stream, keyStruct);
          }
          else
            instance.RoomIdJoin = ProtocolParser.ReadString(stream);
        }
      }
      return instance;
    }
    
    public static ExistEnemyTeamGachiMsg DeserializeLength(Stream stream, int length, ExistEnemyTeamGachiMsg instance)
    {
      // Works like the bounded length-delimited loop, but the caller supplies the byte count and
      // no prefix is read.
      long num = stream.Position + (long) length;
      while (true)
      {
        if (stream.Position >= num)
        {
          if (stream.Position == num)
            break;
          else
            throw new ProtocolBufferException("Read past max limit");
        }
        else
        {
          int key = stream.ReadByte();
          if (key == -1)
            throw new EndOfStreamException();
          else if (key != 18)
          {
            Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
            uint field = keyStruct.Field;
            if (field == 0U)
              throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            else
              ProtocolParser.SkipKey(stream, keyStruct);
          }
          else
            instance.RoomIdJoin = ProtocolParser.ReadString(stream);
        }
      }
      return instance;
    }
    
    public static void Serialize(Stream stream, ExistEnemyTeamGachiMsg instance)
    {
      MemoryStream memoryStream = ProtocolParser.Stack.Pop();
      // The field is required, so a null value throws before anything is written to the stream.
      if (instance.RoomIdJoin == null)
        throw new ArgumentNullException("RoomIdJoin", "Required by proto specification.");
      stream.WriteByte((byte) 18);
      // Writes a varint byte count followed by the UTF-8 bytes, so "ab" becomes 18, 2, 97, 98.
      ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.RoomIdJoin));
      ProtocolParser.Stack.Push(memoryStream);
    }
    
    public static byte[] SerializeToBytes(ExistEnemyTeamGachiMsg instance)
    {
      using (var ms = new MemoryStream())
      {
        Serialize(ms, instance);
        // ToArray copies only the bytes that were written, so the array length equals the encoded
        // size.
        return ms.ToArray();
      }
    }
    
    public static void SerializeLengthDelimited(Stream stream, ExistEnemyTeamGachiMsg instance)
    {
      byte[] bytes = SerializeToBytes(instance);
      // The varint length goes first so that DeserializeLengthDelimited knows where the message
      // ends.
      ProtocolParser.WriteUInt32(stream, (uint) bytes.Length);
      stream.Write(bytes, 0, bytes.Length);
    }
  }
  
}
