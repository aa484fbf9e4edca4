// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt), written from its callers
// (AppData.UserInfo, AppData.UserGift, CommonObj.ObjNum, Battle.Character, UserSkillJewelService): an int kept
// XOR-encoded with a random key, converting implicitly to and from int; ++ and --; comparisons and arithmetic go
// through the int conversion. The default value holds 0.
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int key;
        private int hidden;

        private ObscuredInt(int value)
        {
            key = ObscuredKey.NextInt();
            hidden = value ^ key;
        }

        private int Value
        {
            get { return hidden ^ key; }
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.Value;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.Value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt(value.Value - 1);
        }

        public bool Equals(ObscuredInt other)
        {
            return Value == other.Value;
        }

        public override bool Equals(object obj)
        {
            if (obj is ObscuredInt)
            {
                return Equals((ObscuredInt)obj);
            }
            return obj is int && Value == (int)obj;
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
