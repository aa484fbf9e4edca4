/*
 * Encodes and decodes a message holding a list of SimpleCharacter entries (field 1), an integer
 * FeverGold (field 2, varint) and a list of Reward entries (field 3) in protocol buffer wire
 * format. Nested entries are written as length-delimited submessages. They are read by handing the
 * stream, positioned at each entry's length prefix, to the nested type's
 * DeserializeLengthDelimited. The Deserialize variants share one field loop and differ only in
 * where they stop: end of stream, a varint length prefix, or a length the caller gives. Serialize
 * reuses one buffer from ProtocolParser.Stack for every nested entry.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace BattleProto
{
	[global::System.Serializable]
	public class Tutorial
	{
		public Tutorial() { }
		public List<SimpleCharacter> Characters { get; set; }
		/// <summary>
		/// Read back with a cast from the 64-bit varint, which keeps only the low 32 bits. A
		/// negative value is written sign-extended and survives the round trip.
		/// </summary>
		public int FeverGold { get; set; }
		public List<Reward> Rewards { get; set; }

		public static Tutorial Deserialize(Stream stream)
		{
			var instance = new Tutorial();
			Deserialize(stream, instance);
			return instance;
		}

		public static Tutorial DeserializeLengthDelimited(Stream stream)
		{
			Tutorial instance = new Tutorial();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static Tutorial DeserializeLength(Stream stream, int length)
		{
			Tutorial instance = new Tutorial();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static Tutorial Deserialize(byte[] buffer)
		{
			var instance = new Tutorial();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static Tutorial Deserialize(byte[] buffer, Tutorial instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Both lists are created if null and then appended to, so reusing an instance collects
		/// entries from each call. FeverGold is overwritten with the last value seen.
		/// </summary>
		public static Tutorial Deserialize(Stream stream, Tutorial instance)
		{
			if(instance.Characters == null)
				instance.Characters = new List<SimpleCharacter>();
				if(instance.Rewards == null)
				instance.Rewards = new List<Reward>();
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
					
				switch(keyByte)
				{
					// Key 10 is field 1 with wire type 2, and each occurrence adds one character.
					// The nested reader takes over at the entry's length prefix.
					case 10:
						instance.Characters.Add(SimpleCharacter.DeserializeLengthDelimited(stream));
						continue;
					// Key 16 is field 2 as a varint.
					case 16:
						instance.FeverGold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					// Key 26 is field 3 with wire type 2, appending one reward per occurrence.
					case 26:
						instance.Rewards.Add(Reward.DeserializeLengthDelimited(stream));
						continue;
					// Keys of other fields, or keys needing more than one byte, are decoded by
					// ReadKey and their values skipped. Field zero marks a corrupt stream.
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}

						continue;
				}
			}

			return instance;
		}


		public static Tutorial DeserializeLengthDelimited(Stream stream, Tutorial instance)
		{
			if (instance.Characters == null)
				instance.Characters = new List<SimpleCharacter>();
				if (instance.Rewards == null)
				instance.Rewards = new List<Reward>();

			// Converts the body length into an absolute end offset, which needs a stream that
			// reports Position. Nested entries must end within it, or the check after the loop
			// throws.
			long length = (long)ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
					
				switch(keyByte)
				{
					case 10:
						instance.Characters.Add(SimpleCharacter.DeserializeLengthDelimited(stream));
						continue;
					case 16:
						instance.FeverGold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.Rewards.Add(Reward.DeserializeLengthDelimited(stream));
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}

						continue;
				}
			}

			if (stream.Position != length)
				throw new ProtocolBufferException("Read past max limit");
			return instance;
		}

		public static Tutorial DeserializeLength(Stream stream, int length, Tutorial instance)
		{
			if (instance.Characters == null)
				instance.Characters = new List<SimpleCharacter>();
				if (instance.Rewards == null)
				instance.Rewards = new List<Reward>();
			// The caller gives the body length directly, so no prefix is read.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
					
				switch(keyByte)
				{
					case 10:
						instance.Characters.Add(SimpleCharacter.DeserializeLengthDelimited(stream));
						continue;
					case 16:
						instance.FeverGold = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						instance.Rewards.Add(Reward.DeserializeLengthDelimited(stream));
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							case 0:
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							default:
								ProtocolParser.SkipKey(stream, key);
								break;
						}

						continue;
				}
			}

			if (stream.Position != limit)
				throw new ProtocolBufferException("Read past max limit");
			return instance;
		}

		public static void Serialize(Stream stream, Tutorial instance)
		{
			// Scratch buffer taken from the shared stack. It is reset for each nested entry and
			// pushed back at the end.
			var msField = ProtocolParser.Stack.Pop();
			if (instance.Characters != null)
			{
				foreach(var i in instance.Characters)
				{
					stream.WriteByte(10);
					// Clearing the length before each entry keeps bytes from the previous entry
					// out of this one.
					msField.SetLength(0);
					SimpleCharacter.Serialize(msField, i);
					// The entry's length must be written before its bytes. So the entry is first
					// serialized into the scratch buffer, then its length is written as a varint
					// and the bytes are copied.
					uint msKey = (uint)msField.Length;
					ProtocolParser.WriteUInt32(stream, msKey);
					// GetBuffer returns the whole underlying array, which can be longer than the
					// data, so only msKey bytes are copied.
					stream.Write(msField.GetBuffer(), 0, (int)msKey);
				}
			}

			// FeverGold is written even when zero, between the two lists, though the reader
			// accepts fields in any order.
			stream.WriteByte(16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.FeverGold);
			if (instance.Rewards != null)
			{
				foreach(var i in instance.Rewards)
				{
					stream.WriteByte(26);
					msField.SetLength(0);
					Reward.Serialize(msField, i);
					uint msKey = (uint)msField.Length;
					ProtocolParser.WriteUInt32(stream, msKey);
					stream.Write(msField.GetBuffer(), 0, (int)msKey);
				}
			}

			ProtocolParser.Stack.Push(msField);
		}
		
		public static byte[] SerializeToBytes(Tutorial instance)
		{
			using(var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Example: a Tutorial with no entries and FeverGold 5 has the body hex 10 05, so this
		/// writes 02 10 05.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, Tutorial instance)
		{						
			byte[] data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
	
}
