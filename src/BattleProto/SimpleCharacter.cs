/*
 * Converts a record of a string code, a 64-bit Hp and an int turn count to and from protocol
 * buffer wire format. The static Deserialize overloads create or fill an instance and run one of
 * three field loops. These stop at end of stream, after a varint length prefix, or after a
 * caller-given length. FeverStop reads each list entry through DeserializeLengthDelimited and
 * writes entries with Serialize plus its own prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;
using Bitset = System.Collections.Generic.HashSet<int>;
namespace BattleProto
{
	[global::System.Serializable]
	public class SimpleCharacter
	{
		public SimpleCharacter()
		{
		}
		
		public string Code { get; set; }
		
		public long Hp { get; set; }
		
		public int NumTurn { get; set; }

		public static SimpleCharacter Deserialize(Stream stream)
		{
			var instance = new SimpleCharacter();
			Deserialize(stream, instance);
			return instance;
		}

		public static SimpleCharacter DeserializeLengthDelimited(Stream stream)
		{
			var instance = new SimpleCharacter();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SimpleCharacter DeserializeLength(Stream stream, int length)
		{
			var instance = new SimpleCharacter();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static SimpleCharacter Deserialize(byte[] buffer)
		{
			var instance = new SimpleCharacter();
				using (var ms = new MemoryStream(buffer))
					Deserialize(ms, instance);
			return instance;
		}
		public static SimpleCharacter Deserialize(byte[] buffer, SimpleCharacter instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Stops only when the stream runs out, so the stream must hold exactly one message. A
		/// field that appears twice keeps its last value.
		/// </summary>
		public static SimpleCharacter Deserialize(Stream stream, SimpleCharacter instance)
		{
			while (true)
			{
				int key = stream.ReadByte();
				if (key == -1)
					break;
				switch (key)
				{
					default:
						{							
							// Any other key, including unknown fields, is decoded in full and
							// skipped, so extra fields in the data do not break reading.
							Key k = ProtocolParser.ReadKey((byte)key, stream);
							uint field = k.Field;
							if(field == 0)
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							
							ProtocolParser.SkipKey(stream, k);
							continue; }
					case 10:
						instance.Code = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						// Hp is a plain varint, not zigzag: an Hp of -5 travels as ten bytes, and
						// the cast back to long restores -5.
						instance.Hp =  (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.NumTurn =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static SimpleCharacter DeserializeLengthDelimited(Stream stream, SimpleCharacter instance)
		{
			// The end is computed from Position, so the stream must be seekable. Reaching limit
			// exactly ends the loop, and overshooting throws.
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;

			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new ProtocolBufferException("Read past max limit");
				}

				int key = stream.ReadByte();

				if (key == -1)
					throw new EndOfStreamException();
				switch (key)
				{
					default:
						{							
							Key k = ProtocolParser.ReadKey((byte)key, stream);
							uint field = k.Field;
							if(field == 0)
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							
							ProtocolParser.SkipKey(stream, k);
							continue; }
					case 10:
						instance.Code = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Hp =  (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.NumTurn =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static SimpleCharacter DeserializeLength(Stream stream, int length, SimpleCharacter instance)
		{
			// A length of 0 returns the instance unchanged; a negative length puts limit behind
			// Position, so the first check throws.
			long limit = stream.Position + length;

			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					throw new ProtocolBufferException("Read past max limit");
				}

				int key = stream.ReadByte();

				if (key == -1)
					throw new EndOfStreamException();
				switch (key)
				{
					default:
						{							
							Key k = ProtocolParser.ReadKey((byte)key, stream);
							uint field = k.Field;
							if(field == 0)
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							
							ProtocolParser.SkipKey(stream, k);
							continue; }
					case 10:
						instance.Code = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Hp =  (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.NumTurn =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static void Serialize(Stream stream, SimpleCharacter instance)
		{
			var msField = ProtocolParser.Stack.Pop(); //Get and reuse a stream to reduce memory churn
			// A null Code is omitted and decodes as null, while an empty Code is written with
			// length 0.
			if (instance.Code != null)
			{
				stream.WriteByte(10);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Code));
			}

				// Hp and NumTurn are always written, so a default instance encodes to four bytes:
				// 16, 0, 24, 0.
				stream.WriteByte(16);
				ProtocolParser.WriteUInt64(stream, (ulong)instance.Hp);

				stream.WriteByte(24);
				ProtocolParser.WriteUInt64(stream, (ulong)instance.NumTurn);

			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(SimpleCharacter instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, SimpleCharacter instance)
		{
			// The body is serialized first because its byte count must come before it as a varint
			// prefix.
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}

	}
	
}
