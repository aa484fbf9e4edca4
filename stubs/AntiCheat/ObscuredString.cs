// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredString), written from its caller
// (CommonObj.ObjNum.Id): a string whose characters are kept XOR-encoded with a random key, converting implicitly
// to and from string (null stays null).
using System;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly int key;
        private readonly char[] hidden;

        private ObscuredString(string value)
        {
            key = ObscuredKey.NextInt();
            hidden = new char[value.Length];
            for (int i = 0; i < value.Length; i++)
            {
                hidden[i] = (char)(value[i] ^ (char)(key >> (i % 2 * 16)));
            }
        }

        private string Value
        {
            // Decoding here only reverses the XOR. The Anti-Cheat Toolkit's ObscuredString also
            // keeps a fake plain copy and reports a mismatch to ObscuredCheatingDetector while
            // that detector runs.
            get
            {
                char[] plain = new char[hidden.Length];
                for (int i = 0; i < hidden.Length; i++)
                {
                    plain[i] = (char)(hidden[i] ^ (char)(key >> (i % 2 * 16)));
                }
                return new string(plain);
            }
        }

        public static implicit operator ObscuredString(string value)
        {
            return value == null ? null : new ObscuredString(value);
        }

        public static implicit operator string(ObscuredString value)
        {
            return value == null ? null : value.Value;
        }

        public bool Equals(ObscuredString other)
        {
            return (object)other != null && string.Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            ObscuredString other = obj as ObscuredString;
            if (other != null)
            {
                return Equals(other);
            }
            string text = obj as string;
            return text != null && string.Equals(Value, text);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public override string ToString()
        {
            return Value;
        }
    }
}
