/*
 * Carries one guild event notice in protobuf wire form: three optional strings and a ulong time,
 * read and written through SilentOrbit's ProtocolParser. The Deserialize overloads share one
 * key-dispatch loop in three forms, ending at end of stream, at a varint length prefix, or at a
 * length the caller gives, and all of them skip fields they do not know. Serialize writes the
 * fields in field-number order, and SerializeToBytes and SerializeLengthDelimited wrap it.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// A guild event: who did which GuildActionTypeEnum action to whom, and when.
	/// </summary>
	[global::System.Serializable]
	public class GuildNotifyMessage
	{
		public GuildNotifyMessage() {}

		public string UserId { get; set; }

		/// <summary>
		/// A plain string both here and on the wire; reading accepts any value without checking it
		/// against a set of actions.
		/// </summary>
		public string Action { get; set; }

		public string TargetId { get; set; }

		/// <summary>
		/// Always written, so a zero time is still sent as key 32 followed by a single zero byte.
		/// </summary>
		public ulong Time { get; set; }

		public static GuildNotifyMessage Deserialize(global::System.IO.Stream stream)
		{
			GuildNotifyMessage instance = new GuildNotifyMessage();
			Deserialize(stream, instance);
			return instance;
		}

		public static GuildNotifyMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GuildNotifyMessage instance = new GuildNotifyMessage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GuildNotifyMessage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GuildNotifyMessage instance = new GuildNotifyMessage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// The MemoryStream ends where the buffer ends, so the end-of-stream loop stops exactly
		/// after the last field.
		/// </summary>
		public static GuildNotifyMessage Deserialize(byte[] buffer)
		{
			GuildNotifyMessage instance = new GuildNotifyMessage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads into the given instance, so fields missing from buffer keep whatever the instance
		/// held before.
		/// </summary>
		public static GuildNotifyMessage Deserialize(byte[] buffer, GuildNotifyMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildNotifyMessage Deserialize(global::System.IO.Stream stream, GuildNotifyMessage instance)
		{
			// Returns once ReadByte yields -1; an empty stream gives an instance with every field
			// at its default.
			while (true)
			{
				int t = stream.ReadByte();
				// Case bytes are one-byte protobuf keys, (field << 3) | wire type: 10, 18 and 26
				// are fields 1 to 3 length-delimited, and 32 is field 4 varint.
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						// A repeated field overwrites the earlier value, so the last one read
						// wins.
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Action = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.TargetId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.Time = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					// Other bytes begin a key of one or more bytes; it is decoded, rejected if its
					// field number is 0, and its value is skipped by wire type.
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GuildNotifyMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildNotifyMessage instance)
		{
			// The varint prefix is a byte count that starts after the prefix: a prefix of 30 read
			// when Position then stands at 2 ends the message at 32. The stream must report
			// Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// A key or value that crossed the end leaves Position past the limit, and that is
				// reported instead of returning a half-read message.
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
						// Running out of bytes before the limit means the message was truncated.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Action = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.TargetId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.Time = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static GuildNotifyMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildNotifyMessage instance)
		{
			// Same loop as the length-delimited form, but the length comes from the caller and the
			// stream must already stand at the first key.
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
					case 18:
						instance.Action = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.TargetId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.Time = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(global::System.IO.Stream stream, GuildNotifyMessage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Each string is written only when not null, as its key followed by length-prefixed
			// UTF-8 bytes.
			if (instance.UserId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			if (instance.Action != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Action));
			}
			if (instance.TargetId != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.TargetId));
			}
			// Time has no null state and is always written.
			stream.WriteByte(32);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.Time);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GuildNotifyMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildNotifyMessage instance)
		{
			// The body goes to a buffer first because its length has to be written ahead of it as
			// a varint.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
