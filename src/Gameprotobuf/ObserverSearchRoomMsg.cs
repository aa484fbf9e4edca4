/*
 * Reads and writes a protocol-buffer message with two fields: a required string UserId (field 1,
 * length-delimited, key byte 10) and a RoomType enum (field 2, varint, key byte 16). Each decoding
 * loop first sets RoomType to MULTI, so input without field 2 yields MULTI. It then switches on
 * the key byte, and cases that match continue the loop, leaving other keys to the general skip
 * path. The three loops differ only in where they stop: at end of stream, at a varint length
 * prefix, or at a length the caller supplies. Serialize writes both fields every time and rejects
 * a null UserId.
 */
namespace Gameprotobuf
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Text;
  using SilentOrbit.ProtocolBuffers;
  using Gameprotobuf;
  
  [global::System.Serializable]
  public class ObserverSearchRoomMsg
  {
    public ObserverSearchRoomMsg()
    {
    }
    
    public string UserId { get; set; }
    /// <summary>
    /// Sent on the wire as a varint of the enum's numeric value.
    /// </summary>
    public Gameprotobuf.RoomType RoomType { get; set; }

    public static ObserverSearchRoomMsg Deserialize(Stream stream)
    {
      ObserverSearchRoomMsg instance = new ObserverSearchRoomMsg();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static ObserverSearchRoomMsg DeserializeLengthDelimited(Stream stream)
    {
      ObserverSearchRoomMsg instance = new ObserverSearchRoomMsg();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static ObserverSearchRoomMsg DeserializeLength(Stream stream, int length)
    {
      ObserverSearchRoomMsg instance = new ObserverSearchRoomMsg();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static ObserverSearchRoomMsg Deserialize(byte[] buffer)
    {
      ObserverSearchRoomMsg instance = new ObserverSearchRoomMsg();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Overwrites RoomType with MULTI before reading, even on an instance the caller supplies,
    /// while UserId keeps its old value if field 1 is missing.
    /// </summary>
    public static ObserverSearchRoomMsg Deserialize(byte[] buffer, ObserverSearchRoomMsg instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    public static ObserverSearchRoomMsg Deserialize(Stream stream, ObserverSearchRoomMsg instance)
    {
      // The default must be set before the loop so that a later field 2 can replace it.
      instance.RoomType = Gameprotobuf.RoomType.MULTI;
      while (true)
      {
        int key = stream.ReadByte();
        if (key == -1)
          break;

        switch (key)
        {
          case 10:
            instance.UserId = ProtocolParser.ReadString(stream);
            // continue skips the unknown-field handling below. Falling out of the switch means the
            // key was neither 10 nor 16.
            continue;
          case 16:
            // The varint is cast straight to the enum, so a number with no named member is kept as
            // that raw number.
            instance.RoomType = (Gameprotobuf.RoomType) ProtocolParser.ReadUInt64(stream);
            continue;
        }

        Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
        uint field = keyStruct.Field;
        // Field 0 never occurs in valid protobuf input and marks a misaligned stream. Other fields
        // are skipped according to their wire type.
        if (field == 0U)
          throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, keyStruct);
      }
      return instance;
    }
    
    public static ObserverSearchRoomMsg DeserializeLengthDelimited(Stream stream, ObserverSearchRoomMsg instance)
    {
      instance.RoomType = Gameprotobuf.RoomType.MULTI;
      // Order matters here: the prefix is read before Position is sampled. For example, a one-byte
      // prefix of 20 read at offset 0 gives an end mark of 21.
      long num = (long) ProtocolParser.ReadUInt32(stream) + stream.Position;
      while (true)
      {
        if (stream.Position >= num)
        {
          // Finishing exactly at the end mark is success, and going past it throws.
          if (stream.Position == num)
            break;
          else
            throw new ProtocolBufferException("Read past max limit");
        }

        int key = stream.ReadByte();
        // In the bounded forms, reaching end of stream before the end mark is an error.
        if (key == -1)
          throw new EndOfStreamException();

        switch (key)
        {
          case 10:
            instance.UserId = ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.RoomType = (Gameprotobuf.RoomType) ProtocolParser.ReadUInt64(stream);
            continue;
        }

        Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
        uint field = keyStruct.Field;
        if (field == 0U)
          throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, keyStruct);
      }
      return instance;
    }
    
    public static ObserverSearchRoomMsg DeserializeLength(Stream stream, int length, ObserverSearchRoomMsg instance)
    {
      instance.RoomType = Gameprotobuf.RoomType.MULTI;
      // No prefix is read here; the caller's length sets the end mark directly.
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

        int key = stream.ReadByte();
        if (key == -1)
          throw new EndOfStreamException();

        switch (key)
        {
          case 10:
            instance.UserId = ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.RoomType = (Gameprotobuf.RoomType) ProtocolParser.ReadUInt64(stream);
            continue;
        }

        Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
        uint field = keyStruct.Field;
        if (field == 0U)
          throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
        ProtocolParser.SkipKey(stream, keyStruct);
      }
      return instance;
    }
    
    public static void Serialize(Stream stream, ObserverSearchRoomMsg instance)
    {
      MemoryStream memoryStream = ProtocolParser.Stack.Pop();
      // UserId is required, so this check runs before any byte is written.
      if (instance.UserId == null)
        throw new ArgumentNullException("UserId", "Required by proto specification.");
      stream.WriteByte((byte) 10);
      ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.UserId));
      stream.WriteByte((byte) 16);
      // RoomType is written even when it equals the MULTI default used on decode, so the output
      // always contains both fields.
      ProtocolParser.WriteUInt64(stream, (ulong) instance.RoomType);
      ProtocolParser.Stack.Push(memoryStream);
    }
    
    public static byte[] SerializeToBytes(ObserverSearchRoomMsg instance)
    {
      using (var ms = new MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }
    
    public static void SerializeLengthDelimited(Stream stream, ObserverSearchRoomMsg instance)
    {
      byte[] bytes = SerializeToBytes(instance);
      // Prefixes the payload with its byte count so that DeserializeLengthDelimited can read it.
      ProtocolParser.WriteUInt32(stream, (uint) bytes.Length);
      stream.Write(bytes, 0, bytes.Length);
    }
  }
  
}
