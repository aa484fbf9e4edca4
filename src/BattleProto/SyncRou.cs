/*
 * Converts a record of two ints, two bools and a target string to and from protocol buffer wire
 * format. The Deserialize overloads create or fill an instance and run one of three field loops.
 * These end at end of stream, after a varint length prefix, or after a caller-given length, and
 * unknown fields are skipped. Serialize writes fields 1 to 5 in order, and SerializeToBytes and
 * SerializeLengthDelimited wrap it for byte arrays and prefixed framing.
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
	public class SyncRou
	{
		public SyncRou()
		{
		}
		
		public int PointAction { get; set; }
		
		public int RoundCount { get; set; }
		
		public bool IsSkip { get; set; }
		
		public string Target { get; set; }
		
		public bool IsPostionDie { get; set; }

		public static SyncRou Deserialize(Stream stream)
		{
			var instance = new SyncRou();
			Deserialize(stream, instance);
			return instance;
		}

		public static SyncRou DeserializeLengthDelimited(Stream stream)
		{
			var instance = new SyncRou();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}

		public static SyncRou DeserializeLength(Stream stream, int length)
		{
			var instance = new SyncRou();
			DeserializeLength(stream, length, instance);
			return instance;
		}

		public static SyncRou Deserialize(byte[] buffer)
		{
			var instance = new SyncRou();
				using (var ms = new MemoryStream(buffer))
					Deserialize(ms, instance);
			return instance;
		}
		public static SyncRou Deserialize(byte[] buffer, SyncRou instance)
		{
			using(var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Cases match whole one-byte keys: 8 is field 1 as a varint, 34 is field 4
		/// length-delimited, and 40 is field 5 varint. Fields may arrive in any order, and a later
		/// duplicate overwrites an earlier one.
		/// </summary>
		public static SyncRou Deserialize(Stream stream, SyncRou instance)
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
							Key k = ProtocolParser.ReadKey((byte)key, stream);
							uint field = k.Field;
							// Field number 0 is never valid in protocol buffers, so seeing it
							// means the reader is misaligned or the data is corrupt.
							if(field == 0)
								throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
							
							ProtocolParser.SkipKey(stream, k);
							continue; }
					case 8:
						// Reading 64 bits and truncating to int matches the (ulong) cast in
						// Serialize, so negative counts survive a round trip.
						instance.PointAction =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.RoundCount =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.IsSkip =  ProtocolParser.ReadBool(stream);
						continue;
					case 34:
						instance.Target = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.IsPostionDie =  ProtocolParser.ReadBool(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static SyncRou DeserializeLengthDelimited(Stream stream, SyncRou instance)
		{
			// The prefix gives the body size, and limit turns it into an absolute position.
			// Stopping exactly there ends the message, and reading past it throws.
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

				// A body cut short by the end of the stream throws rather than returning partly
				// filled fields.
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
					case 8:
						instance.PointAction =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.RoundCount =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.IsSkip =  ProtocolParser.ReadBool(stream);
						continue;
					case 34:
						instance.Target = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.IsPostionDie =  ProtocolParser.ReadBool(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static SyncRou DeserializeLength(Stream stream, int length, SyncRou instance)
		{
			// The body size comes from the caller rather than from a prefix in the stream;
			// otherwise the loop matches DeserializeLengthDelimited.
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
					case 8:
						instance.PointAction =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 16:
						instance.RoundCount =  (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 24:
						instance.IsSkip =  ProtocolParser.ReadBool(stream);
						continue;
					case 34:
						instance.Target = ProtocolParser.ReadString(stream);
						continue;
					case 40:
						instance.IsPostionDie =  ProtocolParser.ReadBool(stream);
						continue;
				}
			}
			
			return instance;
		}

		public static void Serialize(Stream stream, SyncRou instance)
		{
			var msField = ProtocolParser.Stack.Pop(); //Get and reuse a stream to reduce memory churn
				// The ints and bools are written unconditionally, so a default instance encodes to
				// eight bytes: keys 8, 16, 24 and 40, each followed by a zero byte.
				stream.WriteByte(8);
				ProtocolParser.WriteUInt64(stream, (ulong)instance.PointAction);

				stream.WriteByte(16);
				ProtocolParser.WriteUInt64(stream, (ulong)instance.RoundCount);

				stream.WriteByte(24);
				ProtocolParser.WriteBool(stream, instance.IsSkip);

			// Only Target is optional on output; when null it is omitted and decodes as null.
			if (instance.Target != null)
			{
				stream.WriteByte(34);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Target));
			}

				stream.WriteByte(40);
				ProtocolParser.WriteBool(stream, instance.IsPostionDie);

			ProtocolParser.Stack.Push(msField);
		}

		public static byte[] SerializeToBytes(SyncRou instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				return ms.ToArray();
			}
		}

		public static void SerializeLengthDelimited(Stream stream, SyncRou instance)
		{
			// Serializing into a temporary array first gives the length needed for the prefix.
			var data = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)data.Length);
			stream.Write(data, 0, data.Length);
		}

	}
	
}
