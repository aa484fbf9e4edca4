/*
 * Holds a countdown's Duration, TickAt and ServerTime as protobuf varint fields 1, 2 and 3. The
 * Deserialize overloads fill an instance until end of stream, the end given by a varint length
 * prefix, or a length the caller gives. They match each field by its one-byte key and skip unknown
 * keys. Serialize writes all three fields every time, in field order, so zero values go out as
 * well.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// A countdown: its length in seconds, when it began and the server time when sent (Java ms).
	/// </summary>
	[global::System.Serializable]
	public class BeginTickMsg
	{
		public BeginTickMsg() {}

		public int Duration { get; set; }

		public long TickAt { get; set; }

		public long ServerTime { get; set; }

		public static BeginTickMsg Deserialize(global::System.IO.Stream stream)
		{
			BeginTickMsg instance = new BeginTickMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static BeginTickMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			BeginTickMsg instance = new BeginTickMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static BeginTickMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			BeginTickMsg instance = new BeginTickMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static BeginTickMsg Deserialize(byte[] buffer)
		{
			BeginTickMsg instance = new BeginTickMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static BeginTickMsg Deserialize(byte[] buffer, BeginTickMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Keys can arrive in any order; each recognised one overwrites its property, and
		/// properties with no key in the stream keep their current value.
		/// </summary>
		public static BeginTickMsg Deserialize(global::System.IO.Stream stream, BeginTickMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Varint keys are (field << 3) | 0: field 1 gives 8, field 2 gives 16 and
					// field 3 gives 24.
					case 8:
						// The value comes back as 64 bits and is cut to int, keeping its low 32
						// bits, so a negative int written as its sign-extended ulong returns as
						// the same negative int.
						instance.Duration = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						// The long cast reverses the (ulong) cast in Serialize bit for bit, so
						// negative times survive a round trip.
						instance.TickAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.ServerTime = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static BeginTickMsg DeserializeLengthDelimited(global::System.IO.Stream stream, BeginTickMsg instance)
		{
			// The limit is the byte count from the prefix plus the position after reading it;
			// hitting it exactly finishes the message.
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
						// A stream that ends before the limit is truncated, so it throws, unlike
						// the plain Deserialize, where end of stream is the normal finish.
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.Duration = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.TickAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.ServerTime = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static BeginTickMsg DeserializeLength(global::System.IO.Stream stream, int length, BeginTickMsg instance)
		{
			// With a length of 0 the loop returns at once and the instance is left untouched.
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
						instance.Duration = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.TickAt = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.ServerTime = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(global::System.IO.Stream stream, BeginTickMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Each key byte is written just before its value; without it, the reader would take
			// the value as a key.
			stream.WriteByte(8);
			// A negative Duration is sign-extended by the ulong cast, so it is written as the
			// longest 64-bit varint rather than a short one.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Duration);
			stream.WriteByte(16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TickAt);
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ServerTime);
			// The stream popped from ProtocolParser.Stack is pushed back once the three fields are
			// written.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(BeginTickMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, BeginTickMsg instance)
		{
			// The whole message is built in memory first because the length prefix must be known
			// before the body is written.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
