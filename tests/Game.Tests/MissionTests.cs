using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// Missions (issue 17): the mission list opened from the menu, a daily-login mission completed by playing today, and
// its reward received from the list's button.
[Collection("Game")]
public class MissionTests
{
    readonly GameHost game;

    public MissionTests(GameFixture fixture) { game = fixture.Game; }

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
        game.Tap("missionList/MissionItem 1/btnReceive:Call");
        game.RunUntilIdle();
        Assert.Equal(GameDefine.MISSION_DETAIL_DIALOGTITLE, ((DialogMessageViewModel)game.TopDialog).Title);
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Assert.Equal(MissionStatusTypeEnum.NEW, missions.GetUserMission("9002").StatusType);
        Assert.Equal(gold, (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold);

        game.Tap("missionList/MissionItem 0/btnReceive:Call");
        game.RunUntilIdle();
        Assert.Equal(MissionStatusTypeEnum.DONE, missions.GetUserMission("9001").StatusType);
        Assert.Equal(gold + 300, (long)CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Gold);
        Assert.Single(screen.lstNormalMission);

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
        Assert.Equal(2, monsters.GetListAll().Count(m => m.MonsterId == "101" && m.Level == 5));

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
}
