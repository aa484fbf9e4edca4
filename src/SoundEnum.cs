/*
 * Holds static audio settings: user music and effect volumes kept in PlayerPrefs, and conversions
 * between decibels and linear gain.
 */
using UnityEngine;

public class SoundEnum
{
    static string userVolBGMkey = "userVolBGMkey";
    static string userVolSFXkey = "userVolSFXkey";
    public static int maxPoolSound = 20;
    public static float userBGMVol
    {
        set
        {
            PlayerPrefs.SetFloat(userVolBGMkey, value);
        }
        // Returns 0 when the key has never been set.
        get
        {
            return PlayerPrefs.GetFloat(userVolBGMkey);
        }
    }
    public static float userSFXVol
    {
        set
        {
            PlayerPrefs.SetFloat(userVolSFXkey, value);
        }
        get
        {
            return PlayerPrefs.GetFloat(userVolSFXkey);
        }
    }
    /// <summary>
    /// Linear gain is 10^(dB/20), so -20 dB gives 0.1 and 0 dB gives 1.
    /// </summary>
    public static float dbToFloat(float value)
    {
        Logger.Log("dbToFloat ==> " + Mathf.Pow(10f, value / 20.0f));
        return Mathf.Pow(10f, value / 20.0f);
    }
    public static float floatToDb(float value)
    {
        // Log10(0) would be negative infinity, so zero is pinned to -80 dB; 0.5 gives about -6.02
        // dB.
        if (value == 0)
        {
            return -80f;
        }
        else
        {
            return 20f * Mathf.Log10(value);
        }
    }
    /// <summary>
    /// Clamps to 0..1, then maps linearly onto -80..0 dB, so 0.25 gives -60.
    /// </summary>
    public static float ConvertDuckFloatToDb(float value)
    {
        return -80 + Mathf.Clamp01(value) * 80;
    }
    /// <summary>
    /// Same mapping onto -60..0 dB, so 0.5 gives -30.
    /// </summary>
    public static float ConvertCompressorFloatToDb(float value)
    {
        return -60 + Mathf.Clamp01(value) * 60;
    }
}
