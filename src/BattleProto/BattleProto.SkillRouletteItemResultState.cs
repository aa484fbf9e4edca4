/*
 * Reads and writes three protocol-buffer message types for battle data: Skill, RouletteItemResult
 * and State. All parsing and writing goes through the SilentOrbit ProtocolParser. Each type has
 * three ways to read: read to the end of the stream, read a varint length prefix and stop there,
 * or stop after a length the caller gives. The other read overloads only create an instance or
 * wrap a byte array, then call one of those three. Writers emit fields in field-number order and
 * borrow a scratch buffer from ProtocolParser.Stack, giving it back at the end. State holds Skill
 * messages inside it, writing each one through that scratch buffer with a length prefix and
 * reading each one back through Skill.DeserializeLengthDelimited.
 */
namespace BattleProto
{
    /// <summary>
    /// Skill message: field 1 Name, 2 Attribute, 3 MasterSkill, 4 DamageFactor as a 32-bit float, 5
    /// NumPoint, 6 StartPoint, and field 7 SkillStatus, which can repeat. The [Serializable]
    /// attribute only marks the class for .NET runtime serialization and takes no part in the
    /// protobuf code below.
    /// </summary>
    [global::System.Serializable]
    public class Skill
    {
        public Skill() {}
        
        public string Name { get; set; }
        public int Attribute { get; set; }
        public string MasterSkill { get; set; }
        public float DamageFactor { get; set; }
        public int NumPoint { get; set; }
        public int StartPoint { get; set; }
        /// <summary>
        /// Filled by appending. The read methods create an empty list when it is null, so it is
        /// never null after a read, and Serialize treats a null list the same as an empty one.
        /// </summary>
        public System.Collections.Generic.List<int> SkillStatus { get; set; }
        /// <summary>
        /// Treats all the rest of the stream as one Skill, so nothing may follow the message; for a
        /// Skill followed by other data, use the length-delimited overloads.
        /// </summary>
        public static Skill Deserialize(System.IO.Stream stream)
        {
            var instance = new Skill();
            Deserialize(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Expects a varint byte count before the message, which is the layout
        /// SerializeLengthDelimited writes.
        /// </summary>
        public static Skill DeserializeLengthDelimited(System.IO.Stream stream)
        {
            var instance = new Skill();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// The caller supplies the byte count instead of a prefix, and reading stops once Position
        /// has moved exactly that many bytes.
        /// </summary>
        public static Skill DeserializeLength(System.IO.Stream stream, int length)
        {
            var instance = new Skill();
            DeserializeLength(stream, length, instance);
            return instance;
        }
                
        /// <summary>
        /// A null buffer fails in the MemoryStream constructor before any parsing begins.
        /// </summary>
        public static Skill Deserialize(byte[] buffer)
        {
            var instance = new Skill();
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Merges into an existing instance: scalar fields found in the buffer overwrite the old
        /// values, fields not found keep them, and SkillStatus entries are appended to whatever the
        /// list already holds.
        /// </summary>
        public static Skill Deserialize(byte[] buffer, Skill instance)
        {
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Reads one key byte at a time until ReadByte returns -1; apart from an exception,
        /// reaching the end of the stream is the only way out of the loop.
        /// </summary>
        public static Skill Deserialize(System.IO.Stream stream, Skill instance)
        {
			// Used only for the fixed 32-bit DamageFactor field. It is not disposed, because
			// disposing a BinaryReader also closes the stream it wraps.
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(stream);
			if(instance.SkillStatus == null)
				instance.SkillStatus = new System.Collections.Generic.List<int>();
            while (true)
            {
                int num = stream.ReadByte();
                if(num == -1)
                    break;
                // Each case value is a whole one-byte protobuf key, (field number << 3) | wire
                // type. Keys for field numbers above 15 need more than one byte and land in the
                // default branch.
                switch (num)
                {
                    // 10 = field 1, wire type 2: a varint byte count followed by UTF-8 text.
                    case 10:
                        instance.Name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    // 16 = field 2, wire type 0 (varint). The value is read as 64 bits and cast to
                    // int, keeping the low 32 bits, so -1, written as the ten-byte varint of
                    // 0xFFFFFFFFFFFFFFFF, comes back as -1.
                    case 16:
                        instance.Attribute = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 26:
                        instance.MasterSkill = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    // 37 = field 4, wire type 5: exactly four bytes read as a little-endian float,
                    // matching BinaryWriter.Write(float) in Serialize.
                    case 37:
                        instance.DamageFactor = binaryReader.ReadSingle();
                        continue;
                    case 40:
                        instance.NumPoint = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.StartPoint = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    // 56 = field 7, a repeated varint written unpacked, so each occurrence of the
                    // key adds one entry, in stream order.
                    case 56:
                        instance.SkillStatus.Add((int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));
                        continue;
 
                    // Any other first byte is either the key of an unknown field or the start of a
                    // multi-byte key. ReadKey combines it with any further key bytes, and SkipKey
                    // consumes the value according to its wire type, so unknown fields are dropped
                    // rather than kept.
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        // Field number 0 never appears in valid protobuf, so seeing it means the
                        // reader has lost its place in the data.
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Reads a varint length, then parses fields until Position reaches the byte just past
        /// them; the stream must support Position.
        /// </summary>
        public static Skill DeserializeLengthDelimited(System.IO.Stream stream, Skill instance)
        {
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(stream);
			if(instance.SkillStatus == null)
				instance.SkillStatus = new System.Collections.Generic.List<int>();
            // limit becomes an absolute position. With the stream at 0 and a one-byte prefix of 5,
            // Position is 1 after the read and limit is 6.
            long limit = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                // Checked before each key so parsing stops exactly at the boundary; if a field's
                // value ran past the boundary, Position is beyond limit and the code throws
                // instead of accepting it.
                if (stream.Position >= limit)
                {
                    if(stream.Position == limit)
                        break;
                    else
                        throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int num = stream.ReadByte();
                // Inside a declared length, running out of data is an error rather than a normal
                // end.
                if(num == -1)
                    throw new System.IO.EndOfStreamException();
                switch (num)
                {
                    case 10:
                        instance.Name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        instance.Attribute = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 26:
                        instance.MasterSkill = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 37:
                        instance.DamageFactor = binaryReader.ReadSingle();
                        continue;
                    case 40:
                        instance.NumPoint = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.StartPoint = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.SkillStatus.Add((int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));
                        continue;
 
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");						
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Same loop as DeserializeLengthDelimited, except the byte count comes from the caller. A
        /// length of 0 returns at once, with only the SkillStatus list created.
        /// </summary>
        public static Skill DeserializeLength(System.IO.Stream stream, int length, Skill instance)
        {
			System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(stream);
			if(instance.SkillStatus == null)
				instance.SkillStatus = new System.Collections.Generic.List<int>();
			// Example: Position 20 and length 8 give limit 28, and reading stops once Position is
			// exactly 28.
			long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if(stream.Position == limit)
                        break;
                    else
                        throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int num = stream.ReadByte();
                if(num == -1)
                    throw new System.IO.EndOfStreamException();
                switch (num)
                {
                    case 10:
                        instance.Name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        instance.Attribute = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 26:
                        instance.MasterSkill = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 37:
                        instance.DamageFactor = binaryReader.ReadSingle();
                        continue;
                    case 40:
                        instance.NumPoint = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.StartPoint = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 56:
                        instance.SkillStatus.Add((int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));
                        continue;
 
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Writes each field with its one-byte key in field-number order. The int fields and
        /// DamageFactor are always written, even when zero; strings only when not null; and each
        /// SkillStatus entry gets its own key.
        /// </summary>
        public static void Serialize(System.IO.Stream stream, Skill instance)
        {
            // Writes the four raw bytes of DamageFactor, and is left undisposed so the caller's
            // stream stays open.
            System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(stream);
            // Takes a scratch buffer from the shared ProtocolParser.Stack and puts it back at the
            // end; Skill has no nested message, so the buffer is not used in between.
            var msField = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			
            // A null Name writes nothing and reads back as null; an empty string is still written,
            // as key 10 followed by a zero length.
            if(instance.Name != null)
			{
			
				stream.WriteByte(10);
                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Name));
			}
            
	
			stream.WriteByte(16);
            // Casting a negative int to ulong sign-extends it, so a negative value takes ten
            // varint bytes, and the reader's (int) cast turns it back.
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Attribute);
            
	
            if(instance.MasterSkill != null)
			{
			
				stream.WriteByte(26);
                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.MasterSkill));
			}
            
	
			stream.WriteByte(37);
			binaryWriter.Write(instance.DamageFactor);
            
	
			stream.WriteByte(40);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.NumPoint);
            
	
			stream.WriteByte(48);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.StartPoint);
            
			// A null list and an empty list both write nothing for field 7, and both read back as
			// an empty list.
			if(instance.SkillStatus != null)
			{
                foreach(var element in instance.SkillStatus)
				{
				
					stream.WriteByte(56);
                    SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)element);
				
				}
			}
            // Goes back on the Stack so a later Serialize call can take it again.
            SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }
        
		/// <summary>
		/// ToArray copies only the bytes written, so the array is exactly the message's length; it
		/// has no length prefix and fits Deserialize(byte[]).
		/// </summary>
		public static byte[] SerializeToBytes(Skill instance)
		{
			using(var ms = new System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
        /// <summary>
        /// Serializes into a temporary array first because the varint byte count has to be known,
        /// and written, before the message itself; the output is what DeserializeLengthDelimited
        /// expects.
        /// </summary>
        public static void SerializeLengthDelimited(System.IO.Stream stream, Skill instance)
        {
            byte[] protobuf = SerializeToBytes(instance);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)protobuf.Length);
            stream.Write(protobuf, 0, protobuf.Length);
        }
	}
	
    /// <summary>
    /// RouletteItemResult message: varint fields 1 to 6 and field 8, with field 6 IsItem2 a bool,
    /// field 7 EffectMember a string, and field 9 EffectedMemers a repeated string. Its readers and
    /// writers follow Skill's pattern but need no BinaryReader, because no field has a fixed width.
    /// </summary>
    [global::System.Serializable]
    public class RouletteItemResult
    {
        public RouletteItemResult() {}
        
        public int RoulettePointIdx { get; set; }
        public int Item { get; set; }
        public int ItemLevel { get; set; }
        public int ItemCountTurn { get; set; }
        public int ItemWidth { get; set; }
        public bool IsItem2 { get; set; }
        public string EffectMember { get; set; }
        public int EffectCycle { get; set; }
        /// <summary>
        /// Each key 74 in the data appends one string. The readers create the list when it is null,
        /// so it is non-null after any read.
        /// </summary>
        public System.Collections.Generic.List<string> EffectedMemers { get; set; }
        /// <summary>
        /// Reads the stream to its end, so the stream must hold this one message and nothing after
        /// it.
        /// </summary>
        public static RouletteItemResult Deserialize(System.IO.Stream stream)
        {
            var instance = new RouletteItemResult();
            Deserialize(stream, instance);
            return instance;
        }
        
        /// <summary>
        /// Reads a varint byte count first, then exactly that many bytes of fields.
        /// </summary>
        public static RouletteItemResult DeserializeLengthDelimited(System.IO.Stream stream)
        {
            var instance = new RouletteItemResult();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static RouletteItemResult DeserializeLength(System.IO.Stream stream, int length)
        {
            var instance = new RouletteItemResult();
            DeserializeLength(stream, length, instance);
            return instance;
        }
                
        public static RouletteItemResult Deserialize(byte[] buffer)
        {
            var instance = new RouletteItemResult();
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Fills the given instance: fields missing from the buffer keep their current values, and
        /// EffectedMemers entries are added after any already present.
        /// </summary>
        public static RouletteItemResult Deserialize(byte[] buffer, RouletteItemResult instance)
        {
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Dispatches on the first key byte as Skill.Deserialize does; fields 1 to 9 all fit in
        /// one-byte keys.
        /// </summary>
        public static RouletteItemResult Deserialize(System.IO.Stream stream, RouletteItemResult instance)
        {
			if(instance.EffectedMemers == null)
				instance.EffectedMemers = new System.Collections.Generic.List<string>();
            while (true)
            {
                int num = stream.ReadByte();
                if(num == -1)
                    break;
                switch (num)
                {
                    // 8 = field 1, wire type 0. Like every int field here, the varint is read as
                    // 64 bits and cast, keeping only the low 32 bits.
                    case 8:
                        instance.RoulettePointIdx = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.Item = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.ItemLevel = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.ItemCountTurn = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 40:
                        instance.ItemWidth = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    // 48 = field 6, a varint bool; WriteBool in Serialize is its counterpart.
                    case 48:
                        instance.IsItem2 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 58:
                        instance.EffectMember = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 64:
                        instance.EffectCycle = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    // 74 = field 9, wire type 2. It repeats, so each occurrence adds one string
                    // and their order is kept.
                    case 74:
                        instance.EffectedMemers.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
 
                    // Unrecognised keys are read in full and their values skipped, so data
                    // carrying extra fields still parses.
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Bounded version: the varint prefix gives the byte count, and fields are read until
        /// Position equals the end. Running past it throws, and an early end of stream throws
        /// EndOfStreamException.
        /// </summary>
        public static RouletteItemResult DeserializeLengthDelimited(System.IO.Stream stream, RouletteItemResult instance)
        {
			if(instance.EffectedMemers == null)
				instance.EffectedMemers = new System.Collections.Generic.List<string>();
            // Example: a prefix byte of 12 read at Position 40 leaves Position at 41, so limit is
            // 53.
            long limit = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if(stream.Position == limit)
                        break;
                    else
                        throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int num = stream.ReadByte();
                if(num == -1)
                    throw new System.IO.EndOfStreamException();
                switch (num)
                {
                    case 8:
                        instance.RoulettePointIdx = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.Item = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.ItemLevel = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.ItemCountTurn = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 40:
                        instance.ItemWidth = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.IsItem2 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 58:
                        instance.EffectMember = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 64:
                        instance.EffectCycle = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 74:
                        instance.EffectedMemers.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
 
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");						
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Takes the byte count from the caller, so no prefix is read; limit is counted from the
        /// current Position.
        /// </summary>
        public static RouletteItemResult DeserializeLength(System.IO.Stream stream, int length, RouletteItemResult instance)
        {
			if(instance.EffectedMemers == null)
				instance.EffectedMemers = new System.Collections.Generic.List<string>();
			long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if(stream.Position == limit)
                        break;
                    else
                        throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int num = stream.ReadByte();
                if(num == -1)
                    throw new System.IO.EndOfStreamException();
                switch (num)
                {
                    case 8:
                        instance.RoulettePointIdx = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 16:
                        instance.Item = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.ItemLevel = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.ItemCountTurn = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 40:
                        instance.ItemWidth = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 48:
                        instance.IsItem2 = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadBool(stream);
                        continue;
                    case 58:
                        instance.EffectMember = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 64:
                        instance.EffectCycle = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 74:
                        instance.EffectedMemers.Add(SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream));
                        continue;
 
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Writes fields 1 to 9 in order. Every int and bool field is written even when zero or
        /// false, so a default instance still produces keys 8, 16, 24, 32, 40, 48 and 64 with their
        /// values; EffectMember is skipped when null.
        /// </summary>
        public static void Serialize(System.IO.Stream stream, RouletteItemResult instance)
        {
            // Taken from ProtocolParser.Stack and put back at the end; this message has no nested
            // message fields, so nothing is written into the buffer.
            var msField = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			
			stream.WriteByte(8);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.RoulettePointIdx);
            
	
			stream.WriteByte(16);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.Item);
            
	
			stream.WriteByte(24);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ItemLevel);
            
	
			stream.WriteByte(32);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ItemCountTurn);
            
	
			stream.WriteByte(40);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.ItemWidth);
            
	
			stream.WriteByte(48);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBool(stream, (bool)instance.IsItem2);
            
	
            if(instance.EffectMember != null)
			{
			
				stream.WriteByte(58);
                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.EffectMember));
			}
            
	
			stream.WriteByte(64);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.EffectCycle);
            
			// Null and empty lists both write nothing. Each string is written as key 74, then its
			// UTF-8 bytes with their length, which ReadString reads back.
			if(instance.EffectedMemers != null)
			{
                foreach(var element in instance.EffectedMemers)
				{
				
					stream.WriteByte(74);
                    SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(element));
				
				}
			}
            SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }
        
		/// <summary>
		/// Returns the message bytes with no length prefix.
		/// </summary>
		public static byte[] SerializeToBytes(RouletteItemResult instance)
		{
			using(var ms = new System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
        /// <summary>
        /// Writes the length prefix first and then the body, matching DeserializeLengthDelimited.
        /// </summary>
        public static void SerializeLengthDelimited(System.IO.Stream stream, RouletteItemResult instance)
        {
            byte[] protobuf = SerializeToBytes(instance);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)protobuf.Length);
            stream.Write(protobuf, 0, protobuf.Length);
        }
	}
	
    /// <summary>
    /// State message: strings Name (field 1) and MasterStateEffect (field 2), varints CountCycle
    /// (field 3) and SlipValue (field 6), repeated nested Skill messages in field 4, and a repeated
    /// varint list EffectedPoint in field 5.
    /// </summary>
    [global::System.Serializable]
    public class State
    {
        public State() {}
        
        public string Name { get; set; }
        public string MasterStateEffect { get; set; }
        public int CountCycle { get; set; }
        /// <summary>
        /// Each element goes on the wire as its own length-prefixed Skill message under key 34.
        /// </summary>
        public System.Collections.Generic.List<Skill> EffectedSkills { get; set; }
        public System.Collections.Generic.List<int> EffectedPoint { get; set; }
        public int SlipValue { get; set; }
        public static State Deserialize(System.IO.Stream stream)
        {
            var instance = new State();
            Deserialize(stream, instance);
            return instance;
        }
        
        public static State DeserializeLengthDelimited(System.IO.Stream stream)
        {
            var instance = new State();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }
        
        public static State DeserializeLength(System.IO.Stream stream, int length)
        {
            var instance = new State();
            DeserializeLength(stream, length, instance);
            return instance;
        }
                
        public static State Deserialize(byte[] buffer)
        {
            var instance = new State();
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        public static State Deserialize(byte[] buffer, State instance)
        {
            using(var ms = new System.IO.MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }
        
        /// <summary>
        /// Both lists are created if null before reading, so a fresh instance can be passed in;
        /// reading into one already used appends to both lists.
        /// </summary>
        public static State Deserialize(System.IO.Stream stream, State instance)
        {
			if(instance.EffectedSkills == null)
				instance.EffectedSkills = new System.Collections.Generic.List<Skill>();
			if(instance.EffectedPoint == null)
				instance.EffectedPoint = new System.Collections.Generic.List<int>();
            while (true)
            {
                int num = stream.ReadByte();
                if(num == -1)
                    break;
                switch (num)
                {
                    case 10:
                        instance.Name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.MasterStateEffect = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 24:
                        instance.CountCycle = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    // 34 = field 4, wire type 2. Skill.DeserializeLengthDelimited reads the nested
                    // length prefix and stops at the end of that one Skill, leaving the stream at
                    // the next State key.
                    case 34:
                        instance.EffectedSkills.Add(Skill.DeserializeLengthDelimited(stream));
                        continue;
                    // 40 = field 5, a repeated varint written unpacked; each key adds one int.
                    case 40:
                        instance.EffectedPoint.Add((int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));
                        continue;
                    case 48:
                        instance.SlipValue = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
 
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Same bounds as Skill.DeserializeLengthDelimited. A nested Skill is bounded by its own
        /// prefix, and if that prefix reaches past this State's end, the check at the top of the
        /// next pass throws Read past max limit.
        /// </summary>
        public static State DeserializeLengthDelimited(System.IO.Stream stream, State instance)
        {
			if(instance.EffectedSkills == null)
				instance.EffectedSkills = new System.Collections.Generic.List<Skill>();
			if(instance.EffectedPoint == null)
				instance.EffectedPoint = new System.Collections.Generic.List<int>();
            // Example: a prefix of 30 read from Position 0 gives Position 1 and limit 31.
            long limit = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt32(stream);
            limit += stream.Position;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if(stream.Position == limit)
                        break;
                    else
                        throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int num = stream.ReadByte();
                if(num == -1)
                    throw new System.IO.EndOfStreamException();
                switch (num)
                {
                    case 10:
                        instance.Name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.MasterStateEffect = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 24:
                        instance.CountCycle = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 34:
                        instance.EffectedSkills.Add(Skill.DeserializeLengthDelimited(stream));
                        continue;
                    case 40:
                        instance.EffectedPoint.Add((int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));
                        continue;
                    case 48:
                        instance.SlipValue = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
 
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");						
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Bounded by a length the caller gives, counted from the current Position; nested Skills
        /// still carry their own prefixes.
        /// </summary>
        public static State DeserializeLength(System.IO.Stream stream, int length, State instance)
        {
			if(instance.EffectedSkills == null)
				instance.EffectedSkills = new System.Collections.Generic.List<Skill>();
			if(instance.EffectedPoint == null)
				instance.EffectedPoint = new System.Collections.Generic.List<int>();
			long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    if(stream.Position == limit)
                        break;
                    else
                        throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Read past max limit");
                }
                int num = stream.ReadByte();
                if(num == -1)
                    throw new System.IO.EndOfStreamException();
                switch (num)
                {
                    case 10:
                        instance.Name = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 18:
                        instance.MasterStateEffect = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadString(stream);
                        continue;
                    case 24:
                        instance.CountCycle = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 34:
                        instance.EffectedSkills.Add(Skill.DeserializeLengthDelimited(stream));
                        continue;
                    case 40:
                        instance.EffectedPoint.Add((int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream));
                        continue;
                    case 48:
                        instance.SlipValue = (int)SilentOrbit.ProtocolBuffers.ProtocolParser.ReadUInt64(stream);
                        continue;
 
                    default:
                        var key = SilentOrbit.ProtocolBuffers.ProtocolParser.ReadKey((byte)num, stream);
                        if(key.Field == 0)
                            throw new SilentOrbit.ProtocolBuffers.ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        SilentOrbit.ProtocolBuffers.ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }
            
            return instance;
        }
	
        /// <summary>
        /// Writes fields in number order: CountCycle and SlipValue always, strings only when
        /// non-null, one key and message per Skill, and one key and varint per point.
        /// </summary>
        public static void Serialize(System.IO.Stream stream, State instance)
        {
            // This scratch buffer is used for each nested Skill. Skill.Serialize does its own Pop
            // and Push on the same Stack while this buffer is held outside it.
            var msField = SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop();
			
            if(instance.Name != null)
			{
			
				stream.WriteByte(10);
                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.Name));
			}
            
	
            if(instance.MasterStateEffect != null)
			{
			
				stream.WriteByte(18);
                SilentOrbit.ProtocolBuffers.ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.MasterStateEffect));
			}
            
	
			stream.WriteByte(24);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.CountCycle);
            
			if(instance.EffectedSkills != null)
			{
                foreach(var element in instance.EffectedSkills)
				{
				
					// Key 34, then the Skill's byte count, then its bytes. The length has to come
					// before the body, so the Skill is first written into the scratch buffer to
					// measure it, after the buffer is cut to zero length so the previous element's
					// data is not counted.
					stream.WriteByte(34);
					((System.IO.Stream)msField).SetLength(0);
					Skill.Serialize(msField, element);
					// Length counts only this Skill's bytes; a 14-byte Skill, for example, gets
					// the one-byte prefix 14.
					var length = (uint)((System.IO.Stream)msField).Length;
					SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, length);
					// GetBuffer returns the whole backing array, which can be longer than the
					// data, so only length bytes are copied.
					stream.Write(msField.GetBuffer(), 0, (int)length);
				
				}
			}
			// A null or empty EffectedPoint writes nothing. Each entry is its own key 40 and
			// varint, and the readers add them back in the same order.
			if(instance.EffectedPoint != null)
			{
                foreach(var element in instance.EffectedPoint)
				{
				
					stream.WriteByte(40);
                    SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)element);
				
				}
			}
			
			// SlipValue comes last because it is field 6; a negative value is sign-extended to ten
			// bytes like the other ints.
			stream.WriteByte(48);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt64(stream, (ulong)instance.SlipValue);
            
            SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
        }
        
		/// <summary>
		/// Returns the State's bytes with no prefix; the nested Skills inside still carry their own
		/// prefixes.
		/// </summary>
		public static byte[] SerializeToBytes(State instance)
		{
			using(var ms = new System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
        /// <summary>
        /// Serializes into an array to learn the size, then writes the varint size followed by the
        /// body, the layout DeserializeLengthDelimited reads.
        /// </summary>
        public static void SerializeLengthDelimited(System.IO.Stream stream, State instance)
        {
            byte[] protobuf = SerializeToBytes(instance);
            SilentOrbit.ProtocolBuffers.ProtocolParser.WriteUInt32(stream, (uint)protobuf.Length);
            stream.Write(protobuf, 0, protobuf.Length);
        }
	}
	
}
