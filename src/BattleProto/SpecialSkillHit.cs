using System.Collections.Generic;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;
namespace BattleProto
{
	/// <summary>
	/// Special-skill gauge message: hits added by one team (Battle.TeamEnum as int), and on stop
	/// the final gauge percent.
	/// </summary>
	[global::System.Serializable]
	public class SpecialSkillHit
	{
		public SpecialSkillHit()
		{
		}

		public int Team { get; set; }

		public int Num { get; set; }

		public double Percent { get; set; }

		public static SpecialSkillHit Deserialize(Stream stream)
		{
			var instance = new SpecialSkillHit();
			Deserialize(stream, instance);
			return instance;
		}

		public static SpecialSkillHit DeserializeLengthDelimited(Stream stream)
		{
			var instance = new SpecialSkillHit();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SpecialSkillHit DeserializeLength(Stream stream, int length)
		{
			var instance = new SpecialSkillHit();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static SpecialSkillHit Deserialize(byte[] buffer)
		{
			var instance = new SpecialSkillHit();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static SpecialSkillHit Deserialize(byte[] buffer, SpecialSkillHit instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads to the end of the stream; nested use goes through the length-prefixed form.
		/// </summary>
		public static SpecialSkillHit Deserialize(Stream stream, SpecialSkillHit instance)
		{
			return ReadFields(stream, -1, instance);
		}

		public static SpecialSkillHit DeserializeLengthDelimited(Stream stream, SpecialSkillHit instance)
		{
			long length = ProtocolParser.ReadUInt32(stream);
			return ReadFields(stream, stream.Position + length, instance);
		}

		public static SpecialSkillHit DeserializeLength(Stream stream, int length, SpecialSkillHit instance)
		{
			return ReadFields(stream, stream.Position + length, instance);
		}

		/// <summary>
		/// Reads fields until the limit (or the end of the stream when the limit is -1). Repeated
		/// fields are appended to their list, which is created when missing; unknown fields are
		/// skipped so newer senders can add fields.
		/// </summary>
		static SpecialSkillHit ReadFields(Stream stream, long limit, SpecialSkillHit instance)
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
						instance.Team = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 2:
						instance.Num = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 3:
						instance.Percent = new BinaryReader(stream).ReadDouble();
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
		public static void Serialize(Stream stream, SpecialSkillHit instance)
		{
			var msField = ProtocolParser.Stack.Pop();
			ProtocolParser.WriteUInt32(stream, 8);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Team);
			ProtocolParser.WriteUInt32(stream, 16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Num);
			ProtocolParser.WriteUInt32(stream, 25);
			stream.Write(System.BitConverter.GetBytes(instance.Percent), 0, 8);
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(SpecialSkillHit instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, SpecialSkillHit instance)
		{
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
}
