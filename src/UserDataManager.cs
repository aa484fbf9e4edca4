using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// The device identifiers sent with register, login and startup. They are derived from the device's
/// unique identifier (VendorIdHelper), so they stay the same across runs on one device; there is no
/// IMEI to read (empty string, as on current Android versions).
/// </summary>
public class UserDataManager
{
	private static UserDataManager instance;

	public static UserDataManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new UserDataManager();
			}
			return instance;
		}
	}

	public UserDataManager()
	{
	}

	private static string Hash(string text)
	{
		using (SHA256 sha = SHA256.Create())
		{
			byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? string.Empty));
			StringBuilder sb = new StringBuilder(hash.Length * 2);
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString();
		}
	}

	public string GetDeviceId()
	{
		return VendorIdHelper.deviceUniqueIdentifier();
	}

	/// <summary>
	/// 16 hex digits, the form of an Android id.
	/// </summary>
	public string GetAndroidId()
	{
		return Hash("android_id:" + GetDeviceId()).Substring(0, 16);
	}

	public string GetSerialNo()
	{
		return Hash("serial:" + GetDeviceId()).Substring(0, 12).ToUpperInvariant();
	}

	public string GetImei()
	{
		return string.Empty;
	}

	public string GetMacAddress()
	{
		string hex = Hash("mac:" + GetDeviceId());
		var sb = new StringBuilder();
		for (int i = 0; i < 6; i++)
		{
			if (i > 0)
			{
				sb.Append(':');
			}
			sb.Append(hex, i * 2, 2);
		}
		return sb.ToString();
	}

	public string GetAndroidIdSerialNo()
	{
		return GetAndroidId() + GetSerialNo();
	}

	/// <summary>
	/// The key the login signature is made with.
	/// </summary>
	public string GetHMACSHA()
	{
		return GetAndroidIdSerialNo();
	}
}
