/*
 * Encodes and decodes the End frame, which has no fields, in protobuf wire format. Deserialize
 * reads to end of stream, DeserializeLengthDelimited first reads a varint byte count, and
 * DeserializeLength takes the count from the caller. All three skip every key they meet, so any
 * field sent is dropped. Serialize writes nothing, so SerializeToBytes returns an empty array and
 * SerializeLengthDelimited emits just a zero length.
 */
namespace GameProto
{
	/// <summary>
	/// End frame of a GameProto.Message.
	/// </summary>
	[global::System.Serializable]
	public class End
	{
		public End() {}

		public static End Deserialize(global::System.IO.Stream stream)
		{
			End instance = new End();
			Deserialize(stream, instance);
			return instance;
		}

		public static End DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			End instance = new End();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static End DeserializeLength(global::System.IO.Stream stream, int length)
		{
			End instance = new End();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static End Deserialize(byte[] buffer)
		{
			End instance = new End();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static End Deserialize(byte[] buffer, End instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// An empty stream is a valid End and returns the instance unchanged.
		/// </summary>
		public static End Deserialize(global::System.IO.Stream stream, End instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					default:
						// The first byte is already consumed, so it is passed to ReadKey together
						// with the stream.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static End DeserializeLengthDelimited(global::System.IO.Stream stream, End instance)
		{
			// The limit is an absolute position: a prefix of 3 read with the stream then at
			// position 2 gives a limit of 5. Because Position is read, the stream must support it.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Only an exact hit on the limit counts as a complete message; overshooting
					// throws "Read past max limit".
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
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static End DeserializeLength(global::System.IO.Stream stream, int length, End instance)
		{
			// The length counts bytes from the current position; a length of 0 returns the
			// instance without reading anything.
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
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static void Serialize(global::System.IO.Stream stream, End instance)
		{
			// Writes no bytes; the stream from ProtocolParser.Stack is only taken and put back.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(End instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, End instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			// An empty End therefore goes out as a length prefix of 0 with no body.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
