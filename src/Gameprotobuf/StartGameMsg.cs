/*
 * Encodes and decodes a single integer, AtLeastPlayerClient, as protocol buffer field 1 with the
 * varint wire type. The Deserialize overloads differ only in how they know where the message ends:
 * end of stream, a length prefix, or a length passed in. Serialize always writes the field, even
 * when it is 0, so an encoded message is never empty.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Host asks the room to start; carries the fewest players the client accepts.
	/// </summary>
	[global::System.Serializable]
	public class StartGameMsg
	{
		public StartGameMsg() {}

		/// <summary>
		/// Stays 0 when the field is absent from the input, since the readers assign it only when
		/// tag 8 appears.
		/// </summary>
		public int AtLeastPlayerClient { get; set; }

		public static StartGameMsg Deserialize(global::System.IO.Stream stream)
		{
			StartGameMsg instance = new StartGameMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static StartGameMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			StartGameMsg instance = new StartGameMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static StartGameMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			StartGameMsg instance = new StartGameMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static StartGameMsg Deserialize(byte[] buffer)
		{
			StartGameMsg instance = new StartGameMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into an existing instance; if the data lacks field 1, the instance keeps its
		/// current value.
		/// </summary>
		public static StartGameMsg Deserialize(byte[] buffer, StartGameMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static StartGameMsg Deserialize(global::System.IO.Stream stream, StartGameMsg instance)
		{
			while (true)
			{
				// Reads one tag byte at a time; -1 means the stream has ended and the message is
				// complete.
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tag 8 is field 1, wire type 0. The value is read as 64 bits and cast to int,
					// so the ten-byte encoding of a negative number comes back intact: -1, written
					// as 0xFFFFFFFFFFFFFFFF, reads back as -1. If the field repeats, the last
					// value wins.
					case 8:
						instance.AtLeastPlayerClient = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Other fields are skipped by their wire type, and a field number of 0 is
						// rejected as corrupt input.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static StartGameMsg DeserializeLengthDelimited(global::System.IO.Stream stream, StartGameMsg instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			// The limit is the prefix value plus the position just after the prefix. A prefix of 2
			// read starting at position 10 leaves the stream at 11, so the body runs to position
			// 13.
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Equal means the body was read exactly; greater means a field ran past the
					// declared length.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						// End of stream before the limit means the input was cut short.
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.AtLeastPlayerClient = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static StartGameMsg DeserializeLength(global::System.IO.Stream stream, int length, StartGameMsg instance)
		{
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
						instance.AtLeastPlayerClient = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(global::System.IO.Stream stream, StartGameMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			stream.WriteByte(8);
			// The int is sign-extended by the ulong cast, so a negative value becomes a large
			// unsigned number and takes ten varint bytes; 5 is written as 8, 5.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.AtLeastPlayerClient);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(StartGameMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, StartGameMsg instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			// Example: AtLeastPlayerClient 5 serializes to 8, 5, so this writes 2, 8, 5.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
