/*
 * Encodes and decodes a message with a player id string (field 1, length-delimited) and two
 * integers, Segment and NWarning (fields 2 and 3, varints), in protocol buffer wire format. The
 * Deserialize variants share one field loop and differ only in where they stop: end of stream, a
 * varint length prefix read from the stream, or a byte count the caller gives. Serialize writes
 * the id as UTF-8 only when it is non-null and always writes both integers.
 * SerializeLengthDelimited adds the length prefix that DeserializeLengthDelimited expects.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace BattleProto
{
	[global::System.Serializable]
	public class WarningPlayer
	{
		public WarningPlayer() { }
		/// <summary>
		/// Null means absent: Serialize omits it, and data without field 1 leaves it null. An empty
		/// string is written as the key followed by a zero length.
		/// </summary>
		public string PlayerId { get; set; }
		/// <summary>
		/// Both integers are cast to a 64-bit varint on write and truncated to 32 bits on read. A
		/// negative value such as -1 therefore takes ten bytes on the wire and reads back as -1.
		/// </summary>
		public int Segment { get; set; }
		public int NWarning { get; set; }

		public static WarningPlayer Deserialize(Stream stream)
		{
			var instance = new WarningPlayer();
			Deserialize(stream, instance);
			return instance;
		}

		public static WarningPlayer DeserializeLengthDelimited(Stream stream)
		{
			WarningPlayer instance = new WarningPlayer();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static WarningPlayer DeserializeLength(Stream stream, int length)
		{
			WarningPlayer instance = new WarningPlayer();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static WarningPlayer Deserialize(byte[] buffer)
		{
			var instance = new WarningPlayer();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static WarningPlayer Deserialize(byte[] buffer, WarningPlayer instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads until end of stream, overwriting each property as its key appears, so a repeated
		/// field keeps its last value. A fresh instance starts with a null id and zero counts.
		/// </summary>
		public static WarningPlayer Deserialize(Stream stream, WarningPlayer instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
					
				switch(keyByte)
				{
					// Key 10 is field 1 with wire type 2: a varint byte count followed by that
					// many UTF-8 bytes.
					case 10:
						instance.PlayerId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Segment = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					// Key 24 is field 3 as a varint. Together with key 16 for field 2, these cover
					// all known fields.
					case 24:
						instance.NWarning = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					// Any other first byte, including the first byte of a multi-byte key, is
					// resolved by ReadKey and its value skipped.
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


		public static WarningPlayer DeserializeLengthDelimited(Stream stream, WarningPlayer instance)
		{
			// The prefix length plus Position gives the absolute end, so the stream must report
			// Position.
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
						instance.PlayerId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Segment = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.NWarning = (int)ProtocolParser.ReadUInt64(stream);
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

			// Overrunning the declared end throws here, for example when a string length is larger
			// than the remaining body.
			if (stream.Position != length)
				throw new ProtocolBufferException("Read past max limit");
			return instance;
		}

		public static WarningPlayer DeserializeLength(Stream stream, int length, WarningPlayer instance)
		{
			// Same as the prefixed form, except the caller gives the body length.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
					
				switch(keyByte)
				{
					case 10:
						instance.PlayerId = ProtocolParser.ReadString(stream);
						continue;
					case 16:
						instance.Segment = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.NWarning = (int)ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(Stream stream, WarningPlayer instance)
		{
			// Balanced with the push at the end: the buffer goes back to the shared stack whatever
			// fields were written.
			var msField = ProtocolParser.Stack.Pop();
			if (instance.PlayerId != null)
			{
				stream.WriteByte(10);
				// The string is encoded to UTF-8 first so WriteBytes writes the byte count rather
				// than the character count. An id of "é" is one character but two bytes.
				ProtocolParser.WriteBytes(stream, System.Text.Encoding.UTF8.GetBytes(instance.PlayerId));
			}

			// Both counts are written even when zero, so the smallest body is four bytes: hex 10
			// 00 18 00.
			stream.WriteByte(16);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Segment);
			stream.WriteByte(24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.NWarning);
			ProtocolParser.Stack.Push(msField);
		}
		
		public static byte[] SerializeToBytes(WarningPlayer instance)
		{
			using(var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Example: for PlayerId "a", Segment 1 and NWarning 2 the body is hex 0A 01 61 10 01 18
		/// 02, seven bytes, so 07 is written first.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, WarningPlayer instance)
		{						
			byte[] data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
	
}
