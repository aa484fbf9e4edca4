/*
 * Converts a turn record to and from the Protocol Buffers wire format with the SilentOrbit
 * ProtocolParser helpers; the record mixes three integers, one nested Character, a repeated list
 * of Characters, a string and a list of strings. Reading runs through three loops that share one
 * key dispatch. They stop at end of stream, at the end given by a varint prefix, or after a length
 * the caller gives, and each creates the two lists first if they are null. A single Character is
 * merged into any existing one, while each list entry is decoded into a new Character. Serialize
 * reuses one scratch buffer from the shared ProtocolParser.Stack to measure each nested Character
 * before writing its length and bytes.
 */
namespace BattleProto
{
  [global::System.Serializable]
  public class TurnInfo
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public TurnInfo()
    {
    }

    /// <summary>
    /// Varint field 1 (key 8), written even when it is zero.
    /// </summary>
    public int Type { get; set; }

    public int SkillType { get; set; }

    public int Team { get; set; }

    /// <summary>
    /// Field 4. When decoding into an instance that already has a Character, incoming fields are
    /// merged into it rather than replacing it.
    /// </summary>
    public Character Character { get; set; }

    /// <summary>
    /// Field 5, with one length-delimited entry per Character. Readers append and never clear, so
    /// decoding the same data twice into one instance repeats every entry.
    /// </summary>
    public global::System.Collections.Generic.List<BattleProto.Character> RevivalChars { get; set; }

    public string CharacterCode { get; set; }

    /// <summary>
    /// Field 7, kept separately from RevivalChars. Nothing in this class ties the two lists to the
    /// same length or order.
    /// </summary>
    public global::System.Collections.Generic.List<string> RevivalCharsCode { get; set; }

    #region Public Static methods

    /// <summary>
    /// Reads until the stream ends, so the stream must hold only this message.
    /// </summary>
    public static TurnInfo Deserialize(global::System.IO.Stream stream)
    {
      var instance = new TurnInfo();
      Deserialize(stream, instance);
      return instance;
    }

    public static TurnInfo DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      var instance = new TurnInfo();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static TurnInfo DeserializeLength(global::System.IO.Stream stream, int length)
    {
      var instance = new TurnInfo();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static TurnInfo Deserialize(byte[] buffer)
    {
      var instance = new TurnInfo();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Merges into instance: scalars present in buffer are overwritten, lists grow, and an existing
    /// Character is updated in place.
    /// </summary>
    public static TurnInfo Deserialize(byte[] buffer, TurnInfo instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static TurnInfo Deserialize(global::System.IO.Stream stream, TurnInfo instance)
    {
      // Both lists must exist before the loop because cases 42 and 58 call Add on them directly.
      if(instance.RevivalChars == null)
        instance.RevivalChars = new global::System.Collections.Generic.List<BattleProto.Character>();
      if(instance.RevivalCharsCode == null)
        instance.RevivalCharsCode = new global::System.Collections.Generic.List<string>();
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        
        // Keys 8, 16 and 24 are varint fields 1 to 3, and 34, 42, 50 and 58 are length-delimited
        // fields 4 to 7; for example, 58 = (7 << 3) | 2.
        switch (keyByte)
        {
          case 8:
            // Reads 64 bits and casts to int, which matches the sign-extending ulong cast in
            // Serialize so that negative values round-trip.
            instance.Type = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.SkillType = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.Team = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            if(instance.Character == null)
              instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
            else
              BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
            continue;
          case 42:
            // Each occurrence makes a new Character from its own length-delimited block, unlike
            // field 4, which merges.
            instance.RevivalChars.Add(BattleProto.Character.DeserializeLengthDelimited(stream));
            continue;
          case 50:
            instance.CharacterCode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 58:
            instance.RevivalCharsCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
            continue;
          default:
            // Any other first byte starts a multi-byte key or an unknown field. ReadKey finishes
            // reading the key, and SkipKey below discards the payload.
            var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            // A field number of 0 is not valid, so the stream is treated as misaligned.
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
    
      return instance;
    }

    public static TurnInfo DeserializeLengthDelimited(global::System.IO.Stream stream, TurnInfo instance)
    {
      if(instance.RevivalChars == null)
        instance.RevivalChars = new global::System.Collections.Generic.List<BattleProto.Character>();
      if(instance.RevivalCharsCode == null)
        instance.RevivalCharsCode = new global::System.Collections.Generic.List<string>();
      // Turns the prefix into an absolute end position; for example, prefix 40 with Position 10
      // after the prefix gives limit 50. This requires a stream that reports Position.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        // Within the limit, end of stream can only mean the input was truncated.
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.Type = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.SkillType = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.Team = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            if(instance.Character == null)
              instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
            else
              BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
            continue;
          case 42:
            instance.RevivalChars.Add(BattleProto.Character.DeserializeLengthDelimited(stream));
            continue;
          case 50:
            instance.CharacterCode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 58:
            instance.RevivalCharsCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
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
      
      // A final field that overran the declared length leaves Position past limit and is reported
      // here.
      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
      return instance;
    }

    public static TurnInfo DeserializeLength(global::System.IO.Stream stream, int length, TurnInfo instance)
    {
      if(instance.RevivalChars == null)
        instance.RevivalChars = new global::System.Collections.Generic.List<BattleProto.Character>();
      if(instance.RevivalCharsCode == null)
        instance.RevivalCharsCode = new global::System.Collections.Generic.List<string>();
      // The caller's length counts from where the stream stands now.
      long limit = stream.Position + length;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.Type = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 16:
            instance.SkillType = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.Team = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 34:
            if(instance.Character == null)
              instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
            else
              BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
            continue;
          case 42:
            instance.RevivalChars.Add(BattleProto.Character.DeserializeLengthDelimited(stream));
            continue;
          case 50:
            instance.CharacterCode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
            continue;
          case 58:
            instance.RevivalCharsCode.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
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

    public static void Serialize(global::System.IO.Stream stream, TurnInfo instance)
    {
      // Pops a pooled scratch MemoryStream for the nested Characters and pushes it back at the end
      // for later calls.
      var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
      // The three integers are always written. For example, Type 1, SkillType 0 and Team 2 encode
      // as 08 01 10 00 18 02.
      stream.WriteByte(8);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Type);
      stream.WriteByte(16);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.SkillType);
      stream.WriteByte(24);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Team);
      if (instance.Character != null)
      {
        stream.WriteByte(34);
        // Empties the scratch stream so that its Length is exactly this Character's size.
        msField.SetLength(0);
        BattleProto.Character.Serialize(msField, instance.Character);
        // The varint length goes first, which is why the Character was serialized into the scratch
        // stream rather than straight to stream.
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
        // GetBuffer returns the backing array without a copy. Bytes past Length are stale and are
        // not written.
        stream.Write(msField.GetBuffer(), 0, (int)msField.Length);
      }
      if(instance.RevivalChars != null)
      {
        foreach (var i in instance.RevivalChars)
        {
          stream.WriteByte(42);
          // The same scratch stream is cleared and refilled for each revival entry, so each
          // entry's length and bytes cover only that entry.
          msField.SetLength(0);
          BattleProto.Character.Serialize(msField, i);
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
          stream.Write(msField.GetBuffer(), 0, (int)msField.Length);
        }
      }
      if (instance.CharacterCode != null)
      {
        stream.WriteByte(50);
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.CharacterCode));
      }
      // A null or empty list emits nothing and reads back as an empty list.
      if(instance.RevivalCharsCode != null)
      {
        foreach (var i in instance.RevivalCharsCode)
        {
          stream.WriteByte(58);
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(i));
        }
      }

      global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
    }

    #region Public Static methods

    /// <summary>
    /// ToArray returns a copy of just the written bytes.
    /// </summary>
    public static byte[] SerializeToBytes(TurnInfo instance)
    {
      using (var ms = new global::System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Body bytes are built first to know their count. For example, a 5-byte body is written as 05
    /// followed by the five bytes.
    /// </summary>
    public static void SerializeLengthDelimited(global::System.IO.Stream stream, TurnInfo instance)
    {
      var data = SerializeToBytes(instance);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }

    #endregion

  }

}
