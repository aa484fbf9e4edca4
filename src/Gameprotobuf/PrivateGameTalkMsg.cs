/*
 * Reads and writes a message of four strings, a byte payload and an unsigned type code in
 * protocol-buffers wire format. Three deserialize loops share the same tag dispatch and differ
 * only in their stopping rule: end of stream, a varint length prefix, or a caller-given length.
 * Serialize enforces OpponentId and Data as required, omits null optional strings and always
 * writes DataType. The byte-array and length-delimited helpers wrap it.
 */
namespace Gameprotobuf
{
	[global::System.Serializable]
	public class PrivateGameTalkMsg
	{
		public PrivateGameTalkMsg() {}
		
		public string SenderId { get; set; }

		public string SenderName { get; set; }

		public string OpponentId { get; set; }

		public string OpponentName { get; set; }

		public byte[] Data { get; set; }

		public uint DataType { get; set; }

		/// <summary>
		/// Reads until end of stream, so nothing may follow the message in the stream.
		/// </summary>
		public static PrivateGameTalkMsg Deserialize(System.IO.Stream stream)
		{
			PrivateGameTalkMsg instance = new PrivateGameTalkMsg();
			PrivateGameTalkMsg.Deserialize(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// Consumes a varint length prefix and exactly that many bytes, leaving later data unread.
		/// </summary>
		public static PrivateGameTalkMsg DeserializeLengthDelimited(System.IO.Stream stream)
		{
			PrivateGameTalkMsg instance = new PrivateGameTalkMsg();
			PrivateGameTalkMsg.DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// Like DeserializeLengthDelimited, but the caller supplies the byte count.
		/// </summary>
		public static PrivateGameTalkMsg DeserializeLength(System.IO.Stream stream, int length)
		{
			PrivateGameTalkMsg instance = new PrivateGameTalkMsg();
			PrivateGameTalkMsg.DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static PrivateGameTalkMsg Deserialize(byte[] buffer)
		{
			PrivateGameTalkMsg instance = new PrivateGameTalkMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Parses into an existing instance. Fields missing from the buffer keep their old values,
		/// and a field that appears more than once ends with the last value read.
		/// </summary>
		public static PrivateGameTalkMsg Deserialize(byte[] buffer, PrivateGameTalkMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static PrivateGameTalkMsg Deserialize(System.IO.Stream stream, PrivateGameTalkMsg instance)
		{
			while (true)
			{
				// Tags 10 through 42 are fields 1 to 5 with wire type 2 (length-prefixed); 48 is
				// field 6 with wire type 0 (varint).
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						{
							return instance;
						}
					case 10:
						instance.SenderId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.SenderName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.OpponentId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.OpponentName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						// Data is read as raw bytes with no text decoding, unlike the four string
						// fields.
						instance.Data = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 48:
						instance.DataType = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					default:
						// Unmatched tags, including a known field sent with another wire type, are
						// skipped after the key is decoded. Field number 0 cannot occur in valid
						// protobuf and signals corrupt input.
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if(key.Field == 0)
							throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}
		
		public static PrivateGameTalkMsg DeserializeLengthDelimited(System.IO.Stream stream, PrivateGameTalkMsg instance)
		{
			// The prefix plus the current Position gives an absolute end. For example, a prefix of
			// 40 read with Position then at 3 sets the limit to 43.
			long limit = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true) {
				// Reaching exactly the limit completes the message. Passing it means a field's
				// length crossed the boundary.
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
					// A stream that ends inside the bounded message is an error, not a normal
					// finish.
					case -1:
						throw new System.IO.EndOfStreamException();
					case 10:
						instance.SenderId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.SenderName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.OpponentId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.OpponentName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.Data = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 48:
						instance.DataType = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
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
		
		public static PrivateGameTalkMsg DeserializeLength(System.IO.Stream stream, int length, PrivateGameTalkMsg instance)
		{
			// Uses the caller's length in place of a prefix; otherwise identical to the prefixed
			// loop.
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
						instance.SenderId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.SenderName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.OpponentId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.OpponentName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.Data = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 48:
						instance.DataType = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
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

		public static void Serialize(System.IO.Stream stream, PrivateGameTalkMsg instance)
		{
			var ms = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// SenderId, SenderName and OpponentName are optional and are left out entirely when
			// null.
			if (instance.SenderId != null) {
				stream.WriteByte(10);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.SenderId));
			}
			if (instance.SenderName != null) {
				stream.WriteByte(18);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.SenderName));
			}
			// OpponentId is required. A null value throws ArgumentNullException after the sender
			// fields have already been written to the stream.
			if (instance.OpponentId == null)
				throw new global::System.ArgumentNullException("OpponentId", "Required by proto specification.");
			stream.WriteByte(26);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.OpponentId));
			if (instance.OpponentName != null) {
				stream.WriteByte(34);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.OpponentName));
			}
			// Data is also required. It is written as-is behind its length prefix, not encoded as
			// text.
			if (instance.Data == null)
				throw new global::System.ArgumentNullException("Data", "Required by proto specification.");
			stream.WriteByte(42);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.Data);
			// DataType is always written as a varint, so a value of 0 costs two bytes (tag and
			// value) rather than being omitted.
			stream.WriteByte(48);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, instance.DataType);
			SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}
		
		/// <summary>
		/// Runs Serialize into a fresh MemoryStream and returns a copy of its content.
		/// </summary>
		public static byte[] SerializeToBytes(PrivateGameTalkMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				PrivateGameTalkMsg.Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Serializes first because the varint length must be written before the body. For example,
		/// a 100-byte body gets the one-byte prefix 100.
		/// </summary>
		public static void SerializeLengthDelimited(System.IO.Stream stream, PrivateGameTalkMsg instance)
		{
			byte[] buffer = PrivateGameTalkMsg.SerializeToBytes(instance);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	
	}
	
}
