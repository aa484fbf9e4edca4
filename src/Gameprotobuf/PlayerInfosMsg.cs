/*
 * Converts a room's member list to and from protobuf wire bytes, storing each member as a repeated
 * embedded message under field 1. The overloaded Deserialize entry points each create or take an
 * instance and hand it to one of three read loops. Those loops differ only in where they stop: at
 * the end of the stream, at a varint length prefix, or at a byte count the caller supplies.
 * Serialize writes each member through a scratch MemoryStream borrowed from ProtocolParser.Stack,
 * so that the member's length can be written before its bytes. The byte-array and length-delimited
 * writers are built on Serialize.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// The room's members, sent in reply to GET_PLAYER_INFOS.
	/// </summary>
	[global::System.Serializable]
	public class PlayerInfosMsg
	{
		public PlayerInfosMsg() {}

		/// <summary>
		/// Reading never clears this list, so decoding into an existing instance appends to its
		/// members. Every read path replaces null with an empty list, so a message with no members
		/// decodes to an empty list, not null.
		/// </summary>
		public global::System.Collections.Generic.List<PlayerDto> Members { get; set; }

		public static PlayerInfosMsg Deserialize(global::System.IO.Stream stream)
		{
			PlayerInfosMsg instance = new PlayerInfosMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static PlayerInfosMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			PlayerInfosMsg instance = new PlayerInfosMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static PlayerInfosMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			PlayerInfosMsg instance = new PlayerInfosMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static PlayerInfosMsg Deserialize(byte[] buffer)
		{
			PlayerInfosMsg instance = new PlayerInfosMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static PlayerInfosMsg Deserialize(byte[] buffer, PlayerInfosMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads fields until ReadByte returns -1, so the stream must hold exactly one message; any
		/// bytes after it would be parsed as further fields of this one.
		/// </summary>
		public static PlayerInfosMsg Deserialize(global::System.IO.Stream stream, PlayerInfosMsg instance)
		{
			if (instance.Members == null)
				instance.Members = new global::System.Collections.Generic.List<PlayerDto>();
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tag 10 is field 1 with wire type 2, that is (1 << 3) | 2: a length-prefixed
					// PlayerDto. Each occurrence adds one member, in wire order.
					case 10:
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
						continue;
					default:
						// Any other tag is decoded by ReadKey starting from this byte, which reads
						// more bytes if the key is longer. Its value is then skipped, so fields
						// this class does not know are passed over.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static PlayerInfosMsg DeserializeLengthDelimited(global::System.IO.Stream stream, PlayerInfosMsg instance)
		{
			if (instance.Members == null)
				instance.Members = new global::System.Collections.Generic.List<PlayerDto>();
			// The varint prefix is the body length, and adding the position after it gives the
			// absolute end. For example, a prefix of 5 read from position 0 leaves Position at 1,
			// so the limit is 6. This needs a stream whose Position can be read.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message. Going past it means the last
				// field ran beyond the declared length, and that is reported as an error instead
				// of returning a partial object.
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
						// Inside a length-bounded message, running out of stream before the limit
						// is an error, whereas the unbounded Deserialize treats -1 as the normal
						// end.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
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

		public static PlayerInfosMsg DeserializeLength(global::System.IO.Stream stream, int length, PlayerInfosMsg instance)
		{
			if (instance.Members == null)
				instance.Members = new global::System.Collections.Generic.List<PlayerDto>();
			// Works like the length-delimited loop, except that the caller supplies the length, so
			// no prefix is read from the stream.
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
						instance.Members.Add(PlayerDto.DeserializeLengthDelimited(stream));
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

		public static void Serialize(global::System.IO.Stream stream, PlayerInfosMsg instance)
		{
			// The scratch stream comes from the shared ProtocolParser.Stack and is pushed back
			// once all members are written.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null list writes nothing, which gives the same bytes as an empty list.
			if (instance.Members != null)
			{
				foreach (var element in instance.Members)
				{
					stream.WriteByte(10);
					// Truncating before each member keeps the previous member's bytes out of this
					// member's length and payload.
					ms.SetLength(0);
					PlayerDto.Serialize(ms, element);
					// The length has to come before the bytes, which is why each member is first
					// written to the scratch stream instead of straight to the output.
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
					// GetBuffer returns the underlying array, which can be longer than the data
					// written, so the write is bounded by ms.Length.
					stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
				}
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(PlayerInfosMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				// ToArray copies only the bytes written, so the returned array has the exact
				// message length.
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, PlayerInfosMsg instance)
		{
			// Writes the body size as a varint before the body, which is the framing
			// DeserializeLengthDelimited expects.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
