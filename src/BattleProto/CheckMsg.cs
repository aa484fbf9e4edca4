/*
 * Encodes and decodes a message with an index number (field 1, varint, key 8) and an optional raw
 * payload (field 2, length-delimited, key 18) in protocol buffer wire format. The three
 * Deserialize variants share one field loop and differ only in whether they stop at end of stream,
 * at a length read from a varint prefix, or at a byte count the caller gives. Serialize always
 * writes the index but writes the payload only when it is non-null. A null payload therefore stays
 * null after a round trip, while an empty array is written as 12 00 and read back as an empty
 * array.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace BattleProto
{
	[global::System.Serializable]
	public class CheckMsg
	{
		public CheckMsg() { }
		/// <summary>
		/// Stored on the wire as the unsigned 64-bit pattern of the value. Negative indexes take
		/// the full ten varint bytes but still round-trip through the casts.
		/// </summary>
		public long MsgIdx { get; set; }
		/// <summary>
		/// Null means absent: Serialize skips it, and Deserialize leaves it untouched when key 18
		/// never appears.
		/// </summary>
		public byte[] MsgBytes { get; set; }

		public static CheckMsg Deserialize(Stream stream)
		{
			var instance = new CheckMsg();
			Deserialize(stream, instance);
			return instance;
		}

		public static CheckMsg DeserializeLengthDelimited(Stream stream)
		{
			CheckMsg instance = new CheckMsg();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static CheckMsg DeserializeLength(Stream stream, int length)
		{
			CheckMsg instance = new CheckMsg();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static CheckMsg Deserialize(byte[] buffer)
		{
			var instance = new CheckMsg();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static CheckMsg Deserialize(byte[] buffer, CheckMsg instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads fields until end of stream. When a field repeats, the last value wins because each
		/// case overwrites the property. Example: the hex bytes 08 AC 02 set MsgIdx to 300.
		/// </summary>
		public static CheckMsg Deserialize(Stream stream, CheckMsg instance)
		{
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
					
				switch(keyByte)
				{
					case 8:
						instance.MsgIdx = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					// Key 18 is field 2 with wire type 2: a varint length followed by that many
					// payload bytes.
					case 18:
						instance.MsgBytes = ProtocolParser.ReadBytes(stream);
						continue;
					// Multi-byte keys and unknown fields land here. Their values are skipped, so
					// data carrying extra fields stays readable.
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


		public static CheckMsg DeserializeLengthDelimited(Stream stream, CheckMsg instance)
		{
			// The length prefix plus the current Position gives the absolute end offset. Reading
			// stops there even if the stream continues with other data.
			long length = (long)ProtocolParser.ReadUInt32(stream);
			length += stream.Position;
			while (stream.Position < length)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
					
				switch(keyByte)
				{
					case 8:
						instance.MsgIdx = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.MsgBytes = ProtocolParser.ReadBytes(stream);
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

			// Position past the end means the last field overran the declared length.
			if (stream.Position != length)
				throw new ProtocolBufferException("Read past max limit");
			return instance;
		}

		public static CheckMsg DeserializeLength(Stream stream, int length, CheckMsg instance)
		{
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
					
				switch(keyByte)
				{
					case 8:
						instance.MsgIdx = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					case 18:
						instance.MsgBytes = ProtocolParser.ReadBytes(stream);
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

		public static void Serialize(Stream stream, CheckMsg instance)
		{
			// The borrowed buffer goes back to the shared stack before returning; keep the push if
			// adding early returns.
			var msField = ProtocolParser.Stack.Pop();
			// The index is written even when zero, so every serialized CheckMsg carries at least
			// the two bytes 08 00.
			stream.WriteByte(8);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.MsgIdx);
			if (instance.MsgBytes != null)
			{
				stream.WriteByte(18);
				ProtocolParser.WriteBytes(stream, instance.MsgBytes);
			}

			ProtocolParser.Stack.Push(msField);
		}
		
		public static byte[] SerializeToBytes(CheckMsg instance)
		{
			using(var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Pairs with DeserializeLengthDelimited: writes the body length as a varint, then the body
		/// produced by SerializeToBytes.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, CheckMsg instance)
		{						
			byte[] data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
	
}
