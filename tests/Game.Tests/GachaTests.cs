using System;
using System.Linq;
using AppData;
using Host;
using UnityEngine;
using Xunit;

// Draw from the gacha: from My Page's footer to the gacha screen, the rare gacha (master row 1301) drawn once
// with diamonds - the price spent and the new monster in the box, drawn from the gacha's box - and once without
// enough diamonds (the game's message, nothing changes), then back to My Page; the free gacha (1303) once a slot with
// no diamonds; the skill, multi-skill, discount, friend-point, step-up and ticket gachas with presents the server made
// (diamonds, friend points, a ticket). The first-run tutorial before the fixture's My Page ran in order and marked itself finished.
[Collection("Game")]
public class GachaTests
{
    readonly GameHost game;

    public GachaTests(GameFixture fixture) { game = fixture.Game; }

    [Fact]
    public void RareGachaSpendsDiamondsAndBoxesTheMonster()
    {
        UserInfoService users = SF.Get<UserInfoService>();
        CRUD<UserMonster> box = CRUDFactory.GetCRUDByModel<UserMonster>();
        SetDiamonds(users, 4);
        int monsters = box.Count();
        Choose("1301");

        // Not enough diamonds (price 5): the game's message; nothing spent, nothing drawn.
        game.Tap("OnClickOneGacha");
        Assert.IsType<DialogGachaRareNotEnoughDiamondViewModel>(Dialog());
        game.Tap("OnClickCancel");
        game.RunUntilIdle();
        Assert.Equal(4L, users.FindOne().Diamond);
        Assert.Equal(monsters, box.Count());

        // Enough: the confirm dialog, the lever, the new monster, its detail.
        SetDiamonds(users, 9);
        game.Tap("OnClickOneGacha");
        Assert.IsType<DialogGachaRareViewModel>(Dialog());
        game.Tap("OnClickYes");
        UserMonster drawn = DrawnThroughTheLever();

        Assert.Equal(4L, users.FindOne().Diamond);
        Assert.Equal(monsters + 1, box.Count());
        Assert.NotNull(box.FindByIdFromDB(drawn.Id));
        Assert.Contains(drawn.MasterMonster.Id, new[] { "101", "102", "103" });

        Footer(1, ContextEnum.SCENE_MYPAGE);
        Assert.Null(game.TopDialog);
    }

    // The free gacha (master row 1303, FREE_GACHA, one draw in each open time slot a day): chosen by its banner row's
    // button, drawn with no diamonds spent; in the same slot its draw button is then off and a tap on it draws nothing.
    [Fact]
    public void FreeGachaDrawsOncePerSlotWithoutDiamonds()
    {
        UserInfoService users = SF.Get<UserInfoService>();
        CRUD<UserMonster> box = CRUDFactory.GetCRUDByModel<UserMonster>();
        SetDiamonds(users, 3);
        int monsters = box.Count();
        Choose("1303");
        game.Tap("OnClickOneGacha");
        UserMonster drawn = DrawnThroughTheLever();
        Assert.Equal(3L, users.FindOne().Diamond);
        Assert.Equal(monsters + 1, box.Count());
        Assert.Contains(drawn.MasterMonster.Id, new[] { "101", "102", "103" });

        Choose("1303");
        Assert.True(((SceneGachaViewModel)game.CurrentScreen).gachaInfoViewModel.IsDeActiveButtonBuy1);
        game.Tap("OnClickOneGacha");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_GACHA, game.CurrentScreenEnum);
        Assert.Equal(monsters + 1, box.Count());
        Footer(1, ContextEnum.SCENE_MYPAGE);
        Assert.Null(game.TopDialog);
    }

    // The animation's lever pulled as a finger would, then the new monster and its detail.
    UserMonster DrawnThroughTheLever()
    {
        Shown(ContextEnum.SCENE_ANIMATION_GACHA);
        GachaAniViewModel ani = (GachaAniViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => ani.arrowGo.activeSelf, 3000));
        Vector3 p = ani.uiCamera.WorldToScreenPoint(ani.triggerRoot.position);
        Vector2 center = new Vector2(p.x, p.y);
        ani.UpdateDrag(center + new Vector2(0, 100), center + new Vector2(100, 0));
        ani.EndDrag();
        Shown(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, 6000);
        for (int i = 0; i < 20 && game.CurrentScreenEnum == ContextEnum.SCENE_ANIMATION_NEW_MONSTER; i++)
        {
            game.Tap("OnClickMonster");
            game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_DETAIL, 60);
        }
        Shown(ContextEnum.SCENE_MONSTER_DETAIL);
        return ((MonsterDetailView)game.CurrentScreen).UserMonster;
    }

    [Fact]
    public void FriendGachaWithoutPointsOrRoomShowsTheGamesMessage()
    {
        UserInfoService users = SF.Get<UserInfoService>();
        CRUD<UserMonster> box = CRUDFactory.GetCRUDByModel<UserMonster>();
        int monsters = box.Count();
        long points = users.FindOne().FriendPoint;
        Assert.True(points < 200);
        bool full = users.isMonsterBoxFull(0), skillsFull = users.isSkillBoxFull(0);
        Footer(3, ContextEnum.SCENE_GACHA);
        SceneGachaViewModel gacha = (SceneGachaViewModel)game.CurrentScreen;
        ChoiceGachaModel friend = gacha.scrollViewGacha.listChoiceGacha.First(c => c.MasterGacha.Id == "1302");
        gacha.OnClickChoiceGacha(friend.GetComponent<Foundation.Databinding.View.BindingContext>());
        Assert.True(game.RunUntil(g => gacha.gachaInfoViewModel.MasterGacha.Id == "1302", 600));
        game.RunUntilIdle();

        // A full monster or skill box is checked first, then the friend points (price 200): the game's message, nothing drawn.
        game.Tap("OnClickOneGacha");
        if (full || skillsFull)
        {
            Assert.IsType(full ? typeof(DialogFullMonsterBoxViewModel) : typeof(DialogFullSkillBoxViewModel), Dialog());
            game.Tap("OnCloseDialog");
        }
        else
        {
            Assert.IsType<DialogGachaFriendNotEnoughFriendPointViewModel>(Dialog());
            game.Tap("OnClickOK");
        }
        game.RunUntilIdle();
        Assert.Equal(points, users.FindOne().FriendPoint);
        Assert.Equal(monsters, box.Count());

        Footer(1, ContextEnum.SCENE_MYPAGE);
        Assert.Null(game.TopDialog);
    }

    // The skill gacha (1304, RARE_SKILL_GACHA, 3 diamonds; box 1304 holds jewel 8001): the jewel enters the skill box.
    [Fact]
    public void SkillGachaSpendsDiamondsAndBoxesTheJewel()
    {
        ReceiveGift("\"present_type\":\"DIAMOND\",\"diamond\":3");
        long diamonds = Users.FindOne().Diamond;
        int jewels = Jewels.Count();
        Choose("1304");
        game.Tap("OnClickOneGacha");
        Assert.IsType<DialogGachaRareViewModel>(Dialog());
        game.Tap("OnClickYes");
        Assert.Equal("8001", Result().listSkillJewel.Single().userSkillJewel.SkillJewelId);
        Assert.Equal(diamonds - 3, Users.FindOne().Diamond);
        Assert.Equal(jewels + 1, Jewels.Count());

        // OK on the result: back on the gacha screen, the draw-again offer and the banner are the skill gacha's.
        game.Tap("OnClickOKGachaResult");
        Assert.Equal("1304", Assert.IsType<DialogGachaRareViewModel>(Dialog()).MasterGacha.Id);
        game.Tap("OnClickCancel");
        game.RunUntilIdle();
        Assert.Equal("1304", ((SceneGachaViewModel)game.CurrentScreen).gachaInfoViewModel.MasterGacha.Id);
        BackToMyPage();
    }

    // The multi-skill gacha: its banner (MULTI_SKILL_CONFIG) opens the list of MULTI_SKILL_GACHA rows; a row (1306, 2
    // diamonds) draws from its skill box.
    [Fact]
    public void MultiSkillGachaRowDrawsAJewel()
    {
        ReceiveGift("\"present_type\":\"DIAMOND\",\"diamond\":2");
        long diamonds = Users.FindOne().Diamond;
        int jewels = Jewels.Count();
        Choose("0");
        Assert.True(((SceneGachaViewModel)game.CurrentScreen).IsShowMultiSkillGacha);
        game.Tap("MultiGachaSkillViewModel/list/Item 0/btnOne:Press");
        Assert.Equal("1306", Assert.IsType<DialogGachaRareViewModel>(Dialog()).MasterGacha.Id);
        game.Tap("OnClickYes");
        Assert.Single(Result().listSkillJewel);
        Assert.Equal(diamonds - 2, Users.FindOne().Diamond);
        Assert.Equal(jewels + 1, Jewels.Count());
        BackToMyPage();
    }

    // The discount gacha (1305, price 5, FIRST_TIME_ONLY discount 1): the first single draw costs 1, then the full price.
    [Fact]
    public void DiscountGachaChargesTheDiscountOnceThenTheFullPrice()
    {
        ReceiveGift("\"present_type\":\"DIAMOND\",\"diamond\":6");
        long diamonds = Users.FindOne().Diamond;
        int monsters = Box.Count();
        Choose("1305");
        game.Tap("OnClickOneGacha");
        Assert.Equal(1, Assert.IsType<DialogGachaRareViewModel>(Dialog()).Price);
        game.Tap("OnClickYes");
        DrawnThroughTheLever();
        Assert.Equal(diamonds - 1, Users.FindOne().Diamond);
        Assert.Equal(monsters + 1, Box.Count());

        Choose("1305");
        game.Tap("OnClickOneGacha");
        Assert.Equal(5, ((DialogGachaRareViewModel)Dialog()).Price);
        game.Tap("OnClickCancel");
        BackToMyPage();
    }

    // The friend gacha drawn with friend points received as a present (200 a draw, TurnFriendGacha).
    [Fact]
    public void FriendGachaSpendsFriendPoints()
    {
        bool full = Users.isSkillBoxFull(0);
        if (!full) ReceiveGift("\"present_type\":\"FRIEND_POINT\",\"friend_point\":200");
        long points = Users.FindOne().FriendPoint;
        int monsters = Box.Count();
        Choose("1302");
        game.Tap("OnClickOneGacha");
        if (full)
        {
            // The friend gacha can draw jewels too: a full skill box (after the skill draws) shows the game's message.
            Assert.IsType<DialogFullSkillBoxViewModel>(Dialog());
            game.Tap("OnCloseDialog");
            game.RunUntilIdle();
            Assert.Equal(monsters, Box.Count());
            BackToMyPage();
            return;
        }
        Assert.IsType<DialogGachaFriendViewModel>(Dialog());
        game.Tap("OnClickYes");
        Assert.Contains(Result().listMonster.Single().userMonster.MasterMonster.Id, new[] { "61", "65", "69" });
        Assert.Equal(points - 200, (long)Users.FindOne().FriendPoint);
        Assert.Equal(monsters + 1, Box.Count());
        BackToMyPage();
    }

    // The step-up gacha (1307): step 1 (gacha 1308, 2 diamonds, one draw) is drawn and the user's step moves to 2.
    [Fact]
    public void StepUpGachaDrawsTheStepAndMovesOn()
    {
        UserGachaStepUp step = CRUDFactory.GetCRUDByModel<UserGachaStepUp>().FindById("1307");
        Assert.Equal(1, step.CurrentStep);
        ReceiveGift("\"present_type\":\"DIAMOND\",\"diamond\":2");
        long diamonds = Users.FindOne().Diamond;
        int monsters = Box.Count();
        Choose("1307");
        game.Tap("gachaStepUpInfoGO:OnClickPlayGachaStepUp");
        Assert.Equal("1308", Assert.IsType<DialogConfirmGachaStepUpViewModel>(Dialog()).MasterGachaStep.Id);
        game.Tap("OnClickOK");
        DrawnThroughTheLever();
        Assert.Equal(diamonds - 2, Users.FindOne().Diamond);
        Assert.Equal(monsters + 1, Box.Count());
        Assert.Equal(2, CRUDFactory.GetCRUDByModel<UserGachaStepUp>().FindById("1307").CurrentStep);
        BackToMyPage();
    }

    // The ticket gacha: a gacha ticket (1310) received from the present box draws its gacha's batch (2) for free.
    [Fact]
    public void GachaTicketFromThePresentBoxDrawsItsGacha()
    {
        long diamonds = Users.FindOne().Diamond;
        int monsters = Box.Count();
        ReceiveGift("\"present_type\":\"GACHA_TICKET\",\"gacha_ticket_id\":\"1310\"", false);
        Assert.Equal(2, Result().listMonster.Count);
        Assert.Equal(monsters + 2, Box.Count());
        Assert.Equal(diamonds, Users.FindOne().Diamond);
        BackToMyPage();
    }

    // A gacha ticket present whose ticket gacha is not in the master (and has no game reward image) shows no image in
    // the present box; its row is built as the present screen builds it.
    [Fact]
    public void GachaTicketPresentWithoutItsTicketRecordHasNoImage()
    {
        var gift = new UserGift();
        gift.Deserialize("{\"id\":\"" + Guid.NewGuid() + "\",\"present_type\":\"GACHA_TICKET\",\"gacha_ticket_id\":\"1399\",\"trace_info\":{}}");
        Assert.Null(gift.MasterTicketGacha);
        Assert.Equal(string.Empty, new GiftItemModel(gift).ImageId);
    }

    // The weighted pick the tutorial gacha draws its box and monster with (RandomService.ProcessRandom, the rates'
    // sum as the total): the last element is drawn at its rate too - of two monsters of rate 1, both come in 200 draws.
    [Fact]
    public void WeightedPickDrawsTheLastElementToo()
    {
        var rates = new System.Collections.Generic.Dictionary<string, int> { { "101", 1 }, { "102", 1 } };
        var drawn = Enumerable.Range(0, 200).Select(_ => RandomService.ProcessRandom<string>(rates, rates.Values.Sum())).ToList();
        Assert.Contains("101", drawn);
        Assert.Contains("102", drawn);
    }

    static UserInfoService Users { get { return SF.Get<UserInfoService>(); } }
    static CRUD<UserMonster> Box { get { return CRUDFactory.GetCRUDByModel<UserMonster>(); } }
    static CRUD<UserSkillJewel> Jewels { get { return CRUDFactory.GetCRUDByModel<UserSkillJewel>(); } }

    // A present the server made for the user (a UserGift server record), taken by the game's server data sync (what
    // its 15-second SyncDataInterval runs) and received in the present box from My Page.
    internal void ReceiveGift(string fields, bool message = true)
    {
        string id = Guid.NewGuid().ToString();
        long now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        game.Server.State.AddServerRecord(Users.FindOne().Id, "UserGift", id, "{\"id\":\"" + id + "\",\"version\":0,\"last_update\":" + now
            + ",\"source_type\":\"ADMIN_SEND_GIFT\",\"receive_date\":" + now + ",\"title\":\"From the staff\",\"trace_info\":{}," + fields + "}");
        Sync(game);
        Assert.NotNull(CRUDFactory.GetCRUDByModel<UserGift>().FindById(id));
        game.Tap("ButtonGiftBox:SwitchNow");
        Shown(ContextEnum.SCENE_PRESENT);
        int at = ((PresentViewModel)game.CurrentScreen).giftList.ToList().FindIndex(g => g.UserGift.Id == id);
        game.Tap("giftList/GiftItem " + at + "/btnReceive:Call");
        if (message)
        {
            Dialog();
            game.Tap("OnClickOK");
            game.RunUntilIdle();
        }
        Assert.Null(CRUDFactory.GetCRUDByModel<UserGift>().FindById(id));
    }

    /// <summary>The game's server data sync (what its 15-second SyncDataInterval runs).</summary>
    internal static void Sync(GameHost game)
    {
        bool synced = false;
        SceneManager.Instance.StartCoroutine(ServerDataService.Sync(() => synced = true, (retry, e) => synced = true, (a, b, c, d) => { }));
        Assert.True(game.RunUntil(g => synced, 600));
    }

    void Choose(string gachaId)
    {
        Footer(3, ContextEnum.SCENE_GACHA);
        SceneGachaViewModel gacha = (SceneGachaViewModel)game.CurrentScreen;
        Func<GameHost, bool> chosen = g => !gacha.isClickChangeGacha && (gachaId == "0" ? gacha.IsShowMultiSkillGacha
            : Shows(gacha.gachaInfoViewModel.MasterGacha, gachaId) || Shows(gacha.GachaStepUpInfoViewModel.MasterGacha, gachaId));
        // One tap on the row at the gacha's place chooses it (the first shown needs none).
        if (!chosen(game)) game.Tap("gachaChoiceObject[" + gacha.listMasterGacha.FindIndex(m => m.Id == gachaId) + "]:Press");
        Assert.True(game.RunUntil(chosen, 600));
        game.RunUntilIdle();
        Assert.True(chosen(game));
    }

    static bool Shows(MasterGacha shown, string gachaId) { return shown != null && shown.Id == gachaId; }

    // The animation skipped as the screen's skip button does, then the result list.
    GachaResultViewModel Result()
    {
        Shown(ContextEnum.SCENE_ANIMATION_GACHA);
        game.Tap("SkipAnimationGacha");
        Shown(ContextEnum.SCENE_GACHA_RESULT);
        return (GachaResultViewModel)game.CurrentScreen;
    }

    void BackToMyPage()
    {
        Footer(1, ContextEnum.SCENE_MYPAGE);
        Assert.Null(game.TopDialog);
    }

    internal static void SetDiamonds(UserInfoService users, int diamonds)
    {
        UserInfo info = users.FindOne();
        info.SetDiamondFree(diamonds - (info.Diamond - info.DiamondFree));
        users.UpdateUserInfo(info);
    }

    void Footer(int index, ContextEnum expected)
    {
        UnityEngine.Object.FindObjectsOfType<FooterButton>().First(f => f.IndexButton == index).SwitchScene();
        Shown(expected);
    }

    void Shown(ContextEnum screen, int frames = 3000)
    {
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == screen && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, frames), "not shown: " + screen);
        game.RunUntilIdle();
    }

    DialogContext Dialog()
    {
        Assert.True(game.RunUntil(g => g.TopDialog != null && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600), "no dialog");
        return game.TopDialog;
    }
}
