/*
 * Signs a message with a shared key as HMAC-SHA256 and returns the 32-byte digest as 64 lower-case
 * hex characters.
 */
using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>HMAC-SHA256 of a message with a key (both UTF-8), as lower-case hex.</summary>
public static class HmacUtil
{
    public static string Generate(string message, string key)
    {
        // A null key or message is treated as an empty string instead of throwing.
        using (HMACSHA256 hmac = new HMACSHA256(Encoding.UTF8.GetBytes(key ?? string.Empty)))
        {
            byte[] hash = hmac.ComputeHash(Encoding.UTF8.GetBytes(message ?? string.Empty));
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                // The x2 format gives two digits per byte and keeps leading zeros, so byte 5
                // becomes 05.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }
    }
}
