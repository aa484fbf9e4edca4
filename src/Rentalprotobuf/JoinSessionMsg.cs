/*
 * Reads and writes a protobuf message of a session id and a nested User, using the SilentOrbit
 * ProtocolParser helpers. The readers share one field switch and differ only in where they stop,
 * and the nested User is read through its own length prefix. Serialize skips null fields and
 * measures the User in a pooled scratch stream before writing its length.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// A guest joins a session; the host receives it with the guest.
	/// </summary>
	[global::System.Serializable]
	public class JoinSessionMsg
	{
		public JoinSessionMsg() {}

		public string SessionId { get; set; }

		public User RentUser { get; set; }

		public static JoinSessionMsg Deserialize(global::System.IO.Stream stream)
		{
			JoinSessionMsg instance = new JoinSessionMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static JoinSessionMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			JoinSessionMsg instance = new JoinSessionMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static JoinSessionMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			JoinSessionMsg instance = new JoinSessionMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static JoinSessionMsg Deserialize(byte[] buffer)
		{
			JoinSessionMsg instance = new JoinSessionMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges into an existing instance: fields in the buffer overwrite it, and the others keep
		/// their values.
		/// </summary>
		public static JoinSessionMsg Deserialize(byte[] buffer, JoinSessionMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static JoinSessionMsg Deserialize(global::System.IO.Stream stream, JoinSessionMsg instance)
		{
			while (true)
			{
				// Key 10 is field 1 and key 18 is field 2, both length-delimited (2 << 3 | 2 =
				// 18). Here end of stream is the normal end of the message.
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						instance.SessionId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						// The User reads its own prefix and stops at the end of its bytes, leaving
						// the stream at the next key of this message.
						instance.RentUser = User.DeserializeLengthDelimited(stream);
						continue;
					default:
						// Unknown fields are skipped by wire type, so data with extra fields still
						// parses. Field 0 signals a misaligned stream.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static JoinSessionMsg DeserializeLengthDelimited(global::System.IO.Stream stream, JoinSessionMsg instance)
		{
			// The absolute end is the prefix plus the position after it. For example, prefix 40 at
			// Position 2 gives 42, and going past it throws.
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
						// Data that ends inside the declared length has been cut short, so it
						// throws.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.SessionId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.RentUser = User.DeserializeLengthDelimited(stream);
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

		public static JoinSessionMsg DeserializeLength(global::System.IO.Stream stream, int length, JoinSessionMsg instance)
		{
			// Bounded by a caller-given length instead of a prefix.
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
					case 18:
						instance.RentUser = User.DeserializeLengthDelimited(stream);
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

		public static void Serialize(global::System.IO.Stream stream, JoinSessionMsg instance)
		{
			// A scratch MemoryStream is taken from ProtocolParser.Stack and pushed back at the end
			// for reuse.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.SessionId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.SessionId));
			}
			if (instance.RentUser != null)
			{
				stream.WriteByte(18);
				// The pooled stream can still hold an earlier user's bytes, so it is emptied
				// first. Its Length then equals the User body size, which is written as the
				// prefix.
				ms.SetLength(0);
				User.Serialize(ms, instance.RentUser);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
				// GetBuffer exposes the whole backing array, which can be longer than the data, so
				// only Length bytes are copied.
				stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(JoinSessionMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, JoinSessionMsg instance)
		{
			// The message is serialized to a separate array first because the varint byte count
			// must come before the body.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
