/*
 * Drives the dialog shown after a monster awakens. UpdateUI takes the current awake action from
 * CommonLogicManager and builds two compared variants, evo and fusion. It then sets one flag per
 * result step: stat change, passive skill, special skill, unlocked item and learned skill.
 * AfterShow runs these steps in that order, skipping any step whose flag is false. Each shown step
 * plays through ShowNextChange and waits for OnClickContinue. After the last step the action is
 * completed; if another awake result is pending the sequence restarts for it, otherwise the dialog
 * closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Foundation.Databinding;
using TMPro;

public class DialogAwakeResultViewModel : DialogContext
{
    #region PassParams

    /// <summary>
    /// Set from args[0] in PassParams; both compared variants are derived from it, and it is the
    /// monster handed to the learn and forget skill dialogs.
    /// </summary>
    public AppData.UserMonster UserMonsterAwake;

    #endregion

    #region Property

    private AppData.UserMonster _userMonsterEvo;
    /// <summary>
    /// After UpdateUI's ordering this slot holds the variant with the lower or equal master id;
    /// each assignment is pushed to bound views.
    /// </summary>
    public AppData.UserMonster UserMonsterEvo
    {
        get { return _userMonsterEvo; }
        set
        {
            _userMonsterEvo = value;
            NotifyProperty("UserMonsterEvo", _userMonsterEvo);
        }
    }

    private AppData.UserMonster _userMonsterFus;
    public AppData.UserMonster UserMonsterFus
    {
        get { return _userMonsterFus; }
        set
        {
            _userMonsterFus = value;
            NotifyProperty("UserMonsterFus", _userMonsterFus);
        }
    }


    private string _iconEvo;
    public string IconEvo
    {
        set
        {
            _iconEvo = value;
            NotifyProperty("IconEvo", _iconEvo);
        }
        get
        {
            return _iconEvo;
        }
    }

    private string _iconFus;
    public string IconFus
    {
        set
        {
            _iconFus = value;
            NotifyProperty("IconFus", _iconFus);
        }
        get
        {
            return _iconFus;
        }
    }

    private string _awakeLevel;

    /// <summary>
    /// Display text built from GameDefine.AWAKE_LEVEL and the numeric level, assigned by UpdateUI
    /// right after AwakeLevelMonster.
    /// </summary>
    public string AwakeLevel
    {
        get { return _awakeLevel; }
        set
        {
            _awakeLevel = value;
            NotifyProperty("AwakeLevel", _awakeLevel);
        }
    }


    private int _awakeLevelMonster;
    /// <summary>
    /// Besides notifying bindings, the setter gives every image in listAwake the sprite for the new
    /// level; with an empty list only the notification happens.
    /// </summary>
    public int AwakeLevelMonster
    {
        get { return _awakeLevelMonster; }
        set
        {
            _awakeLevelMonster = value;
            NotifyProperty("AwakeLevelMonster", _awakeLevelMonster);

            for (int i = 0; i < listAwake.Count; i++)
            {
                listAwake[i].sprite = GetAwakeSprite(_awakeLevelMonster);
            }
        }
    }

    /// <summary>
    /// Images that all show the same awake sprite, refreshed on each AwakeLevelMonster assignment.
    /// </summary>
    public List<Image> listAwake = new List<Image>();

    public Sprite awake1;
    public Sprite awake2;
    public Sprite awake3;

    public TextMeshPro title1;
    public TextMeshPro title2;

    #endregion Property

    #region Show Hide View

    /// <summary>
    /// args[0] must be a UserMonster, or the cast throws. With no arguments the UI is not rebuilt,
    /// but the MonsterDetailView block object is still activated; AfterHide deactivates it again.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        if (args != null && args.Length > 0)
        {
            UserMonsterAwake = (AppData.UserMonster)args[0];
            UpdateUI();
            blackBorad.alpha = 0;
        }
        
        var monsterDetail = FindObjectOfType<MonsterDetailView>();
        if(monsterDetail != null)
        {
            monsterDetail.BlockAwakeResult.SetActive(true);
        }
    }

    /// <summary>
    /// Maps 1 to awake1 and 2 to awake2; every other value, including 0, negatives and anything
    /// above 2, gets awake3.
    /// </summary>
    public Sprite GetAwakeSprite(int awake)
    {
        switch (awake)
        {
            case 1:
                return awake1;
            case 2:
                return awake2;
            default:

                return awake3;
        }
    }

    #region Update UI
    /// <summary>
    /// Writes the same text to both title components so they always match.
    /// </summary>
    public void SetTextTitle(string text)
    {
        title1.text = text;
        title2.text = text;
    }

    /// <summary>
    /// ResetStep runs first so step flags, curentStep and visible panels from a previous action do
    /// not carry over into this one.
    /// </summary>
    public void UpdateUI()
    {
        // Reset Old UI:
        ResetStep();

        // Update New Monster:
        CurrentAwakeResultAction = CommonLogicManager.Instance.GetCurrentAction();
        AwakeLevelMonster = CurrentAwakeResultAction.CurrentAwake;
        AwakeLevel = string.Format(GameDefine.AWAKE_LEVEL, AwakeLevelMonster);

        // When the action's IsShowAction is already true, the stat, passive, special and unlock
        // flags keep the false values from ResetStep. Steps 0 to 3 are then skipped and only the
        // learn-skill step can appear.
        if (!CurrentAwakeResultAction.IsShowAction)
        {
            CommonLogicManager.Instance.CheckShowAction();
            // With an evolution target, the monster CloneNewMonster returns for that id is
            // compared; without one, the awakened monster itself fills the slot. Fusion is handled
            // the same way below.
            if (UserMonsterAwake.MonsterTransformEvoReceive != null)
            {
                UserMonsterEvo = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterTransformEvoReceive.Id);
            }
            else
            {
                UserMonsterEvo = UserMonsterAwake;
            }
            if (UserMonsterAwake.MonsterTransformFusionReceive != null)
            {
                UserMonsterFus = SF.Get<AwakeService>().CloneNewMonster(UserMonsterAwake, UserMonsterAwake.MonsterTransformFusionReceive.Id);
            }
            else
            {
                UserMonsterFus = UserMonsterAwake;
            }
            // Update đúng chiều:
            if (int.Parse(UserMonsterFus.MasterMonster.Id) < int.Parse(UserMonsterEvo.MasterMonster.Id))
            {
                // Swap so Evo holds the lower master id and Fus the higher; e.g. Evo "120" and Fus
                // "95" become Evo "95" and Fus "120". int.Parse throws if either id is not
                // numeric.
                var temp = UserMonsterFus;
                UserMonsterFus = UserMonsterEvo;
                UserMonsterEvo = temp;
            }
            // Icons are read after the swap, so they follow the final slot order.
            IconEvo = UserMonsterEvo.ThumbnailImageId;
            IconFus = UserMonsterFus.ThumbnailImageId;


            // Update Status Data:

            bool checkEvo = false, checkFus = false;
            // For each kind of change, one check per variant at the current level decides the step
            // flag (either variant changed). The panel receives both booleans so it can highlight
            // only the variant that changed.
            checkEvo = SF.Get<AwakeService>().CheckChangeATK_HP_DEF_SPD(UserMonsterEvo.MasterMonster, AwakeLevelMonster);
            checkFus = SF.Get<AwakeService>().CheckChangeATK_HP_DEF_SPD(UserMonsterFus.MasterMonster, AwakeLevelMonster);
            isHaveParamaterUp = checkEvo || checkFus;
            if (isHaveParamaterUp)
            {
                ParamaterUpAwakeResult.UpdateData(UserMonsterEvo, UserMonsterFus, AwakeLevelMonster, checkEvo, checkFus);
            }

            // Update Passive Skill Change:
            checkEvo = SF.Get<AwakeService>().CheckChangePassiveSkill(UserMonsterEvo.MasterMonster, AwakeLevelMonster);
            checkFus = SF.Get<AwakeService>().CheckChangePassiveSkill(UserMonsterFus.MasterMonster, AwakeLevelMonster);
            isHavePassiveSkill = checkEvo || checkFus;
            if (isHavePassiveSkill)
            {
                PassiveSkillAwakeResult.UpdateData(UserMonsterEvo, UserMonsterFus, AwakeLevelMonster, checkEvo, checkFus);
            }

            // Update Special Skill Change:
            checkEvo = SF.Get<AwakeService>().CheckChangeSpecialSkill(UserMonsterEvo.MasterMonster, AwakeLevelMonster);
            checkFus = SF.Get<AwakeService>().CheckChangeSpecialSkill(UserMonsterFus.MasterMonster, AwakeLevelMonster);
            isHaveSpecialSkill = checkEvo || checkFus;
            if (isHaveSpecialSkill)
            {
                SpecialSkillAwakeResult.UpdateData(UserMonsterEvo, UserMonsterFus, AwakeLevelMonster, checkEvo, checkFus);
            }

            // Update Unlock Item:

            isHaveUnlockItem = SF.Get<AwakeService>().CheckChangeItem(UserMonsterAwake.MasterMonster, AwakeLevelMonster);

        }
        // Update Learn Skill List:
        ActiveSkill = CurrentAwakeResultAction.ListUnlockSkill;
        
        // The learn-skill step runs only when the action lists at least one skill; a null list
        // counts as none.
        isHaveLearnSkill = (ActiveSkill != null) && (ActiveSkill.Count > 0);

    }
    #endregion Update UI

    #endregion Show Hide View

    #region Progress
    /// <summary>
    /// Skills unlocked by the current action; only the first entry is offered in the learn and
    /// forget dialogs.
    /// </summary>
    public List<AppData.MasterSkill> ActiveSkill;
    /// <summary>
    /// Fetched in UpdateUI; its CurrentAwake and ListUnlockSkill drive the level display and the
    /// learn-skill step.
    /// </summary>
    public AwakeResultAction CurrentAwakeResultAction;

    /// <summary>
    /// Clearing currentObject means the next ShowNextChange has no earlier panel to hide; every
    /// step panel, the title effect and the tap prompt start hidden.
    /// </summary>
    public void ResetStep()
    {
        curentStep = 0;
        isHaveParamaterUp = false;
        isHavePassiveSkill = false;
        isHaveSpecialSkill = false;
        isHaveUnlockItem = false;
        isHaveLearnSkill = false;
        isActionCompleted = false;

        IsInProcess = false;

        currentObject = null;

        ParamaterUpAwakeResult.gameObject.SetActive(false);
        PassiveSkillAwakeResult.gameObject.SetActive(false);
        SpecialSkillAwakeResult.gameObject.SetActive(false);
        UnlockItem.SetActive(false);
        LearnSkillAwakeResult.gameObject.SetActive(false);
        TitleEffect.gameObject.SetActive(false);
        TapContinue.SetActive(false);
    }
    #endregion Progress

    #region Animation

    /// <summary>
    /// Overlay set to alpha 1 for the stat and skill steps and to 0 for the learn-skill step, on
    /// PassParams with arguments, and on hide.
    /// </summary>
    public CanvasGroup blackBorad;
    public AudioSource effect;

    #endregion Animation

    #region Learn New Skill Step
    /// <summary>
    /// Starts the step sequence at curentStep and the looping badge fade; the fade is started by
    /// name so AfterHide can stop it by name.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        ShowStepResult(curentStep);
        StartCoroutine("AlphaExpire");
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // When skills are pending, the action is completed through the forget-skill path instead,
        // and step 4 may already have completed it, so it is not completed twice here.
        if(!isHaveLearnSkill && !isActionCompleted)
        {
            CommonLogicManager.Instance.CompleteAction();
        }
        // Restores the overlay, clears the learn-skill animation and releases the
        // MonsterDetailView block set in PassParams.
        blackBorad.alpha = 0;
        LearnSkillAwakeResult.ResetData();
        var monsterDetail = FindObjectOfType<MonsterDetailView>();
        if (monsterDetail != null)
        {
            monsterDetail.BlockAwakeResult.SetActive(false);
        }
        StopCoroutine("AlphaExpire");
    }

    #endregion Learn New Skill Step


    #region Parameter Up Step
    // Step 0
    public ParamaterUpAwakeResult ParamaterUpAwakeResult;
    public PassiveSkillAwakeResult PassiveSkillAwakeResult;
    public SpecialSkillAwakeResult SpecialSkillAwakeResult;
    public GameObject UnlockItem;
    public LearnSkillAwakeResult LearnSkillAwakeResult;
    public RectTransform TitleEffect;
    public GameObject TapContinue;

    /// <summary>
    /// Panel currently on screen; ShowNextChange hides it before showing the next one.
    /// </summary>
    private GameObject currentObject;

    private bool isHaveParamaterUp;
    private bool isHavePassiveSkill;
    private bool isHaveSpecialSkill;
    private bool isHaveUnlockItem;
    private bool isHaveLearnSkill;
    /// <summary>
    /// Set when step 4 completes the action itself, so AfterHide does not complete it a second
    /// time.
    /// </summary>
    private bool isActionCompleted;

    /// <summary>
    /// Selects the case in ShowStepResult: 0 stats, 1 passive skill, 2 special skill, 3 unlocked
    /// item, 4 learn skill; anything higher closes.
    /// </summary>
    private int curentStep;
    /// <summary>
    /// A step with nothing to show calls OnClickContinue, which increments curentStep and calls
    /// back in, so skipped steps chain in one call. E.g. with only isHaveSpecialSkill set, a call
    /// with 0 runs cases 0 and 1 and stops showing case 2. This depends on IsInProcess being false,
    /// as it is after ResetStep and after each ShowNextChange finishes.
    /// </summary>
    public void ShowStepResult(int step)
    {
        TitleEffect.gameObject.SetActive(false);
        TapContinue.SetActive(false);
        // Each step first hides the title effect and tap prompt and returns the title to its usual
        // offset; only the unlocked-item case moves it to the origin.
        TitleEffect.transform.localPosition = new Vector3(0,201, 0);
        switch (step)
        {
            case 0:
                if (isHaveParamaterUp)
                {
                    SetTextTitle(GameDefine.TITLE_PARAMATER_UP);
                    StartCoroutine(ShowNextChange(currentObject, ParamaterUpAwakeResult.gameObject));
                }
                else
                {
                    OnClickContinue();
                }
                break;
            case 1:
                if (isHavePassiveSkill)
                {
                    SetTextTitle(GameDefine.TITLE_PASSIVE_SKILL_CHANGE);
                    StartCoroutine(ShowNextChange(currentObject, PassiveSkillAwakeResult.gameObject));
                }
                else
                {
                    OnClickContinue();
                }
                break;
            case 2:
                if (isHaveSpecialSkill)
                {
                    SetTextTitle(GameDefine.TITLE_SPECIAL_SKILL_CHANGE);
                    StartCoroutine(ShowNextChange(currentObject, SpecialSkillAwakeResult.gameObject));
                }
                else
                {
                    OnClickContinue();
                }
                break;
            case 3:
                if (isHaveUnlockItem)
                {
                    TitleEffect.transform.localPosition = new Vector3(0, 0, 0);
                    SetTextTitle(GameDefine.UNLOCK_ITEM_2);
                    StartCoroutine(ShowNextChange(currentObject, UnlockItem));
                }
                else
                {
                    OnClickContinue();
                }
                break;
            // With skills to learn, the learn dialog takes over and this method does not complete
            // the action; ConfirmForgetSkill does on that path. Otherwise the action is completed
            // here. If CheckHaveActionAwakeResult reports another pending result, UpdateUI resets
            // curentStep to 0 and the steps replay for it; if not, the dialog closes.
            case 4:
                if (isHaveLearnSkill)
                {
                    StartCoroutine(ShowNextChange(currentObject, null, true));
                }
                else
                {
                    CommonLogicManager.Instance.CompleteAction();
                    isActionCompleted = true;

                    if(!CommonLogicManager.Instance.CheckHaveActionAwakeResult())
                    {
                        CloseDialog();
                        break;
                    }
                    UpdateUI();
                    ShowStepResult(curentStep);
                }

                break;
            // Any step past 4 closes the dialog.
            default:
                CloseDialog();
                break;
        }
    }

    bool isInProgress;
    /// <summary>
    /// Hides the old panel, waits one frame, then shows the new one and records it as
    /// currentObject. IsInProcess stays true through the 1.25 s wait, so continue taps are ignored
    /// until the effect has played. For the learn-skill step newStep is null, the overlay is
    /// cleared and the learn dialog opens instead of the title effect and tap prompt.
    /// </summary>
    IEnumerator ShowNextChange(GameObject oldStep, GameObject newStep, bool isLearnSkill = false)
    {
        if(isLearnSkill)
        {
            blackBorad.alpha = 0;
        }
        else
        {
            blackBorad.alpha = 1;
        }
        
        IsInProcess = true;
        if (oldStep != null)
        {
            oldStep.SetActive(false);
        }
        yield return null;
        if (newStep != null)
        {
            newStep.SetActive(true);
        }
        currentObject = newStep;       
        if (isLearnSkill)
        {
            OnClickLearnSkill(true);
            yield return new WaitForSeconds(1.25f);
        }
        else
        {
            effect.Play();
            TitleEffect.gameObject.SetActive(true);
            yield return new WaitForSeconds(1.25f);
            TapContinue.SetActive(true);
        }
        IsInProcess = false;
    }

    /// <summary>
    /// Ignored while a step animation runs; otherwise moves one step forward.
    /// </summary>
    public void OnClickContinue()
    {
        if (IsInProcess)
        {
            return;
        }

        curentStep++;
        ShowStepResult(curentStep);
    }
    #endregion

    #region LearnNewSkill

    /// <summary>
    /// Uses ActiveSkill[0], so the list must be non-empty. Confirm leads to ConfirmLearnNewSkill
    /// and cancel to CancelLearnNewSkill. The animation flag is false when the dialog is reopened
    /// from the forget prompt.
    /// </summary>
    public void OnClickLearnSkill(bool isShowAnimation = true)
    {
        SceneManager.Instance
                      .ShowDialogPushWithoutHandle(ContextEnum.DIALOG_NEW_SKILL_QUEST_AWAKE,
                      DialogContext.CreateCallBacks(ConfirmLearnNewSkill, CancelLearnNewSkill), UserMonsterAwake, ActiveSkill[0], isShowAnimation, AwakeLevelMonster);
    }

    /// <summary>
    /// Switches to the learn-skill scene in its awake-from-monster-detail state, with the same
    /// monster and first skill.
    /// </summary>
    public void ConfirmLearnNewSkill(params object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_LEARN_SKILL,
            SceneLearnSkillViewModel.LearnSkillState.AwakeInMonsterDetail, UserMonsterAwake, ActiveSkill[0]);
    }

    /// <summary>
    /// Declining to learn asks whether to forget the skill. Cancelling that reopens the learn
    /// dialog through CancelForgetSkill, so the user goes back and forth until one choice is
    /// confirmed.
    /// </summary>
    public void CancelLearnNewSkill(params object[] args)
    {
        SceneManager.Instance
            .ShowDialogPushWithoutHandle(ContextEnum.DIALOG_NEW_SKILL_DETAIL,
            DialogContext.CreateCallBacks(ConfirmForgetSkill, CancelForgetSkill),
            GameDefine.FORGET_NEW_SKILL_MESS, ActiveSkill[0]);
    }

    public void CancelForgetSkill(params object[] args)
    {
        OnClickLearnSkill(false);
    }

    /// <summary>
    /// Wrapped in a coroutine so completion and the follow-up checks can wait single frames.
    /// </summary>
    public void ConfirmForgetSkill(params object[] args)
    {
        StartCoroutine(ConfirmForgetSkill());
    }

    /// <summary>
    /// Forgets through MonsterService, then completes the action a frame later. After another
    /// frame, a further pending awake result rebuilds the UI, hides the last panel and restarts
    /// from step 0; otherwise the dialog closes.
    /// </summary>
    IEnumerator ConfirmForgetSkill()
    {
        AppData.UserMonster UserMonster = SF.Get<MonsterService>().ForgetSkill(UserMonsterAwake, 1);

        yield return null;
        CommonLogicManager.Instance.CompleteAction();
        yield return null;
        if (!CommonLogicManager.Instance.CheckHaveActionAwakeResult())
        {
            CloseDialog();
            yield break;
        }

        UpdateUI();
        if (currentObject != null)
        {
            currentObject.SetActive(false);
        }
        ShowStepResult(curentStep);
    }
    #endregion
    /// <summary>
    /// Closes through DialogCallBack; AfterHide then completes the action unless skills were
    /// pending or step 4 already did.
    /// </summary>
    public void CloseDialog()
    {
        DialogCallBack(0);
    }

    private float _alPhaBadge;

    /// <summary>
    /// Bound fade value for a badge, driven by AlphaExpire's tweens through UpdateAlPhaBadge.
    /// </summary>
    public float AlPhaBadge
    {
        get { return _alPhaBadge; }
        set
        {
            this._alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
    }

    private void UpdateAlPhaBadge(float val)
    {
        AlPhaBadge = val;
    }

    /// <summary>
    /// Tweens the badge from 0 to 1 over 0.6 s and waits 1.3 s before tweening back to 0. After a
    /// further 0.5 s it starts itself again by name, so a new cycle begins every 1.8 s until
    /// AfterHide stops it by name.
    /// </summary>
    private IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0.0f, 1f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(1.3f);
        LeanTween.value(gameObject, 1f, 0.0f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("AlphaExpire");
    }

}
