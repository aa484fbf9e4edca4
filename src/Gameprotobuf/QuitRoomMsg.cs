/*
 * Encodes and decodes, as protobuf wire bytes, the notice that one member has left a room. It
 * holds the leaver's id, name and team, plus the room's remaining members as repeated embedded
 * PlayerDto messages. Three read loops share the same tag switch and differ only in how they find
 * the end of the message; the stream and byte-array overloads use the unbounded loop. Serialize
 * writes the strings and the team directly. It sizes each member in a scratch MemoryStream taken
 * from ProtocolParser.Stack before writing that member.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// A member left the room; Members is the room's member list after the leave.
	/// </summary>
	[global::System.Serializable]
	public class QuitRoomMsg
	{
		public QuitRoomMsg() {}

		public string UserId { get; set; }

		public string UserName { get; set; }

		/// <summary>
		/// Travels as a varint: Serialize casts the team to ulong, and the readers cast the decoded
		/// ulong back. An enum cast does not check its value, so any number read from the stream is
		/// accepted.
		/// </summary>
		public PlayerTeam UserTeam { get; set; }

		/// <summary>
		/// Reading appends to this list and never clears it. Every read path first replaces null
		/// with an empty list, so a notice with no members decodes to an empty list.
		/// </summary>
		public global::System.Collections.Generic.List<PlayerDto> Members { get; set; }

		public static QuitRoomMsg Deserialize(global::System.IO.Stream stream)
		{
			QuitRoomMsg instance = new QuitRoomMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static QuitRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			QuitRoomMsg instance = new QuitRoomMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static QuitRoomMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			QuitRoomMsg instance = new QuitRoomMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static QuitRoomMsg Deserialize(byte[] buffer)
		{
			QuitRoomMsg instance = new QuitRoomMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static QuitRoomMsg Deserialize(byte[] buffer, QuitRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads until ReadByte returns -1. Scalar fields absent from the stream keep their prior
		/// values in a supplied instance, while members are added to the existing list.
		/// </summary>
		public static QuitRoomMsg Deserialize(global::System.IO.Stream stream, QuitRoomMsg instance)
		{
			if (instance.Members == null)
				instance.Members = new global::System.Collections.Generic.List<PlayerDto>();
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tags 10 and 18 are fields 1 and 2, each a length-prefixed UTF-8 string. Tag
					// 24 is field 3 as a varint, (3 << 3) | 0.
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.UserTeam = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					// Tag 34 is field 4 with wire type 2, (4 << 3) | 2. Each occurrence adds one
					// PlayerDto, in wire order.
					case 34:
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
						continue;
					default:
						// Any other tag is decoded by ReadKey from this byte onward and then
						// skipped, except field 0, which is rejected.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static QuitRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream, QuitRoomMsg instance)
		{
			if (instance.Members == null)
				instance.Members = new global::System.Collections.Generic.List<PlayerDto>();
			// The limit is the varint body length plus the position after the prefix. For example,
			// a prefix of 40 read at position 0 gives a limit of 41.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Stopping exactly at the limit ends the message. Overshooting it means the last
				// field ran past the declared length, which is reported as an error.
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
						// The stream ended before the declared length was consumed, so the message
						// is incomplete.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.UserTeam = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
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

		public static QuitRoomMsg DeserializeLength(global::System.IO.Stream stream, int length, QuitRoomMsg instance)
		{
			if (instance.Members == null)
				instance.Members = new global::System.Collections.Generic.List<PlayerDto>();
			// The caller provides the body length, so no prefix is read.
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
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.UserTeam = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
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

		public static void Serialize(global::System.IO.Stream stream, QuitRoomMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Null strings are omitted. Non-null strings are written as UTF-8 with a varint
			// length.
			if (instance.UserId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			if (instance.UserName != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserName));
			}
			// The team is always written, so a default-valued team still produces the bytes 24, 0.
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.UserTeam);
			if (instance.Members != null)
			{
				foreach (var element in instance.Members)
				{
					stream.WriteByte(34);
					// Truncating the scratch stream keeps each member's length and bytes separate
					// from the previous member's.
					ms.SetLength(0);
					PlayerDto.Serialize(ms, element);
					// The member's byte count must precede its bytes, which is why the member is
					// serialized into the scratch stream first.
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
					// GetBuffer exposes the whole underlying array, which may be larger than the
					// data, so only ms.Length bytes are copied.
					stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
				}
			}
			// Returns the scratch stream to the shared stack after the last member has been
			// written.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(QuitRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, QuitRoomMsg instance)
		{
			// Writes the varint body length ahead of the body, which is the form
			// DeserializeLengthDelimited consumes.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
