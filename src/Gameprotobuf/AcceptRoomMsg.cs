/*
 * Reads and writes one room-acceptance message in the protocol-buffers wire format, using the
 * SilentOrbit ProtocolParser helpers for varints, strings and keys. Every Deserialize overload
 * funnels into one of three loops that differ only in where they stop: end of stream, a varint
 * length prefix, or a caller-given length. Serialize writes fields 1 to 5 in order. It borrows a
 * pooled MemoryStream from ProtocolParser.Stack to size each nested RoomDto and PlayerDto before
 * writing its length prefix, and returns the stream to the pool at the end. SerializeToBytes and
 * SerializeLengthDelimited wrap Serialize for byte arrays and prefixed framing.
 */
namespace Gameprotobuf
{
	[global::System.Serializable]
	public class AcceptRoomMsg
	{
		public AcceptRoomMsg() {}
		
		public string UserId { get; set; }

		public string UserName { get; set; }

		public RoomDto Room { get; set; }

		public System.Collections.Generic.List<PlayerDto> Members { get; set; }

		public bool IsTeam { get; set; }

		/// <summary>
		/// Reads fields until the stream ends, so the stream must hold this message and nothing
		/// after it.
		/// </summary>
		public static AcceptRoomMsg Deserialize(System.IO.Stream stream)
		{
			AcceptRoomMsg instance = new AcceptRoomMsg();
			AcceptRoomMsg.Deserialize(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// Expects a varint byte count before the message and stops after exactly that many bytes,
		/// so any data that follows in the stream is left unread.
		/// </summary>
		public static AcceptRoomMsg DeserializeLengthDelimited(System.IO.Stream stream)
		{
			AcceptRoomMsg instance = new AcceptRoomMsg();
			AcceptRoomMsg.DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static AcceptRoomMsg DeserializeLength(System.IO.Stream stream, int length)
		{
			AcceptRoomMsg instance = new AcceptRoomMsg();
			AcceptRoomMsg.DeserializeLength(stream, length, instance);
			return instance;
		}
		
		/// <summary>
		/// Wraps the array in a MemoryStream and parses the whole array as one message.
		/// </summary>
		public static AcceptRoomMsg Deserialize(byte[] buffer)
		{
			AcceptRoomMsg instance = new AcceptRoomMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges into an existing instance: string and bool fields are overwritten, Room is
		/// merged, and new Members are appended to whatever the list already holds.
		/// </summary>
		public static AcceptRoomMsg Deserialize(byte[] buffer, AcceptRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static AcceptRoomMsg Deserialize(System.IO.Stream stream, AcceptRoomMsg instance)
		{
			// The list is created up front so the field-4 case can always call Add. An instance
			// passed in with members keeps them, and the parsed ones are appended.
			if(instance.Members == null)
				instance.Members = new System.Collections.Generic.List<PlayerDto>();
			while (true)
			{
				// Each tag byte is (field number << 3) | wire type. For example, 26 is field 3
				// with wire type 2 (length-prefixed), and 40 is field 5 with wire type 0 (varint).
				int t = stream.ReadByte();
				switch (t)
				{
					// End of stream is the normal finish for a read with no length bound.
					case -1:
						{
							return instance;
						}
					case 10:
						instance.UserId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.UserName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					// A repeated Room field merges into the existing RoomDto rather than replacing
					// it, as protobuf does for embedded messages.
					case 26:
						if(instance.Room == null)
							instance.Room = RoomDto.DeserializeLengthDelimited(stream);
						else
							RoomDto.DeserializeLengthDelimited(stream, instance.Room);
						continue;
					case 34:
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
						continue;
					case 40:
						instance.IsTeam = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					// Any other tag is decoded fully by ReadKey and its value skipped. This
					// includes a known field number sent with an unexpected wire type, and
					// multi-byte keys.
					default:
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						// Field number 0 is never valid in protobuf, so it signals misaligned or
						// corrupt input rather than an unknown field.
						if(key.Field == 0)
							throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}
		
		public static AcceptRoomMsg DeserializeLengthDelimited(System.IO.Stream stream, AcceptRoomMsg instance)
		{
			if(instance.Members == null)
				instance.Members = new System.Collections.Generic.List<PlayerDto>();
			// The prefix becomes an absolute end position: a prefix of 20, with the stream then at
			// position 5, gives a limit of 25. The stream must report Position.
			long limit = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true) {
				// Stopping exactly on the limit is success. Overshooting means a field's length
				// ran past the message boundary, which is an error.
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
					// Inside a bounded message, running out of bytes before the limit is an error,
					// unlike the unbounded loop above.
					case -1:
						throw new System.IO.EndOfStreamException();
					case 10:
						instance.UserId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.UserName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						if(instance.Room == null)
							instance.Room = RoomDto.DeserializeLengthDelimited(stream);
						else
							RoomDto.DeserializeLengthDelimited(stream, instance.Room);
						continue;
					case 34:
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
						continue;
					case 40:
						instance.IsTeam = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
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
		
		public static AcceptRoomMsg DeserializeLength(System.IO.Stream stream, int length, AcceptRoomMsg instance)
		{
			if(instance.Members == null)
				instance.Members = new System.Collections.Generic.List<PlayerDto>();
			// Same as the prefixed loop, but the byte count comes from the caller instead of the
			// stream.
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
					case 18:
						instance.UserName = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 26:
						if(instance.Room == null)
							instance.Room = RoomDto.DeserializeLengthDelimited(stream);
						else
							RoomDto.DeserializeLengthDelimited(stream, instance.Room);
						continue;
					case 34:
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
						continue;
					case 40:
						instance.IsTeam = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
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

		public static void Serialize(System.IO.Stream stream, AcceptRoomMsg instance)
		{
			// The pooled MemoryStream is scratch space for nested messages, whose length must be
			// known before their bytes can follow the prefix.
			var ms = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// UserId, UserName and Room are required. A null one throws ArgumentNullException
			// after any earlier fields have already been written to the stream.
			if (instance.UserId == null)
				throw new global::System.ArgumentNullException("UserId", "Required by proto specification.");
			stream.WriteByte(10);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			if (instance.UserName == null)
				throw new global::System.ArgumentNullException("UserName", "Required by proto specification.");
			stream.WriteByte(18);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserName));
			if (instance.Room == null)
				throw new global::System.ArgumentNullException("Room", "Required by proto specification.");
			stream.WriteByte(26);
			// Empty the scratch stream so only this nested message's bytes are measured.
			ms.SetLength(0);
			RoomDto.Serialize(ms, instance.Room);
			uint RoomLength = (uint)ms.Length;
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, RoomLength);
			// GetBuffer returns the whole backing array, which can be longer than the content, so
			// only RoomLength bytes are copied.
			stream.Write(ms.GetBuffer(), 0, (int)RoomLength);
			// A null Members list writes no field 4 at all. Each member becomes its own tag-34
			// record with its own length prefix.
			if(instance.Members != null)
			foreach (var Members_item in instance.Members)
			{
				stream.WriteByte(34);
				ms.SetLength(0);
				PlayerDto.Serialize(ms, Members_item);
				uint Membersbytes = (uint)ms.Length;
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, Membersbytes);
				stream.Write(ms.GetBuffer(), 0, (int)Membersbytes);
			}
			// IsTeam is always written, even when false.
			stream.WriteByte(40);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsTeam);
			SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}
		
		/// <summary>
		/// Builds the message in a fresh MemoryStream and copies its content out with ToArray.
		/// </summary>
		public static byte[] SerializeToBytes(AcceptRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				AcceptRoomMsg.Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Serializes to bytes first because the varint length prefix must come before the body.
		/// For example, a 300-byte body gets the two-byte prefix 0xAC 0x02.
		/// </summary>
		public static void SerializeLengthDelimited(System.IO.Stream stream, AcceptRoomMsg instance)
		{
			byte[] buffer = AcceptRoomMsg.SerializeToBytes(instance);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	
	}
	
}
