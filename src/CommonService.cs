using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

public class CommonService
{
    public static Dictionary<int, System.Random> RandomDict = new Dictionary<int, System.Random>();

    public CommonService()
    {
    }

    /// <summary>
    /// Process random a element in dict
    /// </summary>
    /// <param name="elements">List key value</param>
    /// <param name="totalRate">Total rate (10000 => 100%)</param>
    /// <returns></returns>
    public static T ProcessRandom<T>(Dictionary<T, int> elements, int totalRate = 100, int seed = 0)
    {

        // Avoid read/write data together
        {
            KeyValuePair<T, int> rateSuccess = new KeyValuePair<T, int>();
            foreach (KeyValuePair<T, int> e in elements)
            {
                if (totalRate == e.Value)
                {
                    // return rate 100%
                    rateSuccess = e;
                    break;
                }
            }
            if (rateSuccess.Value != 0)
            {
                return rateSuccess.Key;
            }
            else if (totalRate <= 0)
            {
                return default(T);
            }
        }

        // Random process
        int roll = GetRandom(seed).Next(1, totalRate + 1);
        int total = 0;
        {
            foreach (KeyValuePair<T, int> e in elements)
            {
                total += e.Value;
                if (roll <= total)
                {
                    return e.Key;
                }
            }
        }

        // Fail return default
        return default(T);
    }

    public static void AddValueToDict<T>(ref Dictionary<T, int> dict, T key, int value)
    {
        if (!dict.ContainsKey(key))
        {
            dict.Add(key, value);
        }
        else
        {
            dict[key] += value;
        }
    }

    public static int RandomRange(int min, int max, int seed = 0)
    {
        return GetRandom(seed).Next(min, max + 1);
    }

    public static float RandomRangeFloat(float min, float max, int seed = 0)
    {
        return (float)(GetRandom(seed).NextDouble() * (max - min) + min);
    }

    public static System.Random GetRandom(int seed = 0)
    {
        // get default seed by time
        if (seed == 0)
        {
            seed = (int)(TimeHelper.CurrentTimeStamp() / 1000);
        }

        // create random by seed
        if (!RandomDict.ContainsKey(seed))
        {
            RandomDict.Add(seed, new System.Random(seed));
        }
        return RandomDict[seed];
    }

    private static List<String> NamesDefault = new List<String>();
    public static String GenerateJpName()
    {
        if (NamesDefault.Count == 0)
        {
            NamesDefault = GameDefine.DEFAULT_JP_NAME.ToList();
        }
        String random = NamesDefault[RandomRange(0, NamesDefault.Count - 1)];
        NamesDefault.Remove(random);
        return random;
    }

    public static bool RandomSuccess(int rate, int seed = 0)
    {
        return RandomRange(1, 100, seed) <= rate;
    }

    public static DeviceTypeEnum GetDeviceType()
    {
        DeviceTypeEnum deviceType = DeviceTypeEnum.ALL;

#if UNITY_EDITOR
#elif UNITY_ANDROID
        deviceType = DeviceTypeEnum.ANDROID;
#elif UNITY_IPHONE || UNITY_IOS
        deviceType = DeviceTypeEnum.IOS;
#endif

        return deviceType;
    }

    public static bool CheckDeviceType(DeviceTypeEnum deviceType)
    {
        return deviceType == DeviceTypeEnum.ALL || deviceType == GetDeviceType();
    }

    public static void Reset()
    {
        RandomDict.Clear();
        NamesDefault.Clear();
    }

    public static List<T> ExceptList<T>(List<T> listA, List<T> listB)
    {
        var ret = new List<T>();
        for (var i = 0; i < listA.Count; i++)
        {
            if (!listB.Contains(listA[i]))
            {
                ret.Add(listA[i]);
            }
        }
        return ret;
    }

    #region convert data

    public static int StringToInt(string data)
    {
        int ret = 0;
        int.TryParse(data, out ret);
        return ret;
    }

    #endregion
}
