/*
 * Encodes and decodes a good-job notice carrying one string, ReceiveId, as field 1 with key byte
 * 10 of a protocol buffer message. The overloads that return a new instance build one and pass it
 * to the filling overloads, and byte-array input goes through a MemoryStream. The read loops stop
 * at end of stream, at a varint length prefix, or at a length the caller gives. Serialize writes
 * ReceiveId only when it is not null.
 */
namespace Com.Lanbeto.Noti5.Protobuf
{
	/// <summary>
	/// Someone gave a good job; ReceiveId is the user who got it.
	/// </summary>
	[global::System.Serializable]
	public class GoodJob
	{
		public GoodJob() {}

		public string ReceiveId { get; set; }

		public static GoodJob Deserialize(global::System.IO.Stream stream)
		{
			GoodJob instance = new GoodJob();
			Deserialize(stream, instance);
			return instance;
		}

		public static GoodJob DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GoodJob instance = new GoodJob();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GoodJob DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GoodJob instance = new GoodJob();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static GoodJob Deserialize(byte[] buffer)
		{
			GoodJob instance = new GoodJob();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GoodJob Deserialize(byte[] buffer, GoodJob instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// End of stream finishes the message here. If field 1 appears twice, the later value
		/// replaces the earlier one.
		/// </summary>
		public static GoodJob Deserialize(global::System.IO.Stream stream, GoodJob instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						instance.ReceiveId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Other keys may run over several bytes. After ReadKey has them, field 0
						// is rejected as corrupt input and any other field's value is skipped.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GoodJob DeserializeLengthDelimited(global::System.IO.Stream stream, GoodJob instance)
		{
			// Worked limit: a prefix of 12 read when Position then stands at 1 gives limit 13. The
			// loop returns at exactly 13 and throws if a string carried it past 13.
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
						// Inside a declared length, end of stream means the message was cut short,
						// so it throws rather than returning.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.ReceiveId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static GoodJob DeserializeLength(global::System.IO.Stream stream, int length, GoodJob instance)
		{
			// The caller has already read any prefix, so length counts from the current position.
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
						instance.ReceiveId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, GoodJob instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null ReceiveId produces zero bytes, which read back as a GoodJob whose ReceiveId
			// is null.
			if (instance.ReceiveId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.ReceiveId));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GoodJob instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GoodJob instance)
		{
			// The byte array supplies the count, which is written as a varint ahead of the body.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
