/*
 * Reads and writes SkillResult in the protocol buffer wire format, using the same scheme as the
 * Result serializer. Thin overloads feed three parsing loops that stop at end of stream, at a
 * length prefix read first, or at a length the caller gives. Only fields 1 to 4 are matched: keys
 * 10, 18 and 34 are fields 1, 2 and 4 as length-delimited, and 24 is field 3 as a varint. Because
 * there is no list field, nothing needs setting up before parsing.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using SilentOrbit.ProtocolBuffers;


namespace BattleProto {
	public partial class SkillResult {
		public static SkillResult Deserialize(Stream stream)
		{
			var instance = new SkillResult();
			Deserialize(stream, instance);
			return instance;
		}

		public static SkillResult DeserializeLengthDelimited(Stream stream)
		{
			var instance = new SkillResult();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SkillResult DeserializeLength(Stream stream, int length)
		{
			var instance = new SkillResult();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static SkillResult Deserialize(byte[] buffer)
		{
			var instance = new SkillResult();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static SkillResult Deserialize(byte[] buffer, SkillResult instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads until end of stream, so any trailing bytes would be parsed as more fields.
		/// </summary>
		public static SkillResult Deserialize(Stream stream, SkillResult instance)
		{
			while (true)
			{
				int key = stream.ReadByte();
				switch (key)
				{
					case -1:
						return instance;
					default:
					{
						Key keyStruct = ProtocolParser.ReadKey((byte)key, stream);
						uint field = keyStruct.Field;
						if (field == 0)
							throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						ProtocolParser.SkipKey(stream, keyStruct);
						break;
					}
					case 10: {
						// A repeated field 1 merges into the existing Attacker instead of
						// replacing it.
						if (instance.Attacker == null)
							instance.Attacker = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Attacker);
						continue;
					}
					case 18: {
						// Skill here is a string, which Serialize writes as UTF-8, unlike the
						// nested Skill message in Result.
						instance.Skill = ProtocolParser.ReadString(stream);
						continue;
					}
					case 24: {
						instance.IsOver = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 34: {
						instance.AttackerCode = ProtocolParser.ReadString(stream);
						continue;
					}
				}
				
			}
		}
	
		/// <summary>
		/// The body length comes from a varint prefix added to Position. Stopping exactly at the
		/// limit returns the instance, and passing the limit throws.
		/// </summary>
		public static SkillResult DeserializeLengthDelimited(Stream stream, SkillResult instance)
		{
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						return instance;
					else
						throw new ProtocolBufferException("Read past max limit");
				}
				int key = stream.ReadByte();
				switch (key)
				{
					// End of stream before the limit means the prefix promised more bytes than
					// were present.
					case -1:
						throw new EndOfStreamException();
					default:
					{
						Key keyStruct = ProtocolParser.ReadKey((byte)key, stream);
						uint field = keyStruct.Field;
						if (field == 0)
							throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						ProtocolParser.SkipKey(stream, keyStruct);
						break;
					}
					case 10: {
						if (instance.Attacker == null)
							instance.Attacker = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Attacker);
						continue;
					}
					case 18: {
						instance.Skill = ProtocolParser.ReadString(stream);
						continue;
					}
					case 24: {
						instance.IsOver = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 34: {
						instance.AttackerCode = ProtocolParser.ReadString(stream);
						continue;
					}
				}
				
			}
		}
		
		/// <summary>
		/// The caller gives the body length; for example, length 9 at Position 100 stops parsing at
		/// 109.
		/// </summary>
		public static SkillResult DeserializeLength(Stream stream, int length, SkillResult instance)
		{
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						return instance;
					else
						throw new ProtocolBufferException("Read past max limit");
				}
				int key = stream.ReadByte();
				switch (key)
				{
					case -1:
						throw new EndOfStreamException();
					default:
					{
						Key keyStruct = ProtocolParser.ReadKey((byte)key, stream);
						uint field = keyStruct.Field;
						if (field == 0)
							throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						ProtocolParser.SkipKey(stream, keyStruct);
						break;
					}
					case 10: {
						if (instance.Attacker == null)
							instance.Attacker = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Attacker);
						continue;
					}
					case 18: {
						instance.Skill = ProtocolParser.ReadString(stream);
						continue;
					}
					case 24: {
						instance.IsOver = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 34: {
						instance.AttackerCode = ProtocolParser.ReadString(stream);
						continue;
					}
				}
				
			}
		}
	
		/// <summary>
		/// The scratch stream is used only for the Attacker body and is pushed back at the end.
		/// Strings are left out when null, but IsOver is always written.
		/// </summary>
		public static void Serialize(Stream stream, SkillResult instance)
		{
			var pe = ProtocolParser.Stack.Pop();
			if (instance.Attacker != null)
			{
				
				stream.WriteByte(0x0A);
				// The buffer is cleared so its Length measures only the Attacker bytes for the
				// prefix.
				pe.SetLength(0);
				BattleProto.Character.Serialize(pe, instance.Attacker);
				var length = (uint)pe.Length;
				ProtocolParser.WriteUInt32(stream, length);
				// Only length bytes are copied, because GetBuffer's array can be longer than the
				// data.
				stream.Write(pe.GetBuffer(), 0, (int)length);
			}
			if (instance.Skill != null)
			{
				stream.WriteByte(0x12);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Skill));
			}
			
			stream.WriteByte(0x18);
			ProtocolParser.WriteBool(stream, instance.IsOver);
			if (instance.AttackerCode != null)
			{
				
				stream.WriteByte(0x22);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.AttackerCode));
			}
			
			ProtocolParser.Stack.Push(pe);
		}
	
		public static byte[] SerializeToBytes(SkillResult instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// The body is built in its own array so its length can be written before it.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, SkillResult instance)
		{
			var data = SerializeToBytes(instance);
			var length = (uint)data.Length;
			ProtocolParser.WriteUInt32(stream, length);
			stream.Write(data, 0, data.Length);
		}
	}
}
