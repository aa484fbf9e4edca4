/*
 * Reads and writes a protobuf message of a session id and two long values, RentalAt and ReleaseAt.
 * Both longs travel as varints and are cast through ulong, so any long value, negative ones
 * included, comes back unchanged. The readers share one field switch and stop at end of stream, at
 * a length prefix, or at a caller-given length. Serialize writes the id only when it is non-null
 * but always writes both longs.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// The lend is done: when it started and when the monster goes back.
	/// </summary>
	[global::System.Serializable]
	public class FinishSessionMsg
	{
		public FinishSessionMsg() {}

		public string SessionId { get; set; }

		public long RentalAt { get; set; }

		public long ReleaseAt { get; set; }

		public static FinishSessionMsg Deserialize(global::System.IO.Stream stream)
		{
			FinishSessionMsg instance = new FinishSessionMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static FinishSessionMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			FinishSessionMsg instance = new FinishSessionMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static FinishSessionMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			FinishSessionMsg instance = new FinishSessionMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static FinishSessionMsg Deserialize(byte[] buffer)
		{
			FinishSessionMsg instance = new FinishSessionMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static FinishSessionMsg Deserialize(byte[] buffer, FinishSessionMsg instance)
		{
			// Fills an existing instance, so fields not present in the buffer keep their previous
			// values.
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static FinishSessionMsg Deserialize(global::System.IO.Stream stream, FinishSessionMsg instance)
		{
			while (true)
			{
				// Key 10 is field 1 as length-delimited data (1 << 3 | 2). Keys 16 and 24 are
				// fields 2 and 3 as varints (2 << 3 | 0 and 3 << 3 | 0).
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						// A later key 10 in the same data replaces the earlier id, so the last
						// value read wins.
						instance.SessionId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						// The ulong is reinterpreted as a long, so 0xFFFFFFFFFFFFFFFF becomes -1,
						// matching how Serialize cast it.
						instance.RentalAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.ReleaseAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Unknown keys, including multi-byte ones, are read and skipped by wire
						// type. A field number of 0 means the stream is out of step, and it
						// throws.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static FinishSessionMsg DeserializeLengthDelimited(global::System.IO.Stream stream, FinishSessionMsg instance)
		{
			// The varint prefix gives the body size, and adding the position after it yields the
			// absolute end, which parsing must hit exactly.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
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
						// Running out of data inside the declared length throws instead of
						// returning a partial message.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.SessionId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.RentalAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.ReleaseAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static FinishSessionMsg DeserializeLength(global::System.IO.Stream stream, int length, FinishSessionMsg instance)
		{
			// The caller gives the length, so the end is known without reading a prefix.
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
						instance.SessionId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.RentalAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.ReleaseAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(global::System.IO.Stream stream, FinishSessionMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.SessionId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.SessionId));
			}
			// Both times are always written. Zero takes two bytes, the key plus 0x00, while a
			// negative value cast to ulong has its top bit set and takes the full ten varint
			// bytes.
			stream.WriteByte(16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RentalAt);
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ReleaseAt);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(FinishSessionMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, FinishSessionMsg instance)
		{
			// The body goes to its own array first so its byte count can be written ahead of it. A
			// 15-byte body gets the single prefix byte 0x0F.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
