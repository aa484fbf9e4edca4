/*
 * Checks device RAM against fixed thresholds and applies a stored power-saving mode by changing
 * vsync and screen resolution. `_memorySize` is read from SystemInfo once and then reused by both
 * memory methods. The result of `IsDeviceMemoryOK` is cached until `Reset` clears `memoryChecked`.
 * `ChangeResolution` scales from `originWidth` and `originHeight`, so those public fields must
 * hold the native size before power saving is toggled.
 */
using UnityEngine;
using Battle;

public class DeviceHelper
{
    private const string IS_POWER_SAVING = "is_power_saving";

    public static bool memoryWarning;
    public static bool showDialog;
    private static bool isDeviceMemoryOK = true;
    private static int _memorySize;

    private const int TARGET_HEIGHT = 1136;
    public static int originWidth;
    public static int originHeight;

    private static bool memoryChecked;
    public static bool IsDeviceMemoryOK()
    {
        // A device with exactly 900 MB counts as not OK, because the test below is strictly
        // greater than.
        if (memoryChecked)
        {
            return isDeviceMemoryOK;
        }

        int limitMemory = 900;
        if (_memorySize == 0)
        {
            _memorySize = SystemInfo.systemMemorySize;
        }
        if (_memorySize > limitMemory)
        {
            isDeviceMemoryOK = true;
        }
        else
        {
            isDeviceMemoryOK = false;
        }

        memoryChecked = true;
        return isDeviceMemoryOK;
    }

    public static int getMemoryWaringLevel()
    {
        int limitMemory = 900;
        if (_memorySize == 0)
        {
            _memorySize = SystemInfo.systemMemorySize;
        }

        // Below 900 MB is low, 900 to 1499 MB is medium, and 1500 MB or more is high; so 900 MB
        // gives medium here while `IsDeviceMemoryOK` reports it as not OK.
        if (_memorySize < limitMemory)
        {
            return AppData.GameSetting.RamWarningLow();
        }
        else if (_memorySize < 1500)
        {
            return AppData.GameSetting.RamWarningMedium();
        }
        else
        {
            return AppData.GameSetting.RamWarningHeight();
        }
    }

    private static void ChangeFps(bool isOn)
    {
        // A value of 2 waits for every second vertical blank, which caps the frame rate at half
        // the display refresh rate; 0 turns vsync off.
        QualitySettings.vSyncCount = isOn ? 2 : 0;
    }

    private static void ChangeResolution(bool isOn)
    {
        int width = originWidth;
        int height = originHeight;
        // Only screens taller than 1136 are scaled, keeping the aspect ratio. For example,
        // 750x2272 gives a ratio of 2.0 and becomes 375x1136. Turning the mode off restores the
        // stored native size.
        if (isOn && height > TARGET_HEIGHT)
        {
            float ratio = height * 1f / TARGET_HEIGHT;
            width = (int)(width / ratio);
            height = (int)(height / ratio);
        }
        Screen.SetResolution(width, height, false);
    }

    public static void ChangePowerSaving(bool isOn)
    {
        // The flag is saved before the display changes are applied.
        IsPowerSaving = isOn;
        ChangeFps(isOn);
        ChangeResolution(isOn);
    }

    public static bool IsPowerSaving
    {
        get
        {
            return Utils.GetBool(IS_POWER_SAVING, false);
        }
        set
        {
            Utils.SetBool(IS_POWER_SAVING, value);
        }
    }

    public static void Reset()
    {
        memoryChecked = false;
    }
}
