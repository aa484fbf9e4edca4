/*
 * Converts a battle fighter between its properties and the protocol buffer wire format. Every
 * Deserialize overload ends in ReadFields with a byte limit: -1 means read to the end of the
 * stream, otherwise the limit is the current position plus a given or prefixed length. ReadFields
 * dispatches on field numbers 1 to 53. Serialize writes those same numbers as precomputed keys,
 * borrowing a scratch MemoryStream from ProtocolParser.Stack to measure each nested message before
 * writing its length. SerializeToBytes and SerializeLengthDelimited build on Serialize, so a field
 * number in ReadFields and its key in Serialize must always be changed together.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;
namespace BattleProto
{
	/// <summary>
	/// Wire form of one battle fighter (Battle.Character): identity, side, stats, turn counters,
	/// skills and statuses, so a synced or resumed battle rebuilds the same fighter. Master data travels
	/// by id and is looked up again on the reading side.
	/// </summary>
	[global::System.Serializable]
	public class Character
	{
		public Character()
		{
		}

		/// <summary>
		/// Field 1, a length-delimited UTF-8 string; when null it is left out on write, and a read
		/// that never meets field 1 leaves it null.
		/// </summary>
		public string Code { get; set; }

		public string PlayerId { get; set; }

		public string OwnerId { get; set; }

		// Battle.TeamEnum as int
		public int Team { get; set; }

		// AttributeTypeEnum as int
		public int Attribute { get; set; }

		public string ClassId { get; set; }

		public int Priority { get; set; }

		public string MonsterItemId { get; set; }

		public string MonsterItem2Id { get; set; }

		/// <summary>
		/// Field 10, sent as a varint of the value cast to ulong, so a negative Hp costs ten bytes
		/// but still reads back to the same long.
		/// </summary>
		public long Hp { get; set; }

		public long MaxHp { get; set; }

		public int RandomSpeed { get; set; }

		public int CurrentTurnNum { get; set; }

		public int MaxTurnNum { get; set; }

		public int CountTurn { get; set; }

		/// <summary>
		/// Field 16, a nested message; when a read meets it and a PreparationEffect is already set,
		/// the new bytes are merged into that object rather than replacing it.
		/// </summary>
		public BattleProto.PreparationEffect PreparationReaction { get; set; }

		public int DisableCycle { get; set; }

		public string BotMonsterId { get; set; }

		public int IdxScenarios { get; set; }

		public string MasterMonsterId { get; set; }

		public BattleProto.UserMonster UserMonster { get; set; }

		/// <summary>
		/// Field 22, repeated: each skill is written under its own key and appended in stream order
		/// on read.
		/// </summary>
		public List<BattleProto.Skill> ActiveSkills { get; set; }

		public List<string> PassiveSkillIds { get; set; }

		public List<BattleProto.State> StatusList { get; set; }

		public List<BattleProto.State> RemoveStatusList { get; set; }

		/// <summary>
		/// Field 26, one varint per key, both on write and on read.
		/// </summary>
		public List<int> IgnoreIdxScenarios { get; set; }

		public string MasterEnemyId { get; set; }

		public string SpecialSkillId { get; set; }

		public BattleProto.Reward DropReward { get; set; }

		/// <summary>
		/// Field 30, written on every Serialize, even when false.
		/// </summary>
		public bool IsBoss { get; set; }

		public int Level { get; set; }

		public long Atk { get; set; }

		public long Def { get; set; }

		public long Spd { get; set; }

		public long Spd2 { get; set; }

		public long Spd3 { get; set; }

		public int ConsecutiveDamageUnit { get; set; }

		public int ConsecutiveDamageAoe { get; set; }

		public List<BattleProto.PassiveEffectResult> PassiveEffectList { get; set; }

		public List<BattleProto.ChangeParameter> ChangeParameters { get; set; }

		/// <summary>
		/// Fields 41 to 44 use the fixed 64-bit wire type: eight raw bytes after the key rather
		/// than a varint.
		/// </summary>
		public double PersonalityAtk { get; set; }

		public double PersonalityDef { get; set; }

		public double PersonalitySpd { get; set; }

		public double PersonalityHp { get; set; }

		public long HighestDamage { get; set; }

		public int HighestFeverHit { get; set; }

		public string SkillHighestDamage { get; set; }

		public int TotalCycle { get; set; }

		public long TotalDamage { get; set; }

		public int TotalMiss { get; set; }

		public int TotalKill { get; set; }

		public int TotalKillWithNormalSkill { get; set; }

		public int TotalRouletteCycle { get; set; }

		/// <summary>
		/// Builds a new instance and reads until the stream ends, so the stream must hold this
		/// message and nothing after it.
		/// </summary>
		public static Character Deserialize(Stream stream)
		{
			var instance = new Character();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Reads a varint byte count first and stops there, which lets a Character sit inside a
		/// larger stream.
		/// </summary>
		public static Character DeserializeLengthDelimited(Stream stream)
		{
			var instance = new Character();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// For callers that already know the byte count and have consumed any prefix themselves.
		/// </summary>
		public static Character DeserializeLength(Stream stream, int length)
		{
			var instance = new Character();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// The buffer must hold exactly one message with no length prefix.
		/// </summary>
		public static Character Deserialize(byte[] buffer)
		{
			var instance = new Character();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges into an existing instance: scalar and string fields present in the buffer
		/// overwrite, list fields append to what the instance already holds.
		/// </summary>
		public static Character Deserialize(byte[] buffer, Character instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads to the end of the stream; nested use goes through the length-prefixed form.
		/// </summary>
		public static Character Deserialize(Stream stream, Character instance)
		{
			// -1 tells ReadFields to stop cleanly at end of stream instead of at a byte count.
			return ReadFields(stream, -1, instance);
		}

		public static Character DeserializeLengthDelimited(Stream stream, Character instance)
		{
			// The limit is measured from Position after the prefix, so the stream must report
			// Position; for example, a prefix of 20 that ends at position 7 gives a limit of 27.
			long length = ProtocolParser.ReadUInt32(stream);
			return ReadFields(stream, stream.Position + length, instance);
		}

		public static Character DeserializeLength(Stream stream, int length, Character instance)
		{
			// Same limit rule as the prefixed form, with the count supplied by the caller.
			return ReadFields(stream, stream.Position + length, instance);
		}

		/// <summary>
		/// Reads fields until the limit (or the end of the stream when the limit is -1). Repeated
		/// fields are appended to their list, which is created when missing; unknown fields are
		/// skipped so newer senders can add fields.
		/// </summary>
		static Character ReadFields(Stream stream, long limit, Character instance)
		{
			// The lists are created before the loop so repeated fields can be appended, and they
			// come back as empty lists, never null, even when the message has none; lists already
			// on a reused instance are kept and added to.
			if (instance.ActiveSkills == null)
				instance.ActiveSkills = new List<BattleProto.Skill>();
			if (instance.PassiveSkillIds == null)
				instance.PassiveSkillIds = new List<string>();
			if (instance.StatusList == null)
				instance.StatusList = new List<BattleProto.State>();
			if (instance.RemoveStatusList == null)
				instance.RemoveStatusList = new List<BattleProto.State>();
			if (instance.IgnoreIdxScenarios == null)
				instance.IgnoreIdxScenarios = new List<int>();
			if (instance.PassiveEffectList == null)
				instance.PassiveEffectList = new List<BattleProto.PassiveEffectResult>();
			if (instance.ChangeParameters == null)
				instance.ChangeParameters = new List<BattleProto.ChangeParameter>();
			while (true)
			{
				// With a limit of 27, the loop ends only at exactly position 27; being at 28 means
				// a field's encoded length carried the read past the message, which is treated as
				// corrupt.
				if (limit >= 0 && stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// Running out of bytes is a normal end only for the unlimited read; inside a
				// length-limited read it means the data was cut short.
				if (keyByte == -1)
				{
					if (limit < 0)
						break;
					throw new EndOfStreamException();
				}
				// ReadKey finishes the varint key from its first byte, splitting it into field
				// number and wire type; keys for fields 16 and above take two bytes.
				Key k = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (k.Field)
				{
					// Protocol buffers never assign field number 0, so seeing it means the reader
					// has lost its place in the stream.
					case 0:
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					case 1:
						instance.Code = ProtocolParser.ReadString(stream);
						continue;
					case 2:
						instance.PlayerId = ProtocolParser.ReadString(stream);
						continue;
					case 3:
						instance.OwnerId = ProtocolParser.ReadString(stream);
						continue;
					case 4:
						// The varint comes back as ulong and is cast down to int, which undoes the
						// sign extension Serialize applied: ten bytes written for -1 read back as
						// -1.
						instance.Team = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 5:
						instance.Attribute = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 6:
						instance.ClassId = ProtocolParser.ReadString(stream);
						continue;
					case 7:
						instance.Priority = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 8:
						instance.MonsterItemId = ProtocolParser.ReadString(stream);
						continue;
					case 9:
						instance.MonsterItem2Id = ProtocolParser.ReadString(stream);
						continue;
					case 10:
						// Casting the ulong back to long restores negative values written by
						// Serialize.
						instance.Hp = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 11:
						instance.MaxHp = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 12:
						instance.RandomSpeed = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 13:
						instance.CurrentTurnNum = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 14:
						instance.MaxTurnNum = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 15:
						instance.CountTurn = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						// Reading a message field again merges into the existing object instead of
						// discarding it, as protocol buffers require for repeated occurrences of a
						// message field.
						if (instance.PreparationReaction == null)
							instance.PreparationReaction = BattleProto.PreparationEffect.DeserializeLengthDelimited(stream);
						else
							BattleProto.PreparationEffect.DeserializeLengthDelimited(stream, instance.PreparationReaction);
						continue;
					case 17:
						instance.DisableCycle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.BotMonsterId = ProtocolParser.ReadString(stream);
						continue;
					case 19:
						instance.IdxScenarios = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 20:
						instance.MasterMonsterId = ProtocolParser.ReadString(stream);
						continue;
					case 21:
						if (instance.UserMonster == null)
							instance.UserMonster = BattleProto.UserMonster.DeserializeLengthDelimited(stream);
						else
							BattleProto.UserMonster.DeserializeLengthDelimited(stream, instance.UserMonster);
						continue;
					case 22:
						// Each occurrence of field 22 is one length-prefixed Skill; the list keeps
						// stream order.
						instance.ActiveSkills.Add(BattleProto.Skill.DeserializeLengthDelimited(stream));
						continue;
					case 23:
						instance.PassiveSkillIds.Add(ProtocolParser.ReadString(stream));
						continue;
					case 24:
						instance.StatusList.Add(BattleProto.State.DeserializeLengthDelimited(stream));
						continue;
					case 25:
						instance.RemoveStatusList.Add(BattleProto.State.DeserializeLengthDelimited(stream));
						continue;
					case 26:
						// Each value here arrives under its own key, matching how Serialize writes
						// this list.
						instance.IgnoreIdxScenarios.Add((int)ProtocolParser.ReadUInt64(stream));
						continue;
					case 27:
						instance.MasterEnemyId = ProtocolParser.ReadString(stream);
						continue;
					case 28:
						instance.SpecialSkillId = ProtocolParser.ReadString(stream);
						continue;
					case 29:
						if (instance.DropReward == null)
							instance.DropReward = BattleProto.Reward.DeserializeLengthDelimited(stream);
						else
							BattleProto.Reward.DeserializeLengthDelimited(stream, instance.DropReward);
						continue;
					case 30:
						// Field 30 is a varint read as a bool.
						instance.IsBoss = ProtocolParser.ReadBool(stream);
						continue;
					case 31:
						instance.Level = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.Atk = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 33:
						instance.Def = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 34:
						instance.Spd = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 35:
						instance.Spd2 = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 36:
						instance.Spd3 = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 37:
						instance.ConsecutiveDamageUnit = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 38:
						instance.ConsecutiveDamageAoe = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 39:
						instance.PassiveEffectList.Add(BattleProto.PassiveEffectResult.DeserializeLengthDelimited(stream));
						continue;
					case 40:
						instance.ChangeParameters.Add(BattleProto.ChangeParameter.DeserializeLengthDelimited(stream));
						continue;
					case 41:
						// Reads eight bytes as a little-endian double; the BinaryReader wraps the
						// same stream, so the next key is read straight after those bytes.
						instance.PersonalityAtk = new BinaryReader(stream).ReadDouble();
						continue;
					case 42:
						instance.PersonalityDef = new BinaryReader(stream).ReadDouble();
						continue;
					case 43:
						instance.PersonalitySpd = new BinaryReader(stream).ReadDouble();
						continue;
					case 44:
						instance.PersonalityHp = new BinaryReader(stream).ReadDouble();
						continue;
					case 45:
						instance.HighestDamage = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 46:
						instance.HighestFeverHit = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 47:
						instance.SkillHighestDamage = ProtocolParser.ReadString(stream);
						continue;
					case 48:
						instance.TotalCycle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 49:
						instance.TotalDamage = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						instance.TotalMiss = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 51:
						instance.TotalKill = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 52:
						instance.TotalKillWithNormalSkill = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 53:
						instance.TotalRouletteCycle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// SkipKey uses the wire type in the key to step over the value, so fields
						// this reader does not know are dropped instead of ending the read.
						ProtocolParser.SkipKey(stream, k);
						continue;
				}
			}
			// Fields absent from the stream keep whatever value the instance already had, so a new
			// instance shows 0, false or null for them.
			return instance;
		}

		/// <summary>
		/// Null strings, messages and lists are left out; numbers and flags are always written.
		/// </summary>
		public static void Serialize(Stream stream, Character instance)
		{
			// The scratch buffer is taken from the shared pool and handed back at the end of the
			// method.
			var msField = ProtocolParser.Stack.Pop();
			if (instance.Code != null)
			{
				// Key 10 is field 1 shifted left three bits with wire type 2 (length-delimited):
				// 1×8+2.
				ProtocolParser.WriteUInt32(stream, 10);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Code));
			}
			if (instance.PlayerId != null)
			{
				ProtocolParser.WriteUInt32(stream, 18);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.PlayerId));
			}
			if (instance.OwnerId != null)
			{
				ProtocolParser.WriteUInt32(stream, 26);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.OwnerId));
			}
			// Key 32 is field 4 with wire type 0 (varint): 4×8+0; numeric fields are always
			// written, so a zero costs two bytes here.
			ProtocolParser.WriteUInt32(stream, 32);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Team);
			ProtocolParser.WriteUInt32(stream, 40);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Attribute);
			if (instance.ClassId != null)
			{
				ProtocolParser.WriteUInt32(stream, 50);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.ClassId));
			}
			ProtocolParser.WriteUInt32(stream, 56);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Priority);
			if (instance.MonsterItemId != null)
			{
				ProtocolParser.WriteUInt32(stream, 66);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.MonsterItemId));
			}
			if (instance.MonsterItem2Id != null)
			{
				ProtocolParser.WriteUInt32(stream, 74);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.MonsterItem2Id));
			}
			ProtocolParser.WriteUInt32(stream, 80);
			// A negative long cast to ulong has its top bit set and is written as a full ten-byte
			// varint.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Hp);
			ProtocolParser.WriteUInt32(stream, 88);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxHp);
			ProtocolParser.WriteUInt32(stream, 96);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.RandomSpeed);
			ProtocolParser.WriteUInt32(stream, 104);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.CurrentTurnNum);
			ProtocolParser.WriteUInt32(stream, 112);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxTurnNum);
			ProtocolParser.WriteUInt32(stream, 120);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.CountTurn);
			if (instance.PreparationReaction != null)
			{
				// Key 130 is 16×8+2; being over 127 it is written as the two-byte varint 0x82
				// 0x01.
				ProtocolParser.WriteUInt32(stream, 130);
				// Clearing the scratch buffer first keeps bytes from an earlier nested message out
				// of this one's length and body.
				msField.SetLength(0);
				BattleProto.PreparationEffect.Serialize(msField, instance.PreparationReaction);
				// The nested length is only known after serializing into the scratch buffer, which
				// is why the body is not written straight to the output stream.
				ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
				// WriteTo copies the whole scratch buffer, which after SetLength(0) holds only
				// this nested message.
				msField.WriteTo(stream);
			}
			ProtocolParser.WriteUInt32(stream, 136);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.DisableCycle);
			if (instance.BotMonsterId != null)
			{
				ProtocolParser.WriteUInt32(stream, 146);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.BotMonsterId));
			}
			ProtocolParser.WriteUInt32(stream, 152);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.IdxScenarios);
			if (instance.MasterMonsterId != null)
			{
				ProtocolParser.WriteUInt32(stream, 162);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.MasterMonsterId));
			}
			if (instance.UserMonster != null)
			{
				ProtocolParser.WriteUInt32(stream, 170);
				msField.SetLength(0);
				BattleProto.UserMonster.Serialize(msField, instance.UserMonster);
				ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
				msField.WriteTo(stream);
			}
			if (instance.ActiveSkills != null)
			{
				// Key 178 is 22×8+2 and is written once per element; an empty list writes nothing
				// and reads back as an empty list.
				foreach (var i in instance.ActiveSkills)
				{
					ProtocolParser.WriteUInt32(stream, 178);
					msField.SetLength(0);
					BattleProto.Skill.Serialize(msField, i);
					ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
					msField.WriteTo(stream);
				}
			}
			if (instance.PassiveSkillIds != null)
			{
				foreach (var i in instance.PassiveSkillIds)
				{
					ProtocolParser.WriteUInt32(stream, 186);
					// WriteBytes writes the UTF-8 byte count before the bytes, so the length is in
					// bytes, not characters.
					ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(i));
				}
			}
			if (instance.StatusList != null)
			{
				foreach (var i in instance.StatusList)
				{
					ProtocolParser.WriteUInt32(stream, 194);
					msField.SetLength(0);
					BattleProto.State.Serialize(msField, i);
					ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
					msField.WriteTo(stream);
				}
			}
			if (instance.RemoveStatusList != null)
			{
				foreach (var i in instance.RemoveStatusList)
				{
					ProtocolParser.WriteUInt32(stream, 202);
					msField.SetLength(0);
					BattleProto.State.Serialize(msField, i);
					ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
					msField.WriteTo(stream);
				}
			}
			if (instance.IgnoreIdxScenarios != null)
			{
				foreach (var i in instance.IgnoreIdxScenarios)
				{
					// Key 208 is 26×8+0: each value is a separate varint with its own key.
					ProtocolParser.WriteUInt32(stream, 208);
					ProtocolParser.WriteUInt64(stream, (ulong)i);
				}
			}
			if (instance.MasterEnemyId != null)
			{
				ProtocolParser.WriteUInt32(stream, 218);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.MasterEnemyId));
			}
			if (instance.SpecialSkillId != null)
			{
				ProtocolParser.WriteUInt32(stream, 226);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.SpecialSkillId));
			}
			if (instance.DropReward != null)
			{
				ProtocolParser.WriteUInt32(stream, 234);
				msField.SetLength(0);
				BattleProto.Reward.Serialize(msField, instance.DropReward);
				ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
				msField.WriteTo(stream);
			}
			ProtocolParser.WriteUInt32(stream, 240);
			// Key 240 is 30×8+0, a varint holding 0 or 1.
			ProtocolParser.WriteBool(stream, instance.IsBoss);
			ProtocolParser.WriteUInt32(stream, 248);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Level);
			ProtocolParser.WriteUInt32(stream, 256);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Atk);
			ProtocolParser.WriteUInt32(stream, 264);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Def);
			ProtocolParser.WriteUInt32(stream, 272);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Spd);
			ProtocolParser.WriteUInt32(stream, 280);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Spd2);
			ProtocolParser.WriteUInt32(stream, 288);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Spd3);
			ProtocolParser.WriteUInt32(stream, 296);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.ConsecutiveDamageUnit);
			ProtocolParser.WriteUInt32(stream, 304);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.ConsecutiveDamageAoe);
			if (instance.PassiveEffectList != null)
			{
				foreach (var i in instance.PassiveEffectList)
				{
					ProtocolParser.WriteUInt32(stream, 314);
					msField.SetLength(0);
					BattleProto.PassiveEffectResult.Serialize(msField, i);
					ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
					msField.WriteTo(stream);
				}
			}
			if (instance.ChangeParameters != null)
			{
				foreach (var i in instance.ChangeParameters)
				{
					ProtocolParser.WriteUInt32(stream, 322);
					msField.SetLength(0);
					BattleProto.ChangeParameter.Serialize(msField, i);
					ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
					msField.WriteTo(stream);
				}
			}
			// Key 329 is 41×8+1, wire type 1 (fixed 64-bit); BitConverter yields the double's
			// eight bytes, written with no length prefix.
			ProtocolParser.WriteUInt32(stream, 329);
			stream.Write(System.BitConverter.GetBytes(instance.PersonalityAtk), 0, 8);
			ProtocolParser.WriteUInt32(stream, 337);
			stream.Write(System.BitConverter.GetBytes(instance.PersonalityDef), 0, 8);
			ProtocolParser.WriteUInt32(stream, 345);
			stream.Write(System.BitConverter.GetBytes(instance.PersonalitySpd), 0, 8);
			ProtocolParser.WriteUInt32(stream, 353);
			stream.Write(System.BitConverter.GetBytes(instance.PersonalityHp), 0, 8);
			ProtocolParser.WriteUInt32(stream, 360);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.HighestDamage);
			ProtocolParser.WriteUInt32(stream, 368);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.HighestFeverHit);
			if (instance.SkillHighestDamage != null)
			{
				ProtocolParser.WriteUInt32(stream, 378);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.SkillHighestDamage));
			}
			ProtocolParser.WriteUInt32(stream, 384);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalCycle);
			ProtocolParser.WriteUInt32(stream, 392);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalDamage);
			ProtocolParser.WriteUInt32(stream, 400);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalMiss);
			ProtocolParser.WriteUInt32(stream, 408);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalKill);
			ProtocolParser.WriteUInt32(stream, 416);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalKillWithNormalSkill);
			ProtocolParser.WriteUInt32(stream, 424);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalRouletteCycle);
			// The scratch buffer goes back to the pool for the next Serialize call.
			ProtocolParser.Stack.Push(msField);
		}

		/// <summary>
		/// Serializes into a fresh MemoryStream; ToArray returns a copy that outlives the disposed
		/// stream.
		/// </summary>
		public static byte[] SerializeToBytes(Character instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, Character instance)
		{
			// The message is serialized first because its byte count must be written before it; a
			// 300-byte message gets the two-byte prefix 0xAC 0x02.
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
}
