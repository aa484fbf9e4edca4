/*
 * Runs the screen where the player picks which of a monster's active skills is replaced by a newly
 * obtained skill, across rebirth, level-up, skill-jewel, post-quest, my-page and awakening flows.
 * PassParams must run first: it reads the flow from args[0], fills the bound properties and
 * MainSkillList, and builds a Character whose skills drive the roulette in a four- or six-slot
 * layout. AfterShow places the roulette, points the mission arrow and, in the special jewel flow,
 * preselects a slot. OnSKillClick stores the chosen slot in preTab, RemoveSkill and index.
 * OnConfirmRemoveSkill opens a dialog whose callbacks are ConfirmLearnNewSkill and
 * CancelLearnNewSkill. ConfirmLearnNewSkill calls the skill service for the current flow and
 * starts a coroutine that animates the swap and then changes scene.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Battle;
using UnityEngine.UI;
using UnityEngine;

public class SceneLearnSkillViewModel : SceneContext
{
	/// <summary>
	/// Set from args[0] in PassParams; ConfirmLearnNewSkill uses it to choose the service call and
	/// the scene to open after learning.
	/// </summary>
	public enum LearnSkillState
	{
		Strengthen= 0,	// スキル育成LV上げ
		Rebirth = 1,	// モンスター転生
		SkillBox = 2,
		MonsterBox= 3,
		AfterQuest = 4,	// クエスト後スキル取得
		MyPage = 5,
        AwakeInMonsterDetail = 6, //天元後取得（モンスター詳細画面）
        AwakeInMypage = 7,        //天元後取得（マイページ）
	}

    public GameObject RedArrow;
    public GameObject RedArrow2;
    public GameObject SkillRoulete;
    public GameObject FourSkill;
    public GameObject SixSkill;
    public GameObject ImgMask;
    public GameObject NewSkill;
    public AttachSound SoundKeitei;
    public AttachSound SoundSE37;
    public Image MonsterThumnail;

	[SerializeField]
	private string _newSkillName = string.Empty;
	[SerializeField]
	private string _learnSkillImgId = string.Empty;
	[SerializeField]
	private string _skillName = string.Empty;
	[SerializeField]
	private string _skillDes = string.Empty;
	[SerializeField]
	private string _btnConfirmText = string.Empty;
	[SerializeField]
	private string _description = string.Empty;
	[SerializeField]
    private AppData.UserMonster _userMonster = null;
	[SerializeField]
    private AppData.UserSkillJewel _userSkillJewel = null;

	[SerializeField]
	private AppData.MasterSkill _removeSkill = null;

	[SerializeField]
	private bool _blackConfirmBtn = false;
	[SerializeField]
	private bool _isShowSkillDetails = false;
	[SerializeField]
	private AppData.MasterSkill _monsterNewSkill = null;

	[SerializeField]
	private bool _canClick = false;

    public AppData.UserSkillJewel JewelSkill = new AppData.UserSkillJewel(); 

	public ObservableCollection<AppData.MasterSkill> MainSkillList = new ObservableCollection<AppData.MasterSkill>();
    /// <summary>
    /// Modules hidden in BeforeShow; cleared whenever arguments arrive, and only the AfterQuest
    /// flow adds the footer.
    /// </summary>
    private List<ContextEnum> listModule = new List<ContextEnum> ();

    /// <summary>
    /// Used as the starting value of index and as the rarity ceiling in SelectSkillForMission,
    /// where only skills with RarityTypeInt below it can be picked.
    /// </summary>
    private const int MAIN_SKILL_INDEX = 10;

	public LearnSkillState CurBoxState;
	/// <summary>
	/// Zero-based slot picked by SelectSkillForMission; it stays -1 until a skill qualifies, and
	/// OnSKillClick adds one to compare it with the one-based skillIndex.
	/// </summary>
	private int indexSelected = -1;
	/// <summary>
	/// Roulette icon that is highlighted now, so the next click can remove its highlight.
	/// </summary>
	private RouletteSkill preSkill;
	/// <summary>
	/// Selection effect of the accepted slot; the learn coroutines dereference it, so a slot must
	/// have been clicked before confirming.
	/// </summary>
	private SelectSkillEffect preTab;
	/// <summary>
	/// First slot with an IsMiss skill, found by OnSelectSkillRebirth; BeforeShow clicks it
	/// automatically in the Rebirth flow.
	/// </summary>
	private SelectSkillEffect tempSelect = new SelectSkillEffect(); 
	private Character character;
	private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();
    private MissionService missionService = SF.Get<MissionService>();
    public MonsterDetailRoulette roulette;
 	public List<RouletteSkill> SkillListIcon = new List<RouletteSkill>(); 
    public List<SelectSkillEffect> FourSkillList = new List<SelectSkillEffect>(); 
    public List<SelectSkillEffect> SixSkillList = new List<SelectSkillEffect>(); 
    /// <summary>
    /// After a click this is the one-based slot to replace, sent to the service and used as index -
    /// 1 in the roulette; in the special jewel flow it comes from args[4] and OnCheckRuletType uses
    /// it directly as a list position.
    /// </summary>
    public int index = MAIN_SKILL_INDEX;
    /// <summary>
    /// True only in the SkillBox flow when args[4] is non-negative; it makes AfterShow preselect a
    /// slot and makes cancelling leave the screen.
    /// </summary>
    private bool isLearnSpecial = false;
    private bool isCanAcceptMiss = true;
    public bool IsInMission = false;
    public bool IsShowArrow = false;
    private AppData.UserMission mission;
    public bool IsMonsterHaveMiss = false;
	protected override FooterButtonType ActiveFooterButton
	{
		get { return FooterButtonType.MONSTER; }
	}

	/// <summary>
	/// Each setter raises NotifyProperty with the property's own name so bound UI refreshes; apart
	/// from UserSkillJewel, they notify even when the value is unchanged.
	/// </summary>
	public AppData.UserMonster userMonster
	{
		set
		{
			_userMonster = value;
			NotifyProperty("userMonster", value);
		}
		get
		{
			return _userMonster;
		}
	}

	public AppData.UserSkillJewel UserSkillJewel 
	{
		set 
		{
			// Same-reference assignments return early, so no change notification is raised.
			if (_userSkillJewel == value)
				return;
			_userSkillJewel = value;
			NotifyProperty("UserSkillJewel", value);
		}
		get 
		{
			return _userSkillJewel;
		}
	}

	public AppData.MasterSkill RemoveSkill
	{
		set
		{
			_removeSkill = value;
			NotifyProperty("RemoveSkill", value);
		}
		get
		{
			return _removeSkill;
		}
	}

	public string NewSkillName
	{
		set
		{
			_newSkillName = value;
			NotifyProperty("NewSkillName", value);
		}
		get
		{
			return _newSkillName;
		}
	}

	public string LearnSkillImgId
	{
		set
		{
			_learnSkillImgId = value;
			NotifyProperty("LearnSkillImgId", value);
		}
		get
		{
			return _learnSkillImgId;
		}
	}

	public string SkillName
	{
		set
		{
			_skillName = value;
			NotifyProperty("SkillName", value);
		}
		get
		{
			return _skillName;
		}
	}

	public string SkillDes
	{
		set
		{
			_skillDes = value;
			NotifyProperty("SkillDes", value);
		}
		get
		{
			return _skillDes;
		}
	}

	public string BtnConfirmText
	{
		set
		{
			_btnConfirmText = value;
			NotifyProperty("BtnConfirmText", value);
		}
		get
		{
			return _btnConfirmText;
		}
	}

	public bool BlackConfirmBtn
	{
		set
		{
			_blackConfirmBtn = value;
			NotifyProperty("BlackConfirmBtn", value);
		}
		get
		{
			return _blackConfirmBtn;
		}
	}

	public string Description
	{
		set
		{
			_description = value;
			NotifyProperty("Description", value);
		}
		get
		{
			return _description;
		}
	}

	public bool IsShowSkillDetails
	{
		set
		{
			_isShowSkillDetails = value;
			NotifyProperty("IsShowSkillDetails", value);
		}
		get
		{
			return _isShowSkillDetails;
		}
	}

	public AppData.MasterSkill MonsterNewSkill
	{
		set
		{
			_monsterNewSkill = value;
			NotifyProperty("MonsterNewSkill", value);
		}
		get
		{
			return _monsterNewSkill;
		}
	}

	public bool CanClick
	{
		set
		{
			_canClick = value;
			NotifyProperty("CanClick", value);
		}
		get
		{
			return _canClick;
		}
	}

	/// <summary>
	/// Resets selection state, then reads the flow arguments; BeforeShow and AfterShow depend on
	/// CurBoxState, IsInMission and the lists built here.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
        IsShowArrow = false;
        IsMonsterHaveMiss = false;
        // V2 walks a chain: MISSION_VER2_2 first, then MISSION_VER2_10 once that is complete, then
        // MISSION_VER2_13. In V2 the arrow stays on only while MISSION_VER2_2 is the one checked.
        if (!VersionControl.IsApplyPushMissionV2) {
            mission = missionService.GetUserMission(GameDefine.MISSION_2);
        } else {
            IsShowArrow = true;
            mission = missionService.GetUserMission(GameDefine.MISSION_VER2_2);
            if (mission != null && mission.StatusType == APIConst.MISSION_STATUS_COMPLATE) {
                IsShowArrow = false;
                mission = missionService.GetUserMission(GameDefine.MISSION_VER2_10);
                if (mission != null && mission.StatusType == APIConst.MISSION_STATUS_COMPLATE) {
                    mission = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
                }
            }
        }
        // Whichever mission was reached last decides the flag; a null mission or a completed one
        // means no mission guidance.
        if (mission != null && mission.StatusType != APIConst.MISSION_STATUS_COMPLATE) {
            IsInMission = true;
            if(!VersionControl.IsApplyPushMissionV2) {
                IsShowArrow = true;
            }
        } else {
            IsInMission = false;
        }
		BlackConfirmBtn = true;
		IsShowSkillDetails = false;
		preSkill = null;
		RemoveSkill = null;
		UserSkillJewel = null;
        isLearnSpecial = false;
        isCanAcceptMiss = true;
		// The roulette stays at this offset until AfterShow moves it to the origin.
		SkillRoulete.transform.localPosition = new Vector2(5000, 5000);
        NewSkill.transform.localPosition = new Vector3(752.6f, 0, 0);
		// Removes the effect of a slot chosen during an earlier showing so it does not carry over.
		if(preTab != null)
		{
			preTab.control.DestroyIns ();
		}
		preTab = null;
		// Without arguments CurBoxState and userMonster keep their previous values.
		if (args != null && args.Length > 0) 
		{
			MainSkillList.Clear();
            listModule.Clear();
			// args[0] must hold a boxed LearnSkillState or this cast throws.
			CurBoxState = (LearnSkillState)args[0];
			if(CurBoxState == LearnSkillState.Rebirth)
			{
				BtnConfirmText = GameDefine.BTN_CONFIRM_REBIRTH;
				Description = string.Format(GameDefine.DESCRIPTION_LEARN_SKILL_NORMAL, BtnConfirmText);
				RebirthInfoViewModel rebirthInfo = args[1] as RebirthInfoViewModel;
				// The monster is taken from the rebirth-info scene registered with SceneManager.
				rebirthInfo = (RebirthInfoViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_REBIRTH_INFO);
				userMonster = rebirthInfo.userMonster;
				NewSkillName = userMonster.MasterRebirthSkill.Title;
				MonsterNewSkill = userMonster.MasterRebirthSkill;
                // Must follow the userMonster assignment, because it scans that monster's skills
                // for an IsMiss slot.
                OnSelectSkillRebirth();
			}
			else if(CurBoxState == LearnSkillState.Strengthen)
			{
                SceneManager.Instance.MainMenuViewModel.IsBlockFooter = true;
				BtnConfirmText = "O K";
                Description = string.Format(GameDefine.DESCRIPTION_LEARN_SKILL_NORMAL, "OK");
				StrengthenResultViewModel strengthResult = args[1] as StrengthenResultViewModel;
				strengthResult = (StrengthenResultViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_STRENGTHEN_RESULT);
                userMonster = strengthResult.userMonster;

				// Refreshed before MasterActiveSkills is read further down, so the list and
				// roulette match the monster's current skills.
				userMonster.RefreshActiveSkills();
				MonsterNewSkill = args[2] as AppData.MasterSkill;
			}
			else if (CurBoxState == LearnSkillState.SkillBox)
			{
				BtnConfirmText = GameDefine.BTN_CONFIRM_JEWEL_SKILL;
				Description = GameDefine.DESCRIPTION_LEARN_SKILL_JEWEL;
				// SkillBox arguments: [2] the monster, [3] the skill jewel, and an optional [4]
				// slot index.
				userMonster = (AppData.UserMonster) args[2];
				UserSkillJewel = (AppData.UserSkillJewel) args[3];
                if (args.Length == 5)
                {
                    // The value is parsed from its string form, so a non-numeric args[4] throws;
                    // when only four arguments arrive, index keeps its current value.
                    index = int.Parse(args[4].ToString());
                    if (index >= 0) {
                        isLearnSpecial = true;
                    }
                }
			} 
			else if(CurBoxState == LearnSkillState.AfterQuest)
			{
				BtnConfirmText = "O K";
				Description = string.Format(GameDefine.DESCRIPTION_LEARN_SKILL_NORMAL, "OK");
				// Unlike Strengthen and Rebirth, the monster here comes straight from args[1].
				userMonster = args[1] as AppData.UserMonster;

				userMonster.RefreshActiveSkills();
				MonsterNewSkill = args[2] as AppData.MasterSkill;
                
                // The footer is hidden in BeforeShow and locked here; AfterHide unlocks it for
                // this flow.
                listModule.Add(ContextEnum.MODULE_FOOTER);
                SceneManager.Instance.MainMenuViewModel.LockFooter(true);
			}
			else if(CurBoxState == LearnSkillState.MyPage)
			{
				// Blocks the footer while the screen is open; AfterHide clears the flag.
				SceneManager.Instance.MainMenuViewModel.IsBlockFooter = true;
				BtnConfirmText = "O K";
				Description = string.Format(GameDefine.DESCRIPTION_LEARN_SKILL_NORMAL, "OK");

			    userMonster = args[1] as AppData.UserMonster;
				MonsterNewSkill = args[2] as AppData.MasterSkill;
			}
            else if(CurBoxState == LearnSkillState.AwakeInMonsterDetail)
            {
                SceneManager.Instance.MainMenuViewModel.IsBlockFooter = true;
                BtnConfirmText = "O K";
                Description = string.Format(GameDefine.DESCRIPTION_LEARN_SKILL_NORMAL, "OK");

                userMonster = args[1] as AppData.UserMonster;
                MonsterNewSkill = args[2] as AppData.MasterSkill;
            }

			// With three or more arguments, display names come from args[2] for every flow except
			// SkillBox; in Rebirth this replaces the rebirth skill set above.
			if(args.Length > 2)
			{
				if(CurBoxState != LearnSkillState.SkillBox)
				{
					MonsterNewSkill = args[2] as AppData.MasterSkill;
					NewSkillName = MonsterNewSkill.Title;
					SkillName = MonsterNewSkill.Title;
					SkillDes = MonsterNewSkill.Description;
				}
				else
				{
					// For jewels, the displayed name is the jewel's title, while the skill texts
					// and MonsterNewSkill come from the skill the jewel holds.
					JewelSkill = args[3] as AppData.UserSkillJewel;
					NewSkillName = JewelSkill.Title;
					SkillName = JewelSkill.MasterSkillJewel.MasterSkill.Title;
					SkillDes = JewelSkill.MasterSkillJewel.MasterSkill.Description;
					MonsterNewSkill = JewelSkill.MasterSkillJewel.MasterSkill;
				}
			}
		}
		// MainSkillList keeps the same order as MasterActiveSkills, so skillIndex - 1 addresses
		// matching entries in both and in SkillListIcon.
		foreach(var it in userMonster.MasterActiveSkills)
		{
			MainSkillList.Add (it);
		}

		// A throwaway battle Character whose only use is feeding skills and attributes to the
		// roulette.
		character = new Character();
		character.activeSkills = new List<Battle.Skill> ();
		for (int i = 0; i < userMonster.MasterActiveSkills.Count; i++) 
		{
			Skill sk = new Skill ();
			sk.masterSkill = userMonster.MasterActiveSkills [i];
			sk.attribute = userMonster.MasterActiveSkills [i].AttributeType;
			// Integer share of 24: four skills get 6 points each, six get 4, and five get 4 (20 in
			// total). The division runs only inside the loop, so a monster with no skills never
			// divides by zero.
			sk.numPoint = 24 / userMonster.MasterActiveSkills.Count;
			character.activeSkills.Add (sk);
		}
		roulette.charater = character;
		roulette.SetupSkills ();
        // The sprite loads asynchronously, and the thumbnail is set in the callback.
        CharacterImageManager.Instance.LoadResourceToSprite (userMonster.MasterMonster.TeamMenuIcon, MonsterImageEnum.TEAM_MENU, (Sprite spr) => 
            {
                MonsterThumnail.sprite = spr;
            }
        );
        // Only four- or six-skill monsters get a slot layout; any other count leaves both layouts
        // hidden.
        FourSkill.SetActive (false);
		SixSkill.SetActive (false);
		if (userMonster.MasterActiveSkills.Count == 4) {
            FourSkill.SetActive (true);
		} else if (userMonster.MasterActiveSkills.Count == 6) {
			SixSkill.SetActive (true);
		}
		// Collected in child order, which must match slot order because OnSKillClick indexes this
		// list with skillIndex - 1.
		SkillListIcon.Clear ();
		for (int i = 0; i < SkillRoulete.transform.childCount; i++) {
			if (SkillRoulete.transform.GetChild(i).GetComponent<RouletteSkill>() != null) {
				SkillListIcon.Add(SkillRoulete.transform.GetChild(i).GetComponent<RouletteSkill>());
			}
		}
		// Rebirth uses its own mask position and rotation; every other flow resets the rotation to
		// zero.
		if (CurBoxState != LearnSkillState.Rebirth) {
			ImgMask.transform.localPosition = new Vector2(-10.5f, 59.0f);
			ImgMask.transform.localEulerAngles = Vector3.zero;
		} else {
			ImgMask.transform.localPosition = new Vector2(278.5f, 86.9f);
			ImgMask.transform.localEulerAngles = new Vector3(0, 0, -76.01f);
		}
	}

	/// <summary>
	/// Shows the level-up custom tutorial only once the main tutorial is finished. With isCallback,
	/// closing it runs OnConfirmSpecial; with isFirstCheck and no tutorial shown, OnConfirmSpecial
	/// runs at once.
	/// </summary>
	private void OnCheckShowCustomTutorial(bool isCallback = false, bool isFirstCheck = false)
	{
		AppData.MasterCustomTutorial masterCustomTutorial = cutomTutorialService.GetCustomTutorial (CustomTutorialType.MONSTER_LEVEL_UP);
		if(masterCustomTutorial != null && TutorialManager.IsFinishTutorial) 
		{
			bool isShowOKButton = false;
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, isCallback ? DialogContext.CreateCallBacks(new BaseContext.Callback(OnConfirmSpecial)) : null, masterCustomTutorial, isShowOKButton);
		} 
		else if (isFirstCheck) 
		{
			OnConfirmSpecial(null);
		}
	}

	public override void BeforeLoad()
	{
		base.BeforeLoad();
		// The image id is read from common app settings before the scene loads.
		LearnSkillImgId = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().LearnSkillImageId;
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
        // In most flows listModule is empty, so nothing is hidden.
        SceneManager.Instance.HideModules(listModule);
		CanClick = true;
        // Only Rebirth gets its own header title; every other flow shares the learn-skill title.
        if (CurBoxState == LearnSkillState.Rebirth) {
            isShowTopHeader(true, true, GameDefine.LEARN_SKILL_REBIRTH_BOX);
        } else if (CurBoxState == LearnSkillState.MyPage)
        {
            isShowTopHeader(true, true, GameDefine.LEARN_SKILL_BOX);
        } 
        else {
            isShowTopHeader(true, true, GameDefine.LEARN_SKILL_BOX);
        }
        // During a mission the back button is locked so the guided step cannot be skipped.
        if (IsInMission) {
            LockBtnBack(true);
        }
		// IsMonsterHaveMiss is set only by OnSelectSkillRebirth, so this auto-click runs only for
		// rebirth monsters that have an IsMiss skill.
		if(tempSelect != null && IsMonsterHaveMiss && CurBoxState == LearnSkillState.Rebirth) 
		{
			OnSKillClick(tempSelect);
		}
	}

	public override void AfterShow()
	{
		base.AfterShow();
		// Moves the roulette from its parked offset to the origin. This happens after showing, so
		// the SkillListIcon entries built in PassParams are already in place.
		SkillRoulete.transform.localPosition = new Vector2(0.0f,0.0f);
        SelectSkillForMission();

        // The selection pass runs after the mission arrow has been placed.
        OnShowDialogSpecial(null);
	}

	public override void AfterHide()
	{
		base.AfterHide();
		// Undoes the footer block set by Strengthen, MyPage and AwakeInMonsterDetail, and hides
		// any dialog still open.
		SceneManager.Instance.MainMenuViewModel.IsBlockFooter = false;
        SceneManager.Instance.HideAllDialog();
		NewSkill.SetActive(false);

        if (CurBoxState == LearnSkillState.AfterQuest)
        {
            SceneManager.Instance.MainMenuViewModel.LockFooter(false);
        }
	}

	/// <summary>
	/// Outside the special flow, this may only show the tutorial without a callback. In the special
	/// flow, a removable slot shows the tutorial first and then selects it, while a blocked slot is
	/// selected at once so OnSKillClick shows the cannot-remove message.
	/// </summary>
	private void OnShowDialogSpecial(params object[] args)
	{
        if (isLearnSpecial) {
            // Same removal rule as OnSKillClick: an IsMiss skill is blocked in every flow except
            // Rebirth, and in SkillBox it is blocked only when the jewel does not accept miss
            // skills.
            if ((MainSkillList[OnCheckRuletType().skillIndex - 1].IsMiss &&
                CurBoxState != LearnSkillState.Rebirth &&
                CurBoxState != LearnSkillState.SkillBox)
                ||
                CurBoxState == LearnSkillState.SkillBox &&
                !UserSkillJewel.MasterSkillJewel.IsAcceptMiss &&
                MainSkillList[OnCheckRuletType().skillIndex - 1].IsMiss)
            {
                isCanAcceptMiss = false;
            }
            else
            {
                isCanAcceptMiss = true;
            }

            if (isCanAcceptMiss)
            {
                OnCheckShowCustomTutorial(true, true);
            }
            else
            {
                OnConfirmSpecial(null);
            }
        } else {
            OnCheckShowCustomTutorial(false, false);
        }
	}

	/// <summary>
	/// Selects the slot named by index, as if the player had clicked it.
	/// </summary>
	private void OnConfirmSpecial(params object[] args) 
	{
        OnSKillClick(OnCheckRuletType());
	}

    /// <summary>
    /// Any count other than four uses the six-slot list; index must be a valid position in that
    /// list.
    /// </summary>
    private SelectSkillEffect OnCheckRuletType()
    {
        SelectSkillEffect control;
        if (userMonster.MasterActiveSkills.Count == 4) {
            control = FourSkillList [index];
        } else {
            control = SixSkillList [index];
        }
        return control;
    }

    /// <summary>
    /// Does nothing until a slot has been chosen. During a mission, the second arrow is hidden
    /// while the dialog is open and CancelLearnNewSkill shows it again.
    /// </summary>
    public void OnConfirmRemoveSkill()
    {
        if (RemoveSkill != null) {
            if (IsInMission) {
                RedArrow2.SetActive (false);
            }
            // The dialog receives the skill being replaced, the new skill and the mission flags;
            // its confirm and cancel callbacks are the two methods below.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_NEW_SKILL, DialogContext.CreateCallBacks(new BaseContext.Callback(ConfirmLearnNewSkill), new BaseContext.Callback(CancelLearnNewSkill)), RemoveSkill, MonsterNewSkill, IsInMission, IsShowArrow);
        }
    }

	public void ConfirmLearnNewSkill(params object[] args)
	{
		UserSkillJewelService userSkillJewelService = SF.Get<UserSkillJewelService>();

        // With no skill chosen, nothing is learned; only the SkillBox flow logs it.
        if(RemoveSkill == null)
        {
            if(CurBoxState == LearnSkillState.SkillBox)
            {
                Logger.Log("Fail select skill", string.Empty, string.Empty);
            }
        }
        else if (CurBoxState == LearnSkillState.SkillBox)
        {
            // The jewel is learned into the one-based slot in index. On failure, the player is
            // sent back to the jewel box.
            UserSkillJewelService.SkillJewelResult result = userSkillJewelService.LearnSkillJewel(userMonster.Id, UserSkillJewel.Id, index);
            if (result.result == BusinessResult.FAIL)
            {
                Logger.Log(result.errorMessage, string.Empty, string.Empty);
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SKILL_JEWEL_BOX);
            }
            else
            {
                userSkillJewelService.ProcessLearnSkill(result, LearnSkillAction.LearnSkillEnum.SKILL_JEWEL);
				// Both paths open the rebirth confirm screen in learn-skill mode; the special flow
				// passes an extra true flag.
				if (!isLearnSpecial) {
					SceneManager.Instance.SwitchStateWithRef(
						ContextEnum.SCENE_REBIRTH_CONFIRM, MonsterRebirthConfirmViewModel.BoxStatus.LearnSkill.ToString(), userMonster, result.NewMonster, index
					);
				} else {
					SceneManager.Instance.SwitchStateWithRef(
						ContextEnum.SCENE_REBIRTH_CONFIRM, MonsterRebirthConfirmViewModel.BoxStatus.LearnSkill.ToString(), userMonster, result.NewMonster, index, true
					);
				}
            }
        }
		else if (CurBoxState == LearnSkillState.Rebirth)
		{
			// Rebirth passes true as the last argument, skips ProcessLearnSkill here and opens the
			// confirm screen in Confirm mode without the new monster.
			UserSkillJewelService.SkillJewelResult result = userSkillJewelService.LearnSkill(userMonster.Id, MonsterNewSkill.Id, index, true);
			if (result.result == BusinessResult.FAIL)
			{
				Logger.Log(result.errorMessage, string.Empty, string.Empty);
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_REBIRTH);
			}
			else
			{
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_REBIRTH_CONFIRM, MonsterRebirthConfirmViewModel.BoxStatus.Confirm.ToString(), userMonster, index);
			}
		}
		else if (CurBoxState == LearnSkillState.Strengthen)
		{ 
			// On success, ProcessLearnSkill is applied before the animation, and the coroutine
			// then returns to the strengthen result screen.
			UserSkillJewelService.SkillJewelResult result = userSkillJewelService.LearnSkill(userMonster.Id, MonsterNewSkill.Id, index, false);
			if (result.result == BusinessResult.FAIL)
			{
				Logger.Log(result.errorMessage, string.Empty, string.Empty);
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN);
			}
			else
			{
				userSkillJewelService.ProcessLearnSkill(result, LearnSkillAction.LearnSkillEnum.LEVEL_UP);
				StartCoroutine(DelaysToLearnSkillStrengthen(result));
			}
		}
		else if(CurBoxState == LearnSkillState.AfterQuest)
		{
			// Failure here only logs, and the screen stays open.
			UserSkillJewelService.SkillJewelResult result = userSkillJewelService.LearnSkill(userMonster.Id, MonsterNewSkill.Id, index, false);

			if (result.result == BusinessResult.FAIL)
			{
				Logger.Log(result.errorMessage, string.Empty, string.Empty);
			}
			else
			{
				userSkillJewelService.ProcessLearnSkill(result, LearnSkillAction.LearnSkillEnum.LEVEL_UP);

                SceneQuestRewardViewModel sceneQuest = (SceneQuestRewardViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_QUEST_REWARD);
                if(sceneQuest != null)
                {
                    // Drops the entry just handled from both reward queues, but only when both
                    // hold entries. Remaining entries for the same monster are swapped for
                    // result.NewMonster so later steps see its new skills.
                    if(sceneQuest.monsterRewardController.listMonsterLearnSkill.Count > 0 && sceneQuest.monsterRewardController.listNewSkill.Count > 0)
                    {
                        sceneQuest.monsterRewardController.listMonsterLearnSkill.RemoveAt(0);
                        sceneQuest.monsterRewardController.listNewSkill.RemoveAt(0);
                        for (int i = 0; i < sceneQuest.monsterRewardController.listMonsterLearnSkill.Count; i++) 
                        {
                            if (sceneQuest.monsterRewardController.listMonsterLearnSkill [i].Id == userMonster.Id) {
                                sceneQuest.monsterRewardController.listMonsterLearnSkill [i] = result.NewMonster;
                            }
                        }
                    }
                    // Set even when the queues were empty, so the reward scene plays its skill
                    // animation.
                    sceneQuest.monsterRewardController.AnimSkill = true;
                }
				StartCoroutine(DelaysToLearnSkill(result));
			}
		}
		else if(CurBoxState == LearnSkillState.MyPage)
		{
			UserSkillJewelService.SkillJewelResult result = userSkillJewelService.LearnSkill(userMonster.Id, MonsterNewSkill.Id, index, false);
			if (result.result == BusinessResult.FAIL)
			{
				Logger.Log(result.errorMessage, string.Empty, string.Empty);
				SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_MYPAGE);
			}
			else
			{
				// Flags the my-page scene to animate before the result is processed and the scene
				// is opened.
				MypageViewModel mypage = (MypageViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_MYPAGE);
				mypage.AnimSkill = true;
				userSkillJewelService.ProcessLearnSkill(result, LearnSkillAction.LearnSkillEnum.LEVEL_UP);
                
				StartCoroutine(DelaysToLearnSkillMyPage(result));
			}
		}
        else if (CurBoxState == LearnSkillState.AwakeInMonsterDetail)
        {
            UserSkillJewelService.SkillJewelResult result = userSkillJewelService.LearnSkill(userMonster.Id, MonsterNewSkill.Id, index, false);
            if (result.result == BusinessResult.FAIL)
            {
                Logger.Log(result.errorMessage, string.Empty, string.Empty);
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_STRENGTHEN);
            }
            else
            {
                userSkillJewelService.ProcessLearnSkill(result, LearnSkillAction.LearnSkillEnum.LEVEL_UP);
                StartCoroutine(DelaysToLearnAwakeSkillInDetail(result));
            }
        }
	}

	/// <summary>
	/// Timeline: clicks are disabled and the effect is removed, then after 0.5 s slot index - 1
	/// takes the new skill, after 1 s more the banner appears fully opaque, and after 2 s more the
	/// previous scene is restored, 3.5 s in total.
	/// </summary>
	IEnumerator DelaysToLearnSkill(UserSkillJewelService.SkillJewelResult result)
	{
		CanClick = false;
		preTab.learnSkillcontrol.Enabled (0f);
		preTab.control.DestroyIns ();
		PlaySFX37 ();
		yield return new WaitForSeconds (0.5f);
		roulette.ChangeSkill (index - 1, result.NewMonster.MasterActiveSkills [index - 1]);
		yield return new WaitForSeconds (1f);
		NewSkill.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f); 
		NewSkill.SetActive (true);
        SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_CHAT_BATTLE);
        yield return new WaitForSeconds (2f);
		SceneManager.Instance.SwitchBackState ();
	}

	/// <summary>
	/// Same timeline as DelaysToLearnSkill, but it ends on the strengthen result screen with
	/// "learnSkill" and the new monster.
	/// </summary>
	IEnumerator DelaysToLearnSkillStrengthen(UserSkillJewelService.SkillJewelResult result)
	{
		CanClick = false;
		preTab.learnSkillcontrol.Enabled (0f);
		preTab.control.DestroyIns ();
		PlaySFX37 ();
		yield return new WaitForSeconds (0.5f);
		roulette.ChangeSkill (index - 1, result.NewMonster.MasterActiveSkills [index - 1]);
		yield return new WaitForSeconds (1f);
		NewSkill.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f); 
		NewSkill.SetActive (true);
        SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_CHAT_BATTLE);
        yield return new WaitForSeconds (2f);
		SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_STRENGTHEN_RESULT, "learnSkill", result.NewMonster);
	}

	/// <summary>
	/// Same timeline, ending on my page.
	/// </summary>
	IEnumerator DelaysToLearnSkillMyPage(UserSkillJewelService.SkillJewelResult result)
	{
		CanClick = false;
		preTab.learnSkillcontrol.Enabled (0f);
		preTab.control.DestroyIns ();
		PlaySFX37 ();
		yield return new WaitForSeconds (0.5f);
		roulette.ChangeSkill (index - 1, result.NewMonster.MasterActiveSkills [index - 1]);
		yield return new WaitForSeconds (1f);
		NewSkill.GetComponent<Image> ().color = new Color (1f, 1f, 1f, 1f); 
		NewSkill.SetActive (true);
        SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_CHAT_BATTLE);
        yield return new WaitForSeconds (2f);
		SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_MYPAGE);
	}

	/// <summary>
	/// Calls CompleteAction before the animation, then returns to the previous scene with the new
	/// monster.
	/// </summary>
	IEnumerator DelaysToLearnAwakeSkillInDetail(UserSkillJewelService.SkillJewelResult result)
	{
        CommonLogicManager.Instance.CompleteAction();
        CanClick = false;
        preTab.learnSkillcontrol.Enabled(0f);
        preTab.control.DestroyIns();
        PlaySFX37();
        yield return new WaitForSeconds(0.5f);
        roulette.ChangeSkill(index - 1, result.NewMonster.MasterActiveSkills[index - 1]);
        yield return new WaitForSeconds(1f);
        NewSkill.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f); 
        NewSkill.SetActive(true);
        SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_CHAT_BATTLE);
        yield return new WaitForSeconds(2f);
		SceneManager.Instance.SwitchBackState (result.NewMonster);
	}

    /// <summary>
    /// In the special flow, cancelling leaves the screen; during a mission, it shows again the
    /// arrow that OnConfirmRemoveSkill hid.
    /// </summary>
    public void CancelLearnNewSkill(params object[] args)
    {
        if (isLearnSpecial) {
            SceneManager.Instance.SwitchBackState();
        }
        if(IsInMission) { 
		    RedArrow2.SetActive (true);
        }
    }

	/// <summary>
	/// Handles a slot tap or an automatic selection. It accepts the slot when removal is allowed,
	/// highlights it and stores the skill to replace and its one-based index.
	/// </summary>
	public void OnSKillClick(SelectSkillEffect control)
	{
        // While the mission arrow is shown, only the slot the arrow points to, indexSelected + 1,
        // can be chosen.
        if (IsInMission && control.skillIndex != indexSelected + 1 && IsShowArrow) {
            return;
        }
		// Clicking the slot that is already selected does nothing.
		if(preTab != control)
		{
			if (( MainSkillList [control.skillIndex - 1].IsMiss && 
				CurBoxState != LearnSkillState.Rebirth &&
				CurBoxState != LearnSkillState.SkillBox) 
				||
				CurBoxState == LearnSkillState.SkillBox &&
				!UserSkillJewel.MasterSkillJewel.IsAcceptMiss && 
				MainSkillList [control.skillIndex - 1].IsMiss) 
			{
				SceneManager.Instance.ShowMessageDialog (string.Empty, GameDefine.CANNOT_REMOVE_SKILL_MISS);
				return;
			}
			else
			{
				if(preTab != null)
				{
					preTab.control.DestroyIns ();
				}
				preTab = control;
				RemoveSkill = MainSkillList [control.skillIndex - 1];

				BlackConfirmBtn = false;

				IsShowSkillDetails = true;
					
				// Attribute colour for the slot effect; attributes not listed keep the
				// default-constructed colour.
				Color32 color = new Color32 ();
				switch (RemoveSkill.AttributeType) 
				{
				case AttributeTypeEnum.FIRE:
					color = new Color32 ((byte)255, (byte)0, (byte)0, (byte)255);
					break;
				case AttributeTypeEnum.ALMIGHTY:
					color = new Color32 ((byte)60, (byte)60, (byte)60, (byte)255);
					break;
				case AttributeTypeEnum.WATER:
					color = new Color32 ((byte)0, (byte)70, (byte)215, (byte)255);
					break;
				case AttributeTypeEnum.TREE:
					color = new Color32 ((byte)10, (byte)160, (byte)0, (byte)255);
					break;
				case AttributeTypeEnum.LIGHT:
					color = new Color32 ((byte)240, (byte)230, (byte)45, (byte)255);
					break;
				case AttributeTypeEnum.DARK:
					color = new Color32 ((byte)105, (byte)12, (byte)190, (byte)255);
					break;
				default:
					break;
				}
				// Highlights the new icon before removing the previous highlight, so re-selecting
				// the same icon does not switch it off.
				SkillListIcon [control.skillIndex - 1].Forcus (true);
				if (preSkill != null && preSkill != SkillListIcon [control.skillIndex - 1]) {
					preSkill.Forcus (false);
				}
				preSkill = SkillListIcon [control.skillIndex - 1];

                index = control.skillIndex;
				preTab.control.Enabled (0f);
				preTab.SetColor(color);
				PlaySFX2 ();
                if (IsInMission) {
                    RedArrow.SetActive (false);
                    RedArrow2.SetActive (true);
                    // With mission V2, every slot arrow in the active layout is cleared once a
                    // choice is made.
                    if(VersionControl.IsApplyPushMissionV2) {
                        if (userMonster.MasterActiveSkills.Count == 4) {
                            foreach (var item in FourSkillList) {
                                item.IsShowArrow = false;
                            }
                        } else if (userMonster.MasterActiveSkills.Count == 6) {
                            foreach (var item in SixSkillList) {
                                item.IsShowArrow = false;
                            }
                        }
                    }
                }
				// In the special jewel flow, a manual pick may also show the tutorial, without a
				// confirm callback.
				if(CurBoxState == LearnSkillState.SkillBox && isLearnSpecial)
				{
					OnCheckShowCustomTutorial(false, false);
				}
			}
		}
	}
	 
	private void PlaySFX2 ()
	{
		// Both sound helpers do nothing when no sound component is assigned.
		if(SoundKeitei != null) SoundKeitei.Play (false);
	}

	private void PlaySFX37 ()
	{
		if(SoundSE37 != null) SoundSE37.Play (false);
	}

    /// <summary>
    /// Finds the non-IsMiss skill with the lowest rarity below MAIN_SKILL_INDEX; the strict
    /// comparison keeps the earliest slot on ties. The arrow is then rotated to point at that slot.
    /// </summary>
    public void SelectSkillForMission()
    {
        if (IsInMission && IsShowArrow) {
            RedArrow.SetActive (true);
            int min = MAIN_SKILL_INDEX;
            for (int i = 0; i < userMonster.MasterActiveSkills.Count; i++) {
                if (userMonster.MasterActiveSkills [i].RarityTypeInt < min && !userMonster.MasterActiveSkills [i].IsMiss) {
                    indexSelected = i;
                    min = userMonster.MasterActiveSkills [i].RarityTypeInt;
                }
            }
            // The arrow points at the middle of the slot: with six skills each slot spans 60°, so
            // slot 2 gives -30 - 120 = -150°.
            float _valueRollSkill = 360f / userMonster.MasterActiveSkills.Count;
            RedArrow.transform.localEulerAngles = new Vector3(0,0, -_valueRollSkill / 2 - _valueRollSkill * indexSelected);
        } else {
            RedArrow.SetActive (false);
        }
    }

	/// <summary>
	/// Stores the first IsMiss slot in tempSelect for BeforeShow. Only four- and six-skill layouts
	/// yield a slot, and the loop stops at the first match.
	/// </summary>
	public void OnSelectSkillRebirth()
	{
		for(int i = 0; i < userMonster.MasterActiveSkills.Count; i++)
		{
			if(userMonster.MasterActiveSkills [i].IsMiss) {
				IsMonsterHaveMiss = true;
				if (userMonster.MasterActiveSkills.Count == 4) {
					tempSelect = FourSkillList [i];
				} else if (userMonster.MasterActiveSkills.Count == 6) {
					tempSelect = SixSkillList [i];
				}
				break;
			}
		}
	}
}
