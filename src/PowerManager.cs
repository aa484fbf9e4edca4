using UnityEngine;
using BriteLix;

/// <summary>
/// Decides whether the device may go to sleep when the player leaves it idle. On My Page the check
/// is on (the device's own sleep setting applies); during battles and the tutorial it is off and
/// the screen never sleeps. Setup applies the current choice once the game has started.
/// </summary>
public class PowerManager : Singleton<PowerManager>
{
    public bool IsSetup { get; private set; }

    public bool IsCheckEnabled { get; private set; }

    public void Setup()
    {
        IsSetup = true;
        Apply();
    }

    public void EnableCheck()
    {
        IsCheckEnabled = true;
        Apply();
    }

    public void DisableCheck()
    {
        IsCheckEnabled = false;
        Apply();
    }

    private void Apply()
    {
        if (!IsSetup)
        {
            return;
        }
        Screen.sleepTimeout = IsCheckEnabled ? SleepTimeout.SystemSetting : SleepTimeout.NeverSleep;
    }
}
