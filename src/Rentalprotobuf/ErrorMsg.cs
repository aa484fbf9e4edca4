/*
 * Reads and writes a protobuf error message: a numeric ErrorCode as field 1 and optional text as
 * field 2. The readers differ only in where they stop, and unknown fields are skipped by their
 * wire type. Serialize always writes the code but writes the text only when it is non-null.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// Error reported by the rental socket server.
	/// </summary>
	[global::System.Serializable]
	public class ErrorMsg
	{
		public ErrorMsg() {}

		public ErrorCode Code { get; set; }

		public string Msg { get; set; }

		public static ErrorMsg Deserialize(global::System.IO.Stream stream)
		{
			ErrorMsg instance = new ErrorMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static ErrorMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			ErrorMsg instance = new ErrorMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static ErrorMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			ErrorMsg instance = new ErrorMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static ErrorMsg Deserialize(byte[] buffer)
		{
			ErrorMsg instance = new ErrorMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static ErrorMsg Deserialize(byte[] buffer, ErrorMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static ErrorMsg Deserialize(global::System.IO.Stream stream, ErrorMsg instance)
		{
			while (true)
			{
				// Key 8 is field 1 as a varint (1 << 3 | 0), and key 18 is field 2 as
				// length-delimited data (2 << 3 | 2).
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 8:
						// Casting to the enum does not check that the value is a defined member,
						// so a code this side does not know keeps its raw number.
						instance.Code = (ErrorCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Other keys are read in full, since a key can span several bytes, and
						// then skipped. Field 0 only shows up when the stream is misaligned, so it
						// is rejected.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static ErrorMsg DeserializeLengthDelimited(global::System.IO.Stream stream, ErrorMsg instance)
		{
			// The limit is the prefix plus the position after the prefix. For example, prefix 12
			// at Position 3 gives 15, and parsing must stop exactly there or it throws.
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
						// Running out of bytes inside a declared length is an error here, unlike
						// in the unbounded reader, where it ends the message.
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.Code = (ErrorCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static ErrorMsg DeserializeLength(global::System.IO.Stream stream, int length, ErrorMsg instance)
		{
			// This is the same bounded loop, but the length comes from the caller instead of a
			// prefix.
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
						instance.Code = (ErrorCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, ErrorMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			stream.WriteByte(8);
			// The code is written even when it is zero, as key 8 followed by the varint byte 0, so
			// the field is always present on the wire.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Code);
			if (instance.Msg != null)
			{
				stream.WriteByte(18);
				// The length prefix counts UTF-8 bytes, not characters: "é" is one character but
				// two bytes.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Msg));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(ErrorMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, ErrorMsg instance)
		{
			// The body is serialized to its own array first because its byte count must come
			// before it as a varint.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
