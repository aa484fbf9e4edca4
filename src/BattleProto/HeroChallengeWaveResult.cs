/*
 * Converts one wave's score breakdown, eight int fields numbered 1 to 8, to and from the protocol
 * buffer wire format. Every Deserialize overload ends in ReadFields with a byte limit: -1 reads to
 * the end of the stream, otherwise the limit is the stream position plus a given or prefixed
 * length. Serialize writes all eight values as varints in field order with no length prefix, and
 * SerializeLengthDelimited adds one by serializing to a byte array first.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;
namespace BattleProto
{
	/// <summary>
	/// Wire form of one Heroes Challenge wave score (Battle.HeroChallengeWaveResult).
	/// </summary>
	[global::System.Serializable]
	public class HeroChallengeWaveResult
	{
		public HeroChallengeWaveResult()
		{
		}

		public int WaveId { get; set; }

		public int BattleScore { get; set; }

		public int CoopFinishPoint { get; set; }

		public int FourthPlayerFinishBonus { get; set; }

		public int SpecialSkillFinishBonus { get; set; }

		public int CriticalFinishBonus { get; set; }

		public int OverKillBonus { get; set; }

		public int BattleItemBonus { get; set; }

		/// <summary>
		/// Reads until the stream ends, so the stream must hold only this message.
		/// </summary>
		public static HeroChallengeWaveResult Deserialize(Stream stream)
		{
			var instance = new HeroChallengeWaveResult();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Reads a varint byte count first, for a result stored inside a larger message or stream.
		/// </summary>
		public static HeroChallengeWaveResult DeserializeLengthDelimited(Stream stream)
		{
			var instance = new HeroChallengeWaveResult();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static HeroChallengeWaveResult DeserializeLength(Stream stream, int length)
		{
			var instance = new HeroChallengeWaveResult();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static HeroChallengeWaveResult Deserialize(byte[] buffer)
		{
			var instance = new HeroChallengeWaveResult();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fields present in the buffer overwrite the instance's values; absent ones keep what it
		/// already had.
		/// </summary>
		public static HeroChallengeWaveResult Deserialize(byte[] buffer, HeroChallengeWaveResult instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads to the end of the stream; nested use goes through the length-prefixed form.
		/// </summary>
		public static HeroChallengeWaveResult Deserialize(Stream stream, HeroChallengeWaveResult instance)
		{
			return ReadFields(stream, -1, instance);
		}

		public static HeroChallengeWaveResult DeserializeLengthDelimited(Stream stream, HeroChallengeWaveResult instance)
		{
			// The limit is counted from Position after the prefix: a prefix of 12 ending at
			// position 3 gives a limit of 15.
			long length = ProtocolParser.ReadUInt32(stream);
			return ReadFields(stream, stream.Position + length, instance);
		}

		public static HeroChallengeWaveResult DeserializeLength(Stream stream, int length, HeroChallengeWaveResult instance)
		{
			return ReadFields(stream, stream.Position + length, instance);
		}

		/// <summary>
		/// Reads fields until the limit (or the end of the stream when the limit is -1). Repeated
		/// fields are appended to their list, which is created when missing; unknown fields are
		/// skipped so newer senders can add fields.
		/// </summary>
		static HeroChallengeWaveResult ReadFields(Stream stream, long limit, HeroChallengeWaveResult instance)
		{
			while (true)
			{
				// Stopping exactly on the limit is a clean end; going past it means a value ran
				// beyond the message and the read fails.
				if (limit >= 0 && stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// End of stream ends an unlimited read normally but is an error inside a
				// length-limited one.
				if (keyByte == -1)
				{
					if (limit < 0)
						break;
					throw new EndOfStreamException();
				}
				Key k = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (k.Field)
				{
					// Field number 0 is never valid, so the stream is treated as misaligned.
					case 0:
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					case 1:
						// The varint is cast from ulong to int, which restores a negative value
						// that Serialize wrote as ten sign-extended bytes.
						instance.WaveId = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 2:
						instance.BattleScore = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 3:
						instance.CoopFinishPoint = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 4:
						instance.FourthPlayerFinishBonus = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 5:
						instance.SpecialSkillFinishBonus = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 6:
						instance.CriticalFinishBonus = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 7:
						instance.OverKillBonus = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 8:
						instance.BattleItemBonus = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Unknown fields are stepped over by wire type, so data with extra fields
						// still reads.
						ProtocolParser.SkipKey(stream, k);
						continue;
				}
			}
			return instance;
		}

		/// <summary>
		/// Null strings, messages and lists are left out; numbers and flags are always written.
		/// </summary>
		public static void Serialize(Stream stream, HeroChallengeWaveResult instance)
		{
			var msField = ProtocolParser.Stack.Pop();
			// Keys 8 through 64 are fields 1 to 8 times eight with wire type 0 (varint); every
			// field is written even when zero, so a zeroed result is sixteen bytes.
			ProtocolParser.WriteUInt32(stream, 8);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.WaveId);
			ProtocolParser.WriteUInt32(stream, 16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.BattleScore);
			ProtocolParser.WriteUInt32(stream, 24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.CoopFinishPoint);
			ProtocolParser.WriteUInt32(stream, 32);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.FourthPlayerFinishBonus);
			ProtocolParser.WriteUInt32(stream, 40);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.SpecialSkillFinishBonus);
			ProtocolParser.WriteUInt32(stream, 48);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.CriticalFinishBonus);
			ProtocolParser.WriteUInt32(stream, 56);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.OverKillBonus);
			ProtocolParser.WriteUInt32(stream, 64);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.BattleItemBonus);
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(HeroChallengeWaveResult instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				// ToArray copies the written bytes, so the array stays valid after the stream is
				// disposed.
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, HeroChallengeWaveResult instance)
		{
			// Serializing to an array first gives the byte count needed for the varint prefix
			// written before the body.
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
}
