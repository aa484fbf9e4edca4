/*
 * Frames rental socket traffic as a protocol buffers message with three fields: a varint message
 * code (field 1), an opaque byte payload (field 2) and a varint version (field 3). Writing emits
 * the fields in that order with one-byte tags. Reading accepts them in any order, lets a later
 * copy of a field overwrite an earlier one, and skips unknown fields. The payload stays raw bytes,
 * and this class never interprets it; Type is what tells the caller how to decode it. The reader
 * variants differ only in where they stop: at the end of the stream, at a varint length prefix, or
 * at a caller-given length.
 */
namespace Rentalprotobuf
{
	/// <summary>
	/// Envelope of every frame of the rental socket: a type code, the message bytes and a version.
	/// </summary>
	[global::System.Serializable]
	public class RentalPackage
	{
		/// <summary>
		/// These numeric values are what travels on the wire, so renumbering a member changes the
		/// meaning of frames already in use. Every value fits in a one-byte varint.
		/// </summary>
		public enum MessageCode
		{
			ERROR = 0,
			PING = 1,
			PONG = 2,
			CREATE_SESSION = 3,
			SESSION_INFO = 4,
			SEARCH_RENTAL = 5,
			SEARCH_RESULT = 6,
			JOIN_SESSION = 7,
			ACCEPT_JOIN = 8,
			ACCEPT_RENTAL = 9,
			FINISH_SESSION = 10,
			QUIT_SESSION = 11,
			CLOSED_SESSION = 12,
			SESSION_TIME_OUT = 13
		}

		public RentalPackage() {}

		/// <summary>
		/// Read without a range check, so a code outside 0 to 13 is stored as a bare enum value
		/// rather than rejected.
		/// </summary>
		public RentalPackage.MessageCode Type { get; set; }

		public byte[] Msg { get; set; }

		public int Version { get; set; }

		public static RentalPackage Deserialize(global::System.IO.Stream stream)
		{
			RentalPackage instance = new RentalPackage();
			Deserialize(stream, instance);
			return instance;
		}

		public static RentalPackage DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			RentalPackage instance = new RentalPackage();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static RentalPackage DeserializeLength(global::System.IO.Stream stream, int length)
		{
			RentalPackage instance = new RentalPackage();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static RentalPackage Deserialize(byte[] buffer)
		{
			RentalPackage instance = new RentalPackage();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RentalPackage Deserialize(byte[] buffer, RentalPackage instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RentalPackage Deserialize(global::System.IO.Stream stream, RentalPackage instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					// A tag byte is (field number << 3) | wire type: 8 is field 1 varint, 18 is
					// field 2 length-delimited, and 24 is field 3 varint. Matching a single byte
					// like this only works for field numbers below 16.
					case 8:
						instance.Type = (RentalPackage.MessageCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						// Replaces any earlier payload. ReadBytes consumes the length prefix and
						// then that many bytes.
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						// The 64-bit varint is cast down to int, which keeps the low 32 bits. A
						// version written as a negative int therefore round-trips: -1 is sent as a
						// ten-byte varint and read back as -1.
						instance.Version = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static RentalPackage DeserializeLengthDelimited(global::System.IO.Stream stream, RentalPackage instance)
		{
			// The limit is the absolute stream position where this package's body ends; it is
			// computed after the prefix has been consumed.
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
					case 8:
						instance.Type = (RentalPackage.MessageCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						instance.Version = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static RentalPackage DeserializeLength(global::System.IO.Stream stream, int length, RentalPackage instance)
		{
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
					case 8:
						instance.Type = (RentalPackage.MessageCode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Msg = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 24:
						instance.Version = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(global::System.IO.Stream stream, RentalPackage instance)
		{
			// The pooled scratch stream is taken and returned unused, because these flat fields
			// need no nested length measured. The pool is left as it was.
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// Type and Version are written even when zero, unlike Msg. For example, Type PING, a
			// 3-byte Msg and Version 1 give 08 01, then 12 03 and the three bytes, then 18 01:
			// nine bytes in all.
			stream.WriteByte(8);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Type);
			// A null payload leaves field 2 out entirely, so a reader keeps Msg null. An empty
			// array is still written, as tag 18 with length 0.
			if (instance.Msg != null)
			{
				stream.WriteByte(18);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.Msg);
			}
			stream.WriteByte(24);
			// Casting an int to ulong sign-extends it, so a negative version takes ten varint
			// bytes on the wire.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Version);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(RentalPackage instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, RentalPackage instance)
		{
			// The whole body is built in a separate buffer first, because its byte count has to be
			// written before it.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
