/*
 * Converts two battle-result messages to and from the protocol buffer wire format using the
 * SilentOrbit ProtocolParser helpers. Each class holds plain properties and offers static
 * Deserialize overloads. These either read to the end of the stream, read a varint length prefix
 * and stop at that limit, or stop after a caller-given length. Every overload funnels into one of
 * three switch loops that map single key bytes to properties and skip unknown fields. Serialize
 * writes each field with its key byte in field order, and the byte-array and length-delimited
 * helpers wrap it. AcceptBattleResultGachiMsg embeds a UserArenaBattle as field 3, which is
 * written through a scratch stream popped from ProtocolParser.Stack and pushed back at the end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace Gameprotobuf
{
	/// <summary>
	/// Message with a success flag, a text, an optional nested UserArenaBattle and three more
	/// flags; Message must be non-null when serializing, while Result may be null.
	/// </summary>
	[global::System.Serializable]
	public class AcceptBattleResultGachiMsg
	{
		public AcceptBattleResultGachiMsg(){}
		
		bool _IsSuccess;
		public bool IsSuccess
		{
			get{ return _IsSuccess; }
			set{ _IsSuccess = value; }
		}
		string _Message;
		public string Message
		{
			get{ return _Message; }
			set{ _Message = value; }
		}
		UserArenaBattle _Result = null;
		public UserArenaBattle Result
		{
			get{ return _Result; }
			set{ _Result = value; }
		}
		bool _IsOverTime;
		public bool IsOverTime
		{
			get{ return _IsOverTime; }
			set{ _IsOverTime = value; }
		}
		bool _IsBotBattle;
		public bool IsBotBattle
		{
			get{ return _IsBotBattle; }
			set{ _IsBotBattle = value; }
		}
		bool _IsOfflineSeason;
		public bool IsOfflineSeason
		{
			get{ return _IsOfflineSeason; }
			set{ _IsOfflineSeason = value; }
		}
		
		
		/// <summary>
		/// Reads fields until the stream reports end of input, so the stream must hold exactly one
		/// message with nothing after it.
		/// </summary>
		public static AcceptBattleResultGachiMsg Deserialize(Stream stream)
		{
			AcceptBattleResultGachiMsg instance = new AcceptBattleResultGachiMsg();
			Deserialize(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// Expects a varint byte count before the body, as written by SerializeLengthDelimited, and
		/// stops reading after that many bytes.
		/// </summary>
		public static AcceptBattleResultGachiMsg DeserializeLengthDelimited(Stream stream)
		{
			AcceptBattleResultGachiMsg instance = new AcceptBattleResultGachiMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// For a body whose size the caller already knows; no prefix is read from the stream.
		/// </summary>
		public static AcceptBattleResultGachiMsg DeserializeLength(Stream stream, int length)
		{
			AcceptBattleResultGachiMsg instance = new AcceptBattleResultGachiMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static AcceptBattleResultGachiMsg Deserialize(byte[] buffer)
		{
			AcceptBattleResultGachiMsg instance = new AcceptBattleResultGachiMsg();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Merges into an existing instance: fields present in the buffer overwrite its values, and
		/// fields absent from it keep theirs.
		/// </summary>
		public static AcceptBattleResultGachiMsg Deserialize(byte[] buffer, AcceptBattleResultGachiMsg instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
	
		/// <summary>
		/// Each key byte is (field number &lt;&lt; 3) | wire type. So 8 is field 1 varint, 18 is
		/// field 2 length-delimited, 26 is field 3 length-delimited, and 32, 40 and 48 are fields 4
		/// to 6 varint. Keys for fields 1 to 15 fit in one byte, which is why a single ReadByte can
		/// be matched directly.
		/// </summary>
		public static AcceptBattleResultGachiMsg Deserialize(Stream stream, AcceptBattleResultGachiMsg instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				// End of stream between fields is the normal stop here, unlike the bounded
				// variants, which treat it as an error.
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 8:
						instance.IsSuccess = ProtocolParser.ReadBool(stream);
						continue;
					case 18:
						instance.Message = ProtocolParser.ReadString(stream);
						continue;
					// An embedded message is merged into an existing Result rather than replaced,
					// so repeated field-3 entries combine instead of the last one winning.
					case 26:
						if (instance.Result == null)
							instance.Result = UserArenaBattle.DeserializeLengthDelimited(stream);
						else
							UserArenaBattle.DeserializeLengthDelimited(stream, instance.Result);
						continue;
					case 32:
						instance.IsOverTime = ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.IsBotBattle = ProtocolParser.ReadBool(stream);
						continue;
					case 48:
						instance.IsOfflineSeason = ProtocolParser.ReadBool(stream);
						continue;
				}
				
				// Any key byte not matched above, including multi-byte keys and known fields with
				// an unexpected wire type, is decoded in full here and its value skipped. Field 0
				// is never valid in protobuf and signals a corrupt or misaligned stream.
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;		
		}
		public static AcceptBattleResultGachiMsg DeserializeLengthDelimited(Stream stream, AcceptBattleResultGachiMsg instance)
		{
			// The prefix is read as a varint; limit is the absolute position where this message
			// ends, so the stream must support Position.
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{
				// Landing exactly on limit ends the message; going past it means a value ran over
				// the declared size, and the data is rejected.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				// Running out of input before limit is an error here, because the prefix promised
				// more bytes.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 8:
						instance.IsSuccess = ProtocolParser.ReadBool(stream);
						continue;
					case 18:
						instance.Message = ProtocolParser.ReadString(stream);
						continue;
					case 26:
						if (instance.Result == null)
							instance.Result = UserArenaBattle.DeserializeLengthDelimited(stream);
						else
							UserArenaBattle.DeserializeLengthDelimited(stream, instance.Result);
						continue;
					case 32:
						instance.IsOverTime = ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.IsBotBattle = ProtocolParser.ReadBool(stream);
						continue;
					case 48:
						instance.IsOfflineSeason = ProtocolParser.ReadBool(stream);
						continue;
				}
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;		
		}
		public static AcceptBattleResultGachiMsg DeserializeLength(Stream stream, int length, AcceptBattleResultGachiMsg instance)
		{
			// Same bounded loop as DeserializeLengthDelimited, with the length from the caller;
			// for example, Position 10 and length 6 stop reading at 16.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 8:
						instance.IsSuccess = ProtocolParser.ReadBool(stream);
						continue;
					case 18:
						instance.Message = ProtocolParser.ReadString(stream);
						continue;
					case 26:
						if (instance.Result == null)
							instance.Result = UserArenaBattle.DeserializeLengthDelimited(stream);
						else
							UserArenaBattle.DeserializeLengthDelimited(stream, instance.Result);
						continue;
					case 32:
						instance.IsOverTime = ProtocolParser.ReadBool(stream);
						continue;
					case 40:
						instance.IsBotBattle = ProtocolParser.ReadBool(stream);
						continue;
					case 48:
						instance.IsOfflineSeason = ProtocolParser.ReadBool(stream);
						continue;
				}
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;		
		}
		
		/// <summary>
		/// Writes fields 1 to 6 in order. The four bools are written even when false, so every
		/// output carries them; Result is left out when null.
		/// </summary>
		public static void Serialize(Stream stream, AcceptBattleResultGachiMsg instance)
		{
			// Borrows a scratch MemoryStream from the shared pool in ProtocolParser.Stack; it is
			// pushed back after the last write.
			var msField0 = ProtocolParser.Stack.Pop();
			stream.WriteByte((byte)8);
			ProtocolParser.WriteBool(stream, instance.IsSuccess);
	
			// Message is required: a null value throws before its key is written, though field 1
			// has already gone out to the stream.
			if (instance.Message == null)
				throw new ArgumentNullException("Message", "Required by proto specification.");
			stream.WriteByte((byte)18);
			// Strings go out as UTF-8 bytes behind a varint length, the form ReadString reads
			// back.
			ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Message));
	
			if (instance.Result != null)
			{
				stream.WriteByte(26);
				// The nested message is written to the scratch stream first, so its byte count is
				// known before the length prefix; SetLength(0) drops bytes left from earlier use.
				msField0.SetLength(0);
				UserArenaBattle.Serialize(msField0, instance.Result);
				uint size0 = (uint)msField0.Length;
				ProtocolParser.WriteUInt32(stream, size0);
				// GetBuffer returns the whole backing array, which may be longer than the data, so
				// only size0 bytes are copied.
				stream.Write(msField0.GetBuffer(), 0, (int)size0);
			}
			stream.WriteByte((byte)32);
			ProtocolParser.WriteBool(stream, instance.IsOverTime);
	
			stream.WriteByte((byte)40);
			ProtocolParser.WriteBool(stream, instance.IsBotBattle);
	
			stream.WriteByte((byte)48);
			ProtocolParser.WriteBool(stream, instance.IsOfflineSeason);
	
			ProtocolParser.Stack.Push(msField0);
	
		}
		/// <summary>
		/// Returns a fresh array holding just the written bytes, with no length prefix.
		/// </summary>
		public static byte[] SerializeToBytes(AcceptBattleResultGachiMsg instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		/// <summary>
		/// Writes a varint length and then the body; a 5-byte body gets the single prefix byte 5.
		/// DeserializeLengthDelimited reads this form back.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, AcceptBattleResultGachiMsg instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
	
	/// <summary>
	/// Record with a string id that must be non-null when serializing, several integer counters, a
	/// flag, an optional string and two repeated string lists.
	/// </summary>
	[global::System.Serializable]
	public class GachiResultData
	{
		public GachiResultData(){}
		
		string _MemId;
		public string MemId
		{
			get{ return _MemId; }
			set{ _MemId = value; }
		}
		int _Win;
		public int Win
		{
			get{ return _Win; }
			set{ _Win = value; }
		}
		long _MaxDamage;
		public long MaxDamage
		{
			get{ return _MaxDamage; }
			set{ _MaxDamage = value; }
		}
		string _MaxDamageMonster;
		public string MaxDamageMonster
		{
			get{ return _MaxDamageMonster; }
			set{ _MaxDamageMonster = value; }
		}
		int _BoostItem;
		public int BoostItem
		{
			get{ return _BoostItem; }
			set{ _BoostItem = value; }
		}
		bool _IsMaster;
		public bool IsMaster
		{
			get{ return _IsMaster; }
			set{ _IsMaster = value; }
		}
		int _Team;
		public int Team
		{
			get{ return _Team; }
			set{ _Team = value; }
		}
		long _TotalDamage;
		public long TotalDamage
		{
			get{ return _TotalDamage; }
			set{ _TotalDamage = value; }
		}
		/// <summary>
		/// Repeated fields 9 and 10 (this list and the next). The Deserialize overloads create a
		/// list when it is null and then append to it, never clearing it.
		/// </summary>
		List<string> _DiedMonsterIds;
		public List<string> DiedMonsterIds
		{
			get{ return _DiedMonsterIds; }
			set{ _DiedMonsterIds = value; }
		}
		List<string> _DiedUserMonsterIds;
		public List<string> DiedUserMonsterIds
		{
			get{ return _DiedUserMonsterIds; }
			set{ _DiedUserMonsterIds = value; }
		}
		
		
		public static GachiResultData Deserialize(Stream stream)
		{
			GachiResultData instance = new GachiResultData();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static GachiResultData DeserializeLengthDelimited(Stream stream)
		{
			GachiResultData instance = new GachiResultData();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static GachiResultData DeserializeLength(Stream stream, int length)
		{
			GachiResultData instance = new GachiResultData();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static GachiResultData Deserialize(byte[] buffer)
		{
			GachiResultData instance = new GachiResultData();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static GachiResultData Deserialize(byte[] buffer, GachiResultData instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
	
		/// <summary>
		/// Key bytes 10 and 34 are strings for fields 1 and 4. Bytes 74 and 82 are repeated strings
		/// for fields 9 and 10. Bytes 16, 24, 40, 48, 56 and 64 are varints for fields 2, 3, 5, 6,
		/// 7 and 8.
		/// </summary>
		public static GachiResultData Deserialize(Stream stream, GachiResultData instance)
		{
			// Both lists must exist before the loop because list fields append. When merging into
			// an instance that already holds items, decoded ids go after them, so reusing an
			// instance accumulates entries.
			if (instance.DiedMonsterIds == null)
				instance.DiedMonsterIds = new List<string>();
			if (instance.DiedUserMonsterIds == null)
				instance.DiedUserMonsterIds = new List<string>();
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				switch (keyByte)
				{
					case 10:
						instance.MemId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						// Ints are read as 64-bit varints and truncated, which undoes the sign
						// extension done by Serialize: -1 travels as 0xFFFFFFFFFFFFFFFF, and the
						// cast back to int gives -1.
						instance.Win = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.MaxDamage = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.MaxDamageMonster = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.BoostItem = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.IsMaster = ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						instance.Team = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.TotalDamage = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 74:
						// Each occurrence of key 74 adds one id, keeping the order found on the
						// wire.
						instance.DiedMonsterIds.Add(ProtocolParser.ReadString(stream));
						continue;
					case 82:
						instance.DiedUserMonsterIds.Add(ProtocolParser.ReadString(stream));
						continue;
				}
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;		
		}
		public static GachiResultData DeserializeLengthDelimited(Stream stream, GachiResultData instance)
		{
			if (instance.DiedMonsterIds == null)
				instance.DiedMonsterIds = new List<string>();
			if (instance.DiedUserMonsterIds == null)
				instance.DiedUserMonsterIds = new List<string>();
			// Bounded variant of the same field mapping; limit and end of stream are handled as in
			// the AcceptBattleResultGachiMsg version.
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 10:
						instance.MemId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Win = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.MaxDamage = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.MaxDamageMonster = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.BoostItem = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.IsMaster = ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						instance.Team = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.TotalDamage = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 74:
						instance.DiedMonsterIds.Add(ProtocolParser.ReadString(stream));
						continue;
					case 82:
						instance.DiedUserMonsterIds.Add(ProtocolParser.ReadString(stream));
						continue;
				}
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;		
		}
		public static GachiResultData DeserializeLength(Stream stream, int length, GachiResultData instance)
		{
			if (instance.DiedMonsterIds == null)
				instance.DiedMonsterIds = new List<string>();
			if (instance.DiedUserMonsterIds == null)
				instance.DiedUserMonsterIds = new List<string>();
			// The caller-supplied length sets limit; the rest of the loop matches
			// DeserializeLengthDelimited.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				
				switch (keyByte)
				{
					case 10:
						instance.MemId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Win = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.MaxDamage = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.MaxDamageMonster = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.BoostItem = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.IsMaster = ProtocolParser.ReadBool(stream);
						continue;
					case 56:
						instance.Team = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.TotalDamage = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 74:
						instance.DiedMonsterIds.Add(ProtocolParser.ReadString(stream));
						continue;
					case 82:
						instance.DiedUserMonsterIds.Add(ProtocolParser.ReadString(stream));
						continue;
				}
				
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				if (key.Field == 0)
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					
				ProtocolParser.SkipKey(stream, key);
			}
			return instance;		
		}
		
		public static void Serialize(Stream stream, GachiResultData instance)
		{
			var msField0 = ProtocolParser.Stack.Pop();
	
			// MemId is required and throws here before anything is written to the stream.
			if (instance.MemId == null)
				throw new ArgumentNullException("MemId", "Required by proto specification.");
			stream.WriteByte((byte)10);
			ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.MemId));
			stream.WriteByte((byte)16);
			// Casting a negative int to ulong sign-extends it, so Win = -1 is written as the
			// 10-byte varint of 2^64 - 1, while 0 writes one byte; longs follow the same rule.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Win);
	
			stream.WriteByte((byte)24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxDamage);
	
			// MaxDamageMonster is optional and omitted when null, so a reader keeps its previous
			// value, or null on a fresh instance.
			if (instance.MaxDamageMonster != null)
			{
				stream.WriteByte((byte)34);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.MaxDamageMonster));
			}
			stream.WriteByte((byte)40);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.BoostItem);
	
			stream.WriteByte((byte)48);
			ProtocolParser.WriteBool(stream, instance.IsMaster);
	
			stream.WriteByte((byte)56);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Team);
	
			stream.WriteByte((byte)64);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalDamage);
	
			// Repeated strings are written unpacked: one key byte 74 and one length-prefixed UTF-8
			// string per item. An empty or null list writes nothing.
			if (instance.DiedMonsterIds != null)
			{
				foreach (string item in instance.DiedMonsterIds)
				{
					stream.WriteByte((byte)74);
					ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(item));
				}
			}
			if (instance.DiedUserMonsterIds != null)
			{
				foreach (string item in instance.DiedUserMonsterIds)
				{
					stream.WriteByte((byte)82);
					ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(item));
				}
			}
			// Returns the scratch stream taken at the start to the shared pool.
			ProtocolParser.Stack.Push(msField0);
	
		}
		/// <summary>
		/// Serializes into a new MemoryStream and copies out only the written bytes, without a
		/// length prefix.
		/// </summary>
		public static byte[] SerializeToBytes(GachiResultData instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		/// <summary>
		/// Same prefix framing as AcceptBattleResultGachiMsg.SerializeLengthDelimited; read it back
		/// with DeserializeLengthDelimited.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, GachiResultData instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
