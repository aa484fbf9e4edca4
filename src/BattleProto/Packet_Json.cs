/*
 * Reads and writes two message classes in the protocol buffer wire format, using the SilentOrbit
 * ProtocolParser helpers. Each class has three kinds of reader. One reads to the end of the
 * stream. One first reads a varint length prefix. One reads a byte count given by the caller. The
 * last two share a ReadUntilLimit loop that stops at an absolute stream position. Keys are first
 * matched as single bytes, (field number << 3) | wire type, and any byte that does not match is
 * decoded as a full key and handled by a fallback. Serialize borrows a pooled MemoryStream from
 * ProtocolParser.Stack so it can length-prefix nested MonsterObj messages.
 */
namespace BattleProto
{
	/// <summary>
	/// Battle outcome message with fields 1 to 21. Fields 1 to 15 have one-byte keys and are
	/// decoded inline in the switch statements. Fields 16 to 21 need two-byte keys, so they reach
	/// ReadExtendedField.
	/// </summary>
	[global::System.Serializable]
	public class BattleResultAction
	{
		public BattleResultAction() {}
		
		private string _StageId;
		public string StageId
		{
			get { return _StageId; }
			set { _StageId = value; }
		}
		private int _AreaType;
		/// <summary>
		/// Every int field here is written as the (ulong) of the int. So -1 sign-extends to
		/// 0xFFFFFFFFFFFFFFFF, a ten-byte varint, and the (int) cast on read truncates it back to
		/// -1.
		/// </summary>
		public int AreaType
		{
			get { return _AreaType; }
			set { _AreaType = value; }
		}
		private bool _IsDaily;
		public bool IsDaily
		{
			get { return _IsDaily; }
			set { _IsDaily = value; }
		}
		private string _HostId;
		public string HostId
		{
			get { return _HostId; }
			set { _HostId = value; }
		}
		private bool _IsMulti;
		public bool IsMulti
		{
			get { return _IsMulti; }
			set { _IsMulti = value; }
		}
		/// <summary>
		/// Repeated field 6. It stays null until a stream-based deserializer puts an empty list in
		/// its place. Serialize writes one key-and-string entry for each element.
		/// </summary>
		private global::System.Collections.Generic.List<string> _ClientList;
		public global::System.Collections.Generic.List<string> ClientList
		{
			get { return _ClientList; }
			set { _ClientList = value; }
		}
		
		/// <summary>
		/// Repeated field 7, made of nested messages, each stored on the wire with its own varint
		/// length prefix.
		/// </summary>
		private global::System.Collections.Generic.List<global::BattleProto.MonsterObj> _MonsterList;
		public global::System.Collections.Generic.List<global::BattleProto.MonsterObj> MonsterList
		{
			get { return _MonsterList; }
			set { _MonsterList = value; }
		}
		
		/// <summary>
		/// Repeated field 8 of strings, handled the same way as ClientList.
		/// </summary>
		private global::System.Collections.Generic.List<string> _TeamEnemyList;
		public global::System.Collections.Generic.List<string> TeamEnemyList
		{
			get { return _TeamEnemyList; }
			set { _TeamEnemyList = value; }
		}
		
		private int _TotalContinue;
		public int TotalContinue
		{
			get { return _TotalContinue; }
			set { _TotalContinue = value; }
		}
		private int _TotalFever;
		public int TotalFever
		{
			get { return _TotalFever; }
			set { _TotalFever = value; }
		}
		private int _TotalCoop;
		public int TotalCoop
		{
			get { return _TotalCoop; }
			set { _TotalCoop = value; }
		}
		private int _TotalTurn;
		public int TotalTurn
		{
			get { return _TotalTurn; }
			set { _TotalTurn = value; }
		}
		/// <summary>
		/// Sent as the unsigned bit pattern of the long and cast back on read, so negative values
		/// round-trip.
		/// </summary>
		private long _Duration;
		public long Duration
		{
			get { return _Duration; }
			set { _Duration = value; }
		}
		private int _TeamWin;
		public int TeamWin
		{
			get { return _TeamWin; }
			set { _TeamWin = value; }
		}
		private int _DiamondBought;
		public int DiamondBought
		{
			get { return _DiamondBought; }
			set { _DiamondBought = value; }
		}
		/// <summary>
		/// Field 16, the first field whose key no longer fits one byte: (16 &lt;&lt; 3) | 0 = 128,
		/// which is written as the varint bytes 128, 1.
		/// </summary>
		private int _DiamondFree;
		public int DiamondFree
		{
			get { return _DiamondFree; }
			set { _DiamondFree = value; }
		}
		private string _RoomId;
		public string RoomId
		{
			get { return _RoomId; }
			set { _RoomId = value; }
		}
		private string _AreaId;
		public string AreaId
		{
			get { return _AreaId; }
			set { _AreaId = value; }
		}
		/// <summary>
		/// Fields 19 to 21 start at false or zero. If their keys are absent from the stream being
		/// read, they keep whatever value the instance already held.
		/// </summary>
		private bool _IsFirstMulti = default(bool);
		public bool IsFirstMulti
		{
			get { return _IsFirstMulti; }
			set { _IsFirstMulti = value; }
		}
		private bool _IsGiveUp = default(bool);
		public bool IsGiveUp
		{
			get { return _IsGiveUp; }
			set { _IsGiveUp = value; }
		}
		private long _AutoDuration = default(long);
		public long AutoDuration
		{
			get { return _AutoDuration; }
			set { _AutoDuration = value; }
		}
		
		/// <summary>
		/// Reads fields until the stream ends, so the message must be the last thing in the stream.
		/// </summary>
		public static BattleResultAction Deserialize(global::System.IO.Stream stream)
		{
			BattleResultAction message = new BattleResultAction();
			Deserialize(stream, message);
			return message;
		}
		
		/// <summary>
		/// Expects a varint byte count in front of the message body.
		/// </summary>
		public static BattleResultAction DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			BattleResultAction message = new BattleResultAction();
			DeserializeLengthDelimited(stream, message);
			return message;
		}
		
		/// <summary>
		/// Reads exactly length bytes from the current position, so the stream must support
		/// Position.
		/// </summary>
		public static BattleResultAction DeserializeLength(global::System.IO.Stream stream, int length)
		{
			BattleResultAction message = new BattleResultAction();
			DeserializeLength(stream, length, message);
			return message;
		}
		
		/// <summary>
		/// Wraps the array in a MemoryStream and reads it to the end, so the whole array is treated
		/// as one message.
		/// </summary>
		public static BattleResultAction Deserialize(byte[] buffer)
		{
			BattleResultAction message = new BattleResultAction();
			using (global::System.IO.MemoryStream memory = new global::System.IO.MemoryStream(buffer))
			{
				Deserialize((global::System.IO.Stream)memory, message);
			}
			return message;
		}
		
		/// <summary>
		/// Fills an existing instance. Repeated fields are appended to and never cleared, so
		/// reusing an instance collects entries from every call.
		/// </summary>
		public static BattleResultAction Deserialize(byte[] buffer, BattleResultAction instance)
		{
			using (global::System.IO.MemoryStream memory = new global::System.IO.MemoryStream(buffer))
			{
				Deserialize((global::System.IO.Stream)memory, instance);
			}
			return instance;
		}
		
		public static BattleResultAction Deserialize(global::System.IO.Stream stream, BattleResultAction instance)
		{
			// Lists are created only when they are null, so the cases below can call Add without
			// checking.
			if (instance.ClientList == null)
				instance.ClientList = new global::System.Collections.Generic.List<string>();
			if (instance.MonsterList == null)
				instance.MonsterList = new global::System.Collections.Generic.List<global::BattleProto.MonsterObj>();
			if (instance.TeamEnemyList == null)
				instance.TeamEnemyList = new global::System.Collections.Generic.List<string>();
			while (true)
			{
				// Here a -1 from ReadByte at a key boundary is the normal end of the message, not
				// an error.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// Each case is a whole one-byte key. For example, 10 = (1 << 3) | 2 is field 1,
				// length-delimited, and 16 = (2 << 3) | 0 is field 2, varint.
				switch (keyByte)
				{
					case 10:
						instance.StageId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.AreaType = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.IsDaily = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 34:
						instance.HostId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.IsMulti = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 50:
						instance.ClientList.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					case 58:
						// The nested message carries its own varint length, which
						// MonsterObj.DeserializeLengthDelimited reads before the body.
						instance.MonsterList.Add(global::BattleProto.MonsterObj.DeserializeLengthDelimited(stream));
						continue;
					case 66:
						instance.TeamEnemyList.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					case 72:
						instance.TotalContinue = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.TotalFever = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.TotalCoop = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 96:
						instance.TotalTurn = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 104:
						instance.Duration = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.TeamWin = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 120:
						instance.DiamondBought = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
				}
				// Any byte not matched above, including the first byte of a two-byte key, is
				// expanded by ReadKey into a field number and wire type. For the bytes 128, 1 this
				// gives field 16, varint.
				global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
				ReadExtendedField(stream, instance, key);
			}
			return instance;
		}
		
		/// <summary>
		/// Turns the varint prefix into an absolute end offset. If the prefix is 12 and Position is
		/// 5 after reading it, the limit is 17.
		/// </summary>
		public static BattleResultAction DeserializeLengthDelimited(global::System.IO.Stream stream, BattleResultAction instance)
		{
			if (instance.ClientList == null)
				instance.ClientList = new global::System.Collections.Generic.List<string>();
			if (instance.MonsterList == null)
				instance.MonsterList = new global::System.Collections.Generic.List<global::BattleProto.MonsterObj>();
			if (instance.TeamEnemyList == null)
				instance.TeamEnemyList = new global::System.Collections.Generic.List<string>();
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			// Position is read after the prefix, so the limit covers only the body bytes.
			limit += stream.Position;
			ReadUntilLimit(stream, limit, instance);
			return instance;
		}
		
		public static BattleResultAction DeserializeLength(global::System.IO.Stream stream, int length, BattleResultAction instance)
		{
			if (instance.ClientList == null)
				instance.ClientList = new global::System.Collections.Generic.List<string>();
			if (instance.MonsterList == null)
				instance.MonsterList = new global::System.Collections.Generic.List<global::BattleProto.MonsterObj>();
			if (instance.TeamEnemyList == null)
				instance.TeamEnemyList = new global::System.Collections.Generic.List<string>();
			// The length counts from the current position, which is where the body begins.
			long limit = stream.Position + length;
			ReadUntilLimit(stream, limit, instance);
			return instance;
		}
		
		/// <summary>
		/// Uses the same key table as the unbounded Deserialize but stops at limit, not at the end
		/// of the stream.
		/// </summary>
		private static void ReadUntilLimit(global::System.IO.Stream stream, long limit, BattleResultAction instance)
		{
			while (true)
			{
				// Reaching exactly limit ends the message. Going past it means the last field's
				// value crossed the boundary, and that is reported as an error.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// Unlike the unbounded reader, running out of bytes before limit is an error here.
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.StageId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.AreaType = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.IsDaily = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 34:
						instance.HostId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.IsMulti = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
						continue;
					case 50:
						instance.ClientList.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					case 58:
						instance.MonsterList.Add(global::BattleProto.MonsterObj.DeserializeLengthDelimited(stream));
						continue;
					case 66:
						instance.TeamEnemyList.Add(global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
						continue;
					case 72:
						instance.TotalContinue = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 80:
						instance.TotalFever = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 88:
						instance.TotalCoop = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 96:
						instance.TotalTurn = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 104:
						instance.Duration = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 112:
						instance.TeamWin = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
					case 120:
						instance.DiamondBought = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
						continue;
				}
				global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
				ReadExtendedField(stream, instance, key);
			}
		}
		
		/// <summary>
		/// Handles keys that did not match a one-byte case. Fields 16 to 21 are read only when the
		/// wire type is the one expected. Any other nonzero field number has its value skipped.
		/// </summary>
		private static void ReadExtendedField(global::System.IO.Stream stream, BattleResultAction instance, global::SilentOrbit.ProtocolBuffers.Key key)
		{
			switch (key.Field)
			{
				// Field number 0 is never valid in the wire format, so it means the reader has
				// lost its place in the stream.
				case 0:
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
				case 16:
					if (key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
						instance.DiamondFree = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
					break;
				case 17:
					if (key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
						instance.RoomId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
					break;
				case 18:
					if (key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.LengthDelimited)
						instance.AreaId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
					break;
				case 19:
					if (key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
						instance.IsFirstMulti = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
					break;
				case 20:
					if (key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
						instance.IsGiveUp = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
					break;
				case 21:
					if (key.WireType == global::SilentOrbit.ProtocolBuffers.Wire.Varint)
						instance.AutoDuration = (long)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
					break;
				// Unknown fields are skipped, so messages carrying extra fields still parse.
				default:
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
					break;
			}
		}
		
		/// <summary>
		/// Writes the fields in ascending field-number order. Value fields are always written, even
		/// when zero or false. Null strings and null lists are left out, and an empty list writes
		/// nothing.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, BattleResultAction instance)
		{
			// Pooled scratch stream, pushed back onto ProtocolParser.Stack at the end. Each nested
			// message is written to it first so its length is known.
			global::System.IO.MemoryStream fieldStream = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.StageId != null)
			{
				stream.WriteByte((byte)10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.StageId));
			}
			stream.WriteByte((byte)16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.AreaType);
			stream.WriteByte((byte)24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsDaily);
			if (instance.HostId != null)
			{
				stream.WriteByte((byte)34);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.HostId));
			}
			stream.WriteByte((byte)40);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsMulti);
			// Each element gets its own key byte 50 = (6 << 3) | 2, the form that is read back
			// with an Add per occurrence.
			if (instance.ClientList != null)
			{
				foreach (string client in instance.ClientList)
				{
					stream.WriteByte((byte)50);
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(client));
				}
			}
			if (instance.MonsterList != null)
			{
				foreach (global::BattleProto.MonsterObj monster in instance.MonsterList)
				{
					stream.WriteByte((byte)58);
					// SetLength(0) discards the previous monster's bytes and keeps the allocated
					// buffer.
					fieldStream.SetLength(0L);
					global::BattleProto.MonsterObj.Serialize(fieldStream, monster);
					// The length prefix must come before the body, so the monster is serialized to
					// the scratch stream first and then copied across.
					uint length = (uint)fieldStream.Length;
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
					// GetBuffer returns the whole backing array, which can be longer than the
					// data, so only length bytes are copied.
					stream.Write(fieldStream.GetBuffer(), 0, (int)length);
				}
			}
			if (instance.TeamEnemyList != null)
			{
				foreach (string enemy in instance.TeamEnemyList)
				{
					stream.WriteByte((byte)66);
					global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(enemy));
				}
			}
			stream.WriteByte((byte)72);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalContinue);
			stream.WriteByte((byte)80);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalFever);
			stream.WriteByte((byte)88);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalCoop);
			stream.WriteByte((byte)96);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TotalTurn);
			stream.WriteByte((byte)104);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Duration);
			stream.WriteByte((byte)112);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.TeamWin);
			stream.WriteByte((byte)120);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.DiamondBought);
			// Two-byte key for field 16, varint. The byte 128 has the continuation bit set and low
			// bits 0, and 1 adds 1 << 7, giving 128 = (16 << 3) | 0.
			stream.WriteByte((byte)128);
			stream.WriteByte((byte)1);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.DiamondFree);
			if (instance.RoomId != null)
			{
				// The bytes 138, 1 decode to 10 + 128 = 138 = (17 << 3) | 2, which is field 17,
				// length-delimited. The later byte pairs follow the same rule for fields 18 to 21.
				stream.WriteByte((byte)138);
				stream.WriteByte((byte)1);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RoomId));
			}
			if (instance.AreaId != null)
			{
				stream.WriteByte((byte)146);
				stream.WriteByte((byte)1);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.AreaId));
			}
			stream.WriteByte((byte)152);
			stream.WriteByte((byte)1);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsFirstMulti);
			stream.WriteByte((byte)160);
			stream.WriteByte((byte)1);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, instance.IsGiveUp);
			stream.WriteByte((byte)168);
			stream.WriteByte((byte)1);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.AutoDuration);
			// Returns the scratch stream to the pool for the next caller.
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(fieldStream);
		}
		
		/// <summary>
		/// Serializes into a new MemoryStream, and ToArray copies out only the bytes that were
		/// written.
		/// </summary>
		public static byte[] SerializeToBytes(BattleResultAction instance)
		{
			using (global::System.IO.MemoryStream memory = new global::System.IO.MemoryStream())
			{
				Serialize(memory, instance);
				return memory.ToArray();
			}
		}
		
		/// <summary>
		/// Buffers the whole message first, because its varint length prefix has to be written
		/// before the body.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, BattleResultAction instance)
		{
			byte[] data = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
	
	/// <summary>
	/// Four-field message whose keys all fit in one byte, so a single ReadField switch serves both
	/// the unbounded reader and the bounded one.
	/// </summary>
	[global::System.Serializable]
	public class ContinueResult
	{
		public ContinueResult() {}
		
		private string _UserId;
		public string UserId
		{
			get { return _UserId; }
			set { _UserId = value; }
		}
		private int _Status;
		public int Status
		{
			get { return _Status; }
			set { _Status = value; }
		}
		private int _Type;
		public int Type
		{
			get { return _Type; }
			set { _Type = value; }
		}
		private int _Turn;
		public int Turn
		{
			get { return _Turn; }
			set { _Turn = value; }
		}
		
		public static ContinueResult Deserialize(global::System.IO.Stream stream)
		{
			ContinueResult message = new ContinueResult();
			Deserialize(stream, message);
			return message;
		}
		
		public static ContinueResult DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			ContinueResult message = new ContinueResult();
			DeserializeLengthDelimited(stream, message);
			return message;
		}
		
		public static ContinueResult DeserializeLength(global::System.IO.Stream stream, int length)
		{
			ContinueResult message = new ContinueResult();
			DeserializeLength(stream, length, message);
			return message;
		}
		
		public static ContinueResult Deserialize(byte[] buffer)
		{
			ContinueResult message = new ContinueResult();
			using (global::System.IO.MemoryStream memory = new global::System.IO.MemoryStream(buffer))
			{
				Deserialize((global::System.IO.Stream)memory, message);
			}
			return message;
		}
		
		public static ContinueResult Deserialize(byte[] buffer, ContinueResult instance)
		{
			using (global::System.IO.MemoryStream memory = new global::System.IO.MemoryStream(buffer))
			{
				Deserialize((global::System.IO.Stream)memory, instance);
			}
			return instance;
		}
		
		/// <summary>
		/// Reads until the end of the stream, passing each key byte to ReadField. A -1 at a key
		/// boundary ends the message normally.
		/// </summary>
		public static ContinueResult Deserialize(global::System.IO.Stream stream, ContinueResult instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				ReadField(stream, instance, keyByte);
			}
			return instance;
		}
		
		/// <summary>
		/// Works out the absolute end offset the same way as BattleResultAction: prefix value plus
		/// the position after the prefix.
		/// </summary>
		public static ContinueResult DeserializeLengthDelimited(global::System.IO.Stream stream, ContinueResult instance)
		{
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			ReadUntilLimit(stream, limit, instance);
			return instance;
		}
		
		public static ContinueResult DeserializeLength(global::System.IO.Stream stream, int length, ContinueResult instance)
		{
			long limit = stream.Position + length;
			ReadUntilLimit(stream, limit, instance);
			return instance;
		}
		
		/// <summary>
		/// Same limit rule as BattleResultAction. It stops exactly at limit, and it is an error to
		/// overshoot or for the stream to end first.
		/// </summary>
		private static void ReadUntilLimit(global::System.IO.Stream stream, long limit, ContinueResult instance)
		{
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				ReadField(stream, instance, keyByte);
			}
		}
		
		/// <summary>
		/// Returns after a known one-byte key. Any other byte is expanded into a full key. Field 0
		/// is rejected, and the value of any other field is skipped, so unknown fields do not stop
		/// parsing.
		/// </summary>
		private static void ReadField(global::System.IO.Stream stream, ContinueResult instance, int keyByte)
		{
			switch (keyByte)
			{
				// The keys 10, 16, 24 and 32 are fields 1 to 4: the first is length-delimited and
				// the rest are varints.
				case 10:
					instance.UserId = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
					return;
				case 16:
					instance.Status = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
					return;
				case 24:
					instance.Type = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
					return;
				case 32:
					instance.Turn = (int)global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
					return;
			}
			global::SilentOrbit.ProtocolBuffers.Key key = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)keyByte, stream);
			if (key.Field == 0)
				throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
		}
		
		/// <summary>
		/// Writes UserId only when it is not null. Status, Type and Turn are always written, each
		/// as a varint of the int's sign-extended bit pattern.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, ContinueResult instance)
		{
			global::System.IO.MemoryStream fieldStream = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			if (instance.UserId != null)
			{
				stream.WriteByte((byte)10);
				global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserId));
			}
			stream.WriteByte((byte)16);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Status);
			stream.WriteByte((byte)24);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Type);
			stream.WriteByte((byte)32);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Turn);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(fieldStream);
		}
		
		/// <summary>
		/// Serializes into a new MemoryStream and returns a copy of exactly the bytes written.
		/// </summary>
		public static byte[] SerializeToBytes(ContinueResult instance)
		{
			using (global::System.IO.MemoryStream memory = new global::System.IO.MemoryStream())
			{
				Serialize(memory, instance);
				return memory.ToArray();
			}
		}
		
		/// <summary>
		/// Buffers the message to learn its length, then writes the varint length followed by the
		/// body.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, ContinueResult instance)
		{
			byte[] data = SerializeToBytes(instance);
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
	
}
