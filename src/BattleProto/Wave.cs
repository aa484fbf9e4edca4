/*
 * Reads and writes a wave record in protobuf wire format: two string fields and two integer
 * fields. The byte[] and Stream overloads all lead to three decode loops, which stop at the end of
 * the stream, at a varint length prefix, or at a length the caller gives. Unknown fields are
 * skipped. Serialize writes fields 1 to 4 in order, and SerializeLengthDelimited prefixes the
 * serialized bytes with their length.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;

namespace BattleProto
{
	[global::System.Serializable]
	public class Wave
	{
		public Wave(){}
		
		/// <summary>
		/// Field 1. A null value is not written, so it stays null after a round trip.
		/// </summary>
		public string Id { get; set; }

		public string AnimationId { get; set; }

		/// <summary>
		/// Field 3, a varint that is always written. The int is sign-extended to 64 bits on write
		/// and truncated back on read, so negative values round-trip.
		/// </summary>
		public int Rate { get; set; }

		public int ReceiveExp { get; set; }


		public static Wave Deserialize(Stream stream)
		{
			Wave instance = new Wave();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static Wave DeserializeLengthDelimited(Stream stream)
		{
			Wave instance = new Wave();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static Wave DeserializeLength(Stream stream, int length)
		{
			Wave instance = new Wave();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		public static Wave Deserialize(byte[] buffer)
		{
			Wave instance = new Wave();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Merges into an existing Wave: fields present in the buffer overwrite its values, and
		/// absent fields are left unchanged.
		/// </summary>
		public static Wave Deserialize(byte[] buffer, Wave instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads keys until ReadByte returns -1, so the message is taken to fill the rest of the
		/// stream.
		/// </summary>
		public static Wave Deserialize(Stream stream, Wave instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// Keys 10 and 18 are fields 1 and 2 as length-delimited UTF-8 strings. Keys 24 and
				// 32 are fields 3 and 4 as varints.
				switch (keyByte)
				{
					case 10:
						instance.Id = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.AnimationId = ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.Rate = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.ReceiveExp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Any other key is decoded in full, checked, and its value skipped by wire
						// type.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						// Field number 0 is never valid in protobuf, so it means the input is
						// misaligned or corrupt.
						if (field == 0)
							throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
		
		public static Wave DeserializeLengthDelimited(Stream stream, Wave instance)
		{
			// Reads the varint length prefix and fixes the absolute position at which this message
			// must end.
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{
				// Stopping exactly at limit ends the message. Passing it means a field crossed the
				// declared length, and that is rejected.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// An early end of stream inside a bounded message is an error, not a normal
				// finish.
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.Id = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.AnimationId = ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.Rate = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.ReceiveExp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						if (field == 0)
							throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
		
		/// <summary>
		/// Same bounded loop, but the caller passes the byte count directly instead of having it
		/// read from the stream.
		/// </summary>
		public static Wave DeserializeLength(Stream stream, int length, Wave instance)
		{
			long limit = stream.Position + length;
			while (true)
			{
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						instance.Id = ProtocolParser.ReadString(stream);
						continue;
					case 18:
						instance.AnimationId = ProtocolParser.ReadString(stream);
						continue;
					case 24:
						instance.Rate = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 32:
						instance.ReceiveExp = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						if (field == 0)
							throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}

		public static void Serialize(Stream stream, Wave instance)
		{
			var msField_1 = ProtocolParser.Stack.Pop();
			// Strings are optional on the wire: each is written only when non-null, as the key, a
			// varint byte count, then the UTF-8 bytes.
			if (instance.Id != null)
			{
				stream.WriteByte(10);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Id));
			}
		if (instance.AnimationId != null)
			{
				stream.WriteByte(18);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.AnimationId));
			}
			// Rate and ReceiveExp are always written, even when zero: a Rate of 0 becomes bytes
			// 24, 0.
			stream.WriteByte(24);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.Rate);
			stream.WriteByte(32);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.ReceiveExp);
			ProtocolParser.Stack.Push(msField_1);
		}

		public static byte[] SerializeToBytes(Wave instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		public static void SerializeLengthDelimited(Stream stream, Wave instance)
		{
			// Serializes into a complete array first so its length can be written as the varint
			// prefix ahead of the bytes.
			byte[] buffer = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
	
}
