/*
 * Holds one optional string and converts it to and from protocol buffer bytes, where it is field 1
 * with key byte 10: field number 1 shifted left three bits, plus wire type 2 for length-delimited
 * data. The overloads that return a new instance build one and pass it to the overloads that fill
 * a given instance. Byte-array input goes through a MemoryStream. The three read loops differ only
 * in where they stop: at end of stream, at a varint length prefix, or at a length the caller
 * gives.
 */
namespace BattleProto
{
	/// <summary>
	/// A single string, sent as a battle RPC body.
	/// </summary>
	[global::System.Serializable]
	public class Msg
	{
		public Msg() {}

		public string Str { get; set; }

		public static Msg Deserialize(global::System.IO.Stream stream)
		{
			Msg instance = new Msg();
			Deserialize(stream, instance);
			return instance;
		}

		public static Msg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			Msg instance = new Msg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static Msg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			Msg instance = new Msg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static Msg Deserialize(byte[] buffer)
		{
			Msg instance = new Msg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static Msg Deserialize(byte[] buffer, Msg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// End of stream is the normal end of the message here, so a cut-off body returns whatever
		/// fields were read so far. If field 1 appears twice, the later value replaces the earlier
		/// one.
		/// </summary>
		public static Msg Deserialize(global::System.IO.Stream stream, Msg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						instance.Str = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					default:
						// Any other byte starts a key that may span several bytes, and ReadKey
						// completes it. Field 0 is rejected as corrupt input. Any other unknown
						// field has its value skipped by wire type, so reading carries on past it.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static Msg DeserializeLengthDelimited(global::System.IO.Stream stream, Msg instance)
		{
			// The limit is an absolute position: a prefix of 5 read when Position is 3 gives limit
			// 8. Reaching exactly 8 returns, a value that runs past 8 throws, and end of stream
			// before 8 throws EndOfStreamException. The stream must support Position.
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
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.Str = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static Msg DeserializeLength(global::System.IO.Stream stream, int length, Msg instance)
		{
			// The caller has already consumed any prefix, so length counts field bytes from the
			// current position.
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
						instance.Str = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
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

		public static void Serialize(global::System.IO.Stream stream, Msg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null Str writes nothing, so it reads back as null. An empty string still writes
			// key 10 and a zero length.
			if (instance.Str != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Str));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(Msg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, Msg instance)
		{
			// The body is serialized first because its byte count must be written before it, as a
			// varint.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
