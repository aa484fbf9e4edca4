/*
 * Holds six integer and boolean settings of a parameter change and converts them to and from
 * protocol buffer wire format through the ProtocolParser helpers. Serialize writes each property
 * as a one-byte key followed by its value. SerializeToBytes captures that output in an array, and
 * SerializeLengthDelimited writes the array's length before it. The Deserialize overloads mirror
 * this. Those that return a new object create it and pass it to one of three readers, which differ
 * only in where they stop: at end of stream, after a length prefix, or after a byte count given by
 * the caller. Unknown fields are skipped, so messages carrying extra fields still parse.
 */
namespace BattleProto {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using SilentOrbit.ProtocolBuffers;

    [global::System.Serializable]
    public class ChangeParameter {
        public ChangeParameter() {
        }

        public int Parameter { get; set; }

        public int CountCycle { get; set; }

        public bool IsDisable { get; set; }

        public int Value { get; set; }

        public long TimeStamp { get; set; }

        public bool IsRouletteItem { get; set; }

        /// <summary>
        /// Reads until the stream ends, so the stream must hold this one message and nothing after
        /// it; messages packed back to back need the length-delimited form.
        /// </summary>
        public static ChangeParameter Deserialize(Stream stream) {
            ChangeParameter instance = new ChangeParameter();
            Deserialize(stream, instance);
            return instance;
        }

        public static ChangeParameter DeserializeLengthDelimited(Stream stream) {
            ChangeParameter instance = new ChangeParameter();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        public static ChangeParameter DeserializeLength(Stream stream, int length) {
            ChangeParameter instance = new ChangeParameter();
            DeserializeLength(stream, length, instance);
            return instance;
        }

        public static ChangeParameter Deserialize(byte[] buffer) {
            ChangeParameter instance = new ChangeParameter();
            using (var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Fills the given instance rather than a new one, so any field absent from the buffer
        /// keeps the value the instance already had.
        /// </summary>
        public static ChangeParameter Deserialize(byte[] buffer, ChangeParameter instance) {
            using (var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Each known key is the field number shifted left three bits, with wire type 0 (varint) in
        /// the low bits: 8 is field 1, 16 is field 2, and so on up to 48 for field 6. Matching
        /// these as single bytes skips full key parsing. If a field appears twice, the last value
        /// wins. Reaching end of stream is the normal way out of this loop, not an error.
        /// </summary>
        public static ChangeParameter Deserialize(Stream stream, ChangeParameter instance) {
            while(true) {                int keyByte = stream.ReadByte();
                if (keyByte == -1) {                    break;
                }
                switch (keyByte) {
                    case 8:
                        // Varints decode to ulong and are cast down. A negative int written as
                        // 0xFFFFFFFFFFFFFFFF comes back as -1, because the cast keeps only the low
                        // 32 bits.
                        instance.Parameter = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 16:
                        instance.CountCycle = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 24:
                        instance.IsDisable = ProtocolParser.ReadBool(stream);                        continue;
                    case 32:
                        instance.Value = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 40:
                        instance.TimeStamp = (long)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 48:
                        instance.IsRouletteItem = ProtocolParser.ReadBool(stream);                        continue;
                }                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                // Any other byte is parsed as a full key, which may take several bytes for larger
                // field numbers. Field number 0 cannot appear in valid data, so it signals corrupt
                // input.
                uint field = key.Field;                if (field == 0u) {
                    throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");                }
                // Skips the unknown field's payload according to its wire type, so reading resumes
                // at the next key.
                ProtocolParser.SkipKey(stream, key);
            }            return instance;
        }

        /// <summary>
        /// The prefix is a varint, and adding stream.Position turns it into an absolute end offset,
        /// so the stream must support Position. For example, a prefix of 12 read so that Position
        /// is then 10 gives an end of 22. If the last value runs past that end, the check after the
        /// loop throws instead of returning.
        /// </summary>
        public static ChangeParameter DeserializeLengthDelimited(Stream stream, ChangeParameter instance) {
            long length = ProtocolParser.ReadUInt32(stream);
            length += stream.Position;
            while (stream.Position < length){                int keyByte = stream.ReadByte();
                // Running out of bytes before the declared end means the message is truncated.
                // This is unlike the unbounded reader, where end of stream is the normal stop.
                if (keyByte == -1) {
                    throw new System.IO.EndOfStreamException();
                }
                switch (keyByte) {
                    case 8:
                        instance.Parameter = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 16:
                        instance.CountCycle = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 24:
                        instance.IsDisable = ProtocolParser.ReadBool(stream);                        continue;
                    case 32:
                        instance.Value = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 40:
                        instance.TimeStamp = (long)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 48:
                        instance.IsRouletteItem = ProtocolParser.ReadBool(stream);                        continue;
                }                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                uint field = key.Field;                if (field == 0u) {
                    throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");                }
                ProtocolParser.SkipKey(stream, key);
            }            if (stream.Position != length){                throw new ProtocolBufferException("Read past max limit");            }            return instance;
        }

        /// <summary>
        /// Works like the length-delimited reader, except the byte count comes from the caller
        /// rather than from a prefix in the stream.
        /// </summary>
        public static ChangeParameter DeserializeLength(Stream stream, int length, ChangeParameter instance) {
            long limit = stream.Position + length;
            while (stream.Position < limit){                int keyByte = stream.ReadByte();
                if (keyByte == -1) {
                    throw new System.IO.EndOfStreamException();
                }
                switch (keyByte) {
                    case 8:
                        instance.Parameter = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 16:
                        instance.CountCycle = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 24:
                        instance.IsDisable = ProtocolParser.ReadBool(stream);                        continue;
                    case 32:
                        instance.Value = (int)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 40:
                        instance.TimeStamp = (long)ProtocolParser.ReadUInt64(stream);                        continue;
                    case 48:
                        instance.IsRouletteItem = ProtocolParser.ReadBool(stream);                        continue;
                }                Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                uint field = key.Field;                if (field == 0u) {
                    throw new ProtocolBufferException("Invalid field id: 0, something went wrong in the stream");                }
                ProtocolParser.SkipKey(stream, key);
            }            if (stream.Position != limit){                throw new ProtocolBufferException("Read past max limit");            }            return instance;
        }

        /// <summary>
        /// Writes all six fields on every call, in field order, including zeros and false. No
        /// default-valued field is omitted, so the output varies in size only through varint
        /// widths.
        /// </summary>
        public static void Serialize(Stream stream, ChangeParameter instance) {
            var msField = ProtocolParser.Stack.Pop();            stream.WriteByte(8);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Parameter);
            stream.WriteByte(16);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.CountCycle);
            stream.WriteByte(24);
            ProtocolParser.WriteBool(stream, instance.IsDisable);
            stream.WriteByte(32);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Value);
            stream.WriteByte(40);
            // TimeStamp is already 64-bit, so the cast to ulong keeps every bit and the value
            // reads back unchanged.
            ProtocolParser.WriteUInt64(stream, (ulong)instance.TimeStamp);
            stream.WriteByte(48);
            ProtocolParser.WriteBool(stream, instance.IsRouletteItem);
            ProtocolParser.Stack.Push(msField);
        }

        /// <summary>
        /// Builds the message in a memory stream so its byte length is known before anything is
        /// written to the caller's stream.
        /// </summary>
        public static byte[] SerializeToBytes(ChangeParameter instance) {
            using (var ms = new MemoryStream()) {
                Serialize(ms, instance);                return ms.ToArray();
            }
        }

        /// <summary>
        /// Writes the byte count as a varint before the body, matching what
        /// DeserializeLengthDelimited reads. An all-default instance encodes as 12 bytes (six keys
        /// and six one-byte values), so the prefix is the single byte 12.
        /// </summary>
        public static void SerializeLengthDelimited(Stream stream, ChangeParameter instance) {
            byte[] bytes = SerializeToBytes(instance);
            ProtocolParser.WriteUInt32(stream, (uint)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
