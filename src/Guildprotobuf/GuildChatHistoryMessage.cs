/*
 * Reads and writes a chat history as a protocol buffers message with one repeated field, each
 * entry a GuildChatRoomMessage. Decoding runs one loop in three forms, which stop at the end of
 * the stream, at a varint length prefix, or at a length the caller passes. Each list element goes
 * to GuildChatRoomMessage.DeserializeLengthDelimited. Encoding first serializes each element into
 * a scratch stream, so it can write that element's length before its bytes.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// The chat lines the user has not seen yet.
	/// </summary>
	[global::System.Serializable]
	public class GuildChatHistoryMessage
	{
		public GuildChatHistoryMessage() {}

		/// <summary>
		/// A new instance has this as null, and Serialize skips it then. Every deserializer
		/// replaces null with an empty list, so after decoding it is never null, even when the
		/// input holds no elements.
		/// </summary>
		public global::System.Collections.Generic.List<GuildChatRoomMessage> History { get; set; }

		public static GuildChatHistoryMessage Deserialize(global::System.IO.Stream stream)
		{
			GuildChatHistoryMessage instance = new GuildChatHistoryMessage();
			Deserialize(stream, instance);
			return instance;
		}

		public static GuildChatHistoryMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GuildChatHistoryMessage instance = new GuildChatHistoryMessage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GuildChatHistoryMessage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GuildChatHistoryMessage instance = new GuildChatHistoryMessage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static GuildChatHistoryMessage Deserialize(byte[] buffer)
		{
			GuildChatHistoryMessage instance = new GuildChatHistoryMessage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildChatHistoryMessage Deserialize(byte[] buffer, GuildChatHistoryMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into the given instance: entries already in History stay, and decoded ones are
		/// added after them, so decoding two buffers into one instance joins both histories.
		/// Reaching the end of the stream at a key boundary is a normal finish.
		/// </summary>
		public static GuildChatHistoryMessage Deserialize(global::System.IO.Stream stream, GuildChatHistoryMessage instance)
		{
			if (instance.History == null)
				instance.History = new global::System.Collections.Generic.List<GuildChatRoomMessage>();
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Key 10 is (1 << 3) | 2: field 1 with the length-delimited wire type. Each
					// occurrence carries exactly one chat line, so a history of three lines is
					// three key-10 records.
					case 10:
						instance.History.Add(GuildChatRoomMessage.DeserializeLengthDelimited(stream));
						continue;
					default:
						// Any other byte starts a key that ReadKey finishes decoding. Field number
						// 0 is rejected, and any other unknown field is skipped by its wire type
						// so the loop stays in step.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GuildChatHistoryMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildChatHistoryMessage instance)
		{
			if (instance.History == null)
				instance.History = new global::System.Collections.Generic.List<GuildChatRoomMessage>();
			// The varint prefix becomes an absolute end position, so the stream must report
			// Position. For example, a prefix of 20 that leaves Position at 6 gives a limit of 26.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Landing exactly on the limit ends the message. Being past it means an
					// element's own length ran beyond the outer one, and the read throws rather
					// than return a partial list.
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
						instance.History.Add(GuildChatRoomMessage.DeserializeLengthDelimited(stream));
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

		public static GuildChatHistoryMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildChatHistoryMessage instance)
		{
			if (instance.History == null)
				instance.History = new global::System.Collections.Generic.List<GuildChatRoomMessage>();
			// Same bounded loop as the prefixed variant, but the byte count comes from the caller
			// and no prefix is read.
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
						instance.History.Add(GuildChatRoomMessage.DeserializeLengthDelimited(stream));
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

		public static void Serialize(global::System.IO.Stream stream, GuildChatHistoryMessage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.History != null)
			{
				foreach (var element in instance.History)
				{
					stream.WriteByte(10);
					// The scratch stream is emptied for each element, so its Length is that
					// element's size alone. GetBuffer may return a larger backing array, which is
					// why the write is limited to Length.
					ms.SetLength(0);
					GuildChatRoomMessage.Serialize(ms, element);
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
					stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
				}
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GuildChatHistoryMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildChatHistoryMessage instance)
		{
			// The whole message is encoded to an array first so its size is known before the
			// prefix is written. A 300-byte body gets the two-byte varint prefix 0xAC 0x02.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
