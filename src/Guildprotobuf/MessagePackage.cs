/*
 * Wraps every guild socket message in a protobuf envelope of three fields: a MessageCode, the
 * inner message as raw bytes, and an int version. The inner bytes are never parsed here; they stay
 * opaque until the caller decodes them. Reading, skipping of unknown fields and the three ways a
 * message can end follow the same key-dispatch loops used by the other Guildprotobuf types, and
 * Serialize writes the fields in field-number order.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// Envelope of every frame of the guild socket: a type code, the message bytes and a version.
	/// </summary>
	[global::System.Serializable]
	public class MessagePackage
	{
		/// <summary>
		/// Sent as the varint of its number; a code read back is cast without a check, so a number
		/// outside this list comes through as an undefined enum value.
		/// </summary>
		public enum MessageCode
		{
			GUILD_ERROR = 0,
			GUILD_PING = 1,
			GUILD_JOIN_ROOM = 2,
			GUILD_ACCEPT_ROOM = 3,
			GUILD_CHAT_ROOM = 4,
			GUILD_CHAT_HISTORY = 5,
			GUILD_NOTIFY_MESSAGE = 6,
			GUILD_MODIFY_CHAT = 7,
			GUILD_NOTIFY_BATTLE = 8,
			GUILD_API_REQUEST_MESSAGE = 9,
			GUILD_API_RESPONSE_MESSAGE = 10
		}

		public MessagePackage() {}

		public MessagePackage.MessageCode Type { get; set; }

		/// <summary>
		/// Raw payload: null is left out on writing and stays null on reading, while an empty array
		/// is sent with a zero length.
		/// </summary>
		public byte[] Message { get; set; }

		public int Version { get; set; }

		public static MessagePackage Deserialize(global::System.IO.Stream stream)
		{
			MessagePackage instance = new MessagePackage();
			Deserialize(stream, instance);
			return instance;
		}

		public static MessagePackage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			MessagePackage instance = new MessagePackage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static MessagePackage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			MessagePackage instance = new MessagePackage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static MessagePackage Deserialize(byte[] buffer)
		{
			MessagePackage instance = new MessagePackage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static MessagePackage Deserialize(byte[] buffer, MessagePackage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static MessagePackage Deserialize(global::System.IO.Stream stream, MessagePackage instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				// Case bytes are one-byte protobuf keys: 8 is field 1 varint, 18 is field 2
				// length-delimited, 24 is field 3 varint.
				switch (t)
				{
					case -1:
						return instance;
					case 8:
						// The varint is cast straight to the enum, so an unknown code is kept as
						// its number instead of failing.
						instance.Type = (MessagePackage.MessageCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						// Read as a 64-bit varint and cast back, which undoes the cast made when
						// writing.
						instance.Version = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static MessagePackage DeserializeLengthDelimited(global::System.IO.Stream stream, MessagePackage instance)
		{
			// The prefix counts the bytes after itself; adding Position gives the absolute end of
			// the envelope, so the stream must report Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Returns only at exactly the limit; passing it means a field ran beyond the
				// prefixed length.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						// End of stream before the limit means the envelope was cut short.
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.Type = (MessagePackage.MessageCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						instance.Version = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static MessagePackage DeserializeLength(global::System.IO.Stream stream, int length, MessagePackage instance)
		{
			// The caller gives the length, and the stream must already stand at the first key of
			// the envelope.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.Type = (MessagePackage.MessageCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						instance.Version = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static void Serialize(global::System.IO.Stream stream, MessagePackage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Type is always written, so GUILD_ERROR, whose number is 0, still costs its key and a
			// zero byte.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Type);
			if (instance.Message != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.Message);
			}
			stream.WriteByte(24);
			// A negative version is sign-extended by the cast: -1 goes out as 18446744073709551615
			// in ten varint bytes, and the (int) cast on reading turns it back into -1.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Version);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(MessagePackage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, MessagePackage instance)
		{
			// Serialized to a buffer first so that its length can be written ahead of it as a
			// varint.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
