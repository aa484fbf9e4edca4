namespace BattleProto
{

  /// <summary>
  /// The wire form of CommonObj.ItemNum inside the battle messages (a skill id and its count):
  /// field 1 is Id (string), field 2 is Num (varint). The messages read and write the data
  /// class itself, so these are static members added to CommonObj.ItemNum.
  /// </summary>
  public static class ItemNumProto
  {
    extension(global::CommonObj.ItemNum)
    {
      public static global::CommonObj.ItemNum DeserializeLengthDelimited(global::System.IO.Stream stream)
      {
        var instance = new global::CommonObj.ItemNum();
        long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
        limit += stream.Position;
        while (stream.Position < limit)
        {
          int keyByte = stream.ReadByte();
          if (keyByte == -1)
            throw new global::System.IO.EndOfStreamException();
          switch (keyByte)
          {
            case 10:
              instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
              continue;
            case 16:
              instance.Num = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
              continue;
            default:
              var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
              if (key.Field == 0)
                throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
              global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
              continue;
          }
        }
        if (stream.Position != limit)
          throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        return instance;
      }

      /// <summary>
      /// An unset Id is left out, so it reads back as null.
      /// </summary>
      public static void Serialize(global::System.IO.Stream stream, global::CommonObj.ItemNum instance)
      {
        if (instance.Id != null)
        {
          stream.WriteByte(10);
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Id));
        }
        stream.WriteByte(16);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Num);
      }
    }
  }
}
