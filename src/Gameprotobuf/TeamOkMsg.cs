/*
 * Encodes a member's readiness report: UserId as field 1, a length-prefixed UTF-8 string, and Ok
 * as field 2, a varint boolean. Each Deserialize overload builds or fills an instance, then runs
 * one of three loops that differ only in how the message end is found. Serialize writes UserId
 * when it is set and always writes Ok, and SerializeLengthDelimited prefixes the finished bytes
 * with their count.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// A member says whether the team is ready.
	/// </summary>
	[global::System.Serializable]
	public class TeamOkMsg
	{
		public TeamOkMsg() {}

		/// <summary>
		/// Null when field 1 was not in the input; Serialize then leaves the field out.
		/// </summary>
		public string UserId { get; set; }

		/// <summary>
		/// False unless field 2 is present and decodes as true. Because Serialize always writes
		/// this field, a false report is sent explicitly.
		/// </summary>
		public bool Ok { get; set; }

		public static TeamOkMsg Deserialize(global::System.IO.Stream stream)
		{
			TeamOkMsg instance = new TeamOkMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static TeamOkMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			TeamOkMsg instance = new TeamOkMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static TeamOkMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			TeamOkMsg instance = new TeamOkMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static TeamOkMsg Deserialize(byte[] buffer)
		{
			TeamOkMsg instance = new TeamOkMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into the given instance; fields missing from the data leave its current values
		/// in place.
		/// </summary>
		public static TeamOkMsg Deserialize(byte[] buffer, TeamOkMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static TeamOkMsg Deserialize(global::System.IO.Stream stream, TeamOkMsg instance)
		{
			while (true)
			{
				// Each pass of the loop reads one tag byte; -1 marks the end of the stream, and so
				// the end of the message.
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						// Tag 16 is field 2, wire type 0; the boolean arrives as a varint.
						instance.Ok = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					default:
						// Anything else is read as a full key and skipped by its wire type, and
						// field 0 is invalid.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static TeamOkMsg DeserializeLengthDelimited(global::System.IO.Stream stream, TeamOkMsg instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			// Adds the position after the prefix to the length, which gives the absolute offset
			// where this message stops.
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Reaching the limit exactly ends the message; going beyond it means a field
					// overran the declared size.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						// Here, end of stream before the limit is an error, not a normal end.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Ok = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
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

		public static TeamOkMsg DeserializeLength(global::System.IO.Stream stream, int length, TeamOkMsg instance)
		{
			// The caller supplies the length, so no prefix is consumed before parsing.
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
					case 16:
						instance.Ok = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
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

		public static void Serialize(global::System.IO.Stream stream, TeamOkMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.UserId != null)
			{
				stream.WriteByte(10);
				// WriteBytes writes the UTF-8 byte count and then the bytes, so non-ASCII
				// characters are counted by bytes, not by characters.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			stream.WriteByte(16);
			// Ok true becomes 16, 1; false becomes 16, 0.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Ok);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(TeamOkMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, TeamOkMsg instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			// For UserId "ab" and Ok true the body is 10, 2, 97, 98, 16, 1, so this writes 6
			// first.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
