/*
 * Carries one optional string, Message, as protocol buffer field 1 (tag byte 10, length-delimited)
 * and converts it to and from streams and byte arrays. The stream, byte-array and length-bounded
 * Deserialize overloads all feed one of three tag-reading loops. These loops differ only in where
 * they stop, and each skips unknown fields. Serialize writes the tag only when Message is
 * non-null, and the length-delimited writer puts the body's size in front of it as a varint.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// The ranked (gachi) session ended; Message says why.
	/// </summary>
	[global::System.Serializable]
	public class EndGachiMsg
	{
		public EndGachiMsg() {}

		public string Message { get; set; }

		/// <summary>
		/// Reads until the stream ends, so any bytes after this message would be parsed as more
		/// fields of it.
		/// </summary>
		public static EndGachiMsg Deserialize(global::System.IO.Stream stream)
		{
			EndGachiMsg instance = new EndGachiMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static EndGachiMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			EndGachiMsg instance = new EndGachiMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static EndGachiMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			EndGachiMsg instance = new EndGachiMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static EndGachiMsg Deserialize(byte[] buffer)
		{
			EndGachiMsg instance = new EndGachiMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into an existing instance: if the buffer lacks field 1, Message keeps its
		/// earlier value, and if field 1 repeats, the last one wins.
		/// </summary>
		public static EndGachiMsg Deserialize(byte[] buffer, EndGachiMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static EndGachiMsg Deserialize(global::System.IO.Stream stream, EndGachiMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Unrecognised tags are read as a full key and skipped by wire type, so
						// messages carrying extra fields still decode.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static EndGachiMsg DeserializeLengthDelimited(global::System.IO.Stream stream, EndGachiMsg instance)
		{
			// The limit becomes an absolute stream offset, the prefix length plus the position
			// just after the prefix, so a stream without Position support cannot use this path.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Arriving exactly at the limit is success, while passing it means the last
					// field overran the declared length.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// End of input inside the declared length means the message was cut short.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static EndGachiMsg DeserializeLength(global::System.IO.Stream stream, int length, EndGachiMsg instance)
		{
			// The length comes from the caller rather than from the stream, and a length of 0
			// yields the instance untouched.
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
						instance.Message = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, EndGachiMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Leaving Message null writes nothing, so the encoded message is zero bytes long and
			// decodes back to a null Message.
			if (instance.Message != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Message));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(EndGachiMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, EndGachiMsg instance)
		{
			// The body is built first so that its byte count can be written as the varint prefix
			// ahead of it.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
