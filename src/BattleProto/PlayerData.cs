/*
 * Carries one room member's data as a protocol buffer message and converts it in both directions.
 * Every read overload funnels into ReadFields, passing a limit of -1 to read to the end, or an
 * absolute stream position for the length-prefixed and given-length forms. Serialize writes fields
 * in field-number order. It nests UserMonster and Player messages through one scratch buffer
 * borrowed from ProtocolParser.Stack and returned at the end. SerializeLengthDelimited puts the
 * output's length in front of it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;
namespace BattleProto
{
	/// <summary>
	/// A room member's custom data: the monsters brought, title, ranks, guild, ready state and
	/// chosen monsters; a room's own custom data also carries its bots.
	/// </summary>
	[global::System.Serializable]
	public class PlayerData
	{
		public PlayerData()
		{
		}

		public List<BattleProto.UserMonster> ListUserMonster { get; set; }

		// head and tail title joined by a space
		public string Shougou { get; set; }

		public int Rank { get; set; }

		public int GoodJobNum { get; set; }

		public int GachiRank { get; set; }

		public int GachiStar { get; set; }

		public string ArenaClassIcon { get; set; }

		public string GuildId { get; set; }

		public string GuildMark { get; set; }

		public string GuildName { get; set; }

		public bool IsReady { get; set; }

		// indexes into ListUserMonster
		public List<int> SelectMonster { get; set; }

		public int UserMultiCount { get; set; }

		public List<BattleProto.Player> Bots { get; set; }

		// arena season record shown at the start of a match
		public int Win { get; set; }

		public int Lose { get; set; }

		public int Draw { get; set; }

		public int GiveUp { get; set; }

		public int WinContinues { get; set; }

		public static PlayerData Deserialize(Stream stream)
		{
			var instance = new PlayerData();
			Deserialize(stream, instance);
			return instance;
		}

		public static PlayerData DeserializeLengthDelimited(Stream stream)
		{
			var instance = new PlayerData();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static PlayerData DeserializeLength(Stream stream, int length)
		{
			var instance = new PlayerData();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static PlayerData Deserialize(byte[] buffer)
		{
			var instance = new PlayerData();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static PlayerData Deserialize(byte[] buffer, PlayerData instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads to the end of the stream; nested use goes through the length-prefixed form.
		/// </summary>
		public static PlayerData Deserialize(Stream stream, PlayerData instance)
		{
			return ReadFields(stream, -1, instance);
		}

		public static PlayerData DeserializeLengthDelimited(Stream stream, PlayerData instance)
		{
			// The varint length is relative, and adding Position after the prefix makes it the
			// absolute end: length 40 read at position 10 ends at 50.
			long length = ProtocolParser.ReadUInt32(stream);
			return ReadFields(stream, stream.Position + length, instance);
		}

		public static PlayerData DeserializeLength(Stream stream, int length, PlayerData instance)
		{
			// Any prefix is already consumed, so length counts only field bytes from the current
			// position.
			return ReadFields(stream, stream.Position + length, instance);
		}

		/// <summary>
		/// Reads fields until the limit (or the end of the stream when the limit is -1). Repeated
		/// fields are appended to their list, which is created when missing; unknown fields are
		/// skipped so newer senders can add fields.
		/// </summary>
		static PlayerData ReadFields(Stream stream, long limit, PlayerData instance)
		{
			// Lists are created only when missing, so a reused instance keeps its old entries and
			// new ones are appended after them. For example, reading two field-12 values a and b
			// into an instance already holding [0] gives [0, a, b].
			if (instance.ListUserMonster == null)
				instance.ListUserMonster = new List<BattleProto.UserMonster>();
			if (instance.SelectMonster == null)
				instance.SelectMonster = new List<int>();
			if (instance.Bots == null)
				instance.Bots = new List<BattleProto.Player>();
			while (true)
			{
				// A negative limit turns this check off, leaving end of stream as the only stop.
				// With a limit, landing exactly on it ends the message, and overshooting means a
				// value crossed the boundary.
				if (limit >= 0 && stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// End of stream is a normal end only in read-to-end mode; inside a length it means
				// the data was cut short.
				if (keyByte == -1)
				{
					if (limit < 0)
						break;
					throw new EndOfStreamException();
				}
				// Keys are decoded fully before the switch because fields 16 to 19 need two-byte
				// keys. Field 16 with wire type 0 is key 128, sent as the varint bytes 0x80 0x01.
				Key k = ProtocolParser.ReadKey((byte)keyByte, stream);
				switch (k.Field)
				{
					case 0:
						throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
					case 1:
						instance.ListUserMonster.Add(BattleProto.UserMonster.DeserializeLengthDelimited(stream));
						continue;
					case 2:
						instance.Shougou = ProtocolParser.ReadString(stream);
						continue;
					case 3:
						// Integers travel as varints and are cast back to int. A negative value
						// such as -1 was sign-extended to 64 bits when written, and the cast
						// truncates it back to -1.
						instance.Rank = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 4:
						instance.GoodJobNum = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 5:
						instance.GachiRank = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 6:
						instance.GachiStar = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 7:
						instance.ArenaClassIcon = ProtocolParser.ReadString(stream);
						continue;
					case 8:
						instance.GuildId = ProtocolParser.ReadString(stream);
						continue;
					case 9:
						instance.GuildMark = ProtocolParser.ReadString(stream);
						continue;
					case 10:
						instance.GuildName = ProtocolParser.ReadString(stream);
						continue;
					case 11:
						instance.IsReady = ProtocolParser.ReadBool(stream);
						continue;
					case 12:
						// Each field-12 key carries a single index, so the list is rebuilt one
						// entry per key, in the order sent.
						instance.SelectMonster.Add((int)ProtocolParser.ReadUInt64(stream));
						continue;
					case 13:
						instance.UserMultiCount = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 14:
						instance.Bots.Add(BattleProto.Player.DeserializeLengthDelimited(stream));
						continue;
					case 15:
						instance.Win = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.Lose = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 17:
						instance.Draw = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.GiveUp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 19:
						instance.WinContinues = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						ProtocolParser.SkipKey(stream, k);
						continue;
				}
			}
			return instance;
		}

		/// <summary>
		/// Null strings, messages and lists are left out; numbers and flags are always written.
		/// </summary>
		public static void Serialize(Stream stream, PlayerData instance)
		{
			// One scratch MemoryStream is held for the whole method. Each nested message is
			// written into it to learn its length before it is copied to the output.
			var msField = ProtocolParser.Stack.Pop();
			if (instance.ListUserMonster != null)
			{
				foreach (var i in instance.ListUserMonster)
				{
					// Each list entry gets its own key 10 (field 1, length-delimited). An empty
					// list therefore writes nothing and reads back as an empty list.
					ProtocolParser.WriteUInt32(stream, 10);
					// Clearing the buffer keeps the previous monster's bytes out of this one's
					// length and body.
					msField.SetLength(0);
					BattleProto.UserMonster.Serialize(msField, i);
					ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
					msField.WriteTo(stream);
				}
			}
			if (instance.Shougou != null)
			{
				ProtocolParser.WriteUInt32(stream, 18);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Shougou));
			}
			// Numbers are written even when zero, unlike the strings. A zero Rank still costs two
			// bytes: key 24 and value 0.
			ProtocolParser.WriteUInt32(stream, 24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Rank);
			ProtocolParser.WriteUInt32(stream, 32);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.GoodJobNum);
			ProtocolParser.WriteUInt32(stream, 40);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.GachiRank);
			ProtocolParser.WriteUInt32(stream, 48);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.GachiStar);
			if (instance.ArenaClassIcon != null)
			{
				ProtocolParser.WriteUInt32(stream, 58);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.ArenaClassIcon));
			}
			if (instance.GuildId != null)
			{
				ProtocolParser.WriteUInt32(stream, 66);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.GuildId));
			}
			if (instance.GuildMark != null)
			{
				ProtocolParser.WriteUInt32(stream, 74);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.GuildMark));
			}
			if (instance.GuildName != null)
			{
				ProtocolParser.WriteUInt32(stream, 82);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.GuildName));
			}
			ProtocolParser.WriteUInt32(stream, 88);
			ProtocolParser.WriteBool(stream, instance.IsReady);
			if (instance.SelectMonster != null)
			{
				foreach (var i in instance.SelectMonster)
				{
					// SelectMonster goes out unpacked, one key 96 per index, which matches how
					// ReadFields appends them one at a time.
					ProtocolParser.WriteUInt32(stream, 96);
					ProtocolParser.WriteUInt64(stream, (ulong)i);
				}
			}
			ProtocolParser.WriteUInt32(stream, 104);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.UserMultiCount);
			if (instance.Bots != null)
			{
				foreach (var i in instance.Bots)
				{
					ProtocolParser.WriteUInt32(stream, 114);
					// Bots reuse the same cleared buffer, each Player written under key 114 (field
					// 14, length-delimited) with its length in front.
					msField.SetLength(0);
					BattleProto.Player.Serialize(msField, i);
					ProtocolParser.WriteUInt32(stream, (uint)msField.Length);
					msField.WriteTo(stream);
				}
			}
			ProtocolParser.WriteUInt32(stream, 120);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Win);
			// From field 16 on, keys exceed 127, so WriteUInt32 emits them as two varint bytes;
			// Lose uses key 128.
			ProtocolParser.WriteUInt32(stream, 128);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Lose);
			ProtocolParser.WriteUInt32(stream, 136);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Draw);
			ProtocolParser.WriteUInt32(stream, 144);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.GiveUp);
			ProtocolParser.WriteUInt32(stream, 152);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.WinContinues);
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(PlayerData instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, PlayerData instance)
		{
			// Serializing to an array first gives the count that has to precede the body.
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
}
