/*
 * Protocol Buffers message answering a guild API call: ClientOrder is field 1, the status is field
 * 2 and Data is field 3. Both numbers travel as varints, and Data travels as a length-prefixed
 * UTF-8 string. Reading uses one of three loops: to the end of the stream, up to a varint length
 * prefix, or up to a length the caller passes. Writing always emits both numbers, and the
 * length-delimited form puts the body's byte count in front.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// The answer to a GuildApiRequestMessage: the HTTP-like status and the (encrypted) body.
	/// </summary>
	[global::System.Serializable]
	public class GuildApiResponseMessage
	{
		public GuildApiResponseMessage() {}

		public uint ClientOrder { get; set; }

		public int StatusCode { get; set; }

		public string Data { get; set; }

		public static GuildApiResponseMessage Deserialize(global::System.IO.Stream stream)
		{
			GuildApiResponseMessage instance = new GuildApiResponseMessage();
			Deserialize(stream, instance);
			return instance;
		}

		public static GuildApiResponseMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GuildApiResponseMessage instance = new GuildApiResponseMessage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GuildApiResponseMessage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GuildApiResponseMessage instance = new GuildApiResponseMessage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static GuildApiResponseMessage Deserialize(byte[] buffer)
		{
			GuildApiResponseMessage instance = new GuildApiResponseMessage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildApiResponseMessage Deserialize(byte[] buffer, GuildApiResponseMessage instance)
		{
			// Reads into the instance given. Anything buffer does not carry keeps the value it
			// already had.
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildApiResponseMessage Deserialize(global::System.IO.Stream stream, GuildApiResponseMessage instance)
		{
			while (true)
			{
				// With no bound, the loop returns only when the stream runs out, so it consumes
				// all remaining bytes.
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 8:
						instance.ClientOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					// Tag 16 is field 2 with wire type 0. It is read as a 64-bit varint and cast
					// to int, undoing the (ulong) cast in Serialize. In the default unchecked
					// context, 404 round-trips as 404, and -1 is written as 18446744073709551615
					// in ten bytes and truncates back to -1.
					case 16:
						instance.StatusCode = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					// Tag 26 is field 3 with wire type 2 (3 << 3 | 2), read as a UTF-8 string.
					case 26:
						instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Unrecognised fields are skipped according to their wire type. A field
						// number of 0 signals corrupt data.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GuildApiResponseMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildApiResponseMessage instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			// Adding the current position turns the prefix into an absolute end. For example, a
			// prefix of 10 read when the stream then sits at 1 gives a limit of 11.
			limit += stream.Position;
			while (true)
			{
				// Reaching the limit exactly ends the message. Going past it means a field overran
				// the prefixed length.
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
						// Running out of data inside the bounded region is an error, unlike in the
						// unbounded loop.
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.ClientOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 16:
						instance.StatusCode = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static GuildApiResponseMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildApiResponseMessage instance)
		{
			// The length comes from the caller instead of the stream; otherwise this is the same
			// bounded loop.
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
						instance.ClientOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 16:
						instance.StatusCode = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, GuildApiResponseMessage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Unlike Data, ClientOrder and StatusCode have no presence check and are written on
			// every call, so a zero is sent explicitly.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.ClientOrder);
			stream.WriteByte(16);
			// A negative status code becomes a very large unsigned value here, which takes ten
			// varint bytes.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.StatusCode);
			// A null Data is omitted and reads back as null.
			if (instance.Data != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Data));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GuildApiResponseMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildApiResponseMessage instance)
		{
			// The body is serialized first so its byte count can go in front. ClientOrder 1 with
			// status 200 and no Data gives a 5-byte body, so the stream gets 5 and then those
			// bytes.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
