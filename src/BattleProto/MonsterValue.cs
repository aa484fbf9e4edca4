/*
 * Reads and writes four int stats as protocol buffer varint fields 1 to 4. Only a length-prefixed
 * read is offered, so stored data must carry its byte count up front, while Serialize writes just
 * the fields and leaves any prefix to the caller. The reader compares raw single-byte keys
 * directly and fully decodes a key only to skip a field it does not handle.
 */
namespace BattleProto
{

  /// <summary>
  /// The effort values a stage clear gives each monster. Fields 1 to 4 are Hp, Atk, Def and Spd,
  /// all varints.
  /// </summary>
  [global::System.Serializable]
  public class MonsterValue
  {
    public MonsterValue()
    {
    }

    /// <summary>
    /// 体力
    /// </summary>
    public int Hp { get; set; }

    /// <summary>
    /// 攻撃力
    /// </summary>
    public int Atk { get; set; }

    /// <summary>
    /// 防御力
    /// </summary>
    public int Def { get; set; }

    /// <summary>
    /// 素早さ
    /// </summary>
    public int Spd { get; set; }

    public static MonsterValue DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      var instance = new MonsterValue();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// Reads a length prefix, then the fields up to that length. A field read again overwrites the
    /// earlier value.
    /// </summary>
    public static MonsterValue DeserializeLengthDelimited(global::System.IO.Stream stream, MonsterValue instance)
    {
      // The prefix is a varint byte count; adding Position turns it into an absolute end, so 8
      // bytes after a prefix ending at position 2 gives a limit of 10.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      // The loop stops once the limit is reached; a field that ends past it is caught by the check
      // after the loop.
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        // Keys 8, 16, 24 and 32 are fields 1 to 4 with wire type 0, each fitting in one byte; the
        // same field number with another wire type falls to default and is skipped, not read.
        switch (keyByte)
        {
          case 8:
            instance.Hp = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.Atk = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.Def = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 32:
            instance.Spd = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          default:
            // The byte already read is the start of the key, so ReadKey continues from it to get
            // the field number and wire type needed for skipping.
            var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            if (key.Field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
      // Ending anywhere but exactly on the limit means the last value overran the declared length.
      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
      return instance;
    }

    public static void Serialize(global::System.IO.Stream stream, MonsterValue instance)
    {
      // Writing single key bytes works only because fields 1 to 4 with wire type 0 all have keys
      // under 128; all four values are written even when zero.
      stream.WriteByte(8);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Hp);
      stream.WriteByte(16);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Atk);
      stream.WriteByte(24);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Def);
      stream.WriteByte(32);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Spd);
    }
  }
}
