/*
 * Protocol Buffers message for one guild API call: ClientOrder is field 1 (varint), and ApiRoute
 * and Param are fields 2 and 3 (strings). ClientOrder is also field 1 of GuildApiResponseMessage.
 * Reading goes through three loops: one runs to the end of the stream, one is bounded by a varint
 * length prefix, and one is bounded by a length the caller passes. The byte[] overloads wrap the
 * buffer in a MemoryStream and use the unbounded loop. Writing goes through Serialize, which
 * SerializeToBytes and SerializeLengthDelimited build on.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// A guild API call sent over the socket: the route (/api/...) and the (encrypted) body.
	/// </summary>
	[global::System.Serializable]
	public class GuildApiRequestMessage
	{
		public GuildApiRequestMessage() {}

		public uint ClientOrder { get; set; }

		public string ApiRoute { get; set; }

		public string Param { get; set; }

		public static GuildApiRequestMessage Deserialize(global::System.IO.Stream stream)
		{
			GuildApiRequestMessage instance = new GuildApiRequestMessage();
			Deserialize(stream, instance);
			return instance;
		}

		public static GuildApiRequestMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GuildApiRequestMessage instance = new GuildApiRequestMessage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GuildApiRequestMessage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GuildApiRequestMessage instance = new GuildApiRequestMessage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static GuildApiRequestMessage Deserialize(byte[] buffer)
		{
			GuildApiRequestMessage instance = new GuildApiRequestMessage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// This merges into the given instance. Fields absent from buffer keep their earlier
		/// values, and present ones overwrite them.
		/// </summary>
		public static GuildApiRequestMessage Deserialize(byte[] buffer, GuildApiRequestMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildApiRequestMessage Deserialize(global::System.IO.Stream stream, GuildApiRequestMessage instance)
		{
			while (true)
			{
				// End of stream is the normal way out here, so everything left in the stream is
				// taken as this message.
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tag 8 is field 1 with wire type 0, a varint. ReadUInt32 decodes it; for
					// example, the bytes 0xAC 0x02 give 300.
					case 8:
						instance.ClientOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					// Tags 18 and 26 are fields 2 and 3 with wire type 2 (2 << 3 | 2 and 3 << 3 |
					// 2). Each is a length-prefixed UTF-8 string.
					case 18:
						instance.ApiRoute = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.Param = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Unknown fields are skipped using their wire type, so newer senders can
						// add fields without breaking this reader. Field 0 cannot occur in valid
						// protobuf.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GuildApiRequestMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildApiRequestMessage instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			// The prefix is a count of bytes from the current position, so the stream must be
			// seekable enough to report Position.
			limit += stream.Position;
			while (true)
			{
				// The message ends only exactly at the limit. Overshooting means the last field
				// ran past the prefixed length.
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
						// Hitting the end of the stream before the limit is an error here, because
						// the prefix said more bytes were coming.
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.ClientOrder = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 18:
						instance.ApiRoute = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.Param = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static GuildApiRequestMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildApiRequestMessage instance)
		{
			// Here the caller supplies the byte count, so nothing is read before the loop;
			// otherwise it behaves like the length-delimited reader.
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
					case 18:
						instance.ApiRoute = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.Param = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, GuildApiRequestMessage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// ClientOrder has no presence check, so it is written on every call, even when 0. A
			// missing field also leaves it 0 on read, so the two cases cannot be told apart.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.ClientOrder);
			// Null strings are not written, so they come back as null after a round trip.
			if (instance.ApiRoute != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.ApiRoute));
			}
			if (instance.Param != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Param));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GuildApiRequestMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildApiRequestMessage instance)
		{
			// The body is built in memory first so its length can be written as the prefix. A
			// message with ClientOrder 1 and no strings is 2 bytes, so the stream gets 2, 8, 1.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
