/*
 * Drives the my-page screen's unlock banners, intro dialogs, arena countdown and guild badges from
 * mission status, user preferences and arena and guild service data. Mission checks set flags such
 * as IsUnlockArena and IsBlockGuild, and later steps read them: CheckUnlockArena must set
 * IsUnlockArena before CheckTimeArena will compute any arena text. CheckTimeArena then fills the
 * countdown through SetTextTitleTime, the next reward badge through CheckShowBadgeRewardArena, and
 * the battle image through CheckShowImageBattleForArena. The unlock dialogs for arena and guild
 * pass completion callbacks such as OnUnlockArenaCompleted and OnUnlockGuildComplete, which update
 * the buttons once the dialog finishes. Several paths stop early under the VERSION_3_0_0 check,
 * depending on the IS_NEVER_ENTER_SCENE_GUILD_BEFORE preference.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using Foundation;
using Battle;
using Foundation.Databinding;
using LWF;
using AppData;

public partial class MypageViewModel : SceneContext{
    /// <summary>
    /// Sets the checkpoint flags from mission status. In V2 mode, MISSION_VER2_5 feeds the same
    /// _isDoneMission4 flag that MISSION_4 feeds in the older mode, so readers of that flag work in
    /// both modes. The flags are only ever set to true here, never cleared.
    /// </summary>
    public void CheckCheckPointPushMission(){
        if(!IsApplyPushMissionV2){
    		AppData.UserMission _userMission4 = missionService.GetUserMission (GameDefine.MISSION_4);
    		if (_userMission4 != null && _userMission4.StatusType == MissionStatusTypeEnum.DONE) {
    			_isDoneMission4 = true;
    		}
        }else{
            AppData.UserMission _tempUserMission13Ver2 = missionService.GetUserMission (GameDefine.MISSION_VER2_13);
            if (_tempUserMission13Ver2 != null && _tempUserMission13Ver2.StatusType == MissionStatusTypeEnum.DONE) {
                _isDoneMission13Ver2 = true;
            }
            AppData.UserMission _tempUserMission4Ver2 = missionService.GetUserMission (GameDefine.MISSION_VER2_5);
            if (_tempUserMission4Ver2 != null && _tempUserMission4Ver2.StatusType == MissionStatusTypeEnum.DONE) {
                _isDoneMission4 = true;
            }
        }
    }
    public void OnClosePopupStartMission(params object[] args){
    	// If _pushMissionCache is null, or its condition is not one of the three quest-clear
    	// types, the MISSION_13 check below runs instead. Closing the popup then either opens the
    	// battle entry module or switches to the invite-friend scene, but never both.
    	if (_pushMissionCache != null && (_pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR || _pushMissionCache.ConditionType == MissionConditionTypeEnum.QUEST_CLEAR_MULTI || _pushMissionCache.ConditionType == MissionConditionTypeEnum.CLEAR_STAGE_EVENT_INIT)) {
            CommonLogicManager.Instance.ShowNextMission = false;
            IsShowArrow = false;
            ActiveModuleEnterBattle(true);
    	}
        else if (MissionId == GameDefine.MISSION_13){
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_INVITE_FRIEND);
        }
    }
    public void CheckShowListPopupIntroduceGame(bool isForce = false){
        // Runs only while _isShowIntroduceGame is set, the version check passes, and the intro
        // preference has not yet been stored. Once that preference is true, the whole sequence is
        // skipped on every later call.
        if(_isShowIntroduceGame && VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0, string.Empty) && !SF.Get<UserPreferenceService>().GetBool(GameDefine.SHOW_INTRODUCE_AFTER_EVENT_INIT, false)){
            Debug.Log(string.Format("<color=#FF00FF>5:</color>{0}_<color=#FF00FF>6:</color>{1}_<color=#FF00FF>7:</color>{2}_<color=#FF00FF>8:</color>_{3}_<color=#FF00FF>9:</color>_{4}_<color=#FF00FF>10:</color>{5}",
                SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource5,
                SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource6,
                SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource7,
                SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource8,
                SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource9,
                SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource10
            ));
            // isForce skips the MISSION_VER2_18 requirement. Otherwise the intro dialogs wait
            // until that mission reports DONE.
            AppData.UserMission _userMission18 = missionService.GetUserMission(GameDefine.MISSION_VER2_18);
            if (isForce || (_userMission18 != null && _userMission18.StatusType == MissionStatusTypeEnum.DONE)) {
                // Up to six dialogs are requested in resource order 5 to 10, and each is skipped
                // when its config string is null or empty. Only resource 5 uses DIALOG_INTRO_GAME,
                // with an extra false argument; the rest use the type-2 dialog.
                if(!string.IsNullOrEmpty(SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource5)){
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME,null, new object[] {
                            SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource5,
                            false
                        });
                }
                if(!string.IsNullOrEmpty(SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource6)){
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME_TYPE_2, null, new object[] {
                            SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource6
                        });
                }
                if(!string.IsNullOrEmpty(SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource7)){
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME_TYPE_2, null, new object[] {
                            SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource7
                        });
                }
                if(!string.IsNullOrEmpty(SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource8)){
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME_TYPE_2, null, new object[] {
                            SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource8
                        });;
                }
                if(!string.IsNullOrEmpty(SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource9)){
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME_TYPE_2, null, new object[] {
                            SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource9
                        });;
                }
                if(!string.IsNullOrEmpty(SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource10)){
                    // Only the last dialog carries OnShowCompleteIntroGame. With resource 10
                    // present, the "shown" preference is stored only when that dialog completes,
                    // so leaving before then shows the sequence again next time.
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_GAME_TYPE_2, DialogContext.CreateCallBacks(new BaseContext.Callback[]{OnShowCompleteIntroGame}), new object[] {
                            SF.Get<MasterAppSettingService>().GetConfig<AppData.IntroGameConfig>().IntroResource10
                        });;
                }else{
                    // With no resource 10, nothing will call back, so the preference is stored and
                    // the header's screen block is released here instead.
                    SF.Get<UserPreferenceService>().SetBool(GameDefine.SHOW_INTRODUCE_AFTER_EVENT_INIT, true);
                    SceneManager.Instance.HeaderViewModel.BlockScreen = false;
                }
            }
        }
    }
    private void OnShowCompleteIntroGame(params object[] args){
        SF.Get<UserPreferenceService>().SetBool(GameDefine.SHOW_INTRODUCE_AFTER_EVENT_INIT, true);
    }
    
    public void ShowBannerUnlockEventVeryHard(){
        // A one-shot preference: it is cleared before the dialog is requested, so the very-hard
        // unlock banner appears once per time the flag is set elsewhere.
        if(SF.Get<UserPreferenceService>().GetBool(GameDefine.KEY_SHOW_BANNER_UNLOCK_AREA, false)){
            SF.Get<UserPreferenceService>().SetBool(GameDefine.KEY_SHOW_BANNER_UNLOCK_AREA,false);
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA, null, new object[] {
                SF.Get<MasterAppSettingService> ().GetConfig<AppData.CommonResource> ().UnlockEventVeryHardId, this
            });
        }
    }
    /// <summary>
    /// Shows the arena unlock banner in one of three ways: after arena training is complete, as a
    /// guild-only unlock, or plainly. isCompleteArenaTranning takes priority over isShowGuild.
    /// </summary>
    public void ShowBannerUnlockGachi(bool isCompleteArenaTranning = true, bool isShowGuild = false){
        bool isShowUnlock = false;
        // FindKey returning null means the banner preference was never written. Under V2, a
        // finished MISSION_VER2_18 then stands in for the stored flag on that first check.
        if(SF.Get<UserPreferenceService>().FindKey(GameDefine.KEY_SHOW_BANNER_UNLOCK_GACHI) == null && IsApplyPushMissionV2){
            AppData.UserMission _userMission18 = missionService.GetUserMission(GameDefine.MISSION_VER2_18);
            if(_userMission18 != null && _userMission18.StatusType == MissionStatusTypeEnum.DONE){
                isShowUnlock = true;
            }
        }
        if (SF.Get<UserPreferenceService> ().GetBool (GameDefine.KEY_SHOW_BANNER_UNLOCK_GACHI, false) || isShowUnlock) { // V2: dk lan dau do task
            // Training is complete: the arena unlocks with the guild still blocked. The guild
            // unlock and arrow preferences are stored so ShowPopupOrArrowGuild can show them
            // later.
            if (isCompleteArenaTranning) {
                _isShowUnlockPVP = true;
                BtnQuest.interactable = true;
                IsBlockGuild = true;
                SF.Get<UserPreferenceService> ().SetBool (GameDefine.KEY_SHOW_BANNER_UNLOCK_GACHI, false);
				userPreferenceService.SetInt (GameDefine.SHOW_UNLOCK_GUILD, (int)ValueFormatInt.BOOL.TRUE);
				userPreferenceService.SetInt (GameDefine.SHOW_ARROW_UNLOCK_GUILD, (int)ValueFormatInt.BOOL.TRUE);
                SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_UNLOCK_GACHA, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnUnlockArenaCompleted }), new object[] {
                    SF.Get<MasterAppSettingService> ().GetConfig<AppData.CommonResource> ().UnlockGachiId, this
                });
                IsShowArrowGuild = false;
            } else {
                // Training is not complete but the guild should unlock: PVP stays hidden, and the
                // guild stays blocked unless the intro-after-event preference is already set.
                if(isShowGuild){
                    _isShowUnlockPVP = false;
                    BtnQuest.interactable = true;

                    //Set Block Guild at mypage, will not show banner unlock if block
                    if(SF.Get<UserPreferenceService>().GetBool(GameDefine.SHOW_INTRODUCE_AFTER_EVENT_INIT, false)){
                          IsBlockGuild = false;
                    }

                    // don't show unlock guild if not enter guild 2nd time.
                    if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)
                        && !SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true)){
                        // The callback passed to Run.After reads the banner preference again with
                        // a default of true, and clears it before showing the dialog, so a flag
                        // cleared by another path in the meantime stops a second banner.
                        Run.After(0.5f, () => {
                            if(SF.Get<UserPreferenceService>().GetBool (GameDefine.KEY_SHOW_BANNER_UNLOCK_GACHI, true)){
                                SF.Get<UserPreferenceService>().SetBool(GameDefine.KEY_SHOW_BANNER_UNLOCK_GACHI, false);
                                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnUnlockArenaCompleted }), new object[] {
                                    SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().UnlockGachiId, this
                                });
                                IsShowArrowGuild = false;
                            }
                        });
                    }
                    
                    // no arena training : unlock guild
                    userPreferenceService.SetInt (GameDefine.SHOW_UNLOCK_GUILD, (int)ValueFormatInt.BOOL.TRUE);
                    userPreferenceService.SetInt (GameDefine.SHOW_ARROW_UNLOCK_GUILD, (int)ValueFormatInt.BOOL.TRUE);
                    // Stores both guild preferences first so a later ShowPopupOrArrowGuild can
                    // restore them, then asks for the one-time guild unlock banner.
                    ShowBannerGuild(false);
                }else{
                    // Neither option is set: the arena and the guild both unlock at once, and the
                    // banner flag is consumed before the dialog appears.
                    _isShowUnlockPVP = true;
                    BtnQuest.interactable = true;
                    IsBlockGuild = false;
                    SF.Get<UserPreferenceService> ().SetBool (GameDefine.KEY_SHOW_BANNER_UNLOCK_GACHI, false);
                    SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_UNLOCK_GACHA, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnUnlockArenaCompleted }), new object[] {
                        SF.Get<MasterAppSettingService> ().GetConfig<AppData.CommonResource> ().UnlockGachiId, this
                    });
                    IsShowArrowGuild = false;
                }
            }
        }
    }
    /// <summary>
    /// Completion callback of the arena unlock dialog. Under the VERSION_3_0_0 check it returns
    /// while the guild scene has never been entered, which leaves the battle button in its current
    /// state.
    /// </summary>
    public void OnUnlockArenaCompleted(params object[] args){
        // don't show unlock guild if not enter guild 2nd time.
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)
            && SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
        {
            return;
        }
        BtnBattle.enabled = true;
        IsBlockBattle = false;
        ShowBattleFake = false;
        // With training completed, this refreshes PVP, arena unlock, the countdown (recheck false,
        // so the text may show) and the start/end display in that order. Otherwise the arena start
        // flow is shown instead.
        if (trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED) {
            CheckPvp();
            CheckUnlockArena ();
            CheckTimeArena (false);
            ShowStartEndGachi (true);
        } else {
            ShowStartArena ();
        }
    }
    /// <summary>
    /// isOn plays the unlock sound and shows the placeholder quest button; false hides it again.
    /// </summary>
    public void ShowEffectForUnlockEventVeryHard(bool isOn){
        if(isOn){
            unlockBattleSound.Play();
            ShowQuestFake = true;
        }else{
            ShowQuestFake = false;
        }
    }
    /// <summary>
    /// The on phase plays the sound, marks the arena unlocked and hides the guild arrow. The off
    /// phase hides the placeholder button and sets IsShowEffectUnlockGachi.
    /// </summary>
    public void ShowEffectForUnlockGachi(bool isOn){
        if(isOn){
            unlockBattleSound.Play ();
            ShowBattleFake = true;
            IsUnlockArena = true;
            IsShowArrowGuild = false;
        }else{
            ShowBattleFake = false;
            IsShowEffectUnlockGachi = true;
        }
    }
    public void CheckShowImageBattleForArena(){
        // The in-arena sprite is used during a battle round, and also while the tutorial is at or
        // before TRAINING_TUTORIAL_A_STEP_4 once the guild preference reads false. Both the real
        // and the placeholder image are kept the same.
        if (IsInBattleTime || (trainingArenaService.CurrentStep <= TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4 && !userPreferenceService.GetBool (GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))) {
            ImageBattle.sprite = InArenaTime;
            ImageBattleFake.sprite = InArenaTime;
        } else {
            ImageBattle.sprite = NoneArena;
            ImageBattleFake.sprite = NoneArena;
        }
    }

    public void ShowIntroLowStamina(){
        // _showedIntro limits this dialog to once per view model instance. The stamina test uses
        // <=, so stamina exactly equal to STAMINA_LOW also counts.
        if(userPreferenceService.GetBool(GameDefine.NOT_SHOW_INTRO_STAMINA, 
                                            false) 
            && userInfoService.FindOne().Stamina <= GameDefine.STAMINA_LOW
            && !_showedIntro){
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INTRO_LOW_STAMINA);
            _showedIntro = true;
        }
    }
    public void CheckUnlockArena(){
        // Outside V2 the arena always unlocks. In V2 it needs MISSION_VER2_18 done and no special
        // area start. IsUnlockArena is only set to true here, so an earlier true value stays.
        if(!VersionControl.IsApplyPushMissionV2){
            IsUnlockArena = true;
        }else{
            AppData.UserMission _userMission18 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_18);
            if(_userMission18 != null && _userMission18.StatusType == MissionStatusTypeEnum.DONE && !SF.Get<AreaService>().CheckStartInitSpecialArea()){
                IsUnlockArena = true;
            }
        }
        // The guild button stays blocked exactly as long as the arena is locked.
        IsBlockGuild = !IsUnlockArena;
    }

    public void CheckTimeArena(bool recheck = false){
        // Nothing is computed until the arena is unlocked and training is completed. In every
        // other case preArenaTime is false, which hides the countdown text below.
        if (IsUnlockArena && trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED) {
            preArenaTime = false;
            TimeTextArena = string.Empty;
            seasonTime = arenaService.GetArenaSeasonTime (true);
            IsInBattleTime = false;
            IsShowPointRemain = false;

            if (seasonTime == ArenaSeasonTime.BATTLE_TIME) {
                // A non-negative result is taken as the index of the running round in ArenaTime.
                // The bound check skips the text if that index falls outside the list.
                int currentTime = arenaService.CheckCurrentGachiTime (true);
                if (currentTime >= 0) {
                    preArenaTime = true;
                    if (ArenaTime.Count > currentTime) {
                        IsLastRound = arenaService.IsLastBattleRound(currentTime, ArenaTime.Count);
                        IsInBattleTime = true;
                        string tempTimeText = ArenaTime [currentTime].EndTime;
                        // totalTime comes from the running round's EndTime. It is copied to the
                        // float tempTotalTime, which SetTextTitleTime formats.
                        totalTime = TimeHelper.CheckTimeArena(tempTimeText);
                        tempTotalTime = (float)totalTime;
                        SetTextTitleTime ();
                    }
                } else {
                    // Between rounds, a negative next index means no round is left today: the
                    // first round (index 0) is used and one day of seconds is added. For example,
                    // 3600 seconds to ArenaTime[0].StartTime becomes 3600 plus SECOND_IN_DAY.
                    indexNextTime = arenaService.CheckNextGachiTime (true);
                    isAddDay = false;
                    if(indexNextTime < 0) {
                        // isAddDay is cleared above on each call, so it is only true when no
                        // round is left today.
                        isAddDay = true;
                        indexNextTime = 0;
                    }
                    if (ArenaTime.Count > indexNextTime) {
                        string tempTimeText = ArenaTime [indexNextTime].StartTime;
                        totalTime = TimeHelper.CheckTimeArena(tempTimeText);
                        if (isAddDay) {
                            totalTime += TimeHelper.SECOND_IN_DAY;
                        }
                        tempTotalTime = (float)totalTime;
                        nextTimeText = ArenaTime [indexNextTime].StartTime;
                        SetTextTitleTime ();
                    }
                }
                // Called for both in-round and between-round states of BATTLE_TIME, so the reward
                // badge stays in step with the countdown.
                CheckShowBadgeRewardArena (recheck);
            } else if (seasonTime == ArenaSeasonTime.REWARD_TIME) {
                TimeTextArena = GameDefine.TITLE_ARENA_MODE_SENDING_REWARD;
            } else if (seasonTime == ArenaSeasonTime.STATISTIC_TIME) {
                TimeTextArena = GameDefine.TITLE_ARENA_MODE_STATISTIC;
            }
        } else {
            preArenaTime = false;
        }
        
        // The countdown is hidden while a DIALOG_BATTLE context is showing, or when called as a
        // recheck. Otherwise it follows the preArenaTime value worked out above.
        if (!SceneManager.Instance.IsShowingContext (new List<ContextEnum> () { ContextEnum.DIALOG_BATTLE })&& !recheck) {
            IsShowTextArenaTime = preArenaTime;
        } else
            IsShowTextArenaTime = false;

        CheckShowImageBattleForArena ();
    }
    /// <summary>
    /// Builds TimeTextArena from tempTotalTime. Above SECOND_IN_HOUR it shows whole hours rounded
    /// down; below that it shows units of TimeShowBadgeGuerrilla plus one, so partial units round
    /// up. With a divisor of 60, 125 seconds gives 2 + 1 = 3.
    /// </summary>
    public void SetTextTitleTime(){
        if (seasonTime == ArenaSeasonTime.BATTLE_TIME) {
            // During a round, the last round uses its own format string, but the same hour and
            // minute arithmetic.
            if (_isInBattleTime) {
                if (!IsLastRound) {
                    if (tempTotalTime > TimeHelper.SECOND_IN_HOUR) {
                        TimeTextArena = string.Format (GameDefine.ARENA_TIME_TEXT_MYPAGE, ((int)(tempTotalTime / TimeHelper.SECOND_IN_HOUR))) + string.Format(GameDefine.HOUR2, string.Empty);
                    } else {
                        TimeTextArena = string.Format (GameDefine.ARENA_TIME_TEXT_MYPAGE, ((int)(tempTotalTime / TimeShowBadgeGuerrilla) + 1)) + string.Format(GameDefine.MINUTE2, string.Empty);
                    }
                } else {
                    if (tempTotalTime > TimeHelper.SECOND_IN_HOUR) {
                        TimeTextArena = string.Format (GameDefine.ARENA_TIME_TEXT_MYPAGE_LAST_ROUND, ((int)(tempTotalTime / TimeHelper.SECOND_IN_HOUR))) + string.Format(GameDefine.HOUR2, string.Empty);
                    } else {
                        TimeTextArena = string.Format (GameDefine.ARENA_TIME_TEXT_MYPAGE_LAST_ROUND, ((int)(tempTotalTime / TimeShowBadgeGuerrilla) + 1)) + string.Format(GameDefine.MINUTE2, string.Empty);
                    }
                }
            } else {
                // Before the next round, more than an hour shows the start time through
                // CheckNextTimeArena, which also takes isAddDay. At or below one
                // TimeShowBadgeGuerrilla unit it always shows 1.
                if (tempTotalTime > TimeHelper.SECOND_IN_HOUR) {
                    TimeTextArena = TimeHelper.CheckNextTimeArena (nextTimeText, isAddDay);
                } else if (tempTotalTime > TimeShowBadgeGuerrilla) {
                    string tempTime = string.Format (GameDefine.MINUTE2, ((int)(tempTotalTime / TimeShowBadgeGuerrilla) + 1));
                    TimeTextArena = string.Format (GameDefine.TITLE_ARENA_MODE_BATTLE_NEXT_CLOSED_TIME, tempTime);
                } else {
                    string tempTime = string.Format (GameDefine.MINUTE2, 1);
                    TimeTextArena = string.Format (GameDefine.TITLE_ARENA_MODE_BATTLE_NEXT_CLOSED_TIME, tempTime);
                }
            }
        } else if (seasonTime == ArenaSeasonTime.REWARD_TIME) {
            TimeTextArena = GameDefine.TITLE_ARENA_MODE_SENDING_REWARD;
        } else if (seasonTime == ArenaSeasonTime.STATISTIC_TIME) {
            TimeTextArena = GameDefine.TITLE_ARENA_MODE_STATISTIC;
        }
    }
    /// <summary>
    /// Finds the first point threshold in the season's reward list that the user has not reached
    /// yet, and shows how many points remain and the matching reward icon.
    /// </summary>
    public void CheckShowBadgeRewardArena(bool recheck){
        AppData.MasterArenaSeason _tempArenaSeason = arenaService.GetCurrentSeason (false);
        AppData.MasterArenaSeasonOffline _tempArenaSeasonOffline = arenaOfflineService.GetCurrentSeason ();
        if (_tempArenaSeason == null && _tempArenaSeasonOffline == null)
            return;
        // The online season is preferred, and the offline season's PointRewardId is used only when
        // there is no online season. If both are missing, the method returns before touching
        // IsShowPointRemain.
        string _tempPointRewardId = _tempArenaSeason != null ? _tempArenaSeason.PointRewardId : _tempArenaSeasonOffline.PointRewardId;
        List<CommonObj.ItemNum> _listRewardArenaPoint = arenaService.GetListRewardArenaPoint (_tempPointRewardId);
        AppData.UserArenaSeason tempUserArenaSeason = arenaService.GetCurrentUserSeason (true);
        preShowPointArena = false;
        int tempUserPointRemain = 0;
        if (tempUserArenaSeason != null) {
            tempUserPointRemain = tempUserArenaSeason.ArenaPoint;
        }
        if (IsInBattleTime) {
            // List order decides the match. For example, with thresholds 100, 300 and 600 and 250
            // points, the first Num above 250 is 300, so PointRemain is 50. With no user season,
            // the points count as 0.
            foreach (CommonObj.ItemNum item in _listRewardArenaPoint) {
                if (item.Num > tempUserPointRemain) {
                    GetArenaRewardIcon (item.Id);
                    PointRemain = item.Num - tempUserPointRemain;
                    preShowPointArena = true;
                    break;
                }
            }
        }
        // Uses the same visibility rule as the countdown text. When hidden by a battle dialog or a
        // recheck, IsShowPointRemain keeps its previous value rather than being cleared.
        if (!SceneManager.Instance.IsShowingContext (new List<ContextEnum> () { ContextEnum.DIALOG_BATTLE }) && !recheck) {
            IsShowPointRemain = preShowPointArena;
        }
    }
    private void GetArenaRewardIcon(string rewardId){
        // Skips the rebuild when the reward id has not changed. oldArenaRewardIcon is updated only
        // when the master reward is found, so an unknown id is looked up again on every call.
        if (oldArenaRewardIcon.Equals (rewardId)) {
            return;
        }
        AppData.MasterGameReward masterGameReward = SF.Get<Gamerewardservice> ().FindById (rewardId);
        if (masterGameReward != null) {
            List<AppData.UserGift> giftRewarList = SF.Get<GiftboxService> ().GameRewardToGift (masterGameReward, SourceTypeEnum.NONE, string.Empty, string.Empty); 
            // The master reward is expanded into gifts, and SelectPriorityReward picks the single
            // gift that the icon will represent.
            AddRewardItem (SF.Get<GiftboxService> ().SelectPriorityReward (giftRewarList));
            oldArenaRewardIcon = rewardId;
        }
    }

    /// <summary>
    /// Builds the icon model for one gift. The default icon is TextureManager.PREFIX plus the
    /// present type; material, monster, ticket and gacha-ticket types replace it with their own
    /// image ids.
    /// </summary>
    private void AddRewardItem(AppData.UserGift reward){
        UI.RewardArenaPointController arenaPointController = new UI.RewardArenaPointController ();
        arenaPointController.IsSkillJewel = false;
        arenaPointController.IconReward = TextureManager.PREFIX + reward.PresentType;
        if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_MEDAL) {
            arenaPointController.RewardQuantity = reward.HeroesChallengeMedal.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE) {
            arenaPointController.RewardQuantity = reward.HeroesChallengeResetMedicine.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM) {
            arenaPointController.RewardQuantity = reward.ArenaBoostItem.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.ARENA_MEDAL) {
            arenaPointController.RewardQuantity = reward.ArenaMedal.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.DIAMOND) {
            arenaPointController.RewardQuantity = reward.Diamond.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.FRIEND_POINT) {
            arenaPointController.RewardQuantity = reward.FriendPoint.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.GOLD) {
            arenaPointController.RewardQuantity = reward.Gold.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.JEWEL) {
            // For jewels, material, monsters and tickets, the quantity comes from the linked
            // object's Num, and is left unset when the master record is missing.
            AppData.MasterSkillJewel masterSkillJewel = reward.MasterSkillJewel;
            if (masterSkillJewel != null) {
                arenaPointController.IsSkillJewel = true;
                arenaPointController.MasterData = masterSkillJewel.MasterSkill;
                arenaPointController.RewardQuantity = reward.JewelObj.Num.ToString ();
            }
        } else if (reward.PresentType == RewardTypeEnum.MATERIAL) {
            AppData.MasterMaterial masterMaterial = reward.MasterMaterial;
            if (masterMaterial != null) {
                arenaPointController.IconReward = masterMaterial.IconId;
                arenaPointController.RewardQuantity = reward.MaterialObj.Num.ToString ();
            }
        } else if (reward.PresentType == RewardTypeEnum.MONSTER) {
            AppData.MasterMonster masterMonster = reward.MasterMonster;
            if (masterMonster != null) {
                arenaPointController.IconReward = masterMonster.ThumbnailImageId;
                arenaPointController.RewardQuantity = reward.MonsterObj.Num.ToString ();
            }
        } else if (reward.PresentType == RewardTypeEnum.RARE_MEDAL) {
            arenaPointController.RewardQuantity = reward.RareMedal.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.TICKET) {
            AppData.MasterQuestTicket masterQuestTicket = reward.MasterQuestTicket;
            if (masterQuestTicket != null) {
                if (!string.IsNullOrEmpty (masterQuestTicket.ImageId)) {
                    arenaPointController.IconReward = masterQuestTicket.ImageId;
                }
                arenaPointController.RewardQuantity = reward.QuestTicketObj.Num.ToString ();
            }
        } else if (reward.PresentType == RewardTypeEnum.WAI_WAI_POINT || reward.PresentType == RewardTypeEnum.BATTLE_POINT) {
            arenaPointController.RewardQuantity = reward.EvraRioPoint.ToString ();
        } else if (reward.PresentType == RewardTypeEnum.GACHA_TICKET) {
            AppData.MasterTicketGacha masterTicketGacha = reward.MasterTicketGacha;
            if (masterTicketGacha != null) {
                if (!string.IsNullOrEmpty (masterTicketGacha.ImageId)) {
                    arenaPointController.IconReward = masterTicketGacha.ImageId;
                }
                arenaPointController.RewardName = masterTicketGacha.Title;
                arenaPointController.RewardQuantity = "1" + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        } else if (reward.PresentType == RewardTypeEnum.MONSTER_TICKET) {
            AppData.MasterSelectTicket masterSelectTicket = reward.MasterSelectTicket;
            if (masterSelectTicket != null) {
                arenaPointController.IconReward = masterSelectTicket.ImageId;
                arenaPointController.RewardName = masterSelectTicket.Title;
            }
            // Unlike the other master-backed types, the select ticket always shows a quantity of
            // one, even when MasterSelectTicket is null.
            arenaPointController.RewardQuantity = "1" + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
        }
        // Assigning the model replaces the previous reward icon as a whole.
        ArenaRewardIcon = arenaPointController;
    }
    public void checkShowTips(){
        TrainingArenaTutorialStageEnum _tempTutorialState = trainingArenaService.CurrentStep;
		// Tips are checked only at these four tutorial steps. At those steps, the auto training
		// team's monsters choose the ARENA_TOP tip group.
		if (_tempTutorialState == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4 || _tempTutorialState == TrainingArenaTutorialStageEnum.SELECTION_MATCHING || _tempTutorialState == TrainingArenaTutorialStageEnum.RANDOM_MATCHING_STEP2 || _tempTutorialState == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_3) {
			TeamService _teamService = SF.Get<TeamService> ();
			AppData.UserTeam  _userTeam = _teamService.GetAutoTeamTrainingArena ();
			AppData.MasterGroupArenaTip _masterTipGroup = trainingArenaService.GetArenaTip (ArenaTipTypeEnum.ARENA_TOP, _userTeam.UserMonsterList, null);
			if (_masterTipGroup != null) {
				MasterArenaTip _tempMasterTip = ListUltis.RandomElement (_masterTipGroup.MasterArenaTips);
				// Only the group's badge flag is used here. When no group is found,
				// IsShowTipsBadge keeps its old value.
				IsShowTipsBadge = _masterTipGroup.IsShowTipsBadge;
			}
		}
    }
    
    public void OnClickGuildButton(){
        // A blocked guild button only shows the locked banner and never contacts the guild
        // service.
        if(IsBlockGuild){
            ShowBannerGuild(true);
        }else{
            // enter scene guild: update IS_NEVER_ENTER_SCENE_GUILD_BEFORE = false;
            if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)
                && SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true)){
                SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, false);
            }
            
            // Tapping clears the stored arrow preference, not just the on-screen arrow, so
            // ShowPopupOrArrowGuild will not bring it back.
            if (IsShowArrowGuild) {
                userPreferenceService.SetInt (GameDefine.SHOW_ARROW_UNLOCK_GUILD, (int)ValueFormatInt.BOOL.FALSE);
                IsShowArrowGuild = false;
            }

            // The loading overlay is hidden in both the success and error callbacks, so every
            // reply removes it.
            SceneManager.Instance.ShowLoading(true, true);
            SF.Get<GuildService>().GetMyGuildInfo((AppData.UserGuild userGuild, AppData.UserGuildMember userGuildMember) => {
                // A reply with neither a guild nor a membership clears the cached guild data.
                // Otherwise all three caches are updated before IsInGuild is read, so the scene
                // choice uses the fresh data.
                if (userGuild == null && userGuildMember == null) {
                    SF.Get<GuildService>().DeleteCache();
                } else {
                    SF.Get<GuildService>().UpdateGuildCache(userGuild);
                    SF.Get<GuildService>().UpdateUserGuildMemberCache(userGuildMember);
                    MultiGuildService._Instance.updateGuildInfo(userGuild, true);
                }

                if (SF.Get<GuildService>().IsInGuild())
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
                }
                else
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
                }
                SceneManager.Instance.HideLoading();
            }, (int error, string mess) => {
                SceneManager.Instance.HideLoading();
                // Only NOT_FOUND_MY_GUILD_DATA shows an error dialog. Any other error just removes
                // the loading overlay and leaves the player on this page.
                if (error == (int)ResultCode.NOT_FOUND_MY_GUILD_DATA) {
                    SceneManager.Instance.ShowApiError(
                        (int)ResultCode.NOT_FOUND_MY_GUILD_DATA,
                        delegate (object[] arg) {
                        }
                    );
                }
            });
        }
    }

    /// <summary>
    /// The locked banner has three forms: the old-user message when the static VersionControl flag
    /// is off, the max-level message when the instance flag is off, and otherwise the configured
    /// lock banner shown as a priority dialog.
    /// </summary>
    private void ShowBannerGuild(bool isLock){
        if(isLock){
            if( !VersionControl.IsApplyPushMissionV2){
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_GUILD_MYPAGE_TITLE,GameDefine.BLOCK_ARENA_OLD_USER);
            }else if ( ! IsApplyPushMissionV2 ){
                SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_GUILD_MYPAGE_TITLE,GameDefine.BLOCK_PVP_MAX_LEVEL_MSG);
            }else{
                SceneManager.Instance.ShowPriorityCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA, null, new object[] {
                    SF.Get<MasterAppSettingService>().GetConfig<AppData.GuildConfig>().LockGuildBannerId, this
                });
            }
        }else{
            // _isShowUnlockGuildOneTime is set only after the version check passes, so an early
            // return still lets a later call show the banner.
            if(!_isShowUnlockGuildOneTime){
                // don't show unlock guild if not enter guild 2nd time.
                if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)
                    && !SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
                {
                    return;
                }
                _isShowUnlockGuildOneTime = true;
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_UNLOCK_GACHA, DialogContext.CreateCallBacks(new BaseContext.Callback[] { OnUnlockGuildComplete }), new object[] {
                    SF.Get<MasterAppSettingService>().GetConfig<AppData.GuildConfig>().UnlockGuildBannerId, this
                });
            }
        }
    }

    /// <summary>
    /// The on phase unblocks the guild button. The off phase may also show the guild arrow, unless
    /// the version check returns first or arena training is under way.
    /// </summary>
    public void ShowEffectForUnlockGuild(bool isOn){
        if (isOn) {
            unlockBattleSound.Play();
            ShowGuildFake = true;
            IsBlockGuild = false;
        } else {
            ShowGuildFake = false;

            // don't show unlock guild if not enter guild 2nd time.
            if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)
                && !SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
            {
                return;
            }

            if (!IsUnlockArenaTraining)
            {
                IsShowArrowGuild = true;
            }
        }
    }

    /// <summary>
    /// Restores guild prompts from the stored preferences. The unlock banner wins, and the arrow is
    /// used only when the arrow preference is set but the unlock preference is not.
    /// </summary>
    private void ShowPopupOrArrowGuild() {

        if (userPreferenceService.GetInt (GameDefine.SHOW_UNLOCK_GUILD, 0) == (int)ValueFormatInt.BOOL.TRUE) {
            ShowBannerGuild(false);
        }

		if (userPreferenceService.GetInt (GameDefine.SHOW_ARROW_UNLOCK_GUILD, 0) == (int)ValueFormatInt.BOOL.TRUE
		    && userPreferenceService.GetInt (GameDefine.SHOW_UNLOCK_GUILD, 0) != (int)ValueFormatInt.BOOL.TRUE){
            // don't show unlock guild if not enter guild 2nd time.
            if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)
                && !userPreferenceService.GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
            {
                return;
            }
			if (!IsUnlockArenaTraining){
				IsShowArrowGuild = true;
			}
        }
    }

    /// <summary>
    /// The header's screen block is released first, so it is cleared even when the version check
    /// returns early.
    /// </summary>
    public void OnUnlockGuildComplete(params object[] args)
    {
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;

        // don't show unlock guild if not enter guild 2nd time.
        if (VersionControl.IsBetweenVersion(VersionControl.VERSION_3_0_0, string.Empty)
            && !userPreferenceService.GetBool(GameDefine.IS_NEVER_ENTER_SCENE_GUILD_BEFORE, true))
        {
            return;
        }

        if (!IsUnlockArenaTraining)
        {
            IsShowArrowGuild = true;
        }
    }

    /// <summary>
    /// Both guild badges are cleared, then set again by the first condition that holds: a missed
    /// daily check-in, unread chat or a guild-top mission badge, new members, and finally cached
    /// join requests.
    /// </summary>
    private void CheckNotifyGuild()
    {
        IsShowNotifyGuild = false;
        IsShowNotifyGuildNormal = false;

        if (SF.Get<GuildService>().IsInGuild())
        {
            var userGuildMemberData = SF.Get<GuildService>().GetMyMemberInfo();
            if (userGuildMemberData != null)
            {
                long timestampMember = userGuildMemberData.LastCheckIn;
                long timestampCurrent = TimeHelper.CurrentTimeStamp();
                // The check-in badge compares the start-of-day timestamps from
                // BeginDayTimeStampJP, so any check-in before today's day boundary counts as
                // missed.
                IsShowNotifyGuildNormal = TimeHelper.BeginDayTimeStampJP(timestampMember) < TimeHelper.BeginDayTimeStampJP(timestampCurrent);
            }

            // A missed check-in shows the normal badge only. It skips every guild-notification
            // check and also the scout request below.
            if (IsShowNotifyGuildNormal) return;

            if (SceneManager.Instance.MyPageRealScene.FlyController.NumMessage != GameDefine.CHAT_VIEWED_ALL)
            {
                IsShowNotifyGuild = true;
            }
            else
            {
                var badgeTop = missionService.IsHaveBadgeGuildTop();
                if (badgeTop)
                {
                    IsShowNotifyGuild = true;
                }
            }
            if (IsShowNotifyGuild) return;
            IsShowNotifyGuild = SF.Get<GuildService>().CheckBadgeNewMember();

            if(!IsShowNotifyGuild)
            {
                IsShowNotifyGuild = SF.Get<GuildService>().BadgeRequestCache;
            }
        }
        
        // Scout invitations are fetched only when no normal badge is set and the guild is not
        // blocked. The callback sets the normal badge later, when a non-empty list arrives, after
        // this method has already returned.
        if (!IsShowNotifyGuildNormal && !IsBlockGuild)
        {
            SF.Get<GuildService>().GetUserScout((List<AppData.UserGuild> list) =>
            {
                if (list.Count > 0)
                {
                    IsShowNotifyGuildNormal = true;
                }
            }, null);
        }
    }

}
