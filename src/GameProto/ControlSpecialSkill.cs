/*
 * Carries a code, a flag, a float, an int and a string, and converts them to and from protocol
 * buffer bytes. Reading ends in one of two loops: Deserialize(Stream, instance) runs until the
 * stream ends, while DeserializeLength stops at a byte limit that the stream must land on exactly.
 * SerializeLengthDelimited puts a length prefix before Serialize's output so that
 * DeserializeLengthDelimited can bound the message.
 */
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace GameProto
{
	[global::System.Serializable]
	public class ControlSpecialSkill
	{
		public enum Code
		{
			NONE = 0,
			CHANGE_MODE = 1,
			CHANGE_ROTATION = 2,
			FORCE_TO = 3
		}

		public GameProto.ControlSpecialSkill.Code code {
			get;
			set;
		}

		public bool Mode {
			get;
			set;
		}

		public float Rotation {
			get;
			set;
		}

		public int ForceTo {
			get;
			set;
		}

		public string UserId {
			get;
			set;
		}
		public static ControlSpecialSkill Deserialize(System.IO.Stream stream)
		{
			var instance = new ControlSpecialSkill();
			Deserialize(stream, instance);
			return instance;
		}

		public static ControlSpecialSkill DeserializeLengthDelimited(System.IO.Stream stream)
		{
			ControlSpecialSkill instance = new ControlSpecialSkill();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static ControlSpecialSkill DeserializeLength(System.IO.Stream stream, int length)
		{
			ControlSpecialSkill instance = new ControlSpecialSkill();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static ControlSpecialSkill Deserialize(byte[] buffer)
		{
			var instance = new ControlSpecialSkill();
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static ControlSpecialSkill Deserialize(byte[] buffer, ControlSpecialSkill instance)
		{
			using (var ms = new System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance in place: only fields found in the stream are assigned, so
		/// earlier values survive when their field is absent.
		/// </summary>
		public static ControlSpecialSkill Deserialize(System.IO.Stream stream, ControlSpecialSkill instance)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			while (true)
			{
				int b = stream.ReadByte();
				if (b == -1)
					break;
				// Each case matches a whole key byte, which is the field number shifted left three
				// plus the wire type: 8 is field 1 varint, 29 is field 3 fixed 32-bit (3<<3|5),
				// and 42 is field 5 length-delimited.
				switch (b)
				{
				case 8:
					instance.code = (GameProto.ControlSpecialSkill.Code)ProtocolParser.ReadUInt64(stream);
					continue;
				case 16:
						instance.Mode = ProtocolParser.ReadBool(stream);
						continue;
				case 29:
						instance.Rotation = binaryReader.ReadSingle();
						continue;
				case 32:
						// A negative ForceTo is written as a sign-extended 64-bit varint, and
						// keeping the low 32 bits restores it: -1 goes out as 0xFFFFFFFFFFFFFFFF
						// and comes back as -1.
						instance.ForceTo = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				case 42:
					instance.UserId = ProtocolParser.ReadString(stream);
					continue;
				default:
					// Any other key, including a multi-byte key, is parsed in full and its value
					// skipped, while a field number of 0 is rejected.
					var key = ProtocolParser.ReadKey((byte)b, stream);
					if (key.Field == 0)
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					break;
				}
			}

			return instance;
		}

		public static ControlSpecialSkill DeserializeLengthDelimited(System.IO.Stream stream, ControlSpecialSkill instance)
		{
			long length = (long)ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static ControlSpecialSkill DeserializeLength(System.IO.Stream stream, int length, ControlSpecialSkill instance)
		{
			BinaryReader binaryReader = new BinaryReader(stream);
			// Needs a stream that reports Position; the limit is absolute, so with length 10 at
			// position 100 parsing stops at 110.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int b = stream.ReadByte();
				if (b == -1)
					throw new System.IO.EndOfStreamException();
				switch (b)
				{
				case 8:
					instance.code = (GameProto.ControlSpecialSkill.Code)ProtocolParser.ReadUInt64(stream);
					continue;
				case 16:
						instance.Mode = ProtocolParser.ReadBool(stream);
						continue;
				case 29:
						instance.Rotation = binaryReader.ReadSingle();
						continue;
				case 32:
						instance.ForceTo = (int)ProtocolParser.ReadUInt64(stream);
						continue;
				case 42:
					instance.UserId = ProtocolParser.ReadString(stream);
					continue;
				default:
					var key = ProtocolParser.ReadKey((byte)b, stream);
					if (key.Field == 0)
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					ProtocolParser.SkipKey(stream, key);
					break;
				}
			}

			// A value that crosses the limit leaves Position past it, and that is rejected here.
			if (stream.Position != limit)
				throw new ProtocolBufferException("Read past max limit");
			return instance;
		}

		public static void Serialize(System.IO.Stream stream, ControlSpecialSkill instance)
		{
			BinaryWriter binaryWriter = new BinaryWriter(stream);
			var msField = ProtocolParser.Stack.Pop();
			// code, Mode, Rotation and ForceTo are written even when zero or false; only a null
			// UserId is left out.
			stream.WriteByte(8);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.code);
			stream.WriteByte(16);
			ProtocolParser.WriteBool(stream, instance.Mode);
			stream.WriteByte(29);
			binaryWriter.Write(instance.Rotation);
			stream.WriteByte(32);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.ForceTo);
			if (instance.UserId != null)
			{
				stream.WriteByte(42);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(GameProto.ControlSpecialSkill instance)
		{
			using (var ms = new System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(System.IO.Stream stream, GameProto.ControlSpecialSkill instance)
		{
			byte[] buffer = GameProto.ControlSpecialSkill.SerializeToBytes(instance);
			// Serializing to an array first gives the byte count that must come before the
			// message.
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}

	}
	
}
