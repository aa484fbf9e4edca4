/*
 * Converts a record holding an integer cycle count, a list of strings and one nested Skill message
 * to and from the Protocol Buffers wire format, using the SilentOrbit ProtocolParser helpers. Each
 * public reader creates or accepts an instance and ends in one of three decoding loops. The loops
 * share one key dispatch and differ only in where they stop: at end of stream, at the end given by
 * a varint length prefix, or after a length the caller passes. Known keys are decoded inline and
 * any other field is skipped rather than rejected. Serialize borrows a scratch stream from the
 * shared ProtocolParser.Stack to size the nested Skill before writing it, and SerializeToBytes and
 * SerializeLengthDelimited build on Serialize.
 */
namespace BattleProto
{

  [global::System.Serializable]
  public class PreparationEffect
  {
    /// <summary>
    /// Default constructor.
    /// </summary>
    public PreparationEffect()
    {
    }

    /// <summary>
    /// Carried as varint field 1. A negative value is sign-extended to 64 bits on write, so -1
    /// takes ten bytes, and the int cast on read restores -1.
    /// </summary>
    public int DisableCycle { get; set; }

    /// <summary>
    /// Readers create this list when it is null and only ever append to it. Decoding into an
    /// instance that already holds entries keeps the old entries ahead of the new ones.
    /// </summary>
    public global::System.Collections.Generic.List<string> EffectReaction { get; set; }

    public BattleProto.Skill UsedSkill { get; set; }

    #region Public Static methods

    public static PreparationEffect Deserialize(global::System.IO.Stream stream)
    {
      var instance = new PreparationEffect();
      Deserialize(stream, instance);
      return instance;
    }

    public static PreparationEffect DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      var instance = new PreparationEffect();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static PreparationEffect DeserializeLength(global::System.IO.Stream stream, int length)
    {
      var instance = new PreparationEffect();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static PreparationEffect Deserialize(byte[] buffer)
    {
      var instance = new PreparationEffect();
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Merges into the given instance. DisableCycle is overwritten only if it is present in the
    /// buffer, strings are appended to the list, and an existing UsedSkill is merged rather than
    /// replaced.
    /// </summary>
    public static PreparationEffect Deserialize(byte[] buffer, PreparationEffect instance)
    {
      using (var ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static PreparationEffect Deserialize(global::System.IO.Stream stream, PreparationEffect instance)
    {
      // The list is created up front because the field-2 case calls Add without a null check.
      if(instance.EffectReaction == null)
        instance.EffectReaction = new global::System.Collections.Generic.List<string>();
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        
        // A key byte is (field number << 3) | wire type. So 8 is field 1 as a varint, 18 is field
        // 2 length-delimited and 26 is field 3 length-delimited. These one-byte keys cover fields
        // 1 to 15.
        switch (keyByte)
        {
          case 8:
            instance.DisableCycle = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.EffectReaction.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
            continue;
          case 26:
            if(instance.UsedSkill == null)
              instance.UsedSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
            else
              BattleProto.Skill.DeserializeLengthDelimited(stream, instance.UsedSkill);
            continue;
          default:
            // Any other byte may be the first byte of a multi-byte key or belong to an unknown
            // field, and ReadKey decodes the rest of the key from the stream.
            var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            uint field = key.Field;
            // Field number 0 never appears in valid data, so seeing it means the reader has lost
            // its place in the stream.
            if (field == 0)
              throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

            global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
            continue;
        }
      }
    
      return instance;
    }

    public static PreparationEffect DeserializeLengthDelimited(global::System.IO.Stream stream, PreparationEffect instance)
    {
      if(instance.EffectReaction == null)
        instance.EffectReaction = new global::System.Collections.Generic.List<string>();
      // The prefix gives a relative length, and adding the position after the prefix turns it into
      // an absolute end. For example, length 12 with Position 40 after the prefix gives limit 52.
      // The stream must therefore support Position.
      long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        // Inside the limit, running out of data means the message was cut short, so it is an error
        // here rather than a normal exit.
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.DisableCycle = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.EffectReaction.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
            continue;
          case 26:
            if(instance.UsedSkill == null)
              instance.UsedSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
            else
              BattleProto.Skill.DeserializeLengthDelimited(stream, instance.UsedSkill);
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
      
      // A field whose payload crosses the limit leaves Position beyond it, for example a 10-byte
      // string that starts 3 bytes before the end. This check catches that case after the loop
      // ends.
      if (stream.Position != limit)
        throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
      return instance;
    }

    public static PreparationEffect DeserializeLength(global::System.IO.Stream stream, int length, PreparationEffect instance)
    {
      if(instance.EffectReaction == null)
        instance.EffectReaction = new global::System.Collections.Generic.List<string>();
      long limit = stream.Position + length;
      while (stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          throw new global::System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 8:
            instance.DisableCycle = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
            continue;
          case 18:
            instance.EffectReaction.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
            continue;
          case 26:
            if(instance.UsedSkill == null)
              instance.UsedSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
            else
              BattleProto.Skill.DeserializeLengthDelimited(stream, instance.UsedSkill);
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

    public static void Serialize(global::System.IO.Stream stream, PreparationEffect instance)
    {
      // Borrows a scratch stream from the shared pool. The nested Skill bytes go there first so
      // their length is known before they are copied out, and the stream is pushed back at the
      // end.
      var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
      stream.WriteByte(8);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.DisableCycle);
      if(instance.EffectReaction != null)
      {
        foreach (var i in instance.EffectReaction)
        {
          stream.WriteByte(18);
          global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(i));
        }
      }
      if (instance.UsedSkill != null)
      {
        stream.WriteByte(26);
        msField.SetLength(0);
        BattleProto.Skill.Serialize(msField, instance.UsedSkill);
        // The varint length must come before the bytes, which is why the Skill was serialized into
        // the scratch stream first.
        global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
        stream.Write(msField.GetBuffer(), 0, (int)msField.Length);
      }

      global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
    }

    #region Public Static methods

    public static byte[] SerializeToBytes(PreparationEffect instance)
    {
      using (var ms = new global::System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Serializes to a byte array first to learn its size. For example, a 300-byte body is written
    /// as the prefix AC 02 followed by the 300 bytes.
    /// </summary>
    public static void SerializeLengthDelimited(global::System.IO.Stream stream, PreparationEffect instance)
    {
      var data = SerializeToBytes(instance);
      global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }

    #endregion

  }

}
