/*
 * Carries two optional strings and converts them to and from protocol buffer bytes, both as
 * length-delimited fields 1 and 2. Reading either runs to the end of the stream or stops at a byte
 * limit that the stream must reach exactly. Writing leaves out any null string, so an instance
 * with both strings null serializes to zero bytes.
 */
using SilentOrbit.ProtocolBuffers;

namespace GameProto
{
	[global::System.Serializable]
	public class Stamp
	{
		public string Code {
			get;
			set;
		}

		public string UserId {
			get;
			set;
		}
		public static Stamp Deserialize(System.IO.Stream stream)
		{
			var instance = new Stamp();
			Deserialize(stream, instance);
			return instance;
		}

		public static Stamp DeserializeLengthDelimited(System.IO.Stream stream)
		{
			Stamp instance = new Stamp();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static Stamp DeserializeLength(System.IO.Stream stream, int length)
		{
			Stamp instance = new Stamp();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static Stamp Deserialize(byte[] buffer)
		{
			var instance = new Stamp();
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static Stamp Deserialize(byte[] buffer, Stamp instance)
		{
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the instance in place: a string absent from the stream keeps its earlier value,
		/// and an empty stream returns the instance unchanged.
		/// </summary>
		public static Stamp Deserialize(System.IO.Stream stream, Stamp instance)
		{
			while (true)
			{
				int b = stream.ReadByte();
				if (b == -1)
					break;
				// 10 is field 1 and 18 is field 2, both wire type 2, so each is a length followed
				// by UTF-8 bytes.
				switch (b)
				{
				case 10:
					instance.Code = ProtocolParser.ReadString(stream);
					continue;
				case 18:
					instance.UserId = ProtocolParser.ReadString(stream);
					continue;
				default:
					// Any other key is parsed and rejected if its field number is 0; otherwise its
					// value is skipped.
					var key = ProtocolParser.ReadKey((byte)b, stream);
					if (key.Field == 0)
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					break;
				}
			}

			return instance;
		}

		public static Stamp DeserializeLengthDelimited(System.IO.Stream stream, Stamp instance)
		{
			long length = (long)ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static Stamp DeserializeLength(System.IO.Stream stream, int length, Stamp instance)
		{
			// This is an absolute end position, so the stream must report Position.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int b = stream.ReadByte();
				if (b == -1)
					throw new System.IO.EndOfStreamException();
				switch (b)
				{
				case 10:
					instance.Code = ProtocolParser.ReadString(stream);
					continue;
				case 18:
					instance.UserId = ProtocolParser.ReadString(stream);
					continue;
				default:
					var key = ProtocolParser.ReadKey((byte)b, stream);
					if (key.Field == 0)
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					break;
				}
			}

			// Ending beyond the limit means the last field's bytes ran over this message.
			if (stream.Position != limit)
				throw new ProtocolBufferException("Read past max limit");
			return instance;
		}

		public static void Serialize(System.IO.Stream stream, Stamp instance)
		{
			var msField = ProtocolParser.Stack.Pop();
			if (instance.Code != null)
			{
				stream.WriteByte(10);
				// The UTF-8 bytes are written with a length prefix, and an empty string still
				// produces the key and a zero length.
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Code));
			}
			if (instance.UserId != null)
			{
				stream.WriteByte(18);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(GameProto.Stamp instance)
		{
			using (var ms = new System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(System.IO.Stream stream, GameProto.Stamp instance)
		{
			// The length prefix goes first, then the bytes, matching what
			// DeserializeLengthDelimited reads.
			byte[] buffer = GameProto.Stamp.SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}

	}
	
}
