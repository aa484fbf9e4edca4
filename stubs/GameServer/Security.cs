// Stand-in of the game's server: the server side of the client's SecurityService (src/SecurityService.cs),
// mirrored byte for byte:
//   key   : the session key string (the "ssk" handed out by checkstatus); AES key = SHA-256 of its UTF-8 bytes.
//   IV    : 16 random bytes for each message, written before the cipher text.
//   mode  : AES-CBC, padding PKCS7.
//   text  : UTF-8 bytes; the result is Base64 (standard alphabet, '=' padding) of IV || cipher text.
//   bytes : the master DB download is raw IV || cipher text (no Base64).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace GameServer
{
    public static class Security
    {
        private const int IV_SIZE = 16;

        private static byte[] DeriveKey(string key)
        {
            using (SHA256 sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
            }
        }

        public static byte[] EncryptBytes(byte[] plain, string key)
        {
            if (plain == null) throw new ArgumentNullException("plain");
            if (string.IsNullOrEmpty(key)) throw new ArgumentException("no key", "key");
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = DeriveKey(key);
                aes.GenerateIV();
                using (MemoryStream output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, aes.IV.Length);
                    using (ICryptoTransform encryptor = aes.CreateEncryptor())
                    {
                        byte[] cipher = encryptor.TransformFinalBlock(plain, 0, plain.Length);
                        output.Write(cipher, 0, cipher.Length);
                    }
                    return output.ToArray();
                }
            }
        }

        /// <summary>Decrypts IV || cipher text; throws CryptographicException when the data does not decrypt.</summary>
        public static byte[] DecryptBytes(byte[] data, string key)
        {
            if (data == null || data.Length < IV_SIZE * 2 || (data.Length - IV_SIZE) % IV_SIZE != 0)
            {
                throw new CryptographicException("cipher data has a wrong length");
            }
            if (string.IsNullOrEmpty(key)) throw new CryptographicException("no key");
            using (Aes aes = Aes.Create())
            {
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;
                aes.Key = DeriveKey(key);
                byte[] iv = new byte[IV_SIZE];
                Buffer.BlockCopy(data, 0, iv, 0, IV_SIZE);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, IV_SIZE, data.Length - IV_SIZE);
                }
            }
        }

        public static string EncryptStringToBase64(string plainText, string key)
        {
            return Convert.ToBase64String(EncryptBytes(Encoding.UTF8.GetBytes(plainText), key));
        }

        /// <summary>The plain text, or null when the text is not Base64 or does not decrypt with the key.</summary>
        public static string DecryptStringFromBase64(string cipherText, string key)
        {
            if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(key)) return null;
            try
            {
                return Encoding.UTF8.GetString(DecryptBytes(Convert.FromBase64String(cipherText.Trim()), key));
            }
            catch (FormatException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>A new random session key: 32 characters of URL-safe text, so it survives any transport as is.</summary>
        public static string NewSessionKey()
        {
            byte[] b = RandomNumberGenerator.GetBytes(24);
            return Convert.ToBase64String(b).Replace('+', '-').Replace('/', '_');
        }
    }
}
