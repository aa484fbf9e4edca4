/*
 * Player holds one participant's record: ids, flags, seat, team, score and opaque bytes. It
 * converts that record to and from the protocol buffers wire format using the SilentOrbit
 * ProtocolParser helpers. The wrapper overloads either create a fresh Player or wrap a byte array
 * in a MemoryStream, then call one of three readers. The readers differ only in where they stop:
 * at end of stream, after a varint length prefix's worth of bytes, or after a caller-given length.
 * Serialize writes the fields in field-number order, and SerializeLengthDelimited prefixes that
 * output with its length so DeserializeLengthDelimited can read it back.
 */
namespace BattleProto
{
	[global::System.Serializable]
	public class Player
	{
		
		public Player() {}

		public string Id { get; set; }

		public string Name { get; set; }

		public bool Ready { get; set; }

		public bool Master { get; set; }

		public uint Slot { get; set; }

		public int Team { get; set; }

		public ulong Point { get; set; }

		public byte[] CustomData { get; set; }

		/// <summary>
		/// Reads until the stream reports end of data, so the stream must hold exactly one message
		/// with nothing after it.
		/// </summary>
		public static Player Deserialize(global::System.IO.Stream stream)
		{
			var instance = new Player();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Expects a varint byte count before the message; the matching reader overload below
		/// enforces it.
		/// </summary>
		public static Player DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new Player();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static Player DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new Player();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static Player Deserialize(byte[] buffer)
		{
			var instance = new Player();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance, so fields absent from the buffer keep their earlier values,
		/// except Ready, Master and Point, which the reader resets.
		/// </summary>
		public static Player Deserialize(byte[] buffer, Player instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Each key byte is (field number &lt;&lt; 3) | wire type: 10 is field 1 length-delimited
		/// (2), 24 is field 3 varint (0), and 66 is field 8 length-delimited. Only Ready, Master
		/// and Point are reset before reading. Id, Name, Slot, Team and CustomData keep whatever
		/// the instance already held if the message omits them.
		/// </summary>
		public static Player Deserialize(global::System.IO.Stream stream, Player instance)
		{
			instance.Ready = (bool)false;
			instance.Master = (bool)false;
			instance.Point = (ulong)0;
			while (true)
			{
				// End of stream here is the normal end of the message, not an error.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 10:
						instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.Ready = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 32:
						instance.Master = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 48:
						// Team is read as a 64-bit varint and truncated to int, matching
						// Serialize's (ulong) cast. For example, -1 is written as
						// 0xFFFFFFFFFFFFFFFF in ten varint bytes and casts back to -1.
						instance.Team = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.Point = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 66:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					default:
						// Key bytes not listed above, including keys for field numbers above 15
						// that take more than one byte, are decoded fully by ReadKey. Field number
						// 0 cannot occur in valid data, so it signals a corrupt or misaligned
						// stream. Any other unknown field is skipped by its wire type, so messages
						// with extra fields still parse.
						global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						if (field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			
			return instance;
		}

		public static Player DeserializeLengthDelimited(global::System.IO.Stream stream, Player instance)
		{
			instance.Ready = (bool)false;
			instance.Master = (bool)false;
			instance.Point = (ulong)0;
			// The prefix is a varint byte count; adding the current Position turns it into an
			// absolute end offset, so the stream must support Position. A prefix of 0 ends the
			// loop at once with only the resets applied.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message; passing it means a field ran past
				// the prefixed length.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				
				int keyByte = stream.ReadByte();
				// Running out of data before the limit is an error here, unlike in the unprefixed
				// reader.
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 10:
						instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.Ready = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 32:
						instance.Master = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 48:
						instance.Team = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.Point = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 66:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					default:
						global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						if (field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			
			return instance;
		}

		public static Player DeserializeLength(global::System.IO.Stream stream, int length, Player instance)
		{
			instance.Ready = (bool)false;
			instance.Master = (bool)false;
			instance.Point = (ulong)0;
			// Works like the prefixed reader, but the byte count comes from the caller and no
			// prefix is read from the stream.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 10:
						instance.Id = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Name = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.Ready = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 32:
						instance.Master = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.Slot = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
						continue;
					case 48:
						instance.Team = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.Point = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 66:
						instance.CustomData = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					default:
						global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						if (field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			
			return instance;
		}
		public static void Serialize(global::System.IO.Stream stream, Player instance)
		{
			var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Id is the only required field; a null Id throws before anything is written to the
			// stream.
			if (instance.Id == null)
				throw new global::System.ArgumentNullException("Id", "Required by proto specification.");
			
			stream.WriteByte(10);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Id));
			// Name and CustomData are written only when non-null; an empty string or array is
			// still written, as a tag plus a zero length.
			if (instance.Name != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Name));
			}
			
			// Ready, Master, Slot, Team and Point are always written, even when zero or false.
			stream.WriteByte(24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Ready);
			
			stream.WriteByte(32);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.Master);
			
			stream.WriteByte(40);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)instance.Slot);
			
			stream.WriteByte(48);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Team);
			
			stream.WriteByte(56);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, instance.Point);
			if (instance.CustomData != null)
			{
				stream.WriteByte(66);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.CustomData);
			}
			
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(Player instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				// ToArray returns only the bytes written, not the stream's unused buffer capacity.
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, Player instance)
		{
			// The message is serialized into a buffer first because its byte count must be known
			// before the varint prefix can be written ahead of it.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
	
}
