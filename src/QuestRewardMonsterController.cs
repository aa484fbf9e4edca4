/*
 * Runs the monster half of the quest reward screen. BeforeShow copies results from the main view
 * model and drops old monsters the service no longer knows. It also enables up to three panels and
 * queues a delayed sound. AfterShow starts a coroutine that waits for the three per-slot exp
 * controllers to finish, then plays stat-boost animations and may open a help dialog. OnTabScreen
 * is the tap handler that moves the screen forward one step at a time. Each tap ends animations,
 * replays boost values, or opens the new-skill dialogs, and once no step remains it leaves the
 * scene. listMonsterLearnSkill and listNewSkill are used as paired queues read from index 0.
 */
using System.Collections;
using System.Collections.Generic;
using AppData;
using Battle;
using UnityEngine;
using UnityEngine.UI;

public class QuestRewardMonsterController : ModuleContext
{
    #region data

    private MonsterService monsterService = SF.Get<MonsterService>();
    private CustomTutorialService cutomTutorialService = SF.Get<CustomTutorialService>();

    public SceneQuestRewardViewModel mainController;
    public List<UserMonster> currentMonsters = new List<UserMonster>();
    public List<MasterSkill> listNewSkill = new List<MasterSkill>();
    public List<UserMonster> listMonsterLearnSkill = new List<UserMonster>();
    [SerializeField]
    bool _showMonsterPanel;
    /// <summary>
    /// True while the level-up sequence started by BeforeShow is still playing. The first
    /// qualifying tap clears it, and it also switches the effort triggers between animated and
    /// instant.
    /// </summary>
    bool IsAnimating = false;
    /// <summary>
    /// Stays true from the reset pass of BeforeShow until DelayShowAnimEffort finishes, so a tap
    /// during that time counts as skipping animation.
    /// </summary>
    bool EffortAnim = false;
    public bool IsResetAnim = false;
    private List<UserMonster> monsterForgetSkill = new List<UserMonster>();
    /// <summary>
    /// Controls whether the next new-skill dialog animates. It is cleared after the dialog opens
    /// and set again once a skill is forgotten.
    /// </summary>
    public bool AnimSkill = true;
    /// <summary>
    /// Three panel objects, indexed to match firstMonster, secondMonster and thirdMonster. Several
    /// methods skip slots 1 and 2 when their panel is inactive.
    /// </summary>
    public List<GameObject> MonsterInfo;
    public MonsterExpController firstMonster;
    public MonsterExpController secondMonster;
    public MonsterExpController thirdMonster;
    bool isOffSound = false;
    public AttachSound SoundSE60;

    public bool ShowMonsterPanel
    {
        get { return _showMonsterPanel; }
        set { _showMonsterPanel = value; NotifyProperty("ShowMonsterPanel", value); }
    }

    #endregion data

    #region implements

    /// <summary>
    /// HideInfo and CheckEffortValue run on every show. The rebuild below runs only when the main
    /// view model asks for a reset.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        mainController.HideInfo = true;
        CheckEffortValue();

        IsResetAnim = mainController.IsResetSceneMonster;

        monsterForgetSkill.Clear();
        if(mainController.IsResetSceneMonster)
        {
            AnimSkill = true;
            // Walks backwards so RemoveAt does not shift the indices still to be visited.
            for(var i = mainController.listOldMonster.Count - 1; i >= 0; i--)
            {
                UserMonster monster = monsterService.FindById(mainController.listOldMonster[i].Id);
                if(monster == null)
                {
                    mainController.listOldMonster.RemoveAt(i);
                }
            }
            mainController.IsResetSceneMonster = false;
            ShowMonsterPanel = false;
            IsAnimating = true;
            EffortAnim = true;
            currentMonsters.Clear();
            // One panel per remaining old monster, capped at three; for example two old monsters
            // enable slots 0 and 1 and disable slot 2.
            for (var i = 0; i < 3; i++)
            {
                if (i < mainController.listOldMonster.Count) {
                    MonsterInfo[i].SetActive(true);
                }
                else {
                    MonsterInfo[i].SetActive(false);
                }
            }
            // Only currentMonsters is cleared first, so the two skill lists are appended to
            // whatever they already hold.
            currentMonsters.AddRange(mainController.currentMonsters);
            listNewSkill.AddRange(mainController.listNewSkill);
            listMonsterLearnSkill.AddRange(mainController.listMonsterLearnSkill);

            ShowMonsterPanel = true;

            // With positive wave exp, the sound is started only if at least one old monster is
            // below max level. With zero or less exp it always starts.
            if (mainController.result.TotalWaveExp > 0) {
                foreach (UserMonster monster in mainController.listOldMonster) {
                    if (!monster.IsMaxLevel) {
                        StartCoroutine(PlaySFX60());
                        break;
                    }
                }

            } else {
                StartCoroutine(PlaySFX60());
            }
        }
        // When no level-up sequence is running, the screen advances right away as if it had been
        // tapped.
        if (!IsAnimating) {
            OnTabScreen();
        }
        

    }

    public override void AfterShow()
    {
        base.AfterShow();

        StartCoroutine(DelayShowAnimEffort());
    }

    /// <summary>
    /// Polls every half second until all three slots report that they have finished animating and
    /// leveled up. Only then does it start the stat-boost effects.
    /// </summary>
    IEnumerator DelayShowAnimEffort()
    {
        yield return new WaitForSeconds(0.5f);
        while (firstMonster.isAnimating || !firstMonster.IsLevelUp ||
            secondMonster.isAnimating || !secondMonster.IsLevelUp ||
            thirdMonster.isAnimating || !thirdMonster.IsLevelUp) {
            yield return new WaitForSeconds(0.5f);
        }
        // Slot 0 always plays its effect, while slots 1 and 2 show values only when their panel is
        // active. During animation each trigger is followed by a 0.3 s pause so the slots play one
        // after another. A slot with nothing to show is marked done so that OnTabScreen does not
        // wait on it.
        if (firstMonster.CanShowEffortAnim) {
            firstMonster.ShowEffectValue();
            if (IsAnimating) {
                firstMonster.AnimationEffort.SetTrigger("Active");
                yield return new WaitForSeconds(0.3f);
            }
            else {
                firstMonster.AnimationEffort.SetTrigger("Show");
            }

        }
        else {
            firstMonster._isShowEffortDone = true;
        }

        if (secondMonster.CanShowEffortAnim) {
            if (MonsterInfo[1].activeSelf) {
                secondMonster.ShowEffectValue();
                secondMonster.SetValueEffort();
            }
            if (IsAnimating) {
                secondMonster.AnimationEffort.SetTrigger("Active");
                yield return new WaitForSeconds(0.3f);
            }
            else {
                secondMonster.AnimationEffort.SetTrigger("Show");
            }
        }
        else {
            secondMonster._isShowEffortDone = true;
        }

        if (thirdMonster.CanShowEffortAnim) {
            if (MonsterInfo[2].activeSelf) {
                thirdMonster.ShowEffectValue();
                thirdMonster.SetValueEffort();
            }
            if (IsAnimating) {
                thirdMonster.AnimationEffort.SetTrigger("Active");
                yield return new WaitForSeconds(0.3f);
            }
            else {
                thirdMonster.AnimationEffort.SetTrigger("Show");
            }
        }
        else {
            thirdMonster._isShowEffortDone = true;
        }

        // The dialog callback stores the preference flag, which makes ShowEffortDialog return
        // false from then on, so the help is shown once.
        if (ShowEffortDialog()) {
            yield return new WaitForSeconds(0.5f);

            MasterAppSettingService appConfig = SF.Get<MasterAppSettingService>();
            // チーム編成報酬パーツを貰った時の説明ダイアログを表示
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_MONSTER_EFFORT_HELP, DialogContext.CreateCallBacks(new BaseContext.Callback[] {
                delegate(object[] objs)
              {

                  UserPreferenceService pref = SF.Get<UserPreferenceService>();
                  pref.SetBool(GameDefine.PRE_QUEST_REWARD_MONSTER_EFFORT, true);
              }
            }),
            appConfig.GetConfig<CommonResource>().EffortRewardImageId,
            false);
        }
        EffortAnim = false;
    }

    /// <summary>
    /// Slot 0 must always have its sound off. Slots 1 and 2 count as off when their panel is
    /// inactive, and the shared sound stops only when all three agree.
    /// </summary>
    public void CheckOffSound() {
        if (firstMonster.isOffSound) {
            if (secondMonster.isOffSound || !MonsterInfo[1].activeSelf) {
                if (thirdMonster.isOffSound || !MonsterInfo[2].activeSelf) {
                    StopSFX60();
                }
            }
        }
    }

    /// <summary>
    /// Saves the learn-skill list through the monster service, stops the sound and destroys the
    /// control and newSkill instances of all three slots.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        monsterService.UpdateListMonster(listMonsterLearnSkill);
        StopSFX60();
        firstMonster.control.DestroyIns();
        firstMonster.newSkill.DestroyIns();
        secondMonster.control.DestroyIns();
        secondMonster.newSkill.DestroyIns();
        thirdMonster.control.DestroyIns();
        thirdMonster.newSkill.DestroyIns();
    }

    /// <summary>
    /// True only when the version check passes, at least one slot has a boost to show and the help
    /// has not yet been acknowledged.
    /// </summary>
    bool ShowEffortDialog()
    {
        UserPreferenceService pref = SF.Get<UserPreferenceService>();
        bool isSetFlag = pref.GetBool(GameDefine.PRE_QUEST_REWARD_MONSTER_EFFORT, false);
        // 値が0より大きく、フラグが未設定であること。また2.2.3以降であること
        bool isNewVersion = VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_3);
        bool isHaveEffortPartsReward = (firstMonster.CanShowEffortAnim || secondMonster.CanShowEffortAnim || thirdMonster.CanShowEffortAnim);
        return isNewVersion && isHaveEffortPartsReward && !isSetFlag;
    }

    /// <summary>
    /// A tap during the sequence only ends the animations of the active slots and does not advance
    /// the flow.
    /// </summary>
    public void OnTabScreen() {
        if (IsAnimating && (firstMonster.isAnimating ||
            secondMonster.isAnimating ||
            thirdMonster.isAnimating || EffortAnim)) {
                IsAnimating = false;
                firstMonster.EndAnimation();
                if (MonsterInfo[1].activeSelf) {
                    secondMonster.EndAnimation();
                }
                if (MonsterInfo[2].activeSelf) {
                    thirdMonster.EndAnimation();
                }
        }
        else {
                // Otherwise the steps below run in order, and each one that acts returns so the
                // next tap reaches the later steps.
                IsAnimating = false;
                // If any active slot has not shown its boost effect yet, this tap plays the effect
                // on every active slot.
                if (HaveEffectValue) {
                    if (!firstMonster._isShowEffortDone
                    || (MonsterInfo[1].activeSelf && !secondMonster._isShowEffortDone)
                    || (MonsterInfo[2].activeSelf && !thirdMonster._isShowEffortDone)) {
                        // 強化値演出未再生の場合は再生
                        firstMonster.ShowEffectValue();
                        if (MonsterInfo[1].activeSelf) {
                            secondMonster.ShowEffectValue();
                        }
                        if (MonsterInfo[2].activeSelf) {
                            thirdMonster.ShowEffectValue();
                        }
                        return;
                    }
                }
                // While the help dialog is still unacknowledged, taps stop here.
                if (ShowEffortDialog()) {
                    return;
                }
                // The pending skill at the head of the queue is saved first. If its monster was in
                // team A, a finished tutorial flow that has the monster level-up tutorial shows it
                // before the skill dialog.
                if (listNewSkill.Count > 0) {

                    monsterService.Update(listMonsterLearnSkill[0]);
                    List<string> battleMonsterIds = new List<string>();
                    foreach (Character character in mainController.model.Characters(TeamEnum.TeamA, true, true)) {
                        battleMonsterIds.Add(character.userMonster.Id);
                    }
                    // モンスターがチャレンジメンバーだった場合はチュートリアルを表示する
                    if (battleMonsterIds.Contains(listMonsterLearnSkill[0].Id)) {
                        MasterCustomTutorial tutorial = this.cutomTutorialService.GetCustomTutorial(CustomTutorialType.MONSTER_LEVEL_UP);
                        if (tutorial != null && TutorialManager.IsFinishTutorial) 
                        { 
                            bool isErrorTimeRequestFailed = false;
                            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CUSTOM_TUTORIAL, DialogContext.CreateCallBacks(new BaseContext.Callback[]{this.OnShowDialogSkillDetail}), tutorial, isErrorTimeRequestFailed);
                        }
                        else 
                        { 
                            this.OnShowDialogSkillDetail();
                        }
                    }
                    else {
                        this.OnShowDialogSkillDetail();
                    }
                    
                }
                else {

                    // During the tutorial the tap leaves the scene only when the download step has
                    // reached TUTORIAL_STEP_3 or DownloadThread returns 0. Otherwise it does
                    // nothing.
                    if (TutorialService.IsTutorial()) {
                        if (SF.Get<UserPreferenceService>().DownloadStep >= ResourceService.DownloadStepType.TUTORIAL_STEP_3 || AppData.GameSetting.DownloadThread() == 0) {
                            SceneManager.Instance.ClearCacheAfterBattle();
                            TutorialService.SetFinishStep(TutorialFinishStep.BATTLE);
                            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                        }
                    }
                    else {
                        // Multi battles go to the multi good-job scene only when there is more
                        // than one player DTO, otherwise back to My Page.
                        if (mainController.model.BattleInfo == BattleType.MULTI) {
                            if (mainController.playerDtos.Count > 1) {
                                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GOOD_JOB_MULTI,
                                mainController.lstPlayer,
                                mainController.playerDtos,
                                mainController.result.FirstMeetDict);
                            }
                            else {
                                SceneManager.Instance.ClearCacheAfterBattle();
                                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                            }


                        }
                        else {
							// A single battle reaches the good-job scene only with no warnings and
							// no forced interrupt. Otherwise the cache is cleared and the screen
							// returns to My Page.
							if(mainController.model.Mine.nWarning == 0 && !mainController.model.Mine.IsForceInterrupt)
							{
								SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GOOD_JOB_SINGLE, mainController.HelperFriend, mainController);
							}
							else
							{
								SceneManager.Instance.ClearCacheAfterBattle();
								SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
							}
                        }
                    }

                }

        }
    }

    /// <summary>
    /// Shows the head monster and skill pair with the current AnimSkill value. The flag is then
    /// cleared, so a dialog reopened for the same pair does not animate again.
    /// </summary>
    void OnShowDialogSkillDetail(params object[] args)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_QUEST, DialogContext.CreateCallBacks(new BaseContext.Callback[] { this.OnConfirmLearnSkill, this.OnCancelLearnSkill }), listMonsterLearnSkill[0], listNewSkill[0], AnimSkill);
        AnimSkill = false;
    }

    public void OnConfirmLearnSkill(params object[] args)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_LEARN_SKILL, SceneLearnSkillViewModel.LearnSkillState.AfterQuest, listMonsterLearnSkill[0], listNewSkill[0]);
    }

    public void OnCancelLearnSkill(params object[] args)
    {
        // Asks whether to give up the new skill. Confirming runs ConfirmForgetSkill, and
        // cancelling returns to the learn dialog through CancelForgetSkill.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_DETAIL, DialogContext.CreateCallBacks(new BaseContext.Callback[] { this.ConfirmForgetSkill, this.CancelForgetSkill }), GameDefine.FORGET_NEW_SKILL_MESS, listNewSkill[0]);
    }

    public void CancelForgetSkill(params object[] args)
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_QUEST, DialogContext.CreateCallBacks(new BaseContext.Callback[] { this.OnConfirmLearnSkill, this.OnCancelLearnSkill }), listMonsterLearnSkill[0], listNewSkill[0], false);
    }

    /// <summary>
    /// Drops the first unlocked skill of the head monster, saves it and removes the head of both
    /// queues. It then re-enters OnTabScreen for the next pair. For example, with two pending
    /// skills the second dialog opens next. After that one is forgotten, both queues are empty and
    /// the scene transition runs.
    /// </summary>
    public void ConfirmForgetSkill(params object[] args)
    {
        if (!listMonsterLearnSkill.Contains(listMonsterLearnSkill[0]))
        {
            listMonsterLearnSkill.Add(listMonsterLearnSkill[0]);
        }
        listMonsterLearnSkill[0].UnlockSkillList.RemoveAt(0);
        monsterService.Update(listMonsterLearnSkill[0]);
        listMonsterLearnSkill.RemoveAt(0);
        listNewSkill.RemoveAt(0);
        AnimSkill = true;
        OnTabScreen();
    }

    /// <summary>
    /// Waits one second so the sound starts after the panels appear, and plays it only if its
    /// object is still active.
    /// </summary>
    IEnumerator PlaySFX60() {
        yield return new WaitForSeconds(1.0f);
        if (SoundSE60.gameObject.activeSelf) {
            SoundSE60.Play();
        }
    }

    /// <summary>
    /// isOffSound is never cleared in this class, so only the first call stops the sound and
    /// disables this object's AudioSource.
    /// </summary>
    public void StopSFX60() {
        if (!isOffSound) {
            isOffSound = true;
            SoundSE60.Stop();
            GetComponent<AudioSource>().enabled = false;
        }

    }
    #endregion implements

    #region [強化値演出用パラメータ]
    public int HpEffort = 0;
    public int AtkEffort = 0;
    public int DefEffort = 0;
    public int SpeedEffort = 0;
    public bool HaveEffectValue = false;
    public bool ShowAnimEffortDone = false;
    public bool IsShowEffortValue = false;

    /// <summary>
    /// Copies each non-zero boost stat from the stage into the matching field and sets
    /// HaveEffectValue. For example, Hp 0 and Atk 5 set AtkEffort to 5 and leave HpEffort as it
    /// was. A null value object changes nothing, and nothing here resets HaveEffectValue to false.
    /// </summary>
    private void CheckEffortValue()
    {
        MasterStage.MonsterValue effectValue = mainController.model.stage.EffortValueObj;
        if (effectValue != null)
        {
            if (effectValue.Hp != 0)
            {
                HpEffort = effectValue.Hp;
                HaveEffectValue = true; 
            }
            if (effectValue.Atk != 0)
            {
                AtkEffort = effectValue.Atk;
                HaveEffectValue = true; 
            }
            if (effectValue.Def != 0)
            {
                DefEffort = effectValue.Def;
                HaveEffectValue = true; 
            }
            if (effectValue.Spd != 0)
            {
                SpeedEffort = effectValue.Spd; 
                HaveEffectValue = true;
            }
        }
    }

    #endregion [強化値演出用パラメータ]
}
