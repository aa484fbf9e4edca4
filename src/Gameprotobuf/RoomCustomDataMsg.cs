/*
 * Encodes and decodes a room id string and an opaque byte payload as protobuf fields 1 and 2, both
 * length-prefixed. The stream and byte-array readers run until the stream ends.
 * DeserializeLengthDelimited first reads a varint length, and DeserializeLength takes the length
 * from the caller. All three readers share the same tag switch and skip unknown fields. Serialize
 * omits null fields, and SerializeToBytes and SerializeLengthDelimited wrap it for byte-array and
 * framed output.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// The room's custom data, set by the host and relayed to the members.
	/// </summary>
	[global::System.Serializable]
	public class RoomCustomDataMsg
	{
		public RoomCustomDataMsg() {}

		public string RoomId { get; set; }

		/// <summary>
		/// Treated as opaque bytes behind a varint length prefix. If the field appears twice on
		/// read, the later payload replaces the earlier one.
		/// </summary>
		public byte[] Data { get; set; }

		public static RoomCustomDataMsg Deserialize(global::System.IO.Stream stream)
		{
			RoomCustomDataMsg instance = new RoomCustomDataMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static RoomCustomDataMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			RoomCustomDataMsg instance = new RoomCustomDataMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static RoomCustomDataMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			RoomCustomDataMsg instance = new RoomCustomDataMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static RoomCustomDataMsg Deserialize(byte[] buffer)
		{
			RoomCustomDataMsg instance = new RoomCustomDataMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RoomCustomDataMsg Deserialize(byte[] buffer, RoomCustomDataMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads until the stream ends. A field absent from the stream keeps its prior value in a
		/// supplied instance, so with both fields null an empty buffer decodes to an instance with
		/// both properties null.
		/// </summary>
		public static RoomCustomDataMsg Deserialize(global::System.IO.Stream stream, RoomCustomDataMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tag 10 is field 1 and tag 18 is field 2, both with wire type 2, for example
					// (2 << 3) | 2 = 18.
					case 10:
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Data = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					default:
						// Any other tag is decoded by ReadKey from this byte onward and skipped,
						// so newer fields are passed over. Field number 0 is rejected.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static RoomCustomDataMsg DeserializeLengthDelimited(global::System.IO.Stream stream, RoomCustomDataMsg instance)
		{
			// The varint body length plus the position after the prefix gives the end. For
			// example, a prefix of 10 read at position 0 gives a limit of 11.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Reaching the limit exactly returns the instance. Going beyond it means a field
				// overran the frame, which is reported as an error.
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
						// The stream ended inside the declared length, so the message is
						// incomplete.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static RoomCustomDataMsg DeserializeLength(global::System.IO.Stream stream, int length, RoomCustomDataMsg instance)
		{
			// The caller supplies the body length, so no prefix is read.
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
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, RoomCustomDataMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Null fields are left out, so an instance with both fields null serializes to zero
			// bytes.
			if (instance.RoomId != null)
			{
				stream.WriteByte(10);
				// The room id is written as UTF-8 behind its byte count. For example, "r1" becomes
				// 10, 2, 114, 49.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RoomId));
			}
			if (instance.Data != null)
			{
				stream.WriteByte(18);
				// The payload is copied as-is behind its varint length.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.Data);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(RoomCustomDataMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				// ToArray returns only the bytes written, so the result has the exact message
				// length.
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, RoomCustomDataMsg instance)
		{
			// Prefixes the body with its varint length. An instance with both fields null
			// therefore produces the single byte 0.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
