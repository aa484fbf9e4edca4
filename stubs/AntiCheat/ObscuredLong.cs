// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong), written from its callers
// (AppData.UserInfo, Battle.Character, and the services that charge gold): a long kept
// XOR-encoded with a random key, converting implicitly to and from long; comparisons and arithmetic go
// through the long conversion. The default value holds 0.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>
    {
        private long key;
        private long hidden;

        private ObscuredLong(long value)
        {
            key = ObscuredKey.NextLong();
            hidden = value ^ key;
        }

        private long Value
        {
            get { return hidden ^ key; }
        }

        public static implicit operator ObscuredLong(long value)
        {
            return new ObscuredLong(value);
        }

        public static implicit operator long(ObscuredLong value)
        {
            return value.Value;
        }

        public bool Equals(ObscuredLong other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredLong)
            {
                return Equals((ObscuredLong)obj);
            }
            return obj is long && Value == (long)obj;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value.ToString();
        }
    }
}
