/*
 * Reads and writes a protocol-buffer message with a single boolean, AllowBot, stored as field 1
 * with the varint wire type, so its key byte is 8. Factory overloads create an instance and pass
 * it to one of three decoding loops. These read to end of stream, up to a varint length prefix, or
 * up to a length the caller gives. Unknown fields are skipped and field number 0 throws. Serialize
 * writes the field even when it is false, and SerializeLengthDelimited puts the encoded size in
 * front so the prefixed decoder can find where the message ends.
 */
namespace Gameprotobuf
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using SilentOrbit.ProtocolBuffers;
  
  [global::System.Serializable]
  public class ExistMatchEnemyGachiMsg
  {
    public ExistMatchEnemyGachiMsg()
    {
    }
    
    /// <summary>
    /// Is false after decoding into a new instance if the input has no field 1.
    /// </summary>
    public bool AllowBot { get; set; }

    public static ExistMatchEnemyGachiMsg Deserialize(Stream stream)
    {
      ExistMatchEnemyGachiMsg instance = new ExistMatchEnemyGachiMsg();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static ExistMatchEnemyGachiMsg DeserializeLengthDelimited(Stream stream)
    {
      ExistMatchEnemyGachiMsg instance = new ExistMatchEnemyGachiMsg();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static ExistMatchEnemyGachiMsg DeserializeLength(Stream stream, int length)
    {
      ExistMatchEnemyGachiMsg instance = new ExistMatchEnemyGachiMsg();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static ExistMatchEnemyGachiMsg Deserialize(byte[] buffer)
    {
      ExistMatchEnemyGachiMsg instance = new ExistMatchEnemyGachiMsg();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Decodes into an existing instance, so if field 1 is missing, AllowBot keeps its earlier
    /// value.
    /// </summary>
    public static ExistMatchEnemyGachiMsg Deserialize(byte[] buffer, ExistMatchEnemyGachiMsg instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    public static ExistMatchEnemyGachiMsg Deserialize(Stream stream, ExistMatchEnemyGachiMsg instance)
    {
      while (true)
      {
        int key = stream.ReadByte();
        // In this unbounded form, reaching end of stream ends the message normally.
        if (key == -1)
          break;

        // Only the exact key byte 8 maps to AllowBot. A repeated field 1 overwrites the earlier
        // value, so the last occurrence wins.
        if (key != 8)
        {
          Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
          uint field = keyStruct.Field;
          if (field == 0U)
            throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          else
            ProtocolParser.SkipKey(stream, keyStruct);
        }
        else
          instance.AllowBot = ProtocolParser.ReadBool(stream);
      }
      return instance;
    }
    
    public static ExistMatchEnemyGachiMsg DeserializeLengthDelimited(Stream stream, ExistMatchEnemyGachiMsg instance)
    {
      // The end mark is the offset after the varint prefix plus the prefix's value. For example, a
      // prefix of 2 read from offset 10 leaves Position at 11, so the end is 13.
      long num = (long) ProtocolParser.ReadUInt32(stream) + stream.Position;
      while (true)
      {
        if (stream.Position >= num)
        {
          // Hitting the end mark exactly ends decoding. Going past it means the last field ran
          // beyond the declared length, and the method throws.
          if (stream.Position == num)
            break;
          else
            throw new ProtocolBufferException("Read past max limit");
        }
        else
        {
          int key = stream.ReadByte();
          // Here, running out of data before the end mark throws, unlike in the unbounded loop.
          if (key == -1)
            throw new EndOfStreamException();
          else if (key != 8)
          {
            Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
            uint field = keyStruct.Field;
            if (field == 0U)
              throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            else
              ProtocolParser.SkipKey(stream, keyStruct);
          }
          else
            instance.AllowBot = ProtocolParser.ReadBool(stream);
        }
      }
      return instance;
    }
    
    public static ExistMatchEnemyGachiMsg DeserializeLength(Stream stream, int length, ExistMatchEnemyGachiMsg instance)
    {
      // The caller provides the length, so no prefix is read and the end mark is the current
      // offset plus that length.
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
          else if (key != 8)
          {
            Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
            uint field = keyStruct.Field;
            if (field == 0U)
              throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            else
              ProtocolParser.SkipKey(stream, keyStruct);
          }
          else
            instance.AllowBot = ProtocolParser.ReadBool(stream);
        }
      }
      return instance;
    }
    
    public static void Serialize(Stream stream, ExistMatchEnemyGachiMsg instance)
    {
      MemoryStream memoryStream = ProtocolParser.Stack.Pop();
      // There is no presence check, so false still goes out as the two bytes 8, 0, and true as 8,
      // 1.
      stream.WriteByte((byte) 8);
      ProtocolParser.WriteBool(stream, instance.AllowBot);
      ProtocolParser.Stack.Push(memoryStream);
    }
    
    public static byte[] SerializeToBytes(ExistMatchEnemyGachiMsg instance)
    {
      using (var ms = new MemoryStream())
      {
        Serialize(ms, instance);
        // Returns a copy of just the bytes that were written, which is two bytes for this message.
        return ms.ToArray();
      }
    }
    
    public static void SerializeLengthDelimited(Stream stream, ExistMatchEnemyGachiMsg instance)
    {
      byte[] bytes = SerializeToBytes(instance);
      // Writes the byte count as a varint ahead of the payload, which matches what
      // DeserializeLengthDelimited expects.
      ProtocolParser.WriteUInt32(stream, (uint) bytes.Length);
      stream.Write(bytes, 0, bytes.Length);
    }
  }
  
}
