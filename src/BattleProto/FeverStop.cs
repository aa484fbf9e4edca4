/*
 * Converts a record holding a list of SimpleCharacter entries, a Turn and two ints to and from
 * protocol buffer wire format. Each Deserialize overload fills an instance through one of three
 * loops that stop at end of stream, after a varint length prefix, or after a caller-given length.
 * Nested messages are read through their own DeserializeLengthDelimited. Serialize writes each
 * nested message into a MemoryStream borrowed from ProtocolParser.Stack, so its length can be
 * written before its bytes. It returns that stream to the pool when done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;
using Bitset = System.Collections.Generic.HashSet<int>;
namespace BattleProto
{
	[global::System.Serializable]
	public class FeverStop
	{
		public FeverStop()
		{
		}
		
		public List<SimpleCharacter> Characters { get; set; }
		
		public int FeverGold { get; set; }
		
		public Turn Turn { get; set; }
		
		public int Hit { get; set; }

		public static FeverStop Deserialize(Stream stream)
		{
			var instance = new FeverStop();
			Deserialize(stream, instance);
			return instance;
		}

		public static FeverStop DeserializeLengthDelimited(Stream stream)
		{
			var instance = new FeverStop();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static FeverStop DeserializeLength(Stream stream, int length)
		{
			var instance = new FeverStop();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static FeverStop Deserialize(byte[] buffer)
		{
			var instance = new FeverStop();
				using (var ms = new MemoryStream(buffer))
					Deserialize(ms, instance);
			return instance;
		}
		public static FeverStop Deserialize(byte[] buffer, FeverStop instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		public static FeverStop Deserialize(Stream stream, FeverStop instance)
		{
			// The list is created so decoding never leaves Characters null, even with no key 10 in
			// the stream. An existing list is appended to, not cleared, so decoding twice into one
			// instance accumulates entries.
			if(instance.Characters == null)
				instance.Characters = new List<SimpleCharacter>();
			while (true)
			{
				int key = stream.ReadByte();
				if (key == -1)
					break;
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
						// Key 10 is field 1 with wire type 2 and may repeat; each occurrence adds
						// one length-prefixed SimpleCharacter in stream order.
						instance.Characters.Add(SimpleCharacter.DeserializeLengthDelimited(stream));
						continue;
					case 16:
						instance.FeverGold =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					// When a Turn already exists, the new bytes are merged into it instead of
					// replacing it, so fields missing from this occurrence keep their earlier
					// values.
					case 26:
						if(instance.Turn == null)
							instance.Turn = Turn.DeserializeLengthDelimited(stream);
						else
							Turn.DeserializeLengthDelimited(stream, instance.Turn);
						continue;
					case 32:
						instance.Hit =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static FeverStop DeserializeLengthDelimited(Stream stream, FeverStop instance)
		{
			if(instance.Characters == null)
				instance.Characters = new List<SimpleCharacter>();
			long length = ProtocolParser.ReadUInt32(stream);
			// A nested read that crosses limit is not stopped by the nested call; the check at the
			// top of the next pass throws.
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
						instance.Characters.Add(SimpleCharacter.DeserializeLengthDelimited(stream));
						continue;
					case 16:
						instance.FeverGold =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						if(instance.Turn == null)
							instance.Turn = Turn.DeserializeLengthDelimited(stream);
						else
							Turn.DeserializeLengthDelimited(stream, instance.Turn);
						continue;
					case 32:
						instance.Hit =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static FeverStop DeserializeLength(Stream stream, int length, FeverStop instance)
		{
			if(instance.Characters == null)
				instance.Characters = new List<SimpleCharacter>();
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

				// A stream that ends before limit is reached throws instead of returning a partial
				// instance.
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
						instance.Characters.Add(SimpleCharacter.DeserializeLengthDelimited(stream));
						continue;
					case 16:
						instance.FeverGold =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 26:
						if(instance.Turn == null)
							instance.Turn = Turn.DeserializeLengthDelimited(stream);
						else
							Turn.DeserializeLengthDelimited(stream, instance.Turn);
						continue;
					case 32:
						instance.Hit =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static void Serialize(Stream stream, FeverStop instance)
		{
			var msField = ProtocolParser.Stack.Pop(); //Get and reuse a stream to reduce memory churn
			// A null list and an empty list both write nothing, and both decode to an empty list.
			if (instance.Characters != null)
			{
				foreach (var element in instance.Characters)
				{
					stream.WriteByte(10);
					// The pooled stream is truncated before each element so that bytes from the
					// previous element are not counted in msize.
					msField.SetLength(0);
					SimpleCharacter.Serialize(msField, element);
					uint msize = (uint)msField.Length;
					ProtocolParser.WriteUInt32(stream,msize);
					// GetBuffer returns the whole backing array, which can be longer than the
					// data, so only msize bytes are copied. For example, a 7-byte character body
					// is written as 10, 7, then those 7 bytes.
					stream.Write(msField.GetBuffer(), 0, (int)msize);
				}
			}

				// FeverGold and Hit are written even when 0; only a null Turn is left out.
				stream.WriteByte(16);
				ProtocolParser.WriteUInt64(stream, (ulong)instance.FeverGold);

			if(instance.Turn != null)
			{	
				stream.WriteByte(26);
				msField.SetLength(0);
				Turn.Serialize(msField, instance.Turn);
				uint msize = (uint)msField.Length;
				ProtocolParser.WriteUInt32(stream,msize);
				stream.Write(msField.GetBuffer(), 0, (int)msize);
			}

				stream.WriteByte(32);
				ProtocolParser.WriteUInt64(stream, (ulong)instance.Hit);

			// The borrowed stream goes back on the stack so later Serialize calls can reuse its
			// buffer.
			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(FeverStop instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, FeverStop instance)
		{
			// The whole body is built first so its length can be written as a prefix before it.
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}

	}
	
}
