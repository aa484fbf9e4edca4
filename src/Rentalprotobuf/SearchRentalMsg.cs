/*
 * Carries a latitude and longitude as protocol buffers fixed64 fields 1 and 2. Each is an 8-byte
 * little-endian IEEE double, read and written through BinaryReader and BinaryWriter. Both fields
 * are always written, so an unset position goes out as 0,0 and a reader cannot tell it from a real
 * zero coordinate. Reading accepts the fields in any order, keeps the last value of each, and
 * skips unknown fields. The three read loops differ only in where they stop.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// A guest searches open sessions, near the position when one is given.
	/// </summary>
	[global::System.Serializable]
	public class SearchRentalMsg
	{
		public SearchRentalMsg() {}

		public double Lat { get; set; }

		public double Lng { get; set; }

		public static SearchRentalMsg Deserialize(global::System.IO.Stream stream)
		{
			SearchRentalMsg instance = new SearchRentalMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static SearchRentalMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			SearchRentalMsg instance = new SearchRentalMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SearchRentalMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			SearchRentalMsg instance = new SearchRentalMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static SearchRentalMsg Deserialize(byte[] buffer)
		{
			SearchRentalMsg instance = new SearchRentalMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static SearchRentalMsg Deserialize(byte[] buffer, SearchRentalMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static SearchRentalMsg Deserialize(global::System.IO.Stream stream, SearchRentalMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tag 9 is field 1 with wire type 1 (fixed 64-bit), and 17 is field 2 with the
					// same type. A sender that encodes these fields with any other wire type lands
					// in the default branch, where the value is skipped and the property stays 0.
					case 9:
						// BinaryReader reads the 8 bytes as a little-endian double, the byte order
						// fixed64 uses. It is left undisposed, since disposing it would close the
						// shared stream. A stream that ends in the middle of the value throws
						// EndOfStreamException.
						instance.Lat = new global::System.IO.BinaryReader(stream).ReadDouble();
						continue;
					case 17:
						instance.Lng = new global::System.IO.BinaryReader(stream).ReadDouble();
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

		public static SearchRentalMsg DeserializeLengthDelimited(global::System.IO.Stream stream, SearchRentalMsg instance)
		{
			// The prefix gives the body length in bytes. For a message holding both fields it is
			// 18.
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
					case 9:
						instance.Lat = new global::System.IO.BinaryReader(stream).ReadDouble();
						continue;
					case 17:
						instance.Lng = new global::System.IO.BinaryReader(stream).ReadDouble();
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

		public static SearchRentalMsg DeserializeLength(global::System.IO.Stream stream, int length, SearchRentalMsg instance)
		{
			long limit = stream.Position + length;
			while (true)
			{
				// For example, length 18 starting at position 0 sets the limit to 18. Each field
				// takes one tag byte plus eight, so after both the position is exactly 18 and the
				// loop returns.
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
					case 9:
						instance.Lat = new global::System.IO.BinaryReader(stream).ReadDouble();
						continue;
					case 17:
						instance.Lng = new global::System.IO.BinaryReader(stream).ReadDouble();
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

		public static void Serialize(global::System.IO.Stream stream, SearchRentalMsg instance)
		{
			// Popped and pushed back unused: doubles have a fixed size, so there is no nested
			// length to measure.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// The output is always 18 bytes: tag 9, eight bytes of Lat, tag 17, then eight bytes
			// of Lng.
			stream.WriteByte(9);
			// BinaryWriter writes the double little-endian straight to the stream. The writer is
			// not disposed, which leaves the stream open for the next field.
			new global::System.IO.BinaryWriter(stream).Write(instance.Lat);
			stream.WriteByte(17);
			new global::System.IO.BinaryWriter(stream).Write(instance.Lng);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(SearchRentalMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, SearchRentalMsg instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
