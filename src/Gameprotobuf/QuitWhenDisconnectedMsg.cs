/*
 * Carries a single boolean as protobuf wire bytes, under field 1 as a varint. Every read entry
 * point ends in one of three loops, which stop at the end of the stream, at a varint length
 * prefix, or at a length the caller supplies. Any other field found along the way is skipped.
 * Serialize always writes the flag, so the message is never empty: true gives the bytes 8, 1 and
 * false gives 8, 0.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Whether a member who disconnects is taken out of the room.
	/// </summary>
	[global::System.Serializable]
	public class QuitWhenDisconnectedMsg
	{
		public QuitWhenDisconnectedMsg() {}

		/// <summary>
		/// If the field is absent on read, this keeps its existing value, which for a new instance
		/// is false.
		/// </summary>
		public bool Allow { get; set; }

		public static QuitWhenDisconnectedMsg Deserialize(global::System.IO.Stream stream)
		{
			QuitWhenDisconnectedMsg instance = new QuitWhenDisconnectedMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static QuitWhenDisconnectedMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			QuitWhenDisconnectedMsg instance = new QuitWhenDisconnectedMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static QuitWhenDisconnectedMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			QuitWhenDisconnectedMsg instance = new QuitWhenDisconnectedMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static QuitWhenDisconnectedMsg Deserialize(byte[] buffer)
		{
			QuitWhenDisconnectedMsg instance = new QuitWhenDisconnectedMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static QuitWhenDisconnectedMsg Deserialize(byte[] buffer, QuitWhenDisconnectedMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads until the stream ends. If the tag appears more than once, the last value read
		/// wins.
		/// </summary>
		public static QuitWhenDisconnectedMsg Deserialize(global::System.IO.Stream stream, QuitWhenDisconnectedMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tag 8 is field 1 with wire type 0, that is (1 << 3) | 0.
					case 8:
						instance.Allow = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					default:
						// Any other tag is decoded by ReadKey from this byte onward and its value
						// is skipped. Field number 0 is rejected.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static QuitWhenDisconnectedMsg DeserializeLengthDelimited(global::System.IO.Stream stream, QuitWhenDisconnectedMsg instance)
		{
			// When framed by SerializeLengthDelimited, a true flag arrives as 2, 8, 1. The prefix
			// 2 is read at position 0, giving a limit of 1 + 2 = 3, which is reached right after
			// the flag byte.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// An exact match with the limit ends the read. A position beyond the limit means a
				// field overran the declared length.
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
						// The stream ended before the declared length was reached.
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.Allow = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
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

		public static QuitWhenDisconnectedMsg DeserializeLength(global::System.IO.Stream stream, int length, QuitWhenDisconnectedMsg instance)
		{
			// The length comes from the caller instead of a prefix, so the limit is the current
			// position plus length.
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
						instance.Allow = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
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

		public static void Serialize(global::System.IO.Stream stream, QuitWhenDisconnectedMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// The flag is written whatever its value, so false is sent explicitly rather than left
			// out.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Allow);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(QuitWhenDisconnectedMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				// ToArray returns exactly the bytes written: two for this message.
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, QuitWhenDisconnectedMsg instance)
		{
			// Writes the varint length before the body. For this message that is always 2,
			// followed by the two flag bytes.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
