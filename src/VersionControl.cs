using System;
using System.Linq;
using UnityEngine;
using AppData;

public class VersionControl
{
    public static string DEFAULT_VERSION = "1.0.0";
    public static string VERSION_1_3_3 = "1.3.3";
    public static string VERSION_1_3_5 = "1.3.5";
    public static string VERSION_1_4_0 = "1.4.0";
    public static string VERSION_1_4_2 = "1.4.2";
    public static string VERSION_2_0_0 = "2.0.0";
    public static string VERSION_2_2_0 = "2.2.0";
    public static string VERSION_2_2_2 = "2.2.2";
    public static string VERSION_2_2_3 = "2.2.3";
    public static string VERSION_3_0_0 = "3.0.0";
    public static string VERSION_3_2_0 = "3.2.0";
    private static string _currentVersion;
    private static string _userVersion;

    public static string CurrentVersion
    {
        get
        {
            if (string.IsNullOrEmpty(_currentVersion))
            {
                _currentVersion = NativeHelper.GetAppVersion();
            }
            return _currentVersion;
        }
    }

    public static string UserVersion
    {
        get
        {
            if (string.IsNullOrEmpty(_userVersion))
            {
                UserInfo userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
                if (userInfo != null && !string.IsNullOrEmpty(userInfo.AppVersion))
                {
                    _userVersion = userInfo.AppVersion;
                }
                else
                {
                    _userVersion = DEFAULT_VERSION;
                }
            }
            return _userVersion;
        }
        set
        {
            _userVersion = value;
        }
    }

    public static int VersionToInt(string version)
    {
        string[] arrVersion = version.Split('.');
        if (arrVersion.Count() != 3)
        {
            return 0;
        }

        return (PrimitiveHelper.StringToInt(arrVersion[0]) * 1000000 + PrimitiveHelper.StringToInt(arrVersion[1]) * 1000 + PrimitiveHelper.StringToInt(arrVersion[2]));
    }

    public static bool IsBetweenVersion(string fromVersion = "", string toVersion = "")
    {
        if (string.IsNullOrEmpty(fromVersion))
        {
            fromVersion = DEFAULT_VERSION;
        }

        int userVersion = VersionControl.VersionToInt(UserVersion);
        int lowerBoundVersion = VersionControl.VersionToInt(fromVersion);
        int higherBoundVersion = VersionControl.VersionToInt(toVersion);

        return userVersion >= lowerBoundVersion && (higherBoundVersion == 0 || userVersion < higherBoundVersion);
    }

    public static bool IsApplyLockFeature
    {
        get
        {
            return IsBetweenVersion(VERSION_1_3_3, VERSION_1_4_0);
        }
    }

    public static bool IsApplyPushMissionV2
    {
        get
        {
            return IsBetweenVersion(VERSION_1_4_0);
        }
    }

    public static bool IsOverVersion320
    {
        get
        {
            return IsBetweenVersion(VERSION_3_2_0);
        }
    }

    public static DeviceTypeEnum GetDeviceType()
    {
        DeviceTypeEnum resultType = DeviceTypeEnum.ALL;

#if UNITY_EDITOR
		resultType = DeviceTypeEnum.ANDROID;
#elif UNITY_ANDROID
        resultType = DeviceTypeEnum.ANDROID;
#elif UNITY_IPHONE
        resultType = DeviceTypeEnum.IOS;
#endif

        return resultType;
    }

    public static bool CheckDeviceType(DeviceTypeEnum deviceType)
    {
        return deviceType == DeviceTypeEnum.ALL || deviceType == VersionControl.GetDeviceType();
    }
}
