/*
 * Encodes and decodes a turn result in the protocol buffers wire format: a Code value, an optional
 * next Monster, a list of integers, an optional Turn message and a string. The three decode loops
 * share one key dispatch. They merge nested messages into existing objects, overwrite the code and
 * the string, and append list entries, creating the list first when it is null. Serialize writes
 * fields in field-number order, buffering each nested message in a pooled scratch stream so its
 * length prefix comes first. The byte-array and length-delimited helpers build on these core
 * methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SilentOrbit.ProtocolBuffers;

namespace GameProto
{
    [global::System.Serializable]
    public class TurnFever
    {
        /// <summary>
        /// Stored on the wire as field 1, a varint of the underlying number. Decoding casts without
        /// checking, so a number outside 0 to 4 becomes an unnamed Code value.
        /// </summary>
        public enum Code
        {
            NONE = 0,
            TURN = 1,
            STOP_OVER = 2,
            STOP = 3,
            NEXT = 4,
        }

        #region Properties
        public Code code
        {
            get;
            set;
        }
        public Monster Next
        {
            get;
            set;
        }
        /// <summary>
        /// No initializer, so a new instance holds null here until a deserializer creates the list;
        /// Serialize tolerates null and writes nothing for it.
        /// </summary>
        public List<int> NextStars
        {
            get;
            set;
        }
        public Turn Turn
        {
            get;
            set;
        }
        public string OverStar
        {
            get;
            set;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Deserialize from stream
        /// </summary>
        public static TurnFever Deserialize(Stream stream)
        {
            // A fresh instance means NextStars holds only the entries the stream supplies.
            TurnFever instance = new TurnFever();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Deserialize from stream prefixed with length value
        /// </summary>
        public static TurnFever DeserializeLengthDelimited(Stream stream)
        {
            TurnFever instance = new TurnFever();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// Deserialize from stream using a fixed length (note: will *not* read the entire stream)
        /// </summary>
        public static TurnFever DeserializeLength(Stream stream, int length)
        {
            TurnFever instance = new TurnFever();
            DeserializeLength(stream, length, instance);
            return instance;
        }
            
        public static TurnFever Deserialize(byte[] buffer)
        {
            TurnFever instance = new TurnFever();
            using (var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        public static TurnFever Deserialize(byte[] buffer, TurnFever instance)
        {
            // Merging into an existing instance appends to its NextStars instead of replacing it,
            // so decoding the same buffer twice into one instance doubles the list.
            using (var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Used to merge message data without allocating a instance
        /// Deserialize into an existing instance; values in the stream are merged with the instance
        /// </summary>
        public static TurnFever Deserialize(Stream stream, TurnFever instance)
        {
            // Creating the list up front lets key 24 call Add unconditionally. An existing list is
            // kept, so merged entries go after the old ones.
            if(instance.NextStars == null)
                instance.NextStars = new List<int>();
            while (true)
            {
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                // Key bytes are field × 8 + wire type: 8 is field 1 as a varint, 18 and 34 are
                // nested messages in fields 2 and 4, 24 is field 3 as a varint, and 42 is field 5
                // as a string.
                switch (keyByte)
                {
                    case 8:
                        // The 64-bit varint is cast straight to Code without a range check.
                        instance.code = (Code)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 18:
                        // Next is merged into an existing Monster when present, so its fields not
                        // in the new bytes survive.
                        if (instance.Next == null)
                            instance.Next = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Next);
                        continue;
                    case 24:
                        // Each list element arrives under its own key 24. A packed list would use
                        // key 26, which falls to the default branch and is skipped.
                        instance.NextStars.Add((int)ProtocolParser.ReadUInt64(stream));
                        continue;
                    case 34:
                        // Turn is merged into an existing object when present; otherwise it is
                        // decoded fresh.
                        if (instance.Turn == null)
                            instance.Turn = Turn.DeserializeLengthDelimited(stream);
                        else
                            Turn.DeserializeLengthDelimited(stream, instance.Turn);
                        continue;
                    case 42:
                        // A later key 42 replaces any earlier string.
                        instance.OverStar = ProtocolParser.ReadString(stream);
                        continue;
                    default:
                        Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        // Field 0 means the reader has lost its place, so decoding aborts.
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
        public static TurnFever DeserializeLengthDelimited(Stream stream, TurnFever instance)
        {
            if(instance.NextStars == null)
                instance.NextStars = new List<int>();
            // The varint prefix gives the body length; decoding ends exactly at limit and fails on
            // overshoot or on an early end of stream.
            long length = (long)ProtocolParser.ReadUInt32(stream);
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
                // An end of stream inside the declared length is an error here.
                if (keyByte == -1)
                    throw new EndOfStreamException();
                switch (keyByte)
                {
                    case 8:
                        instance.code = (Code)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 18:
                        if (instance.Next == null)
                            instance.Next = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Next);
                        continue;
                    case 24:
                        instance.NextStars.Add((int)ProtocolParser.ReadUInt64(stream));
                        continue;
                    case 34:
                        if (instance.Turn == null)
                            instance.Turn = Turn.DeserializeLengthDelimited(stream);
                        else
                            Turn.DeserializeLengthDelimited(stream, instance.Turn);
                        continue;
                    case 42:
                        instance.OverStar = ProtocolParser.ReadString(stream);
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
            
        public static TurnFever DeserializeLength(Stream stream, int length, TurnFever instance)
        {
            if(instance.NextStars == null)
                instance.NextStars = new List<int>();
            // The caller supplies the length, so no prefix is read; with 0 nothing is consumed,
            // though a null NextStars is still replaced by an empty list.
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
                    case 8:
                        instance.code = (Code)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 18:
                        if (instance.Next == null)
                            instance.Next = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Next);
                        continue;
                    case 24:
                        instance.NextStars.Add((int)ProtocolParser.ReadUInt64(stream));
                        continue;
                    case 34:
                        if (instance.Turn == null)
                            instance.Turn = Turn.DeserializeLengthDelimited(stream);
                        else
                            Turn.DeserializeLengthDelimited(stream, instance.Turn);
                        continue;
                    case 42:
                        instance.OverStar = ProtocolParser.ReadString(stream);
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
        public static void Serialize(Stream stream, TurnFever instance)
        {
            // Borrows a scratch stream from the shared stack; the Push at the end returns it.
            var ms = ProtocolParser.Stack.Pop();
            // The code is always written, even NONE, since it has no null state.
            stream.WriteByte(8);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.code);
            if(instance.Next != null)
            {
                stream.WriteByte(18);
                // Clearing matters because Turn reuses the scratch stream after Next; without it,
                // the Turn copy would start with the Monster's bytes.
                ms.SetLength(0);
                Monster.Serialize(ms, instance.Next);
                // The nested body is measured before it is written, so its length prefix can
                // precede it. GetBuffer exposes the internal array, and only the first NextLength
                // bytes are copied.
                uint NextLength = (uint)ms.Length;
                ProtocolParser.WriteUInt32(stream, NextLength);
                stream.Write(ms.GetBuffer(), 0, (int)NextLength);
            }
            if(instance.NextStars != null)
            {
                // Writes one key/value pair per element in list order. An empty list writes
                // nothing and reads back as an empty list.
                foreach (var nextStar in instance.NextStars)
                {
                    stream.WriteByte(24);
                    ProtocolParser.WriteUInt64(stream, (ulong)nextStar);
                }
            }
            if(instance.Turn != null)
            {
                stream.WriteByte(34);
                // Resets the scratch stream for Turn, which is measured and copied the same way as
                // Next.
                ms.SetLength(0);
                Turn.Serialize(ms, instance.Turn);
                uint TurnLength = (uint)ms.Length;
                ProtocolParser.WriteUInt32(stream, TurnLength);
                stream.Write(ms.GetBuffer(), 0, (int)TurnLength);
            }
            if(instance.OverStar != null)
            {
                stream.WriteByte(42);
                // A null OverStar is omitted. Otherwise it is written as key 42, a varint byte
                // count and the UTF-8 bytes.
                ProtocolParser.WriteBytes(stream, Encoding.UTF8.GetBytes(instance.OverStar));
            }
            ProtocolParser.Stack.Push(ms);
        }
                
        public static byte[] SerializeToBytes(TurnFever instance)
        {
            using (var ms = new MemoryStream())
            {
                Serialize(ms, instance);
                // ToArray copies only the written bytes.
                return ms.ToArray();
            }
        }

        public static void SerializeLengthDelimited(Stream stream, TurnFever instance)
        {
            // Building the array first yields the length for the varint prefix, matching what
            // DeserializeLengthDelimited expects.
            byte[] buffer = SerializeToBytes(instance);
            ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }
        #endregion

    }
}
