/*
 * Shows the guild member management screen. It fetches the signed-in user's guild members and
 * pending join requests from GuildService, sorts them by the chosen SortGuild, and fills
 * listGuildMemberContext one row per frame for data binding. Row buttons for approve, deny, kick,
 * retire submaster and info store the tapped row in gmc and open a confirm dialog; on confirmation
 * they call GuildService. The success and error callbacks then show a result dialog and either
 * reload the list, keeping the scroll offset in localY, or switch scenes. Changing the sort also
 * restarts a LeanTween alpha loop that drives the sort label properties.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using UnityEngine;
using UnityEngine.UI;

public class SceneGuildMembersManageViewModel : SceneContext
{

    #region Properties

    /// <summary>
    /// Bound rows, holding members and join requests wrapped as GuildMemberContext; the list is
    /// cleared and rebuilt on every load.
    /// </summary>
    public ObservableCollection<Guild.GuildMemberContext> listGuildMemberContext = new ObservableCollection<Guild.GuildMemberContext>();
    SortGuild _sortGuild;
    /// <summary>
    /// The setter runs CheckSortText before notifying, so SortText and the label alphas are already
    /// updated when bound views react to the new sort.
    /// </summary>
    public SortGuild SortGuild
    {
        set
        {
            _sortGuild = value;
            CheckSortText();
            NotifyProperty("SortGuild", _sortGuild);
        }
        get
        {
            return _sortGuild;
        }
    }

    string _sortText;
    public string SortText
    {
        set
        {
            _sortText = value;
            NotifyProperty("SortText", _sortText);
        }
        get
        {
            return _sortText;
        }
    }
    /// <summary>
    /// Member count text in the form members/maximum. For example, 12 members with MaxGuildMemberUI
    /// returning 30 gives "12/30". It is only written when the member list is non-empty, so an
    /// empty result keeps the previous text.
    /// </summary>
    string _guildAmoMembers;
    public string GuildAmoMembers
    {
        set
        {
            _guildAmoMembers = value;
            NotifyProperty("GuildAmoMembers", _guildAmoMembers);
        }
        get
        {
            return _guildAmoMembers;
        }
    }

    /// <summary>
    /// True when the signed-in user's own row has the SUBMASTER role; left unchanged when that user
    /// is not found in the loaded rows.
    /// </summary>
    bool _isSub;
    public bool IsSub
    {
        set
        {
            _isSub = value;
            NotifyProperty("IsSub", _isSub);
        }

        get
        {
            return _isSub;
        }
    }

    /// <summary>
    /// Scroll content whose anchored y is saved into localY before reloads and hides, and restored
    /// after a load.
    /// </summary>
    public RectTransform scrollView;
    public ScrollRectThreshold ScrollRectThreshold;
    /// <summary>
    /// Saved vertical scroll offset; PassParams with arguments and a sort change reset it to 0, so
    /// those paths start at the top.
    /// </summary>
    public float localY = 0;

    private AppData.UserGuild userGuild;
    /// <summary>
    /// Row chosen by the latest click handler. The confirm and result callbacks read its UserId and
    /// NickName, so each action path must set it before its confirm dialog opens.
    /// </summary>
    private Guild.GuildMemberContext gmc;


    bool _isReadyShow;
    /// <summary>
    /// False while a load is in flight; set true by whichever of the completion, error or no-guild
    /// branches ends the load.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }


    #endregion

    #region Override

    /// <summary>
    /// Any non-empty argument array resets the scroll to the top; null or empty arrays keep the
    /// offset saved by AfterHide.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null)
        {
            if (args.Length > 0)
            {
                localY = 0;
            }
        }
    }

    /// <summary>
    /// Each show starts on the LastLogin sort, which also stops the label alpha loop, then marks
    /// the screen not ready and loads.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        this.SortGuild = SortGuild.LastLogin;
        _isReadyShow = false;
        LoadData();
    }

    /// <summary>
    /// With a cached guild, shows a blocking loading overlay and requests its members; the request
    /// ends in OnGetMembersComplete or OnGetMembersErr, both of which hide the overlay. Without a
    /// cached guild, shows the kick message, moves to the no-guild scene when it closes, and marks
    /// ready at once.
    /// </summary>
    public void LoadData()
    {

        userGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (userGuild != null)
        {
            SceneManager.Instance.ShowLoading(true, true);
            SF.Get<GuildService>().ListGuildMember(userGuild.GuildId, OnGetMembersComplete, OnGetMembersErr);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, (args) =>
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
            });
            _isReadyShow = true;
        }
    }

    private void OnGetMembersComplete(List<AppData.UserGuildMember> list, List<AppData.UserGuildMemberRequest> listRequest)
    {
        StartCoroutine(LoadMembersAction(list, listRequest));
    }

    /// <summary>
    /// Rows are built in order: members first, then join requests, then sorted by SortGuild with
    /// the most recent LastPlayDate breaking ties. LINQ ordering is stable, so rows equal on both
    /// keys keep members ahead of requests.
    /// </summary>
    IEnumerator LoadMembersAction(List<AppData.UserGuildMember> list, List<AppData.UserGuildMemberRequest> listRequest)
    {
        // Clearing first drops the rows of an earlier load, so reloads do not duplicate entries.
        listGuildMemberContext.Clear();
        List<Guild.GuildMemberContext> listGMC = new List<Guild.GuildMemberContext>();
        if (list != null && list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                listGMC.Add(new Guild.GuildMemberContext(list[i]));
            }
            GuildAmoMembers = list.Count.ToString() + "/" + SF.Get<GuildService>().MaxGuildMemberUI(userGuild.IsNewbieGuild).ToString();
        }
        if (listRequest != null && listRequest.Count > 0)
        {
            for (int i = 0; i < listRequest.Count; i++)
            {
                listGMC.Add(new Guild.GuildMemberContext(listRequest[i]));
            }
        }
        if (listGMC != null && listGMC.Count > 0)
        {
            // No default branch: an unmapped SortGuild leaves the member-then-request order as it
            // is.
            switch (this.SortGuild)
            {
                case SortGuild.LastLogin:
                    // Ascending MemberRoleLastLogin groups rows by that key first; within each
                    // group, recency decides the order.
                    listGMC = listGMC.OrderBy(s => s.MemberRoleLastLogin)
                                   .ThenByDescending(s => s.UserInfoCommon.LastPlayDate)
                                   .ToList();
                    break;
                case SortGuild.CheckIn:
                    listGMC = listGMC.OrderByDescending(s => s.ChekInTime)
                            .ThenByDescending(s => s.UserInfoCommon.LastPlayDate)
                                   .ToList();
                    break;
                case SortGuild.Join:
                    listGMC = listGMC.OrderBy(s => s.MemberRole)
                                  .ThenBy(s => s.JoinAt)
                    .ThenByDescending(s => s.UserInfoCommon.LastPlayDate)
                                   .ToList();
                    break;
                case SortGuild.Rank:
                    listGMC = listGMC.OrderByDescending(s => s.UserInfoCommon.Rank)
                    .ThenByDescending(s => s.UserInfoCommon.LastPlayDate)
                                   .ToList();
                    break;
                case SortGuild.Class:
                    listGMC = listGMC.OrderBy(s => s.UserInfoCommon.ArenaClass)
                    .ThenByDescending(s => s.UserInfoCommon.LastPlayDate)
                                   .ToList();
                    break;
                case SortGuild.GooJob:
                    listGMC = listGMC.OrderByDescending(s => s.UserInfoCommon.GoodJob)
                    .ThenByDescending(s => s.UserInfoCommon.LastPlayDate)
                                   .ToList();
                    break;
            }


            // Finds the signed-in user's row. Under LastLogin it is taken out of the sorted list
            // so it can be pinned at the top; under other sorts it stays where the sort put it.
            AppData.UserGuildMember myself = null;
            AppData.UserInfo userinfo = SF.Get<UserInfoService>().FindOne();
            if (userinfo != null)
            {
                int indexRemoveGMC = -1;
                for (int i = 0; i < listGMC.Count; i++)
                {
                    // Matches on UserId, and the first match wins.
                    if (listGMC[i].UserId == userinfo.Id)
                    {
                        indexRemoveGMC = i;
                        myself = listGMC[i].UserGuildMember;
                        break;
                    }
                }
                if (indexRemoveGMC != -1 && this.SortGuild == SortGuild.LastLogin)
                {
                    listGMC.RemoveAt(indexRemoveGMC);
                }
            }

            if (myself != null)
            {
                if (this.SortGuild == SortGuild.LastLogin)
                {
                    // Pinned row is re-wrapped from the member record, so it is a new context
                    // rather than the removed one.
                    listGuildMemberContext.Add(new Guild.GuildMemberContext(myself));
                    // Each yield lets a frame pass between added rows, so the bound row views are
                    // created across frames instead of all at once.
                    yield return 0;
                }
                IsSub = myself.Role == GuildMemberRoleEnum.SUBMASTER;
            }

            for (int i = 0; i < listGMC.Count; i++)
            {
                listGuildMemberContext.Add(listGMC[i]);
                yield return 0;
            }
        }
        // Scroll momentum is stopped before the position is set, so leftover inertia does not move
        // the list away from the restored offset.
        if (ScrollRectThreshold != null)
        {
            ScrollRectThreshold.StopMovement();
        }
        yield return 0;
        // The saved offset is only restored when there are more than five rows. For example, with
        // 4 rows y becomes 0; with 12 rows y becomes localY.
        scrollView.anchoredPosition = new Vector2(0.0f, listGuildMemberContext.Count > 5 ? localY : 0.0f);
        SceneManager.Instance.HideLoading();
        _isReadyShow = true;
    }

    /// <summary>
    /// Shows the kick dialog only when GuildService reports that the user is not in a guild. Other
    /// failures just end loading and leave the previous rows in place.
    /// </summary>
    private void OnGetMembersErr(int status, string meassge)
    {
        if (!SF.Get<GuildService>().IsInGuild())
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, (arg) =>
           {
               SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
           });
        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// Opens the sort dialog preset to the current sort; the chosen value comes back through
    /// OnClickChangeSort.
    /// </summary>
    public void OnClickSort()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_SORT_MEMBER_GUILD, DialogContext.CreateCallBacks(OnClickChangeSort), this.SortGuild);
    }
    /// <summary>
    /// Ignores the call unless exactly one argument arrives; that argument is cast directly to
    /// SortGuild. The list then reloads from the top.
    /// </summary>
    public void OnClickChangeSort(params object[] args)
    {
        if (args != null && args.Length == 1)
        {
            this.SortGuild = (SortGuild)args[0];
            /// SET localY for set position0
            localY = 0;
            LoadData();
        }
    }
    /// <summary>
    /// Maps each SortGuild to its label text, then resets the alpha loop; an unmapped value keeps
    /// the previous text.
    /// </summary>
    void CheckSortText()
    {
        switch (this.SortGuild)
        {
            case SortGuild.LastLogin:
                SortText = GameDefine.LAST_LOGIN_GUILD_TEXT;
                break;
            case SortGuild.CheckIn:
                SortText = GameDefine.CHECK_IN_GUILD_TEXT;
                break;
            case SortGuild.Join:
                SortText = GameDefine.JOIN_GUILD_TEXT;
                break;
            case SortGuild.Rank:
                SortText = GameDefine.RANK_GUILD_TEXT;
                break;
            case SortGuild.Class:
                SortText = GameDefine.CLASS_GUILD_TEXT;
                break;
            case SortGuild.GooJob:
                SortText = GameDefine.GOOD_JOB_GUILD_TEXT;
                break;
        }

        CheckTweenAlpha();
    }


    //Approve
    public void OnClickApprove(BindingContext data)
    {
        // DataInstance is cast to GuildMemberContext, so this handler must be bound to rows of
        // listGuildMemberContext.
        gmc = (Guild.GuildMemberContext)data.DataInstance;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(OnClickApproveConfirmOK), string.Format(GameDefine.APPROVE_MEMBER_CONFIRM, gmc.NickName), string.Empty, GameDefine.APPROVE_R, GameDefine.APPROVE_B);
    }
    public void OnClickApproveConfirmOK(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        // Uses the gmc stored by OnClickApprove; the result goes to OnApproveComplete or
        // OnApproveOrr.
        SF.Get<GuildService>().ApproveJoinGuild(gmc.UserId, OnApproveComplete, OnApproveOrr);
    }

    /// <summary>
    /// Status 1020 and 1004 end in the no-guild scene. Status 1023, 1016 and 1001 show a message
    /// and then reload, keeping the scroll offset. Status 1022 shows a message and then opens the
    /// guild menu. Any other status only hides the overlay.
    /// </summary>
    private void OnApproveOrr(int status, string message)
    {
        SceneManager.Instance.HideLoading();
        switch (status)
        {
            /// Neu da bi remo
            case 1020:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.GUILD_MEMBER_NOT_EXIST_IN_GUILD_EDIT_ROLE, gmc.NickName), (arg) =>
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
                });
                break;
            case 1023:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.APPROVE_MEMBER_NOT_EXISTS_REQUEST_MESSAGE, gmc.NickName), OnClickLoadData);
                break;
            //Neu dã lam thao tac truoc thi reload lai
            case 1016:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.DENY_MEMBER_FISNISH, gmc.NickName), OnClickLoadData);
                break;
            case 1001:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.APPROVE_GUILD_MAX_MEMBER, gmc.NickName), OnClickLoadData);
                break;
            case 1004:
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
                break;
            case 1022:
                SceneManager.Instance.ShowMessageDialog(" ", "サブマスターを解任されているため、\n変更することができません。", OnClickMoveToMenu);
                break;
        }
    }

    /// <summary>
    /// After the dialog closes, reloads through OnClickLoadData, which keeps the current scroll
    /// offset.
    /// </summary>
    void OnApproveComplete()
    {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.APPROVE_MEMBER_FISNISH, gmc.NickName), OnClickLoadData);
    }


    // deny
    public void OnClickDeny(BindingContext data)
    {
        gmc = (Guild.GuildMemberContext)data.DataInstance;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(OnClickDenyConfirmOK), string.Format(GameDefine.DENY_MEMBER_CONFIRM, gmc.NickName), string.Empty, GameDefine.DENY_R, GameDefine.DENY_B);
    }
    public void OnClickDenyConfirmOK(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        // The result goes to OnDenyComplete or OnDenyErr.
        SF.Get<GuildService>().DenyJoinGuild(gmc.UserId, OnDenyComplete, OnDenyErr);
    }
    /// <summary>
    /// Status 1023 reloads directly without a dialog, saving the scroll offset first. Status 1020
    /// and 1004 lead to the no-guild scene, 1016 reloads after a message, and 1022 goes to the
    /// guild menu. Any other status only hides the overlay.
    /// </summary>
    private void OnDenyErr(int status, string message)
    {
        SceneManager.Instance.HideLoading();
        switch (status)
        {
            case 1020:
                SceneManager.Instance.ShowMessageDialog(" ", "ギルドから追放されているため、\n変更することができません。", OnClickMoveNone);
                break;
            case 1023:
                localY = scrollView.anchoredPosition.y;
                LoadData();
                break;
            //Tu choi roi
            case 1016:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.DENY_MEMBER_FISNISH, gmc.NickName), OnClickLoadData);
                break;
            case 1004:
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
                break;
            case 1022:
                SceneManager.Instance.ShowMessageDialog(" ", "サブマスターを解任されているため、\n変更することができません。", OnClickMoveToMenu);
                break;
        }
    }
    /// <summary>
    /// Unlike approve and kick, a successful deny reloads at once without a result dialog.
    /// </summary>
    void OnDenyComplete()
    {
        SceneManager.Instance.HideLoading();
        // xu ly dieu chinh vi tri scroll sau khi xoa item
        localY = scrollView.anchoredPosition.y;
        LoadData();
    }


    // Kick member
    public void OnClickKick(BindingContext data)
    {
        gmc = (Guild.GuildMemberContext)data.DataInstance;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(OnClickKickConfirmOK), string.Format(GameDefine.KICK_MEMBER_CONFIRM, gmc.NickName), string.Empty, GameDefine.KICK_MEMBER_R, GameDefine.KICK_MEMBER_B);
    }
    public void OnClickKickConfirmOK(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        // Kick failures are handled by OnErr.
        SF.Get<GuildService>().RemoveMemberGuild(gmc.UserId, OnKickMemberComplete, OnErr);
    }
    void OnKickMemberComplete()
    {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.KICK_MEMBER_FINISH, gmc.NickName), OnClickLoadData);
    }
    // Xoa sub
    public void OnClickDenySub(BindingContext data)
    {
        gmc = (Guild.GuildMemberContext)data.DataInstance;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(OnClickDenySubConfirmOK), string.Format(GameDefine.GUILD_DENY_SUB_CONFIRM, gmc.NickName), string.Empty, GameDefine.REMOVE_SUB_R, GameDefine.REMOVE_SUB_B);
    }
    public void OnClickDenySubConfirmOK(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        // RetireSubmaster is called without a user id; gmc only supplies the nickname for the
        // success dialog.
        SF.Get<GuildService>().RetireSubmaster(OnDenySubComplete, OnDenySubErr);
    }
    /// <summary>
    /// After success the screen moves to the guild menu instead of reloading.
    /// </summary>
    void OnDenySubComplete()
    {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.GUILD_DENY_SUB_FISNISH, gmc.NickName), OnClickMoveMenu);
    }

    public void OnClickMoveToMenu(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
    }

    // info
    public void OnClickInfo(BindingContext data)
    {
        gmc = (Guild.GuildMemberContext)data.DataInstance;
        // Passes the row's user info, the cached guild and the current count text to the member
        // info scene.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MEMBER_INFO, gmc.UserInfoCommon, userGuild, GuildAmoMembers);
    }


    /// <summary>
    /// Status 1020 reloads after a message; 1033 and 1022 move to the guild menu after a message;
    /// any other status only hides the overlay.
    /// </summary>
    private void OnErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        switch (status)
        {
            //1020: ko ton tai guild member
            case 1020:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.GUILD_MEMBER_NOT_EXIST_IN_GUILD_EDIT_ROLE, gmc.NickName), OnClickLoadData);
                break;
            //1033 : da lai thanh vien
            case 1033:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.GUILD_REMOVE_SUB_IS_MEMBER, gmc.NickName), OnClickMoveMenu);
                break;
            case 1022:
                SceneManager.Instance.ShowMessageDialog(" ", "サブマスターを解任されているため、\n変更することができません。", OnClickMoveMenu);
                break;
        }
    }

    /// <summary>
    /// Returns the configured MaxSubMain, or 30 when no GuildConfig is available.
    /// </summary>
    private int GetMaxSub()
    {
        int max = 30;
        AppData.GuildConfig guildConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.GuildConfig>();
        if (guildConfig != null)
        {
            max = guildConfig.MaxSubMain;
        }

        return max;
    }
    /// <summary>
    /// Status 1020 moves to the no-guild scene. Status 1033 and 1022 show the same message built
    /// from the guild name and then open the guild menu.
    /// </summary>
    private void OnDenySubErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        switch (status)
        {
            case 1020:
                SceneManager.Instance.ShowMessageDialog(" ", "ギルドから追放されているため、\n変更することができません。", OnClickMoveNone);
                break;
            //1033 : sub ko phai la sub
            case 1033:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format("<color=#E0B340FF>{0}</color>\nすでに解任されています。", userGuild.Name), OnClickMoveMenu);
                break;
            case 1022:
                SceneManager.Instance.ShowMessageDialog(" ", string.Format("<color=#E0B340FF>{0}</color>\nすでに解任されています。", userGuild.Name), OnClickMoveMenu);
                break;
        }
    }
    /// <summary>
    /// Dialog-close callback that saves the current scroll offset before reloading, so the rebuilt
    /// list returns to the same position when it has more than five rows.
    /// </summary>
    public void OnClickLoadData(params object[] args)
    {
        localY = scrollView.anchoredPosition.y;
        LoadData();
    }

    public void OnClickMoveMenu(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
    }
    public void OnClickMoveNone(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
    }
    #endregion
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    /// <summary>
    /// Alpha of the last-login sort label, from 0 to 1, set by CheckTweenAlpha and animated by
    /// AlphaExpire.
    /// </summary>
    float _alPhaValueLastLogin;
    public float AlPhaValueLastLogin
    {
        set
        {
            _alPhaValueLastLogin = value;
            NotifyProperty("AlPhaValueLastLogin", value);
        }

        get
        {
            return _alPhaValueLastLogin;
        }
    }
    /// <summary>
    /// Alpha of the check-in sort label, from 0 to 1, set by CheckTweenAlpha and animated by
    /// AlphaExpire.
    /// </summary>
    float _alPhaValueCheckIn;
    public float AlPhaValueCheckIn
    {
        set
        {
            _alPhaValueCheckIn = value;
            NotifyProperty("AlPhaValueCheckIn", value);
        }

        get
        {
            return _alPhaValueCheckIn;
        }
    }

    /// <summary>
    /// One cycle lasts 3 seconds. The check-in alpha fades 0 to 1 and back, then the last-login
    /// alpha does the same; each tween runs 0.6 s, followed by a 0.75 s wait. The coroutine
    /// restarts itself by name, so StopCoroutine with the same name string can end the loop.
    /// </summary>
    IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0.0f, 1, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.75f);
        LeanTween.value(gameObject, 1, 0.0f, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.75f);
        LeanTween.value(gameObject, 0.0f, 1, 0.6f).setOnUpdate(UpdateAlPhaValueLastLogin);
        yield return new WaitForSeconds(0.75f);
        LeanTween.value(gameObject, 1, 0.0f, 0.6f).setOnUpdate(UpdateAlPhaValueLastLogin);
        yield return new WaitForSeconds(0.75f);
        StartCoroutine("AlphaExpire");
    }

    void UpdateValue(float val)
    {
        AlPhaValueCheckIn = val;
    }
    void UpdateAlPhaValueLastLogin(float val)
    {
        AlPhaValueLastLogin = val;
    }

    /// <summary>
    /// Any sort other than LastLogin restarts the loop with the check-in label visible and the
    /// last-login label hidden. LastLogin stops the loop and shows only the last-login label.
    /// Stopping the coroutine and cancelling the gameObject's tweens first keeps two loops or
    /// tweens from writing the alphas at the same time.
    /// </summary>
    void CheckTweenAlpha()
    {

        if (this.SortGuild != SortGuild.LastLogin)
        {
            StopCoroutine("AlphaExpire");
            LeanTween.cancel(gameObject);
            AlPhaValueLastLogin = 0;
            AlPhaValueCheckIn = 1;
            StartCoroutine("AlphaExpire");
        }
        else
        {
            StopCoroutine("AlphaExpire");
            LeanTween.cancel(gameObject);
            AlPhaValueLastLogin = 1f;
            AlPhaValueCheckIn = 0f;
        }
    }

    /// <summary>
    /// Stops the alpha loop and saves the scroll offset for the next show, unless PassParams resets
    /// it. It also asks GuildService to record that the member requests were seen.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        StopCoroutine("AlphaExpire");
        localY = scrollView.anchoredPosition.y;
        SF.Get<GuildService>().SetLastTimeSeeMemberRewquest();
        
    }

}
