/*
 * Two protocol buffer messages, each holding a single field number 1: a guild id string and a
 * check-friend flag. Every Deserialize overload ends in one of two loops. One reads until the
 * stream runs out, and the other stops at a byte length given by the caller or read from a varint
 * prefix. Serialize writes the key byte and then the value. SerializeLengthDelimited puts a varint
 * length in front of that output. The pairs must agree on key bytes, or fields will be skipped as
 * unknown when read back.
 */
using System.Collections;
using System.Collections.Generic;
using System;

namespace Gameprotobuf{


[System.Serializable]
public class ChangeGuildIdMsg {

    public ChangeGuildIdMsg() {
    }

    /// <summary>
    /// Field #1
    /// </summary>
    public string GuildId { get; set; }


    public static ChangeGuildIdMsg Deserialize(System.IO.Stream stream) {
        var instance = new ChangeGuildIdMsg();
        Deserialize(stream, instance);
        return instance;
    }

    public static ChangeGuildIdMsg DeserializeLengthDelimited(System.IO.Stream stream) {
        var instance = new ChangeGuildIdMsg();
        DeserializeLengthDelimited(stream, instance);
        return instance;
    }

    public static ChangeGuildIdMsg DeserializeLength(System.IO.Stream stream, int length) {
        var instance = new ChangeGuildIdMsg();
        DeserializeLength(stream, length, instance);
        return instance;
    }

    /// <summary>
    /// Wraps the buffer in a MemoryStream and reads it to its end, so the buffer must hold exactly
    /// one message with no length prefix.
    /// </summary>
    public static ChangeGuildIdMsg Deserialize(byte[] buffer) {
        var instance = new ChangeGuildIdMsg();
        using(var ms = new System.IO.MemoryStream(buffer))
            Deserialize(ms, instance);
        return instance;
    }

    /// <summary>
    /// Fills a caller-supplied instance. Fields absent from the buffer keep whatever values the
    /// instance already had.
    /// </summary>
    public static ChangeGuildIdMsg Deserialize(byte[] buffer, ChangeGuildIdMsg instance) {
        using(var ms = new System.IO.MemoryStream(buffer))
            Deserialize(ms, instance);
        return instance;
    }

    /// <summary>
    /// Reads until ReadByte returns -1, so it consumes the rest of the stream. Use the
    /// length-delimited form when more data follows the message.
    /// </summary>
    public static ChangeGuildIdMsg Deserialize(System.IO.Stream stream, ChangeGuildIdMsg instance) {
        while (true) {
            int keyByte = stream.ReadByte();
            if (keyByte == -1)
                break;

            // Key byte 10 is (field 1 << 3) | wire type 2, a length-delimited value. If the field
            // appears twice, the later value overwrites the earlier one.
            if (keyByte == 10) {
                instance.GuildId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
            }
            // Any other key is decoded in full, since keys can span several bytes, and then its
            // value is skipped. This lets unknown fields pass without error, but a decoded field
            // number of 0 means the stream is corrupt.
            var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            if (key.Field == 0)
                throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            
            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
        }

        return instance;
    }

    public static ChangeGuildIdMsg DeserializeLengthDelimited(System.IO.Stream stream, ChangeGuildIdMsg instance) {
        // The prefix is read as a varint uint32 and narrowed to int before the bounded read.
        long length = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
        return DeserializeLength(stream, (int)length, instance);
    }

    public static ChangeGuildIdMsg DeserializeLength(System.IO.Stream stream, int length, ChangeGuildIdMsg instance) {
        // Needs a stream that supports Position. A length of 0 makes the loop break at once and
        // returns the instance unchanged.
        var endPosition = stream.Position + length;
        while (true) {
            // Landing exactly on endPosition ends the message. Overshooting it means a field's
            // value crossed the declared boundary, for example a string read past a 5-byte limit.
            if (stream.Position >= endPosition)
                if (stream.Position == endPosition)
                    break;
                else
                    throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
            
            int keyByte = stream.ReadByte();
            // Running out of data inside the declared length is an error here, unlike the
            // unbounded loop, where it just ends the message.
            if (keyByte == -1)
                throw new System.IO.EndOfStreamException();

            if (keyByte == 10) {
                instance.GuildId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                continue;
            }
            var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
            if (key.Field == 0)
                throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
            
            SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
        }

        return instance;
    }

    public static void Serialize(System.IO.Stream stream, ChangeGuildIdMsg instance) {
        var msField1 = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
        // A null GuildId writes nothing, so it reads back as null. An empty string still writes
        // key 10 and a zero length.
        if (instance.GuildId != null) {
            stream.WriteByte(10);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.GuildId));
        }
        SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField1);
    }

    public static byte[] SerializeToBytes(ChangeGuildIdMsg instance) {
        using(var ms = new System.IO.MemoryStream()) {
            Serialize(ms, instance);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// The body is built in a temporary array first because its length must be written before it.
    /// For GuildId "ab" the body is 10, 2, 'a', 'b' (4 bytes), so the output is 4 followed by those
    /// four bytes.
    /// </summary>
    public static void SerializeLengthDelimited(System.IO.Stream stream, ChangeGuildIdMsg instance) {
        var data = SerializeToBytes(instance);
        SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
        stream.Write(data, 0, data.Length);
    }

}

[System.Serializable]	
public class ChangeCheckFriendMsg {

    public ChangeCheckFriendMsg() {
    }

    /// <summary>
    /// Field #1
    /// </summary>
    public bool CheckFriend { get; set; }


    public static ChangeCheckFriendMsg Deserialize(System.IO.Stream stream) {
		var instance = new ChangeCheckFriendMsg();
		Deserialize(stream, instance);
		return instance;
	}

	public static ChangeCheckFriendMsg DeserializeLengthDelimited(System.IO.Stream stream) {
		var instance = new ChangeCheckFriendMsg();
		DeserializeLengthDelimited(stream, instance);
		return instance;
	}

	public static ChangeCheckFriendMsg DeserializeLength(System.IO.Stream stream, int length) {
		var instance = new ChangeCheckFriendMsg();
		DeserializeLength(stream, length, instance);
		return instance;
	}

	public static ChangeCheckFriendMsg Deserialize(byte[] buffer) {
		var instance = new ChangeCheckFriendMsg();
		using(var ms = new System.IO.MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	public static ChangeCheckFriendMsg Deserialize(byte[] buffer, ChangeCheckFriendMsg instance) {
		using(var ms = new System.IO.MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
	}

	/// <summary>
	/// Same end-of-stream loop as the guild message. It reads until ReadByte returns -1, and it
	/// skips unknown fields.
	/// </summary>
	public static ChangeCheckFriendMsg Deserialize(System.IO.Stream stream, ChangeCheckFriendMsg instance) {
		while (true) {
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				break;

			// Key byte 8 is (field 1 << 3) | wire type 0, a varint.
			if (keyByte == 8) {
				instance.CheckFriend = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
				continue;
			}
			var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
			if (key.Field == 0)
				throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
			
			SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
		}

		return instance;
	}

	public static ChangeCheckFriendMsg DeserializeLengthDelimited(System.IO.Stream stream, ChangeCheckFriendMsg instance) {
		long length = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
		return DeserializeLength(stream, (int)length, instance);
	}

	/// <summary>
	/// Bounded loop. It breaks exactly at endPosition, throws if a read overshoots it, and throws
	/// EndOfStreamException if the data ends first.
	/// </summary>
	public static ChangeCheckFriendMsg DeserializeLength(System.IO.Stream stream, int length, ChangeCheckFriendMsg instance) {
		var endPosition = stream.Position + length;
		while (true) {
			if (stream.Position >= endPosition)
				if (stream.Position == endPosition)
					break;
				else
					throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
			
			int keyByte = stream.ReadByte();
			if (keyByte == -1)
				throw new System.IO.EndOfStreamException();

			if (keyByte == 8) {
				instance.CheckFriend = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
				continue;
			}
			var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
			if (key.Field == 0)
				throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
			
			SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
		}

		return instance;
	}

	/// <summary>
	/// The field is written even when CheckFriend is false, so every serialized message holds key
	/// byte 8 followed by the bool value.
	/// </summary>
	public static void Serialize(System.IO.Stream stream, ChangeCheckFriendMsg instance) {
		var msField1 = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
		stream.WriteByte((byte)8);
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.CheckFriend);
		SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField1);
	}

	public static byte[] SerializeToBytes(ChangeCheckFriendMsg instance) {
		using(var ms = new System.IO.MemoryStream()) {
			Serialize(ms, instance);
			return ms.ToArray();
		}
	}

	/// <summary>
	/// Serializes to a byte array first so the varint length can be written ahead of the body.
	/// </summary>
	public static void SerializeLengthDelimited(System.IO.Stream stream, ChangeCheckFriendMsg instance) {
		var data = SerializeToBytes(instance);
		SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
		stream.Write(data, 0, data.Length);
	}

}

}
