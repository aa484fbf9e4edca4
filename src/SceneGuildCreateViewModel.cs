/*
 * Collects a new guild's name and description, checks each with GuildService when entered, and
 * creates the guild once both are filled and gold suffices. Each input goes from a dialog to a
 * check call, and the field text is set only on success. CheckCondition derives IsPassCondition
 * from the two fields, and OnClickConfirm compares gold with GetGoldCondition before the confirm
 * dialog. CreateGuild sends the field text. Error code 1016 fetches the user's guild and shows its
 * name instead of an error.
 */
using AppData;
using UnityEngine.UI;

/// <summary>
/// The input fields are the only store for the entered name and description; the confirm prompt,
/// CreateGuild and the success message read them directly.
/// </summary>
public class SceneGuildCreateViewModel : ModuleContext {
    private string _content;
    /// <summary>
    /// True only when CheckCondition finds both fields non-empty; OnClickConfirm does nothing while
    /// it is false.
    /// </summary>
    private bool _isPassCondition;
    private string _checkInCount;
    public InputField guildName;
    public InputField guildDescription;

    public string Content {
        get { return _content; }
        set {
            _content = value;
            NotifyProperty("Content", _content);
        }
    }

    public bool IsPassCondition {
        get { return _isPassCondition; }
        set {
            _isPassCondition = value;
            NotifyProperty("IsPassCondition", _isPassCondition);
        }
    }

    public string CheckInCount {
        get { return _checkInCount; }
        set {
            _checkInCount = value;
            NotifyProperty("CheckInCount", _checkInCount);
        }
    }

    /// <summary>
    /// Clears both fields and fills Content with the gold cost from GetGoldCondition, formatted
    /// into GUILD_CREATE_GOLD.
    /// </summary>
    public override void OnEnable() {
        base.OnEnable();
        this.CheckCondition();
        this.guildName.text = string.Empty;
        this.guildDescription.text = string.Empty;
        this.Content = string.Format(GameDefine.GUILD_CREATE_GOLD, SF.Get<GuildService>().GetGoldCondition());
    }

    public void OnClickInputGuildName() {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_GUILD, DialogContext.CreateCallBacks(new BaseContext.Callback(InputGuildName)), true);
    }

    /// <summary>
    /// The name reaches guildName only after the check passes, so a rejected name leaves the
    /// previous text in place.
    /// </summary>
    public void InputGuildName(params object[] args) {
        SceneManager.Instance.ShowLoading(true, true);
        SF.Get<GuildService>().CheckGuildName(args[0].ToString(), () => {
            SceneManager.Instance.HideLoading();
            this.guildName.text = args[0].ToString();
        }, new System.Action<int, string>(this.OnCheckNameErr));
    }

    /// <summary>
    /// Rejected names show a message whose OK reopens the name dialog. Codes 1008 and 1010 share
    /// one message, and other codes only hide loading.
    /// </summary>
    private void OnCheckNameErr(int code, string message) {
        SceneManager.Instance.HideLoading();
        switch (code) {
        case 1006:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NAME_ERR, new BaseContext.Callback(this.OnClickNameOrr));
            return;
        case 1008:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_NAME, new BaseContext.Callback(this.OnClickNameOrr));
            return;
        case 1010:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_NAME, new BaseContext.Callback(this.OnClickNameOrr));
            return;
        case 1013:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_SAME_NAME, new BaseContext.Callback(this.OnClickNameOrr));
            return;
        default:
            return;
        }
    }

    public void OnClickInputGuildDescription() {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INPUT_GUILD, DialogContext.CreateCallBacks(new BaseContext.Callback(InputGuildDescription)), false);
    }

    /// <summary>
    /// Like the name, the description is written to its field only once CheckGuildAbout succeeds.
    /// </summary>
    public void InputGuildDescription(params object[] args) {
        SceneManager.Instance.ShowLoading(true, true);
        SF.Get<GuildService>().CheckGuildAbout(args[0].ToString(), () => {
            SceneManager.Instance.HideLoading();
            this.guildDescription.text = args[0].ToString();
        }, new System.Action<int, string>(this.OnCheckAboutErr));
    }

    /// <summary>
    /// Codes other than 1007, 1009 and 1011 only hide loading, and the field keeps its previous
    /// text.
    /// </summary>
    private void OnCheckAboutErr(int code, string message) {
        SceneManager.Instance.HideLoading();
        switch (code) {
        case 1007:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_MESSAGE_ERR, new BaseContext.Callback(this.OnClickAboutOrr));
            return;
        case 1009:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE, new BaseContext.Callback(this.OnClickAboutOrr));
            return;
        case 1011:
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_NG_MESSAGE, new BaseContext.Callback(this.OnClickAboutOrr));
            return;
        }
    }

    /// <summary>
    /// Gold is widened to long and compared with GetGoldCondition. With a cost of 500, 499 gold
    /// shows the not-enough dialog and 500 opens the confirmation. Missing user info skips the gold
    /// test and goes to the confirmation.
    /// </summary>
    public void OnClickConfirm() {
        if (IsPassCondition) {
            AppData.UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null && (long)userInfo.Gold < SF.Get<GuildService>().GetGoldCondition()) {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NOT_ENOUGH_GOLD, null, GameDefine.GUILD_CREATE_NOT_ENOUGH_GOLD_TITLE, GameDefine.GUILD_CREATE_NOT_ENOUGH_GOLD_MESSAGE);
            } else {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CREAT_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnClickConfirmOK)), string.Format(GameDefine.GUILD_CREATE_CONFIRM, guildName.text, SF.Get<GuildService>().GetGoldCondition()));
            }
        }
    }

    public void OnClickConfirmOK(params object[] args) {
        SceneManager.Instance.ShowLoading(true, true);
        // Sends the two field texts, with an empty string as the second argument and true as the
        // third.
        SF.Get<GuildService>().CreateGuild(guildName.text, string.Empty, true, guildDescription.text, new System.Action<UserGuild>(this.OnCreateCallBack), new System.Action<int, string>(this.OnCreateErr));
    }

    /// <summary>
    /// The success message names the guild from the field, and OK moves to the guild top scene.
    /// </summary>
    private void OnCreateCallBack(UserGuild userGuild) {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.GUILD_CREATE_SUCCESS, guildName.text), new BaseContext.Callback(OnClickSuccessOK));
    }

    /// <summary>
    /// Most codes show a message only. Code 1016 starts a GetMyGuildInfo request, whose result is
    /// reported through OnGetGuild.
    /// </summary>
    private void OnCreateErr(int code, string meassge) {
        SceneManager.Instance.HideLoading();
        switch (code) {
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
            SceneManager.Instance.ShowMessageDialog(" ", GameDefine.GUILD_CREAT_SAME_NAME);
            return;
        case 1035:
            SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.CREATE_GUILD_ERROR_LIMIT_USER_CREATE_GUILD, null);
            return;
        case 1016:
            SceneManager.Instance.ShowLoading(true, true);
            SF.Get<GuildService>().GetMyGuildInfo(new System.Action<UserGuild, UserGuildMember>(this.OnGetGuild), new System.Action<int, string>(this.OnGetGuildErr));
            return;
        }
    }

    /// <summary>
    /// Shows the fetched guild's name in GUILD_CREATE_BE_APPROVE; OK goes to the guild top scene,
    /// as after a successful create.
    /// </summary>
    private void OnGetGuild(UserGuild ug, UserGuildMember um) {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowMessageDialog(" ", string.Format(GameDefine.GUILD_CREATE_BE_APPROVE, ug.Name), new BaseContext.Callback(this.OnClickSuccessOK), null);
    }

    /// <summary>
    /// Only connection errors are handled. The API error dialog's callback repeats GetMyGuildInfo
    /// with the same handlers, so retries continue until a different outcome. Other codes just hide
    /// loading.
    /// </summary>
    private void OnGetGuildErr(int code, string meassge) {
        SceneManager.Instance.HideLoading();
        if (code == (int)Error.CONNECTION) {
            SceneManager.Instance.ShowApiError((int)Error.CONNECTION, new BaseContext.Callback((args) => {
                SceneManager.Instance.ShowLoading(true, true);
                SF.Get<GuildService>().GetMyGuildInfo(new System.Action<UserGuild, UserGuildMember>(this.OnGetGuild), new System.Action<int, string>(this.OnGetGuildErr));
            }));
        }
    }

    public void OnClickSuccessOK(params object[] args) {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP, new object[0]);
    }

    /// <summary>
    /// OK on a name error reopens the name dialog, and OnClickAboutOrr does the same for the
    /// description.
    /// </summary>
    public void OnClickNameOrr(params object[] args) {
        this.OnClickInputGuildName();
    }

    public void OnClickAboutOrr(params object[] args) {
        this.OnClickInputGuildDescription();
    }

    /// <summary>
    /// Both fields must be non-empty; whitespace counts as content.
    /// </summary>
    public void CheckCondition() {
        IsPassCondition = guildName.text != string.Empty && guildDescription.text != string.Empty;
    }
}
