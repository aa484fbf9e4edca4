/*
 * Converts between strings and byte arrays with the platform default encoding, and parses
 * comma-separated decimal lists into bytes.
 */
using System;

namespace Battle
{	
	public static class ConvertUltis
	{
		public static string ToString(byte[] bytes)
		{
			return System.Text.Encoding.Default.GetString(bytes);
		}

		public static byte[] ToBytes(string str)
		{
			return System.Text.Encoding.Default.GetBytes(System.Text.RegularExpressions.Regex.Unescape(str));
		}

		public static byte[] ToBytes2(string str)
		{
			if (string.IsNullOrEmpty(str))
				return new byte[0];
			string[] csp = str.Split(new char[] { ',' });
			byte[] bytes = new byte[csp.Length];
			for (int i = 0; i < csp.Length; i++)
			{
				// Each entry must parse as an Int16 and lie in 0–255: "1,255" gives {1, 255},
				// while "256" throws an overflow.
				bytes[i] = Convert.ToByte(Convert.ToInt16(csp[i]));
			}
			return bytes;
		}
	}
}
