/*
 * Encodes and decodes one RPC envelope as a protocol buffer message. NetworkView is field 1 (key
 * 10), RpcIdx field 2 (key 16), Mode field 3 (key 24), MsgBytes field 4 (key 34) and Segment field
 * 5 (key 40). Every key fits in one byte, so the readers match raw key bytes and Serialize writes
 * them with WriteByte. The overloads that return a new instance build one and delegate to the
 * filling overloads. The three read loops differ only in how they stop.
 */
namespace BattleProto
{
	/// <summary>
	/// One battle RPC: the network view it targets, the RPC index, who receives it, its body and
	/// the battle segment (turn) it belongs to.
	/// </summary>
	[global::System.Serializable]
	public class RpcMsg
	{
		public RpcMsg() {}

		public string NetworkView { get; set; }

		public int RpcIdx { get; set; }

		public RpcMode Mode { get; set; }

		public byte[] MsgBytes { get; set; }

		public int Segment { get; set; }

		public static RpcMsg Deserialize(global::System.IO.Stream stream)
		{
			RpcMsg instance = new RpcMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static RpcMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			RpcMsg instance = new RpcMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static RpcMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			RpcMsg instance = new RpcMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static RpcMsg Deserialize(byte[] buffer)
		{
			RpcMsg instance = new RpcMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static RpcMsg Deserialize(byte[] buffer, RpcMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reading runs to end of stream. A field missing from the input keeps the instance's
		/// current value, so filling a reused instance can mix old and new data.
		/// </summary>
		public static RpcMsg Deserialize(global::System.IO.Stream stream, RpcMsg instance)
		{
			while (true)
			{
				int t = stream.ReadByte();
				switch (t)
				{
					case -1:
						return instance;
					case 10:
						instance.NetworkView = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.RpcIdx = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						// The varint is cast straight to RpcMode, so a number with no named member
						// is kept as is rather than rejected.
						instance.Mode = (RpcMode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						// The body is read as a length-prefixed block of bytes and stored without
						// being decoded.
						instance.MsgBytes = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 40:
						instance.Segment = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Keys other than the five known bytes, multi-byte keys included, are
						// parsed fully. Field 0 is rejected, and any other field's value is
						// skipped.
						var key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)t, stream);
						if (key.Field == 0)
							throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
		}

		public static RpcMsg DeserializeLengthDelimited(global::System.IO.Stream stream, RpcMsg instance)
		{
			// The limit is the prefix plus the Position reached after reading the prefix. Ending
			// exactly on it returns, overshooting throws, and end of stream before it throws
			// EndOfStreamException.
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
						instance.NetworkView = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.RpcIdx = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.Mode = (RpcMode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.MsgBytes = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 40:
						instance.Segment = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static RpcMsg DeserializeLength(global::System.IO.Stream stream, int length, RpcMsg instance)
		{
			// The stopping rules are the same as the prefixed form, but the caller supplies the
			// length after reading any prefix itself.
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
						instance.NetworkView = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.RpcIdx = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.Mode = (RpcMode)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.MsgBytes = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBytes(stream);
						continue;
					case 40:
						instance.Segment = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(global::System.IO.Stream stream, RpcMsg instance)
		{
			var ms = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			// A null NetworkView or MsgBytes is left out, while the three integers are always
			// written. An RpcMsg with nothing set therefore serializes to six bytes: 16, 0, 24, 0,
			// 40, 0.
			if (instance.NetworkView != null)
			{
				stream.WriteByte(10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.NetworkView));
			}
			stream.WriteByte(16);
			// Casting to ulong sign-extends a negative index into a ten-byte varint, and the
			// reader's cast to int restores it.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RpcIdx);
			stream.WriteByte(24);
			// Mode goes out as its underlying number, not its name.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Mode);
			if (instance.MsgBytes != null)
			{
				stream.WriteByte(34);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, instance.MsgBytes);
			}
			stream.WriteByte(40);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Segment);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(ms);
		}

		public static byte[] SerializeToBytes(RpcMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, RpcMsg instance)
		{
			// The length prefix needs the finished body, so the body is serialized to an array
			// first and written after its varint length.
			byte[] buffer = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
