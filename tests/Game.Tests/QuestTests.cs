using System.Linq;
using Host;
using Xunit;

// Quest jobs from My Page, as the player taps them: the battle button, single play, normal quests; the area list shows
// the master's normal area and its stage. The stage is chosen as its list button does (OnThisStageClick with the
// row's stage): with too little stamina the game's low-stamina dialog opens and nothing changes; with enough, the
// helper selection opens (its stand-in helpers come from the tutorial gacha's box, which holds all five attributes), and
// its helper row leads through the team check into the battle, which spends the stage's stamina.
[Collection("Game")]
public class QuestTests
{
    readonly GameHost game;

    public QuestTests(GameFixture fixture) { game = fixture.Game; }

    static void SetStamina(int value)
    {
        CRUD<AppData.UserInfo> crud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
        AppData.UserInfo me = crud.FindOne();
        typeof(AppData.UserInfo).GetProperty("Stamina").SetValue(me, (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)value);
        typeof(AppData.UserInfo).GetProperty("StaminaUpdateDate").SetValue(me, TimeHelper.CurrentTimeStamp()); // else the time since the last update refills it
        crud.Update(me);
    }

    void Back()
    {
        while (game.TopDialog != null) { game.Tap("OnCancelClick"); game.RunUntilIdle(); }
        if (game.CurrentScreenEnum != ContextEnum.SCENE_MYPAGE) SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE && g.TopDialog == null, 3000));
        game.RunUntilIdle();
    }

    [Fact]
    public void NormalQuestStageNeedsStamina()
    {
        game.Tap("OnClickEnterBattle");
        game.RunUntilIdle();
        game.Tap("EnterBattleControl:OnSingleClick", "false");
        game.Tap("EnterBattleControl:OnNormalClick");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        SceneAreaNormalViewModel area = (SceneAreaNormalViewModel)game.CurrentScreen;
        Assert.Contains(area.CurrentQuests, q => q.UserArea.Id == "1");
        Assert.Equal("1", area.CurSelectArea.Id);
        AppData.UserStage stage = SF.Get<StageService>().GetListStage("1", false).Single();
        Assert.Equal(5, stage.StaminaCost);

        game.Tap("OnThisAreaClick", "@CurSelectArea");
        game.RunUntilIdle();
        SetStamina(2);
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogLowStaminaViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        game.RunUntilIdle();
        game.Tap("OnCancelClick");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        Assert.Equal(ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW, game.CurrentScreenEnum);

        // With enough stamina the helper selection opens with stand-in helpers drawn from the tutorial gacha's box.
        SetStamina(10);
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_HELPER_SELECTION && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        Assert.NotEmpty(((SceneHelperSelectionViewModel)game.CurrentScreen).HelperList);

        // The helper row (its view made by the list's onAddItem listener), the team check, and the battle with the
        // stage's waves; the stage's stamina is spent at the battle's first check point.
        game.Tap("OnHelperItemClick", "@HelperListControl[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_SELECT_TEAM && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        game.Tap("OnConfirmSelectTeam");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 6000));
        BattleViewModel battle = (BattleViewModel)game.CurrentScreen;
        Assert.Equal(stage.MasterStage.WaveList.Count, battle.ListWave.Count);
        Assert.True(game.RunUntil(g => CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Stamina == 10 - stage.StaminaCost, 3000));
        game.RunUntilIdle();
        game.Tap("BackToMyPage");
        Back();
    }

    // Material areas play a limited number of times a day (master area 3: three, daily reset): the fourth entry is
    // refused with the game's message and no stage list opens.
    [Fact]
    public void MaterialAreaPlaysThreeTimesADay()
    {
        CRUD<AppData.UserArea> crud = CRUDFactory.GetCRUDByModel<AppData.UserArea>();
        AppData.UserArea played = SF.Get<AreaService>().ActiveArea("3");
        for (int i = 0; i < 3; i++) played.IncreasePlayTime();
        crud.Update(played);

        game.Tap("OnClickEnterBattle");
        game.RunUntilIdle();
        game.Tap("EnterBattleControl:OnSingleClick", "false");
        game.Tap("EnterBattleControl:OnMaterialClick");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MATERIAL_QUEST_POOL && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        if (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); Assert.True(game.RunUntil(g => g.TopDialog == null, 600)); }
        SceneMaterialQuestViewModel screen = (SceneMaterialQuestViewModel)game.CurrentScreen;
        Assert.Contains(screen.CurrentQuests, q => q.UserArea.Id == "3");

        game.Tap("OnThisAreaClick", crud.FindById("3"));
        Assert.True(game.RunUntil(g => g.TopDialog is DialogMessageViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        game.RunUntilIdle();
        Assert.False(screen.IsShowStage);
        game.Tap("OnClickOK");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        Back();
    }

    [Fact]
    public void HelperHistoryLeavesOutTheAsker()
    {
        GameServer.State st = game.Server.State;
        string me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id;
        AppData.UserInfoCommon mine = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().UserInfoCommon;
        QuestService.InsertStageHistory("1", mine, AttributeTypeEnum.WATER);
        game.RunUntilIdle();
        lock (st.SyncRoot) Assert.Contains(st.QuestStageHistory["1"], e => e.UserId == me);
        System.Collections.Generic.List<AppData.UserInfoCommon> got = null;
        QuestService.GetStageHistory("1", 5, (body, cb, attr, num) => got = JsonParser.GetListDict(body, "user_venturer").Select(o =>
        {
            AppData.UserInfoCommon u = new AppData.UserInfoCommon();
            u.Deserialize((System.Collections.Generic.Dictionary<string, object>)o);
            return u;
        }).ToList(), null, AttributeTypeEnum.WATER);
        Assert.True(game.RunUntil(g => got != null, 600));
        Assert.DoesNotContain(got, u => u.Id == me);
    }
}
