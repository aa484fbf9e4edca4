using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using Xunit;

// Arena rankings from My Page, as the player taps them: the battle button, the arena (no season running, so the game
// opens the last season's ranking), the player's own record, then the hall of fame. The rows and the player's totals come from the results the
// server stand-in holds.
// Ranked season: a season running now (the test's own master rows: a running season would change My Page for every
// other test) with a day-long battle window; the search over /ws/protobuf finds no other player, so the server lets the
// client play its own bot; the battle runs to its time limit and its result goes to /api/arena/end_battle. Offline arena:
// the same with an off-season running (stored bot teams of the OFF_SEASON group; /api/arena/end_battle_offline).
// Arena training: opens for the player (registered with app 3.2.0) while a training config exists (the test's own row); the
// generated team meets a training bot; given up, the match ends on the training result.
// Casual 1v1: auto-match with the bot fallback into the battle, the team kept in the server's PvP history, played to
// its result. Private room: found by its passcode in the room list and joined; the master's 1 vs 1 layout takes the
// client on to the monster selection.
[Collection("Game")]
public class ArenaTests
{
    readonly GameHost game;

    public ArenaTests(GameFixture fixture) { game = fixture.Game; }

    [Fact]
    public void LastSeasonRankingFromResults()
    {
        GameServer.State st = game.Server.State;
        string me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id;
        lock (st.SyncRoot)
        {
            GameServer.User rival = st.Users.Values.FirstOrDefault(u => u.Nickname == "Carol") ?? st.Register("Carol", "carol-key", null, "carol-register");
            st.ArenaRecords[me + "/7"] = new GameServer.ArenaSeasonRecord { UserId = me, SeasonId = "7", Point = 45, BestPoint = 60, Win = 3, Lose = 1 };
            st.ArenaRecords[rival.UserId + "/7"] = new GameServer.ArenaSeasonRecord { UserId = rival.UserId, SeasonId = "7", Point = 90, BestPoint = 90, Win = 4 };
        }

        game.Tap("OnPanelBattleClick");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogBattleViewModel, 600));
        game.Tap("OnSelectGachiMode");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ARENA_RANKING, 3000));
        game.RunUntilIdle();
        while (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); game.RunUntilIdle(); }
        SceneArenaRankingViewModel ranking = (SceneArenaRankingViewModel)game.CurrentScreen;
        Assert.Equal("7", ranking.SeasonGetData);
        Assert.True(game.RunUntil(g => ranking.lstUserRanking.Count == 2, 600));
        Assert.Equal(new[] { 1, 2 }, ranking.lstUserRanking.Select(r => r.ArenaRank));
        Assert.Equal(me, ranking.lstUserRanking[1].UserInfo.Id);
        Assert.Equal(45, ranking.lstUserRanking[1].CurrentRankPoint);
        // The player's own record of the recent seasons (the achievement dialog).
        game.Tap("ShowCurUserAchievement");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogArenaAchievementViewModel d && d.IsReadyShow, 600));
        Arena.ArenaAchievement mine = ((DialogArenaAchievementViewModel)game.TopDialog).CurrentArenaAchievement;
        Assert.Equal(new[] { "45Pt", "3", "1", "75%" }, new[] { mine.ArenaPoint, mine.TotalWin, mine.TotalLose, mine.WinPercent });
        game.RunUntilIdle();
        game.Tap("OnClickClose");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));

        int wins;
        lock (st.SyncRoot) wins = st.ArenaRecords.Values.Where(r => r.UserId == me).Sum(r => r.Win);
        SF.Get<ArenaService>().GetArenaAchievement();
        Assert.True(game.RunUntil(g => SF.Get<AchievementService>().FindOne().ArenaTotalWin == wins, 600));

        // Hall of fame: the season choice, then the first of each season.
        game.Tap("OnShowDialogSeasonChoice");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogArenaSelectSeasonRankingViewModel, 600));
        game.Tap("OnClickShowTop1");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_TOP_1_GACHI, 3000));
        SceneTop1GachiViewModel top = (SceneTop1GachiViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => top.ListUserTop.Any(r => r.SeasonId == "7"), 600));
        Assert.Equal(90, top.ListUserTop.Single(r => r.SeasonId == "7").CurrentRankPoint);
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.RunUntilIdle();

        game.Tap("OnClickBack");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.RunUntilIdle();
    }

    [Fact]
    public void RankedSeasonBattleAgainstTheBotFallback()
    {
        var seasons = CRUDFactory.GetCRUDByModel<AppData.MasterArenaSeason>();
        AppData.MasterArenaSeason season = new AppData.MasterArenaSeason();
        season.Deserialize(SeasonJson("9"));
        seasons.Insert(season);
        try { PlayAgainstTheBot(ContextEnum.SCENE_GACHI_MODE, ContextEnum.SCENE_ARENA_RESULT, game.Server.State.ArenaRecords, "9", null); }
        finally { seasons.Delete(season.Id); }
    }

    [Fact]
    public void OfflineSeasonBattleAgainstAStoredBotTeam()
    {
        var seasons = CRUDFactory.GetCRUDByModel<AppData.MasterArenaSeasonOffline>();
        AppData.MasterArenaSeasonOffline season = new AppData.MasterArenaSeasonOffline();
        season.Deserialize(SeasonJson("6"));
        seasons.Insert(season);
        try { PlayAgainstTheBot(ContextEnum.SCENE_GACHI_MODE_OFFLINE, ContextEnum.SCENE_ARENA_RESULT_OFFLINE, game.Server.State.ArenaOfflineRecords, "6", "9031"); }
        finally { seasons.Delete(season.Id); }
    }

    /// <summary>Arena training opens for the fixture's player (registered with app 3.2.0 by the tutorial, the arena opened
    /// by the first guide) while a training config is in the master (the test's own row): the battle button opens the arena's opening story, skipping it opens training tutorial A with its
    /// info popup; after it the team scroll ends with the generated training team, whose battle is the tutorial's match
    /// intro; its skip goes to training mode at step 3, where the team meets a bot of the training group (the test's own
    /// row); given up, the match ends on the training result, whose way back goes to My Page.</summary>
    [Fact]
    public void TrainingTutorialOpensFromTheBattleButton()
    {
        var configs = CRUDFactory.GetCRUDByModel<AppData.MasterConfig>();
        AppData.MasterConfig training = new AppData.MasterConfig();
        training.Deserialize("{\"id\":\"32\",\"type\":\"TRAINING_ARENA_CONFIG\",\"config\":{\"random_matching_condition\":3,\"complete_training_condition\":5}}");
        configs.Update(training);
        SF.Get<MasterAppSettingService>().Reset();
        var groups = CRUDFactory.GetCRUDByModel<AppData.MasterGroupBotTeam>();
        AppData.MasterGroupBotTeam bots = new AppData.MasterGroupBotTeam();
        bots.Deserialize("{\"id\":\"8303\",\"title\":\"Training bots\",\"bot_type\":\"TRAINING\",\"training_arena_win_condition\":0,\"bot_team_list\":[{\"id\":\"8101\"}]}");
        groups.Insert(bots);
        try
        {
            Assert.Equal(TrainingArenaStageEnum.TRAINING_TUTORIAL_A, SF.Get<TrainingArenaService>().GetTrainingStage());
            game.RunUntilIdle();

            game.Tap("OnPanelBattleClick");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ARENA_OPEN, 3000));
            game.RunUntilIdle();
            game.Tap("OnSkipBtnClick");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_GACHI_TRANING_TUTORIAL_A, 3000));
            Assert.True(game.RunUntil(g => g.TopDialog is DialogArenaTrainingInfoViewModel, 600));
            game.RunUntilIdle();
            game.Tap("OnOkClick");
            Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
            var tutorial = (SceneGachiTraningTutorialAViewModel)game.CurrentScreen;
            Assert.True(tutorial.IsShowTutorial);
            var scroll = (LoopScrollViewGachiTraining)tutorial.scrControl;
            Assert.Equal(SF.Get<TeamService>().GetAllTeam().Count + 1, scroll.listUserTeam.Count);
            Assert.Same(scroll.VirtualTeam, scroll.listUserTeam.Last());
            Assert.Equal(3, scroll.VirtualTeam.UserMonsterList.Count(m => m != null));

            // The training match with the generated team against a bot of the training group, given up from the battle
            // menu: a lost play in the achievement and the training result; its way back goes to My Page.
            var achievement = SF.Get<AchievementService>().FindOne();
            int plays = achievement.TrainingArenaTotalPlay, wins = achievement.TrainingArenaTotalWin;
            game.Tap("TeamScroll:MoveTo", scroll.listUserTeam.Count.ToString());
            game.Tap("OnSelectAutoJoin", "False");
            Assert.True(game.RunUntil(g => g.CurrentScreen is SceneBattleArenaTraningTutorialAViewModel intro && intro.ShowSkip, 3000));
            game.Tap("onClickSkip");
            Assert.True(game.RunUntil(g => g.TopDialog is DialogArenaTrainingInfoViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 3000));
            Assert.Equal(TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_3, SF.Get<TrainingArenaService>().CurrentStep);
            game.RunUntilIdle();
            game.Tap("OnOkClick");
            Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
            game.Tap("OnSelectAutoJoin", "False");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ARENA_TRANING_CHOSE_ENEMY, 3000));
            game.RunUntilIdle();
            game.Tap("OnSelectEnemy", "0");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE, 3000));
            Assert.Equal("8101", SF.Get<TrainingArenaService>().masterBotTeam.Id);
            game.RunUntilIdle();
            game.Tap("ClickBack");
            Assert.True(game.RunUntil(g => g.TopDialog is DialogMenuBattleViewModel, 600));
            game.RunUntilIdle();
            game.Tap("OnGiveUp");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ARENA_TRAINING_RESULT, 3000));
            achievement = SF.Get<AchievementService>().FindOne();
            Assert.Equal(plays + 1, achievement.TrainingArenaTotalPlay);
            var result = (SceneArenaResultViewModel)game.CurrentScreen;
            Assert.True(game.RunUntil(g => result.ResultType != null, 600));
            Assert.Equal("giveup", result.ResultType);
            Assert.Equal(wins, achievement.TrainingArenaTotalWin);
            game.RunUntilIdle();
            game.Tap("ReturnMypage");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
            game.RunUntilIdle();
        }
        finally
        {
            groups.Delete(bots.Id);
            configs.Delete(training.Id);
            SF.Get<MasterAppSettingService>().Reset();
        }
        CloseArenaDialogs();
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.RunUntilIdle();
    }

    /// <summary>Casual 1v1 from the battle button (casual rule): no other player searches, so the server answers the bot
    /// request with NO_BOT and after the wait the client plays its own made-up bot; the team goes to the server's PvP
    /// history as the battle starts. The battle is played to its end (the roulette's stop button each turn); a win counts
    /// in the achievement; the result screen's back button goes to My Page.</summary>
    [Fact]
    public void CasualMatchAgainstTheBotFallback()
    {
        GameServer.State st = game.Server.State;
        string me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id;
        int before;
        lock (st.SyncRoot) before = st.PvpHistory.Count(h => h.UserId == me);
        OpenPvPMode();
        game.Tap("OnSelectAutoJoin");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE, 3000));
        lock (st.SyncRoot) Assert.Contains("NO_BOT " + me, st.PvpLog);
        Assert.True(game.RunUntil(g => { lock (st.SyncRoot) return st.PvpHistory.Count(h => h.UserId == me) == before + 3; }, 600));
        int wins = AppData.UserAchievementWrapper.Instance().TotalWinEvraRioMode;
        TutorialBattle.Play(game);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_EVRARIO_RESULT, 3000));
        var result = (SceneEvrarioResultViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => result.textWin.activeSelf || result.textLose.activeSelf, 600));
        Assert.Equal(wins + (result.textWin.activeSelf ? 1 : 0), AppData.UserAchievementWrapper.Instance().TotalWinEvraRioMode);
        game.RunUntilIdle();
        game.Tap("OnClickBack");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
        CloseArenaDialogs();
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.RunUntilIdle();
    }

    /// <summary>Private 1v1 room: another player (a socket of the test) makes a room with a passcode, which the server
    /// keeps from the request. In the room list's passcode setting, "abc" is refused by the game's own check (its
    /// message, nothing searched), a wrong passcode finds no room, the right one finds the room; tapping it joins
    /// (the server holds both players); leaving quits the room and goes back to My Page.</summary>
    [Fact]
    public void PrivateRoomFoundAndJoinedByPasscode()
    {
        GameServer.State st = game.Server.State;
        using var bob = new System.Net.WebSockets.ClientWebSocket();
        bob.ConnectAsync(new Uri("ws://127.0.0.1:" + game.Server.Port + "/ws/protobuf/connect?token=bobtoken&user_name=Bob"), default).Wait();
        var monster = new BattleProto.UserMonster { Id = "bob-61", MonsterId = "61", Level = 1, Atk = 80, Def = 40, Speed = 50, Hp = 500, AttributeType = "FIRE", ActiveSkillList = new List<CommonObj.ItemNum>() };
        byte[] team = BattleProto.PlayerData.SerializeToBytes(new BattleProto.PlayerData { ListUserMonster = new List<BattleProto.UserMonster> { monster, monster, monster } });
        byte[] create = Gameprotobuf.CreateRoomMsg.SerializeToBytes(new Gameprotobuf.CreateRoomMsg { RoomName = "Bob", Passcode = "かきく", RoomType = Gameprotobuf.RoomType.PVP_NORMAL, MaxPlayerA = 1, MaxPlayerB = 1, RoomCustomData = team, UserCustomData = team });
        bob.SendAsync(Gameprotobuf.MessagePackage.SerializeToBytes(new Gameprotobuf.MessagePackage { Type = Gameprotobuf.MessagePackage.MessageCode.CREATE_ROOM, Msg = create, package_type = Gameprotobuf.MessagePackage.PackageType.ROOM }),
            System.Net.WebSockets.WebSocketMessageType.Binary, true, default).Wait();
        Func<GameServer.PvpRoom> room = () => { lock (st.SyncRoot) return st.PvpRooms.Values.FirstOrDefault(r => r.Passcode == "かきく"); };
        Assert.True(game.RunUntil(g => room() != null, 600));
        OpenPvPMode();
        game.Tap("OnSelectSearch");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_EVRARIO_ROOM_LIST, 600));
        var roomListScreen = (SceneEvrarioRoomListViewModel)game.CurrentScreen;
        game.RunUntilIdle();
        game.Tap("OnSelectPasscodeSetting");
        foreach (string code in new[] { "abc", "あいう", "かきく" })
        {
            Assert.True(game.RunUntil(g => g.TopDialog is DialogPvPPasscode, 3000));
            game.RunUntilIdle();
            game.Tap("Passcode:set_text", code);
            game.Tap("OnEndEditPasscode");
            game.Tap("ApplySetting");
            if (code == "abc")
            {
                Assert.True(game.RunUntil(g => g.TopDialog is DialogMessageViewModel, 3000));
                Assert.Equal(GameDefine.PASSCODE_INVALID_CHARACTER, ((DialogMessageViewModel)game.TopDialog).Title);
                game.Tap("OnClickOK");
                game.RunUntilIdle();
                continue;
            }
            Assert.True(game.RunUntil(g => g.TopDialog == null && !roomListScreen.IsSearching, 3000));
            if (code == "あいう") { Assert.Empty(roomListScreen.roomList); game.Tap("OnSelectPasscodeSetting"); }
        }
        Assert.True(game.RunUntil(g => roomListScreen.roomList.Count == 1, 3000));
        game.RunUntilIdle(); // the list's row view holds the room the tap passes
        game.Tap("OnThisRoomClick", roomListScreen.roomList[0]);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_EVRARIO_ROOM && ((SceneEvrarioRoom)g.CurrentScreen).IsFull, 3000));
        GameServer.PvpMember me;
        string master;
        lock (st.SyncRoot) { Assert.Equal(2, room().Members.Count); me = room().Members.Single(p => !p.Master); master = room().MasterId; }
        // Bob, the master, sends the 1 vs 1 layout: the client goes on to the monster selection with its first three
        // monsters; Bob never starts, so the client gives up there and leaves.
        var slots = new Gameprotobuf.UpdateSlots { TeamInfos = new List<Gameprotobuf.TeamInfo> {
            new Gameprotobuf.TeamInfo { UserId = master, Slot = 1, Team = Gameprotobuf.PlayerTeam.TeamA },
            new Gameprotobuf.TeamInfo { UserId = me.UserId, Slot = 2, Team = Gameprotobuf.PlayerTeam.TeamB } } };
        bob.SendAsync(Gameprotobuf.MessagePackage.SerializeToBytes(new Gameprotobuf.MessagePackage { Type = Gameprotobuf.MessagePackage.MessageCode.UPDATE_SLOTS, Msg = Gameprotobuf.UpdateSlots.SerializeToBytes(slots), package_type = Gameprotobuf.MessagePackage.PackageType.ROOM }),
            System.Net.WebSockets.WebSocketMessageType.Binary, true, default).Wait();
        Func<List<int>> picks = () => { lock (st.SyncRoot) return BattleProto.PlayerData.Deserialize(me.CustomData).SelectMonster; };
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_EVRARIO_SELECT_MONSTER && picks().Count == 3, 3000));
        Assert.Equal(new List<int> { 0, 1, 2 }, picks());
        Assert.True(game.RunUntil(g => g.TopDialog is DialogMessageViewModel, 3000));
        Assert.Equal(GameDefine.PVP_ROOM_DISCONNECT_TITLE, ((DialogMessageViewModel)game.TopDialog).Title);
        game.Tap("OnClickOK");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_EVRARIO_MODE, 3000));
        lock (st.SyncRoot) Assert.Single(room().Members);
        game.RunUntilIdle();
        game.Tap("OnBack");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
        CloseArenaDialogs();
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.RunUntilIdle();
    }

    /// <summary>The ranked season (the test's own row, with PlayAgainstTheBot's day-long window) ends while its battle
    /// runs: leaving the result loads the arena screen anew, which says the arena is over and goes back to My Page.</summary>
    [Fact]
    public void SeasonEndedDuringTheBattleArenaSaysSoAndGoesHome()
    {
        var seasons = CRUDFactory.GetCRUDByModel<AppData.MasterArenaSeason>();
        AppData.MasterArenaSeason season = new AppData.MasterArenaSeason();
        season.Deserialize(SeasonJson("10"));
        seasons.Insert(season);
        var configs = CRUDFactory.GetCRUDByModel<AppData.MasterConfig>();
        AppData.MasterConfig old = configs.FindById("3"), open = new AppData.MasterConfig();
        open.Deserialize("{\"id\":\"3\",\"type\":\"ARENA_CONFIG\",\"config\":{\"refresh_ranking_interval\":600000,\"refresh_cache_interval\":60000," +
            "\"arena_item_condition_list\":[],\"arena_item_rate_list\":[],\"bonus_time_list\":[],\"bonus_win_continues_list\":[]," +
            "\"time_list\":[{\"start_time\":\"00:00\",\"end_time\":\"23:59:59\"}],\"battle_limit_time\":8}}");
        configs.Update(open);
        SF.Get<MasterAppSettingService>().Reset();
        try
        {
            game.Tap("OnPanelBattleClick");
            Assert.True(game.RunUntil(g => g.TopDialog is DialogBattleViewModel, 600));
            game.Tap("OnSelectGachiMode");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_GACHI_MODE, 3000));
            CloseArenaDialogs();
            game.Tap("OnSelectAutoJoin");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ARENA_RESULT, 9000));
            game.RunUntilIdle();
            seasons.Delete(season.Id);
            game.Tap("OnLeave");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_GACHI_MODE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000), game.State());
            Assert.Equal(GameDefine.ARENA_IS_FINISH_MSG, ShopTests.Dialog<DialogMessageViewModel>(game).Title);
            ShopTests.Ok(game);
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
            CloseArenaDialogs();
        }
        finally
        {
            seasons.Delete(season.Id);
            configs.Update(old);
            SF.Get<MasterAppSettingService>().Reset();
        }
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
    }

    static string SeasonJson(string id)
    {
        long now = TimeHelper.CurrentTimeStamp();
        return "{\"id\":\"" + id + "\",\"title\":\"Season " + id + "\",\"start_date\":" + (now - 86400000L) + ",\"end_date\":" + (now + 86400000L) +
            ",\"end_season_date\":" + (now + 2 * 86400000L) + ",\"send_reward_date\":" + (now + 2 * 86400000L) + ",\"require_condition_list\":[],\"forbid_condition_list\":[]}";
    }

    /// <summary>With the test's season running: the arena config (and the offline one, when given) get a day-long battle
    /// window and 8 s battles; battle button, arena, find match; the server finds no other player and lets the client play
    /// its bot; the battle runs to its limit; its result is the server's record and the result screen's; back to My Page.</summary>
    void PlayAgainstTheBot(ContextEnum mode, ContextEnum resultScreen, Dictionary<string, GameServer.ArenaSeasonRecord> records, string seasonId, string offlineConfigId)
    {
        GameServer.State st = game.Server.State;
        string me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id;
        var configs = CRUDFactory.GetCRUDByModel<AppData.MasterConfig>();
        AppData.MasterConfig old = configs.FindById("3");
        List<AppData.MasterConfig> open = new List<AppData.MasterConfig>();
        foreach (string type in offlineConfigId == null ? new[] { "ARENA_CONFIG" } : new[] { "ARENA_CONFIG", "ARENA_OFFLINE_CONFIG" })
        {
            AppData.MasterConfig c = new AppData.MasterConfig();
            c.Deserialize("{\"id\":\"" + (type == "ARENA_CONFIG" ? "3" : offlineConfigId) + "\",\"type\":\"" + type + "\",\"config\":{\"refresh_ranking_interval\":600000," +
                "\"refresh_cache_interval\":60000,\"arena_item_condition_list\":[],\"arena_item_rate_list\":[],\"bonus_time_list\":[],\"bonus_win_continues_list\":[]," +
                "\"time_list\":[{\"start_time\":\"00:00\",\"end_time\":\"23:59:59\"}],\"battle_limit_time\":8}}");
            open.Add(c);
        }
        // Only in memory for the row that exists (a master row is written from the stored text); the offline one is new.
        foreach (AppData.MasterConfig c in open) configs.Update(c);
        SF.Get<MasterAppSettingService>().Reset();
        try
        {
            game.Tap("OnPanelBattleClick");
            Assert.True(game.RunUntil(g => g.TopDialog is DialogBattleViewModel, 600));
            game.Tap("OnSelectGachiMode");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == mode, 3000));
            CloseArenaDialogs();
            game.Tap("OnSelectAutoJoin");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE, 3000));
            lock (st.SyncRoot) Assert.Equal("EXIST_MATCH_ENEMY_GACHI " + me, st.PvpLog.Last(l => l.StartsWith("EXIST_MATCH")));
            Assert.Equal(2, MultiManager._Instance.RoomMembers.Count);
            Assert.Contains(MultiManager._Instance.RoomMembers, p => p.Id != me);

            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == resultScreen, 6000));
            GameServer.ArenaSeasonRecord record;
            lock (st.SyncRoot) record = records[me + "/" + seasonId];
            Assert.Equal(1, record.Win + record.Lose + record.Draw);
            SceneArenaResultViewModel result = (SceneArenaResultViewModel)game.CurrentScreen;
            Assert.Equal(record.Win == 1 ? "win" : record.Lose == 1 ? "lose" : "draw", result.ResultType);

            game.RunUntilIdle();
            Assert.Equal((record.Point - record.OldPoint, 1), ((long)result.BattlePt, result.TimePt)); // counted up from the sent parts
            game.Tap("OnLeave");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == mode, 3000));
            CloseArenaDialogs();
            if (mode == ContextEnum.SCENE_GACHI_MODE)
            {
                // The points still needed for the play-off, from the record the server sent.
                Assert.Equal((record.NextPlayOffPoint - record.Point).ToString(), ((SceneGachiViewModel)game.CurrentScreen).MainPointRemain);
                GachiRankingAndReward();
            }
            SceneManager.Instance.MainMenuViewModel.FooterButtons[1].SwitchScene();
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
            CloseArenaDialogs();
        }
        finally
        {
            if (offlineConfigId != null) configs.Delete(offlineConfigId);
            configs.Update(old);
            SF.Get<MasterAppSettingService>().Reset();
        }
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
    }

    /// <summary>The arena's ranking button while a gachi-mode season runs (the test's own row, on the server and in the
    /// client's master): the player who fought within the season's dates is ranked (/api/gachimode/list_ranking), and the
    /// reward tab lists the season's reward (/api/gachimode/get_reward: 5 diamonds, one row).</summary>
    void GachiRankingAndReward()
    {
        long now = TimeHelper.CurrentTimeStamp();
        string json = "{\"id\":\"1\",\"title\":\"Gachi 1\",\"start_date\":" + (now - 86400000L) + ",\"end_date\":" + (now + 86400000L) +
            ",\"announcement_date\":" + (now + 2 * 86400000L) + ",\"gachi_time_list\":[],\"reward_id\":\"900102\"}";
        var seasons = CRUDFactory.GetCRUDByModel<AppData.MasterGachiSeason>();
        AppData.MasterGachiSeason season = new AppData.MasterGachiSeason();
        season.Deserialize(json);
        seasons.Insert(season);
        game.Server.Master.SetRow("MasterGachiSeason", "1", json);
        try
        {
            game.Tap("ShowListRanking");
            Assert.True(game.RunUntil(g => g.TopDialog is DialogRankingViewModel d && d.ListRanking.Count > 0, 600));
            var ranking = (DialogRankingViewModel)game.TopDialog;
            Assert.Contains(ranking.ListRanking, r => r.IsMy && r.MyWhiteName == CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Nickname);
            game.RunUntilIdle();
            game.Tap("OnClickReward");
            Assert.True(game.RunUntil(g => ranking.ListReward.Count == 1, 600));
            game.Tap("OnCloseClick");
            Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        }
        finally
        {
            seasons.Delete(season.Id);
            game.Server.Master.DeleteRow("MasterGachiSeason", "1");
            GachiService.Reset();
        }
    }

    /// <summary>From My Page: the battle dialog's PvP mode, its rule confirmed, to the PvP mode screen.</summary>
    void OpenPvPMode()
    {
        game.Tap("OnPanelBattleClick");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogBattleViewModel, 600));
        game.Tap("OnSelectEvrarioMode");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogBattleEvraRioRuleConfirmViewModel, 3000));
        game.RunUntilIdle();
        game.Tap("OnSelectEvrarioMode");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
    }

    /// <summary>Closes the dialogs the arena opens by itself on arrival (help page, season start, first entry), and My
    /// Page's campaign offer.</summary>
    void CloseArenaDialogs()
    {
        game.RunUntilIdle();
        for (int i = 0; i < 10 && game.TopDialog != null; i++)
        {
            game.RunUntilIdle();
            if (game.TopDialog is DialogWebViewViewModel) game.Tap("ClickBack");
            else if (game.TopDialog is DialogFirstAccessArenaLeague) game.Tap("OnClickOk");
            else if (game.TopDialog is DialogGachiStart) game.Tap("OnCloseDialog");
            else if (game.TopDialog is DialogCG5DayConfirmShowViewModel) Tutorial.DeclineCampaignOffer(game);
            else break;
            game.RunUntilIdle();
        }
    }
}
