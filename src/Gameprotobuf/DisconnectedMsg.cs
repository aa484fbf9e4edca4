/*
 * Encodes and decodes a two-string message in the protocol buffer wire format, with UserId as
 * field 1 and UserName as field 2, both length-delimited. Every public Deserialize overload ends
 * in one of three loops: read to the end of the stream, read to a length given by a varint prefix,
 * or read to a length the caller passes. Each loop reads one tag byte, hands known tags to the
 * matching property and skips unknown fields through ProtocolParser. Serialize writes only
 * non-null properties, and SerializeToBytes and SerializeLengthDelimited build on it.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// A member lost the connection.
	/// </summary>
	[global::System.Serializable]
	public class DisconnectedMsg
	{
		public DisconnectedMsg() {}

		public string UserId { get; set; }

		public string UserName { get; set; }

		/// <summary>
		/// Creates a fresh instance and fills it from the whole rest of the stream, so the stream
		/// must hold exactly one message and nothing after it.
		/// </summary>
		public static DisconnectedMsg Deserialize(global::System.IO.Stream stream)
		{
			DisconnectedMsg instance = new DisconnectedMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static DisconnectedMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			DisconnectedMsg instance = new DisconnectedMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static DisconnectedMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			DisconnectedMsg instance = new DisconnectedMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static DisconnectedMsg Deserialize(byte[] buffer)
		{
			DisconnectedMsg instance = new DisconnectedMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance instead of a new one, so properties absent from the buffer keep
		/// the values they already had.
		/// </summary>
		public static DisconnectedMsg Deserialize(byte[] buffer, DisconnectedMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static DisconnectedMsg Deserialize(global::System.IO.Stream stream, DisconnectedMsg instance)
		{
			while (true)
			{
				// A tag byte is the field number shifted left by three, ORed with the wire type:
				// 10 is field 1 and 18 is field 2, both wire type 2 (length-delimited).
				int t = stream.ReadByte();
				switch (t)
				{
					// Running out of bytes between fields is the normal end of a whole-stream
					// message.
					case -1:
						return instance;
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Any other tag, including keys longer than one byte for field numbers
						// above 15, is decoded from its first byte onward and then skipped by wire
						// type, so unknown fields are ignored rather than rejected.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						// Field number 0 never occurs in valid data, so reaching it means the
						// reader has lost its place in the stream.
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static DisconnectedMsg DeserializeLengthDelimited(global::System.IO.Stream stream, DisconnectedMsg instance)
		{
			// The varint prefix gives the body size, and adding the position just after the prefix
			// turns it into an absolute end offset, so the stream must support Position. Example:
			// prefix 4 read at offset 0 leaves Position 1, so limit is 5.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Landing exactly on the limit ends the message, while overshooting means a
					// field ran across the boundary into the following data.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// Unlike the whole-stream loop, end of input before the limit is an error
					// here.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static DisconnectedMsg DeserializeLength(global::System.IO.Stream stream, int length, DisconnectedMsg instance)
		{
			// Same bounded loop as the length-delimited form, but the caller supplies the length,
			// and a length of 0 returns the instance unchanged.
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
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, DisconnectedMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Null properties are omitted entirely and decode back as null, while an empty string
			// is still written as its tag plus a zero length byte. Example: UserId "ab" becomes
			// 0x0A 0x02 0x61 0x62.
			if (instance.UserId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			if (instance.UserName != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserName));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(DisconnectedMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, DisconnectedMsg instance)
		{
			// Serializes into a temporary array first because the varint length prefix must be
			// known before the body is written.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
