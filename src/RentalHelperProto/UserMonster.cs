/*
 * Holds one monster owned by a user and converts it to and from the protocol buffers wire format
 * through the SilentOrbit parser. The deserializer families differ only in where a message ends:
 * at the end of the stream, after a varint length prefix, or after a length the caller gives. Each
 * one first makes sure ActiveSkillList exists and resets PersonalityType to CAREFREE, then reads
 * tagged fields in a loop until that end. Serialize writes the fields in field-number order and
 * borrows a scratch stream from the parser's shared Stack to measure each nested skill entry. A
 * few read-only properties derive progress and display state from Level and OverLimitLevel; one of
 * them looks up master monster data.
 */
using System;
using System.Collections.Generic;
using static CommonObj;
using static BattleProto.ItemNumProto;

namespace RentalHelperProto
{
	/// <summary>
	/// Plain data object in which every stored value sits in a private backing field behind a
	/// get/set property, so the protobuf readers below fill it through the public setters.
	/// </summary>
	[System.Serializable]
	public class UserMonster
	{
		/// <summary>
		/// Leaves the skill list null; the deserializers create it when it is missing, and
		/// Serialize writes nothing for a null list.
		/// </summary>
		public UserMonster () {}
		
		/// <summary>
		/// Field 1 on the wire, with key byte 10 = (1 &lt;&lt; 3) | 2 for a length-delimited
		/// string; it is written only when not null.
		/// </summary>
		private string _Id;
		public string Id
		{
			get { return this._Id; }
			set { this._Id = value; }
		}

		/// <summary>
		/// Field 2, key byte 18; also the key IsMaxLevel uses to find the master record, so it must
		/// be set before that property is read.
		/// </summary>
		private string _MonsterId;
		public string MonsterId
		{
			get { return this._MonsterId; }
			set { this._MonsterId = value; }
		}

		/// <summary>
		/// Rarity through RebirthDef are fields 3 to 15 in declaration order, all varints except
		/// the skill list at 7; each scalar is written even when it is zero.
		/// </summary>
		private int _Rarity;
		public int Rarity
		{
			get { return this._Rarity; }
			set { this._Rarity = value; }
		}

		private int _Level;
		public int Level
		{
			get { return this._Level; }
			set { this._Level = value; }
		}

		private long _Exp;
		public long Exp
		{
			get { return this._Exp; }
			set { this._Exp = value; }
		}

		/// <summary>
		/// Field 6; IsMaxLimit, OverLimitLevelExceptZero and StateLimitMonster below all derive
		/// their values from it, and they treat 99 as the cap.
		/// </summary>
		private long _OverLimitLevel;
		public long OverLimitLevel
		{
			get { return this._OverLimitLevel; }
			set { this._OverLimitLevel = value; }
		}

		/// <summary>
		/// Repeated field 7, key byte 58; each entry is a length-prefixed ItemNum message, and
		/// deserializing into an existing instance appends to this list instead of replacing it.
		/// </summary>
		private List<ItemNum> _ActiveSkillList;
		public List<ItemNum> ActiveSkillList
		{
			get { return this._ActiveSkillList; }
			set { this._ActiveSkillList = value; }
		}

		/// <summary>
		/// Field 8; every deserializer sets it to CAREFREE before reading, so a message without
		/// field 8 yields CAREFREE even when the instance held another value.
		/// </summary>
		private PersonalityTypeEnum _PersonalityType;
		public PersonalityTypeEnum PersonalityType
		{
			get { return this._PersonalityType; }
			set { this._PersonalityType = value; }
		}

		private long _EffortHp;
		public long EffortHp
		{
			get { return this._EffortHp; }
			set { this._EffortHp = value; }
		}

		private long _EffortAtk;
		public long EffortAtk
		{
			get { return this._EffortAtk; }
			set { this._EffortAtk = value; }
		}

		private long _EffortDef;
		public long EffortDef
		{
			get { return this._EffortDef; }
			set { this._EffortDef = value; }
		}

		private long _EffortSpeed;
		public long EffortSpeed
		{
			get { return this._EffortSpeed; }
			set { this._EffortSpeed = value; }
		}

		private long _RebirthHp;
		public long RebirthHp
		{
			get { return this._RebirthHp; }
			set { this._RebirthHp = value; }
		}

		private long _RebirthAtk;
		public long RebirthAtk
		{
			get { return this._RebirthAtk; }
			set { this._RebirthAtk = value; }
		}

		private long _RebirthDef;
		public long RebirthDef
		{
			get { return this._RebirthDef; }
			set { this._RebirthDef = value; }
		}

		/// <summary>
		/// Field 16 is the first whose key no longer fits in one byte: (16 &lt;&lt; 3) | 0 = 128
		/// needs the two varint bytes 128, 1, so the readers reach it through ReadKey in the
		/// default branch.
		/// </summary>
		private long _RebirthSpeed;
		public long RebirthSpeed
		{
			get { return this._RebirthSpeed; }
			set { this._RebirthSpeed = value; }
		}

		/// <summary>
		/// Fields 17 and 18 are length-delimited strings with the two-byte keys 138, 1 and 146, 1;
		/// each is written only when not null.
		/// </summary>
		private string _ItemId;
		public string ItemId
		{
			get { return this._ItemId; }
			set { this._ItemId = value; }
		}

		private string _ItemId2;
		public string ItemId2
		{
			get { return this._ItemId2; }
			set { this._ItemId2 = value; }
		}

		/// <summary>
		/// Field 19, a varint with the two-byte key 152, 1, since (19 &lt;&lt; 3) | 0 = 152.
		/// </summary>
		private int _Awake;
		public int Awake
		{
			get { return this._Awake; }
			set { this._Awake = value; }
		}

		/// <summary>
		/// Fetches the master monster record by MonsterId through CRUDFactory on every read, then
		/// compares. A level at or above that record's MaxLevel counts as maxed, so a Level past
		/// the cap still reports true.
		/// </summary>
		public bool IsMaxLevel
		{
			get
			{
				return this.Level >= CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById(this.MonsterId).MaxLevel;
			}
		}
		
		/// <summary>
		/// True only at exactly 99; a value of 100 reports false.
		/// </summary>
		public bool IsMaxLimit
		{
			get
			{
				return OverLimitLevel == 99;
			}
		}
		
		/// <summary>
		/// Display suffix: 0 gives an empty string and 7 gives "+7".
		/// </summary>
		public string OverLimitLevelExceptZero
		{
			get
			{
				return this.OverLimitLevel != 0 ? "+" + this.OverLimitLevel.ToString() : "";
			}
		}

		/// <summary>
		/// Bands are 10–29 BRONZE, 30–59 SILVER and 60–98 GOLD; anything else, including 0–9, 99
		/// itself and negatives, falls to NONE. For example, 45 fails the first test because 45
		/// &lt; 30 is false, then passes the second and gives SILVER.
		/// </summary>
		public StateOverLimit StateLimitMonster
		{
			get
			{
				if (this.OverLimitLevel >= 10 && this.OverLimitLevel < 30)
				{
					return StateOverLimit.BRONZE;
				}
				else if (this.OverLimitLevel >= 30 && this.OverLimitLevel < 60)
				{
					return StateOverLimit.SILVER;
				}
				else if (this.OverLimitLevel >= 60 && this.OverLimitLevel < 99)
				{
					return StateOverLimit.GOLD;
				}
				else
				{
					return StateOverLimit.NONE;
				}
			}
		}
		
		/// <summary>
		/// Values rise with the band, from 0 for NONE to 3 for GOLD.
		/// </summary>
		public enum StateOverLimit
		{
			NONE = 0,
			BRONZE = 1,
			SILVER = 2,
			GOLD =3,
		}

		/// <summary>
		/// Reads until the stream reports its end, so every byte left in the stream is parsed as
		/// part of this one message.
		/// </summary>
		public static UserMonster Deserialize(System.IO.Stream stream)
		{
		UserMonster instance = new UserMonster();
		Deserialize(stream, instance);
		return instance;
		}

		/// <summary>
		/// Expects a varint byte count before the message body; this pairs with
		/// SerializeLengthDelimited.
		/// </summary>
		public static UserMonster DeserializeLengthDelimited(System.IO.Stream stream)
		{
		UserMonster instance = new UserMonster();
		DeserializeLengthDelimited(stream, instance);
		return instance;
		}

		/// <summary>
		/// For callers that already know the body size and have consumed any prefix themselves.
		/// </summary>
		public static UserMonster DeserializeLength(System.IO.Stream stream, int length)
		{
		UserMonster instance = new UserMonster();
		DeserializeLength(stream, length, instance);
		return instance;
		}

		/// <summary>
		/// Wraps the array in a stream, so the whole array is read as one message.
		/// </summary>
		public static UserMonster Deserialize(byte[] buffer)
		{
		UserMonster instance = new UserMonster();
		using (var ms = new System.IO.MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
		}

		/// <summary>
		/// Merges into a caller-supplied instance: fields absent from the buffer keep their earlier
		/// values, and skill entries are appended.
		/// </summary>
		public static UserMonster Deserialize(byte[] buffer, UserMonster instance)
		{
		using (var ms = new System.IO.MemoryStream(buffer))
			Deserialize(ms, instance);
		return instance;
		}

		/// <summary>
		/// Reads one key byte at a time. Keys for fields 1 to 15 fit in one byte and are matched
		/// directly; for example, 24 = (3 &lt;&lt; 3) | 0 is Rarity as a varint. Any other byte
		/// goes to ReadKey, which decodes a multi-byte key for fields 16 to 19 or for an unknown
		/// field. End of stream (-1) is the normal finish here.
		/// </summary>
		public static UserMonster Deserialize(System.IO.Stream stream, UserMonster instance)
		{
			// Creating the list only when missing is what makes repeated calls on one instance
			// append.
			if(instance.ActiveSkillList == null)
				instance.ActiveSkillList = new List<ItemNum>();
			instance.PersonalityType = PersonalityTypeEnum.CAREFREE;
			while (true)
			{
				int b = stream.ReadByte();
				switch (b)
				{
					case -1:
						return instance;
					case 10:
						instance.Id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.MonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						// Varints are read as 64-bit values and narrowed. Serialize writes an int
						// through a sign-extending cast to ulong, so -1 goes out as all ones and
						// comes back as -1.
						instance.Rarity = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.Level = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.Exp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.OverLimitLevel = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						// Each skill entry carries its own length prefix, which ItemNum's
						// length-delimited reader consumes before it reads the body.
						instance.ActiveSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.PersonalityType = (PersonalityTypeEnum)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.EffortHp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.EffortAtk = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.EffortDef = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 96:
						instance.EffortSpeed = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 104:
						instance.RebirthHp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.RebirthAtk = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 120:
						instance.RebirthDef = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
					{
						// ReadKey combines this first byte with any following varint bytes into a
						// field number and a wire type.
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)b, stream);
						switch (key.Field)
						{
							// Field number 0 is invalid in the format, so the stream is misaligned
							// or corrupt at this point.
							case 0:
								throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							// The known two-byte fields are accepted only with their expected wire
							// type.
							case 16:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
								{
									instance.RebirthSpeed = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 17:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
								{
									instance.ItemId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 18:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
								{
									instance.ItemId2 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 19:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
								{
									instance.Awake = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							// Unknown fields are skipped according to their wire type, so messages
							// that carry extra fields still parse.
							default:
								SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
								break;
						}
						// Leaving the outer switch returns to the loop for the next key.
						break;
					}
				}
			}
		}

		/// <summary>
		/// Reads a varint length first, then parses until Position reaches the end of that body, so
		/// the stream must support Position. Example: a prefix byte 5 at position 0 leaves Position
		/// at 1, so the limit is 6 and the body occupies bytes 1 to 5.
		/// </summary>
		public static UserMonster DeserializeLengthDelimited(System.IO.Stream stream, UserMonster instance)
		{
			if(instance.ActiveSkillList == null)
				instance.ActiveSkillList = new List<ItemNum>();
			instance.PersonalityType = PersonalityTypeEnum.CAREFREE;
			long limit = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message; going past it means a field ran
				// across the boundary, and the read is rejected.
				if(stream.Position >= limit)
				{
					if (stream.Position == limit)
						return instance;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int b = stream.ReadByte();
				switch (b)
				{
					// Here the stream ending before the limit is an error, unlike in the unbounded
					// reader.
					case -1:
						throw new System.IO.EndOfStreamException();
					case 10:
						instance.Id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.MonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.Rarity = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.Level = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.Exp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.OverLimitLevel = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						instance.ActiveSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.PersonalityType = (PersonalityTypeEnum)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.EffortHp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.EffortAtk = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.EffortDef = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 96:
						instance.EffortSpeed = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 104:
						instance.RebirthHp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.RebirthAtk = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 120:
						instance.RebirthDef = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
					{
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)b, stream);
						switch (key.Field)
						{
							case 0:
								throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							case 16:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
								{
									instance.RebirthSpeed = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 17:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
								{
									instance.ItemId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 18:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
								{
									instance.ItemId2 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 19:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
								{
									instance.Awake = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							default:
								SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Uses the same bounded loop as the length-delimited reader, but the limit is the current
		/// Position plus the caller's length, and no prefix is read.
		/// </summary>
		public static UserMonster DeserializeLength(System.IO.Stream stream, int length, UserMonster instance)
		{
			if(instance.ActiveSkillList == null)
				instance.ActiveSkillList = new List<ItemNum>();
			instance.PersonalityType = PersonalityTypeEnum.CAREFREE;
			long limit = stream.Position + length;
			while (true)
			{
				if(stream.Position >= limit)
				{
					if (stream.Position == limit)
						return instance;
					else
						throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int b = stream.ReadByte();
				switch (b)
				{
					case -1:
						throw new System.IO.EndOfStreamException();
					case 10:
						instance.Id = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.MonsterId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.Rarity = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.Level = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.Exp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.OverLimitLevel = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 58:
						instance.ActiveSkillList.Add(ItemNum.DeserializeLengthDelimited(stream));
						continue;
					case 64:
						instance.PersonalityType = (PersonalityTypeEnum)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.EffortHp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.EffortAtk = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.EffortDef = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 96:
						instance.EffortSpeed = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 104:
						instance.RebirthHp = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.RebirthAtk = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 120:
						instance.RebirthDef = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					default:
					{
						var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)b, stream);
						switch (key.Field)
						{
							case 0:
								throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							case 16:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
								{
									instance.RebirthSpeed = (long)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 17:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
								{
									instance.ItemId = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 18:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
								{
									instance.ItemId2 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 19:
								if(key.WireType == SilentOrbit.ProtocolBuffers.Wire.Varint)
								{
									instance.Awake = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							default:
								SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Writes the fields in ascending number order. Null strings and a null skill list are
		/// omitted, but every numeric and enum field is written even when zero.
		/// </summary>
		public static void Serialize(System.IO.Stream stream, UserMonster instance)
		{
			// Borrows a scratch stream from the parser's shared pool; the last line of the method
			// hands it back.
			var msField = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.Id != null)
			{
				stream.WriteByte(10);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Id));
			}
			if (instance.MonsterId != null)
			{
				stream.WriteByte(18);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.MonsterId));
			}
			stream.WriteByte(24);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Rarity);
			stream.WriteByte(32);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Level);
			stream.WriteByte(40);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Exp);
			stream.WriteByte(48);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.OverLimitLevel);
			if (instance.ActiveSkillList != null)
			{
				foreach (var instance_a in instance.ActiveSkillList)
				{
					stream.WriteByte(58);
					// Resets the scratch stream so that each entry's length counts only that
					// entry.
					msField.SetLength(0);
					ItemNum.Serialize(msField, instance_a);
					// The entry body is serialized first so its byte count can be written as the
					// length prefix ahead of it; only sizea_ bytes of the scratch buffer are then
					// copied out.
					uint sizea_ = (uint)msField.Length;
					SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, sizea_);
					stream.Write(msField.GetBuffer(), 0, (int)sizea_);
				}
			}
			stream.WriteByte(64);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.PersonalityType);
			stream.WriteByte(72);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffortHp);
			stream.WriteByte(80);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffortAtk);
			stream.WriteByte(88);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffortDef);
			stream.WriteByte(96);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffortSpeed);
			stream.WriteByte(104);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthHp);
			stream.WriteByte(112);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthAtk);
			stream.WriteByte(120);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthDef);
			// Two-byte key for field 16: the first byte holds the low seven bits (0) with the
			// continuation bit set, and the 1 carries 1 << 7, giving 128 = (16 << 3) | 0.
			stream.WriteByte(128);
			stream.WriteByte(1);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RebirthSpeed);
			if (instance.ItemId != null)
			{
				stream.WriteByte(138);
				stream.WriteByte(1);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.ItemId));
			}
			if (instance.ItemId2 != null)
			{
				stream.WriteByte(146);
				stream.WriteByte(1);
				SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.ItemId2));
			}
			stream.WriteByte(152);
			stream.WriteByte(1);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Awake);
			// Returns the scratch stream to the pool so later calls can reuse it.
			SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
		}

		/// <summary>
		/// Collects the message in a fresh in-memory stream and copies it out as an array.
		/// </summary>
		public static byte[] SerializeToBytes(UserMonster instance)
		{
			using (var ms = new System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Serializes to an array first because the length must come before the body; the prefix is
		/// a varint, which is what DeserializeLengthDelimited reads.
		/// </summary>
		public static void SerializeLengthDelimited(System.IO.Stream stream, UserMonster instance)
		{
			var data = UserMonster.SerializeToBytes(instance);
			SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
}
