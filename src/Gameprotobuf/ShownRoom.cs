/*
 * Holds one room's listing data and converts it to and from the protocol buffer wire format by
 * hand. It uses the ProtocolParser helpers for varints, strings and keys, and
 * BinaryReader/BinaryWriter for the 8-byte little-endian doubles. Every reading entry point
 * creates or takes an instance and hands it to one of three decoding loops, which differ only in
 * where they stop: at end of stream, after a varint length prefix, or after a caller-given length.
 * Serialize writes fields 1 to 26 in ascending order. SerializeLengthDelimited buffers that output
 * so it can put the length in front, which is the layout DeserializeLengthDelimited reads.
 */
using global::System;
using global::System.Collections.Generic;
using global::System.Text;
using global::System.IO;
using SilentOrbit.ProtocolBuffers;

namespace Gameprotobuf
{  
	/// <summary>
	/// Plain data holder whose properties map to protobuf field numbers 1 to 26 in declaration
	/// order; the static methods below are its only codec.
	/// </summary>
	[global::System.Serializable]
	public class ShownRoom
	{
		/// <summary>
		/// Leaves both lists null; the Deserialize methods create them on demand and Serialize
		/// skips a null list, so a fresh instance works with either.
		/// </summary>
		public ShownRoom() {}
		
		/// <summary>
		/// Field 1, length-delimited UTF-8; Serialize throws if it is null.
		/// </summary>
		public string RoomId { get; set; }
		
		public string RoomName { get; set; }
		
		/// <summary>
		/// Field 3, carried as a varint and cast to and from the enum, so a wire value with no
		/// named member still lands in the property unchanged.
		/// </summary>
		public RoomType RoomType { get; set; }
		
		public RoomStatus Status { get; set; }
		
		public string MasterId { get; set; }
		
		/// <summary>
		/// Field 6, varint read and written as 32-bit.
		/// </summary>
		public uint NoCurrentPlayers { get; set; }
		
		public bool RequirePasscode { get; set; }
		
		/// <summary>
		/// Reset to false at the start of every decode, unlike the auto-properties, so a reused
		/// instance never keeps an old value for field 8.
		/// </summary>
		private bool _CheckFriend = default(bool);
		public bool CheckFriend
		{
			get { return _CheckFriend; }
			set { _CheckFriend = value; }
		}
		
		public string StageId { get; set; }
		
		/// <summary>
		/// Field 10, raw bytes with a length prefix; omitted on write when null.
		/// </summary>
		public byte[] CustomData { get; set; }
		
		/// <summary>
		/// Field 11, reset to 0 before each decode; negative values survive the round trip through
		/// the ulong varint cast.
		/// </summary>
		private long _MinPoint = default(long);
		public long MinPoint
		{
			get { return _MinPoint; }
			set { _MinPoint = value; }
		}
		
		private long _MaxPoint = default(long);
		public long MaxPoint
		{
			get { return _MaxPoint; }
			set { _MaxPoint = value; }
		}
		
		/// <summary>
		/// Fields 13 and 14 are written as int sign-extended to ulong and read back by truncating
		/// to int, so -1 becomes a 10-byte varint and returns as -1.
		/// </summary>
		public int MaxPlayerA { get; set; }
		
		public int MaxPlayerB { get; set; }
		
		/// <summary>
		/// Field 15 and the next two doubles use wire type fixed64: 8 raw little-endian bytes with
		/// no varint.
		/// </summary>
		public double TotalPoint { get; set; }
		
		public double CreatedAt { get; set; }
		
		public double DiffPoint { get; set; }
		
		public string MonsterLeaderAttribute { get; set; }
		
		/// <summary>
		/// Field 19, repeated: each occurrence on the wire appends one string, and Serialize writes
		/// one key per element.
		/// </summary>
		public List<string> AttributeTypeFilter { get; set; }
		
		public bool AllowSearch { get; set; }
		
		public string Message { get; set; }
		
		public long RoomPoint { get; set; }
		
		public bool CheckGuild { get; set; }
		
		public string GuildId { get; set; }
		
		public bool IsPvpArenaRule { get; set; }
		
		/// <summary>
		/// Field 26, repeated string list handled the same way as AttributeTypeFilter.
		/// </summary>
		public List<string> BlackList { get; set; }
	
	    /// <summary>
	    /// Decodes a new instance from the current position to the end of the stream, so the stream
	    /// must hold exactly one message with no length prefix.
	    /// </summary>
	    public static ShownRoom Deserialize(Stream stream)
	    {
	        var instance = new ShownRoom();
	        Deserialize(stream, instance);
	        return instance;
	    }
	    
	    /// <summary>
	    /// Decodes a new instance whose bytes are preceded by a varint length, as
	    /// SerializeLengthDelimited writes them.
	    /// </summary>
	    public static ShownRoom DeserializeLengthDelimited(Stream stream)
	    {
	        var instance = new ShownRoom();
	        DeserializeLengthDelimited(stream, instance);
	        return instance;
	    }
	    
	    /// <summary>
	    /// Decodes a new instance from exactly length bytes starting at the stream's current
	    /// position.
	    /// </summary>
	    public static ShownRoom DeserializeLength(Stream stream, int length)
	    {
	        var instance = new ShownRoom();
	        DeserializeLength(stream, length, instance);
	        return instance;
	    }
	    
	    /// <summary>
	    /// Treats the whole buffer as one unprefixed message.
	    /// </summary>
	    public static ShownRoom Deserialize(byte[] buffer)
	    {
	        var instance = new ShownRoom();
	        using (var ms = new MemoryStream(buffer))
	            Deserialize(ms, instance);
	        return instance;
	    }
	    
	    /// <summary>
	    /// Decodes into the given instance; fields absent from the buffer keep whatever values the
	    /// instance already had.
	    /// </summary>
	    public static ShownRoom Deserialize(byte[] buffer, ShownRoom instance)
	    {
	        using (var ms = new MemoryStream(buffer))
	            Deserialize(ms, instance);
	        return instance;
	    }
	    
	    /// <summary>
	    /// Only the three backing-field properties are reset here; other properties keep prior
	    /// values when their field is absent, and existing list contents are kept, so repeated
	    /// entries are appended.
	    /// </summary>
	    public static ShownRoom Deserialize(Stream stream, ShownRoom instance)
	    {
		    BinaryReader br = new BinaryReader(stream);
		    instance.CheckFriend = default(bool);
		    instance.MinPoint = default(long);
		    instance.MaxPoint = default(long);
		    if (instance.AttributeTypeFilter == null)
		        instance.AttributeTypeFilter = new List<string>();
		    if (instance.BlackList == null)
		        instance.BlackList = new List<string>();
			// Runs until ReadByte returns -1, so everything left in the stream is treated as part
			// of this message.
			while (true)
			{
	            int keyByte = stream.ReadByte();
	            if (keyByte == -1)
	                break;
	
				switch (keyByte)
				{
	                // Keys for fields 1 to 15 fit in one byte, equal to field number times 8 plus
	                // wire type, and are matched directly: 10 = 1*8+2 (length-delimited), 24 =
	                // 3*8+0 (varint).
	                case 10:
	                    instance.RoomId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 18:
	                    instance.RoomName = ProtocolParser.ReadString(stream);
	                    continue;
	                case 24:
	                    instance.RoomType = (RoomType)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 32:
	                    instance.Status = (RoomStatus)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 42:
	                    instance.MasterId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 48:
	                    instance.NoCurrentPlayers = ProtocolParser.ReadUInt32(stream);
	                    continue;
	                case 56:
	                    instance.RequirePasscode = ProtocolParser.ReadBool(stream);
	                    continue;
	                case 64:
	                    instance.CheckFriend = ProtocolParser.ReadBool(stream);
	                    continue;
	                case 74:
	                    instance.StageId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 82:
	                    instance.CustomData = ProtocolParser.ReadBytes(stream);
	                    continue;
	                case 88:
	                    instance.MinPoint = (long)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 96:
	                    instance.MaxPoint = (long)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 104:
	                    instance.MaxPlayerA = (int)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 112:
	                    instance.MaxPlayerB = (int)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                // 121 = 15*8+1, a fixed64 key; BinaryReader reads the next 8 bytes from the
	                // same stream as a little-endian double.
	                case 121:
	                    instance.TotalPoint = br.ReadDouble();
	                    continue;
	                default:
	                    // Any other byte is the first byte of a longer varint key or a field not
	                    // matched above; ReadKey completes the key so fields 16 and up, whose keys
	                    // take two bytes, can be matched by number.
	                    Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
	                    switch (key.Field)
	                    {
	                        // Field number 0 is never valid in protobuf, so a zero usually means
	                        // the reader has lost its place in the stream.
	                        case 0:
	                            throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						// Fields 16 and up check the wire type before reading, since the key byte
						// alone no longer identifies it.
						case 16:
							if(key.WireType != Wire.Fixed64)
								break;
		                    instance.CreatedAt = br.ReadDouble();
		                    continue;
						case 17:
							if(key.WireType != Wire.Fixed64)
								break;
		                    instance.DiffPoint = br.ReadDouble();
		                    continue;
						case 18:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.MonsterLeaderAttribute = ProtocolParser.ReadString(stream);
		                    continue;
						case 19:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    // Repeated field: each occurrence adds one element rather than
		                    // replacing the list.
		                    instance.AttributeTypeFilter.Add(ProtocolParser.ReadString(stream));
		                    continue;
						case 20:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.AllowSearch = ProtocolParser.ReadBool(stream);
		                    continue;
						case 21:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.Message = ProtocolParser.ReadString(stream);
		                    continue;
						case 22:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.RoomPoint = (long)ProtocolParser.ReadUInt64(stream);
		                    continue;
						case 23:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.CheckGuild = ProtocolParser.ReadBool(stream);
		                    continue;
						case 24:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.GuildId = ProtocolParser.ReadString(stream);
		                    continue;
						case 25:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.IsPvpArenaRule = ProtocolParser.ReadBool(stream);
		                    continue;
						case 26:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.BlackList.Add(ProtocolParser.ReadString(stream));
		                    continue;
						// Unknown field numbers are skipped according to their wire type, so
						// messages carrying extra fields still decode the known ones.
						default:
		                    ProtocolParser.SkipKey(stream, key);
		                    break;
                    }
                    continue;
				}
			}
			
            return instance;
	    }
	    
	    /// <summary>
	    /// Same field handling as the end-of-stream Deserialize, but bounded by a varint length
	    /// prefix read first.
	    /// </summary>
	    public static ShownRoom DeserializeLengthDelimited(Stream stream, ShownRoom instance)
	    {
		    BinaryReader br = new BinaryReader(stream);
		    instance.CheckFriend = default(bool);
		    instance.MinPoint = default(long);
		    instance.MaxPoint = default(long);
		    if (instance.AttributeTypeFilter == null)
		        instance.AttributeTypeFilter = new List<string>();
		    if (instance.BlackList == null)
		        instance.BlackList = new List<string>();
	        // The prefix is read as a 32-bit varint and made absolute: a prefix of 20 read from
	        // position 0 leaves the stream at 1, giving a limit of 21.
	        long limit = ProtocolParser.ReadUInt32(stream);
	        limit += stream.Position;
	        while (true)
	        {
	            // Stops exactly at the limit; finding the position beyond it means a field ran
	            // over the message boundary, which throws instead of returning.
	            if (stream.Position >= limit)
	                if (stream.Position == limit)
	                    break;
	                else
	                    throw new ProtocolBufferException("Read past max limit");
	
	            // Unlike the unbounded loop, reaching end of stream before the limit is an error
	            // because the prefix promised more bytes.
	            int keyByte = stream.ReadByte();
	            if (keyByte == -1)
	                throw new EndOfStreamException();
	
	            switch (keyByte)
	            {
	                case 10:
	                    instance.RoomId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 18:
	                    instance.RoomName = ProtocolParser.ReadString(stream);
	                    continue;
	                case 24:
	                    instance.RoomType = (RoomType)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 32:
	                    instance.Status = (RoomStatus)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 42:
	                    instance.MasterId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 48:
	                    instance.NoCurrentPlayers = ProtocolParser.ReadUInt32(stream);
	                    continue;
	                case 56:
	                    instance.RequirePasscode = ProtocolParser.ReadBool(stream);
	                    continue;
	                case 64:
	                    instance.CheckFriend = ProtocolParser.ReadBool(stream);
	                    continue;
	                case 74:
	                    instance.StageId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 82:
	                    instance.CustomData = ProtocolParser.ReadBytes(stream);
	                    continue;
	                case 88:
	                    instance.MinPoint = (long)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 96:
	                    instance.MaxPoint = (long)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 104:
	                    instance.MaxPlayerA = (int)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 112:
	                    instance.MaxPlayerB = (int)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 121:
	                    instance.TotalPoint = br.ReadDouble();
	                    continue;
	                default:
	                    Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
	                    switch (key.Field)
	                    {
	                        case 0:
	                            throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						case 16:
							if(key.WireType != Wire.Fixed64)
								break;
		                    instance.CreatedAt = br.ReadDouble();
		                    continue;
						case 17:
							if(key.WireType != Wire.Fixed64)
								break;
		                    instance.DiffPoint = br.ReadDouble();
		                    continue;
						case 18:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.MonsterLeaderAttribute = ProtocolParser.ReadString(stream);
		                    continue;
						case 19:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.AttributeTypeFilter.Add(ProtocolParser.ReadString(stream));
		                    continue;
						case 20:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.AllowSearch = ProtocolParser.ReadBool(stream);
		                    continue;
						case 21:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.Message = ProtocolParser.ReadString(stream);
		                    continue;
						case 22:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.RoomPoint = (long)ProtocolParser.ReadUInt64(stream);
		                    continue;
						case 23:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.CheckGuild = ProtocolParser.ReadBool(stream);
		                    continue;
						case 24:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.GuildId = ProtocolParser.ReadString(stream);
		                    continue;
						case 25:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.IsPvpArenaRule = ProtocolParser.ReadBool(stream);
		                    continue;
						case 26:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.BlackList.Add(ProtocolParser.ReadString(stream));
		                    continue;
						default:
		                    ProtocolParser.SkipKey(stream, key);
		                    break;
                    }
                    continue;
	            }
            }
			
            return instance;
	    }
		
	    /// <summary>
	    /// Same loop as DeserializeLengthDelimited, but the caller supplies the byte count instead
	    /// of it being read from the stream.
	    /// </summary>
	    public static ShownRoom DeserializeLength(Stream stream, int length, ShownRoom instance)
	    {
		    BinaryReader br = new BinaryReader(stream);
		    instance.CheckFriend = default(bool);
		    instance.MinPoint = default(long);
		    instance.MaxPoint = default(long);
		    if (instance.AttributeTypeFilter == null)
		        instance.AttributeTypeFilter = new List<string>();
		    if (instance.BlackList == null)
		        instance.BlackList = new List<string>();
	        // The stream's Position must be readable here and in the loop, so this needs a stream
	        // that reports its position.
	        long limit = stream.Position + length;
	        while (true)
	        {
	            if (stream.Position >= limit)
	                if (stream.Position == limit)
	                    break;
	                else
	                    throw new ProtocolBufferException("Read past max limit");
	
	            int keyByte = stream.ReadByte();
	            if (keyByte == -1)
	                throw new EndOfStreamException();
	
	            switch (keyByte)
	            {
	                case 10:
	                    instance.RoomId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 18:
	                    instance.RoomName = ProtocolParser.ReadString(stream);
	                    continue;
	                case 24:
	                    instance.RoomType = (RoomType)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 32:
	                    instance.Status = (RoomStatus)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 42:
	                    instance.MasterId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 48:
	                    instance.NoCurrentPlayers = ProtocolParser.ReadUInt32(stream);
	                    continue;
	                case 56:
	                    instance.RequirePasscode = ProtocolParser.ReadBool(stream);
	                    continue;
	                case 64:
	                    instance.CheckFriend = ProtocolParser.ReadBool(stream);
	                    continue;
	                case 74:
	                    instance.StageId = ProtocolParser.ReadString(stream);
	                    continue;
	                case 82:
	                    instance.CustomData = ProtocolParser.ReadBytes(stream);
	                    continue;
	                case 88:
	                    instance.MinPoint = (long)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 96:
	                    instance.MaxPoint = (long)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 104:
	                    instance.MaxPlayerA = (int)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 112:
	                    instance.MaxPlayerB = (int)ProtocolParser.ReadUInt64(stream);
	                    continue;
	                case 121:
	                    instance.TotalPoint = br.ReadDouble();
	                    continue;
	                default:
	                    Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
	                    switch (key.Field)
	                    {
	                        case 0:
	                            throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						case 16:
							if(key.WireType != Wire.Fixed64)
								break;
		                    instance.CreatedAt = br.ReadDouble();
		                    continue;
						case 17:
							if(key.WireType != Wire.Fixed64)
								break;
		                    instance.DiffPoint = br.ReadDouble();
		                    continue;
						case 18:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.MonsterLeaderAttribute = ProtocolParser.ReadString(stream);
		                    continue;
						case 19:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.AttributeTypeFilter.Add(ProtocolParser.ReadString(stream));
		                    continue;
						case 20:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.AllowSearch = ProtocolParser.ReadBool(stream);
		                    continue;
						case 21:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.Message = ProtocolParser.ReadString(stream);
		                    continue;
						case 22:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.RoomPoint = (long)ProtocolParser.ReadUInt64(stream);
		                    continue;
						case 23:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.CheckGuild = ProtocolParser.ReadBool(stream);
		                    continue;
						case 24:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.GuildId = ProtocolParser.ReadString(stream);
		                    continue;
						case 25:
							if(key.WireType != Wire.Varint)
								break;
		                    instance.IsPvpArenaRule = ProtocolParser.ReadBool(stream);
		                    continue;
						case 26:
							if(key.WireType != Wire.LengthDelimited)
								break;
		                    instance.BlackList.Add(ProtocolParser.ReadString(stream));
		                    continue;
						default:
		                    ProtocolParser.SkipKey(stream, key);
		                    break;
                    }
                    continue;
	            }
            }
			
            return instance;
	    }
	
	
	    
	    /// <summary>
	    /// Writes fields in ascending number order with their keys; scalar fields are always
	    /// written even when zero or false, while strings, bytes and lists are skipped when null.
	    /// </summary>
	    public static void Serialize(Stream stream, ShownRoom instance)
	    {
		    BinaryWriter bw = new BinaryWriter(stream);
		    var msField = ProtocolParser.Stack.Pop();
			// Required fields throw when null; because fields are written as they are checked, a
			// null RoomName or MasterId throws after earlier fields are already in the stream.
			if (instance.RoomId == null)
				throw new ArgumentNullException("RoomId", "Required by proto specification.");
	        stream.WriteByte(10);
	        // Strings go out as a varint byte count followed by their UTF-8 bytes, which is what
	        // ProtocolParser.ReadString reads back.
	        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.RoomId));
	
			if (instance.RoomName == null)
				throw new ArgumentNullException("RoomName", "Required by proto specification.");
	        stream.WriteByte(18);
	        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.RoomName));
	
	        // Enum values are cast to ulong and written as varints, matching the cast back on
	        // read.
	        stream.WriteByte(24);
	        ProtocolParser.WriteUInt64(stream, (ulong)instance.RoomType);
	
	        stream.WriteByte(32);
	        ProtocolParser.WriteUInt64(stream, (ulong)instance.Status);
	
			if (instance.MasterId == null)
				throw new ArgumentNullException("MasterId", "Required by proto specification.");
	        stream.WriteByte(42);
	        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.MasterId));
	
	        stream.WriteByte(48);
	        ProtocolParser.WriteUInt32(stream, instance.NoCurrentPlayers);
	
	        stream.WriteByte(56);
	        ProtocolParser.WriteBool(stream, instance.RequirePasscode);
	
	        stream.WriteByte(64);
	        ProtocolParser.WriteBool(stream, instance.CheckFriend);
			
			// An optional string left null is omitted entirely, so a fresh decoded instance sees
			// null again rather than an empty string.
			if (instance.StageId != null)
			{
		        stream.WriteByte(74);
		        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.StageId));
		    }
			
			if (instance.CustomData != null)
			{
		        stream.WriteByte(82);
		        ProtocolParser.WriteBytes(stream, instance.CustomData);
		    }
			
	        // A negative long casts to a large ulong; -1 becomes 0xFFFFFFFFFFFFFFFF, a 10-byte
	        // varint that the reader casts back to -1.
	        stream.WriteByte(88);
	        ProtocolParser.WriteUInt64(stream, (ulong)instance.MinPoint);
			
	        stream.WriteByte(96);
	        ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPoint);
			
	        stream.WriteByte(104);
	        ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPlayerA);
	
	        stream.WriteByte(112);
	        ProtocolParser.WriteUInt64(stream, (ulong)instance.MaxPlayerB);
	
	        // Field 15 still fits a one-byte key, 121; BinaryWriter then writes the 8-byte
	        // little-endian double.
	        stream.WriteByte(121);
	        bw.Write(instance.TotalPoint);
	
	        // From field 16 on, the key is a two-byte varint: 16*8+1 = 129, sent as 129 (low 7
	        // bits 1, continuation bit set) followed by 1 for the next 128.
	        stream.WriteByte(129);
	        stream.WriteByte(1);
	        bw.Write(instance.CreatedAt);
	
	        stream.WriteByte(137);
	        stream.WriteByte(1);
	        bw.Write(instance.DiffPoint);
	
			if (instance.MonsterLeaderAttribute != null)
			{
		        // 146, 1 encodes 18*8+2 = 146, a length-delimited key.
		        stream.WriteByte(146);
		        stream.WriteByte(1);
		        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.MonsterLeaderAttribute));
		    }
			
			// Each element gets its own two-byte key (154, 1 for 19*8+2), with no packing; an
			// empty list writes nothing, and a null element makes GetBytes throw.
			if (instance.AttributeTypeFilter != null)
			{
		        foreach (var element in instance.AttributeTypeFilter)
				{
		        	stream.WriteByte(154);
		        	stream.WriteByte(1);
		            ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(element));
		        }
		    }
			
	        // 160, 1 encodes 20*8+0, a varint key for the bool.
	        stream.WriteByte(160);
	        stream.WriteByte(1);
	        ProtocolParser.WriteBool(stream, instance.AllowSearch);
	
			if (instance.Message != null)
			{
		        stream.WriteByte(170);
		        stream.WriteByte(1);
		        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Message));
		    }
			
	        // 176, 1 encodes 22*8+0; the long is cast to ulong like MinPoint.
	        stream.WriteByte(176);
	        stream.WriteByte(1);
	        ProtocolParser.WriteUInt64(stream, (ulong)instance.RoomPoint);
			
	        stream.WriteByte(184);
	        stream.WriteByte(1);
	        ProtocolParser.WriteBool(stream, instance.CheckGuild);
			
			if (instance.GuildId != null)
			{
		        stream.WriteByte(194);
		        stream.WriteByte(1);
		        ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.GuildId));
		    }
			
	        // 200, 1 encodes 25*8+0.
	        stream.WriteByte(200);
	        stream.WriteByte(1);
	        ProtocolParser.WriteBool(stream, instance.IsPvpArenaRule);
			
			if (instance.BlackList != null)
			{
		        foreach (var element in instance.BlackList)
				{
		        	// 210, 1 encodes 26*8+2, one key per blacklist entry.
		        	stream.WriteByte(210);
		        	stream.WriteByte(1);
		            ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(element));
		        }
		    }
			
		    ProtocolParser.Stack.Push(msField);
	    }
	    
	    /// <summary>
	    /// Serializes into a growable in-memory stream and copies out just the written bytes.
	    /// </summary>
	    public static byte[] SerializeToBytes(ShownRoom instance)
	    {
	        using (var ms = new MemoryStream())
	        {
	            Serialize(ms, instance);
	            return ms.ToArray();
	        }
	    }
	    	    
	    /// <summary>
	    /// The whole message is serialized first because its byte count must be known before the
	    /// varint prefix can be written ahead of it.
	    /// </summary>
	    public static void SerializeLengthDelimited(Stream stream, ShownRoom instance)
	    {
	        byte[] buffer = SerializeToBytes(instance);
	        ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
	        stream.Write(buffer, 0, buffer.Length);
	    }
	}
}
