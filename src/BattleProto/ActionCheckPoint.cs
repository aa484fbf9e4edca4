/*
 * Reads and writes a message holding a repeated list of raw byte arrays in protocol buffer wire
 * format, using field 1 with length-delimited encoding (key byte 10). The Deserialize methods
 * differ only in where they stop: at end of stream, at a varint length prefix read from the
 * stream, or at a byte count the caller gives. All three append to Action and skip unknown fields.
 * Serialize writes one key-and-length-prefixed entry per array, and SerializeLengthDelimited
 * prefixes the whole body with its varint length so DeserializeLengthDelimited can read it back
 * from a shared stream.
 */
using System;
using System.IO;
using System.Collections.Generic;
using SilentOrbit.ProtocolBuffers;

namespace BattleProto
{
	[global::System.Serializable]
	public class ActionCheckPoint
	{
		public ActionCheckPoint() { }

		/// <summary>
		/// Null on a newly constructed object; every Deserialize overload replaces null with an
		/// empty list, and Serialize writes nothing when the list is null or empty.
		/// </summary>
		public List<byte[]> Action { get; set; }

		public static ActionCheckPoint Deserialize(Stream stream)
		{
			var instance = new ActionCheckPoint();
			Deserialize(stream, instance);
			return instance;
		}

		public static ActionCheckPoint DeserializeLengthDelimited(Stream stream)
		{
			ActionCheckPoint instance = new ActionCheckPoint();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static ActionCheckPoint DeserializeLength(Stream stream, int length)
		{
			ActionCheckPoint instance = new ActionCheckPoint();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static ActionCheckPoint Deserialize(byte[] buffer)
		{
			var instance = new ActionCheckPoint();
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static ActionCheckPoint Deserialize(byte[] buffer, ActionCheckPoint instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Reads until ReadByte returns -1, so the stream must hold this message alone. Entries are
		/// appended, so passing an instance that already has items merges rather than replaces.
		/// Example: the hex bytes 0A 01 AA 0A 00 give two entries, the single byte AA and an empty
		/// array.
		/// </summary>
		public static ActionCheckPoint Deserialize(Stream stream, ActionCheckPoint instance)
		{
			if(instance.Action == null)
				instance.Action = new List<byte[]>();
			while(true)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					break;
					
				switch(keyByte)
				{
					// Key 10 is field 1 with wire type 2. Keys for unknown or higher-numbered
					// fields fall to default, where ReadKey combines this first byte with any
					// further key bytes before SkipKey discards the value.
					case 10:
						instance.Action.Add(ProtocolParser.ReadBytes(stream));
						continue;
					default:
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						switch (key.Field)
						{
							// A field number of zero never occurs in valid data, so it signals a
							// misaligned or corrupt stream.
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


		public static ActionCheckPoint DeserializeLengthDelimited(Stream stream, ActionCheckPoint instance)
		{
			if (instance.Action == null)
				instance.Action = new List<byte[]>();

			// The varint length counts body bytes only. Adding the current Position turns it into
			// an absolute end offset, so the stream must support Position.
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
						instance.Action.Add(ProtocolParser.ReadBytes(stream));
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

			// A value that runs past the declared end, such as an entry length that is too large,
			// leaves Position beyond the limit and is rejected here.
			if (stream.Position != length)
				throw new ProtocolBufferException("Read past max limit");
			return instance;
		}

		public static ActionCheckPoint DeserializeLength(Stream stream, int length, ActionCheckPoint instance)
		{
			if (instance.Action == null)
				instance.Action = new List<byte[]>();

			// Same loop as DeserializeLengthDelimited, except the caller supplies the byte count
			// instead of it being read from the stream.
			long limit = stream.Position + length;
			while (stream.Position < limit)
			{
				int keyByte = stream.ReadByte();
				if(keyByte == -1)
					throw new System.IO.EndOfStreamException();
					
				switch(keyByte)
				{
					case 10:
						instance.Action.Add(ProtocolParser.ReadBytes(stream));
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

		public static void Serialize(Stream stream, ActionCheckPoint instance)
		{
			// Borrows a buffer from the shared ProtocolParser stack and returns it at the end,
			// keeping the pop and push balanced.
			var msField = ProtocolParser.Stack.Pop();
			if (instance.Action != null)
			{
				foreach(var i in instance.Action)
				{
					stream.WriteByte(10);
					ProtocolParser.WriteBytes(stream, i);
				}
			}

			ProtocolParser.Stack.Push(msField);
		}
		
		public static byte[] SerializeToBytes(ActionCheckPoint instance)
		{
			using(var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}
		
		/// <summary>
		/// Builds the body in a separate buffer first because the varint length prefix must come
		/// before it. For a 5-byte body the output is 05 followed by those 5 bytes.
		/// </summary>
		public static void SerializeLengthDelimited(Stream stream, ActionCheckPoint instance)
		{						
			byte[] data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}
	}
	
}
