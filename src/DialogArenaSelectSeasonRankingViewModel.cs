/*
 * Drives a dialog for picking a recent season and opening its ranking, for either arena or heroes
 * challenge rankings. PassParams resets state and reads the calling scene, ranking type and tab
 * from its arguments. It then fetches up to three recent seasons from the matching service and
 * passes them to the matching ActiveBtnSeasonChoice overload, which fills the season buttons,
 * badges and the top-1 flag. OnClickShowRanking checks the calling scene again to choose between
 * returning the season id through the dialog callback and switching scenes, so PassParams must run
 * before any click handler.
 */
using UnityEngine;

using UI;
using System.Collections.Generic;
using AppData;
using TMPro;

public class DialogArenaSelectSeasonRankingViewModel : DialogContext {
	#region Parameters

	/// <summary>
	/// Defaults to OTHER, which OnClickShowRanking handles the same way as the arena ranking scene,
	/// by answering through the dialog callback.
	/// </summary>
	private FromSceneTypeEnum _previousScene = FromSceneTypeEnum.OTHER;
	private ShowRankingTypeEnum _rankingType;
	private bool _isShowBtnTop1 = false;

	private List<MasterArenaSeason> _lstArenaSeason;
	private List<MasterHeroesChallenge> _lstHeroesChallengeSeason;

	/// <summary>
	/// Forwarded only in the heroes challenge callback; the third argument sets it and ResetScene
	/// returns it to GUILD.
	/// </summary>
	private RankingTabEnum CurrentTab = RankingTabEnum.GUILD;

	// Danh sách các quý trích xuát được
	public List<GameObject> ListSeasonChoice;
	// Danh sách Text hiển thị lên tên mùa của button
	public List<TextMeshProUGUI> ListBtnSeasonText;
	/// <summary>
	/// Indexed in step with ListSeasonChoice and ListBtnSeasonText, so all three lists need at
	/// least as many entries as there are fetched seasons.
	/// </summary>
	public List<GameObject> CurrentSeasonBadge;

	/// <summary>
	/// Number of recent seasons requested from either service, which bounds how many season buttons
	/// get filled.
	/// </summary>
	private const int DEFAULT_GET_SEASON = 3;

	ArenaService arenaService = SF.Get<ArenaService>();
	HeroesChallengeService challengeService = SF.Get<HeroesChallengeService>();

	#endregion

	#region Constructor

	public DialogArenaSelectSeasonRankingViewModel() {
	}

	#endregion

	#region Properties

	public FromSceneTypeEnum PreviousScene {
		get {
			return _previousScene;
		}
		set {
			_previousScene = value;
			this.NotifyProperty("PreviousScene", value);
		}
	}

	public ShowRankingTypeEnum RankingType {
		get {
			return _rankingType;
		}
		set {
			_rankingType = value;
			this.NotifyProperty("RankingType", value);
		}
	}

	public bool IsShowBtnTop1 {
		get {
			return _isShowBtnTop1;
		}
		set {
			_isShowBtnTop1 = value;
			NotifyProperty("IsShowBtnTop1", value);
		}
	}


	public List<MasterArenaSeason> LstArenaSeason {
		get {
			return _lstArenaSeason;
		}
		set {
			_lstArenaSeason = value;
			this.NotifyProperty("LstArenaSeason", value);
		}
	}

	public List<MasterHeroesChallenge> LstHeroesChallengeSeason {
		get {
			return _lstHeroesChallengeSeason;
		}
		set {
			_lstHeroesChallengeSeason = value;
			this.NotifyProperty("LstHeroesChallengeSeason", value);
		}
	}

	#endregion

	#region methods

	/// <summary>
	/// Arguments are the calling scene, then an optional ranking type, then an optional tab.
	/// ResetScene runs first so values from an earlier opening don't survive when fewer arguments
	/// are passed; with one argument, RankingType stays TOP and CurrentTab stays GUILD.
	/// </summary>
	public override void PassParams (params object[] args) {
		base.PassParams(args);

		ResetScene ();
		if (args != null && args.Length > 0) {
			PreviousScene = (FromSceneTypeEnum)args [0];
			if (args.Length > 1) {
				RankingType = (ShowRankingTypeEnum)args[1];
			}

			if (args.Length > 2) {
				CurrentTab = (RankingTabEnum)args [2];
			}
				
		}

		// Only the heroes challenge ranking scene loads challenge seasons; every other scene,
		// OTHER included, loads arena seasons, which matches the lists OnClickShowRanking reads.
		if (PreviousScene == FromSceneTypeEnum.SCENE_HEROES_CHALLENGE_RANKING) {
			MasterHeroesChallenge currSeason = challengeService.GetCurrentSeason ();
			LstHeroesChallengeSeason = challengeService.GetListRecentSeasons (DEFAULT_GET_SEASON);
			ActiveBtnSeasonChoice (LstHeroesChallengeSeason, currSeason);
		} else {
			MasterArenaSeason currSeason = arenaService.GetCurrentSeason (false);
			LstArenaSeason = arenaService.GetRecentSeasons (DEFAULT_GET_SEASON);
			ActiveBtnSeasonChoice (LstArenaSeason, currSeason);
		}
	}

	public void ActiveBtnSeasonChoice(List<MasterArenaSeason> lstSeasonGet, MasterArenaSeason curSeason) {
		// The top-1 button is hidden when there are no seasons or when the only season is the
		// current one; a list of two seasons sets it to true.
		if (lstSeasonGet.Count <= 0 || (lstSeasonGet.Count == 1 && lstSeasonGet.Contains(curSeason))) {
			IsShowBtnTop1 = false;
		} else {
			IsShowBtnTop1 = true;
		}

		for (int i = 0; i < lstSeasonGet.Count; i++) {
			ListSeasonChoice [i].SetActive (true);
			ListBtnSeasonText [i].text = lstSeasonGet[i].Title + GameDefine.HEADER_ARENA_RANKING;

			// The badge shows only on the button whose Id matches curSeason, and only while the
			// season time from challengeService is neither STATISTIC_TIME nor REWARD_TIME; a null
			// curSeason hides every badge.
			ArenaSeasonTime currentSeasonTime = challengeService.GetHeroesChallengeSeasonTime();
			if (curSeason != null && lstSeasonGet [i].Id == curSeason.Id && currentSeasonTime != ArenaSeasonTime.STATISTIC_TIME && currentSeasonTime != ArenaSeasonTime.REWARD_TIME) {
				CurrentSeasonBadge [i].SetActive (true);
			} else {
				CurrentSeasonBadge [i].SetActive (false);
			}
		}

		// Slots past the fetched seasons are hidden and reset; with three buttons and one season,
		// slots 1 and 2 are turned off.
		for (int i = lstSeasonGet.Count; i < ListSeasonChoice.Count; i++) {
			ListSeasonChoice [i].SetActive (false);
			ListBtnSeasonText [i].text = GameDefine.HEADER_ARENA_RANKING;
			CurrentSeasonBadge [i].SetActive (false);
		}
	}

	public void ActiveBtnSeasonChoice(List<MasterHeroesChallenge> lstSeasonGet, MasterHeroesChallenge curSeason) {

		// Fills the buttons the same way as the arena overload, but the top-1 button is always
		// hidden for heroes challenge seasons.
		IsShowBtnTop1 = false;

		for (int i = 0; i < lstSeasonGet.Count; i++) {
			ListSeasonChoice [i].SetActive (true);
			ListBtnSeasonText [i].text = lstSeasonGet[i].Title + GameDefine.HEADER_ARENA_RANKING;

			ArenaSeasonTime currentSeasonTime = challengeService.GetHeroesChallengeSeasonTime();
			if (curSeason != null && lstSeasonGet [i].Id == curSeason.Id && currentSeasonTime != ArenaSeasonTime.STATISTIC_TIME && currentSeasonTime != ArenaSeasonTime.REWARD_TIME) {
				CurrentSeasonBadge [i].SetActive (true);
			} else {
				CurrentSeasonBadge [i].SetActive (false);
			}
		}

		for (int i = lstSeasonGet.Count; i < ListSeasonChoice.Count; i++) {
			ListSeasonChoice [i].SetActive (false);
			ListBtnSeasonText [i].text = GameDefine.HEADER_ARENA_RANKING;
			CurrentSeasonBadge [i].SetActive (false);
		}
	}

	// index là vị trí của season trong listSeason
	public void OnClickShowRanking(int index) {
		// index must be valid for the list loaded for this scene. Arena and OTHER return the
		// season id and ranking type, the arena top-1 scene switches to the arena ranking scene
		// with those two values, and heroes challenge also returns CurrentTab.
		if (this.PreviousScene == FromSceneTypeEnum.SCENE_ARENA_RANKING || this.PreviousScene == FromSceneTypeEnum.OTHER) {
			this.DialogCallBack (DialogResult.OK, new object[2] { LstArenaSeason[index].Id, RankingType });
		} else if (this.PreviousScene == FromSceneTypeEnum.SCENE_ARENA_TOP1) {
			SceneManager.Instance.SwitchState (ContextEnum.SCENE_ARENA_RANKING, new object[2] { LstArenaSeason[index].Id, RankingType } );
		} else if (this.PreviousScene == FromSceneTypeEnum.SCENE_HEROES_CHALLENGE_RANKING) {
			this.DialogCallBack (DialogResult.OK, new object[3] { LstHeroesChallengeSeason[index].Id, RankingType, CurrentTab} );
		}		

		// Runs after every branch, so the dialog always closes; a scene that matches no branch
		// only closes.
		this.DialogCallBack (DialogResult.Close);
	}


	public void OnClickShowTop1() {
		SceneManager.Instance.SwitchState (ContextEnum.SCENE_TOP_1_GACHI);
		this.DialogCallBack (DialogResult.Close);
	}

	public void OnClickCancel () {
		this.DialogCallBack (DialogResult.Close);
	}

	public void ResetScene() {
		IsShowBtnTop1 = false;
		PreviousScene = FromSceneTypeEnum.OTHER;
		RankingType = ShowRankingTypeEnum.TOP;
		CurrentTab = RankingTabEnum.GUILD;
	}
	#endregion
}
