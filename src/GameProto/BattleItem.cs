/*
 * Encodes and decodes a small record, a name and three integers, in the protocol buffers wire
 * format through SilentOrbit's ProtocolParser. Three decode loops share the same key dispatch and
 * overwrite properties on an existing instance: one open-ended, one length-prefixed and one
 * bounded by the caller. The remaining Deserialize overloads only create the instance or wrap a
 * byte array before calling one of these loops. Serialize writes the fields in field-number order,
 * and the byte-array and length-delimited writers build on it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;

namespace GameProto
{
    /// <summary>
    /// Auto-properties default to null and zero. Name is field 1 as a string; Position, NumTurn and
    /// IncMp are varint fields 2 to 4.
    /// </summary>
    [global::System.Serializable]
    public class BattleItem
    {
        #region Properties
        public string Name
        {
            get;
            set;
        }
        public int Position
        {
            get;
            set;
        }
        public int NumTurn
        {
            get;
            set;
        }
        public int IncMp
        {
            get;
            set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Deserialize from stream
        /// </summary>
        public static BattleItem Deserialize(Stream stream)
        {
            // A new instance means unset fields stay at null or zero; reading continues until end
            // of stream.
            BattleItem instance = new BattleItem();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Deserialize from stream prefixed with length value
        /// </summary>
        public static BattleItem DeserializeLengthDelimited(Stream stream)
        {
            // Reads the varint length, then only that many bytes, leaving later data in the stream
            // for the caller.
            BattleItem instance = new BattleItem();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// Deserialize from stream using a fixed length (note: will *not* read the entire stream)
        /// </summary>
        public static BattleItem DeserializeLength(Stream stream, int length)
        {
            BattleItem instance = new BattleItem();
            DeserializeLength(stream, length, instance);
            return instance;
        }
            
        public static BattleItem Deserialize(byte[] buffer)
        {
            BattleItem instance = new BattleItem();
            // Treats the whole array as one message; the wrapping stream is disposed once decoding
            // ends.
            using (var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        public static BattleItem Deserialize(byte[] buffer, BattleItem instance)
        {
            // Merges into the supplied instance, so fields absent from the buffer keep their
            // earlier values.
            using (var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Used to merge message data without allocating a instance
        /// Deserialize into an existing instance; values in the stream are merged with the instance
        /// </summary>
        public static BattleItem Deserialize(Stream stream, BattleItem instance)
        {
            while (true)
            {
                // A clean end of stream between fields is the only way out of this loop.
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                // Keys are field × 8 + wire type: 10 is field 1, length-delimited, while 16, 24
                // and 32 are fields 2, 3 and 4 as varints.
                switch (keyByte)
                {
                    case 10:
                        // A repeated key 10 replaces the name; strings are overwritten, not
                        // merged.
                        instance.Name = ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        // The cast keeps the low 32 bits of the 64-bit varint, which round-trips
                        // the negative ints that Serialize writes with a sign-extending cast.
                        instance.Position = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.NumTurn = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.IncMp = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    default:
                        // Any other key, including multi-byte ones, is decoded fully and its value
                        // skipped by wire type, so newer fields do not break older readers.
                        Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        // Field 0 signals a misaligned or corrupt stream, so decoding aborts.
                        if (field == 0)
                            throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");
                        ProtocolParser.SkipKey(stream, key);
                        continue;
                }
            }

            return instance;
        }
            
        /// <summary>
        /// Read the message prefixed with the length
        /// </summary>
        public static BattleItem DeserializeLengthDelimited(Stream stream, BattleItem instance)
        {
            // Limit marks the first byte after this message. Position must be readable, and the
            // loop ends exactly there.
            long length = (long)ProtocolParser.ReadUInt32(stream);
            long limit = stream.Position + length;
            while (true)
            {
                if (stream.Position >= limit)
                {
                    // Overshooting the limit means a value crossed the message boundary, so it is
                    // treated as an error.
                    if (stream.Position == limit)
                        break;
                    else
                        throw new ProtocolBufferException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                // Running out of data before the declared length is an error here, not a normal
                // end.
                if (keyByte == -1)
                    throw new EndOfStreamException();
                switch (keyByte)
                {
                    case 10:
                        instance.Name = ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        instance.Position = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.NumTurn = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.IncMp = (int)ProtocolParser.ReadUInt64(stream);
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
            
        public static BattleItem DeserializeLength(Stream stream, int length, BattleItem instance)
        {
            // The caller's length replaces the prefix; with length 0 the instance comes back
            // unchanged.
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
                        instance.Name = ProtocolParser.ReadString(stream);
                        continue;
                    case 16:
                        instance.Position = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 24:
                        instance.NumTurn = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 32:
                        instance.IncMp = (int)ProtocolParser.ReadUInt64(stream);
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
        /// Serialize all fields into the stream
        /// </summary>
        public static void Serialize(Stream stream, BattleItem instance)
        {
            // Balanced by the Push at the end, so the shared stack keeps the same number of
            // streams.
            var ms = ProtocolParser.Stack.Pop();
            // A null Name is left out entirely and reads back as null. Otherwise it is written as
            // key 10, then a varint byte count and the UTF-8 bytes.
            if(instance.Name != null)
            {
                stream.WriteByte(10);
                ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.Name));
            }
            // The three integers are always written, zeros included; the casts to ulong
            // sign-extend negative values.
            stream.WriteByte(16);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Position);
            stream.WriteByte(24);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.NumTurn);
            stream.WriteByte(32);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.IncMp);
            ProtocolParser.Stack.Push(ms);
        }
                
        public static byte[] SerializeToBytes(BattleItem instance)
        {
            using (var ms = new MemoryStream())
            {
                Serialize(ms, instance);
                // ToArray returns just the written bytes.
                return ms.ToArray();
            }
        }

        public static void SerializeLengthDelimited(Stream stream, BattleItem instance)
        {
            // Serializing to an array first gives the byte count needed for the varint prefix,
            // which DeserializeLengthDelimited reads back.
            byte[] buffer = SerializeToBytes(instance);
            ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }
        #endregion

    }
}
