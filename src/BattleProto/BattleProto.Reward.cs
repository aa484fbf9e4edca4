/*
 * Converts a reward record of three integers and four optional strings to and from the Protocol
 * Buffers wire format, using the SilentOrbit ProtocolParser helpers. The public readers all end in
 * one of three decoding loops. These loops share the same key dispatch and differ only in where
 * they stop: end of stream, a varint length prefix, or a length the caller gives. Known keys are
 * decoded inline and any other field is skipped, so extra fields in the input do not stop
 * decoding. Serialize writes the integers unconditionally and each string only when it is
 * non-null, and SerializeToBytes and SerializeLengthDelimited wrap it.
 */
namespace BattleProto
{

  [global::System.Serializable]
  public class Reward
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public Reward()
    {
    }

    /// <summary>
    /// 報酬種別
    /// </summary>
    public int RewardType { get; set; }

    /// <summary>
    /// 個数
    /// </summary>
    public int Num { get; set; }

    /// <summary>
    /// ユニットマスターデータID
    /// </summary>
    public string MonsterId { get; set; }

    /// <summary>
    /// 宝珠マスターデータID
    /// </summary>
    public string JewelId { get; set; }

    /// <summary>
    /// 素材マスターデータID
    /// </summary>
    public string MaterialId { get; set; }

    /// <summary>
    /// チケットマスターデータID
    /// </summary>
    public string TicketId { get; set; }

    /// <summary>
    /// 出現率
    /// </summary>
    public int Rate { get; set; }

    #region Public Static methods

    /// <summary>
    /// Consumes the stream to its end, so nothing may follow the message in that stream.
    /// </summary>
    public static Reward Deserialize(global::System.IO.Stream stream)
    {
      var instance = new Reward();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// For a message preceded by its varint byte count, which is the layout
    /// SerializeLengthDelimited writes.
    /// </summary>
    public static Reward DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      var instance = new Reward();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static Reward DeserializeLength(global::System.IO.Stream stream, int length)
    {
      var instance = new Reward();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static Reward Deserialize(byte[] buffer)
    {
      var instance = new Reward();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Fields absent from buffer keep their current values on instance, since every case only
    /// assigns the field it reads.
    /// </summary>
    public static Reward Deserialize(byte[] buffer, Reward instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static Reward Deserialize(global::System.IO.Stream stream, Reward instance)
    {
      while (true)
      {
        int keyByte = stream.ReadByte();
        // ReadByte returning -1 marks the end of input and is the normal way out of this loop.
        if (keyByte == -1)
          break;
        
        // Tags 8, 16 and 56 are varint fields 1, 2 and 7, while 26, 34, 42 and 50 are
        // length-delimited fields 3 to 6. Each tag is (field << 3) | wire type; for example, 42 =
        // (5 << 3) | 2.
        switch (keyByte)
        {
          case 8:
            // The 64-bit varint is cast to int, so values written from negative ints round-trip.
            instance.RewardType = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Num = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            // If the same tag appears twice, the later string replaces the earlier one.
            instance.MonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 34:
            instance.JewelId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.MaterialId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 50:
            instance.TicketId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 56:
            instance.Rate = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            // Reached for multi-byte keys and unknown tags, and ReadKey continues decoding from
            // the byte already read.
            var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            // Field 0 is invalid in the format, so seeing it means the reader is misaligned.
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            // Moves past the unknown field's payload so the next iteration starts on a key byte.
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
    
      return instance;
    }

    public static Reward DeserializeLengthDelimited(global::System.IO.Stream stream, Reward instance)
    {
      // The length prefix plus the position after it gives the absolute end. For example, prefix
      // 20 with Position 5 afterwards means reading stops at 25, so the stream must report
      // Position.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        // Hitting end of stream before the limit means the input was truncated.
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.RewardType = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Num = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            instance.MonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 34:
            instance.JewelId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.MaterialId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 50:
            instance.TicketId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 56:
            instance.Rate = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      
      // Catches a last field that ran past the declared end and left Position greater than limit.
      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
      return instance;
    }

    public static Reward DeserializeLength(global::System.IO.Stream stream, int length, Reward instance)
    {
      // The length counts from the current position, so the caller must leave the stream at the
      // first key.
      long limit = stream.Position + length;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.RewardType = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Num = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 26:
            instance.MonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 34:
            instance.JewelId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.MaterialId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 50:
            instance.TicketId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 56:
            instance.Rate = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      
      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
      return instance;
    }

    #endregion

    public static void Serialize(global::System.IO.Stream stream, Reward instance)
    {
      var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
      // RewardType and Num are written even when they are zero. For example, RewardType 3 and Num
      // 10 come out as 08 03 10 0A.
      stream.WriteByte(8);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RewardType);
      stream.WriteByte(16);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Num);
      // A null string writes nothing and stays null on a fresh instance when read back. An empty
      // string is still written as its key followed by a zero length.
      if (instance.MonsterId != null)
      {
        stream.WriteByte(26);
        // Writes the UTF-8 bytes prefixed by a varint length.
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.MonsterId));
      }
      if (instance.JewelId != null)
      {
        stream.WriteByte(34);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.JewelId));
      }
      if (instance.MaterialId != null)
      {
        stream.WriteByte(42);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.MaterialId));
      }
      if (instance.TicketId != null)
      {
        stream.WriteByte(50);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.TicketId));
      }
      // Rate is written last. Readers accept keys in any order, so this order matters only for
      // byte-exact output.
      stream.WriteByte(56);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Rate);

      global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
    }

    #region Public Static methods

    public static byte[] SerializeToBytes(Reward instance)
    {
      using (var ms = new global::System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        // ToArray copies only the bytes written, not the stream's full capacity.
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Builds the whole body first to learn its length. For example, a 130-byte body gets the
    /// two-byte prefix 82 01.
    /// </summary>
    public static void SerializeLengthDelimited(global::System.IO.Stream stream, Reward instance)
    {
      var data = SerializeToBytes(instance);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }

    #endregion

  }

}
