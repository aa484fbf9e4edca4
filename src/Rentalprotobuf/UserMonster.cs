/*
 * Reads and writes a one-field protocol buffer message whose only field, number 1, holds the
 * CustomData bytes. It works like the two-field user message: one tag loop is used by three
 * readers that end at stream end, at a varint length prefix, or at a caller-given length. The
 * writers emit the field only when it is non-null. Because tag 10 here means bytes, data encoded
 * as the user message would put its Name bytes into CustomData, and that message's field 2 would
 * be skipped as unknown.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// The monster offered in a rental session: CustomData is the full monster, a serialized
	/// RentalHelperProto.UserMonster.
	/// </summary>
	[global::System.Serializable]
	public class UserMonster
	{
		public UserMonster() {}

		public byte[] CustomData { get; set; }

		/// <summary>
		/// Consumes the stream to its end as a single message.
		/// </summary>
		public static UserMonster Deserialize(global::System.IO.Stream stream)
		{
			UserMonster instance = new UserMonster();
			Deserialize(stream, instance);
			return instance;
		}

		public static UserMonster DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			UserMonster instance = new UserMonster();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static UserMonster DeserializeLength(global::System.IO.Stream stream, int length)
		{
			UserMonster instance = new UserMonster();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static UserMonster Deserialize(byte[] buffer)
		{
			UserMonster instance = new UserMonster();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Leaves the instance's CustomData unchanged when the buffer has no field 1.
		/// </summary>
		public static UserMonster Deserialize(byte[] buffer, UserMonster instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Tag 10 is (1 &lt;&lt; 3) | 2, field 1 length-delimited. Any other byte is read as a full
		/// key and its field is skipped. Field 0 is invalid protobuf and raises an exception. End
		/// of stream is the normal end here.
		/// </summary>
		public static UserMonster Deserialize(global::System.IO.Stream stream, UserMonster instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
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

		public static UserMonster DeserializeLengthDelimited(global::System.IO.Stream stream, UserMonster instance)
		{
			// The varint prefix plus the position after it gives the absolute end. For example, a
			// prefix of 3 read at position 10 leaves Position at 11, so limit is 14.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Stopping exactly at the limit succeeds. Overshooting means a field's length
				// crossed the end of the message.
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
					// Running out of data before the limit is an error in the bounded readers.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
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

		public static UserMonster DeserializeLength(global::System.IO.Stream stream, int length, UserMonster instance)
		{
			// The caller supplies the length, so no prefix is read; the stream must report
			// Position.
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

		public static void Serialize(global::System.IO.Stream stream, UserMonster instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// With a null CustomData nothing at all is written, giving an empty message. Reading
			// that back leaves CustomData null.
			if (instance.CustomData != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.CustomData);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(UserMonster instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// The message is buffered first to learn its length for the prefix. For example, 2 bytes
		/// of CustomData give 10, 2 and the two bytes: a prefix of 4, then 4 bytes.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, UserMonster instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
