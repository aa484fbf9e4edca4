// Stand-in for the Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs), written from its callers
// (StorageManager, SyncViewModel, ResourceService): preferences kept inside UnityEngine.PlayerPrefs with the key and
// the value XOR-encoded and Base64-written, so neither is stored as plain text. A value read back under another type
// than it was written with, or one that does not decode, gives the default. DeleteAll clears PlayerPrefs, where the
// obscured preferences live.
using System;
using System.Text;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        private static readonly byte[] Secret = Encoding.UTF8.GetBytes("ObscuredPrefs.stand-in");

        public static void SetInt(string key, int value)
        {
            Write(key, 'i', value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static int GetInt(string key)
        {
            string text = Read(key, 'i');
            int value;
            return text != null && int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out value) ? value : 0;
        }

        public static void SetBool(string key, bool value)
        {
            Write(key, 'b', value ? "1" : "0");
        }

        public static bool GetBool(string key, bool defaultValue)
        {
            string text = Read(key, 'b');
            return text == null ? defaultValue : text == "1";
        }

        public static void SetString(string key, string value)
        {
            Write(key, 's', value ?? string.Empty);
        }

        public static string GetString(string key)
        {
            return Read(key, 's') ?? string.Empty;
        }

        public static void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }

        private static void Write(string key, char type, string value)
        {
            PlayerPrefs.SetString(StoredKey(key), Encode(type + value));
        }

        private static string Read(string key, char type)
        {
            string stored = StoredKey(key);
            if (!PlayerPrefs.HasKey(stored))
            {
                return null;
            }
            string plain = Decode(PlayerPrefs.GetString(stored));
            if (string.IsNullOrEmpty(plain) || plain[0] != type)
            {
                return null;
            }
            return plain.Substring(1);
        }

        private static string StoredKey(string key)
        {
            return "obscured." + Encode(key ?? string.Empty);
        }

        private static string Encode(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= Secret[i % Secret.Length];
            }
            return Convert.ToBase64String(bytes);
        }

        private static string Decode(string text)
        {
            byte[] bytes;
            try
            {
                bytes = Convert.FromBase64String(text);
            }
            catch (FormatException)
            {
                return null;
            }
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= Secret[i % Secret.Length];
            }
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
