/*
 * Encodes and decodes a two-field message with the SilentOrbit ProtocolParser: a required RoomId
 * string (field 1) and an Order integer (field 2). Readers come in a form that creates a new
 * instance and a form that fills a given one. Stream readers stop at the end of the stream, after
 * a varint length prefix's worth of bytes, or after a length the caller gives.
 * SerializeLengthDelimited writes the prefix that DeserializeLengthDelimited expects.
 */
namespace Gameprotobuf {
  [global::System.Serializable]
  public class ObserverJoinRoomMsg {

    public ObserverJoinRoomMsg() {
    }
    #region Properties

    /// <summary>
    /// Field 1: Serialize throws ArgumentNullException when it is null.
    /// </summary>
    public string RoomId { get; set; }

    /// <summary>
    /// Field 2 is a varint. Serialize widens it to ulong, so -5 goes out as a ten-byte varint, and
    /// the (int) cast on read returns -5.
    /// </summary>
    public int Order { get; set; }
    #endregion

    /// <summary>
    /// Read an object instance from a Stream
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    public static global::Gameprotobuf.ObserverJoinRoomMsg Deserialize(global::System.IO.Stream stream)
    {
      global::Gameprotobuf.ObserverJoinRoomMsg instance = new global::Gameprotobuf.ObserverJoinRoomMsg();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// Read an object, including its size prefix, instance from a Stream
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    public static global::Gameprotobuf.ObserverJoinRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      global::Gameprotobuf.ObserverJoinRoomMsg instance = new global::Gameprotobuf.ObserverJoinRoomMsg();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// Read an object instance from a Stream (without using the start position or prefix)
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    /// <param name="length">Object length including field ids, type codes and any size prefixes</param>
    public static global::Gameprotobuf.ObserverJoinRoomMsg DeserializeLength(global::System.IO.Stream stream, int length)
    {
      global::Gameprotobuf.ObserverJoinRoomMsg instance = new global::Gameprotobuf.ObserverJoinRoomMsg();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    /// <summary>
    /// Reads the buffer to its end as one message without a length prefix.
    /// </summary>
    public static global::Gameprotobuf.ObserverJoinRoomMsg Deserialize(byte[] buffer)
    {
      global::Gameprotobuf.ObserverJoinRoomMsg instance = new global::Gameprotobuf.ObserverJoinRoomMsg();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Fields present in the buffer overwrite the instance, and absent fields keep their current
    /// values, because this type resets nothing before parsing.
    /// </summary>
    public static global::Gameprotobuf.ObserverJoinRoomMsg Deserialize(byte[] buffer, global::Gameprotobuf.ObserverJoinRoomMsg instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
  
    /// <summary>
    /// Consumes the stream until ReadByte returns -1, so the stream must hold only this message.
    /// </summary>
    public static global::Gameprotobuf.ObserverJoinRoomMsg Deserialize(global::System.IO.Stream stream, global::Gameprotobuf.ObserverJoinRoomMsg instance)
    {
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        
        // 10 is (1 << 3) | 2, field 1 length-delimited, and 16 is (2 << 3) | 0, field 2 varint.
        switch (keyByte)
        {
          case 10:
            instance.RoomId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.Order = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          // Unknown fields are decoded by ReadKey and skipped. Field number 0 cannot occur in
          // valid protobuf, so it aborts the parse.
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
    /// The limit is the varint prefix added to the position just after it, so reading needs a
    /// stream that reports Position.
    /// </summary>
    public static global::Gameprotobuf.ObserverJoinRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream, global::Gameprotobuf.ObserverJoinRoomMsg instance)
    {
      long limit = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream) + stream.Position;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        // Reaching the end of the stream before the limit means the data is shorter than the
        // prefix claims.
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.RoomId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.Order = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

      // A field that ran past the limit leaves Position beyond it, and this is reported rather
      // than silently accepted.
      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        
      return instance;
    }

    /// <summary>
    /// Works like the length-delimited reader, except the byte count is given by the caller and no
    /// prefix is read.
    /// </summary>
    public static global::Gameprotobuf.ObserverJoinRoomMsg DeserializeLength(global::System.IO.Stream stream, int length, global::Gameprotobuf.ObserverJoinRoomMsg instance)
    {
      long limit = stream.Position + length;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.RoomId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.Order = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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
    /// Writes RoomId and then Order, each as a key byte plus its value. Order is written even when
    /// it is 0, so a message with default values still produces both fields.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, global::Gameprotobuf.ObserverJoinRoomMsg instance)
    {
      var msBuf = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();

      if (instance.RoomId == null)
        throw new global::System.ArgumentNullException("RoomId", "Required by proto specification.");
      stream.WriteByte(10);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RoomId));

      stream.WriteByte(16);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Order);
      SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msBuf);
    }

    /// <summary>
    /// ToArray returns only the bytes that were written.
    /// </summary>
    public static byte[] SerializeToBytes(global::Gameprotobuf.ObserverJoinRoomMsg instance)
    {
      using (var ms = new global::System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Serializes to a byte array first so that its length is known, then writes that length as a
    /// varint followed by the bytes.
    /// </summary>
    public static void SerializeLengthDelimited(global::System.IO.Stream stream, global::Gameprotobuf.ObserverJoinRoomMsg instance)
    {
      byte[] data = SerializeToBytes(instance);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }
  }

}
