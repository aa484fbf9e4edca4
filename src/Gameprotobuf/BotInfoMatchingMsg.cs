/*
 * Reads and writes the bot record as a protocol buffers message with two length-delimited fields.
 * Field 1 holds UserName as UTF-8 text and field 2 holds BotData as raw bytes. Every reader uses
 * one of three loops that differ only in where they stop: the end of the stream, a varint length
 * prefix, or a length the caller gives. SerializeLengthDelimited produces exactly what
 * DeserializeLengthDelimited expects.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// A bot picked by matching: its name and its serialized PlayerData.
	/// </summary>
	[global::System.Serializable]
	public class BotInfoMatchingMsg
	{
		public BotInfoMatchingMsg() {}

		public string UserName { get; set; }

		/// <summary>
		/// Carried as opaque bytes and never parsed by this class.
		/// </summary>
		public byte[] BotData { get; set; }

		public static BotInfoMatchingMsg Deserialize(global::System.IO.Stream stream)
		{
			BotInfoMatchingMsg instance = new BotInfoMatchingMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static BotInfoMatchingMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			BotInfoMatchingMsg instance = new BotInfoMatchingMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static BotInfoMatchingMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			BotInfoMatchingMsg instance = new BotInfoMatchingMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static BotInfoMatchingMsg Deserialize(byte[] buffer)
		{
			BotInfoMatchingMsg instance = new BotInfoMatchingMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the caller's instance, so a field absent from the buffer keeps whatever value the
		/// instance already had.
		/// </summary>
		public static BotInfoMatchingMsg Deserialize(byte[] buffer, BotInfoMatchingMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Consumes the whole stream, so the stream must hold only this message. Each tag byte
		/// picks a field, and a field seen twice keeps its last value.
		/// </summary>
		public static BotInfoMatchingMsg Deserialize(global::System.IO.Stream stream, BotInfoMatchingMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					// ReadByte returns -1 at end of stream, which is the only normal exit here, so
					// an empty stream yields an instance with both properties null.
					case -1:
						return instance;
					// Tag 10 is field 1 with wire type 2 (1 << 3 | 2), a length-prefixed value.
					case 10:
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					// Tag 18 is field 2 with wire type 2 (2 << 3 | 2).
					case 18:
						instance.BotData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					// Any other byte starts an unknown key. ReadKey finishes decoding it from t
					// and the bytes that follow, and SkipKey steps over its value, so messages
					// with extra fields still load.
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static BotInfoMatchingMsg DeserializeLengthDelimited(global::System.IO.Stream stream, BotInfoMatchingMsg instance)
		{
			// The varint prefix gives the body length counted from the position after the prefix.
			// A prefix of 5 read from position 0 leaves Position at 1, so limit is 6. The stream
			// must support Position.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Landing exactly on the limit ends the message; being past it means the last
					// field ran over the declared length.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// Running out of data before the limit is an error here, unlike in the reader
					// that stops at end of stream.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.BotData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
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

		public static BotInfoMatchingMsg DeserializeLength(global::System.IO.Stream stream, int length, BotInfoMatchingMsg instance)
		{
			// A length of 0 returns the instance untouched on the first check.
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
						instance.UserName = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.BotData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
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

		public static void Serialize(global::System.IO.Stream stream, BotInfoMatchingMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Null properties are left out entirely, so they read back as null. An empty string or
			// array is still written, with a length of 0.
			if (instance.UserName != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserName));
			}
			if (instance.BotData != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.BotData);
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(BotInfoMatchingMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Builds the body in memory first because its length must be written before it.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, BotInfoMatchingMsg instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
