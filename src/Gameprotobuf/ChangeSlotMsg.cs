/*
 * Encodes a member's slot move as protocol buffers fields. UserId is field 1 (UTF-8 text, tag 10),
 * Slot is field 2 (varint, tag 16) and Team is field 3 (varint, tag 24). Readers loop over tag
 * bytes, setting the matching property or skipping unknown keys. They stop at end of stream, at
 * the limit from a varint length prefix, or at a caller-given length. Serialize writes UserId only
 * when it is not null, but always writes Slot and Team.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// A member moves to another slot and team.
	/// </summary>
	[global::System.Serializable]
	public class ChangeSlotMsg
	{
		public ChangeSlotMsg() {}

		public string UserId { get; set; }

		public uint Slot { get; set; }

		/// <summary>
		/// Sent as its integer value. The cast on reading accepts any number, whether or not it
		/// matches a named member.
		/// </summary>
		public PlayerTeam Team { get; set; }

		public static ChangeSlotMsg Deserialize(global::System.IO.Stream stream)
		{
			ChangeSlotMsg instance = new ChangeSlotMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static ChangeSlotMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			ChangeSlotMsg instance = new ChangeSlotMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static ChangeSlotMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			ChangeSlotMsg instance = new ChangeSlotMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static ChangeSlotMsg Deserialize(byte[] buffer)
		{
			ChangeSlotMsg instance = new ChangeSlotMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance; fields missing from the buffer keep their earlier values.
		/// </summary>
		public static ChangeSlotMsg Deserialize(byte[] buffer, ChangeSlotMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static ChangeSlotMsg Deserialize(global::System.IO.Stream stream, ChangeSlotMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					// End of stream ends the message. Empty input leaves UserId null, Slot 0 and
					// Team at its default.
					case -1:
						return instance;
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					// Tag 16 is field 2 as a varint (2 << 3 | 0).
					case 16:
						instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					// Tag 24 is field 3 as a varint (3 << 3 | 0). The value is read as 64 bits and
					// cast straight to PlayerTeam.
					case 24:
						instance.Team = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Unknown keys are decoded from t onward and skipped by wire type, so a
						// sender with extra fields does not break this reader. Field 0 is rejected
						// as corrupt.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static ChangeSlotMsg DeserializeLengthDelimited(global::System.IO.Stream stream, ChangeSlotMsg instance)
		{
			// The prefix gives the body length, and adding the position after it yields the
			// absolute end, e.g. a prefix of 9 ending at position 4 gives limit 13.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Ending past the limit means a value straddled the message boundary.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// Truncated input inside the declared length is an error here.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 24:
						instance.Team = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static ChangeSlotMsg DeserializeLength(global::System.IO.Stream stream, int length, ChangeSlotMsg instance)
		{
			// The caller's length must cover only the body, starting at the current position.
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
						instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 24:
						instance.Team = (PlayerTeam)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(global::System.IO.Stream stream, ChangeSlotMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.UserId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			// Slot and Team are written even when zero. With a null UserId, the smallest message
			// is four bytes: two tags and two one-byte varints.
			stream.WriteByte(16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.Slot);
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Team);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(ChangeSlotMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, ChangeSlotMsg instance)
		{
			// Serializing to memory first gives the length that must precede the body.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
