/*
 * Carries a game start or resume state, a list of monsters and a resume string, and converts it to
 * and from Protocol Buffers wire bytes with the SilentOrbit helpers. Every Deserialize variant
 * leads to one of three loops that dispatch on the key byte; the loops differ only in how they
 * find the end of the message. Serialize writes the state, then each monster as a length-prefixed
 * record, then the string when it is set.
 */
#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using System.Collections.Generic;
using pb = global::SilentOrbit.ProtocolBuffers;
#endregion
#pragma warning restore 1591, 0612, 3021

namespace GameProto
{
	[global::System.Serializable]
	public class Start
	{
		/// <summary>
		/// Cast directly from the decoded varint, so a number with no member, such as 7, is stored
		/// as is.
		/// </summary>
		public enum State
		{
			
			NONE = 0,
			INIT = 1,
			LOADED = 2,
			START = 3,
			RESUME_LOADED = 4,
			RESUME_START = 5
		}
		public State state { get; set; }
		
		/// <summary>
		/// Repeated field under key byte 18. Each deserialize call appends to the list, so feeding
		/// the same instance the same bytes twice doubles it.
		/// </summary>
		public List<Monster> Monsters { get; set; }
		/// <summary>
		/// Written under key byte 26 as UTF-8 bytes with a length prefix, and only when not null.
		/// An empty string is still written, as a zero length.
		/// </summary>
		public string UserResume { get; set; }

		/// <summary>
		/// Reads until the stream ends, so nothing may follow the message in the stream.
		/// </summary>
		public static Start Deserialize(global::System.IO.Stream stream)
		{
			var instance = new Start();
			Deserialize(stream, instance);
			return instance;
		}
		
		/// <summary>
		/// Reads a varint length first and stops after that many bytes.
		/// </summary>
		public static Start DeserializeLengthDelimited(global::System.IO.Stream stream)
		{
			var instance = new Start();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static Start DeserializeLength(global::System.IO.Stream stream, int length)
		{
			var instance = new Start();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static Start Deserialize(byte[] buffer)
		{
			var instance = new Start();
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		public static Start Deserialize(byte[] buffer, Start instance)
		{
			using (var ms = new global::System.IO.MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}
		
		/// <summary>
		/// Key byte 8 is field 1 as a varint; 18 is field 2 and 26 is field 3, both
		/// length-prefixed.
		/// </summary>
		public static Start Deserialize(global::System.IO.Stream stream, Start instance)
		{

			// Created only when missing, so a reused instance keeps its existing monsters.
			if(instance.Monsters == null)
				instance.Monsters = new List<Monster>();
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				

				switch(keyByte)
				{
					case 8:
						instance.state = (State)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Monsters.Add(Monster.DeserializeLengthDelimited(stream));
						continue;
					case 26:
						instance.UserResume = pb::ProtocolParser.ReadString(stream);
						continue;
					// Unknown keys are decoded in full and their values skipped by wire type, so
					// they are not kept; a field number of 0 means the data is out of step.
					default:
						pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						
						uint field = key.Field;
						if (field == 0)
							throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						pb::ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			
			
			return instance;
		}
		public static Start DeserializeLengthDelimited(global::System.IO.Stream stream, Start instance)
		{

			if(instance.Monsters == null)
				instance.Monsters = new List<Monster>();
			// End position is the prefix plus the position just after it; a prefix of 4 read
			// leaving Position at 20 gives a limit of 24.
			long limit = pb::ProtocolParser.ReadUInt32(stream);
			limit += stream.Position;
			while (true)
			{
				// Stopping exactly at limit is the normal exit; overshooting means a field crossed
				// the declared length.
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new pb::ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				

				switch(keyByte)
				{
					case 8:
						instance.state = (State)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Monsters.Add(Monster.DeserializeLengthDelimited(stream));
						continue;
					case 26:
						instance.UserResume = pb::ProtocolParser.ReadString(stream);
						continue;
					default:
						pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						
						uint field = key.Field;
						if (field == 0)
							throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						pb::ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			
			
			return instance;
		}
		/// <summary>
		/// Bounded like the length-delimited form, but the length comes from the caller.
		/// </summary>
		public static Start DeserializeLength(global::System.IO.Stream stream, int length, Start instance)
		{

			if(instance.Monsters == null)
				instance.Monsters = new List<Monster>();
			long limit = stream.Position + length;
			while (true)
			{
				if(stream.Position >= limit)
				{
					if(stream.Position == limit)
						break;
					else
						throw new pb::ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new global::System.IO.EndOfStreamException();
				

				switch(keyByte)
				{
					case 8:
						instance.state = (State)pb::ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.Monsters.Add(Monster.DeserializeLengthDelimited(stream));
						continue;
					case 26:
						instance.UserResume = pb::ProtocolParser.ReadString(stream);
						continue;
					default:
						pb::Key key = pb::ProtocolParser.ReadKey((byte)keyByte, stream);
						
						uint field = key.Field;
						if (field == 0)
							throw new pb::ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
						
						pb::ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}

			
			
			return instance;
		}
		
		/// <summary>
		/// state is written even when it is NONE, so the smallest output is the two bytes 8 0.
		/// </summary>
		public static void Serialize(global::System.IO.Stream stream, Start instance)
		{

			// Pooled stream used to measure each monster before writing its length prefix; it is
			// pushed back at the end.
			var msField = global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Pop(); 
			stream.WriteByte(8);
			pb::ProtocolParser.WriteUInt64(stream, (ulong)instance.state);
			if(instance.Monsters != null)
			{
				foreach(var item in instance.Monsters)
				{
					stream.WriteByte(18);
					msField.SetLength(0);
					Monster.Serialize(msField, item);
					uint sizeOfMonsters = (uint)msField.Length;
					pb::ProtocolParser.WriteUInt32(stream, sizeOfMonsters);
					// Only the measured length is copied, because GetBuffer can return a backing
					// array longer than the data.
					stream.Write(msField.GetBuffer(), 0, (int)sizeOfMonsters);
				}
			}
			
			if(instance.UserResume != null)
			{
				stream.WriteByte(26);
				// WriteBytes adds the byte count before the UTF-8 bytes, which is what ReadString
				// expects on the other side.
				pb::ProtocolParser.WriteBytes(stream, global::System.Text.Encoding.UTF8.GetBytes(instance.UserResume));
			}
			global::SilentOrbit.ProtocolBuffers.ProtocolParser.Stack.Push(msField);
		}
		public static byte[] SerializeToBytes(Start instance)
		{
			using (var ms = new global::System.IO.MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Adds a varint byte count ahead of the message so it can sit among other data and be read
		/// back with DeserializeLengthDelimited.
		/// </summary>
		public static void SerializeLengthDelimited(global::System.IO.Stream stream, Start instance)
		{
			var data = SerializeToBytes(instance);
			pb::ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
		
	}
	
}
