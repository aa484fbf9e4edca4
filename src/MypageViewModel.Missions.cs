//========================================
// 目的: マイページのビューモデル
//========================================

using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using System.Text;
using System;

/// <summary>
/// マイページのビューモデル
/// </summary>
public partial class MypageViewModel : SceneContext
{
    public void OnShowGachiDialog()
    {
        // All three conditions must hold (battle-time window, arena unlocked, training stage
        // COMPLETED) before any time-window dialog is considered. Otherwise only the arena battle
        // image is refreshed in the else branch.
        ArenaSeasonTime status = arenaService.GetArenaSeasonTime();
        if (status == ArenaSeasonTime.BATTLE_TIME && IsUnlockArena && trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED)
        {
            // The current index is -1 outside a battle window and 0 or more inside one. The next
            // index is -1 when no upcoming window is reported. Both are compared below with values
            // kept on CommonLogicManager.Instance, which lets each window's dialog appear only
            // once.
            var curentIndex = this.arenaService.CheckCurrentGachiTime();
            var nextIndex = this.arenaService.CheckNextGachiTime();
            var textGachi = this.arenaService.GetGachiString();

            // Updates the shared text only when it differs, so repeated calls leave an unchanged
            // value alone.
            if (CommonLogicManager.Instance.Gachi_String != textGachi)
            {
                CommonLogicManager.Instance.Gachi_String = textGachi;
            }

            if (curentIndex >= 0)
                this.IsInBattleTime = true;
            else
                this.IsInBattleTime = false;

            // Runs after IsInBattleTime is set, so the battle image reflects the state just
            // computed.
            this.CheckShowImageBattleForArena();

            // Shows the in-window dialog once per window. Example: stored CurGachiIndex 1 and
            // current index 2 gives the dialog and stores 2, and a later call with index 2 shows
            // nothing.
            if (CommonLogicManager.Instance.CurGachiIndex != curentIndex && curentIndex != -1 && this.IsInBattleTime)
            {
                CommonLogicManager.Instance.CurGachiIndex = curentIndex;
                // Resetting the stored next index to -1 means that when this window ends and an
                // upcoming index appears, it differs from the stored value. The pre-window dialog
                // can then show again.
                CommonLogicManager.Instance.NextGachiIndex = -1;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHI_TIME,
                                                       DialogContext.CreateCallBacks(new BaseContext.Callback(
                        OnCloseGachi)), new object[] { this.IsInBattleTime });

            }
            else if (CommonLogicManager.Instance.NextGachiIndex != nextIndex && nextIndex != -1 && !this.IsInBattleTime)
            {
                // The mirror case outside a window. For example, with current -1, next 3 and
                // stored next -1, the dialog is shown and 3 is stored, while the current index is
                // cleared so the next window's in-window dialog will fire.
                CommonLogicManager.Instance.CurGachiIndex = -1;
                CommonLogicManager.Instance.NextGachiIndex = nextIndex;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHI_TIME,
                                                       DialogContext.CreateCallBacks(new BaseContext.Callback(
                        OnCloseGachi)), new object[] { this.IsInBattleTime });
            }
        }
        else
        {
            this.CheckShowImageBattleForArena();
        }

        // Unity calls the named method immediately and then once a second until cancelled. The
        // method is looked up by its string name, so renaming it stops the calls without a compile
        // error.
        this.InvokeRepeating("CheckShowBadgeHeroesChallenge", 0f, 1f);

        // Runs on every call whatever the arena state, after any time-window dialog was queued.
        this.OnShowSpecialRewardDialog();
    }

    /// <summary>
    /// Show popup bắt đầu và kết thúc Bestiary Challenge (bắt đầu mùa)
    /// </summary>
    public void CheckShowStartHeroesChallenge()
    {
        // Nothing is shown when there is no current season.
        var season = SF.Get<HeroesChallengeService>().GetCurrentSeason();
        if (season != null)
        {
            var userPref = SF.Get<UserPreferenceService>();

            // This method only reads the key. While the stored value differs from the season Id,
            // the start dialog is queued on each call.
            if (userPref.GetString(GameDefine.START_SESSION_HEROES_CHALLENGE, string.Empty) != season.Id)
            {
                var config = SF.Get<MasterAppSettingService>().GetConfig<AppData.HeroesChallengeConfig>();
                if (config != null)
                {
                    // Clearing isShowHC here makes the season-time dialog below follow the start
                    // dialog in the same call.
                    isShowHC = false;
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_START, null, new object[] { config.AnimStartSeason, season.Id, season.Title });
                }
            }

            var area = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
            if (area != null && area.MasterArea != null)
            {
                if (curentStage != area.Id)
                {
                    if (isShowHC)
                    {
                        isShowHC = curentStage != area.Id;
                    }
                }
            }

            // isShowHC is a field, so a false value left by an earlier call also lets the
            // season-time dialog show again here.
            if (!isShowHC)
            {
                var status = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
                if (status == ArenaSeasonTime.BATTLE_TIME)
                {
                    // The first callback is OnEndSeasonHeroesChallenge. The second, inline one
                    // clears the guild first-entry flag inside the VERSION_3_0_0 range and hides
                    // the guild arrow.
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_TIME,
                                                       DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndSeasonHeroesChallenge), new BaseContext.Callback((object[] args) =>
                    {
                        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0))
                        {
                            if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
                            {
                                SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, false);
                            }
                        }

                        if (this.IsShowArrowGuild)
                        {
                            // Writes 0 to the persisted arrow flag as well as clearing the bound
                            // property, so the arrow stays hidden after a restart.
                            userPreferenceService.SetInt(GameDefine.SHOW_ARROW_UNLOCK_GUILD, 0);
                            this.IsShowArrowGuild = false;
                        }
                    })),
                                                       null);
                }
            }
        }
    }

    /// <summary>
    /// Special Reward Dialog
    /// </summary>
    public void OnShowSpecialRewardDialog()
    {
        // Both callbacks are OnCloseGachi, so whichever one the dialog fires, the header screen
        // block is lifted.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SPECIAL_REWARD,
                                                                 DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnCloseGachi), new BaseContext.Callback(this.OnCloseGachi)), null);
    }

    public void OnCloseGachi(params object[] args)
    {
        // Shared close handler: it only lifts the header BlockScreen, which other paths set before
        // showing dialogs.
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
    }

    public void ShowStartEndGachi(bool isPriority = false)
    {
        // ガチャ
        var season = arenaService.GetSeasonReward();
        // Online and offline season rewards are checked independently, so one call can queue two
        // end dialogs.
        if (season != null)
        {
            // A reward with ArenaPoint above 0 gets an end dialog. The master-league variant is
            // chosen by IsMasterLeague, and isPriority selects the priority queue instead of the
            // normal one.
            if (season.ArenaPoint > 0)
            {
                if (!isPriority)
                {
                    SceneManager.Instance.ShowCustomDialog(season.IsMasterLeague ? ContextEnum.DIALOG_GACHI_END_MASTER : ContextEnum.DIALOG_GACHI_END,
                                               DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndSeasonArena)), new object[] { });
                }
                else
                {
                    SceneManager.Instance.ShowPriorityCustomDialog(season.IsMasterLeague ? ContextEnum.DIALOG_GACHI_END_MASTER : ContextEnum.DIALOG_GACHI_END,
                                               DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndSeasonArena)), new object[] { });
                }
            }
            else
            {
                // With zero or negative points no dialog is shown; the season Id is only handed to
                // UpdateSeasonReward.
                arenaService.UpdateSeasonReward(season.Id);
            }
        }

        // ガチャオフライン
        var seasonOffline = arenaOfflineService.GetSeasonReward();
        if (seasonOffline != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHI_END_OFFLINE,
                                                   DialogContext.CreateCallBacks(new BaseContext.Callback(OnEndSeasonArena)), new object[] { });
        }

        // Runs after the end dialogs are queued, so any start dialog follows them.
        this.ShowStartArena();
    }

    public void ShowStartArena()
    {
        // Inside the VERSION_3_0_0 range the method does nothing until the user has entered the
        // guild scene. The preference defaults to true when the key is missing.
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0))
        {
            if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
            {
                return;
            }
        }

        if (!this.IsUnlockArena)
        {
            return;
        }

        // The branches are tested in order: COMPLETED first, then STEP_1, then any step at or
        // below STEP_4, and finally STEP_2.
        var currentStep = trainingArenaService.CurrentStep;
        if (currentStep == TrainingArenaTutorialStageEnum.COMPLETED)
        {
            // ガチャ
            this.currentSeasonId = arenaService.IsShowStartAnim();
            // IsShowStartAnim returns a season id, with 0 meaning no start animation is due. The
            // id is kept in a field so SetUnshowDialogStartGachi can persist it when the dialog
            // closes.
            if (this.currentSeasonId != 0)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHI_START,
                                                       DialogContext.CreateCallBacks(new BaseContext.Callback(this.SetUnshowDialogStartGachi)), new object[] { });
            }
            else
            {
                // ガチャオフライン
                this.currentSeasonOfflineId = arenaOfflineService.IsShowStartAnim();
                // The offline start dialog is considered only when no online start dialog is due,
                // so at most one start dialog comes from this branch.
                if (this.currentSeasonOfflineId != 0)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHI_START,
                                                           DialogContext.CreateCallBacks(new BaseContext.Callback(this.SetUnshowDialogStartGachiOffline)), new object[] { });
                }
            }
        }
        // ガチ道場
        else if (currentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_1 && !SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
        {
            // Tracking
            new TutorialAction((int)TutorialStep.TRAINING_STEP_1).Write();
            // The tracking event is written before the dialog is shown. Its close callback
            // advances the tutorial from STEP_1 to STEP_2.
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GACHI_START,
                                                   DialogContext.CreateCallBacks(new BaseContext.Callback(this.SetUnshowDialogStartGachiTraining)), new object[] { });
            return;
        }
        else if (currentStep <= TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4 && !SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
        {
            // This relies on the enum's numeric order. Any step up to STEP_4, other than STEP_1
            // which the previous branch took, unlocks arena training and hides the guild arrow.
            this.IsUnlockArenaTraining = true;
            this.IsShowArrowGuild = false;
        }
        else if (currentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_2)
        {
            // Reached only when the earlier branches were skipped. For STEP_2 that is the case
            // where the guild preference is still true.
            this.IsUnlockArenaTraining = true;
            this.IsShowArrowGuild = false;
        }
    }

    public void OnEndSeasonHeroesChallenge(params object[] args)
    {

    }

    public void OnEndSeasonArena(params object[] args)
    {

    }

    /// <summary>
    /// Set unshow dialog appear animation second time
    /// </summary>
    /// <param name="args"></param>
    public void SetUnshowDialogStartGachi(params object[] args)
    {
        // Persists the season id that was current when the start dialog was shown, tying the
        // stored value to that season.
        userPreferenceService.SetInt(GameDefine.SHOW_DIALOG_START_GACHI_ALREADY, this.currentSeasonId);
        // int.MaxValue is the largest int value.
        arenaService.SetOldRank(int.MaxValue);
    }

    /// <summary>
    /// Set unshow dialog appear animation second time
    /// </summary>
    /// <param name="args"></param>
    public void SetUnshowDialogStartGachiOffline(params object[] args)
    {
        // Keyed separately from the online season, so each kind of season records its own shown
        // id.
        userPreferenceService.SetInt(GameDefine.SHOW_DIALOG_START_GACHI_OFFLLINE_ALREADY, this.currentSeasonOfflineId);
    }

    public void SetUnshowDialogStartGachiTraining(params object[] args)
    {
        // set step 1 -> step 2
        if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_1)
        {
            // The step check means closing the dialog when the tutorial has already moved on does
            // not move it back to STEP_2.
            trainingArenaService.CurrentStep = TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_2;
            this.IsUnlockArenaTraining = true;
            this.IsShowArrowGuild = false;
        }
    }

    public void CloseMission1(params object[] args)
    {
        // _pushMasterMission is set by CheckMission whenever MissionId is assigned, and its
        // PopupStartTitle supplies the badge text.
        if (this.MissionId == GameDefine.MISSION_5 || this.MissionId == GameDefine.MISSION_ID_65)
        {
            this.ShowTextMission5 = true;
            this.TextBadgeMission = this._pushMasterMission.PopupStartTitle;
        }

        // A non-null MissionGuerrilla takes this branch for any MissionId. The MISSION_13 scene
        // switch therefore runs only when no guerrilla mission is cached.
        if (this.MissionId == GameDefine.MISSION_4 || this.MissionId == GameDefine.MISSION_3 || this.MissionId == GameDefine.MISSION_5 || this.MissionId == GameDefine.MISSION_1 || this.MissionId == GameDefine.MISSION_ID_65 ||
            this.MissionId == GameDefine.MISSION_7 || MissionGuerrilla != null)
        {
            // Clearing ShowNextMission makes the next CheckMission use its second branch, which
            // shows no gift-dependent arrows.
            CommonLogicManager.Instance.ShowNextMission = false;
            IsShowArrow = false;
            ActiveModuleEnterBattle();
        }
        else if (this.MissionId == GameDefine.MISSION_13)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_INVITE_FRIEND);
        }
    }

    public void CloseMissionGuerrilla(params object[] args)
    {
        // CheckMission reads this key. Once it is true, the guerrilla arrow shows only while
        // preShowBadgeCheck is set.
        userPreferenceService.SetBool(GameDefine.GUERRILLA_DIALOG_KEY, true);
        CommonLogicManager.Instance.ShowGuerrillaMission = false;
        IsShowArrow = false;
        ActiveModuleEnterBattle();
    }

    public void OnReceiveReward(params object[] args)
    {
        // _preUserMission was set by CheckMission just before it queued the start-mission dialog
        // whose callback is this method. The mission is checked for completion before its reward
        // dialog is queued.
        missionService.CheckCompleteMission(_preUserMission.ConditionType, _preUserMission.Id);

        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_REWARD_MISSION,
                                                                 DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnReceiveRewardComplete)), new object[] { _preUserMission });
    }

    public void OnReceiveRewardComplete(params object[] args)
    {
        if (_preUserMission != null)
        {
            // The battle unlock is triggered by mission 5 before IsAfterLockFeature and by the
            // evolution mission after it. In that case the unlock dialog is queued and
            // OnUnlockBattle continues the flow.
            if ((this._preUserMission.Id == GameDefine.MISSION_5 && !IsAfterLockFeature) || (this._preUserMission.Id == GameDefine.MISSION_EVOLUTION_MONSTER && IsAfterLockFeature))
            {
                SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA,
                                             DialogContext.CreateCallBacks(new BaseContext.Callback(OnUnlockBattle)), new object[] { SF.Get<MasterAppSettingService>().GetConfig<AppData.PushMissionResource>().PvpImageId });
                unlockBattleSound.Play();
                this.ShowBattleFake = true;
            }
            else
            {
                // CheckMission refreshes listgift and _preUserMission, so the null check below
                // sees the values after the refresh, not those from before this call.
                CheckMission();

                SceneManager.Instance.HeaderViewModel.BlockScreen = false;
                // Only when no gifts and no pending pre-completed mission remain does the chain
                // move on to the login bonus.
                if (listgift.Count == 0 && _preUserMission == null)
                {
                    StartCoroutine(DelaysAfterGift());
                }
            }
        }
        else
        {
            // Same steps as the inner else, for the case where no pre-completed mission was set.
            CheckMission();

            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
            if (listgift.Count == 0 && _preUserMission == null)
            {
                StartCoroutine(DelaysAfterGift());
            }
        }
    }

    IEnumerator DelaysAfterGift(bool showNew = false)
    {
        // The screen stays blocked for at least one frame, and for the news delay when showNew is
        // set.
        SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        if (showNew)
        {
            // Waits until DelayShowNew finishes: one second, plus queueing the news dialog if My
            // Page is still showing.
            yield return this.DelayShowNew();
        }
        // Waits one frame before lifting the block.
        yield return null;
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        // The argument is the inverse of showNew, so the login bonus check gets true only on the
        // path without news.
        OnCheckLoginBonus(!showNew);
    }

    #region Badge

    /// <summary>
    /// Show dialog
    /// </summary>
    public bool ShowBadgeEffort
    {
        // The getter has side effects: it may write PRE_BADGE_EFFORT_NEED_SHOW. After the tap flag
        // is set it always returns false.
        get
        {
            //Check mission done already
            var preBadgeEffortTaped = userPreferenceService.GetBool(GameDefine.PRE_BADGE_EFFORT_DID_TAP);
            if (preBadgeEffortTaped == true)
            {
                return false;
            }

            var needshowPresentMission = userPreferenceService.GetBool(GameDefine.PRE_BADGE_EFFORT_NEED_SHOW);

            // bug đã nhận mission và chưa check qua dialog mới
            if (needshowPresentMission == false)
            {
                // Runs only while the need-show flag is false. Once the challenge mission is shown
                // and COMPLETED or DONE, the flag is persisted as true and later reads skip this
                // service lookup.
                var chalengeMissionService = SF.Get<ChallengeMissionService>();
                if (chalengeMissionService != null)
                {
                    var isDone = chalengeMissionService.IsShownChallengeMission();
                    var missionData = chalengeMissionService.GetUserChallengeMission("2");
                    if (isDone == true && missionData != null)
                    {
                        if (missionData.StatusType == MissionStatusTypeEnum.COMPLETED || missionData.StatusType == MissionStatusTypeEnum.DONE)
                        {
                            userPreferenceService.SetBool(GameDefine.PRE_BADGE_EFFORT_NEED_SHOW, true);
                            needshowPresentMission = true;
                        }
                    }
                }
            }

            return needshowPresentMission;
        }
    }

    public void CheckMission()
    {
        // Cleared first, so MissionId stays empty unless a push mission is found below.
        MissionId = string.Empty;

        SceneManager.Instance.MainMenuViewModel.FooterButtons[0].ShowArrow(false);
        // gottenRewardId is a field kept across calls. A completed mission already in it is
        // skipped, so its reward dialog is queued only once even though listgift is refetched on
        // each call.
        listgift = missionService.GetCompletedPushMission();
        bool isOverlevel10 = false;

        foreach (var item in listgift)
        {
            if (!gottenRewardId.Contains(item.Id))
            {
                gottenRewardId.Add(item.Id);

                // A completed My Page mission switches the method below to its ShowNextMission
                // branch, both in this call and in later ones.
                if (item.SceneType == SceneTypeEnum.MY_PAGE)
                {
                    CommonLogicManager.Instance.ShowNextMission = true;
                }

                // Mission 2 uses OnEndQuestNo2 as its close callback. Every other mission uses
                // OnReceiveGift, which reads the item back from args[0].
                if (item.Id == GameDefine.MISSION_2)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_MISSION,
                                                                 DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnEndQuestNo2)), new object[] { item });
                }
                else
                {
                    // Marks that a battle-unlock mission is among the new gifts;
                    // CheckStatusBtnBattle receives this flag.
                    if ((item.Id == GameDefine.MISSION_5 && !IsAfterLockFeature) || (item.Id == GameDefine.MISSION_EVOLUTION_MONSTER && IsAfterLockFeature))
                    {
                        isOverlevel10 = true;
                    }
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_MISSION,
                                                                 DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnReceiveGift)), new object[] { item });
                }
            }
        }

        this.ShowBannerUnlockEventVeryHard();
        this.ShowBannerUnlockGachi(trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED);

        var missionPvP = missionService.GetUserMission(GameDefine.MISSION_5);

        this.CheckStatusBtnBattle(missionPvP, isOverlevel10);

        // lock shop
        var missionLevel4 = missionService.GetUserMission(GameDefine.MISSION_4);
        // A missing mission 4 counts as unlocked and goes to the else branch. Only an existing one
        // that is not DONE keeps footers 2, 5 and 3, news and booking locked.
        if (missionLevel4 != null && missionLevel4.StatusType != MissionStatusTypeEnum.DONE)
        {
            SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
            SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);

            this.LockNews(true);
            this.LockBooking(true);
        }
        else
        {
            this.LockBooking(false);
            // Also hides the multi-room badge and starts the repeating Search.
            this.SearchRoom();
        }

        // The first value in the pre-completed collection's enumeration order, or null when it is
        // empty.
        _preUserMission = missionService.PrecompletedPushMission.Values.FirstOrDefault();
        if (listgift.Count == 0)
        {
            // With no gifts waiting, a pre-completed mission takes over. The screen is blocked and
            // the start-mission dialog leads to OnReceiveReward, so the method returns here.
            if (_preUserMission != null)
            {
                SceneManager.Instance.HeaderViewModel.BlockScreen = true;
                SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_START_MISSION,
                                                               DialogContext.CreateCallBacks(new BaseContext.Callback(this.OnReceiveReward)), new object[] { _preUserMission });
                return;
            }
        }
        else if (listgift.Count > 0)
        {
            // With gifts still pending and a pre-completed mission waiting, nothing below runs.
            // OnReceiveGift calls CheckMission again once a gift closes.
            if (_preUserMission != null)
            {
                return;
            }
        }

        //enable for mission guerrila
        if (this.MissionGuerrilla == null)
        {
            // Fetched only while the field is null; after that the cached guerrilla mission is
            // kept.
            this.MissionGuerrilla = this.missionService.PushMissionGuerrila;
        }

        if (CommonLogicManager.Instance.ShowNextMission)
        {
            AppData.MasterMission mission = missionService.CheckPushMission(SceneTypeEnum.MY_PAGE);
            if (mission != null)
            {
                MissionId = mission.Id;
                _pushMissionCache = mission;

                /// to fix don't show Confirm button on first time get reward mission 7
                if (int.Parse(MissionId) < int.Parse(GameDefine.MISSION_4))
                {
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);
                }

                // get push mission more than mission 12
                this._pushMasterMission = mission;
                // missionPvP is reused here for the push mission's own user record. For missions 5
                // and 65 the badge text shows only once that record is VIEWED.
                missionPvP = missionService.GetUserMission(MissionId);
                if (this.MissionId == GameDefine.MISSION_5 || this.MissionId == GameDefine.MISSION_ID_65)
                {
                    if (missionPvP != null && missionPvP.StatusType == MissionStatusTypeEnum.VIEWED)
                    {
                        this.ShowTextMission5 = true;
                        this.TextBadgeMission = this._pushMasterMission.PopupStartTitle;
                    }
                }

                if (mission.Id == GameDefine.MISSION_1)
                {
                    if (!this.IsShowModuleEnterBattle)
                    {
                        this.IsShowArrow = true;
                    }

                    SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(true);
                }
                else if (mission.Id == GameDefine.MISSION_2)
                {
                    // While gifts are pending footer 1 stays locked. Without gifts it is unlocked
                    // and pointed at with its arrow.
                    if (listgift.Count > 0)
                    {
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(true);
                    }
                    else
                    {
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false, true);
                        SceneManager.Instance.MainMenuViewModel.FooterButtons[1].ShowArrow(true);
                    }

                    foreach (var i in MissionNo1)
                    {
                        i.SetActive(true);
                    }

                    // Mission 2 ends the ShowNextMission mode and disables BtnQuest. OnEndQuestNo2
                    // re-enables BtnQuest when the mission 2 reward dialog closes.
                    CommonLogicManager.Instance.ShowNextMission = false;
                    BtnQuest.interactable = false;
                }
                else if (mission.Id == GameDefine.MISSION_3)
                {
                    if (listgift.Count == 0)
                    {
                        if (!this.IsShowModuleEnterBattle)
                        {
                            this.IsShowArrow = true;
                        }
                    }

                    CommonLogicManager.Instance.ShowNextMission = true;

                    // Hides the objects that mission 2 activated.
                    foreach (var i in MissionNo1)
                    {
                        i.SetActive(false);
                    }

                    SceneManager.Instance.MainMenuViewModel.FooterButtons[1].ShowArrow(false);
                }
                else if (mission.Id == GameDefine.MISSION_4 || this.MissionId == GameDefine.MISSION_5)
                {
                    if (listgift.Count == 0)
                    {
                        if (!this.IsShowModuleEnterBattle)
                        {
                            this.IsShowArrow = true;
                        }
                    }

                    CommonLogicManager.Instance.ShowNextMission = true;
                }
                else if (this.MissionId == GameDefine.MISSION_ID_65 || this.MissionId == GameDefine.MISSION_7)
                {
                    // Unlike missions 3 to 5, this branch leaves ShowNextMission unchanged.
                    if (listgift.Count == 0)
                    {
                        if (!this.IsShowModuleEnterBattle)
                        {
                            this.IsShowArrow = true;
                        }
                    }
                }
            }
            else
            {
                CommonLogicManager.Instance.ShowNextMission = false;
                MissionId = string.Empty;
                // hien thi mission guerrila
                if (this.MissionGuerrilla != null && listgift.Count == 0 && !this.IsShowModuleEnterBattle)
                {
                    //Check if is Open Guerrillva first
                    var isOpenGueriilaDialog = userPreferenceService.GetBool(GameDefine.GUERRILLA_DIALOG_KEY, false);
                    // The arrow shows when the guerrilla dialog was never opened, or when
                    // preShowBadgeCheck is set even after it was opened.
                    if (!isOpenGueriilaDialog || preShowBadgeCheck)
                    {
                        IsShowArrow = true;
                    }
                }
            }
        }
        else
        {
            // The branch without ShowNextMission sets the same state as the one above, but its
            // arrows do not depend on pending gifts.
            AppData.MasterMission mission = missionService.CheckPushMission(SceneTypeEnum.MY_PAGE);
            if (mission != null)
            {
                missionPvP = missionService.GetUserMission(mission.Id);
                this._pushMasterMission = mission;
                MissionId = mission.Id;
                _pushMissionCache = mission;
                if (this.MissionId == GameDefine.MISSION_5 || this.MissionId == GameDefine.MISSION_ID_65)
                {
                    if (missionPvP != null && missionPvP.StatusType == MissionStatusTypeEnum.VIEWED)
                    {
                        this.ShowTextMission5 = true;
                        this.TextBadgeMission = this._pushMasterMission.PopupStartTitle;
                    }
                }

                /// to fix don't show Confirm button on first time get reward mission 7
                if (int.Parse(MissionId) < 4)
                {
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
                    SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);
                }

                if (MissionId == GameDefine.MISSION_1)
                {
                    if (!this.IsShowModuleEnterBattle)
                    {
                        this.IsShowArrow = true;
                    }

                    SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(true);
                }
                else if (MissionId == GameDefine.MISSION_3 || MissionId == GameDefine.MISSION_4 || MissionId == GameDefine.MISSION_5 ||
                         MissionId == GameDefine.MISSION_ID_65 || MissionId == GameDefine.MISSION_7)
                {
                    if (!this.IsShowModuleEnterBattle)
                    {
                        this.IsShowArrow = true;
                    }
                }
            }
            else if (this.MissionGuerrilla != null && this.preShowBadgeCheck)
            {
                this.IsShowArrow = true;
            }
        }
    }

    #endregion Badge

    public void OnEndQuestNo2(params object[] args)
    {
        // Undoes the BtnQuest disable done by CheckMission for mission 2.
        BtnQuest.interactable = true;
        IsShowArrow = true;

        // The continuation runs when gifts are still listed and no pre-completed mission is
        // waiting. The header block is lifted right after the coroutine starts, and the coroutine
        // sets it again at its first step.
        if (listgift.Count > 0 && _preUserMission == null)
        {
            StartCoroutine(DelaysAfterGift());
        }

        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
    }

    public void OnUnlockGacha(params object[] args)
    {
        // Footer 2 gets its loop-button unlock here. OnShowUnLockGacha already called
        // UnlockLoopBtn(true) on it before the dialog opened.
        SceneManager.Instance.MainMenuViewModel.FooterButtons[2].UnlockLoopBtn();
        SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(false, true);
        SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(false, true);
        SceneManager.Instance.MainMenuViewModel.OnUserPreferenceChange();
        SceneManager.Instance.MainMenuViewModel.CheckNotifyGachaMonster5Star();
        SceneManager.Instance.MainMenuViewModel.CheckNotifyGachaFriend();
        SceneManager.Instance.MainMenuViewModel.UpdateNewGacha();
        this.IsShowArrow = true;
        // Stays blocked until DelaysAfterUnlockGacha ends, roughly one second or longer when news
        // follows.
        SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        // The pass bonus banner is checked only when neither the one-time banner nor the monster
        // rental is showing; otherwise it is hidden.
        if (!this.IsShowOneTimeBanner && !this.IsShowMonsterRental)
        {
            CheckPassBonusBanner();
        }
        else
        {
            this.IsShowPassBonusBanner = false;
        }

        this.StartCoroutine(this.DelaysAfterUnlockGacha());
    }

    IEnumerator DelaysAfterUnlockGacha()
    {
        yield return new WaitForSeconds(1);
        bool show = true;

        if (!ResourceHelper.IsDownloadedAllResource())
        {
            // The update dialog is suppressed while the current My Page push mission's numeric id
            // is at or below MISSION_VER2_5. When no push mission is returned, it is shown.
            var pushMissionScene = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.MY_PAGE);
            if (pushMissionScene != null)
            {
                var pushMissionIndex = int.Parse(pushMissionScene.Id);
                if (pushMissionIndex <= int.Parse(GameDefine.MISSION_VER2_5))
                {
                    show = false;
                }
            }

            if (show)
            {
                SceneManager.Instance.ShowDialogUpdateMasterVersion(true);
            }
        }

        this.LockNews(false);

        // Both paths unlock news first. The old push-mission flow also unlocks booking and
        // continues the gift chain when mission 4 was the last gift; the V2 flow uses
        // MISSION_VER2_5 instead.
        if (!this.IsApplyPushMissionV2)
        {
            this.LockBooking(false);
            if (listgift.Count > 0 && listgift.Last().Id == GameDefine.MISSION_4 && _preUserMission == null)
            {
                // Passing true routes through the news dialog and then calls
                // OnCheckLoginBonus(false).
                yield return this.DelaysAfterGift(true);
            }
        }
        else
        {
            if (listgift.Count > 0 && listgift.Last().Id == GameDefine.MISSION_VER2_5 && _preUserMission == null)
            {
                yield return this.DelaysAfterGift(true);
            }
        }

        // Lifts the block set by OnUnlockGacha. It also covers the path where DelaysAfterGift is
        // not run.
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
    }

    IEnumerator DelayShowNew()
    {
        // The check comes after the one-second wait, so it tests the scene as it is then. The news
        // dialog is skipped if the user left My Page or it is no longer shown.
        yield return new WaitForSeconds(1);

        // check screen current is MYPAGE
        if (SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum == ContextEnum.SCENE_MYPAGE &&
            SceneManager.Instance.CurrentState.Context.Status == BaseContext.ContextStatus.SHOW)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_NEWS, DialogContext.CreateCallBacks(new BaseContext.Callback(this.CheckShowBadgeNews)));
            // Cleared only when the news dialog is actually queued.
            CommonLogicManager.Instance.isShowNewsDialog = false;
        }
    }

    public void OnUnlockBattle(params object[] args)
    {
        // Same guard as ShowStartArena: inside the VERSION_3_0_0 range nothing is unlocked until
        // the guild scene has been entered.
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0))
        {
            if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
            {
                return;
            }
        }

        BtnBattle.enabled = true;

        IsBlockBattle = false;

        this.ShowBattleFake = false;

        // The old flow always runs CheckPvp. The V2 flow runs it only once the guild push mission
        // VER2_18 is DONE.
        if (!this.IsApplyPushMissionV2)
        {
            this.CheckPvp();
        }
        else
        {
            var missionPushGuild = missionService.GetUserMission(GameDefine.MISSION_VER2_18);
            if (missionPushGuild != null && missionPushGuild.StatusType == MissionStatusTypeEnum.DONE)
            {
                this.CheckPvp();
            }
        }

        this.ShowTextMission5 = false;
        if (!this.IsApplyPushMissionV2)
        {
            this.CheckMission();
            // Continues the gift chain that OnReceiveGift deliberately skips for mission 5, but
            // only when mission 5 was the last gift.
            if (listgift.Count > 0 && listgift.Last().Id == GameDefine.MISSION_5 && _preUserMission == null)
            {
                StartCoroutine(DelaysAfterGift());
            }
        }
        else
        {
            this.IsShowArrow = false;
            // In the V2 flow the arrow is hidden before the new push-mission check, which may set
            // it again.
            this.CheckPushMissionNew();

            if (_preUserMission == null)
            {
                this.StartCoroutine(this.DelaysAfterGift());
            }
        }

        this.ShowIntroLowStamina();

        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
    }

    public void OnMission10_14(params object[] args)
    {
        // Passes MISSION_14 and true as scene arguments to the gacha scene.
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GACHA, new object[] { GameDefine.MISSION_14, true });
    }

    public void OnShowUnLockGacha(params object[] args)
    {
        // The block is lifted at the end of DelaysAfterUnlockGacha, which starts from
        // OnUnlockGacha when the dialog closes.
        SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA, DialogContext.CreateCallBacks(new BaseContext.Callback(OnUnlockGacha)), new object[] { SF.Get<MasterAppSettingService>().GetConfig<AppData.PushMissionResource>().GachaImageId });
        SceneManager.Instance.MainMenuViewModel.FooterButtons[2].UnlockLoopBtn(true);
    }

    public void OnReceiveGift(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            // args[0] must be a MasterMission. The `as` cast gives null for any other type, and
            // reading Id then throws; the Id must also parse as an integer.
            AppData.MasterMission musterMission = args[0] as AppData.MasterMission;
            if (int.Parse(musterMission.Id) < 4)
            {
                SceneManager.Instance.MainMenuViewModel.FooterButtons[2].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[5].LockButton(true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[3].LockButton(true);
            }

            if (musterMission.Id == GameDefine.MISSION_1)
            {
                SceneManager.Instance.MainMenuViewModel.FooterButtons[1].LockButton(false, true);
                SceneManager.Instance.MainMenuViewModel.FooterButtons[1].ShowArrow(true);
            }
            else if (musterMission.Id == GameDefine.MISSION_3)
            {
                IsShowArrow = true;
            }
            else if (musterMission.Id == GameDefine.MISSION_4)
            {
                OnShowUnLockGacha();
            }
            else if ((musterMission.Id == GameDefine.MISSION_5 && !IsAfterLockFeature) || (musterMission.Id == GameDefine.MISSION_EVOLUTION_MONSTER && IsAfterLockFeature))
            {
                SceneManager.Instance.HeaderViewModel.BlockScreen = true;
                SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA,
                                              DialogContext.CreateCallBacks(new BaseContext.Callback(OnUnlockBattle)), new object[] { SF.Get<MasterAppSettingService>().GetConfig<AppData.PushMissionResource>().PvpImageId });
                unlockBattleSound.Play();
                // ShowBattleFake stays true until OnUnlockBattle clears it. While it is set, the
                // CheckMission call below is skipped.
                this.ShowBattleFake = true;
            }
            else if (musterMission.Id == GameDefine.MISSION_7 || musterMission.Id == GameDefine.MISSION_ID_65 || musterMission.Id == GameDefine.MISSION_5)
            {
                IsShowArrow = true;
            }

            if (musterMission.SceneType == SceneTypeEnum.MENU_MONSTER)
            {
                CommonLogicManager.Instance.ShowNextMissionMonsterBox = true;
            }

            // Re-checks so the pending pre-completed mission can start once this gift is done.
            if (_preUserMission != null && !this.ShowBattleFake)
            {
                this.CheckMission();
            }

            // Missions 4 and 5 are excluded because their chain continues from
            // DelaysAfterUnlockGacha and OnUnlockBattle. Otherwise it continues when no gifts are
            // listed or this gift is the last one in listgift.
            if (musterMission.Id != GameDefine.MISSION_4 && musterMission.Id != GameDefine.MISSION_5 && _preUserMission == null)
            {
                if (listgift.Count == 0 || (listgift.Count > 0 && listgift.Last().Id == musterMission.Id))
                {
                    if (musterMission.Id != GameDefine.MISSION_4)
                    {
                        StartCoroutine(DelaysAfterGift());
                    }
                }
            }

            SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        }
    }

    /// <summary>
    /// check battle content lock
    /// </summary>
    public void OnBlockBattleClick()
    {
        // Inside the VERSION_3_0_0 range the click does nothing unless IsBlockGuild is set.
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0))
        {
            if (!this.IsBlockGuild)
            {
                return;
            }
        }

        // The old flow shows a text message chosen by IsAfterLockFeature. The V2 flow shows the
        // lock banner image with no callbacks.
        if (!this.IsApplyPushMissionV2)
        {
            if (!this.IsAfterLockFeature)
            {
                SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.BLOCK_PVP_CLEAR_STAGE);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_PVP_MAX_LEVEL_TITLE, GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
            }
        }
        else
        {
            SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA, null,
                                                           new object[] { SF.Get<MasterAppSettingService>().GetConfig<AppData.PushMissionResource>().BannerLockPvpId });
        }
    }

    #region BlockContent

    public void LockNews(bool isLockNews)
    {
        if (isLockNews)
        {
            BlackNews.SetActive(true);
            // Greys the text. In the V2 flow the News component stays enabled while locked.
            TextNews.color = new Color(0.4f, 0.4f, 0.4f, 1f);

            if (!VersionControl.IsApplyPushMissionV2)
            {
                News.enabled = false;
            }
        }
        else
        {
            BlackNews.SetActive(false);
            News.enabled = true;
            TextNews.color = new Color(1f, 1f, 1f, 1f);
            // Unlocking plays the effect and sound on every call, and EnableEffectNews hides the
            // effect after one second.
            NewsEffect.SetActive(true);
            NewsAudio.Play();
            StartCoroutine(EnableEffectNews());
        }
    }

    IEnumerator EnableEffectNews()
    {
        yield return new WaitForSeconds(1);
        NewsEffect.SetActive(false);
    }

    public void SearchRoom()
    {
        this.ShowBadgeMultiRoom = false;
        // Unity calls Search by name now and then every ten seconds until cancelled.
        InvokeRepeating("Search", 0f, 10f);
    }

    #endregion BlockContent
}
