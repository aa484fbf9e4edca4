using System;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using GameServer;
using Host;
using Xunit;

// Guild jobs from My Page, as the player taps them, against the server stand-in's guild state: find, join, leave,
// create (the name check shows the game's message) and disband; check-in and the guild's missions; guild chat reaching
// another member's socket.
[Collection("Game")]
public class GuildTests
{
    readonly GameHost game;

    public GuildTests(GameFixture fixture) { game = fixture.Game; }

    State St { get { return game.Server.State; } }
    string Me { get { return CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id; } }

    /// <summary>Another player registered on the server stand-in, master of his own guild.</summary>
    GuildRec OtherGuild(string nick, string guildName)
    {
        lock (St.SyncRoot)
        {
            User u = St.Users.Values.FirstOrDefault(x => x.Nickname == nick) ?? St.Register(nick, nick + "-key", null, nick + "-register");
            if (u.Token == null) u.Token = Guid.NewGuid().ToString("N");
            if (u.GetRecord("UserInfo", u.UserId) == null) foreach (ServerRecord r in State.DefaultInitialUserData(u)) u.SetRecord(r.Type, r.Id, r.Data);
            GuildRec g = St.Guilds.Values.FirstOrDefault(x => x.Name == guildName);
            if (g != null && g.Member(u.UserId) == null)
            {
                foreach (GuildRec x in St.Guilds.Values) x.Members.RemoveAll(m => m.UserId == u.UserId);
                g.Members.ForEach(m => m.Role = "MEMBER");
                g.Members.Add(new GuildMemberRec { UserId = u.UserId, Role = "MASTER", JoinedAt = g.CreateAt });
            }
            if (g != null) return g;
            g = new GuildRec { Id = (St.NextGuildNumber++).ToString(), Name = guildName, About = nick + "'s guild", CreateAt = Clock.NowMs() };
            g.Members.Add(new GuildMemberRec { UserId = u.UserId, Role = "MASTER", JoinedAt = g.CreateAt });
            St.Guilds[g.Id] = g;
            return g;
        }
    }

    void Leave()
    {
        lock (St.SyncRoot) foreach (GuildRec g in St.Guilds.Values) g.Members.RemoveAll(m => m.UserId == Me);
    }

    void OpenGuild(ContextEnum expected)
    {
        // From My Page; the guild state the test has just set up stays (a screen or dialog left open is closed first).
        if (game.CurrentScreenEnum != ContextEnum.SCENE_MYPAGE || game.TopDialog != null) ToMyPage();
        SF.Get<UserPreferenceService>().SetBool(GameDefine.HELP_BOX_GUILD_NON_MEMBER, true);
        game.Tap("OnClickGuildButton");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == expected, 3000));
        CloseHelp();
    }

    void Step(string tap, params object[] args)
    {
        CloseHelp();
        game.Tap(tap, args);
        game.RunUntilIdle();
    }

    /// <summary>A screen's first visit opens its help page; the player closes it.</summary>
    void CloseHelp()
    {
        game.RunUntilIdle();
        while (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); game.RunUntilIdle(); }
    }

    void ToMyPage()
    {
        while (game.TopDialog != null) { SceneManager.Instance.HideDialog(); game.RunUntilIdle(); }
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE && g.TopDialog == null, 3000));
        game.RunUntilIdle();
    }

    void BackToMyPage()
    {
        ToMyPage();
        // The player ends each job in no guild, as the next job expects.
        Leave();
        SF.Get<GuildService>().DeleteCache();
        MultiGuildService._Instance.leftGuild();
        game.RunUntilIdle();
    }

    [Fact]
    public void FindJoinLeaveCreateDisband()
    {
        GuildRec dragons = OtherGuild("Bob", "Dragons");
        Leave();
        OpenGuild(ContextEnum.SCENE_NONE_GUILD);
        RecommendGuildModule recommend = game.CurrentScreen.GetComponentInChildren<RecommendGuildModule>();
        Assert.Contains(recommend.lstRecommend.GetObjects().Cast<AppData.UserGuild>(), x => x.Name == "Dragons");

        // Join from the recommended guild's entry, then leave from the guild menu.
        GuildInfoItemController item = game.CurrentScreen.GetComponentsInChildren<GuildInfoItemController>()
            .First(x => x.CurUserGuild != null && x.CurUserGuild.Name == "Dragons");
        item.OnClickApply();
        game.RunUntilIdle();
        Step("OnYesBtnClick");
        Step("OnClickOK");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_GUILD_TOP, 3000));
        Assert.Equal("MEMBER", dragons.Member(Me).Role);
        Assert.Equal("Dragons", CRUDFactory.GetCRUDByModel<AppData.UserGuild>().FindOne().Name);
        Step("OnClickGuildMenu");
        Step("OnClickLeaveGuild");
        Step("OnYesBtnClick");
        Step("OnClickOK");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_NONE_GUILD, 3000));
        Assert.Null(dragons.Member(Me));

        // Create: an empty name gets the game's message and nothing is created; then a named guild is made.
        AppData.UserInfo me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        long gold = me.Gold;
        me.Gold = 2000000;
        CRUDFactory.GetCRUDByModel<AppData.UserInfo>().Update(me);
        SF.Get<UserPreferenceService>().SetBool("UnlockCreateCuild", true);
        int guilds = St.Guilds.Count;
        Step("OnClickTab", "4");
        Step("CreateModule:OnClickInputGuildName");
        Step("OnClickOK");
        Assert.Contains(GameDefine.GUILD_CREAT_NAME_ERR, game.State());
        Assert.Equal(guilds, St.Guilds.Count);
        Step("OnClickOK");
        // A name holding one of the server's banned words: the game's "not allowed name" message.
        St.AddNotGoodWords("darn");
        game.Tap("InputField:set_text", "DarnClub");
        Step("OnClickOK");
        Assert.Contains(GameDefine.GUILD_CREAT_NG_NAME, game.State());
        lock (St.SyncRoot) St.NotGoodWords.Remove("darn");
        Step("OnClickOK");
        game.Tap("InputField:set_text", "Phoenix");
        Step("OnClickOK");
        Step("CreateModule:OnClickInputGuildDescription");
        game.Tap("InputField:set_text", "We rise");
        Step("OnClickOK");
        Step("CreateModule:CheckCondition");
        Step("CreateModule:OnClickConfirm");
        Step("OnClickOK");
        GuildRec phoenix = St.Guilds.Values.Single(g => g.Name == "Phoenix");
        Assert.Equal("MASTER", phoenix.Member(Me).Role);
        Assert.Equal("We rise", phoenix.About);
        Step("OnClickOK");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_GUILD_TOP, 3000));
        Assert.Equal("Phoenix", CRUDFactory.GetCRUDByModel<AppData.UserGuild>().FindOne().Name);

        // Disband from the menu (the master is alone in it).
        Step("OnClickGuildMenu");
        Step("OnClickDeleteGuild");
        Step("OnYesBtnClick");
        Step("OnClickOK");
        Assert.DoesNotContain(St.Guilds.Values, g => g.Name == "Phoenix");
        BackToMyPage();
        me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        Assert.Equal(2000000L - SF.Get<GuildService>().GetGoldCondition(), (long)me.Gold);
        me.Gold = gold;
        CRUDFactory.GetCRUDByModel<AppData.UserInfo>().Update(me);
    }

    [Fact]
    public void ManageMembersRolesInfoHistory()
    {
        // The player masters a guild with Bob in it and Carol asking to join.
        GuildRec g = OtherGuild("Carol", "Carol's");
        OtherGuild("Bob", "Dragons");
        Leave();
        string bob = St.Users.Values.Single(u => u.Nickname == "Bob").UserId, carol = St.Users.Values.Single(u => u.Nickname == "Carol").UserId;
        GuildRec mine;
        lock (St.SyncRoot)
        {
            foreach (GuildRec x in St.Guilds.Values) x.Members.RemoveAll(m => m.UserId == bob || m.UserId == carol);
            mine = new GuildRec { Id = (St.NextGuildNumber++).ToString(), Name = "Keep", About = "Ours", CreateAt = Clock.NowMs() };
            mine.Members.Add(new GuildMemberRec { UserId = Me, Role = "MASTER", JoinedAt = mine.CreateAt });
            mine.Members.Add(new GuildMemberRec { UserId = bob, JoinedAt = mine.CreateAt });
            mine.Requests[carol] = Clock.NowMs();
            St.Guilds[mine.Id] = mine;
        }
        OpenGuild(ContextEnum.SCENE_GUILD_TOP);
        Step("OnClickGuildMenu");

        // Members: approve Carol's request, kick Bob.
        Step("OnClickManageMember");
        Assert.Equal(ContextEnum.SCENE_GUILD_MEMBERS_MANAGE, game.CurrentScreenEnum);
        SceneGuildMembersManageViewModel manage = (SceneGuildMembersManageViewModel)game.CurrentScreen;
        Func<string, Foundation.Databinding.View.BindingContext> row = id => manage.GetComponentsInChildren<Foundation.Databinding.View.BindingContext>()
            .First(c => c.DataInstance is Guild.GuildMemberContext && ((Guild.GuildMemberContext)c.DataInstance).UserId == id);
        manage.OnClickApprove(row(carol));
        game.RunUntilIdle();
        Step("OnYesBtnClick");
        Step("OnClickOK");
        Assert.Equal("MEMBER", mine.Member(carol).Role);
        Assert.Empty(mine.Requests);
        manage.OnClickKick(row(bob));
        game.RunUntilIdle();
        Step("OnYesBtnClick");
        Step("OnClickOK");
        Assert.Null(mine.Member(bob));

        // Roles: Carol becomes a sub-master.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
        game.RunUntilIdle();
        Step("OnClickManagerRole");
        Assert.Equal(ContextEnum.SCENE_GUILD_ROLE_MANAGE, game.CurrentScreenEnum);
        SceneGuildRoleManageViewModel roles = (SceneGuildRoleManageViewModel)game.CurrentScreen;
        GuildMemberViewModel carolRow = roles.GetComponentsInChildren<GuildMemberViewModel>().First(v => v.UserGuildMember != null && v.UserGuildMember.UserId == carol);
        roles.OnClickPromotionSub(carolRow);
        game.RunUntilIdle();
        Step("OnYesBtnClick");
        Step("OnClickOK");
        Assert.Equal("SUBMASTER", mine.Member(carol).Role);

        // Info: a new description, checked and saved.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
        game.RunUntilIdle();
        Step("OnClickEditGuildInfo");
        Step("OnClickDescription");
        game.Tap("InputField:set_text", "Stronger together");
        Step("OnClickOK");
        CloseHelp();
        Assert.Equal("Stronger together", mine.About);

        // Mark: the first change is free; a second costs diamonds the player lacks (the game's message, no change).
        Step("OnClickChangeGuildMark");
        Step("List/000001[0]:Press");
        Step("OnClickOK");
        Step("OnClickOK");
        Assert.Equal("2", mine.Icon);
        GachaTests.SetDiamonds(SF.Get<UserInfoService>(), 4);
        Step("OnClickChangeGuildMark");
        Step("List/000000[0]:Press");
        Step("OnClickOK");
        Step("OnClickOK");
        Assert.Equal(GameDefine.NOT_ENOUGH_DIAMOND_CHANGE_MARK, ((DialogGuildCreatConfirmViewModel)game.TopDialog).Condition);
        Step("OnClickCancel");
        Assert.Equal("2", mine.Icon);

        // History lists what happened, newest included.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
        game.RunUntilIdle();
        Step("OnClickGuildHistory");
        SceneGuildHistoryViewModel history = (SceneGuildHistoryViewModel)game.CurrentScreen;
        Assert.Contains(history.ListGuildHistory.GetObjects().Cast<AppData.UserGuildHistory>(), h => h.ActionType == GuildActionTypeEnum.KICK);
        while (game.TopDialog != null) { game.Tap("OnClickOK"); game.RunUntilIdle(); }
        BackToMyPage();
    }

    [Fact]
    public void ScoutAndPersonalSettings()
    {
        // The player masters a guild; Frank has no guild.
        OtherGuild("Frank", "Frank's");
        Leave();
        User frank = St.Users.Values.Single(u => u.Nickname == "Frank");
        GuildRec mine;
        lock (St.SyncRoot)
        {
            foreach (GuildRec x in St.Guilds.Values) x.Members.RemoveAll(m => m.UserId == frank.UserId);
            mine = new GuildRec { Id = (St.NextGuildNumber++).ToString(), Name = "Scouts", About = "We look", CreateAt = Clock.NowMs() };
            mine.Members.Add(new GuildMemberRec { UserId = Me, Role = "MASTER", JoinedAt = mine.CreateAt });
            St.Guilds[mine.Id] = mine;
            St.ScoutOff.Remove(Me);
        }
        OpenGuild(ContextEnum.SCENE_GUILD_TOP);

        // Scout Frank from his profile's scout dialog, then see and cancel the scout in the guild's list. While he has
        // scouting off, the scout is refused with the code the game checks (GUILD_SCOUT_CLIENT_OFF_SETTING).
        AppData.UserInfoCommon target = new AppData.UserInfoCommon { Id = frank.UserId, Nickname = "Frank" };
        int refused = 0;
        lock (St.SyncRoot) St.ScoutOff.Add(frank.UserId);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_SCOUT, DialogContext.CreateCallBacks(a => { }, a => refused = (int)a[0]), target);
        game.RunUntilIdle();
        Step("OnClickConfirmScout");
        Assert.Equal(BusinessResult.GUILD_SCOUT_CLIENT_OFF_SETTING, refused);
        Assert.False(mine.Scouts.ContainsKey(frank.UserId));
        lock (St.SyncRoot) St.ScoutOff.Remove(frank.UserId);
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_SCOUT, DialogContext.CreateCallBacks(a => { }, a => { }), target);
        game.RunUntilIdle();
        Step("OnClickConfirmScout");
        Assert.True(mine.Scouts.ContainsKey(frank.UserId));
        Step("OnClickGuildMenu");
        Step("OnClickListUserScout");
        SceneListUserScoutViewModel scouts = (SceneListUserScoutViewModel)game.CurrentScreen;
        Assert.Contains(scouts.listUserScout.GetObjects().Cast<AppData.UserInfoCommon>(), u => u.Id == frank.UserId);
        Step("OnClickCancelAllScout");
        Step("OnYesBtnClick");
        Assert.Empty(mine.Scouts);

        // Personal settings: hide the chat shortcut, turn scouting off (saved on leaving the screen).
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_MENU);
        game.RunUntilIdle();
        Step("OnClickSettingGuild");
        Assert.Equal(ContextEnum.SCENE_GUILD_SETTING, game.CurrentScreenEnum);
        // The chat icon: a monster picked is sent as that monster, the leader entry (the first) as the leader ("-1").
        Step("OnclickSetIcon");
        SceneGuildEditChatIconViewModel icons = (SceneGuildEditChatIconViewModel)game.CurrentScreen;
        Assert.Contains(icons.listMonster, m => m.Id == "61"); // a starter, owned from the start
        Step("List/000001[0]/BtnIcon:Press");
        Step("OnClickOK");
        Assert.Equal(icons.listMonster[1].Id, mine.Member(Me).ChatIcon);
        Step("OnclickSetIcon");
        Step("List/000000[0]/BtnIcon:Press");
        Step("OnClickOK");
        Assert.Equal("-1", mine.Member(Me).ChatIcon);
        Step("OnClickChat", "false");
        Assert.False(mine.Member(Me).ShowChatShortcut);
        Step("OnClickScout", "false");
        BackToMyPage();
        Assert.Contains(Me, St.ScoutOff);
    }

    [Fact]
    public void HeroesChallengeRankings()
    {
        // Scores of the season: Bob's guild ahead of Eve's.
        GuildRec dragons = OtherGuild("Bob", "Dragons"), larks = OtherGuild("Eve", "Larks");
        Leave();
        lock (St.SyncRoot)
        {
            St.HeroesScores["3"] = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.Dictionary<string, long>>
            {
                [dragons.Master.UserId] = new System.Collections.Generic.Dictionary<string, long> { ["1"] = 500 },
                [larks.Master.UserId] = new System.Collections.Generic.Dictionary<string, long> { ["1"] = 300 },
            };
        }
        OpenGuild(ContextEnum.SCENE_NONE_GUILD);
        Step("OnClickBanner");
        Assert.Equal(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, game.CurrentScreenEnum);
        Step("OnClickTab", "0");
        GuildRankingTabModule guilds = game.CurrentScreen.GetComponentInChildren<GuildRankingTabModule>();
        System.Collections.Generic.List<AppData.GuildRanking> rows = guilds.lstGuildRanking.GetObjects().Cast<AppData.GuildRanking>().ToList();
        Assert.Equal(new[] { "Dragons", "Larks" }, rows.Select(r => r.GuildInfo.GuildName).Take(2));
        Assert.Equal(500, rows[0].CurrentScore);
        // Each tab's reward button opens its own reward table.
        Step("OnClickRewardBtn");
        Assert.Equal(GameDefine.TITLE_REWARD_HC_GUILD, Assert.IsType<DialogRewardHeroesChallengeViewModel>(game.TopDialog).Title);
        Step("OnClickClose");
        // The personal ranking of the season lists Bob first.
        Step("OnClickTab", "1");
        PersonalRankingTabModule people = game.CurrentScreen.GetComponentInChildren<PersonalRankingTabModule>();
        Assert.Equal("Bob", people.lstPersonalRanking.GetObjects().Cast<AppData.PersonalRanking>().First().UserInfo.Nickname);
        Step("OnClickRewardBtn");
        Assert.Equal(GameDefine.TITLE_REWARD_HC_PERSONAL, Assert.IsType<DialogRewardHeroesChallengeViewModel>(game.TopDialog).Title);
        Step("OnClickClose");
        BackToMyPage();
    }

    /// <summary>A Heroes Challenge season now (the test's own master rows: season 4 with area and stage 9401, its config),
    /// for the length of the job; the player is a member of Eve's guild Larks, with the given season scores.</summary>
    GuildRec InSeason(System.Collections.Generic.Dictionary<string, long> scores, Action job)
    {
        GuildRec larks = OtherGuild("Eve", "Larks");
        Leave();
        lock (St.SyncRoot)
        {
            larks.Members.Add(new GuildMemberRec { UserId = Me, JoinedAt = Clock.NowMs() });
            St.HeroesScores["4"] = scores.ToDictionary(x => x.Key == "Eve" ? larks.Master.UserId : Me, x => new System.Collections.Generic.Dictionary<string, long> { ["9401"] = x.Value });
        }
        var seasons = CRUDFactory.GetCRUDByModel<AppData.MasterHeroesChallenge>();
        var areas = CRUDFactory.GetCRUDByModel<AppData.MasterArea>();
        var stages = CRUDFactory.GetCRUDByModel<AppData.MasterStage>();
        var configs = CRUDFactory.GetCRUDByModel<AppData.MasterConfig>();
        AppData.MasterHeroesChallenge season = new AppData.MasterHeroesChallenge();
        season.Deserialize("{\"id\":\"4\",\"title\":\"Heroes 4\",\"description\":\"\",\"start_date\":1797000000000,\"end_date\":1893456000000,\"send_reward_date\":1893556000000,\"end_season_date\":1893656000000,\"score_reward_id\":\"\",\"guild_ranking_reward_id\":\"\",\"personal_ranking_reward_id\":\"\",\"area_data_list\":[{\"id\":\"9401\"}]}");
        AppData.MasterArea area = new AppData.MasterArea();
        area.Deserialize("{\"id\":\"9401\",\"title\":\"Heroes Gate\",\"area_type\":\"HEROES_CHALLENGE\",\"attribute_type\":\"FIRE\",\"is_single\":true,\"is_multi\":true,\"priority\":1,\"start_date\":1797000000000,\"end_date\":1893456000000,\"monster_list\":[],\"date_list\":[{\"start_date\":\"2026/12/12 0:00:00\",\"end_date\":\"2030/01/01 0:00:00\"}],\"area_condition_list\":[],\"stage_list\":[{\"id\":\"9401\"}],\"monster_recommend_list\":[]}");
        AppData.MasterStage stage = new AppData.MasterStage();
        stage.Deserialize("{\"id\":\"9401\",\"stage_no\":\"1\",\"title\":\"Heroes Gate 1\",\"difficult_type\":\"NONE\",\"stamina_cost\":0,\"user_exp\":10,\"gold\":100,\"is_continue\":false,\"wave_list\":[{\"id\":\"99991\",\"rate\":100,\"rate2\":100,\"index\":0,\"receive_exp\":10}],\"bonus_reward_list\":[],\"multi_reward_list\":[],\"perfect_reward_list\":[],\"rental_reward_list\":[],\"special_reward_list\":[],\"monster_reward_list\":[],\"killer_reward_list\":[],\"item_2_type_list\":[],\"item_type_list\":[]}");
        AppData.MasterConfig config = new AppData.MasterConfig();
        config.Deserialize("{\"id\":\"13401\",\"type\":\"HEROES_CHALLENGE_CONFIG\",\"config\":{\"limit_play_battle\":3,\"limit_get_record_ranking\":200,\"record_ranking_per_get\":10,\"refresh_challenge_ranking_interval\":600000}}");
        seasons.Insert(season);
        areas.Insert(area);
        stages.Insert(stage);
        configs.Insert(config);
        SF.Get<MasterAppSettingService>().Reset();
        SF.Get<AreaService>().UpdateUserArea(AreaTypeEnum.HEROES_CHALLENGE); // as the game does after a master update (SyncViewModel)
        try
        {
            job();
        }
        finally
        {
            seasons.Delete(season.Id);
            areas.Delete(area.Id);
            stages.Delete(stage.Id);
            configs.Delete(config.Id);
            CRUDFactory.GetCRUDByModel<AppData.UserArea>().Delete(area.Id); // as a master delete does (MasterDataService)
            SF.Get<MasterAppSettingService>().Reset();
        }
        BackToMyPage();
        return larks;
    }

    /// <summary>In season, the guild top's banner opens the score battle screen with the season's info, the guild
    /// ranking lists Larks with its members' scores, and the guild's detail opens its achievements.</summary>
    [Fact]
    public void HeroesChallengeSeasonRankingAchievement()
    {
        InSeason(new System.Collections.Generic.Dictionary<string, long> { ["Eve"] = 500, ["me"] = 200 }, () =>
        {
            OpenGuild(ContextEnum.SCENE_GUILD_TOP);
            Step("OnClickBanner");
            Assert.Equal(ContextEnum.SCENE_GUILD_SCORE_BATTLE, game.CurrentScreenEnum);
            GuildScoreBattleViewModel battle = (GuildScoreBattleViewModel)game.CurrentScreen;
            Assert.True(battle.IsHaveBattle);
            Assert.Equal(string.Format(GameDefine.LIMIT_BATTLE, 0, 3), battle.LimitBattle);

            Step("OnClickGuildRanking");
            Assert.Equal(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, game.CurrentScreenEnum);
            AppData.GuildRanking row = game.CurrentScreen.GetComponentInChildren<GuildRankingTabModule>().lstGuildRanking.GetObjects().Cast<AppData.GuildRanking>().First();
            Assert.Equal("Larks", row.GuildInfo.GuildName);
            Assert.Equal(700, row.CurrentScore);

            Step("GuildTab:OnClickMyGuildDetail");
            DialogHeroesChallengeGuildAchievementViewModel achievement = Assert.IsType<DialogHeroesChallengeGuildAchievementViewModel>(game.TopDialog);
            Assert.True(achievement.IsMySelf);
            Assert.Equal("700Pt", achievement.GuildScore);
            Step("OnClickClose");
        });
    }

    /// <summary>A single score battle of the season under AUTO, to its end: the won battle's score reaches the server
    /// as the player's best in the area, and the result screen shows it; its button leads back to the score battle.</summary>
    [Fact]
    public void HeroesChallengeScoreBattleToItsEnd()
    {
        long score = -1;
        InSeason(new System.Collections.Generic.Dictionary<string, long>(), () =>
        {
            OpenGuild(ContextEnum.SCENE_GUILD_TOP);
            Step("OnClickBanner");
            Step("OnClickSingle");
            Assert.IsType<DialogHeroesChallengeStageViewModel>(game.TopDialog);
            Step("OnClickStage", "@listBindingContext[0]");
            if (game.TopDialog is DialogTutorialAViewModel) Step("OnOKClick"); // the helper list's first-visit lesson
            Step("OnHelperItemClick", "@HelperListControl[0]");
            Step("OnClickOK");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
            BattleViewModel battle = (BattleViewModel)game.CurrentScreen;
            Step("battleUI/autoToggle:ChangeStatus");
            Assert.True(game.RunUntil(g => battle.IsEndAnim, 12000));
            game.RunUntilIdle();
            // The won battle's tip (shown at once, or by the player's tap on the screen); a tap on it leads to the score result.
            if (!(game.TopDialog is DialogTipsBattleViewModel)) Step("OnScreenTab");
            Assert.IsType<DialogTipsBattleViewModel>(game.TopDialog);
            Step("OnTapScreen");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_GUILD_SCORE_BATTLE_RESULT && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
            CloseHelp();
            GuildScoreBattleResult result = (GuildScoreBattleResult)game.CurrentScreen;
            lock (St.SyncRoot) score = St.HeroesScores["4"][Me]["9401"];
            Assert.True(score > 0);
            // The screen's first row is the battle's final summary with its total.
            Assert.True(result.LoopScrollGSB.listData[0].isFinal);
            Assert.Equal(score, (long)result.LoopScrollGSB.listData[0].HeroChallengeFinalResult.TotalScore);
            Step("OnClickGoToGuildScoreBattle");
            Assert.Equal(ContextEnum.SCENE_GUILD_SCORE_BATTLE, game.CurrentScreenEnum);
        });
    }

    [Fact]
    public void CheckInOncePerDayAndGuildMission()
    {
        GuildRec g = OtherGuild("Dan", "Owls");
        Leave();
        lock (St.SyncRoot) g.Members.Add(new GuildMemberRec { UserId = Me, JoinedAt = Clock.NowMs() });
        OpenGuild(ContextEnum.SCENE_GUILD_TOP);
        Step("OnClickCheckIn");
        Assert.Contains(GameDefine.GUILD_CHECKED_IN_HAVE_GIFT, game.State());
        Assert.Equal(1, g.Member(Me).TotalCheckin);
        Step("OnClickOK");
        // A second check-in the same day gets the game's message and changes nothing.
        Step("OnClickCheckIn");
        Assert.Contains(GameDefine.GUILD_CHECKED_IN_MESSAGE, game.State());
        Assert.Equal(1, g.Member(Me).TotalCheckin);
        Step("OnClickOK");
        // The check-in rewards list, then the guild page of the missions: the guild's daily mission (master 9101, done
        // by today's login) is listed there and its reward (300 gold) received.
        Step("OnClickCheckInReward");
        Assert.IsType<DialogGuildCheckInRewardViewModel>(game.TopDialog);
        Step("OnClickOK");
        Step("OnClickGuildMission");
        Assert.Equal(ContextEnum.SCENE_MISSION, game.CurrentScreenEnum);
        MissionViewModel missions = (MissionViewModel)game.CurrentScreen;
        Assert.Equal(MissionViewModel.MissionPageStatus.PageGuild, missions.CurPageStatus);
        Assert.Equal("1", missions.NumMissionPageGuild);
        long gold = (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold;
        Step("missionList/000000[0]/btnReceive:Call");
        Assert.Equal(MissionStatusTypeEnum.DONE, SF.Get<MissionService>().GetUserMission("9101").StatusType);
        Assert.Equal(gold + 300, (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold);
        Assert.Equal("0", missions.NumMissionPageGuild);
        BackToMyPage();
    }

    [Fact]
    public void GuildChatReachesTheOtherMember()
    {
        GuildRec g = OtherGuild("Eve", "Larks");
        Leave();
        User eve = St.Users.Values.Single(u => u.Nickname == "Eve");
        lock (St.SyncRoot) g.Members.Add(new GuildMemberRec { UserId = Me, JoinedAt = Clock.NowMs() });
        OpenGuild(ContextEnum.SCENE_GUILD_TOP);
        Assert.True(game.RunUntil(x => MultiGuildService._Instance.isReadyToSend(), 1500));
        using (ClientWebSocket ws = new ClientWebSocket())
        {
            ws.ConnectAsync(new Uri(game.Server.Url.Replace("http", "ws") + "/ws/guild/connect?token=" + eve.Token + "&user_name=Eve"), CancellationToken.None).Wait();
            Send(ws, Guildprotobuf.MessagePackage.MessageCode.GUILD_JOIN_ROOM, Guildprotobuf.GuildJoinRoomMessage.SerializeToBytes(new Guildprotobuf.GuildJoinRoomMessage { GuildId = g.Id }));
            Assert.Equal(Guildprotobuf.MessagePackage.MessageCode.GUILD_ACCEPT_ROOM, Receive(ws).Type);
            Assert.Equal(Guildprotobuf.MessagePackage.MessageCode.GUILD_CHAT_HISTORY, Receive(ws).Type);

            // Eve writes; the game's guild socket gets it.
            Send(ws, Guildprotobuf.MessagePackage.MessageCode.GUILD_CHAT_ROOM, Guildprotobuf.GuildChatRoomMessage.SerializeToBytes(new Guildprotobuf.GuildChatRoomMessage { Content = "hi", ClientOrder = 1 }));
            Receive(ws); // her own message back from the room
            Assert.True(game.RunUntil(x => MultiGuildService._Instance.serverOrder == g.LastServerOrder, 300));

            // The player opens the chat and sends a stamp, one of the battle stamp dialog's guild tab; Eve's socket gets it.
            Step("OnClickGuildChat");
            Assert.Equal(1, SceneManager.Instance.MyPageRealScene.FlyController.ChatScroll.GetNumberOfCells(null)); // the open log shows Eve's message
            ChatContentController row = SceneManager.Instance.MyPageRealScene.FlyController.ChatScroll.GetComponentsInChildren<ChatContentController>().Single(r => r.ChatInfo != null);
            Assert.Equal("Eve", row.Name.text); // its row shows the sender's name and the time the server took it
            Assert.Equal(TimeHelper.NewTimeGuld(g.Chat.Last().Time), row.ChatTime.text);
            string stamp = SF.Get<GuildService>().GetListGuildStamp(true).First().GuildStampId;
            SceneManager.Instance.MyPageRealScene.FlyController.OnEmoClickBattle(stamp);
            game.RunUntil(x => false, 20);
            Guildprotobuf.MessagePackage got = Receive(ws);
            while (got.Type != Guildprotobuf.MessagePackage.MessageCode.GUILD_CHAT_ROOM) got = Receive(ws);
            Guildprotobuf.GuildChatRoomMessage chat = Guildprotobuf.GuildChatRoomMessage.Deserialize(got.Message);
            Assert.Equal(int.Parse(stamp), chat.Emoticon);
            Assert.Equal(Me, chat.UserId);
            ws.CloseAsync(WebSocketCloseStatus.NormalClosure, string.Empty, CancellationToken.None).Wait();
        }

        // With the server's setting is_api_guild_ws on, guild calls made from My Page go over the guild socket.
        System.Reflection.FieldInfo viaSocket = typeof(AppData.GameSetting).GetField("_isAPIGuildWS", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
        viaSocket.SetValue(null, true);
        int calls = game.Server.CallLog.Count;
        try
        {
            Step("OnClickGuildHistory");
            Assert.Equal(ContextEnum.SCENE_GUILD_HISTORY, game.CurrentScreenEnum);
            System.Collections.Generic.List<string> made = game.Server.CallLog.Skip(calls).ToList();
            Assert.Contains("WS /api/guild/history -> 200", made);
            Assert.DoesNotContain(made, c => c.StartsWith("POST /api/guild/history", StringComparison.Ordinal));
        }
        finally
        {
            viaSocket.SetValue(null, false);
        }
        BackToMyPage();
    }

    /// <summary>Putting a player on the guild's blacklist and completing a guild mission are requests of their own:
    /// sent by a player without a guild, with a guild's id in the body, neither makes him a member of it or asks to join.</summary>
    [Fact]
    public void BlackListAndGuildMissionRequests_DoNotJoinTheGuild()
    {
        GuildRec g = OtherGuild("Gina", "Gina's");
        Leave();
        try
        {
            foreach (APIBase<System.Collections.Generic.Dictionary<string, object>> api in new APIBase<System.Collections.Generic.Dictionary<string, object>>[] { new APIAddBlackList(), new APICompleteGuildMission() })
            {
                bool done = false;
                api.Body = new System.Collections.Generic.Dictionary<string, object> { { "guild_id", g.Id } };
                api.OnComplete = reply => done = true;
                api.OnErrorGUI = (apiRef, message) => done = true;
                api.Request();
                Assert.True(game.RunUntil(x => done, 600));
                lock (St.SyncRoot)
                {
                    Assert.Null(g.Member(Me));
                    Assert.False(g.Requests.ContainsKey(Me));
                }
            }
        }
        finally { Leave(); }
    }

    static void Send(ClientWebSocket ws, Guildprotobuf.MessagePackage.MessageCode type, byte[] message)
    {
        byte[] pack = Guildprotobuf.MessagePackage.SerializeToBytes(new Guildprotobuf.MessagePackage { Type = type, Message = message, Version = 1 });
        ws.SendAsync(new ArraySegment<byte>(pack), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
    }

    static Guildprotobuf.MessagePackage Receive(ClientWebSocket ws)
    {
        byte[] buf = new byte[65536];
        WebSocketReceiveResult r = ws.ReceiveAsync(new ArraySegment<byte>(buf), new CancellationTokenSource(5000).Token).Result;
        return Guildprotobuf.MessagePackage.Deserialize(buf.Take(r.Count).ToArray());
    }

    /// <summary>A member carousel slot given another member shows that member, whether the partner monster's animation
    /// is the same as the shown one or the partner has no master row.</summary>
    [Fact]
    public void GuildMemberSlotShowsTheNewMember()
    {
        ItemGuildMember slot = new UnityEngine.GameObject("slot").AddComponent<ItemGuildMember>();
        slot.characterMeshRenderer = slot.gameObject.AddComponent<UnityEngine.MeshRenderer>();
        slot.ImageMeshControl = slot.gameObject.AddComponent<ImageMeshControl>();
        Func<string, AppData.UserGuildMember> member = id => new AppData.UserGuildMember { UserInfo = new AppData.UserInfoCommon { FriendMonster = new AppData.UserMonster { MonsterId = id } } };
        AppData.UserGuildMember same = member("61"), none = member("-9");
        slot.UpdateData(member("61"));
        slot.UpdateData(same);
        Assert.Same(same, slot.UserGuildMember);
        slot.UpdateData(none);
        Assert.Same(none, slot.UserGuildMember);
        UnityEngine.Object.Destroy(slot.gameObject);
    }

    /// <summary>A season whose areas (sorted by attribute) hold a global entry at the fifth place, before two more
    /// areas: the ranking screen shows the global button and the four areas before it, and leaves the last slot hidden.</summary>
    [Fact]
    public void HeroesChallengeRankingWithAGlobalAreaBeforeTheLastSlot()
    {
        Leave();
        var seasons = CRUDFactory.GetCRUDByModel<AppData.MasterHeroesChallenge>();
        var areas = CRUDFactory.GetCRUDByModel<AppData.MasterArea>();
        string[] ids = { "9501", "9502", "9503", "9504", GameDefine.AREA_ID_GLOBAL, "9506", "9507" };
        string[] attributes = { "FIRE", "WATER", "TREE", "LIGHT", "DARK", "SLEEP", "WAKEUP" };
        AppData.MasterHeroesChallenge season = new AppData.MasterHeroesChallenge();
        season.Deserialize("{\"id\":\"5\",\"title\":\"Heroes 5\",\"description\":\"\",\"start_date\":1000000000000,\"end_date\":1893456000000,\"send_reward_date\":1893556000000,\"end_season_date\":1893656000000,\"score_reward_id\":\"\",\"guild_ranking_reward_id\":\"\",\"personal_ranking_reward_id\":\"\",\"area_data_list\":[" + string.Join(",", ids.Select(id => "{\"id\":\"" + id + "\"}")) + "]}");
        seasons.Insert(season);
        for (int i = 0; i < ids.Length; i++)
        {
            AppData.MasterArea area = new AppData.MasterArea();
            area.Deserialize("{\"id\":\"" + ids[i] + "\",\"title\":\"Area " + i + "\",\"area_type\":\"HEROES_CHALLENGE\",\"attribute_type\":\"" + attributes[i] + "\",\"is_single\":true,\"is_multi\":true,\"priority\":1,\"start_date\":1000000000000,\"end_date\":1893456000000,\"monster_list\":[],\"date_list\":[],\"area_condition_list\":[],\"stage_list\":[],\"monster_recommend_list\":[]}");
            areas.Insert(area);
        }
        try
        {
            OpenGuild(ContextEnum.SCENE_NONE_GUILD);
            Step("OnClickBanner");
            SceneHeroesChallengeRankingViewModel ranking = Assert.IsType<SceneHeroesChallengeRankingViewModel>(game.CurrentScreen);
            Assert.Equal(BaseContext.ContextStatus.SHOW, ranking.Status);
            Assert.Equal("5", ranking.SeasonGetData);
            Assert.Equal(new[] { true, true, true, true, true, false }, ranking.lstAreaObject.Select(b => b.gameObject.activeSelf));
            Assert.Equal(new[] { GameDefine.AREA_ID_GLOBAL, "9501", "9502", "9503", "9504" }, ranking.lstAreaObject.Take(5).Select(b => b.AreaId));
        }
        finally
        {
            seasons.Delete(season.Id);
            foreach (string id in ids) areas.Delete(id);
        }
        BackToMyPage();
    }
}
