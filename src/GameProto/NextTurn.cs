/*
 * Reads and writes a turn-outcome message in the Protocol Buffers wire format using the
 * SilentOrbit ProtocolBuffers helpers. Each static Deserialize overload either creates an instance
 * or takes one, then runs one of three field loops. The loops differ only in where they stop: at
 * the end of the stream, after a varint length prefix, or after a length the caller gives.
 * Serialize writes every scalar field and each non-null nested message. It borrows one pooled
 * MemoryStream from ProtocolParser.Stack to size nested messages before copying them out, and
 * hands it back at the end. SerializeToBytes and SerializeLengthDelimited are built on Serialize.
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
	public class NextTurn
	{
		/// <summary>
		/// Sent as its numeric value under key byte 8. Reading casts the decoded varint straight to
		/// Next, so a number with no matching member, such as 9, is kept as that raw value and not
		/// rejected.
		/// </summary>
		public enum Next
		{
			
			NONE = 0,
			END_GAME = 1,
			COOP = 2,
			FEVER = 3,
			SKILL = 4,
			NEXT_WAVE = 5
		}
		public Next next { get; set; }
		
		public bool IsWin { get; set; }
		
		/// <summary>
		/// Single nested message under key byte 26; when it is null, Serialize writes nothing for
		/// it.
		/// </summary>
		public Monster Monster { get; set; }
		
		/// <summary>
		/// Repeated field: each item is its own length-prefixed record under key byte 34, and the
		/// deserializers append to this list rather than replace it.
		/// </summary>
		public List<BattleItem> BattleItems { get; set; }
		
		public List<Monster> Revival { get; set; }
		
		/// <summary>
		/// IdxWave, CoopTeam and WinTeam travel as varints. A negative value such as -1 is cast to
		/// ulong 0xFFFFFFFFFFFFFFFF and takes ten bytes, and the (int) cast on read gives back -1.
		/// </summary>
		public int IdxWave { get; set; }
		
		public int CoopTeam { get; set; }
		
		public int WinTeam { get; set; }

		/// <summary>
		/// Reads fields until the stream ends, so the stream must hold this one message and nothing
		/// after it.
		/// </summary>
		public static NextTurn Deserialize(global::System.IO.Stream stream)
		{
			var instance = new NextTurn();
			Deserialize(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// Expects a varint byte count before the message, as SerializeLengthDelimited writes it,
		/// and stops after exactly that many bytes.
		/// </summary>
		public static NextTurn DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new NextTurn();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// The caller supplies the byte count, counted from the stream's current position, instead
		/// of a prefix in the data.
		/// </summary>
		public static NextTurn DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new NextTurn();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static NextTurn Deserialize(byte[] buffer)
		{
			var instance = new NextTurn();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Merges the buffer into an existing instance: scalars are overwritten, lists grow, and a
		/// Monster that is already set is updated in place.
		/// </summary>
		public static NextTurn Deserialize(byte[] buffer, NextTurn instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// A clean end of stream between fields is the only normal way out of this loop.
		/// </summary>
		public static NextTurn Deserialize(global::System.IO.Stream stream, NextTurn instance)
		{

			// Lists are created only when null, so a reused instance keeps its earlier items and
			// new ones are added after them.
			if(instance.BattleItems == null)
				instance.BattleItems = new List<BattleItem>();
			if(instance.Revival == null)
				instance.Revival = new List<Monster>();
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				

				// Each known key byte is (field number << 3) | wire type. For example, 8 is field
				// 1 with wire type 0 (a varint), and 26 is field 3 with wire type 2 (a
				// length-prefixed record).
				switch(keyByte)
				{
					case 8:
						instance.next = (Next)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.IsWin = pb::ProtocolParser.ReadBool(stream);
						continue;
					case 26:
						// A second Monster record merges into the object already read instead of
						// replacing it.
						if(instance.Monster == null)
							instance.Monster = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.Monster);
						continue;
					case 34:
						instance.BattleItems.Add(BattleItem.DeserializeLengthDelimited(stream));
						continue;
					case 42:
						instance.Revival.Add(Monster.DeserializeLengthDelimited(stream));
						continue;
					case 48:
						// Values above int range are cut to their low 32 bits by the cast, so
						// 4294967297 becomes 1.
						instance.IdxWave = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.CoopTeam = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.WinTeam = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Any other byte starts a key, and ReadKey finishes decoding it, reading
						// more bytes if the field number needs them. The value is then skipped
						// according to its wire type, so unknown fields are dropped and not kept
						// on the instance.
						pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						
						uint field = key.Field;
						// Field 0 never appears in a well-formed key, so seeing it means the
						// reader is out of step with the data.
						if (field == 0)
							throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						pb::ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			
			
			return instance;
		}
		public static NextTurn DeserializeLengthDelimited(global::System.IO.Stream stream, NextTurn instance)
		{

			if(instance.BattleItems == null)
				instance.BattleItems = new List<BattleItem>();
			if(instance.Revival == null)
				instance.Revival = new List<Monster>();
			// limit is the absolute stream position where this message ends. For example, a prefix
			// of 5 that leaves Position at 10 gives a limit of 15. The stream must support
			// Position.
			long limit = pb::ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on limit ends the message; being past it means a field ran over
				// the declared length.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new pb::ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// Running out of data before limit is an error here, unlike in the unbounded loop.
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				

				switch(keyByte)
				{
					case 8:
						instance.next = (Next)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.IsWin = pb::ProtocolParser.ReadBool(stream);
						continue;
					case 26:
						if(instance.Monster == null)
							instance.Monster = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.Monster);
						continue;
					case 34:
						instance.BattleItems.Add(BattleItem.DeserializeLengthDelimited(stream));
						continue;
					case 42:
						instance.Revival.Add(Monster.DeserializeLengthDelimited(stream));
						continue;
					case 48:
						instance.IdxWave = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.CoopTeam = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.WinTeam = (int)pb::ProtocolParser.ReadUInt64(stream);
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
		public static NextTurn DeserializeLength(global::System.IO.Stream stream, int length, NextTurn instance)
		{

			if(instance.BattleItems == null)
				instance.BattleItems = new List<BattleItem>();
			if(instance.Revival == null)
				instance.Revival = new List<Monster>();
			// Same bounded loop as the length-delimited form, except that the byte count comes
			// from the caller.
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
					case 8:
						instance.next = (Next)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.IsWin = pb::ProtocolParser.ReadBool(stream);
						continue;
					case 26:
						if(instance.Monster == null)
							instance.Monster = Monster.DeserializeLengthDelimited(stream);
						else
							Monster.DeserializeLengthDelimited(stream, instance.Monster);
						continue;
					case 34:
						instance.BattleItems.Add(BattleItem.DeserializeLengthDelimited(stream));
						continue;
					case 42:
						instance.Revival.Add(Monster.DeserializeLengthDelimited(stream));
						continue;
					case 48:
						instance.IdxWave = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.CoopTeam = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.WinTeam = (int)pb::ProtocolParser.ReadUInt64(stream);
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
		/// Fields are written in field-number order. Scalars are written even when zero or false,
		/// so a default instance still produces 8 0, 16 0 and so on; only null references are left
		/// out.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, NextTurn instance)
		{

			// This pooled stream measures each nested message, because the length prefix has to be
			// written before the message bytes.
			var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop(); 
			stream.WriteByte(8);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.next);

			stream.WriteByte(16);
			pb::ProtocolParser.WriteBool(stream, instance.IsWin);
			if(instance.Monster != null)
			{
				stream.WriteByte(26);
				// Cleared before each use so the bytes of an earlier message are not counted
				// again.
				msField.SetLength(0);
				Monster.Serialize(msField, instance.Monster);
				uint sizeOfMonster = (uint)msField.Length;
				pb::ProtocolParser.WriteUInt32(stream, sizeOfMonster);
				// GetBuffer returns the whole backing array, which can be longer than the data, so
				// only sizeOfMonster bytes are copied.
				stream.Write(msField.GetBuffer(), 0, (int)sizeOfMonster);
			}
			
			if(instance.BattleItems != null)
			{
				foreach(var item in instance.BattleItems)
				{
					stream.WriteByte(34);
					msField.SetLength(0);
					BattleItem.Serialize(msField, item);
					uint sizeOfBattleItems = (uint)msField.Length;
					pb::ProtocolParser.WriteUInt32(stream, sizeOfBattleItems);
					stream.Write(msField.GetBuffer(), 0, (int)sizeOfBattleItems);
				}
			}
			
			if(instance.Revival != null)
			{
				foreach(var item in instance.Revival)
				{
					stream.WriteByte(42);
					msField.SetLength(0);
					Monster.Serialize(msField, item);
					uint sizeOfRevival = (uint)msField.Length;
					pb::ProtocolParser.WriteUInt32(stream, sizeOfRevival);
					stream.Write(msField.GetBuffer(), 0, (int)sizeOfRevival);
				}
			}
			
			stream.WriteByte(48);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.IdxWave);

			stream.WriteByte(56);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.CoopTeam);

			stream.WriteByte(64);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.WinTeam);
			// The borrowed stream goes back on the shared stack so later Serialize calls can reuse
			// it.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
		}
		/// <summary>
		/// Returns the message bytes with no length prefix; Deserialize(byte[]) reads that form.
		/// </summary>
		public static byte[] SerializeToBytes(NextTurn instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Serializes into a separate array first so its byte count can be written ahead of the
		/// data, matching what DeserializeLengthDelimited reads.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, NextTurn instance)
		{
			var data = SerializeToBytes(instance);
			pb::ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
		
	}
	
}
