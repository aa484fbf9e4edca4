/*
 * Reads and writes a player profile in protocol buffer wire format with the SilentOrbit
 * ProtocolParser helpers. Each field is a one-byte key followed by its value: strings as
 * length-prefixed UTF-8, Rank and GoodJob as varints, and FriendMonster as a nested,
 * length-prefixed UserMonster message. The three Deserialize loops share one field switch and
 * differ only in where they stop: end of stream, a length read from the stream, or a length given
 * by the caller. SerializeToBytes and Deserialize(byte[]) are the pair RentalHelper uses for
 * CustomData.
 */
namespace RentalHelperProto
{
	/// <summary>
	/// A player's profile as carried in the rental socket's custom data (the protobuf form of
	/// AppData.UserInfoCommon).
	/// </summary>
	[global::System.Serializable]
	public class UserInfoCommon
	{
		public UserInfoCommon() {}

		public string Id { get; set; }

		public string NickName { get; set; }

		public string IconId { get; set; }

		public int Rank { get; set; }

		public string CustomerId { get; set; }

		public int GoodJob { get; set; }

		public string HeadTitle { get; set; }

		public string TailTitle { get; set; }

		public UserMonster FriendMonster { get; set; }

		/// <summary>
		/// Reads until the stream ends, so the stream must hold exactly this one message; any bytes
		/// after it would be parsed as more fields.
		/// </summary>
		public static UserInfoCommon Deserialize(global::System.IO.Stream stream)
		{
			UserInfoCommon instance = new UserInfoCommon();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Expects a varint length before the message, the form that SerializeLengthDelimited
		/// writes.
		/// </summary>
		public static UserInfoCommon DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			UserInfoCommon instance = new UserInfoCommon();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static UserInfoCommon DeserializeLength(global::System.IO.Stream stream, int length)
		{
			UserInfoCommon instance = new UserInfoCommon();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// The buffer is wrapped in a MemoryStream that is disposed after parsing; a null buffer
		/// makes that constructor throw.
		/// </summary>
		public static UserInfoCommon Deserialize(byte[] buffer)
		{
			UserInfoCommon instance = new UserInfoCommon();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills an existing instance. Fields absent from the buffer keep whatever values the
		/// instance already had, so pass a new object to get a clean read.
		/// </summary>
		public static UserInfoCommon Deserialize(byte[] buffer, UserInfoCommon instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static UserInfoCommon Deserialize(global::System.IO.Stream stream, UserInfoCommon instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Each case value is a whole key byte, equal to field number times 8 plus wire
					// type. For example, 10 is field 1 with type 2 (length-delimited) and 32 is
					// field 4 with type 0 (varint). A field seen twice keeps its last value.
					case 10:
						instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.NickName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.IconId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						// The varint is read as 64 bits and cast to int, keeping the low 32 bits.
						// This restores a negative Rank that Serialize wrote as a large unsigned
						// number.
						instance.Rank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.CustomerId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.GoodJob = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						instance.HeadTitle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 66:
						instance.TailTitle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 74:
						// The nested monster carries its own length prefix, so reading it stops at
						// the end of its bytes and the loop resumes with the next profile field.
						instance.FriendMonster = UserMonster.DeserializeLengthDelimited(stream);
						continue;
					default:
						// Any other key byte is decoded by ReadKey, and SkipKey discards its
						// value, so fields this class does not know are ignored instead of failing
						// the read.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						// Protocol buffers do not allow field number 0, so it marks a corrupt or
						// misaligned stream.
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static UserInfoCommon DeserializeLengthDelimited(global::System.IO.Stream stream, UserInfoCommon instance)
		{
			// The limit is an absolute stream position. For example, a length of 20 whose prefix
			// ends at position 5 gives a limit of 25. The stream's Position must therefore be
			// readable.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message; passing it means a value ran
				// across the message boundary. End of stream before the limit means the data is
				// cut short.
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
						instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.NickName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.IconId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.Rank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.CustomerId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.GoodJob = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						instance.HeadTitle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 66:
						instance.TailTitle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 74:
						instance.FriendMonster = UserMonster.DeserializeLengthDelimited(stream);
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

		public static UserInfoCommon DeserializeLength(global::System.IO.Stream stream, int length, UserInfoCommon instance)
		{
			// Works like the length-delimited reader, except the caller supplies the length
			// instead of it being read from the stream.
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
						instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.NickName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.IconId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.Rank = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
						instance.CustomerId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.GoodJob = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						instance.HeadTitle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 66:
						instance.TailTitle = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 74:
						instance.FriendMonster = UserMonster.DeserializeLengthDelimited(stream);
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

		public static void Serialize(global::System.IO.Stream stream, UserInfoCommon instance)
		{
			// Takes a reusable MemoryStream from ProtocolParser.Stack for the nested message and
			// pushes it back at the end.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Strings are written only when non-null, so a null field is absent and reads back as
			// null; an empty string is still written, with length 0.
			if (instance.Id != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Id));
			}
			if (instance.NickName != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.NickName));
			}
			if (instance.IconId != null)
			{
				stream.WriteByte(26);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.IconId));
			}
			// Rank and GoodJob are always written, even when zero. A negative value cast to ulong
			// becomes a ten-byte varint; for example, -1 is written as the largest 64-bit value
			// and read back as -1.
			stream.WriteByte(32);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Rank);
			if (instance.CustomerId != null)
			{
				stream.WriteByte(42);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.CustomerId));
			}
			stream.WriteByte(48);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.GoodJob);
			if (instance.HeadTitle != null)
			{
				stream.WriteByte(58);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.HeadTitle));
			}
			if (instance.TailTitle != null)
			{
				stream.WriteByte(66);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.TailTitle));
			}
			if (instance.FriendMonster != null)
			{
				stream.WriteByte(74);
				// The nested message's length must come before its bytes, so the message is first
				// written into the cleared scratch stream to learn its size. GetBuffer can be
				// longer than the data written, which is why exactly ms.Length bytes are copied.
				ms.SetLength(0);
				UserMonster.Serialize(ms, instance.FriendMonster);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
				stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		/// <summary>
		/// ToArray returns exactly the bytes written; RentalHelper uses the result as CustomData.
		/// </summary>
		public static byte[] SerializeToBytes(UserInfoCommon instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// The body is serialized to an array first because the length prefix has to be written
		/// before it; DeserializeLengthDelimited reads this form back.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, UserInfoCommon instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
