using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// Missions: the mission list opened from the menu, a daily-login mission completed by playing today, and
// its reward received from the list's button.
[Collection("Game")]
public class MissionTests
{
    readonly GameHost game;
    readonly GachaTests gacha;

    public MissionTests(GameFixture fixture) { game = fixture.Game; gacha = new GachaTests(fixture); }

    void Footer(int index)
    {
        Object.FindObjectsOfType<FooterButton>().Single(b => b.IndexButton == index).SwitchScene();
        game.RunUntilIdle();
    }

    [Fact]
    public void DailyLoginMissionRewardIsReceivedAndUnfinishedOneRefused()
    {
        Footer(0);
        game.Tap("btnMission:SwitchNow");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_MISSION, game.CurrentScreenEnum);
        MissionViewModel screen = (MissionViewModel)game.CurrentScreen;
        MissionService missions = SF.Get<MissionService>();
        Assert.Equal(MissionStatusTypeEnum.COMPLETED, missions.GetUserMission("9001").StatusType);
        Assert.Equal(2, screen.lstNormalMission.Count);
        long gold = (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold;

        // Rank 10 is not reached: the game's message, nothing received.
        game.Tap("missionList/000001[0]/btnReceive:Call");
        game.RunUntilIdle();
        Assert.Equal(GameDefine.MISSION_DETAIL_DIALOGTITLE, ((DialogMessageViewModel)game.TopDialog).Title);
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Assert.Equal(MissionStatusTypeEnum.NEW, missions.GetUserMission("9002").StatusType);
        Assert.Equal(gold, (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold);

        game.Tap("missionList/000000[0]/btnReceive:Call");
        game.RunUntilIdle();
        Assert.Equal(MissionStatusTypeEnum.DONE, missions.GetUserMission("9001").StatusType);
        Assert.Equal(gold + 300, (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold);
        Assert.Single(screen.lstNormalMission);

        // The row's tap opens the mission's detail: its text, progress and reward; back returns to the list.
        game.Tap("missionList/000000[0]:Call");
        game.RunUntilIdle();
        SceneMissionDetail detail = (SceneMissionDetail)game.CurrentScreen;
        Assert.Equal(("Reach Rank 10", "Raise your rank to 10", false), (detail.MissionTitle, detail.Description, detail.IsComplete));
        Assert.Equal((300, "G"), (detail.ListRewardItem[0].AmmoItem, detail.ListRewardItem[0].Unit));
        game.Tap("TopHeader:BackClick");
        game.RunUntilIdle();
        Assert.Same(screen, game.CurrentScreen);

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
    // Status page and titles: after the first run the player holds the first title but wears none; on the titles screen
    // the locked title cannot be taken, the held one is put in front and behind, which is stored when leaving the screen
    // and shown on the status page. Google Play's achievements screen needs a sign-in: the game's message.
    [Fact]
    public void TitleChangeIsStoredAndShownOnStatusPage()
    {
        Footer(0);
        game.Tap("OnGgPlayBtnClick");
        game.RunUntilIdle();
        Assert.Equal(GameDefine.GOOGLE_PLAY_FEATURE_ACHIEVEMENT_FAILED, ((DialogMessageViewModel)game.TopDialog).Title);
        game.Tap("OnClickOK");
        game.RunUntilIdle();

        game.Tap("btnAchievement:SwitchNow");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_ACHIEVEMENT, game.CurrentScreenEnum);
        game.Tap("OnChangeTitle");
        game.RunUntilIdle();
        SceneRankNameViewModel titles = (SceneRankNameViewModel)game.CurrentScreen;
        Assert.Null(titles.HeadShougou);
        game.Tap("headList/Title 0:Call");
        Assert.Null(titles.HeadShougou);
        game.Tap("headList/Title 1:Call");
        titles.OnClickAfterShow();
        game.Tap("tailList/Title 1:Call");
        game.RunUntilIdle();
        Assert.Equal("Brave", titles.BeforeText);
        Assert.Equal("Rookie", titles.AfterText);

        Footer(0);
        AppData.UserInfo info = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        Assert.Equal(("1", "1"), (info.HeadTitle, info.TailTitle));
        game.Tap("btnAchievement:SwitchNow");
        game.RunUntilIdle();
        Assert.Equal("Brave    Rookie", ((SceneAchievementViewModel)game.CurrentScreen).RankTitle);

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
    // Tester tool from the status page: the cheat menu's AddMonster opens the input dialog, whose ids add monsters
    // (an id with no master row is skipped); AddMonsterWithConfig adds them with the level and count given.
    [Fact]
    public void CheatMenuAddsMonstersFromStatusPage()
    {
        var monsters = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
        int before = monsters.GetListAll().Count(m => m.MonsterId == "101");
        int beforeLevel5 = monsters.GetListAll().Count(m => m.MonsterId == "101" && m.Level == 5);
        Footer(0);
        game.Tap("btnAchievement:SwitchNow");
        game.RunUntilIdle();
        game.Tap("CheatButton");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.DIALOG_CHEAT_FOR_MONSTER, game.TopDialog.CurrentContextEnum);
        game.Tap("ItemClick", "AddMonster");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.DIALOG_CHEAT_ADD_MONSTER, game.TopDialog.CurrentContextEnum);
        game.Tap("text:set_text", "101 999");
        game.Tap("OnYesBtnClick");
        game.RunUntilIdle();
        Assert.Null(game.TopDialog);
        Assert.Equal(before + 1, monsters.GetListAll().Count(m => m.MonsterId == "101"));
        Assert.DoesNotContain(monsters.GetListAll(), m => m.MonsterId == "999");

        // AddMonsterWithConfig: an unknown id gives the game's message; a known one adds the count at the level given.
        game.Tap("CheatButton");
        game.RunUntilIdle();
        game.Tap("ItemClick", "AddMonsterWithConfig");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM, game.TopDialog.CurrentContextEnum);
        game.Tap("set_MasterMonsterId", "999");
        game.Tap("AddMonster");
        game.RunUntilIdle();
        Assert.Equal("Input ERR Monster", ((DialogMessageViewModel)game.TopDialog).Title);
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        game.Tap("CheatButton");
        game.RunUntilIdle();
        game.Tap("ItemClick", "AddMonsterWithConfig");
        game.RunUntilIdle();
        game.Tap("set_MasterMonsterId", "101");
        game.Tap("set_MonsterLv", "5");
        game.Tap("set_MonsterNum", "2");
        game.Tap("AddMonster");
        game.RunUntilIdle();
        Assert.Null(game.TopDialog);
        Assert.Equal(beforeLevel5 + 2, monsters.GetListAll().Count(m => m.MonsterId == "101" && m.Level == 5));

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
    // Partner-app campaigns from the menu: joining an open campaign is kept by the server stand-in; a campaign whose
    // places are taken (another player joined it) gives the game's "full" message and no join; the same on the attracting tab.
    [Fact]
    public void CrmCampaignJoinAndFullCampaign()
    {
        GameServer.User me = game.Server.State.Users.Values.Single(u => u.Token != null);
        lock (game.Server.State.SyncRoot)
        {
            GameServer.User other = new GameServer.User { UserId = "other-player" };
            other.CrmEvents["2"] = new GameServer.CrmJoin { EventId = "2" };
            game.Server.State.Users[other.UserId] = other;
        }
        Footer(0);
        game.Tap("btnCRM:SwitchNow");
        game.RunUntilIdle();
        SceneCRMTopViewModel top = (SceneCRMTopViewModel)game.CurrentScreen;
        Assert.Equal(2, top.listCurrentEvent.Count);
        Assert.Equal("1", top.listCurrentEvent[0].MasterCRMEvent.Id);

        game.Tap("currentList/Event 0:Call");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_CRM_RECEPTION, game.CurrentScreenEnum);
        game.Tap("OnClickJoin");
        game.RunUntilIdle();
        Assert.Equal(GameDefine.CRM_JOINT, ((DialogMessageViewModel)game.TopDialog).Content);
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Assert.True(me.CrmEvents.ContainsKey("1"));
        Assert.NotNull(SF.Get<CRMService>().FindById("1"));

        Footer(0);
        game.Tap("btnCRM:SwitchNow");
        game.RunUntilIdle();
        game.Tap("currentList/Event 1:Call");
        game.RunUntilIdle();
        game.Tap("OnClickJoin");
        game.RunUntilIdle();
        Assert.Equal(string.Format(GameDefine.CRM_STATUS_IS_FULL_19, 1), ((DialogMessageViewModel)game.TopDialog).Content);
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Assert.False(me.CrmEvents.ContainsKey("2"));

        // The attracting tab: an open campaign is joined from there; a full one only shows the game's status text.
        Footer(0);
        game.Tap("btnCRM:SwitchNow");
        game.RunUntilIdle();
        game.Tap("attractList/Event 0:Call");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_CRM_ATTRACING, game.CurrentScreenEnum);
        game.Tap("OnClickJoin");
        game.RunUntilIdle();
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Assert.Equal("Attracting", me.CrmEvents["3"].Source);
        game.Tap("OnClickBack");
        game.RunUntilIdle();
        game.Tap("attractList/Event 1:Call");
        game.RunUntilIdle();
        game.Tap("OnClickJoin");
        game.RunUntilIdle();
        Assert.Null(game.TopDialog);
        Assert.Equal(string.Format(GameDefine.CRM_STATUS_IS_FULL, 1), ((SceneCRMAttracingViewModel)game.CurrentScreen).ContentStatus);
        Assert.False(me.CrmEvents.ContainsKey("4"));

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }

    // A main mission (the test's own rows) whose unfinished sub mission asks for stage 1, cleared by the first guide:
    // re-checking the main mission completes the sub, and with it the main.
    [Fact]
    public void ReCheckOfAMainMissionCompletesItsSubMission()
    {
        var masters = CRUDFactory.GetCRUDByModel<AppData.MasterMission>();
        var users = CRUDFactory.GetCRUDByModel<AppData.UserMission>();
        AppData.MasterMission main = new AppData.MasterMission();
        main.Deserialize("{\"id\":\"8401\",\"title\":\"Main\",\"mission_type\":\"NORMAL_MISSION\",\"condition_type\":\"NONE\",\"page_type\":\"PAGE_1\",\"sub_type\":\"MAIN\",\"device_type\":\"ALL\",\"reward_id\":\"900901\",\"mission_sub_list\":[{\"id\":\"8402\"}],\"stage_list\":[],\"monster_list\":[],\"skill_list\":[],\"mission_list\":[],\"area_list\":[],\"message_list\":[],\"redirect_url_list\":[]}");
        AppData.MasterMission sub = new AppData.MasterMission();
        sub.Deserialize("{\"id\":\"8402\",\"title\":\"Sub\",\"mission_type\":\"NORMAL_MISSION\",\"condition_type\":\"QUEST_CLEAR\",\"stage_id\":\"1\",\"page_type\":\"PAGE_1\",\"sub_type\":\"SUB\",\"device_type\":\"ALL\",\"reward_id\":\"900901\",\"mission_sub_list\":[],\"stage_list\":[],\"monster_list\":[],\"skill_list\":[],\"mission_list\":[],\"area_list\":[],\"message_list\":[],\"redirect_url_list\":[]}");
        masters.Insert(main);
        masters.Insert(sub);
        users.Insert(new AppData.UserMission { Id = "8401", StatusType = MissionStatusTypeEnum.NEW, IsActived = true });
        users.Insert(new AppData.UserMission { Id = "8402", StatusType = MissionStatusTypeEnum.NEW, IsActived = true });
        try
        {
            SF.Get<MissionService>().ReCheckMission("8401");
            Assert.Equal(MissionStatusTypeEnum.COMPLETED, users.FindById("8402").StatusType);
            Assert.Equal(MissionStatusTypeEnum.COMPLETED, users.FindById("8401").StatusType);
            game.RunUntilIdle();
        }
        finally { users.Delete("8401"); users.Delete("8402"); masters.Delete("8401"); masters.Delete("8402"); }
    }

    // The dialog on top, once the day's campaign-gacha offer that may come first is closed.
    T Shown<T>() where T : DialogContext
    {
        System.Func<GameHost, bool> offer = g => g.TopDialog is DialogCG5DayConfirmShowViewModel || g.TopDialog is DialogCampaignGacha5DayMonsterViewModel;
        Assert.True(game.RunUntil(g => (g.TopDialog is T || offer(g)) && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600), "top: " + game.TopDialog?.CurrentContextEnum);
        if (offer(game)) { game.RunUntilIdle(); Tutorial.DeclineCampaignOffer(game); }
        Assert.True(game.RunUntil(g => g.TopDialog is T && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600), "top: " + game.TopDialog?.CurrentContextEnum);
        return (T)game.TopDialog;
    }

    // The player (registered with 3.2.0) has guided mission 9301 (its group's user filter) and the challenge missions; the
    // no-guild screen's first visit lets My Page show the challenge dialog (for this version, its list opens after arena
    // training or for a mission done). The evolution screen opens the guided mission's start dialog (once a run of the game); one evolution then completes
    // both. On My Page the guided mission's reward dialog gives its 300 gold; the challenge dialog stamps mission 1 and
    // group 1 (closing is refused while the stamps run) and their rewards go to the present box. The fixture plays it
    // (GuidedEvolution) right after the first guide, as any later evolution of the other tests would complete it.
    [Fact]
    public void EvolutionCompletesGuidedAndChallengeMissions()
    {
        Assert.Equal(MissionStatusTypeEnum.DONE, SF.Get<MissionService>().GetUserMission("9301").StatusType);
        Assert.NotEqual(MissionStatusTypeEnum.NEW, SF.Get<ChallengeMissionService>().GetUserChallengeMission("1").StatusType);
    }

    internal void GuidedEvolution()
    {
        MissionService missions = SF.Get<MissionService>();
        Assert.Equal(MissionStatusTypeEnum.NEW, missions.GetUserMission("9301").StatusType);
        var monsters = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
        var had = monsters.GetListAll().Select(x => x.Id).ToList();
        gacha.ReceiveGift("\"present_type\":\"MONSTER\",\"monster_obj\":{\"object_id\":\"1004\",\"num\":1}");
        Footer(1);
        gacha.ReceiveGift("\"present_type\":\"MATERIAL\",\"material_obj\":{\"object_id\":\"2\",\"num\":1}");
        Footer(1);
        gacha.ReceiveGift("\"present_type\":\"GOLD\",\"gold\":500");
        Footer(1);
        AppData.UserMonster m = monsters.GetListAll().Single(x => !had.Contains(x.Id));

        game.Tap("OnClickGuildButton");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_NONE_GUILD, 3000));
        game.RunUntilIdle();
        while (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); game.RunUntilIdle(); } // its help page
        Footer(1);
        Tutorial.DeclineCampaignOffer(game);

        long gold = (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold;
        CommonLogicManager.Instance.ShowNextMissionEvolution = true; // set at each start of the game, cleared by the evolution screen
        Footer(2);
        game.Tap("BtnEvolution:SwitchWithRef");
        Shown<DialogStartMissionViewModel>();
        Assert.Equal("9301", ((DialogStartMissionViewModel)game.TopDialog).MasterMission.Id);
        game.Tap("OnOkClick");
        game.RunUntilIdle();
        if (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); game.RunUntilIdle(); }
        Assert.Equal(MissionStatusTypeEnum.VIEWED, missions.GetUserMission("9301").StatusType);
        MonsterBoxViewModel box = UnityEngine.Object.FindObjectOfType<MonsterBoxViewModel>();
        game.Tap("SceneMonsterBox(Clone):OnClickMonster", "@monsterListMain[" + box.monsterListMain.ToList().FindIndex(i => i.UserMonster.Id == m.Id) + "]");
        game.RunUntilIdle();
        game.Tap("OnEvolutionClick");
        game.RunUntilIdle();
        game.Tap("OnClickYesBtn");
        game.RunUntilIdle();
        Assert.Equal(MissionStatusTypeEnum.COMPLETED, missions.GetUserMission("9301").StatusType);
        Assert.Equal(MissionStatusTypeEnum.COMPLETED, SF.Get<ChallengeMissionService>().GetUserChallengeMission("1").StatusType);
        // Group 1 is complete too; its reward waits for the group's stamp in the challenge dialog.
        Assert.Equal(MissionStatusTypeEnum.COMPLETED, SF.Get<ChallengeMissionService>().GetUserGroupChallengeMission("1").StatusType);
        Assert.DoesNotContain(CRUDFactory.GetCRUDByModel<AppData.UserGift>().GetListAll(), x => x.SourceType == SourceTypeEnum.GROUP_CHALLENGE_MISSION);

        Footer(1);
        Shown<DialogRewardMissionViewModel>();
        game.Tap("OnOkClick");
        Assert.True(game.RunUntil(g => !(g.TopDialog is DialogRewardMissionViewModel), 600));
        var challenge = Shown<DialogChallengeMissionViewModel>();
        Assert.Equal(MissionStatusTypeEnum.DONE, missions.GetUserMission("9301").StatusType);
        Assert.Equal(gold - 500 + 300, (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold);
        game.Tap("OnClickOK");
        game.RunFrames(10);
        Assert.Same(challenge, game.TopDialog);
        Assert.True(game.RunUntil(g => challenge.IsShowAnimationGroupClear, 3000));
        game.Tap("HideAnhimationGroupClear");
        game.RunFrames(300);
        game.Tap("OnClickOK");
        Assert.True(game.RunUntil(g => g.TopDialog != challenge, 600));
        game.RunUntilIdle();
        Tutorial.DeclineCampaignOffer(game);
        Assert.Null(game.TopDialog);
        var gifts = CRUDFactory.GetCRUDByModel<AppData.UserGift>().GetListAll();
        Assert.Contains(gifts, x => x.SourceType == SourceTypeEnum.CHALLENGE_MISSION);
        Assert.Contains(gifts, x => x.SourceType == SourceTypeEnum.GROUP_CHALLENGE_MISSION);
        Assert.Equal(MissionStatusTypeEnum.DONE, SF.Get<ChallengeMissionService>().GetUserGroupChallengeMission("1").StatusType);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }

    // Day 30 of a player 10 days after registering: My Page shows the login appeal dialog that leads to the gacha. The
    // gate mission 105 has no record here, which leaves the gacha open (as the footer is): closing it opens the gacha.
    [Fact]
    public void Day30LoginDialogOpensTheGachaWithNoGateMissionRecord()
    {
        Assert.Null(SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5));
        var infos = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
        AppData.UserInfo info = infos.FindOne();
        object logins = typeof(AppData.UserInfo).GetProperty("TotalLogin").GetValue(info);
        long registered = info.RegisterDate;
        typeof(AppData.UserInfo).GetProperty("TotalLogin").SetValue(info, (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)30);
        typeof(AppData.UserInfo).GetProperty("RegisterDate").SetValue(info, registered - 10L * 24 * 3600 * 1000);
        infos.Update(info);
        try
        {
            Footer(0);
            Footer(1);
            DialogIntroduceLoginRewardViewModel day30 = Shown<DialogIntroduceLoginRewardViewModel>();
            Assert.Equal(ShowIntroduceType.Day30, day30.ShowIntroduceType);
            Assert.True(game.RunUntil(g => day30.AlphaButton == 1f, 600));
            game.Tap("OnClickClose");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_GACHA, 600));
            game.RunUntilIdle();
        }
        finally
        {
            typeof(AppData.UserInfo).GetProperty("TotalLogin").SetValue(info, logins);
            typeof(AppData.UserInfo).GetProperty("RegisterDate").SetValue(info, registered);
            infos.Update(info);
        }
        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
}
