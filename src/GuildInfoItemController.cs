/// <summary>
/// Drives one guild row or the guild detail screen for a player without a guild. It holds the bound
/// UserGuild, sets the join button text, and runs the join, cancel and detail flows through
/// confirmation dialogs and GuildService callbacks. Binding a guild through DataInstance runs
/// UpdateDataBinding, which reads the concurrent-request limit from GuildConfig and the player's
/// current request count from the list module that matches controllerType; ValidateJoinGuild relies
/// on these before an approval-style join. Each service call here first shows the loading overlay,
/// and each of its success and error callbacks hides it again. After a result dialog closes, the
/// flow either switches scenes or refreshes the recommend, search or apply list, depending on
/// controllerType and whether GuildInfoView is set.
/// </summary>
public class GuildInfoItemController : ModuleContext, IBinding
{
    // 公会主页面ctrl
    public RecommendGuildModule recommendController;

    public SearchGuildModule searchController;

    public ListApplyGuildModule listApplyController;

    /// <summary>
    /// Selects which of the three module fields is read for request counts and refreshed after a
    /// join or cancel; defaults to RECOMMEND.
    /// </summary>
    public ControllerTypeEnum controllerType = ControllerTypeEnum.RECOMMEND;

    /// <summary>
    /// Dereferenced without a null check in UpdateDataBinding and in several result dialogs, so it
    /// must be assigned before a guild is bound.
    /// </summary>
    public SceneNoneGuildViewModel mainController;

    /// <summary>
    /// When set, success flows switch back to the no-guild scene on the matching tab, and a
    /// full-guild error reloads this view; when null, the list module refreshes in place.
    /// </summary>
    public SceneGuildInfoViewModel GuildInfoView;
    // 用户公会
    private AppData.UserGuild _curUserGuild;

    // 说明 该公会是否在最上面
    private bool _isGuildTop = false;

    // User申请Guild 数量
    private int UserRequestCount;

    // 获取数据
    public object DataInstance
    {
        get
        {
            return _curUserGuild;
        }

        set
        {
            // A value that is not a UserGuild throws InvalidCastException at the cast. Null is
            // accepted but skips the refresh, so button text and counts keep the values from the
            // previous binding.
            CurUserGuild = (AppData.UserGuild)value;
            if (CurUserGuild != null)
            {
                UpdateDataBinding();
            }
        }
    }

    //公会数据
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

    // 申请公会相关
    private GuildService guildService = SF.Get<GuildService>();

    /// <summary>
    /// Read once when the controller is created. If it is null, RequestSetting keeps its default of
    /// 1 and the auto-cancel day shown is 0.
    /// </summary>
    private AppData.GuildConfig guildConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.GuildConfig>();

    // 申请公会button text
    private string _applyButtonText = string.Empty;

    public string ApplyButtonText
    {
        get
        {
            return _applyButtonText;
        }

        set
        {
            _applyButtonText = value;
            NotifyProperty("ApplyButtonText", value);
        }
    }

    // 是否从公会top进入
    public bool IsGuildTop
    {
        get
        {
            return _isGuildTop;
        }

        set
        {
            _isGuildTop = value;
            NotifyProperty("IsGuildTop", value);
        }
    }

    /// <summary>
    /// 更新UI
    /// </summary>
    private void UpdateDataBinding()
    {
        // set 正常的申请 (0)
        ApplyButtonText = GameDefine.BUTTON_JOIN_GUILD_IMMEDIATELY;
        // Guilds that need approval show the approval label; auto-join guilds keep the
        // immediate-join label set above.
        if (CurUserGuild != null && !CurUserGuild.IsAutoJoin)
        {
            ApplyButtonText = GameDefine.BUTTON_JOIN_GUILD_APPROVE;
        }

        // 判断是不是公会top
        IsGuildTop = mainController.IsFromGuildTop;
        if (guildConfig != null)
        {
            // ApplyGuildConcurrentNum replaces the default limit of 1.
            RequestSetting = guildConfig.ApplyGuildConcurrentNum;
        }

        // 各个画面 userrequest
        if (controllerType == ControllerTypeEnum.RECOMMEND && recommendController != null)
        {
            // Only RECOMMEND and SEARCH supply a count. For LIST_APPLY, or when the matching
            // module is null, UserRequestCount keeps its last value, which starts at 0.
            UserRequestCount = recommendController.RequestApplyCount;
        }
        else if (controllerType == ControllerTypeEnum.SEARCH && searchController != null)
        {
            UserRequestCount = searchController.RequestApplyCount;
        }
    }

    // 設定
    private int RequestSetting = 1;

    /// <summary>
    /// ギルド申請数を確認する
    /// </summary>
    /// <returns></returns>
    private bool ValidateJoinGuild()
    {
        // A count that has reached the limit blocks. With a limit of 3, a count of 2 still passes
        // and 3 blocks. Blocking goes through the normal error handler, so the player sees the
        // same message as for the server's max-request code.
        if (UserRequestCount >= RequestSetting)
        {
            ApplyErrorCallBack(GameDefine.GUILD_USER_MAX_REQUEST, string.Empty);
            return false;
        }

        return true;
    }

    /// <summary>
    /// ギルド関連API呼び出し
    /// </summary>
    /// <param name="uGuild"></param>
    /// <param name="isAutoJoin"></param>
    private void CheckCallAPIJoin(AppData.UserGuild uGuild, bool isAutoJoin, bool isErrorCall = false)
    {
        // Auto-join guilds skip the request-limit check and go straight to a confirmation;
        // approval guilds are checked against the limit first.
        string guildName = uGuild.Name;

        // 即入れるの場合
        if (isAutoJoin)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(
                new BaseContext.Callback[] {
                    new BaseContext.Callback(CallApplyGuild)
                }), new object[] { string.Format(GameDefine.JOIN_GUILD_IMMEDIATELY_CONFIRM_TITLE, guildName),
                GameDefine.JOIN_GUILD_IMMEDIATELY_CONFIRM_MSG,
               GameDefine.JOIN_IMMEDIATELY_CONFIRM_YES,
               GameDefine.JOIN_IMMEDIATELY_CONFIRM_NO});
        }
        else // 申請中
        {
            // 確認
            if (!ValidateJoinGuild())
            {
                return;
            }

            // 自動取り消しday
            int day = 0;
            if (guildConfig != null)
            {
                // AutoCancelApplyDay fills the message of the approval dialog; it is 0 when the
                // config is missing.
                day = guildConfig.AutoCancelApplyDay;
            }

            if (!isErrorCall)
            {
                // The title shows the remaining request slots as RequestSetting -
                // UserRequestCount; with a limit of 3 and 1 pending request it shows 2.
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(
                new BaseContext.Callback[]
                {
                    new BaseContext.Callback(CallApplyGuild)
                }), new object[] { string.Format(GameDefine.JOIN_GUILD_APPROVE_CONFIRM_TITLE, guildName, RequestSetting - UserRequestCount),
                 string.Format(GameDefine.JOIN_GUILD_APPROVE_CONFIRM_MSG, day),
                 GameDefine.JOIN_GUILD_APPROVE_CONFIRM_YES,
                 GameDefine.JOIN_GUILD_APPROVE_CONFIRM_NO});
            }
            else
            {
                // With isErrorCall the same confirmation is shown under a title saying the guild
                // switched to approval; confirming still runs CallApplyGuild.
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(
                 new BaseContext.Callback[]
                 {
                    new BaseContext.Callback(CallApplyGuild)
                 }), new object[] { string.Format(GameDefine.JOIN_GUILD_ERROR_GUILD_CHANGE_STATUS_TO_APPROVE, guildName, RequestSetting - UserRequestCount),
                 string.Format(GameDefine.JOIN_GUILD_APPROVE_CONFIRM_MSG, day),
                 GameDefine.JOIN_GUILD_APPROVE_CONFIRM_YES,
                 GameDefine.JOIN_GUILD_APPROVE_CONFIRM_NO});
            }
        }
    }

    /// <summary>
    /// ギルド参加をタップ
    /// </summary>
    public void OnClickApply()
    {
        // タップ機能
        if (CurUserGuild != null)
        {
            // The guild's current IsAutoJoin chooses the dialog, and CallApplyGuild later sends
            // the same flag to the server.
            CheckCallAPIJoin(CurUserGuild, CurUserGuild.IsAutoJoin);
        }
    }

    /// <summary>
    /// ギルド参加を取消
    /// </summary>
    public void OnClickCancelApply()
    {
        // タップ機能
        if (CurUserGuild != null)
        {
            // Confirming runs CallCancelApplyGuild; the dialog message is left empty.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(
               new BaseContext.Callback[] {
                    new BaseContext.Callback(CallCancelApplyGuild)
               }), new object[] { string.Format(GameDefine.CANCEL_JOIN_GUILD_REQUEST_CONFIRM_TITLE, CurUserGuild.Name),
               string.Empty,
               GameDefine.CANCEL_JOIN_GUILD_REQUEST_CONFIRM_YES,
               GameDefine.CANCEL_JOIN_GUILD_REQUEST_CONFIRM_NO});
        }
    }

    /// <summary>
    /// ギルド概要をタップ
    /// </summary>
    public void OnClickGuildInfo()
    {
        if (CurUserGuild != null)
        {
            SceneManager.Instance.ShowLoading(true, true);
            // On success the guild, the isApply flag and this controller are passed as arguments
            // to the SCENE_GUILD_INFO state.
            guildService.GetGuildInfo(CurUserGuild.GuildId, GetGuildSuccessCallBack, GetGuildErrorCallBack);
        }
    }

    /// <summary>
    /// ギルドに参加
    /// </summary>
    private void CallApplyGuild(params object[] args)
    {
        // 申請機能
        SceneManager.Instance.ShowLoading(true, true);
        // Results arrive in ApplySuccessCallBack or ApplyErrorCallBack, each of which hides the
        // loading overlay shown here.
        guildService.JoinGuild(CurUserGuild.GuildId, CurUserGuild.IsAutoJoin, ApplySuccessCallBack, ApplyErrorCallBack);
    }

    /// <summary>
    /// 取りやめギルドに参加
    /// </summary>
    private void CallCancelApplyGuild(params object[] args)
    {
        // 申請機能
        SceneManager.Instance.ShowLoading(true, true);
        guildService.CancelRequestGuild(CurUserGuild.GuildId, CancelApplyGuildSuccess, CancelApplyGuildFail);
    }

    /// <summary>
    /// ギルドに参加成功
    /// </summary>
    /// <param name="userGuild"></param>
    /// <param name="autoJoin"></param>
    private void ApplySuccessCallBack(AppData.UserGuild userGuild, bool autoJoin)
    {
        // An immediate join sends the player to the guild top scene after OK. Otherwise the
        // request is pending, and OK either returns to the no-guild scene on the matching tab,
        // from the detail screen, or refreshes the recommend or search list.
        if (userGuild != null && autoJoin)
        {
            SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.JOIN_GUILD_IMMEDIATELY_SUCCESS, userGuild.Name),
                args => SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP));
        }
        else
        {
            // Takes the name from CurUserGuild because userGuild may be null on this branch.
            SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.JOIN_GUILD_APPROVE_SUCCESS, CurUserGuild.Name), args =>
            {
                if (controllerType == ControllerTypeEnum.RECOMMEND && recommendController != null)
                {
                    if (GuildInfoView != null)
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD, mainController.IsFromGuildTop, SceneNoneGuildViewModel.GuildTab.Recommend);
                    }
                    else
                    {
                        recommendController.OnRecommendTab();
                    }
                }
                else if (controllerType == ControllerTypeEnum.SEARCH && searchController != null)
                {
                    if (GuildInfoView != null)
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD, mainController.IsFromGuildTop, SceneNoneGuildViewModel.GuildTab.Search);
                    }
                    else
                    {
                        searchController.OnClickSearch();
                    }
                }
            });
        }

        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// ギルドに参加失敗
    /// </summary>
    /// <param name="statusCode"></param>
    /// <param name="message"></param>
    private void ApplyErrorCallBack(int statusCode, string message)
    {
        // Each known status code gets its own message; any other code shows the generic connection
        // error instead of statusCode. ValidateJoinGuild also calls this directly with
        // GUILD_USER_MAX_REQUEST.
        if (statusCode == GameDefine.GUILD_MAX_MEMBER)
        {
            // After OK the detail screen, when present, reloads its guild data.
            SceneManager.Instance.ShowMessageDialog(string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_FULL_MEMBER, CurUserGuild.Name), call =>
            {
                if (GuildInfoView != null)
                {
                    GuildInfoView.ReloadDataGuild();
                }
            });
        }
        else if (statusCode == GameDefine.GUILD_USER_MAX_REQUEST)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_OVER_USER_MAX_REQUEST, CurUserGuild.Name));
        }
        else if (statusCode == 1016 || statusCode == GameDefine.GUILD_ALREADY_JOIN)
        {
            // 1016 is handled the same as GUILD_ALREADY_JOIN: after OK the player goes to the
            // guild top scene.
            SceneManager.Instance.ShowMessageDialog(string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_ALREADY_JOIN, CurUserGuild.Name),
                 args => SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP));
        }
        else if (statusCode == GameDefine.MEMBER_EXIST_REQUEST)
        {
            // Shows the same already-joined text as above but stays on the current screen.
            SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.JOIN_GUILD_ERROR_ALREADY_JOIN, CurUserGuild.Name));
        }
        else if (statusCode == GameDefine.GUILD_NOT_EXISTS)
        {
            SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.JOIN_GUILD_ERROR_NOT_EXIST_GUILD, CurUserGuild.Name));
        }
        else if (statusCode == GameDefine.GUILD_MAX_REQUEST)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_OVER_GUILD_MAX_REQUEST, CurUserGuild.Name));
        }
        else if (statusCode == GameDefine.GUILD_CHANGE_STATUS_APPROVE)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_GUILD_CHANGE_STATUS_TO_APPROVE, CurUserGuild.Name));
        }
        else if (statusCode == GameDefine.GUILD_CHANGE_STATUS_IMMEDIATELY)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_GUILD_CHANGE_STATUS_TO_IMMEDIATELY, CurUserGuild.Name));
        }
        else if (statusCode == GameDefine.GUILD_LIMIT_USER_LEFT_GUILD)
        {
            // Uses the guild message dialog with a fixed title and message; no guild name is
            // inserted.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_GUILD, null, new object[] { GameDefine.JOIN_GUILD_ERROR_LIMIT_USER_LEFT_GUILD_TITLE, GameDefine.JOIN_GUILD_ERROR_LIMIT_USER_LEFT_GUILD_MSG });
        }
        else
        {
            SceneManager.Instance.ShowApiError((int)Error.CONNECTION);
        }

        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// ギルド詳細取得成功
    /// </summary>
    /// <param name="userGuild">User guild</param>
    /// <param name="isApply">isApply</param>
    private void GetGuildSuccessCallBack(AppData.UserGuild userGuild, bool isApply)
    {
        if (userGuild != null)
        {
            // A null guild only hides the loading overlay, with no message.
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_INFO, userGuild, isApply, this);
        }

        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// ギルド詳細取得失敗
    /// </summary>
    /// <param name="statusCode">statusCode</param>
    /// <param name="message">message</param>
    private void GetGuildErrorCallBack(int statusCode, string message)
    {
        // Both not-exist codes show the same message; any other failure just closes the loading
        // overlay.
        if (statusCode == GameDefine.GUILD_INFO_ERROR_NOT_EXIST || statusCode == GameDefine.GUILD_NOT_EXISTS)
        {
            SceneManager.Instance.ShowMessageDialog(string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_NOT_EXIST_GUILD, CurUserGuild.Name));
        }

        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// ギルド申請済取消成功
    /// </summary>
    private void CancelApplyGuildSuccess()
    {
        bool isSwitch = false;
        SceneManager.Instance.ShowMessageDialog(" ", GameDefine.CANCEL_JOIN_GUILD_REQUEST_SUCCESS, args =>
        {
            if (GuildInfoView != null)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD, mainController.IsFromGuildTop, SceneNoneGuildViewModel.GuildTab.Apply);
                isSwitch = true;
            }
        });
        SceneManager.Instance.HideLoading();

        // When no scene switch has been recorded, the list the cancel came from is refreshed: the
        // apply tab for LIST_APPLY, the search for SEARCH; RECOMMEND has no refresh here.
        if (!isSwitch)
        {
            if (controllerType == ControllerTypeEnum.LIST_APPLY && listApplyController != null)
            {
                listApplyController.OnApplyGuildTab();
            }
            else if (controllerType == ControllerTypeEnum.SEARCH && searchController != null)
            {
                searchController.OnClickSearch();
            }
        }
    }

    /// <summary>
    /// ギルド申請取消失敗
    /// </summary>
    /// <param name="statusCode">statusCode</param>
    /// <param name="msg">message</param>
    private void CancelApplyGuildFail(int statusCode, string msg)
    {
        if (statusCode == 1016 || statusCode == GameDefine.GUILD_ALREADY_JOIN)
        {
            // The player is shown the join-success message and sent to the guild top scene after
            // OK.
            SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.NOTIFY_JOIN_GUILD_SUCCESS, CurUserGuild.Name),
                args => SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP));
        }
        else if (statusCode == 1023)
        {
            // xử lý khi huy dơn đăng ký nhưng chưa dăng ký xong
            CancelApplyGuildSuccess();
        }
        else
        {
            SceneManager.Instance.ShowApiError(statusCode);
        }

        // Runs after every branch, including 1023, where CancelApplyGuildSuccess has already
        // hidden the overlay once.
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// ControllerTypeEnum
    /// </summary>
    public enum ControllerTypeEnum
    {
        /// <summary>
        /// Each value pairs with one module field: RECOMMEND with recommendController, SEARCH with
        /// searchController, LIST_APPLY with listApplyController.
        /// </summary>
        RECOMMEND,
        SEARCH,
        LIST_APPLY
    }
}
