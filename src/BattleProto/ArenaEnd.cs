using System.Collections.Generic;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;
namespace BattleProto
{
	/// <summary>
	/// How an arena battle ended, sent to every member: the winning, giving-up or disconnected
	/// team (Battle.TeamEnum as int, 0 for none), draw, stuck and time-over flags and the turns played.
	/// </summary>
	[global::System.Serializable]
	public class ArenaEnd
	{
		public ArenaEnd()
		{
		}

		public int TeamWin { get; set; }

		public int TeamGiveUp { get; set; }

		public int TeamDisconnect { get; set; }

		public bool IsDraw { get; set; }

		public bool IsStuck { get; set; }

		public bool IsTimeOver { get; set; }

		public int TotalTurn { get; set; }

		public static ArenaEnd Deserialize(Stream stream)
		{
			var instance = new ArenaEnd();
			Deserialize(stream, instance);
			return instance;
		}

		public static ArenaEnd DeserializeLengthDelimited(Stream stream)
		{
			var instance = new ArenaEnd();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static ArenaEnd DeserializeLength(Stream stream, int length)
		{
			var instance = new ArenaEnd();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static ArenaEnd Deserialize(byte[] buffer)
		{
			var instance = new ArenaEnd();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static ArenaEnd Deserialize(byte[] buffer, ArenaEnd instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads to the end of the stream; nested use goes through the length-prefixed form.
		/// </summary>
		public static ArenaEnd Deserialize(Stream stream, ArenaEnd instance)
		{
			return ReadFields(stream, -1, instance);
		}

		public static ArenaEnd DeserializeLengthDelimited(Stream stream, ArenaEnd instance)
		{
			long length = ProtocolParser.ReadUInt32(stream);
			return ReadFields(stream, stream.Position + length, instance);
		}

		public static ArenaEnd DeserializeLength(Stream stream, int length, ArenaEnd instance)
		{
			return ReadFields(stream, stream.Position + length, instance);
		}

		/// <summary>
		/// Reads fields until the limit (or the end of the stream when the limit is -1). Repeated
		/// fields are appended to their list, which is created when missing; unknown fields are
		/// skipped so newer senders can add fields.
		/// </summary>
		static ArenaEnd ReadFields(Stream stream, long limit, ArenaEnd instance)
		{
			while (true)
			{
				if (limit >= 0 && stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
				{
					if (limit < 0)
						break;
					throw new EndOfStreamException();
				}
				Key k = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (k.Field)
				{
					case 0:
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					case 1:
						instance.TeamWin = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 2:
						instance.TeamGiveUp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 3:
						instance.TeamDisconnect = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 4:
						instance.IsDraw = ProtocolParser.ReadBool(stream);
						continue;
					case 5:
						instance.IsStuck = ProtocolParser.ReadBool(stream);
						continue;
					case 6:
						instance.IsTimeOver = ProtocolParser.ReadBool(stream);
						continue;
					case 7:
						instance.TotalTurn = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						ProtocolParser.SkipKey(stream, k);
						continue;
				}
			}
			return instance;
		}

		/// <summary>
		/// Null strings, messages and lists are left out; numbers and flags are always written.
		/// </summary>
		public static void Serialize(Stream stream, ArenaEnd instance)
		{
			var msField = ProtocolParser.Stack.Pop();
			ProtocolParser.WriteUInt32(stream, 8);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TeamWin);
			ProtocolParser.WriteUInt32(stream, 16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TeamGiveUp);
			ProtocolParser.WriteUInt32(stream, 24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TeamDisconnect);
			ProtocolParser.WriteUInt32(stream, 32);
			ProtocolParser.WriteBool(stream, instance.IsDraw);
			ProtocolParser.WriteUInt32(stream, 40);
			ProtocolParser.WriteBool(stream, instance.IsStuck);
			ProtocolParser.WriteUInt32(stream, 48);
			ProtocolParser.WriteBool(stream, instance.IsTimeOver);
			ProtocolParser.WriteUInt32(stream, 56);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalTurn);
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(ArenaEnd instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, ArenaEnd instance)
		{
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
}
