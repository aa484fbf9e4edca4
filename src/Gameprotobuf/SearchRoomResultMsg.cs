/*
 * Converts a list of found rooms to and from the protocol buffer wire format, with the list stored
 * as field 1 and each room as a nested, length-prefixed ShownRoom. The public Deserialize
 * overloads all lead into three readers: one stops at end of stream, one first reads a varint
 * length prefix, and one takes the length from the caller. Serialize writes each room through a
 * pooled MemoryStream so that its size is known before its bytes go out.
 */
namespace Gameprotobuf
{
	/// <summary>
	/// Rooms found by a room search.
	/// </summary>
	[global::System.Serializable]
	public class SearchRoomResultMsg
	{
		public SearchRoomResultMsg() {}

		/// <summary>
		/// Null on a new instance. Every reader replaces null with an empty list, and Serialize
		/// writes nothing for null or for empty, so after a round trip the two cannot be told
		/// apart.
		/// </summary>
		public global::System.Collections.Generic.List<ShownRoom> Rooms { get; set; }

		/// <summary>
		/// Reads until the stream ends, so the stream must hold this message alone; any bytes after
		/// it would be parsed as more fields.
		/// </summary>
		public static SearchRoomResultMsg Deserialize(global::System.IO.Stream stream)
		{
			SearchRoomResultMsg instance = new SearchRoomResultMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static SearchRoomResultMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			SearchRoomResultMsg instance = new SearchRoomResultMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SearchRoomResultMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			SearchRoomResultMsg instance = new SearchRoomResultMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static SearchRoomResultMsg Deserialize(byte[] buffer)
		{
			SearchRoomResultMsg instance = new SearchRoomResultMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges into the given instance: rooms already in its list stay, and decoded rooms are
		/// appended after them.
		/// </summary>
		public static SearchRoomResultMsg Deserialize(byte[] buffer, SearchRoomResultMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static SearchRoomResultMsg Deserialize(global::System.IO.Stream stream, SearchRoomResultMsg instance)
		{
			if (instance.Rooms == null)
				instance.Rooms = new global::System.Collections.Generic.List<ShownRoom>();
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// Tag 10 is field 1 with wire type 2 (length-delimited). Every occurrence adds
					// one ShownRoom, so rooms come back in the order they were written.
					case 10:
						instance.Rooms.Add(ShownRoom.DeserializeLengthDelimited(stream));
						continue;
					// Any other tag is read as a full varint key and its value is skipped, so
					// fields this class does not know are passed over; a field number of 0 never
					// occurs in valid data and stops the read.
					default:
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static SearchRoomResultMsg DeserializeLengthDelimited(global::System.IO.Stream stream, SearchRoomResultMsg instance)
		{
			if (instance.Rooms == null)
				instance.Rooms = new global::System.Collections.Generic.List<ShownRoom>();
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			// The limit is an absolute position. A prefix of 5 read at position 0 leaves the
			// stream at 1, so the message ends at position 6.
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Landing exactly on the limit is a normal end; landing past it means a nested
					// room ran over this message's boundary.
					if (stream.Position == limit)
						return instance;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int t = stream.ReadByte();
				switch (t)
				{
					// Unlike in the unbounded reader, running out of bytes before the limit is an
					// error here.
					case -1:
						throw new global::System.IO.EndOfStreamException();
					case 10:
						instance.Rooms.Add(ShownRoom.DeserializeLengthDelimited(stream));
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

		public static SearchRoomResultMsg DeserializeLength(global::System.IO.Stream stream, int length, SearchRoomResultMsg instance)
		{
			if (instance.Rooms == null)
				instance.Rooms = new global::System.Collections.Generic.List<ShownRoom>();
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
						instance.Rooms.Add(ShownRoom.DeserializeLengthDelimited(stream));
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

		public static void Serialize(global::System.IO.Stream stream, SearchRoomResultMsg instance)
		{
			// One pooled buffer is borrowed for the whole call and cleared for each room, which
			// gives each room's byte count before its bytes are written.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.Rooms != null)
			{
				foreach (var element in instance.Rooms)
				{
					stream.WriteByte(10);
					ms.SetLength(0);
					ShownRoom.Serialize(ms, element);
					// The room's length goes first, then only ms.Length bytes, because GetBuffer
					// can return an array larger than the data.
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
					stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
				}
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(SearchRoomResultMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, SearchRoomResultMsg instance)
		{
			// The body is built first because its size must be written before it.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
