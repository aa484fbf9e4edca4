/*
 * Decodes and encodes the frame envelope in protocol buffer wire format: MsgType as a varint in
 * field 1 and Msg as raw bytes in field 2, which nothing here decodes further. The Deserialize
 * overloads differ only in where the message ends: at the end of the stream, at a varint length
 * read first, or at a length the caller passes. All three share the same per-key switch. Serialize
 * writes the fields in order, SerializeToBytes collects them into an array, and
 * SerializeLengthDelimited prefixes that array with its length.
 */
namespace Com.Lanbeto.Noti5.Protobuf
{
	/// <summary>
	/// Envelope of every frame of the notification socket.
	/// </summary>
	[global::System.Serializable]
	public class Noti5MessageClient
	{
		public Noti5MessageClient() {}

		public Noti5MsgType MsgType { get; set; }

		public byte[] Msg { get; set; }

		/// <summary>
		/// Properties missing from the stream keep their defaults: the zero MsgType value and a
		/// null Msg.
		/// </summary>
		public static Noti5MessageClient Deserialize(global::System.IO.Stream stream)
		{
			Noti5MessageClient instance = new Noti5MessageClient();
			Deserialize(stream, instance);
			return instance;
		}

		public static Noti5MessageClient DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			Noti5MessageClient instance = new Noti5MessageClient();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static Noti5MessageClient DeserializeLength(global::System.IO.Stream stream, int length)
		{
			Noti5MessageClient instance = new Noti5MessageClient();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// The whole array is read as one message, so a buffer that starts with a length prefix
		/// must go through DeserializeLengthDelimited instead.
		/// </summary>
		public static Noti5MessageClient Deserialize(byte[] buffer)
		{
			Noti5MessageClient instance = new Noti5MessageClient();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static Noti5MessageClient Deserialize(byte[] buffer, Noti5MessageClient instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static Noti5MessageClient Deserialize(global::System.IO.Stream stream, Noti5MessageClient instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					// End of stream is the normal end here, so an empty stream yields an instance
					// with all defaults.
					case -1:
						return instance;
					case 8:
						// MsgType comes from a varint of up to 64 bits cast straight to
						// Noti5MsgType, with no check that a member with that number exists.
						instance.MsgType = (Noti5MsgType)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						// Field number 0 is never valid in protocol buffers, so reading it means
						// the stream is out of step with the message, and the read stops with an
						// exception.
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static Noti5MessageClient DeserializeLengthDelimited(global::System.IO.Stream stream, Noti5MessageClient instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			// Adding the position turns the length into an absolute end offset, which every later
			// Position check compares against.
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
					// Running out of bytes before the limit means the message was cut short.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 8:
						instance.MsgType = (Noti5MsgType)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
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

		public static Noti5MessageClient DeserializeLength(global::System.IO.Stream stream, int length, Noti5MessageClient instance)
		{
			// With length 0 the first check finds Position equal to the limit and returns the
			// instance untouched without reading.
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
						instance.MsgType = (Noti5MsgType)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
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

		public static void Serialize(global::System.IO.Stream stream, Noti5MessageClient instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Key 8 and MsgType are written even for the zero value; Msg, under key 18, is written
			// only when not null.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.MsgType);
			if (instance.Msg != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.Msg);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(Noti5MessageClient instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, Noti5MessageClient instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
