/*
 * Carries two integers as protocol buffers varints (wire type 0): MaxPlayerA as field 1 with tag
 * byte 8, and MaxPlayerB as field 2 with tag byte 16. Readers loop over tag bytes and skip unknown
 * fields. They stop at end of stream, at the limit from a varint length prefix, or at a length
 * given by the caller. Serialize always writes both fields, even when zero, and
 * SerializeLengthDelimited adds the length prefix that DeserializeLengthDelimited reads.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Host changes the number of players of team A and team B.
	/// </summary>
	[global::System.Serializable]
	public class ChangeMaxPlayer
	{
		public ChangeMaxPlayer() {}

		/// <summary>
		/// Any int value round-trips, including negatives, through the casts in Serialize and the
		/// readers.
		/// </summary>
		public int MaxPlayerA { get; set; }

		public int MaxPlayerB { get; set; }

		public static ChangeMaxPlayer Deserialize(global::System.IO.Stream stream)
		{
			ChangeMaxPlayer instance = new ChangeMaxPlayer();
			Deserialize(stream, instance);
			return instance;
		}

		public static ChangeMaxPlayer DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			ChangeMaxPlayer instance = new ChangeMaxPlayer();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static ChangeMaxPlayer DeserializeLength(global::System.IO.Stream stream, int length)
		{
			ChangeMaxPlayer instance = new ChangeMaxPlayer();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static ChangeMaxPlayer Deserialize(byte[] buffer)
		{
			ChangeMaxPlayer instance = new ChangeMaxPlayer();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Only fields present in the buffer overwrite the instance; a missing one keeps its old
		/// value.
		/// </summary>
		public static ChangeMaxPlayer Deserialize(byte[] buffer, ChangeMaxPlayer instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static ChangeMaxPlayer Deserialize(global::System.IO.Stream stream, ChangeMaxPlayer instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					// Empty input is not an error: both counts stay 0.
					case -1:
						return instance;
					// Tag 8 is field 1, wire type 0 (1 << 3 | 0). The varint is read as 64 bits
					// and narrowed to int, which in an unchecked context keeps the low 32 bits.
					case 8:
						instance.MaxPlayerA = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					// Tag 16 is field 2, wire type 0 (2 << 3 | 0).
					case 16:
						instance.MaxPlayerB = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static ChangeMaxPlayer DeserializeLengthDelimited(global::System.IO.Stream stream, ChangeMaxPlayer instance)
		{
			// The stream must report Position. The limit is the prefix value added to the position
			// just after the prefix.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// An exact match ends the message; overshooting means a varint or a skipped
					// value ran past the declared length.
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
						instance.MaxPlayerA = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.MaxPlayerB = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static ChangeMaxPlayer DeserializeLength(global::System.IO.Stream stream, int length, ChangeMaxPlayer instance)
		{
			// With a length of 0 the loop returns at once and nothing is read.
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
						instance.MaxPlayerA = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.MaxPlayerB = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(global::System.IO.Stream stream, ChangeMaxPlayer instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Both fields are written unconditionally, so a zero count still costs two bytes: the
			// tag and a one-byte varint 0.
			stream.WriteByte(8);
			// A negative int sign-extends through the ulong cast, e.g. -1 becomes
			// 0xFFFFFFFFFFFFFFFF and takes ten varint bytes. The (int) cast on reading turns it
			// back into -1.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPlayerA);
			stream.WriteByte(16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPlayerB);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(ChangeMaxPlayer instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, ChangeMaxPlayer instance)
		{
			// Serializes once into memory to learn the length to write before the body.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
