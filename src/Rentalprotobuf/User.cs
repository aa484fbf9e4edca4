/*
 * Reads and writes a two-field protocol buffer message by hand: field 1 is the Name string and
 * field 2 the CustomData bytes, both length-delimited. Three readers share one tag loop but stop
 * differently. Deserialize reads to the end of the stream, DeserializeLengthDelimited reads a
 * varint length prefix first, and DeserializeLength is given the length by the caller. The
 * byte-array and parameterless overloads only wrap a buffer or make a new instance before calling
 * those loops. The writers emit only non-null fields, and SerializeLengthDelimited adds the prefix
 * that DeserializeLengthDelimited expects.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// A rental socket user; CustomData is a serialized RentalHelperProto.UserInfoCommon.
	/// </summary>
	[global::System.Serializable]
	public class User
	{
		public User() {}

		public string Name { get; set; }

		public byte[] CustomData { get; set; }

		/// <summary>
		/// The whole rest of the stream is taken as one message, so nothing may follow it in the
		/// stream.
		/// </summary>
		public static User Deserialize(global::System.IO.Stream stream)
		{
			User instance = new User();
			Deserialize(stream, instance);
			return instance;
		}

		public static User DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			User instance = new User();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static User DeserializeLength(global::System.IO.Stream stream, int length)
		{
			User instance = new User();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static User Deserialize(byte[] buffer)
		{
			User instance = new User();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance, so a field whose tag is absent from the buffer keeps the value
		/// it already had.
		/// </summary>
		public static User Deserialize(byte[] buffer, User instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// A tag byte is (field &lt;&lt; 3) | wire type, so 10 is field 1 and 18 is field 2, both
		/// wire type 2 (length-prefixed). A tag seen twice overwrites, so the last value wins. Any
		/// other byte starts a full key, which may be a multi-byte varint; that field is skipped,
		/// so unknown fields do not stop the read. Field number 0 never occurs in valid protobuf
		/// data, so it means the stream is corrupt.
		/// </summary>
		public static User Deserialize(global::System.IO.Stream stream, User instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					// ReadByte returns -1 at the end of the stream; here that is the normal end of
					// the message.
					case -1:
						return instance;
					case 10:
						instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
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

		public static User DeserializeLengthDelimited(global::System.IO.Stream stream, User instance)
		{
			// The prefix is turned into the absolute position where the message ends. For example,
			// a one-byte prefix of 5 read from position 0 leaves Position at 1, so limit is 6.
			// This needs a stream that reports Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message. Passing it means the last field's
				// length ran past the message boundary.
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
					// Unlike the plain reader, running out of data before the limit is an error
					// here.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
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

		public static User DeserializeLength(global::System.IO.Stream stream, int length, User instance)
		{
			// Same loop as the length-delimited reader, but the length comes from the caller and
			// no prefix is read.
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
						instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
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

		public static void Serialize(global::System.IO.Stream stream, User instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null field is left out entirely, so reading it back leaves that property null. An
			// empty string is still written, as the tag followed by a zero length.
			if (instance.Name != null)
			{
				stream.WriteByte(10);
				// Name is encoded as UTF-8 and written with its byte length in front of it.
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Name));
			}
			if (instance.CustomData != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.CustomData);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(User instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// The message is built in memory first so its length is known before the prefix is
		/// written. For example, Name "ab" alone gives the bytes 10, 2, 'a', 'b' (4 bytes), so the
		/// stream gets 4 followed by those 4 bytes.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, User instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
