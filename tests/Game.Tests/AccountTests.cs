using System;
using System.Linq;
using System.Reflection;
using GameServer;
using Host;
using Xunit;

// Account, My Page hub and information jobs from My Page, as the player taps them: the hub (footer buttons, the co-op
// badge's room search), login bonus and stamp card on a new day of the server stand-in's clock, the present box (one,
// all, stamina-full refusal, monster selection ticket), news and help, push and local notifications, and the backup.
[Collection("Game")]
public class AccountTests
{
    /// <summary>
    /// One day in milliseconds (24 × 60 × 60 × 1000 = 86,400,000), the unit of the clock offsets
    /// and of the LastPlayDate that NextDay adds it to.
    /// </summary>
    const long Day = 86400000L;
    readonly GameHost game;

    public AccountTests(GameFixture fixture) { game = fixture.Game; }

    State St { get { return game.Server.State; } }
    /// <summary>
    /// Reads the single UserInfo row again on each access, so a value taken before an action can be
    /// compared with one taken after the client saved a change.
    /// </summary>
    AppData.UserInfo Info { get { return CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne(); } }
    /// <summary>
    /// The cast holds only while My Page is the current screen; on any other screen it throws
    /// InvalidCastException.
    /// </summary>
    MypageViewModel MyPage { get { return (MypageViewModel)game.CurrentScreen; } }

    /// <summary>
    /// Tests that must wait for a condition with a limit call game.Tap and RunUntil themselves
    /// instead of this.
    /// </summary>
    void Tap(string path, params object[] args) { game.Tap(path, args); game.RunUntilIdle(); }

    void Footer(int index)
    {
        // Index 0 opens the home menu, 1 My Page and 2 the monster menu, as the hub test checks.
        SceneManager.Instance.MainMenuViewModel.FooterButtons[index].SwitchScene();
        game.RunUntilIdle();
        // My Page brings the campaign offer whenever its day has changed, as NextDay's clock does both ways.
        Tutorial.DeclineCampaignOffer(game);
    }

    /// <summary>Runs body with the server stand-in's clock (and the client's, which follows it) one day after the last
    /// play, then puts both clocks back.</summary>
    void NextDay(Action body)
    {
        // ntpOffset is a private static field of TimeHelper, so it is reached by reflection; it is
        // moved by the same amount as Clock.OffsetMs so the client's time stays in step with the
        // server's.
        FieldInfo ntp = typeof(TimeHelper).GetField("ntpOffset", BindingFlags.NonPublic | BindingFlags.Static);
        long oldNtp = (long)ntp.GetValue(null), oldClock = Clock.OffsetMs;
        // ahead runs from now to one day past the later of the last play and now. Last play 1,000
        // ms ago gives ahead = Day − 1,000; last play 5,000 ms in the future gives Day + 5,000.
        // Either way the new time is one day after the last play.
        long now = TimeHelper.CurrentTimeStamp(), ahead = Math.Max(Info.LastPlayDate, now) + Day - now;
        // Both offsets are shifted relative to their current values, so restoring the saved values
        // undoes exactly this step.
        Clock.OffsetMs = oldClock + ahead;
        ntp.SetValue(null, oldNtp + ahead);
        // The finally puts both clocks back even when an assertion inside body fails, so later
        // tests do not run a day ahead.
        try { body(); }
        finally
        {
            Clock.OffsetMs = oldClock;
            ntp.SetValue(null, oldNtp);
        }
    }

    void BackToMyPage()
    {
        // A dialog still open here means a test left a step unfinished, and the footer tap would
        // land beneath it.
        Assert.Null(game.TopDialog);
        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }

    [Fact]
    public void MyPageHub_FooterOpensScreens_CoopBadgeFollowsOpenRooms()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        Footer(0);
        Assert.Equal(ContextEnum.SCENE_HOME_MENU, game.CurrentScreenEnum);
        Footer(2);
        Assert.Equal(ContextEnum.SCENE_MONSTER_MENU, game.CurrentScreenEnum);
        BackToMyPage();

        // With no room from another owner yet, the search leaves the co-op badge off.
        MyPage.Search();
        game.RunUntilIdle();
        Assert.False(MyPage.ShowBadgeMultiRoom);
        // A room owned by someone other than the player, with its Point inside its own
        // MinPoint–MaxPoint range.
        MultiRoom room = new MultiRoom { RoomId = "r1", OwnerId = "someone-else", Point = 10, MinPoint = 0, MaxPoint = 999 };
        lock (St.SyncRoot) St.MultiRooms.Add(room);
        try
        {
            MyPage.Search();
            game.RunUntilIdle();
            Assert.True(MyPage.ShowBadgeMultiRoom);
        }
        finally
        {
            // Removed in finally so the badge does not stay lit for other tests.
            lock (St.SyncRoot) St.MultiRooms.Remove(room);
        }
    }

    [Fact]
    public void LoginBonus_NewServerDay_GivesNextDaysPresent()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        var bonusCrud = CRUDFactory.GetCRUDByModel<AppData.UserLoginBonus>();
        // The record is null before the first bonus has ever been given; that case counts as day
        // 0.
        AppData.UserLoginBonus last = bonusCrud.FindById("1");
        int before = last == null ? 0 : last.Day;
        // The test expects one gift per master login bonus row when the day changes.
        int bonuses = CRUDFactory.GetCRUDByModel<AppData.MasterLoginBonus>().GetListAll().Count;
        int gifts = SF.Get<GiftboxService>().GetListGift().Count;
        NextDay(() =>
        {
            // Leaving My Page and coming back makes it run its day-change checks against the moved
            // clocks.
            Footer(0);
            Footer(1);
            Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
            Assert.Equal(before + 1, bonusCrud.FindById("1").Day);
            Assert.Equal(gifts + bonuses, SF.Get<GiftboxService>().GetListGift().Count);
            // The same day again gives nothing more.
            Footer(0);
            Footer(1);
            Assert.Equal(gifts + bonuses, SF.Get<GiftboxService>().GetListGift().Count);
        });
        BackToMyPage();
    }

    [Fact]
    public void LoginStampCard_NewServerDay_ShowsTheCardAndGivesTheDaysReward()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        var crud = CRUDFactory.GetCRUDByModel<AppData.MasterLoginBonusStamp>();
        AppData.MasterLoginBonusStamp card = new AppData.MasterLoginBonusStamp();
        // A looping card with three days. The test expects day 1's reward id to land in the gift
        // box as a gift of 1000 gold.
        card.Deserialize("{\"id\":\"9001\",\"title\":\"Login Stamp Card\",\"start_date\":0,\"end_date\":0,\"priority\":1,\"is_loop\":true,\"reward_obj_list\":[{\"day_idx\":1,\"reward_id\":\"900101\"},{\"day_idx\":2,\"reward_id\":\"900102\"},{\"day_idx\":3,\"reward_id\":\"900101\"}]}");
        crud.Insert(card);
        int gifts = SF.Get<GiftboxService>().GetListGift().Count;
        try
        {
            NextDay(() =>
            {
                Footer(0);
                Footer(1);
                Assert.Equal(ContextEnum.DIALOG_LOGIN_STAMP, ((DialogContext)game.TopDialog).CurrentContextEnum);
                Assert.Equal(1, CRUDFactory.GetCRUDByModel<AppData.UserLoginBonusStamp>().FindById("9001").Day);
                Assert.Contains(SF.Get<GiftboxService>().GetListGift(), g => g.Gold == 1000);
                Tap("OnClickOk");
                Tutorial.DeclineCampaignOffer(game); // the new day's campaign offer comes after the card
                Assert.Null(game.TopDialog);
            });
        }
        finally
        {
            // Deleted even when an assertion fails, so the card does not appear for later tests.
            crud.Delete(card.Id);
        }
        BackToMyPage();
    }

    [Fact]
    public void PresentBox_ReceiveOneThenAll_ReachUserData_StaminaFullRefused()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        GiftboxService box = SF.Get<GiftboxService>();
        // The later steps need one gift that adds stamina, one that adds gold, and at least 5
        // diamonds from receiving everything.
        foreach (string reward in new[] { "900101", "900102", "900103" }) box.SendGift(reward, SourceTypeEnum.LOGIN_BONUS);
        long gold = (long)Info.Gold, diamond = Info.Diamond, stamina = (int)Info.Stamina;

        Tap("ButtonGiftBox:SwitchNow");
        Assert.Equal(ContextEnum.SCENE_PRESENT, game.CurrentScreenEnum);
        PresentViewModel present = (PresentViewModel)game.CurrentScreen;
        Assert.Equal(box.GetListGift().Count, present.giftList.Count);
        // FindIndex returns −1 when no such gift exists, and the indexing below would then throw.
        // The same position is used in the tap path "giftList/GiftItem N".
        int staminaAt = present.giftList.ToList().FindIndex(g => g.UserGift.StaminaAdd > 0);
        int goldAt = present.giftList.ToList().FindIndex(g => g.UserGift.Gold > 0);
        AppData.UserGift staminaGift = present.giftList[staminaAt].UserGift, goldGift = present.giftList[goldAt].UserGift;

        // Stamina would pass the cap: the game's message, nothing changes.
        Tap("giftList/GiftItem " + staminaAt + "/btnReceive:Call");
        // Closes the refusal message.
        Tap("OnClickOK");
        // The gift's row still existing shows that it was not received.
        Assert.NotNull(CRUDFactory.GetCRUDByModel<AppData.UserGift>().FindById(staminaGift.Id));
        Assert.Equal(stamina, (int)Info.Stamina);

        Tap("giftList/GiftItem " + goldAt + "/btnReceive:Call");
        // Receiving the gold gift shows a message dialog.
        Assert.Equal(ContextEnum.DIALOG_MESSAGE, ((DialogContext)game.TopDialog).CurrentContextEnum);
        Tap("OnClickOK");
        Assert.Null(CRUDFactory.GetCRUDByModel<AppData.UserGift>().FindById(goldGift.Id));
        Assert.Equal(gold + goldGift.Gold, (long)Info.Gold);

        // After receive-all only stamina gifts may stay, because stamina is still at its cap.
        Tap("btnReceiveAll:Call");
        Tap("OnClickOK");
        Assert.True(box.GetListGift().All(g => g.StaminaAdd > 0));
        // At least rather than equal, because other gifts already in the box may also add
        // diamonds.
        Assert.True(Info.Diamond >= diamond + 5);
        Assert.Equal(stamina, (int)Info.Stamina);
        BackToMyPage();
    }

    [Fact]
    public void Backup_SignedInWithLocalAccount_ServerKeepsTheAccountForRestore()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        Footer(0);
        Tap("btnBackupData:SwitchNow");
        Assert.Equal(ContextEnum.SCENE_MENU_BACKUP_DATA, game.CurrentScreenEnum);
        Tap("OnClickButtonConfirm");
        Assert.Equal(ContextEnum.SCENE_MENU_BACKUP_CONFIRM_LOGIN, game.CurrentScreenEnum);
        Tap("OnClickLoginGooglePlus");
        // Sign-in and the backup request take several steps, so the test waits with a limit
        // instead of relying on one idle run.
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MENU_BACKUP_COMPLETE, 600));
        SceneMenuBackupDataCompleteViewModel done = (SceneMenuBackupDataCompleteViewModel)game.CurrentScreen;
        Assert.Equal(Info.CustomerId, done.CustomerID);
        Assert.Equal(GoogleSigninHelper.Instance.Email, done.GooglePlusEmail);
        // The server records the signed-in email as the user's backup account.
        lock (St.SyncRoot) Assert.Equal(GoogleSigninHelper.Instance.Email, St.FindUser(Info.Id).BackupAccount);
        BackToMyPage();
    }
    [Fact]
    public void Push_TokenSent_LocalNotificationOnPause_OpenedPushReported()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        // The device hands the game its push token, which goes to the server (addtoken).
        SceneManager.Instance.ReceiveRemotePushDeviceToken("device-token-1");
        game.RunUntilIdle();
        lock (St.SyncRoot) Assert.Contains("device-token-1", St.FindUser(Info.Id).PushTokens);

        // Going to the background on My Page schedules the local notifications; coming back cancels them.
        UnityEngine.EngineLoop.Pause(true);
        // Pausing schedules at least the comeback notification, identified by its id.
        Assert.Contains(LocalPushHelper.Scheduled, p => p.Id == GameDefine.PUSH_MESSAGE_COMEBACK_ID);
        UnityEngine.EngineLoop.Pause(false);
        game.RunUntilIdle();
        Assert.Empty(LocalPushHelper.Scheduled);

        // A push the player taps on My Page opens the screen its action link names; its id is reported when My Page shows.
        Assert.True(ServerPushHelper.Open("{\"action_link\":\"GACHA\",\"extra_param\":\"1302\",\"notification_id\":\"push-42\"}"));
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_GACHA, game.CurrentScreenEnum);
        BackToMyPage();
        // The opened push is counted once under its notification id.
        lock (St.SyncRoot) Assert.Equal(1, St.FindUser(Info.Id).OpenedPushes["push-42"]);
    }
    [Fact]
    public void PresentBox_MonsterSelectTicket_ChosenMonsterJoinsTheBox()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        GiftboxService box = SF.Get<GiftboxService>();
        // The test expects this reward to arrive as a monster ticket gift.
        box.SendGift("900104", SourceTypeEnum.LOGIN_BONUS);
        var monsters = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
        int owned = monsters.GetListAll().Count;

        Tap("ButtonGiftBox:SwitchNow");
        PresentViewModel present = (PresentViewModel)game.CurrentScreen;
        int at = present.giftList.ToList().FindIndex(g => g.UserGift.PresentType == RewardTypeEnum.MONSTER_TICKET);
        string giftId = present.giftList[at].UserGift.Id;
        Tap("giftList/GiftItem " + at + "/btnReceive:Call");
        Assert.Equal(ContextEnum.DIALOG_CONFIRM_ARENA, ((DialogContext)game.TopDialog).CurrentContextEnum);
        // The right button confirms using the ticket.
        Tap("OnRightBtnClick");
        Assert.Equal(ContextEnum.SCENE_SELECT_TICKET_MONSTER, game.CurrentScreenEnum);
        SceneSelectTicketMonster select = (SceneSelectTicketMonster)game.CurrentScreen;
        // Three monsters are offered; the one at index 1 is chosen, and its tap path uses the same
        // index.
        Assert.Equal(3, select.MonsterDropsList.Count);
        string chosen = select.MonsterDropsList[1].MonsterId;
        Tap("MonsterDropsList/Monster 1:Call");
        Assert.Equal(ContextEnum.DIALOG_USE_SELECT_TICKET_MONSTER, ((DialogContext)game.TopDialog).CurrentContextEnum);
        Tap("OnRightBtnClick");
        Assert.Equal(owned + 1, monsters.GetListAll().Count);
        Assert.Contains(monsters.GetListAll(), m => m.MonsterId == chosen);
        Assert.Null(CRUDFactory.GetCRUDByModel<AppData.UserGift>().FindById(giftId));
        Assert.Equal(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, game.CurrentScreenEnum);
        // The new monster's screen takes a tap once its animation has played (a player tapping again until it goes).
        for (int i = 0; i < 20 && game.CurrentScreenEnum != ContextEnum.SCENE_PRESENT; i++)
        {
            // No idle run here; RunUntil waits for the present box with a limit of 60, and the
            // loop tries at most 20 taps.
            game.Tap("OnClickMonster");
            game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_PRESENT, 60);
        }
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_PRESENT, game.CurrentScreenEnum);
        BackToMyPage();
    }
    [Fact]
    public void Help_OpensTheHelpPageInTheWebView()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        Footer(0);
        Tap("OnHelpClick");
        Assert.Equal(ContextEnum.SCENE_HELP, game.CurrentScreenEnum);
        // The last web view opened is the one the help screen just made.
        WebViewAndroid web = WebViewAndroid.Open.Last();
        Assert.Equal(SettingHelper.GetHelpWebUrl(Info.CustomerId), web.Url);
        Assert.True(web.Visible);
        BackToMyPage();
        // Leaving the help screen closes its web view.
        Assert.True(web.Closed);
    }
    [Fact]
    public void News_ButtonOpensTheNewsOfTheDay_ClosingMarksThemRead()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        var crud = CRUDFactory.GetCRUDByModel<AppData.MasterNews>();
        AppData.MasterNews news = new AppData.MasterNews();
        news.Deserialize("{\"id\":\"9001\",\"title\":\"Welcome\",\"category_type\":\"OTHER\",\"message_type\":\"TEXT_MESH_PRO\",\"content\":\"Thanks\",\"device_type_list\":[\"ALL\"],\"priority\":1,\"start_date\":1,\"end_date\":0}");
        crud.Insert(news);
        try
        {
            Tap("OnClickNewsButton");
            Assert.Equal(ContextEnum.DIALOG_NEWS, ((DialogContext)game.TopDialog).CurrentContextEnum);
            DialogNewsViewModel dialog = (DialogNewsViewModel)game.TopDialog;
            Assert.Contains(dialog.listNewsItem, n => n.MasterNews.Id == "9001");
            // Tapping the item expands it: its text shows in the detail panel; closing the detail folds it again.
            int at = dialog.listNewsItem.ToList().FindIndex(n => n.MasterNews.Id == "9001");
            // The row's index is passed to the handler as a string argument.
            Tap("OnClickItems", at.ToString());
            Assert.True(dialog.listNewsItem[at].isExpand);
            Assert.Equal("Thanks", dialog.Details);
            Tap("OnHideDetail");
            Assert.False(dialog.listNewsItem[at].isExpand);
            Tap("OnCloseNewsScene");
            Assert.Null(game.TopDialog);
            // Closing stores a last-read time no earlier than the news item's start date, so the
            // badge goes off.
            Assert.True(SF.Get<UserPreferenceService>().GetLong(GameDefine.LAST_READ_NEWS_TIME, 0L) >= news.StartDate);
            Assert.False(MyPage.IsShowBadgeNews);

            // A NEWS push opens the news screen on its item; back returns to My Page (which shows the news dialog once a
            // run of the game when there is news).
            Assert.True(ServerPushHelper.Open("{\"action_link\":\"NEWS\",\"extra_param\":\"9001\"}"));
            game.RunUntilIdle();
            Assert.Equal(("Welcome", "Thanks"), (((SceneNewsNew)game.CurrentScreen).NewsTitle, ((SceneNewsNew)game.CurrentScreen).Details));
            Tap("TopHeader:BackClick");
            Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
            // The news dialog may or may not show on returning here, so it is closed only when it
            // is present.
            if (game.TopDialog is DialogNewsViewModel) Tap("OnCloseNewsScene");
        }
        finally
        {
            crud.Delete(news.Id);
        }
        BackToMyPage();
    }
    [Fact]
    public void AdminMessage_ShownOnMyPageOnce()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        var crud = CRUDFactory.GetCRUDByModel<AppData.MasterAdminMessage>();
        // The parsed dictionary is used twice: to fill the model and as the raw data
        // InsertByDrawData stores with it.
        var data = (System.Collections.Generic.Dictionary<string, object>)MiniJSON.Json.Deserialize("{\"id\":\"9001\",\"title\":\"Notice\",\"message\":\"The server moves on Sunday.\",\"device_type\":\"ALL\",\"start_date\":1,\"end_date\":0}");
        AppData.MasterAdminMessage message = new AppData.MasterAdminMessage();
        message.Deserialize(data);
        crud.InsertByDrawData(message.Id, data, message);
        try
        {
            Footer(0);
            Footer(1);
            DialogAdminMessageViewModel dialog = Assert.IsType<DialogAdminMessageViewModel>(game.TopDialog);
            Assert.Equal("The server moves on Sunday.", dialog.Message);
            Tap("OnClickOK");
            Assert.Null(game.TopDialog);
            // Once shown, it does not come again.
            Footer(0);
            Footer(1);
            // Reaching My Page a second time with no dialog shows the message was marked as seen.
            Assert.Null(game.TopDialog);
        }
        finally
        {
            crud.Delete(message.Id);
        }
        BackToMyPage();
    }

    /// <summary>The friends' profiles asked at login (UserInfoService.GetUserInfoCommon): a request the server refuses
    /// reaches the caller's error handler.</summary>
    [Fact]
    public void FriendProfiles_ServerRefuses_CallerHearsTheError()
    {
        const string path = "/api/userinfo/getuserinfocommon";
        // The current handler is saved so the finally can put it back for later tests.
        ApiHandler served = game.Server.HandlerOf(path);
        // The path now answers every call with a 500 error envelope while still requiring a token.
        game.Server.Map(path, call => Envelope.Error(500, "refused"), Access.Token);
        bool done = false;
        Error? error = null;
        try
        {
            // The first callback sets done and the second records the error; the test passes only
            // if done becomes true and the recorded error is 500.
            Loom.Current.StartCoroutine(UserInfoService.GetUserInfoCommon(() => done = true, (resume, e) => error = e, Info.Id));
            Assert.True(game.RunUntil(g => done, 600));
        }
        finally { game.Server.Map(path, served, Access.Token); }
        // The code 500 is cast to the Error enum to compare it with what the error handler
        // received.
        Assert.Equal((Error)500, error);
    }
}
