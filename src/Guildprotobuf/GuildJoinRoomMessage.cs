/*
 * Encodes and decodes the join request as a protocol buffers message: the guild id in field 1, the
 * order as a varint in field 2, and six UTF-8 strings in fields 3 to 8. Decoding runs one key
 * table in three loops, which stop at the end of the stream, at a varint length prefix, or at a
 * length the caller gives. Encoding writes the fields in number order, always includes Order and
 * leaves out every null string. SerializeLengthDelimited puts a size prefix in front of that body.
 */
namespace Guildprotobuf
{
	/// <summary>
	/// First frame on the guild socket: the guild, the last chat order seen and the login headers.
	/// </summary>
	[global::System.Serializable]
	public class GuildJoinRoomMessage
	{
		public GuildJoinRoomMessage() {}

		public string GuildId { get; set; }

		/// <summary>
		/// Carried as a varint, so small orders take one byte and the largest uint takes five.
		/// Reading uses ReadUInt32, matching the WriteUInt32 used when sending.
		/// </summary>
		public uint Order { get; set; }

		public string Appversion { get; set; }

		public string Devicetype { get; set; }

		public string Appid { get; set; }

		public string Useragent { get; set; }

		public string Session { get; set; }

		public string Token { get; set; }

		public static GuildJoinRoomMessage Deserialize(global::System.IO.Stream stream)
		{
			GuildJoinRoomMessage instance = new GuildJoinRoomMessage();
			Deserialize(stream, instance);
			return instance;
		}

		public static GuildJoinRoomMessage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			GuildJoinRoomMessage instance = new GuildJoinRoomMessage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static GuildJoinRoomMessage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			GuildJoinRoomMessage instance = new GuildJoinRoomMessage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static GuildJoinRoomMessage Deserialize(byte[] buffer)
		{
			GuildJoinRoomMessage instance = new GuildJoinRoomMessage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static GuildJoinRoomMessage Deserialize(byte[] buffer, GuildJoinRoomMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads until the stream ends and fills the given instance in place. Fields missing from
		/// the input keep their old values, and a repeated field keeps its last value.
		/// </summary>
		public static GuildJoinRoomMessage Deserialize(global::System.IO.Stream stream, GuildJoinRoomMessage instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Keys follow (field << 3) | wire type. 10, and 26 to 66 in steps of 8, are
					// fields 1 and 3 to 8 with the length-delimited type 2. 16 is (2 << 3) | 0,
					// the varint Order.
					case 10:
						instance.GuildId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Order = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 26:
						instance.Appversion = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.Devicetype = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.Appid = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 50:
						instance.Useragent = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 58:
						instance.Session = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 66:
						instance.Token = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Unknown keys are finished by ReadKey from the byte already read. Field 0
						// throws, and other fields are skipped by wire type so the loop keeps its
						// place.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static GuildJoinRoomMessage DeserializeLengthDelimited(global::System.IO.Stream stream, GuildJoinRoomMessage instance)
		{
			// The prefix becomes an absolute end position, so the stream must report Position. For
			// example, a prefix of 40 that leaves Position at 1 gives a limit of 41.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Ending exactly at the limit is success. Going past it means a string length
					// reached beyond the frame, so the read throws.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						// Here an early end of the stream is an error, not a normal finish as in
						// the whole-stream loop.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.GuildId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Order = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 26:
						instance.Appversion = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.Devicetype = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.Appid = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 50:
						instance.Useragent = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 58:
						instance.Session = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 66:
						instance.Token = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static GuildJoinRoomMessage DeserializeLength(global::System.IO.Stream stream, int length, GuildJoinRoomMessage instance)
		{
			// Same bounded loop, with the length passed in by the caller.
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
						instance.GuildId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Order = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 26:
						instance.Appversion = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.Devicetype = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.Appid = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 50:
						instance.Useragent = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 58:
						instance.Session = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 66:
						instance.Token = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, GuildJoinRoomMessage instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Each string field is written only when non-null, so a null GuildId, Session or Token
			// does not appear at all and decodes back here as null. An empty string is still sent,
			// with length 0.
			if (instance.GuildId != null)
			{
				stream.WriteByte(10);
				// WriteBytes puts the UTF-8 byte count before the bytes, so non-ASCII text gives a
				// prefix larger than the character count.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.GuildId));
			}
			stream.WriteByte(16);
			// Order is written even when 0, as the bytes 0x10 0x00; an order of 300 becomes 0x10
			// 0xAC 0x02.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.Order);
			if (instance.Appversion != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Appversion));
			}
			if (instance.Devicetype != null)
			{
				stream.WriteByte(34);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Devicetype));
			}
			if (instance.Appid != null)
			{
				stream.WriteByte(42);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Appid));
			}
			if (instance.Useragent != null)
			{
				stream.WriteByte(50);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Useragent));
			}
			if (instance.Session != null)
			{
				stream.WriteByte(58);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Session));
			}
			if (instance.Token != null)
			{
				stream.WriteByte(66);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Token));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(GuildJoinRoomMessage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, GuildJoinRoomMessage instance)
		{
			// The body is encoded into a fresh array first so the varint prefix can give its exact
			// length. DeserializeLengthDelimited reads the same layout back.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
