/*
 * Shows a help or info page inside a native web view placed over a UI rectangle. PassParams runs
 * first: it stores the page kind and URL, maps the kind to a page id, and looks up that page to
 * set WebTitle. BeforeShow then subscribes ClickBack to the escape event, converts webviewRect's
 * layout values into pixel margins, creates the web view and loads the URL. BeforeHide undoes both
 * steps. The static isShowing flag is true from BeforeShow until BeforeHide.
 */
using Foundation.Databinding.View;
using UnityEngine;

[BasicView]
public class HelpViewModel : SceneContext {
	/// <summary>
	/// Page kinds passed as the first PassParams argument. Kinds without a branch in PassParams,
	/// such as Support, Maintenaince or HelpArenaModeTraining, keep an empty page id.
	/// </summary>
	public enum WebStaticType {
		Help					= 0,
		LeftShop				= 1,
		RightShop				= 2,
		BackUpData				= 3,
		Maintenaince			= 4,
		TermAndCondition		= 5,
		Support					= 6,
		Gacha					= 7,
		HelpRebirth				= 8,
		HelpExchangeMedal		= 9,
		HelpRental				= 10,
		NoteFriend				= 11,
		HelpMaterial			= 12,
		HelpSelectMonsterEvol_Fusion = 13,
		HelpEvolutionFusion		= 14,
		HelpFusionReceipt		= 15,
		HelpExchangeTicket		= 16,
		ListSupportHelperPointReward = 17,
		HelpEventQuest			= 18,
		HelpArenaMode = 19,
		HelpArenaRanking = 20,
		HelpArenaPointHistory = 21,
		HelpMaterialQuest		= 22,
		HelpTicketQuest			= 23,
		HelpGuildNone			= 24,
		HelpGuildNewbie			= 25,
		HelpGuildRoleMember		= 26,
		HelpGuildRoleMaster		= 27,
		HelpGuildRoleSubMaster	= 28,
		HelpEffortValue			= 29,
		HelpLowStamina			= 30,
		HelpChallengeMissionDetail = 31,
		HelpChoseRuleEvrario		= 32,
		HelpListSeries			= 33,
		HelpIntroduceLoginRewardDetail = 34,
		HelpGuildScoreBattle	= 35,
		HelpHeroesChallengeScoreResult	= 36,
		HelpArenaModeTraining = 37,
		HelpArenaTrainingTopMode = 38,
		HelpArenaModeMain = 39,
		HelpArenaRankingMain = 40,
        HelpArenaPointHistoryMain = 41,
        HelpSelectMonsterAwake   = 42,
        HelpAwakeConfirm         = 43,
        HelpArenaModeOffline = 44,
	};

	public WebStaticType	curWebType;
	/// <summary>
	/// Its anchored position and size are read in BeforeShow to place the native view, so it must
	/// be assigned before the scene shows.
	/// </summary>
	public RectTransform	webviewRect;
	/// <summary>
	/// URL from the second PassParams argument, loaded in BeforeShow.
	/// </summary>
	string 					webviewUrl;
	/// <summary>
	/// Resolved once, when the instance is created, from the service locator.
	/// </summary>
	private PageService		pageService = SF.Get<PageService>();
	[SerializeField]		private string	_webTitle = string.Empty;  
	public static bool		isShowing;
	/// <summary>
	/// Created anew in each BeforeShow and closed in BeforeHide.
	/// </summary>
	private WebViewAndroid	web;

	public HelpViewModel() {
		
	}

	public string WebTitle {
		get {
			return _webTitle;
		}
		set {
			_webTitle = value;			
			NotifyProperty("WebTitle", value);
		}
		
	}

	

	public override void BeforeLoad() {
		base.BeforeLoad();
	}

	public override void BeforeShow() {
		base.BeforeShow();
		BaseRealScene.Instance.OnEscape		+= ClickBack;
		isShowing			= true;

		// The layout treats the screen as 1136 units tall. world_pixel converts units to pixels,
		// and cam_width is the screen width in units. A 640x1136 screen gives world_pixel 1 and
		// cam_width 640. A 750x1334 screen gives world_pixel about 1.174 and cam_width about
		// 638.7.
		float world_pixel = 1.0f;
		world_pixel	= Screen.height / 1136f;
		float cam_width	= 1136f / Screen.height * Screen.width;

		// Adding half the layout width turns an x measured from the centre into one measured from
		// the left edge. Negating y turns a downward, negative offset into a positive distance
		// from the top.
		int ws_x	= (int)((webviewRect.anchoredPosition.x + (cam_width / 2)) * world_pixel);
		int ws_y	= (int)(webviewRect.anchoredPosition.y * world_pixel * -1);
		int ws_w	= (int)(webviewRect.sizeDelta.x * world_pixel);
		// Screen.height is added to the scaled height. With world_pixel 1 on a 1136-pixel screen,
		// a sizeDelta.y of -200 gives 936 pixels.
		int ws_h	= (int)(webviewRect.sizeDelta.y * world_pixel + Screen.height);


		Logger.Log(string.Format("Webview Size: ({0},{1}, {2}, {3}) -> ScreenW: {4}", ws_x, ws_y, ws_w, ws_h, Screen.width ));
		Logger.Log(string.Format("anchoredPosition: {0},{1} ", webviewRect.anchoredPosition.x, webviewRect.anchoredPosition.y ));			

		// On screens flagged as iPhone X resolution, the margins are taken from the rect's real
		// corners projected through the UI camera. Unity returns them as bottom-left, top-left,
		// top-right, bottom-right, and screen y is flipped so the top margin counts down from the
		// top.
		if (GameUtil.bIsIphoneX_Resolution == true) {
			Vector3[] v = new Vector3[4];
			webviewRect.GetWorldCorners(v);
			Vector3 sp1 = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(v[0]);
			Vector3 sp2 = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(v[1]);
			Vector3 sp3 = BaseRealScene.Instance.CameraUI.WorldToScreenPoint(v[2]);

			ws_x	= (int)sp1.x;
			ws_y	= (int)(Screen.height - sp2.y);
			ws_w	= (int)(sp3.x - sp2.x);
			ws_h	= (int)(sp2.y - sp1.y);
		}

		web	= new WebViewAndroid();
		// Load errors go by name to a method on the scene manager's game object. The handler is
		// registered before LoadURL so that errors during loading have a receiver.
		web.SetCallbackError(SceneManager.Instance.gameObject.name, "ShowWebViewLoadError");
		web.SetMargins(ws_x, ws_y, ws_w, ws_h);

		web.LoadURL(webviewUrl);
		web.SetVisibility(true);
	}

	/// <summary>
	/// Reports MENU as the active footer button for this scene.
	/// </summary>
	protected override FooterButtonType ActiveFooterButton {
		get { return FooterButtonType.MENU; }
	}

	public override void BeforeHide() {
		base.BeforeHide();
		// Pairs with the += in BeforeShow; without it each show would add one more ClickBack
		// handler.
		BaseRealScene.Instance.OnEscape -= ClickBack;
		web.CloseWebView();		
		isShowing = false;
	}

	public override void PassParams(params object[] args) {
		base.PassParams(args);
		// Any non-empty argument array also reads args[1], so callers must pass at least the kind
		// and the URL.
		if(args != null && args.Length > 0) {
			curWebType = (WebStaticType)args[0];
			webviewUrl = args[1] as string;
			
			string pageType = string.Empty;
			
			// Each branch maps the kind to the page id looked up below. Only Help also shows the
			// top header with the help title.
			if(curWebType == WebStaticType.Help) {
				pageType = "1";
				isShowTopHeader(true, false, GameDefine.SCENE_HELP_TITLE, ContextEnum.NONE);
			} else if (curWebType == WebStaticType.LeftShop) {
				pageType = "3";
			} else if(curWebType == WebStaticType.RightShop) {
				pageType = "4";
			} else if (curWebType == WebStaticType.HelpRebirth) {
				pageType = GameDefine.HELP_REBIRTH.ToString ();
			} else if (curWebType == WebStaticType.HelpExchangeMedal) {
				pageType = GameDefine.HELP_EXCHANGE_MEDAL.ToString ();
			} else if (curWebType == WebStaticType.HelpRental) {
				pageType = GameDefine.HELP_RENTAL.ToString ();
			} else if (curWebType == WebStaticType.NoteFriend) {
				pageType = GameDefine.NOTE_FRIEND.ToString ();
			} else if (curWebType == WebStaticType.HelpMaterial) {
				pageType = GameDefine.HELP_MATERIAL.ToString ();
			} else if (curWebType == WebStaticType.HelpSelectMonsterEvol_Fusion) {
				pageType = GameDefine.HELP_SELECT_MONSTER_EVOL_FUSION.ToString ();
			} else if (curWebType == WebStaticType.HelpEvolutionFusion) {
				pageType = GameDefine.HELP_EVOLUTION_FUSION.ToString ();
			} else if (curWebType == WebStaticType.HelpFusionReceipt) {
				pageType = GameDefine.HELP_FUSION_RECEIPT.ToString ();
			} else if (curWebType == WebStaticType.HelpExchangeTicket) {
				pageType = GameDefine.HELP_EXCHANGE_TICKET.ToString ();
			} else if (curWebType == WebStaticType.ListSupportHelperPointReward) {
				pageType = GameDefine.LIST_SUPPORT_HELPER_POINT_REWARD.ToString ();
			} else if (curWebType == WebStaticType.HelpEventQuest) {
				pageType = GameDefine.HELP_EVENT_QUEST.ToString ();
			} else if (curWebType == WebStaticType.HelpArenaMode) {
				pageType = GameDefine.HELP_ARENA_MODE.ToString ();
			} else if (curWebType == WebStaticType.HelpArenaModeMain) {
				pageType = GameDefine.HELP_ARENA_MODE_MAIN.ToString ();
			} else if (curWebType == WebStaticType.HelpArenaModeOffline) {
				pageType = GameDefine.HELP_ARENA_MODE_OFFLINE.ToString ();
			} else if (curWebType == WebStaticType.HelpArenaTrainingTopMode) {
				pageType = GameDefine.HELP_ARENA_TRAINING_MODE.ToString ();
			} else if (curWebType == WebStaticType.HelpArenaRanking) {
				pageType = GameDefine.HELP_ARENA_RANKING.ToString ();
			} else if (curWebType == WebStaticType.HelpArenaRankingMain) {
				pageType = GameDefine.HELP_ARENA_RANKING_MAIN.ToString ();
			} else if (curWebType == WebStaticType.HelpArenaPointHistory) {
				pageType = GameDefine.HELP_ARENA_POINT_HISTORY.ToString ();
			} else if (curWebType == WebStaticType.HelpArenaPointHistoryMain) {
				pageType = GameDefine.HELP_ARENA_POINT_HISTORY_MAIN.ToString ();
			} else if (curWebType == WebStaticType.HelpTicketQuest) {
				pageType = GameDefine.HELP_TICKET_QUEST.ToString ();
			} else if (curWebType == WebStaticType.HelpGuildNone) {
                pageType = GameDefine.HELP_GUILD_NON_MEMBER.ToString ();
			} else if (curWebType == WebStaticType.HelpGuildNewbie) {
                pageType = GameDefine.HELP_GUILD_NEWBIE.ToString ();
			} else if (curWebType == WebStaticType.HelpGuildRoleMember) {
                pageType = GameDefine.HELP_GUILD_ROLE_MEMBER.ToString ();
			} else if (curWebType == WebStaticType.HelpGuildRoleSubMaster) {
                pageType = GameDefine.HELP_GUILD_ROLE_SUBMASTER.ToString ();
			} else if (curWebType == WebStaticType.HelpGuildRoleMaster) {
                pageType = GameDefine.HELP_GUILD_ROLE_MASTER.ToString ();
            } else if (curWebType == WebStaticType.Gacha) {
                // Gacha is the one kind whose page id comes from the caller, as a third argument.
                pageType = args [2].ToString();
			} else if (curWebType == WebStaticType.HelpMaterialQuest) {
				pageType = GameDefine.HELP_MATERIAL_QUEST.ToString ();
			} else if (curWebType == WebStaticType.HelpEffortValue) {
				pageType = GameDefine.HELP_EFFORT_VALUE.ToString ();
			} else if (curWebType == WebStaticType.HelpLowStamina) {
				pageType = GameDefine.HELP_LOW_STAMINA.ToString ();
			} else if (curWebType == WebStaticType.HelpChoseRuleEvrario) {
				pageType = GameDefine.HELP_CHOSE_EVRARIO_RULE.ToString ();
			} else if (curWebType == WebStaticType.HelpChallengeMissionDetail) {
				pageType = GameDefine.HELP_CHALLENGE_MISSION_DETAIL;
			} else if (curWebType == WebStaticType.HelpListSeries) {
				pageType = GameDefine.HELP_LIST_SERIES.ToString ();
			} else if (curWebType == WebStaticType.HelpIntroduceLoginRewardDetail) {
				pageType = GameDefine.HELP_INTRODUCE_LOGIN_REWARD_DETAIL.ToString ();
			} else if (curWebType == WebStaticType.HelpGuildScoreBattle) {
				pageType = GameDefine.HELP_GUILD_SCORE_BATTLE.ToString();
			} else if (curWebType == WebStaticType.HelpHeroesChallengeScoreResult) {
				pageType = GameDefine.HELP_HEROES_CHALLENGE_SCORE_RESULT.ToString();
			} else if (curWebType == WebStaticType.HelpSelectMonsterAwake) {
				pageType = GameDefine.HELP_SELECT_MONSTER_AWAKE.ToString();
			} else if (curWebType == WebStaticType.HelpAwakeConfirm) {
				pageType = GameDefine.HELP_AWAKE_CONFIRM.ToString();
			}

			// WebTitle is set only when a page with that id exists. Otherwise it keeps its earlier
			// value.
			AppData.MasterPage page	= pageService.FindById(pageType);
			if(page != null) {
				WebTitle = page.Name;
			}
		}

        // This logs even when no arguments were passed, in which case the URL is whatever an
        // earlier call stored.
        Logger.Log("Show webview: " + webviewUrl);
	}

	public void ClickBack() {
		// Escape presses are ignored unless this scene is the one currently shown.
		if(this.Status == ContextStatus.SHOW) {
			SceneManager.Instance.SwitchBackState();
		}
	}

    protected override void Awake() {
        base.Awake();
    }
}
