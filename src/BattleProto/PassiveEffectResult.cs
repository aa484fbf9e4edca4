/*
 * Reads and writes a passive-effect result record in protobuf wire format, with nested Character
 * messages for the acting character and for the target. Every byte[] and Stream entry point ends
 * up in one of three decode loops, which differ only in where they stop: at the end of the stream,
 * at a varint length prefix, or at a length the caller gives. Serialize writes the fields in
 * field-number order. It borrows a scratch MemoryStream from ProtocolParser.Stack to measure
 * nested messages before writing them. SerializeLengthDelimited calls SerializeToBytes and then
 * adds a length prefix.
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
	public class PassiveEffectResult
	{
		public PassiveEffectResult(){}
		/// <summary>
		/// Field 1. It is written only when non-null, and decoding into an instance that already
		/// holds a Character fills that object in place instead of replacing it.
		/// </summary>
		public BattleProto.Character Character { get; set; }
		public string PassiveEffect { get; set; }
		public string CharacterCode { get; set; }
		/// <summary>
		/// Field 4, a varint that is always written, so a value of 0 still puts two bytes on the
		/// wire (key 32, then 0).
		/// </summary>
		public int ResultType { get; set; }
		public BattleProto.Character Target { get; set; }
		public string TargetCode { get; set; }
		public string MonsterItem { get; set; }
		public bool IsNew { get; set; }
		public long TimeStamp { get; set; }

		public static PassiveEffectResult Deserialize(Stream stream)
		{
			PassiveEffectResult instance = new PassiveEffectResult();
			Deserialize(stream, instance);
			return instance;
		}
		
		public static PassiveEffectResult DeserializeLengthDelimited(Stream stream)
		{
			PassiveEffectResult instance = new PassiveEffectResult();
			DeserializeLengthDelimited(stream, instance);
			return instance;
		}
		
		public static PassiveEffectResult DeserializeLength(Stream stream, int length)
		{
			PassiveEffectResult instance = new PassiveEffectResult();
			DeserializeLength(stream, length, instance);
			return instance;
		}
		
		/// <summary>
		/// The MemoryStream wraps the caller's array, so the message must fill the array, because
		/// decoding runs until the array's end.
		/// </summary>
		public static PassiveEffectResult Deserialize(byte[] buffer)
		{
			PassiveEffectResult instance = new PassiveEffectResult();
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// Decodes into an existing instance: fields present in the buffer overwrite its values,
		/// and absent fields keep their current values.
		/// </summary>
		public static PassiveEffectResult Deserialize(byte[] buffer, PassiveEffectResult instance)
		{
			using (var ms = new MemoryStream(buffer))
				Deserialize(ms, instance);
			return instance;
		}

		/// <summary>
		/// The end of the stream marks the end of the message, so ReadByte returning -1 is the
		/// normal way out of this loop.
		/// </summary>
		public static PassiveEffectResult Deserialize(Stream stream, PassiveEffectResult instance)
		{
			while (true)
			{
				int keyByte = stream.ReadByte();
				if (keyByte == -1)
					break;
				// Each case label is a one-byte protobuf key, (field number << 3) | wire type: 10
				// is field 1 with wire type 2 (length-delimited), 32 is field 4 with wire type 0
				// (varint), and so on up to 72 for field 9.
				switch (keyByte)
				{
					// A nested Character carries its own length prefix. It is created when absent
					// and filled in place when it already exists.
					case 10:
						if (instance.Character == null)
							instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
						continue;
					case 18:
						instance.PassiveEffect = ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.CharacterCode = ProtocolParser.ReadString(stream);
						continue;
					case 32:
						// The 64-bit varint is truncated to int, so a negative ResultType survives
						// a round trip: -1 is written as 0xFFFFFFFFFFFFFFFF and cast back to -1.
						instance.ResultType = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
					if (instance.Target == null)
							instance.Target = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Target);
						continue;
					case 50:
						instance.TargetCode = ProtocolParser.ReadString(stream);
						continue;
					case 58:
						instance.MonsterItem = ProtocolParser.ReadString(stream);
						continue;
					case 64:
						instance.IsNew = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						instance.TimeStamp = (long)ProtocolParser.ReadUInt64(stream);
						continue;
					default:
						// Any other key, including keys longer than one byte, is decoded in full
						// and its value is skipped by wire type, so fields this class does not
						// know are passed over.
						Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
						uint field = key.Field;
						// Field number 0 is never valid in protobuf, so it means the input is
						// corrupt or misaligned.
						if (field == 0)
							throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");

						ProtocolParser.SkipKey(stream, key);
						continue;
				}
			}
			return instance;
		}
		
		public static PassiveEffectResult DeserializeLengthDelimited(Stream stream, PassiveEffectResult instance)
		{
			// The varint prefix gives the message length in bytes. limit is the absolute stream
			// position where this message must end, so the stream has to report Position.
			long length = ProtocolParser.ReadUInt32(stream);
			long limit = stream.Position + length;
			while (true)
			{
				// Landing exactly on limit ends the message. Overshooting means a field ran past
				// the declared length, and that is rejected.
				if (stream.Position >= limit)
				{
					if (stream.Position == limit)
						break;
					else
						throw new ProtocolBufferException("Read past max limit");
				}
				int keyByte = stream.ReadByte();
				// Inside a length-bounded message, reaching the end of the stream before limit is
				// an error, not a normal end.
				if (keyByte == -1)
					throw new EndOfStreamException();
				switch (keyByte)
				{
					case 10:
						if (instance.Character == null)
							instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
						continue;
					case 18:
						instance.PassiveEffect = ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.CharacterCode = ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.ResultType = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
					if (instance.Target == null)
							instance.Target = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Target);
						continue;
					case 50:
						instance.TargetCode = ProtocolParser.ReadString(stream);
						continue;
					case 58:
						instance.MonsterItem = ProtocolParser.ReadString(stream);
						continue;
					case 64:
						instance.IsNew = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						instance.TimeStamp = (long)ProtocolParser.ReadUInt64(stream);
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
		/// Same loop as the length-delimited version, but the caller supplies the byte count
		/// instead of reading it from the stream.
		/// </summary>
		public static PassiveEffectResult DeserializeLength(Stream stream, int length, PassiveEffectResult instance)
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
						if (instance.Character == null)
							instance.Character = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Character);
						continue;
					case 18:
						instance.PassiveEffect = ProtocolParser.ReadString(stream);
						continue;
					case 26:
						instance.CharacterCode = ProtocolParser.ReadString(stream);
						continue;
					case 32:
						instance.ResultType = (int)ProtocolParser.ReadUInt64(stream);
						continue;
					case 42:
					if (instance.Target == null)
							instance.Target = BattleProto.Character.DeserializeLengthDelimited(stream);
						else
							BattleProto.Character.DeserializeLengthDelimited(stream, instance.Target);
						continue;
					case 50:
						instance.TargetCode = ProtocolParser.ReadString(stream);
						continue;
					case 58:
						instance.MonsterItem = ProtocolParser.ReadString(stream);
						continue;
					case 64:
						instance.IsNew = ProtocolParser.ReadBool(stream);
						continue;
					case 72:
						instance.TimeStamp = (long)ProtocolParser.ReadUInt64(stream);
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

		public static void Serialize(Stream stream, PassiveEffectResult instance)
		{
			// Borrows a reusable scratch stream. A nested Character is written into it first,
			// because its length prefix must come before its bytes on the real stream.
			var msField_1 = ProtocolParser.Stack.Pop();
			if (instance.Character != null)
			{
				stream.WriteByte(10);
				((MemoryStream)msField_1).SetLength(0);
				BattleProto.Character.Serialize(msField_1, instance.Character);
				uint length_1 = (uint)((MemoryStream)msField_1).Length;
				ProtocolParser.WriteUInt32(stream, length_1);
				// GetBuffer exposes the backing array, which can be longer than the content, so
				// only length_1 bytes are copied.
				stream.Write(((MemoryStream)msField_1).GetBuffer(), 0, (int)length_1);
			}
		// A string is written only when non-null, as the key, then a varint byte count, then the
		// UTF-8 bytes. A null string is absent on the wire and decodes as null.
		if (instance.PassiveEffect != null)
			{
				stream.WriteByte(18);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.PassiveEffect));
			}
		if (instance.CharacterCode != null)
			{
				stream.WriteByte(26);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.CharacterCode));
			}
			// ResultType is always written. Casting a negative int to ulong sign-extends it, so -1
			// takes ten varint bytes.
			stream.WriteByte(32);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.ResultType);
			if (instance.Target != null)
			{
				stream.WriteByte(42);
				((MemoryStream)msField_1).SetLength(0);
				BattleProto.Character.Serialize(msField_1, instance.Target);
				uint length_2 = (uint)((MemoryStream)msField_1).Length;
				ProtocolParser.WriteUInt32(stream, length_2);
				stream.Write(((MemoryStream)msField_1).GetBuffer(), 0, (int)length_2);
			}
		if (instance.TargetCode != null)
			{
				stream.WriteByte(50);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.TargetCode));
			}
		if (instance.MonsterItem != null)
			{
				stream.WriteByte(58);
				ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.MonsterItem));
			}
			stream.WriteByte(64);
			ProtocolParser.WriteBool(stream, (bool)instance.IsNew);
			stream.WriteByte(72);
			ProtocolParser.WriteUInt64(stream, (ulong)instance.TimeStamp);
			// Returns the scratch stream to the shared stack so later Serialize calls can borrow
			// it.
			ProtocolParser.Stack.Push(msField_1);
		}

		public static byte[] SerializeToBytes(PassiveEffectResult instance)
		{
			using (var ms = new MemoryStream())
			{
				Serialize(ms, instance);
				// ToArray copies only the bytes written, not the whole backing buffer.
				return ms.ToArray();
			}
		}
		
		public static void SerializeLengthDelimited(Stream stream, PassiveEffectResult instance)
		{
			// Serializes fully first so the exact length is known before the prefix is written,
			// which is the layout DeserializeLengthDelimited reads.
			byte[] buffer = SerializeToBytes(instance);
			ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
			stream.Write(buffer, 0, buffer.Length);
		}
	}
	
}
