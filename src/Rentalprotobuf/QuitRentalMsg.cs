/*
 * Reads and writes a message with no fields of its own, so its wire form is empty. Writing
 * produces zero bytes, and reading consumes and discards whatever fields the input holds. Every
 * public entry point creates or takes an instance and passes it to one of three loops. One loop
 * reads to the end of the stream, one first reads a varint length prefix, and one is given the
 * length by the caller.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// The other side left the session.
	/// </summary>
	[global::System.Serializable]
	public class QuitRentalMsg
	{
		public QuitRentalMsg() {}

		public static QuitRentalMsg Deserialize(global::System.IO.Stream stream)
		{
			QuitRentalMsg instance = new QuitRentalMsg();
			// The instance comes back unchanged, because there is nothing to fill; the call only
			// consumes the input and checks it.
			Deserialize(stream, instance);
			return instance;
		}

		public static QuitRentalMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			QuitRentalMsg instance = new QuitRentalMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static QuitRentalMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			QuitRentalMsg instance = new QuitRentalMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static QuitRentalMsg Deserialize(byte[] buffer)
		{
			QuitRentalMsg instance = new QuitRentalMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static QuitRentalMsg Deserialize(byte[] buffer, QuitRentalMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static QuitRentalMsg Deserialize(global::System.IO.Stream stream, QuitRentalMsg instance)
		{
			// Reads to the end of the stream, and ReadByte returning -1 is the only normal exit.
			// This form therefore suits a buffer or stream that holds exactly one message and
			// nothing after it.
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					default:
						// Every tag is an unknown field here. ReadKey decodes the full key
						// starting from the byte already read, and SkipKey steps over its value
						// according to the wire type. A key with field number 0 is never valid
						// protocol buffers, so it signals misaligned or corrupt input.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static QuitRentalMsg DeserializeLengthDelimited(global::System.IO.Stream stream, QuitRentalMsg instance)
		{
			// The varint prefix is the body length, and adding the position reached after reading
			// it gives an absolute end. For example, a prefix of 0 read at position 4 leaves
			// Position at 5 and the limit at 5, so the loop returns at once. The stream must
			// support Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// This is checked only between fields, so a skipped value that runs past the end
				// is caught on the next pass as "Read past max limit".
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
						// Inside a bounded body, running out of bytes before the limit is an
						// error, unlike the unbounded loop above.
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

		public static QuitRentalMsg DeserializeLength(global::System.IO.Stream stream, int length, QuitRentalMsg instance)
		{
			// Same bounds as the length-delimited form, but the caller supplies the length and no
			// prefix is read.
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

		public static void Serialize(global::System.IO.Stream stream, QuitRentalMsg instance)
		{
			// The scratch stream is popped and pushed back unused because there are no fields to
			// write, so the output stays empty.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(QuitRentalMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, QuitRentalMsg instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			// The body is always empty here, so the prefix is 0 and exactly one byte is written.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
