/*
 * Binds one row of the scouted-user list. Setting DataInstance stores the UserInfoCommon, fills
 * the monster over-limit display, and sets either the level text or the max marker. The cancel
 * button asks for confirmation with the user's nickname, then sends a one-element list to
 * GuildService.CancelScoutUsers. On success it asks the parent SceneListUserScoutViewModel to
 * reload, and that reload hides the loading indicator.
 */
using System.Collections.Generic;
using Foundation.Databinding.Model;
using AppData;
using UnityEngine;
using UnityEngine.UI;


#pragma warning disable 0162

public class UserScoutItemController : ModuleContext, IBinding
{
    public SceneListUserScoutViewModel main;
    public MonsterOverLimitController monsterLimitController;
    [SerializeField]
    private bool _isShowMax;

    public object DataInstance
    {
        get { return _curUserCommon; }
        set
        {
            // A value that is not a UserInfoCommon throws on the cast. A null value, or a missing
            // monsterLimitController, skips the display update and leaves SortText and IsShowMax
            // unchanged from the previous item.
            CurUserCommon = (UserInfoCommon)value;
            if (CurUserCommon != null && monsterLimitController != null)
            {
                monsterLimitController.InitContentOverLimit(CurUserCommon.FriendMonster, true, false);
                if (CurUserCommon.FriendMonster != null)
                {
                    // Below max level, e.g. level 30 of 50, the text is "Lv.30"; at max level the
                    // text is empty and IsShowMax turns on.
                    if (CurUserCommon.FriendMonster.Level != CurUserCommon.FriendMonster.MaxLevel)
                    {
                        SortText = "Lv." + CurUserCommon.FriendMonster.Level;
                        IsShowMax = false;
                    }
                    else
                    {
                        SortText = string.Empty;
                        IsShowMax = true;
                    }
                }
            }
        }
    }

    private string _sortText = string.Empty;

    public string SortText
    {
        get { return _sortText; }
        set
        {
            _sortText = value;
            NotifyProperty("SortText", value);
        }
    }

    public bool IsShowMax
    {
        get { return _isShowMax; }
        set
        {
            _isShowMax = value;
            NotifyProperty("IsShowMax", _isShowMax);
        }
    }
    [SerializeField]
    private bool _isShowGuild;

    public bool IsShowGuild
    {
        get { return _isShowGuild; }
        set
        {
            _isShowGuild = value;
            NotifyProperty("IsShowGuild", _isShowGuild);
        }
    }


    private UserInfoCommon _curUserCommon;

    private GuildService guildService = SF.Get<GuildService>();

    public UserInfoCommon CurUserCommon
    {
        get { return _curUserCommon; }
        set
        {
            this._curUserCommon = value;
            NotifyProperty("CurUserCommon", _curUserCommon);
        }
    }

    public void OnClickCancelScoutUser()
    {
        // The nickname is placed on its own line above the confirmation text.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_CANCEL_DENY_SCOUT,
            DialogContext.CreateCallBacks(OnClickConfirmCancelScoutUser),
            CurUserCommon.Nickname + "\n" + GameDefine.GUILD_CANCEL_ONE_USER_SCOUT);
    }

    private void OnClickConfirmCancelScoutUser(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        List<UserInfoCommon> scoutUsers = new List<UserInfoCommon>();
        // The single user is wrapped in a list because CancelScoutUsers takes a list, the same
        // call used by the bulk cancel.
        scoutUsers.Add(CurUserCommon);
        guildService.CancelScoutUsers(scoutUsers, OnCancelScoutUserSuccessCallback, OnCancelScoutUserErrorCallback);
    }

    /// <summary>
    /// The parent rebuilds the whole list from the server rather than this row removing itself, and
    /// the parent's load callback hides the loading indicator.
    /// </summary>
    void OnCancelScoutUserSuccessCallback()
    {
        main.LoadData();
    }

    /// <summary>
    /// On failure the row and the list stay as they were, so the cancel can be tried again.
    /// </summary>
    void OnCancelScoutUserErrorCallback(int errorCode, string message)
    {
        SceneManager.Instance.ShowApiError(errorCode);
        SceneManager.Instance.HideLoading();
    }
}
