/*
 * Reads and writes a protocol-buffer message holding a repeated list of ShownRoom entries. Each
 * entry is stored as field 1 with the length-delimited wire type, key byte 10. Every decoding loop
 * first makes sure Rooms is not null. It then appends one room for each field-1 occurrence by
 * calling ShownRoom.DeserializeLengthDelimited, which reads that entry's own length prefix. The
 * loops stop at end of stream, at an end mark set by a varint prefix, or at a length the caller
 * gives. Serialize encodes each room into a pooled scratch stream taken from ProtocolParser.Stack,
 * so it can write the room's length before its bytes.
 */
namespace Gameprotobuf
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using SilentOrbit.ProtocolBuffers;
  using Gameprotobuf;
  
  [global::System.Serializable]
  public class ObserverSearchRoomResultMsg
  {
    public ObserverSearchRoomResultMsg()
    {
    }
    
    /// <summary>
    /// After decoding this is never null, even for empty input. When serializing, null and an empty
    /// list both produce no bytes.
    /// </summary>
    public List<Gameprotobuf.ShownRoom> Rooms { get; set; }

    public static ObserverSearchRoomResultMsg Deserialize(Stream stream)
    {
      ObserverSearchRoomResultMsg instance = new ObserverSearchRoomResultMsg();
      Deserialize(stream, instance);
      return instance;
    }
    
    public static ObserverSearchRoomResultMsg DeserializeLengthDelimited(Stream stream)
    {
      ObserverSearchRoomResultMsg instance = new ObserverSearchRoomResultMsg();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }
    
    public static ObserverSearchRoomResultMsg DeserializeLength(Stream stream, int length)
    {
      ObserverSearchRoomResultMsg instance = new ObserverSearchRoomResultMsg();
      DeserializeLength(stream, length, instance);
      return instance;
    }
    
    public static ObserverSearchRoomResultMsg Deserialize(byte[] buffer)
    {
      ObserverSearchRoomResultMsg instance = new ObserverSearchRoomResultMsg();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    /// <summary>
    /// Appends to the instance's existing list instead of replacing it, so decoding twice into one
    /// instance collects the rooms from both inputs.
    /// </summary>
    public static ObserverSearchRoomResultMsg Deserialize(byte[] buffer, ObserverSearchRoomResultMsg instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
    
    public static ObserverSearchRoomResultMsg Deserialize(Stream stream, ObserverSearchRoomResultMsg instance)
    {
      // The list is created only when missing, which is what lets repeated decoding into the same
      // instance append to it.
      if (instance.Rooms == null)
        instance.Rooms = new List<Gameprotobuf.ShownRoom>();
      while (true)
      {
        int key = stream.ReadByte();
        if (key == -1)
          break;

        // Key 10 is the only field this message recognises. The room after it carries its own
        // length prefix, which the nested decoder reads.
        if (key != 10)
        {
          Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
          uint field = keyStruct.Field;
          if (field == 0U)
            throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          else
            ProtocolParser.SkipKey(stream, keyStruct);
        }
        else
          instance.Rooms.Add(ShownRoom.DeserializeLengthDelimited(stream));
      }
      return instance;
    }
    
    public static ObserverSearchRoomResultMsg DeserializeLengthDelimited(Stream stream, ObserverSearchRoomResultMsg instance)
    {
      if (instance.Rooms == null)
        instance.Rooms = new List<Gameprotobuf.ShownRoom>();
      // The prefix is read before Position is sampled. For example, a one-byte prefix of 30 read
      // at offset 4 gives an end mark of 35.
      long num = (long) ProtocolParser.ReadUInt32(stream) + stream.Position;
      while (true)
      {
        if (stream.Position >= num)
        {
          // The nested rooms must end exactly on the end mark, and a room that runs past it causes
          // a throw.
          if (stream.Position == num)
            break;
          else
            throw new ProtocolBufferException("Read past max limit");
        }
        else
        {
          int key = stream.ReadByte();
          // Data that ends before the end mark throws here.
          if (key == -1)
            throw new EndOfStreamException();
          else if (key != 10)
          {
            Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
            uint field = keyStruct.Field;
            if (field == 0U)
              throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            else
              ProtocolParser.SkipKey(stream, keyStruct);
          }
          else
            instance.Rooms.Add(ShownRoom.DeserializeLengthDelimited(stream));
        }
      }
      return instance;
    }
    
    public static ObserverSearchRoomResultMsg DeserializeLength(Stream stream, int length, ObserverSearchRoomResultMsg instance)
    {
      if (instance.Rooms == null)
        instance.Rooms = new List<Gameprotobuf.ShownRoom>();
      // Here the caller's length sets the end mark and no prefix is read.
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
          else if (key != 10)
          {
            Key keyStruct = ProtocolParser.ReadKey((byte) key, stream);
            uint field = keyStruct.Field;
            if (field == 0U)
              throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            else
              ProtocolParser.SkipKey(stream, keyStruct);
          }
          else
            instance.Rooms.Add(ShownRoom.DeserializeLengthDelimited(stream));
        }
      }
      return instance;
    }
    
    public static void Serialize(Stream stream, ObserverSearchRoomResultMsg instance)
    {
      // The borrowed stream serves as scratch space for each room and is pushed back onto the pool
      // at the end.
      MemoryStream memoryStream = ProtocolParser.Stack.Pop();
      if (instance.Rooms != null)
      {
        // Rooms are written in list order, and decoding appends them in the same order.
        foreach (ShownRoom ownRoom in instance.Rooms)
        {
          stream.WriteByte((byte) 10);
          // The scratch stream must be cleared on each pass, or one room's bytes would follow the
          // previous room's.
          memoryStream.SetLength(0L);
          ShownRoom.Serialize(memoryStream, ownRoom);
          // The room's length must be known before its bytes are written, which is why each room
          // is first encoded into the scratch stream instead of straight to the output.
          uint length = (uint) memoryStream.Length;
          ProtocolParser.WriteUInt32(stream, length);
          // GetBuffer returns the underlying array, which can be longer than the data, so only the
          // first length bytes are copied.
          stream.Write(memoryStream.GetBuffer(), 0, (int) length);
        }
      }
      ProtocolParser.Stack.Push(memoryStream);
    }
    
    public static byte[] SerializeToBytes(ObserverSearchRoomResultMsg instance)
    {
      using (var ms = new MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }
    
    public static void SerializeLengthDelimited(Stream stream, ObserverSearchRoomResultMsg instance)
    {
      byte[] bytes = SerializeToBytes(instance);
      // Writes the total byte count ahead of the payload so the prefixed decoder can find where
      // the message ends.
      ProtocolParser.WriteUInt32(stream, (uint) bytes.Length);
      stream.Write(bytes, 0, bytes.Length);
    }
  }
  
}
