/*
 * Prepares display state for one guild member row. UpdateData takes a UserGuildMember and derives
 * self, check-in, role, new-member, rank and last-login values, each raised through NotifyProperty
 * for the bindings. On the signed-in player's own row a tap checks in through GuildService.
 * Success dialogs call the parent SceneGuildMembersViewModel to reload the list, and a
 * missing-membership error moves to the no-guild scene. The reload needs that parent to be set.
 */
using UnityEngine;

/// <summary>
/// ギルドメンバービューモデル
/// </summary>
public class GuildMemberViewModel : ModuleContext
{
    // チェックイン可能かどうか
    private bool _isCheckIn;

    // 自分かどうか
    private bool _isMySelft;

    // ユーザギルドメンバー
    private AppData.UserGuildMember _userGuildMember;

    // 最終ログイン
    private string _lastLogin;

    // 最終ログイン
    private string _lastLoginNew;

    // メンバー権限
    private string _memberRank;

    // ユーザー権限アイコン
    private string _roleIcon;

    // ユーザー権限
    private string _role;

    // マスターまたはサブマスターかどうか
    private bool _isManager;

    // 最近の参加メンバー
    private bool _isNew;

    /// <summary>
    /// scene guild member viewモデル
    /// </summary>
    public SceneGuildMembersViewModel SceneGuildMembersViewModel;

    /// <summary>
    /// User is check in
    /// </summary>
    public bool IsCheckIn
    {
        get
        {
            return _isCheckIn;
        }

        set
        {
            _isCheckIn = value;
            NotifyProperty("IsCheckIn", _isCheckIn);
        }
    }

    /// <summary>
    /// User is my selft
    /// </summary>
    public bool IsMySelft
    {
        get
        {
            return _isMySelft;
        }

        set
        {
            _isMySelft = value;
            NotifyProperty("IsMySelft", _isMySelft);
        }
    }

    /// <summary>
    /// ユーザギルド
    /// </summary>
    public AppData.UserGuildMember UserGuildMember
    {
        get
        {
            return _userGuildMember;
        }

        set
        {
            _userGuildMember = value;
            NotifyProperty("UserGuildMember", _userGuildMember);
        }
    }

    /// <summary>
    /// 最後ログイン
    /// </summary>
    public string LastLogin
    {
        get
        {
            return _lastLogin;
        }

        set
        {
            _lastLogin = value;
            NotifyProperty("LastLogin", _lastLogin);
        }
    }

    /// <summary>
    /// 最後ログイン
    /// </summary>
    public string LastLoginNew
    {
        get
        {
            return _lastLoginNew;
        }

        set
        {
            _lastLoginNew = value;
            NotifyProperty("LastLoginNew", _lastLoginNew);
        }
    }

    /// <summary>
    /// メンバー権限
    /// </summary>
    public string MemberRank
    {
        get
        {
            return _memberRank;
        }

        set
        {
            _memberRank = value;
            NotifyProperty("MemberRank", _memberRank);
        }
    }

    /// <summary>
    /// ユーザー権限アイコン
    /// </summary>
    public string RoleIcon
    {
        get
        {
            return _roleIcon;
        }

        set
        {
            _roleIcon = value;
            NotifyProperty("RoleIcon", _roleIcon);
        }
    }

    /// <summary>
    /// ユーザー権限
    /// </summary>
    public string Role
    {
        get
        {
            return _role;
        }

        set
        {
            _role = value;
            NotifyProperty("Role", _role);
        }
    }

    /// <summary>
    /// マスターまたはサブマスターかどうか
    /// </summary>
    public bool IsManager
    {
        get
        {
            return _isManager;
        }

        set
        {
            _isManager = value;
            NotifyProperty("IsManager", _isManager);
        }
    }

    /// <summary>
    /// 最近の参加メンバー
    /// </summary>
    public bool IsNew
    {
        get
        {
            return _isNew;
        }

        set
        {
            _isNew = value;
            NotifyProperty("IsNew", _isNew);
        }
    }

    /// <summary>
    /// データ更新
    /// </summary>
    public void UpdateData(AppData.UserGuildMember userGuildMember)
    {
        UserGuildMember = userGuildMember;

        AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
        if (userInfo != null)
        {
            // When no user info is stored, IsMySelft is left unchanged, so a reused row keeps its
            // earlier value.
            IsMySelft = userInfo.Id == UserGuildMember.UserId;
        }

        if (IsMySelft)
        {
            // Only the player's own row can show as checked in; every other row is forced to
            // false.
            CheckCheckIn();
        }
        else
        {
            IsCheckIn = false;
        }

        // Any role other than MEMBER counts as a manager.
        IsManager = !(UserGuildMember.Role == GuildMemberRoleEnum.MEMBER);
        if (IsManager)
        {
            // サブマスター、マスターの場合、新しくありません．
            switch (UserGuildMember.Role)
            {
                case GuildMemberRoleEnum.MASTER:
                    // Role and RoleIcon are assigned only for managers; plain member rows keep
                    // whatever values were set before.
                    RoleIcon = GameDefine.ROLE_MASTER_ICON;
                    Role = GameDefine.ROLE_MASTER;
                    break;
                case GuildMemberRoleEnum.SUBMASTER:
                    RoleIcon = GameDefine.ROLE_SUB_ICON;
                    Role = GameDefine.ROLE_SUB;
                    break;
            }

            IsNew = false;
        }
        else
        {
            // The stored time of the last new-member check defaults to 0, so before any check
            // every member who joined after the player compares as newer.
            long lastTimeSeeNewMember = SF.Get<UserPreferenceService>().GetLong(GameDefine.LAST_TIME_SEE_NEW_MEMBER, 0);

            // 新メンバーを最後に確認した後、かつ自分より後に参加した場合は新しいメンバーとして表示します.
            if (SceneGuildMembersViewModel != null)
            {
                // A member is new only if they joined after the last check and after the player.
                // With a last check of 500 and the player's own join at 400, a member who joined
                // at 600 is new and one who joined at 450 is not. With a null parent, IsNew keeps
                // its previous value.
                IsNew = UserGuildMember.JoinedAt > lastTimeSeeNewMember && SceneGuildMembersViewModel.myself != null && UserGuildMember.JoinedAt > SceneGuildMembersViewModel.myself.JoinedAt;
            }
        }

        // The player's own row is never marked new, whichever branch ran.
        IsNew = IsNew && !IsMySelft;
        // LAST_LOGIN and LAST_LOGIN_NEW format the same LastPlayDateTime into two texts for the
        // bindings.
        LastLogin = string.Format(GameDefine.LAST_LOGIN, UserGuildMember.UserInfo.LastPlayDateTime);
        LastLoginNew = string.Format(GameDefine.LAST_LOGIN_NEW, UserGuildMember.UserInfo.LastPlayDateTime);
        MemberRank = string.Format(GameDefine.RANK_GUILD_MEMBER, UserGuildMember.UserInfo.Rank);
    }

    /// <summary>
    /// チェックイン
    /// </summary>
    private void CheckCheckIn()
    {
        // Both timestamps are reduced to the start of their day by BeginDayTimeStampJP, so any
        // earlier check-in on the same day, as that method defines it, counts as checked in.
        long lastCheckIn = TimeHelper.BeginDayTimeStampJP(UserGuildMember.LastCheckIn);
        long current = TimeHelper.BeginDayTimeStampJP(TimeHelper.CurrentTimeStamp());
        IsCheckIn = lastCheckIn == current;
    }

    /// <summary>
    /// チェックインをタップ
    /// </summary>
    public void OnClickCheckIn()
    {
        // 説明１クリック後の保存
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.CLICKED_TIP1_GUILD, false))
        {
            // The tip flag is saved on the first tap, whether or not a check-in request follows.
            SF.Get<UserPreferenceService>().SetBool(GameDefine.CLICKED_TIP1_GUILD, true);
        }

        if (IsCheckIn)
        {
            // An already checked-in player only sees a message, and no request is sent.
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CHECKED_IN_MESSAGE);
        }
        else
        {
            AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null)
            {
                SceneManager.Instance.ShowLoading(true, true);
                // Uses the signed-in user's id; without stored user info the tap does nothing.
                SF.Get<GuildService>().CheckinGuild(userInfo.Id, OnCheckComplete, OnCheckInErr);
            }
        }
    }

    /// <summary>
    /// チェックインエラー
    /// </summary>
    private void OnCheckInErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();

        // Statuses other than these two close the loading overlay with no message.
        switch (status)
        {
            // 当該ギルドメンバーは退会しています．
            case (int)ResultCode.NOT_FOUND_MY_GUILD_DATA:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE, OnClickMoveToNoneGuild, null);
                break;
            // 当該ギルドメンバーはチェックイン済です．
            case 1026:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CHECKED_IN_MESSAGE);
                break;
        }
    }

    /// <summary>
    /// 無ギルド切り替える
    /// </summary>
    public void OnClickMoveToNoneGuild(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
    }

    /// <summary>
    /// チェック成功
    /// </summary>
    private void OnCheckComplete(long status, bool isHaveGift)
    {
        bool isCorrectHaveGift = true;
        SceneManager.Instance.HideLoading();
        if (!isHaveGift)
        {
            // isCorrectHaveGift is always true, so the second branch covers every call with a
            // gift; both dialogs reload the member list on OK through OnClickCompleCheckIn.
            SceneManager.Instance.ShowMessageDialog(GameDefine.GUILD_CHECKED_IN_FINISH_TITLE, GameDefine.GUILD_CHECKED_IN_FINISH, OnClickCompleCheckIn, null);
        }
        else if (isHaveGift == isCorrectHaveGift)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.GUILD_CHECKED_IN_HAVE_GIFT_TITLE, GameDefine.GUILD_CHECKED_IN_HAVE_GIFT, OnClickCompleCheckIn, null);
        }
    }

    /// <summary>
    /// OKをタップ
    /// </summary>
    public void OnClickCompleCheckIn(params object[] args)
    {
        // The reload goes through the parent list view model, which must be set before a check-in
        // completes.
        SceneGuildMembersViewModel.LoadData();
    }

    /// <summary>
    /// 操作ボタン
    /// </summary>
    public void OnClickInfo()
    {
    }
}
