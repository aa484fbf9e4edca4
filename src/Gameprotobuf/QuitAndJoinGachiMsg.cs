/*
 * Converts a nine-field message to and from protocol buffer bytes using SilentOrbit's
 * ProtocolParser. Each stream-based Deserialize overload runs one of three loops: the plain one
 * reads until end of stream, the length-delimited one first reads a varint byte count, and
 * DeserializeLength takes the count from its caller. The byte-array overloads wrap the buffer in a
 * MemoryStream. Serialize writes the fields in field-number order, SerializeToBytes captures that
 * output into an array, and SerializeLengthDelimited puts the array's length in front so
 * DeserializeLengthDelimited can find the end of the message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;
namespace Gameprotobuf
{
  [Serializable]
  public class QuitAndJoinGachiMsg
  {
    public QuitAndJoinGachiMsg()
    {
    }

    public string RoomIdQuit { get; set; }

    public string RoomId { get; set; }

    public string Passcode { get; set; }

    public ulong UserPoint { get; set; }

    public string PointType { get; set; }

    public byte[] CustomData { get; set; }

    public int Order { get; set; }

    public bool SkipPasscode { get; set; }

    public int GachiStar { get; set; }

    /// <summary>
    /// Builds a fresh instance and fills it up to end of stream, so the stream must hold only this
    /// message.
    /// </summary>
    public static QuitAndJoinGachiMsg Deserialize(Stream stream)
    {
      var instance = new QuitAndJoinGachiMsg();
      Deserialize(stream, instance);
      return instance;
    }

    public static QuitAndJoinGachiMsg DeserializeLengthDelimited(Stream stream)
    {
      QuitAndJoinGachiMsg instance = new QuitAndJoinGachiMsg();
      QuitAndJoinGachiMsg.DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// length is the byte count of the message body starting at the current position; no prefix is
    /// read from the stream.
    /// </summary>
    public static QuitAndJoinGachiMsg DeserializeLength(Stream stream, int length)
    {
      QuitAndJoinGachiMsg instance = new QuitAndJoinGachiMsg();
      QuitAndJoinGachiMsg.DeserializeLength(stream, length, instance);
      return instance;
    }

    public static QuitAndJoinGachiMsg Deserialize(byte[] buffer)
    {
      QuitAndJoinGachiMsg instance = new QuitAndJoinGachiMsg();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Fills the given instance instead of a new one, so fields missing from buffer keep what the
    /// instance already held, except UserPoint, which the stream overload resets.
    /// </summary>
    public static QuitAndJoinGachiMsg Deserialize(byte[] buffer, QuitAndJoinGachiMsg instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static QuitAndJoinGachiMsg Deserialize(Stream stream, QuitAndJoinGachiMsg instance)
    {
      // Only UserPoint is reset before reading; other fields of a reused instance survive when the
      // input leaves them out.
      instance.UserPoint = (ulong)0;
      while(true)
      {
        // Each case value is a whole one-byte key: the field number shifted left three bits, plus
        // the wire type. So 10 is field 1 with wire type 2 (length-prefixed), 32 is field 4 with
        // wire type 0 (varint), and so on up to 72 for field 9. End of stream here is the normal
        // end of the message.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        switch (keyByte)
        {
          case 10:
            instance.RoomIdQuit = ProtocolParser.ReadString(stream);
            continue;
          case 18:
            instance.RoomId = ProtocolParser.ReadString(stream);
            continue;
          case 26:
            instance.Passcode = ProtocolParser.ReadString(stream);
            continue;
          case 32:
            instance.UserPoint = ProtocolParser.ReadUInt64(stream);
            continue;
          case 42:
            instance.PointType = ProtocolParser.ReadString(stream);
            continue;
          case 50:
            instance.CustomData = ProtocolParser.ReadBytes(stream);
            continue;
          case 56:
            // The varint is read as 64 bits and truncated. A negative Order that Serialize wrote
            // as a sign-extended ulong, such as -1 as 0xFFFFFFFFFFFFFFFF, comes back as -1.
            instance.Order = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          case 64:
            instance.SkipPasscode = ProtocolParser.ReadBool(stream);
            continue;
          case 72:
            instance.GachiStar = (int)ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            // Keys that match no case are decoded in full, such as field numbers above 15 that
            // need two key bytes, or a known field with an unexpected wire type. Field 0 cannot
            // occur in valid data; any other field is skipped, so unknown fields are ignored.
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

    public static QuitAndJoinGachiMsg DeserializeLengthDelimited(Stream stream, QuitAndJoinGachiMsg instance)
    {
      instance.UserPoint = (ulong)0;
      // The varint prefix counts the body bytes after itself, so adding the position reached after
      // reading it gives the absolute end. A prefix of 20 read at position 0 leaves the stream at
      // 1 and sets limit to 21. The stream's Position must be readable.
      long limit = (long) ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while(true)
      {
        if (stream.Position < limit)
        {
          int keyByte = stream.ReadByte();
          // Inside the limit, end of stream means the data was cut short, unlike the plain loop,
          // where it ends the message.
          if (keyByte == -1)
            throw new EndOfStreamException();
          switch (keyByte)
          {
            case 10:
              instance.RoomIdQuit = ProtocolParser.ReadString(stream);
              continue;
            case 18:
              instance.RoomId = ProtocolParser.ReadString(stream);
              continue;
            case 26:
              instance.Passcode = ProtocolParser.ReadString(stream);
              continue;
            case 32:
              instance.UserPoint = ProtocolParser.ReadUInt64(stream);
              continue;
            case 42:
              instance.PointType = ProtocolParser.ReadString(stream);
              continue;
            case 50:
              instance.CustomData = ProtocolParser.ReadBytes(stream);
              continue;
            case 56:
              instance.Order = (int)ProtocolParser.ReadUInt64(stream);
              continue;
            case 64:
              instance.SkipPasscode = ProtocolParser.ReadBool(stream);
              continue;
            case 72:
              instance.GachiStar = (int)ProtocolParser.ReadUInt64(stream);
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
          // A field that ran over the limit leaves Position past it; only landing exactly on limit
          // counts as a complete message.
          if (stream.Position != limit)
            throw new ProtocolBufferException("Read past max limit");
          break;
        }
      }
      return instance;
    }

    public static QuitAndJoinGachiMsg DeserializeLength(Stream stream, int length, QuitAndJoinGachiMsg instance)
    {
      instance.UserPoint = (ulong)0;
      // Same bounded loop as the length-delimited form, but the end comes from the caller's length
      // instead of a prefix in the stream.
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
              instance.RoomIdQuit = ProtocolParser.ReadString(stream);
              continue;
            case 18:
              instance.RoomId = ProtocolParser.ReadString(stream);
              continue;
            case 26:
              instance.Passcode = ProtocolParser.ReadString(stream);
              continue;
            case 32:
              instance.UserPoint = ProtocolParser.ReadUInt64(stream);
              continue;
            case 42:
              instance.PointType = ProtocolParser.ReadString(stream);
              continue;
            case 50:
              instance.CustomData = ProtocolParser.ReadBytes(stream);
              continue;
            case 56:
              instance.Order = (int)ProtocolParser.ReadUInt64(stream);
              continue;
            case 64:
              instance.SkipPasscode = ProtocolParser.ReadBool(stream);
              continue;
            case 72:
              instance.GachiStar = (int)ProtocolParser.ReadUInt64(stream);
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

    public static void Serialize(Stream stream, QuitAndJoinGachiMsg instance)
    {
      MemoryStream memoryStream = ProtocolParser.Stack.Pop();
      // RoomIdQuit and RoomId are required, and a null one throws. If RoomId is the null one,
      // RoomIdQuit's field has already been written to stream by then.
      if (instance.RoomIdQuit == null)
        throw new ArgumentNullException("RoomIdQuit", "Required by proto specification.");
      stream.WriteByte((byte) 10);
      ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.RoomIdQuit));
      if (instance.RoomId == null)
        throw new ArgumentNullException("RoomId", "Required by proto specification.");
      stream.WriteByte((byte) 18);
      ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.RoomId));
      // Optional strings and bytes are written only when non-null; an empty string is still
      // written, as a zero-length field.
      if (instance.Passcode != null)
      {
        stream.WriteByte((byte) 26);
        ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Passcode));
      }
      // Numeric and bool fields have no presence check, so they are written even when zero or
      // false.
      stream.WriteByte((byte) 32);
      ProtocolParser.WriteUInt64(stream, instance.UserPoint);
      if (instance.PointType != null)
      {
        stream.WriteByte((byte) 42);
        ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.PointType));
      }
      if (instance.CustomData != null)
      {
        stream.WriteByte((byte) 50);
        ProtocolParser.WriteBytes(stream, instance.CustomData);
      }
      stream.WriteByte((byte) 56);
      // Casting a negative int to ulong sign-extends it, giving a ten-byte varint that the readers
      // truncate back to the same int.
      ProtocolParser.WriteUInt64(stream, (ulong) instance.Order);
      stream.WriteByte((byte) 64);
      ProtocolParser.WriteBool(stream, instance.SkipPasscode);
      stream.WriteByte((byte) 72);
      ProtocolParser.WriteUInt64(stream, (ulong) instance.GachiStar);
      ProtocolParser.Stack.Push(memoryStream);
    }

    /// <summary>
    /// ToArray copies only the bytes written, not the MemoryStream's spare capacity.
    /// </summary>
    public static byte[] SerializeToBytes(QuitAndJoinGachiMsg instance)
    {
      using (var ms = new MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    public static void SerializeLengthDelimited(Stream stream, QuitAndJoinGachiMsg instance)
    {
      byte[] data = QuitAndJoinGachiMsg.SerializeToBytes(instance);
      // This varint prefix is what DeserializeLengthDelimited reads to find where the message
      // ends.
      ProtocolParser.WriteUInt32(stream, (uint) data.Length);
      stream.Write(data, 0, data.Length);
    }

  }

}
