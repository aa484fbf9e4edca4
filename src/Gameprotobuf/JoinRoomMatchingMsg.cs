/*
 * Encodes and decodes an eight-field protocol-buffer message using the SilentOrbit ProtocolParser
 * helpers for varints, strings and bytes. Each reader comes in two forms: one allocates a new
 * instance and one fills an instance the caller supplies. The three stream readers differ only in
 * where they stop: at the end of the stream, after a varint length prefix's worth of bytes, or
 * after a byte count the caller gives. Serialize writes the fields in field-number order, and
 * SerializeLengthDelimited writes the body length first so that DeserializeLengthDelimited can
 * read it back.
 */
namespace Gameprotobuf {
  [global::System.Serializable]
  public class JoinRoomMatchingMsg {

    public JoinRoomMatchingMsg() {
    }
    #region Properties

    /// <summary>
    /// Field 1 is required: Serialize throws ArgumentNullException when it is null.
    /// </summary>
    public string RoomId { get; set; }

    /// <summary>
    /// Field 2 is optional, and a null value is left out of the output entirely.
    /// </summary>
    public string Passcode { get; set; }

    /// <summary>
    /// Field 3 is a varint that Serialize writes every time, zero included.
    /// </summary>
    public ulong UserPoint { get; set; }

    public string PointType { get; set; }

    /// <summary>
    /// Field 5 holds raw bytes that are written as they are, with no text encoding, and it is
    /// omitted when null.
    /// </summary>
    public byte[] CustomData { get; set; }

    /// <summary>
    /// Field 6 is a varint. A negative value is cast to ulong on write, so -1 becomes
    /// 0xFFFFFFFFFFFFFFFF (ten varint bytes), and the (int) cast on read truncates it back to -1.
    /// </summary>
    public int Order { get; set; }

    /// <summary>
    /// Field 7 is a varint bool and is always written.
    /// </summary>
    public bool SkipPasscode { get; set; }

    /// <summary>
    /// Field 8 is a varint, signed and encoded the same way as Order.
    /// </summary>
    public int GachiStar { get; set; }
    #endregion

    /// <summary>
    /// Read an object instance from a Stream
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    public static global::Gameprotobuf.JoinRoomMatchingMsg Deserialize(global::System.IO.Stream stream)
    {
      global::Gameprotobuf.JoinRoomMatchingMsg instance = new global::Gameprotobuf.JoinRoomMatchingMsg();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// Read an object, including its size prefix, instance from a Stream
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    public static global::Gameprotobuf.JoinRoomMatchingMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      global::Gameprotobuf.JoinRoomMatchingMsg instance = new global::Gameprotobuf.JoinRoomMatchingMsg();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// Read an object instance from a Stream (without using the start position or prefix)
    /// </summary>
    /// <param name="stream">Readable stream positioned at the beginning of the object to be read</param>
    /// <param name="length">Object length including field ids, type codes and any size prefixes</param>
    public static global::Gameprotobuf.JoinRoomMatchingMsg DeserializeLength(global::System.IO.Stream stream, int length)
    {
      global::Gameprotobuf.JoinRoomMatchingMsg instance = new global::Gameprotobuf.JoinRoomMatchingMsg();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    /// <summary>
    /// The whole buffer is wrapped in a MemoryStream, so the message is read to the end of the
    /// buffer and no length prefix is expected.
    /// </summary>
    public static global::Gameprotobuf.JoinRoomMatchingMsg Deserialize(byte[] buffer)
    {
      global::Gameprotobuf.JoinRoomMatchingMsg instance = new global::Gameprotobuf.JoinRoomMatchingMsg();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Merges the buffer into an existing instance. Fields present in the buffer overwrite the
    /// current values, and absent fields keep theirs, except UserPoint, which is reset to 0.
    /// </summary>
    public static global::Gameprotobuf.JoinRoomMatchingMsg Deserialize(byte[] buffer, global::Gameprotobuf.JoinRoomMatchingMsg instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }
  
    /// <summary>
    /// Reads fields until ReadByte reports the end of the stream, so the stream must hold exactly
    /// one message. Any bytes after it would be parsed as more fields of this message.
    /// </summary>
    public static global::Gameprotobuf.JoinRoomMatchingMsg Deserialize(global::System.IO.Stream stream, global::Gameprotobuf.JoinRoomMatchingMsg instance)
    {
      // UserPoint is the only property cleared before parsing, so a reused instance that lacks
      // field 3 reads 0 there, while other missing fields keep their old values.
      instance.UserPoint = 0UL;

      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        
        // Each case value is a one-byte protobuf key, (field number << 3) | wire type. For
        // example, 10 is field 1 with type 2 (length-delimited), 24 is field 3 with type 0
        // (varint) and 64 is field 8 with type 0. Only fields 1 to 15 fit in a single key byte,
        // which is why the known fields can be matched directly here.
        switch (keyByte)
        {
          case 10:
            instance.RoomId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.Passcode = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.UserPoint = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            instance.PointType = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.CustomData = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
            continue;
          case 48:
            // Reads a 64-bit varint and keeps the low 32 bits, which undoes the sign extension
            // that Serialize applies.
            instance.Order = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 56:
            instance.SkipPasscode = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 64:
            instance.GachiStar = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          // Any other key byte goes to ReadKey: an unknown field, a known field with an unexpected
          // wire type, or the first byte of a multi-byte key. ReadKey decodes the full key so that
          // SkipKey can pass over its value.
          default:
            SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            // Field number 0 is never valid in protobuf, so it signals corrupt or misaligned input
            // rather than a field that can be skipped.
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }

        
      return instance;
    }
  
    /// <summary>
    /// Reads a varint byte count first, then parses fields until the stream position reaches the
    /// start plus that count. The stream must support Position.
    /// </summary>
    public static global::Gameprotobuf.JoinRoomMatchingMsg DeserializeLengthDelimited(global::System.IO.Stream stream, global::Gameprotobuf.JoinRoomMatchingMsg instance)
    {
      instance.UserPoint = 0UL;
      // The limit is an absolute position. If the prefix reads 12 and the stream then sits at
      // position 100, parsing stops at 112.
      long limit = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream) + stream.Position;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        // Running out of data before the limit means the prefix promised more bytes than exist,
        // which is an error here rather than a normal end.
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.RoomId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.Passcode = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.UserPoint = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            instance.PointType = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.CustomData = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
            continue;
          case 48:
            instance.Order = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 56:
            instance.SkipPasscode = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 64:
            instance.GachiStar = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

      // The loop exits once Position reaches or passes the limit. If the last field's value
      // extended beyond the limit, Position overshoots and the message is rejected.
      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        
      return instance;
    }

    /// <summary>
    /// Works like the length-delimited reader, except the byte count comes from the caller and no
    /// prefix is read from the stream.
    /// </summary>
    public static global::Gameprotobuf.JoinRoomMatchingMsg DeserializeLength(global::System.IO.Stream stream, int length, global::Gameprotobuf.JoinRoomMatchingMsg instance)
    {
      instance.UserPoint = 0UL;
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
          case 18:
            instance.Passcode = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 24:
            instance.UserPoint = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            instance.PointType = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.CustomData = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
            continue;
          case 48:
            instance.Order = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 56:
            instance.SkipPasscode = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
            continue;
          case 64:
            instance.GachiStar = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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
    /// Writes each field as a key byte followed by its value, in field-number order. No length
    /// prefix is written for the message itself.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, global::Gameprotobuf.JoinRoomMatchingMsg instance)
    {
      var msBuf = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();

      // RoomId is checked before any byte is written, so a missing RoomId leaves the stream
      // untouched.
      if (instance.RoomId == null)
        throw new global::System.ArgumentNullException("RoomId", "Required by proto specification.");
      stream.WriteByte(10);
      // Strings are UTF-8 encoded and written by WriteBytes under wire type 2, which ReadString
      // decodes when reading.
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RoomId));

      if (instance.Passcode != null)
      {
        stream.WriteByte(18);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Passcode));
      }

      // Unlike the optional strings, the varint fields are written unconditionally, so a zero
      // value still costs a key byte plus one value byte.
      stream.WriteByte(24);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.UserPoint);

      if (instance.PointType != null)
      {
        stream.WriteByte(34);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.PointType));
      }

      if (instance.CustomData != null)
      {
        stream.WriteByte(42);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.CustomData);
      }

      stream.WriteByte(48);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Order);

      stream.WriteByte(56);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.SkipPasscode);

      stream.WriteByte(64);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.GachiStar);
      SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msBuf);
    }

    /// <summary>
    /// MemoryStream.ToArray copies only the bytes that were written, not the stream's spare
    /// capacity.
    /// </summary>
    public static byte[] SerializeToBytes(global::Gameprotobuf.JoinRoomMatchingMsg instance)
    {
      using (var ms = new global::System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// The body is serialized to a byte array first because its length must be known before the
    /// varint prefix is written. DeserializeLengthDelimited reads this layout back.
    /// </summary>
    public static void SerializeLengthDelimited(global::System.IO.Stream stream, global::Gameprotobuf.JoinRoomMatchingMsg instance)
    {
      byte[] data = SerializeToBytes(instance);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }
  }

}
