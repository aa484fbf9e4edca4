/*
 * Tracks a player's progress through the training arena, picks bot opponents and tips, and records
 * battle outcomes. The training win count on the achievement record drives GetTrainingStage, and
 * CurrentStep combines that stage with a tutorial step persisted in user preferences. After a
 * battle, UpdateTrainingAchievement updates counters between StorageHelper.Begin and Commit and
 * marks a reached reward milestone in a preference key, which CheckPointReward reads and
 * ReceiveWinReward clears on success. Opponents come from bot group master data:
 * DefineGroupBotTeam picks by win threshold, GetMatchingBotTeamsArena filters by season, points
 * and a re-meet cooldown, and GeneratePlayer turns the chosen team into a battle player.
 */
using System.Collections.Generic;


using System;
using AppData;
using BattleProto;
using static CommonObj;
using Gameprotobuf;
using System.Linq;
using UnityEngine;
using Battle;
using UserMonster = AppData.UserMonster;

// ReSharper disable once CheckNamespace
public class TrainingArenaService : BriteLix.IService
{
    public bool IsShowAnimStartArena = true;

    /// <summary>
    /// Maps a bot team Id to the timestamp at which GetMatchingBotTeamsArena last picked it; it
    /// lives only in this instance and drives the re-meet cooldown.
    /// </summary>
    private Dictionary<string, long> botMeetTime = new Dictionary<string, long>();

    public bool isShowTutorialAStep3 = true; // ステップ3の表示ステータスを保持するフラグ
    public bool isShowTutorialAStep4 = true; // ステップ4の表示ステータスを保持するフラグ

    public bool isShowTutorialBStep1;

    /// <summary>
    /// The three CRUD handles are assigned in Init, which the constructor calls, so they are set
    /// before any other member uses them.
    /// </summary>
    private CRUD<MasterGroupBotTeam> _groupTeamCrud;
    private CRUD<UserInfo> _userCrud;

    private CRUD<MasterGroupArenaTip> _groupTipCrud;

    /// <summary>
    /// Lazily built by WinRewardList and kept for the lifetime of the instance, so the list is read
    /// from master data once.
    /// </summary>
    private List<ItemNum> _winRewardList;

    /// <summary>
    /// Holds the bot team most recently chosen by GetMatchingBotTeamsArena.
    /// </summary>
    public MasterBotTeam masterBotTeam;

    // class comform to IService
    public TrainingArenaService()
    {
        Init();
    }

    public void Init()
    {
        _groupTeamCrud = CRUDFactory.GetCRUDByModel<MasterGroupBotTeam>();
        _groupTipCrud = CRUDFactory.GetCRUDByModel<MasterGroupArenaTip>();
        _userCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
    }

    /// <summary>
    /// Returns 0 when no achievement record exists, so a fresh player is treated as having no
    /// training wins.
    /// </summary>
    public int GetTrainingWinTime()
    {
        var achievement = SF.Get<AchievementService>().FindOne();
        return achievement != null ? achievement.TrainingArenaTotalWin : 0;
    }

    public int CurrentUserTeam = 6;

    /// <summary>
    /// Outside the version range or without a config, the stage is COMPLETED. Otherwise the checks
    /// run in order. With CompleteTrainingCondition 10 and RandomMatchingCondition 5: 0–1 wins give
    /// TUTORIAL_A, 2–4 SELECTION_MATCHING, 5 TUTORIAL_B, 6–9 RANDOM_MATCHING, 10 TUTORIAL_C and 11
    /// or more COMPLETED.
    /// </summary>
    public TrainingArenaStageEnum GetTrainingStage()
    {
        if (VersionControl.IsBetweenVersion( VersionControl.VERSION_3_0_0, string.Empty))
        {
            var winTime = GetTrainingWinTime();
            var arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<TrainingArenaConfig>();

            if (arenaConfig != null)
            {
                if (winTime <= 1)
                {
                    return TrainingArenaStageEnum.TRAINING_TUTORIAL_A;
                }

                if (winTime > arenaConfig.CompleteTrainingCondition)
                {
                    return TrainingArenaStageEnum.COMPLETED;
                }

                if (winTime == arenaConfig.CompleteTrainingCondition)
                {
                    return TrainingArenaStageEnum.TRAINING_TUTORIAL_C;
                }

                if (winTime < arenaConfig.RandomMatchingCondition)
                {
                    return TrainingArenaStageEnum.SELECTION_MATCHING;
                }

                if (winTime == arenaConfig.RandomMatchingCondition)
                {
                    return TrainingArenaStageEnum.TRAINING_TUTORIAL_B;
                }

                if (winTime >= arenaConfig.RandomMatchingCondition)
                {
                    return TrainingArenaStageEnum.RANDOM_MATCHING;
                }
            }
        }
        return TrainingArenaStageEnum.COMPLETED;
    }

    /// <summary>
    /// Sets the win count to ten times the completion threshold, which is above the threshold when
    /// it is positive, so GetTrainingStage reports COMPLETED. The guild notice runs inside the
    /// storage transaction, and the arena data is synced after the commit.
    /// </summary>
    public void setFinalTraining()
    {
        var achievement = SF.Get<AchievementService>().FindOne();
        if (achievement == null)
        {
            throw new ArgumentNullException("Null Achievement");
        }

        var arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<TrainingArenaConfig>();
        StorageHelper.Begin();
        achievement.TrainingArenaTotalWin = arenaConfig.CompleteTrainingCondition * 10;
        SF.Get<GuildService>().NotifyArenaTraining();
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
    }

    /// <summary>
    /// Throws if the battle has no player marked as mine or no achievement record exists. On a win,
    /// the count is raised before UpdateWinReward and TutorialAction read it, so both see the new
    /// total. The play count rises on every outcome.
    /// </summary>
    public void UpdateTrainingAchievement(Battle.Battle model)
    {
        var player = model.Players.FirstOrDefault(s => s.IsMine);
        if (player == null)
        {
            throw new ArgumentNullException("Null Player");
        }

        var achievement = SF.Get<AchievementService>().FindOne();
        if (achievement == null)
        {
            throw new ArgumentNullException("Null Achievement");
        }
        Dictionary<string, object> addition = new Dictionary<string, object>();

        StorageHelper.Begin();
        if (player.team == model.BattleResult.TeamWin)
        {
            achievement.TrainingArenaTotalWin ++;
            UpdateWinReward(achievement.TrainingArenaTotalWin);
            TutorialAction tutorialAction = new TutorialAction(achievement.TrainingArenaTotalWin);
            tutorialAction.Write();
            // The win total and tutorial point go into the log only on a win, so a loss is logged
            // with an empty addition.
            addition.Add("win", achievement.TrainingArenaTotalWin);
            addition.Add("arena_training_point", tutorialAction.TutorialPoint);
        }

        achievement.TrainingArenaTotalPlay ++;
        
        SF.Get<StageService>().WriteLogPvP(model, Ref.Battle().multi.roomDto, true, addition);
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
    }

    /// <summary>
    /// Returns reward entries sorted by ascending Num, the win count each one needs. If the config
    /// or reward record is missing, an empty list is cached and returned on later calls too.
    /// </summary>
    public List<ItemNum> WinRewardList()
    {
        if (_winRewardList == null)
        {
            _winRewardList = new List<ItemNum>();
            var arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<TrainingArenaConfig>();

            if (arenaConfig != null)
            {
                var arenaPointReward = CRUDFactory.GetCRUDByModel<MasterArenaPointReward>().FindById(arenaConfig.WinRewardId);

                if (arenaPointReward != null)
                {
                    _winRewardList = arenaPointReward.PointRewardList.OrderBy(s => s.Num).ToList();
                }
            }
        }

        return _winRewardList;
    }

    /// <summary>
    /// Reads the milestone stored by UpdateWinReward and pairs its reward with the next higher one.
    /// With rewards at 3, 5 and 10 wins and 5 stored, the result is (reward 5, reward 10); with 10
    /// stored it is (reward 10, null). With no stored value or no match, the default pair has both
    /// values null.
    /// </summary>
    public KeyValuePair<ItemNum, ItemNum> CheckPointReward()
    {
        var winTime = SF.Get<UserPreferenceService>().GetInt("TRAINING_ARENA_WIN_TIME", 0);

        if (winTime > 0)
        {
            var rewards = WinRewardList();
            int count = rewards.Count;

            for (int i = 0; i < count; i++)
            {
                var reward = rewards[i];
                if (reward.Num == winTime)
                {
                    ItemNum nextReward = null;
                    var nextIdx = i + 1;

                    if (nextIdx < count)
                    {
                        nextReward = rewards[nextIdx];
                    }

                    return new KeyValuePair<ItemNum, ItemNum>(reward, nextReward);
                }
            }
        }

        return default(KeyValuePair<ItemNum, ItemNum>);
    }

    /// <summary>
    /// The pending milestone key is deleted only when the reward service reports SUCCESS, so after
    /// a failure CheckPointReward still offers the same reward. The transaction commits and syncs
    /// either way.
    /// </summary>
    public void ReceiveWinReward(string rewardId)
    {
        StorageHelper.Begin();
        var result = SF.Get<Gamerewardservice>().ReceiveReward(rewardId, false, ActionLogType.ARENA_TRAINING_REWARD, string.Empty, false);
        if (result.result == BusinessResult.SUCCESS)
        {
            var preference = SF.Get<UserPreferenceService>();
            preference.DeleteKey("TRAINING_ARENA_WIN_TIME");
        }
        StorageHelper.Commit();
        UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
    }

    /// <summary>
    /// Stores the win count only when it exactly equals a reward's Num; any earlier unclaimed
    /// milestone is overwritten by the newer one.
    /// </summary>
    private void UpdateWinReward(int winTime)
    {
       var preference = SF.Get<UserPreferenceService>();
        var rewardEntity = WinRewardList().FirstOrDefault(s => s.Num == winTime);
        if (rewardEntity != null)
        {
            preference.SetInt("TRAINING_ARENA_WIN_TIME", winTime);
        }
    }

    /// <summary>
    /// Picks the training group with the highest win threshold the player has reached. With
    /// thresholds 0, 3 and 8 and 5 wins, the group with threshold 3 is chosen. Returns null when no
    /// group qualifies.
    /// </summary>
    public MasterGroupBotTeam DefineGroupBotTeam()
    {
        var winTime = GetTrainingWinTime();

        var botTeam = _groupTeamCrud
            .GetListAll()
            .Where(s => s.BotType == ArenaGroupBotType.TRAINING && s.TrainingArenaWinCondition <= winTime)
            .OrderByDescending(s => s.TrainingArenaWinCondition)
            .FirstOrDefault();

        return botTeam;
    }

    /// <summary>
    /// Shuffles the group's teams by sorting on random keys and takes up to numTeam; fewer come
    /// back if the group is smaller, and null if no group qualifies.
    /// </summary>
    public List<MasterBotTeam> GetMatchingBotTeams(int numTeam)
    {
        var botTeam = DefineGroupBotTeam();

        if (botTeam != null)
        {
            var rand = new System.Random();

            return botTeam.MasterBotTeamList.OrderBy(s => rand.Next()).Take(numTeam).ToList();
        }

        return null;
    }

    /// <summary>
    /// Builds a candidate list from the season's bot groups, then picks one at random and records
    /// the meet time. The cooldown comes from the offline or main arena config in seconds and is
    /// multiplied by 1000 before it is compared with timestamp differences. It stays 0 when the
    /// service or config is absent.
    /// </summary>
    public MasterBotTeam GetMatchingBotTeamsArena(UserArenaSeason userArenaSeason)
    {
        if (userArenaSeason == null) return null;
        // Any exception during selection is caught below and the method returns null, the same
        // result as finding no bot.
        try
        {
            bool isOffSeason = userArenaSeason.isOfflineSeason();
            long TimeRemeetBot = 0;
            if (isOffSeason)
            {
                ArenaOfflineService ArenaOfflineSrv = SF.Get<ArenaOfflineService>();
                if (ArenaOfflineSrv != null && ArenaOfflineSrv.ArenaConfig != null) {
                    TimeRemeetBot = ArenaOfflineSrv.ArenaConfig.TimeRemeetBot * 1000L;
                }
            }
            else
            {
                ArenaService ArenaSrv = SF.Get<ArenaService>();
                if (ArenaSrv != null && ArenaSrv.ArenaConfig != null)
                {
                    TimeRemeetBot = ArenaSrv.ArenaConfig.TimeRemeetBot * 1000L;
                }
            }
            var currentTime = TimeHelper.CurrentTimeStamp();
            // Main groups are used in a normal season and OFF_SEASON groups in an offline season;
            // no other bot type is ever included.
            IEnumerable<MasterGroupBotTeam> group = _groupTeamCrud.GetListAll().Where(s => (s.BotType == ArenaGroupBotType.MAIN && !isOffSeason) || (s.BotType == ArenaGroupBotType.OFF_SEASON && isOffSeason));
            List<MasterBotTeam> listMasterBots = new List<MasterBotTeam>();

            if (group != null)
            {
                foreach (var item in group)
                {
                    if (item != null)
                    {
                        var condition = item.MasterArenaBotsCondition;
                        if (condition != null)
                        {
                            // A conditional group qualifies when the season's arena points fall
                            // inside the inclusive PointFrom–PointTo range, or when a positive
                            // TotalBattle requirement has been reached.
                            if ((condition.PointFrom <= userArenaSeason.ArenaPoint &&
                                userArenaSeason.ArenaPoint <= condition.PointTo) ||
                                (condition.TotalBattle > 0 && userArenaSeason.TotalBattle >= condition.TotalBattle))
                            {
                                foreach (var masterBot in item.MasterBotTeamList)
                                {
                                    var userMonstersBot = GenerateUserMonsters(masterBot);
                                    if (isOffSeason)
                                    {
                                        // A bot is a candidate if it was never met or was last met
                                        // more than the cooldown ago, and its generated monsters
                                        // pass the season service's team validation.
                                        if (!botMeetTime.ContainsKey(masterBot.Id) || (botMeetTime.ContainsKey(masterBot.Id) && (currentTime - botMeetTime[masterBot.Id]) > TimeRemeetBot))
                                        {
                                            if (SF.Get<ArenaOfflineService>().isValidTeam(userMonstersBot))
                                            {
                                                listMasterBots.Add(masterBot);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (!botMeetTime.ContainsKey(masterBot.Id) || (botMeetTime.ContainsKey(masterBot.Id) && (currentTime - botMeetTime[masterBot.Id]) > TimeRemeetBot))
                                        {
                                            if (SF.Get<ArenaService>().isValidTeam(userMonstersBot))
                                            {
                                                listMasterBots.Add(masterBot);
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                // Groups without a condition act as a fallback and are checked only when no
                // conditional group produced a candidate.
                if (listMasterBots.Count == 0)
                {
                    foreach (var item in group)
                    {
                        if (item != null)
                        {
                            var condition = item.MasterArenaBotsCondition;
                            if (condition == null)
                            {
                                foreach (var masterBot in item.MasterBotTeamList)
                                {
                                    var userMonstersBot = GenerateUserMonsters(masterBot);
                                    if (isOffSeason)
                                    {
                                        if (!botMeetTime.ContainsKey(masterBot.Id) || (botMeetTime.ContainsKey(masterBot.Id) && (currentTime - botMeetTime[masterBot.Id]) > TimeRemeetBot))
                                        {
                                            if (SF.Get<ArenaOfflineService>().isValidTeam(userMonstersBot))
                                            {
                                                listMasterBots.Add(masterBot);
                                            }
                                        }

                                    }
                                    else
                                    {
                                        if (!botMeetTime.ContainsKey(masterBot.Id) || (botMeetTime.ContainsKey(masterBot.Id) && (currentTime - botMeetTime[masterBot.Id]) > TimeRemeetBot))
                                        {
                                            if (SF.Get<ArenaService>().isValidTeam(userMonstersBot))
                                            {
                                                listMasterBots.Add(masterBot);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                if (listMasterBots.Count == 0)
                {
                    return null;
                }
                else
                {
                    // The integer Range overload excludes its upper bound, so the index is always
                    // inside the list.
                    var index = UnityEngine.Random.Range(0, listMasterBots.Count);
                    var masterBotTeam = listMasterBots[index];
                    if (masterBotTeam != null)
                    {
                        // Recording the pick time starts this bot's cooldown, which keeps later
                        // calls from choosing it again within TimeRemeetBot.
                        if (botMeetTime.ContainsKey(masterBotTeam.Id))
                        {
                            botMeetTime[masterBotTeam.Id] = currentTime;
                        }
                        else
                        {
                            botMeetTime.Add(masterBotTeam.Id, currentTime);
                        }
                    }
                    this.masterBotTeam = masterBotTeam;
                    return masterBotTeam;
                }
            }
        }
        catch (Exception)
        {
        }
        return null;
    }

    /// <summary>
    /// Creates one user monster per bot monster, in master list order.
    /// </summary>
    public List<UserMonster> GenerateUserMonsters(MasterBotTeam botTeam)
    {
        var userMonsters = new List<UserMonster>();

        foreach (var bm in botTeam.MasterBotMonsterList)
        {
            userMonsters.Add(MonsterService.CreateNewUserMonster(bm));
        }

        return userMonsters;
    }

    /// <summary>
    /// Builds the opponent as player "BOT" in slot 2 on team B. The profile's custom data is
    /// deserialized, edited and serialized back. In the main arena, the bot's master rank, good-job
    /// count, class icon, guild mark and nickname replace the generated ones.
    /// </summary>
    public BattleProto.Player GeneratePlayer(MasterBotTeam botTeam, bool isArenaMain = false)
    {
        var userInfoCommon = GenerateUserInfoCommon(botTeam);
        var userMonsters = GenerateUserMonsters(botTeam);
       
        var playerDto = MultiManager.CreatePlayer(userInfoCommon, userMonsters, 3, (int)PlayerSlot.PlayerSlot2, PlayerTeam.TeamB, false, true);
        var playerData = PlayerData.Deserialize(playerDto.CustomData);
        
        playerData.Rank = userInfoCommon.Rank;
        playerData.GoodJobNum = userInfoCommon.GoodJob;
        var playerName = botTeam.TeamName;

        if (isArenaMain)
        {
            var arenaService = SF.Get<ArenaService>();

            // アリーナ称号アイコン命名規則
            // "arena_team_class_{arenaSeasonId}_{classLank}"
            if (arenaService.GetLastestSeason() != null)
            {
                playerData.ArenaClassIcon = arenaService.GetIconClass(
                    arenaService.GetLastestSeason().Id, botTeam.ArenaClass);
            }

            playerData.Rank = botTeam.UserRank;
            playerData.GoodJobNum = botTeam.GoodJob;

            // アリーナのバナーID
            var guildService = SF.Get<GuildService>();
            var guildMarkId = botTeam.GuildMarkId;

            // A missing guild mark id, or "0", falls back to mark "1".
            if (string.IsNullOrEmpty(guildMarkId) || guildMarkId == "0")
            {
                guildMarkId = "1";
            }

            // The guild mark is looked up only when the team has a name; the guild name is set
            // from the team name whether or not a mark was found.
            if (!string.IsNullOrEmpty(botTeam.TeamName))
            {
                var guildMark = guildService.GetListGuildMark().Find((MasterGuildMark s) => s.Id == guildMarkId);
                if (guildMark != null)
                {
                    playerData.GuildMark = guildMark.MarkId;
                }
            }

            playerData.GuildName = botTeam.TeamName;
            playerData.Shougou = botTeam.Shougou;
            // In the main arena the bot shows its nickname; otherwise it shows its team name.
            playerName = botTeam.NickName;
        }

        var botPlayer = new BattleProto.Player
        {
            Id = "BOT",
            Master = false,
            Name = playerName,
            Point = 0,
            Ready = false,
            Slot = (uint)PlayerSlot.PlayerSlot2,
            Team = (int)PlayerTeam.TeamB,
            CustomData = PlayerData.SerializeToBytes(playerData),
        };

        return botPlayer;
    }

    /// <summary>
    /// Gives the bot a fresh id ending in "-NPC" and a rank from RandomService.RandomRange within 5
    /// of the user's own rank, raised to at least 6. For a user of rank 4 the range is -1 to 9, so
    /// any draw below 6 becomes 6. It needs an existing user info record.
    /// </summary>
    private UserInfoCommon GenerateUserInfoCommon(MasterBotTeam botTeam)
    {
        var myUserInfo = _userCrud.FindOne();
        var botUserInfo = new UserInfoCommon
        {
            Id = GuidService.GetGUID() + "-NPC",
            Nickname = botTeam.TeamName,
            Rank = Math.Max(RandomService.RandomRange(myUserInfo.Rank - 5, myUserInfo.Rank + 5), 6),
            GoodJob = RandomService.RandomRange(0, 100)
        };

        return botUserInfo;
    }

    /// <summary>
    /// Sets both the play and win counts to the given value. Zero also rewinds the tutorial to A
    /// step 1 and resets the step-4 arrow and popup flags. The arena data is then synced.
    /// </summary>
    public void CheatWin(int win)
    {
        var achievement = SF.Get<AchievementService>().FindOne();
        achievement.TrainingArenaTotalPlay = win;
        achievement.TrainingArenaTotalWin = win;

        if (win == 0)
        {
            _currentStep = TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_1;
            var preference = SF.Get<UserPreferenceService>();
            preference.SetInt("TRAINING_ARENA_TUTORIAL_STEP", (int)_currentStep);
            preference.SetBool(GameDefine.TRAINING_TUTORIAL_A_STEP_4_SHOW_ARROW, true);
            preference.SetBool(GameDefine.IS_NEED_SHOW_TRAINING_POPUP_M22_STEP_4, false);
        }
       
        UserDataSyncService.SyncForLogic(DataLogicType.ARENA_SEASON);
    }

    /// <summary>
    /// The in-memory tutorial step. While it equals NONE, CheckAndResetCurrentStep loads it from
    /// preferences.
    /// </summary>
    private TrainingArenaTutorialStageEnum _currentStep;

    /// <summary>
    /// Loads only while the field is NONE, defaulting to A step 1 when nothing is stored; after
    /// that the in-memory value is used.
    /// </summary>
    private void CheckAndResetCurrentStep()
    {
        if (_currentStep == TrainingArenaTutorialStageEnum.NONE)
        {
            var preference = SF.Get<UserPreferenceService>();
            var step = SF.Get<UserPreferenceService>().GetInt("TRAINING_ARENA_TUTORIAL_STEP", (int)TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_1);
            _currentStep = (TrainingArenaTutorialStageEnum)step;
        }
    }

    /// <summary>
    /// The getter maps the current stage to a step. In tutorial A the stored step is capped at A
    /// step 4. In tutorial B only B steps 2 and 3 pass through. In random matching,
    /// RANDOM_MATCHING_STEP2 or B step 3 both give RANDOM_MATCHING_STEP2.
    /// </summary>
    public TrainingArenaTutorialStageEnum CurrentStep
    {
        get
        {
            switch (GetTrainingStage())
            {
                case TrainingArenaStageEnum.TRAINING_TUTORIAL_A:
                    CheckAndResetCurrentStep();
                    if (_currentStep > TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4)
                    {
                        return TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4;
                    }

                    return _currentStep;

                case TrainingArenaStageEnum.SELECTION_MATCHING:
                    return TrainingArenaTutorialStageEnum.SELECTION_MATCHING;

                case TrainingArenaStageEnum.TRAINING_TUTORIAL_B:
                    CheckAndResetCurrentStep();
                    if (_currentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_2
                        || _currentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_3)
                    {
                        return _currentStep;
                    }
                    else
                    {
                        return TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B;
                    }

                case TrainingArenaStageEnum.RANDOM_MATCHING:
                    CheckAndResetCurrentStep();
                    if (_currentStep == TrainingArenaTutorialStageEnum.RANDOM_MATCHING_STEP2 || _currentStep == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_B_STEP_3)
                    {
                        return TrainingArenaTutorialStageEnum.RANDOM_MATCHING_STEP2;
                    }
                    else
                    {
                        return TrainingArenaTutorialStageEnum.RANDOM_MATCHING;
                    }

                case TrainingArenaStageEnum.TRAINING_TUTORIAL_C:
                    return TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_C;

                case TrainingArenaStageEnum.NONE:
                case TrainingArenaStageEnum.COMPLETED:
                    return TrainingArenaTutorialStageEnum.COMPLETED;

                default:
                    return _currentStep;
            }
        }
        // The setter only moves forward in enum order and persists each advance. Reaching A step 4
        // also sets the flags that show the challenge mission and the step-4 popup.
        set
        {
            if (value > _currentStep)
            {
                _currentStep = value;
                var preference = SF.Get<UserPreferenceService>();
                preference.SetInt("TRAINING_ARENA_TUTORIAL_STEP", (int)_currentStep);
                if (value == TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4)
                {
                    preference.SetBool(GameDefine.IS_SHOW_CHALLENGE_MISSION_AFTER_ARENA_TRAINING, true);
                    preference.SetBool(GameDefine.IS_NEED_SHOW_TRAINING_POPUP_M22_STEP_4, true);
                }
            }
        }
    }

    /// <summary>
    /// Tips of the requested type are ranked by higher WinTime, then lower mission priority, then
    /// lower bot team priority, then larger DiffTeamPower. The first tip that passes all four
    /// checks is returned, or null if none does.
    /// </summary>
    public MasterGroupArenaTip GetArenaTip(ArenaTipTypeEnum tipType, List<UserMonster> userTeam, MasterBotTeam botTeam = null)
    {
        var tips = _groupTipCrud
            .GetListAll()
            .Where(s => s.TipType == tipType)
            .OrderByDescending(s => s.WinTime)
            .ThenBy(s => s.MissionPriority)
            .ThenBy(s => s.BotTeamPriority)
            .ThenByDescending(s => s.DiffTeamPower)
            .ToList();

        foreach (var tip in tips)
        {
            if (IsOkWinTime(tip) && IsDiffTeamPower(tip, userTeam) && IsOkMissionStatusList(tip) && IsOkBoTTeamList(tip, botTeam))
            {
                return tip;
            }
        }

        return null;
    }

    /// <summary>
    /// A WinTime of 0 means the tip applies at any win count; otherwise the player needs at least
    /// that many training wins.
    /// </summary>
    private bool IsOkWinTime(MasterGroupArenaTip masterGroupArenaTip)
    {
        if (masterGroupArenaTip.WinTime == 0)
        {
            return true;
        }

        var myWinTime = GetTrainingWinTime();
        return masterGroupArenaTip.WinTime <= myWinTime;
    }

    /// <summary>
    /// NONE skips the power check. Otherwise the diff is the current bot group's TeamPowerTip minus
    /// the user's summed monster power, ignoring null slots. For example, 5000 minus 4200 gives
    /// 800, which UserFilterService compares against DiffTeamPower. Without a bot group the tip
    /// fails.
    /// </summary>
    private bool IsDiffTeamPower(MasterGroupArenaTip masterGroupArenaTip, List<UserMonster> userTeam)
    {
        if (masterGroupArenaTip.OperationType == FilterConstraintTypeEnum.NONE)
        {
            return true;
        }

        var botTeam = DefineGroupBotTeam();
        if (botTeam != null)
        {
            var myTotalPower = userTeam.Where(s => s != null).Sum(s => s.MonsterPower);
            var powerDiff = botTeam.TeamPowerTip - myTotalPower;
            return SF.Get<UserFilterService>().Operation(powerDiff, masterGroupArenaTip.OperationType, masterGroupArenaTip.DiffTeamPower.ToString());
        }

        return false;
    }

    /// <summary>
    /// An empty or missing list passes. A NOT_COMPLETED entry fails when the mission exists with
    /// status COMPLETED or NONE, and a mission with no record passes it. A COMPLETED entry needs
    /// the mission to exist with COMPLETED or NONE. NONE therefore counts as completed in both
    /// cases.
    /// </summary>
    private bool IsOkMissionStatusList(MasterGroupArenaTip masterGroupArenaTip)
    {
        if (masterGroupArenaTip.MissionStatusList == null || masterGroupArenaTip.MissionStatusList.Count == 0)
        {
            return true;
        }

        foreach (var missionItem in masterGroupArenaTip.MissionStatusList)
        {
            var userChallengeMission = SF.Get<ChallengeMissionService>().GetUserChallengeMission(missionItem.Id);

            if (missionItem.ItemType == MissionStatusTypeEnum.NOT_COMPLETED && userChallengeMission != null)
            {
                if (userChallengeMission.StatusType == MissionStatusTypeEnum.COMPLETED || userChallengeMission.StatusType == MissionStatusTypeEnum.NONE)
                {
                    return false;
                }
            }

            if (missionItem.ItemType == MissionStatusTypeEnum.COMPLETED)
            {
                if (userChallengeMission == null || (userChallengeMission.StatusType != MissionStatusTypeEnum.COMPLETED && userChallengeMission.StatusType != MissionStatusTypeEnum.NONE ))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// A tip with no bot list applies to any opponent. Otherwise a bot team must be given and its
    /// Id must be in the list.
    /// </summary>
    private bool IsOkBoTTeamList(MasterGroupArenaTip masterGroupArenaTip, MasterBotTeam botTeam)
    {
        if (masterGroupArenaTip.BotTeamList == null || masterGroupArenaTip.BotTeamList.Count == 0)
        {
            return true;
        }

        if (botTeam == null)
        {
            return false;
        }

        return masterGroupArenaTip.BotTeamList.Any(s => s.Id == botTeam.Id);
    }

    /// <summary>
    /// Names the player on the winning team as winner and throws when no player is on that team.
    /// Kill bonuses and dead monsters are left as empty lists, and overtime is false.
    /// </summary>
    public ArenaResult GetArenaResult(Battle.Battle model)
    {
        var result = new ArenaResult();
        var winner = model.Players.FirstOrDefault(s => s.team == model.BattleResult.TeamWin);

        if (winner != null)
        {
            result.Winner = winner.Id;
        }
        else
        {
            throw new ArgumentNullException("Null Player");
        }

        result.KillMonsterBonusPoint = new List<KillMonsterPoint>();
        result.UserMonsterDies = new List<string>();
        result.IsOverTime = false;
        
        return result;
    }
    /// <summary>
    /// Uses the same version gate as GetTrainingStage, so outside that range the stage is always
    /// COMPLETED.
    /// </summary>
    public bool isThisVesionUnlockArenaTraining()
    {
        return VersionControl.IsBetweenVersion( VersionControl.VERSION_3_0_0, string.Empty);
    }

}
