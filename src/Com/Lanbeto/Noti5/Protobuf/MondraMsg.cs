/*
 * Reads and writes a MondraMsg in protocol buffer wire format: field 1 is a varint holding Type
 * and field 2 is a length-prefixed byte blob holding Data. All the Deserialize overloads either
 * create an instance or take one, and each ends in one of three loops. Deserialize reads to the
 * end of the stream, DeserializeLengthDelimited first reads a varint length, and DeserializeLength
 * takes the length as an argument. Serialize writes the fields straight into the stream, and
 * SerializeToBytes and SerializeLengthDelimited build on it.
 */
namespace Com.Lanbeto.Noti5.Protobuf
{
	/// <summary>
	/// A game event inside a Noti5 EVENT frame.
	/// </summary>
	[global::System.Serializable]
	public class MondraMsg
	{
		public MondraMsg() {}

		public MondraMsgType Type { get; set; }

		public byte[] Data { get; set; }

		public static MondraMsg Deserialize(global::System.IO.Stream stream)
		{
			MondraMsg instance = new MondraMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static MondraMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			MondraMsg instance = new MondraMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static MondraMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			MondraMsg instance = new MondraMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static MondraMsg Deserialize(byte[] buffer)
		{
			MondraMsg instance = new MondraMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static MondraMsg Deserialize(byte[] buffer, MondraMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static MondraMsg Deserialize(global::System.IO.Stream stream, MondraMsg instance)
		{
			// A field that appears twice keeps the last value read, since each case overwrites its
			// property.
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					// ReadByte returns -1 at end of stream, the only way this loop ends without
					// throwing, so every byte left in the stream is read as part of this message.
					case -1:
						return instance;
					// Key 8 is field 1 with wire type 0 (varint); the cast does not check the
					// value, so a number with no named MondraMsgType member still lands in Type.
					case 8:
						instance.Type = (MondraMsgType)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					default:
						// Other keys, including keys of more than one byte, are decoded in full
						// with ReadKey and then skipped, so unknown fields do not stop the read.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static MondraMsg DeserializeLengthDelimited(global::System.IO.Stream stream, MondraMsg instance)
		{
			// The limit is the position after the length prefix plus the length; for a one-byte
			// prefix of 5 read at offset 0, limit is 6. The stream must support Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Ending exactly on the limit completes the message; passing it means a field
					// ran across the declared length, and that throws.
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
						instance.Type = (MondraMsgType)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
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

		public static MondraMsg DeserializeLength(global::System.IO.Stream stream, int length, MondraMsg instance)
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
						instance.Type = (MondraMsgType)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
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

		public static void Serialize(global::System.IO.Stream stream, MondraMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Type is always written, even when zero, while Data is left out only when null.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Type);
			if (instance.Data != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.Data);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(MondraMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, MondraMsg instance)
		{
			// Serializing to an array first gives the length for the prefix: Type 1 with 3 bytes
			// of Data gives 8, 1, 18, 3 and the three bytes, so the prefix is 7.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
