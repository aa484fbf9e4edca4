/*
 * Converts a record of two strings, an int and a bool to and from protocol buffer wire format
 * using the SilentOrbit ProtocolParser helpers. Each static Deserialize overload creates or fills
 * an instance and runs one of three field loops. The loops differ only in where they stop: at end
 * of stream, after a varint length prefix, or after a caller-given length. Serialize writes the
 * fields in field-number order, and SerializeLengthDelimited output is read back by
 * DeserializeLengthDelimited.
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
	public class FeverSkill
	{
		public FeverSkill()
		{
		}
		
		public string Code { get; set; }
		
		public int Point { get; set; }
		
		public bool IsOver { get; set; }
		
		public string OverStar { get; set; }

		public static FeverSkill Deserialize(Stream stream)
		{
			var instance = new FeverSkill();
			Deserialize(stream, instance);
			return instance;
		}

		public static FeverSkill DeserializeLengthDelimited(Stream stream)
		{
			var instance = new FeverSkill();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static FeverSkill DeserializeLength(Stream stream, int length)
		{
			var instance = new FeverSkill();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static FeverSkill Deserialize(byte[] buffer)
		{
			var instance = new FeverSkill();
				using (var ms = new MemoryStream(buffer))
					Deserialize(ms, instance);
			return instance;
		}
		/// <summary>
		/// Fills the given instance rather than a new one, so fields absent from the buffer keep
		/// whatever values the instance already held.
		/// </summary>
		public static FeverSkill Deserialize(byte[] buffer, FeverSkill instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads keys until ReadByte returns -1, so everything left in the stream is taken as one
		/// message. Each case label is a whole one-byte key, (field &lt;&lt; 3) | wire type; for
		/// example, 34 is 4 &lt;&lt; 3 | 2, the length-delimited OverStar.
		/// </summary>
		public static FeverSkill Deserialize(Stream stream, FeverSkill instance)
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
							// Unknown fields and keys longer than one byte land here; ReadKey
							// completes the key from this first byte, and SkipKey then steps over
							// the value.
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
						// The varint is read as 64 bits and truncated, matching the (ulong) cast
						// in Serialize: a Point of -1 goes out as ten varint bytes and casts back
						// to -1.
						instance.Point =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.IsOver =  ProtocolParser.ReadBool(stream);
						continue;
					case 34:
						instance.OverStar = ProtocolParser.ReadString(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static FeverSkill DeserializeLengthDelimited(Stream stream, FeverSkill instance)
		{
			// limit is an absolute stream position, so the stream must support Position. Landing
			// exactly on limit ends the message; a field that runs past it throws.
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

				// Inside a bounded body an early end of stream is an error, unlike the open-ended
				// Deserialize, which treats -1 as a normal finish.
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
						instance.Point =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.IsOver =  ProtocolParser.ReadBool(stream);
						continue;
					case 34:
						instance.OverStar = ProtocolParser.ReadString(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static FeverSkill DeserializeLength(Stream stream, int length, FeverSkill instance)
		{
			// The body size comes from the caller instead of a prefix; a length of 0 returns the
			// instance untouched.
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
						instance.Point =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.IsOver =  ProtocolParser.ReadBool(stream);
						continue;
					case 34:
						instance.OverStar = ProtocolParser.ReadString(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static void Serialize(Stream stream, FeverSkill instance)
		{
			var msField = ProtocolParser.Stack.Pop(); //Get and reuse a stream to reduce memory churn
			// A null string is left out entirely and decodes as null; an empty string is still
			// written as key 10 with length 0.
			if (instance.Code != null)
			{
				stream.WriteByte(10);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Code));
			}

				// Point and IsOver are written even at 0 and false, so a default instance still
				// encodes to four bytes: 16, 0, 24, 0.
				stream.WriteByte(16);
				ProtocolParser.WriteUInt64(stream, (ulong)instance.Point);

				stream.WriteByte(24);
				ProtocolParser.WriteBool(stream, instance.IsOver);

			if (instance.OverStar != null)
			{
				stream.WriteByte(34);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.OverStar));
			}

			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(FeverSkill instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, FeverSkill instance)
		{
			// The body goes to a temporary array first because its length must precede it.
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}

	}
	
}
