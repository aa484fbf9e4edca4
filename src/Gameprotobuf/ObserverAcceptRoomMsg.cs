/*
 * Encodes and decodes a message with two required strings, a nested RoomDto and a repeated list of
 * PlayerDto. Each nested body is handed to that type's own DeserializeLengthDelimited and
 * Serialize methods. Readers come in a new-instance form and a fill-an-instance form, and they
 * stop at the end of the stream, after a varint length prefix's worth of bytes, or after a length
 * the caller gives. When writing, each nested message is first serialized into a pooled
 * MemoryStream taken from ProtocolParser.Stack so that its length can be written ahead of its
 * bytes. The buffer is pushed back when Serialize finishes.
 */
namespace Gameprotobuf {
  [global::System.Serializable]
  public class ObserverAcceptRoomMsg {

    public ObserverAcceptRoomMsg() {
    }
    #region Properties

    /// <summary>
    /// Field 1 is required when serializing.
    /// </summary>
    public string UserId { get; set; }

    /// <summary>
    /// Field 2 is also required when serializing.
    /// </summary>
    public string UserName { get; set; }

    /// <summary>
    /// Field 3 is a nested message that Serialize requires. When decoding into an instance that
    /// already has a Room, the incoming fields merge into that object instead of replacing it.
    /// </summary>
    public RoomDto Room { get; set; }

    /// <summary>
    /// Field 4 is repeated, and each element is written as its own key followed by a
    /// length-prefixed body.
    /// </summary>
    public System.Collections.Generic.List<PlayerDto> Members { get; set; }
    #endregion

    /// <summary>
    /// Read an object instance from a Stream
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    public static global::Gameprotobuf.ObserverAcceptRoomMsg Deserialize(global::System.IO.Stream stream)
    {
      global::Gameprotobuf.ObserverAcceptRoomMsg instance = new global::Gameprotobuf.ObserverAcceptRoomMsg();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// Read an object, including its size prefix, instance from a Stream
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    public static global::Gameprotobuf.ObserverAcceptRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      global::Gameprotobuf.ObserverAcceptRoomMsg instance = new global::Gameprotobuf.ObserverAcceptRoomMsg();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// Read an object instance from a Stream (without using the start position or prefix)
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    /// <param name="length">Object length including field ids, type codes and any size prefixes</param>
    public static global::Gameprotobuf.ObserverAcceptRoomMsg DeserializeLength(global::System.IO.Stream stream, int length)
    {
      global::Gameprotobuf.ObserverAcceptRoomMsg instance = new global::Gameprotobuf.ObserverAcceptRoomMsg();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    /// <summary>
    /// Parses the whole buffer as one message, with no length prefix.
    /// </summary>
    public static global::Gameprotobuf.ObserverAcceptRoomMsg Deserialize(byte[] buffer)
    {
      global::Gameprotobuf.ObserverAcceptRoomMsg instance = new global::Gameprotobuf.ObserverAcceptRoomMsg();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Decodes into an existing instance. Members is appended to, not cleared, so a reused instance
    /// accumulates players from each call.
    /// </summary>
    public static global::Gameprotobuf.ObserverAcceptRoomMsg Deserialize(byte[] buffer, global::Gameprotobuf.ObserverAcceptRoomMsg instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
  
    /// <summary>
    /// Reads fields until the end of the stream, after first creating a Members list if the
    /// instance has none.
    /// </summary>
    public static global::Gameprotobuf.ObserverAcceptRoomMsg Deserialize(global::System.IO.Stream stream, global::Gameprotobuf.ObserverAcceptRoomMsg instance)
    {
      // The list must exist before the loop because case 34 adds to it directly.
      if (instance.Members == null)
        instance.Members = new System.Collections.Generic.List<Gameprotobuf.PlayerDto>();
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        
        // Key 10 is field 1, 18 is field 2, 26 is field 3 and 34 is field 4. All use wire type 2
        // (length-delimited), computed as (field << 3) | 2.
        switch (keyByte)
        {
          case 10:
            instance.UserId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.UserName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 26:
            // If field 3 appears more than once in the input, each occurrence merges into the same
            // RoomDto, so later values overwrite earlier ones field by field.
            if(instance.Room == null)
              instance.Room = global::Gameprotobuf.RoomDto.DeserializeLengthDelimited(stream);
            else
              global::Gameprotobuf.RoomDto.DeserializeLengthDelimited(stream, instance.Room);
            continue;
          case 34:
            // Each occurrence of key 34 carries exactly one PlayerDto with its own length prefix.
            // Three occurrences give three list entries, in stream order.
            instance.Members.Add(global::Gameprotobuf.PlayerDto.DeserializeLengthDelimited(stream));
            continue;
          // Other keys, including multi-byte keys, are fully decoded by ReadKey and their values
          // are skipped. Field number 0 marks corrupt input.
          default:
            SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }

        
      return instance;
    }
  
    /// <summary>
    /// Reads a varint length, then reads fields up to that many bytes past the prefix. Nested
    /// messages read their own inner prefixes, so they stay inside this limit.
    /// </summary>
    public static global::Gameprotobuf.ObserverAcceptRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream, global::Gameprotobuf.ObserverAcceptRoomMsg instance)
    {
      if (instance.Members == null)
        instance.Members = new System.Collections.Generic.List<Gameprotobuf.PlayerDto>();
      long limit = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream) + stream.Position;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.UserId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.UserName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 26:
            if(instance.Room == null)
              instance.Room = global::Gameprotobuf.RoomDto.DeserializeLengthDelimited(stream);
            else
              global::Gameprotobuf.RoomDto.DeserializeLengthDelimited(stream, instance.Room);
            continue;
          case 34:
            instance.Members.Add(global::Gameprotobuf.PlayerDto.DeserializeLengthDelimited(stream));
            continue;
          default:
            SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }

      // Rejects the message when the last field ran past the prefixed length, which leaves
      // Position beyond the limit.
      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        
      return instance;
    }

    /// <summary>
    /// The caller supplies the byte count instead of a prefix; otherwise this is identical to the
    /// length-delimited reader.
    /// </summary>
    public static global::Gameprotobuf.ObserverAcceptRoomMsg DeserializeLength(global::System.IO.Stream stream, int length, global::Gameprotobuf.ObserverAcceptRoomMsg instance)
    {
      if (instance.Members == null)
        instance.Members = new System.Collections.Generic.List<Gameprotobuf.PlayerDto>();
      long limit = stream.Position + length;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.UserId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.UserName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 26:
            if(instance.Room == null)
              instance.Room = global::Gameprotobuf.RoomDto.DeserializeLengthDelimited(stream);
            else
              global::Gameprotobuf.RoomDto.DeserializeLengthDelimited(stream, instance.Room);
            continue;
          case 34:
            instance.Members.Add(global::Gameprotobuf.PlayerDto.DeserializeLengthDelimited(stream));
            continue;
          default:
            SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }

      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        
      return instance;
    }

    /// <summary>
    /// Writes fields 1 to 4 in order. It throws ArgumentNullException for a null UserId, UserName
    /// or Room, and by then any earlier fields have already been written to the stream.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, global::Gameprotobuf.ObserverAcceptRoomMsg instance)
    {
      var msBuf = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();

      if (instance.UserId == null)
        throw new global::System.ArgumentNullException("UserId", "Required by proto specification.");
      stream.WriteByte(10);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));

      if (instance.UserName == null)
        throw new global::System.ArgumentNullException("UserName", "Required by proto specification.");
      stream.WriteByte(18);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserName));

      if (instance.Room == null)
        throw new global::System.ArgumentNullException("Room", "Required by proto specification.");
      stream.WriteByte(26);
      // SetLength(0) empties the pooled buffer before reuse, so bytes from an earlier message or
      // an earlier element never leak into this one.
      msBuf.SetLength(0);
      global::Gameprotobuf.RoomDto.Serialize(msBuf, instance.Room);
      // The nested length is taken after serializing. For example, a RoomDto body of 40 bytes gets
      // the prefix 40 (one varint byte) followed by those 40 bytes.
      uint RoomLength = (uint) msBuf.Length;
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, RoomLength);
      // GetBuffer returns the underlying array, which can be larger than the data, so only
      // RoomLength bytes are copied.
      stream.Write(msBuf.GetBuffer(), 0, (int)RoomLength);

      // A null list and an empty list both write nothing for field 4, and either one decodes back
      // to an empty list.
      if (instance.Members != null)
      {
        foreach (var MembersElem in instance.Members)
        {
          stream.WriteByte(34);
          msBuf.SetLength(0);
          global::Gameprotobuf.PlayerDto.Serialize(msBuf, MembersElem);
          uint PlayerDtoLength = (uint) msBuf.Length;
          SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, PlayerDtoLength);
          stream.Write(msBuf.GetBuffer(), 0, (int)PlayerDtoLength);
        }
      }
      // Returns the borrowed buffer to the pool so that later Serialize calls can reuse it.
      SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msBuf);
    }

    /// <summary>
    /// ToArray copies only the bytes that were written.
    /// </summary>
    public static byte[] SerializeToBytes(global::Gameprotobuf.ObserverAcceptRoomMsg instance)
    {
      using (var ms = new global::System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Serializes the body first to learn its length, then writes that length as a varint followed
    /// by the body, which is the layout DeserializeLengthDelimited expects.
    /// </summary>
    public static void SerializeLengthDelimited(global::System.IO.Stream stream, global::Gameprotobuf.ObserverAcceptRoomMsg instance)
    {
      byte[] data = SerializeToBytes(instance);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }
  }

}
