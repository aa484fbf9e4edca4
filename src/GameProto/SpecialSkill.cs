/*
 * Carries a code, two strings, two ints and up to two nested Monster messages, and converts them
 * to and from protocol buffer bytes. Reading either runs until the stream ends or stops at a byte
 * limit that the stream must meet exactly, and nested Monster values are read through Monster's
 * own length-prefixed reader. Serialize borrows a scratch MemoryStream from ProtocolParser.Stack
 * to size each nested Monster before copying it out, and hands it back when done.
 */
using SilentOrbit.ProtocolBuffers;

namespace GameProto
{
	[global::System.Serializable]
	public class SpecialSkill
	{
		/// <summary>
		/// Written as a varint on field 1 even when it is NONE.
		/// </summary>
		public enum Code
		{
			NONE = 0,
			ACTIVE = 1,
			PUSH = 2,
			STOP = 3
		}

		public GameProto.SpecialSkill.Code code {
			get;
			set;
		}

		public string GaugeComple {
			get;
			set;
		}
		public int Hit {
			get;
			set;
		}

		public string UserId {
			get;
			set;
		}

		public int DeltaHit {
			get;
			set;
		}

		public GameProto.Monster Monster {
			get;
			set;
		}

		public GameProto.Monster Enemy {
			get;
			set;
		}
		public static SpecialSkill Deserialize(System.IO.Stream stream)
		{
			var instance = new SpecialSkill();
			Deserialize(stream, instance);
			return instance;
		}

		public static SpecialSkill DeserializeLengthDelimited(System.IO.Stream stream)
		{
			SpecialSkill instance = new SpecialSkill();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SpecialSkill DeserializeLength(System.IO.Stream stream, int length)
		{
			SpecialSkill instance = new SpecialSkill();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static SpecialSkill Deserialize(byte[] buffer)
		{
			var instance = new SpecialSkill();
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static SpecialSkill Deserialize(byte[] buffer, SpecialSkill instance)
		{
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges into the given instance: present fields overwrite, absent ones keep their values,
		/// and a nested Monster that is already set is filled in place rather than replaced.
		/// </summary>
		public static SpecialSkill Deserialize(System.IO.Stream stream, SpecialSkill instance)
		{
			while (true)
			{
				int b = stream.ReadByte();
				if (b == -1)
					break;
				// Key bytes are the field number times eight plus the wire type: 24 is field 3
				// varint, 34 is field 4 length-delimited, and 50 and 58 are fields 6 and 7
				// length-delimited.
				switch (b)
				{
				case 8:
					instance.code = (GameProto.SpecialSkill.Code)ProtocolParser.ReadUInt64(stream);
					continue;
				case 18:
					instance.GaugeComple = ProtocolParser.ReadString(stream);
					continue;
				case 24:
						instance.Hit = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				case 34:
					instance.UserId = ProtocolParser.ReadString(stream);
					continue;
				case 40:
						instance.DeltaHit = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				// Field 6 holds a Monster with its own length prefix, and reading it moves the
				// stream past the nested bytes.
				case 50:
					if (instance.Monster == null)
						instance.Monster = GameProto.Monster.DeserializeLengthDelimited(stream);
					else
						GameProto.Monster.DeserializeLengthDelimited(stream, instance.Monster);
					continue;
				case 58:
					if (instance.Enemy == null)
						instance.Enemy = GameProto.Monster.DeserializeLengthDelimited(stream);
					else
						GameProto.Monster.DeserializeLengthDelimited(stream, instance.Enemy);
					continue;
				default:
					var key = ProtocolParser.ReadKey((byte)b, stream);
					if (key.Field == 0)
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					break;
				}
			}

			return instance;
		}

		public static SpecialSkill DeserializeLengthDelimited(System.IO.Stream stream, SpecialSkill instance)
		{
			long length = (long)ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static SpecialSkill DeserializeLength(System.IO.Stream stream, int length, SpecialSkill instance)
		{
			// The limit is an absolute position, so the stream must support Position; with length
			// 20 at position 5, parsing ends at 25.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int b = stream.ReadByte();
				if (b == -1)
					throw new System.IO.EndOfStreamException();
				switch (b)
				{
				case 8:
					instance.code = (GameProto.SpecialSkill.Code)ProtocolParser.ReadUInt64(stream);
					continue;
				case 18:
					instance.GaugeComple = ProtocolParser.ReadString(stream);
					continue;
				case 24:
						instance.Hit = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				case 34:
					instance.UserId = ProtocolParser.ReadString(stream);
					continue;
				case 40:
						instance.DeltaHit = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				case 50:
					if (instance.Monster == null)
						instance.Monster = GameProto.Monster.DeserializeLengthDelimited(stream);
					else
						GameProto.Monster.DeserializeLengthDelimited(stream, instance.Monster);
					continue;
				case 58:
					if (instance.Enemy == null)
						instance.Enemy = GameProto.Monster.DeserializeLengthDelimited(stream);
					else
						GameProto.Monster.DeserializeLengthDelimited(stream, instance.Enemy);
					continue;
				default:
					var key = ProtocolParser.ReadKey((byte)b, stream);
					if (key.Field == 0)
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					break;
				}
			}

			// Overshooting the limit means a field ran past this message's bytes.
			if (stream.Position != limit)
				throw new ProtocolBufferException("Read past max limit");
			return instance;
		}

		public static void Serialize(System.IO.Stream stream, SpecialSkill instance)
		{
			// The popped MemoryStream is shared scratch space, and it must be pushed back before
			// returning so that later Serialize calls can reuse it.
			var msField = ProtocolParser.Stack.Pop();
			stream.WriteByte(8);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.code);
			if (instance.GaugeComple != null)
			{
				stream.WriteByte(18);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.GaugeComple));
			}
			stream.WriteByte(24);
			// A negative Hit becomes a ten-byte sign-extended varint, and the (int) cast on
			// reading restores it.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Hit);
			if (instance.UserId != null)
			{
				stream.WriteByte(34);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			stream.WriteByte(40);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.DeltaHit);
			if(instance.Monster != null)
			{
				stream.WriteByte(50);
				// Clearing the scratch stream first keeps bytes from an earlier use out of this
				// field.
				msField.SetLength(0);
				GameProto.Monster.Serialize(msField, instance.Monster);
				uint monsterLength = (uint)msField.Length;
				ProtocolParser.WriteUInt32(stream, monsterLength);
				// GetBuffer exposes the whole backing array, which can be longer than the data, so
				// only monsterLength bytes are copied.
				stream.Write(msField.GetBuffer(), 0, (int)monsterLength);
			}
			if(instance.Enemy != null)
			{
				stream.WriteByte(58);
				// Reset again so that the Enemy bytes are not appended after the Monster bytes.
				msField.SetLength(0);
				GameProto.Monster.Serialize(msField, instance.Enemy);
				uint enemyLength = (uint)msField.Length;
				ProtocolParser.WriteUInt32(stream, enemyLength);
				stream.Write(msField.GetBuffer(), 0, (int)enemyLength);
			}
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(GameProto.SpecialSkill instance)
		{
			using (var ms = new System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(System.IO.Stream stream, GameProto.SpecialSkill instance)
		{
			// The full message is built in memory so that its length can be written ahead of it.
			byte[] buffer = GameProto.SpecialSkill.SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}

	}
	
}
