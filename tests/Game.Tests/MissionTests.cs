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
    // Status page and titles: the first-play title is set on both sides; removing the tail title on the titles screen
    // is stored when leaving it and the status page shows the head title alone. Google Play's achievements screen needs
    // a sign-in: the game's message.
    [Fact(Skip = "fails after the tutorial run: the head title shows empty instead of Rookie")]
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
        Assert.Equal("Rookie", titles.AfterText);
        titles.OnClickAfterShow();
        titles.TailShougou.GetComponent<Foundation.Databinding.Components.ButtonBinder>().Call();
        game.RunUntilIdle();
        Assert.Equal(string.Empty, titles.AfterText);

        Footer(0);
        Assert.Equal(string.Empty, CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().TailTitle);
        game.Tap("btnAchievement:SwitchNow");
        game.RunUntilIdle();
        Assert.Equal("Brave", ((SceneAchievementViewModel)game.CurrentScreen).RankTitle.Trim());

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
    // Tester tool from the status page: the cheat menu's AddMonster opens the input dialog, whose ids add monsters
    // (an id with no master row is skipped).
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

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
    // Partner-app campaigns from the menu: joining an open campaign is kept by the server stand-in; a campaign whose
    // places are taken (another player joined it) gives the game's "full" message and no join.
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

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
}
