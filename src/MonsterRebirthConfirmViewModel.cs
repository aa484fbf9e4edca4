/*
 * Drives the box that confirms a monster rebirth or shows the result of a rebirth or a learned
 * skill. PassParams picks one of three BoxStatus modes from its arguments, fills the bound
 * properties, builds a Character from the monster's active skills for the roulette and loads the
 * thumbnail, which is what flips IsReadyShow. BeforeShow parks the roulette off-screen and
 * AfterShow brings it back, playing either the slot-select effect (Confirm) or the
 * skill-replacement sequence (Result, LearnSkill). OnRebirthConfirm then either runs the rebirth
 * and moves to the animation scene, or leaves the result box for the next scene.
 */
using UnityEngine;
using Foundation.Databinding.Model;
using System.Collections.Generic;
using System.Collections;
using AppData;
using UnityEngine.UI;
using Battle;
using BriteLix;

public class MonsterRebirthConfirmViewModel : SceneContext
{
    /// <summary>
    /// Chosen in PassParams by matching an argument's text against these names, then read by
    /// AfterShow and OnRebirthConfirm to pick their branch.
    /// </summary>
    public enum BoxStatus
    {
        Confirm,
        Result,
        LearnSkill
    }

    public AttachSound SoundSE37;

    public GameObject FourSkill;
    public GameObject SixSkill;
    public GameObject SkillRoulette;
    public GameObject NewSkill;

    public List<AttachPrefab> FourSkillHolder;
    public List<AttachPrefab> SixSkillHolder;

    public List<AttachPrefab> FourSelect;
    public List<AttachPrefab> SixSelect;

    /// <summary>
    /// Backing field for Header. Like the other bound properties, its setter raises NotifyProperty
    /// with the property's own name so bindings update.
    /// </summary>
    [SerializeField] string _header = string.Empty;

    public MonsterDetailRoulette roulette;
    Character character;

    public Image MonsterThumnail;

    #region ViewModel
    [SerializeField] AppData.UserMonster _userMonster;

    public AppData.UserMonster userMonster
    {
        get { return _userMonster; }
        set
        {
            _userMonster = value;
            NotifyProperty("userMonster", value);
        }
    }

    [SerializeField] AppData.UserMonster _nextMonster;

    public AppData.UserMonster NextMonster
    {
        get { return _nextMonster; }
        set
        {
            _nextMonster = value;
            NotifyProperty("NextMonster", value);
        }
    }

    public string Header
    {
        get { return _header; }
        set
        {
            _header = value;
            NotifyProperty("Header", value);
        }
    }

    [SerializeField] bool _isShowBack;

    public bool IsShowBack
    {
        get { return _isShowBack; }
        set
        {
            _isShowBack = value;
            NotifyProperty("IsShowBack", value);
        }
    }

    [SerializeField] string _btnConfirm = string.Empty;

    public string BtnConfirm
    {
        get { return _btnConfirm; }
        set
        {
            _btnConfirm = value;
            NotifyProperty("BtnConfirm", value);
        }
    }

    [SerializeField] bool _isShowDetails;

    public bool IsShowDetails
    {
        get { return _isShowDetails; }
        set
        {
            _isShowDetails = value;
            NotifyProperty("IsShowDetails", value);
        }
    }
    #endregion ViewModel

    RebirthService rebirthService = SF.Get<RebirthService>();

    /// <summary>
    /// One-based skill slot: every array access uses SkillIndex - 1. It equals
    /// GameDefine.OUT_OF_RANGE_SKILL_SLOT when no slot is involved, and then every slot effect is
    /// skipped.
    /// </summary>
    int SkillIndex;

    BoxStatus CurBoxStatus;

    /// <summary>
    /// Number of the next monster's active skills. Only 4 and 6 choose a layout (FourSkill/SixSkill
    /// and their holder and select lists); any other count shows neither.
    /// </summary>
    int skillCount = 0;

    public AttachPrefab curAnim = null;

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.MONSTER;
        }
    }

    /// <summary>
    /// Guards the Result/LearnSkill sequence in AfterShow so it runs once per PassParams, which
    /// resets it.
    /// </summary>
    bool isShowEffect = false;
    /// <summary>
    /// Stays false until the thumbnail sprite callback in PassParams fires, so the scene waits on
    /// the image load.
    /// </summary>
    bool isReadyShow = false;

    public override bool IsReadyShow
    {
        get
        {
            return isReadyShow;
        }
    }

    /// <summary>
    /// Cleared only by the LearnSkill branch of PassParams.
    /// </summary>
    bool isRebirth = true;

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        UIIndicator.Show();

        // Starts the new-skill badge off to the side; it is made visible at the end of
        // delayChangeSkill.
        NewSkill.transform.localPosition = new Vector3(500, 0, 0);

        isReadyShow = false;
        Header = GameDefine.REBIRTH_CONFIRM_BOX_NAME;
        isRebirth = true;
        IsShowDetails = false;
        FourSkill.SetActive(false);
        SixSkill.SetActive(false);
        skillCount = 0;
        curAnim = null;
        isShowEffect = false;
        // Argument layouts: Confirm is [Confirm, monster, slot]. Result has its marker at index 1,
        // so it reads [_, Result, monster, next monster, slot]. LearnSkill is [LearnSkill,
        // monster, next monster, slot]. In both result modes, IsShowDetails is set only when
        // exactly five arguments arrive.
        if (args != null && args.Length > 0)
        {
            if (args[0].ToString() == BoxStatus.Confirm.ToString())
            {
                Header = GameDefine.REBIRTH_CONFIRM_BOX_NAME;
                BtnConfirm = GameDefine.REBIRTH_CONFIRM_BTN;
                CurBoxStatus = BoxStatus.Confirm;
                IsShowBack = true;
                userMonster = args[1] as AppData.UserMonster;
                SkillIndex = int.Parse(args[2].ToString());
                // The confirm box asks the service for the rebirth outcome up front, only to show
                // the resulting monster as NextMonster; nothing is processed here.
                RebirthService.RebirthResult rebirthDataConfirm = rebirthService.GetRebirthConfirm(this.userMonster.Id, this.userMonster.MasterRebirthSkill.Id, SkillIndex);
                NextMonster = rebirthDataConfirm.NewMonster;
            }
            else if (args[1].ToString() == BoxStatus.Result.ToString())
            {
                CurBoxStatus = BoxStatus.Result;
                IsShowBack = false;
                Header = GameDefine.REBIRTH_RESULT_BOX_NAME;
                BtnConfirm = "O K";
                userMonster = (args[2] as AppData.UserMonster);
                NextMonster = (args[3] as AppData.UserMonster);
                SkillIndex = int.Parse(args[4].ToString());
                if (args.Length == 5)
                {
                    IsShowDetails = true;
                }

            }
            else if (args[0].ToString() == BoxStatus.LearnSkill.ToString())
            {
                CurBoxStatus = BoxStatus.LearnSkill;
                IsShowBack = false;
                Header = GameDefine.SKILL_RESULT_BOX_NAME;
                BtnConfirm = "O K";
                isRebirth = false;
                userMonster = (args[1] as AppData.UserMonster);
                NextMonster = (args[2] as AppData.UserMonster);
                SkillIndex = int.Parse(args[3].ToString());
                if (args.Length == 5)
                {
                    IsShowDetails = true;
                }
            }
        }
        character = new Character();
        character.activeSkills = new List<Skill>();
        for (int i = 0; i < this.userMonster.MasterActiveSkills.Count; i++)
        {
            Skill skill = new Skill();
            skill.masterSkill = this.userMonster.MasterActiveSkills[i];
            skill.attribute = this.userMonster.MasterActiveSkills[i].AttributeType;
            // Splits 24 roulette points evenly among the skills: 4 skills give 6 points each, 6
            // skills give 4.
            skill.numPoint = 24 / this.userMonster.MasterActiveSkills.Count;
            character.activeSkills.Add(skill);
        }

        roulette.charater = character;
        roulette.SetupSkills();
        GameUtil.SetLayer(roulette.gameObject, LayerMask.NameToLayer("UI"));

        // The sprite loads asynchronously. Its callback marks the view ready and hides the
        // indicator shown at the top of PassParams.
        CharacterImageManager.Instance.LoadResourceToSprite(this.userMonster.MasterMonster.TeamMenuIcon, MonsterImageEnum.TEAM_MENU, delegate (Sprite spr)
        {
            MonsterThumnail.sprite = spr;
            isReadyShow = true;
            UIIndicator.Hide();
        });

        skillCount = NextMonster.MasterActiveSkills.Count;

        if (SkillIndex != GameDefine.OUT_OF_RANGE_SKILL_SLOT)
        {
            if (skillCount == 4)
            {
                FourSkill.SetActive(true);
            }
            else if (skillCount == 6)
            {
                SixSkill.SetActive(true);
            }
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        // Moved far off-screen until AfterShow resets it to the origin, so the roulette stays
        // hidden while the scene is showing.
        SkillRoulette.transform.localPosition = Vector2.one * 5000;

        // Drops these scenes from the history, so going back from here does not return to them.
        SceneManager.Instance.RemoveContextFromHistory(ContextEnum.SCENE_MONSTER_HOLDER_LEARN_SKILL);
        SceneManager.Instance.RemoveContextFromHistory(ContextEnum.SCENE_STRENGTHEN);
        SceneManager.Instance.RemoveContextFromHistory(ContextEnum.SCENE_STRENGTHEN_INFO);

        isShowTopHeader(true, IsShowBack, Header);

    }

    public override void AfterShow()
    {
        base.AfterShow();
        // Result and LearnSkill swap the chosen slot in the roulette's character for the new
        // monster's skill, using the same 24-point split as PassParams. They then fire the slot
        // holder's effect and the sound, and hand the visible roulette refresh to
        // delayChangeSkill.
        if (CurBoxStatus == BoxStatus.Result || CurBoxStatus == BoxStatus.LearnSkill)
        {
            if (SkillIndex != GameDefine.OUT_OF_RANGE_SKILL_SLOT && !isShowEffect)
            {
                Skill skill = new Skill();
                skill.masterSkill = NextMonster.MasterActiveSkills[SkillIndex - 1];
                skill.attribute = NextMonster.MasterActiveSkills[SkillIndex - 1].AttributeType;
                skill.numPoint = 24 / NextMonster.MasterActiveSkills.Count;
                character.activeSkills[SkillIndex - 1] = skill;
                if (skillCount == 4)
                {
                    FourSkillHolder[SkillIndex - 1].Enabled(0);
                }
                else if (skillCount == 6)
                {
                    SixSkillHolder[SkillIndex - 1].Enabled(0);
                }
                isShowEffect = true;

                PlaySFX37();

                StartCoroutine(delayChangeSkill(0.5f));
            }

        }
        // Confirm highlights the slot about to be replaced, tinting its select effect by the
        // current skill's attribute. Attributes not listed leave the colour at its default.
        if (CurBoxStatus == BoxStatus.Confirm && SkillIndex != GameDefine.OUT_OF_RANGE_SKILL_SLOT)
        {
            Color32 color = new Color32();
            switch (userMonster.MasterActiveSkills[SkillIndex - 1].AttributeType)
            {
                case AttributeTypeEnum.FIRE:
                    color = new Color32(255, 0, 0, 255);
                    break;
                case AttributeTypeEnum.ALMIGHTY:
                    color = new Color32(60, 60, 60, 255);
                    break;
                case AttributeTypeEnum.WATER:
                    color = new Color32(0, 70, 215, 255);
                    break;
                case AttributeTypeEnum.TREE:
                    color = new Color32(10, 160, 0, 255);
                    break;
                case AttributeTypeEnum.LIGHT:
                    color = new Color32(240, 230, 45, 255);
                    break;
                case AttributeTypeEnum.DARK:
                    color = new Color32(105, 12, 190, 255);
                    break;
            }
            if (skillCount == 4)
            {
                curAnim = FourSelect[SkillIndex - 1];
            }
            else if (skillCount == 6)
            {
                curAnim = SixSelect[SkillIndex - 1];
            }
            if (curAnim != null)
            {
                ParticleSystem[] particles = curAnim.gameObject.GetComponentsInChildren<ParticleSystem>(true);
                // Only the last two particle systems in the effect are recoloured: i counts down
                // from Length - 1 to Length - 2. With two or fewer systems none are tinted, but
                // the effect is still enabled.
                if (particles.Length > 2)
                {
                    for (int i = particles.Length - 1; i >= particles.Length - 2; i--)
                    {
                        particles[i].startColor = color;
                    }
                }
                curAnim.Enabled(0);
            }
        }

        SkillRoulette.transform.localPosition = Vector2.zero;
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Confirm mode sets curAnim in AfterShow; PassParams clears it, so result modes destroy
        // nothing here.
        if (curAnim != null)
        {
            curAnim.DestroyIns();
        }
        NewSkill.SetActive(false);
    }
    /// <summary>
    /// Timed reveal after the effect starts: wait the given delay, redraw the changed roulette
    /// slot, wait one more second, then show the badge at full opacity after sending
    /// HIDE_CHAT_BATTLE.
    /// </summary>
    IEnumerator delayChangeSkill(float times)
    {
        yield return new WaitForSeconds(times);
        roulette.RefreshSkill(SkillIndex - 1);
        yield return new WaitForSeconds(1f);

        NewSkill.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1);

        SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_CHAT_BATTLE);
        NewSkill.SetActive(true);
    }

    public void OnRebirthConfirm()
    {
        // The two GetRebirthConfirm calls differ only in the slot passed. isRatation remembers
        // whether a real slot was used, so the animation scene gets either SkillIndex or the
        // out-of-range value.
        if (CurBoxStatus == BoxStatus.Confirm)
        {
            RebirthService.RebirthResult rebirthData = new RebirthService.RebirthResult();
            bool isRatation = false;

            if (SkillIndex != GameDefine.OUT_OF_RANGE_SKILL_SLOT)
            {
                isRatation = true;
                rebirthData = rebirthService.GetRebirthConfirm(this.userMonster.Id, this.userMonster.MasterRebirthSkill.Id, SkillIndex);
            }
            else
            {
                rebirthData = rebirthService.GetRebirthConfirm(this.userMonster.Id, this.userMonster.MasterRebirthSkill.Id, GameDefine.OUT_OF_RANGE_SKILL_SLOT);
            }
            RebirthService.RebirthResult result = rebirthService.ProcessRebirth(rebirthData);
            if (result.result == BusinessResult.SUCCESS)
            {
                if (isRatation)
                {
                    // This array is the argument list for the next scene: marker text, the Result
                    // status name, the old and new monsters, the slot, and the rebirth material
                    // data.
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_REBIRTH, new object[] { "rebirth", BoxStatus.Result.ToString(), this.userMonster, result.NewMonster, SkillIndex, this.userMonster.DataMaterialRebirths });
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_REBIRTH, new object[] { "rebirth", BoxStatus.Result.ToString(), this.userMonster, result.NewMonster, GameDefine.OUT_OF_RANGE_SKILL_SLOT, this.userMonster.DataMaterialRebirths });
                }

				// Updates the team view on the my-page scene with the new monster, if that scene
				// is still held.
				MypageViewModel mypageViewModel = (MypageViewModel)SceneManager.Instance.GetRef (ContextEnum.SCENE_MYPAGE);
				if (mypageViewModel != null) {
					mypageViewModel.TeamViewController.RefreshDataMonster (result.NewMonster);
				}
            }
            else
            {
                Logger.Log(result.errorMessage);
            }
        }
        else if (CurBoxStatus == BoxStatus.Result)
        {
			// Leaving the result box keeps it out of the history. Without details the flow returns
			// to the rebirth scene with a refreshed box list; with details it opens the new
			// monster's detail scene after refreshing just that monster.
			IsAddHistory = false;
			if (isRebirth) {
				if (!IsShowDetails) {
					MonsterBoxViewModel monsterBoxViewModel = (MonsterBoxViewModel)SceneManager.Instance.GetRef (ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
					if (monsterBoxViewModel != null) {
						monsterBoxViewModel.RefreshListMonster ();
						monsterBoxViewModel.ClearSelectedMonster ();
					}
					SceneManager.Instance.ClearHistoryToState (ContextEnum.SCENE_REBIRTH);
					SceneManager.Instance.SwitchState (ContextEnum.SCENE_REBIRTH, true);
				} else {
					MonsterBoxViewModel monsterBoxViewModel = (MonsterBoxViewModel)SceneManager.Instance.GetRef (ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
					if (monsterBoxViewModel != null) {
						monsterBoxViewModel.RefreshMonster (this.NextMonster);
						monsterBoxViewModel.ClearSelectedMonster ();
					}
					SceneManager.Instance.ClearHistoryToState (ContextEnum.SCENE_MONSTER_DETAIL);
					SceneManager.Instance.SwitchState (ContextEnum.SCENE_MONSTER_DETAIL, this.NextMonster);
				}
			}
        }
        else if (CurBoxStatus == BoxStatus.LearnSkill)
        {
			// A learned skill returns to the skill jewel box holder, or, when details were
			// requested, to the new monster's detail scene, as in the Result branch.
			IsAddHistory = false;
			if (!IsShowDetails) {
				SceneManager.Instance.ClearHistoryToState (ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER);
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_SKILL_JEWEL_BOX_HOLDER, true);
			} else {
				MonsterBoxViewModel monsterBoxViewModel = (MonsterBoxViewModel)SceneManager.Instance.GetRef (ContextEnum.SCENE_MONSTER_BOX, null, RefContextPositon.FORWARD);
				if (monsterBoxViewModel != null) {
					monsterBoxViewModel.RefreshMonster (this.NextMonster);
					monsterBoxViewModel.ClearSelectedMonster ();
				}
				SceneManager.Instance.ClearHistoryToState (ContextEnum.SCENE_MONSTER_DETAIL);
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_MONSTER_DETAIL, this.NextMonster);
			}
        }
    }

    public void OnClickBack()
    {
        SceneManager.Instance.SwitchBackState();
    }

	void PlaySFX37()
	{
		if(SoundSE37 != null)
		{
			SoundSE37.Play(false);
		}
	}
}
