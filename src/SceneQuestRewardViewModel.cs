/*
 * Drives the quest result screen after a battle: it reveals the clear bonus, perfect and drop
 * rewards, then steps through first-clear, helper-point, killer, multiplayer and special reward
 * panels before leaving. PassParams takes the battle, waves, players, clear result and player
 * data. It resets all per-visit state, expands drops to one entry per unit and calls
 * CheckResultBattle and MonsterLevelUp; both hand their persistence work to a background thread
 * under syncLock. AfterShow starts a coroutine chain: bonus, then perfect, then drops. Each new
 * rare monster switches to an animation scene, and the flags left behind let AfterShow resume the
 * chain. Taps go through OnTabScreen to OnCheckBoxStatus, which advances one panel per tap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using System.Linq;
using AppData;
using Gameprotobuf;
using static CommonObj;
using MultiData;
using UnityEngine;
using Battle;
using UnityEngine.UI;
using Foundation.Databinding.View;

public class SceneQuestRewardViewModel : SceneContext
{
	/// <summary>
	/// Services are resolved once, when the view model is constructed, and shared by every visit to
	/// this scene.
	/// </summary>
	private StageService stageService = SF.Get<StageService>();
	private UserMonsterCollectionService monsterCollectionService = SF.Get<UserMonsterCollectionService>();
	private UserSkillJewelService userSkillService = SF.Get<UserSkillJewelService>();
	private UserInfoService userInfoService = SF.Get<UserInfoService>();
	private MonsterService monsterService = SF.Get<MonsterService>();
	private AchievementService achievementService = SF.Get<AchievementService>();
	/// <summary>
	/// Used only inside MonsterLevelUp's background job to apply the battle's wave experience to
	/// each eligible monster.
	/// </summary>
	private StrengthenBL strengthenBL = new StrengthenBL();

    /// <summary>
    /// Static lock shared by the two background jobs, reward receipt in CheckResultBattle and
    /// level-up in MonsterLevelUp, so they never run at the same time, even across instances.
    /// </summary>
    private static readonly object syncLock = new object();

	public AppData.MasterArea userArea;
	public AppData.MasterStage userStage;
	public UserInfoCommon HelperFriend;
	public GameObject RewardList;
	public GameObject RewardIcon;
	public GameObject RewardSkillIcon;
	public GameObject RewardMonsterIcon;
	public QuestRewardMonsterController monsterRewardController;
	public AttachSound SoundSE59;
	public AttachSound SoundSE94;
	public AttachSound SoundSE288;
	public UIRewardQuest rewardUI;
	public RectTransform Note;
	public Image ClearReward;
	public Image PerfectReward;
	public Image BonusClearReward;
	public Image BonusPerfectReward;
	/// <summary>
	/// One instantiated icon per ListDropReward entry. Index i here, in ListDropReward and in
	/// isShowNewMonster refers to the same drop.
	/// </summary>
	public List<GameObject> RewardIconList = new List<GameObject>();
	public List<Sprite> ListRewardSprite;
	public List<GameObject> NumReward;
	public UnityEngine.UI.GridLayoutGroup RewardPosControl;
	public AttachPrefab DiamondEffect;

	/// <summary>
	/// Guards the host-bonus reveal at the start of InitDropRewardObject so it happens only on the
	/// first pass, even though the coroutine is restarted after each new-monster animation.
	/// </summary>
	private bool isInitFirstTime = false;
	/// <summary>
	/// True while the stage first-clear reward is on screen, false for the area first-clear reward.
	/// It picks the sound and the follow-up timing in OnCheckBoxStatus and OnFirstClearClick.
	/// </summary>
	private bool isStage = false;

	[SerializeField]
	private bool _isShowBonusNormalReward;

	[SerializeField]
	private bool _isShowBonusPerfectReward;

	private string _rewardInfo = string.Empty;

	private string _areaImage = string.Empty;

	private string _areaAttribute = string.Empty;

	[SerializeField]
	private string _bonusNum = string.Empty;

	[SerializeField]
	private string _perfectNum = "0";

	[SerializeField]
	private string _bonusHostNum = string.Empty;

	[SerializeField]
	private string _perfectHostNum = string.Empty;

	[SerializeField]
	private bool _isPerfectWin;

	[SerializeField]
	private bool _isDropReward;

	[SerializeField]
	private bool _multiBonusReward = false;

	[SerializeField]
	private bool _showUserReward = false;

	[SerializeField]
	private bool _showMonsterReward = false;

	[SerializeField]
	private bool _showMainTab = false;

	[SerializeField]
	private AppData.UserInfo _oldUserInfo = new AppData.UserInfo();

	[SerializeField]
	private bool _hideInfo = false;

	[SerializeField]
	private bool _isShowClearStage;

	[SerializeField]
	private bool _showAnim = false;

	[SerializeField]
	private bool _isShowNumDiamond = false;

	[SerializeField]
	private int _numDiamond;

	[SerializeField]
	private bool _isShowDescriptionDrop = false;

	[SerializeField]
	private string _textDescriptionDrop = "0";

	[SerializeField]
	private bool _isContinueAndAlive = false;

	[SerializeField]
	private AppData.UserAchievementWrapper _userAchi;

	[SerializeField]
	private bool _showNoteTab;

	private string _bonusRewardText = string.Empty;

	[SerializeField]
	private bool _isShowHelperPoint;

	/// <summary>
	/// While true, drop icons play their SHOW animation one by one. The first tap clears it, and
	/// InitDropRewardObject's end clears it once every drop is revealed.
	/// </summary>
	private bool isAnimating;
	/// <summary>
	/// Index of the next drop icon to reveal. It lets InitDropRewardObject resume where it stopped
	/// after leaving for a new-monster animation.
	/// </summary>
	private int currentReward = 0;
	/// <summary>
	/// Set when the result carries an area first-clear reward with Num above zero. It keeps
	/// IsShowClearStage false after the stage reward, so the next tap shows the area reward.
	/// </summary>
	private bool isFirstClearArea = false;

	/// <summary>
	/// Server result of the clear. Almost every method reads it, so PassParams must have set it
	/// first.
	/// </summary>
	public StageService.ClearStageResult result;
	public System.Collections.Generic.Dictionary<string, Gameprotobuf.PlayerDto> playerDtos;
	public bool IsResetSceneMonster = true;

	/// <summary>
	/// Becomes true once the stage first-clear reward has been shown, so the next first-clear tap
	/// moves on to the area reward.
	/// </summary>
	private bool isShowedReward = false;
	/// <summary>
	/// Most recent monster prepared for a detail or animation view. It is overwritten by each drop,
	/// bonus or perfect reveal.
	/// </summary>
	private AppData.UserMonster monsterForShowDrop;
	/// <summary>
	/// Seconds to wait after requesting the new-monster animation scene before the icon beneath it
	/// is coloured in.
	/// </summary>
	private const float delaysShowIcon = 0.1f;
	/// <summary>
	/// Pending flags read by AfterShow to decide which reveal to start. Each is cleared just before
	/// its coroutine starts, so a return from an animation scene resumes with the next stage.
	/// </summary>
	private bool isNewBonusReward = false;
	private bool isNewPerfectReward = false;
	private bool showNewMonsterBonus = false;
	private bool showNewMonsterPerfect = false;
	/// <summary>
	/// Set only when every drop has been revealed; after that, taps advance the panels instead of
	/// skipping animation.
	/// </summary>
	private bool isShowRewardDone = false;
	/// <summary>
	/// Blocks OnFirstClearClick until three seconds after a first-clear or helper panel appears, so
	/// the panel cannot be dismissed during its entrance.
	/// </summary>
	private bool isCanClickFirstClear = false;

	public System.Collections.Generic.List<CommonObj.Reward> ListDropReward = new System.Collections.Generic.List<CommonObj.Reward>();
	public System.Collections.Generic.List<AppData.MasterStage.Wave> ListStage = new System.Collections.Generic.List<AppData.MasterStage.Wave>();
	public ObservableCollection<PartyMember> partyMembers = new ObservableCollection<PartyMember>();
	public ObservableCollection<CommonObj.Reward> killerRewardList = new ObservableCollection<CommonObj.Reward>();
	/// <summary>
	/// Clones of the party taken before MonsterLevelUp changes anything, giving a before-battle
	/// snapshot next to currentMonsters.
	/// </summary>
	public System.Collections.Generic.List<AppData.UserMonster> listOldMonster = new List<AppData.UserMonster>();
	public System.Collections.Generic.List<AppData.UserMonster> currentMonsters = new List<AppData.UserMonster>();
	/// <summary>
	/// Filled in pairs by MonsterLevelUp: entry i of listNewSkill was unlocked by entry i of
	/// listMonsterLearnSkill, so the two lists stay aligned.
	/// </summary>
	public System.Collections.Generic.List<AppData.MasterSkill> listNewSkill = new List<AppData.MasterSkill>();
	public System.Collections.Generic.List<AppData.UserMonster> listMonsterLearnSkill = new List<AppData.UserMonster>();
	public System.Collections.Generic.List<AppData.UserInfoCommon> lstPlayer = new System.Collections.Generic.List<AppData.UserInfoCommon>();
	/// <summary>
	/// One flag per ListDropReward entry, built in CheckResultBattle. It is true only for the first
	/// occurrence of a new monster of rarity above TWO, when drops were received.
	/// </summary>
	private List<bool> isShowNewMonster = new List<bool>();
	public List<MultiRewardIcon> listMultiReward = new List<MultiRewardIcon>();
	/// <summary>
	/// Monster ids already scheduled for a new-monster animation across bonus, perfect and drops,
	/// so a duplicate id animates only once.
	/// </summary>
	private List<string> listMonsterNew = new List<string>();
	public List<string> userMultiFirstMeetId = new List<string>();
	/// <summary>
	/// Checked by OnCheckBoxStatus before it leaves the multiplayer bonus panel or opens the
	/// special reward dialog. This class only resets it.
	/// </summary>
	public bool isDoneAnimMulti = false;
	public bool IsShowSpecialReward = false;
	private bool preShowSpecialReward = false;
	public List<string> ListIdMonsterAlive = new List<string>();

	/// <summary>
	/// Ensures the single-player killer reward panel is opened only once per visit.
	/// </summary>
	private bool preShowKillerReward = false;
	public bool isDoneKillerRewardAnim = false;
	public int CurRewardKiller = 0;
	/// <summary>
	/// Loaded from user info. False means the first-time introduction dialog must be shown before
	/// the killer reward animation starts.
	/// </summary>
	private bool IsFirstShowKillerReward = false;
	/// <summary>
	/// True while killer reward icons may animate. A tap in that state forces every icon to show,
	/// and DelayShowRewardKiller clears it one second later.
	/// </summary>
	public bool StartAnimKillerReward = false;
	/// <summary>
	/// Ensures the helper-point reset panel is shown only once per visit.
	/// </summary>
	private bool IsShowAnimHelper = false;
	private bool IsShowGetNewMonsterFirstClear = false;
	private bool IsShowGetNewSkillFirstClear = false;
	/// <summary>
	/// Set when the area first-clear monster animation was started, so BeforeShow can hide the
	/// first-clear panel when the scene comes back.
	/// </summary>
	private bool _isShowAnimNewMonster;
	private AppData.UserMonster _monsterFromClearArea;

	public Battle.Battle model;

	public List<KillerRewardIcon> KillerRewardList = new List<KillerRewardIcon>();

	[SerializeField]
	private bool _isShowKillerReward;

	[SerializeField]
	private bool _isShowKillerRewardMulti;

	/// <summary>
	/// True after switching to a new-monster animation scene. BeforeShow uses it to reset panels
	/// once on return.
	/// </summary>
	private bool _isSwitchToGetNew = false;

	/// <summary>
	/// Set by CheckPushMission. It makes OnCheckBoxStatus insert the push-mission introduction
	/// dialogs, each once, tracked by the two flags that follow.
	/// </summary>
	private bool isInPushMission;
	private bool isShowClearRewardNotify;
	private bool isShowClearRewardMultiNotify;
	/// <summary>
	/// Set while a push-mission dialog is open, so taps are ignored until its close callback clears
	/// it.
	/// </summary>
	private bool BlockAllClick;

	/// <summary>
	/// Each bindable property stores its field and then calls NotifyProperty with its own name, so
	/// bound views refresh on every set, even when the value is unchanged.
	/// </summary>
	public String ReWardInfo {
		get {
			return this._rewardInfo;
		}
		set {
			this._rewardInfo = value;
			this.NotifyProperty ("ReWardInfo", value);
		}
	}

	public String AreaImage {
		get {
			return this._areaImage;
		}
		set {
			this._areaImage = value;
			this.NotifyProperty ("AreaImage", value);
		}
	}

	public String AreaAttribute {
		get {
			return this._areaAttribute;
		}
		set {
			this._areaAttribute = value;
			this.NotifyProperty ("AreaAttribute", value);
		}
	}

	public bool IsShowBonusNormalReward {
		get { 
			return this._isShowBonusNormalReward;
		}
		set {
			this._isShowBonusNormalReward = value;
			this.NotifyProperty ("IsShowBonusNormalReward", value);
		}
	}

	public bool IsShowBonusPerfectReward {
		get { 
			return this._isShowBonusPerfectReward;
		}
		set {
			this._isShowBonusPerfectReward = value;
			this.NotifyProperty ("IsShowBonusPerfectReward", value);
		}
	}

	public string BonusNum {
		get { 
			return this._bonusNum;
		}
		set {
			this._bonusNum = value;
			this.NotifyProperty ("BonusNum", value);
		}
	}

	public string PerfectNum {
		get { 
			return this._perfectNum;
		}
		set {
			this._perfectNum = value;
			this.NotifyProperty ("PerfectNum", value);
		}
	}

	public string BonusHostNum {
		get { 
			return this._bonusHostNum;
		}
		set {
			this._bonusHostNum = value;
			this.NotifyProperty ("BonusHostNum", value);
		}
	}

	public string PerfectHostNum {
		get { 
			return this._perfectHostNum;
		}
		set {
			this._perfectHostNum = value;
			this.NotifyProperty ("PerfectHostNum", value);
		}
	}

	public bool IsPerfectWin {
		get {
			return this._isPerfectWin;
		}
		set {
			this._isPerfectWin = value;
			this.NotifyProperty ("IsPerfectWin", value);
		}
	}

	public bool IsDropReward {
		get {
			return this._isDropReward;
		}
		set {
			this._isDropReward = value;
			this.NotifyProperty ("IsDropReward", value);
		}
	}

	public bool MultiBonusReward {
		get { 
			return this._multiBonusReward;
		}
		set {
			this._multiBonusReward = value;
			this.NotifyProperty ("MultiBonusReward", value);
		}
	}

	public bool ShowUserReward {
		get { 
			return this._showUserReward;
		}
		set {
			this._showUserReward = value;
			this.NotifyProperty ("ShowUserReward", value);
		}
	}

	public bool ShowMonsterReward {
		get { 
			return this._showMonsterReward;
		}
		set {
			this._showMonsterReward = value;
			this.NotifyProperty ("ShowMonsterReward", value);
		}
	}

	public bool ShowMainTab {
		get { 
			return this._showMainTab;
		}
		set {
			this._showMainTab = value;
			this.NotifyProperty ("ShowMainTab", value);
		}
	}

	public AppData.UserInfo OldUserInfo {
		get { 
			return this._oldUserInfo;
		}
		set {
			this._oldUserInfo = value;
			this.NotifyProperty ("OldUserInfo", value);
		}
	}

	public bool HideInfo {
		get { 
			return this._hideInfo;
		}
		set {
			this._hideInfo = value;
			this.NotifyProperty ("HideInfo", value);
		}
	}

	public bool IsShowClearStage {
		get { 
			return this._isShowClearStage;
		}
		set {
			this._isShowClearStage = value;
			this.NotifyProperty ("IsShowClearStage", value);
		}
	}

	public bool ShowAnim {
		get { 
			return this._showAnim;
		}
		set {
			this._showAnim = value;
			this.NotifyProperty ("ShowAnim", value);
		}
	}

	public bool IsShowNumDiamond {
		get { 
			return this._isShowNumDiamond;
		}
		set {
			this._isShowNumDiamond = value;
			this.NotifyProperty ("IsShowNumDiamond", value);
		}
	}

	public int NumDiamond {
		get { 
			return this._numDiamond;
		}
		set {
			this._numDiamond = value;
			this.NotifyProperty ("NumDiamond", value);
		}
	}

	public bool IsShowDescriptionDrop {
		get { 
			return this._isShowDescriptionDrop;
		}
		set {
			this._isShowDescriptionDrop = value;
			this.NotifyProperty ("IsShowDescriptionDrop", value);
		}
	}

	public String TextDescriptionDrop {
		get { 
			return this._textDescriptionDrop;
		}
		set {
			this._textDescriptionDrop = value;
			this.NotifyProperty ("TextDescriptionDrop", value);
		}
	}

	public bool IsContinueAndAlive {
		get { 
			return this._isContinueAndAlive;
		}
		set {
			this._isContinueAndAlive = value;
			this.NotifyProperty ("IsContinueAndAlive", value);
		}
	}

	public AppData.UserAchievementWrapper UserAchi {
		get { 
			return this._userAchi;
		}
		set {
			this._userAchi = value;
			this.NotifyProperty ("UserAchi", value);
		}
	}

	public bool ShowNoteTab {
		get {
			return this._showNoteTab;
		}
		set {
			this._showNoteTab = value;
			this.NotifyProperty ("ShowNoteTab", value);
		}
	}

	public String BonusRewardText {
		get {
			return this._bonusRewardText;
		}
		set {
			this._bonusRewardText = value;
			this.NotifyProperty ("BonusRewardText", value);
		}
	}

	public bool IsShowHelperPoint {
		get {
			return this._isShowHelperPoint;
		}
		set {
			this._isShowHelperPoint = value;
			this.NotifyProperty ("IsShowHelperPoint", value);
		}
	}

	public bool IsShowKillerReward {
		get { 
			return this._isShowKillerReward;
		}
		set {
			this._isShowKillerReward = value;
			this.NotifyProperty ("IsShowKillerReward", value);
		}
	}

	public bool IsShowKillerRewardMulti {
		get { 
			return this._isShowKillerRewardMulti;
		}
		set {
			this._isShowKillerRewardMulti = value;
			this.NotifyProperty ("IsShowKillerRewardMulti", value);
		}
	}

	#region LifeCycle

	/// <summary>
	/// The footer module is hidden for as long as this screen is shown.
	/// </summary>
	public override List<ContextEnum> HideModules()
	{
		return new List<ContextEnum>(){
			ContextEnum.MODULE_FOOTER
		};
	}

	/// <summary>
	/// The footer's active button is HOME, although HideModules hides the footer itself.
	/// </summary>
	protected override FooterButtonType ActiveFooterButton
	{
		get { return FooterButtonType.HOME; }
	}

	/// <summary>
	/// Expects args in this order: Battle, wave list, player list, ClearStageResult, player data by
	/// key. Only a call with arguments resets the screen; CheckPushMission runs either way.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams (args);
		if (GameController.IsInstance()) {
			// Black screen is raised before any reset work, so partly reset panels are not shown.
			ReferSingleton<GameController>.Instance.BlackScreen.SetActive(true);
		}
		SceneManager.Instance.HideAllDialog();
		ShowNoteTab = true;
		#region Arg 0 = BattleModel
		if (args != null && args.Length > 0)
		{
			// Every per-visit collection and flag is reset here, because the same instance is
			// reused for each battle result.
			listMultiReward.Clear();
			isShowNewMonster.Clear();
			listMonsterNew.Clear();
			ListDropReward.Clear();

			IsResetSceneMonster = true;
			UserAchi = achievementService.FindOne();
            isShowedReward = false;
			isInitFirstTime = false;
			IsShowDescriptionDrop = false;
			IsShowAnimHelper = false;
			IsShowHelperPoint = false;
			BonusNum = String.Empty;
			PerfectNum = String.Empty;
			PerfectHostNum = String.Empty;
			BonusHostNum = String.Empty;
			CurRewardKiller = 0;

			killerRewardList.Clear();
			StartAnimKillerReward = true;
			// A false value from user info means the killer reward introduction dialog is shown
			// before its animation.
			IsFirstShowKillerReward = userInfoService.FindOne().IsReceivedKillerReward;			
			IsShowSpecialReward = SF.Get<SpecialRewardService>().IsHaveReward();
			// Icons from the previous result are destroyed before the list is cleared, otherwise
			// they would stay under RewardList next to the new ones.
			foreach ( GameObject obj in RewardIconList )
			{
				GameObject.DestroyImmediate(obj);
			}
			RewardIconList.Clear();
			KillerRewardList.Clear();
			IsShowClearStage = true;
			isAnimating = true;
			ShowMainTab = true;
			ShowUserReward = false;
			ShowMonsterReward = false;
			ShowAnim = false;
			HideInfo = false;
			isFirstClearArea = false;
			IsShowNumDiamond = false;
			isNewPerfectReward = false;
			isNewBonusReward = false;
			showNewMonsterBonus = false;
			showNewMonsterPerfect = false;
			isShowRewardDone = false;
			isDoneAnimMulti = false;
			IsShowKillerReward = false;
			preShowKillerReward = false;
			IsShowKillerRewardMulti = false;

			// userArea and userStage are looked up from the battle's stage id. HelperFriend is the
			// first entry of the player list, or null when it is empty.
			model = args[0] as Battle.Battle;
			ListStage = (args[1] as List<AppData.MasterStage.Wave>);
			lstPlayer = args[2] as List<AppData.UserInfoCommon>;
			result = args[3] as StageService.ClearStageResult;
			playerDtos = args[4] as System.Collections.Generic.Dictionary<string, Gameprotobuf.PlayerDto>;
			userArea = stageService.GetArea(model.BattleResult.StageId);
			userStage = stageService.GetMasterStage(model.BattleResult.StageId);
			HelperFriend = lstPlayer.FirstOrDefault();

			if (SceneManager.Instance.HeaderViewModel != null)
			{
				SceneManager.Instance.HeaderViewModel.isActiveGoldSound = false;
				SceneManager.Instance.HeaderViewModel.isChangeHeaderData = false;
			}

			currentReward = 0;

			// Each reward is added once per unit so one icon appears per unit. Example: gold with
			// Num 1 and monster A with Num 2 give three entries: gold, A, A.
			foreach (var item in result.DropRewardList) {
				for (int i = 0; i < item.Num; i++) {
					ListDropReward.Add(item);
				}
			}

			// Captured before CheckResultBattle queues the reward receipt, so BeforeShow can show
			// the header's diamond count from before the rewards.
			OldUserInfo = userInfoService.FindOne();

			if (result.FirstClearAreaReward != null && result.FirstClearAreaReward.Num > 0) {
				isFirstClearArea = true;
			}

            // Must follow the drop expansion, because it builds one icon and one new-monster flag
            // per ListDropReward entry.
            CheckResultBattle();

			if (userStage != null)
			{
				AreaImage = userArea.ImageId;
				AreaAttribute = userArea.AttributeType.ToString();
				ReWardInfo = userArea.Title + "\n" + userStage.Title;
			}

			// Party members pair lstPlayer[i] with MultiReward[i] by position, so both lists are
			// expected in the same player order.
			if (model.BattleInfo == BattleType.MULTI && result.MultiReward.Count > 0) {
				partyMembers.Clear();
				for (int i = 0; i < lstPlayer.Count; i++) {
					partyMembers.Add(new PartyMember(lstPlayer[i], result.MultiReward[i]));
				}
			}

			userMultiFirstMeetId.Clear();
			foreach (var item in result.FirstMeetDict) {
				userMultiFirstMeetId.Add(item.Key);
			}

			listOldMonster.Clear();
			currentMonsters.Clear();
			listNewSkill.Clear();
			listMonsterLearnSkill.Clear();

			// The party is cloned before MonsterLevelUp runs, so listOldMonster keeps the
			// pre-experience state.
			foreach (var character in model.Characters (TeamEnum.TeamA, true, true))
			{
				AppData.UserMonster userMonster = monsterService.FindById(character.userMonster.Id);
				if (userMonster != null) {
					listOldMonster.Add (monsterService.CloneNewMonster (userMonster, 0, 0, 0, 0));
				}
			}
			// Runs last, because it needs model and result set above and appends to the lists just
			// cleared.
			MonsterLevelUp ();
		}
        #endregion

		// Push-mission state is checked even when no arguments were passed.
		CheckPushMission ();
	}

	/// <summary>
	/// Runs on every show, including the return from a new-monster animation scene.
	/// </summary>
	public override void BeforeShow()
	{
		base.BeforeShow();
		if (SceneManager.Instance.HeaderViewModel != null)
		{
			// Header shows the diamond count saved in PassParams rather than the live value.
			SceneManager.Instance.HeaderViewModel.FakeShowDiamond(OldUserInfo.Diamond);
		}
		// On return from an animation scene, the multiplayer bonus panel is closed. If the area
		// first-clear monster was being shown, its panel and flag are cleared too.
		if (_isSwitchToGetNew) {
			_isSwitchToGetNew = false;
			MultiBonusReward = false;
			if (_isShowAnimNewMonster) {
				ShowAnim = false;
				IsShowGetNewMonsterFirstClear = false;
			}
		}
	}

	/// <summary>
	/// Besides the tutorial resource wait, this starts or resumes the reveal chain: bonus first,
	/// otherwise perfect, otherwise the remaining drops from currentReward.
	/// </summary>
	public override void AfterShow()
	{
		base.AfterShow();
		SceneManager.Instance.HideDialog(ContextEnum.DIALOG_STAMP_MULTI, true);
		StartCoroutine (CheckResourceTutorial ());
		// preShowSpecialReward is set when the special reward dialog opens and cleared when it
		// closes, so here it reopens a dialog that was left open.
		if (preShowSpecialReward)
		{
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SPECIAL_REWARD,
				DialogContext.CreateCallBacks(new BaseContext.Callback(OnCloseDialogSpecialReward)));
		}
		// Only one reveal starts per call. A later stage is started by the coroutine itself, or by
		// the next AfterShow after a new-monster animation.
		if (isNewBonusReward) {
			isNewBonusReward = false;
			StartCoroutine (DelaysShowMonster (ClearReward, result.BonusReward, false));
		} else if (isNewPerfectReward) {
			isNewPerfectReward = false;
			StartCoroutine (DelaysShowMonster (PerfectReward, result.PerfectReward, true));
		} else {
			StartCoroutine (InitDropRewardObject (ListDropReward));		
		}
	}

	/// <summary>
	/// Outside the tutorial, while downloads are below TUTORIAL_STEP_3 and download threads are
	/// available, shows a loading overlay and polls once a second until either condition ends.
	/// </summary>
	private IEnumerator CheckResourceTutorial () {
		if (!TutorialManager.IsFinishTutorial
		    && SF.Get<UserPreferenceService> ().DownloadStep < ResourceService.DownloadStepType.TUTORIAL_STEP_3 && GameSetting.DownloadThread() > 0) {
			SceneManager.Instance.ShowLoading (true, true);
			yield return null;
			while (SF.Get<UserPreferenceService> ().DownloadStep < ResourceService.DownloadStepType.TUTORIAL_STEP_3 && GameSetting.DownloadThread() > 0)
			{
				yield return new WaitForSeconds (1f);
			}
			SceneManager.Instance.HideLoading ();
		}
	}

	/// <summary>
	/// Reveals the bonus icon (isPerfect false) or the perfect icon (true), then chains to the next
	/// stage unless it switched to a new-monster animation scene, in which case AfterShow resumes.
	/// </summary>
	private IEnumerator DelaysShowMonster (Image temp, CommonObj.Reward reward, bool isPerfect = false) {
		if (!isPerfect) {
			yield return new WaitForSeconds (delayDropTime);	
		}
		temp.gameObject.GetComponent<Animator> ().SetTrigger ("SHOW");
        PlaySFX59();
		if (!isPerfect) {
            // In the tutorial the bonus monster animation is always skipped.
            if (TutorialService.IsTutorial ()) {
				showNewMonsterBonus = false;
			}
			// The icon is coloured in only after the animation scene request, so it is already
			// filled when the scene returns.
			if (showNewMonsterBonus) {
				monsterForShowDrop = monsterService.NewMonsterToShowDetail (reward.MonsterId);
				SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ANIMATION_NEW_MONSTER, GameDefine.INDEX_FOR_QUEST_RESULT, monsterForShowDrop);
				_isSwitchToGetNew = true;
				yield return new WaitForSeconds (delaysShowIcon);
			}
			temp.color = new Color32 (255, 255, 255, 255);
			CheckRewardIcon (temp, reward);
			if (result.BonusReward.Num > 1) {
				BonusNum = result.BonusReward.Num.ToString ();
			}
			// When no animation was started the chain continues here: with no perfect reward it
			// goes straight to drops, otherwise it reveals the perfect reward immediately.
			if (!showNewMonsterBonus) {
				if (result.PerfectReward == null) {
					StartCoroutine (InitDropRewardObject (ListDropReward));
				} else if (!showNewMonsterBonus) {
					isNewPerfectReward = false;
					StartCoroutine (DelaysShowMonster (PerfectReward, result.PerfectReward, true));
				}
			}
		} else {
			// The perfect monster is animated only if it differs from the bonus monster, is not in
			// the tutorial and was received. After the animation request, drops are left for
			// AfterShow.
			if (showNewMonsterPerfect && (result.BonusReward == null || result.BonusReward.MonsterId != result.PerfectReward.MonsterId) && !TutorialService.IsTutorial () && result.IsReceivePerfectReward) {
				monsterForShowDrop = monsterService.NewMonsterToShowDetail (result.PerfectReward.MonsterId);
				SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ANIMATION_NEW_MONSTER, GameDefine.INDEX_FOR_QUEST_RESULT, monsterForShowDrop);
				_isSwitchToGetNew = true;
				yield return new WaitForSeconds (delaysShowIcon);
				CheckRewardIcon (temp, result.PerfectReward, result.IsReceivePerfectReward);
				temp.color = new Color32 (255, 255, 255, 255);
				if (result.PerfectReward.Num > 1 && result.IsReceivePerfectReward) {
					PerfectNum = result.PerfectReward.Num.ToString ();
				}
			} else {
				CheckRewardIcon (temp, result.PerfectReward, result.IsReceivePerfectReward);
				temp.color = new Color32 (255, 255, 255, 255);
				if (result.PerfectReward.Num > 1 && result.IsReceivePerfectReward) {
					PerfectNum = result.PerfectReward.Num.ToString ();
				}
				StartCoroutine (InitDropRewardObject (ListDropReward));
			}
		}
	}

	/// <summary>
	/// Stops the skill icon material tween when the screen hides.
	/// </summary>
	public override void AfterHide()
	{
		base.AfterHide();
		TweenMaterialManager.Instance.StopTweenByName(GameDefine.SKILL_ICON_EFFECT);
	}

	/// <summary>
	/// Leaves for the my-page scene with no arguments, as BackToMainMenu does.
	/// </summary>
	public void Test (params object[] args) {
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, new object[0]);
	}
	#endregion

    /// <summary>
    /// Prepares every panel from result: bonus and perfect icons and counts, drop icons,
    /// new-monster flags and first-clear animation targets. It then queues the reward receipt on a
    /// background thread.
    /// </summary>
    public void CheckResultBattle() {
		// A stage first-clear reward, or an area reward with Num above zero, hides the clear-stage
		// panel so the first tap on OnCheckBoxStatus shows the reward.
		if (result.FirstClearReward != null || (result.FirstClearAreaReward != null && result.FirstClearAreaReward.Num > 0)) {
			IsShowClearStage = false;
		}
		// Bonus count is shown only for monsters with Num above 1.
		if (result.BonusReward != null)
		{
			CheckDropMonsterIcon (ClearReward.gameObject, result.BonusReward);
			if (result.BonusReward.Num > 1 && result.BonusReward.RewardType == RewardTypeEnum.MONSTER) {
				BonusNum = result.BonusReward.Num.ToString ();
			}
			if (result.BonusReward.RewardType == RewardTypeEnum.MONSTER) {
				AppData.MasterMonster masterMonster = monsterService.FindMasterMonsterById(result.BonusReward.MonsterId);
				// Rarity ONE and TWO monsters never get the new-monster animation. Higher ones get
				// it only when the collection service reports them as new.
				if (masterMonster != null && masterMonster.RarityType != RarityTypeEnum.ONE && masterMonster.RarityType != RarityTypeEnum.TWO) {
					showNewMonsterBonus = monsterCollectionService.isNewMonster (result.BonusReward.MonsterId);
					if (showNewMonsterBonus && !listMonsterNew.Contains(result.BonusReward.MonsterId)) {
						listMonsterNew.Add (result.BonusReward.MonsterId);
					}
				} else {
					showNewMonsterBonus = false;
				}
			} else {
				showNewMonsterBonus = false;
			}
			// Set even when no animation is needed, so AfterShow starts the bonus reveal first.
			isNewBonusReward = true;
		}

		// Killer rewards are copied into the observable collection so bound views receive them.
		foreach (var item in result.KillerReward) {
			killerRewardList.Add (item);
        }

        // When the perfect reward was not received, a description is shown: the alive text if the
        // player continued without all monsters dying, otherwise the die text.
        if (PerfectReward != null && !result.IsReceivePerfectReward)
        {
			IsShowDescriptionDrop = true;
			if (result.IsContinue && !result.IsDieAllMonster) {
				TextDescriptionDrop = GameDefine.ALIVE_TEXT_REWARD;
				IsContinueAndAlive = true;
			} else {
				TextDescriptionDrop = GameDefine.DIE_TEXT_REWARD;
				IsContinueAndAlive = false;
			}
        }
		else
		{
			IsShowDescriptionDrop = false;
		}

		// IsDropReward is true only when at least one drop unit exists.
		if (ListDropReward.Count == 0) {
			IsDropReward = false;
		} else {
			IsDropReward = true;
		}
		// Icons are created and given their background sprites now; their reward images are loaded
		// later, during the reveal.
		InitListDropItem (ListDropReward);

		// Same checks as the bonus, except that the new-monster animation also requires the
		// perfect reward to have been received.
		if (result.PerfectReward != null)
		{
			IsPerfectWin = true;
			if (result.PerfectReward.Num > 1 && result.PerfectReward.RewardType == RewardTypeEnum.MONSTER) {
				PerfectNum = result.PerfectReward.Num.ToString ();
			}
			CheckDropMonsterIcon (PerfectReward.gameObject, result.PerfectReward);
			if (result.PerfectReward.RewardType == RewardTypeEnum.MONSTER) {
				AppData.MasterMonster masterMonster = monsterService.FindMasterMonsterById (result.PerfectReward.MonsterId);
				// Not receiving the perfect reward suppresses the animation but still keeps
				// isNewPerfectReward true for the icon reveal.
				if (result.IsReceivePerfectReward && masterMonster != null && masterMonster.RarityType != RarityTypeEnum.ONE && masterMonster.RarityType != RarityTypeEnum.TWO) {
					showNewMonsterPerfect = monsterCollectionService.isNewMonster (result.PerfectReward.MonsterId);
					if (showNewMonsterPerfect && !listMonsterNew.Contains (result.PerfectReward.MonsterId)) {
						listMonsterNew.Add (result.PerfectReward.MonsterId);
					}
				} else {
					showNewMonsterPerfect = false;
				}
			} else {
				showNewMonsterPerfect = false;
			}
			isNewPerfectReward = true;
		}
		else
		{
			IsPerfectWin = false;
		}

		// Placed after IsPerfectWin is set, because the layout chosen there depends on it.
		SetPosReward ();
		// Adds exactly one flag per drop unit to keep isShowNewMonster aligned with
		// ListDropReward. Example: drops A, A (both new, rarity THREE) give flags true, false.
		foreach (var item in ListDropReward) {
			if (item.RewardType == RewardTypeEnum.MONSTER && result.IsReceiveDropReward) {
				AppData.MasterMonster masterMonster = monsterService.FindMasterMonsterById (item.MonsterId);
				if (masterMonster != null && masterMonster.RarityType != RarityTypeEnum.ONE && masterMonster.RarityType != RarityTypeEnum.TWO) {
					var userMonsterCollection = monsterCollectionService.FindById (item.MonsterId);
					if (userMonsterCollection != null) {
						// A collection entry with a State other than 1, or no entry at all, counts
						// as new, subject to the duplicate check in listMonsterNew.
						if (userMonsterCollection.State != 1) {
							if (!listMonsterNew.Contains(item.MonsterId)) {
								listMonsterNew.Add (item.MonsterId);
								isShowNewMonster.Add (true);
							} else {
								isShowNewMonster.Add (false);
							}
						} else {
							isShowNewMonster.Add (false);
						}
					} else {
						if (!listMonsterNew.Contains(item.MonsterId)) {
							listMonsterNew.Add (item.MonsterId);
							isShowNewMonster.Add (true);
						} else {
							isShowNewMonster.Add (false);
						}
					}
				} else {
					isShowNewMonster.Add (false);
				}
			} else {
				isShowNewMonster.Add (false);
			}
		}

		// Area first-clear rewards of type monster or jewel are marked for the extra animation
		// that DelaySwitchCaseForRewardArea runs. Other types only show the panel.
		if (result.FirstClearAreaReward != null) {
			if (result.FirstClearAreaReward.RewardType == RewardTypeEnum.MONSTER) {
				AppData.MasterMonster masterMonster = monsterService.FindMasterMonsterById (result.FirstClearAreaReward.MonsterId);
				if (masterMonster != null) {
					_monsterFromClearArea = monsterService.NewMonsterToShowDetail (masterMonster.Id);
					IsShowGetNewMonsterFirstClear = true;
				}
			} else if (result.FirstClearAreaReward.RewardType == RewardTypeEnum.JEWEL) {
				AppData.MasterSkillJewel masterSkillJewel = SF.Get<UserSkillJewelService> ().FindMasterJewel (result.FirstClearAreaReward.JewelId);
				if (masterSkillJewel != null) {
					IsShowGetNewSkillFirstClear = true;
				}
			}
		}

        // Reward receipt runs on a background thread under syncLock, while the achievement update
        // below runs at once on the calling thread without waiting for it.
        ThreadUtil.Run(delegate {
            lock (syncLock) {
                stageService.ReceiveReward(result);
            }
        });
        stageService.UpdateClearStageAchievement (result);
	}

	/// <summary>
	/// Sets the icon image: entry 0 for gold, 1 for diamond and 9 for ticket. Other types load a
	/// sprite asynchronously from the path StageService builds. isReceive false overlays the
	/// "Block" child.
	/// </summary>
	public void CheckRewardIcon (Image Target, CommonObj.Reward reward, bool isReceive = true) {
		if (reward.RewardType == RewardTypeEnum.GOLD) {
			Target.sprite = ListRewardSprite [0];
		} else if (reward.RewardType == RewardTypeEnum.DIAMOND) {
			Target.sprite = ListRewardSprite [1];
		} else if (reward.RewardType == RewardTypeEnum.TICKET) {
			Target.sprite = ListRewardSprite [9];
		} else {
			// The sprite arrives later through OnSpriteLoaded, so Target can show its old sprite
			// for a while.
			string path = stageService.GetRewardImageId(reward, true);
			TextureManager.Instance.LoadResourceToSprite(path, delegate(Sprite sprite)
			{
				OnSpriteLoaded(Target, sprite);
			});
			// For jewels, the first BindingContext under the icon, inactive ones included,
			// receives the master jewel and is activated.
			if (reward.RewardType == RewardTypeEnum.JEWEL) {
				Target.GetComponentsInChildren<BindingContext>(true) [0].DataInstance = userSkillService.FindMasterJewel(reward.JewelId);
				Target.GetComponentsInChildren<BindingContext>(true) [0].gameObject.SetActive(true);
			}
		}
		// For an unreceived jewel, the "Unit" child is hidden as well, but only when a "Block"
		// child exists.
		if (!isReceive) {
			GameObject go = GameUtil.FindChildName (Target.gameObject, "Block");
			if (go != null) {
				go.SetActive (true);
				if (reward.RewardType == RewardTypeEnum.JEWEL) {
					GameObject goUnit = GameUtil.FindChildName (Target.gameObject, "Unit");
					if (goUnit != null) {
						goUnit.SetActive (false);
					}
				}
			}
		}
	}

	/// <summary>
	/// index points into ListDropReward. Drop icons share that indexing, so the icon's reward image
	/// and received state match its drop.
	/// </summary>
	public void OnAddReward (GameObject currenObj, int index) {
		Image currentImage = currenObj.GetComponent<Image> ();
		CheckRewardIcon (currentImage, ListDropReward [index], result.IsReceiveDropReward);
	}

	/// <summary>
	/// Forces the image to white, assigns the sprite, and starts a 0.01 second LeanTween value from
	/// a transparent copy of the previous colour to that colour.
	/// </summary>
	public void OnSpriteLoaded(Image Target, Sprite sprite)
	{
		Color oldColor = Target.color;
		Target.color = Color.white;
		if (Target != null)
		{
			Target.sprite = sprite;
			LeanTween.value(base.gameObject, new Color(oldColor.r, oldColor.g, oldColor.b, 0f), oldColor, 0.01f);
		}
	}

	/// <summary>
	/// Same destination as Test: the my-page scene with no arguments.
	/// </summary>
	public void BackToMainMenu (params object[] agrs) {
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, new object[0]);
	}

	/// <summary>
	/// Sets the frame sprite behind a reward: entry 10 for special, 3 for monsters of rarity ONE to
	/// THREE, 4 for rarer monsters and 8 for any other reward type.
	/// </summary>
	public void CheckDropMonsterIcon (GameObject currentObj, CommonObj.Reward reward, bool isSpecial = false) {
		Image currentImage = currentObj.GetComponent<Image> ();
		if (isSpecial) {
			currentImage.sprite = ListRewardSprite [10];
		} else if (reward.RewardType == RewardTypeEnum.MONSTER) {
			monsterForShowDrop = monsterService.NewMonsterToShowDetail (reward.MonsterId);
			// Building the detail monster also replaces monsterForShowDrop as a side effect.
			switch (monsterForShowDrop.MasterMonster.RarityType) {
			case RarityTypeEnum.ONE:
			case RarityTypeEnum.TWO:
			case RarityTypeEnum.THREE:
				currentImage.sprite = ListRewardSprite [3];
				break;
			default:
				currentImage.sprite = ListRewardSprite [4];
				break;
			}
		} else {
			currentImage.sprite = ListRewardSprite [8];
		}
	}

	/// <summary>
	/// Creates one hidden-reward icon per entry under RewardList, in list order, so RewardIconList
	/// index i matches dropReward index i.
	/// </summary>
	public void InitListDropItem (List<CommonObj.Reward> dropReward) {
		for (int i = 0; i < dropReward.Count; i++) {
			GameObject currentEvent = null;

			currentEvent = GameObject.Instantiate (RewardMonsterIcon) as GameObject;
			currentEvent.transform.SetParent (RewardList.transform, false);
			currentEvent.SetActive (true);
			CheckDropMonsterIcon (currentEvent, dropReward [i]);
			RewardIconList.Add (currentEvent);

		}
	}

	/// <summary>
	/// delayDropTime is the wait before the bonus reveal and before the area first-clear monster
	/// scene switch.
	/// </summary>
	private float dropTime = 0.2f;
	private float delayDropTime = 0.5f;
	/// <summary>
	/// Reveals drop icons from currentReward onward. It stops after the first icon that needs a
	/// new-monster animation, and the next AfterShow call continues from there.
	/// </summary>
	public IEnumerator InitDropRewardObject (List<CommonObj.Reward> dropReward) {
		if(!isInitFirstTime){
			// Only the host of a multiplayer battle with host bonuses gets the bonus copies
			// revealed, reusing BonusNum and PerfectNum as their counts.
			if (model.HostPlayer.IsMine && model.BattleInfo == BattleType.MULTI && result.HostBonusRewardList.Count > 0) {
				if (isAnimating) {
					BonusClearReward.gameObject.GetComponent<Animator> ().SetTrigger ("SHOW");
                    PlaySFX59();
				} else {
					BonusClearReward.gameObject.GetComponent<Animator> ().enabled = false;
				}
				BonusClearReward.color = new Color32 (255, 255, 255, 255);
				CheckRewardIcon (BonusClearReward, result.BonusReward);
				BonusHostNum = BonusNum;

				if (IsPerfectWin) {
					if (isAnimating) {
						BonusPerfectReward.gameObject.GetComponent<Animator> ().SetTrigger ("SHOW");
                        PlaySFX59();
					} else {
						BonusPerfectReward.gameObject.GetComponent<Animator> ().enabled = false;
					}
					BonusPerfectReward.color = new Color32 (255, 255, 255, 255);
					CheckRewardIcon (BonusPerfectReward, result.PerfectReward, result.IsReceivePerfectReward);
					PerfectHostNum = PerfectNum;
				}
			}
			isInitFirstTime = true;
		}

		// currentReward rises by one on each pass, so it always equals i inside this loop.
		for (int i = currentReward; i < dropReward.Count; i++) {
			// With animation on, each icon gets its SHOW trigger and sound. After a tap cleared
			// isAnimating, icons are only activated, except new monsters, which still animate.
			if (isAnimating) {
				RewardIconList [i].GetComponent<Animator> ().SetTrigger ("SHOW");
                PlaySFX59();
				MonsterOverLimitController overLimitController = RewardIconList [i].GetComponentInChildren<MonsterOverLimitController> ();
				if (overLimitController != null) {
					overLimitController.CheckMonsterOverLimitByInt (dropReward [i].OverLimit, true, false);
				}
				// The animation scene is requested before the icon is coloured, then the loop
				// breaks so the reveal waits for the scene to return.
				if (isShowNewMonster[i] && result.IsReceiveDropReward) {
					monsterForShowDrop = monsterService.NewMonsterToShowDetail (dropReward[i].MonsterId);
					SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ANIMATION_NEW_MONSTER, GameDefine.INDEX_FOR_QUEST_RESULT, monsterForShowDrop);
					_isSwitchToGetNew = true;
					yield return new WaitForSeconds (delaysShowIcon);
					RewardIconList [i].GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
					OnAddReward (RewardIconList [i], currentReward);
					currentReward += 1;
					// After this break, currentReward points at the next unrevealed drop for the
					// resumed coroutine.
					break;
				} else {
					RewardIconList [i].GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
					OnAddReward (RewardIconList [i], i);
					currentReward += 1;
				}
			} else {
				RewardIconList [i].transform.SetParent(RewardList.transform, false);
				RewardIconList [i].SetActive (true);
				MonsterOverLimitController overLimitController = RewardIconList [i].GetComponentInChildren<MonsterOverLimitController> ();
				if (overLimitController != null) {
					overLimitController.CheckMonsterOverLimitByInt (dropReward [i].OverLimit, true, false);
				}
				if (isShowNewMonster[i] && result.IsReceiveDropReward) {
					RewardIconList [i].GetComponent<Animator> ().SetTrigger ("SHOW");
                    PlaySFX59();
					monsterForShowDrop = monsterService.NewMonsterToShowDetail (dropReward[i].MonsterId);
					SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ANIMATION_NEW_MONSTER, GameDefine.INDEX_FOR_QUEST_RESULT, monsterForShowDrop);
					_isSwitchToGetNew = true;
					yield return new WaitForSeconds (delaysShowIcon);
					RewardIconList [i].GetComponent<Image> ().color = new Color32 (255, 255, 255, 255);
					OnAddReward (RewardIconList [i], currentReward);
					currentReward += 1;
				} else {
					OnAddReward (RewardIconList [i], i);
					currentReward += 1;
				}
			}
		}

		// Completion is reached only when every drop has been revealed; a break after a new
		// monster leaves both flags unchanged.
		if (currentReward == dropReward.Count) {
			isAnimating = false;
			isShowRewardDone = true;
		}
	}

	/// <summary>
	/// The first tap during reveal only turns animation off. Taps after the reveal is done advance
	/// the panels; taps in between do nothing.
	/// </summary>
	public void OnTabScreen () {
		if (isAnimating) {
			isAnimating = false;
		} else if (isShowRewardDone) {
			OnCheckBoxStatus ();
		}
	}

	/// <summary>
	/// After two seconds the count is shown only when num is above 1, giving the reward panel time
	/// to appear first.
	/// </summary>
	private IEnumerator ShowDiamondQuanlity (int num) {
		NumDiamond = num;
		yield return new WaitForSeconds (2f);
		if (NumDiamond > 1) {
			IsShowNumDiamond = true;
		}
	}

	/// <summary>
	/// Tap-driven state machine: each call runs the first branch whose condition holds, shows one
	/// panel or dialog and returns. Repeated taps walk through the push-mission notice,
	/// first-clear, helper point, killer, multiplayer bonus, special reward and user reward, then
	/// leave the scene.
	/// </summary>
	public void OnCheckBoxStatus () {
		if (BlockAllClick) {
			return;
		}
		// The push-mission dialog appears once, before any other panel, and taps stay blocked
		// until it closes.
		if (isInPushMission && !isShowClearRewardNotify) {
			BlockAllClick = true;
			SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_INTRODUCE_PUSH_MISSION,
				DialogContext.CreateCallBacks (new BaseContext.Callback (OnCloseDialogClearRewardNotify)),
				SF.Get<MasterAppSettingService>().GetConfig<PushMissionResource>().ClearRewardImageId);
		}
        else if (!IsShowClearStage && !TutorialService.IsTutorial())
        {
			// First-clear panels are skipped in the tutorial. Example with both rewards: the first
			// tap shows the stage reward and keeps IsShowClearStage false because isFirstClearArea
			// is set; the second tap shows the area reward and sets it true.
			isCanClickFirstClear = false;
			IsShowNumDiamond = false;
			// The stage reward has priority until shown; after that, the area reward is used.
			if (!isShowedReward && result.FirstClearReward != null) {
				isStage = true;
				rewardUI.InitData (result.FirstClearReward, userStage.FirstClearRewardType);
			} else if (result.FirstClearAreaReward != null) {
				isStage = false;
				rewardUI.InitData (result.FirstClearAreaReward, FirstClearRewardType.FIRST_CLEAR);
			}
			// SE94 plays for the stage reward and for area rewards other than jewel or monster;
			// jewel and monster area rewards get SE288.
			ShowAnim = true;
			if (isStage) {
                PlaySFX94();
			} else if (result.FirstClearAreaReward != null &&
				(result.FirstClearAreaReward.RewardType != RewardTypeEnum.JEWEL &&
				result.FirstClearAreaReward.RewardType != RewardTypeEnum.MONSTER)) {
                PlaySFX94();
			} else {
                PlaySFX288();
			}

			// After the stage reward, the clear-stage panel returns only if no area reward is
			// waiting.
			if (result.FirstClearReward != null && !isShowedReward) {
				StartCoroutine (ShowDiamondQuanlity (result.FirstClearReward.Num));
				isShowedReward = true;
				if (!isFirstClearArea) {
					IsShowClearStage = true;
				}
			} else {
				IsShowClearStage = true;
				if (result.FirstClearAreaReward != null) {
					StartCoroutine (ShowDiamondQuanlity (result.FirstClearAreaReward.Num));
				}
			}
			// Area rewards run the delayed new monster or jewel step. When a monster animation
			// follows, clicking is not re-enabled here.
			if (!isStage) {
				StartCoroutine (DelaySwitchCaseForRewardArea ());
				if (!IsShowGetNewMonsterFirstClear) {
					Run.After(3f, delegate {
						isCanClickFirstClear = true;
					});
				}
			} else {
				Run.After(3f, delegate {
					isCanClickFirstClear = true;
				});
			}
        }
		else if (result.ResetHelperPoint && result.SupportReward != null && result.SupportReward.Count > 0 && !IsShowAnimHelper) {
			// Shown once per visit when the helper point was reset and support rewards exist. The
			// panel uses the first support reward, while the diamond count comes from
			// StageService's last support reward.
			IsShowAnimHelper = true;
			isCanClickFirstClear = false;
			IsShowNumDiamond = false;
			rewardUI.InitData(result.SupportReward[0], userStage.FirstClearRewardType, true);
			ShowAnim = true;
            PlaySFX94();
			// Three seconds later a data sync is requested and the panel becomes clickable.
			CommonObj.Reward reward = SF.Get<StageService> ().GetLastSupportReward ();
			int num = reward.Num;
			StartCoroutine (ShowDiamondQuanlity (num));
			Run.After (3f, delegate {
				UserDataSyncService.InvokeIfNeeded(null);
				isCanClickFirstClear = true;
			});
		}
        else
        {
			// Killer rewards open on their own panel in single play, or in multiplayer without
			// multiplayer rewards. On the first time, the introduction dialog's close starts the
			// animation through StartAnimKiller.
			if ((model.BattleInfo == BattleType.SINGLE || (model.BattleInfo == BattleType.MULTI && result.MultiReward.Count == 0) ) && !preShowKillerReward && result.KillerReward.Count > 0) {
				ShowMainTab = false;
				StartAnimKillerReward = false;
				IsShowKillerReward = true;
				if (IsFirstShowKillerReward == false) {
					var resourceKiller = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().KillerRewardId;
					SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_FIST_TIME_SPECIAL_REWARD, 
						DialogContext.CreateCallBacks (new BaseContext.Callback (StartAnimKiller)), resourceKiller);
				} else {
					StartAnimKillerReward = true;
				}
				preShowKillerReward = true;
			}
			else if (IsShowKillerReward && StartAnimKillerReward) {
				// A tap while killer icons animate forces each one to its final state.
				// StartAnimKillerReward is cleared one second later, so the next tap moves on.
				foreach (KillerRewardIcon reward in KillerRewardList) {
					reward.ForceShowReward ();
				}
				StartCoroutine (DelayShowRewardKiller ());
			}
            else if (!MultiBonusReward && model.BattleInfo == BattleType.MULTI && result.MultiReward.Count > 0)
            {
				// Opens the multiplayer bonus panel once. Killer rewards, if any, appear inside it
				// with the same first-time introduction logic.
				IsShowKillerReward = false;
				ShowMainTab = false;
                MultiBonusReward = true;
				ShowNoteTab = false;
                if (result.KillerReward.Count > 0) {
					StartAnimKillerReward = false;
					if (IsFirstShowKillerReward == false) {
						var resourceKiller = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>().KillerRewardId;
						SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_FIST_TIME_SPECIAL_REWARD, DialogContext.CreateCallBacks (new BaseContext.Callback (StartAnimKiller)), resourceKiller);
					} else {
						StartAnimKillerReward = true;
					}
					IsShowKillerRewardMulti = true;
				}
                return;
            }
            else if (IsShowSpecialReward)
            {
				// The special reward dialog waits until the multiplayer animation or the
				// single-player killer animation has finished. Its close callback calls this
				// method again.
				if ((MultiBonusReward && !isDoneAnimMulti) || (model.BattleInfo == BattleType.SINGLE && result.KillerReward.Count > 0 && !isDoneKillerRewardAnim)) {
					return;
				}
				IsShowKillerReward = false;
				preShowSpecialReward = IsShowSpecialReward;
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SPECIAL_REWARD, 
                    DialogContext.CreateCallBacks(new BaseContext.Callback(OnCloseDialogSpecialReward)));
                return;
            }
            else if (MultiBonusReward && !IsShowSpecialReward)
            {
				// Nothing happens until the multiplayer bonus animation has finished.
				if (!isDoneAnimMulti) {
					return;
				}
				// A second push-mission dialog, with its own once-only flag, comes after the
				// multiplayer bonus.
				if (isInPushMission && !isShowClearRewardMultiNotify) {
					BlockAllClick = true;
					SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_INTRODUCE_PUSH_MISSION,
						DialogContext.CreateCallBacks (new BaseContext.Callback (OnCloseDialogClearRewardMultiNotify)),
						SF.Get<MasterAppSettingService>().GetConfig<PushMissionResource>().RewardMultiImageId);
					return;
				}
                // Guests leave at once: to the multiplayer good-job scene when player data has
                // more than one entry, otherwise to my page after clearing battle caches. The host
                // sees the user reward panel first.
                if (!model.HostPlayer.IsMine)
                {
                    if (model.BattleInfo == BattleType.MULTI)
                    {
                        if(playerDtos.Count > 1) {
							SceneManager.Instance.SwitchState(ContextEnum.SCENE_GOOD_JOB_MULTI, lstPlayer, playerDtos, result.FirstMeetDict);
                        }else {
							SceneManager.Instance.ClearCacheAfterBattle();
							SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, new object[0]);
                        }
                    }
                }
                else
                {
                    // Two-step exit: the first tap shows the user reward panel, the next switches
                    // to my page.
                    if (!ShowUserReward)
					{
						IsShowKillerReward = false;
						ShowMainTab = false;
                        MultiBonusReward = false;
                        ShowUserReward = true;
					}
					else
					{
						SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, new object[0]);
					}
                }
            }
			else if (!MultiBonusReward && model.BattleInfo == BattleType.MULTI && result.MultiReward.Count == 0 && !model.HostPlayer.IsMine)
            {
				// A multiplayer guest with no multiplayer rewards leaves the same way as above.
				if(playerDtos.Count > 1) {
						SceneManager.Instance.SwitchState(ContextEnum.SCENE_GOOD_JOB_MULTI, lstPlayer, playerDtos, result.FirstMeetDict);
				}else {
					SceneManager.Instance.ClearCacheAfterBattle();
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, new object[0]);
				}
            }
            else
            {
                // Default path, for single play and for a multiplayer host without multiplayer
                // rewards: user reward panel first, then my page.
                if (!ShowUserReward)
				{
					IsShowKillerReward = false;
					ShowMainTab = false;
                    MultiBonusReward = false;
                    ShowUserReward = true;
				}
				else
				{
					SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE, new object[0]);
				}
            }
        }
	}

	/// <summary>
	/// Runs two seconds after an area first-clear reward appears. It plays the NEW effect over a
	/// hidden icon, then either switches to the new-monster scene or opens the jewel detail dialog.
	/// </summary>
	private IEnumerator DelaySwitchCaseForRewardArea () {
		yield return new WaitForSeconds (2f);
		// The icon and its black copy get alpha 0 so only the NEW effect shows.
		if ((IsShowGetNewMonsterFirstClear && result.FirstClearAreaReward != null 
			&& result.FirstClearAreaReward.RewardType == RewardTypeEnum.MONSTER && _monsterFromClearArea != null) ||
			(IsShowGetNewSkillFirstClear && result.FirstClearAreaReward.RewardType == RewardTypeEnum.JEWEL)) {
			rewardUI.NewEffect.SetTrigger ("SHOW");
            PlaySFX59();
			rewardUI.IconReward.color = new Color (255, 255, 255, 0);
			rewardUI.IconRewardBlack.color = new Color (255, 255, 255, 0);
		}
        // The monster path sets _isShowAnimNewMonster, so BeforeShow closes the first-clear panel
        // when the scene returns.
        if (IsShowGetNewMonsterFirstClear && result.FirstClearAreaReward != null 
			&& result.FirstClearAreaReward.RewardType == RewardTypeEnum.MONSTER && _monsterFromClearArea != null) {
			yield return new WaitForSeconds (delayDropTime);
			rewardUI.NewEffect.gameObject.SetActive (false);
			SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_ANIMATION_NEW_MONSTER, GameDefine.INDEX_FOR_QUEST_RESULT, _monsterFromClearArea);
			_isSwitchToGetNew = true;
			_isShowAnimNewMonster = true;
        } else if (IsShowGetNewSkillFirstClear && result.FirstClearAreaReward != null
			&& result.FirstClearAreaReward.RewardType == RewardTypeEnum.JEWEL) {
			// The two waits add up to delayDropTime, with the dialog opened between them.
			yield return new WaitForSeconds (delayDropTime - DELAY_SHOW_ANIM);
			AppData.MasterSkillJewel newSkill = SF.Get<UserSkillJewelService> ().FindMasterJewel (result.FirstClearAreaReward.JewelId);
			if (newSkill != null)
			{
				AppData.UserSkillJewel userSkillJewel = UserSkillJewelService.CreateNewUserSkillJewel(newSkill);
				AppData.UserSkillJewelNew userSkillJewelNew = new AppData.UserSkillJewelNew();
				userSkillJewelNew.userSkillJewel = userSkillJewel;
				bool isExist = SF.Get<UserSkillJewelCollectionService>().IsUserSkillJewelExistCollection(userSkillJewel.SkillJewelId);
				// The jewel counts as new when its id is not yet in the user's jewel collection.
				userSkillJewelNew.isNew = !isExist;

				ShowAnim = false;
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_JEWEL_SKILL_DETAIL, 
					DialogContext.CreateCallBacks(new BaseContext.Callback(AfterShowNewSkill)),  userSkillJewelNew);
			}
			yield return new WaitForSeconds (DELAY_SHOW_ANIM);
			rewardUI.NewEffect.gameObject.SetActive (false);
        }
	}

	/// <summary>
	/// Closing the push-mission dialog unblocks taps and marks it shown, so it is not offered
	/// again.
	/// </summary>
	public void OnCloseDialogClearRewardNotify (params object[] args) {
		BlockAllClick = false;
		isShowClearRewardNotify = true;
	}

	public void OnCloseDialogClearRewardMultiNotify (params object[] args) {
		BlockAllClick = false;
		isShowClearRewardMultiNotify = true;
	}

	/// <summary>
	/// One second after the forced killer reveal the animation flag clears, so the next tap
	/// continues the panel sequence.
	/// </summary>
	private IEnumerator DelayShowRewardKiller () {
		yield return new WaitForSeconds (1f);
		StartAnimKillerReward = false;
	}

	/// <summary>
	/// Close callback of the killer introduction dialog: it starts the animation and treats the
	/// introduction as seen for the rest of this visit.
	/// </summary>
	public void StartAnimKiller (params object[] args) {
		StartAnimKillerReward = true;
		IsFirstShowKillerReward = true;
	}

	/// <summary>
	/// After the jewel detail dialog closes, the clear-stage panel returns, ending the first-clear
	/// sequence.
	/// </summary>
	public void AfterShowNewSkill (params object[] args) {
		IsShowClearStage = true;
	}

	/// <summary>
	/// Clears both special reward flags, then advances the panel sequence at once without waiting
	/// for another tap.
	/// </summary>
	public void OnCloseDialogSpecialReward(params object[] args)
    {
        IsShowSpecialReward = false;
		preShowSpecialReward = false;
		OnCheckBoxStatus ();
    }

	/// <summary>
	/// Each sound helper does nothing when its AttachSound is not assigned.
	/// </summary>
	public void PlaySFX59() {
		if (SoundSE59 != null) {
			SoundSE59.Play(false);	
		}
	}

	public void PlaySFX94() {
		if (SoundSE94 != null) {
			SoundSE94.Play(false);	
		}
	}

	public void PlaySFX288() {
		if (SoundSE288 != null) {
			SoundSE288.Play(false);	
		}
	}

	/// <summary>
	/// Records alive party members, then queues a background job under syncLock that applies
	/// TotalWaveExp to each eligible monster and collects the leveled monsters and unlocked skills.
	/// </summary>
	public void MonsterLevelUp () {
		List<AppData.UserMonster> currentMonster = new List<UserMonster>();
		foreach (var character in model.Characters (TeamEnum.TeamA, true, true))
		{
			// Ids of characters alive at the end are appended to ListIdMonsterAlive; this method
			// does not clear that list.
			if (character.hp > 0) {
				ListIdMonsterAlive.Add (character.userMonster.Id);
			}
			AppData.UserMonster userMonster = monsterService.FindById(character.userMonster.Id);
			if (userMonster != null) {
				currentMonster.Add (userMonster);
			} 
		}
		List<Character> listAll = new List<Character> ();
		// This second query differs from the first only in its last flag. Only monsters whose id
		// appears in it can gain experience.
		listAll = model.Characters (TeamEnum.TeamA, true, false);
		List<string> listString = new List<string> ();
		foreach (var item in listAll) {
			listString.Add (item.userMonster.Id);
		}
        // The lists filled here are written on a background thread, so they may still be empty
        // right after PassParams returns.
        ThreadUtil.Run(delegate
		{
            lock (syncLock) {
                foreach(AppData.UserMonster monster in currentMonster)
				{
					// Rented monsters, and those outside the second query, go into currentMonsters
					// unchanged; all others lose their new mark and level up.
					if (listString.Contains (monster.Id) && monster.RentalStatusType == RentalStatusTypeEnum.NONE) {
						monster.IsNew = false;
						StrengthenBL.StrengthenBLResult strenghtenResult = strengthenBL.MonsterLevelUp (monster, result.TotalWaveExp, true);
						// Each unlocked skill adds a pair to the two skill lists, so a monster
						// that unlocks two skills appears twice in listMonsterLearnSkill.
						foreach (var item in strenghtenResult.MasterSkillUnlock) {
							listNewSkill.Add (item);
							listMonsterLearnSkill.Add (strenghtenResult.UserBusinessResult);
						}
						currentMonsters.Add (strenghtenResult.UserBusinessResult);
					} else {
						currentMonsters.Add (monster);
					}
				}
            }
		});
	}

	/// <summary>
	/// Dismisses the first-clear panel once clicking is allowed. For an area diamond reward it
	/// plays the diamond effect and, one second later, passes the negated amount to the header's
	/// FakeDownDiamond.
	/// </summary>
	public void OnFirstClearClick () {
		if (isCanClickFirstClear) {
			if (!isStage && result.FirstClearAreaReward != null && result.FirstClearAreaReward.RewardType == RewardTypeEnum.DIAMOND) {
				DiamondEffect.Enabled (0f);
				Run.After (1f, delegate {
					SceneManager.Instance.HeaderViewModel.FakeDownDiamond (-result.FirstClearAreaReward.Num);
				});
			}
			ShowAnim = false;
			isFirstClearArea = false;
		}
	}

	/// <summary>
	/// Lays out the bonus row for multiplayer. The host with host bonuses gets bonus copies of the
	/// clear and perfect rewards. A guest with helper points above zero gets a helper-point icon.
	/// In every other case the row is hidden.
	/// </summary>
	public void SetPosReward () {
		// set Info Reward
		if (model.HostPlayer.IsMine && model.BattleInfo == BattleType.MULTI && result.HostBonusRewardList.Count > 0) {
			BonusRewardText = GameDefine.HOST_BONUS_REWARD;
			IsShowBonusNormalReward = true;
			BonusHostNum = String.Empty;
            CheckDropMonsterIcon(BonusClearReward.gameObject, result.BonusReward);
			if (IsPerfectWin) {
				IsShowBonusPerfectReward = true;
				// Note x position and grid spacing depend on whether a perfect column is present:
				// 135 and 40 with it, 105 and 120 without.
				Note.localPosition = new Vector3 (135, Note.localPosition.y, 0);
                RewardPosControl.spacing = new Vector2(40, 0);
                PerfectHostNum = String.Empty;
                CheckDropMonsterIcon(BonusPerfectReward.gameObject, result.PerfectReward);
			} else {
				IsShowBonusPerfectReward = false;
				Note.localPosition = new Vector3 (105, Note.localPosition.y, 0);
                RewardPosControl.spacing = new Vector2(120, 0);
			}
		} else if (!model.HostPlayer.IsMine && model.BattleInfo == BattleType.MULTI && result.AddHelperPoint > 0) {
			// Guest layout uses 160 and 60 with a perfect reward, and 114 and 120 without.
			IsShowBonusNormalReward = true;
			BonusRewardText = GameDefine.HELPER_POINT_REWARD;
			if(IsPerfectWin){
				Note.localPosition = new Vector3 (160, Note.localPosition.y, 0);
				RewardPosControl.spacing = new Vector2 (60,0);
			} else {
				Note.localPosition = new Vector3 (114, Note.localPosition.y, 0);
                RewardPosControl.spacing = new Vector2(120, 0);
			}
			// An empty Reward with isSpecial true selects the special frame, entry 10, whatever
			// the reward type.
			CheckDropMonsterIcon(BonusClearReward.gameObject, new CommonObj.Reward(), true);
			IsShowHelperPoint = true;
			BonusHostNum = string.Format (GameDefine.HELPER_POINT_FORMAT, result.AddHelperPoint);
		} else {
			IsShowBonusNormalReward = false;
		}
	}

	/// <summary>
	/// Marks the push-mission flow when version 2 push missions are on and mission MISSION_VER2_9
	/// is completed or viewed. It only ever sets the flag to true.
	/// </summary>
	public void CheckPushMission () {
		if (VersionControl.IsApplyPushMissionV2) {
			AppData.UserMission userMission = SF.Get<MissionService> ().GetUserMission (GameDefine.MISSION_VER2_9);
			if (userMission != null) {
				if (userMission.StatusType == MissionStatusTypeEnum.COMPLETED ||
					userMission.StatusType == MissionStatusTypeEnum.VIEWED) {
					isInPushMission = true;
				}
			}
		}
	}
}
