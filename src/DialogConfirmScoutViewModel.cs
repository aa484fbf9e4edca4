/*
 * Confirmation dialog for scouting a user. PassParams takes the user's info and flags whether a
 * guild is shown. Confirm hides the dialog and asks GuildService to scout that user, relaying
 * success or failure to the caller's callbacks.
 */
using UnityEngine;
using Foundation.Databinding.Model;

using AppData;
using static CommonObj;

public class DialogConfirmScoutViewModel : DialogContext
{
    private AppData.UserInfoCommon _userInfo;
    public AppData.UserInfoCommon UserInfoCommon
    {
        get { return _userInfo; }
        set
        {
            _userInfo = value;
            NotifyProperty("UserInfoCommon", _userInfo);
        }
    }

    private bool _isShowGuild;

    public bool IsShowGuild
    {
        get { return _isShowGuild; }
        set
        {
            _isShowGuild = value;
            NotifyProperty("IsShowGuild", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args.Length >= 1)
        {
            // args[0] must be a UserInfoCommon; a null or empty GuildId hides the guild section.
            UserInfoCommon = (UserInfoCommon)args[0];
            IsShowGuild = !string.IsNullOrEmpty(UserInfoCommon.GuildId);
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
    }

    public override void AfterShow()
    {
        base.AfterShow();
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    /// <summary>
    /// Expects CustomCallbacks to hold at least two entries: index 0 runs on success, and index 1
    /// gets the error code and message on failure.
    /// </summary>
    public void OnClickConfirmScout()
    {
        Hide();
        SF.Get<GuildService>().ScoutUser(UserInfoCommon, () =>
        {
            Debug.Log("Scout success.");
            CustomCallbacks[0]();
        }, (int _int, string _string) =>
        {
            Debug.Log((Error)_int + " " + _string);
            CustomCallbacks[1](_int, _string);
        });
    }

    public void OnClickCancelScout()
    {
        // The cancel callback is optional: index 2 runs only when three or more callbacks are
        // registered.
        if (CustomCallbacks.Count >= 3)
        {
            CustomCallbacks[2]();
        }
        Hide();
    }
}
