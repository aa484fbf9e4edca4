/*
 * Backs the scene showing one guild member's profile, deciding whether the add-friend button and
 * the collection link are available. PassParams resets all state, reads the member plus either a
 * SceneGuildInfoViewModel or a guild and member count, compares them with the local user and their
 * own guild, and sets IsShowFriendButton and IsLockCollectionReward. OnAddFriend sends a friend
 * request, and CallBackAdd maps the result to a message dialog, hiding the loading indicator
 * whatever the result. OnClickCollectionReward opens the member's collection unless it is locked.
 */
using System;
using UnityEngine;
using AppData;

public class SceneGuildMemberInfoViewModel : SceneContext
{
    private AppData.UserGuild _curUserGuild;
    private AppData.UserInfoCommon _curUserInfo;
    private string _totalMemberInfo;
    private bool _isShowFriendButton;
    private bool _isLockCollectionReward;

    private SceneGuildInfoViewModel ItemControl;
    private UserFriendService userFriendService = SF.Get<UserFriendService>();
    private UserInfoService userInfoService = SF.Get<UserInfoService>();

    public SceneGuildMemberInfoViewModel()
    {

    }

    public AppData.UserGuild CurUserGuild
    {
        get
        {
            return _curUserGuild;
        }
        set
        {
            _curUserGuild = value;
            NotifyProperty("CurUserGuild", value);
        }
    }

    public AppData.UserInfoCommon CurUserInfo
    {
        get
        {
            return _curUserInfo;
        }

        set
        {
            _curUserInfo = value;
            NotifyProperty("CurUserInfo", value);
        }
    }

    public string TotalMemberInfo
    {
        get
        {
            return _totalMemberInfo;
        }
        set
        {
            // Stores the formatted text rather than the raw value, so the getter returns the
            // finished label; ResetData formats an empty argument.
            _totalMemberInfo = string.Format(GameDefine.GUILD_COUNT_MEMBER_GUILD, value);
            NotifyProperty("TotalMemberInfo", _totalMemberInfo);
        }
    }

    public bool IsShowFriendButton
    {
        get
        {
            return _isShowFriendButton;
        }
        set
        {
            _isShowFriendButton = value;
            NotifyProperty("IsShowFriendButton", value);
        }
    }

    public bool IsLockCollectionReward
    {
        get
        {
            return _isLockCollectionReward;
        }
        set
        {
            _isLockCollectionReward = value;
            NotifyProperty("IsLockCollectionReward", _isLockCollectionReward);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        ResetData();
        IsLockCollectionReward = false;
        // Two-argument form: (user, SceneGuildInfoViewModel). In the three-argument form args[1]
        // is a UserGuild, the cast yields null, and the block below supplies guild and count
        // instead.
        if (args != null && args.Length > 0)
        {
            CurUserInfo = args[0] as AppData.UserInfoCommon;
            ItemControl = args[1] as SceneGuildInfoViewModel;
        }
        if (ItemControl != null)
        {
            CurUserGuild = ItemControl.CurUserGuild;
            TotalMemberInfo = ItemControl.TotalMemberInfo;
        }

        if (args != null && args.Length == 3)
        {
            CurUserInfo = args[0] as AppData.UserInfoCommon;
            CurUserGuild = args[1] as UserGuild;
            // The count is turned into text and formatted through the TotalMemberInfo setter.
            TotalMemberInfo = args[2].ToString();
        }
        AppData.UserInfo user = userInfoService.FindOne();
        AppData.UserGuild Mine_userGuild = SF.Get<GuildService>().GetMyGuildInData();

        // Check show button by diff guild
        if (Mine_userGuild != null)
        {
            if (CurUserGuild.GuildId.Equals(Mine_userGuild.GuildId) && CurUserInfo != null
            && user != null && CurUserInfo.Id != user.Id)
            {
                IsShowFriendButton = CurUserInfo.IsRequestOrFriend;
            }
            else
            {
                IsShowFriendButton = true;
            }
        }
        else
        {
            IsShowFriendButton = true;
        }

        // The lock applies only when viewing someone other than the local user; it is also applied
        // when the local user cannot be loaded.
        if (CurUserInfo != null && (user == null || CurUserInfo.Id != user.Id))
        {
            IsLockCollectionReward = !CurUserInfo.CanViewCollection;
        }
    }

    private void ResetData()
    {
        CurUserInfo = null;
        CurUserGuild = null;
        ItemControl = null;
        TotalMemberInfo = string.Empty;
        IsShowFriendButton = false;
    }

    public void OnAddFriend()
    {
        // Loading is shown here and hidden at the end of CallBackAdd on every outcome.
        SceneManager.Instance.ShowLoading();
        userFriendService.Add(CurUserInfo.Id, CallBackAdd);
    }

    private void CallBackAdd(UserFriendService.FriendResult result)
    {
        // Success, already friend and already requested set the flag true; both friend-limit
        // errors leave it unchanged; any other error shows a connection error.
        if (result.result == BusinessResult.SUCCESS)
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.ADD_FRIEND_SUCCESS);
            IsShowFriendButton = true;
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_MAX_FRIEND)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.MAX_FRIEND_MESSAGE_TITLE, GameDefine.MAX_FRIEND_MESSAGE);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_YOUR_FRIEND_MAX)
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.YOUR_FRIEND_FULL_MESSAGE);
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_FRIEND)
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.ALREADY_FRIEND_MESSAGE);
            IsShowFriendButton = true;
        }
        else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_REQUEST)
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.ALREADY_REQUEST);
            IsShowFriendButton = true;
        }
        else
        {
            SceneManager.Instance.ShowApiError((int)Error.CONNECTION);
        }
        SceneManager.Instance.HideLoading();
    }

    public void OnClickCollectionReward()
    {
        if (IsLockCollectionReward)
        {
            return;
        }

        // Opens the series list in Customer view with normal sorting for the viewed user's id.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_SERIES_LIST, ViewMode.Customer, SortCollectionTypeEnum.NORMAL, CurUserInfo.Id);
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }
}
