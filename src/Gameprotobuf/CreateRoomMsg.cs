/*
 * Holds the settings of a room-creation request and converts them to and from protocol buffer wire
 * format with the SilentOrbit ProtocolParser helpers. Three readers share one field-dispatch body
 * and differ only in where they stop: Deserialize reads to the end of the stream,
 * DeserializeLengthDelimited first reads a varint length prefix, and DeserializeLength takes the
 * byte count from its caller. The byte[] overloads and the overloads without an instance wrap
 * these readers. Each reader resets a few scalars, dispatches fields 1–15 on a single key byte,
 * and decodes the longer keys of fields 16–38 through ReadKey. Serialize writes fields in
 * ascending field-number order; SerializeToBytes buffers that output, and SerializeLengthDelimited
 * prefixes it with its length so DeserializeLengthDelimited can read it back.
 */
#pragma warning disable 1591

#region Designer generated code

using pb = global::SilentOrbit.ProtocolBuffers;
using global::System.Collections.Generic;
namespace Gameprotobuf {
	[global::System.Serializable]
	public class CreateRoomMsg {
		/// <summary>
		/// Leaves every field at its CLR default. AttributeTypes stays null and
		/// MaxPlayerA/MaxPlayerB stay 0 until a Deserialize method fills the instance.
		/// </summary>
		public CreateRoomMsg() {
		}

		/// <summary>
		/// Field 1. This is the one member Serialize refuses to omit: a null value throws
		/// ArgumentNullException before any byte for the message is written.
		/// </summary>
		private string _RoomName;
		public string RoomName {
			get { return _RoomName; }
			set { _RoomName = value; }
		}

		/// <summary>
		/// Field 2. When null it is omitted from the output. Reading a message that lacks it leaves
		/// the property at whatever the instance already held, which is null for a new instance.
		/// </summary>
		private string _Passcode;
		public string Passcode {
			get { return _Passcode; }
			set { _Passcode = value; }
		}
		/// <summary>
		/// Field 3, written as the varint of the enum's numeric value. On read, any number is cast
		/// to RoomType without checking that it names a defined member. The readers do not reset
		/// this field.
		/// </summary>
		private Gameprotobuf.RoomType _RoomType = default(Gameprotobuf.RoomType);
		public Gameprotobuf.RoomType RoomType {
			get { return _RoomType; }
			set { _RoomType = value; }
		}

		/// <summary>
		/// Field 4. A negative value is cast to ulong and written as a 10-byte varint, and the
		/// reader's cast back to long restores it. For example, -1 becomes 0xFFFFFFFFFFFFFFFF and
		/// then -1 again. Every reader resets this field to 0 before parsing.
		/// </summary>
		private long _MinPoint = default(long);
		public long MinPoint {
			get { return _MinPoint; }
			set { _MinPoint = value; }
		}

		private long _MaxPoint = default(long);
		public long MaxPoint {
			get { return _MaxPoint; }
			set { _MaxPoint = value; }
		}

		/// <summary>
		/// Field 6. A new instance holds 0, but every reader first sets it to 4, so a message
		/// without field 6 deserializes as 4. MaxPlayerB (field 7) behaves the same way.
		/// </summary>
		private int _MaxPlayerA = default(int);
		public int MaxPlayerA {
			get { return _MaxPlayerA; }
			set { _MaxPlayerA = value; }
		}

		private int _MaxPlayerB = default(int);
		public int MaxPlayerB {
			get { return _MaxPlayerB; }
			set { _MaxPlayerB = value; }
		}

		/// <summary>
		/// Field 8. This is the only unsigned scalar, so Serialize writes it with no cast and the
		/// reader stores the varint unchanged.
		/// </summary>
		private ulong _UserPoint = default(ulong);
		public ulong UserPoint {
			get { return _UserPoint; }
			set { _UserPoint = value; }
		}

		private string _PointType;
		public string PointType {
			get { return _PointType; }
			set { _PointType = value; }
		}

		/// <summary>
		/// Field 10. Every reader resets it to false before parsing.
		/// </summary>
		private bool _CheckFriend = default(bool);
		public bool CheckFriend {
			get { return _CheckFriend; }
			set { _CheckFriend = value; }
		}

		private string _LobbyId;
		public string LobbyId {
			get { return _LobbyId; }
			set { _LobbyId = value; }
		}

		private string _StageId;
		public string StageId {
			get { return _StageId; }
			set { _StageId = value; }
		}

		/// <summary>
		/// Field 13. These raw bytes are written with no text encoding. A null value is omitted,
		/// while an empty array is still written as a zero-length field.
		/// </summary>
		private byte[] _RoomCustomData;
		public byte[] RoomCustomData {
			get { return _RoomCustomData; }
			set { _RoomCustomData = value; }
		}

		private byte[] _UserCustomData;
		public byte[] UserCustomData {
			get { return _UserCustomData; }
			set { _UserCustomData = value; }
		}

		/// <summary>
		/// Field 15. It is the last field whose key fits in one byte: 15&lt;&lt;3 | 0 = 120.
		/// </summary>
		private int _WinRate = default(int);
		public int WinRate {
			get { return _WinRate; }
			set { _WinRate = value; }
		}

		/// <summary>
		/// Field 16, a repeated field. Each element gets its own key and string. The readers create
		/// the list only when it is null and then append to it, so reading twice into the same
		/// instance accumulates entries. A null list writes nothing; a null element makes
		/// Encoding.UTF8.GetBytes throw during Serialize.
		/// </summary>
		private List<string> _AttributeTypes;
		public List<string> AttributeTypes {
			get { return _AttributeTypes; }
			set { _AttributeTypes = value; }
		}

		/// <summary>
		/// Fields 17–38 start here. No reader resets any of these, so an instance reused with a
		/// Deserialize overload keeps earlier values for fields that the new message lacks.
		/// </summary>
		private int _GachiStar;
		public int GachiStar {
			get { return _GachiStar; }
			set { _GachiStar = value; }
		}

		private bool _GachiLegend;
		public bool GachiLegend {
			get { return _GachiLegend; }
			set { _GachiLegend = value; }
		}

		private string _EventId;
		public string EventId {
			get { return _EventId; }
			set { _EventId = value; }
		}

		/// <summary>
		/// Field 20. Like MinPoint, this long travels as an unsigned varint and is cast back to
		/// long on read.
		/// </summary>
		private long _StartTime;
		public long StartTime {
			get { return _StartTime; }
			set { _StartTime = value; }
		}

		private long _EndTime;
		public long EndTime {
			get { return _EndTime; }
			set { _EndTime = value; }
		}

		private long _StatisticTime;
		public long StatisticTime {
			get { return _StatisticTime; }
			set { _StatisticTime = value; }
		}

		private long _StartBlockTime;
		public long StartBlockTime {
			get { return _StartBlockTime; }
			set { _StartBlockTime = value; }
		}

		private long _EndBlockTime;
		public long EndBlockTime {
			get { return _EndBlockTime; }
			set { _EndBlockTime = value; }
		}

		private int _AtLeastPlayer;
		public int AtLeastPlayer {
			get { return _AtLeastPlayer; }
			set { _AtLeastPlayer = value; }
		}

		private string _Message;
		public string Message {
			get { return _Message; }
			set { _Message = value; }
		}

		private bool _ForMatching = default(bool);
		public bool ForMatching {
			get { return _ForMatching; }
			set { _ForMatching = value; }
		}

		private bool _RoomForBot = default(bool);
		public bool RoomForBot {
			get { return _RoomForBot; }
			set { _RoomForBot = value; }
		}

		private int _BoostItem = default(int);
		public int BoostItem {
			get { return _BoostItem; }
			set { _BoostItem = value; }
		}

		private string _SeasonId;
		public string SeasonId {
			get { return _SeasonId; }
			set { _SeasonId = value; }
		}

		private int _ArenaRank = default(int);
		public int ArenaRank {
			get { return _ArenaRank; }
			set { _ArenaRank = value; }
		}

		private string _ArenaClass;
		public string ArenaClass {
			get { return _ArenaClass; }
			set { _ArenaClass = value; }
		}

		private bool _CheckGuild = default(bool);
		public bool CheckGuild {
			get { return _CheckGuild; }
			set { _CheckGuild = value; }
		}

		private string _GuildId;
		public string GuildId {
			get { return _GuildId; }
			set { _GuildId = value; }
		}

		private bool _IsPvpArenaRule = default(bool);
		public bool IsPvpArenaRule {
			get { return _IsPvpArenaRule; }
			set { _IsPvpArenaRule = value; }
		}

		private bool _IsNotifyInGuild = default(bool);
		public bool IsNotifyInGuild {
			get { return _IsNotifyInGuild; }
			set { _IsNotifyInGuild = value; }
		}

		private bool _IsHeroChallengeMode = default(bool);
		public bool IsHeroChallengeMode {
			get { return _IsHeroChallengeMode; }
			set { _IsHeroChallengeMode = value; }
		}

		private string _StatusLeague;
		public string StatusLeague {
			get { return _StatusLeague; }
			set { _StatusLeague = value; }
		}
		/// <summary>
		/// Creates a fresh instance and fills it from the current position until the stream ends.
		/// The whole remainder of the stream is treated as one message.
		/// </summary>
		public static CreateRoomMsg Deserialize(global::System.IO.Stream stream)
		{
			CreateRoomMsg instance = new CreateRoomMsg();
			Deserialize(stream, instance);
			return instance;
		}

		/// <summary>
		/// Creates a fresh instance and reads a varint length prefix followed by exactly that many
		/// bytes. The stream must support Position.
		/// </summary>
		public static CreateRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			CreateRoomMsg instance = new CreateRoomMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		/// <summary>
		/// Creates a fresh instance and reads exactly length bytes from the current position,
		/// without a prefix.
		/// </summary>
		public static CreateRoomMsg DeserializeLength(global::System.IO.Stream stream, int length)
		{
			CreateRoomMsg instance = new CreateRoomMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		/// <summary>
		/// Wraps the buffer in a MemoryStream that is disposed after reading, so the entire array
		/// is parsed as one message. A null buffer makes the MemoryStream constructor throw.
		/// </summary>
		public static CreateRoomMsg Deserialize(byte[] buffer)
		{
			CreateRoomMsg instance = new CreateRoomMsg();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Fills the caller's instance and returns that same object. Fields absent from the buffer
		/// keep their prior values, except the scalars reset at the start of Deserialize.
		/// </summary>
		public static CreateRoomMsg Deserialize(byte[] buffer, CreateRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static CreateRoomMsg Deserialize(global::System.IO.Stream stream, CreateRoomMsg instance)
		{
			// These defaults are applied on every call, before any key is read. A field that is
			// present in the stream then overwrites its default.
			instance.MinPoint = 0L;
			instance.MaxPoint = 0L;
			instance.MaxPlayerA = 4;
			instance.MaxPlayerB = 4;
			instance.UserPoint = 0UL;
			instance.CheckFriend = false;
			// The list is created only when missing so that field 16 can always Add to it. An
			// existing list is kept, not cleared.
			if(instance.AttributeTypes == null)
				instance.AttributeTypes = new List<string>();
			while (true)
			{
				// A return of -1 here, between fields, is the normal end of the message. Running
				// out of bytes inside a field's value is left to the ProtocolParser read call.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// A protobuf key is field<<3 | wireType, so fields 1–15 fit one byte and can be
				// matched directly. For example, 10 = 1<<3|2 is RoomName as length-delimited data,
				// and 24 = 3<<3|0 is RoomType as a varint. Case 18 here is field 2 (Passcode), not
				// the inner switch's field 18.
				switch (keyByte)
				{
					case 10:
						instance.RoomName = pb::ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Passcode = pb::ProtocolParser.ReadString(stream);
						continue;
					case 24:
						// ReadUInt64 decodes a varint. The enum cast keeps the raw number even if
						// RoomType has no member for it.
						instance.RoomType = (Gameprotobuf.RoomType)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.MinPoint = (long)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.MaxPoint = (long)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						// The int cast keeps the low 32 bits. A negative int that Serialize
						// sign-extended to a 10-byte varint therefore comes back exactly; for
						// example, -1 is read as 0xFFFFFFFFFFFFFFFF and truncated to -1.
						instance.MaxPlayerA = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.MaxPlayerB = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.UserPoint = pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 74:
						instance.PointType = pb::ProtocolParser.ReadString(stream);
						continue;
					case 80:
						instance.CheckFriend = pb::ProtocolParser.ReadBool(stream);
						continue;
					case 90:
						instance.LobbyId = pb::ProtocolParser.ReadString(stream);
						continue;
					case 98:
						instance.StageId = pb::ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.RoomCustomData = pb::ProtocolParser.ReadBytes(stream);
						continue;
					case 114:
						instance.UserCustomData = pb::ProtocolParser.ReadBytes(stream);
						continue;
					case 120:
						instance.WinRate = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Any key byte not matched above lands here, and ReadKey finishes decoding
						// it. Bytes 136,1 give (136&0x7F) + 1*128 = 136, so field 136>>3 = 17 with
						// wire type 136&7 = 0 (GachiStar varint). A field 1–15 sent with an
						// unexpected wire type, such as byte 26 for field 3 length-delimited, also
						// arrives here; its number is not listed below, so it is skipped.
						global::SilentOrbit.ProtocolBuffers.Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							// No valid message uses field number 0, so seeing it means the reader
							// has lost its place in the byte stream.
							case 0:
								throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							// From here the case labels are field numbers, not key bytes. Each
							// case accepts its field only with the wire type Serialize uses for
							// it.
							case 16:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.AttributeTypes.Add(pb::ProtocolParser.ReadString(stream));
									continue;
								}
								break;
							case 17:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.GachiStar = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							// This case 18 is GachiLegend (field 18), read as a varint bool. The
							// outer case 18 is a different thing: the key byte of Passcode.
							case 18:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.GachiLegend = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 19:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.EventId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 20:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StartTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 21:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.EndTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 22:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StatisticTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 23:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StartBlockTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 24:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.EndBlockTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 25:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.AtLeastPlayer = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 26:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.Message = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 27:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.ForMatching = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 28:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.RoomForBot = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 29:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.BoostItem = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 30:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.SeasonId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 31:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.ArenaRank = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 32:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.ArenaClass = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 33:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.CheckGuild = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 34:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.GuildId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 35:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsPvpArenaRule = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 36:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsNotifyInGuild = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 37:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsHeroChallengeMode = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 38:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.StatusLeague = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							// SkipKey consumes the payload that the key's wire type describes.
							// This lets messages carrying field numbers this class does not know
							// still be parsed.
							default:
								pb::ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
				}
			}

			// A stream that is already at its end yields an instance holding only the reset
			// defaults and an empty AttributeTypes list.
			return instance;
		}

		/// <summary>
		/// This reader parses the same fields as Deserialize, but it stops at a length read from
		/// the stream instead of at end of stream. That lets several messages sit back to back in
		/// one stream.
		/// </summary>
		public static CreateRoomMsg DeserializeLengthDelimited(global::System.IO.Stream stream, CreateRoomMsg instance)
		{
			instance.MinPoint = 0L;
			instance.MaxPoint = 0L;
			instance.MaxPlayerA = 4;
			instance.MaxPlayerB = 4;
			instance.UserPoint = 0UL;
			instance.CheckFriend = false;
			if(instance.AttributeTypes == null)
				instance.AttributeTypes = new List<string>();
			// The prefix is a uint32 varint. Adding the Position reached after reading it gives
			// the absolute end offset. For example, a one-byte prefix of 5 read from offset 0
			// leaves Position 1, so limit becomes 6.
			long limit = global::SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Landing exactly on the limit ends the message. Overshooting means a field's
				// bytes crossed the declared boundary, which is reported as a
				// ProtocolBufferException.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				// Unlike Deserialize, reaching end of stream before the limit is an error here,
				// because the prefix promised more bytes.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				// The field dispatch from here on is identical to Deserialize, including the
				// two-level key handling and skipping of unknown fields.
				switch (keyByte)
				{
					case 10:
						instance.RoomName = pb::ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Passcode = pb::ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.RoomType = (Gameprotobuf.RoomType)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.MinPoint = (long)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.MaxPoint = (long)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.MaxPlayerA = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.MaxPlayerB = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.UserPoint = pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 74:
						instance.PointType = pb::ProtocolParser.ReadString(stream);
						continue;
					case 80:
						instance.CheckFriend = pb::ProtocolParser.ReadBool(stream);
						continue;
					case 90:
						instance.LobbyId = pb::ProtocolParser.ReadString(stream);
						continue;
					case 98:
						instance.StageId = pb::ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.RoomCustomData = pb::ProtocolParser.ReadBytes(stream);
						continue;
					case 114:
						instance.UserCustomData = pb::ProtocolParser.ReadBytes(stream);
						continue;
					case 120:
						instance.WinRate = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						global::SilentOrbit.ProtocolBuffers.Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							case 16:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.AttributeTypes.Add(pb::ProtocolParser.ReadString(stream));
									continue;
								}
								break;
							case 17:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.GachiStar = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 18:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.GachiLegend = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 19:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.EventId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 20:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StartTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 21:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.EndTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 22:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StatisticTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 23:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StartBlockTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 24:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.EndBlockTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 25:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.AtLeastPlayer = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 26:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.Message = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 27:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.ForMatching = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 28:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.RoomForBot = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 29:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.BoostItem = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 30:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.SeasonId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 31:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.ArenaRank = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 32:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.ArenaClass = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 33:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.CheckGuild = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 34:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.GuildId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 35:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsPvpArenaRule = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 36:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsNotifyInGuild = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 37:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsHeroChallengeMode = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 38:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.StatusLeague = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							default:
								pb::ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
				}
			}

			return instance;
		}

		/// <summary>
		/// This works like DeserializeLengthDelimited, except that the byte count comes from the
		/// caller rather than from a prefix in the stream.
		/// </summary>
		public static CreateRoomMsg DeserializeLength(global::System.IO.Stream stream, int length, CreateRoomMsg instance)
		{
			instance.MinPoint = 0L;
			instance.MaxPoint = 0L;
			instance.MaxPlayerA = 4;
			instance.MaxPlayerB = 4;
			instance.UserPoint = 0UL;
			instance.CheckFriend = false;
			if(instance.AttributeTypes == null)
				instance.AttributeTypes = new List<string>();
			// The end offset is fixed before any key is read. For example, a Position of 10 and a
			// length of 20 stop the loop at offset 30.
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new global::SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
				}
				// Hitting end of stream before the caller's length is used up throws, as in the
				// prefixed reader.
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.RoomName = pb::ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.Passcode = pb::ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.RoomType = (Gameprotobuf.RoomType)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.MinPoint = (long)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 40:
						instance.MaxPoint = (long)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 48:
						instance.MaxPlayerA = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 56:
						instance.MaxPlayerB = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 64:
						instance.UserPoint = pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 74:
						instance.PointType = pb::ProtocolParser.ReadString(stream);
						continue;
					case 80:
						instance.CheckFriend = pb::ProtocolParser.ReadBool(stream);
						continue;
					case 90:
						instance.LobbyId = pb::ProtocolParser.ReadString(stream);
						continue;
					case 98:
						instance.StageId = pb::ProtocolParser.ReadString(stream);
						continue;
					case 106:
						instance.RoomCustomData = pb::ProtocolParser.ReadBytes(stream);
						continue;
					case 114:
						instance.UserCustomData = pb::ProtocolParser.ReadBytes(stream);
						continue;
					case 120:
						instance.WinRate = (int)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						global::SilentOrbit.ProtocolBuffers.Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							case 16:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.AttributeTypes.Add(pb::ProtocolParser.ReadString(stream));
									continue;
								}
								break;
							case 17:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.GachiStar = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 18:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.GachiLegend = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 19:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.EventId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 20:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StartTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 21:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.EndTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 22:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StatisticTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 23:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.StartBlockTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 24:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.EndBlockTime = (long)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 25:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.AtLeastPlayer = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 26:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.Message = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 27:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.ForMatching = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 28:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.RoomForBot = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 29:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.BoostItem = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 30:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.SeasonId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 31:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.ArenaRank = (int)pb::ProtocolParser.ReadUInt64(stream);
									continue;
								}
								break;
							case 32:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.ArenaClass = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 33:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.CheckGuild = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 34:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.GuildId = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							case 35:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsPvpArenaRule = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 36:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsNotifyInGuild = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 37:
								if(key.WireType == pb::Wire.Varint)
								{
									instance.IsHeroChallengeMode = pb::ProtocolParser.ReadBool(stream);
									continue;
								}
								break;
							case 38:
								if(key.WireType == pb::Wire.LengthDelimited)
								{
									instance.StatusLeague = pb::ProtocolParser.ReadString(stream);
									continue;
								}
								break;
							default:
								pb::ProtocolParser.SkipKey(stream, key);
								break;
						}
						break;
				}
			}

			return instance;
		}

		/// <summary>
		/// Writes each field as its key bytes followed by its value, in field-number order. Scalars
		/// are written even when zero or false, so the output always carries them; nullable
		/// strings, byte arrays and the list are written only when non-null.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, CreateRoomMsg instance)
		{
			var msStackItem = pb::ProtocolParser.Stack.Pop();
			// This check runs first, so a message without RoomName produces no field bytes at all.
			if(instance.RoomName == null)
				throw new global::System.ArgumentNullException("RoomName", "Required by proto specification.");
			stream.WriteByte(10);
			// The UTF-8 bytes go out under key 10 (field 1, wire type 2), the same byte the
			// reader's case 10 matches with ReadString.
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.RoomName));
		// Optional strings follow this pattern: a null value writes neither key nor payload, so
		// the reader leaves the property untouched.
		if(instance.Passcode != null)
		{
			stream.WriteByte(18);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Passcode));
		}
			// The enum's numeric value is cast to ulong, so a negative enum value would be
			// sign-extended to a 10-byte varint.
			stream.WriteByte(24);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.RoomType);
			stream.WriteByte(32);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.MinPoint);
			stream.WriteByte(40);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPoint);
			stream.WriteByte(48);
			// Casting int to ulong sign-extends, so -1 is written as a 10-byte varint. The
			// reader's int cast recovers -1 from it.
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPlayerA);
			stream.WriteByte(56);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPlayerB);
			stream.WriteByte(64);
			pb::ProtocolParser.WriteUInt64(stream, instance.UserPoint);
		if(instance.PointType != null)
		{
			stream.WriteByte(74);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.PointType));
		}
			stream.WriteByte(80);
			pb::ProtocolParser.WriteBool(stream, instance.CheckFriend);
		if(instance.LobbyId != null)
		{
			stream.WriteByte(90);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.LobbyId));
		}
		if(instance.StageId != null)
		{
			stream.WriteByte(98);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.StageId));
		}
		if(instance.RoomCustomData != null)
		{
			stream.WriteByte(106);
			pb::ProtocolParser.WriteBytes(stream, instance.RoomCustomData);
		}
		if(instance.UserCustomData != null)
		{
			stream.WriteByte(114);
			pb::ProtocolParser.WriteBytes(stream, instance.UserCustomData);
		}
			stream.WriteByte(120);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.WinRate);
		// Each element is written as its own field-16 entry, which the reader appends to the list
		// in the same order.
		if(instance.AttributeTypes != null)
		{
			foreach(var elem in instance.AttributeTypes)
			{
				// Fields 16 and above need two-byte varint keys. Bytes 130,1 decode to (130&0x7F)
				// + 1*128 = 130, giving field 130>>3 = 16 with wire type 130&7 = 2.
				stream.WriteByte(130);
				stream.WriteByte(1);
				pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(elem));
			}
		}
			// Bytes 136,1 decode to 136, giving field 17 with wire type 0 (varint), matching the
			// reader's GachiStar case.
			stream.WriteByte(136);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.GachiStar);
			stream.WriteByte(144);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteBool(stream, instance.GachiLegend);
		if(instance.EventId != null)
		{
			stream.WriteByte(154);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.EventId));
		}
			stream.WriteByte(160);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.StartTime);
			stream.WriteByte(168);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.EndTime);
			stream.WriteByte(176);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.StatisticTime);
			stream.WriteByte(184);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.StartBlockTime);
			stream.WriteByte(192);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.EndBlockTime);
			stream.WriteByte(200);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.AtLeastPlayer);
		if(instance.Message != null)
		{
			stream.WriteByte(210);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Message));
		}
			stream.WriteByte(216);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteBool(stream, instance.ForMatching);
			stream.WriteByte(224);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteBool(stream, instance.RoomForBot);
			stream.WriteByte(232);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.BoostItem);
		if(instance.SeasonId != null)
		{
			stream.WriteByte(242);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.SeasonId));
		}
			stream.WriteByte(248);
			stream.WriteByte(1);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.ArenaRank);
		if(instance.ArenaClass != null)
		{
			// Bytes 130,2 decode to 2 + 2*128 = 258, giving field 32 with wire type 2
			// (ArenaClass). The first byte matches AttributeTypes; only the second byte tells the
			// two apart.
			stream.WriteByte(130);
			stream.WriteByte(2);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.ArenaClass));
		}
			stream.WriteByte(136);
			stream.WriteByte(2);
			pb::ProtocolParser.WriteBool(stream, instance.CheckGuild);
		if(instance.GuildId != null)
		{
			stream.WriteByte(146);
			stream.WriteByte(2);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.GuildId));
		}
			stream.WriteByte(152);
			stream.WriteByte(2);
			pb::ProtocolParser.WriteBool(stream, instance.IsPvpArenaRule);
			stream.WriteByte(160);
			stream.WriteByte(2);
			pb::ProtocolParser.WriteBool(stream, instance.IsNotifyInGuild);
			stream.WriteByte(168);
			stream.WriteByte(2);
			pb::ProtocolParser.WriteBool(stream, instance.IsHeroChallengeMode);
		if(instance.StatusLeague != null)
		{
			// Bytes 178,2 decode to 50 + 256 = 306, giving field 38 with wire type 2. This is the
			// last field written.
			stream.WriteByte(178);
			stream.WriteByte(2);
			pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.StatusLeague));
		}
			pb::ProtocolParser.Stack.Push(msStackItem);
		}

		/// <summary>
		/// Serializes into an in-memory stream and returns its contents as a new array. The output
		/// has no length prefix, so it pairs with Deserialize(byte[]).
		/// </summary>
		public static byte[] SerializeToBytes(CreateRoomMsg instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(global::System.IO.Stream stream, CreateRoomMsg instance)
		{
			// The length prefix has to be written before the body, so the body is first serialized
			// into a separate buffer to learn its size.
			byte[] buffer = SerializeToBytes(instance);
			// The byte count is written as a uint32 varint, which is exactly what
			// DeserializeLengthDelimited reads before computing its limit.
			pb::ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
	
}

#endregion

#pragma warning restore 1591
