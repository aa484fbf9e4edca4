/*
 * Reads and writes the host's slot-and-team message as a protocol buffer whose only field, number
 * 1, repeats one length-delimited TeamInfo per member. Each Deserialize overload either creates an
 * instance or fills a given one, then hands off to one of three readers. The readers differ only
 * in where they stop: at the end of the stream, after a varint length prefix, or after a length
 * the caller gives. Serialize writes each TeamInfo through a pooled scratch stream so its size can
 * go ahead of it.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Host sends the slot and team of every member.
	/// </summary>
	[global::System.Serializable]
	public class UpdateSlots
	{
		public UpdateSlots() {}

		/// <summary>
		/// Repeated field 1. The readers create the list when it is null and append to what it
		/// already holds, so reading into a reused instance adds to its members. Serialize writes
		/// nothing for a null or empty list.
		/// </summary>
		public global::System.Collections.Generic.List<TeamInfo> TeamInfos { get; set; }

		public static UpdateSlots Deserialize(global::System.IO.Stream stream)
		{
			UpdateSlots instance = new UpdateSlots();
			Deserialize(stream, instance);
			return instance;
		}

		public static UpdateSlots DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			UpdateSlots instance = new UpdateSlots();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static UpdateSlots DeserializeLength(global::System.IO.Stream stream, int length)
		{
			UpdateSlots instance = new UpdateSlots();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static UpdateSlots Deserialize(byte[] buffer)
		{
			UpdateSlots instance = new UpdateSlots();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static UpdateSlots Deserialize(byte[] buffer, UpdateSlots instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads keys until ReadByte returns -1. Here the end of the stream is the normal way out,
		/// unlike in the bounded readers below.
		/// </summary>
		public static UpdateSlots Deserialize(global::System.IO.Stream stream, UpdateSlots instance)
		{
			if (instance.TeamInfos == null)
				instance.TeamInfos = new global::System.Collections.Generic.List<TeamInfo>();
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Byte 10 is the one-byte key for field 1 with wire type 2 ((1 << 3) | 2), so
					// the common case skips full key parsing. The nested TeamInfo reads its own
					// length prefix.
					case 10:
						instance.TeamInfos.Add(TeamInfo.DeserializeLengthDelimited(stream));
						continue;
					default:
						// Any other byte starts a key that may run over several varint bytes.
						// Unknown fields are skipped by their wire type.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static UpdateSlots DeserializeLengthDelimited(global::System.IO.Stream stream, UpdateSlots instance)
		{
			if (instance.TeamInfos == null)
				instance.TeamInfos = new global::System.Collections.Generic.List<TeamInfo>();
			// The prefix counts the body's bytes, and adding Position turns it into an absolute
			// end, so the stream must report Position. For example, a prefix of 10 read with
			// Position left at 1 puts the end at 11.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Stopping exactly on the limit completes the message. Overshooting it means a
					// nested TeamInfo or skipped field claimed more bytes than this message holds.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						// Inside a bounded message, the stream ending early is an error rather
						// than a finish.
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.TeamInfos.Add(TeamInfo.DeserializeLengthDelimited(stream));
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

		public static UpdateSlots DeserializeLength(global::System.IO.Stream stream, int length, UpdateSlots instance)
		{
			if (instance.TeamInfos == null)
				instance.TeamInfos = new global::System.Collections.Generic.List<TeamInfo>();
			// Works like the length-delimited reader, except that the caller supplies the length.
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
						instance.TeamInfos.Add(TeamInfo.DeserializeLengthDelimited(stream));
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

		public static void Serialize(global::System.IO.Stream stream, UpdateSlots instance)
		{
			// The scratch stream is borrowed from the parser's shared pool and returned at the
			// end. It is cleared for each element so every TeamInfo is measured on its own.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.TeamInfos != null)
			{
				foreach (var element in instance.TeamInfos)
				{
					stream.WriteByte(10);
					ms.SetLength(0);
					TeamInfo.Serialize(ms, element);
					// The length goes before the body. Two teams of 3 bytes each become 0x0A 0x03,
					// 3 bytes, 0x0A 0x03, 3 bytes: 10 bytes in all.
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
					// GetBuffer returns the whole backing array, which may be longer than the
					// data, so only the first Length bytes are copied.
					stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
				}
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(UpdateSlots instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, UpdateSlots instance)
		{
			// The message is built in a temporary array first, because its byte count must be
			// written before it.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
