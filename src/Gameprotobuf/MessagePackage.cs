/*
 * Encodes and decodes a MessagePackage, a protocol buffers record with four fields: a message
 * code, an opaque byte payload, a lobby or room package type, and a version number. The byte-array
 * Deserialize overloads wrap the buffer in a MemoryStream and hand it to the stream readers. The
 * plain reader consumes fields until end of stream, while the length-bounded reader stops at a
 * byte limit. Serialize writes each field as a one-byte tag followed by a varint or a
 * length-prefixed byte run, and SerializeLengthDelimited puts the record's size in front so the
 * length-delimited reader can read it back.
 */
using System;
using System.IO;
using System.Collections;

namespace Gameprotobuf
{
  [global::System.Serializable]
  public class MessagePackage
  {
    /// <summary>
    /// Codes travel as varints, and decoding casts without checking, so a number not listed here
    /// comes through as an undefined enum value rather than an error.
    /// </summary>
    public enum MessageCode
    {
      ERROR = 0,
      TALK = 1,
      PRIVATE_TALK = 2,
      GAMETALK = 3,
      PRIVATE_GAMETALK = 4,
      CREATE_ROOM = 9,
      JOIN_ROOM = 10,
      ACCEPT_ROOM = 11,
      QUIT_ROOM = 12,
      PING = 13,
      PONG = 14,
      START_GAME = 15,
      STOP_GAME = 16,
      CHANGE_SLOT = 17,
      CHANGE_ROLE = 18,
      CHANGE_MASTER = 19,
      CHANGE_READY = 20,
      KICK = 21,
      INVITE = 22,
      MASTER_LEFT = 23,
      CLOSE_ROOM = 24,
      SERVER_TIME = 25,
      ROOM_CUSTOM_DATA = 26,
      USER_CUSTOM_DATA = 27,
      SEARCH_ROOM = 28,
      SEARCH_ROOM_RESULT = 29,
      DISCONNECTED = 30,
      ALLOW_SEARCH = 31,
      BLOCK_JOIN = 32,
      UNBLOCK_JOIN = 33,
      TEAM_OK = 34,
      CHANGE_MAX_PLAYER = 35,
      SERVER_UPDATE_TEAM = 36,
      GENERATE_SLOT = 37,
      UPDATE_SLOTS = 38,
      KEEP_CONNECT = 39,
      CHANGE_PASSCODE = 40,
      GET_PLAYER_INFOS = 41,
      BEGIN_TICK = 42,
      GET_TICK = 43,
      EXIST_MATCH = 44,
      QUIT_WHEN_DISCONNECTED = 45,
      MINIMIZE = 46,
      JOIN_ROOM_MATCHING = 47,
      QUIT_AND_JOIN = 48,
      OBSERVER_JOIN_ROOM = 49,
      OBSERVER_ACCEPT_ROOM = 50,
      OBSERVER_SEARCH_ROOM = 51,
      OBSERVER_SEARCH_ROOM_RESULT = 52,
      EXIST_MATCH_ENEMY_GACHI = 53,
      QUIT_AND_JOIN_GACHI = 54,
      EXIST_ENEMY_TEAM_GACHI = 55,
      GOTO_MACHING_GACHI = 56,
      UPDATE_BATTLE_RESULT_GACHI = 57,
      ACCEPT_BATTLE_RESULT_GACHI = 58,
      END_GACHI = 59,
      CANCEL_MATCHING = 60,
      BOT_INFO_MATCHING = 61,
      NO_BOT = 62,
      END_ARENA_BATTLE = 63,
      CHANGE_CHECK_FRIEND = 64,
      CHANGE_GUILD_ID = 65
    }
        
    public enum PackageType
    {
      LOBBY = 0,
      ROOM = 1
    }
  
    public MessagePackage.MessageCode Type { get; set; }
    
    /// <summary>
    /// Serialize refuses a null payload, but decoding leaves it null when field 2 is absent.
    /// </summary>
    public byte[] Msg { get; set; }
    public MessagePackage.PackageType package_type { get; set; }
    public int Version { get; set; }
    
    public static MessagePackage Deserialize(Stream stream)
    {
      MessagePackage instance = new MessagePackage();
      Deserialize(stream, instance);
      return instance;
    }

    public static MessagePackage DeserializeLengthDelimited(Stream stream)
    {
      MessagePackage instance = new MessagePackage();
      DeserializeLengthDelimited(stream, instance);
      return instance;
    }

    public static MessagePackage DeserializeLength(Stream stream, int length)
    {
      MessagePackage instance = new MessagePackage();
      DeserializeLength(stream, length, instance);
      return instance;
    }

    public static MessagePackage Deserialize(byte[] buffer)
    {
      MessagePackage instance = new MessagePackage();
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    public static MessagePackage Deserialize(byte[] buffer, MessagePackage instance)
    {
      using (var ms = new MemoryStream(buffer))
        Deserialize(ms, instance);
      return instance;
    }

    /// <summary>
    /// Reads until ReadByte returns -1, so the stream must hold exactly one record. Fields missing
    /// from the input keep whatever the passed instance already held. A field that appears twice is
    /// overwritten, so the last value wins.
    /// </summary>
    public static MessagePackage Deserialize(Stream stream, MessagePackage instance)
    {
      while (true)
      {
        int i = stream.ReadByte();
        if (i == -1)
          break;
        switch (i)
        {
        // Tag 8 is field 1 with wire type 0 (varint): 1<<3 | 0.
        case 8:
          instance.Type = (MessagePackage.MessageCode) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          continue;
        // Tag 18 is field 2 with wire type 2 (length-delimited): 2<<3 | 2.
        case 18:
          instance.Msg = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
            continue;
        case 24:
          instance.package_type = (MessagePackage.PackageType) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          continue;
        case 32:
          instance.Version = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          continue;
        // Any other tag byte is decoded as a full key, which can span several bytes, and its value
        // is skipped. This lets unknown fields pass. Field number 0 is never valid in protobuf, so
        // it is treated as corrupt input.
        default:
        {
          SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte) i, stream);
          if (key.Field == 0)
            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
          continue;
        }
        }
      }

      return instance;
    }

    public static MessagePackage DeserializeLengthDelimited(Stream stream, MessagePackage instance)
    {
      // The record size comes first as a varint, matching what SerializeLengthDelimited writes.
      long len = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
      return DeserializeLength(stream, (int)len, instance);
    }

    public static MessagePackage DeserializeLength(Stream stream, int length, MessagePackage instance)
    {
      // Needs a stream that reports Position. For example, Position 10 and length 5 give a limit
      // of 15. Reading stops exactly at 15, and if a field's value runs past it to 16, an
      // exception is thrown.
      long limit = stream.Position + length;
      while (true)
      {
        if (stream.Position >= limit)
        {
          if (stream.Position == limit)
            break;
          else
            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
        }
        int i = stream.ReadByte();
        // Running out of data before the limit is an error here, unlike the unbounded reader,
        // which simply stops.
        if (i == -1)
          throw new EndOfStreamException();
        switch (i)
        {
        case 8:
          instance.Type = (MessagePackage.MessageCode) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          continue;
        case 18:
          instance.Msg = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
            continue;
        case 24:
          instance.package_type = (MessagePackage.PackageType) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          continue;
        case 32:
          instance.Version = (int) SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
          continue;
        default:
        {
          SilentOrbit.ProtocolBuffers.Key key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte) i, stream);
          if (key.Field == 0)
            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
          SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
          continue;
        }
        }
      }

      return instance;
    }
				
    public static void Serialize(Stream stream, MessagePackage instance)
    {
      // An entry is taken from ProtocolParser.Stack and pushed back at the end without being used
      // in between.
      var msField = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
      stream.WriteByte(8);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong) instance.Type);

      if (instance.Msg == null)
        throw new ArgumentNullException("Msg", "Required by proto specification.");
      stream.WriteByte(18);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.Msg);
      // Tag 24 is field 3 as a varint and tag 32 is field 4 as a varint. All four fields are
      // written every time, even when they hold zero.
      stream.WriteByte(24);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong) instance.package_type);

      stream.WriteByte(32);
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong) instance.Version);
      SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
    }

    public static byte[] SerializeToBytes(MessagePackage instance)
    {
      using (var ms = new MemoryStream())
      {
        Serialize(ms, instance);
        // Returns only the bytes written, not the stream's spare capacity.
        return ms.ToArray();
      }
    }

    public static void SerializeLengthDelimited(Stream stream, MessagePackage instance)
    {
      byte[] data = SerializeToBytes(instance);
      // For example, TALK, a 3-byte Msg, ROOM and Version 1 encode as 08 01 12 03 followed by the
      // payload, then 18 01 20 01. That is 11 bytes, so the prefix is the single varint byte 0B.
      SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
      stream.Write(data, 0, data.Length);
    }
  }
    
}
