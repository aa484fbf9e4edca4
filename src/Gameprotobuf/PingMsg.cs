/*
 * Reads and writes a two-field message, a string UserId and a 64-bit Time, in protocol-buffers
 * wire format. The Deserialize overloads share one tag-dispatch loop in three forms, stopping at
 * end of stream, after a varint length prefix, or after a caller-given length, and unknown fields
 * are skipped. Serialize writes UserId only when it is set and always writes Time; the byte-array
 * and length-delimited helpers wrap it.
 */
namespace Gameprotobuf
{
	[global::System.Serializable]
	public class PingMsg
	{
		public PingMsg() {}
		
		public string UserId { get; set; }

		public long Time { get; set; }

		/// <summary>
		/// Reads until the stream ends, so the stream must contain only this message.
		/// </summary>
		public static PingMsg Deserialize(System.IO.Stream stream)
		{
			PingMsg instance = new PingMsg();
			PingMsg.Deserialize(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// Reads a varint byte count first and stops exactly after that many bytes.
		/// </summary>
		public static PingMsg DeserializeLengthDelimited(System.IO.Stream stream)
		{
			PingMsg instance = new PingMsg();
			PingMsg.DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static PingMsg DeserializeLength(System.IO.Stream stream, int length)
		{
			PingMsg instance = new PingMsg();
			PingMsg.DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static PingMsg Deserialize(byte[] buffer)
		{
			PingMsg instance = new PingMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reuses the given instance, so fields absent from the buffer keep their prior values.
		/// </summary>
		public static PingMsg Deserialize(byte[] buffer, PingMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static PingMsg Deserialize(System.IO.Stream stream, PingMsg instance)
		{
			while (true)
			{
				// Tag 10 is field 1 as a length-prefixed string; tag 16 is field 2 as a varint.
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						{
							return instance;
						}
					case 10:
						instance.UserId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						// The varint is read unsigned and cast back, so a negative Time written as
						// a ulong round-trips: -1 travels as 0xFFFFFFFFFFFFFFFF and comes back as
						// -1.
						instance.Time = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Other tags are fully decoded and skipped. Field number 0 is invalid in
						// protobuf and means corrupt input.
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if(key.Field == 0)
							throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}
		
		public static PingMsg DeserializeLengthDelimited(System.IO.Stream stream, PingMsg instance)
		{
			// The prefix is turned into an absolute end position by adding Position, so the stream
			// must support Position.
			long limit = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true) {
				// Landing exactly on the limit ends the message. Passing it means a field overran
				// the boundary.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						return instance;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// Reaching end of stream before the limit means the message was truncated.
					case -1:
						throw new System.IO.EndOfStreamException();
					case 10:
						instance.UserId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Time = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if(key.Field == 0)
							throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}
		
		public static PingMsg DeserializeLength(System.IO.Stream stream, int length, PingMsg instance)
		{
			// The caller supplies the byte count instead of a prefix; the rest matches the
			// prefixed loop.
			long limit = stream.Position + length;
			while (true) {
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						return instance;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						throw new System.IO.EndOfStreamException();
					case 10:
						instance.UserId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Time = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if(key.Field == 0)
							throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static void Serialize(System.IO.Stream stream, PingMsg instance)
		{
			var ms = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null UserId is simply omitted, so it deserializes as null on the other side.
			if (instance.UserId != null) {
				stream.WriteByte(10);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			// Time is always written. Because it is cast to ulong, a negative value takes the full
			// ten-byte varint.
			stream.WriteByte(16);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Time);
			SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}
		
		public static byte[] SerializeToBytes(PingMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				PingMsg.Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Serializes first so the body length is known for the varint prefix written ahead of it.
		/// </summary>
		public static void SerializeLengthDelimited(System.IO.Stream stream, PingMsg instance)
		{
			byte[] buffer = PingMsg.SerializeToBytes(instance);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
	
}
