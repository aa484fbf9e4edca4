// Stand-in for the device's game service sign-in (Google Play Games, wrapped by the game's GooglePlayGamesManager):
// a plain stand-in. Init and Login succeed at once when the device has an account (AndroidInterface.HasAccount);
// achievement unlocks are recorded (and logged); the achievements screen is counted and logged.
using System;
using System.Collections.Generic;

public class GooglePlayGamesManager
{
    private static GooglePlayGamesManager _instance;

    public static GooglePlayGamesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GooglePlayGamesManager();
            }
            return _instance;
        }
        set { _instance = value; }
    }

    private bool _initialized;
    private bool _authenticated;

    /// <summary>The player chose to sign in (kept while signed in; cleared by Logout or by the game).</summary>
    public bool IsAlreadyLoginGoogle;

    /// <summary>Achievement ids unlocked, in order, each once.</summary>
    public readonly List<string> UnlockedAchievements = new List<string>();
    public int AchievementsUIShown;

    public bool IsInitial()
    {
        return _initialized;
    }

    public bool isAuthenticated()
    {
        return _authenticated;
    }

    public void Init()
    {
        Init(null);
    }

    /// <summary>Starts the service; a player who signed in before is signed in again silently.</summary>
    public void Init(Action<bool> callback)
    {
        _initialized = true;
        if (IsAlreadyLoginGoogle && AndroidInterface.Instance.IsExistAccount())
        {
            _authenticated = true;
        }
        if (callback != null)
        {
            callback(true);
        }
    }

    public void Login(Action<bool> callback)
    {
        bool ok = _initialized && AndroidInterface.Instance.IsExistAccount();
        _authenticated = ok;
        IsAlreadyLoginGoogle = ok;
        if (callback != null)
        {
            callback(ok);
        }
    }

    public void Logout()
    {
        _authenticated = false;
        IsAlreadyLoginGoogle = false;
    }

    public void UnlockAchievement(string achievementId)
    {
        if (!_authenticated || string.IsNullOrEmpty(achievementId))
        {
            return;
        }
        if (!UnlockedAchievements.Contains(achievementId))
        {
            UnlockedAchievements.Add(achievementId);
            UnityEngine.Debug.Log("[GooglePlay] achievement unlocked: " + achievementId);
        }
    }

    /// <summary>False when not signed in (the screen cannot open).</summary>
    public bool ShowAchievementsUI()
    {
        if (!_authenticated)
        {
            return false;
        }
        AchievementsUIShown++;
        UnityEngine.Debug.Log("[GooglePlay] achievements screen shown (" + UnlockedAchievements.Count + " unlocked)");
        return true;
    }
}
