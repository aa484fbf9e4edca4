/*
 * Describes one turn: the monster acting now, the one acting next, the attacks made and several
 * flags. It converts this to and from Protocol Buffers wire bytes with the SilentOrbit helpers.
 * The Deserialize overloads all reach one of three dispatch loops that merge fields into an
 * instance, stopping at the end of the stream, at a varint length prefix, or at a length the
 * caller gives. Serialize writes the nested monsters and attack records through a pooled
 * MemoryStream so each can be length-prefixed, and always writes the integer and bool fields.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using System.Collections.Generic;
using pb = global::SilentOrbit.ProtocolBuffers;
#endregion
#pragma warning restore 1591, 0612, 3021

namespace GameProto
{
	[global::System.Serializable]
	public class Turn
	{
		
		/// <summary>
		/// Read and written as a length-prefixed Monster record under key byte 2.
		/// </summary>
		public Monster NextTurn { get; set; }
		
		/// <summary>
		/// Length-prefixed Monster record under key byte 10 (field 1, wire type 2).
		/// </summary>
		public Monster CurTurn { get; set; }
		
		/// <summary>
		/// Repeated under key byte 26. Each record is added to the end of the list, so the
		/// deserializers never clear it.
		/// </summary>
		public List<AttackInfo> AttackInfos { get; set; }
		
		/// <summary>
		/// IdxStop and IdxStopAt are varints under key bytes 32 and 40. A negative value such as -2
		/// becomes a ten-byte varint and reads back as -2 through the (int) cast.
		/// </summary>
		public int IdxStop { get; set; }
		
		public int IdxStopAt { get; set; }

		/// <summary>
		/// String under key byte 50 (field 6, length-prefixed); when it is null, it is left out of
		/// the output.
		/// </summary>
		public string Critical { get; set; }
		/// <summary>
		/// IsCoop and IsSkip are bools under key bytes 56 and 64, and both are written even when
		/// false.
		/// </summary>
		public bool IsCoop { get; set; }
		public bool IsSkip { get; set; }

		/// <summary>
		/// Consumes the stream to its end, so the stream should contain only this message.
		/// </summary>
		public static Turn Deserialize(global::System.IO.Stream stream)
		{
			var instance = new Turn();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static Turn DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new Turn();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static Turn DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new Turn();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static Turn Deserialize(byte[] buffer)
		{
			var instance = new Turn();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static Turn Deserialize(byte[] buffer, Turn instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Loops over key bytes until ReadByte reports the end of the stream; that end must fall
		/// between fields.
		/// </summary>
		public static Turn Deserialize(global::System.IO.Stream stream, Turn instance)
		{

			// Only a null list is replaced, so a reused instance gains new attack records after
			// its old ones.
			if(instance.AttackInfos == null)
				instance.AttackInfos = new List<AttackInfo>();
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				

				// Dispatch is on the raw first key byte. Every key used here fits in one byte;
				// other bytes go to the generic path at the bottom.
				switch(keyByte)
				{
					case 2:
						// If NextTurn is already set, the incoming record is merged into that
						// object instead of replacing it; the same holds for CurTurn below.
						if(instance.NextTurn == null)
							instance.NextTurn = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.NextTurn);
						continue;
					case 10:
						if(instance.CurTurn == null)
							instance.CurTurn = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.CurTurn);
						continue;
					case 26:
						instance.AttackInfos.Add(AttackInfo.DeserializeLengthDelimited(stream));
						continue;
					case 32:
						// The cast keeps only the low 32 bits, so a varint of 4294967296 reads as
						// 0.
						instance.IdxStop = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.IdxStopAt = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						// ReadString reads a length prefix, then that many bytes decoded as UTF-8.
						instance.Critical = pb::ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.IsCoop =  pb::ProtocolParser.ReadBool(stream);
						continue;
					case 64:
						instance.IsSkip = pb::ProtocolParser.ReadBool(stream);
						continue;
					default:
						// Unrecognised keys are fully decoded, checked for a field number of 0,
						// then skipped by wire type; their data is discarded.
						pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						
						uint field = key.Field;
						if (field == 0)
							throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						pb::ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			
			
			return instance;
		}
		public static Turn DeserializeLengthDelimited(global::System.IO.Stream stream, Turn instance)
		{

			if(instance.AttackInfos == null)
				instance.AttackInfos = new List<AttackInfo>();
			// Limit is absolute: a length of 12 read leaving Position at 3 means the message ends
			// at 15.
			long limit = pb::ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Reaching limit exactly is the normal exit; going past it means a field overran
				// the declared length.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new pb::ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// The data ended before limit, so the message is incomplete.
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				

				switch(keyByte)
				{
					case 2:
						if(instance.NextTurn == null)
							instance.NextTurn = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.NextTurn);
						continue;
					case 10:
						if(instance.CurTurn == null)
							instance.CurTurn = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.CurTurn);
						continue;
					case 26:
						instance.AttackInfos.Add(AttackInfo.DeserializeLengthDelimited(stream));
						continue;
					case 32:
						instance.IdxStop = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.IdxStopAt = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						instance.Critical = pb::ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.IsCoop = pb::ProtocolParser.ReadBool(stream);
						continue;
					case 64:
						instance.IsSkip = pb::ProtocolParser.ReadBool(stream);
						continue;
					default:
						pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						
						uint field = key.Field;
						if (field == 0)
							throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						pb::ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			
			
			return instance;
		}
		public static Turn DeserializeLength(global::System.IO.Stream stream, int length, Turn instance)
		{

			if(instance.AttackInfos == null)
				instance.AttackInfos = new List<AttackInfo>();
			// Same bounded loop, with the byte count supplied by the caller and counted from the
			// current position.
			long limit = stream.Position + length;
			while (true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new pb::ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				

				switch(keyByte)
				{
					case 2:
						if(instance.NextTurn == null)
							instance.NextTurn = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.NextTurn);
						continue;
					case 10:
						if(instance.CurTurn == null)
							instance.CurTurn = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.CurTurn);
						continue;
					case 26:
						instance.AttackInfos.Add(AttackInfo.DeserializeLengthDelimited(stream));
						continue;
					case 32:
						instance.IdxStop = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.IdxStopAt = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						instance.Critical = pb::ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.IsCoop = pb::ProtocolParser.ReadBool(stream);
						continue;
					case 64:
						instance.IsSkip = pb::ProtocolParser.ReadBool(stream);
						continue;
					default:
						pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						
						uint field = key.Field;
						if (field == 0)
							throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						pb::ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			
			
			return instance;
		}
		
		/// <summary>
		/// Writes fields in ascending key-byte order. Null nested messages and a null Critical are
		/// omitted; the other fields are always written.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, Turn instance)
		{

			// One pooled stream is reused for each nested record so its length can be known before
			// it is written; it returns to the stack at the end.
			var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop(); 
			if(instance.NextTurn != null)
			{
				stream.WriteByte(2);
				// Cleared before each use so bytes from an earlier record are not measured again.
				msField.SetLength(0);
				Monster.Serialize(msField, instance.NextTurn);
				uint sizeOfNextTurn = (uint)msField.Length;
				pb::ProtocolParser.WriteUInt32(stream, sizeOfNextTurn);
				// Only the measured bytes are copied, since the backing array from GetBuffer can
				// be longer than the data.
				stream.Write(msField.GetBuffer(), 0, (int)sizeOfNextTurn);
			}
			
			if(instance.CurTurn != null)
			{
				stream.WriteByte(10);
				msField.SetLength(0);
				Monster.Serialize(msField, instance.CurTurn);
				uint sizeOfCurTurn = (uint)msField.Length;
				pb::ProtocolParser.WriteUInt32(stream, sizeOfCurTurn);
				stream.Write(msField.GetBuffer(), 0, (int)sizeOfCurTurn);
			}
			
			if(instance.AttackInfos != null)
			{
				foreach(var item in instance.AttackInfos)
				{
					stream.WriteByte(26);
					msField.SetLength(0);
					AttackInfo.Serialize(msField, item);
					uint sizeOfAttackInfos = (uint)msField.Length;
					pb::ProtocolParser.WriteUInt32(stream, sizeOfAttackInfos);
					stream.Write(msField.GetBuffer(), 0, (int)sizeOfAttackInfos);
				}
			}
			
			stream.WriteByte(32);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.IdxStop);

			stream.WriteByte(40);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.IdxStopAt);
			if(instance.Critical != null)
			{
				stream.WriteByte(50);
				// The UTF-8 encoding decides the length prefix, so a non-ASCII character counts as
				// several bytes.
				pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Critical));
			}

			stream.WriteByte(56);
			pb::ProtocolParser.WriteBool(stream, instance.IsCoop);
			stream.WriteByte(64);
			pb::ProtocolParser.WriteBool(stream, instance.IsSkip);
			// Pushing the stream back makes it available to the next Serialize call.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
		}
		/// <summary>
		/// Returns the bare message bytes, without a length prefix.
		/// </summary>
		public static byte[] SerializeToBytes(Turn instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Builds the full byte array first so its length can be written as a varint before the
		/// data.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, Turn instance)
		{
			var data = SerializeToBytes(instance);
			pb::ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
		
	}
	
}
