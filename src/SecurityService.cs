using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Encryption of the text exchanged with the game server, of the master DB file, and of the local
/// DB file names. IsCipher is set (with KEY) once checkstatus gave a session key; until then the
/// API classes send plain JSON.
///
/// Scheme (the server stand-in mirrors it byte for byte):
///   key     : the session key string KEY as received (AndroidInterface.DecryptSessionKey hands the
///             checkstatus "ssk" over), or the key string passed in; AES key = SHA-256 of its UTF-8
///             bytes (32 bytes, AES-256).
///   IV      : 16 random bytes for each message, written before the cipher text.
///   mode    : AES-CBC, padding PKCS7.
///   text    : UTF-8 bytes of the string; the result is Base64 (standard alphabet, with '=' padding)
///             of IV || cipher text.
///   bytes   : DecryptByte takes raw IV || cipher text (the master DB download) and gives the plain
///             bytes (a gzip stream).
/// Without a key, or when the data cannot be decrypted, the methods give null.
/// </summary>
public static class SecurityService
{
    private const int IV_SIZE = 16;

    public static bool IsCipher { get; set; }

    public static string KEY { get; set; }

    private static byte[] DeriveKey(string key)
    {
        using (SHA256 sha = SHA256.Create())
        {
            return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
        }
    }

    private static byte[] Encrypt(byte[] plain, string key)
    {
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

    private static byte[] Decrypt(byte[] data, string key)
    {
        if (data.Length < IV_SIZE * 2 || (data.Length - IV_SIZE) % IV_SIZE != 0)
        {
            throw new CryptographicException("cipher data has a wrong length");
        }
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

    public static string EncryptStringToBase64(string plainText)
    {
        return EncryptStringToBase64(plainText, KEY);
    }

    public static string EncryptStringToBase64(string plainText, string key)
    {
        if (plainText == null || string.IsNullOrEmpty(key))
        {
            Logger.Log("SecurityService.EncryptStringToBase64: no text or no key");
            return null;
        }
        try
        {
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(plainText), key));
        }
        catch (Exception ex)
        {
            Logger.Log("SecurityService.EncryptStringToBase64 failed: " + ex.Message);
            return null;
        }
    }

    public static string DecryptStringFromBase64(string cipherText)
    {
        return DecryptStringFromBase64(cipherText, KEY);
    }

    public static string DecryptStringFromBase64(string cipherText, string key)
    {
        if (string.IsNullOrEmpty(cipherText) || string.IsNullOrEmpty(key))
        {
            Logger.Log("SecurityService.DecryptStringFromBase64: no text or no key");
            return null;
        }
        try
        {
            return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(cipherText.Trim()), key));
        }
        catch (Exception ex)
        {
            Logger.Log("SecurityService.DecryptStringFromBase64 failed: " + ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Decrypts raw bytes with KEY; null when there is no key or the bytes do not decrypt.
    /// </summary>
    public static byte[] DecryptByte(byte[] data)
    {
        if (data == null || string.IsNullOrEmpty(KEY))
        {
            Logger.Log("SecurityService.DecryptByte: no data or no key");
            return null;
        }
        try
        {
            return Decrypt(data, KEY);
        }
        catch (Exception ex)
        {
            Logger.Log("SecurityService.DecryptByte failed: " + ex.Message);
            return null;
        }
    }
}
