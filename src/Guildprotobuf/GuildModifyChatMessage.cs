/*
 * Reads and writes the four-field chat-edit message in protobuf wire format through SilentOrbit's
 * ProtocolParser. Every Deserialize overload ends in one of three loops that read a key byte,
 * store the matching field and skip unknown fields. The loops differ only in where the message
 * ends: at end of stream, at a varint length prefix, or at a length the caller gives. Serialize
 * writes the fields in field-number order, and SerializeToBytes and SerializeLengthDelimited build
 * on it.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// A chat line was edited or hidden.
	/// </summary>
	[global::System.Serializable]
	public class GuildModifyChatMessage
	{
		public GuildModifyChatMessage() {}

		/// <summary>
		/// Written only when not null, so a null id is absent on the wire and reads back as null in
		/// a new instance.
		/// </summary>
		public string UserId { get; set; }

		/// <summary>
		/// A varint that is always written, even when 0.
		/// </summary>
		public ulong ServerOrder { get; set; }

		public string Content { get; set; }

		/// <summary>
		/// Has no null state, so it is written even when false.
		/// </summary>
		public bool IsHide { get; set; }

		public static GuildModifyChatMessage Deserialize(global::System.IO.Stream stream)
		{
			GuildModifyChatMessage instance = new GuildModifyChatMessage();
			Deserialize(stream, instance);
			return instance;
		}

		public static GuildModifyChatMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GuildModifyChatMessage instance = new GuildModifyChatMessage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GuildModifyChatMessage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GuildModifyChatMessage instance = new GuildModifyChatMessage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static GuildModifyChatMessage Deserialize(byte[] buffer)
		{
			GuildModifyChatMessage instance = new GuildModifyChatMessage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills an existing instance, so any field absent from buffer keeps the value the instance
		/// already had.
		/// </summary>
		public static GuildModifyChatMessage Deserialize(byte[] buffer, GuildModifyChatMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildModifyChatMessage Deserialize(global::System.IO.Stream stream, GuildModifyChatMessage instance)
		{
			// Reads until ReadByte returns -1, so the stream must hold this message alone; bytes
			// of a following message would be parsed as more fields of this one.
			while (true)
			{
				int t = stream.ReadByte();
				// Each case byte is a whole one-byte protobuf key, (field << 3) | wire type: 10 is
				// field 1 length-delimited, 16 is field 2 varint, 26 is field 3 length-delimited,
				// 32 is field 4 varint.
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						// A field that appears twice overwrites the earlier value, so the last one
						// wins.
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.ServerOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.Content = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.IsHide = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					// Any other byte starts a key that may span several bytes; ReadKey completes
					// it and SkipKey steps over its value by wire type, so fields this type does
					// not know are ignored instead of failing.
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						// Protobuf allows no field number 0; seeing one means the reader is no
						// longer at a key.
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GuildModifyChatMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildModifyChatMessage instance)
		{
			// The prefix counts the bytes after itself, and adding Position makes it an absolute
			// end: a prefix of 12 read when Position then stands at 5 gives a limit of 17. The
			// stream must report Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Returns only at exactly the limit; a value that ran across it means the prefix
				// and the content disagree.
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
						// End of stream before the limit means the message was cut short.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.ServerOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.Content = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.IsHide = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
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

		public static GuildModifyChatMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildModifyChatMessage instance)
		{
			// The caller supplies the length and the stream must already stand at the first key,
			// since no prefix is read here.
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
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.ServerOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.Content = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.IsHide = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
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

		public static void Serialize(global::System.IO.Stream stream, GuildModifyChatMessage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null string is left out entirely; a non-null one is written as its key followed by
			// its length-prefixed UTF-8 bytes.
			if (instance.UserId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			// The number and the bool are always written, even at their defaults.
			stream.WriteByte(16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.ServerOrder);
			if (instance.Content != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Content));
			}
			stream.WriteByte(32);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsHide);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GuildModifyChatMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildModifyChatMessage instance)
		{
			// The body is serialized into a buffer first because its length must go before it; a
			// 40-byte body gets a one-byte prefix, since varints below 128 take one byte.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
