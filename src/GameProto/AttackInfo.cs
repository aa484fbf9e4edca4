/*
 * Encodes and decodes one attack record in the protocol buffers wire format, using SilentOrbit's
 * ProtocolParser for varints, booleans and keys, and a BinaryReader or BinaryWriter for the two
 * 32-bit float fields. Every deserializer ends in one of three loops. Each loop reads a key byte,
 * dispatches on it, overwrites scalars, and merges nested Monster and AbNorAttack messages into
 * any object already present. The loops differ only in how they find the end of the message.
 * Serialize writes each field with its key byte in field-number order, buffering nested messages
 * in a pooled scratch stream so their length can be written before their body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SilentOrbit.ProtocolBuffers;

namespace GameProto
{
    /// <summary>
    /// Mutable holder whose properties map onto wire fields 1, 2 and 4 through 14; no case handles
    /// field number 3, so a record carrying it is read past by the default branch.
    /// </summary>
    [global::System.Serializable]
    public class AttackInfo
    {
        #region Fields
        /// <summary>
        /// Backing fields start at null, zero or false, so anything absent from a decoded stream
        /// keeps these defaults, unless the instance passed to a merging overload already held
        /// other values.
        /// </summary>
        private Monster _attacker = null;

        private Monster _defender = null;

        private int _damage = 0;

        private AbNorAttack _abNorAtk = null;

        private bool _iFever = false;

        private bool _delayBeforeCutin = false;

        private int _cutInType = 0;

        private bool _delayForPow = false;

        private float _delayEffect = 0f;

        private float _delaySwitch = 0f;

        private bool _isAoe = false;

        private int _rouletteResult = 0;

        private bool _isCritical = false;
        #endregion

        #region Properties
        public Monster Attacker
        {
            get { return _attacker; }
            set
            {
                _attacker = value;
            }
        }
        public Monster Defender
        {
            get { return _defender; }
            set
            {
                _defender = value;
            }
        }
        public int Damage
        {
            get { return _damage; }
            set
            {
                _damage = value;
            }
        }
        public AbNorAttack AbNorAtk
        {
            get { return _abNorAtk; }
            set
            {
                _abNorAtk = value;
            }
        }
        public bool IFever
        {
            get { return _iFever; }
            set
            {
                _iFever = value;
            }
        }
        public bool DelayBeforeCutin
        {
            get { return _delayBeforeCutin; }
            set
            {
                _delayBeforeCutin = value;
            }
        }
        public int CutInType
        {
            get { return _cutInType; }
            set
            {
                _cutInType = value;
            }
        }
        public bool DelayForPow
        {
            get { return _delayForPow; }
            set
            {
                _delayForPow = value;
            }
        }
        public float DelayEffect
        {
            get { return _delayEffect; }
            set
            {
                _delayEffect = value;
            }
        }
        public float DelaySwitch
        {
            get { return _delaySwitch; }
            set
            {
                _delaySwitch = value;
            }
        }
        public bool IsAoe
        {
            get { return _isAoe; }
            set
            {
                _isAoe = value;
            }
        }
        public int RouletteResult
        {
            get { return _rouletteResult; }
            set
            {
                _rouletteResult = value;
            }
        }
        public bool IsCritical
        {
            get { return _isCritical; }
            set
            {
                _isCritical = value;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Deserialize from stream
        /// </summary>
        public static AttackInfo Deserialize(Stream stream)
        {
            // A fresh instance means the result holds only what the stream supplies; reading stops
            // only at end of stream, so the stream must contain this message and nothing after it.
            AttackInfo instance = new AttackInfo();
            Deserialize(stream, instance);
            return instance;
        }

        /// <summary>
        /// Deserialize from stream prefixed with length value
        /// </summary>
        public static AttackInfo DeserializeLengthDelimited(Stream stream)
        {
            // Expects a varint length before the body and stops at its end, leaving the stream
            // positioned just after this message so following data can still be read.
            AttackInfo instance = new AttackInfo();
            DeserializeLengthDelimited(stream, instance);
            return instance;
        }

        /// <summary>
        /// Deserialize from stream using a fixed length (note: will *not* read the entire stream)
        /// </summary>
        public static AttackInfo DeserializeLength(Stream stream, int length)
        {
            // The caller supplies the byte count, so no prefix is consumed; reading stops at the
            // current position plus length.
            AttackInfo instance = new AttackInfo();
            DeserializeLength(stream, length, instance);
            return instance;
        }
            
        public static AttackInfo Deserialize(byte[] buffer)
        {
            AttackInfo instance = new AttackInfo();
            // The whole array is treated as one message ending at its last byte; the wrapping
            // stream is disposed once decoding finishes.
            using (var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        public static AttackInfo Deserialize(byte[] buffer, AttackInfo instance)
        {
            // Decodes into the supplied instance rather than a new one, so fields missing from the
            // buffer keep their earlier values; the same instance is returned.
            using (var ms = new MemoryStream(buffer))
                Deserialize(ms, instance);
            return instance;
        }

        /// <summary>
        /// Used to merge message data without allocating a instance
        /// Deserialize into an existing instance; values in the stream are merged with the instance
        /// </summary>
        public static AttackInfo Deserialize(Stream stream, AttackInfo instance)
        {
            // Only keys 85 and 93 use this reader: ReadSingle takes four bytes from the same
            // stream the parser reads and interprets them as a little-endian float.
            BinaryReader br = new BinaryReader(stream);
            while (true)
            {
                // End of stream is accepted only here, between fields; the loop has no other exit,
                // so this overload consumes everything left in the stream.
                int keyByte = stream.ReadByte();
                if (keyByte == -1)
                    break;

                // Key bytes follow the protocol buffers rule key = field number × 8 + wire type.
                // Every known field is below 16, so each key fits in one byte and can be matched
                // directly. Example: 85 = 10 × 8 + 5, which is field 10 as a fixed 32-bit value.
                switch (keyByte)
                {
                    // Key 10 is field 1, length-delimited. When Attacker already exists, its
                    // contents are merged rather than replaced, so fields the new bytes omit
                    // survive.
                    case 10:
                        if (instance.Attacker == null)
                            instance.Attacker = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Attacker);
                        continue;
                    case 18:
                        if (instance.Defender == null)
                            instance.Defender = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Defender);
                        continue;
                    case 32:
                        // Varints come back as 64-bit unsigned values, and the cast keeps the low
                        // 32 bits. A negative damage such as -5 is written as the sign-extended
                        // 0xFFFFFFFFFFFFFFFB in ten varint bytes, and it reads back as -5.
                        instance.Damage = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 42:
                        // Key 42 is field 5; AbNorAtk follows the same create-or-merge rule as the
                        // two Monster fields.
                        if (instance.AbNorAtk == null)
                            instance.AbNorAtk = AbNorAttack.DeserializeLengthDelimited(stream);
                        else
                            AbNorAttack.DeserializeLengthDelimited(stream, instance.AbNorAtk);
                        continue;
                    case 48:
                        // Keys 48, 56, 72, 96 and 112 are wire type 0, so each boolean is a
                        // varint; a repeated key simply overwrites the earlier value.
                        instance.IFever = ProtocolParser.ReadBool(stream);
                        continue;
                    case 56:
                        instance.DelayBeforeCutin = ProtocolParser.ReadBool(stream);
                        continue;
                    case 64:
                        instance.CutInType = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.DelayForPow = ProtocolParser.ReadBool(stream);
                        continue;
                    case 85:
                        // Wire type 5 always carries exactly four bytes, and ReadSingle consumes
                        // exactly those.
                        instance.DelayEffect = br.ReadSingle();
                        continue;
                    case 93:
                        instance.DelaySwitch = br.ReadSingle();
                        continue;
                    case 96:
                        instance.IsAoe = ProtocolParser.ReadBool(stream);
                        continue;
                    case 104:
                        instance.RouletteResult = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 112:
                        instance.IsCritical = ProtocolParser.ReadBool(stream);
                        continue;
                    default:
                        // For an unmatched byte, ReadKey continues decoding a possibly multi-byte
                        // key from it. SkipKey then discards the value according to its wire type,
                        // so unknown fields are dropped and the next key is read at the right
                        // position.
                        Key key = ProtocolParser.ReadKey((byte)keyByte, stream);
                        uint field = key.Field;
                        // Field number 0 is never valid in the format and usually means the reader
                        // is misaligned, so decoding stops with an exception instead of skipping.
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
        public static AttackInfo DeserializeLengthDelimited(Stream stream, AttackInfo instance)
        {
            BinaryReader br = new BinaryReader(stream);
            // The length prefix is a varint, and the body ends at limit, measured from just after
            // the prefix, so the stream must support Position. Example: a one-byte prefix 12 read
            // at position 3 leaves Position at 4 and sets limit to 16.
            long length = (long)ProtocolParser.ReadUInt32(stream);
            long limit = stream.Position + length;
            while (true)
            {
                // Reaching limit exactly ends the message. Landing beyond it means a value ran
                // across the boundary, which is reported as an error rather than accepted.
                if (stream.Position >= limit)
                {
                    if (stream.Position == limit)
                        break;
                    else
                        throw new ProtocolBufferException("Read past max limit");
                }
                int keyByte = stream.ReadByte();
                // Inside a declared length, running out of bytes is an error, unlike the
                // open-ended Deserialize, where it marks the normal end.
                if (keyByte == -1)
                    throw new EndOfStreamException();
                switch (keyByte)
                {
                    case 10:
                        if (instance.Attacker == null)
                            instance.Attacker = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Attacker);
                        continue;
                    case 18:
                        if (instance.Defender == null)
                            instance.Defender = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Defender);
                        continue;
                    case 32:
                        instance.Damage = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 42:
                        if (instance.AbNorAtk == null)
                            instance.AbNorAtk = AbNorAttack.DeserializeLengthDelimited(stream);
                        else
                            AbNorAttack.DeserializeLengthDelimited(stream, instance.AbNorAtk);
                        continue;
                    case 48:
                        instance.IFever = ProtocolParser.ReadBool(stream);
                        continue;
                    case 56:
                        instance.DelayBeforeCutin = ProtocolParser.ReadBool(stream);
                        continue;
                    case 64:
                        instance.CutInType = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.DelayForPow = ProtocolParser.ReadBool(stream);
                        continue;
                    case 85:
                        instance.DelayEffect = br.ReadSingle();
                        continue;
                    case 93:
                        instance.DelaySwitch = br.ReadSingle();
                        continue;
                    case 96:
                        instance.IsAoe = ProtocolParser.ReadBool(stream);
                        continue;
                    case 104:
                        instance.RouletteResult = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 112:
                        instance.IsCritical = ProtocolParser.ReadBool(stream);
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
            
        public static AttackInfo DeserializeLength(Stream stream, int length, AttackInfo instance)
        {
            BinaryReader br = new BinaryReader(stream);
            // Same loop as the length-delimited reader, but the limit comes from the caller's
            // length. A length of 0 returns the instance untouched without reading a byte.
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
                        if (instance.Attacker == null)
                            instance.Attacker = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Attacker);
                        continue;
                    case 18:
                        if (instance.Defender == null)
                            instance.Defender = Monster.DeserializeLengthDelimited(stream);
                        else
                            Monster.DeserializeLengthDelimited(stream, instance.Defender);
                        continue;
                    case 32:
                        instance.Damage = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 42:
                        if (instance.AbNorAtk == null)
                            instance.AbNorAtk = AbNorAttack.DeserializeLengthDelimited(stream);
                        else
                            AbNorAttack.DeserializeLengthDelimited(stream, instance.AbNorAtk);
                        continue;
                    case 48:
                        instance.IFever = ProtocolParser.ReadBool(stream);
                        continue;
                    case 56:
                        instance.DelayBeforeCutin = ProtocolParser.ReadBool(stream);
                        continue;
                    case 64:
                        instance.CutInType = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 72:
                        instance.DelayForPow = ProtocolParser.ReadBool(stream);
                        continue;
                    case 85:
                        instance.DelayEffect = br.ReadSingle();
                        continue;
                    case 93:
                        instance.DelaySwitch = br.ReadSingle();
                        continue;
                    case 96:
                        instance.IsAoe = ProtocolParser.ReadBool(stream);
                        continue;
                    case 104:
                        instance.RouletteResult = (int)ProtocolParser.ReadUInt64(stream);
                        continue;
                    case 112:
                        instance.IsCritical = ProtocolParser.ReadBool(stream);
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
        public static void Serialize(Stream stream, AttackInfo instance)
        {
            // BinaryWriter writes a float as four little-endian bytes, matching the ReadSingle
            // calls used when decoding.
            var br = new BinaryWriter(stream);
            // Borrows a scratch MemoryStream from the parser's shared stack; it is pushed back at
            // the end, and each nested field clears it before use.
            var ms = ProtocolParser.Stack.Pop();
            if(instance.Attacker != null)
            {
                stream.WriteByte(10);
                // SetLength(0) discards the previous nested message's bytes, so only this
                // Monster's encoding is measured and copied.
                ms.SetLength(0);
                Monster.Serialize(ms, instance.Attacker);
                // The nested length must come before its body, which is why the Monster is first
                // encoded into the scratch stream. GetBuffer exposes the internal array without
                // copying, and only the first AttackerLength bytes of it are valid.
                uint AttackerLength = (uint)ms.Length;
                ProtocolParser.WriteUInt32(stream, AttackerLength);
                stream.Write(ms.GetBuffer(), 0, (int)AttackerLength);
            }
            if(instance.Defender != null)
            {
                stream.WriteByte(18);
                ms.SetLength(0);
                Monster.Serialize(ms, instance.Defender);
                uint DefenderLength = (uint)ms.Length;
                ProtocolParser.WriteUInt32(stream, DefenderLength);
                stream.Write(ms.GetBuffer(), 0, (int)DefenderLength);
            }
            // Scalars are written even when zero or false, so every serialized record carries all
            // ten scalar fields; only null nested messages are left out.
            stream.WriteByte(32);
            // Casting an int to ulong sign-extends, so a negative value takes ten varint bytes;
            // the reader's cast back to int restores it.
            ProtocolParser.WriteUInt64(stream, (ulong)instance.Damage);
            if(instance.AbNorAtk != null)
            {
                // Reuses the same scratch stream as Attacker and Defender, which is safe only
                // because of the SetLength(0) that follows.
                stream.WriteByte(42);
                ms.SetLength(0);
                AbNorAttack.Serialize(ms, instance.AbNorAtk);
                uint AbNorAtkLength = (uint)ms.Length;
                ProtocolParser.WriteUInt32(stream, AbNorAtkLength);
                stream.Write(ms.GetBuffer(), 0, (int)AbNorAtkLength);
            }
            stream.WriteByte(48);
            ProtocolParser.WriteBool(stream, instance.IFever);
            stream.WriteByte(56);
            ProtocolParser.WriteBool(stream, instance.DelayBeforeCutin);
            stream.WriteByte(64);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.CutInType);
            stream.WriteByte(72);
            ProtocolParser.WriteBool(stream, instance.DelayForPow);
            stream.WriteByte(85);
            br.Write(instance.DelayEffect);
            stream.WriteByte(93);
            br.Write(instance.DelaySwitch);
            stream.WriteByte(96);
            ProtocolParser.WriteBool(stream, instance.IsAoe);
            stream.WriteByte(104);
            ProtocolParser.WriteUInt64(stream, (ulong)instance.RouletteResult);
            stream.WriteByte(112);
            ProtocolParser.WriteBool(stream, instance.IsCritical);
            // Returns the scratch stream to the shared stack for the next serializer.
            ProtocolParser.Stack.Push(ms);
        }
                
        public static byte[] SerializeToBytes(AttackInfo instance)
        {
            using (var ms = new MemoryStream())
            {
                Serialize(ms, instance);
                // ToArray copies only the bytes written, not the MemoryStream's spare capacity.
                return ms.ToArray();
            }
        }

        public static void SerializeLengthDelimited(Stream stream, AttackInfo instance)
        {
            // The message is encoded into an array first because the length prefix must be known
            // before the body is written. Example: a 20-byte body is written as the single varint
            // byte 20 followed by those 20 bytes, the form DeserializeLengthDelimited reads back.
            byte[] buffer = SerializeToBytes(instance);
            ProtocolParser.WriteUInt32(stream, (uint)buffer.Length);
            stream.Write(buffer, 0, buffer.Length);
        }
        #endregion

    }
}
