/*
 * Encodes and decodes a room-join request with thirteen fields in the protocol buffer wire format.
 * Strings and the CustomData byte array are length-delimited fields, while UserPoint, the int
 * fields and the bool flags are varints. Each Deserialize overload ends in one of three identical
 * tag switches that stop at end of stream, at a varint-prefixed length or at a length the caller
 * gives, skipping unknown fields. Serialize writes every numeric and bool field on every call but
 * omits null strings and a null CustomData. As a result, these come back as null, while numbers
 * come back as their values, including zero.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Request to join a room: the room, its passcode, the joining player's point and custom data.
	/// </summary>
	[global::System.Serializable]
	public class JoinRoomMsg
	{
		public JoinRoomMsg() {}

		public string RoomId { get; set; }

		public string Passcode { get; set; }

		public ulong UserPoint { get; set; }

		public string PointType { get; set; }

		/// <summary>
		/// Carried as raw length-delimited bytes with no text encoding applied, unlike the string
		/// fields.
		/// </summary>
		public byte[] CustomData { get; set; }

		public bool SkipPasscode { get; set; }

		public int Order { get; set; }

		public int GachiStar { get; set; }

		public bool AutoJoin { get; set; }

		public int BoostItem { get; set; }

		public int ArenaRank { get; set; }

		public string ArenaClass { get; set; }

		public string StatusLeague { get; set; }

		/// <summary>
		/// Reads the whole remaining stream as one request, so nothing may follow it.
		/// </summary>
		public static JoinRoomMsg Deserialize(global::System.IO.Stream stream)
		{
			JoinRoomMsg instance = new JoinRoomMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static JoinRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			JoinRoomMsg instance = new JoinRoomMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static JoinRoomMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			JoinRoomMsg instance = new JoinRoomMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static JoinRoomMsg Deserialize(byte[] buffer)
		{
			JoinRoomMsg instance = new JoinRoomMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges into the given instance: fields missing from the buffer keep their current
		/// values, and a repeated field keeps the last one read.
		/// </summary>
		public static JoinRoomMsg Deserialize(byte[] buffer, JoinRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static JoinRoomMsg Deserialize(global::System.IO.Stream stream, JoinRoomMsg instance)
		{
			while (true)
			{
				// Each tag byte is the field number times eight plus the wire type: 24 is field 3
				// as a varint, 42 is field 5 as length-delimited, and 106 is field 13 as
				// length-delimited. All thirteen field numbers are at most 15, so every known tag
				// fits in one byte.
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Passcode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.UserPoint = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.PointType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 48:
						// Field 6 uses wire type 0, the varint form that also carries the other
						// bool, AutoJoin, at tag 72.
						instance.SkipPasscode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						// The int fields are read as 64-bit varints and cast down, which restores
						// negatives written by Serialize: -1 goes out as the ten-byte varint of
						// 18446744073709551615 and comes back as -1.
						instance.Order = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.GachiStar = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.AutoJoin = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 80:
						instance.BoostItem = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.ArenaRank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 98:
						instance.ArenaClass = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.StatusLeague = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Tags not in the switch, including multi-byte keys for fields above 15,
						// are skipped by wire type, so unknown fields are tolerated.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						// Field 0 is invalid on the wire, so seeing it means the reader has lost
						// alignment.
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static JoinRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream, JoinRoomMsg instance)
		{
			// The prefix gives the body length, and adding the current position makes limit an
			// absolute offset, so the stream must report Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Only an exact hit on the limit is success, while overshooting means a field
					// crossed the declared end.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// Reaching end of input before the limit means the message was truncated.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Passcode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.UserPoint = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.PointType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 48:
						instance.SkipPasscode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						instance.Order = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.GachiStar = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.AutoJoin = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 80:
						instance.BoostItem = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.ArenaRank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 98:
						instance.ArenaClass = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.StatusLeague = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static JoinRoomMsg DeserializeLength(global::System.IO.Stream stream, int length, JoinRoomMsg instance)
		{
			// The caller passes the body length, so no prefix is read, and with length 0 the loop
			// returns at once.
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
						instance.Passcode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.UserPoint = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.PointType = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 48:
						instance.SkipPasscode = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						instance.Order = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.GachiStar = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.AutoJoin = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 80:
						instance.BoostItem = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.ArenaRank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 98:
						instance.ArenaClass = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.StatusLeague = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, JoinRoomMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Null strings are left out and decode back as null, while empty strings are still
			// written as the tag plus a zero length.
			if (instance.RoomId != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RoomId));
			}
			if (instance.Passcode != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Passcode));
			}
			// UserPoint has no null state, so it is always written, and a value of 0 costs two
			// bytes, 0x18 0x00.
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.UserPoint);
			if (instance.PointType != null)
			{
				stream.WriteByte(34);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.PointType));
			}
			// A null CustomData is omitted, while an empty array is still written, as 0x2A 0x00.
			if (instance.CustomData != null)
			{
				stream.WriteByte(42);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.CustomData);
			}
			// Bools and ints are always written, so a decoded message always carries them, even
			// when they are false or zero.
			stream.WriteByte(48);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.SkipPasscode);
			stream.WriteByte(56);
			// Casting the int to ulong sign-extends negatives, so a negative Order takes ten bytes
			// on the wire, and the reader's int cast recovers it.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Order);
			stream.WriteByte(64);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.GachiStar);
			stream.WriteByte(72);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.AutoJoin);
			stream.WriteByte(80);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.BoostItem);
			stream.WriteByte(88);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ArenaRank);
			// ArenaClass (field 12, tag 98) and StatusLeague (field 13, tag 106) follow the same
			// null rule as the other strings.
			if (instance.ArenaClass != null)
			{
				stream.WriteByte(98);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.ArenaClass));
			}
			if (instance.StatusLeague != null)
			{
				stream.WriteByte(106);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.StatusLeague));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(JoinRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, JoinRoomMsg instance)
		{
			// Builds the body first because its length must precede it as a varint prefix.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
