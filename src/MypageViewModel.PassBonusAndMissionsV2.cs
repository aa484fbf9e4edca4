/*
 * Drives the My Page parts for the pass bonus, the growth packs, the battle button and the
 * version-2 push missions. The pass bonus banner is chosen from the buy status and config ids. The
 * banner prefab is loaded on demand and tracked in BannerPassBonus and currentMonPassObject. A
 * 15-second repeating timer runs while a continue reward counts down. Push-mission rewards are
 * shown as chained dialogs: CheckPushMissionNew opens them, and their close callbacks re-enter it,
 * sharing listgift, gottenRewardId and _preUserMission. Most dialogs set
 * HeaderViewModel.BlockScreen to true before opening and rely on their close callback to clear it.
 */
using UnityEngine;
using UnityEngine.UI;
using Foundation;
using System;
using System.Linq;
 
public partial class MypageViewModel : SceneContext
{
    /// <summary>
    /// check time pass bonus
    /// </summary>
    private void CheckTimePassBonus()
    {
        // Runs through InvokeRepeating every 15 seconds, started from CheckPassBonusBanner. With
        // no user pass bonus it changes nothing, and the repeat keeps running.
        var pass = passBonusService.GetUserPassBonus();
        if (pass != null)
        {
            // timeBuy is treated as a count of minutes. Over 60 it is shown in hours, otherwise in
            // minutes.
            var timeBuy = TimeHelper.RemainFullMinutesRental(pass.GetEndBuyContinue());
            // When the countdown reaches zero, the banner is re-evaluated for the new status and
            // the repeating check stops.
            if (timeBuy == 0)
            {
                CheckPassBonusBanner();
                CancelInvoke("CheckTimePassBonus");
                timeBuy = 0;
            }

            // The test is strictly greater, so exactly 60 shows as 60 minutes. With an integer
            // count, 125 shows as 2 hours because the remainder is dropped, and 45 shows as 45
            // minutes.
            if (timeBuy > 60)
            {
                TimeContinuePassBonus = string.Format(GameDefine.SCPECIAL_END_TIME, timeBuy / 60, GameDefine.STAMP_HOUR);
            }
            else
            {
                TimeContinuePassBonus = string.Format(GameDefine.SCPECIAL_END_TIME, timeBuy, GameDefine.STAMP_MINUTES);
            }
        }
    }

    /// <summary>
    /// Cancels any running countdown first, so calling this again never leaves an earlier
    /// InvokeRepeating running alongside a new one. Only the continue-reward branch below restarts
    /// it.
    /// </summary>
    public void CheckPassBonusBanner()
    {
        CancelInvoke("CheckTimePassBonus");
        // Cached in a field so the status stays available after this call.
        _statusPassBonus = passBonusService.GetBuyStatus();
        // Reset on every call. Only the continue-reward branch turns it back on.
        IsShowTimeBuyContinuePassBonus = false;
        if (_statusPassBonus != PassBonusBuyStatus.NONE)
        {
            // Stays false unless the AVAILABLE branch below sets it.
            IsBuyPassBonus = false;
            // A CurrentMonPassId of "0" makes AVAILABLE skip this branch. It then matches neither
            // later status test and ends in the final else, which hides the banner.
            if (_statusPassBonus == PassBonusBuyStatus.AVAILABLE &&
                SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().CurrentMonPassId != "0")
            {
                IsShowPassBonusBanner = true;
                IsBuyPassBonus = true;

                // The remaining days come from passBonusService.RemainDay() and are formatted
                // through GameDefine.PASS_BONUS_REMAIN.
                PassBonusRemain = string.Format(GameDefine.PASS_BONUS_REMAIN, passBonusService.RemainDay());
                // BannerPassBonus holds the id last requested, so repeated calls with the same id
                // do not reload or duplicate the prefab. It is set before the asynchronous load
                // finishes, so a load that returns null still records the id.
                if (BannerPassBonus !=
                    SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().CurrentMonPassId)
                {
                    BannerPassBonus =
                        SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().CurrentMonPassId;
                    // The callback destroys the previous banner instance before creating the new
                    // one, so currentMonPassObject holds at most one banner. This branch parents
                    // under CurrentPassBonusTransform; the others use BannerPassBonusTransform.
                    AssetBundleManager.Instance.LoadPrefab(
                        SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().CurrentMonPassId,
                        go =>
                        {
                            if (go != null)
                            {
                                if (currentMonPassObject != null)
                                {
                                    Destroy(currentMonPassObject);
                                }

                                currentMonPassObject = Instantiate(go);
                                currentMonPassObject.transform.SetParent(CurrentPassBonusTransform, false);
                                // SetParent with false keeps local coordinates relative to the new
                                // parent. The -12 y offset is then applied in that local space.
                                currentMonPassObject.transform.localPosition = new Vector3(0, -12f, 0);
                            }
                        }, null);
                }
            }
            else if (_statusPassBonus == PassBonusBuyStatus.CURRENT_NOT_BUY)
            {
                IsShowPassBonusBanner = true;
                // A pending continue reward switches to the countdown banner. The first
                // CheckTimePassBonus runs at once (0 delay) and then every 15 seconds.
                if (passBonusService.IsHaveContinueReward())
                {
                    // The method is invoked by its string name, so renaming CheckTimePassBonus
                    // silently stops the countdown. The same name is used in both CancelInvoke
                    // calls.
                    InvokeRepeating("CheckTimePassBonus", 0f, 15f);
                    IsShowTimeBuyContinuePassBonus = true;

                    if (BannerPassBonus !=
                        SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().MonpassBannerCountTime)
                    {
                        BannerPassBonus = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>()
                            .MonpassBannerCountTime;
                        AssetBundleManager.Instance.LoadPrefab(
                            SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>()
                                .MonpassBannerCountTime,
                            go =>
                            {
                                if (go != null)
                                {
                                    if (currentMonPassObject != null)
                                    {
                                        Destroy(currentMonPassObject);
                                    }

                                    currentMonPassObject = Instantiate(go);
                                    currentMonPassObject.transform.SetParent(BannerPassBonusTransform, false);
                                    currentMonPassObject.transform.localPosition = new Vector3(0, -12f, 0);
                                }
                            }, null);
                    }
                }
                else
                {
                    // Without a continue reward, the old-pass banner is used. If OldMonPassId is
                    // "0", the banner stays visible but no prefab is requested.
                    if (BannerPassBonus !=
                        SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().OldMonPassId &&
                        SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().OldMonPassId != "0")
                    {
                        BannerPassBonus = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>()
                            .OldMonPassId;
                        AssetBundleManager.Instance.LoadPrefab(
                            SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().OldMonPassId,
                            go =>
                            {
                                if (go != null)
                                {
                                    if (currentMonPassObject != null)
                                    {
                                        Destroy(currentMonPassObject);
                                    }

                                    currentMonPassObject = Instantiate(go);
                                    currentMonPassObject.transform.SetParent(BannerPassBonusTransform, false);
                                    currentMonPassObject.transform.localPosition = new Vector3(0, -12f, 0);
                                }
                            }, null);
                    }
                }
            }
            else if (_statusPassBonus == PassBonusBuyStatus.NOT_ANY_BUY &&
                     SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().NewMonPassId != "0")
            {
                // Reached only for NOT_ANY_BUY with a NewMonPassId other than "0"; it loads the
                // new-pass prefab the same way.
                IsShowPassBonusBanner = true;

                if (BannerPassBonus !=
                    SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().NewMonPassId)
                {
                    BannerPassBonus = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().NewMonPassId;
                    AssetBundleManager.Instance.LoadPrefab(
                        SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().NewMonPassId,
                        go =>
                        {
                            if (go != null)
                            {
                                if (currentMonPassObject != null)
                                {
                                    Destroy(currentMonPassObject);
                                }

                                currentMonPassObject = Instantiate(go);
                                currentMonPassObject.transform.SetParent(BannerPassBonusTransform, false);
                                currentMonPassObject.transform.localPosition = new Vector3(0, -12f, 0);
                            }
                        }, null);
                }
            }
            else
            {
                // Covers AVAILABLE or NOT_ANY_BUY whose config id is "0", and any other non-NONE
                // status.
                IsShowPassBonusBanner = false;
            }
        }
        else
        {
            IsShowPassBonusBanner = false;
        }

        // Runs after every branch, including NONE, so the gacha special shop banner is rechecked
        // whenever the pass banner is.
        TopPanelModule.CheckBannerGachaSpecialShop();
    }

    /// <summary>
    /// check pass bonus expired
    /// </summary>
    public void CheckExpiredPassBonus()
    {
        // The expiry dialog gets the shop package as its only argument. Closing it leads to
        // OnCloseBuyExpiredPassBonus.
        if (passBonusService.CheckNotifyExpired())
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_EXPIRED_PASS_BONUS,
                DialogContext.CreateCallBacks(new BaseContext.Callback(OnCloseBuyExpiredPassBonus)),
                new object[] { SF.Get<PassBonusService>().GetShopPackagePassBonus() });
        }
    }

    public void OnCloseBuyExpiredPassBonus(params object[] args)
    {
        // Clears the continue flag and unblocks the screen. The banner is recomputed only when
        // neither the one-time banner nor the monster rental is showing; otherwise it is hidden.
        CommonLogicManager.Instance.IsShowContinuePassBonus = false;
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        if (!IsShowOneTimeBanner && !IsShowMonsterRental)
        {
            CheckPassBonusBanner();
        }
        else
        {
            IsShowPassBonusBanner = false;
        }
    }

    public void OnShowDialogStatusPassBonus(params object[] args)
    {
        // A null bought pass, or a TYPE_TWO pass, takes the else path. That path opens the
        // two-monster dialog and passes the possibly null pass as its argument.
        var passBonus = passBonusService.BoughtPassBonus();
        if (passBonus != null && passBonus.MasterPassBonus.PassBonusType != MonpassTypeEnum.TYPE_TWO)
        {
            // Single-monster passes open as a priority dialog. Its second callback opens the
            // monster details.
            SceneManager.Instance.ShowPriorityCustomDialog(
                ContextEnum.DIALOG_STATUS_PASS_BONUS, DialogContext.CreateCallBacks(
                    new BaseContext.Callback(OnCloseDialogStatusPassBonus),
                    new BaseContext.Callback(OnShowDetailsMonsterPassBonus)), new object[] {passBonus});
        }
        else
        {
            // Type-two passes open a normal dialog with one detail callback per monster choice.
            SceneManager.Instance.ShowCustomDialog(
                ContextEnum.DIALOG_STATUS_PASS_BONUS_TYPE_2, DialogContext.CreateCallBacks(
                    new BaseContext.Callback(OnCloseDialogStatusPassBonus),
                    new BaseContext.Callback(OnShowDetailsMonster1PassBonus),
                    new BaseContext.Callback(OnShowDetailsMonster2PassBonus)), new object[] {passBonus});
        }
    }

    /// <summary>
    /// Closing the status dialog needs no follow-up.
    /// </summary>
    public void OnCloseDialogStatusPassBonus(params object[] args)
    {
    }

    public void OnShowDetailsMonsterPassBonus(params object[] args)
    {
        // Reads BannerPassBonus(), not BoughtPassBonus(). The detail dialog receives the monster
        // info id and true.
        var passBonus = SF.Get<PassBonusService>().BannerPassBonus();
        if (passBonus != null)
        {
            SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_INFO_PASS_BONUS,
                DialogContext.CreateCallBacks(
                    new BaseContext.Callback(OnCloseDialogDetailMonster)), new object[] {passBonus.MasterPassBonus.MonsterInfoId, true});
        }
    }

    public void OnShowDetailsMonster1PassBonus(params object[] args)
    {
        // For type-two passes, the first monster choice is taken from the user's pass bonus
        // record.
        var passBonus = SF.Get<PassBonusService>().GetUserPassBonus();
        if (passBonus != null)
        {
            SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_INFO_PASS_BONUS,
                DialogContext.CreateCallBacks(
                    new BaseContext.Callback(OnCloseDialogDetailMonster)), new object[] {passBonus.MonsterChoiceOne, true});
        }
    }

    public void OnShowDetailsMonster2PassBonus(params object[] args)
    {
        // Same as the first choice, but it shows MonsterChoiceTwo.
        var passBonus = SF.Get<PassBonusService>().GetUserPassBonus();
        if (passBonus != null)
        {
            SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_INFO_PASS_BONUS,
                DialogContext.CreateCallBacks(
                    new BaseContext.Callback(OnCloseDialogDetailMonster)), new object[] {passBonus.MonsterChoiceTwo, true});
        }
    }

    /// <summary>
    /// Closing any monster detail reopens the status dialog. The status dialog re-reads
    /// BoughtPassBonus, so it can switch type if the purchase changed.
    /// </summary>
    public void OnCloseDialogDetailMonster(params object[] args)
    {
        OnShowDialogStatusPassBonus();
    }

    /// <summary>
    /// Sets IsBlockBattle and the battle button's enabled state. It is called from
    /// CheckPushMissionNew with the final-mission flag as _unlockBattle.
    /// </summary>
    public void CheckStatusBtnBattle(AppData.UserMission _mission, bool _unlockBattle)
    {
        // check mission
        if (IsAfterLockFeature && !IsApplyPushMissionV2)
        {
            // After the lock feature, and without push mission V2, the caller's mission is
            // replaced by the evolution mission.
            _mission = missionService.GetUserMission(GameDefine.MISSION_EVOLUTION_MONSTER);
        }

        // Blocks battle while the mission exists and is not completed. It also blocks in the
        // version window when the never-entered-guild preference is still true; that preference
        // defaults to true when unset.
        if ((_mission != null && _mission.StatusType != MissionStatusTypeEnum.COMPLETED)
            || (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0) &&
                SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true)))
        {
            IsBlockBattle = true;
            // has mission
            BtnBattle.enabled = false;
        }
        else if (!_unlockBattle)
        {
            if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0) && SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
            {
                return;
            }

            // Unblocking only happens when _unlockBattle is false. When it is true and the block
            // test fails, neither branch runs and the button keeps its state.
            SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, true);
            IsBlockBattle = false;
            // finish mission
            BtnBattle.enabled = true;
            // The PvP notification is checked only after battle is re-enabled.
            CheckPvPNotify();
        }
    }

    /// <summary>
    /// shop growth pack
    /// </summary>
    public void OnCheckShowGrowthPack()
    {
        // The gate mission depends on the push-mission version: MISSION_4 for the old flow,
        // MISSION_VER2_5 for V2. CheckRewardGrowthPack repeats the same gate.
        if (!IsApplyPushMissionV2)
        {
            if (!passBonusService.IsClearMission(GameDefine.MISSION_4))
            {
                return;
            }
        }
        else if (!passBonusService.IsClearMission(GameDefine.MISSION_VER2_5))
        {
            return;
        }

        // Opens one purchase dialog per recommended pack. Only the last index gets
        // OnCloseLastBuyGrowthPack, which goes on to check rewards. For example, with three packs,
        // indices 0 and 1 only unblock the screen and index 2 also checks rewards. An empty list
        // opens nothing and starts no reward check.
        var listData = growthPackService.GetListRecommend();
        for (var i = 0; i < listData.Count; i++)
        {
            if (i == listData.Count - 1)
            {
                SceneManager.Instance.HeaderViewModel.BlockScreen = true;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_GROWTH_PACK,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(OnCloseLastBuyGrowthPack)),
                    new object[] {listData[i]});
            }
            else
            {
                SceneManager.Instance.HeaderViewModel.BlockScreen = true;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_GROWTH_PACK,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(OnCloseBuyGrowthPack)),
                    new object[] {listData[i]});
            }
        }
    }

    public void OnCloseBuyGrowthPack(params object[] args)
    {
        // Closing a non-final pack dialog only releases the screen block.
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
    }

    public void OnCloseLastBuyGrowthPack(params object[] args)
    {
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        // After the last purchase dialog closes, rewards are checked through the same mission
        // gate.
        CheckRewardGrowthPack();
    }

    /// <summary>
    /// check reward growth pack
    /// </summary>
    public void CheckRewardGrowthPack()
    {
        if (!IsApplyPushMissionV2)
        {
            if (!passBonusService.IsClearMission(GameDefine.MISSION_4))
            {
                return;
            }
        }
        else if (!passBonusService.IsClearMission(GameDefine.MISSION_VER2_5))
        {
            return;
        }

        // Passes false, so the first reward dialog opens as a normal dialog rather than a priority
        // one.
        CheckHaveGrowthPackReward(false);
    }

    /// <summary>
    /// Shows one reward dialog while CheckReward yields a current reward. Each receive callback
    /// claims the reward and calls back here with true, so pending rewards chain as priority
    /// dialogs until none is left.
    /// </summary>
    private void CheckHaveGrowthPackReward(bool isCallBack = false)
    {
        var rewardResult = growthPackService.CheckReward();
        if (rewardResult != null && rewardResult.CurReward != null)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = true;
            if (isCallBack)
            {
                SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_REWARD_GROWTH_PACK,
                    DialogContext.CreateCallBacks(
                        new BaseContext.Callback(OnReceiveRewardGrowthPack)), new object[] {rewardResult});
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_GROWTH_PACK,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(OnReceiveRewardGrowthPack)),
                    new object[] {rewardResult});
            }
        }
    }

    private void OnReceiveRewardGrowthPack(params object[] args)
    {
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        // Expects the dialog to return at least one argument. A value that is not a RewardResult
        // casts to null, skips the claim, and still rechecks.
        var rewardResult = args[0] as GrowthPackService.RewardResult;
        if (rewardResult != null)
        {
            growthPackService.ReceiveReward(rewardResult);
        }

        // The recheck opens the next pending reward as a priority dialog, or stops when
        // CheckReward has none.
        CheckHaveGrowthPackReward(true);
    }

    public void CheckShowPvpNotify()
    {
        // The gating mission depends on the lock feature: MISSION_5 before it, the evolution
        // mission after it.
        AppData.UserMission userMisson;
        if (!IsAfterLockFeature)
        {
            userMisson = missionService.GetUserMission(GameDefine.MISSION_5);
        }
        else
        {
            userMisson = missionService.GetUserMission(GameDefine.MISSION_EVOLUTION_MONSTER);
        }

        // A completed gating mission proceeds to the PvP check.
        if (userMisson != null && userMisson.StatusType == MissionStatusTypeEnum.COMPLETED)
        {
            CheckPvp();
        }
        else
        {
            // _isShowUnlockPVP is set when the mission VER2_5 reward is received. While it is set,
            // the screen stays blocked for the unlock sequence.
            if (!_isShowUnlockPVP)
            {
                SceneManager.Instance.HeaderViewModel.BlockScreen = false;
            }
            // The special reward dialog is shown whenever the gating mission is missing or not
            // completed.
            OnShowSpecialRewardDialog();
        }
    }

    /// <summary>
    /// Check Show PvP Notify ver2
    /// </summary>
    public void CheckPvpNotifyNew()
    {
        // The V2 counterpart of CheckShowPvpNotify, gated on MISSION_VER2_18 alone.
        var userMisson = missionService.GetUserMission(GameDefine.MISSION_VER2_18);
        if (userMisson != null && userMisson.StatusType == MissionStatusTypeEnum.COMPLETED)
        {
            CheckPvp();
        }
        else
        {
            if (!_isShowUnlockPVP)
            {
                SceneManager.Instance.HeaderViewModel.BlockScreen = false;
            }
            OnShowSpecialRewardDialog();
        }
    }

    /// <summary>
    /// Check Push Mission
    /// </summary>
    public void CheckPushMissionNew()
    {
        // Clears the current mission id and the first footer arrow before recomputing both.
        MissionId = string.Empty;
        SceneManager.Instance.MainMenuViewModel.FooterButtons[0].ShowArrow(false);
        // listgift is replaced on every call. gottenRewardId persists between calls, so each
        // completed mission opens its reward dialog only once, even though this method re-runs
        // from dialog callbacks.
        listgift = missionService.GetCompletedPushMission();
        var isFinalMission = false;
        foreach (var gift in listgift)
        {
            if (!gottenRewardId.Contains(gift.Id))
            {
                gottenRewardId.Add(gift.Id);
                // A My Page mission makes the next-mission branch below run on this call.
                if (gift.SceneType == SceneTypeEnum.MY_PAGE)
                {
                    CommonLogicManager.Instance.ShowNextMission = true;
                }

                // Mission 2 closes into OnEndQuestVer2; every other mission closes into
                // OnReceiveGiftVer2.
                if (gift.Id == GameDefine.MISSION_VER2_2)
                {
                    SceneManager.Instance.HeaderViewModel.BlockScreen = true;
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_MISSION,
                        DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndQuestVer2)), new object[] {gift});
                }
                else
                {
                    // Mission 13 unlocks footers 2, 5 and 3 and marks this pass as final. The
                    // final flag is later handed to CheckStatusBtnBattle.
                    if (gift.Id == GameDefine.MISSION_VER2_13)
                    {
                        isFinalMission = true;
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(false);
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false);
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false);
                    }
                    else if (gift.Id == GameDefine.MISSION_VER2_5)
                    {
                        // Mission 5 hides the mission markers, enables the quest button and
                        // unlocks footers 1 and 4.
                        foreach (var missionNo in MissionNo1)
                        {
                            missionNo.SetActive(false);
                        }

                        BtnQuest.interactable = true;
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false);
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[4].LockButton(false);
                    }
                    else if (gift.Id == GameDefine.MISSION_VER2_10)
                    {
                        foreach (var missionNo in MissionNo1)
                        {
                            missionNo.SetActive(false);
                        }

                        BtnQuest.interactable = true;
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(false);
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false);
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false);
                    }

                    SceneManager.Instance.HeaderViewModel.BlockScreen = true;
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_MISSION,
                        DialogContext.CreateCallBacks(new BaseContext.Callback(OnReceiveGiftVer2)),
                        new object[] {gift});
                }
            }
        }

        // Booking stays locked until mission 13 is completed. The master mission is kept in
        // _pushMission13.
        var userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_13);
        if (userMission != null)
        {
            _pushMission13 = userMission.MasterMission;
            if (userMission.StatusType != MissionStatusTypeEnum.COMPLETED)
            {
                LockBooking(true);
            }
            else
            {
                LockBooking(false);
            }
        }

        userMission = missionService.GetUserMission(GameDefine.MISSION_VER2_18);
        if (userMission != null)
        {
            // Mission 18 drives the battle button. Once it is complete, the intro popups and the
            // very-hard and gachi unlock banners are shown.
            CheckStatusBtnBattle(userMission, isFinalMission);
            if (userMission.StatusType == MissionStatusTypeEnum.COMPLETED)
            {
                CheckShowListPopupIntroduceGame(false);

                ShowBannerUnlockEventVeryHard();

                ShowBannerUnlockGachi(
                    trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED, true);
            }
        }

        // Runs after the gift loop. While mission 5 is incomplete, it relocks footers 2, 5 and 3
        // and locks news, even if the loop just unlocked them.
        var missionFive = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
        if (missionFive != null && missionFive.StatusType != MissionStatusTypeEnum.COMPLETED)
        {
            _pushMission5 = missionFive.MasterMission;
            SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);
            LockNews(true);
        }

        // A completed mission 9 starts the room search.
        var missionNine = missionService.GetUserMission(GameDefine.MISSION_VER2_9);
        if (missionNine != null && missionNine.StatusType == MissionStatusTypeEnum.COMPLETED)
        {
            SearchRoom();
        }

        // Null when no pre-completed mission is pending; the start dialog is then skipped.
        _preUserMission = missionService.PrecompletedPushMission.Values.FirstOrDefault();
        // No gifts with a pending pre-completed mission opens the start-mission dialog and
        // returns. Gifts plus a pre-mission returns early, and OnReceiveGiftVer2 re-runs this
        // method afterwards. Only the other cases reach the arrow logic.
        if (listgift.Count == 0)
        {
            if (_preUserMission != null)
            {
                SceneManager.Instance.HeaderViewModel.BlockScreen = true;
                SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_START_MISSION,
                    DialogContext.CreateCallBacks(new BaseContext.Callback(OnReceiveRewardVer2)),
                    new object[] {_preUserMission});
                return;
            }
        }
        else if (listgift.Count > 0 && _preUserMission != null)
        {
            return;
        }

        // ShowNextMission picks the next-mission branch. The else branch also stores the mission
        // in _pushMasterMission.
        if (CommonLogicManager.Instance.ShowNextMission)
        {
            AppData.MasterMission nextMission =
                missionService.CheckPushMission(SceneTypeEnum.MY_PAGE);
            if (nextMission != null)
            {
                MissionId = nextMission.Id;
                _pushMissionCache = nextMission;
                // Mission 1 points the arrow unless the enter-battle module is showing, and locks
                // footer 1.
                if (nextMission.Id == GameDefine.MISSION_VER2_1)
                {
                    if (!IsShowModuleEnterBattle)
                    {
                        IsShowArrow = true;
                    }

                    SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(true);
                }
                else if (nextMission.Id == GameDefine.MISSION_VER2_2 ||
                         MissionId == GameDefine.MISSION_VER2_5 || MissionId == GameDefine.MISSION_VER2_10 ||
                         MissionId == GameDefine.MISSION_VER2_12 || MissionId == GameDefine.MISSION_VER2_13)
                {
                    // MissionId equals nextMission.Id here, so the mixed tests are equivalent.
                    // With gifts pending, only mission 2 locks footer 1. With none pending,
                    // footers 2, 5 and 3 are locked, footer 1 is opened with an arrow, and
                    // ShowNextMission is cleared, so the next call takes the else branch.
                    if (listgift.Count > 0 && nextMission.Id == GameDefine.MISSION_VER2_2)
                    {
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(true);
                    }
                    else if (listgift.Count == 0)
                    {
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);
                        if (nextMission.Id == GameDefine.MISSION_VER2_2)
                        {
                            // Only mission 2 passes the extra true argument when unlocking footer
                            // 1.
                            SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false, true);
                        }
                        else
                        {
                            SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false);
                        }

                        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].ShowArrow(true);
                        foreach (var missionNo in MissionNo1)
                        {
                            missionNo.SetActive(true);
                        }

                        CommonLogicManager.Instance.ShowNextMission = false;
                        BtnQuest.interactable = false;
                    }
                }
                else if (_pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR ||
                         _pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_MULTI ||
                         _pushMissionCache.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_EVENT_INIT)
                {
                    // For quest-clear conditions, the arrow appears only when no gifts are pending
                    // and the battle module is hidden.
                    if (listgift.Count == 0 && !IsShowModuleEnterBattle)
                    {
                        IsShowArrow = true;
                    }
                }

                // Runs after the branches above, so mission 11 always ends with footers 2, 5 and 3
                // unlocked.
                if (nextMission.Id == GameDefine.MISSION_VER2_11)
                {
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(false);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false);
                }
            }
        }
        else
        {
            AppData.MasterMission missionCurrent =
                missionService.CheckPushMission(SceneTypeEnum.MY_PAGE);
            if (missionCurrent != null)
            {
                _pushMasterMission = missionCurrent;
                MissionId = missionCurrent.Id;
                _pushMissionCache = missionCurrent;
                // Unlike the next-mission branch, this lock ignores listgift. Missions 1, 2, 3, 4,
                // 10, 12 and 13 keep footers 2, 5 and 3 locked.
                if (MissionId == GameDefine.MISSION_VER2_1 || MissionId == GameDefine.MISSION_VER2_2 ||
                    MissionId == GameDefine.MISSION_VER2_3
                    || MissionId == GameDefine.MISSION_VER2_4 ||
                    MissionId == GameDefine.MISSION_VER2_10 || MissionId == GameDefine.MISSION_VER2_12 ||
                    MissionId == GameDefine.MISSION_VER2_13)
                {
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);
                }

                if (MissionId == GameDefine.MISSION_VER2_1)
                {
                    if (!IsShowModuleEnterBattle)
                    {
                        IsShowArrow = true;
                    }

                    SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(true);
                }
                else if (_pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR ||
                         _pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_MULTI ||
                         _pushMissionCache.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_EVENT_INIT)
                {
                    // The arrow shows for quest-clear conditions whenever the battle module is
                    // hidden.
                    if (!IsShowModuleEnterBattle)
                    {
                        IsShowArrow = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Close callback for mission 2. It re-enables the quest button, hides the markers and shows
    /// the arrow.
    /// </summary>
    public void OnEndQuestVer2(params object[] args)
    {
        BtnQuest.interactable = true;
        foreach (var missionNo in MissionNo1)
        {
            missionNo.SetActive(false);
        }

        IsShowArrow = true;
        // DelaysAfterGift starts only when gifts were listed and no pre-completed mission is
        // waiting.
        if (listgift.Count > 0 && _preUserMission == null)
        {
            StartCoroutine(DelaysAfterGift(false));
        }

        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
    }

    public void OnReceiveGiftVer2(params object[] args)
    {
        // args[0] must be an AppData.MasterMission whose Id parses as an integer. For example, Id
        // "3" is below 4, so it relocks footers 2, 5 and 3.
        if (args != null && args.Length > 0)
        {
            var quest = args[0] as AppData.MasterMission;
            if (int.Parse(quest.Id) < 4)
            {
                SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);
            }

            // Mission 1 hides quest access and opens footer 1 with the extra true argument. This
            // sends the player through the footer.
            if (quest.Id == GameDefine.MISSION_VER2_1)
            {
                foreach (var missionNo in MissionNo1)
                {
                    missionNo.SetActive(true);
                }

                CommonLogicManager.Instance.ShowNextMission = false;
                BtnQuest.interactable = false;
                SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false, true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[1].ShowArrow(true);
            }
            else if (quest.Id == GameDefine.MISSION_VER2_5)
            {
                // Because this test comes first, mission 5 takes this path and not the arrow list
                // below. Setting _isShowUnlockPVP keeps the screen blocked at the end of this
                // method.
                _isShowUnlockPVP = true;
                OnShowUnLockGacha();
            }
            else if (quest.Id == GameDefine.MISSION_VER2_3 || quest.Id == GameDefine.MISSION_VER2_5
                                                           || quest.Id == GameDefine.MISSION_VER2_6 ||
                                                           quest.Id == GameDefine.MISSION_VER2_7
                                                           || quest.Id == GameDefine.MISSION_VER2_8 ||
                                                           quest.Id == GameDefine.MISSION_VER2_10)
            {
                IsShowArrow = true;
            }
            else if (quest.Id == GameDefine.MISSION_VER2_4 || quest.Id == GameDefine.MISSION_VER2_9
                                                           || quest.Id == GameDefine.MISSION_VER2_11 ||
                                                           quest.Id == GameDefine.MISSION_VER2_12)
            {
                // Missions 4, 9, 11 and 12 lock footers 2, 5 and 3 and guide the player to footer
                // 1 with an arrow.
                foreach (var missionNo in MissionNo1)
                {
                    missionNo.SetActive(true);
                }

                CommonLogicManager.Instance.ShowNextMission = false;
                BtnQuest.interactable = false;
                SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[1].ShowArrow(true);
            }
            else if (quest.Id == GameDefine.MISSION_VER2_13)
            {
                // Mission 13 suppresses the stamina intro, reports the finish through AppsFlyer
                // and unlocks the footers.
                userPreferenceService.SetBool(GameDefine.NOT_SHOW_INTRO_STAMINA, true);
                AppsFlyerTracking.FinishMission13();
                BtnQuest.interactable = true;
                foreach (var missionNo in MissionNo1)
                {
                    missionNo.SetActive(false);
                }

                IsShowArrow = true;
                SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(false);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false);
            }
            else if (quest.Id == GameDefine.MISSION_VER2_18)
            {
                // Mission 18 passes true to the intro popup check, where CheckPushMissionNew
                // passes false.
                CheckShowListPopupIntroduceGame(true);

                ShowBannerUnlockEventVeryHard();

                ShowBannerUnlockGachi(
                    trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED, true);

                foreach (var missionNo in MissionNo1)
                {
                    missionNo.SetActive(false);
                }

                SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(false);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false);
            }

            if (quest.SceneType == SceneTypeEnum.MENU_MONSTER)
            {
                // Monster-menu missions flag the next mission for the monster box.
                CommonLogicManager.Instance.ShowNextMissionMonsterBox = true;
            }

            if (_preUserMission != null && !ShowBattleFake)
            {
                // Re-running lets the pending pre-completed mission open its start dialog.
                // Already-shown gifts are skipped through gottenRewardId.
                CheckPushMissionNew();
            }

            // listgift may have been refreshed by the re-run above. DelaysAfterGift starts only
            // when this is the last listed gift, mission 5 is complete and this gift is not
            // mission 5. For gifts [3, 4], closing 3 does nothing here and closing 4 starts it.
            var missionFive = missionService.GetUserMission(GameDefine.MISSION_VER2_5);
            if (missionFive != null && missionFive.StatusType == MissionStatusTypeEnum.COMPLETED
                                    && quest.Id != GameDefine.MISSION_VER2_5 && listgift.Count > 0 &&
                                    listgift[listgift.Count - 1].Id == quest.Id)
            {
                StartCoroutine(DelaysAfterGift(false));
            }
        }

        if (!_isShowUnlockPVP)
        {
            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        }
    }

    /// <summary>
    /// Closing the start-mission dialog completes the pre-completed mission, then shows its reward
    /// as a priority dialog. _preUserMission must be non-null here.
    /// </summary>
    public void OnReceiveRewardVer2(params object[] args)
    {
        missionService.CheckCompleteMission(_preUserMission.ConditionType, _preUserMission.Id, null);
        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_REWARD_MISSION,
            DialogContext.CreateCallBacks(new BaseContext.Callback(OnReceiveRewardCompleteVer2)),
            new object[] {_preUserMission});
    }

    public void OnReceiveRewardCompleteVer2(params object[] args)
    {
        if (_preUserMission != null && _preUserMission.Id == GameDefine.MISSION_VER2_13)
        {
            // Completing mission 13 this way also suppresses the stamina intro, matching
            // OnReceiveGiftVer2.
            userPreferenceService.SetBool(GameDefine.NOT_SHOW_INTRO_STAMINA, true);
        }

        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        // The re-run refreshes listgift and _preUserMission. The delay coroutine starts only when
        // both are empty afterwards.
        CheckPushMissionNew();
        if (listgift.Count == 0 && _preUserMission == null)
        {
            StartCoroutine(DelaysAfterGift(false));
        }
    }

    /// <summary>
    /// Locking shows the overlay, greys the text to 0.4 and clears IsBookingEventOntime. The button
    /// is disabled only without push mission V2. Unlocking always re-enables the button and whitens
    /// the text, but leaves IsBookingEventOntime unchanged.
    /// </summary>
    public void LockBooking(bool locking)
    {
        if (locking)
        {
            BlockBooking.SetActive(true);
            if (!VersionControl.IsApplyPushMissionV2)
            {
                BtnBooking.enabled = false;
            }

            TextBooking.color = new Color(0.4f, 0.4f, 0.4f, 1f);
            IsBookingEventOntime = false;
        }
        else
        {
            BlockBooking.SetActive(false);
            BtnBooking.enabled = true;
            TextBooking.color = new Color(1f, 1f, 1f, 1f);
        }
    }
}
