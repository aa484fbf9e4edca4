/*
 * Runs the home (my page) scene's show and hide lifecycle, its per-frame timers and several
 * chained dialogs. BeforeShow resets flags and computes arena training and event badges, and
 * AfterShow then shows mission, login-bonus, challenge-mission and shop pop-ups and picks which
 * banner is visible. While the scene status is SHOW, Update polls the rental expiry, the one-time
 * shop countdown, the arena battle-time countdown and the guerrilla event badge. BeforeHide starts
 * HIDE animations and reports ready 0.25 seconds later through IsReadyHide. The skill-learning
 * dialogs loop through monsterLearnSkill, always working on its first entry.
 */
using AppData;
using GarveTec;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MypageViewModel : SceneContext
{
    /// <summary>
    /// Reports the value of isReadyHide, which BeforeHide sets to false and flips back to true 0.25
    /// seconds later, after the HIDE triggers have started.
    /// </summary>
    public override bool IsReadyHide
    {
        get
        {
            return isReadyHide;
        }
    }

    /// <summary>
    /// The scene reports ready to show only once the team view has finished loading its monster.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return UiTeamView.IsLoadedMonster;
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    /// <summary>
    /// Does its resets and badge calculations before calling base.BeforeShow, and starts the
    /// banner, event and news checks after it.
    /// </summary>
    public override void BeforeShow()
    {
        CheckBannerCRM();
        // Admin messages are queued only outside the tutorial and while no maintenance notice,
        // maintenance dialog, new app version, master-data update or game-setting update is
        // pending.
        if (!TutorialService.IsTutorial() && SceneManager.Instance.MaintenanceNeedShow == null && !SceneManager.Instance._isShowingDialogMaintenance && SceneManager.Instance.NewVersion == null && !SceneManager.Instance.IsNewMasterDataVersion() && !SceneManager.Instance.IsNewGameSettingVersion())
        {
            List<MasterAdminMessage> adminMessages = SF.Get<AdminMessageService>().CheckShowMessage();
            if (adminMessages != null && adminMessages.Count > 0)
            {
                // Opens one admin-message dialog per message, in list order.
                for (int i = 0; i < adminMessages.Count; i++)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADMIN_MESSAGE, null, new object[] { adminMessages[i] });
                }
            }
        }
        UiTeamView.ShowEffect(true);
        // Clears the retry flag and both the single and multi retry parameter sets before the page
        // shows.
        CommonLogicManager.Instance.isRetry = false;
        CommonLogicManager.Instance.PassParamsSingleRetry = null;
        CommonLogicManager.Instance.PassParamsMultiRetry = null;
        CommonLogicManager.Instance.ClearCacheAwake();
        IsShowChallengeMission = false;
        // The training arena step is read once here and reused by the challenge mission button and
        // the training badges below.
        TrainingArenaTutorialStageEnum currentStep = trainingArenaService.CurrentStep;
        isShowPopUpBattle = false;
        ResetData();
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0, string.Empty))
        {
            UserPreference challengeMissionPreference = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION);
            // The challenge mission button appears only when the preference key exists at all and
            // the arena step is at least ARENA_STEP_FIVE.
            IsShowButtonChallengeMission = challengeMissionPreference != null && currentStep >= TrainingArenaStepEnum.ARENA_STEP_FIVE;
        }
        else
        {
            IsShowButtonChallengeMission = false;
        }
        CheckShowCollectionReward();
        IsShowNotifyGuild = false;
        CheckTimeArena(false);
        UserSpecialShop = null;
        CommonLogicManager.Instance.IsPlayGachaCampaign = false;
        IsShowBadgeArenaTrainingRemaining = false;
        IsShowBadgeInArenaTraining = false;
        // Both training badges stay false from the resets above unless missions are unlocked and a
        // training arena config is loaded.
        if (!missionService.IsLock && trainingArenaConfig != null)
        {
            // The remaining-wins badge covers steps from ARENA_STEP_FIVE up to but not including
            // TRAINING_TUTORIAL_C, while the in-arena badge further down also includes
            // TRAINING_TUTORIAL_C.
            IsShowBadgeArenaTrainingRemaining = currentStep >= TrainingArenaStepEnum.ARENA_STEP_FIVE && currentStep < TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_C;
            // Default count of wins still needed, e.g. a condition of 10 with 3 total wins gives
            // 7. The loop below replaces it with the distance to the next reward.
            AneraTrainingRemaining = trainingArenaConfig.CompleteTrainingCondition - userAchievementWrapper.TrainingArenaTotalWin;
            if (IsShowBadgeArenaTrainingRemaining)
            {
                List<CommonObj.ItemNum> winRewards = trainingArenaService.WinRewardList();
                bool hasRewardImage = false;
                if (winRewards.Count > 0)
                {
                    Gamerewardservice gameRewardService = SF.Get<Gamerewardservice>();
                    GiftboxService giftboxService = SF.Get<GiftboxService>();
                    // Takes the first reward in list order whose win threshold is above the
                    // current total. With 3 wins and thresholds 2, 5 and 10, it picks 5 and sets
                    // the remaining count to 2. The loop stops at that reward even if it has no
                    // image.
                    for (int i = 0; i < winRewards.Count; i++)
                    {
                        CommonObj.ItemNum winReward = winRewards[i];
                        if (winReward != null && winReward.Num > userAchievementWrapper.TrainingArenaTotalWin)
                        {
                            AneraTrainingRemaining = winReward.Num - userAchievementWrapper.TrainingArenaTotalWin;
                            MasterGameReward gameReward = gameRewardService.FindById(winReward.Id);
                            if (gameReward != null && gameReward.ImageId != null)
                            {
                                ArenaTrainingRewardImage = gameReward.ImageId;
                                hasRewardImage = true;
                            }
                            break;
                        }
                    }
                }
                // The badge survives only if the chosen reward had an image, so an empty reward
                // list or a reward without an image hides it.
                IsShowBadgeArenaTrainingRemaining = hasRewardImage;
            }
            IsShowBadgeInArenaTraining = currentStep >= TrainingArenaStepEnum.ARENA_STEP_FIVE && currentStep <= TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_C;
            checkShowTips();
        }
        base.BeforeShow();
        gottenRewardId.Clear();
        IsShowLobi = AppData.GameSetting.IsFeatureEnable(FEATURE.LOBI, false);
        IsShowOneTimeBanner = false;
        IsShowPassBonusBanner = false;
        SF.Get<UserRentalTransactionService>().CheckUserRentalTransactionIsExisted();
        SceneManager.Instance.HeaderViewModel.IsShowChangeDiamond = true;
        StartSubModuleInMypage();
        isShow = true;
        SceneManager.Instance.MainMenuViewModel.OnCheckFriendBadge();
        UserDataSyncService.InvokeIfNeeded(null);
        // The same coroutine runs with false here and in AfterHide, and with true in AfterShow.
        StartCoroutine(OnShowPanel(false));
        // Event and booking-push checks wait on push-mission progress: the first mission flow
        // needs mission 4 done, the V2 flow needs mission 13 of V2 done. The same test gates the
        // news check below and the event polling in Update.
        if (_isDoneMission4 && !IsApplyPushMissionV2 || IsApplyPushMissionV2 && _isDoneMission13Ver2)
        {
            OnCheckBookingPushEvent();
            // The event badge is left alone while the enter-battle module is open.
            if (!IsShowModuleEnterBattle)
            {
                CheckBadgeForEvent();
            }
        }
        // The user's chart option drives both the chart object and the mesh effort flag, and
        // Reload makes the mesh pick up the new flag.
        UserOption userOption = _userOptionService.GetUserOption();
        ChartInfo.SetActive(userOption.IsShowChart);
        ImageMeshControl.IsShowEffort = userOption.IsShowChart;
        ImageMeshControl.Reload();
        if (TutorialManager.Instance != null && TutorialManager.IsFinishTutorial)
        {
            // The my-page tutorial log point is sent only after the tutorial has finished and the
            // second download-content point has been recorded in preferences.
            if (SF.Get<UserPreferenceService>().GetBool(TutorialAction.TutorialLogPoint.TUTORIAL_DOWNLOAD_CONTENT_2.ToString(), false))
            {
                Logger.Log("TUTORIAL", TutorialAction.TutorialLogPoint.TUTORIAL_MY_PAGE.ToString(), string.Empty);
                TutorialManager.Instance.ActionLogPoint(TutorialAction.TutorialLogPoint.TUTORIAL_MY_PAGE, false);
            }
        }
        BaseRealScene.Instance.Preload();
        SceneManager.Instance.BackgroundHanler.ActiveCamera = true;
        if (_isDoneMission4 && !IsApplyPushMissionV2 || _isDoneMission13Ver2 && IsApplyPushMissionV2)
        {
            OnCheckShowNews();
        }
        // The new-day login check runs only once the time check has finished and the tutorial is
        // over.
        if (TimeHelper.Status == TimeStatus.CheckDone && TutorialManager.IsFinishTutorial)
        {
            Logger.Log("Check ServicesLoginNewDay", string.Empty, string.Empty);
            SF.Get<LoginBonusService>().ServicesLoginNewDay();
        }
        if (!IsBlockGuild && TutorialManager.IsFinishTutorial)
        {
            CheckNotifyGuild();
            UserHeroesChallenge currentSeason = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
            // The red guild button is shown exactly when a current heroes-challenge season exists
            // for the user.
            RedGuildButton.SetActive(currentSeason != null);
        }
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0, string.Empty))
        {
            IsShowArrowChallengeMission = SF.Get<GiftboxService>().IsHaveChallengeGift();
        }
    }

    /// <summary>
    /// Clears visible flags and starts HIDE animations on the top buttons, bottom buttons and
    /// monster info. isReadyHide goes true only after the 0.25 second delay, so the scene change
    /// waits for the animations.
    /// </summary>
    public override void BeforeHide()
    {
        HideChallengeMissionDetail();
        IsShowArrowChallengeMission = false;
        isReadyHide = false;
        isShow = false;
        IsShowArrow = false;
        ShowBattleFake = false;
        base.BeforeHide();
        UiTeamView.BeforeHideUITeamView();
        IsBackScene = true;
        TopButton.SetTrigger("HIDE");
        BotButton.SetTrigger("HIDE");
        InfoMonster.SetTrigger("HIDE");
        Run.After(0.25f, () =>
        {
            isReadyHide = true;
        });
        ResetData();
        // Stops a pending Invoke of the heroes-challenge badge check by method name, so the string
        // must match that method's name.
        CancelInvoke("CheckShowBadgeHeroesChallenge");
        UiTeamView.ShowEffect(false);
        OffCRM();
    }

    private void ReturnMonster()
    {
        SF.Get<RentalService>().ReturnRental();
    }

    /// <summary>
    /// Chooses between banners in priority order: the one-time shop banner, then the rental banner,
    /// then the pass bonus banner. The rental flag is updated only while no one-time banner is
    /// shown.
    /// </summary>
    private void OnCheckMonsterRental()
    {
        UserRental userRental = rentalService.GetUserRetalIsRental();
        if (!IsShowOneTimeBanner)
        {
            IsShowMonsterRental = userRental != null;
        }
        // Loads the rented monster and refreshes its remaining-time text. A rental without a
        // monster id leaves UserMonster unchanged.
        if (userRental != null && !string.IsNullOrEmpty(userRental.UserMonsterId))
        {
            UserMonster = monsterService.GetUserMonsterById(userRental.UserMonsterId, false);
            CheckRentalRemain();
        }
        if (!IsShowOneTimeBanner && !IsShowMonsterRental)
        {
            UserMission userMission;
            if (!IsApplyPushMissionV2)
            {
                userMission = missionService.GetUserMission(GameDefine.MISSION_4);
            }
            else
            {
                userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
            }
            // The pass bonus banner is checked only when neither other banner is up and the gating
            // mission (mission 4, or mission 5 of V2) is DONE.
            if (userMission != null && userMission.StatusType == MissionStatusTypeEnum.DONE)
            {
                CheckPassBonusBanner();
            }
        }
        else
        {
            IsShowPassBonusBanner = false;
        }
    }

    /// <summary>
    /// Returns whether the rental still has at least one full minute left, and refreshes
    /// DurationRental on the way. A null UserMonster returns false without touching the text.
    /// </summary>
    private bool CheckRentalRemain()
    {
        if (UserMonster == null)
        {
            return false;
        }
        // RentalExpireTime is scaled by 1000 before being added to RentalDate. A RentalDate of
        // 1,000,000 and an expire time of 3600 give 4,600,000.
        long rentalExpireDate = UserMonster.RentalDate + CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime * 1000;
        int remainMinutes = TimeHelper.RemainFullMinutesRental(rentalExpireDate);
        // The text is written even when the remaining minutes are zero or negative.
        DurationRental = remainMinutes.ToString();
        return remainMinutes > 0;
    }

    /// <summary>
    /// Shows the quest event badge while a guerrilla event is running, and otherwise a countdown to
    /// the next one. The pre* fields keep the intended visibility so OnClickEnterBattle and the
    /// battle module can hide the badges and restore them later.
    /// </summary>
    public void CheckBadgeForEvent()
    {
        IsShowQuestEventBadge = areaService.IsHaveGuerrillaEvent();
        preShowBadgeCheck = IsShowQuestEventBadge;
        if (!IsShowQuestEventBadge)
        {
            // Adds 1 to the value returned for the next guerrilla quest. The countdown shows only
            // when the result is between 1 and TimeShowBadgeGuerrilla inclusive.
            RemainTimeEvent = areaService.NextGuerrillaQuest() + 1L;
            TimeToGuerrila = areaService.TimeGuerrilaUI;
            if (RemainTimeEvent <= TimeShowBadgeGuerrilla && RemainTimeEvent >= 1f)
            {
                if (!IsShowModuleEnterBattle)
                {
                    IsShowTimeEvent = true;
                    preShowTimeEvent = IsShowTimeEvent;
                }
                else
                {
                    // While the enter-battle module is open, the countdown is hidden now but
                    // recorded as wanted in preShowTimeEvent.
                    IsShowTimeEvent = false;
                    preShowTimeEvent = true;
                }
            }
            else if (RemainTimeEvent < TimeShowBadgeGuerrilla)
            {
                // Reached only when the adjusted remaining time is below 1, so the event state is
                // queried again. Values above the threshold leave every flag unchanged.
                IsShowTimeEvent = false;
                preShowTimeEvent = IsShowTimeEvent;
                IsShowQuestEventBadge = areaService.IsHaveGuerrillaEvent();
                preShowBadgeCheck = IsShowQuestEventBadge;
            }
        }
        else
        {
            IsShowTimeEvent = false;
            preShowTimeEvent = IsShowTimeEvent;
        }
    }

    /// <summary>
    /// Looks up the one-time shop package by a fixed id. The countdown runs only when the package
    /// exists, is active and has a nonzero activation date.
    /// </summary>
    public void CheckBannerOneTimeShop()
    {
        string oneTimeShopId = "13";
        packageShop = popupShopService.FindById(oneTimeShopId);
        if (packageShop != null && packageShop.IsActive && packageShop.ActivedDate != 0L)
        {
            CheckTimeOneTimeShop();
        }
        else
        {
            IsShowOneTimeBanner = false;
        }
    }

    private void CheckTimeOneTimeShop()
    {
        // Remaining time is derived from the package's active duration and its activation date,
        // and is treated below as milliseconds.
        timeOneTimeShop = popupShopService.GetRemainTimePackage(packageShop.MasterOneTimeShop.ActiveTime, packageShop.ActivedDate);
        if (timeOneTimeShop > 0L)
        {
            // The first time the banner appears, it takes the slot from the rental and pass bonus
            // banners.
            if (!IsShowOneTimeBanner)
            {
                IsShowOneTimeBanner = true;
                IsShowMonsterRental = false;
                IsShowPassBonusBanner = false;
            }
            // Splits the remaining time into whole minutes and leftover seconds, padded to two
            // digits. For 125000 ms with a 60000 ms minute, this gives 2 and "05".
            long minutes = timeOneTimeShop / TimeHelper.MILISECOND_IN_MINUTE;
            long seconds = (timeOneTimeShop - minutes * TimeHelper.MILISECOND_IN_MINUTE) / 1000L;
            string secondsText = seconds >= 10L ? seconds.ToString() : "0" + seconds;
            OneTimeRemain = string.Format(GameDefine.ONE_TIME_REMAIN, minutes, secondsText);
        }
        else
        {
            IsShowOneTimeBanner = false;
            // When the time runs out, the banner hides and the package is switched off through the
            // shop service.
            popupShopService.ActiveOneTimeShop(packageShop.Id, string.Empty, false);
        }
    }

    public void OnOneTimeBannerClick()
    {
        if (packageShop != null)
        {
            // Opens the package dialog with OnEndBuyPackage as its callback. A missing package
            // just hides the banner.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ONE_TIME_PACKAGE, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnEndBuyPackage }), new object[] { packageShop.MasterOneTimeShop });
        }
        else
        {
            IsShowOneTimeBanner = false;
        }
    }

    private void Update()
    {
        // Nothing is polled unless the context status is SHOW.
        if (Status != BaseContext.ContextStatus.SHOW)
        {
            return;
        }
        if (isShow && IsShowMonsterRental)
        {
            countTime += Time.deltaTime;
            // The rental expiry is checked every durationCheck seconds rather than every frame. On
            // expiry, the banner hides and the monster is returned at once, with another return
            // call queued for 30 seconds later.
            if (countTime >= durationCheck)
            {
                countTime = 0f;
                if (!CheckRentalRemain())
                {
                    IsShowMonsterRental = false;
                    Invoke("ReturnMonster", 30f);
                    ReturnMonster();
                }
            }
        }
        // Refreshes the one-time shop countdown every frame. If it expires on this frame,
        // OnCheckMonsterRental picks the banner that replaces it.
        if (packageShop != null && packageShop.IsActive && IsShowOneTimeBanner)
        {
            CheckTimeOneTimeShop();
            if (!IsShowOneTimeBanner)
            {
                OnCheckMonsterRental();
            }
        }
        if (seasonTime == ArenaSeasonTime.BATTLE_TIME)
        {
            // During battle time, the title text is refreshed and the local countdown decreases.
            // Once it reaches zero, CheckTimeArena recomputes the season state.
            if (tempTotalTime > 0f)
            {
                SetTextTitleTime();
                tempTotalTime -= Time.deltaTime;
            }
            else
            {
                CheckTimeArena(false);
            }
        }
        // Once the push-mission gate is met, the event badge is re-checked every 15 seconds. While
        // the enter-battle module is open, the timer stays at zero or below, so the check runs on
        // the first frame after the module closes.
        if (TimeToCheckEvent > 0f)
        {
            TimeToCheckEvent -= Time.deltaTime;
        }
        else if (!IsApplyPushMissionV2 && _isDoneMission4 || IsApplyPushMissionV2 && _isDoneMission13Ver2)
        {
            if (!IsShowModuleEnterBattle)
            {
                TimeToCheckEvent = 15f;
                CheckBadgeForEvent();
            }
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        SceneManager.Instance.MainMenuViewModel.Bage5StarGacha.Reset();
        PowerManager.Instance.EnableCheck();
        SceneManager.Instance.HideLoading();
        NativeHelper.TurnOnAutoLockDevice();
        // A scene switch deferred from a banner is handled first. If BannerController opens a
        // scene, every later pop-up check in AfterShow is skipped.
        if (isSwitchSceneDelay)
        {
            isSwitchSceneDelay = false;
            if (BannerController.OnHandleOpenScene(sceneName, sceneParam))
            {
                return;
            }
        }
        _isShowUnlockPVP = false;
        if (!TutorialService.IsTutorial())
        {
            // Uses the first mission flow's checks, or the V2 push-mission checks when V2 applies.
            if (!IsApplyPushMissionV2)
            {
                CheckMission();
            }
            else
            {
                CheckPushMissionNew();
            }
        }
        ShowPopupOrArrowGuild();
        // Coming back from battle, the screen fader is made transparent and its canvas disabled,
        // and the flag is cleared so this runs once.
        if (SceneManager.Instance.isBattleBack)
        {
            if (SceneManager.Instance.ScreenFaderImg != null)
            {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0f, 0f, 0f, 0f);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
            SceneManager.Instance.HideLoading();
            SceneManager.Instance.isBattleBack = false;
        }
        if (!TutorialService.IsTutorial())
        {
            UserMission firstMission;
            if (!IsApplyPushMissionV2)
            {
                firstMission = missionService.GetUserMission(GameDefine.MISSION_1);
            }
            else
            {
                firstMission = missionService.GetUserMission(GameDefine.MISSION_VER2_1);
            }
            // Once the first mission is DONE, login bonus pop-ups show, but only
            // when no gift list or pending mission is waiting.
            if (firstMission != null && firstMission.StatusType == MissionStatusTypeEnum.DONE)
            {
                if (listgift.Count == 0 && _preUserMission == null)
                {
                    OnCheckLoginBonus(true);
                }
                else if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty) && !SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true) && IsUnlockArena)
                {
                    // Arena training unlocks only for steps after TRAINING_TUTORIAL_A_STEP_1 up to
                    // and including TRAINING_TUTORIAL_A_STEP_3_1, and the guild arrow is hidden
                    // then.
                    TrainingArenaTutorialStageEnum currentStep = trainingArenaService.CurrentStep;
                    if (currentStep <= TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3_1 && currentStep > TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_1)
                    {
                        Debug.Log(" <color=#FFFF00> IsUnlockArenaTraining </color>= true");
                        IsUnlockArenaTraining = true;
                        IsShowArrowGuild = false;
                    }
                }
            }
            else if (firstMission == null)
            {
                // A user with no first-mission record also gets the login bonus check.
                OnCheckLoginBonus(true);
            }
            else
            {
                // The first mission exists but is not DONE: the screen is unblocked, login
                // notifications are cleared, and the new-user login stamp shows only if the first
                // stamp master entry is flagged as for a new user.
                SceneManager.Instance.HeaderViewModel.BlockScreen = false;
                loginService.ClearNotification();
                if (loginStampService.UserGetLoginBonusStampMaster.Count > 0 && loginStampService.UserGetLoginBonusStampMaster[0].IsNewUser)
                {
                    OnCheckLoginStamp();
                }
                else
                {
                    loginStampService.ClearNotification(false);
                }
                OnCheckLoginStampComeBack();
            }
            SceneManager.Instance.HeaderViewModel.OnCheckShowTutorial();
        }
        else
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
            Tutorial2.Instance.OnShowMypage();
        }
        // A pending push id is sent once and then cleared so it is not sent again on the next
        // show.
        if (SceneManager.sendPushToServer != null)
        {
            sendPushToServer(SceneManager.sendPushToServer);
            SceneManager.sendPushToServer = null;
        }
        SoundManager._Instance.PlayBgmHome();
        StartCoroutine(OnShowPanel(true));
        SceneManager.Instance.SkipShowSystemDialog = false;
        SceneManager.Instance.IsShowChangeDeviceDialog = false;
        SceneManager.Instance.CheckCacheSerialCodeResultInfo();
        SF.Get<RentalService>().CheckAutoReturnRental();
        // A queued module request is consumed once and reset to None.
        if (CurQuestEnum != QuestEnum.None)
        {
            ShowModuleMypage(CurQuestEnum);
            CurQuestEnum = QuestEnum.None;
        }
        SyncViewModel.IsForceCheckFreeSpace = false;
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_3, string.Empty))
        {
            CheckShowApealPOPUP();
        }
        // The one-time shop runs before the rental check, so OnCheckMonsterRental already sees
        // whether the one-time banner has taken the slot.
        CheckBannerOneTimeShop();
        OnCheckMonsterRental();
        CommonLogicManager.Instance.isShowHelperAndRequest = false;
        if (VersionControl.IsApplyPushMissionV2)
        {
            // The newbie gacha special shop is looked up only under V2 and only while its dialog
            // preference is unset. The newly available entry is preferred, and the unlock entry is
            // the fallback.
            bool isShownDialogGachaSpecialShop = SF.Get<UserPreferenceService>().GetBool("IsShowDialogGachaSpecialShop", false);
            if (!isShownDialogGachaSpecialShop)
            {
                UserSpecialShop = SF.Get<SpecialShopService>().IsHaveNewGachaNewbie();
                if (UserSpecialShop == null)
                {
                    UserSpecialShop = SF.Get<SpecialShopService>().GetSpecialGachaNewbieUnlock();
                }
            }
        }
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0, string.Empty))
        {
            UserPreference challengeMissionPreference = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION);
            if (challengeMissionPreference != null)
            {
                CheckChellengeMission();
            }
        }
        // App triggers are tracked from a coroutine so they do not run inside AfterShow itself.
        StartCoroutine(CheckAppTrigger());
    }

    /// <summary>
    /// Waits one frame, then goes through AppTriggerType in enum order, skipping NONE and
    /// CLEAR_TUTORIAL. It waits 100 frames before tracking each trigger, so the events are spaced
    /// about 100 frames apart.
    /// </summary>
    private IEnumerator CheckAppTrigger()
    {
        yield return null;
        CRMService crmService = SF.Get<CRMService>();
        foreach (AppTriggerType triggerType in Enum.GetValues(typeof(AppTriggerType)))
        {
            if (triggerType != AppTriggerType.NONE && triggerType != AppTriggerType.CLEAR_TUTORIAL)
            {
                for (int i = 0; i < 100; i++)
                {
                    yield return null;
                }
                crmService.TrackingAppTriggerEvent(triggerType, false);
            }
        }
    }

    /// <summary>
    /// Decides between the challenge mission dialog and the inline detail. When arena training is
    /// unlocked in this version, the show flag comes from the after-training preference and the
    /// dialog also requires ARENA_STEP_FIVE. Otherwise, the flag is the negation of
    /// IS_SHOW_CHALLENGE_MISSION, which defaults to true.
    /// </summary>
    public void CheckChellengeMission()
    {
        bool isShowChallengeMission = false;
        bool isArenaTrainingPassed = true;
        if (trainingArenaService.isThisVesionUnlockArenaTraining())
        {
            isShowChallengeMission = SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_AFTER_ARENA_TRAINING, false);
            isArenaTrainingPassed = trainingArenaService.CurrentStep >= TrainingArenaStepEnum.ARENA_STEP_FIVE;
        }
        else
        {
            isShowChallengeMission = !SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION, true);
        }
        List<string> pendingMissions = SF.Get<ChallengeMissionService>().GetPendingMissionsShowAni();
        List<string> pendingGroupMissions = SF.Get<ChallengeMissionService>().GetPendingGroupMissionsShowAni();
        // Pending mission or group-mission animations, or the show flag, lead to the dialog or the
        // unlock banner and return early. The detail panel and the gift arrow are updated only
        // when none of these apply.
        if (pendingMissions != null && pendingMissions.Count > 0 || pendingGroupMissions != null && pendingGroupMissions.Count > 0 || isShowChallengeMission)
        {
            if (isArenaTrainingPassed)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CHALLENGE_MISSION, null, null);
            }
            else
            {
                ShowBannerUnlockGachi(trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED, false);
            }
            return;
        }
        ShowChallengeMissionDetail();
        IsShowArrowChallengeMission = SF.Get<GiftboxService>().IsHaveChallengeGift();
    }

    /// <summary>
    /// Any value other than ShowBattle goes through the enter-battle flow.
    /// </summary>
    public void ShowModuleMypage(QuestEnum curQuestEnum)
    {
        if (curQuestEnum != QuestEnum.ShowBattle)
        {
            OnClickEnterBattle();
        }
        else
        {
            OnPanelBattleClick();
        }
    }

    public override void AfterHide()
    {
        base.AfterHide();
        UiTeamView.AfterHideUITeamView();
        SceneManager.Instance.HeaderViewModel.IsShowChangeDiamond = true;
        StartCoroutine(OnShowPanel(false));
        SceneManager.Instance.HideAllDialog();
        StopSearch();
        SF.Get<UserRentalService>().CheckUserRental();
    }

    public void sendPushToServer(string pushId)
    {
        Logger.Log("SendPushTypeToServer: " + pushId, string.Empty, string.Empty);
        APIPushOnClick api = new APIPushOnClick();
        api.Body = ParameterHelper.SendPushToServerParams(pushId);
        api.OnComplete = data =>
        {
            Logger.Log("SendPushTypeToServer OK: " + data, string.Empty, string.Empty);
        };
        api.OnErrorGUI = (apiRef, message) =>
        {
            Logger.Log("SendPushTypeToServer NOK: " + message, string.Empty, string.Empty);
        };
        api.Request();
    }

    /// <summary>
    /// IsShowReward is updated only when the gating mission (mission 3, or mission 8 of V2) is
    /// DONE. Otherwise it keeps its previous value.
    /// </summary>
    public void CheckShowReward()
    {
        UserMission userMission;
        if (!IsApplyPushMissionV2)
        {
            userMission = missionService.GetUserMission(GameDefine.MISSION_3);
        }
        else
        {
            userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_8);
        }
        if (userMission != null && userMission.StatusType == MissionStatusTypeEnum.DONE)
        {
            IsShowReward = areaService.CheckUserMulti();
        }
    }

    public void OnCheckShowDialogLearnSkill()
    {
        CheckMonsterSkill();
        CheckMonsterLearnSkill();
    }

    /// <summary>
    /// Rebuilds the list of monsters that have at least one unlocked skill waiting to be learned,
    /// in the order returned for the ATTRIBUTE sort.
    /// </summary>
    public void CheckMonsterSkill()
    {
        monsterLearnSkill.Clear();
        foreach (AppData.UserMonster monster in monsterService.GetList(MonsterService.UserMonsterSortEnum.ATTRIBUTE, null, false, null, null))
        {
            if (monster != null && monster.UnlockSkillList != null && monster.UnlockSkillList.Count > 0)
            {
                monsterLearnSkill.Add(monster);
            }
        }
    }

    /// <summary>
    /// Offers the first pending skill of the first listed monster and passes the current AnimSkill,
    /// then resets it to false. With nothing pending, it moves on to the PvP notification check for
    /// the active mission flow.
    /// </summary>
    public void CheckMonsterLearnSkill()
    {
        if (monsterLearnSkill.Count > 0)
        {
            skillToLearn = skillService.FindById(monsterLearnSkill[0].UnlockSkillList[0]);
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_QUEST, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnConfirmLearnSkill, OnCancelLearnSkill }), new object[] { monsterLearnSkill[0], skillToLearn, AnimSkill });
            AnimSkill = false;
        }
        else if (!IsApplyPushMissionV2)
        {
            CheckShowPvpNotify();
        }
        else
        {
            CheckPvpNotifyNew();
        }
    }

    public void OnConfirmLearnSkill(params object[] args)
    {
        // Leaves for the learn-skill scene with the same head monster and skill shown in the
        // dialog.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_LEARN_SKILL, new object[] { SceneLearnSkillViewModel.LearnSkillState.MyPage, monsterLearnSkill[0], skillToLearn });
    }

    public void OnCancelLearnSkill(params object[] args)
    {
        // Declining does not drop the skill. It opens a forget-confirmation dialog whose callbacks
        // either forget the skill or reopen the offer.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_DETAIL, DialogContext.CreateCallBacks(new BaseContext.Callback[] { ConfirmForgetSkill, CancelForgetSkill }), new object[] { GameDefine.FORGET_NEW_SKILL_MESS, skillToLearn });
    }

    public void CancelForgetSkill(params object[] args)
    {
        // Reopens the learn offer with animation turned off.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEW_SKILL_QUEST, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnConfirmLearnSkill, OnCancelLearnSkill }), new object[] { monsterLearnSkill[0], skillToLearn, false });
    }

    /// <summary>
    /// Removes the head skill, saves the monster, drops the monster once its list is empty, and
    /// re-offers with animation. A monster with skills [a, b] that forgets a keeps [b], so b is
    /// offered next.
    /// </summary>
    public void ConfirmForgetSkill(params object[] args)
    {
        monsterLearnSkill[0].UnlockSkillList.RemoveAt(0);
        monsterService.UpdateMonster(monsterLearnSkill[0].Id);
        if (monsterLearnSkill[0].UnlockSkillList.Count == 0)
        {
            monsterLearnSkill.RemoveAt(0);
        }
        AnimSkill = true;
        CheckMonsterLearnSkill();
    }

    public void OnClickNewsButton()
    {
        // While BlackNews is inactive, the click is logged and the news dialog opens. When it is
        // active and a fifth push mission is set, a blocked-news message is shown instead.
        // Otherwise, the click does nothing.
        if (!BlackNews.activeInHierarchy)
        {
            CountUserClickAction clickAction = new CountUserClickAction(CountUserClickAction.ClickTargetTypeEnum.NEWS, string.Empty);
            clickAction.Write();
            LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
            logBuilder.SetName("COUNT_USER_CLICK").Append("click_target_type", clickAction.ClickTargetType).Append("target_value", clickAction.TargetValue).Append("raw_value", clickAction.RawValue);
            LANBETOLog.LogEvent(logBuilder);
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEWS, DialogContext.CreateCallBacks(new BaseContext.Callback[] { CheckShowBadgeNews }), null);
        }
        else if (_pushMission5 != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_PUSH_MISSION, null, new object[] { GameDefine.BLOCK_NEWS_TITLE, string.Format(GameDefine.BLOCK_EDIT_TEAM_MSG, _pushMission5.PopupStartTitle), _pushMission5 });
        }
    }

    public void OnClickLobiButton()
    {
        string urlScheme = GameDefine.LobiUrlScheme();
        // Result 0 is logged as a web open and result 1 as an app open. Any other result is not
        // logged.
        int openResult = AndroidInterface.Instance.OpenApp(urlScheme, GameDefine.LobiUrlWeb());
        if (openResult == 0 || openResult == 1)
        {
            LANBETOLogBuilder logBuilder = new LANBETOLogBuilder();
            logBuilder.SetName("COUNT_USER_CLICK").Append("click_target_type", "LOBI");
            if (openResult == 0)
            {
                logBuilder.Append("target_value", "WEB").Append("raw_value", GameDefine.LobiUrlWeb());
            }
            else if (openResult == 1)
            {
                logBuilder.Append("target_value", "APP").Append("raw_value", urlScheme);
            }
            LANBETOLog.LogEvent(logBuilder);
        }
    }

    public void OnClickEnterBattle()
    {
        // A full monster box or skill box stops entry with its own dialog before any state
        // changes.
        if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX, null, new object[0]);
            return;
        }
        if (SF.Get<UserInfoService>().isSkillBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX, null, new object[0]);
            return;
        }
        IsShowArrow = false;
        // Saves the event badge state into the pre* fields before hiding the badges, so
        // CheckBadgeForEvent can restore it later.
        preShowBadgeCheck = IsShowQuestEventBadge;
        preShowTimeEvent = IsShowTimeEvent;
        IsShowQuestEventBadge = false;
        IsShowTimeEvent = false;
        // A cached push mission of a quest-clear, multi quest-clear or ticket type, with
        // next-mission display enabled, shows the start-mission dialog instead of the battle
        // module. The method returns here even if no mission is found for MissionId.
        if (_pushMissionCache != null
            && (_pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR || _pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_MULTI || _pushMissionCache.ConditionType == MissionConditionTypeEnum.USE_TICKET)
            && CommonLogicManager.Instance.ShowNextMission)
        {
            MasterMission mission = missionService.FindById(MissionId);
            if (mission != null)
            {
                if (!IsApplyPushMissionV2)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, DialogContext.CreateCallBacks(new BaseContext.Callback[] { CloseMission1 }), new object[] { mission });
                }
                else
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnClosePopupStartMission }), new object[] { mission });
                }
            }
            return;
        }
        // The guerrilla mission dialog is used only in the first mission flow. In every other
        // case, the enter-battle module opens directly.
        if (MissionGuerrilla != null && CommonLogicManager.Instance.ShowGuerrillaMission && !IsApplyPushMissionV2)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_START_MISSION, DialogContext.CreateCallBacks(new BaseContext.Callback[] { CloseMissionGuerrilla }), new object[] { MissionGuerrilla });
        }
        else
        {
            ActiveModuleEnterBattle(true);
        }
    }

    /// <summary>
    /// Sends the player by training arena step: the early A steps go to the arena opening scene,
    /// later tutorial steps go to training mode, and COMPLETED or any other step opens the battle
    /// dialog.
    /// </summary>
    public void OnPanelBattleClick()
    {
        if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX, null, new object[0]);
            return;
        }
        if (SF.Get<UserInfoService>().isSkillBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX, null, new object[0]);
            return;
        }
        switch (trainingArenaService.CurrentStep)
        {
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_1:
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_2:
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_OPEN, new object[0]);
                break;
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3:
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3_1:
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4:
            case TrainingArenaTutorialStageEnum.SELECTION_MATCHING:
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B:
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_2:
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_3:
            case TrainingArenaTutorialStageEnum.RANDOM_MATCHING:
            case TrainingArenaTutorialStageEnum.RANDOM_MATCHING_STEP2:
            case TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_C:
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_TRAINING_MODE, new object[] { true });
                break;
            case TrainingArenaTutorialStageEnum.COMPLETED:
            default:
                // Saves the arena time text, PvP badge and point display before hiding them.
                // OnCloseBattlePopup restores them when the dialog closes.
                preArenaTime = IsShowTextArenaTime;
                preShowBadgePvp = ShowPvpNotify;
                ShowPvpNotify = false;
                IsShowTextArenaTime = false;
                preShowPointArena = IsShowPointRemain;
                isShowPopUpBattle = true;
                IsShowPointRemain = false;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BATTLE, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnCloseBattlePopup }), new object[] { IsShowEffectUnlockGachi });
                break;
        }
    }

    /// <summary>
    /// Restores the values saved in OnPanelBattleClick. The PvP badge comes back only if the arena
    /// time text stays hidden, so the two are not shown together.
    /// </summary>
    public void OnCloseBattlePopup(params object[] args)
    {
        isShowPopUpBattle = false;
        IsShowEffectUnlockGachi = false;
        IsShowTextArenaTime = preArenaTime;
        IsShowPointRemain = preShowPointArena;
        if (!IsShowTextArenaTime)
        {
            ShowPvpNotify = preShowBadgePvp;
        }
    }

    public void CheckPvp()
    {
        OnShowGachiDialog();
    }
}
