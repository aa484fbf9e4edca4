/*
 * Encodes and decodes a server error as a protocol buffers message with an integer code in field 1
 * and UTF-8 text in field 2. Three decoding loops share the same key table and stop at the end of
 * the stream, at a varint length prefix, or at a length the caller gives. The byte-array overloads
 * wrap a MemoryStream around the buffer.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// Error reported by the guild socket server.
	/// </summary>
	[global::System.Serializable]
	public class GuildErrorMessage
	{
		public GuildErrorMessage() {}

		/// <summary>
		/// Sent as a varint after casting to ulong, so a negative code such as -1 takes ten bytes
		/// on the wire; the (int) cast when reading gives back -1.
		/// </summary>
		public int Code { get; set; }

		public string Message { get; set; }

		public static GuildErrorMessage Deserialize(global::System.IO.Stream stream)
		{
			GuildErrorMessage instance = new GuildErrorMessage();
			Deserialize(stream, instance);
			return instance;
		}

		public static GuildErrorMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GuildErrorMessage instance = new GuildErrorMessage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GuildErrorMessage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GuildErrorMessage instance = new GuildErrorMessage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static GuildErrorMessage Deserialize(byte[] buffer)
		{
			GuildErrorMessage instance = new GuildErrorMessage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildErrorMessage Deserialize(byte[] buffer, GuildErrorMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance in place: a field missing from the input keeps its earlier
		/// value, and a repeated field keeps the last one read.
		/// </summary>
		public static GuildErrorMessage Deserialize(global::System.IO.Stream stream, GuildErrorMessage instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Key 8 is (1 << 3) | 0, field 1 as a varint; key 18 is (2 << 3) | 2, field 2
					// as a length-delimited string.
					case 8:
						instance.Code = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Other keys are finished by ReadKey from the byte already read. Field 0
						// is rejected, and the rest are skipped by wire type.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GuildErrorMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildErrorMessage instance)
		{
			// Turns the length prefix into an absolute stop position, so the stream must report
			// Position. A prefix of 4 that leaves Position at 1 gives a limit of 5.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Reaching the limit exactly ends the message. Passing it means the Message
					// string claimed more bytes than the frame holds.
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
						instance.Code = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static GuildErrorMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildErrorMessage instance)
		{
			// The caller supplies the byte count instead of a prefix.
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
						instance.Code = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, GuildErrorMessage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Code is always written, so an error with Code 0 and a null Message encodes to just
			// the two bytes 0x08 0x00. Message is left out when null.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Code);
			if (instance.Message != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Message));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GuildErrorMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildErrorMessage instance)
		{
			// Encodes to an array first so the varint prefix can hold the exact body size, the
			// layout DeserializeLengthDelimited reads back.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
