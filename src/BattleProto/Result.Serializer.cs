/*
 * Reads and writes Result in the protocol buffer wire format, as one half of the partial Result
 * class. The convenience overloads either create a fresh instance or wrap a byte array in a
 * MemoryStream, then forward to one of three parsing loops. The loops differ only in where they
 * stop: at end of stream, at a varint length prefix read first, or at a byte count the caller
 * gives. Each loop matches single-byte keys for fields 2 to 8 and skips any other field. Serialize
 * writes fields in field-number order and stages nested messages in a scratch stream borrowed from
 * ProtocolParser.Stack, so each nested message's length can be written before its bytes.
 */
using System.Collections.Generic;
using System.Text;
using System.IO;
using SilentOrbit.ProtocolBuffers;


namespace BattleProto {
	public partial class Result {
		/// <summary>
		/// Parses until end of stream, so any bytes after this message would be read as more of its
		/// fields.
		/// </summary>
		public static Result Deserialize(Stream stream)
		{
			var instance = new Result();
			Deserialize(stream, instance);
			return instance;
		}

		public static Result DeserializeLengthDelimited(Stream stream)
		{
			var instance = new Result();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static Result DeserializeLength(Stream stream, int length)
		{
			var instance = new Result();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static Result Deserialize(byte[] buffer)
		{
			var instance = new Result();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges into the given instance rather than a fresh one. Fields present in the buffer
		/// overwrite or append, and absent ones keep their values.
		/// </summary>
		public static Result Deserialize(byte[] buffer, Result instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Each key byte is (field &lt;&lt; 3) | wire type, so 18 is field 2 length-delimited, 24
		/// is field 3 varint and 66 is field 8 length-delimited. The list is created up front so
		/// case 66 can append without a null check, and an existing list is appended to rather than
		/// replaced.
		/// </summary>
		public static Result Deserialize(Stream stream, Result instance)
		{
			if(instance.ListPoisionEffect == null)
				instance.ListPoisionEffect = new List<BattleProto.EffectResult>();
			while (true)
			{
				int key = stream.ReadByte();
				switch (key)
				{
					// In this unprefixed form, end of stream is the normal end of the message.
					case -1:
						return instance;
					default:
					{
						// Keys not matched below, including multi-byte keys, are decoded fully so
						// their payload can be skipped by wire type.
						Key keyStruct = ProtocolParser.ReadKey((byte)key, stream);
						uint field = keyStruct.Field;
						if (field == 0)
							throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						// The break only leaves the switch, and the loop then reads the next key.
						ProtocolParser.SkipKey(stream, keyStruct);
						break;
					}
					case 18: {
						instance.Name = ProtocolParser.ReadString(stream);
						continue;
					}
					case 24: {
						// A negative value written by Serialize comes back unchanged: -1 is stored
						// as 0xFFFFFFFFFFFFFFFF, and the unchecked cast truncates that back to -1.
						instance.IdxStop = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					}
					case 32: {
						instance.IdxStopAt = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					}
					case 42: {
						// A repeated field 5 merges into the Skill already held instead of
						// replacing it.
						if (instance.Skill == null)
							instance.Skill = BattleProto.Skill.DeserializeLengthDelimited(stream);
						else
							BattleProto.Skill.DeserializeLengthDelimited(stream, instance.Skill);
						continue;
					}
					case 48: {
						instance.IsCoop = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 56: {
						instance.IsSkip = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 66: {
						// Each occurrence of field 8 adds one EffectResult, so entries accumulate
						// in stream order.
						instance.ListPoisionEffect.Add(BattleProto.EffectResult.DeserializeLengthDelimited(stream));
						continue;
					}
				}
				
			}
		}
	
		/// <summary>
		/// Needs a stream that reports Position, because it compares Position against an absolute
		/// end. For example, a prefix of 12 read when Position reaches 40 sets the limit at 52.
		/// </summary>
		public static Result DeserializeLengthDelimited(Stream stream, Result instance)
		{
			if(instance.ListPoisionEffect == null)
				instance.ListPoisionEffect = new List<BattleProto.EffectResult>();
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message, while overshooting means a
				// field's payload ran past the declared size.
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
					// Here end of stream is an error, because the prefix promised more bytes.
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
					case 18: {
						instance.Name = ProtocolParser.ReadString(stream);
						continue;
					}
					case 24: {
						instance.IdxStop = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					}
					case 32: {
						instance.IdxStopAt = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					}
					case 42: {
						if (instance.Skill == null)
							instance.Skill = BattleProto.Skill.DeserializeLengthDelimited(stream);
						else
							BattleProto.Skill.DeserializeLengthDelimited(stream, instance.Skill);
						continue;
					}
					case 48: {
						instance.IsCoop = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 56: {
						instance.IsSkip = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 66: {
						instance.ListPoisionEffect.Add(BattleProto.EffectResult.DeserializeLengthDelimited(stream));
						continue;
					}
				}
				
			}
		}
		
		/// <summary>
		/// Works like the length-delimited loop, but the caller supplies the body length and the
		/// limit is measured from the current Position.
		/// </summary>
		public static Result DeserializeLength(Stream stream, int length, Result instance)
		{
			if(instance.ListPoisionEffect == null)
				instance.ListPoisionEffect = new List<BattleProto.EffectResult>();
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
					case 18: {
						instance.Name = ProtocolParser.ReadString(stream);
						continue;
					}
					case 24: {
						instance.IdxStop = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					}
					case 32: {
						instance.IdxStopAt = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					}
					case 42: {
						if (instance.Skill == null)
							instance.Skill = BattleProto.Skill.DeserializeLengthDelimited(stream);
						else
							BattleProto.Skill.DeserializeLengthDelimited(stream, instance.Skill);
						continue;
					}
					case 48: {
						instance.IsCoop = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 56: {
						instance.IsSkip = ProtocolParser.ReadBool(stream);
						continue;
					}
					case 66: {
						instance.ListPoisionEffect.Add(BattleProto.EffectResult.DeserializeLengthDelimited(stream));
						continue;
					}
				}
				
			}
		}
	
		/// <summary>
		/// Writes no length prefix of its own. The scratch stream popped here is pushed back at the
		/// end so other serializers can reuse it.
		/// </summary>
		public static void Serialize(Stream stream, Result instance)
		{
			var pe = ProtocolParser.Stack.Pop();
			// Name is left out when null, but the int and bool fields below are always written,
			// even when zero or false.
			if (instance.Name != null)
			{
				
				stream.WriteByte(0x12);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Name));
			}
			
			stream.WriteByte(0x18);
			// A negative int is sign-extended to 64 bits, so it takes ten varint bytes.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.IdxStop);
			
			stream.WriteByte(0x20);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.IdxStopAt);
			if (instance.Skill != null)
			{
				
				stream.WriteByte(0x2A);
				// The scratch buffer is reset so it measures only this nested message, whose bytes
				// must be complete before the length prefix can be written.
				pe.SetLength(0);
				BattleProto.Skill.Serialize(pe, instance.Skill);
				var length = (uint)pe.Length;
				ProtocolParser.WriteUInt32(stream, length);
				// GetBuffer can return an array longer than the data, so only length bytes are
				// copied.
				stream.Write(pe.GetBuffer(), 0, (int)length);
			}
			
			stream.WriteByte(0x30);
			ProtocolParser.WriteBool(stream, instance.IsCoop);
			
			stream.WriteByte(0x38);
			ProtocolParser.WriteBool(stream, instance.IsSkip);
			// A null list and an empty list both write nothing, and either reads back as an empty
			// list.
			if (instance.ListPoisionEffect != null)
			{
				foreach (var item in instance.ListPoisionEffect)
				{
					
					stream.WriteByte(0x42);
					pe.SetLength(0);
					BattleProto.EffectResult.Serialize(pe, item);
					var length = (uint)pe.Length;
					ProtocolParser.WriteUInt32(stream, length);
					stream.Write(pe.GetBuffer(), 0, (int)length);
				}
			}
			
			ProtocolParser.Stack.Push(pe);
		}
	
		public static byte[] SerializeToBytes(Result instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Serializes into a separate array first because the varint length prefix must come before
		/// the body.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, Result instance)
		{
			var data = SerializeToBytes(instance);
			var length = (uint)data.Length;
			ProtocolParser.WriteUInt32(stream, length);
			stream.Write(data, 0, data.Length);
		}
	}
}
