/*
 * Reads and writes an EffectResult record in the protocol buffers wire format, using the
 * SilentOrbit ProtocolParser helpers for varints, strings and keys. Every Deserialize overload
 * funnels into one of three loops that differ only in where they stop: at the end of the stream,
 * at a varint length prefix, or at a byte count the caller gives. Each loop merges into the
 * instance it is handed. Repeated fields append, nested messages are updated in place and scalars
 * take the last value seen. Serialize writes fields in ascending field order through a pooled
 * scratch MemoryStream, which it must return to ProtocolParser.Stack when done.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;
using System.Text;

namespace BattleProto
{
	/// <summary>
	/// List properties stay null after construction. The Deserialize loops allocate them, and
	/// Serialize skips any that are still null.
	/// </summary>
	[System.Serializable]
	public class EffectResult
	{

		public EffectResult() { }
		/// <summary>
		/// Field 1, a length-delimited nested message that is written only when non-null.
		/// </summary>
		public BattleProto.Character CurCharacter { get; set; }
		
		public BattleProto.Character Target { get; set; }
		
		public string Skill { get; set; }
		
		public string SkillEffect { get; set; }
		
		/// <summary>
		/// Field 5, repeated. Each element travels as its own keyed, length-prefixed entry rather
		/// than as one packed block.
		/// </summary>
		public List<PassiveEffectResult> PassiveEffect { get; set; }
		
		/// <summary>
		/// Fields 6 to 10 are varints written even when zero. A negative int is sign-extended to 64
		/// bits on write, so -1 takes ten bytes and is cast back to -1 on read.
		/// </summary>
		public int Parameter { get; set; }
		
		/// <summary>
		/// Field 7 keeps all 64 bits through the long-to-ulong casts in both directions.
		/// </summary>
		public long Value { get; set; }
		
		public int NumCycle { get; set; }
		
		public int Gold { get; set; }
		
		public int SpecialSkillTurn { get; set; }
		
		public List<BattleProto.State> AddState { get; set; }
		
		/// <summary>
		/// Field 12, repeated varints written with one key per element.
		/// </summary>
		public List<int> RemoveStateType { get; set; }
		
		public bool IsCritical { get; set; }
		
		public bool IsDisable { get; set; }
		
		public bool IsPreparation { get; set; }
		
		public bool IsSuccessRate { get; set; }
		
		/// <summary>
		/// Field 17, a 4-byte little-endian float carried with the fixed32 wire type through
		/// BinaryReader and BinaryWriter.
		/// </summary>
		public float ResistanceAttribute { get; set; }
		
		public BattleProto.Skill UnFrezzeSkill { get; set; }
		
		/// <summary>
		/// Fields 19 and 20 are UTF-8 strings. A null string is omitted on write, so a reader
		/// merging into an existing instance leaves the property untouched rather than setting it
		/// to null.
		/// </summary>
		public string CurCharCode { get; set; }
		
		public string TargetCode { get; set; }
		
		public int ItemEffectType { get; set; }
		
		public int ResultType { get; set; }
		
		public bool SkipShowDamage { get; set; }
		
		public BattleProto.Skill RainbowSkill { get; set; }
		
		public bool IsRebirth { get; set; }
		
		public bool IsSkipShowEffect { get; set; }
		
		/// <summary>
		/// Field 27, repeated varints. Like the other lists, it is appended to, not replaced, when
		/// decoding into a reused instance.
		/// </summary>
		public List<int> FilledRainBow { get; set; }
		
		public int MinusHp { get; set; }

		/// <summary>
		/// Reads a fresh instance until the stream reports end of data, so it consumes everything
		/// left in the stream. Use the length-delimited form when more data follows the message.
		/// </summary>
		public static EffectResult Deserialize(Stream stream)
		{
			EffectResult instance = new EffectResult();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Reads a varint byte count first and stops exactly there. This is the counterpart of
		/// SerializeLengthDelimited.
		/// </summary>
		public static EffectResult DeserializeLengthDelimited(Stream stream)
		{
			EffectResult instance = new EffectResult();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// Like the length-delimited form, except the caller supplies the byte count, so no prefix
		/// is read.
		/// </summary>
		public static EffectResult DeserializeLength(Stream stream, int length)
		{
			EffectResult instance = new EffectResult();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Wraps the buffer in a MemoryStream and treats the whole array as one message.
		/// </summary>
		public static EffectResult Deserialize(byte[] buffer)
		{
			EffectResult instance = new EffectResult();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges the buffer into an existing instance. Lists gain entries and nested messages are
		/// updated in place, while scalar fields absent from the buffer keep their old values.
		/// </summary>
		public static EffectResult Deserialize(byte[] buffer, EffectResult instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Unbounded merge loop. A clean end of stream between fields is its only normal exit.
		/// </summary>
		public static EffectResult Deserialize(Stream stream, EffectResult instance)
		{
			// The BinaryReader wraps the same stream and is used only for the fixed32 float, so
			// its reads and the direct stream reads share one position.
			BinaryReader br = new BinaryReader(stream);
			// Lists are created up front so the append cases below need no null checks. Lists that
			// already exist are kept and appended to.
			if (instance.PassiveEffect == null)
				instance.PassiveEffect = new List<PassiveEffectResult>();
			if (instance.AddState == null)
				instance.AddState = new List<BattleProto.State>();
			if (instance.RemoveStateType == null)
				instance.RemoveStateType = new List<int>();
			if (instance.FilledRainBow == null)
				instance.FilledRainBow = new List<int>();
			while (true)
			{
				// A single byte covers every key for fields 1 to 15, because the field number
				// shifted left by three, plus a wire type of at most 7, stays below 128.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				
				// Fast path: the key byte is the field number shifted left by three, OR the wire
				// type. So 10 is field 1 length-delimited, 48 is field 6 varint and 120 is field
				// 15 varint.
				switch (keyByte)
				{
					// Merging into an existing nested object lets a message that repeats this
					// field combine its parts instead of replacing them.
					case 10:
						if (instance.CurCharacter == null)
							instance.CurCharacter = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.CurCharacter);
						continue;
					case 18:
						if (instance.Target == null)
							instance.Target = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Target);
						continue;
					case 26:
						// For scalar and string fields, the last occurrence on the wire wins.
						instance.Skill = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.SkillEffect = ProtocolParser.ReadString(stream);
						continue;
					case 42:
						// Each occurrence adds one element, so the order on the wire becomes the
						// list order.
						instance.PassiveEffect.Add(PassiveEffectResult.DeserializeLengthDelimited(stream));
						continue;
					case 48:
						// The varint is read as 64 bits and truncated to int, which undoes the
						// sign extension applied on write.
						instance.Parameter = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.Value = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.NumCycle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.SpecialSkillTurn = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 90:
						instance.AddState.Add(BattleProto.State.DeserializeLengthDelimited(stream));
						continue;
					case 96:
						// Repeated varint in unpacked form: each element arrives with its own key
						// byte 96.
						instance.RemoveStateType.Add((int)ProtocolParser.ReadUInt64(stream));
						continue;
					case 104:
						instance.IsCritical = ProtocolParser.ReadBool(stream);
						continue;
					case 112:
						instance.IsDisable = ProtocolParser.ReadBool(stream);
						continue;
					case 120:
						instance.IsPreparation = ProtocolParser.ReadBool(stream);
						continue;
					// Keys that are not one of the fixed bytes above are decoded in full here.
					// This includes every field from 16 upward, whose keys take two varint bytes.
					default:
						// ReadKey receives the already-consumed first byte along with the stream.
						// For example, bytes 141 then 1 give 13 + 1*128 = 141, which is field
						// 141>>3 = 17 with wire type 141&7 = 5 (fixed32).
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						// These case labels are field numbers, not key bytes. So case 18 here is
						// field 18 and is unrelated to key byte 18 (field 2) in the outer switch.
						switch (key.Field)
						{
							// Field 0 is never valid in the format, so reaching it means the
							// reader is out of step with the data.
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
							// Each branch assigns only when the wire type matches the one the
							// serializer uses for that field.
							case 16:
								if(key.WireType == Wire.Varint)
								{
									instance.IsSuccessRate = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 17:
								if(key.WireType == Wire.Fixed32)
								{
									// Reads exactly four bytes for the float, matching the fixed32
									// wire type.
									instance.ResistanceAttribute = br.ReadSingle();
									continue;
								}
								break;
							
							case 18:
								if(key.WireType == Wire.LengthDelimited)
								{
									if (instance.UnFrezzeSkill == null)
										instance.UnFrezzeSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
									else
										BattleProto.Skill.DeserializeLengthDelimited(stream, instance.UnFrezzeSkill);
									continue;
								}
								break;
							
							case 19:
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.CurCharCode = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							
							case 20:
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.TargetCode = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							
							case 21:
								if(key.WireType == Wire.Varint)
								{
									instance.ItemEffectType = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							
							case 22:
								if(key.WireType == Wire.Varint)
								{
									instance.ResultType = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							
							case 23:
								if(key.WireType == Wire.Varint)
								{
									instance.SkipShowDamage = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 24:
								if(key.WireType == Wire.LengthDelimited)
								{
									if (instance.RainbowSkill == null)
										instance.RainbowSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
									else
										BattleProto.Skill.DeserializeLengthDelimited(stream, instance.RainbowSkill);
									continue;
								}
								break;
							
							case 25:
								if(key.WireType == Wire.Varint)
								{
									instance.IsRebirth = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 26:
								if(key.WireType == Wire.Varint)
								{
									instance.IsSkipShowEffect = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 27:
								if(key.WireType == Wire.Varint)
								{
									instance.FilledRainBow.Add((int)ProtocolParser.ReadUInt64(stream));
									continue;
								}
								break;
							
							case 28:
								if(key.WireType == Wire.Varint)
								{
									instance.MinusHp = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;

							// Unknown fields are skipped according to their wire type, so data
							// carrying extra fields still decodes.
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						// Returns to the top of the while loop; the inner break only leaves the
						// inner switch.
						continue;
				}
			}
			
			// Reached only through the break on end of stream.
			return instance;
		}

		/// <summary>
		/// Same field handling as the unbounded loop, but the message ends at a byte count read as
		/// a varint prefix from the stream.
		/// </summary>
		public static EffectResult DeserializeLengthDelimited(Stream stream, EffectResult instance)
		{
			BinaryReader br = new BinaryReader(stream);
			if (instance.PassiveEffect == null)
				instance.PassiveEffect = new List<PassiveEffectResult>();
			if (instance.AddState == null)
				instance.AddState = new List<BattleProto.State>();
			if (instance.RemoveStateType == null)
				instance.RemoveStateType = new List<int>();
			if (instance.FilledRainBow == null)
				instance.FilledRainBow = new List<int>();
			// Example: with the stream at position 0 and a prefix byte of 5, Position is 1 after
			// the read, so limit is 6 and exactly five payload bytes belong to this message.
			long length = ProtocolParser.ReadUInt32(stream);
			// Reading Position requires a stream that supports seeking; other streams throw
			// NotSupportedException here.
			long limit = stream.Position + length;
			while (true)
			{
				// Landing exactly on limit ends the message. Overshooting means a field's payload
				// crossed the boundary, and that is reported rather than ignored.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new ProtocolBufferException("Read past max limit");
				}
				// Running out of data before limit is an error here, unlike the unbounded loop,
				// where it is the normal end.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				
				switch (keyByte)
				{
					case 10:
						if (instance.CurCharacter == null)
							instance.CurCharacter = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.CurCharacter);
						continue;
					case 18:
						if (instance.Target == null)
							instance.Target = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Target);
						continue;
					case 26:
						instance.Skill = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.SkillEffect = ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.PassiveEffect.Add(PassiveEffectResult.DeserializeLengthDelimited(stream));
						continue;
					case 48:
						instance.Parameter = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.Value = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.NumCycle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.SpecialSkillTurn = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 90:
						instance.AddState.Add(BattleProto.State.DeserializeLengthDelimited(stream));
						continue;
					case 96:
						instance.RemoveStateType.Add((int)ProtocolParser.ReadUInt64(stream));
						continue;
					case 104:
						instance.IsCritical = ProtocolParser.ReadBool(stream);
						continue;
					case 112:
						instance.IsDisable = ProtocolParser.ReadBool(stream);
						continue;
					case 120:
						instance.IsPreparation = ProtocolParser.ReadBool(stream);
						continue;
					default:
						// Same two-byte key handling as the unbounded loop, with field numbers
						// rather than key bytes as the case labels.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
							case 16:
								if(key.WireType == Wire.Varint)
								{
									instance.IsSuccessRate = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 17:
								if(key.WireType == Wire.Fixed32)
								{
									instance.ResistanceAttribute = br.ReadSingle();
									continue;
								}
								break;
							
							case 18:
								if(key.WireType == Wire.LengthDelimited)
								{
									if (instance.UnFrezzeSkill == null)
										instance.UnFrezzeSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
									else
										BattleProto.Skill.DeserializeLengthDelimited(stream, instance.UnFrezzeSkill);
									continue;
								}
								break;
							
							case 19:
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.CurCharCode = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							
							case 20:
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.TargetCode = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							
							case 21:
								if(key.WireType == Wire.Varint)
								{
									instance.ItemEffectType = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							
							case 22:
								if(key.WireType == Wire.Varint)
								{
									instance.ResultType = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							
							case 23:
								if(key.WireType == Wire.Varint)
								{
									instance.SkipShowDamage = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 24:
								if(key.WireType == Wire.LengthDelimited)
								{
									if (instance.RainbowSkill == null)
										instance.RainbowSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
									else
										BattleProto.Skill.DeserializeLengthDelimited(stream, instance.RainbowSkill);
									continue;
								}
								break;
							
							case 25:
								if(key.WireType == Wire.Varint)
								{
									instance.IsRebirth = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 26:
								if(key.WireType == Wire.Varint)
								{
									instance.IsSkipShowEffect = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 27:
								if(key.WireType == Wire.Varint)
								{
									instance.FilledRainBow.Add((int)ProtocolParser.ReadUInt64(stream));
									continue;
								}
								break;
							
							case 28:
								if(key.WireType == Wire.Varint)
								{
									instance.MinusHp = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;

							default:
								// Skipped unknown fields still count toward the limit, because the
								// skip advances the stream position.
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
			
			// Reached only when the position lands exactly on limit.
			return instance;
		}

		/// <summary>
		/// Caller-sized variant: no prefix is read, so length must be the payload size alone. A
		/// length of zero returns at once with only the empty lists allocated.
		/// </summary>
		public static EffectResult DeserializeLength(Stream stream, int length, EffectResult instance)
		{
			BinaryReader br = new BinaryReader(stream);
			if (instance.PassiveEffect == null)
				instance.PassiveEffect = new List<PassiveEffectResult>();
			if (instance.AddState == null)
				instance.AddState = new List<BattleProto.State>();
			if (instance.RemoveStateType == null)
				instance.RemoveStateType = new List<int>();
			if (instance.FilledRainBow == null)
				instance.FilledRainBow = new List<int>();
			// The count runs from the stream's current position, taken before any byte of the
			// message is read.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new ProtocolBufferException("Read past max limit");
				}
				// A premature end of data inside the stated length throws rather than returning a
				// partial record silently.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				
				switch (keyByte)
				{
					case 10:
						if (instance.CurCharacter == null)
							instance.CurCharacter = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.CurCharacter);
						continue;
					case 18:
						if (instance.Target == null)
							instance.Target = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Target);
						continue;
					case 26:
						instance.Skill = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.SkillEffect = ProtocolParser.ReadString(stream);
						continue;
					case 42:
						instance.PassiveEffect.Add(PassiveEffectResult.DeserializeLengthDelimited(stream));
						continue;
					case 48:
						instance.Parameter = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.Value = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.NumCycle = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 72:
						instance.Gold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.SpecialSkillTurn = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 90:
						instance.AddState.Add(BattleProto.State.DeserializeLengthDelimited(stream));
						continue;
					case 96:
						instance.RemoveStateType.Add((int)ProtocolParser.ReadUInt64(stream));
						continue;
					case 104:
						instance.IsCritical = ProtocolParser.ReadBool(stream);
						continue;
					case 112:
						instance.IsDisable = ProtocolParser.ReadBool(stream);
						continue;
					case 120:
						instance.IsPreparation = ProtocolParser.ReadBool(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						// Field numbers 16 to 28 are matched here exactly as in the other two
						// loops, so a change to one loop must be repeated in all three.
						switch (key.Field)
						{
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
							case 16:
								if(key.WireType == Wire.Varint)
								{
									instance.IsSuccessRate = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 17:
								if(key.WireType == Wire.Fixed32)
								{
									instance.ResistanceAttribute = br.ReadSingle();
									continue;
								}
								break;
							
							case 18:
								if(key.WireType == Wire.LengthDelimited)
								{
									if (instance.UnFrezzeSkill == null)
										instance.UnFrezzeSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
									else
										BattleProto.Skill.DeserializeLengthDelimited(stream, instance.UnFrezzeSkill);
									continue;
								}
								break;
							
							case 19:
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.CurCharCode = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							
							case 20:
								if(key.WireType == Wire.LengthDelimited)
								{
									instance.TargetCode = ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							
							case 21:
								if(key.WireType == Wire.Varint)
								{
									instance.ItemEffectType = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							
							case 22:
								if(key.WireType == Wire.Varint)
								{
									instance.ResultType = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							
							case 23:
								if(key.WireType == Wire.Varint)
								{
									instance.SkipShowDamage = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 24:
								if(key.WireType == Wire.LengthDelimited)
								{
									if (instance.RainbowSkill == null)
										instance.RainbowSkill = BattleProto.Skill.DeserializeLengthDelimited(stream);
									else
										BattleProto.Skill.DeserializeLengthDelimited(stream, instance.RainbowSkill);
									continue;
								}
								break;
							
							case 25:
								if(key.WireType == Wire.Varint)
								{
									instance.IsRebirth = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 26:
								if(key.WireType == Wire.Varint)
								{
									instance.IsSkipShowEffect = ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							
							case 27:
								if(key.WireType == Wire.Varint)
								{
									instance.FilledRainBow.Add((int)ProtocolParser.ReadUInt64(stream));
									continue;
								}
								break;
							
							case 28:
								if(key.WireType == Wire.Varint)
								{
									instance.MinusHp = (int)ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;

							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						continue;
				}
			}
			
			// Reached only when the position lands exactly on limit.
			return instance;
		}

		/// <summary>
		/// Writes every field of instance to stream in ascending field-number order. Scalars always
		/// go out, even when zero or false, while null strings, nested messages and lists are
		/// omitted.
		/// </summary>
		public static void Serialize(Stream stream, EffectResult instance)
		{
			// The BinaryWriter is used only for the float, which it writes as four little-endian
			// bytes.
			BinaryWriter bw = new BinaryWriter(stream);
			// Scratch buffer borrowed from a shared pool. Each nested message is serialized into
			// it first, so its length can be written before its bytes.
			var ms = ProtocolParser.Stack.Pop();
			if (instance.CurCharacter != null)
			{
				stream.WriteByte(10);
				// Clearing the length rather than allocating lets one buffer serve every nested
				// message in turn.
				ms.SetLength(0);
				BattleProto.Character.Serialize(ms, instance.CurCharacter);
				// Example: a nested Character of 12 bytes gives ms.Length 12, written as the
				// one-byte varint 12 followed by those 12 bytes.
				uint lengthCurCharacter = (uint)ms.Length;
				ProtocolParser.WriteUInt32(stream, lengthCurCharacter);
				// GetBuffer exposes the backing array, which may be larger than the data, so only
				// the first length bytes are copied.
				stream.Write(ms.GetBuffer(), 0, (int)lengthCurCharacter);
			}
			if (instance.Target != null)
			{
				stream.WriteByte(18);
				ms.SetLength(0);
				BattleProto.Character.Serialize(ms, instance.Target);
				uint lengthTarget = (uint)ms.Length;
				ProtocolParser.WriteUInt32(stream, lengthTarget);
				stream.Write(ms.GetBuffer(), 0, (int)lengthTarget);
			}
			if (instance.Skill != null)
			{
				stream.WriteByte(26);
				// The string goes out as its UTF-8 bytes, so multi-byte characters make the
				// payload longer than the character count.
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.Skill));
			}
			if (instance.SkillEffect != null)
			{
				stream.WriteByte(34);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.SkillEffect));
			}
			if (instance.PassiveEffect != null)
			{
				// One key and one length prefix per element, in list order, which the reader's Add
				// calls restore.
				foreach (var i in instance.PassiveEffect)
				{
					stream.WriteByte(42);
					ms.SetLength(0);
					PassiveEffectResult.Serialize(ms, i);
					uint lengthPassiveEffect = (uint)ms.Length;
					ProtocolParser.WriteUInt32(stream, lengthPassiveEffect);
					stream.Write(ms.GetBuffer(), 0, (int)lengthPassiveEffect);
				}
			}
			// Scalars have no default-value check, so a zero is written too. For example,
			// Parameter 0 costs the two bytes 48, 0.
			stream.WriteByte(48);
			// The ulong cast sign-extends negatives: -1 becomes ten varint bytes, and the reader's
			// int cast recovers -1.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Parameter);
			stream.WriteByte(56);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Value);
			stream.WriteByte(64);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.NumCycle);
			stream.WriteByte(72);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Gold);
			stream.WriteByte(80);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.SpecialSkillTurn);
			if (instance.AddState != null)
			{
				foreach (var i in instance.AddState)
				{
					stream.WriteByte(90);
					ms.SetLength(0);
					BattleProto.State.Serialize(ms, i);
					uint lengthAddState = (uint)ms.Length;
					ProtocolParser.WriteUInt32(stream, lengthAddState);
					stream.Write(ms.GetBuffer(), 0, (int)lengthAddState);
				}
			}
			if (instance.RemoveStateType != null)
			{
				foreach (var i in instance.RemoveStateType)
				{
					stream.WriteByte(96);
					// Each element gets its own key byte 96, matching the unpacked form the reader
					// expects.
					ProtocolParser.WriteUInt64(stream, (ulong)i);
				}
			}
			stream.WriteByte(104);
			ProtocolParser.WriteBool(stream, instance.IsCritical);
			stream.WriteByte(112);
			ProtocolParser.WriteBool(stream, instance.IsDisable);
			stream.WriteByte(120);
			ProtocolParser.WriteBool(stream, instance.IsPreparation);
			// Fields 16 and up need two key bytes. 16 shifted left by three is 128, which as a
			// varint is 128 then 1.
			stream.WriteByte(128);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.IsSuccessRate);
			// The bytes 141, 1 are the varint key for field 17 with wire type 5 (fixed32),
			// followed by the four float bytes below.
			stream.WriteByte(141);
			stream.WriteByte(1);
			bw.Write(instance.ResistanceAttribute);
			if (instance.UnFrezzeSkill != null)
			{
				// The bytes 146, 1 are field 18, length-delimited. The scratch buffer is reused as
				// for the nested fields above.
				stream.WriteByte(146);
				stream.WriteByte(1);
				ms.SetLength(0);
				BattleProto.Skill.Serialize(ms, instance.UnFrezzeSkill);
				uint lengthUnFrezzeSkill = (uint)ms.Length;
				ProtocolParser.WriteUInt32(stream, lengthUnFrezzeSkill);
				stream.Write(ms.GetBuffer(), 0, (int)lengthUnFrezzeSkill);
			}
			if (instance.CurCharCode != null)
			{
				// The bytes 154, 1 are field 19 with the length-delimited wire type that strings
				// use.
				stream.WriteByte(154);
				stream.WriteByte(1);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.CurCharCode));
			}
			if (instance.TargetCode != null)
			{
				stream.WriteByte(162);
				stream.WriteByte(1);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.TargetCode));
			}
			// Fields 21 and 22 use varint keys 168 and 176, each followed by the continuation byte
			// 1.
			stream.WriteByte(168);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.ItemEffectType);
			stream.WriteByte(176);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.ResultType);
			stream.WriteByte(184);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.SkipShowDamage);
			if (instance.RainbowSkill != null)
			{
				// Field 24 key. It follows the same nested-message pattern with the same scratch
				// buffer.
				stream.WriteByte(194);
				stream.WriteByte(1);
				ms.SetLength(0);
				BattleProto.Skill.Serialize(ms, instance.RainbowSkill);
				uint lengthRainbowSkill = (uint)ms.Length;
				ProtocolParser.WriteUInt32(stream, lengthRainbowSkill);
				stream.Write(ms.GetBuffer(), 0, (int)lengthRainbowSkill);
			}
			stream.WriteByte(200);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.IsRebirth);
			stream.WriteByte(208);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.IsSkipShowEffect);
			if (instance.FilledRainBow != null)
			{
				foreach (var i in instance.FilledRainBow)
				{
					// Every element repeats the two-byte key 216, 1 for field 27.
					stream.WriteByte(216);
					stream.WriteByte(1);
					ProtocolParser.WriteUInt64(stream, (ulong)i);
				}
			}
			// Field 28 is the last one written, so MinusHp always ends the serialized message.
			stream.WriteByte(224);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MinusHp);
			// Returns the scratch buffer to the pool. Any early return added above this line must
			// push it back as well.
			ProtocolParser.Stack.Push(ms);
		}

		/// <summary>
		/// Serializes into a fresh MemoryStream. ToArray copies just the written bytes, not the
		/// whole backing buffer.
		/// </summary>
		public static byte[] SerializeToBytes(EffectResult instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, EffectResult instance)
		{
			// The message is fully built first, because its byte count must be known before the
			// prefix is written.
			byte[] buffer = SerializeToBytes(instance);
			// Varint length prefix, which DeserializeLengthDelimited reads back to set its limit.
			ProtocolParser.WriteUInt32(stream, (uint) buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
	
}
