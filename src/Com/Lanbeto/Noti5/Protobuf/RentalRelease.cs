/*
 * Reads and writes the three string IDs of a rental release in protocol buffer wire format:
 * RentalId, LeaseId and UserMonsterId are fields 1, 2 and 3, each a varint length followed by
 * UTF-8 bytes. Deserialize reads fields until the stream ends, DeserializeLengthDelimited until a
 * length read first is used up, and DeserializeLength until a length the caller gives; each fills
 * one instance. Serialize writes only the IDs that are set, and the byte-array and length-prefixed
 * forms build on it.
 */
namespace Com.Lanbeto.Noti5.Protobuf
{
	/// <summary>
	/// A lent monster came back to its owner.
	/// </summary>
	[global::System.Serializable]
	public class RentalRelease
	{
		public RentalRelease() {}

		public string RentalId { get; set; }

		public string LeaseId { get; set; }

		public string UserMonsterId { get; set; }

		public static RentalRelease Deserialize(global::System.IO.Stream stream)
		{
			RentalRelease instance = new RentalRelease();
			Deserialize(stream, instance);
			return instance;
		}

		public static RentalRelease DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			RentalRelease instance = new RentalRelease();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static RentalRelease DeserializeLength(global::System.IO.Stream stream, int length)
		{
			RentalRelease instance = new RentalRelease();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static RentalRelease Deserialize(byte[] buffer)
		{
			RentalRelease instance = new RentalRelease();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills an existing instance, so an ID missing from buffer keeps its previous value rather
		/// than becoming null.
		/// </summary>
		public static RentalRelease Deserialize(byte[] buffer, RentalRelease instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RentalRelease Deserialize(global::System.IO.Stream stream, RentalRelease instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Keys 10, 18 and 26 are fields 1, 2 and 3, all wire type 2
					// (length-delimited); ReadString takes the length and then the string bytes.
					case 10:
						instance.RentalId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.LeaseId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.UserMonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// A key that matches none of the three IDs is decoded in full by ReadKey,
						// then SkipKey moves past its value.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static RentalRelease DeserializeLengthDelimited(global::System.IO.Stream stream, RentalRelease instance)
		{
			// The varint length is read first and made absolute by adding the position after it,
			// so the stream has to report Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Only an exact stop at the limit is a complete message; an ID whose bytes
					// crossed the limit throws.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// A stream that ends before the limit is truncated and throws, unlike the
					// unbounded Deserialize, which just returns.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.RentalId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.LeaseId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.UserMonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static RentalRelease DeserializeLength(global::System.IO.Stream stream, int length, RentalRelease instance)
		{
			// Here the caller supplies the length, so the stream position must already be at the
			// first key.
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
						instance.RentalId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.LeaseId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.UserMonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, RentalRelease instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null ID is left out entirely, while an empty string is still written as its key
			// and a zero length.
			if (instance.RentalId != null)
			{
				stream.WriteByte(10);
				// For RentalId "ab" this writes 10, 2 and then the two UTF-8 bytes of the text.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RentalId));
			}
			if (instance.LeaseId != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.LeaseId));
			}
			if (instance.UserMonsterId != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserMonsterId));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(RentalRelease instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, RentalRelease instance)
		{
			// The body is built in a separate array first so its byte count can be written as the
			// varint prefix ahead of it.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
