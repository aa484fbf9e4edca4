/*
 * Edits an existing guild's name, mark icon, description, news and auto-join flag. BeforeShow
 * takes the guild from GuildService. LoadData copies it into the input fields and bound
 * properties, and sets IsMaster from the current user's member entry. Most edits follow one chain:
 * a dialog collects input, a GuildService check call validates it, and a confirmation or diamond
 * check may follow. UpdateGuildInfo then sends the changed value with the other four passed as
 * null. On success OnChangeComplete stores the returned guild and reruns LoadData; on error,
 * handlers map status codes to messages, some reopening the input dialog or switching scenes.
 */
using System.Collections.Generic;
using AppData;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each bindable property raises NotifyProperty under its own name so bound views refresh. The
/// plain string fields hold a dialog's input until the later service callback that sends it.
/// </summary>
public class SceneGuildChangeInfoViewModel : SceneContext {
    private string _guildNewTitle;
    private string _mark;
    private bool _isApprove;
    private bool _isMaster;
    public InputField guildName;
    public InputField guildDescription;
    public InputField guildNew;
    /// <summary>
    /// The guild the screen shows. After each successful update it is replaced by the guild the
    /// service returns, and it is null when GetMyGuildInData finds none.
    /// </summary>
    private UserGuild userGuild;
    public RectTransform scrollView;
    /// <summary>
    /// False from BeforeShow until LoadData finishes. LoadData reads it to reset the scroll
    /// position only on the first load, so refreshes after an edit keep the user's scroll.
    /// </summary>
    private bool _isReadyShow;
    /// <summary>
    /// The current user's entry in the guild member list, found by matching user ids in LoadData
    /// and used to decide IsMaster.
    /// </summary>
    private UserGuildMember UserGuildMember;
    /// <summary>
    /// GuildName, iconMark, Description and GuildNew keep the dialog value between the check call
    /// and the update, so UpdateGuildInfo sends the same text that passed validation.
    /// </summary>
    private string GuildName;
    private string iconMark;
    private string Description;
    private string GuildNew;

    public string GuildNewTitle {
        get { return _guildNewTitle; }
        set {
            _guildNewTitle = value;
            NotifyProperty("GuildNewTitle", _guildNewTitle);
        }
    }

    public string Mark {
        get { return _mark; }
        set {
            _mark = value;
            NotifyProperty("Mark", _mark);
        }
    }

    public bool IsApprove {
        get { return _isApprove; }
        set {
            _isApprove = value;
            NotifyProperty("IsApprove", _isApprove);
        }
    }

    public bool IsMaster {
        get { return _isMaster; }
        set {
            _isMaster = value;
            NotifyProperty("IsMaster", _isMaster);
        }
    }
    /// <summary>
    /// Returns _isReadyShow, which is false between BeforeShow and the end of the next LoadData.
    /// </summary>
    public override bool IsReadyShow {
        get { return _isReadyShow; }
    }

    public override void BeforeShow() {
        base.BeforeShow();
        // Cleared before loading so the following LoadData treats this as a first show and resets
        // the scroll view.
        this._isReadyShow = false;
        GetMyGuildAPI();
    }

    public void GetMyGuildAPI()
    {
        // The guild comes back as a direct return value rather than through callbacks, so LoadData
        // runs before BeforeShow returns.
        this.userGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (this.userGuild != null)
        {
            this.LoadData();
        }
        else
        {
            // No guild: show the kick message, and once it is closed switch to the no-guild scene.
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, new BaseContext.Callback((object[] args) => SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD, new object[0])), new object[0]);
        }
    }

    /// <summary>
    /// Pushes userGuild into the fields and properties and works out the user's role. It can run
    /// repeatedly, as OnChangeComplete does after every update.
    /// </summary>
    private void LoadData() {
        if (this.userGuild != null)
        {
            this.guildName.text = this.userGuild.Name;
            this.guildDescription.text = this.userGuild.Description;
            // Mark is reassigned only when it is empty or differs from MarkIconId, so an unchanged
            // non-empty icon raises no property notification.
            if (string.IsNullOrEmpty(this.Mark) || Mark != this.userGuild.MarkIconId)
            {
                this.Mark = this.userGuild.MarkIconId;
            }
            this.IsApprove = this.userGuild.IsAutoJoin;
            // Empty news shows the NEW_NONE placeholder, and the title gets an empty time part.
            if (string.IsNullOrEmpty(this.userGuild.News))
            {
                this.guildNew.text = GameDefine.NEW_NONE;
                this.GuildNewTitle = string.Format(GameDefine.NEW_TITLE, string.Empty);
            }
            else
            {
                this.guildNew.text = this.userGuild.News;
                // Newbie guilds also get an empty time part. Other guilds have LastChangeNews
                // formatted by TimeHelper and placed into the NEW_TITLE pattern.
                if (this.userGuild.IsNewbieGuild)
                {
                    this.GuildNewTitle = string.Format(GameDefine.NEW_TITLE, string.Empty);
                }
                else
                {
                    this.GuildNewTitle = string.Format(GameDefine.NEW_TITLE, TimeHelper.NewTimeGuld(this.userGuild.LastChangeNews));
                }
            }
            List<UserGuildMember> listGuildMember = this.userGuild.ListGuildMember;
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            // Linear search for the member whose UserId equals the current user's Id, stopping at
            // the first match. A null or empty list, or missing user info, skips the search.
            if (listGuildMember != null && listGuildMember.Count > 0 && userInfo != null)
            {
                for (int index = 0, count = listGuildMember.Count; index < count; index++)
                {
                    if (listGuildMember[index].UserId == userInfo.Id)
                    {
                        UserGuildMember = listGuildMember[index];
                        break;
                    }
                }
            }
            // IsMaster is true only for the MASTER role, and false when no member entry was found.
            if (UserGuildMember != null)
            {
                this.IsMaster = UserGuildMember.Role == (GuildMemberRoleEnum.MASTER);
            }
            else
            {
                this.IsMaster = false;
            }
            // Scroll reset happens only on the first load after BeforeShow, because _isReadyShow
            // is set true just below.
            if (!this._isReadyShow)
            {
                this.scrollView.anchoredPosition = UnityEngine.Vector2.zero;
            }
        }
        else
        {
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.KICK_GUILD_MESSAGE, new BaseContext.Callback((object[] args) => SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD, new object[0])), new object[0]);
        }
        // Also set when the guild is null, so IsReadyShow turns true after the kick dialog as
        // well.
        this._isReadyShow = true;
    }

    public void OnClickChangeGuildName() {
        // Passes the same true flag that SceneGuildCreateViewModel uses when asking for a name;
        // the description dialog here passes false.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_GUILD, DialogContext.CreateCallBacks(new BaseContext.Callback(InputGuildName)), true);
    }

    /// <summary>
    /// First step of renaming: store the typed name, then ask GuildService to validate it. Loading
    /// stays visible until one of the two callbacks hides it.
    /// </summary>
    public void InputGuildName(params object[] args) {
        SceneManager.Instance.ShowLoading(true, true);
        this.GuildName = args[0].ToString();
        SF.Get<GuildService>().CheckChangeGuildName(this.GuildName, new System.Action(this.OnCheckGuildNameComplete), new System.Action<int, string>(this.OnCheckNameErr));
    }

    /// <summary>
    /// Validation passed, so confirm the rename with GuildName formatted into the prompt. OK leads
    /// to the diamond check.
    /// </summary>
    private void OnCheckGuildNameComplete() {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnClickConfirmChangeNameOK)), string.Format(GameDefine.GUILD_CHANGE_NAME_CONFIRM, this.GuildName), string.Empty, GameDefine.GUILD_CHANGE_NAME_R, GameDefine.GUILD_CHANGE_NAME_B);
    }

    /// <summary>
    /// Compares the user's diamonds with the rename price from GetDiamond(true). If short, it
    /// offers the diamond shop; otherwise it sends only the new name. For a price of 100, a balance
    /// of 99 gets the shop offer and 100 goes through. Missing user info does nothing.
    /// </summary>
    public void OnClickConfirmChangeNameOK(params object[] args) {
        UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
        if (userInfo != null) {
            if (userInfo.Diamond < GetDiamond(true)) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnClickOKNotEnoughDiamond)), string.Format(GameDefine.NOT_ENOUGH_DIAMOND, this.GuildName), string.Empty, GameDefine.GUILD_CHANGE_NAME_NOT_ENOUGH_DIAMOND_R, GameDefine.GUILD_CHANGE_NAME_NOT_ENOUGH_DIAMOND_B);
            } else {
                SceneManager.Instance.ShowLoading(true, true);
                SF.Get<GuildService>().UpdateGuildInfo(this.GuildName, null, null, null, null, new System.Action<UserGuild>(this.OnChangeComplete), new System.Action<int, string>(this.OnChangErr));
            }
        }
    }

    /// <summary>
    /// Both the rename path and the paid mark-change path come here when diamonds fall short.
    /// </summary>
    public void OnClickOKNotEnoughDiamond(params object[] args) {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BUY_DIAMOND, new object[0]);
    }

    /// <summary>
    /// Maps name-check failures to messages whose OK reopens the name dialog through
    /// OnClickOKExistsName. Codes 1008 and 1010 share one message, and any other code only hides
    /// loading.
    /// </summary>
    private void OnCheckNameErr(int code, string message) {
        SceneManager.Instance.HideLoading();
        switch (code) {
        case 1006:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NAME_ERR, new BaseContext.Callback(this.OnClickOKExistsName));
            return;
        case 1008:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_NAME, new BaseContext.Callback(this.OnClickOKExistsName));
            return;
        case 1010:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_NAME, new BaseContext.Callback(this.OnClickOKExistsName));
            return;
        case 1013:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_SAME_NAME, new BaseContext.Callback(this.OnClickOKExistsName));
            return;
        default:
            return;
        }
    }

    public void OnClickChangeGuildMark() {
        // Passes the current Mark into the picker dialog.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CHOSSE_MARK, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnClickYesChangeGuildMark)), this.Mark);
    }

    /// <summary>
    /// Stores the chosen icon id, then asks whether a mark change is allowed. The check takes no
    /// icon, so iconMark carries the choice to the confirm step.
    /// </summary>
    public void OnClickYesChangeGuildMark(params object[] args) {
        this.iconMark = args[0].ToString();
        SceneManager.Instance.ShowLoading(true, true);
        SF.Get<GuildService>().CheckChangeGuildMark(new System.Action(this.OnCheckChangeGuildMarkComplete), new System.Action<int, string>(this.OnCheckChangeGuildMarkErr));
    }

    /// <summary>
    /// Code 1020 leads to the no-guild scene and 1022 back to the guild menu; other codes only hide
    /// loading.
    /// </summary>
    private void OnCheckChangeGuildMarkErr(int code, string message) {
        SceneManager.Instance.HideLoading();
        switch (code) {
        case 1020:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE, new BaseContext.Callback(OnClickMoveToNoneGuild), null);
            return;
        case 1022:
            SceneManager.Instance.ShowMessageDialog(" ", "サブマスターを解任されているため、\n変更することができません。", new BaseContext.Callback(OnClickMoveToMenu), null);
            return;
        }
    }

    /// <summary>
    /// An empty selection stops here. A guild whose DidChangeMark is false gets the FREE
    /// confirmation, which goes straight to the update. Otherwise the NORMAN confirmation leads to
    /// the diamond check in OnClickOKChangeMarkNorman.
    /// </summary>
    private void OnCheckChangeGuildMarkComplete() {
        SceneManager.Instance.HideLoading();
        if (string.IsNullOrEmpty(this.iconMark)) {
            return;
        }
        if (!this.userGuild.DidChangeMark) {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CHANGE_MARK_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnClickOKChangeMark)), GameDefine.GUILD_CHANGE_MARK_CONFIRM_FREE, this.iconMark, true);
        } else {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CHANGE_MARK_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnClickOKChangeMarkNorman)), GameDefine.GUILD_CHANGE_MARK_CONFIRM_NORMAN, this.iconMark, false);
        }
    }

    /// <summary>
    /// Free path: sends only the icon id, with no diamond check.
    /// </summary>
    public void OnClickOKChangeMark(params object[] args) {
        SF.Get<GuildService>().UpdateGuildInfo(null, this.iconMark, null, null, null, new System.Action<UserGuild>(this.OnChangeComplete), new System.Action<int, string>(this.OnChangErr));
    }

    public void OnClickDescription() {
        // The false flag sets the shared input dialog apart from the name request, which passes
        // true.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_GUILD, DialogContext.CreateCallBacks(new BaseContext.Callback(this.InputGuildDescription)), false);
    }

    /// <summary>
    /// Holds the text in Description so the update after a passing check sends exactly the
    /// validated text.
    /// </summary>
    public void InputGuildDescription(params object[] args) {
        SceneManager.Instance.ShowLoading(true, true);
        this.Description = args[0].ToString();
        SF.Get<GuildService>().CheckChangeGuildAbout(this.Description, new System.Action(this.OnCheckAboutComplete), new System.Action<int, string>(this.OnCheckAboutErr));
    }

    /// <summary>
    /// Check passed: sends only the description, with no confirmation step.
    /// </summary>
    private void OnCheckAboutComplete() {
        SceneManager.Instance.ShowLoading(true, true);
        SF.Get<GuildService>().UpdateGuildInfo(null, null, null, this.Description, null, new System.Action<UserGuild>(this.OnChangeComplete), new System.Action<int, string>(this.OnChangErr));
    }

    /// <summary>
    /// Codes 1007, 1009 and 1011 reopen the description dialog through OnClickERRAbout. Codes 1020
    /// and 1022 leave the screen, as in the mark check.
    /// </summary>
    private void OnCheckAboutErr(int code, string message) {
        SceneManager.Instance.HideLoading();
        switch (code) {
        case 1007:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_MESSAGE_ERR, new BaseContext.Callback(this.OnClickERRAbout));
            return;
        case 1009:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE, new BaseContext.Callback(this.OnClickERRAbout));
            return;
        case 1011:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE, new BaseContext.Callback(this.OnClickERRAbout));
            return;
        case 1020:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE, new BaseContext.Callback(OnClickMoveToNoneGuild), null);
            return;
        case 1022:
            SceneManager.Instance.ShowMessageDialog(" ", "サブマスターを解任されているため、\n変更することができません。", new BaseContext.Callback(OnClickMoveToMenu), null);
            return;
        }
    }

    /// <summary>
    /// Sent at once with no check or confirmation; the returned guild refreshes IsApprove through
    /// OnChangeComplete.
    /// </summary>
    public void OnClickChangeAutoJoin(bool isAuto) {
        SceneManager.Instance.ShowLoading(true, true);
        SF.Get<GuildService>().UpdateGuildInfo(null, null, isAuto, null, null, new System.Action<UserGuild>(this.OnChangeComplete), new System.Action<int, string>(this.OnChangErr));
    }

    public void OnClickChangeNew() {
        // Opens the same input dialog with two false flags to collect the news text.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_GUILD, DialogContext.CreateCallBacks(new BaseContext.Callback(this.InputGuildNew)), false, false);
    }

    /// <summary>
    /// News is validated with the same CheckChangeGuildAbout call the description uses, but its
    /// errors go to OnCheckNewErr.
    /// </summary>
    public void InputGuildNew(params object[] args) {
        SceneManager.Instance.ShowLoading(true, true);
        this.GuildNew = args[0].ToString();
        SF.Get<GuildService>().CheckChangeGuildAbout(this.GuildNew, new System.Action(this.OnCheckNewComplete), new System.Action<int, string>(this.OnCheckNewErr));
    }

    private void OnCheckNewComplete() {
        SceneManager.Instance.ShowLoading(true, true);
        // The news text is the fifth argument; the other four are null.
        SF.Get<GuildService>().UpdateGuildInfo(null, null,  null, null, this.GuildNew, new System.Action<UserGuild>(this.OnChangeComplete), new System.Action<int, string>(this.OnChangErr));
    }

    /// <summary>
    /// Same codes as the description handler, but 1009 and 1011 show GUILD_CREAT_NG_NEW, and OK
    /// reopens the news dialog.
    /// </summary>
    private void OnCheckNewErr(int code, string message) {
        SceneManager.Instance.HideLoading();
        switch (code) {
        case 1007:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_MESSAGE_ERR, new BaseContext.Callback(this.OnClickERRNew));
            return;
        case 1009:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_NEW, new BaseContext.Callback(this.OnClickERRNew));
            return;
        case 1011:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_NEW, new BaseContext.Callback(this.OnClickERRNew));
            return;
        case 1020:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE, new BaseContext.Callback(OnClickMoveToNoneGuild), null);
            return;
        case 1022:
            SceneManager.Instance.ShowMessageDialog(" ", "サブマスターを解任されているため、\n変更することができません。", new BaseContext.Callback(OnClickMoveToMenu), null);
            return;
        }
    }

    public void OnClickMoveToNoneGuild(params object[] args) {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD, new object[0]);
    }

    /// <summary>
    /// Every successful update ends here. The returned guild replaces the local copy and LoadData
    /// refreshes the fields, so the screen shows the service's values rather than the typed input.
    /// </summary>
    private void OnChangeComplete(UserGuild _userGuild) {
        SceneManager.Instance.HideLoading();
        this.userGuild = _userGuild;
        this.LoadData();
    }

    /// <summary>
    /// Shared by every UpdateGuildInfo call, so only code 1013 reopens an input dialog, the name
    /// dialog. Codes outside the list only hide loading.
    /// </summary>
    private void OnChangErr(int status, string meassge)
    {
        SceneManager.Instance.HideLoading();
        switch (status)
        {
            case 1006:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NAME_ERR);
                return;
            case 1007:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_MESSAGE_ERR);
                return;
            case 1008:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE);
                return;
            case 1010:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_NAME);
                return;
            case 1009:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE);
                return;
            case 1011:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE);
                return;
            case 1013:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_SAME_NAME, new BaseContext.Callback(this.OnClickOKExistsName), null);
                return;
            case 1020:
                SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE, new BaseContext.Callback(OnClickMoveToNoneGuild), null);
                return;
            case 1022:
                SceneManager.Instance.ShowMessageDialog(" ", "サブマスターを解任されているため、\n変更することができません。", new BaseContext.Callback(OnClickMoveToMenu), null);
                return;
        }
    }

    public void OnClickMoveToMenu(params object[] args) {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU, new object[0]);
    }

    /// <summary>
    /// Retry helpers: OK on a check error reopens the matching input dialog.
    /// </summary>
    public void OnClickOKExistsName(params object[] args) {
        this.OnClickChangeGuildName();
    }

    public void OnClickERRAbout(params object[] args) {
        this.OnClickDescription();
    }

    public void OnClickERRNew(params object[] args) {
        this.OnClickChangeNew();
    }

    /// <summary>
    /// Paid mark change uses the same diamond test as renaming, priced by GetDiamond(false). On a
    /// shortage the mark confirm dialog is shown again with the not-enough message, and its OK goes
    /// to the diamond shop.
    /// </summary>
    public void OnClickOKChangeMarkNorman(params object[] args) {
        UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
        if (userInfo != null) {
            if (userInfo.Diamond < GetDiamond(false)) {
                SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_GUILD_CHANGE_MARK_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnClickOKNotEnoughDiamond)), GameDefine.NOT_ENOUGH_DIAMOND_CHANGE_MARK, this.iconMark, true);
            } else {
                SceneManager.Instance.ShowLoading(true, true);
                SF.Get<GuildService>().UpdateGuildInfo(null, this.iconMark, null, null, null, new System.Action<UserGuild>(this.OnChangeComplete), new System.Action<int, string>(this.OnChangErr));
            }
        }
    }

    /// <summary>
    /// Reads the price from GuildConfig: DiamondChangeGuildName for a rename,
    /// DiamondChangeGuildMark for a mark change. A missing config yields 0, which any non-negative
    /// balance satisfies.
    /// </summary>
    private int GetDiamond(bool isChangeName) {
        int diamond = 0;
        GuildConfig config = SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>();
        if (config != null) {
            diamond = isChangeName ? config.DiamondChangeGuildName : config.DiamondChangeGuildMark;
        }
        return diamond;
    }

    protected override FooterButtonType ActiveFooterButton {
        // Marks HOME as the active footer button for this screen.
        get { return FooterButtonType.HOME; }
    }
}
