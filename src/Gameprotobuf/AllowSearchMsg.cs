/*
 * Carries one flag, Allow, as field 1 of a protobuf message. The Deserialize overloads create or
 * fill an instance and stop at end of stream, at the end given by a varint length prefix, or after
 * a length the caller gives. The key byte 8 sets Allow, and any other key is skipped. Serialize
 * always writes the key and the flag, so false is sent too rather than left out as a default.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Host lets the room be found by searches, or not.
	/// </summary>
	[global::System.Serializable]
	public class AllowSearchMsg
	{
		public AllowSearchMsg() {}

		public bool Allow { get; set; }

		public static AllowSearchMsg Deserialize(global::System.IO.Stream stream)
		{
			AllowSearchMsg instance = new AllowSearchMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static AllowSearchMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			AllowSearchMsg instance = new AllowSearchMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static AllowSearchMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			AllowSearchMsg instance = new AllowSearchMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static AllowSearchMsg Deserialize(byte[] buffer)
		{
			AllowSearchMsg instance = new AllowSearchMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static AllowSearchMsg Deserialize(byte[] buffer, AllowSearchMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fields missing from the stream leave the instance as it was, so filling a reused
		/// instance keeps its earlier Allow when no key 8 arrives.
		/// </summary>
		public static AllowSearchMsg Deserialize(global::System.IO.Stream stream, AllowSearchMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// 8 is the key for field 1 with varint wire type, (1 << 3) | 0, which fits in
					// one byte and so can be matched before any key decoding.
					case 8:
						// If field 1 appears more than once, the last value read wins.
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

		public static AllowSearchMsg DeserializeLengthDelimited(global::System.IO.Stream stream, AllowSearchMsg instance)
		{
			// Example: a prefix of 2 read when Position is 1 sets the limit to 3, which covers the
			// key byte 8 and one flag byte.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// A value that ends beyond the limit means the prefix and the content
					// disagree, so it throws.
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

		public static AllowSearchMsg DeserializeLength(global::System.IO.Stream stream, int length, AllowSearchMsg instance)
		{
			// The length is counted from the current position, so the stream must already sit at
			// the message's first key.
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

		public static void Serialize(global::System.IO.Stream stream, AllowSearchMsg instance)
		{
			// The stream is taken from ProtocolParser.Stack and pushed back after the writes,
			// leaving the shared stack as it was found.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Allow);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(AllowSearchMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// The length prefix comes first, then the bytes from SerializeToBytes;
		/// DeserializeLengthDelimited reads this layout back.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, AllowSearchMsg instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
