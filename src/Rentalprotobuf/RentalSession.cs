/*
 * Encodes a session record as a string id (field 1) followed by two nested messages, a User (field
 * 2) and a UserMonster (field 3), each written with a varint length prefix. Writing borrows a
 * scratch MemoryStream from ProtocolParser.Stack and serializes each nested message into it to
 * learn its size. It then copies the size and the bytes to the output, reusing the same scratch
 * for both after clearing it. Reading hands each nested field to that type's length-delimited
 * reader, which consumes exactly the prefixed span. Fields may arrive in any order, a repeated
 * field replaces the earlier value, and unknown fields are skipped.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// A host's open rental session: its id, the host and the monster lent.
	/// </summary>
	[global::System.Serializable]
	public class RentalSession
	{
		public RentalSession() {}

		public string Id { get; set; }

		public User LeasingUser { get; set; }

		public UserMonster UserMonster { get; set; }

		public static RentalSession Deserialize(global::System.IO.Stream stream)
		{
			RentalSession instance = new RentalSession();
			Deserialize(stream, instance);
			return instance;
		}

		public static RentalSession DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			RentalSession instance = new RentalSession();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static RentalSession DeserializeLength(global::System.IO.Stream stream, int length)
		{
			RentalSession instance = new RentalSession();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static RentalSession Deserialize(byte[] buffer)
		{
			RentalSession instance = new RentalSession();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RentalSession Deserialize(byte[] buffer, RentalSession instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RentalSession Deserialize(global::System.IO.Stream stream, RentalSession instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						// ReadString takes a varint byte count and then that many UTF-8 bytes. A
						// repeated field 1 overwrites Id.
						instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						// Tag 18 is field 2 with wire type 2. The nested reader consumes the
						// prefix and stops exactly at its end, so this loop resumes at the next
						// outer tag.
						instance.LeasingUser = User.DeserializeLengthDelimited(stream);
						continue;
					case 26:
						// Tag 26 is field 3 with wire type 2, decoded the same way as the user.
						instance.UserMonster = UserMonster.DeserializeLengthDelimited(stream);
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

		public static RentalSession DeserializeLengthDelimited(global::System.IO.Stream stream, RentalSession instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			// Because the limit is taken after the prefix has been read, it marks the end of the
			// body, not counting the prefix bytes.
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
						// Hitting end of stream before the limit means the prefix promised more
						// bytes than the stream holds.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.LeasingUser = User.DeserializeLengthDelimited(stream);
						continue;
					case 26:
						instance.UserMonster = UserMonster.DeserializeLengthDelimited(stream);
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

		public static RentalSession DeserializeLength(global::System.IO.Stream stream, int length, RentalSession instance)
		{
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
						instance.LeasingUser = User.DeserializeLengthDelimited(stream);
						continue;
					case 26:
						instance.UserMonster = UserMonster.DeserializeLengthDelimited(stream);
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

		public static void Serialize(global::System.IO.Stream stream, RentalSession instance)
		{
			// While it is popped, the scratch stream is outside the stack. A nested Serialize that
			// pops its own scratch therefore gets a different instance and cannot overwrite the
			// bytes being measured here.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.Id != null)
			{
				// A null Id leaves the field out. An empty string is written as tag 10 with a zero
				// length, so null and empty read back differently.
				stream.WriteByte(10);
				// For example, Id "ab" produces 0A 02 followed by its two UTF-8 bytes, four bytes
				// in all.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Id));
			}
			if (instance.LeasingUser != null)
			{
				stream.WriteByte(18);
				// Clears earlier content so the measured length covers only this nested message.
				ms.SetLength(0);
				User.Serialize(ms, instance.LeasingUser);
				// The nested body must be fully written before its length is known. That is why it
				// goes through the scratch stream rather than straight to the output.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
				// GetBuffer returns the stream's whole internal array, which may be longer than
				// the data written, so ms.Length bounds the copy.
				stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
			}
			if (instance.UserMonster != null)
			{
				stream.WriteByte(26);
				// Cleared again so the User bytes written above are not counted into the monster's
				// length.
				ms.SetLength(0);
				UserMonster.Serialize(ms, instance.UserMonster);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
				stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
			}
			// Pushed back so the next Serialize call, nested or not, can reuse it.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(RentalSession instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, RentalSession instance)
		{
			// The body is serialized into a fresh MemoryStream first, so that its byte count can
			// precede it on the output stream.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
