// Stand-in for the SilentOrbit ProtocolBuffers runtime (SilentOrbit.ProtocolBuffers.ProtocolParser): the static
// readers and writers that the generated message classes in src call (Gameprotobuf, GameProto, BattleProto,
// Guildprotobuf, RentalHelperProto). It reads and writes the protobuf wire format: base-128 varints (least
// significant group first), keys ((field << 3) | wire type), and length-delimited bytes/strings (varint length,
// then the bytes, strings in UTF-8). A stream that ends in the middle of a value raises EndOfStreamException.
using System;
using System.IO;
using System.Text;

namespace SilentOrbit.ProtocolBuffers
{
    public static class ProtocolParser
    {
        /// <summary>Pool of scratch streams for writing nested messages (Pop, then Push when done).</summary>
        public static readonly MemoryStreamStack Stack = new MemoryStreamStack();

        // ---- keys ----

        /// <summary>
        /// Finishes decoding a key whose first byte the caller has already read (a byte of 128 or more
        /// means more bytes follow).
        /// </summary>
        public static Key ReadKey(byte firstByte, Stream stream)
        {
            ulong value;
            if (firstByte < 0x80)
            {
                value = firstByte;
            }
            else
            {
                value = (ulong)(firstByte & 0x7f) | (ReadUInt64(stream) << 7);
            }
            return MakeKey(value);
        }

        private static Key MakeKey(ulong value)
        {
            if ((value >> 3) > uint.MaxValue)
            {
                throw new ProtocolBufferException("Field number too large: " + (value >> 3));
            }
            return new Key((uint)(value >> 3), (Wire)(value & 7));
        }

        /// <summary>Skips the value that follows a key the caller has read but does not know.</summary>
        public static void SkipKey(Stream stream, Key key)
        {
            switch (key.WireType)
            {
                case Wire.Varint:
                    ReadUInt64(stream);
                    return;
                case Wire.Fixed64:
                    SkipBytes(stream, 8);
                    return;
                case Wire.Fixed32:
                    SkipBytes(stream, 4);
                    return;
                case Wire.LengthDelimited:
                    SkipBytes(stream, ReadUInt64(stream));
                    return;
                case Wire.Start:
                    // A group: skip every field up to the End key of the same field number.
                    while (true)
                    {
                        int b = stream.ReadByte();
                        if (b < 0)
                        {
                            throw new EndOfStreamException();
                        }
                        Key inner = ReadKey((byte)b, stream);
                        if (inner.WireType == Wire.End)
                        {
                            if (inner.Field != key.Field)
                            {
                                throw new ProtocolBufferException("Group end does not match its start: " + inner.Field);
                            }
                            return;
                        }
                        SkipKey(stream, inner);
                    }
                case Wire.End:
                    throw new ProtocolBufferException("Unexpected group end for field " + key.Field);
                default:
                    throw new ProtocolBufferException("Unknown wire type: " + (int)key.WireType);
            }
        }

        private static void SkipBytes(Stream stream, ulong count)
        {
            if (count > int.MaxValue)
            {
                throw new ProtocolBufferException("Length too large: " + count);
            }
            if (stream.CanSeek)
            {
                if (stream.Position + (long)count > stream.Length)
                {
                    throw new EndOfStreamException();
                }
                stream.Seek((long)count, SeekOrigin.Current);
                return;
            }
            byte[] buffer = new byte[Math.Min((int)count, 4096)];
            long left = (long)count;
            while (left > 0)
            {
                int read = stream.Read(buffer, 0, (int)Math.Min(left, buffer.Length));
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                left -= read;
            }
        }

        // ---- varints ----

        /// <summary>Reads a varint of up to ten bytes.</summary>
        public static ulong ReadUInt64(Stream stream)
        {
            ulong value = 0;
            for (int shift = 0; shift < 70; shift += 7)
            {
                int b = stream.ReadByte();
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }
                if (shift == 63 && (b & 0x7e) != 0)
                {
                    throw new ProtocolBufferException("Varint too large for 64 bits");
                }
                value |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0)
                {
                    return value;
                }
            }
            throw new ProtocolBufferException("Varint longer than ten bytes");
        }

        /// <summary>
        /// Reads a varint and keeps its low 32 bits (a negative int32 arrives as a ten-byte varint).
        /// </summary>
        public static uint ReadUInt32(Stream stream)
        {
            return unchecked((uint)ReadUInt64(stream));
        }

        public static bool ReadBool(Stream stream)
        {
            return ReadUInt64(stream) != 0;
        }

        public static void WriteUInt64(Stream stream, ulong value)
        {
            Span<byte> buffer = stackalloc byte[10];
            int n = 0;
            while (value >= 0x80)
            {
                buffer[n++] = (byte)(value | 0x80);
                value >>= 7;
            }
            buffer[n++] = (byte)value;
            stream.Write(buffer.Slice(0, n));
        }

        public static void WriteUInt32(Stream stream, uint value)
        {
            WriteUInt64(stream, value);
        }

        public static void WriteBool(Stream stream, bool value)
        {
            stream.WriteByte(value ? (byte)1 : (byte)0);
        }

        // ---- length-delimited ----

        /// <summary>Reads a varint length, then that many bytes.</summary>
        public static byte[] ReadBytes(Stream stream)
        {
            ulong length = ReadUInt64(stream);
            if (length > int.MaxValue)
            {
                throw new ProtocolBufferException("Length too large: " + length);
            }
            if (stream.CanSeek && stream.Position + (long)length > stream.Length)
            {
                throw new EndOfStreamException();
            }
            byte[] buffer = new byte[(int)length];
            int offset = 0;
            while (offset < buffer.Length)
            {
                int read = stream.Read(buffer, offset, buffer.Length - offset);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
            }
            return buffer;
        }

        public static string ReadString(Stream stream)
        {
            return Encoding.UTF8.GetString(ReadBytes(stream));
        }

        /// <summary>Writes the varint length of the bytes, then the bytes.</summary>
        public static void WriteBytes(Stream stream, byte[] value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            WriteUInt32(stream, (uint)value.Length);
            stream.Write(value, 0, value.Length);
        }
    }
}
