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

    readonly GachaTests gacha;

    public QuestTests(GameFixture fixture) { game = fixture.Game; gacha = new GachaTests(fixture); }

    internal static void SetStamina(int value)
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

    // The helper row (its view made by the list's onAddItem listener), the team check, and the battle.
    BattleViewModel HelperTeamBattle()
    {
        game.Tap("OnHelperItemClick", "@HelperListControl[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_SELECT_TEAM && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        game.Tap("OnConfirmSelectTeam");
        Assert.Single(UnityEngine.Object.FindObjectsOfType<ImproveTipBattleViewModel>()); // the loading tip, on the screen fader
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 6000));
        Assert.True(game.RunUntil(g => UnityEngine.Object.FindObjectsOfType<ImproveTipBattleViewModel>().Length == 0, 600)); // gone once the battle has loaded
        return (BattleViewModel)game.CurrentScreen;
    }

    // My Page's battle button, single play, then the quest list that the button `click` opens.
    internal static void OpenQuests(GameHost game, string click, ContextEnum screen)
    {
        game.Tap("OnClickEnterBattle");
        game.RunUntilIdle();
        game.Tap("EnterBattleControl:OnSingleClick", "false");
        game.Tap("EnterBattleControl:" + click);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == screen && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
    }

    // The battle's own way back, which also clears the battle's objects.
    void LeaveBattle()
    {
        game.RunUntilIdle();
        game.Tap("BackToMyPage");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
        Back();
    }

    [Fact]
    public void NormalQuestStageNeedsStamina()
    {
        // The quest entry's banner module, hidden before My Page shows and enabled again with the entry, lists the
        // quest banners of the master.
        var banners = CRUDFactory.GetCRUDByModel<AppData.MasterBanner>();
        var items = CRUDFactory.GetCRUDByModel<AppData.MasterBannerItem>();
        AppData.MasterBanner banner = new AppData.MasterBanner();
        banner.Deserialize("{\"id\":\"8001\",\"page_id\":\"42\",\"page_list\":[\"QUEST\"],\"device_type_list\":[\"ALL\"],\"banner_item_list\":[{\"id\":8001}],\"user_filter_list\":[],\"start_date\":1,\"end_date\":0}");
        AppData.MasterBannerItem item = new AppData.MasterBannerItem();
        item.Deserialize("{\"id\":\"8001\",\"image_id\":\"0\"}");
        banners.Insert(banner);
        items.Insert(item);
        try
        {
            game.Tap("OnClickEnterBattle");
            game.RunUntilIdle();
            Assert.Contains(UnityEngine.Object.FindObjectOfType<LoopScrollBannerQuest>().listBanner, b => b.BannerId == "8001" && b.PageId == "42");
        }
        finally { banners.Delete(banner.Id); items.Delete(item.Id); }

        OpenQuests(game, "OnNormalClick", ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);
        SceneAreaNormalViewModel area = (SceneAreaNormalViewModel)game.CurrentScreen;
        Assert.Contains(area.CurrentQuests, q => q.UserArea.Id == "1");
        // The row's detail button opens the receipt of the area's drop monster (1006), with no evolution result row.
        game.Tap("AreaList:OnClickDetail");
        game.RunUntilIdle();
        Assert.False(Assert.IsType<DialogFusionReceiptViewModel>(game.TopDialog).transform.Find("StatusTab/Content/MonsterEvo").gameObject.activeSelf);
        game.Tap("OnConfirmBtnClick");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        // A second area's receipt (Material Cave's, on the same pooled dialog): its drop monster row opens 1003.
        Back();
        OpenQuests(game, "OnMaterialClick", ContextEnum.SCENE_MATERIAL_QUEST_POOL);
        if (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); Assert.True(game.RunUntil(g => g.TopDialog == null, 600)); }
        game.Tap("AreaList:OnClickDetail");
        game.RunUntilIdle();
        game.Tap("StatusTab/Content/CurMonster:Press");
        Assert.Equal("1003", ShopTests.Dialog<DialogShowImageMonsterViewModel>(game).MonsterId);
        game.Tap("OnCloseDialog");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogFusionReceiptViewModel, 600));
        game.Tap("OnConfirmBtnClick");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        Back();
        OpenQuests(game, "OnNormalClick", ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);
        AppData.UserStage stage = SF.Get<StageService>().GetListStage("1", false).Single();
        Assert.Equal(5, stage.StaminaCost);

        game.Tap("AreaList/000000[0]:OnClickArea"); // area 1's row: cleared by the first guide, so the list chose no area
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

        // The battle has the stage's waves; the stage's stamina is spent at the battle's first check point.
        BattleViewModel battle = HelperTeamBattle();
        Assert.Equal(stage.MasterStage.WaveList.Count, battle.ListWave.Count);
        Assert.True(game.RunUntil(g => CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Stamina == 10 - stage.StaminaCost, 3000));
        LeaveBattle();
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

        OpenQuests(game, "OnMaterialClick", ContextEnum.SCENE_MATERIAL_QUEST_POOL);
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

    // Event quests: the list holds the running event areas; one whose stages all ask a higher rank is refused with the
    // game's message, the other's stage goes through the helper and team check into the battle with its waves.
    [Fact]
    public void EventStageToBattle()
    {
        OpenQuests(game, "OnEventClick", ContextEnum.SCENE_EVENT_QUEST);
        if (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); Assert.True(game.RunUntil(g => g.TopDialog == null, 600)); }
        SceneAreaEventViewModel screen = (SceneAreaEventViewModel)game.CurrentScreen;
        int limited = screen.CurrentQuests.ToList().FindIndex(q => q.UserArea.Id == "4"), open = screen.CurrentQuests.ToList().FindIndex(q => q.UserArea.Id == "2");
        game.Tap("OnThisAreaClick", "@CurrentQuests[" + limited + "].UserArea");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogMessageViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        Assert.False(screen.IsShowStage);
        game.Tap("OnClickOK");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));

        SetStamina(10); // enough for the stage (8): other tests' battles spend stamina too
        game.Tap("OnThisAreaClick", "@CurrentQuests[" + open + "].UserArea");
        game.RunUntilIdle();
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_HELPER_SELECTION && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        if (game.TopDialog is DialogTutorialAViewModel) { game.Tap("OnOKClick"); Assert.True(game.RunUntil(g => g.TopDialog == null, 600)); }
        BattleViewModel battle = HelperTeamBattle();
        Assert.Equal("2", battle.userStage.StageId);
        Assert.Equal(battle.userStage.MasterStage.WaveList.Count, battle.ListWave.Count);
        LeaveBattle();
    }

    // Guerrilla quests: the booking screen's current tab lists the event area whose date window is open now (master area 5);
    // its row opens the event screen on that area with its stages shown.
    [Fact]
    public void GuerrillaAreaOpensItsEvent()
    {
        OpenQuests(game, "OnBookingEventClick", ContextEnum.SCENE_GUERRILLA_AREA);
        Assert.Equal(new[] { "5" }, ((SceneGuellaAreaViewModel)game.CurrentScreen).CurrentQuests.Select(a => a.Id));
        game.Tap("OnTabCurrentQuest");
        game.Tap("CurrentList/Item 0:Press");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_EVENT_QUEST && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        SceneAreaEventViewModel screen = (SceneAreaEventViewModel)game.CurrentScreen;
        Assert.Equal("5", screen.CurSelectArea.Id);
        Assert.True(screen.IsShowStage);
        Back();
    }

    // Ticket quests: with no quest ticket the battle menu's ticket button shows the game's message and nothing is spent; a
    // ticket (51) received in the present box opens the ticket list with its area (master area 8), whose stage goes through
    // the helper, the team check and the use-ticket confirm into the battle, which spends the ticket.
    [Fact]
    public void TicketStageSpendsItsTicket()
    {
        // The ticket button is open once the player's ticket-quest guide (push mission 65) is done: a server record of the
        // user's missions, taken by the game's server data sync.
        string me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id;
        game.Server.State.AddServerRecord(me, "UserMission", "65", "{\"id\":\"65\",\"status_type\":\"DONE\",\"is_actived\":true}");
        GachaTests.Sync(game);
        Assert.Equal(MissionStatusTypeEnum.DONE, SF.Get<MissionService>().GetUserMission("65").StatusType);
        CRUD<AppData.UserQuestTicket> tickets = CRUDFactory.GetCRUDByModel<AppData.UserQuestTicket>();
        foreach (AppData.UserQuestTicket held in tickets.GetListAll()) { held.Quantity = 0; tickets.Update(held); }
        long diamonds = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Diamond;
        game.Tap("OnClickEnterBattle");
        game.RunUntilIdle();
        game.Tap("EnterBattleControl:OnSingleClick", "false");
        game.Tap("EnterBattleControl:OnTicketClick");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogMessageViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        Assert.Equal(GameDefine.BLOCK_NOT_ENOUGH_TICKET, ((DialogMessageViewModel)game.TopDialog).Title);
        game.Tap("OnClickOK");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        Assert.Equal(diamonds, CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Diamond);
        Back();

        // The present: a UserGift server record, taken by the server data sync and received in the present box.
        gacha.ReceiveGift("\"present_type\":\"TICKET\",\"quest_ticket_obj\":{\"object_id\":\"51\",\"num\":1}");
        Assert.Equal(1, tickets.FindById("51").Quantity);
        Back();

        OpenQuests(game, "OnTicketClick", ContextEnum.SCENE_TICKET_NEW);
        if (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); Assert.True(game.RunUntil(g => g.TopDialog == null, 600)); }
        SceneTicketNewViewModel screen = (SceneTicketNewViewModel)game.CurrentScreen;
        int cave = screen.CurrentQuests.ToList().FindIndex(q => q.UserArea.Id == "8");
        game.Tap("OnThisAreaClick", "@CurrentQuests[" + cave + "].UserArea");
        game.RunUntilIdle();
        SetStamina(10);
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_HELPER_SELECTION && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        game.Tap("OnHelperItemClick", "@HelperListControl[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_SELECT_TEAM && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        game.Tap("OnConfirmSelectTeam");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogUseTicketConfirmViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        game.Tap("OnYesBtnClick");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 6000));
        Assert.Equal("8", ((BattleViewModel)game.CurrentScreen).userStage.StageId);
        Assert.True(game.RunUntil(g => tickets.FindById("51").Quantity == 0, 3000));
        Assert.Equal(diamonds, CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Diamond);
        LeaveBattle();
    }

    // Co-op quests: multi, everyone, event quests; the co-op area's stage opens the host's team check, whose confirm opens the
    // room: it is made on the room socket with this player as its master. Alone the host cannot start; with a second player
    // it can; leaving closes it.
    [Fact]
    public void CoopRoomIsMadeOnTheSocket()
    {
        game.Tap("OnClickEnterBattle");
        game.RunUntilIdle();
        game.Tap("EnterBattleControl:OnMultiClick");
        game.Tap("EnterBattleControl:OnMultiTypeClick", "1");
        game.Tap("EnterBattleControl:OnEventClick");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MULTI_EVENT && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        if (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); Assert.True(game.RunUntil(g => g.TopDialog == null, 600)); }
        int coop = ((SceneAreaEventViewModel)game.CurrentScreen).CurrentQuests.ToList().FindIndex(q => q.UserArea.Id == "6");
        game.Tap("OnThisAreaClick", "@CurrentQuests[" + coop + "].UserArea");
        game.RunUntilIdle();
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        game.Tap("OnConfirmSelectTeam");
        string me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id;
        GameServer.State st = game.Server.State;
        System.Func<bool> hosting = () => { lock (st.SyncRoot) return st.PvpRooms.Values.Any(r => r.MasterId == me && r.Members.Count == 1); };
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ROOM && hosting(), 3000));
        game.RunUntilIdle();
        game.Tap("OnStartClick");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_ROOM, game.CurrentScreenEnum);

        // Bob, a second player, joins by the room's id on his own socket, as his client does (JOIN_ROOM with his two
        // monsters): the room shows both and the host may start. The host leaving closes the room for Bob.
        string roomId; lock (st.SyncRoot) roomId = st.PvpRooms.Values.Single(r => r.MasterId == me).Id;
        using System.Net.WebSockets.ClientWebSocket bob = new System.Net.WebSockets.ClientWebSocket();
        bob.ConnectAsync(new System.Uri(game.Server.Url.Replace("http://", "ws://").TrimEnd('/') + "/ws/protobuf/connect?token=bobtoken&user_name=Bob"), default).Wait();
        BattleProto.PlayerData team = new BattleProto.PlayerData { ListUserMonster = new System.Collections.Generic.List<BattleProto.UserMonster>() };
        foreach (string id in new[] { "bob-61", "bob-62" }) team.ListUserMonster.Add(new BattleProto.UserMonster { Id = id, MonsterId = "61", Level = 1, Hp = 500, Atk = 80, Def = 40, Speed = 50 });
        byte[] join = Gameprotobuf.JoinRoomMsg.SerializeToBytes(new Gameprotobuf.JoinRoomMsg { RoomId = roomId, Passcode = "", CustomData = BattleProto.PlayerData.SerializeToBytes(team) });
        byte[] package = Gameprotobuf.MessagePackage.SerializeToBytes(new Gameprotobuf.MessagePackage { Type = Gameprotobuf.MessagePackage.MessageCode.JOIN_ROOM, Msg = join });
        bob.SendAsync(new System.ArraySegment<byte>(package), System.Net.WebSockets.WebSocketMessageType.Binary, true, default).Wait();
        SceneRoomViewModel room = (SceneRoomViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => room.IsCanStart, 3000));
        Assert.Equal(new[] { CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Nickname, "Bob" }, MultiManager._Instance.RoomMembers.OrderBy(p => p.Slot).Select(p => p.Name));
        game.Tap("OnLeaveClick");
        Assert.True(game.RunUntil(g => !hosting() && g.CurrentScreenEnum == ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST, 3000));
        lock (st.SyncRoot) Assert.False(st.PvpRooms.ContainsKey(roomId));
        game.RunUntilIdle();
        for (int i = 0; i < 3; i++) { game.Tap("TopHeader:BackClick"); game.RunUntilIdle(); } // team check, open area, co-op event list
        Back();
    }

    // Quest tickets are spent from the history rows that expire soonest, in turn: 3 spent from rows of 2 (expiring today)
    // and 5 (tomorrow) empty the first and take 1 from the second, and no row goes below zero.
    [Fact]
    public void TicketSpendEmptiesTheEarliestRowsInTurn()
    {
        CRUD<AppData.UserQuestTicket> tickets = CRUDFactory.GetCRUDByModel<AppData.UserQuestTicket>();
        CRUD<AppData.UserTicketHistory> history = CRUDFactory.GetCRUDByModel<AppData.UserTicketHistory>();
        AppData.UserQuestTicket held = tickets.FindById("51") ?? new AppData.UserQuestTicket { Id = "51" };
        int before = held.Quantity;
        int today = (int)(TimeHelper.CurrentTimeStamp() / TimeHelper.MILISECOND_IN_DAY);
        AppData.UserTicketHistory first = new AppData.UserTicketHistory { TicketId = "51", Quantity = 2, DecreaseQuantity = 2, ReceiveDate = today, ExpireDate = today };
        AppData.UserTicketHistory second = new AppData.UserTicketHistory { TicketId = "51", Quantity = 5, DecreaseQuantity = 5, ReceiveDate = today, ExpireDate = today + 1 };
        held.Quantity = before + 7;
        tickets.Update(held);
        history.Insert(first);
        history.Insert(second);
        try
        {
            Assert.Equal(BusinessResult.SUCCESS, SF.Get<TicketService>().InsertTicket("51", -3).result);
            Assert.Equal(before + 4, tickets.FindById("51").Quantity);
            Assert.Equal((0, 4), (history.FindById(first.Id).DecreaseQuantity, history.FindById(second.Id).DecreaseQuantity));
        }
        finally
        {
            history.Delete(first.Id);
            history.Delete(second.Id);
            held = tickets.FindById("51");
            held.Quantity = before;
            tickets.Update(held);
        }
    }

    // The battle's events: a parameterless listener hears an event sent with a payload, and the listener after it too.
    [Fact]
    public void ParameterlessListenerHearsAnEventWithAPayload()
    {
        EventNotifier<QuestTests> events = new EventNotifier<QuestTests>();
        int heard = 0;
        string got = null;
        events.Listen("X", () => heard++);
        events.Listen<string>("X", s => got = s);
        Assert.True(events.Notify("X", "a"));
        Assert.Equal((1, "a"), (heard, got));
    }

    // CommonService's float range stays within its bounds.
    [Fact]
    public void FloatRangeStaysWithinItsBounds()
    {
        for (int i = 0; i < 20; i++) Assert.InRange(CommonService.RandomRangeFloat(0f, 0.5f, 424242), 0f, 0.5f);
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

    // Stage 1-1 won again with AUTO (Tutorial.AutoBattle, its battle menu opened and closed first): the win tip, then the
    // reward screen gives the stage's exp and gold, clears the stage, and its taps lead back to My Page.
    [Fact]
    public void WonStageGivesItsRewards()
    {
        AppData.UserInfo before = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        int exp = before.Exp, rank = before.Rank; long gold = before.Gold;
        OpenQuests(game, "OnNormalClick", ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);
        game.Tap("AreaList/000000[0]:OnClickArea");
        game.RunUntilIdle();
        SetStamina(10);
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_HELPER_SELECTION && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        BattleViewModel battle = HelperTeamBattle();
        Assert.True(battle.userFriend.FriendMonster.Level > 0);
        game.Tap("ClickBack"); // the battle's menu stops the battle's time; closed by its button, the battle goes on
        Assert.True(game.RunUntil(g => g.TopDialog is DialogMenuBattleViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        game.Tap("OnCloseDialog");
        Tutorial.AutoBattle(game);
        Assert.True(battle.IsEndAnim);
        Assert.True(game.RunUntil(g => g.TopDialog is DialogTipsBattleViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 3000)); // 1-1 cleared before (the first guide): the win tip
        game.Tap("OnTapScreen");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_QUEST_REWARD && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 6000));
        game.RunUntilIdle();
        AppData.UserInfo after = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne();
        Assert.True((after.Rank > rank || after.Exp > exp) && after.Gold > gold, (rank, exp, gold) + " -> " + (after.Rank, after.Exp, after.Gold));
        Assert.Equal(QuestStatusTypeEnum.COMPLETED, SF.Get<StageService>().FindById("1", true).StatusType);
        Assert.Equal(QuestStatusTypeEnum.COMPLETED, SF.Get<AreaService>().GetUserArea(SF.Get<StageService>().FindById("1", true).AreaId).StatusType); // its area's only stage
        Tutorial.QuestReward(game); // its monster panel's taps lead on to the good job
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_GOOD_JOB_SINGLE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        // For a player registered with 3.2.0 the campaign gachas open after a training arena win (GachaCampaignService):
        // one is counted here as the training result counts it, and taken back at the end.
        var achievement = SF.Get<AchievementService>().FindOne();
        achievement.TrainingArenaTotalWin++;
        game.Tap("OnFinishQuest"); // the game's own way back, which clears the battle's objects
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));

        // The first stage cleared opens the gacha footer, and My Page offers the 5-day campaign gacha (master row 1311)
        // on its first day: shown, it is bought only through billing (unpaid: the game's message), then closed.
        Assert.True(game.RunUntil(g => g.TopDialog is DialogCG5DayConfirmShowViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        game.Tap("OnClickYes");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogCampaignGacha5DayMonsterViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        long diamonds = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Diamond;
        int requests = IAPBinding.PurchaseRequests.Count;
        game.Tap("OnClickBuy");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogMessageViewModel m && m.Title == GameDefine.BUY_DIAMOND_CANCELED_TITLE, 600));
        Assert.Equal("campaign1311", IAPBinding.PurchaseRequests.Skip(requests).Single());
        game.Tap("OnClickOK");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogCampaignGacha5DayMonsterViewModel, 600));
        game.Tap("OnClickCancel");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogConfirmCampaignGacha5DayViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        game.Tap("OnClickYes");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        Assert.Equal(diamonds, CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Diamond);
        achievement.TrainingArenaTotalWin--;
        Back();
    }

    // Event stage 7's giants beat the team: the continue dialog. Continuing spends the game's price in diamonds (the login
    // bonus present's, received as its button does) and the battle goes on; the battle menu's give-up leads back.
    [Fact]
    public void LostBattleContinuesForDiamonds()
    {
        GiftboxService box = SF.Get<GiftboxService>();
        box.SendGift("900102", SourceTypeEnum.LOGIN_BONUS);
        box.ReceiveGift(box.GetListGift().First(g => g.Diamond > 0).Id);
        long diamonds = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Diamond;
        Assert.True(diamonds >= Battle.BattleConstant.DIAMOND_CONTINUE);
        OpenQuests(game, "OnEventClick", ContextEnum.SCENE_EVENT_QUEST);
        if (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); Assert.True(game.RunUntil(g => g.TopDialog == null, 600)); }
        int giants = ((SceneAreaEventViewModel)game.CurrentScreen).CurrentQuests.ToList().FindIndex(q => q.UserArea.Id == "7");
        game.Tap("OnThisAreaClick", "@CurrentQuests[" + giants + "].UserArea");
        game.RunUntilIdle();
        SetStamina(10);
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_HELPER_SELECTION && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        if (game.TopDialog is DialogTutorialAViewModel) { game.Tap("OnOKClick"); Assert.True(game.RunUntil(g => g.TopDialog == null, 600)); }
        HelperTeamBattle();
        LoseUntilContinueOffered();
        game.Tap("OnContinueClick");
        Assert.Equal(diamonds - Battle.BattleConstant.DIAMOND_CONTINUE, CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Diamond);
        Assert.True(game.RunUntil(g => Ref.Battle().model.curTurn.info.type == Battle.TurnEnum.Skill && g.TopDialog == null, 1200));

        game.Tap("ClickBack"); // the battle menu's give-up
        Assert.True(game.RunUntil(g => g.TopDialog is DialogMenuBattleViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        game.RunUntilIdle();
        game.Tap("OnGiveUp");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogTipsBattleViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        game.Tap("OnTapScreen"); // the battle's own way back (LoserWay)
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
        Back();
    }

    // The player's stops (the roulette's stop button) until the continue dialog shows.
    void LoseUntilContinueOffered()
    {
        for (int i = 0; i < 30 && !(game.TopDialog is DialogContinueBattleViewModel); i++)
        {
            game.RunFrames(300);
            TryTap("PlayerRoulette(Clone)/btnStopHandler:OnPointerDown", (object)null);
            TryTap("PlayerRoulette(Clone)/btnStopHandler:OnPointerUp", (object)null);
        }
        Assert.True(game.RunUntil(g => g.TopDialog is DialogContinueBattleViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
        game.RunUntilIdle();
    }

    void TryTap(string path, params object[] args) { try { game.Tap(path, args); } catch (System.Exception) { } }

    // A room whose filters the team does not meet (a room with no attribute filter matches no team) still shows its
    // host's message, greyed, and its blink and difficulty flags.
    [Fact]
    public void RoomOutsideTheTeamShowsItsMessage()
    {
        BattleProto.PlayerData host = new BattleProto.PlayerData { ListUserMonster = new System.Collections.Generic.List<BattleProto.UserMonster>() };
        host.ListUserMonster.Add(new BattleProto.UserMonster { Id = "bob-61", MonsterId = "61", Level = 1, Hp = 500, Atk = 80, Def = 40, Speed = 50 });
        Gameprotobuf.ShownRoom shown = new Gameprotobuf.ShownRoom { RoomId = "r-9", RoomName = "Bob", StageId = "1", CustomData = BattleProto.PlayerData.SerializeToBytes(host), Message = "Hi all" };
        MultiData.RoomInfo room = new MultiData.RoomInfo(shown, false, SF.Get<TeamService>().GetCurrentTeam());
        Assert.True(room.RequireCondition);
        Assert.True(room.ShowMessage);
        Assert.Equal("<#B2B2B2FF>Hi all", room.ShortMessage);
        Assert.True(room.IsShowBlinkObject);
    }

    // A ticket's event areas (the test's own master rows, ticket 51): 9501 waits for area 9599, so the ticket's screen
    // lists only 9502. With 9599 cleared while 9502's banner is open, closing the banner keeps 9502's entry running.
    [Fact]
    public void TicketEventListKeepsItsEntriesAfterTheBanner()
    {
        var areas = CRUDFactory.GetCRUDByModel<AppData.MasterArea>();
        CRUD<AppData.UserArea> userAreas = CRUDFactory.GetCRUDByModel<AppData.UserArea>();
        string[] rows =
        {
            "{\"id\":\"9599\",\"title\":\"Gate\",\"area_type\":\"NORMAL\",\"attribute_type\":\"FIRE\",\"is_single\":true,\"priority\":0,\"monster_list\":[],\"date_list\":[],\"area_condition_list\":[],\"stage_list\":[],\"monster_recommend_list\":[]}",
            "{\"id\":\"9501\",\"title\":\"Gated Fair\",\"area_type\":\"EVENT\",\"attribute_type\":\"FIRE\",\"is_single\":true,\"priority\":0,\"ticket_id\":\"51\",\"drop_monster_id\":\"1006\",\"start_date\":1796000000000,\"end_date\":1893456000000,\"monster_list\":[],\"date_list\":[],\"area_condition_list\":[{\"id\":\"9599\"}],\"stage_list\":[],\"monster_recommend_list\":[]}",
            "{\"id\":\"9502\",\"title\":\"Open Fair\",\"area_type\":\"EVENT\",\"attribute_type\":\"FIRE\",\"is_single\":true,\"priority\":0,\"ticket_id\":\"51\",\"drop_monster_id\":\"1006\",\"start_date\":1796000000000,\"end_date\":1893456000000,\"monster_list\":[],\"date_list\":[],\"area_condition_list\":[],\"stage_list\":[],\"monster_recommend_list\":[]}",
        };
        foreach (string row in rows)
        {
            AppData.MasterArea area = new AppData.MasterArea();
            area.Deserialize(row);
            areas.Insert(area);
            SF.Get<AreaService>().ActiveArea(area.Id, false);
        }
        try
        {
            AppData.UserQuestTicket ticket = CRUDFactory.GetCRUDByModel<AppData.UserQuestTicket>().FindById("51") ?? new AppData.UserQuestTicket { Id = "51" };
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_EVENT_TICKET, ticket, true);
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_SELECT_EVENT_TICKET && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
            game.RunUntilIdle();
            SceneSelectEventTicketViewModel screen = (SceneSelectEventTicketViewModel)game.CurrentScreen;
            Assert.Equal(new[] { "9502" }, screen.MonsterDropsList.Select(d => d.AreaId));
            game.Tap("MonsterList/Item 0:Press");
            Assert.True(game.RunUntil(g => g.TopDialog is DialogEventBannerViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600));
            AppData.UserArea gate = userAreas.FindById("9599");
            typeof(AppData.UserArea).GetProperty("StatusType").SetValue(gate, QuestStatusTypeEnum.COMPLETED); // as clearing its stages does
            userAreas.Update(gate);
            game.Tap("OnCancelClick");
            Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
            Assert.Equal(new[] { ("9502", true) }, screen.MonsterDropsList.Select(d => (d.AreaId, d.IsEventRunning)));
        }
        finally
        {
            foreach (string id in new[] { "9599", "9501", "9502" }) { areas.Delete(id); userAreas.Delete(id); }
        }
        Back();
    }

    // Back from the team check of a retry, the helper selection gets the killer monster (one with master data).
    [Fact]
    public void RetryBackToHelpersKeepsTheKillerMonster()
    {
        AppData.UserStage stage = SF.Get<StageService>().FindById("1", true);
        AppData.UserMonster killer = new AppData.UserMonster { MonsterId = "1001" };
        Assert.NotNull(killer.MasterMonster);
        object[] args = new PassParamsSingleRetry(null, SF.Get<AreaService>().GetUserArea(stage.AreaId), stage, false, killer, ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW).CovertToPassParamsHelper();
        Assert.Same(killer, args[3]);
    }

    // A single battle started with no team list fights with the current team, then the helper's monster.
    [Fact]
    public void SingleBattleWithoutATeamListTakesTheCurrentTeam()
    {
        OpenQuests(game, "OnNormalClick", ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);
        game.Tap("AreaList/000000[0]:OnClickArea");
        game.RunUntilIdle();
        SetStamina(10);
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_HELPER_SELECTION && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        AppData.UserInfoCommon helper = ((SceneHelperSelectionViewModel)game.CurrentScreen).HelperList[0];
        AppData.UserStage stage = SF.Get<StageService>().FindById("1", true);
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, Battle.BattleType.SINGLE, SF.Get<AreaService>().GetUserArea(stage.AreaId), stage, helper, false, new System.Collections.Generic.List<AppData.UserMonster>());
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 6000));
        Assert.Equal(SF.Get<TeamService>().GetCurrentTeam().UserMonsterList.Select(m => m.Id).Append(helper.FriendMonster.Id), ((BattleViewModel)game.CurrentScreen).ListMonster.Select(m => m.Id));
        Assert.True(game.RunUntil(g => UnityEngine.Object.FindObjectsOfType<ImproveTipBattleViewModel>().Length == 0, 600));
        LeaveBattle();
    }
}
