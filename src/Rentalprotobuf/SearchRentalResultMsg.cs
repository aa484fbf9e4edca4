/*
 * Encodes a list of RentalSession records as repeated field 1, each element a length-prefixed
 * nested message. Writing reuses one pooled scratch stream, cleared for every element, to measure
 * each session before copying its size and bytes out. Reading makes sure the list exists, then
 * appends one session per tag 10 in the order they appear, so order on the wire becomes order in
 * the list. Unknown fields are skipped. Reading stops at the end of the stream, at the end given
 * by a varint length prefix, or at a caller-given length.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// Open sessions found by a search.
	/// </summary>
	[global::System.Serializable]
	public class SearchRentalResultMsg
	{
		public SearchRentalResultMsg() {}

		/// <summary>
		/// Null until a reader or caller sets it. The readers create an empty list, so a message
		/// with no sessions yields an empty list rather than null.
		/// </summary>
		public global::System.Collections.Generic.List<RentalSession> Sessions { get; set; }

		public static SearchRentalResultMsg Deserialize(global::System.IO.Stream stream)
		{
			SearchRentalResultMsg instance = new SearchRentalResultMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static SearchRentalResultMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			SearchRentalResultMsg instance = new SearchRentalResultMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SearchRentalResultMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			SearchRentalResultMsg instance = new SearchRentalResultMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static SearchRentalResultMsg Deserialize(byte[] buffer)
		{
			SearchRentalResultMsg instance = new SearchRentalResultMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// If the instance's list already holds sessions, the decoded ones are appended after them
		/// rather than replacing them.
		/// </summary>
		public static SearchRentalResultMsg Deserialize(byte[] buffer, SearchRentalResultMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static SearchRentalResultMsg Deserialize(global::System.IO.Stream stream, SearchRentalResultMsg instance)
		{
			// Created before the loop, so an input of zero bytes still leaves an empty list.
			if (instance.Sessions == null)
				instance.Sessions = new global::System.Collections.Generic.List<RentalSession>();
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						// Each tag 10 adds one element. RentalSession's length-delimited reader
						// stops exactly at the end of that element, so consecutive sessions follow
						// one another with no separator.
						instance.Sessions.Add(RentalSession.DeserializeLengthDelimited(stream));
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

		public static SearchRentalResultMsg DeserializeLengthDelimited(global::System.IO.Stream stream, SearchRentalResultMsg instance)
		{
			if (instance.Sessions == null)
				instance.Sessions = new global::System.Collections.Generic.List<RentalSession>();
			// For example, a prefix of 0 gives a limit equal to the position just after the
			// prefix, so the loop returns with an empty list.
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
						instance.Sessions.Add(RentalSession.DeserializeLengthDelimited(stream));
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

		public static SearchRentalResultMsg DeserializeLength(global::System.IO.Stream stream, int length, SearchRentalResultMsg instance)
		{
			if (instance.Sessions == null)
				instance.Sessions = new global::System.Collections.Generic.List<RentalSession>();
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
						instance.Sessions.Add(RentalSession.DeserializeLengthDelimited(stream));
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

		public static void Serialize(global::System.IO.Stream stream, SearchRentalResultMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null list writes nothing, which a reader decodes as an empty list, not null.
			if (instance.Sessions != null)
			{
				foreach (var element in instance.Sessions)
				{
					stream.WriteByte(10);
					// Cleared for every element so each length counts only the current session.
					// Without this, the second session's prefix would include the first session's
					// bytes.
					ms.SetLength(0);
					// While this scratch is popped, RentalSession.Serialize cannot receive it from
					// the pool, so its own nested writes do not disturb these bytes.
					RentalSession.Serialize(ms, element);
					// For example, a session whose body is 30 bytes is written as 0A, then the
					// one-byte varint 30, then the 30 bytes.
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)ms.Length);
					// Only the first ms.Length bytes of the internal array are copied, because the
					// array may be larger than the data.
					stream.Write(ms.GetBuffer(), 0, (int)ms.Length);
				}
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(SearchRentalResultMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, SearchRentalResultMsg instance)
		{
			// The whole list is encoded first, so that the total byte count can be written as the
			// prefix ahead of it.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
