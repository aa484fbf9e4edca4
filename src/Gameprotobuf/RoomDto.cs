/*
 * Converts a room record to and from the protocol buffers wire format using the SilentOrbit
 * ProtocolBuffers helpers. Decoding runs through three loops that share one field table.
 * Deserialize reads until the stream ends, DeserializeLengthDelimited first reads a varint byte
 * count, and DeserializeLength takes the count from the caller. The convenience overloads only
 * create an instance or wrap a byte array in a MemoryStream before calling one of these loops.
 * Serialize writes fields in ascending field-number order, and SerializeLengthDelimited adds the
 * prefix that DeserializeLengthDelimited expects.
 */
using Pb = global::SilentOrbit.ProtocolBuffers;
using scg = global::System.Collections.Generic;
namespace Gameprotobuf {
  #region Messages
  [global::System.Serializable]
  public class RoomDto {
    /// <summary>
    /// Field 1, UTF-8 text with a length prefix. It is the only property that Serialize refuses to
    /// write when it is null.
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// Field 2, sent as the enum's numeric value in a varint. Each decode sets it to Available
    /// first, so a message without field 2 yields Available.
    /// </summary>
    public global::Gameprotobuf.RoomStatus Status { get; set; }

    /// <summary>
    /// Field 3, a bool varint. Serialize always writes it, even when it is false.
    /// </summary>
    public bool RequirePasscode { get; set; }

    /// <summary>
    /// Field 4. Serialize leaves it out when it is null.
    /// </summary>
    public string Passcode { get; set; }

    /// <summary>
    /// Field 5. Serialize leaves it out when it is null.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Field 6, a plain unsigned varint read and written through the 32-bit helpers.
    /// </summary>
    public uint NoCurrentPlayers { get; set; }

    /// <summary>
    /// Field 7. It is written as the ulong reinterpretation of the long, so -1 goes out as a
    /// ten-byte varint and the (long) cast on read restores -1. It is reset to 0 before each
    /// decode, as are MaxPoint and RoomPoint.
    /// </summary>
    public long MinPoint { get; set; }

    /// <summary>
    /// Field 8, encoded the same way as MinPoint.
    /// </summary>
    public long MaxPoint { get; set; }

    /// <summary>
    /// Field 9, encoded the same way as MinPoint.
    /// </summary>
    public long RoomPoint { get; set; }

    /// <summary>
    /// Field 10. Serialize leaves it out when it is null.
    /// </summary>
    public string PointType { get; set; }

    /// <summary>
    /// Field 11. Serialize leaves it out when it is null.
    /// </summary>
    public string Master { get; set; }

    /// <summary>
    /// Field 12. It is read through ReadUInt64 and narrowed with an int cast, which in the default
    /// unchecked context keeps only the low 32 bits.
    /// </summary>
    public int MaxPlayerA { get; set; }

    /// <summary>
    /// Field 13, encoded the same way as MaxPlayerA.
    /// </summary>
    public int MaxPlayerB { get; set; }

    /// <summary>
    /// Field 14, an enum sent as a varint. Unlike Status, it is not reset before a decode.
    /// </summary>
    public global::Gameprotobuf.RoomType RoomType { get; set; }

    /// <summary>
    /// Field 15, the highest field whose key fits in one byte (0x78). It is reset to false before
    /// each decode.
    /// </summary>
    public bool CheckFriend { get; set; }

    /// <summary>
    /// Field 16, the first field that needs the two-byte key 0x82 0x01.
    /// </summary>
    public string LobbyId { get; set; }

    /// <summary>
    /// Field 17. Serialize leaves it out when it is null.
    /// </summary>
    public string StageId { get; set; }

    /// <summary>
    /// Field 18. The raw bytes are copied as they are, with no text encoding, and the property is
    /// left out when it is null.
    /// </summary>
    public byte[] CustomData { get; set; }

    /// <summary>
    /// Field 19, a varint that is always written and is not reset before a decode.
    /// </summary>
    public long CreatedAt { get; set; }

    /// <summary>
    /// Field 20. Each element is a nested message with its own key and length prefix, and decoding
    /// appends elements without clearing the list.
    /// </summary>
    public scg::List<global::Gameprotobuf.SortedField> SortedFields { get; set; }

    /// <summary>
    /// Field 21, encoded the same way as MaxPlayerA.
    /// </summary>
    public int WinRate { get; set; }

    /// <summary>
    /// Field 22. Serialize leaves it out when it is null.
    /// </summary>
    public string MonsterLeaderAttribute { get; set; }

    /// <summary>
    /// Field 23. Each string is written with its own key rather than packed, and a null element
    /// makes Encoding.UTF8.GetBytes throw during Serialize.
    /// </summary>
    public scg::List<string> AttributeTypeFilter { get; set; }

    /// <summary>
    /// Field 24, a bool varint that is always written.
    /// </summary>
    public bool AllowSearch { get; set; }

    /// <summary>
    /// Field 25, encoded the same way as MaxPlayerA.
    /// </summary>
    public int AtLeastPlayer { get; set; }

    /// <summary>
    /// Field 26. Serialize leaves it out when it is null.
    /// </summary>
    public string Message { get; set; }

    /// <summary>
    /// Field 27, a bool varint that is always written.
    /// </summary>
    public bool CheckGuild { get; set; }

    /// <summary>
    /// Field 28. Serialize leaves it out when it is null.
    /// </summary>
    public string GuildId { get; set; }

    /// <summary>
    /// Field 29, a bool varint that is always written.
    /// </summary>
    public bool IsPvpArenaRule { get; set; }

    /// <summary>
    /// Field 30. Serialize leaves it out when it is null.
    /// </summary>
    public string MutualGuildId { get; set; }

    /// <summary>
    /// Field 31, a bool varint that is always written.
    /// </summary>
    public bool IsNotifyInGuild { get; set; }

    /// <summary>
    /// Field 32, whose key is 0x80 0x02 (the varint for 256, which is 32 shifted left by 3 with
    /// wire type 0).
    /// </summary>
    public bool BattleStarted { get; set; }

    /// <summary>
    /// Field 33, a bool varint that is always written.
    /// </summary>
    public bool IsHeroChallengeMode { get; set; }

    /// <summary>
    /// Field 34, repeated strings written one key per element, using the key 0x92 0x02.
    /// </summary>
    public scg::List<string> BlackList { get; set; }

    /// <summary>
    /// Reads fields until the stream reports end of data, so the stream must hold this one message
    /// and nothing after it.
    /// </summary>
    public static RoomDto Deserialize(global::System.IO.Stream stream)
    {
      RoomDto instance = new RoomDto();
      Deserialize(stream, instance);
      return instance;
    }

    /// <summary>
    /// Expects a varint byte count in front of the message body and consumes exactly that many
    /// bytes after it.
    /// </summary>
    public static RoomDto DeserializeLengthDelimited(global::System.IO.Stream stream)
    {
      RoomDto instance = new RoomDto();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    /// <summary>
    /// For callers that have already read the length themselves and pass it in.
    /// </summary>
    public static RoomDto DeserializeLength(global::System.IO.Stream stream, int length)
    {
      RoomDto instance = new RoomDto();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    /// <summary>
    /// Wraps the array in a MemoryStream and reads it to the end, so the whole array must be one
    /// message with no length prefix.
    /// </summary>
    public static RoomDto Deserialize(byte[] buffer)
    {
      RoomDto instance = new RoomDto();
      using(global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Decodes into an existing instance. Values it already holds survive for any field the buffer
    /// omits, except the five scalars reset at the start of decoding, and decoded list entries are
    /// appended to its lists.
    /// </summary>
    public static RoomDto Deserialize(byte[] buffer, RoomDto instance)
    {
      using(global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// The core unbounded decoder. A protobuf key is (field &lt;&lt; 3) | wire type, so it tries
    /// each key first as a single byte: 10 is field 1 length-delimited and 120 is field 15 varint.
    /// Bytes with no match fall through to ReadKey, which decodes the full varint key for the
    /// second switch; this includes every byte of 128 or more, since such a byte starts a
    /// multi-byte key.
    /// </summary>
    public static RoomDto Deserialize(global::System.IO.Stream stream, RoomDto instance)
    {
      
      // Only these five scalars are reset. Other scalar properties keep whatever the instance
      // already held, and the lists are created only when null, so decoding into a reused instance
      // adds to the entries it already has.
      instance.Status = RoomStatus.Available;
      instance.MinPoint = 0L;
      instance.MaxPoint = 0L;
      instance.RoomPoint = 0L;
      instance.CheckFriend = false;
      if(instance.SortedFields == null)
        instance.SortedFields = new System.Collections.Generic.List<Gameprotobuf.SortedField>();
      if(instance.AttributeTypeFilter == null)
        instance.AttributeTypeFilter = new System.Collections.Generic.List<string>();
      if(instance.BlackList == null)
        instance.BlackList = new System.Collections.Generic.List<string>();
      while (true)
      {
        // Reaching end of stream at a key boundary is the normal end of the message, so any bytes
        // after the message would be read as more fields.
        int keyByte = stream.ReadByte();
        if (keyByte == -1)
          break;
        switch (keyByte)
        {
          // This switch is the fast path for one-byte keys. Each continue restarts the while loop,
          // so the multi-byte key handling below is skipped.
          case 10:
            instance.Id = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.Status = (Gameprotobuf.RoomStatus) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.RequirePasscode = Pb.ProtocolParser.ReadBool(stream);
            continue;
          case 34:
            instance.Passcode = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.Name = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 48:
            instance.NoCurrentPlayers = Pb.ProtocolParser.ReadUInt32(stream);
            continue;
          case 56:
            instance.MinPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 64:
            instance.MaxPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 72:
            instance.RoomPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 82:
            instance.PointType = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 90:
            instance.Master = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 96:
            instance.MaxPlayerA = (int) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.MaxPlayerB = (int) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.RoomType = (Gameprotobuf.RoomType) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.CheckFriend = Pb.ProtocolParser.ReadBool(stream);
            continue;
        }
        
            // Reached for multi-byte keys and for fields 1 to 15 that arrive with an unexpected
            // wire type. Those fields match no case below and are skipped through SkipKey.
            Pb.Key key = Pb.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field) 
            {
              // Protobuf field numbers start at 1, so a zero here means the bytes are misaligned
              // and decoding stops.
              case 0: throw new Pb.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
              // From field 16 on, a value is read only when its wire type matches. For example,
              // field 16 arrives as bytes 0x82 0x01, which ReadKey turns into 130: field 16, wire
              // type 2.
              case 16:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.LobbyId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 17:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.StageId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 18:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.CustomData = Pb.ProtocolParser.ReadBytes(stream);
                  continue;
                }
                break;
              case 19:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.CreatedAt = (long) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 20:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  // Each occurrence is a nested message with its own length prefix. SortedField's
                  // length-delimited decoder reads it and the result is appended to the list.
                  instance.SortedFields.Add(Gameprotobuf.SortedField.DeserializeLengthDelimited(stream));
                  continue;
                }
                break;
              case 21:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.WinRate = (int) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 22:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.MonsterLeaderAttribute = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 23:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  // Repeated strings are appended one per key, in the order they appear in the
                  // stream.
                  instance.AttributeTypeFilter.Add(Pb.ProtocolParser.ReadString(stream));
                  continue;
                }
                break;
              case 24:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.AllowSearch = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 25:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.AtLeastPlayer = (int) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 26:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.Message = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 27:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.CheckGuild = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 28:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.GuildId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 29:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsPvpArenaRule = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 30:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.MutualGuildId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 31:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsNotifyInGuild = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 32:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.BattleStarted = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 33:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsHeroChallengeMode = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 34:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.BlackList.Add(Pb.ProtocolParser.ReadString(stream));
                  continue;
                }
                break;
              // Unknown field numbers are skipped according to their wire type, so messages that
              // carry extra fields still decode.
              default:
                Pb.ProtocolParser.SkipKey(stream, key);
                break;
            }
      }
    
      return instance;
    }

    /// <summary>
    /// Uses the same field handling as the unbounded decoder but stops at a varint length prefix.
    /// For example, a prefix of 5 read at position 0 leaves the stream at position 1, so limit
    /// becomes 6. The stream must support Position.
    /// </summary>
    public static RoomDto DeserializeLengthDelimited(global::System.IO.Stream stream, RoomDto instance)
    {
      
      instance.Status = RoomStatus.Available;
      instance.MinPoint = 0L;
      instance.MaxPoint = 0L;
      instance.RoomPoint = 0L;
      instance.CheckFriend = false;
      if(instance.SortedFields == null)
        instance.SortedFields = new System.Collections.Generic.List<Gameprotobuf.SortedField>();
      if(instance.AttributeTypeFilter == null)
        instance.AttributeTypeFilter = new System.Collections.Generic.List<string>();
      if(instance.BlackList == null)
        instance.BlackList = new System.Collections.Generic.List<string>();
      // The prefix is read as a 32-bit varint and then added to the position just after the
      // prefix, which makes limit an absolute stream offset.
      long limit = Pb.ProtocolParser.ReadUInt32(stream);
      limit += stream.Position;
      while(stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        // Inside a bounded body, end of stream means the data was cut short, so this throws
        // instead of ending quietly.
        if (keyByte == -1)
          throw new System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.Id = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.Status = (Gameprotobuf.RoomStatus) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.RequirePasscode = Pb.ProtocolParser.ReadBool(stream);
            continue;
          case 34:
            instance.Passcode = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.Name = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 48:
            instance.NoCurrentPlayers = Pb.ProtocolParser.ReadUInt32(stream);
            continue;
          case 56:
            instance.MinPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 64:
            instance.MaxPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 72:
            instance.RoomPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 82:
            instance.PointType = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 90:
            instance.Master = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 96:
            instance.MaxPlayerA = (int) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.MaxPlayerB = (int) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.RoomType = (Gameprotobuf.RoomType) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.CheckFriend = Pb.ProtocolParser.ReadBool(stream);
            continue;
        }
        
            Pb.Key key = Pb.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field) 
            {
              // Protobuf field numbers start at 1, so a zero here means the bytes are misaligned
              // and decoding stops.
              case 0: throw new Pb.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
              case 16:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.LobbyId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 17:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.StageId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 18:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.CustomData = Pb.ProtocolParser.ReadBytes(stream);
                  continue;
                }
                break;
              case 19:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.CreatedAt = (long) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 20:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.SortedFields.Add(Gameprotobuf.SortedField.DeserializeLengthDelimited(stream));
                  continue;
                }
                break;
              case 21:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.WinRate = (int) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 22:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.MonsterLeaderAttribute = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 23:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.AttributeTypeFilter.Add(Pb.ProtocolParser.ReadString(stream));
                  continue;
                }
                break;
              case 24:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.AllowSearch = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 25:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.AtLeastPlayer = (int) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 26:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.Message = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 27:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.CheckGuild = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 28:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.GuildId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 29:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsPvpArenaRule = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 30:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.MutualGuildId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 31:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsNotifyInGuild = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 32:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.BattleStarted = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 33:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsHeroChallengeMode = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 34:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.BlackList.Add(Pb.ProtocolParser.ReadString(stream));
                  continue;
                }
                break;
              // Unknown fields are skipped here too. Their bytes count toward the limit because
              // the loop compares stream positions.
              default:
                Pb.ProtocolParser.SkipKey(stream, key);
                break;
            }
      }

      // A field whose value runs past limit leaves the position beyond it. That overrun is
      // reported as an error rather than returning a result misaligned with the next message.
      if (stream.Position != limit)
        throw new Pb.ProtocolBufferException("Read past max limit");
    
      return instance;
    }

    /// <summary>
    /// A bounded decoder whose byte count comes from the caller instead of the stream. With a
    /// length of 0, limit equals the current position, so the method returns at once with only the
    /// resets applied.
    /// </summary>
    public static RoomDto DeserializeLength(global::System.IO.Stream stream, int length, RoomDto instance)
    {
      
      instance.Status = RoomStatus.Available;
      instance.MinPoint = 0L;
      instance.MaxPoint = 0L;
      instance.RoomPoint = 0L;
      instance.CheckFriend = false;
      if(instance.SortedFields == null)
        instance.SortedFields = new System.Collections.Generic.List<Gameprotobuf.SortedField>();
      if(instance.AttributeTypeFilter == null)
        instance.AttributeTypeFilter = new System.Collections.Generic.List<string>();
      if(instance.BlackList == null)
        instance.BlackList = new System.Collections.Generic.List<string>();
      // The limit is absolute, so the caller must pass the length of the body that starts at the
      // stream's current position.
      long limit = stream.Position + length;
      while(stream.Position < limit)
      {
        int keyByte = stream.ReadByte();
        // End of data before the caller-given length is reached means the input is shorter than
        // promised.
        if (keyByte == -1)
          throw new System.IO.EndOfStreamException();
        switch (keyByte)
        {
          case 10:
            instance.Id = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 16:
            instance.Status = (Gameprotobuf.RoomStatus) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 24:
            instance.RequirePasscode = Pb.ProtocolParser.ReadBool(stream);
            continue;
          case 34:
            instance.Passcode = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 42:
            instance.Name = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 48:
            instance.NoCurrentPlayers = Pb.ProtocolParser.ReadUInt32(stream);
            continue;
          case 56:
            instance.MinPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 64:
            instance.MaxPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 72:
            instance.RoomPoint = (long) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 82:
            instance.PointType = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 90:
            instance.Master = Pb.ProtocolParser.ReadString(stream);
            continue;
          case 96:
            instance.MaxPlayerA = (int) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 104:
            instance.MaxPlayerB = (int) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 112:
            instance.RoomType = (Gameprotobuf.RoomType) Pb.ProtocolParser.ReadUInt64(stream);
            continue;
          case 120:
            instance.CheckFriend = Pb.ProtocolParser.ReadBool(stream);
            continue;
        }
        
            Pb.Key key = Pb.ProtocolParser.ReadKey((byte)keyByte, stream);
            switch (key.Field) 
            {
              case 0: throw new Pb.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
              case 16:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.LobbyId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 17:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.StageId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 18:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.CustomData = Pb.ProtocolParser.ReadBytes(stream);
                  continue;
                }
                break;
              case 19:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.CreatedAt = (long) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 20:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.SortedFields.Add(Gameprotobuf.SortedField.DeserializeLengthDelimited(stream));
                  continue;
                }
                break;
              case 21:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.WinRate = (int) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 22:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.MonsterLeaderAttribute = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 23:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.AttributeTypeFilter.Add(Pb.ProtocolParser.ReadString(stream));
                  continue;
                }
                break;
              case 24:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.AllowSearch = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 25:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.AtLeastPlayer = (int) Pb.ProtocolParser.ReadUInt64(stream);
                  continue;
                }
                break;
              case 26:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.Message = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 27:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.CheckGuild = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 28:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.GuildId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 29:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsPvpArenaRule = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 30:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.MutualGuildId = Pb.ProtocolParser.ReadString(stream);
                  continue;
                }
                break;
              case 31:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsNotifyInGuild = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 32:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.BattleStarted = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 33:
                if (key.WireType == Pb.Wire.Varint)
                {
                  instance.IsHeroChallengeMode = Pb.ProtocolParser.ReadBool(stream);
                  continue;
                }
                break;
              case 34:
                if (key.WireType == Pb.Wire.LengthDelimited)
                {
                  instance.BlackList.Add(Pb.ProtocolParser.ReadString(stream));
                  continue;
                }
                break;
              default:
                Pb.ProtocolParser.SkipKey(stream, key);
                break;
            }
      }

      // The same overrun check as the length-prefixed decoder, applied to the caller's length.
      if (stream.Position != limit)
        throw new Pb.ProtocolBufferException("Read past max limit");
    
      return instance;
    }

    /// <summary>
    /// Every non-nullable scalar is written even when it holds its default, while null strings,
    /// null CustomData and null lists are left out. Keys are written as literal bytes; 0xa is field
    /// 1 length-delimited. From field 16 on, keys take two varint bytes: 0x98 0x01 encodes 152,
    /// which is field 19 with wire type 0.
    /// </summary>
    public static void Serialize(global::System.IO.Stream stream, RoomDto instance)
    {
      // Takes a scratch stream from the library's shared stack. It holds each SortedField while
      // the field's size is measured and is pushed back at the end.
      var memStream = Pb.ProtocolParser.Stack.Pop();

      // Id is checked before anything is written to stream.
      if(instance.Id == null)
        throw new global::System.ArgumentNullException("Id", "Required by proto specification.");
      stream.WriteByte(0xa);
      Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Id));
      stream.WriteByte(0x10);
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.Status);
      stream.WriteByte(0x18);
      Pb.ProtocolParser.WriteBool(stream, instance.RequirePasscode);
      if (instance.Passcode != null)
      {
        stream.WriteByte(0x22);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Passcode));
      }
      if (instance.Name != null)
      {
        stream.WriteByte(0x2a);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Name));
      }
      // The property is already a uint, so it is written as an unsigned varint with no cast.
      stream.WriteByte(0x30);
      Pb.ProtocolParser.WriteUInt32(stream, instance.NoCurrentPlayers);
      stream.WriteByte(0x38);
      // The cast keeps the bit pattern, so any negative long takes ten bytes on the wire.
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.MinPoint);
      stream.WriteByte(0x40);
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.MaxPoint);
      stream.WriteByte(0x48);
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.RoomPoint);
      if (instance.PointType != null)
      {
        stream.WriteByte(0x52);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.PointType));
      }
      if (instance.Master != null)
      {
        stream.WriteByte(0x5a);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Master));
      }
      stream.WriteByte(0x60);
      // The ulong cast sign-extends an int, so -1 becomes a ten-byte varint, and the (int) cast on
      // read turns it back into -1.
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.MaxPlayerA);
      stream.WriteByte(0x68);
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.MaxPlayerB);
      stream.WriteByte(0x70);
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.RoomType);
      stream.WriteByte(0x78);
      Pb.ProtocolParser.WriteBool(stream, instance.CheckFriend);
      if (instance.LobbyId != null)
      {
        // Fields 16 to 34 need two-byte keys: 0x82 0x01 is the varint for 130, which is field 16
        // with wire type 2.
        stream.WriteByte(0x82);
        stream.WriteByte(0x1);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.LobbyId));
      }
      if (instance.StageId != null)
      {
        stream.WriteByte(0x8a);
        stream.WriteByte(0x1);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.StageId));
      }
      if (instance.CustomData != null)
      {
        stream.WriteByte(0x92);
        stream.WriteByte(0x1);
        Pb.ProtocolParser.WriteBytes(stream, instance.CustomData);
      }
      // Field 19 with wire type 0 gives 152, which does not fit in seven bits and so spills into a
      // second byte.
      stream.WriteByte(0x98);
      stream.WriteByte(0x1);
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.CreatedAt);
      if (instance.SortedFields != null)
      {
        foreach(var i in instance.SortedFields)
        {
          stream.WriteByte(0xa2);
          stream.WriteByte(0x1);
          // Emptying the scratch stream discards the previous element, so each nested message is
          // measured on its own.
          memStream.SetLength(0);
          Gameprotobuf.SortedField.Serialize(memStream, i);
          // The nested message is written as its byte count followed by its bytes.
          // SortedField.DeserializeLengthDelimited reads back exactly this layout.
          uint size = (uint) memStream.Length;
          Pb.ProtocolParser.WriteUInt32(stream, size);
          // GetBuffer exposes the backing array, which can be longer than the data, so only the
          // first size bytes are copied.
          stream.Write(memStream.GetBuffer(), 0, (int) size);
        }
      }
      stream.WriteByte(0xa8);
      stream.WriteByte(0x1);
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.WinRate);
      if (instance.MonsterLeaderAttribute != null)
      {
        stream.WriteByte(0xb2);
        stream.WriteByte(0x1);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.MonsterLeaderAttribute));
      }
      if (instance.AttributeTypeFilter != null)
      {
        foreach(var i in instance.AttributeTypeFilter)
        {
          // Each string gets its own two-byte key; repeated strings are never packed into one
          // length-delimited block.
          stream.WriteByte(0xba);
          stream.WriteByte(0x1);
          Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(i));
        }
      }
      stream.WriteByte(0xc0);
      stream.WriteByte(0x1);
      Pb.ProtocolParser.WriteBool(stream, instance.AllowSearch);
      stream.WriteByte(0xc8);
      stream.WriteByte(0x1);
      Pb.ProtocolParser.WriteUInt64(stream, (ulong) instance.AtLeastPlayer);
      if (instance.Message != null)
      {
        stream.WriteByte(0xd2);
        stream.WriteByte(0x1);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Message));
      }
      stream.WriteByte(0xd8);
      stream.WriteByte(0x1);
      Pb.ProtocolParser.WriteBool(stream, instance.CheckGuild);
      if (instance.GuildId != null)
      {
        stream.WriteByte(0xe2);
        stream.WriteByte(0x1);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.GuildId));
      }
      stream.WriteByte(0xe8);
      stream.WriteByte(0x1);
      Pb.ProtocolParser.WriteBool(stream, instance.IsPvpArenaRule);
      if (instance.MutualGuildId != null)
      {
        stream.WriteByte(0xf2);
        stream.WriteByte(0x1);
        Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.MutualGuildId));
      }
      stream.WriteByte(0xf8);
      stream.WriteByte(0x1);
      Pb.ProtocolParser.WriteBool(stream, instance.IsNotifyInGuild);
      // Field 32 is 256 after the shift, which encodes as 0x80 0x02.
      stream.WriteByte(0x80);
      stream.WriteByte(0x2);
      Pb.ProtocolParser.WriteBool(stream, instance.BattleStarted);
      stream.WriteByte(0x88);
      stream.WriteByte(0x2);
      Pb.ProtocolParser.WriteBool(stream, instance.IsHeroChallengeMode);
      if (instance.BlackList != null)
      {
        foreach(var i in instance.BlackList)
        {
          // Field 34 with wire type 2 gives 274, which encodes as 0x92 0x02.
          stream.WriteByte(0x92);
          stream.WriteByte(0x2);
          Pb.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(i));
        }
      }
      // Pushes the scratch stream back so the next serializer that pops the stack can reuse it.
      Pb.ProtocolParser.Stack.Push(memStream);
    }
    
    /// <summary>
    /// ToArray copies only the bytes that were written, so the result is the message body with no
    /// length prefix.
    /// </summary>
    public static byte[] SerializeToBytes(RoomDto instance)
    {
      using (global::System.IO.MemoryStream ms = new global::System.IO.MemoryStream())
      {
        Serialize(ms, instance);
        return ms.ToArray();
      }
    }
    
    /// <summary>
    /// Serializes into a temporary array first because the length prefix has to be written before
    /// the body. The output is exactly what DeserializeLengthDelimited reads.
    /// </summary>
    public static void SerializeLengthDelimited(global::System.IO.Stream stream, RoomDto instance)
    {
      var bytes = SerializeToBytes(instance);
      // The length is written as a 32-bit varint, matching the ReadUInt32 call in
      // DeserializeLengthDelimited.
      Pb.ProtocolParser.WriteUInt32(stream, (uint) bytes.Length);
      stream.Write(bytes, 0, bytes.Length);
    }
  }
  
  #endregion
  
}
