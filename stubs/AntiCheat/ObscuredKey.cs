// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat): the source of the random keys with which the
// Obscured* stand-ins keep their values encoded in memory (XOR), so the plain number is not stored as is.
using System.Security.Cryptography;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    internal static class ObscuredKey
    {
        public static int NextInt()
        {
            return RandomNumberGenerator.GetInt32(int.MinValue, int.MaxValue) | 1;
        }

        public static long NextLong()
        {
            return ((long)NextInt() << 32) ^ (uint)NextInt();
        }
    }
}
