/*
 * Encodes and decodes two optional strings, UserId as field 1 and KickedByUserId as field 2, both
 * length-delimited protocol buffer fields. The stream, byte-array and length-bounded overloads all
 * funnel into three tag-reading loops. These loops differ only in when they stop: at end of input,
 * at the end of a varint-prefixed body, or after a byte count the caller gives. Unknown fields are
 * skipped, and Serialize writes only the properties that are non-null.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// A member is kicked out of the room by the host.
	/// </summary>
	[global::System.Serializable]
	public class KickRoomMsg
	{
		public KickRoomMsg() {}

		public string UserId { get; set; }

		public string KickedByUserId { get; set; }

		/// <summary>
		/// Consumes the stream to its end, so it suits a stream or buffer holding exactly one
		/// message.
		/// </summary>
		public static KickRoomMsg Deserialize(global::System.IO.Stream stream)
		{
			KickRoomMsg instance = new KickRoomMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static KickRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			KickRoomMsg instance = new KickRoomMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static KickRoomMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			KickRoomMsg instance = new KickRoomMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static KickRoomMsg Deserialize(byte[] buffer)
		{
			KickRoomMsg instance = new KickRoomMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills an existing instance, so fields absent from the buffer leave its properties as
		/// they were.
		/// </summary>
		public static KickRoomMsg Deserialize(byte[] buffer, KickRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static KickRoomMsg Deserialize(global::System.IO.Stream stream, KickRoomMsg instance)
		{
			while (true)
			{
				// Tag 10 is field 1 and tag 18 is field 2, both wire type 2: the low three bits of
				// a tag give the wire type and the rest give the field number.
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						// If a field appears twice, the later value overwrites the earlier one.
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.KickedByUserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Other tags are decoded as full keys and skipped, so a sender may add
						// fields without breaking this reader.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						// Field 0 cannot occur in valid data, so it signals a corrupt or
						// misaligned stream.
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static KickRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream, KickRoomMsg instance)
		{
			// The varint prefix is the body size, and adding the position after it gives the
			// absolute end. Example: prefix 6 read at offset 10 leaves Position 11, so limit is
			// 17.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Arriving exactly at the limit completes the message, while going beyond it
					// means a field overran the declared size.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// Running out of input inside the declared length is reported as truncation.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.KickedByUserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static KickRoomMsg DeserializeLength(global::System.IO.Stream stream, int length, KickRoomMsg instance)
		{
			// The length is supplied by the caller, not read from the stream, and a zero length
			// returns the instance without reading.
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
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.KickedByUserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, KickRoomMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Null properties produce no bytes and decode as null. Example: UserId "u1" with
			// KickedByUserId null encodes as 0x0A 0x02 0x75 0x31.
			if (instance.UserId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			if (instance.KickedByUserId != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.KickedByUserId));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(KickRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, KickRoomMsg instance)
		{
			// The body is serialized first so that its length can be written as the varint prefix
			// before it.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
