/*
 * Runs the training-arena team-selection screen on top of the base arena screen and layers a
 * multi-stage tutorial over it, with trainingArenaService.CurrentStep choosing which dialogs open.
 * PassParams resets the bound flags, hooks the escape handler and records whether the auto team is
 * forced. BeforeShow then either opens an info dialog or goes straight to the point-reward check.
 * Dialog callbacks (closePopup through closePopup9, tutorialB, tutorialB_Step2, tutorialC,
 * unLockChallengeMission) chain into each other, flip flags the view reads through NotifyProperty,
 * and in several places advance CurrentStep. The reward list is built by comparing the user's
 * total training wins with the service's win-reward thresholds.
 */
#define LOGGER
using System.Collections;
using System.Collections.Generic;
using Battle;
using UnityEngine;
using UnityEngine.UI;
using UI;

/// <summary>
/// Overrides many base hooks with empty bodies so that only the training flow below drives dialogs,
/// rewards and titles.
/// </summary>
public class SceneGachiTrainingViewModel : SceneGachiViewModel {

    /// <summary>
    /// Activated by closePopup, closePopup2, closePopup4 and CheckPointRewardNew. Its active state
    /// decides whether the arrow fades in when a tutorial overlay opens, and whether
    /// OnSelectAutoJoin may proceed while a reward is pending.
    /// </summary>
    [SerializeField]
    public GameObject redArrow;
    /// <summary>
    /// Activated only by closePopup6 at the final tutorial step, and hidden again on each
    /// PassParams.
    /// </summary>
    [SerializeField]
    public GameObject redArrow2;

    /// <summary>
    /// Enabled together with effectSound 0.7 seconds after AfterShow while the step is
    /// TRAINING_TUTORIAL_A_STEP_3.
    /// </summary>
    [SerializeField]
    public AttachPrefab effect;
    [SerializeField]
    public AttachSound effectSound;
    
    /// <summary>
    /// These four groups are zeroed and faded in on a timeline by the IsShowTutorial setter.
    /// </summary>
    [SerializeField]
    public CanvasGroup CanvasGroupPopupDone;
    [SerializeField]
    public CanvasGroup CanvasGroupTextDone;
    [SerializeField]
    public CanvasGroup CanvasGroupArrowDone;
    [SerializeField]
    public CanvasGroup CanvasGroupIconDone;
    
    /// <summary>
    /// These five groups are zeroed and faded in on a timeline by the IsShowTutorialCDone setter.
    /// </summary>
    [SerializeField]
    public CanvasGroup CanvasGroupPopupDoneC;
    [SerializeField]
    public CanvasGroup CanvasGroupTextDoneC;
    [SerializeField]
    public CanvasGroup CanvasGroupTextDoneC2;
    [SerializeField]
    public CanvasGroup CanvasGroupArrowDoneC;
    [SerializeField]
    public CanvasGroup CanvasGroupIconDoneC;

    /// <summary>
    /// Played 1.3 seconds after either tutorial overlay opens, in step with the icon fade. Both
    /// call sites check it for null first.
    /// </summary>
    [SerializeField]
    public AttachSound SE287;

    /// <summary>
    /// These three are resolved once, when the instance is constructed, and reused by every method
    /// below.
    /// </summary>
    private TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();
    private AppData.UserAchievementWrapper userAchievementWrapper = SF.Get<AchievementService>().FindOne();
    /// <summary>
    /// closePopup and tutorialB check this config for null before use, but SetTextTitleTime reads
    /// it directly.
    /// </summary>
    private AppData.TrainingArenaConfig trainingArenaConfig = SF.Get<MasterAppSettingService>().GetConfig<AppData.TrainingArenaConfig>();

    private bool _isShowTutorial;
    private bool _isShowCantBack;
    private bool _isCantTouchFooter;
    private bool _isShowTutorialAttack;
    private bool _isShowTutorialDone;
    private bool _isShowBgBlack;
    private bool _isShowTutorialCDone;
    private bool _isShowAuto;
    private bool _isShowTutorialC;
    /// <summary>
    /// Bound blink value, written only through UpdateAlphaBlink while AlphaBlinkAction tweens it.
    /// </summary>
    private float _alphaBlink;
    private string _descriptionText = string.Empty;
    private string _tipsText = string.Empty;
    private bool _isShowTips;
    private bool _isShowTipsBadge;
    /// <summary>
    /// Taken from args[0] in PassParams. When true, BeforeShow scrolls to the last team
    /// (maxUserTeam) instead of the service's saved team.
    /// </summary>
    private bool _isForceChoseAutoTeam;
    /// <summary>
    /// Copied from _isForceChoseAutoTeam in PassParams and cleared in BeforeHide. As a result, the
    /// step-4 popup condition in BeforeShow can hold only on the first show after PassParams was
    /// given true.
    /// </summary>
    private bool _isGoFromMain;
    

	/// <summary>
	/// Set by CheckPointRewardNew when it opens the reward dialog, then claimed by reciveReward
	/// when that dialog calls back.
	/// </summary>
	private string CurrentPointRewardIdToClam = string.Empty;

    public SceneGachiTrainingViewModel(){}
    
    /// <summary>
    /// Setting true also raises IsShowCantBack and restarts the fade timeline. The popup starts at
    /// 0.3 s and runs 0.3 s, the text follows 0.2 s after the popup ends (about 0.8 s), the arrows
    /// start at 0.8 s, and the icon and sound at 1.3 s. Setting false only stores and notifies; it
    /// leaves IsShowCantBack and the alphas as they are.
    /// </summary>
    public bool IsShowTutorial {
        get { return _isShowTutorial; }
        set {
            _isShowTutorial = value;
            if (value) {
                IsShowCantBack = true;

                CanvasGroupPopupDone.alpha = 0;
                CanvasGroupTextDone.alpha = 0;

                // Only arrows that are already active are animated, so callers activate redArrow
                // before setting this true, as closePopup does.
                if (redArrow.activeSelf) {
                    CanvasGroupArrowDone.alpha = 0;
                    LeanTween.alphaCanvas(CanvasGroupArrowDone, 1f, 0.3f).setDelay(0.8f);
                }
                
                if (redArrow2.activeSelf) {
                    CanvasGroupArrowDoneC.alpha = 0;
                    LeanTween.alphaCanvas(CanvasGroupArrowDoneC, 1f, 0.3f).setDelay(0.8f);
                }

                if (CanvasGroupIconDone.gameObject.activeSelf) {
                    CanvasGroupIconDone.alpha = 0;
                    LeanTween.alphaCanvas(CanvasGroupIconDone, 1f, 0.3f).setDelay(1.3f);
                    
                    Run.After(1.3f, () => {
                        if (SE287 != null) {
                            SE287.Play();
                        }
                    });
                }

                // The text fade is chained on completion so that it never begins before the popup
                // is fully shown.
                LeanTween.alphaCanvas(CanvasGroupPopupDone, 1f, 0.3f).setDelay(0.3f).setOnComplete(() => {
                    LeanTween.alphaCanvas(CanvasGroupTextDone, 1f, 0.3f).setDelay(0.2f);
                });
            }
            NotifyProperty("IsShowTutorial", value);
        }
    }
    
    public bool IsShowCantBack {
        get { return _isShowCantBack; }
        set {
            _isShowCantBack = value;
            NotifyProperty("IsShowCantBack", value);
        }
    }

    public bool IsCantTouchFooter {
        get { return _isCantTouchFooter; }
        set {
            _isCantTouchFooter = value;
            NotifyProperty("IsCantTouchFooter", value);
        }
    }
    
    public bool IsShowTutorialAttack {
        get { return _isShowTutorialAttack; }
        set {
            _isShowTutorialAttack = value;
            NotifyProperty("IsShowTutorialAttack", _isShowTutorialAttack);
        }
    }
    
    /// <summary>
    /// Mirrors the value into IsShowBgBlack. closePopup2 therefore sets IsShowBgBlack back to false
    /// after turning this on, to keep the done overlay without the dark background.
    /// </summary>
    public bool IsShowTutorialDone {
        get { return _isShowTutorialDone; }
        set {
            _isShowTutorialDone = value;
            IsShowBgBlack = value;
            NotifyProperty("IsShowTutorialDone", _isShowTutorialDone);
        }
    }
    
    public bool IsShowBgBlack {
        get { return _isShowBgBlack; }
        set {
            _isShowBgBlack = value;
            NotifyProperty("IsShowBgBlack", value);
        }
    }

    /// <summary>
    /// Same pattern as IsShowTutorial with a longer timeline. The popup fades in at 0.3 s and its
    /// text right after it. The icon and SE287 come at 1.3 s. Both arrows and the second text come
    /// at 1.8 s. Setting false only notifies.
    /// </summary>
    public bool IsShowTutorialCDone {
        get { return _isShowTutorialCDone; }
        set {
            _isShowTutorialCDone = value;
            if (value) {
                IsShowCantBack = true;
                
                CanvasGroupPopupDoneC.alpha = 0;
                CanvasGroupTextDoneC.alpha = 0;
                CanvasGroupTextDoneC2.alpha = 0;
                CanvasGroupIconDoneC.alpha = 0;

                if (redArrow.activeSelf) {
                    CanvasGroupArrowDone.alpha = 0;
                    LeanTween.alphaCanvas(CanvasGroupArrowDone, 1f, 0.3f).setDelay(1.8f);
                }

                if (redArrow2.activeSelf) {
                    CanvasGroupArrowDoneC.alpha = 0;
                    LeanTween.alphaCanvas(CanvasGroupArrowDoneC, 1f, 0.3f).setDelay(1.8f);   
                }

                LeanTween.alphaCanvas(CanvasGroupPopupDoneC, 1f, 0.3f).setDelay(0.3f).setOnComplete(() => {
                    LeanTween.alphaCanvas(CanvasGroupTextDoneC, 1f, 0.3f).setDelay(0.2f);
                });

                LeanTween.alphaCanvas(CanvasGroupIconDoneC, 1f, 0.3f).setDelay(1.3f);
                
                Run.After(1.3f, () => {
                    if (SE287 != null) {
                        SE287.Play();
                    }
                });
                
                LeanTween.alphaCanvas(CanvasGroupTextDoneC2, 1f, 0.3f).setDelay(1.8f);
            }
            NotifyProperty("IsShowTutorialCDone", _isShowTutorialCDone);
        }
    }

    public bool IsShowAuto {
        get { return _isShowAuto; }
        set {
            _isShowAuto = value;
            NotifyProperty("IsShowAuto", _isShowAuto);
        }
    }

    public bool IsShowTutorialC {
        get { return _isShowTutorialC; }
        set {
            _isShowTutorialC = value;
            NotifyProperty("IsShowTutorialC", _isShowTutorialC);
        }
    }
    
    /// <summary>
    /// Read by the view for the blinking element shown during tutorial C.
    /// </summary>
    public float AlphaBlink {
        get {return _alphaBlink; }
        set {
            _alphaBlink = value;
            NotifyProperty("AlphaBlink", _alphaBlink);
        }
    }
    
    public string DescriptionText {
        get { return _descriptionText;}
        set {
            _descriptionText = value;
            NotifyProperty("DescriptionText", value);
        }
    }
    
    public string TipsText {
        get { return _tipsText;}
        set {
            _tipsText = value;
            NotifyProperty("TipsText", value);
        }
    }

    public bool IsShowTips {
        get { return _isShowTips; }
        set {
            _isShowTips = value;
            NotifyProperty("IsShowTips", _isShowTips);
        }
    }
    
    public bool IsShowTipsBadge {
        get { return _isShowTipsBadge; }
        set {
            _isShowTipsBadge = value;
            NotifyProperty("IsShowTipsBadge", _isShowTipsBadge);
        }
    }
    

    /// <summary>
    /// Shared by the escape key and the header back button. It does nothing while either tutorial
    /// overlay is up or the step is A_STEP_3 or A_STEP_3_1, so the user cannot leave mid-tutorial.
    /// Otherwise it goes back through the header controller, if one exists.
    /// </summary>
    private void BackClick() {


        TrainingArenaTutorialStageEnum curStep = trainingArenaService.CurrentStep;
        if (IsShowTutorial || IsShowTutorialCDone || curStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3
        || curStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3_1) {
            return;
        }
				
        if (SceneManager.Instance.TopHeaderController != null) {
            SceneManager.Instance.TopHeaderController.BackClickNoCheck();
        }
    }

    /// <summary>
    /// Resets every tutorial flag and hides both arrows before the screen shows, then reads the
    /// optional force-auto-team argument. A non-bool in args[0] throws InvalidCastException from
    /// the cast.
    /// </summary>
    public override void PassParams( params object[] args) {
        base.PassParams(args);
        redArrow.SetActive(false);
        redArrow2.SetActive(false);
        IsShowTutorial = false;
        IsShowTutorialDone = false;
        IsShowTutorialAttack = false;
        IsShowTutorialCDone = false;

        IsShowTips = false;
        IsShowTipsBadge = false;
        IsCantTouchFooter = false;
        IsShowCantBack = false;
        IsShowTutorialC = false;
        // Added on every PassParams call and removed once in BeforeHide, so the two calls need to
        // stay paired.
        BaseRealScene.Instance.OnEscape += BackClick;
        OnBtnBackClick = BackClick;
        
        scrControl.updateAutoTeam();

        _isForceChoseAutoTeam = false;
        if (args != null && args.Length > 0) {
            _isForceChoseAutoTeam = (bool)args[0];
        }

        _isGoFromMain = _isForceChoseAutoTeam;
    }

    /// <summary>
    /// Shows a random arena tip for the currently visible team, only at the four listed steps. When
    /// the service returns no tip, IsShowTips keeps its previous value.
    /// </summary>
    public void checkShowTips() {
        TrainingArenaTutorialStageEnum curStep = trainingArenaService.CurrentStep;

        if (curStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4 || 
            curStep == TrainingArenaTutorialStageEnum.SELECTION_MATCHING ||
            curStep == TrainingArenaTutorialStageEnum.RANDOM_MATCHING_STEP2 ||
            curStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_3
            ) {

            // CurrentTeam is 1-based, hence the minus one; team 1 maps to listUserTeam[0].
            var userTeam = ((LoopScrollViewGachiTraining)scrControl).listUserTeam[scrControl.CurrentTeam - 1];
            var masterTip = trainingArenaService.GetArenaTip(ArenaTipTypeEnum.ARENA_TOP, userTeam.UserMonsterList, null);
            if (masterTip != null) {
                IsShowTips = true;
                
                // Picks one of the master tips at random, so reopening the screen can show a
                // different text.
                var random = masterTip.MasterArenaTips.RandomElement();
                TipsText = random.Description;
                IsShowTipsBadge = masterTip.IsShowTipsBadge;
            }
        }
    }
    
    /// <summary>
    /// Undoes the footer locks that closePopup6 and closePopup may have applied, and restores the
    /// first footer button's text.
    /// </summary>
    public override void AfterHide() {
        base.AfterHide();
        LockFooter(false);
        SceneManager.Instance.BlockAllFooter(false);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[0].resetActiveText();
    }

    public override void AfterShow() {

        base.AfterShow();
        var curStep = trainingArenaService.CurrentStep;
        checkShowTips();
        // At step A_STEP_3 the effect and sound start 0.7 s after showing. The header title is
        // replaced 0.2 s later, about 0.9 s in total, using rich-text color markup.
        if (curStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3) {
            Run.After(0.7f, () => {
                effect.Enabled();
                effectSound.Play();
                Run.After(0.2f, () => {
                    SceneManager.Instance.TopHeaderController.uiTitle.text = "アリーナバトル【<color=#FFFF00FF>訓練</color>】";
                });
            });
        }
    }

    public override void BeforeHide() {
        base.BeforeHide();
        // Stops the blink loop by the same string name used to start it; a method-reference
        // overload would not match.
        StopCoroutine("AlphaBlinkAction");
        BaseRealScene.Instance.OnEscape -= BackClick;
        _isGoFromMain = false;
    }

    public override void BeforeShow() {
        var currentTutorial = trainingArenaService.CurrentStep;
        if (currentTutorial == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3) {
            // Assigned before base.BeforeShow so the base can use this title.
            title = "アリーナバトル";
        }

        base.BeforeShow();

        // With the forced flag, the pager jumps to the last team (the auto team). Otherwise it
        // returns to the team last saved in the service by OnSelectAutoJoin.
        if (_isForceChoseAutoTeam == true) {
            scrControl.MoveTo(scrControl.maxUserTeam);
        } else {
            scrControl.MoveTo(trainingArenaService.CurrentUserTeam);
        }
        SetTextTitleTime();

        // Both branches open the same info dialog that ends in closePopup. The first branch also
        // clears isShowTutorialAStep3 so the flag is consumed once.
        if (currentTutorial == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3) {
            if (trainingArenaService.isShowTutorialAStep3) {
                IsShowTutorial = false;
                SceneManager.Instance.ShowPriorityCustomDialog(
                        ContextEnum.DIALOG_ARENA_TRAINING_INFO,
                        DialogContext.CreateCallBacks(new BaseContext.Callback(closePopup)),
                        GameDefine.ARENA_TRANING_POPUP_TITLE, GameDefine.ARENA_TRANING_M22,
                        GameDefine.ARENA_TRANING_POPUP_2_IMAGE);
                trainingArenaService.isShowTutorialAStep3 = false;
            } else {
                IsShowTutorial = false;
                SceneManager.Instance.ShowPriorityCustomDialog(
                        ContextEnum.DIALOG_ARENA_TRAINING_INFO,
                        DialogContext.CreateCallBacks(new BaseContext.Callback(closePopup)),
                        GameDefine.ARENA_TRANING_POPUP_TITLE, GameDefine.ARENA_TRANING_M22,
                        GameDefine.ARENA_TRANING_POPUP_2_IMAGE);
            }
        } else {
            // Opens the info dialog when the stored preference, the service's step-4 flag and
            // _isGoFromMain all hold, or when the step-3 flag is still set. Its callback
            // closePopup3 then runs the point-reward check.
            if ((SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEED_SHOW_TRAINING_POPUP_M22_STEP_4, false) && trainingArenaService.isShowTutorialAStep4 && _isGoFromMain) || trainingArenaService.isShowTutorialAStep3) {
                SceneManager.Instance.ShowPriorityCustomDialog(
                        ContextEnum.DIALOG_ARENA_TRAINING_INFO, DialogContext.CreateCallBacks(new BaseContext.Callback(closePopup3)),
                        GameDefine.ARENA_TRANING_POPUP_TITLE, GameDefine.ARENA_TRANING_M22,
                        GameDefine.ARENA_TRANING_POPUP_2_IMAGE);
            
                // Both service flags and the stored preference are cleared, so this dialog does
                // not repeat on the next show.
                trainingArenaService.isShowTutorialAStep4 = false;
                trainingArenaService.isShowTutorialAStep3 = false;
                if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEED_SHOW_TRAINING_POPUP_M22_STEP_4, false)) {
                    SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_NEED_SHOW_TRAINING_POPUP_M22_STEP_4, false);
                }

                // A non-null Key means a win reward is waiting. The footer stays blocked until
                // reciveReward claims it.
                if (trainingArenaService.CheckPointReward().Key != null) {
                    IsCantTouchFooter = true;
                }

                // At step A_STEP_4 the overlays are hidden so the user can pick a team freely.
                if (currentTutorial == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4) {

                    IsShowTutorialDone = false;
                    IsShowTutorial = false;
                    IsShowCantBack = false;
                }
            } else {
                // When no dialog is needed, the reward check runs at once instead of waiting for a
                // dialog callback.
                closePopup3();
            }
        }
    }
    
    protected override bool IsHaveEvent() {
        return true;
    }

    protected override bool IsBackToBattleAndNoEvent() {
        return false;
    }

    /// <summary>
    /// Ignored while a scene switch is in progress. The auto-join button shows only on the last
    /// page; for example, with maxUserTeam 4, page 4 sets IsShowAuto and pages 1 to 3 clear it.
    /// </summary>
    public override void OnPageChange(int a) {
        if (!isSwitchState) {
            int index = scrControl.CurrentTeam;
            Team = index;
            CurTeam = ((LoopScrollViewGachiTraining)scrControl).listUserTeam[index - 1];
            IsShowAuto = index == scrControl.maxUserTeam;
            SetTotalIndex(CurTeam);
            checkShowTips();
        }
    }

	/// <summary>
	/// Callback of the point-reward dialog. It unblocks the footer, claims the stored reward id,
	/// then continues the tutorial for the current step. The challenge-mission unlock here also
	/// requires exactly one total win. Unlike CheckPointRewardNew, it has no branch for B_STEP_2 or
	/// A_STEP_4.
	/// </summary>
	public override void reciveReward(params object[] args) {
	    IsCantTouchFooter = false;
        trainingArenaService.ReceiveWinReward(CurrentPointRewardIdToClam);

        if (userAchievementWrapper.TrainingArenaTotalWin == 1 && trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3_1) {
            unLockChallengeMission();
        } else if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B) {
            tutorialB();
        } else if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.RANDOM_MATCHING) {
            tutorialB_Step2();
        } else if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_C) {
            tutorialC();
        }
    }
    
    /// <summary>
    /// A pending win reward takes priority: its dialog opens and the tutorial continues later from
    /// reciveReward. Only when nothing is pending does the current step choose the next tutorial
    /// dialog directly.
    /// </summary>
    public void CheckPointRewardNew()
    {
        var result = trainingArenaService.CheckPointReward();
            if (result.Key != null)
            {
                CurrentPointRewardIdToClam = result.Key.Id;
                Logger.Log("----------------Show------------------");
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_POINT_REWARD_ARENA,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(reciveReward)),
                    result, 10);
            }
            else if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3_1)
            {
                unLockChallengeMission();
            }
            else if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B)
            {
                tutorialB();
            }
            else if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_2 ||
                     trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.RANDOM_MATCHING)
            {
                tutorialB_Step2();
            }
            else if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_C)
            {
                tutorialC();
            }
            else if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4) {
                // The arrow preference defaults to true, so the arrow shows unless that key was
                // stored as false.
                if (SF.Get<UserPreferenceService>().GetBool(GameDefine.TRAINING_TUTORIAL_A_STEP_4_SHOW_ARROW, true)) {
                    redArrow.SetActive(true);
                }
            // At step A_STEP_4 the overlays are closed after the optional arrow, leaving the
            // screen usable.
            IsShowTutorialDone = false;
            IsShowTutorial = false;
            IsShowCantBack = false;
        }
    }

    /// <summary>
    /// Disabled here because CheckPointRewardNew does the reward check for this screen.
    /// </summary>
    public override void CheckPointReward() {
    }

    public override void CheckPenalty() {
    }
    
    protected override void CheckRealTimePenalty() {
        
    }
    
    public override void SettingText() {
    }
    
    /// <summary>
    /// Shows how many wins remain until training completes. With CompleteTrainingCondition 10 and 3
    /// wins it shows "7"; at exactly 10 wins it shows "-". Any other value, including a negative
    /// one, is shown as a number.
    /// </summary>
    public override void SetTextTitleTime() {
        int needtToUnlock = trainingArenaConfig.CompleteTrainingCondition - userAchievementWrapper.TrainingArenaTotalWin;
        
        TitleTeam = needtToUnlock.ToString();
        if (needtToUnlock == 0) {
            TitleTeam = "-";
        }

    }

    /// <summary>
    /// Builds one reward row. The name is the win threshold, and the icon is the given one or a
    /// gift-type texture name built from PresentType. The quantity is read from the field that
    /// matches the present type.
    /// </summary>
    public override void AddRewardItem(int pointArena, AppData.UserGift reward, int stateReward, string icon = "", bool isNoShowQuantity = false) {
        var rewardController = new RewardArenaPointController();

        rewardController.RewardName = pointArena.ToString();
        rewardController.IsSkillJewel = false;
        // Gacha and monster tickets may replace this icon and the name below with their own master
        // data.
        rewardController.IconReward = string.IsNullOrEmpty(icon) ? TextureManager.PREFIX + "GIFT_" + reward.PresentType : icon;
        if (reward.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM) {
            rewardController.RewardQuantity = reward.ArenaBoostItem.ToString();

        } else if (reward.PresentType == RewardTypeEnum.ARENA_MEDAL) {
            rewardController.RewardQuantity = reward.ArenaMedal.ToString();
            
        } else if (reward.PresentType == RewardTypeEnum.DIAMOND) {
            rewardController.RewardQuantity = reward.Diamond.ToString();
            
        } else if (reward.PresentType == RewardTypeEnum.FRIEND_POINT) {
            rewardController.RewardQuantity = reward.FriendPoint.ToString();
            
        } else if (reward.PresentType == RewardTypeEnum.GOLD) {
            rewardController.RewardQuantity = reward.Gold.ToString();
            
        } else if (reward.PresentType == RewardTypeEnum.JEWEL) {
            // For jewels, materials, monsters and quest tickets, the quantity is set only when
            // master data exists. Otherwise it stays empty and is cleared below.
            var skillJewel = reward.MasterSkillJewel;
            if(skillJewel != null) {
                rewardController.IsSkillJewel = true;
                rewardController.MasterData = skillJewel.MasterSkill;
                rewardController.RewardQuantity = reward.JewelObj.Num.ToString();
            }
            
        } else if (reward.PresentType == RewardTypeEnum.MATERIAL) {
            var masterMaterial = reward.MasterMaterial;
            if (masterMaterial != null) {
                rewardController.RewardQuantity = reward.MaterialObj.Num.ToString();
            }
        } else if (reward.PresentType == RewardTypeEnum.MONSTER) {
            var monster = reward.MasterMonster;
            if (monster != null) {
                rewardController.RewardQuantity = reward.MonsterObj.Num.ToString();
            }
        } else if (reward.PresentType == RewardTypeEnum.RARE_MEDAL) {
            rewardController.RewardQuantity = reward.RareMedal.ToString();
            
        } else if (reward.PresentType == RewardTypeEnum.TICKET) {
            var masterTicket = reward.MasterQuestTicket;
            if (masterTicket != null) {
                rewardController.RewardQuantity = reward.QuestTicketObj.Num.ToString();
            }
        } else if (reward.PresentType == RewardTypeEnum.WAI_WAI_POINT || reward.PresentType == RewardTypeEnum.BATTLE_POINT) {
            rewardController.RewardQuantity = reward.EvraRioPoint.ToString();
                
        } else if (reward.PresentType == RewardTypeEnum.GACHA_TICKET) {
            var masterGachaTicket = reward.MasterTicketGacha;
            if (masterGachaTicket != null) {
                if (!string.IsNullOrEmpty(masterGachaTicket.ImageId)) {
                   rewardController.IconReward = masterGachaTicket.ImageId;
                }
                rewardController.RewardName = masterGachaTicket.Title;
                // Ticket quantities are "1" followed by a unit constant, so they escape the "1"
                // check below.
                rewardController.RewardQuantity = "1" + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        } else if (reward.PresentType == RewardTypeEnum.MONSTER_TICKET) {
            var script = reward.MasterSelectTicket;
            if (script != null) {
                rewardController.IconReward = script.ImageId;
                rewardController.RewardName = script.Title;
            }
            rewardController.RewardQuantity = "1" + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
        }

        // An empty quantity or a plain "1" is hidden, so single items show no count.
        if (string.IsNullOrEmpty(rewardController.RewardQuantity) || rewardController.RewardQuantity == "1") {
            rewardController.RewardQuantity = string.Empty;
        }

        // 2 marks the next reward to earn and 1 marks one already reached. Any other value leaves
        // both flags false.
        if (stateReward == 2) {
            rewardController.IsCurrentReward = true;
        } else if (stateReward == 1) {
            rewardController.IsReceiveReward = true;
        }

        CurrentRewardList.Add(rewardController);
    }
    
    /// <summary>
    /// Resolves the game reward for one threshold, decides its state against the user's total wins,
    /// and hands one chosen gift to AddRewardItem.
    /// </summary>
    protected override void CreateRewarArenaPointItem(CommonObj.ItemNum item, int index) {

        var gamereward = gamerewardservice.FindById(item.Id);
        if (gamereward != null) {
            var listReward = GiftboxService.GameRewardToGift(gamereward, SourceTypeEnum.NONE, string.Empty, string.Empty);

            var stateReward = 0;

            if (currentUser != null) {
                // Refreshes TotalPt from the wrapper for each item, but only when currentUser is
                // set. Otherwise the value set in CreateListArenaPointReward is kept.
                TotalPt = userAchievementWrapper.TrainingArenaTotalWin;
            }
            // Compares against TotalPt, which holds the user's total training wins.
            if (TotalPt >= item.Num) {
                stateReward = 1; //trang thái đã nhận quà
            } else if (!isShowNextReward){
                // The first threshold not yet reached becomes the current reward. isShowNextReward
                // stops later items from claiming it. For example, with thresholds 1, 3, 5 and 2
                // wins, index 1 becomes current with PointRemain 1.
                CurReceiveReward = index;
                stateReward = 2; //current
                isShowNextReward = true;
                PointRemain = item.Num - TotalPt;
                if (PointRemain > 0) {
                    IsShowPointRemain = true;
                }
            }
            

            // SelectPriorityReward reduces the gift list to the single gift shown, and the game
            // reward's own image overrides the default icon.
            AddRewardItem(item.Num, GiftboxService.SelectPriorityReward(listReward), stateReward, gamereward.ImageId);

        }
    }

    /// <summary>
    /// Shows the loading indicator and builds the reward rows one per frame, yielding before each
    /// item to spread the work. DelaySetPos then runs.
    /// </summary>
    protected override IEnumerator CreateListArenaPointReward() {
        SceneManager.Instance.ShowLoading();     

        lstReward = trainingArenaService.WinRewardList();

        TotalPt = userAchievementWrapper.TrainingArenaTotalWin;
        IsShowPointRemain = false;
        if (lstReward.Count > 0) {
            HaveReward = true;

            for (int i = 0; i < lstReward.Count; ++i) {
                yield return null;
                CreateRewarArenaPointItem(lstReward[i], i);
            }
        } else {
            HaveReward = false;
        }

        // If every threshold is already reached, the last row is treated as current. With an empty
        // list this gives -1.
        if (!isShowNextReward) {
            CurReceiveReward = lstReward.Count - 1;
        }
        
        StartCoroutine(DelaySetPos());
    }    

    /// <summary>
    /// Marks that the current team changed unless the auto-team page is showing.
    /// </summary>
    public override void OnChangeUserInfo(AppData.UserInfo change) {
        if (scrControl.CurrentTeam != scrControl.maxUserTeam) {
            isChangeCurrentTeam = true;
        }
    }

    /// <summary>
    /// Starts a training match for the visible team. It returns early during a search, and also
    /// while a reward is pending unless the red arrow is showing.
    /// </summary>
    public override void OnSelectAutoJoin(bool isInSearch = false) {
        if (isInSearch) {
            return;
        }

        if (trainingArenaService.CheckPointReward().Key != null && !redArrow.activeSelf) {
            return;
        }

        CommonLogicManager.Instance.IsShowBannedPenlty = false;
        // The team is saved as current before validation, so it is stored even when validation
        // fails.
        teamService.SetCurrentTeam(scrControl.CurrentTeam.ToString());
        var selectedTeam = ((LoopScrollViewGachiTraining)scrControl).listUserTeam[scrControl.CurrentTeam - 1];
        var validTeamInfo = this.teamService.IsValidTeam(selectedTeam, true);
        if (validTeamInfo.result == BusinessResult.SUCCESS) {
            Logger.Log("------------------Tap---------------"); 
            isSwitchState = true;
            // The comparison follows the enum's declared order. Steps before A_STEP_5 go to manual
            // enemy selection, later steps go to the auto-join scene.
            if (trainingArenaService.CurrentStep < TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_5) {
                trainingArenaService.CurrentUserTeam = scrControl.CurrentTeam;
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_TRANING_CHOSE_ENEMY, selectedTeam);
            } else {
                trainingArenaService.CurrentUserTeam = scrControl.CurrentTeam;
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_TRAINING_AUTO_JOIN, selectedTeam);
            }
        }
        else {
            // Scans the invalid team to choose between two dialogs. The rental dialog appears only
            // when at least one member is rented and no slot is empty; a single empty slot selects
            // the generic invalid-team dialog.
            var hasRental = false;
            var hasNullMonster = false;
            if (selectedTeam != null) {
                foreach (var item in selectedTeam.UserMonsterList) {
                    if (item != null && item.RentalStatusType != RentalStatusTypeEnum.NONE) {
                        hasRental = true;
                    }
                    else if (item == null) {
                        hasNullMonster = true;
                    }
                }
            }
            if (!hasRental || hasNullMonster) {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(OnEditTeam)),
                    GameDefine.INVALID_TEAM_TITLE, GameDefine.INVALID_TEAM_MSG, GameDefine.BTN_OK_TEAM_INVALID, 
                    GameDefine.BTN_CANCEL_TEAM_INVALID);
            }
            else {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(OnEditTeam)),
                    GameDefine.INVALID_TEAM_GOT_RENTAL_TITLE, GameDefine.INVALID_TEAM_GOT_RENTAL_MSG,
                    GameDefine.BTN_OK_TEAM_INVALID, 
                    GameDefine.BTN_CANCEL_TEAM_INVALID);
            }
            
        }
    }

    public override void CheckChangeStatus() {
        
    }

    public override void checkAndClickHelp() {
    }

    /// <summary>
    /// Builds the help page address from the server setting, the training help id and the web
    /// parameters, then opens it in the web-view dialog.
    /// </summary>
    public override void OnHelpBtnClick() {
        string url = string.Format("{0}/web/page?id={1}&{2}#aaaaaa", SettingHelper.SERVER_URL, GameDefine.HELP_ARENA_TRAINING_MODE, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpArenaTrainingTopMode, url);
    }

    /// <summary>
    /// Jumps the pager to the last page, which is the auto-team page.
    /// </summary>
    public void OnAutoTeam() {
        scrControl.MoveTo(scrControl.maxUserTeam);
    }

    /// <summary>
    /// Callback of the step-3 info dialog. It shows the attack tutorial with the arrow. The
    /// G901_0303_01 config flag decides whether the footer stays usable or is fully blocked with
    /// the first button's text reset.
    /// </summary>
    public void closePopup(params object[] args) {
        DescriptionText = GameDefine.ARENA_TRANING_M23;
        redArrow.SetActive(true);
        IsShowTutorial = true;
        IsShowTutorialAttack = true;
        IsShowTutorialDone = false;

        if (trainingArenaConfig != null && trainingArenaConfig.G901_0303_01) {
            IsCantTouchFooter = false;
        } else {
            IsCantTouchFooter = true;

            SceneManager.Instance.BlockAllFooter(true);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[0].resetActiveText(true);
        }



    }

    /// <summary>
    /// Reached from the challenge-mission and tip dialogs. It shows the done overlay without the
    /// dark background and advances the step to A_STEP_4.
    /// </summary>
    public void closePopup2(params object[] args) {
        IsCantTouchFooter = false;
        DescriptionText = GameDefine.ARENA_TRANING_M23;
        redArrow.SetActive(true);
        IsShowTutorialDone = true;
        IsShowBgBlack = false;
        IsShowTutorial = true;
        
        trainingArenaService.CurrentStep = TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4;
    }

    /// <summary>
    /// Dialog callback that only re-runs the point-reward check.
    /// </summary>
    public void closePopup3(params object[] args) {
        CheckPointRewardNew();
    }
    
    /// <summary>
    /// Callback of the tutorial B dialog. It shows the tutorial with the arrow, blocks the footer
    /// and switches to the gachi BGM.
    /// </summary>
    public void closePopup4(params object[] args) {
        DescriptionText = GameDefine.ARENA_TRANING_M24;
        redArrow.SetActive(true);
        IsShowTutorial = true;
        IsShowTutorialDone = false;
        IsShowTutorialAttack = true;
        IsCantTouchFooter = true;
        SoundManager._Instance.PlayBgmGachi();

    }

    /// <summary>
    /// Closes the tutorial B overlays only at B_STEP_3 or RANDOM_MATCHING_STEP2, then refreshes
    /// tips for the visible team.
    /// </summary>
    public void onClickDoneTutorialB() {
        var curStep = trainingArenaService.CurrentStep;
        if (curStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_3 ||
            curStep == TrainingArenaTutorialStageEnum.RANDOM_MATCHING_STEP2) {
            IsShowTutorialDone = false;
            IsShowTutorial = false;
            IsShowCantBack = false;
            
            checkShowTips();
        }
    }

    /// <summary>
    /// Shows the done overlay and advances B_STEP_2 to B_STEP_3 or RANDOM_MATCHING to
    /// RANDOM_MATCHING_STEP2. Other steps are left unchanged.
    /// </summary>
    public void closePopup5(params object[] args) {
        DescriptionText = GameDefine.ARENA_TRANING_M24;
        IsShowTutorialDone = true;
        IsShowTutorial = true;
        
        var curStep = trainingArenaService.CurrentStep;
        if (curStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_2) {
            trainingArenaService.CurrentStep = TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_3;
        } else if (curStep == TrainingArenaTutorialStageEnum.RANDOM_MATCHING) {
            trainingArenaService.CurrentStep = TrainingArenaTutorialStageEnum.RANDOM_MATCHING_STEP2;
        }

    }

    /// <summary>
    /// Final tutorial step. It shows the second arrow, locks footer buttons 1 to 5, plays the
    /// C-done timeline, marks training finished in the service and stops the sound that tutorialC
    /// started.
    /// </summary>
    public void closePopup6(params object[] args) {
        redArrow2.SetActive(true);
        LockFooter(true);

        IsShowTutorialDone = true;
        IsShowTutorialCDone = true;
        
        trainingArenaService.setFinalTraining();
        
        SoundManager._Instance.StopSFX(SoundTypeEnum.ARENA_TRAINING_FINISH);
    }
    
    /// <summary>
    /// Keeps the stored next-mission value before opening the challenge-mission dialog. The first
    /// callback writes it back, so whatever the dialog stored is undone, and then continues to
    /// closePopup9. The second callback goes to closePopup2.
    /// </summary>
    public void closePopup8(params object[] args) {
        var backupId = SF.Get<UserPreferenceService>().GetString(GameDefine.SHOW_NEXT_CHALLENGE_MISSION);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CHALLENGE_MISSION,
            DialogContext.CreateCallBacks(new BaseContext.Callback((args2) => {
                SF.Get<UserPreferenceService>().SetString(GameDefine.SHOW_NEXT_CHALLENGE_MISSION, backupId);
                closePopup9(args2);
            }), new BaseContext.Callback(closePopup2)), null, true);
    }

    /// <summary>
    /// Builds two single-tip lists for the tip dialog; the extra integer arguments are passed
    /// through as given. Closing it leads to closePopup2.
    /// </summary>
    public void closePopup9(params object[] args) {
        var listTip = new List<TipData>();
        var tip = new TipData();
        tip.MonsterType = MONSTER_TYPE.MONSTER_TYPE_SMALL;
        tip.ListText = new List<string>{GameDefine.ARENA_TRANING_M7_1, GameDefine.ARENA_TRANING_M7_2};
        listTip.Add(tip);

        var listTip2 = new List<TipData>();
        var tip2 = new TipData();
        tip2.MonsterType = MONSTER_TYPE.MONSTER_TYPE_CENTER;
        tip2.ListText = new List<string>{GameDefine.ARENA_TRANING_M8_1};
        listTip2.Add(tip2);
        
        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_ARENA_TRAINING_CHARLES,
            DialogContext.CreateCallBacks(new BaseContext.Callback(closePopup2)), listTip, 0, listTip2, 2, true);
    }

    /// <summary>
    /// Opens the tutorial B tip dialog with the remaining-win count formatted into the first text.
    /// For example, a condition of 10 and 4 wins gives 6. It falls back to 0 if the wrapper or
    /// config is null.
    /// </summary>
    public void tutorialB() {
        var listTip = new List<TipData>();
        var tip = new TipData();
        tip.MonsterType = MONSTER_TYPE.MONSTER_TYPE_CENTER;
        tip.ListText = new List<string>{GameDefine.ARENA_TRANING_M9};
        listTip.Add(tip);

        int needtToUnlock = 0;
        if (userAchievementWrapper != null && trainingArenaConfig != null) {
             needtToUnlock = trainingArenaConfig.CompleteTrainingCondition - userAchievementWrapper.TrainingArenaTotalWin;
        }
        var tip1 = new TipData();
        tip1.MonsterType = MONSTER_TYPE.MONSTER_TYPE_SMALL;
        tip1.ListText = new List<string>{string.Format(GameDefine.ARENA_TRANING_M10_1, needtToUnlock), GameDefine.ARENA_TRANING_M10_2,GameDefine.ARENA_TRANING_M10_3};
        listTip.Add(tip1);

        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_ARENA_TRAINING_CHARLES,
            DialogContext.CreateCallBacks(new BaseContext.Callback(closePopup4)), listTip, 2);
    }

    /// <summary>
    /// Opens the two-tip dialog that closePopup5 follows, which advances the matching step.
    /// </summary>
    public void tutorialB_Step2() {
        var listTip = new List<TipData>();
        var tip = new TipData();
        tip.MonsterType = MONSTER_TYPE.MONSTER_TYPE_SMALL;
        tip.ListText = new List<string>{GameDefine.ARENA_TRANING_M13_1, GameDefine.ARENA_TRANING_M13_2, GameDefine.ARENA_TRANING_M13_3};
        listTip.Add(tip);
        
        var tip2 = new TipData();
        tip2.MonsterType = MONSTER_TYPE.MONSTER_TYPE_CENTER;
        tip2.ListText = new List<string>{GameDefine.ARENA_TRANING_M13_4};
        listTip.Add(tip2);
        
        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_ARENA_TRAINING_CHARLES,
            DialogContext.CreateCallBacks(new BaseContext.Callback(closePopup5)), listTip, 0, null, 3, true);
    }
    
    /// <summary>
    /// Cuts content into chunks of chunkSize characters, with a shorter last chunk. For example,
    /// "abcdefg" with size 3 adds "abc", "def" and "g". Null or empty input is added as a single
    /// entry.
    /// </summary>
    private void SplitString(string content, int chunkSize, List<string> outPut) {
        if (string.IsNullOrEmpty(content)) {
            outPut.Add(content);
            return;
        }
        
        for (int i = 0; i < content.Length; i += chunkSize) {
            var last = i + chunkSize;
           outPut.Add(content.Substring(i, (last > content.Length) ? content.Length - i : chunkSize));
        }
    }

    /// <summary>
    /// Plays the finish sound, starts the blink loop and opens a three-tip dialog whose first text
    /// includes the user's nickname. closePopup6 runs when it closes.
    /// </summary>
    public void tutorialC() {
        SoundManager._Instance.PlaySFX(SoundTypeEnum.ARENA_TRAINING_FINISH);
        
        IsShowTutorialC = true;
        StartCoroutine("AlphaBlinkAction");
        var listTip = new List<TipData>();
        var tip = new TipData();

        tip.MonsterType = MONSTER_TYPE.MONSTER_TYPE_CENTER;
        var userInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        string pattern = string.Empty;
        tip.ListText = new List<string>{string.Format(GameDefine.ARENA_TRANING_M14, pattern + userInfo.Nickname)};
        listTip.Add(tip);

        TipData tip1 = new TipData();
        tip1.MonsterType = MONSTER_TYPE.MONSTER_TYPE_SMALL;
        tip1.ListText = new List<string>{GameDefine.ARENA_TRANING_M15_1, GameDefine.ARENA_TRANING_M15_2, GameDefine.ARENA_TRANING_M15_3, GameDefine.ARENA_TRANING_M15_4, GameDefine.ARENA_TRANING_M15_5};
        listTip.Add(tip1);

        TipData tip2 = new TipData();
        tip2.MonsterType = MONSTER_TYPE.MONSTER_TYPE_CENTER;
        tip2.ListText = new List<string>{GameDefine.ARENA_TRANING_M16};
        listTip.Add(tip2);

        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_ARENA_TRAINING_CHARLES,
            DialogContext.CreateCallBacks(new BaseContext.Callback(closePopup6)), listTip, 2, null, 3, true, true);;
    }
    
    /// <summary>
    /// Opens the two-part tip dialog with two callbacks. The first leads to closePopup8 (the
    /// challenge mission), the second to closePopup2. The footer is blocked while it shows.
    /// </summary>
    public void unLockChallengeMission() {

        List<TipData> listTipStep3_1 = new List<TipData>();
        TipData tipStep3_1_1 = new TipData();
        tipStep3_1_1.MonsterType = MONSTER_TYPE.MONSTER_TYPE_SMALL;
        tipStep3_1_1.ListText = new List<string>{GameDefine.ARENA_TRANING_M4_1, GameDefine.ARENA_TRANING_M4_2,GameDefine.ARENA_TRANING_M4_3};
        listTipStep3_1.Add(tipStep3_1_1);
        
        List<TipData> listTipStep3_2 = new List<TipData>();
        TipData tipStep3_2_1 = new TipData();
        tipStep3_2_1.MonsterType = MONSTER_TYPE.MONSTER_TYPE_SMALL;
        tipStep3_2_1.ListText = new List<string>{GameDefine.ARENA_TRANING_M5_1, GameDefine.ARENA_TRANING_M5_2};
        listTipStep3_2.Add(tipStep3_2_1);
        
        IsCantTouchFooter = true;

        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_ARENA_TRAINING_CHARLES,
            DialogContext.CreateCallBacks(new BaseContext.Callback(closePopup8), new BaseContext.Callback(closePopup2)), listTipStep3_1, 0, listTipStep3_2, 1);
    }

    /// <summary>
    /// Through step A_STEP_5 inclusive, in the enum's declared order, the PvP BGM plays; later
    /// steps use the gachi BGM.
    /// </summary>
    public override void playBGM() {
        var currentTutorial = trainingArenaService.CurrentStep;
        if (currentTutorial <= TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_5) {
            SoundManager._Instance.PlayBgmPvP();
        } else {
            SoundManager._Instance.PlayBgmGachi();
        }
    }

    /// <summary>
    /// Locks or unlocks footer buttons 1 to 5. Button 0 is not touched here.
    /// </summary>
    private void LockFooter( bool _isLock) {
        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(_isLock);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[4].LockButton(_isLock);
    }
    
    /// <summary>
    /// One blink cycle lasts 1.75 s: fade from 1 to 0 over 0.25 s, hold until 0.5 s, fade back over
    /// 0.25 s, then wait 1.25 s. It then restarts itself by name so that StopCoroutine with the
    /// same name can end it.
    /// </summary>
    private IEnumerator AlphaBlinkAction() {
        LeanTween.value(gameObject, 1f, 0f, 0.25f).setOnUpdate(UpdateAlphaBlink);

        yield return new WaitForSeconds(0.5f);
        
        LeanTween.value(gameObject, 0f, 1f, 0.25f).setOnUpdate(UpdateAlphaBlink);
        yield return new WaitForSeconds(1.25f);

        StartCoroutine("AlphaBlinkAction");
    }
    
    /// <summary>
    /// Forces the value to 0 once IsShowTutorialC is false, so tweens still running after the loop
    /// stops cannot make the element visible.
    /// </summary>
    private void UpdateAlphaBlink(float val) {
        AlphaBlink = (IsShowTutorialC == true) ? val: 0;
    }

    /// <summary>
    /// Disabled for the training screen, as are the other empty overrides below.
    /// </summary>
    public override void checkShowPopupFirstJoin() {
    }

    public override void checkShowPopupPlayOffResult() {
    }

    public override void changeTitleText(bool showAfterBg = false) {
        
    }

    protected override void CreateRewarArenaPointItemPlayOff(CommonObj.ItemNum item, int index, List<AppData.UserGift> listReward, int stateReward, bool showFull = false) {

    }

    public override void checkLastDay(params object[] args) {
        
    }
}
