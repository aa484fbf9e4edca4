/*
 * Defines one game network message whose properties map to protocol buffer fields, and encodes and
 * decodes that binary form by hand. Reading goes through a Deserialize overload, which calls
 * PrepareForRead and then passes each key byte to ReadField until the stream ends or a length
 * limit is reached. ReadField decodes one-byte keys for fields 1 to 15 directly and hands longer
 * keys to ProtocolParser. Serialize writes fields in field-number order. Each nested message is
 * first written into a MemoryStream taken from ProtocolParser.Stack, so its length can be written
 * ahead of it.
 */
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace GameProto
{
  /// <summary>
  /// Each property is one protocol buffer field, and nested payloads stay null until set or read.
  /// Nothing in this class ties the value of code to which payloads are present.
  /// </summary>
  [global::System.Serializable]
  public class Message 
  {
    /// <summary>
    /// Values travel as varints of their integer value in field 1, so renumbering them breaks
    /// compatibility with existing peers. Reading casts any number to Code without a check, so
    /// values with no named member can appear.
    /// </summary>
    public enum Code
    {
      NONE = 0,
      START = 1,
      ATK = 2,
      END = 3,
      TURN = 4,
      NEXT_TURN = 5,
      TURN_COOP = 6,
      FEVER = 7,
      PLAYER_SPECIAL_SKILL = 8,
      CONTROL_SPECIAL_SKILL = 9,
      ENEMY_SPECIAL_SKILL = 10,
      STAMP = 11,
      REVIVAL = 12
    }
    
    /// <summary>
    /// Field 1. It is always written, even when it is NONE.
    /// </summary>
    private GameProto.Message.Code _code;
    public GameProto.Message.Code code
    {
      get { return _code; }
      set { _code = value; }
    }

    /// <summary>
    /// Field 2. Serialize throws ArgumentNullException when this is null.
    /// </summary>
    private string _UserId;
    public string UserId
    {
      get { return _UserId; }
      set { _UserId = value; }
    }

    private GameProto.Start _Start;
    public GameProto.Start Start
    {
      get { return _Start; }
      set { _Start = value; }
    }

    private GameProto.Attack _Attack;
    public GameProto.Attack Attack
    {
      get { return _Attack; }
      set { _Attack = value; }
    }

    private GameProto.End _End;
    public GameProto.End End
    {
      get { return _End; }
      set { _End = value; }
    }

    private GameProto.NextTurn _Next;
    public GameProto.NextTurn Next
    {
      get { return _Next; }
      set { _Next = value; }
    }

    private GameProto.Turn _Turn;
    public GameProto.Turn Turn
    {
      get { return _Turn; }
      set { _Turn = value; }
    }

    /// <summary>
    /// Field 8. It uses the same Turn type as field 7 but has its own key byte, 66.
    /// </summary>
    private GameProto.Turn _TurnCoop;
    public GameProto.Turn TurnCoop
    {
      get { return _TurnCoop; }
      set { _TurnCoop = value; }
    }

    private GameProto.TurnFever _TurnFever;
    public GameProto.TurnFever TurnFever
    {
      get { return _TurnFever; }
      set { _TurnFever = value; }
    }

    private GameProto.SpecialSkill _PlayerSpecialSkill;
    public GameProto.SpecialSkill PlayerSpecialSkill
    {
      get { return _PlayerSpecialSkill; }
      set { _PlayerSpecialSkill = value; }
    }

    private GameProto.ControlSpecialSkill _ControlSpecialSkill;
    public GameProto.ControlSpecialSkill ControlSpecialSkill
    {
      get { return _ControlSpecialSkill; }
      set { _ControlSpecialSkill = value; }
    }

    /// <summary>
    /// Field 12. It shares the SpecialSkill type with field 10.
    /// </summary>
    private GameProto.SpecialSkill _EnemySpecialSkill;
    public GameProto.SpecialSkill EnemySpecialSkill
    {
      get { return _EnemySpecialSkill; }
      set { _EnemySpecialSkill = value; }
    }

    private GameProto.Stamp _Stamp;
    public GameProto.Stamp Stamp
    {
      get { return _Stamp; }
      set { _Stamp = value; }
    }

    /// <summary>
    /// Field 14, a repeated field in which each Monster is written as its own key-prefixed entry.
    /// Reading appends to the list, so deserializing into a reused instance adds to the entries
    /// already there.
    /// </summary>
    private global::System.Collections.Generic.List<GameProto.Monster> _Revival;
    public global::System.Collections.Generic.List<GameProto.Monster> Revival
    {
      get { return _Revival; }
      set { _Revival = value; }
    }

    /// <summary>
    /// Field 15 is always written. PrepareForRead resets it to None before every read, so a stream
    /// without this field yields None.
    /// </summary>
    private GameProto.RPCMode _RpcMode;
    public GameProto.RPCMode RpcMode
    {
      get { return _RpcMode; }
      set { _RpcMode = value; }
    }

    /// <summary>
    /// Fields 16 to 20 start here and need two-byte keys on the wire.
    /// </summary>
    private string _NetworkView;
    public string NetworkView
    {
      get { return _NetworkView; }
      set { _NetworkView = value; }
    }

    private string _Rpc;
    public string Rpc
    {
      get { return _Rpc; }
      set { _Rpc = value; }
    }

    private string _NetworkViewTest;
    public string NetworkViewTest
    {
      get { return _NetworkViewTest; }
      set { _NetworkViewTest = value; }
    }

    /// <summary>
    /// Field 19. The ulong cast turns -1 into a 10-byte varint, and the (int) cast on read turns it
    /// back into -1.
    /// </summary>
    private int _TargetIdx;
    public int TargetIdx
    {
      get { return _TargetIdx; }
      set { _TargetIdx = value; }
    }

    private int _TeamChoseTarget;
    public int TeamChoseTarget
    {
      get { return _TeamChoseTarget; }
      set { _TeamChoseTarget = value; }
    }

    public static Message Deserialize(System.IO.Stream stream)
    {
      Message instance = new Message();
      Deserialize(stream, instance);
      return instance;
    }

    public static Message DeserializeLengthDelimited(System.IO.Stream stream)
    {
      Message instance = new Message();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static Message DeserializeLength(System.IO.Stream stream, int length)
    {
      Message instance = new Message();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static Message Deserialize(byte[] buffer)
    {
      Message instance = new Message();
      using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static Message Deserialize(byte[] buffer, Message instance)
    {
      using (System.IO.MemoryStream ms = new System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static Message Deserialize(System.IO.Stream stream, Message instance)
    {
      PrepareForRead(instance);
      while (true)
      {
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        ReadField(stream, keyByte, instance);
      }
      return instance;
    }

    public static Message DeserializeLengthDelimited(System.IO.Stream stream, Message instance)
    {
      PrepareForRead(instance);
      // The varint prefix gives the body length, which is made absolute by adding it to the
      // position after the prefix. For example, a prefix byte 10 read at position 0 leaves
      // Position at 1, so the limit is 11. The stream must support Position.
      long limit = ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      ReadUntil(stream, limit, instance);
      return instance;
    }

    public static Message DeserializeLength(System.IO.Stream stream, int length, Message instance)
    {
      PrepareForRead(instance);
      // The caller supplies the body length, so no prefix is read here.
      long limit = stream.Position + length;
      ReadUntil(stream, limit, instance);
      return instance;
    }

    /// <summary>
    /// Runs before every read so that Revival can be appended to and RpcMode has a default when
    /// field 15 is absent.
    /// </summary>
    private static void PrepareForRead(Message instance)
    {
      if (instance.Revival == null)
        instance.Revival = new List<GameProto.Monster>();
      instance.RpcMode = GameProto.RPCMode.None;
    }

    private static void ReadUntil(System.IO.Stream stream, long limit, Message instance)
    {
      while (true)
      {
        // Landing exactly on the limit means the message is complete. Going past it means the last
        // field's data ran beyond the declared length.
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          throw new ProtocolBufferException("Read past max limit");
        }
        int keyByte = stream.ReadByte();
        // End of stream before the limit means the input is truncated.
        if (keyByte == -1)
          throw new System.IO.EndOfStreamException();
        ReadField(stream, keyByte, instance);
      }
    }

    private static void ReadField(System.IO.Stream stream, int keyByte, Message instance)
    {
      // A key byte is field << 3 | wire type. For example, 8 is field 1 as a varint, 26 is field 3
      // length-delimited, and 120 is field 15 as a varint. Only fields up to 15 fit in one key
      // byte.
      switch (keyByte)
      {
        case 8:
          instance.code = (GameProto.Message.Code)(int)ProtocolParser.ReadUInt64(stream);
          return;
        case 18:
          instance.UserId = ProtocolParser.ReadString(stream);
          return;
        case 26:
          // An existing Start is merged into rather than replaced, and the same pattern holds for
          // every nested field below.
          if (instance.Start == null)
            instance.Start = GameProto.Start.DeserializeLengthDelimited(stream);
          else
            GameProto.Start.DeserializeLengthDelimited(stream, instance.Start);
          return;
        case 34:
          if (instance.Attack == null)
            instance.Attack = GameProto.Attack.DeserializeLengthDelimited(stream);
          else
            GameProto.Attack.DeserializeLengthDelimited(stream, instance.Attack);
          return;
        case 42:
          if (instance.End == null)
            instance.End = GameProto.End.DeserializeLengthDelimited(stream);
          else
            GameProto.End.DeserializeLengthDelimited(stream, instance.End);
          return;
        case 50:
          if (instance.Next == null)
            instance.Next = GameProto.NextTurn.DeserializeLengthDelimited(stream);
          else
            GameProto.NextTurn.DeserializeLengthDelimited(stream, instance.Next);
          return;
        case 58:
          if (instance.Turn == null)
            instance.Turn = GameProto.Turn.DeserializeLengthDelimited(stream);
          else
            GameProto.Turn.DeserializeLengthDelimited(stream, instance.Turn);
          return;
        case 66:
          if (instance.TurnCoop == null)
            instance.TurnCoop = GameProto.Turn.DeserializeLengthDelimited(stream);
          else
            GameProto.Turn.DeserializeLengthDelimited(stream, instance.TurnCoop);
          return;
        case 74:
          if (instance.TurnFever == null)
            instance.TurnFever = GameProto.TurnFever.DeserializeLengthDelimited(stream);
          else
            GameProto.TurnFever.DeserializeLengthDelimited(stream, instance.TurnFever);
          return;
        case 82:
          if (instance.PlayerSpecialSkill == null)
            instance.PlayerSpecialSkill = GameProto.SpecialSkill.DeserializeLengthDelimited(stream);
          else
            GameProto.SpecialSkill.DeserializeLengthDelimited(stream, instance.PlayerSpecialSkill);
          return;
        case 90:
          if (instance.ControlSpecialSkill == null)
            instance.ControlSpecialSkill = GameProto.ControlSpecialSkill.DeserializeLengthDelimited(stream);
          else
            GameProto.ControlSpecialSkill.DeserializeLengthDelimited(stream, instance.ControlSpecialSkill);
          return;
        case 98:
          if (instance.EnemySpecialSkill == null)
            instance.EnemySpecialSkill = GameProto.SpecialSkill.DeserializeLengthDelimited(stream);
          else
            GameProto.SpecialSkill.DeserializeLengthDelimited(stream, instance.EnemySpecialSkill);
          return;
        case 106:
          if (instance.Stamp == null)
            instance.Stamp = GameProto.Stamp.DeserializeLengthDelimited(stream);
          else
            GameProto.Stamp.DeserializeLengthDelimited(stream, instance.Stamp);
          return;
        case 114:
          instance.Revival.Add(GameProto.Monster.DeserializeLengthDelimited(stream));
          return;
        case 120:
          instance.RpcMode = (GameProto.RPCMode)(int)ProtocolParser.ReadUInt64(stream);
          return;
      }

      // Reached for keys whose first byte is 128 or more, which means fields 16 and up, and for
      // fields 1 to 15 arriving with an unexpected wire type. ReadKey completes the varint key
      // starting from the byte already read.
      Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
      switch (key.Field)
      {
        case 0:
          throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
        case 16:
          if (key.WireType == Wire.LengthDelimited)
            instance.NetworkView = ProtocolParser.ReadString(stream);
          return;
        case 17:
          if (key.WireType == Wire.LengthDelimited)
            instance.Rpc = ProtocolParser.ReadString(stream);
          return;
        // This 18 is a field number, not the one-byte key 18 that ReadField decodes as UserId
        // above.
        case 18:
          if (key.WireType == Wire.LengthDelimited)
            instance.NetworkViewTest = ProtocolParser.ReadString(stream);
          return;
        case 19:
          if (key.WireType == Wire.Varint)
            instance.TargetIdx = (int)ProtocolParser.ReadUInt64(stream);
          return;
        case 20:
          if (key.WireType == Wire.Varint)
            instance.TeamChoseTarget = (int)ProtocolParser.ReadUInt64(stream);
          return;
        default:
          // Unknown fields are skipped according to their wire type, so extra fields from a peer
          // do not stop parsing.
          ProtocolParser.SkipKey(stream, key);
          return;
      }
    }

    public static void Serialize(System.IO.Stream stream, Message instance)
    {
      // One scratch buffer serves every nested write in this call and is pushed back at the end.
      System.IO.MemoryStream buffer = ProtocolParser.Stack.Pop();

      stream.WriteByte(8);
      ProtocolParser.WriteUInt64(stream, (ulong)(int)instance.code);

      if (instance.UserId == null)
        throw new System.ArgumentNullException("UserId", "Required by proto specification.");
      stream.WriteByte(18);
      ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.UserId));

      if (instance.Start != null)
        WriteMessage(stream, buffer, 26, instance.Start, GameProto.Start.Serialize);
      if (instance.Attack != null)
        WriteMessage(stream, buffer, 34, instance.Attack, GameProto.Attack.Serialize);
      if (instance.End != null)
        WriteMessage(stream, buffer, 42, instance.End, GameProto.End.Serialize);
      if (instance.Next != null)
        WriteMessage(stream, buffer, 50, instance.Next, GameProto.NextTurn.Serialize);
      if (instance.Turn != null)
        WriteMessage(stream, buffer, 58, instance.Turn, GameProto.Turn.Serialize);
      if (instance.TurnCoop != null)
        WriteMessage(stream, buffer, 66, instance.TurnCoop, GameProto.Turn.Serialize);
      if (instance.TurnFever != null)
        WriteMessage(stream, buffer, 74, instance.TurnFever, GameProto.TurnFever.Serialize);
      if (instance.PlayerSpecialSkill != null)
        WriteMessage(stream, buffer, 82, instance.PlayerSpecialSkill, GameProto.SpecialSkill.Serialize);
      if (instance.ControlSpecialSkill != null)
        WriteMessage(stream, buffer, 90, instance.ControlSpecialSkill, GameProto.ControlSpecialSkill.Serialize);
      if (instance.EnemySpecialSkill != null)
        WriteMessage(stream, buffer, 98, instance.EnemySpecialSkill, GameProto.SpecialSkill.Serialize);
      if (instance.Stamp != null)
        WriteMessage(stream, buffer, 106, instance.Stamp, GameProto.Stamp.Serialize);
      if (instance.Revival != null)
      {
        foreach (GameProto.Monster monster in instance.Revival)
          WriteMessage(stream, buffer, 114, monster, GameProto.Monster.Serialize);
      }

      // 120 is field 15 as a varint.
      stream.WriteByte(120);
      ProtocolParser.WriteUInt64(stream, (ulong)(int)instance.RpcMode);

      if (instance.NetworkView != null)
      {
        // The bytes 130, 1 are the varint encoding of 130, which is (16 << 3) | 2: field 16,
        // length-delimited.
        stream.WriteByte(130);
        stream.WriteByte(1);
        ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.NetworkView));
      }
      if (instance.Rpc != null)
      {
        // 138 with 1 is (17 << 3) | 2.
        stream.WriteByte(138);
        stream.WriteByte(1);
        ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Rpc));
      }
      if (instance.NetworkViewTest != null)
      {
        // 146 with 1 is (18 << 3) | 2.
        stream.WriteByte(146);
        stream.WriteByte(1);
        ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.NetworkViewTest));
      }

      // 152 with 1 is (19 << 3) | 0, a varint field. TargetIdx and TeamChoseTarget are always
      // written.
      stream.WriteByte(152);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.TargetIdx);

      // 160 with 1 is (20 << 3) | 0.
      stream.WriteByte(160);
      stream.WriteByte(1);
      ProtocolParser.WriteUInt64(stream, (ulong)instance.TeamChoseTarget);

      ProtocolParser.Stack.Push(buffer);
    }

    /// <summary>
    /// Writes a key, then a length-prefixed body. The body is serialized into the shared buffer
    /// first, because its length must be known before it can be written.
    /// </summary>
    private static void WriteMessage<T>(System.IO.Stream stream, System.IO.MemoryStream buffer, byte key, T value, System.Action<System.IO.Stream, T> serialize)
    {
      stream.WriteByte(key);
      // The buffer is reused across fields, so it has to be cleared first or the previous field's
      // bytes would be counted and copied again.
      buffer.SetLength(0L);
      serialize(buffer, value);
      uint length = (uint)buffer.Length;
      ProtocolParser.WriteUInt32(stream, length);
      // GetBuffer returns the backing array, which can be longer than Length, so only the first
      // length bytes are copied.
      stream.Write(buffer.GetBuffer(), 0, (int)length);
    }

    /// <summary>
    /// The result has no length prefix, so it is read back with a Deserialize(byte[]) overload.
    /// </summary>
    public static byte[] SerializeToBytes(Message instance)
    {
      using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }

    /// <summary>
    /// Serializes into an array first to learn its size, then writes that size as a varint prefix.
    /// DeserializeLengthDelimited reads this format back.
    /// </summary>
    public static void SerializeLengthDelimited(System.IO.Stream stream, Message instance)
    {
      byte[] data = SerializeToBytes(instance);
      ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }
  }

}
