/*
 * Carries one guild chat line as a protocol buffers message with nine numbered fields: fields 1, 2
 * and 8 are UTF-8 strings and the rest are varints. The three decoding loops share one key table
 * and differ only in where they stop: at the end of the stream, at a varint length prefix, or at a
 * length the caller gives. Encoding writes the fields in field-number order and leaves out only
 * null strings. RowHeight takes no part in either direction, so a line made by the decoders that
 * create their own instance starts with -1 there.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// One guild chat line. ClientOrder is the sender's counter, ServerOrder the room's order.
	/// </summary>
	[global::System.Serializable]
	public class GuildChatRoomMessage
	{
		public GuildChatRoomMessage() {}

		public string UserId { get; set; }

		public string Content { get; set; }

		public ulong ClientOrder { get; set; }

		public ulong ServerOrder { get; set; }

		/// <summary>
		/// Sent as field 5 by casting to ulong. A negative value such as -1 becomes
		/// 0xFFFFFFFFFFFFFFFF, a ten-byte varint, and the (int) cast on reading gives back -1.
		/// </summary>
		public int Emoticon { get; set; }

		public bool IsHide { get; set; }

		public bool IsNotify { get; set; }

		public string NotifyType { get; set; }

		/// <summary>
		/// When the server took the line (unix milliseconds); 0 on a line the client sends.
		/// </summary>
		public ulong Time { get; set; }

		/// <summary>
		/// Height of the chat row showing this line, worked out once by the chat list; not sent. -1
		/// until then.
		/// </summary>
		public float RowHeight { get; set; } = -1f;

		public static GuildChatRoomMessage Deserialize(global::System.IO.Stream stream)
		{
			GuildChatRoomMessage instance = new GuildChatRoomMessage();
			Deserialize(stream, instance);
			return instance;
		}

		public static GuildChatRoomMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GuildChatRoomMessage instance = new GuildChatRoomMessage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GuildChatRoomMessage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GuildChatRoomMessage instance = new GuildChatRoomMessage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static GuildChatRoomMessage Deserialize(byte[] buffer)
		{
			GuildChatRoomMessage instance = new GuildChatRoomMessage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildChatRoomMessage Deserialize(byte[] buffer, GuildChatRoomMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into the given instance: fields missing from the input keep their current
		/// values, and a field that appears twice ends with the later value.
		/// </summary>
		public static GuildChatRoomMessage Deserialize(global::System.IO.Stream stream, GuildChatRoomMessage instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Key bytes are (field << 3) | wire type. 10, 18 and 66 are fields 1, 2 and 8,
					// length-delimited; 24, 32, 40, 48, 56 and 72 are fields 3 to 7 and 9 as
					// varints. For example, 72 is (9 << 3) | 0.
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Content = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.ClientOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.ServerOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.Emoticon = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.IsHide = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						instance.IsNotify = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 66:
						instance.NotifyType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 72:
						instance.Time = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Unknown keys, including multi-byte ones, are finished by ReadKey from
						// the byte already read. Field 0 is rejected; any other field is skipped
						// by wire type, so input with extra fields still decodes.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GuildChatRoomMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildChatRoomMessage instance)
		{
			// The limit is the prefix plus the position just after it, so the stream must support
			// Position. All nine fields are read only while inside that window.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Stopping exactly on the limit ends the line. Going past it means a string
					// length ran beyond the line's own length.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						// Running out of bytes before the limit is an error here, unlike the
						// whole-stream variant, which treats the end of the stream as done.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Content = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.ClientOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.ServerOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.Emoticon = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.IsHide = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						instance.IsNotify = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 66:
						instance.NotifyType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 72:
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

		public static GuildChatRoomMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildChatRoomMessage instance)
		{
			// Same window check as the prefixed variant, with the length supplied by the caller.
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
						instance.Content = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.ClientOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.ServerOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.Emoticon = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.IsHide = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						instance.IsNotify = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 66:
						instance.NotifyType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 72:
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

		/// <summary>
		/// Strings are written only when non-null, so null and absent decode alike, while an empty
		/// string is written with length 0 and decodes as an empty string. Numbers and flags are
		/// always written: a line with all of them zero or false still costs 12 bytes, two per
		/// field for six fields.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, GuildChatRoomMessage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.UserId != null)
			{
				stream.WriteByte(10);
				// WriteBytes puts the UTF-8 byte count before the bytes, and that count can exceed
				// the character count: "héllo" is five characters but six bytes.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			if (instance.Content != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Content));
			}
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.ClientOrder);
			stream.WriteByte(32);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.ServerOrder);
			stream.WriteByte(40);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Emoticon);
			stream.WriteByte(48);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsHide);
			stream.WriteByte(56);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsNotify);
			if (instance.NotifyType != null)
			{
				stream.WriteByte(66);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.NotifyType));
			}
			stream.WriteByte(72);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.Time);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GuildChatRoomMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildChatRoomMessage instance)
		{
			// The line is encoded to an array first so the prefix can hold its exact size. This
			// prefix-and-body layout is what DeserializeLengthDelimited reads, and it matches what
			// GuildChatHistoryMessage writes for each list element.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
