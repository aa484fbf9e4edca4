/*
 * Backs a guild role management screen: it fetches the current guild's members, sorts them by a
 * user-chosen key into the bound listGuildMembers collection, and lets the viewer promote a member
 * to sub master, dismiss a sub master or hand over the master role. Each role action runs in three
 * steps: a click handler stores the chosen member in ugm and opens a confirm dialog, the confirm
 * callback sends the request, and the result callbacks show a message that either reloads the list
 * or switches scene. Every server call here is wrapped by ShowLoading and HideLoading. BeforeShow
 * resets _isReadyShow, and each load outcome sets it again. Changing the sort key also restarts a
 * looping tween that blinks two bound alpha values.
 */
using System.Collections.Generic;
using UnityEngine;
using AppData;
using System.Linq;
using Foundation.Databinding.Model;
using System.Collections;

public class SceneGuildRoleManageViewModel : SceneContext
{
    public SceneGuildRoleManageViewModel() { }

    /// <summary>
    /// Bound list shown on screen; it is rebuilt in full on each successful load, so it reflects
    /// only the last sort chosen and, for the LastLogin sort, starts with the viewer's own entry.
    /// </summary>
    public ObservableCollection<UserGuildMember> listGuildMembers = new ObservableCollection<UserGuildMember>();
    private SortGuild _sortGuild;
    private string _sortText;
    private string _guildAmoMembers;
    private bool _isReadyShow;
    /// <summary>
    /// Scroll content whose anchoredPosition is reset to zero after each load, so the view returns
    /// to the top of the freshly sorted list.
    /// </summary>
    public RectTransform scrollView;
    private UserGuild userGuild;
    /// <summary>
    /// Member picked by the last promote, dismiss or change-master click; the confirm and result
    /// callbacks read it later, so it must still be that member until the result dialog has been
    /// shown.
    /// </summary>
    private UserGuildMember ugm;
    /// <summary>
    /// Values behind AlPhaValueLastLogin and AlPhaValueCheckIn; the LastLogin sort pins them at 1
    /// and 0, and other sorts blink them through AlphaExpire.
    /// </summary>
    private float _alPhaValueLastLogin;
    private float _alPhaValueCheckIn;

    public SortGuild SortGuild
    {
        get
        {
            return _sortGuild;
        }
        set
        {
            // CheckSortText runs before the notification, so SortText and the alpha tweens are
            // already updated when bindings react to SortGuild.
            _sortGuild = value;
            CheckSortText();
            NotifyProperty("SortGuild", _sortGuild);
        }
    }

    public string SortText
    {
        get
        {
            return _sortText;
        }
        set
        {
            _sortText = value;
            NotifyProperty("SortText", _sortText);
        }
    }

    public string GuildAmoMembers
    {
        get
        {
            return _guildAmoMembers;
        }
        set
        {
            _guildAmoMembers = value;
            NotifyProperty("GuildAmoMembers", _guildAmoMembers);
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Setting the sort through the property rather than the field also refreshes SortText and
        // stops any blinking left from a previous visit; each visit starts on LastLogin.
        SortGuild = global::SortGuild.LastLogin;
        // Cleared before LoadData so the screen waits for the fetch; every outcome of LoadData
        // sets it back to true.
        _isReadyShow = false;
        LoadData();
    }

    public void LoadData()
    {
        // A null result means the local data holds no guild for this user; the kick notice is then
        // shown, and closing it switches to the no-guild scene instead of fetching.
        userGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (userGuild != null)
        {
            SceneManager.Instance.ShowLoading(true, true);
            SF.Get<GuildService>().ListGuildMember(userGuild.GuildId, OnGetMembersComplete, OnGetMembersErr);
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, GameDefine.KICK_GUILD_MESSAGE, (object[] args) =>
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
            });
            // Set right away here because no request is pending, letting the screen show behind
            // the dialog.
            _isReadyShow = true;
        }
    }

    private void OnGetMembersComplete(List<UserGuildMember> list, List<UserGuildMemberRequest> listRequest)
    {
        // Cleared before the count check, so an empty or null result leaves the list empty while
        // GuildAmoMembers keeps its previous text.
        listGuildMembers.Clear();
        if (list != null && list.Count > 0)
        {
            // Count over cap, e.g. 12 members and a cap of 30 from MaxGuildMemberUI give "12/30";
            // the cap depends on whether the guild is a newbie guild.
            GuildAmoMembers = (list.Count).ToString() + "/" + SF.Get<GuildService>().MaxGuildMemberUI(userGuild.IsNewbieGuild).ToString();
            // Each case sorts on one key and, except Join, breaks ties by most recent
            // LastPlayDate; LINQ ordering is stable, so members equal on both keys keep the order
            // the server sent.
            switch (SortGuild)
            {
                case global::SortGuild.LastLogin:
                    // RoleManager ascending comes first, so members are grouped by that value
                    // before the recency order applies.
                    list = list
                   .OrderBy(s => s.RoleManager)
                   .ThenByDescending(s => s.UserInfo.LastPlayDate)
                   .ToList();
                    break;
                case global::SortGuild.CheckIn:
                    list = list
                    .OrderByDescending(s => s.LastCheckIn)
                    .ThenByDescending(s => s.UserInfo.LastPlayDate)
                    .ToList();
                    break;
                case global::SortGuild.Join:
                    list = list
                    .OrderBy(s => s.JoinedAt)
                    .ToList();
                    break;
                case global::SortGuild.Rank:
                    list = list
                   .OrderByDescending(s => s.UserInfo.Rank)
                   .ThenByDescending(s => s.UserInfo.LastPlayDate)
                   .ToList();
                    break;
                case global::SortGuild.Class:
                    list = list
                   .OrderBy(s => s.UserInfo.ArenaClass)
                   .ThenByDescending(s => s.UserInfo.LastPlayDate)
                   .ToList();
                    break;
                case global::SortGuild.GooJob:
                    list = list
                   .OrderByDescending(s => s.UserInfo.GoodJob)
                   .ThenByDescending(s => s.UserInfo.LastPlayDate)
                   .ToList();
                    break;
            }
            // Only for the LastLogin sort, the viewer's own entry is pulled out and added first,
            // so it heads the list ahead of the role grouping; if the viewer is not found, the
            // sorted order is kept as is.
            if (SortGuild == global::SortGuild.LastLogin)
            {
                UserGuildMember userGuildMember = null;
                UserInfo ui = SF.Get<UserInfoService>().FindOne();
                if (ui != null)
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i].UserId == ui.Id)
                        {
                            userGuildMember = list[i];
                            break;
                        }
                    }
                }
                if (userGuildMember != null)
                {
                    list.Remove(userGuildMember);
                    listGuildMembers.Add(userGuildMember);
                }
            }
            // Remaining members are appended in sorted order after any entry moved to the front.
            for (int i = 0; i < list.Count; i++)
                listGuildMembers.Add(list[i]);
        }
        scrollView.anchoredPosition = Vector2.zero;
        SceneManager.Instance.HideLoading();
        _isReadyShow = true;
    }

    private void OnGetMembersErr(int status, string meassge)
    {
        // A failed fetch shows the kick notice only when the service reports the user is no longer
        // in a guild; other failures just close the loading overlay and leave the previous list.
        if (!SF.Get<GuildService>().IsInGuild())
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, GameDefine.KICK_GUILD_MESSAGE, (object[] arg) =>
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
            });
        }
        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    public void OnClickSort()
    {
        // Passes the current SortGuild to the sort dialog; the dialog's choice comes back through
        // OnClickChangeSort.
        SceneManager.Instance.ShowCustomDialog
            (
            ContextEnum.DIALOG_GUILD_SORT_MEMBER_GUILD,
            DialogContext.CreateCallBacks(OnClickChangeSort),
            SortGuild
            );
    }

    public void OnClickChangeSort(params object[] args)
    {
        // Only a single argument, the chosen SortGuild, is accepted; anything else leaves sort and
        // list unchanged. Assigning it updates the label and tweens, then LoadData fetches the
        // list again and applies the new order.
        if (args != null && args.Length == 1)
        {
            SortGuild = (global::SortGuild)args[0];
            LoadData();
        }
    }

    private void CheckSortText()
    {
        // A value outside these six cases keeps the old SortText, but CheckTweenAlpha still runs.
        switch (SortGuild)
        {
            case global::SortGuild.LastLogin:
                SortText = GameDefine.LAST_LOGIN_GUILD_TEXT;
                break;
            case global::SortGuild.CheckIn:
                SortText = GameDefine.CHECK_IN_GUILD_TEXT;
                break;
            case global::SortGuild.Join:
                SortText = GameDefine.JOIN_GUILD_TEXT;
                break;
            case global::SortGuild.Rank:
                SortText = GameDefine.RANK_GUILD_TEXT;
                break;
            case global::SortGuild.Class:
                SortText = GameDefine.CLASS_GUILD_TEXT;
                break;
            case global::SortGuild.GooJob:
                SortText = GameDefine.GOOD_JOB_GUILD_TEXT;
                break;
        }
        CheckTweenAlpha();
    }

    public void OnClickPromotionSub(GuildMemberViewModel GuildMemberViewModel)
    {
        ugm = GuildMemberViewModel.UserGuildMember;
        // Only members with IsAcceptPromote can be offered a sub master seat.
        if (ugm != null && ugm.IsAcceptPromote)
        {
            int amountSubNow = 0; // So luong sub da bo nhiem
            // Counts sub masters in the loaded list, so the limit check uses the list as of the
            // last load rather than live server state.
            for (int i = 0; i < listGuildMembers.Count; i++)
            {
                if (listGuildMembers[i].Role == GuildMemberRoleEnum.SUBMASTER)
                    amountSubNow++;
            }
            // E.g. a cap of 3 with one sub master leaves 2, which is shown in the confirm text;
            // with 3 already seated, amount is 0 and the limit notice opens instead.
            int amount = GetMaxSub() - amountSubNow; //So luon sub toi da - So luong sub da bo nhiem
            if (amount <= 0)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.GUILD_MAX_SUB_TITLE, GameDefine.GUILD_MAX_SUB_MESSAGE);
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM,
                                   DialogContext.CreateCallBacks(OnClickPromotionSubConfirmOK),
                                   string.Format(GameDefine.GUILD_PROMO_SUB_CONFIRM, ugm.NickName, amount),
                                   string.Empty,
                                   GameDefine.PROMO_R,
                                   GameDefine.PROMO_B);
            }
        }
    }

    public void OnClickPromotionSubConfirmOK(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        // Uses the ugm set by OnClickPromotionSub; the server can still reject the promotion,
        // which OnPromotionSubErr handles.
        SF.Get<GuildService>().AddGuildSubMaster(ugm.UserId, OnPromotionSubComplete, OnPromotionSubErr);
    }

    private void OnPromotionSubComplete()
    {
        SceneManager.Instance.HideLoading();
        // Closing the notice calls OnClickLoadData, so the list is fetched again with the new
        // role.
        SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_PROMO_SUB_FISNISH, ugm.NickName), OnClickLoadData);
    }

    private void OnPromotionSubErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        // Statuses not listed here only close the loading overlay, with no message.
        switch (status)
        {
            case (int)GuildMemberStatusCode.MemberNotExist:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_MEMBER_NOT_EXIST_IN_GUILD_EDIT_ROLE, ugm.NickName), OnClickLoadData);
                break;
            case (int)GuildMemberStatusCode.MemberDoNotAccessPromote:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_MEMBER_NOT_ACCEPT_PROMOTE_EDIT_ROLE, ugm.NickName), OnClickLoadData);
                break;
            case 1022: // sub master bi giang chuc
                // This status shows a fixed message, and closing it leaves for the guild menu
                // instead of reloading.
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, "サブマスターを解任されているため、\n変更することができません。", OnClickMoveToMenu);
                break;
            case (int)GuildMemberStatusCode.MaxSubMaster:
                // Shows the same limit notice as the local check in OnClickPromotionSub, without a
                // reload.
                SceneManager.Instance.ShowMessageDialog(GameDefine.GUILD_MAX_SUB_TITLE, GameDefine.GUILD_MAX_SUB_MESSAGE);
                break;
        }
    }

    public void OnClickRemoveSub(GuildMemberViewModel GuildMemberViewModel)
    {
        ugm = GuildMemberViewModel.UserGuildMember;
        // Dismissal is offered only when the picked member currently holds the SUBMASTER role.
        if (ugm != null && ugm.Role == GuildMemberRoleEnum.SUBMASTER)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM,
                                  DialogContext.CreateCallBacks(OnClickRemoveSubConfirmOK),
                                  string.Format(GameDefine.GUILD_REMOVE_SUB_CONFIRM, ugm.NickName),
                                  string.Empty,
                                  GameDefine.MASTER_REMOVE_SUB_R,
                                  GameDefine.MASTER_REMOVE_SUB_B);
        }
    }
    public void OnClickRemoveSubConfirmOK(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        // Sends ugm's id; success reloads the list, and the listed failures also reload it after
        // their message.
        SF.Get<GuildService>().DissmissSubmaster(ugm.UserId, OnRemoveSubComplete, OnRemoveSubErr);
    }

    private void OnRemoveSubComplete()
    {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_REMOVE_SUB_FISNISH, ugm.NickName), OnClickLoadData);
    }

    private void OnRemoveSubErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        switch (status)
        {
            case (int)GuildMemberStatusCode.MemberNotExist:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_MEMBER_NOT_EXIST_IN_GUILD_EDIT_ROLE, ugm.NickName), OnClickLoadData);
                break;
            case (int)GuildMemberStatusCode.MemberIsMember:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_REMOVE_SUB_IS_MEMBER, ugm.NickName), OnClickLoadData);
                break;
            // Shows the same member message and reload as the MemberIsMember case.
            case (int)GuildMemberStatusCode.MemberIsNoneRoleEdit:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_REMOVE_SUB_IS_MEMBER, ugm.NickName), OnClickLoadData);
                break;
        }
    }

    public void OnClickChangeMaster(GuildMemberViewModel GuildMemberViewModel)
    {
        ugm = GuildMemberViewModel.UserGuildMember;
        // Master hand-over uses the same IsAcceptPromote gate as promotion.
        if (ugm != null && ugm.IsAcceptPromote)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM,
                       DialogContext.CreateCallBacks(OnClickChangeMasterConfirmOK),
                       string.Format(GameDefine.GUILD_CHANGE_MASTER_CONFIRM, ugm.NickName),
                       string.Empty,
                       GameDefine.CHANGE_MASTER_R,
                       GameDefine.CHANGE_MASTER_B);
        }
    }

    public void OnClickChangeMasterConfirmOK(params object[] args)
    {
        SceneManager.Instance.ShowLoading(true, true);
        SF.Get<GuildService>().ChangeGuildMaster(ugm.UserId, OnChangeMasterComplete, OnChangeMasterErr);
    }

    private void OnChangeMasterComplete()
    {
        SceneManager.Instance.HideLoading();
        // After a successful hand-over, the notice leads to the guild top scene instead of
        // reloading this list.
        SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_CHANGE_MASTER_COMPLETE, ugm.NickName), OnClickMoveGuildTop);
    }

    private void OnChangeMasterErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        // Handled like promotion failures minus the sub master limit case; unlisted statuses show
        // nothing.
        switch (status)
        {
            case (int)GuildMemberStatusCode.MemberNotExist:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_MEMBER_NOT_EXIST_IN_GUILD_EDIT_ROLE, ugm.NickName), OnClickLoadData);
                break;
            case (int)GuildMemberStatusCode.MemberDoNotAccessPromote:
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, string.Format(GameDefine.GUILD_MEMBER_NOT_ACCEPT_PROMOTE_EDIT_ROLE, ugm.NickName), OnClickLoadData);
                break;
            case 1022: // sub master bi giang chuc
                SceneManager.Instance.ShowMessageDialog(GameDefine.NOTICE, "サブマスターを解任されているため、\n変更することができません。", OnClickMoveToMenu);
                break;
        }
    }

    public void OnClickMoveGuildTop(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
    }

    public void OnClickMoveToMenu(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
    }

    /// <summary>
    /// The message dialogs call back with an args array, so this wrapper ignores it and reloads.
    /// </summary>
    public void OnClickLoadData(params object[] args)
    {
        LoadData();
    }

    private int GetMaxSub()
    {
        // Used as the cap when no GuildConfig is available; otherwise its MaxSubMain replaces it.
        int maxSub = 3;
        GuildConfig guildConfig = SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>();
        if (guildConfig != null)
        {
            maxSub = guildConfig.MaxSubMain;
        }
        return maxSub;
    }
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    public float AlPhaValueLastLogin
    {
        get
        {
            return _alPhaValueLastLogin;
        }
        set
        {
            _alPhaValueLastLogin = value;
            NotifyProperty("AlPhaValueLastLogin", value);
        }
    }

    public float AlPhaValueCheckIn
    {
        get
        {
            return _alPhaValueCheckIn;
        }
        set
        {
            _alPhaValueCheckIn = value;
            NotifyProperty("AlPhaValueCheckIn", value);
        }
    }

    /// <summary>
    /// One cycle: the CheckIn alpha rises from 0 to 1 over 0.6 s and falls back, then the LastLogin
    /// alpha does the same, with 0.75 s waits between steps, about 3 s in all. It then restarts
    /// itself by name, so StopCoroutine("AlphaExpire") can end the loop. The tweens run on this
    /// gameObject, which lets LeanTween.cancel(gameObject) stop them too.
    /// </summary>
    IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0f, 1f, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.75f);
        LeanTween.value(gameObject, 1f, 0f, 0.6f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.75f);
        LeanTween.value(gameObject, 0f, 1f, 0.6f).setOnUpdate(UpdateAlPhaValueLastLogin);
        yield return new WaitForSeconds(0.75f);
        LeanTween.value(gameObject, 1f, 0f, 0.6f).setOnUpdate(UpdateAlPhaValueLastLogin);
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
    /// Both branches first stop the loop and cancel tweens so a new cycle never overlaps an old
    /// one; LastLogin pins LastLogin at 1 and CheckIn at 0, while other sorts set 0 and 1 and
    /// restart the loop.
    /// </summary>
    void CheckTweenAlpha()
    {
        if (SortGuild == global::SortGuild.LastLogin)
        {
            StopCoroutine("AlphaExpire");
            LeanTween.cancel(gameObject);
            AlPhaValueLastLogin = 1;
            AlPhaValueCheckIn = 0;
        }
        else
        {
            StopCoroutine("AlphaExpire");
            LeanTween.cancel(gameObject);
            AlPhaValueLastLogin = 0;
            AlPhaValueCheckIn = 1;
            StartCoroutine("AlphaExpire");
        }
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Ends the blink loop when the screen hides; on the next visit BeforeShow's LastLogin sort
        // cancels the tweens again.
        StopCoroutine("AlphaExpire");
    }
}
