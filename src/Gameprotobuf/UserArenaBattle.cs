/*
 * Converts one player's arena record between objects and protocol buffer bytes. All three stream
 * readers call PrepareLists before reading any field, then pass each key to ReadField, which
 * dispatches on field number and wire type; ReadKillMonsterPoint decodes the nested bonus message.
 * Serialize writes the fields in number order through the helpers WriteKey, WriteText and
 * WriteNumber, and it uses a pooled scratch stream for the bonuses. SerializeToBytes and
 * SerializeLengthDelimited wrap Serialize, and the byte-array overloads wrap the buffer in a
 * MemoryStream and read to its end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace Gameprotobuf
{
	/// <summary>
	/// One player's arena record after a ranked battle, as the server sends it inside
	/// AcceptBattleResultGachiMsg.Result: season, rank and point before and after, the win / lose /
	/// draw totals, the point breakdown, the kill bonuses, the playoff state and the bot-matching
	/// counters (ArenaResult.Convert reads every field). Fields are numbered 1 to 44 in the order
	/// they are declared; numbers are varints (longs and ints alike), texts are UTF-8 strings, and
	/// each kill bonus is a nested message (1: user monster id, 2: point). A null text or list is
	/// left out.
	/// </summary>
	[global::System.Serializable]
	public class UserArenaBattle
	{
		public UserArenaBattle(){}
		public int SeasonId { get; set; }
		public int OldRank { get; set; }
		public int CurrentRank { get; set; }
		public long OldPoint { get; set; }
		public long CurrentPoint { get; set; }
		public int Win { get; set; }
		public int Lose { get; set; }
		public int Draw { get; set; }
		public long MaxDamage { get; set; }
		public string ArenaClass { get; set; }
		public int BattlePoint { get; set; }
		public int BattlePointOrigin { get; set; }
		public int SuperWin { get; set; }
		public int SuperWinPoint { get; set; }
		public int TimePoint { get; set; }
		public int BoostPoint { get; set; }
		public string WinType { get; set; }
		public string Winner { get; set; }
		public long TotalDamage { get; set; }
		public long TotalDamageEnemy { get; set; }
		/// <summary>
		/// Repeated field 21. Each entry travels as its own length-delimited nested message, and
		/// entries keep the order in which they were read or added.
		/// </summary>
		public List<KillMonsterPoint> KillMonsterBonusPoint { get; set; }
		public long BestPoint { get; set; }
		public long LastBestPoint { get; set; }
		/// <summary>
		/// Repeated field 24, one string per entry. A null entry is written as an empty string, so
		/// after a round trip it comes back as "" rather than null.
		/// </summary>
		public List<string> MergedDiedUserMonsterIds { get; set; }
		public int NextPlayOffPoint { get; set; }
		public int PlayOffWin { get; set; }
		public int PlayOffLose { get; set; }
		public int PlayOffDraw { get; set; }
		public long TimeToUpMaster { get; set; }
		public int TotalPlayOffMatch { get; set; }
		public int TotalPlayOffWin { get; set; }
		public string StatusLeague { get; set; }
		public string JustUpStatus { get; set; }
		public int PlayOffTimes { get; set; }
		public int StarterThreshold { get; set; }
		public int StepThreshold { get; set; }
		public string ActiveBotRuleType { get; set; }
		public string ConditionBotRule1 { get; set; }
		public int LoseAccumulate { get; set; }
		public int LoseContinue { get; set; }
		public long LastTimeLose { get; set; }
		public int BotBattlesRemaining { get; set; }
		public long ActiveBotTimeRule1 { get; set; }
		public long ActiveBotTimeRule2 { get; set; }

		public static UserArenaBattle Deserialize(Stream stream)
		{
			UserArenaBattle instance = new UserArenaBattle();
			Deserialize(stream, instance);
			return instance;
		}

		public static UserArenaBattle DeserializeLengthDelimited(Stream stream)
		{
			UserArenaBattle instance = new UserArenaBattle();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static UserArenaBattle DeserializeLength(Stream stream, int length)
		{
			UserArenaBattle instance = new UserArenaBattle();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static UserArenaBattle Deserialize(byte[] buffer)
		{
			UserArenaBattle instance = new UserArenaBattle();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills an existing instance. Its list entries are kept and new ones appended, while
		/// scalars change only for the fields present in the buffer.
		/// </summary>
		public static UserArenaBattle Deserialize(byte[] buffer, UserArenaBattle instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads to the end of the stream. The repeated fields are created first, so they are never
		/// null afterwards; entries already in them are kept and the wire's entries appended.
		/// </summary>
		public static UserArenaBattle Deserialize(Stream stream, UserArenaBattle instance)
		{
			// This must run before the loop, because ReadField adds to both lists without checking
			// them for null.
			PrepareLists(instance);
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// ReadKey may consume further bytes when the key takes more than one varint byte.
				ReadField(stream, ProtocolParser.ReadKey((byte)keyByte, stream), instance);
			}
			return instance;
		}

		public static UserArenaBattle DeserializeLengthDelimited(Stream stream, UserArenaBattle instance)
		{
			// Reads the varint length prefix, then reuses DeserializeLength, so both bounded
			// readers share a single loop.
			long length = ProtocolParser.ReadUInt32(stream);
			return DeserializeLength(stream, (int)length, instance);
		}

		public static UserArenaBattle DeserializeLength(Stream stream, int length, UserArenaBattle instance)
		{
			PrepareLists(instance);
			// The end becomes an absolute position, so the stream must report Position. For
			// example, length 40 with Position at 5 stops reading at 45.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					// Stopping exactly on the limit completes the message. Being past it means the
					// last field's value ran over the stated length.
					if (stream.Position == limit)
						break;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// A bounded message that hits the end of the stream before its limit is
				// incomplete.
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				ReadField(stream, ProtocolParser.ReadKey((byte)keyByte, stream), instance);
			}
			return instance;
		}

		static void PrepareLists(UserArenaBattle instance)
		{
			if (instance.KillMonsterBonusPoint == null)
				instance.KillMonsterBonusPoint = new List<KillMonsterPoint>();
			if (instance.MergedDiedUserMonsterIds == null)
				instance.MergedDiedUserMonsterIds = new List<string>();
		}

		/// <summary>
		/// Reads the value after one key; a field this class does not know, or one sent with another
		/// wire type than its own, is skipped.
		/// </summary>
		static void ReadField(Stream stream, Key key, UserArenaBattle instance)
		{
			// Field number 0 is not allowed in protocol buffers, so a key for it means the reader
			// has lost its place in the stream.
			if (key.Field == 0)
				throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
			// Only two wire types are accepted: LengthDelimited for texts and nested messages, and
			// Varint for numbers. A known field sent with any other wire type breaks out of the
			// switch and is skipped like an unknown one, so the property keeps its earlier value.
			bool isText = key.WireType == Wire.LengthDelimited;
			bool isNumber = key.WireType == Wire.Varint;
			switch (key.Field)
			{
				case 1:
					if (!isNumber) break;
					// Every number is read as an unsigned 64-bit varint and cast down. Serialize
					// writes a negative value as its 64-bit two's complement, so -1 goes out as
					// nine 0xFF bytes and one 0x01 and returns to -1 through the unchecked cast.
					instance.SeasonId = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 2:
					if (!isNumber) break;
					instance.OldRank = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 3:
					if (!isNumber) break;
					instance.CurrentRank = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 4:
					if (!isNumber) break;
					instance.OldPoint = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 5:
					if (!isNumber) break;
					instance.CurrentPoint = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 6:
					if (!isNumber) break;
					instance.Win = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 7:
					if (!isNumber) break;
					instance.Lose = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 8:
					if (!isNumber) break;
					instance.Draw = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 9:
					if (!isNumber) break;
					instance.MaxDamage = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 10:
					if (!isText) break;
					// Texts are decoded by ReadString. A field that appears twice keeps its last
					// value.
					instance.ArenaClass = ProtocolParser.ReadString(stream);
					return;
				case 11:
					if (!isNumber) break;
					instance.BattlePoint = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 12:
					if (!isNumber) break;
					instance.BattlePointOrigin = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 13:
					if (!isNumber) break;
					instance.SuperWin = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 14:
					if (!isNumber) break;
					instance.SuperWinPoint = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 15:
					if (!isNumber) break;
					instance.TimePoint = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 16:
					if (!isNumber) break;
					instance.BoostPoint = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 17:
					if (!isText) break;
					instance.WinType = ProtocolParser.ReadString(stream);
					return;
				case 18:
					if (!isText) break;
					instance.Winner = ProtocolParser.ReadString(stream);
					return;
				case 19:
					if (!isNumber) break;
					instance.TotalDamage = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 20:
					if (!isNumber) break;
					instance.TotalDamageEnemy = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 21:
					if (!isText) break;
					// Every occurrence of field 21 adds one bonus, so the list length equals the
					// number of times the field appears.
					instance.KillMonsterBonusPoint.Add(ReadKillMonsterPoint(stream));
					return;
				case 22:
					if (!isNumber) break;
					instance.BestPoint = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 23:
					if (!isNumber) break;
					instance.LastBestPoint = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 24:
					if (!isText) break;
					// Every occurrence of field 24 adds one id, in wire order.
					instance.MergedDiedUserMonsterIds.Add(ProtocolParser.ReadString(stream));
					return;
				case 25:
					if (!isNumber) break;
					instance.NextPlayOffPoint = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 26:
					if (!isNumber) break;
					instance.PlayOffWin = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 27:
					if (!isNumber) break;
					instance.PlayOffLose = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 28:
					if (!isNumber) break;
					instance.PlayOffDraw = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 29:
					if (!isNumber) break;
					instance.TimeToUpMaster = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 30:
					if (!isNumber) break;
					instance.TotalPlayOffMatch = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 31:
					if (!isNumber) break;
					instance.TotalPlayOffWin = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 32:
					if (!isText) break;
					instance.StatusLeague = ProtocolParser.ReadString(stream);
					return;
				case 33:
					if (!isText) break;
					instance.JustUpStatus = ProtocolParser.ReadString(stream);
					return;
				case 34:
					if (!isNumber) break;
					instance.PlayOffTimes = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 35:
					if (!isNumber) break;
					instance.StarterThreshold = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 36:
					if (!isNumber) break;
					instance.StepThreshold = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 37:
					if (!isText) break;
					instance.ActiveBotRuleType = ProtocolParser.ReadString(stream);
					return;
				case 38:
					if (!isText) break;
					instance.ConditionBotRule1 = ProtocolParser.ReadString(stream);
					return;
				case 39:
					if (!isNumber) break;
					instance.LoseAccumulate = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 40:
					if (!isNumber) break;
					instance.LoseContinue = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 41:
					if (!isNumber) break;
					instance.LastTimeLose = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 42:
					if (!isNumber) break;
					instance.BotBattlesRemaining = (int)ProtocolParser.ReadUInt64(stream);
					return;
				case 43:
					if (!isNumber) break;
					instance.ActiveBotTimeRule1 = (long)ProtocolParser.ReadUInt64(stream);
					return;
				case 44:
					if (!isNumber) break;
					instance.ActiveBotTimeRule2 = (long)ProtocolParser.ReadUInt64(stream);
					return;
			}
			// Reached after a break: for an unknown field or a wrong wire type, the value is
			// skipped according to the key's own wire type.
			ProtocolParser.SkipKey(stream, key);
		}

		/// <summary>
		/// One kill bonus: a length prefix, then 1 (user monster id) and 2 (point).
		/// </summary>
		static KillMonsterPoint ReadKillMonsterPoint(Stream stream)
		{
			// Fields missing from the nested message keep their defaults: a null id and a point of
			// 0.
			var point = new KillMonsterPoint();
			long length = ProtocolParser.ReadUInt32(stream);
			// The bonus carries its own length prefix, and this limit stops reading at the end of
			// the bonus, not of the outer message.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new System.IO.EndOfStreamException();
				Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
				// The field number and the wire type must both match. A mismatch falls through to
				// the field-0 check and is otherwise skipped.
				if (key.Field == 1 && key.WireType == Wire.LengthDelimited)
					point.UserMonsterId = ProtocolParser.ReadString(stream);
				else if (key.Field == 2 && key.WireType == Wire.Varint)
					point.KillMonsterPt = (int)ProtocolParser.ReadUInt64(stream);
				else if (key.Field == 0)
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
				else
					ProtocolParser.SkipKey(stream, key);
			}
			// The loop stops once Position reaches or passes the limit. Landing beyond it means a
			// value inside the bonus ran over its length.
			if (stream.Position != limit)
				throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
			return point;
		}

		static void WriteKey(Stream stream, uint field, Wire wire)
		{
			// A key is the field number shifted left by three, ORed with the wire type. Field 21
			// with LengthDelimited (2) gives 170, which takes two varint bytes, 0xAA 0x01, while
			// fields 1 to 15 fit in one byte.
			ProtocolParser.WriteUInt32(stream, (field << 3) | (uint)wire);
		}

		static void WriteText(Stream stream, uint field, string value)
		{
			// A null text is left out entirely. An empty string is still written as its key and a
			// zero length.
			if (value == null)
				return;
			WriteKey(stream, field, Wire.LengthDelimited);
			ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(value));
		}

		static void WriteNumber(Stream stream, uint field, long value)
		{
			// Numbers are written even when they are zero, so every serialized record carries all
			// numeric fields. Int properties widen to long, so one helper serves both.
			WriteKey(stream, field, Wire.Varint);
			ProtocolParser.WriteUInt64(stream, (ulong)value);
		}

		public static void Serialize(Stream stream, UserArenaBattle instance)
		{
			// Each kill bonus is written into a scratch stream borrowed from the pool first, so its
			// length can go ahead of it.
			var msField = ProtocolParser.Stack.Pop();
			WriteNumber(stream, 1, instance.SeasonId);
			WriteNumber(stream, 2, instance.OldRank);
			WriteNumber(stream, 3, instance.CurrentRank);
			WriteNumber(stream, 4, instance.OldPoint);
			WriteNumber(stream, 5, instance.CurrentPoint);
			WriteNumber(stream, 6, instance.Win);
			WriteNumber(stream, 7, instance.Lose);
			WriteNumber(stream, 8, instance.Draw);
			WriteNumber(stream, 9, instance.MaxDamage);
			WriteText(stream, 10, instance.ArenaClass);
			WriteNumber(stream, 11, instance.BattlePoint);
			WriteNumber(stream, 12, instance.BattlePointOrigin);
			WriteNumber(stream, 13, instance.SuperWin);
			WriteNumber(stream, 14, instance.SuperWinPoint);
			WriteNumber(stream, 15, instance.TimePoint);
			WriteNumber(stream, 16, instance.BoostPoint);
			WriteText(stream, 17, instance.WinType);
			WriteText(stream, 18, instance.Winner);
			WriteNumber(stream, 19, instance.TotalDamage);
			WriteNumber(stream, 20, instance.TotalDamageEnemy);
			// A null bonus list writes nothing, and the readers then hand back an empty list.
			if (instance.KillMonsterBonusPoint != null)
			{
				foreach (KillMonsterPoint item in instance.KillMonsterBonusPoint)
				{
					// The scratch stream is reused for every bonus, so it is cleared first to
					// measure only the current one.
					msField.SetLength(0);
					// A null monster id is left out of the bonus, while the point is always
					// written.
					WriteText(msField, 1, item.UserMonsterId);
					WriteNumber(msField, 2, item.KillMonsterPt);
					WriteKey(stream, 21, Wire.LengthDelimited);
					// The size is taken after the bonus body is complete, because the length has
					// to be written before the body.
					uint size = (uint)msField.Length;
					ProtocolParser.WriteUInt32(stream, size);
					// GetBuffer may return more bytes than were written, so exactly size bytes are
					// copied.
					stream.Write(msField.GetBuffer(), 0, (int)size);
				}
			}
			WriteNumber(stream, 22, instance.BestPoint);
			WriteNumber(stream, 23, instance.LastBestPoint);
			if (instance.MergedDiedUserMonsterIds != null)
			{
				foreach (string item in instance.MergedDiedUserMonsterIds)
					WriteText(stream, 24, item ?? string.Empty);
			}
			WriteNumber(stream, 25, instance.NextPlayOffPoint);
			WriteNumber(stream, 26, instance.PlayOffWin);
			WriteNumber(stream, 27, instance.PlayOffLose);
			WriteNumber(stream, 28, instance.PlayOffDraw);
			WriteNumber(stream, 29, instance.TimeToUpMaster);
			WriteNumber(stream, 30, instance.TotalPlayOffMatch);
			WriteNumber(stream, 31, instance.TotalPlayOffWin);
			WriteText(stream, 32, instance.StatusLeague);
			WriteText(stream, 33, instance.JustUpStatus);
			WriteNumber(stream, 34, instance.PlayOffTimes);
			WriteNumber(stream, 35, instance.StarterThreshold);
			WriteNumber(stream, 36, instance.StepThreshold);
			WriteText(stream, 37, instance.ActiveBotRuleType);
			WriteText(stream, 38, instance.ConditionBotRule1);
			WriteNumber(stream, 39, instance.LoseAccumulate);
			WriteNumber(stream, 40, instance.LoseContinue);
			WriteNumber(stream, 41, instance.LastTimeLose);
			WriteNumber(stream, 42, instance.BotBattlesRemaining);
			WriteNumber(stream, 43, instance.ActiveBotTimeRule1);
			WriteNumber(stream, 44, instance.ActiveBotTimeRule2);
			// Returns the borrowed scratch stream to the shared pool for other serializers.
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(UserArenaBattle instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, UserArenaBattle instance)
		{
			// The record is built into a temporary array first, so its byte count can be written
			// before it.
			byte[] buffer = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
