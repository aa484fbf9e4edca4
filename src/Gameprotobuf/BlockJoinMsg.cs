/*
 * Carries a list of user id strings as repeated protobuf field 1. Each Deserialize overload makes
 * sure UserIds exists, then reads until end of stream, the end given by a varint length prefix, or
 * a length the caller gives. It appends one string per key 10 and skips other keys. Serialize
 * writes one key and one length-prefixed UTF-8 string per entry, in list order, and nothing at all
 * for a null or empty list.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Host blocks joining; the users listed stay allowed.
	/// </summary>
	[global::System.Serializable]
	public class BlockJoinMsg
	{
		public BlockJoinMsg() {}

		public global::System.Collections.Generic.List<string> UserIds { get; set; }

		public static BlockJoinMsg Deserialize(global::System.IO.Stream stream)
		{
			BlockJoinMsg instance = new BlockJoinMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static BlockJoinMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			BlockJoinMsg instance = new BlockJoinMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static BlockJoinMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			BlockJoinMsg instance = new BlockJoinMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static BlockJoinMsg Deserialize(byte[] buffer)
		{
			BlockJoinMsg instance = new BlockJoinMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static BlockJoinMsg Deserialize(byte[] buffer, BlockJoinMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static BlockJoinMsg Deserialize(global::System.IO.Stream stream, BlockJoinMsg instance)
		{
			// Creating the list before reading means a decoded message never has null UserIds,
			// even when the stream holds no ids.
			if (instance.UserIds == null)
				instance.UserIds = new global::System.Collections.Generic.List<string>();
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// 10 is field 1 with wire type 2, (1 << 3) | 2, the length-delimited type used
					// for strings.
					case 10:
						// Entries are appended, never replaced: duplicates are kept, and
						// deserializing into an instance that already has ids adds to its list.
						instance.UserIds.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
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

		public static BlockJoinMsg DeserializeLengthDelimited(global::System.IO.Stream stream, BlockJoinMsg instance)
		{
			if (instance.UserIds == null)
				instance.UserIds = new global::System.Collections.Generic.List<string>();
			// Example: a prefix of 6 read when Position is 1 gives a limit of 7, enough for one
			// key byte, one length byte and a four-byte id.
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
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserIds.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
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

		public static BlockJoinMsg DeserializeLength(global::System.IO.Stream stream, int length, BlockJoinMsg instance)
		{
			if (instance.UserIds == null)
				instance.UserIds = new global::System.Collections.Generic.List<string>();
			// The length is counted from the current position; a length that stops in the middle
			// of a string lets the position pass the limit, and it throws.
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
						instance.UserIds.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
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

		public static void Serialize(global::System.IO.Stream stream, BlockJoinMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null list writes nothing, which reads back as an empty list rather than null.
			if (instance.UserIds != null)
			{
				foreach (var element in instance.UserIds)
				{
					stream.WriteByte(10);
					// The string is encoded to UTF-8 and written with its byte length in front, so
					// an empty id still costs a key and a zero length.
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
				}
			}
			// The stream popped from ProtocolParser.Stack goes back once every id is written.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(BlockJoinMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, BlockJoinMsg instance)
		{
			// The body is serialized in full first so that its byte count can be written as the
			// prefix; DeserializeLengthDelimited reads that pair back.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
