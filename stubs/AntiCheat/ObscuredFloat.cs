// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat), written from its callers
// (Battle.Skill.damageFactor, Battle.Character.Personality*): a float whose bits are kept XOR-encoded with a random
// key, converting implicitly to and from float; comparisons and arithmetic go through the float conversion.
// The default value holds 0.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private int key;
        private int hidden;

        private ObscuredFloat(float value)
        {
            key = ObscuredKey.NextInt();
            hidden = BitConverter.SingleToInt32Bits(value) ^ key;
        }

        private float Value
        {
            get { return BitConverter.Int32BitsToSingle(hidden ^ key); }
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.Value;
        }

        public bool Equals(ObscuredFloat other)
        {
            return Value.Equals(other.Value);
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredFloat)
            {
                return Equals((ObscuredFloat)obj);
            }
            return obj is float && Value.Equals((float)obj);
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
