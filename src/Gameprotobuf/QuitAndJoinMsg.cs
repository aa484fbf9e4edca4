/*
 * Encodes and decodes a request to leave one room and enter another as protobuf wire bytes. The
 * message holds the room to leave, the room to join, a passcode, a numeric point value, a point
 * type string and an opaque byte payload. The stream, byte-array and length-bounded readers all
 * fill an instance through one of three tag loops that differ only in how they find the end of the
 * message. Serialize writes the fields in field-number order, skipping null references but always
 * writing UserPoint. The byte-array and length-prefixed writers are built on Serialize.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Leaves one room and joins another in one step.
	/// </summary>
	[global::System.Serializable]
	public class QuitAndJoinMsg
	{
		public QuitAndJoinMsg() {}

		public string RoomIdQuit { get; set; }

		public string RoomId { get; set; }

		public string Passcode { get; set; }

		/// <summary>
		/// Always written, even when zero, so every serialized message carries this field. An
		/// instance with all other fields null serializes to just the two bytes 32, 0.
		/// </summary>
		public ulong UserPoint { get; set; }

		public string PointType { get; set; }

		/// <summary>
		/// Written as raw bytes behind a varint length prefix. A null value leaves the field out of
		/// the output.
		/// </summary>
		public byte[] CustomData { get; set; }

		public static QuitAndJoinMsg Deserialize(global::System.IO.Stream stream)
		{
			QuitAndJoinMsg instance = new QuitAndJoinMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static QuitAndJoinMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			QuitAndJoinMsg instance = new QuitAndJoinMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static QuitAndJoinMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			QuitAndJoinMsg instance = new QuitAndJoinMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static QuitAndJoinMsg Deserialize(byte[] buffer)
		{
			QuitAndJoinMsg instance = new QuitAndJoinMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static QuitAndJoinMsg Deserialize(byte[] buffer, QuitAndJoinMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fields may arrive in any order, and a tag that appears twice overwrites the earlier
		/// value. Fields absent from the stream keep whatever the supplied instance already held,
		/// so passing an existing instance merges into it.
		/// </summary>
		public static QuitAndJoinMsg Deserialize(global::System.IO.Stream stream, QuitAndJoinMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tags 10, 18, 26, 42 and 50 are fields 1, 2, 3, 5 and 6 with wire type 2
					// (length-prefixed). For example, 18 = (2 << 3) | 2.
					case 10:
						instance.RoomIdQuit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.Passcode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					// Tag 32 is field 4 with wire type 0, a varint read as an unsigned 64-bit
					// value.
					case 32:
						instance.UserPoint = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.PointType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 50:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					default:
						// Any other tag is decoded by ReadKey starting from this byte, and its
						// value is skipped. A key with field number 0 cannot be valid, so it stops
						// the read.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static QuitAndJoinMsg DeserializeLengthDelimited(global::System.IO.Stream stream, QuitAndJoinMsg instance)
		{
			// The varint prefix plus the position after it gives the absolute end. For example, a
			// prefix of 20 read from position 0 gives a limit of 21.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Reaching the limit exactly ends the message. Passing it means a field overran
				// the declared length, which is reported as an error.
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
						// Running out of stream before the limit is an error here, unlike in the
						// unbounded Deserialize.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.RoomIdQuit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.Passcode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.UserPoint = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.PointType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 50:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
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

		public static QuitAndJoinMsg DeserializeLength(global::System.IO.Stream stream, int length, QuitAndJoinMsg instance)
		{
			// The caller gives the body length, so no prefix is read and the end is simply the
			// current position plus length.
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
						instance.RoomIdQuit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.Passcode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.UserPoint = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.PointType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 50:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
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

		public static void Serialize(global::System.IO.Stream stream, QuitAndJoinMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null string is left out entirely. An empty string is still written, as its tag
			// followed by a zero length, so null and empty are distinct on the wire.
			if (instance.RoomIdQuit != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RoomIdQuit));
			}
			if (instance.RoomId != null)
			{
				stream.WriteByte(18);
				// Strings are written as UTF-8 behind a varint byte count. For example, a RoomId
				// of "ab" becomes 18, 2, 97, 98.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RoomId));
			}
			if (instance.Passcode != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Passcode));
			}
			// Written unconditionally as a varint. For example, 300 becomes 32, 172, 2: the low
			// seven bits, 44, are written with the continuation bit set (172), followed by 2 for
			// the remaining bits.
			stream.WriteByte(32);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.UserPoint);
			if (instance.PointType != null)
			{
				stream.WriteByte(42);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.PointType));
			}
			if (instance.CustomData != null)
			{
				stream.WriteByte(50);
				// The payload is written as-is behind its length, with no change to its content.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.CustomData);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(QuitAndJoinMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				// ToArray returns only the bytes written, so the array length equals the message
				// length.
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, QuitAndJoinMsg instance)
		{
			// Prefixes the body with its varint length, which is the framing
			// DeserializeLengthDelimited reads back.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
