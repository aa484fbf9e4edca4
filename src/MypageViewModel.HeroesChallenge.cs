/*
 * Drives the home screen's challenge-mission button, arrow and detail dialog, the Heroes Challenge
 * season texts and next-reward tip, the CRM banner strip and a background server sync. Each bound
 * property stores its value and calls NotifyProperty, so the view refreshes on every set. Two
 * coroutines restart themselves by name, so their bobbing loops run until stopped.
 * CheckShowBadgeHeroesChallenge is the entry point for the Heroes Challenge area: it may open an
 * end-of-season dialog and fills or clears texts by season phase. In battle time it calls
 * CheckReward, which gets the user's score from cache or server, passes it to LoadReward to pick
 * the next unreached threshold, then calls CheckBattleTime to write the stage countdown.
 */
using static CommonObj;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class MypageViewModel : SceneContext
{
    public static bool isShowHC = false;
    public static string curentStage = string.Empty;

    /// <summary>
    /// Opens the effort dialog first. The badge flag is turned off only once: it must have been
    /// raised (see the IsShowChallengeMission setter) and not yet tapped. The tap is then recorded
    /// and ShowBadgeEffort is re-notified so the view can drop the badge.
    /// </summary>
    public void ShowEffortDialog()
    {
        UiTeamView.ShowEffortDialog();
        var isNeedShow = userPreferenceService.GetBool(GameDefine.PRE_BADGE_EFFORT_NEED_SHOW, false);
        if (isNeedShow && !userPreferenceService.GetBool(GameDefine.PRE_BADGE_EFFORT_DID_TAP, false))
        {
            userPreferenceService.SetBool(GameDefine.PRE_BADGE_EFFORT_DID_TAP, true);
            NotifyProperty("ShowBadgeEffort", ShowBadgeEffort);
        }
    }

    /// <summary>
    /// Setting false is always stored and notified. Setting true is dropped without any notify when
    /// the version check fails or the IS_SHOW_CHALLENGE_MISSION preference key is absent. When both
    /// pass but no incomplete mission remains, true is turned into false before it is stored.
    /// </summary>
    public bool IsShowButtonChallengeMission
    {
        get
        {
            return _isShowButtonChallengeMission;
        }
        set
        {
            if (value)
            {
                if (VersionControl.IsBetweenVersion(VersionControl.VERSION_2_2_0))
                {
                    var key = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION);
                    if (key == null) return;
                    var mission = SF.Get<ChallengeMissionService>().GetNextInCompleteMission();
                    if (mission == null) value = false;
                }
                else
                {
                    return;
                }
            }
            _isShowButtonChallengeMission = value;
            NotifyProperty(GetMemberName(() => IsShowButtonChallengeMission), _isShowButtonChallengeMission);
        }
    }

    /// <summary>
    /// Does nothing at all, not even a notify, until the IS_SHOW_CHALLENGE_MISSION key exists. True
    /// starts the LocalXExpire bobbing loop and false stops it, so the arrow's movement follows its
    /// visibility.
    /// </summary>
    public bool IsShowArrowChallengeMission
    {
        get
        {
            return _isShowArrowChallengeMission;
        }
        set
        {
            var key = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION);
            if (key == null) return;
            if (value)
            {
                // Started by name so that the matching StopCoroutine string call can stop it,
                // including the copies the loop keeps starting.
                StartCoroutine("LocalXExpire");
            }
            else
            {
                StopCoroutine("LocalXExpire");
            }
            _isShowArrowChallengeMission = value;
            NotifyProperty(GetMemberName(() => IsShowArrowChallengeMission), _isShowArrowChallengeMission);
        }
    }

    /// <summary>
    /// The stored value is forced to false until training arena progress reaches ARENA_STEP_FIVE,
    /// so callers cannot show the challenge mission early. Only after notifying does it check
    /// whether to raise the effort badge flag.
    /// </summary>
    public bool IsShowChallengeMission
    {
        get
        {
            return _isShowChallengeMission;
        }
        set
        {
            _isShowChallengeMission = value;
            // Relies on the enum order: any step at or after ARENA_STEP_FIVE counts as done.
            var isTutorialArena = trainingArenaService.CurrentStep >= TrainingArenaStepEnum.ARENA_STEP_FIVE;
            if (!isTutorialArena) _isShowChallengeMission = false;

            NotifyProperty(GetMemberName(() => IsShowChallengeMission), _isShowChallengeMission);

            //Check challenge mission 1 added shown to show badge if hasn't challenge mission 2
            if (_isShowChallengeMission)
            {
                var challengeMissionSv = SF.Get<ChallengeMissionService>();
                if (challengeMissionSv != null)
                {
                    bool isShown = challengeMissionSv.IsShownChallengeMission();
                    var nmission = challengeMissionSv.GetNextInCompleteMission("1");
                    // Example: mission "1" has been shown and the next incomplete mission after
                    // "1" is "2". The badge flag is then set once, and later sets find it already
                    // true and skip the notify.
                    if (isShown && nmission != null && nmission.Id == "2")
                    {
                        if (!userPreferenceService.GetBool(GameDefine.PRE_BADGE_EFFORT_NEED_SHOW, false))
                        {
                            userPreferenceService.SetBool(GameDefine.PRE_BADGE_EFFORT_NEED_SHOW, true);
                            NotifyProperty("ShowBadgeEffort", ShowBadgeEffort);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Horizontal offset bound by the view, written each frame by the LocalXExpire tween.
    /// </summary>
    public float LocalXValue
    {
        get
        {
            return _localXValue;
        }
        set
        {
            _localXValue = value;
            NotifyProperty(GetMemberName(() => LocalXValue), value);
        }
    }

    /// <summary>
    /// One cycle tweens 0 to 20 over 0.5 s, waits, then tweens 20 to 0 over 0.5 s and waits again,
    /// so the two tweens never overlap. It then starts a fresh copy of itself by name, giving an
    /// endless loop of about one second per cycle.
    /// </summary>
    IEnumerator LocalXExpire()
    {
        LeanTween.value(gameObject, 0, 20, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);

        LeanTween.value(gameObject, 20, 0, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);

        StartCoroutine("LocalXExpire");
    }

    /// <summary>
    /// LeanTween per-frame callback. It goes through the property so every frame sends a notify.
    /// </summary>
    void UpdateValue(float val)
    {
        LocalXValue = val;
    }

    /// <summary>
    /// Does nothing when no incomplete mission remains. Otherwise it saves the detail flag, which
    /// ShowChallengeMissionDetail reads on later visits to reopen the dialog, and then shows the
    /// dialog.
    /// </summary>
    public void OnClickChallengeMission()
    {
        var nextMission = SF.Get<ChallengeMissionService>().GetNextInCompleteMission();
        if (nextMission != null)
        {
            if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, false))
            {
                SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, true);
            }
            DialogChallengeMissionDetailViewModel.ShowChallengMissionDetail(nextMission, false);
        }
    }

    /// <summary>
    /// Reopens the mission detail dialog when the screen is entered. It returns early when the
    /// preference key is absent or IsShowChallengeMission is already true.
    /// </summary>
    public void ShowChallengeMissionDetail()
    {
        var key = SF.Get<UserPreferenceService>().FindKey(GameDefine.IS_SHOW_CHALLENGE_MISSION);
        if (key == null) return;

        if (IsShowChallengeMission) return;

        // Read before the detail branch so that the arrow at the end is updated even when the
        // dialog is skipped.
        var isHaveGiftBox = SF.Get<GiftboxService>().IsHaveChallengeGift();

        // Reopens only when the user opened the detail before (saved flag) and CommonLogicManager
        // has not yet marked it shown in this run.
        if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, false) && !CommonLogicManager.Instance.IsShowChallengeMissonDetail)
        {
            var nextMission = SF.Get<ChallengeMissionService>().GetNextInCompleteMission();
            if (nextMission != null)
            {
                //Handle for user reboot app again
                if (!isForceApp && nextMission.IsNotReshowPopup)
                {
                    DialogChallengeMissionDetailViewModel.HideChallengeMissionDetail();
                    SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, false);
                }
                else
                {
                    // Set before showing so that later calls in this run fail the check above and
                    // do not reopen the dialog.
                    CommonLogicManager.Instance.IsShowChallengeMissonDetail = true;
                    DialogChallengeMissionDetailViewModel.ShowChallengMissionDetail(nextMission, false);
                }
            }
            else
            {
                // No mission left: clearing the flag stops later entries from trying again.
                DialogChallengeMissionDetailViewModel.HideChallengeMissionDetail();
                SF.Get<UserPreferenceService>().SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_DETAIL, false);
            }
        }

        // The arrow, and with it the bobbing loop, is shown exactly when a challenge gift is
        // waiting in the gift box.
        IsShowArrowChallengeMission = isHaveGiftBox;

        if (!isForceApp) isForceApp = true;
    }

    public void HideChallengeMissionDetail()
    {
        if (!IsShowChallengeMission) return;

        DialogChallengeMissionDetailViewModel.HideChallengeMissionDetail();
    }

    public enum QuestEnum
    {
        None,
        ShowQuest,
        ShowBattle,
        SingleSelection,
        MultiSelection
    }

    /// <summary>
    /// Static, so it lasts across screen reloads in one process. ShowChallengeMissionDetail sets it
    /// at the end of its first call.
    /// </summary>
    public static bool isForceApp = false;

    /// <summary>
    /// When collection rewards are off or the service is locked, hides the button and moves the New
    /// and GiftBox buttons to fixed spots. This method never moves them back.
    /// </summary>
    public void CheckShowCollectionReward()
    {
        if (!AppData.GameSetting.IsShowCollectionReward() || SF.Get<CollectionRewardService>().IsLock)
        {
            ButtonCollectionReward.gameObject.SetActive(false);
            this.ButtonNew.localPosition = new Vector3(6f, -125f, 0);
            this.ButtonGiftBox.localPosition = new Vector3(6f, -15f, 0);
        }
    }

    /// <summary>
    /// Navigates to the series list in the user's own view only when the feature is on and
    /// unlocked. Otherwise it is a no-op.
    /// </summary>
    public void OnClickCollectionReward()
    {
        if (AppData.GameSetting.IsShowCollectionReward())
        {
            if (SF.Get<CollectionRewardService>().IsLock)
                return;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_SERIES_LIST, ViewMode.Myselft);
        }
    }

    /// <summary>
    /// Holds the next reward to display. LoadReward sets it, and the setter notifies the view.
    /// </summary>
    public UI.RewardArenaPointController RewardArenaPointController
    {
        get
        {
            return this._rewardArenaPointController;
        }
        set
        {
            this._rewardArenaPointController = value;
            this.NotifyProperty(this.GetMemberName(() => this.RewardArenaPointController), this._rewardArenaPointController);
        }
    }

    public float AlphaRewardHeroesChallenge
    {
        get
        {
            return _alphaRewardHeroesChallenge;
        }
        set
        {
            _alphaRewardHeroesChallenge = value;
            NotifyProperty(GetMemberName(() => AlphaRewardHeroesChallenge), _alphaRewardHeroesChallenge);
        }
    }

    public void CheckShowBadgeHeroesChallenge()
    {
        // The whole Heroes Challenge refresh is skipped while IsBlockGuild is true.
        if (!IsBlockGuild)
        {
            bool isShow = false;
            var sv = SF.Get<HeroesChallengeService>();
            //open badge end season from next night
            var seasonReward = sv.GetSeasonReward();
            if (seasonReward != null)
            {
                // A pending reward with a positive LastScoreReward opens the end-season dialog.
                // CancelInvoke also stops any pending or repeating Invoke of this method, so it
                // does not fire again behind the dialog. A reward with zero or less is only passed
                // by id to UpdateChallengeSeasonReward.
                if (seasonReward.LastScoreReward > 0)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_END_SEASON, DialogContext.CreateCallBacks(OnEndSeasonHeroesChallenge));
                    isShow = true;
                    CancelInvoke("CheckShowBadgeHeroesChallenge");
                }
                else
                {
                    sv.UpdateChallengeSeasonReward(seasonReward.Id);
                }
            }

            //change img button hero
            if (!isShow)
            {
                // The button-image update is skipped while the end-season dialog is up.
                CheckShowStartHeroesChallenge();
            }
            //check join?
            var userSeason = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
            // The red button is shown only when the user has joined the current season. Otherwise
            // every status text is blanked.
            RedGuildButton.SetActive(userSeason != null);
            if (userSeason == null)
            {
                Start_Battle.text = string.Empty;
                Reward.text = string.Empty;
                StatisticAndReward.text = string.Empty;
                RemainPoint.text = string.Empty;
                TipRward.SetActive(false);
            }

            //get next time
            var timeSchedule = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
            // Before a season starts, all texts are cleared and only the start countdown is
            // written. In any other phase the start line is blanked, and the battle branch below
            // may fill it in.
            if (timeSchedule == ArenaSeasonTime.NEXT_SEASON)
            {
                //clear text
                Start_Battle.text = string.Empty;
                Reward.text = string.Empty;
                StatisticAndReward.text = string.Empty;
                RemainPoint.text = string.Empty;
                TipRward.SetActive(false);
                CheckNextSeason();
            }
            else
            {
                TimeSchedule_Start.text = string.Empty;
            }

            //just show if season has begun
            var currentSS = SF.Get<HeroesChallengeService>().GetCurrentSeason();
            // Phase texts are applied only once the saved START_SESSION value equals the current
            // season id. Until then the texts cleared above stay empty.
            if (currentSS != null && SF.Get<UserPreferenceService>().GetString(GameDefine.START_SESSION_HEROES_CHALLENGE, string.Empty) == currentSS.Id)
            {
                // Here the tip can only be turned off, outside battle time. LoadReward is what
                // turns it on.
                if (TipRward.activeSelf)
                {
                    TipRward.SetActive(timeSchedule == ArenaSeasonTime.BATTLE_TIME);
                }
                //load season status:
                switch (timeSchedule)
                {
                    case ArenaSeasonTime.REWARD_TIME:
                        Start_Battle.text = string.Empty;
                        TimeSchedule_Start.text = string.Empty;
                        Reward.text = string.Empty;
                        var currentUserSeason = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
                        // The sending-reward message shows only while the user's season status is
                        // still NONE. Otherwise the line stays blank.
                        if (currentUserSeason !=null && currentUserSeason.StatusType == HeroesChallengeStatus.NONE)
                        {
                            //set message before time
                            StatisticAndReward.text = GameDefine.TITLE_ARENA_MODE_SENDING_REWARD;
                        }
                        else
                        {
                            StatisticAndReward.text = string.Empty;
                        }

                        break;
                    case ArenaSeasonTime.STATISTIC_TIME:
                        Start_Battle.text = string.Empty;
                        TimeSchedule_Start.text = string.Empty;
                        Reward.text = string.Empty;
                        StatisticAndReward.text = GameDefine.TITLE_ARENA_MODE_STATISTIC;
                        break;
                    // Battle time: CheckReward fills the reward tip and then writes the stage
                    // countdown.
                    case ArenaSeasonTime.BATTLE_TIME:
                        StatisticAndReward.text = string.Empty;
                        //show remain time staging
                        CheckReward();
                        break;
                    default:
                        break;
                }
            }
        }
    }

    //read after check reward nextstage
    public void CheckBattleTime()
    {
        //get current season
        var currentSS = SF.Get<HeroesChallengeService>().GetCurrentSeason();
        // Stage countdown. A stage is active when StartDate <= now < EndDate, and the countdown
        // then runs to its EndDate. With no active stage, it runs to the StartDate of the first
        // later stage. When neither exists, the texts are left untouched.
        if (currentSS != null)
        {
            //get time list
            bool isLastStage = false;
            var now = TimeHelper.CurrentTimeStamp();
            long nextTime = 0;
            if (currentSS.LstDateTime != null && currentSS.LstDateTime.Count > 0)
            {
                int index = -1;
                for (int i = 0; i < currentSS.LstDateTime.Count; i++)
                {
                    if (currentSS.LstDateTime[i].EndDate > now && currentSS.LstDateTime[i].StartDate <= now)
                    {
                        index = i;
                        nextTime = currentSS.LstDateTime[i].EndDate;
                        break;
                    }
                }
                // Worked out before the fallback search. Since index is -1 there and the list is
                // not empty, it stays false and is used only by the active-stage branch.
                isLastStage = index == currentSS.LstDateTime.Count - 1;

                if (index == -1)
                {
                    for (int i = 0; i < currentSS.LstDateTime.Count; i++)
                    {
                        if (currentSS.LstDateTime[i].StartDate > now)
                        {
                            index = i;
                            nextTime = currentSS.LstDateTime[i].StartDate;
                            break;
                        }
                    }
                    if (nextTime != 0)
                    {
                        // r is used as minutes (h = r / 60, truncated). Example: r = 150 gives h =
                        // 2 and the hours text. r = 60 gives h = 1, but r > 60 fails, so the
                        // minutes text shows 60. When r >= 1440 (h >= 24), nothing is written.
                        long r = TimeHelper.RemainFullMinutesRental(nextTime);
                        long h = r / 60;
                        if (h < 24)
                        {
                            string s = string.Empty;
                            if (r > 60)
                            {
                                s += string.Format(GameDefine.TIME_START_NEXT_SEASON_HH, h);
                            }
                            else
                            {
                                s += string.Format(GameDefine.TIME_START_NEXT_SEASON_Minutes, r);
                            }

                            TimeSchedule_Start.text = string.Empty;
                            Start_Battle.text = s;
                        }
                    }
                }
                else if (nextTime != 0)
                {
                    long r = TimeHelper.RemainFullMinutesRental(nextTime);
                    long h = r / 60;
                    if (h < 24)
                    {
                        // The label depends on whether the active stage is the last one in
                        // LstDateTime. The hour or minute amount is appended after it.
                        string s = isLastStage ? GameDefine.HEROES_CHALLENGE_LAST_STAGE : GameDefine.HEROES_CHALLENGE_NORMAl_STAGE;

                        if (r > 60)
                        {
                            s += string.Format(GameDefine.HEROES_CHALLENGE_HOUR, h);
                        }
                        else
                        {
                            s += string.Format(GameDefine.HEROES_CHALLENGE_MINUTE, r);
                        }

                        TimeSchedule_Start.text = string.Empty;
                        Start_Battle.text = s;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Start countdown for the next season. It uses the result of GetNextSeason without a null
    /// check, so it expects a next season to exist. d is whole hours of the remaining minutes r.
    /// </summary>
    public void CheckNextSeason()
    {
        var nextSS = SF.Get<HeroesChallengeService>().GetNextSeason();
        long r = TimeHelper.RemainFullMinutesRental(nextSS.StartDate);
        long d = r / 60;
        // Example: r = 1500 gives d = 25 and a month/day date. r = 1440 gives d = 24, which fails
        // > 24 and shows "24" hours. r = 59 gives d = 0 and shows 59 minutes.
        if (d > 24)
        {
            DateTime date = TimeHelper.ConvertTickToDayTimeJP(nextSS.StartDate);
            TimeSchedule_Start.text = string.Format(GameDefine.TIME_START_NEXT_SEASON_MM_DD, date.Month, date.Day);
        }
        else
        {
            if (d > 0)
            {
                TimeSchedule_Start.text = string.Format(GameDefine.TIME_START_NEXT_SEASON_HH, d);
            }
            else
            {
                TimeSchedule_Start.text = string.Format(GameDefine.TIME_START_NEXT_SEASON_Minutes, r);
            }
        }
    }

    /// <summary>
    /// Clears the same texts and tip that CheckShowBadgeHeroesChallenge blanks when there is no
    /// joined season.
    /// </summary>
    public void ResetData()
    {
        Start_Battle.text = string.Empty;
        TimeSchedule_Start.text = string.Empty;
        Reward.text = string.Empty;
        StatisticAndReward.text = string.Empty;
        RemainPoint.text = string.Empty;
        TipRward.SetActive(false);
    }

    public void CheckReward()
    {
        // Reset first so that a score from an earlier season or call never feeds LoadReward.
        TotalPt = 0;
        //Get season
        var userSeason = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
        if (userSeason != null)
        {
            //Get Data cache reward
            var lstReward = SF.Get<HeroesChallengeService>().GetListRewardChallengeScore(userSeason.MasterHeroesChallenge.ScoreRewardId);
            var cacheData = SF.Get<HeroesChallengeService>().FindHeroesChallengeInfoCache(userSeason.Id);
            // With the cache setting on and data present, the score and tip are filled at once.
            // Otherwise the server is asked. If that request fails, the empty error callback
            // leaves the old tip as it was.
            if (AppData.GameSetting.IsCheckCacheHeroChallenge && cacheData != null)
            {
                TotalPt = cacheData.TotalPersonGlobalScore;
                LoadReward(lstReward);
            }
            else
            {
                SF.Get<HeroesChallengeService>().GetMySeasonInfo(
                    userSeason.Id,
                    delegate (AppData.UserHeroesChallengeSeasonInfo data)
                     {
                         if (data != null)
                         {
                             TotalPt = data.TotalPersonGlobalScore;
                             LoadReward(lstReward);
                         }

                     },
                       delegate (int err, string msg)
                       {

                       });
            }
        }
        // Runs straight after the request is sent, without waiting for the server reply.
        CheckBattleTime();
    }

    /// <summary>
    /// Walks the thresholds in list order and uses the first entry whose Num is above TotalPt and
    /// whose reward resolves to at least one gift. Example: thresholds 100 and 300 with TotalPt
    /// 150. The first is passed over, the second is shown, and RemainPoint gets 150. When every
    /// threshold is reached, nothing changes and the earlier tip stays.
    /// </summary>
    public void LoadReward(List<ItemNum> list)
    {
        if (list != null && list.Count > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                var gameReward = SF.Get<Gamerewardservice>().FindById(list[i].Id);
                if (gameReward != null)
                {
                    var rwds = SF.Get<GiftboxService>().GameRewardToGift(gameReward, SourceTypeEnum.NONE, string.Empty, string.Empty);
                    if (rwds != null && rwds.Count > 0)
                    {
                        if (TotalPt < list[i].Num)
                        {
                            UI.RewardArenaPointController rawardPointController = new UI.RewardArenaPointController();

                            // An entry can turn into several gifts. Only the one chosen by
                            // priority is shown.
                            AppData.UserGift u = SF.Get<GiftboxService>().SelectPriorityReward(rwds);

                            rawardPointController.IsSkillJewel = false;
                            // The default icon is the prefix plus the present type. Materials,
                            // monsters, tickets, gacha and select tickets and battle points
                            // replace it below.
                            rawardPointController.IconReward = TextureManager.PREFIX + u.PresentType;
                            switch (u.PresentType)
                            {
                                case RewardTypeEnum.HEROES_CHALLENGE_MEDAL:
                                    rawardPointController.RewardQuantity = u.HeroesChallengeMedal.ToString();
                                    break;
                                case RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE:
                                    rawardPointController.RewardQuantity = u.HeroesChallengeResetMedicine.ToString();
                                    break;
                                case RewardTypeEnum.ARENA_BOOST_ITEM:
                                    rawardPointController.RewardQuantity = u.ArenaBoostItem.ToString();
                                    break;
                                case RewardTypeEnum.ARENA_MEDAL:
                                    rawardPointController.RewardQuantity = u.ArenaMedal.ToString();
                                    break;
                                case RewardTypeEnum.DIAMOND:
                                    rawardPointController.RewardQuantity = u.Diamond.ToString();
                                    break;
                                case RewardTypeEnum.FRIEND_POINT:
                                    rawardPointController.RewardQuantity = u.FriendPoint.ToString();
                                    break;
                                case RewardTypeEnum.GOLD:
                                    rawardPointController.RewardQuantity = u.Gold.ToString();
                                    break;
                                case RewardTypeEnum.JEWEL:
                                    var skillJewel = u.MasterSkillJewel;
                                    if (skillJewel != null)
                                    {
                                        rawardPointController.IsSkillJewel = true;
                                        rawardPointController.MasterData = skillJewel.MasterSkill;
                                        rawardPointController.RewardQuantity = u.JewelObj.Num.ToString();
                                    }
                                    break;
                                case RewardTypeEnum.MATERIAL:
                                    var material = u.MasterMaterial;
                                    if (material != null)
                                    {
                                        rawardPointController.IconReward = material.IconId;
                                        rawardPointController.RewardQuantity = u.MaterialObj.Num.ToString();
                                    }
                                    break;
                                case RewardTypeEnum.MONSTER:
                                    var monster = u.MasterMonster;
                                    if (monster != null)
                                    {
                                        rawardPointController.IconReward = monster.ThumbnailImageId;
                                        rawardPointController.RewardQuantity = u.MonsterObj.Num.ToString();
                                    }
                                    break;
                                case RewardTypeEnum.RARE_MEDAL:
                                    rawardPointController.RewardQuantity = u.RareMedal.ToString();
                                    break;
                                case RewardTypeEnum.TICKET:
                                    var questTicket = u.MasterQuestTicket;
                                    if (questTicket != null)
                                    {
                                        if (!string.IsNullOrEmpty(questTicket.ImageId))
                                        {
                                            rawardPointController.IconReward = questTicket.ImageId;
                                        }
                                        rawardPointController.RewardQuantity = u.QuestTicketObj.Num.ToString();
                                    }
                                    break;
                                case RewardTypeEnum.WAI_WAI_POINT:
                                case RewardTypeEnum.BATTLE_POINT:
                                    // Wai wai points share the battle point icon and both show the
                                    // EvraRioPoint amount.
                                    rawardPointController.IconReward = TextureManager.PREFIX + RewardTypeEnum.BATTLE_POINT;
                                    rawardPointController.RewardQuantity = u.EvraRioPoint.ToString();
                                    break;
                                case RewardTypeEnum.GACHA_TICKET:
                                    var gachaTicket = u.MasterTicketGacha;
                                    if (gachaTicket != null)
                                    {
                                        if (!string.IsNullOrEmpty(gachaTicket.ImageId))
                                        {
                                            rawardPointController.IconReward = gachaTicket.ImageId;
                                        }
                                        rawardPointController.RewardName = gachaTicket.Title;
                                        rawardPointController.RewardQuantity = 1 + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
                                    }
                                    break;
                                case RewardTypeEnum.MONSTER_TICKET:
                                    var selectTicket = u.MasterSelectTicket;
                                    if (selectTicket != null)
                                    {
                                        rawardPointController.IconReward = selectTicket.ImageId;
                                        rawardPointController.RewardName = selectTicket.Title;
                                    }
                                    rawardPointController.RewardQuantity = 1 + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
                                    break;
                            }

                            // A missing amount or an amount of exactly "1" is hidden, so single
                            // items show no number.
                            if (string.IsNullOrEmpty(rawardPointController.RewardQuantity) || rawardPointController.RewardQuantity == "1")
                            {
                                rawardPointController.RewardQuantity = string.Empty;
                            }

                            RewardArenaPointController = rawardPointController;

                            // Threshold minus score. This is always positive here because of the
                            // TotalPt < Num check.
                            RemainPoint.text = string.Format(GameDefine.HOME_SCORE, list[i].Num - TotalPt);
                            TipRward.SetActive(true);
                            // Stops after the first match so that only one next reward is
                            // displayed.
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Offset for the CRM banner, driven by LocalXExpireCRM the same way LocalXValue is driven.
    /// </summary>
    public float LocalXValueCRM
    {
        get
        {
            return _localXValueCRM;
        }
        set
        {
            _localXValueCRM = value;
            NotifyProperty(GetMemberName(() => LocalXValueCRM), value);
        }
    }

    /// <summary>
    /// Same one-second 0-20-0 loop as LocalXExpire, under its own name so each loop can be stopped
    /// on its own.
    /// </summary>
    IEnumerator LocalXExpireCRM()
    {
        LeanTween.value(gameObject, 0, 20, 0.5f).setOnUpdate(UpdateValueCRM);
        yield return new WaitForSeconds(0.5f);

        LeanTween.value(gameObject, 20, 0, 0.5f).setOnUpdate(UpdateValueCRM);
        yield return new WaitForSeconds(0.5f);

        StartCoroutine("LocalXExpireCRM");
    }

    void UpdateValueCRM(float val)
    {
        LocalXValueCRM = val;
    }

    /// <summary>
    /// Shows the CRM strip only outside the tutorial and only when its banner has items. The normal
    /// banner is placed at y -285 when the strip shows and at -412 when it does not.
    /// </summary>
    public void CheckBannerCRM()
    {
        isHaveCRM = false;
        if (!TutorialService.IsTutorial())
        {
            bannerCRM = bannerService.GetListBannerInContext(BannerController.PlaceBanner.MY_PAGE_CRM.ToString());
            if (bannerCRM != null && bannerCRM.MasterBannerItemList != null && bannerCRM.MasterBannerItemList.Count > 0)
            {
                isHaveCRM = true;
                LoopScrollViewBannerCRM.Init(bannerCRM.MasterBannerItemList);
                StartCoroutine("LocalXExpireCRM");
            }
        }
        BannerNorman.transform.localPosition = new Vector3(-415, isHaveCRM ? -285 : -412, 0);
        BannerCRM.SetActive(isHaveCRM);
    }

    /// <summary>
    /// Stops the bobbing loop and the auto-scroll but leaves the banner's visibility unchanged.
    /// </summary>
    public void OffCRM()
    {
        StopCoroutine("LocalXExpireCRM");
        LoopScrollViewBannerCRM.StopAutoMove();
    }

    /// <summary>
    /// Runs ServerDataService.Sync on this behaviour. The completion, error and progress callbacks
    /// are empty, so results are ignored here and the retry action handed to the error callback is
    /// never invoked.
    /// </summary>
    public void StartSubModuleInMypage()
    {
        StartCoroutine(SyncServerData());
    }

    IEnumerator SyncServerData()
    {
        Action complete = delegate ()
        {
        };

        Action<Action, Error> error = delegate (Action retry, Error e)
        {
        };

        Action<long, long, int, int> onUpdate = (long currentItem, long totalItem, int currentSegment, int totalSegment) =>
        {
        };

        // The wrapper coroutine ends only when Sync does. Both are tied to this MonoBehaviour's
        // lifetime.
        yield return StartCoroutine(ServerDataService.Sync(complete, error, onUpdate));
    }
}
