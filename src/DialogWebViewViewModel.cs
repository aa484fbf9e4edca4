#define LOGGER

using System.Collections;
using UnityEngine;
using Foundation.Databinding;

/// <summary>
/// Each bindable property below writes its backing field and then calls NotifyProperty with its own
/// name as a string, so renaming a property also means changing that string.
/// </summary>
public class DialogWebViewViewModel : DialogContext
{
    [SerializeField]
    private string _webTitle = string.Empty;

    /// <summary>
    /// Set from args[0] in PassParams. BeforeHide, WebViewDidFinishLoad and ClickBack all branch on
    /// it, so it must be set before the dialog shows or hides.
    /// </summary>
    public HelpViewModel.WebStaticType curWebType;
    /// <summary>
    /// Layout source for the native view: BeforeShow reads its anchored position and size to
    /// compute margins, and PassParams changes its y position first.
    /// </summary>
    public RectTransform webviewRect;

    /// <summary>
    /// Filled by `args[1] as string`, so any non-string argument leaves it null before BeforeShow
    /// passes it to LoadURL.
    /// </summary>
    private string webviewUrl;

    /// <summary>
    /// Static, so one flag is shared by every instance: set true in BeforeShow and false in
    /// BeforeHide.
    /// </summary>
    public static bool isShowing;
    /// <summary>
    /// Optional object; every access checks for null. PassParams turns it off, HelpEventQuest turns
    /// it on, and later the load-finished timer, the `show=` callback and the load error decide its
    /// state.
    /// </summary>
    public GameObject lockButtonOk;

    private bool _isShowOkBtn;
    private bool _isShowCheckBox;
    private bool _isShowTextHelperPoint;
    private string _textHelperPoint = string.Empty;
    /// <summary>
    /// Current checkbox value, toggled by OnCheckBoxClick and loaded from preferences in
    /// PassParams.
    /// </summary>
    private bool _isCheckClick;
    /// <summary>
    /// Snapshot of IsCheckClick taken at the end of PassParams, so ClickBack writes to preferences
    /// only when the user actually changed the checkbox.
    /// </summary>
    private bool PreCheck;

    #region Default
    /// <summary>
    /// Anchored y positions for the web view rect: defaultYPos when the checkbox is shown, newYPos
    /// when it is hidden.
    /// </summary>
    private float defaultYPos = -154f;
    private float newYPos = -225f;
    #endregion

    #region Service
    /// <summary>
    /// Both services are fetched when the instance is constructed, not when the dialog shows.
    /// </summary>
    private PageService pageService = SF.Get<PageService>();
    private UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();
    #endregion

    /// <summary>
    /// Created in BeforeShow and closed in BeforeHide, so BeforeHide relies on BeforeShow having
    /// run on this instance.
    /// </summary>
    WebViewAndroid web;

    public DialogWebViewViewModel()
    {
    }

    public string WebTitle
    {
        get
        {
            return this._webTitle;
        }
        set
        {
            this._webTitle = value;
            // Bound views are notified with the new value right after the field changes.
            this.NotifyProperty("WebTitle", value);
        }
    }

    public bool IsShowOkBtn
    {
        get
        {
            return this._isShowOkBtn;
        }
        set
        {
            this._isShowOkBtn = value;
            this.NotifyProperty("IsShowOkBtn", value);
        }
    }

    public bool IsShowCheckBox
    {
        get
        {
            return this._isShowCheckBox;
        }
        set
        {
            this._isShowCheckBox = value;
            this.NotifyProperty("IsShowCheckBox", value);
        }
    }

    public bool IsShowTextHelperPoint
    {
        get
        {
            return this._isShowTextHelperPoint;
        }
        set
        {
            this._isShowTextHelperPoint = value;
            this.NotifyProperty("IsShowTextHelperPoint", value);
        }
    }

    public string TextHelperPoint
    {
        get
        {
            return this._textHelperPoint;
        }
        set
        {
            this._textHelperPoint = value;
            this.NotifyProperty("TextHelperPoint", value);
        }
    }

    public bool IsCheckClick
    {
        get
        {
            return this._isCheckClick;
        }
        set
        {
            this._isCheckClick = value;
            this.NotifyProperty("IsCheckClick", value);
        }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Marks a web dialog as open for any code that reads the shared static flag.
        isShowing = true;

        float scale = 1;
        // Treats 1136 as the reference UI height. With Screen.height 2272 the scale is 2, so one
        // UI unit maps to two pixels.
        scale = (float)Screen.height / 1136f;

        // Screen width in reference units. With a 1280 x 2272 screen: 1136 / 2272 * 1280 = 640.
        var adjustScreenWidth = 1136f / Screen.height * Screen.width;


        // Shifts the centre-based anchored x by half the reference width and then scales it. For x
        // 0: (0 + 320) * 2 = 640 pixels.
        int x = (int)((webviewRect.anchoredPosition.x + adjustScreenWidth / 2f) * scale);
        // A negative anchored y (measured downward from the anchor) becomes a positive pixel
        // offset from the top. For -154: -154 * 2 * -1 = 308.
        int y = (int)((webviewRect.anchoredPosition.y * scale) * -1);
        int w = (int)(webviewRect.sizeDelta.x * scale);
        // The size delta y is scaled and then the full screen height is added. For size (560,
        // -500) on a 2272-pixel screen: w = 1120 and h = -1000 + 2272 = 1272.
        int h = (int)(webviewRect.sizeDelta.y * scale + Screen.height);
        Logger.Log(string.Format("Webview Size: ({0},{1}, {2}, {3}) -> ScreenW: {4}", x, y, w, h, Screen.width));
        Logger.Log(string.Format("anchoredPosition: {0},{1} ", webviewRect.anchoredPosition.x, webviewRect.anchoredPosition.y));

        // On this resolution the scaled values are replaced by the rect's real screen corners,
        // projected through the UI camera.
        if (GameUtil.bIsIphoneX_Resolution)
        {
            Vector3[] corners = new Vector3[4];
            webviewRect.GetWorldCorners(corners);
            // GetWorldCorners fills the array as bottom-left, top-left, top-right, bottom-right,
            // so indices 0 to 2 give the three corners used here.
            Vector3 bottomLeft = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[0]);
            Vector3 topLeft = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[1]);
            Vector3 topRight = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(corners[2]);
            x = (int)bottomLeft.x;
            // Screen points count y from the bottom, so subtracting from Screen.height gives the
            // top offset that SetMargins receives.
            y = (int)(Screen.height - topLeft.y);
            w = (int)(topRight.x - topLeft.x);
            h = (int)(topLeft.y - bottomLeft.y);
        }

        // A new native view is created on each show. It is initialised with this object's name,
        // and load errors are routed back to this object's LoadWebviewError method by name.
        web = new WebViewAndroid();
        web.Init(gameObject.name);
        web.SetCallbackError(gameObject.name, "LoadWebviewError");
        // Margins must be set before LoadURL so the page loads into the computed area.
        web.SetMargins(x, y, w, h);
        web.LoadURL(webviewUrl);

        web.SetVisibility(true);

        // Chat overlays are hidden while the web view covers the screen. AfterHide brings back the
        // guild chat through CheckShowChatGuild.
        SceneManager.Instance.MyPageRealScene.FlyController.HideChatLog(false, true);
        SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(false, true);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Runs after the hide has finished, which reverses the CheckShowChatGuild(false, true)
        // call made in BeforeShow.
        SceneManager.Instance.MyPageRealScene.FlyController.CheckShowChatGuild(true, true);
    }
    public override void BeforeHide()
    {
        base.BeforeHide();
        // Closes the native view before the dialog hides.
        web.CloseWebView();
        web.Init (string.Empty);
        isShowing = false;
        // Each time the low-stamina page hides, this preference is reset to false.
        if (curWebType == HelpViewModel.WebStaticType.HelpLowStamina)
        {
            var userPrefSvc = SF.Get<UserPreferenceService>();
            userPrefSvc.SetBool(GameDefine.NOT_SHOW_INTRO_STAMINA, false);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // The lock button starts hidden for every page type. Only the HelpEventQuest branch below
        // turns it back on.
        if (lockButtonOk != null)
        {
            lockButtonOk.SetActive(false);
        }
        // When arguments are given, args[0] must be a WebStaticType and args[1] is read as the
        // URL. Gacha and HelpArenaModeTraining also read args[2].
        if (args != null && args.Length > 0)
        {
            curWebType = (HelpViewModel.WebStaticType)args[0];
            webviewUrl = args[1] as string;

            // Despite its name, this is the id passed to pageService.FindById to look up the
            // dialog title. The address that actually loads stays in webviewUrl.
            string url = string.Empty;

            // Defaults that each branch below can override. IsCheckClick is not reset here, so
            // branches that read no preference keep its earlier value, and PreCheck then matches
            // it.
            IsShowOkBtn = true;
            IsShowCheckBox = false;
            IsShowTextHelperPoint = false;
            TextHelperPoint = string.Empty;

            // Each page type picks a page id and its control layout. The checkbox branches read a
            // preference key, and ClickBack writes that same key back, so adding a type means
            // updating both chains.
            if (curWebType == HelpViewModel.WebStaticType.Help)
            {
                url = "1";
            }
            else if (curWebType == HelpViewModel.WebStaticType.LeftShop)
            {
                url = "3";
            }
            else if (curWebType == HelpViewModel.WebStaticType.RightShop)
            {
                url = "4";
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpRebirth)
            {
                // Checkbox-page pattern: the OK button is hidden, the checkbox is shown, and its
                // initial state comes from this type's preference key, defaulting to false.
                IsShowOkBtn = false;
                url = GameDefine.HELP_REBIRTH.ToString();
                IsShowCheckBox = true;
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_REBIRTH, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpExchangeMedal)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_EXCHANGE_MEDAL.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_EXCHANGE_MEDAL, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpRental)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_RENTAL.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_RENTAL, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.NoteFriend)
            {
                url = GameDefine.NOTE_FRIEND.ToString();
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpMaterial)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_MATERIAL.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_MATERIAL, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpSelectMonsterEvol_Fusion)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_SELECT_MONSTER_EVOL_FUSION.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_SELECT_MONSTER_EVOL_FUSION, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpSelectMonsterAwake)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_SELECT_MONSTER_AWAKE.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_SELECT_MONSTER_AWAKE, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpAwakeConfirm)
            {
                // Keeps the OK button and hides the checkbox, and reads no preference.
                IsShowCheckBox = false;
                url = GameDefine.HELP_AWAKE_CONFIRM.ToString();
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpEvolutionFusion)
            {
                url = GameDefine.HELP_EVOLUTION_FUSION.ToString();
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpFusionReceipt)
            {
                url = GameDefine.HELP_FUSION_RECEIPT.ToString();
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpExchangeTicket)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_EXCHANGE_TICKET.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_EXCHANGE_TICKET, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.ListSupportHelperPointReward)
            {
                url = GameDefine.LIST_SUPPORT_HELPER_POINT_REWARD.ToString();
                // The helper point text shows only when a user record exists. Otherwise the
                // defaults leave it hidden and empty.
                var user = SF.Get<UserInfoService>().FindOne();
                if (user != null)
                {
                    IsShowTextHelperPoint = true;
                    TextHelperPoint = string.Format(GameDefine.TEXT_HELPER_POINT, user.HelperPoint);
                }
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpEventQuest)
            {
                url = GameDefine.HELP_EVENT_QUEST.ToString();
                // Shows the lock button for this page. WaiteAndShowButton or a `show=` callback
                // can hide it again.
                if (lockButtonOk != null)
                {
                    lockButtonOk.SetActive(true);
                }
            }
            else if (curWebType == HelpViewModel.WebStaticType.Gacha)
            {
                // The page id comes from the third argument, so callers must pass at least three
                // arguments for this type.
                url = args[2].ToString();
            }
            else if (curWebType == HelpViewModel.WebStaticType.Maintenaince)
            {
                // Only hides the OK button. No page id or checkbox is set for this type.
                IsShowOkBtn = false;
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaMode)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_ARENA_MODE.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_ARENA_FIRST_SHOW, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaModeMain)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_ARENA_MODE_MAIN.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_ARENA_MAIN_FIRST_SHOW, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaModeOffline)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_ARENA_MODE_OFFLINE.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_ARENA_OFFLINE_FIRST_SHOW, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaTrainingTopMode)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_ARENA_TRAINING_MODE.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_ARENA_TRAINING_FIRST_SHOW, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaModeTraining)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = false;
                // Page id from args[2] with no checkbox. Its ClickBack branch saves nothing.
                url = args[2].ToString();
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaRanking)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_ARENA_RANKING.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_RANKING, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaRankingMain)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_ARENA_RANKING_MAIN.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_RANKING_MAIN, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaPointHistory)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_ARENA_POINT_HISTORY.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_POINT_HISTORY, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaPointHistoryMain)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_ARENA_POINT_HISTORY_MAIN.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_ARENA_POINT_HISTORY_MAIN, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpMaterialQuest)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_MATERIAL_QUEST.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_MATERIAL_QUEST_FIRST_SHOW, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpTicketQuest)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_TICKET_QUEST.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_TICKET_QUEST, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildNone)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_GUILD_NON_MEMBER.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_GUILD_NON_MEMBER, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildNewbie)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_GUILD_NEWBIE.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_GUILD_NEWBIE, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildRoleMember)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_GUILD_ROLE_MEMBER.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_GUILD_ROLE_MEMBER, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildRoleSubMaster)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_GUILD_ROLE_SUBMASTER.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_GUILD_ROLE_SUBMASTER, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildRoleMaster)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_GUILD_ROLE_MASTER.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_GUILD_ROLE_MASTER, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpEffortValue)
            {
                IsShowOkBtn = false;
                IsShowCheckBox = true;
                url = GameDefine.HELP_EFFORT_VALUE.ToString();
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_EFFORT_VALUE_KEY, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpChallengeMissionDetail)
            {
                IsShowCheckBox = false;
                url = GameDefine.HELP_CHALLENGE_MISSION_DETAIL;
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpChoseRuleEvrario)
            {
                // The checkbox stays hidden, but its value is still loaded, and ClickBack still
                // writes it back if it changed.
                IsShowOkBtn = false;
                url = GameDefine.HELP_CHOSE_EVRARIO_RULE.ToString();
                IsShowCheckBox = false;
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_CHOSE_EVRARIO_RULE_VALUE_KEY, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpListSeries)
            {
                IsShowOkBtn = false;
                url = GameDefine.HELP_LIST_SERIES.ToString();
                IsShowCheckBox = true;
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_LIST_SERIES_VALUE_KEY, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpIntroduceLoginRewardDetail)
            {
                IsShowCheckBox = false;
                url = GameDefine.HELP_INTRODUCE_LOGIN_REWARD_DETAIL.ToString();
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildScoreBattle)
            {
                IsShowOkBtn = false;
                url = GameDefine.HELP_GUILD_SCORE_BATTLE.ToString();
                IsShowCheckBox = true;
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_GUILD_SCORE_BATTLE, false);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpHeroesChallengeScoreResult)
            {
                IsShowOkBtn = false;
                url = GameDefine.HELP_HEROES_CHALLENGE_SCORE_RESULT.ToString();
                IsShowCheckBox = true;
                IsCheckClick = preferenceService.GetBool(GameDefine.HELP_BOX_HEROES_CHALLENGE_SCORE_RESULT, false);
            }
            // The title changes only when a page record matches the id. Otherwise WebTitle keeps
            // its previous value.
            AppData.MasterPage page = pageService.FindById(url);
            if (page != null)
            {
                WebTitle = page.Name;
            }
            // Taken after every branch has run, so the snapshot holds the value the user sees
            // first.
            PreCheck = IsCheckClick;
            // HelpLowStamina leaves the rect where it is. Other types move it, keeping the x from
            // the transform's local position.
            if (curWebType != HelpViewModel.WebStaticType.HelpLowStamina)
            {
                if (IsShowCheckBox)
                {
                    // Because BeforeShow reads webviewRect.anchoredPosition, this position reaches
                    // the native view only if PassParams runs before BeforeShow.
                    webviewRect.anchoredPosition = new Vector2(webviewRect.transform.localPosition.x, defaultYPos);
                }
                else
                {
                    webviewRect.anchoredPosition = new Vector2(webviewRect.transform.localPosition.x, newYPos);
                }
            }
        }

        Logger.Log("Show webview: " + webviewUrl);
    }

    public void WebViewDidFinishLoad()
    {
        // Has no effect for HelpLowStamina. For other types it starts the delayed hiding of the
        // lock button.
        if (curWebType != HelpViewModel.WebStaticType.HelpLowStamina)
        {
            Logger.Log("WebViewDidFinishLoad");
            StartCoroutine(WaiteAndShowButton());
        }
    }

    IEnumerator WaiteAndShowButton()
    {
        // Waits three seconds of scaled game time after loading finishes before the lock button is
        // hidden.
        yield return new WaitForSeconds(3f);
        Logger.Log("lockButtonOk.SetActive (false);");
        if (lockButtonOk != null)
        {
            lockButtonOk.SetActive (false);
        }
    }
    public void WebviewCallback(string url)
    {
        // Null or empty URLs are ignored before anything is logged.
        if (string.IsNullOrEmpty(url))
        {
            return;
        }

        Logger.Log("WebviewCallback " + url);

        // Only URLs with this exact prefix are parsed. Any other URL is logged and then ignored.
        string prefix = "dialog://button?";
        // dialog://button?show=1
        if (url.StartsWith(prefix))
        {
            string data = url.Substring(prefix.Length, url.Length - prefix.Length);
            string[] entries = data.Split('&');
            foreach (string entry in entries)
            {
                // Entries with no `=` are skipped. Anything after a second `=` is ignored, and if
                // several `show` keys appear, the last one decides.
                string[] kv = entry.Split('=');
                if (kv.Length >= 2)
                {
                    string key = kv [0];
                    string val = kv [1];
                    if (key == "show")
                    {
                        Logger.Log("Set active lock button " + (val == "0")) ;
                        if (lockButtonOk != null)
                        {
                            // Inverted mapping: `show=0` activates the lock button, and any other
                            // value such as `1` deactivates it.
                            lockButtonOk.SetActive(val == "0");
                        }
                    }
                }
            }
        }
    }

    public void LoadWebviewError()
    {
        Logger.Log("Webview load error");
        // Reports the failure through the scene manager, then hides the lock button if it is
        // currently active.
        SceneManager.Instance.ShowWebViewLoadError();
        if (lockButtonOk != null && lockButtonOk.activeSelf)
        {
            lockButtonOk.SetActive(false);
        }
    }

    public void ClickBack()
    {
      
        // The dialog callback runs first, and the checkbox preference is saved after it.
        DialogCallBack(0);
        // Saves only when the value differs from the PassParams snapshot. Page types not listed
        // below save nothing, and the HelpArenaModeTraining branch is empty.
        if (PreCheck != IsCheckClick)
        {
            if (curWebType == HelpViewModel.WebStaticType.HelpRebirth)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_REBIRTH, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpExchangeMedal)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_EXCHANGE_MEDAL, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpRental)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_RENTAL, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpMaterial)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_MATERIAL, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpSelectMonsterEvol_Fusion)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_SELECT_MONSTER_EVOL_FUSION, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpExchangeTicket)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_EXCHANGE_TICKET, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaMode)
            {
                preferenceService.SetBool(GameDefine.HELP_ARENA_FIRST_SHOW, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaModeMain)
            {
                preferenceService.SetBool(GameDefine.HELP_ARENA_MAIN_FIRST_SHOW, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaModeOffline)
            {
                preferenceService.SetBool(GameDefine.HELP_ARENA_OFFLINE_FIRST_SHOW, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaTrainingTopMode)
            {
                preferenceService.SetBool(GameDefine.HELP_ARENA_TRAINING_FIRST_SHOW, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaModeTraining)
            {

            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaRanking)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_ARENA_RANKING, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaRankingMain)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_ARENA_RANKING_MAIN, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaPointHistory)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_ARENA_POINT_HISTORY, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpArenaPointHistoryMain)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_ARENA_POINT_HISTORY_MAIN, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpMaterialQuest)
            {
                preferenceService.SetBool(GameDefine.HELP_MATERIAL_QUEST_FIRST_SHOW, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpTicketQuest)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_TICKET_QUEST, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildNone)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_GUILD_NON_MEMBER, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildNewbie)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_GUILD_NEWBIE, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildRoleMember)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_GUILD_ROLE_MEMBER, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildRoleSubMaster)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_GUILD_ROLE_SUBMASTER, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildRoleMaster)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_GUILD_ROLE_MASTER, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpEffortValue)
            {
                preferenceService.SetBool(GameDefine.HELP_EFFORT_VALUE_KEY, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpChoseRuleEvrario)
            {
                preferenceService.SetBool(GameDefine.HELP_CHOSE_EVRARIO_RULE_VALUE_KEY, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpListSeries)
            {
                preferenceService.SetBool(GameDefine.HELP_LIST_SERIES_VALUE_KEY, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpGuildScoreBattle)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_GUILD_SCORE_BATTLE, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpHeroesChallengeScoreResult)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_HEROES_CHALLENGE_SCORE_RESULT, IsCheckClick);
            }
            else if (curWebType == HelpViewModel.WebStaticType.HelpSelectMonsterAwake)
            {
                preferenceService.SetBool(GameDefine.HELP_BOX_SELECT_MONSTER_AWAKE, IsCheckClick);
            }
        }
    }



    public void OnCheckBoxClick()
    {
        // Goes through the property setter, so bound views see the toggle, and ClickBack later
        // compares the result against PreCheck.
        IsCheckClick = !IsCheckClick;
    }

    protected override void Awake()
    {
        base.Awake();
    }
}
