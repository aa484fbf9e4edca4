/*
 * Drives the game through GameHost taps and waits to check shop flows, then reads the results back
 * from the local user record, the master and user tables, and the server's state. Each step is the
 * same pattern: tap a handler by name, wait until the expected screen or dialog is showing, then
 * let the game run until idle before the next tap. All tests share one game from the "Game"
 * collection fixture, so tests that navigate end at My Page with no dialog open. Tests that insert
 * master rows delete them in finally blocks. The paid-billing switch is also reset in a finally
 * block, so later tests see the unpaid default.
 */
using System.Linq;
using Host;
using Xunit;

// The shop jobs from My Page: the shop hub (restore stamina, extend the boxes with diamonds; too few diamonds shows the
// game's message) and buying diamonds through the billing stand-in (unpaid stops there; paid goes to the server's
// payload and verify); the special shop, growth pack, monthly pass and one-time packs (bought only through billing); the
// exchange shops (medals and gold for items; too few medals shows the game's message).
[Collection("Game")]
public class ShopTests
{
    /// <summary>
    /// The host comes from the collection fixture, so screens, dialogs and stored records left by
    /// one test are what the next test starts from.
    /// </summary>
    readonly GameHost game;

    public ShopTests(GameFixture fixture) { game = fixture.Game; }

    /// <summary>
    /// Shared with other test classes in the assembly. It taps the footer button with the given
    /// index and fails unless the expected screen is showing within the 600 budget. In these tests,
    /// index 0 is the home menu, 1 is My Page, 3 is gacha and 4 is the shop.
    /// </summary>
    internal static void Footer(GameHost game, int index, ContextEnum expected)
    {
        game.Tap("ModuleMainMenu/FooterButton" + index + ":SwitchScene");
        // Requiring SHOW as well as the screen enum means a screen that is still opening does not
        // count as arrived.
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == expected && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        // Running until idle lets pending work triggered by the arrival, such as dialogs opened on
        // entry, settle before the caller looks at TopDialog.
        game.RunUntilIdle();
    }

    /// <summary>
    /// This is the common end of a test: My Page with nothing on top. A test that leaves a dialog
    /// open fails here rather than in the next test.
    /// </summary>
    internal static void Home(GameHost game)
    {
        Footer(game, 1, ContextEnum.SCENE_MYPAGE);
        Assert.Null(game.TopDialog);
    }

    /// <summary>
    /// The method string is a handler name on the current screen. The wait is the same as in
    /// Footer, so a tap that opens a different screen fails the assert.
    /// </summary>
    internal static void Screen(GameHost game, string method, ContextEnum expected)
    {
        game.Tap(method);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == expected && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        game.RunUntilIdle();
    }

    /// <summary>
    /// Waits until the top dialog is of type T and showing. On failure the assert message is the
    /// game's State() text. It returns the dialog so the caller can read its title or content.
    /// </summary>
    internal static T Dialog<T>(GameHost game) where T : DialogContext
    {
        Assert.True(game.RunUntil(g => g.TopDialog is T && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600), game.State());
        return (T)game.TopDialog;
    }

    /// <summary>
    /// Taps OK on whatever is on top and runs until idle. It does not check which dialog was there,
    /// so callers first confirm the dialog through Dialog&lt;T&gt;.
    /// </summary>
    internal static void Ok(GameHost game)
    {
        game.Tap("OnClickOK");
        game.RunUntilIdle();
    }

    /// <summary>
    /// FindOne returns the single stored user record, and it is read fresh on each call so asserts
    /// see values written by the game.
    /// </summary>
    static AppData.UserInfo User() { return CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne(); }

    /// <summary>
    /// Zeroing bought diamonds and setting free diamonds makes the user's Diamond total equal the
    /// given number. After SetUser(10, 1), for example, the test expects Diamond to start from 10.
    /// </summary>
    static void SetUser(int diamonds, int stamina)
    {
        AppData.UserInfo u = User();
        u.SetDiamondBought(0);
        u.SetDiamondFree(diamonds);
        // Stamina is set through reflection, and the value must be cast to ObscuredInt because
        // SetValue rejects a plain int for that property type.
        typeof(AppData.UserInfo).GetProperty("Stamina").SetValue(u, (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)stamina);
        // The stamina update time is stamped with the current time alongside the new stamina
        // value.
        typeof(AppData.UserInfo).GetProperty("StaminaUpdateDate").SetValue(u, TimeHelper.CurrentTimeStamp());
        CRUDFactory.GetCRUDByModel<AppData.UserInfo>().Update(u);
    }

    [Fact]
    public void ShopHubRestoresStaminaAndExtendsBoxesWithDiamonds()
    {
        // Starts from 10 diamonds and 1 stamina, so each cost below can be traced from a known
        // base.
        SetUser(10, 1);
        Footer(game, 4, ContextEnum.SCENE_SHOP);
        game.Tap("OnRestoreStaminaClick");
        // The restore first asks for confirmation. OK on that dialog performs the restore, and a
        // second dialog reports success.
        Dialog<DialogConfirmNewTypeViewModel>(game);
        Ok(game);
        Assert.Equal(GameDefine.STAMINA_RECOVERY_SUCCESS, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        AppData.UserInfo u = User();
        // The restore adds StaminaMax on top of the remaining 1 rather than filling up to
        // StaminaMax. With a StaminaMax of 50, for example, stamina becomes 51.
        Assert.Equal(1 + u.StaminaMax, (int)u.Stamina);
        Assert.Equal(10 - GameDefine.RESTORE_STAMINA_COST, u.Diamond);

        // The box size is recorded before extending, so the assert below checks the increase and
        // not an absolute size.
        int box = u.MonterBox;
        Screen(game, "OnClickExtendBox", ContextEnum.SCENE_EXTEND_BOX);
        Screen(game, "OnExtendMonsterBoxClick", ContextEnum.SCENE_EXTEND_MONSTER_BOX);
        // The screen instance supplies the extend amount, the price and the success title, so the
        // asserts follow the screen's own values rather than constants.
        SceneExtendMonsterBoxViewModel monsterBox = (SceneExtendMonsterBoxViewModel)game.CurrentScreen;
        game.Tap("OnExtendClick");
        Dialog<DialogConfirmNewTypeViewModel>(game);
        Ok(game);
        Assert.Equal(monsterBox.Title, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        u = User();
        Assert.Equal(box + monsterBox.ExtendNum, (int)u.MonterBox);
        // Costs accumulate from the starting 10: the stamina restore cost first, then the box
        // price.
        Assert.Equal(10 - GameDefine.RESTORE_STAMINA_COST - monsterBox.Price, u.Diamond);

        // Too few diamonds for the skill box: the game's message, and nothing changes.
        SetUser(0, u.Stamina);
        // SetUser(0, u.Stamina) keeps the current stamina and only empties diamonds. The skill box
        // size is read after that so it can be compared when the purchase fails.
        int skillBox = User().SkillBox;
        Screen(game, "OnBackClick", ContextEnum.SCENE_EXTEND_BOX);
        Screen(game, "OnExtendSkillBoxClick", ContextEnum.SCENE_EXTEND_SKILL_BOX);
        game.Tap("OnExtendClick");
        Dialog<DialogConfirmNewTypeViewModel>(game);
        Ok(game);
        Assert.Equal(GameDefine.NOT_ENOUGH_DIAMOND_MESSAGE, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        // After the not-enough-diamonds message, the game moves on to the diamond purchase screen.
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BUY_DIAMOND, 600));
        Assert.Equal(skillBox, (int)User().SkillBox);
        Assert.Equal(0, User().Diamond);
        // Home navigates away from the diamond purchase screen the refusal led to.
        Home(game);
    }

    [Fact]
    public void BuyDiamondStopsAtTheUnpaidAnswerAndVerifiesWhenPaid()
    {
        // Zero diamonds makes the final balance equal the package's diamond count exactly.
        SetUser(0, User().Stamina);
        Footer(game, 4, ContextEnum.SCENE_SHOP);
        Screen(game, "OnBuyDiamondClick", ContextEnum.SCENE_BUY_DIAMOND);
        SceneBuyDiamond shop = (SceneBuyDiamond)game.CurrentScreen;
        // The package list fills after the screen shows, so the test waits for at least one entry
        // before picking the first.
        Assert.True(game.RunUntil(g => shop.DiamondPackages.Count > 0, 300));
        AppData.MasterDiamondPackage package = shop.DiamondPackages[0];
        // The server-side user gives access to the purchase payloads the game sends for
        // verification.
        GameServer.User user = game.Server.State.FindUser(User().Id);

        // The package is passed as the handler's argument, as a tapped row would pass it.
        game.Tap("OnDiamonPackageClick", package);
        DialogMessageViewModel refused = Dialog<DialogMessageViewModel>(game);
        Assert.Equal(GameDefine.BUY_DIAMOND_CANCELED_TITLE, refused.Title);
        Assert.EndsWith(IAPBinding.IAPErrorPurchaseRefused, refused.Content);
        Ok(game);
        Assert.Equal(0, User().Diamond);
        // A refused purchase leaves no verified payload on the server.
        Assert.DoesNotContain(user.Payloads, p => p.Verified != 0);

        IAPBinding.PurchaseAcceptedForTests = true;
        try
        {
            game.Tap("OnDiamonPackageClick", package);
            // Crediting happens asynchronously after the server verifies, so the test waits until
            // any diamonds appear.
            Assert.True(game.RunUntil(g => User().Diamond > 0, 600));
            game.RunUntilIdle();
        }
        finally { IAPBinding.PurchaseAcceptedForTests = false; }
        Assert.Equal(package.Diamond, User().Diamond);
        // Exactly one verified payload matches this package's code, so the purchase was verified
        // once and not once per retry.
        Assert.Single(user.Payloads, p => p.Verified != 0 && p.ProductId == package.PackageCode);
        while (game.TopDialog != null) Ok(game);
        Home(game);
    }

    [Fact]
    public void SpecialShopShowsMasterOffersAndBuysOnlyThroughBilling()
    {
        // The monthly pass row is the test's own: on sale, it would open its buy dialog on each arrival at My Page.
        var passes = CRUDFactory.GetCRUDByModel<AppData.MasterPassBonus>();
        AppData.MasterPassBonus pass = new AppData.MasterPassBonus();
        // The row points its purchase at diamond package "3", and its monster_info_id "101" is the
        // monster the pass detail later names as "Monster 101". Its choice list holds one entry,
        // which the select screen later offers as its single monster.
        pass.Deserialize("{\"id\":\"1\",\"title\":\"Monthly Pass\",\"description\":\"Daily rewards for 30 days\",\"start_date\":1700000000000,\"end_date\":1900000000000,\"effect_day\":30,\"default_reward_id\":\"900102\",\"monster_info_id\":\"101\",\"diamond_package_adr_id\":\"3\",\"diamond_package_adr_double_id\":\"3\",\"other_reward_list\":[],\"monster_for_choice_list\":[{\"id\":\"1001\",\"content\":\"\",\"priority\":1}],\"receive_monster_single_list\":[],\"receive_monster_double_list\":[]}");
        passes.Insert(pass);
        // The whole special shop walk runs inside try, so the pass row is removed even when an
        // assert fails partway.
        try { SpecialShop(); }
        finally { passes.Delete(pass.Id); }
    }

    // A single-choice monthly pass credits the day's scheduled monster quantity, as PassBonusService.CheckGetReward
    // sends it to the gift box.
    [Fact]
    public void SinglePassCreditsTheScheduledMonsterQuantity()
    {
        var passes = CRUDFactory.GetCRUDByModel<AppData.MasterPassBonus>();
        AppData.MasterPassBonus master = new AppData.MasterPassBonus();
        // Day 1 of the single list grants MONSTER_ONE with a quantity of 3, and no other reward
        // lists are set.
        master.Deserialize("{\"id\":\"2\",\"pass_bonus_type\":\"TYPE_TWO\",\"effect_day\":30,\"other_reward_list\":[],\"monster_for_choice_list\":[],\"receive_monster_single_list\":[{\"day\":1,\"monster_reward_first\":\"MONSTER_ONE\",\"monster_first_quantity\":3}],\"receive_monster_double_list\":[]}");
        passes.Insert(master);
        try
        {
            // The user pass is built in memory only, with the single choice set to monster "101".
            // Nothing is stored and no screen is involved.
            var pass = new AppData.UserPassBonus { MasterPassBonusId = master.Id, PackageChoiceType = MonpassPackageChoice.SINGLE, MonsterChoiceOne = "101" };
            // ListMonsterReward(1) yields one map for day 1, in which MONSTER_ONE resolves to the
            // chosen monster. The expected result is "101" mapped to 3.
            Assert.Equal(3, pass.ListMonsterReward(1).Single()["101"]);
        }
        finally { passes.Delete(master.Id); }
    }

    /// <summary>
    /// Runs while the pass row from the calling test exists; both the shop's pass section and My
    /// Page's pass offer depend on it.
    /// </summary>
    void SpecialShop()
    {
        // The balance is recorded once; every refused purchase below is checked against it.
        long diamonds = User().Diamond;
        Footer(game, 4, ContextEnum.SCENE_SHOP);
        Screen(game, "OnClickSpecialShop", ContextEnum.SCENE_SPECIAL_SHOP);
        SceneSpecialShopViewModel shop = (SceneSpecialShopViewModel)game.CurrentScreen;
        // Offers load after the screen shows. Rows without a user shop record are skipped when
        // picking one to buy.
        Assert.True(game.RunUntil(g => shop.SpecialItem.Count > 0, 300));
        ItemSpecialShopController offer = shop.SpecialItem.First(i => i.UserSpecialShop != null);
        Assert.Equal("Special Pack", offer.UserSpecialShop.MasterSpecialShop.Title);

        // A row's buy button: the billing stand-in answers unpaid, the game shows its message, nothing is bought.
        int requests = IAPBinding.PurchaseRequests.Count;
        // The buy handler reads the tapped row's data instance, so a BindingContext on a new
        // GameObject stands in for the row.
        Foundation.Databinding.View.BindingContext row = new UnityEngine.GameObject("row").AddComponent<Foundation.Databinding.View.BindingContext>();
        row.DataInstance = offer;
        game.Tap("OnBuySpecialItem", row);
        DialogMessageViewModel refused = Dialog<DialogMessageViewModel>(game);
        Assert.Equal(GameDefine.BUY_DIAMOND_CANCELED_TITLE, refused.Title);
        // Skipping the earlier requests and taking Single checks that exactly one purchase request
        // was sent, and that it was for this row's package code.
        Assert.Equal(offer.UserSpecialShop.DiamondPackage.PackageCode, IAPBinding.PurchaseRequests.Skip(requests).Single());
        Ok(game);
        Assert.Equal(diamonds, User().Diamond);
        // BuyTimes stays 0, so the refused purchase did not count as a buy.
        Assert.Equal(0, offer.UserSpecialShop.BuyTimes);

        // The growth pack, shown from its master rows, goes through billing too: unpaid, the game's message, no pack.
        ItemSpecialShopController growth = shop.SpecialItem.First(i => i.UserSpecialShop != null && i.UserSpecialShop.MasterSpecialShop.GoodsType == GoodsTypeEnum.GROWTH_PACK);
        Assert.Equal("Growth Pack", growth.UserSpecialShop.MasterSpecialShop.MasterGrowthPack.Title);
        row.DataInstance = growth;
        game.Tap("OnBuySpecialItem", row);
        Assert.Equal(GameDefine.BUY_DIAMOND_CANCELED_TITLE, Dialog<DialogMessageViewModel>(game).Title);
        // Last is used because the row tap sends one new request after the previous one.
        Assert.Equal(growth.UserSpecialShop.DiamondPackage.PackageCode, IAPBinding.PurchaseRequests.Last());
        Ok(game);
        // No user growth pack exists for this offer after the refusal.
        Assert.Null(SF.Get<GrowthPackService>().FindUserGrowthPack(growth.UserSpecialShop.Id));
        Assert.Equal(0, growth.UserSpecialShop.BuyTimes);

        // The monthly pass, shown from its master row, is bought through billing as well: unpaid, the game's message.
        Assert.True(shop.IsShowPassBonus);
        // The pass's detail names its monster in the monster's dialog; closing it brings the detail back.
        game.Tap("OnClickDetailPassBonus");
        // The detail dialog must be showing before its monster button is tapped.
        Dialog<DialogPassBonusDetail>(game);
        game.Tap("OnDetailMonsterClick");
        Assert.Equal("Monster 101", Dialog<DialogInfoPassBonus>(game).MonsterName);
        game.Tap("OnCloseDialog");
        Dialog<DialogPassBonusDetail>(game);
        game.Tap("OnCloseDialog");
        // The buy button is tapped only once every dialog has closed.
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.Tap("OnClickBuyPassBonus");
        Assert.Equal(GameDefine.BUY_DIAMOND_CANCELED_TITLE, Dialog<DialogMessageViewModel>(game).Title);
        Assert.Equal(shop.PassBonusPackage.DiamondPackage.PackageCode, IAPBinding.PurchaseRequests.Last());
        Ok(game);
        // No user pass was created by the refused purchase.
        Assert.Null(SF.Get<PassBonusService>().GetUserPassBonus());
        Assert.Equal(diamonds, User().Diamond);

        // My Page offers the pass (or its pass button opens the offer); the single pass needs a monster: none chosen shows the game's
        // message; with one chosen the purchase goes to billing, which answers unpaid: the game's message, no pass.
        Footer(game, 1, ContextEnum.SCENE_MYPAGE);
        if (!(game.TopDialog is DialogBuyPassBonusViewModel)) game.Tap("OnCheckShowPassBonus"); // unless My Page offers it itself
        Dialog<DialogBuyPassBonusViewModel>(game);
        // The single button leads to the monster selection screen rather than straight to billing.
        Screen(game, "OnButtonSingleClick", ContextEnum.SCENE_SELECT_MONSTER_MON_PASS);
        SceneSelectMonsterMonPassViewModel select = (SceneSelectMonsterMonPassViewModel)game.CurrentScreen;
        // Confirming with no monster selected shows the null-monster message.
        game.Tap("OnClickConfirm");
        Assert.Equal(GameDefine.PASS_BONUS_NULL_MONSTER_TITLE, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        Foundation.Databinding.View.BindingContext choice = new UnityEngine.GameObject("choice").AddComponent<Foundation.Databinding.View.BindingContext>();
        choice.DataInstance = select.ListRewardMonster.Single();
        game.Tap("OnSelectMonster", choice);
        game.Tap("OnClickConfirm");
        // With a monster chosen, confirm opens the purchase confirmation, and its buy button then
        // goes to billing.
        Dialog<DialogConfirmBuyPassBonusViewModel>(game);
        game.Tap("OnBuyClick");
        Assert.Equal(GameDefine.BUY_DIAMOND_CANCELED_TITLE, Dialog<DialogMessageViewModel>(game).Title);
        Assert.Equal(select.PassBonusPackage.DiamondPackage.PackageCode, IAPBinding.PurchaseRequests.Last());
        Ok(game);
        Assert.Null(SF.Get<PassBonusService>().BoughtPassBonus()); // the choice is kept for the purchase; nothing bought
        // Back from the selection screen returns to the special shop.
        Screen(game, "OnClickButtonBack", ContextEnum.SCENE_SPECIAL_SHOP);
        Dialog<DialogBuyPassBonusViewModel>(game); // the shop, opened from the pass screen, offers the pass again
        game.Tap("OnCloseDialog");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        Home(game);
    }

    /// <summary>
    /// Sends a gift and receives it at once through the service, crediting medals, gold or diamonds
    /// without going through the gift box screens. The receive must succeed.
    /// </summary>
    static void Gift(AppData.UserGift gift)
    {
        GiftboxService gifts = SF.Get<GiftboxService>();
        gifts.SendGift(gift);
        Assert.Equal(BusinessResult.SUCCESS, gifts.ReceiveGift(gift.Id).result);
    }

    /// <summary>
    /// Wraps data in a BindingContext on a new GameObject, for handlers that read the tapped row's
    /// data instance.
    /// </summary>
    static Foundation.Databinding.View.BindingContext Row(object data)
    {
        Foundation.Databinding.View.BindingContext row = new UnityEngine.GameObject("row").AddComponent<Foundation.Databinding.View.BindingContext>();
        row.DataInstance = data;
        return row;
    }

    // An exchange screen from the shop hub; its help page opens on the first visit.
    void Exchange(string method, ContextEnum screen)
    {
        Footer(game, 4, ContextEnum.SCENE_SHOP);
        Screen(game, method, screen);
        // The help page appears only on some visits. Closing it when present lets a later visit
        // take the same path.
        if (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); game.RunUntilIdle(); }
        Assert.Null(game.TopDialog);
    }

    /// <summary>
    /// Opens the arena medal exchange and waits until its single item has loaded. It is called
    /// again after a gift so that the reopened screen reflects the new balance.
    /// </summary>
    SceneArenaMedalExchangeViewModel ArenaMedals()
    {
        Exchange("OnClickExchangeArenaMedal", ContextEnum.SCENE_ARENA_MEDAL_EXCHANGE);
        SceneArenaMedalExchangeViewModel arena = (SceneArenaMedalExchangeViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => arena.listMonsterItem.Count == 1, 300));
        return arena;
    }

    [Fact]
    public void ExchangeShopsTradeMedalsGoldAndArenaMedals()
    {
        CRUD<AppData.UserSkillJewel> jewels = CRUDFactory.GetCRUDByModel<AppData.UserSkillJewel>();
        MaterialService materials = SF.Get<MaterialService>();

        // Rare medals: too few shows the game's message and nothing changes; a present of 10 buys the material.
        Exchange("OnClickMedalExchange", ContextEnum.SCENE_MEDAL_EXCHANGE);
        MedalExchangeViewModel medals = (MedalExchangeViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => medals.listMasterMedalExchange.Count == 1, 300));
        // Material "1" is the item the offer gives, and its count is recorded to check the change.
        int material = materials.GetUserMaterialCount("1");
        // The flow below relies on the user starting with no rare medals.
        Assert.Equal(0, (int)User().RareMedal);
        // The exchange is called on the list item directly rather than through a tap.
        medals.listMasterMedalExchange[0].OnClickExchange();
        Assert.Equal(GameDefine.TITLE_NOT_ENOUGH_MEDAL, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        Assert.Equal(material, materials.GetUserMaterialCount("1"));
        Gift(new AppData.UserGift { PresentType = RewardTypeEnum.RARE_MEDAL, RareMedal = 10 });
        medals.listMasterMedalExchange[0].OnClickExchange();
        Dialog<DialogExchangeMedalConfirmView>(game);
        game.Tap("OnClickYES");
        Assert.Equal(GameDefine.EXCHANGE_SUCCESS, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        // One material is gained and the medals fall from 10 to 0, so this offer costs all 10
        // medals.
        Assert.Equal(material + 1, materials.GetUserMaterialCount("1"));
        Assert.Equal(0, (int)User().RareMedal);

        // Gold buys a quest ticket and a chat stamp.
        Gift(new AppData.UserGift { PresentType = RewardTypeEnum.GOLD, Gold = 500 });
        // Gold is read after the 500 gift, so both deductions below are measured from the same
        // base.
        long gold = (long)User().Gold;
        Exchange("OnClickTicketExchange", ContextEnum.SCENE_EXCHANGE_TICKET);
        TicketExchangeViewModel tickets = (TicketExchangeViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => tickets.listMasterItemExchange.Count == 1, 300));
        game.Tap("OnClickExchange", Row(tickets.listMasterItemExchange[0]));
        Dialog<DialogTicketExchangeViewModel>(game);
        game.Tap("OnClickYES");
        Assert.Equal(GameDefine.EXCHANGE_SUCCESS, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        // Quest ticket "51" now has a quantity of 1.
        Assert.Equal(1, CRUDFactory.GetCRUDByModel<AppData.UserQuestTicket>().FindById("51").Quantity);
        // The ticket cost 300 gold.
        Assert.Equal(gold - 300, (long)User().Gold);

        Exchange("OnClickStampExchange", ContextEnum.SCENE_STAMP_EXCHANGE);
        SceneStampExchangeViewModel stamps = (SceneStampExchangeViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => stamps.lstMasterStampExchange.Count == 1, 300));
        // The stamp row's handler expects a StampItemController as the row's data, so one is
        // created and given the stamp entry.
        StampItemController stamp = new UnityEngine.GameObject("stamp").AddComponent<StampItemController>();
        stamp.DataInstance = stamps.lstMasterStampExchange[0];
        game.Tap("OnClickStampExchange", Row(stamp));
        Dialog<DialogStampExchangeViewModel>(game);
        game.Tap("OnClickYES");
        Assert.Equal(GameDefine.EXCHANGE_SUCCESS, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        Assert.True(stamp.CurMasterStamp.IsOwned);
        // The total spend is 500: 300 for the ticket and 200 for the stamp.
        Assert.Equal(gold - 500, (long)User().Gold);

        // Arena medals: too few, the game's message; with a present of 5 the next visit buys the jewel.
        int owned = jewels.Count();
        SceneArenaMedalExchangeViewModel arena = ArenaMedals();
        game.Tap("OnClickMonsterItem", Row(arena.listMonsterItem[0]));
        Assert.Equal(GameDefine.GACHI_NOT_ENOUGH_ARENA_MEDAL_TITLE, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        // The 5 medals arrive as a gift, and the screen is reopened to pick them up.
        Gift(new AppData.UserGift { PresentType = RewardTypeEnum.ARENA_MEDAL, ArenaMedal = 5 });
        arena = ArenaMedals();
        game.Tap("OnClickMonsterItem", Row(arena.listMonsterItem[0]));
        Dialog<DialogExchangeJewelViewModel>(game);
        game.Tap("OnAcceptChange");
        Assert.Equal(GameDefine.EXCHANGE_JEWEL_SUCCESS, Dialog<DialogMessageViewModel>(game).Title);
        Ok(game);
        Assert.Equal(owned + 1, jewels.Count());
        // Arena medals return to 0 and one jewel is added, so the exchange cost all 5.
        Assert.Equal(0, (int)User().ArenaMedal);
        Home(game);
    }

    // A rare-medal offer of two monsters (its master row is the test's own) gives two monsters for one medal.
    [Fact]
    public void MedalExchangeForTwoMonstersGivesTwo()
    {
        var offers = CRUDFactory.GetCRUDByModel<AppData.MasterMedalExchange>();
        // The row is parsed into a dictionary once and used both to fill the model and as the
        // stored JSON.
        var row = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize("{\"id\":\"9901\",\"title\":\"Two monsters\",\"medal_value\":1,\"exchange_type\":\"MONSTER\",\"monster_id\":\"1002\",\"quantity\":2,\"ordering\":99}");
        AppData.MasterMedalExchange offer = new AppData.MasterMedalExchange();
        offer.Deserialize(row);
        offers.InsertByDrawData(offer.Id, row, offer); // the master sync's store: the row's JSON in the table
        try
        {
            CRUD<AppData.UserMonster> monsters = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
            // One medal matches the offer's medal_value of 1.
            Gift(new AppData.UserGift { PresentType = RewardTypeEnum.RARE_MEDAL, RareMedal = 1 });
            int owned = monsters.Count();
            // The service exchange runs directly, without screens.
            Assert.Equal(BusinessResult.SUCCESS, SF.Get<MedalExchangeService>().ProcessExchange(offer.Id).result);
            // The monster count rises by the offer's quantity of 2.
            Assert.Equal(owned + 2, monsters.Count());
        }
        finally { offers.Delete(offer.Id); }
    }

    // A one-time pack (its master row is the test's own: on sale, it would open on each arrival at My Page after a
    // draw): a rare gacha draw unlocks it, My Page offers it, its buy goes to billing (unpaid: the game's message, nothing
    // bought), and closing it, confirmed, puts it away.
    [Fact]
    public void OneTimePackUnlockedByADrawIsBoughtOnlyThroughBilling()
    {
        var shops = CRUDFactory.GetCRUDByModel<AppData.MasterOneTimeShop>();
        AppData.MasterOneTimeShop pack = new AppData.MasterOneTimeShop();
        // The pack is tied to gacha "1301" in GACHA scenes and sells diamond package "5".
        pack.Deserialize("{\"id\":\"1\",\"title\":\"Starter Pack\",\"device_type\":\"ALL\",\"package_type\":\"DIAMOND\",\"diamond_package_list\":[{\"package_id\":\"5\",\"button_content\":\"Buy\"}],\"gacha_package_list\":[],\"user_filter_list\":[],\"scene_type\":\"GACHA\",\"gacha_list\":[{\"id\":\"1301\"}],\"stage_list\":[],\"attribute_type_list\":[],\"priority\":1}");
        shops.Insert(pack);
        PopupShopService popups = SF.Get<PopupShopService>();
        try
        {
            popups.UpdateUserPopup(); // the login sync's step
            // The gift covers the draw. The balance check later expects exactly 5 to be spent.
            Gift(new AppData.UserGift { PresentType = RewardTypeEnum.DIAMOND, Diamond = 5 });
            long diamonds = User().Diamond;
            Footer(game, 3, ContextEnum.SCENE_GACHA);
            game.Tap("OnClickOneGacha");
            Dialog<DialogGachaRareViewModel>(game);
            game.Tap("OnClickYes");
            // The draw animation can take longer to appear, hence the larger 3000 budget.
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ANIMATION_GACHA && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
            GachaAniViewModel ani = (GachaAniViewModel)game.CurrentScreen;
            Assert.True(game.RunUntil(g => ani.arrowGo.activeSelf, 3000));
            // The drag is built from the trigger root's screen position: it runs from 100 above
            // that point to 100 to its right, and EndDrag then lets the animation continue.
            UnityEngine.Vector3 p = ani.uiCamera.WorldToScreenPoint(ani.triggerRoot.position);
            ani.UpdateDrag(new UnityEngine.Vector2(p.x, p.y + 100), new UnityEngine.Vector2(p.x + 100, p.y));
            ani.EndDrag();
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ANIMATION_NEW_MONSTER, 6000));
            // Taps the new-monster screen, up to 20 times, until the monster detail screen
            // appears. Each try waits a short 60.
            for (int i = 0; i < 20 && game.CurrentScreenEnum != ContextEnum.SCENE_MONSTER_DETAIL; i++)
            {
                if (game.CurrentScreenEnum == ContextEnum.SCENE_ANIMATION_NEW_MONSTER) game.Tap("OnClickMonster");
                game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_DETAIL, 60);
            }
            game.RunUntilIdle();
            // After the draw, the pack is among the available popups.
            Assert.True(popups.GetAvailablePopup().Any(m => m.Id == "1"));

            Footer(game, 1, ContextEnum.SCENE_MYPAGE);
            DialogOneTimeBuyDiamondViewModel offer = Dialog<DialogOneTimeBuyDiamondViewModel>(game);
            Assert.Equal("Starter Pack", offer.MasterPackage.Title);
            int requests = IAPBinding.PurchaseRequests.Count;
            game.Tap("OnAcceptBuyPackage");
            Assert.Equal(GameDefine.BUY_DIAMOND_CANCELED_TITLE, Dialog<DialogMessageViewModel>(game).Title);
            // Exactly one purchase request was sent, and its product code is "onetime1".
            Assert.Equal("onetime1", IAPBinding.PurchaseRequests.Skip(requests).Single());
            Ok(game);
            // CompletedDate stays 0, so the pack was not bought.
            Assert.Equal(0, popups.FindById("1").CompletedDate);
            // Only the draw's 5 diamonds were spent.
            Assert.Equal(diamonds - 5, User().Diamond);
            // After the refusal, the pack's offer is back on top.
            Dialog<DialogOneTimeBuyDiamondViewModel>(game);
            game.Tap("OnCloseDialog");
            // Closing asks for confirmation, and OK on it puts the pack away.
            Dialog<DialogConfirmViewModel>(game);
            Ok(game);
            Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
            // The pack is no longer active, so it will not open again on arrival at My Page.
            Assert.False(popups.FindById("1").IsActive);
            Home(game);
        }
        finally { shops.Delete(pack.Id); }
    }

    // Day 15 of a player 10 days after registering: after the login appeal dialog, My Page shows the special shop
    // dialog. The gate mission 105 has no record here, which leaves the shops open (as the footer is): closing it
    // opens the special shop.
    [Fact]
    public void Day15SpecialShopDialogOpensTheShopWithNoGateMissionRecord()
    {
        // The test relies on the gate mission having no record at all.
        Assert.Null(SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5));
        AppData.UserInfo u = User();
        // The old login total and registration date are kept so the finally block can restore them
        // for later tests.
        object logins = typeof(AppData.UserInfo).GetProperty("TotalLogin").GetValue(u);
        long registered = u.RegisterDate;
        typeof(AppData.UserInfo).GetProperty("TotalLogin").SetValue(u, (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)15);
        // Ten days are subtracted in milliseconds: 10 × 24 × 3600 × 1000 = 864,000,000.
        typeof(AppData.UserInfo).GetProperty("RegisterDate").SetValue(u, registered - 10L * 24 * 3600 * 1000);
        CRUDFactory.GetCRUDByModel<AppData.UserInfo>().Update(u);
        try
        {
            // Leaving for the home menu first makes the next footer tap a fresh arrival at My
            // Page, so its dialogs open again.
            Footer(game, 0, ContextEnum.SCENE_HOME_MENU);
            Footer(game, 1, ContextEnum.SCENE_MYPAGE);
            DialogIntroduceLoginRewardViewModel login = Dialog<DialogIntroduceLoginRewardViewModel>(game);
            // OK is tapped only once the dialog's button is fully visible, at an alpha of 1.
            Assert.True(game.RunUntil(g => login.AlphaButton == 1f, 600));
            Ok(game);
            DialogOneTimeSpecialShopViewModel special = Dialog<DialogOneTimeSpecialShopViewModel>(game);
            Assert.True(game.RunUntil(g => special.AlphaButton == 1f, 600));
            // Closing this dialog opens the special shop screen.
            Screen(game, "OnClickClose", ContextEnum.SCENE_SPECIAL_SHOP);
        }
        finally
        {
            // Restores the saved values, so later tests see the original login total and
            // registration date.
            typeof(AppData.UserInfo).GetProperty("TotalLogin").SetValue(u, logins);
            typeof(AppData.UserInfo).GetProperty("RegisterDate").SetValue(u, registered);
            CRUDFactory.GetCRUDByModel<AppData.UserInfo>().Update(u);
        }
        // Home runs after the restore, back from the special shop to My Page.
        Home(game);
    }
}
