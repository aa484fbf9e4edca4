/*
 * Holds a 33-field message and converts it to and from the protocol buffer wire format using the
 * ProtocolParser helpers. There are three readers with the same field-decoding switch: Deserialize
 * reads until the stream ends, DeserializeLengthDelimited first reads a varint byte count, and
 * DeserializeLength takes that count from the caller. The other static overloads only create an
 * instance or wrap a byte array, then hand off to one of them. Each reader first resets five
 * fields to defaults and makes sure both lists exist, then dispatches key by key. Serialize writes
 * the fields in ascending field-number order, and SerializeToBytes and SerializeLengthDelimited
 * build on it.
 */
using Gameprotobuf;
using SilentOrbit.ProtocolBuffers;
using System;
using System.Collections.Generic;
using System.IO;

namespace Gameprotobuf
{

	[System.Serializable]
	public class SearchRoomMsg
	{
		/// <summary>
		/// Leaves both lists null; the readers create them, and Serialize skips a null list.
		/// </summary>
		public SearchRoomMsg()
		{
		}

		/// <summary>
		/// Field 1, length-delimited UTF-8 string; the only field Serialize refuses to write when
		/// null.
		/// </summary>
		public string UserId { get; set; }

		/// <summary>
		/// Field 2, unsigned varint, always written even when zero.
		/// </summary>
		public ulong UserPoint { get; set; }

		public string PointType { get; set; }

		public string LobbyId { get; set; }

		/// <summary>
		/// Field 5; every reader sets it to MULTI before parsing, so input without field 5 yields
		/// MULTI.
		/// </summary>
		public RoomType RoomType { get; set; }

		public string PassCode { get; set; }

		public bool AutoMatch { get; set; }

		public bool CheckFriend { get; set; }

		public long MinPoint { get; set; }

		public long MaxPoint { get; set; }

		/// <summary>
		/// Field 11, a repeated nested message; each element is its own tagged, length-prefixed
		/// entry on the wire.
		/// </summary>
		public List<SortedField> SortedFields { get; set; }

		public int WinRate { get; set; }

		/// <summary>
		/// Field 13, raw bytes written unchanged behind a length prefix and omitted when null.
		/// </summary>
		public byte[] UserCustomData { get; set; }

		/// <summary>
		/// Field 14, a repeated string with one key per element.
		/// </summary>
		public List<string> Attributes { get; set; }

		public string AttributeMonsterLeader { get; set; }

		/// <summary>
		/// From here on, fields 16 to 33 need two-byte keys on the wire.
		/// </summary>
		public int GachiStar { get; set; }

		public bool GachiLegend { get; set; }

		public int MaxTeamA { get; set; }

		public int MaxTeamB { get; set; }

		public string EventId { get; set; }

		/// <summary>
		/// Fields 21 to 25 are signed longs carried as unsigned varints; the casts in the readers
		/// and writer restore the sign.
		/// </summary>
		public long StartTime { get; set; }

		public long EndTime { get; set; }

		public long StatisticTime { get; set; }

		public long StartBlockTime { get; set; }

		public long EndBlockTime { get; set; }

		public bool RequireBot { get; set; }

		public bool PushMission { get; set; }

		public bool FirstSession { get; set; }

		public bool CheckGuild { get; set; }

		/// <summary>
		/// Field 30, string, omitted from the output when null.
		/// </summary>
		public string GuildId { get; set; }

		public bool IsPvpArenaRule { get; set; }

		public bool EnableBotRule1 { get; set; }

		public bool EnableBotRule2 { get; set; }

		/// <summary>
		/// Reads the whole stream as one message; use a length-delimited form when more data
		/// follows the message in the same stream.
		/// </summary>
		public static SearchRoomMsg Deserialize(Stream stream)
		{
			var instance = new SearchRoomMsg();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Expects a varint byte count before the body, which is the layout
		/// SerializeLengthDelimited writes.
		/// </summary>
		public static SearchRoomMsg DeserializeLengthDelimited(Stream stream)
		{
			var instance = new SearchRoomMsg();
			SearchRoomMsg.DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// For callers that already know the body size; stops exactly length bytes past the current
		/// position.
		/// </summary>
		public static SearchRoomMsg DeserializeLength(Stream stream, int length)
		{
			var instance = new SearchRoomMsg();
			SearchRoomMsg.DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Wraps the array in a MemoryStream, so the entire array is read as one body with no
		/// length prefix expected.
		/// </summary>
		public static SearchRoomMsg Deserialize(byte[] buffer)
		{
			var instance = new SearchRoomMsg();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the given instance instead of a new one; absent fields keep earlier values, apart
		/// from the five the stream reader resets, and repeated fields are appended to.
		/// </summary>
		public static SearchRoomMsg Deserialize(byte[] buffer, SearchRoomMsg instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Core reader: resets defaults, then loops key by key until ReadByte reports end of stream
		/// with -1; an end in the middle of a value is left to the ProtocolParser read calls.
		/// </summary>
		public static SearchRoomMsg Deserialize(Stream stream, SearchRoomMsg instance)
		{
			// Only these five fields are reset, so a reused instance keeps any other value whose
			// field is absent from the input.
			instance.RoomType = RoomType.MULTI;
			instance.AutoMatch = false;
			instance.CheckFriend = false;
			instance.MinPoint = 0L;
			instance.MaxPoint = 0L;
			// Lists are created only when null and never cleared, so entries read here land after
			// any the instance already held.
			if(instance.SortedFields == null)
				instance.SortedFields = new List<SortedField>();
			if(instance.Attributes == null)
				instance.Attributes = new List<string>();
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// Each case value is a whole one-byte key, (field number << 3) | wire type: 10 is
				// field 1 with wire type 2 (length-delimited), 40 is field 5 with wire type 0
				// (varint). Fields 1 to 15 fit in one key byte, so matching the byte checks field
				// and wire type together.
				switch (keyByte)
				{
					case 10:
						instance.UserId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.UserPoint = ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.PointType = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.LobbyId = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						// The varint is cast straight to the enum, so a number with no named
						// RoomType member is kept as is.
						instance.RoomType = (RoomType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						instance.PassCode = ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.AutoMatch = ProtocolParser.ReadBool(stream);
						continue;
					case 64:
						instance.CheckFriend = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						// A negative long is written as its 64-bit two's complement, so this cast
						// restores it: -5 travels as 18446744073709551611 and comes back as -5.
						instance.MinPoint = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.MaxPoint = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 90:
						// Each occurrence of key 90 carries one SortedField, so a list of three
						// arrives as three separate entries.
						instance.SortedFields.Add(SortedField.DeserializeLengthDelimited(stream));
						continue;
					case 96:
						// The cast keeps only the low 32 bits, which restores a negative int
						// written by Serialize; a value wider than int is truncated.
						instance.WinRate = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 106:
						instance.UserCustomData = ProtocolParser.ReadBytes(stream);
						continue;
					case 114:
						instance.Attributes.Add(ProtocolParser.ReadString(stream));
						continue;
					case 122:
						instance.AttributeMonsterLeader = ProtocolParser.ReadString(stream);
						continue;
					default:
						// Any other first byte is either an unmatched one-byte key or the start of
						// a multi-byte key; ReadKey finishes the varint and splits it into field
						// number and wire type. For example, bytes 128 then 1 decode to 16 << 3,
						// which is field 16, varint.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							// Field number 0 is not allowed in protocol buffers, so it signals
							// corrupt or misaligned input.
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							// For fields 16 to 33 the wire type is tested separately, because it
							// was not part of a matched byte.
							case 16:
								if(key.WireType != Wire.Varint)
									break;
								instance.GachiStar = (int)ProtocolParser.ReadUInt64(stream);
								
								continue;
							case 17:
								if(key.WireType != Wire.Varint)
									break;
								instance.GachiLegend = ProtocolParser.ReadBool(stream);
								
								continue;
							case 18:
								if(key.WireType != Wire.Varint)
									break;
								instance.MaxTeamA = (int)ProtocolParser.ReadUInt64(stream);
								
								continue;
							case 19:
								if(key.WireType != Wire.Varint)
									break;
								instance.MaxTeamB = (int)ProtocolParser.ReadUInt64(stream);
								
								continue;
							case 20:
								if(key.WireType != Wire.LengthDelimited)
									break;
								instance.EventId = ProtocolParser.ReadString(stream);
								
								continue;
							case 21:
								if(key.WireType != Wire.Varint)
									break;
								instance.StartTime = (long)ProtocolParser.ReadUInt64(stream);
								
								continue;
							case 22:
								if(key.WireType != Wire.Varint)
									break;
								instance.EndTime = (long)ProtocolParser.ReadUInt64(stream);
								
								continue;
							case 23:
								if(key.WireType != Wire.Varint)
									break;
								instance.StatisticTime = (long)ProtocolParser.ReadUInt64(stream);
								
								continue;
							case 24:
								if(key.WireType != Wire.Varint)
									break;
								instance.StartBlockTime = (long)ProtocolParser.ReadUInt64(stream);
								
								continue;
							case 25:
								if(key.WireType != Wire.Varint)
									break;
								instance.EndBlockTime = (long)ProtocolParser.ReadUInt64(stream);
								
								continue;
							case 26:
								if(key.WireType != Wire.Varint)
									break;
								instance.RequireBot = ProtocolParser.ReadBool(stream);
								
								continue;
							case 27:
								if(key.WireType != Wire.Varint)
									break;
								instance.PushMission = ProtocolParser.ReadBool(stream);
								
								continue;
							case 28:
								if(key.WireType != Wire.Varint)
									break;
								instance.FirstSession = ProtocolParser.ReadBool(stream);
								
								continue;
							case 29:
								if(key.WireType != Wire.Varint)
									break;
								instance.CheckGuild = ProtocolParser.ReadBool(stream);
								
								continue;
							case 30:
								if(key.WireType != Wire.LengthDelimited)
									break;
								instance.GuildId = ProtocolParser.ReadString(stream);
								
								continue;
							case 31:
								if(key.WireType != Wire.Varint)
									break;
								instance.IsPvpArenaRule = ProtocolParser.ReadBool(stream);
								
								continue;
							case 32:
								if(key.WireType != Wire.Varint)
									break;
								instance.EnableBotRule1 = ProtocolParser.ReadBool(stream);
								
								continue;
							case 33:
								if(key.WireType != Wire.Varint)
									break;
								instance.EnableBotRule2 = ProtocolParser.ReadBool(stream);
								
								continue;
							// Field numbers not listed are skipped according to their wire type,
							// so messages carrying extra fields still parse.
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						// Leaves the outer switch; the while loop then reads the next key.
						break;
				}
			}
		return instance;
		}

		/// <summary>
		/// Decodes fields the same way as the stream reader but is bounded: the body length comes
		/// from a leading varint, and reading stops at that position instead of at end of stream.
		/// </summary>
		public static SearchRoomMsg DeserializeLengthDelimited(Stream stream, SearchRoomMsg instance)
		{
			instance.RoomType = RoomType.MULTI;
			instance.AutoMatch = false;
			instance.CheckFriend = false;
			instance.MinPoint = 0L;
			instance.MaxPoint = 0L;
			if (instance.SortedFields == null)
				instance.SortedFields = new List<SortedField>();
			if (instance.Attributes == null)
				instance.Attributes = new List<string>();
			// limit becomes an absolute position: a prefix of 20, read when Position then stands
			// at 3, gives limit 23. This relies on stream.Position, so the stream must support it.
			long limit = ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on limit means the last field ended at the boundary; being past
				// it means a field's bytes ran beyond the declared length.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new ProtocolBufferException("Read past max limit");
				}
				// Here end of stream is an error, because the declared length promised more bytes.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.UserId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.UserPoint = ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.PointType = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.LobbyId = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.RoomType = (RoomType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						instance.PassCode = ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.AutoMatch = ProtocolParser.ReadBool(stream);
						continue;
					case 64:
						instance.CheckFriend = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						instance.MinPoint = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.MaxPoint = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 90:
						instance.SortedFields.Add(SortedField.DeserializeLengthDelimited(stream));
						continue;
					case 96:
						instance.WinRate = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 106:
						instance.UserCustomData = ProtocolParser.ReadBytes(stream);
						continue;
					case 114:
						instance.Attributes.Add(ProtocolParser.ReadString(stream));
						continue;
					case 122:
						instance.AttributeMonsterLeader = ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							case 16:
								if (key.WireType != Wire.Varint)
									break;
								instance.GachiStar = (int)ProtocolParser.ReadUInt64(stream);

								continue;
							case 17:
								if (key.WireType != Wire.Varint)
									break;
								instance.GachiLegend = ProtocolParser.ReadBool(stream);

								continue;
							case 18:
								if (key.WireType != Wire.Varint)
									break;
								instance.MaxTeamA = (int)ProtocolParser.ReadUInt64(stream);

								continue;
							case 19:
								if (key.WireType != Wire.Varint)
									break;
								instance.MaxTeamB = (int)ProtocolParser.ReadUInt64(stream);

								continue;
							case 20:
								if (key.WireType != Wire.LengthDelimited)
									break;
								instance.EventId = ProtocolParser.ReadString(stream);

								continue;
							case 21:
								if (key.WireType != Wire.Varint)
									break;
								instance.StartTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 22:
								if (key.WireType != Wire.Varint)
									break;
								instance.EndTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 23:
								if (key.WireType != Wire.Varint)
									break;
								instance.StatisticTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 24:
								if (key.WireType != Wire.Varint)
									break;
								instance.StartBlockTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 25:
								if (key.WireType != Wire.Varint)
									break;
								instance.EndBlockTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 26:
								if (key.WireType != Wire.Varint)
									break;
								instance.RequireBot = ProtocolParser.ReadBool(stream);

								continue;
							case 27:
								if (key.WireType != Wire.Varint)
									break;
								instance.PushMission = ProtocolParser.ReadBool(stream);

								continue;
							case 28:
								if (key.WireType != Wire.Varint)
									break;
								instance.FirstSession = ProtocolParser.ReadBool(stream);

								continue;
							case 29:
								if (key.WireType != Wire.Varint)
									break;
								instance.CheckGuild = ProtocolParser.ReadBool(stream);

								continue;
							case 30:
								if (key.WireType != Wire.LengthDelimited)
									break;
								instance.GuildId = ProtocolParser.ReadString(stream);

								continue;
							case 31:
								if (key.WireType != Wire.Varint)
									break;
								instance.IsPvpArenaRule = ProtocolParser.ReadBool(stream);

								continue;
							case 32:
								if (key.WireType != Wire.Varint)
									break;
								instance.EnableBotRule1 = ProtocolParser.ReadBool(stream);

								continue;
							case 33:
								if (key.WireType != Wire.Varint)
									break;
								instance.EnableBotRule2 = ProtocolParser.ReadBool(stream);

								continue;
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
				}
			}
			return instance;
		}

		/// <summary>
		/// Like DeserializeLengthDelimited, but the caller supplies the body length, so no prefix
		/// is read from the stream.
		/// </summary>
		public static SearchRoomMsg DeserializeLength(Stream stream, int length, SearchRoomMsg instance)
		{
			instance.RoomType = RoomType.MULTI;
			instance.AutoMatch = false;
			instance.CheckFriend = false;
			instance.MinPoint = 0L;
			instance.MaxPoint = 0L;
			if (instance.SortedFields == null)
				instance.SortedFields = new List<SortedField>();
			if (instance.Attributes == null)
				instance.Attributes = new List<string>();
			// With Position 100 and length 12 the loop stops at 112, leaving any bytes after that
			// for the caller.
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
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.UserId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.UserPoint = ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.PointType = ProtocolParser.ReadString(stream);
						continue;
					case 34:
						instance.LobbyId = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.RoomType = (RoomType)ProtocolParser.ReadUInt64(stream);
						continue;
					case 50:
						instance.PassCode = ProtocolParser.ReadString(stream);
						continue;
					case 56:
						instance.AutoMatch = ProtocolParser.ReadBool(stream);
						continue;
					case 64:
						instance.CheckFriend = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						instance.MinPoint = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.MaxPoint = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 90:
						instance.SortedFields.Add(SortedField.DeserializeLengthDelimited(stream));
						continue;
					case 96:
						instance.WinRate = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 106:
						instance.UserCustomData = ProtocolParser.ReadBytes(stream);
						continue;
					case 114:
						instance.Attributes.Add(ProtocolParser.ReadString(stream));
						continue;
					case 122:
						instance.AttributeMonsterLeader = ProtocolParser.ReadString(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							case 16:
								if (key.WireType != Wire.Varint)
									break;
								instance.GachiStar = (int)ProtocolParser.ReadUInt64(stream);

								continue;
							case 17:
								if (key.WireType != Wire.Varint)
									break;
								instance.GachiLegend = ProtocolParser.ReadBool(stream);

								continue;
							case 18:
								if (key.WireType != Wire.Varint)
									break;
								instance.MaxTeamA = (int)ProtocolParser.ReadUInt64(stream);

								continue;
							case 19:
								if (key.WireType != Wire.Varint)
									break;
								instance.MaxTeamB = (int)ProtocolParser.ReadUInt64(stream);

								continue;
							case 20:
								if (key.WireType != Wire.LengthDelimited)
									break;
								instance.EventId = ProtocolParser.ReadString(stream);

								continue;
							case 21:
								if (key.WireType != Wire.Varint)
									break;
								instance.StartTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 22:
								if (key.WireType != Wire.Varint)
									break;
								instance.EndTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 23:
								if (key.WireType != Wire.Varint)
									break;
								instance.StatisticTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 24:
								if (key.WireType != Wire.Varint)
									break;
								instance.StartBlockTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 25:
								if (key.WireType != Wire.Varint)
									break;
								instance.EndBlockTime = (long)ProtocolParser.ReadUInt64(stream);

								continue;
							case 26:
								if (key.WireType != Wire.Varint)
									break;
								instance.RequireBot = ProtocolParser.ReadBool(stream);

								continue;
							case 27:
								if (key.WireType != Wire.Varint)
									break;
								instance.PushMission = ProtocolParser.ReadBool(stream);

								continue;
							case 28:
								if (key.WireType != Wire.Varint)
									break;
								instance.FirstSession = ProtocolParser.ReadBool(stream);

								continue;
							case 29:
								if (key.WireType != Wire.Varint)
									break;
								instance.CheckGuild = ProtocolParser.ReadBool(stream);

								continue;
							case 30:
								if (key.WireType != Wire.LengthDelimited)
									break;
								instance.GuildId = ProtocolParser.ReadString(stream);

								continue;
							case 31:
								if (key.WireType != Wire.Varint)
									break;
								instance.IsPvpArenaRule = ProtocolParser.ReadBool(stream);

								continue;
							case 32:
								if (key.WireType != Wire.Varint)
									break;
								instance.EnableBotRule1 = ProtocolParser.ReadBool(stream);

								continue;
							case 33:
								if (key.WireType != Wire.Varint)
									break;
								instance.EnableBotRule2 = ProtocolParser.ReadBool(stream);

								continue;
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
				}
			}
			return instance;
		}

		/// <summary>
		/// Writes the body without a length prefix. Required and scalar fields are always written,
		/// even when zero or false; optional strings and byte arrays are written only when
		/// non-null. Nested messages need their length before their bytes, so each SortedField is
		/// first serialized into a scratch MemoryStream taken from ProtocolParser.Stack and pushed
		/// back at the end.
		/// </summary>
		public static void Serialize(Stream stream, SearchRoomMsg instance)
		{
			var msField = ProtocolParser.Stack.Pop();
		// UserId is the only field whose absence is an error; Serialize throws rather than write a
		// message without it.
		if (instance.UserId == null)
				throw new ArgumentNullException("UserId", "Required by proto specification.");
			// 10 is the key for field 1, length-delimited; the helper then writes the UTF-8 byte
			// count followed by the bytes.
			stream.WriteByte(10);
			ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			stream.WriteByte(16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.UserPoint);
			if (instance.PointType != null)
			{
				stream.WriteByte(26);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.PointType));
			}
			if (instance.LobbyId != null)
			{
				stream.WriteByte(34);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.LobbyId));
			}
			stream.WriteByte(40);
			// The enum is written as its underlying number, matching the cast in the readers.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.RoomType);
			if (instance.PassCode != null)
			{
				stream.WriteByte(50);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.PassCode));
			}
			stream.WriteByte(56);
			ProtocolParser.WriteBool(stream, instance.AutoMatch);
			stream.WriteByte(64);
			ProtocolParser.WriteBool(stream, instance.CheckFriend);
			stream.WriteByte(72);
			// The cast to ulong keeps the bit pattern, so a negative MinPoint becomes a ten-byte
			// varint that the readers cast back to long.
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MinPoint);
			stream.WriteByte(80);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPoint);
			if (instance.SortedFields != null)
				foreach(var instanceSortedFields in instance.SortedFields){
					stream.WriteByte(90);
					// SetLength(0) empties the shared buffer so each element's length counts only
					// its own bytes.
					msField.SetLength(0);
					SortedField.Serialize(msField, instanceSortedFields);
					uint msFieldLength = (uint)msField.Length;
					ProtocolParser.WriteUInt32(stream, msFieldLength);
					// GetBuffer returns the backing array, which can be longer than the data, so
					// only msFieldLength bytes are copied.
					stream.Write(msField.GetBuffer(), 0, (int)msFieldLength);
					
				}
			stream.WriteByte(96);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.WinRate);
			if (instance.UserCustomData != null)
			{
				stream.WriteByte(106);
				ProtocolParser.WriteBytes(stream, instance.UserCustomData);
			}
			// Each string becomes its own entry under key 114, so an empty list writes nothing and
			// a reader sees an empty list.
			if (instance.Attributes != null)
				foreach(var instanceAttributes in instance.Attributes){
					stream.WriteByte(114);
					ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instanceAttributes));
					
				}
			if (instance.AttributeMonsterLeader != null)
			{
				stream.WriteByte(122);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.AttributeMonsterLeader));
			}
			// Fields 16 and above need a two-byte varint key: 16 << 3 = 128 is written as 0x80,
			// which is the low seven bits plus the continuation flag, and then 1.
			stream.WriteByte(128);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.GachiStar);
			stream.WriteByte(136);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.GachiLegend);
			stream.WriteByte(144);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxTeamA);
			stream.WriteByte(152);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxTeamB);
			if (instance.EventId != null)
			{
				// 162, 1 encodes 20 << 3 | 2 = 162, which is field 20, length-delimited.
				stream.WriteByte(162);
				stream.WriteByte(1);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.EventId));
			}
			stream.WriteByte(168);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.StartTime);
			stream.WriteByte(176);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.EndTime);
			stream.WriteByte(184);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.StatisticTime);
			stream.WriteByte(192);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.StartBlockTime);
			stream.WriteByte(200);
			stream.WriteByte(1);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.EndBlockTime);
			stream.WriteByte(208);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.RequireBot);
			stream.WriteByte(216);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.PushMission);
			stream.WriteByte(224);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.FirstSession);
			stream.WriteByte(232);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.CheckGuild);
			if (instance.GuildId != null)
			{
				// 242, 1 encodes 30 << 3 | 2 = 242, which is field 30, length-delimited.
				stream.WriteByte(242);
				stream.WriteByte(1);
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.GuildId));
			}
			stream.WriteByte(248);
			stream.WriteByte(1);
			ProtocolParser.WriteBool(stream, instance.IsPvpArenaRule);
			// Field 32 gives 32 << 3 = 256, whose varint is 0x80 then 2; field 33 below gives 264,
			// written as 136 then 2.
			stream.WriteByte(128);
			stream.WriteByte(2);
			ProtocolParser.WriteBool(stream, instance.EnableBotRule1);
			stream.WriteByte(136);
			stream.WriteByte(2);
			ProtocolParser.WriteBool(stream, instance.EnableBotRule2);
			// Returns the scratch stream so later serializations can reuse it.
			ProtocolParser.Stack.Push(msField);

		}

		/// <summary>
		/// ToArray copies only the written bytes; the result is a body with no length prefix,
		/// readable by Deserialize(byte[]).
		/// </summary>
		public static byte[] SerializeToBytes(SearchRoomMsg instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		/// <summary>
		/// Serializes to an array first because the byte count must precede the body; the varint
		/// prefix followed by the body is the layout DeserializeLengthDelimited reads.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, SearchRoomMsg instance)
		{
			byte[] buffer = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
}
