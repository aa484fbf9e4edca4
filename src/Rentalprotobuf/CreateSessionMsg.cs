/*
 * Reads and writes a protobuf message with a nested UserMonster, opaque custom bytes, an accept
 * TTL, a monster id, a repeated list of rent user strings and two doubles, Lat and Lng. The three
 * instance readers share one field switch and stop at end of stream, at a length prefix, or at a
 * length the caller gives. Serialize writes fields 1 to 7 in order. Reference fields are written
 * only when non-null, while AcceptTtl, Lat and Lng are always written, so zero values still
 * travel.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// A host opens a rental session for one monster.
	/// </summary>
	[global::System.Serializable]
	public class CreateSessionMsg
	{
		public CreateSessionMsg() {}

		public UserMonster UserMonster { get; set; }

		public byte[] UserCustomData { get; set; }

		public uint AcceptTtl { get; set; }

		public string MonsterId { get; set; }

		public global::System.Collections.Generic.List<string> RentUsers { get; set; }

		public double Lat { get; set; }

		public double Lng { get; set; }

		public static CreateSessionMsg Deserialize(global::System.IO.Stream stream)
		{
			CreateSessionMsg instance = new CreateSessionMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static CreateSessionMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			CreateSessionMsg instance = new CreateSessionMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static CreateSessionMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			CreateSessionMsg instance = new CreateSessionMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static CreateSessionMsg Deserialize(byte[] buffer)
		{
			CreateSessionMsg instance = new CreateSessionMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static CreateSessionMsg Deserialize(byte[] buffer, CreateSessionMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static CreateSessionMsg Deserialize(global::System.IO.Stream stream, CreateSessionMsg instance)
		{
			// RentUsers is made non-null up front because repeated entries are appended one at a
			// time, so after a read it always exists, empty if no entries arrived. An instance
			// that already holds entries keeps them and gets the new ones added after.
			if (instance.RentUsers == null)
				instance.RentUsers = new global::System.Collections.Generic.List<string>();
			while (true)
			{
				// Keys 10, 18, 34 and 42 are fields 1, 2, 4 and 5 as length-delimited data. Key 24
				// is field 3 as a varint (3 << 3 | 0). Keys 49 and 57 are fields 6 and 7 as fixed
				// 64-bit values (6 << 3 | 1 = 49).
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						instance.UserMonster = UserMonster.DeserializeLengthDelimited(stream);
						continue;
					case 18:
						// The custom data is kept as the raw bytes that arrived, with no decoding.
						instance.UserCustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						instance.AcceptTtl = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 34:
						instance.MonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						// Each key 42 carries one string, so a list of three users arrives as
						// three key-and-value pairs, kept in the order they were read.
						instance.RentUsers.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					case 49:
						// A fixed 64-bit double is eight little-endian bytes, which
						// BinaryReader.ReadDouble consumes. The reader is never disposed, so the
						// stream is not closed.
						instance.Lat = new global::System.IO.BinaryReader(stream).ReadDouble();
						continue;
					case 57:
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

		public static CreateSessionMsg DeserializeLengthDelimited(global::System.IO.Stream stream, CreateSessionMsg instance)
		{
			if (instance.RentUsers == null)
				instance.RentUsers = new global::System.Collections.Generic.List<string>();
			// The limit is the prefix value plus the position after the prefix, and reading must
			// land on it exactly.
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
						// End of stream before the limit means the data was cut short.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserMonster = UserMonster.DeserializeLengthDelimited(stream);
						continue;
					case 18:
						instance.UserCustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						instance.AcceptTtl = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 34:
						instance.MonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.RentUsers.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					case 49:
						instance.Lat = new global::System.IO.BinaryReader(stream).ReadDouble();
						continue;
					case 57:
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

		public static CreateSessionMsg DeserializeLength(global::System.IO.Stream stream, int length, CreateSessionMsg instance)
		{
			if (instance.RentUsers == null)
				instance.RentUsers = new global::System.Collections.Generic.List<string>();
			// The caller supplies the length, so no prefix is read here.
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
						instance.UserMonster = UserMonster.DeserializeLengthDelimited(stream);
						continue;
					case 18:
						instance.UserCustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						instance.AcceptTtl = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 34:
						instance.MonsterId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.RentUsers.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					case 49:
						instance.Lat = new global::System.IO.BinaryReader(stream).ReadDouble();
						continue;
					case 57:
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

		public static void Serialize(global::System.IO.Stream stream, CreateSessionMsg instance)
		{
			// The scratch stream taken from ProtocolParser.Stack is used only for the UserMonster
			// and is pushed back once all fields are written.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.UserMonster != null)
			{
				stream.WriteByte(10);
				// The pooled stream is emptied before use because it may still hold bytes from its
				// last user. Its Length then equals the size of the nested message.
				ms.SetLength(0);
				UserMonster.Serialize(ms, instance.UserMonster);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
				// Only Length bytes of GetBuffer are copied, since the backing array can be larger
				// than the data.
				stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
			}
			if (instance.UserCustomData != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.UserCustomData);
			}
			// AcceptTtl has no null state and is always written, so a TTL of 0 still costs two
			// bytes: the key 24 and a varint 0.
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.AcceptTtl);
			if (instance.MonsterId != null)
			{
				stream.WriteByte(34);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.MonsterId));
			}
			// Every element gets its own key and its own UTF-8 bytes. A null string inside the
			// list makes Encoding.GetBytes throw partway through the message.
			if (instance.RentUsers != null)
			{
				foreach (var element in instance.RentUsers)
				{
					stream.WriteByte(42);
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
				}
			}
			// Lat and Lng are always written, nine bytes each: the key byte, then the eight bytes
			// of the double.
			stream.WriteByte(49);
			new global::System.IO.BinaryWriter(stream).Write(instance.Lat);
			stream.WriteByte(57);
			new global::System.IO.BinaryWriter(stream).Write(instance.Lng);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(CreateSessionMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, CreateSessionMsg instance)
		{
			// The message is serialized to an array first so that the varint byte count can be
			// written ahead of the body.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
