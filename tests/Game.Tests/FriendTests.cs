using System;
using System.Linq;
using System.Net.WebSockets;
using System.Threading;
using System.Text.Json.Nodes;
using Host;
using Xunit;

// Friends from My Page with other users the server stand-in knows (registered on its state; their own calls go
// through the stand-in's API handlers): search by ID and request, a second request refused with the game's message,
// accept a request, favourite, info and remove; a good-job vote for a friend's helper after a won stage; monster rental
// with a nearby user on the rental socket, the other player's profile, a return by hand and the lender's return notice.
[Collection("Game")]
public class FriendTests
{
    readonly GameHost game;

    public FriendTests(GameFixture fixture) { game = fixture.Game; }

    // Another user, put on the server stand-in's state as its register would, but with ids of the game's own forms:
    // a 24-hex-digit user id (SyncUserFriend keeps only those) and a 9-digit customer id (what players search by).
    GameServer.User Register(string nickname, string customerId)
    {
        GameServer.State state = game.Server.State;
        GameServer.User u = new GameServer.User { UserId = System.Guid.NewGuid().ToString("N").Substring(0, 24), CustomerId = customerId, Nickname = nickname, RegisterDate = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
        lock (state.SyncRoot)
        {
            state.Users[u.UserId] = u;
            foreach (GameServer.ServerRecord r in GameServer.State.DefaultInitialUserData(u))
            {
                JsonObject data = JsonNode.Parse(r.Data).AsObject();
                if (r.Type == "UserInfo") data["customer_id"] = customerId;
                u.SetRecord(r.Type, r.Id, data.ToJsonString());
            }
        }
        return u;
    }

    // A call another user's client makes.
    void Call(GameServer.User as_, string path, JsonObject json)
    {
        GameServer.ApiCall call = new GameServer.ApiCall { Path = path, Json = json, User = as_, State = game.Server.State, Server = game.Server };
        lock (game.Server.State.SyncRoot) Assert.False(game.Server.HandlerOf(path)(call).IsError);
    }

    static AppData.UserFriend Local(string id) { return CRUDFactory.GetCRUDByModel<AppData.UserFriend>().FindById(id); }

    void Search(string customerId, string id)
    {
        ShopTests.Screen(game, "BtnSearchFriend:SwitchNow", ContextEnum.SCENE_SEARCH_FRIEND);
        SearchFriendController search = (SearchFriendController)game.CurrentScreen;
        search.InputText.text = customerId;
        game.Tap("OnInputTextChange");
        game.Tap("OnSearchFriend");
        Assert.True(game.RunUntil(g => search.FriendInfo != null && search.FriendInfo.Id == id, 600));
        game.Tap("OnAddFriend");
    }

    // A row of the friend list (FriendListController.OnFriendItemClick) opens the friend's info.
    void Info(string id)
    {
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_FRIEND_INFO, Local(id));
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_FRIEND_INFO && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        game.RunUntilIdle();
    }

    [Fact]
    public void FriendsSearchRequestAcceptFavouriteAndRemove()
    {
        GameServer.User me = game.Server.State.FindUser(CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id);
        GameServer.User bob = Register("Bob", "900000002"), carol = Register("Carol", "900000003");

        ShopTests.Footer(game, 5, ContextEnum.SCENE_FRIEND);
        Search("900000002", bob.UserId);
        Assert.Equal(GameDefine.ADD_FRIEND_SUCCESS, ShopTests.Dialog<DialogMessageViewModel>(game).Title);
        ShopTests.Ok(game);
        Assert.Contains(me.UserId, bob.FriendRequests);
        Assert.Equal(FriendStatusTypeEnum.REQUEST, Local(bob.UserId).FriendStatusType);

        // A second request to the same user: the game's message, nothing changes.
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_FRIEND && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        Search("900000002", bob.UserId);
        Assert.Equal(GameDefine.ALREADY_REQUEST, ShopTests.Dialog<DialogMessageViewModel>(game).Title);
        ShopTests.Ok(game);
        Assert.Single(bob.FriendRequests, me.UserId);

        // Bob accepts on his device; Carol asks; the next friend sync (as at login) brings both.
        Call(bob, "/api/friend/response", new JsonObject { ["friend_id"] = me.UserId, ["is_accept"] = true });
        Call(carol, "/api/friend/invite", new JsonObject { ["friend_id"] = me.UserId });
        SyncUserFriend.Sync(); // the friend sync of the next login
        Assert.True(game.RunUntil(g => Local(carol.UserId) != null && Local(bob.UserId).FriendStatusType == FriendStatusTypeEnum.FRIEND, 600),
            "carol " + (Local(carol.UserId) != null) + " bob " + Local(bob.UserId)?.FriendStatusType + " all " + string.Join(",", CRUDFactory.GetCRUDByModel<AppData.UserFriend>().GetListAll().Select(f => f.Id + ":" + f.FriendStatusType)));

        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_FRIEND && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        ShopTests.Screen(game, "BtnPendingList:SwitchNow", ContextEnum.SCENE_PENDING_LIST);
        PendingRequestBoxController pending = (PendingRequestBoxController)game.CurrentScreen;
        Assert.True(game.RunUntil(g => pending.UserFriendList.Any(f => f.Id == carol.UserId), 600));
        Foundation.Databinding.View.BindingContext row = new UnityEngine.GameObject("row").AddComponent<Foundation.Databinding.View.BindingContext>();
        row.DataInstance = pending.UserFriendList.First(f => f.Id == carol.UserId);
        game.Tap("OnFriendItemClick", row);
        ShopTests.Dialog<DialogPendingFriendViewModel>(game);
        game.Tap("OnClickYesBtn");
        Assert.True(game.RunUntil(g => Local(carol.UserId).FriendStatusType == FriendStatusTypeEnum.FRIEND, 600));
        Assert.Contains(carol.UserId, me.Friends);
        Assert.Contains(me.UserId, carol.Friends);
        Assert.Empty(me.FriendRequests);

        // Bob's info: favourite; a favourite cannot be removed (the game's message, nothing changes). Carol's: remove.
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.Tap("OnClickBack");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_FRIEND && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        ShopTests.Screen(game, "BtnFriendList:SwitchNow", ContextEnum.SCENE_FRIEND_FULL_LIST);
        Info(bob.UserId);
        game.Tap("OnFavoriteBtnClicK");
        Assert.True(game.RunUntil(g => Local(bob.UserId).IsFavorite && g.CurrentScreenEnum == ContextEnum.SCENE_FRIEND_FULL_LIST && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        Assert.Contains(bob.UserId, me.FavouriteFriends);
        Info(bob.UserId);
        game.Tap("OnRemoveFriend");
        Assert.Equal(GameDefine.LOCK_FRIEND_REMOVE_MESS, ShopTests.Dialog<DialogMessageNewType>(game).Title);
        ShopTests.Ok(game);
        Assert.Contains(bob.UserId, me.Friends);
        SceneManager.Instance.SwitchBackState(); // the header's back button
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_FRIEND_FULL_LIST && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        Info(carol.UserId);
        game.Tap("OnRemoveFriend");
        ShopTests.Dialog<DialogConfirmNewTypeViewModel>(game);
        ShopTests.Ok(game);
        Assert.True(game.RunUntil(g => !me.Friends.Contains(carol.UserId), 600));
        Assert.DoesNotContain(me.UserId, carol.Friends);
        while (game.TopDialog != null) ShopTests.Ok(game);
        ShopTests.Home(game);
    }

    [Fact]
    public void InviteFriendsSharesTheInvitation()
    {
        string customerId = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().CustomerId;
        int before = SocialBinding.Shared.Count;
        ShopTests.Footer(game, 5, ContextEnum.SCENE_FRIEND);
        ShopTests.Screen(game, "BtnInviteFriend:SwitchNow", ContextEnum.SCENE_INVITE_FRIEND);
        game.Tap("OnTwitterClick");
        game.RunUntilIdle();
        Assert.Equal("twitter", SocialBinding.Shared.Last().Network);
        Assert.EndsWith(customerId, SocialBinding.Shared.Last().Message);
        game.Tap("OnCopyClick");
        ShopTests.Dialog<DialogInviteFriendViewModel>(game);
        game.Tap("OnLineClick");
        game.RunUntilIdle();
        Assert.Equal(before + 2, SocialBinding.Shared.Count);
        Assert.Equal("line", SocialBinding.Shared.Last().Network);
        Assert.Contains(customerId, SocialBinding.Shared.Last().Message);
        game.Tap("ClickBack");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        ShopTests.Home(game);
    }

    // Good-job votes: Dave, a friend who played just now with a water leader, helps in stage 1-1, won with AUTO as the
    // quest test does; on the good-job screen the player votes for him: the stand-in keeps the vote for Dave and the
    // game shows his new count. Dave's vote for the player comes over the game's notification socket (InfoWSService),
    // which fetches the player's profile with the count. The screen's own way back leads to My Page.
    [Fact]
    public void GoodJobVoteGoesToTheHelpersOwner()
    {
        GameServer.State st = game.Server.State;
        GameServer.User me = st.FindUser(CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id);
        GameServer.User dave = Register("Dave", "900000031");
        lock (st.SyncRoot)
        {
            JsonObject info = JsonNode.Parse(dave.GetRecord("UserInfo", dave.UserId)).AsObject(), leader = JsonNode.Parse(dave.GetRecord("UserMonster", dave.UserId + "-65")).AsObject();
            info["monster_leader_id"] = dave.UserId + "-65";
            info["last_play_date"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            leader["level"] = 30;
            leader["active_skill_list"] = JsonNode.Parse("[{\"id\":\"1002\",\"num\":12},{\"id\":\"1101\",\"num\":8},{\"id\":\"1102\",\"num\":4}]");
            dave.SetRecord("UserInfo", dave.UserId, info.ToJsonString());
            dave.SetRecord("UserMonster", dave.UserId + "-65", leader.ToJsonString());
            dave.Friends.Add(me.UserId);
            me.Friends.Add(dave.UserId);
        }
        SyncUserFriend.Sync(); // the friend sync of the next login, then its friends' profiles (SyncViewModel.UpdateUserInfoCommon)
        Assert.True(game.RunUntil(g => Local(dave.UserId) != null && Local(dave.UserId).FriendStatusType == FriendStatusTypeEnum.FRIEND, 600));
        Loom.Current.StartCoroutine(UserInfoService.GetUserInfoCommon(() => { }, (r, e) => { }, SF.Get<UserInfoCommonService>().GetAllUserId(SF.Get<UserFriendService>().GetListFriendId())));
        Assert.True(game.RunUntil(g => CRUDFactory.GetCRUDByModel<AppData.UserInfoCommon>().FindById(dave.UserId)?.Leader != null, 600));

        QuestTests.OpenQuests(game, "OnNormalClick", ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);
        game.Tap("AreaList/000000[0]:OnClickArea"); // area 1's row: completed by QuestTests, so the list chose no area
        game.RunUntilIdle();
        QuestTests.SetStamina(10);
        CRUD<AppData.UserInfo> users = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_HELPER_SELECTION && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        SortHelperController row = ((SceneHelperSelectionViewModel)game.CurrentScreen).HelperListControl.First(c => ((AppData.UserInfoCommon)c.DataInstance).Id == dave.UserId);
        game.Tap("OnHelperItemClick", row);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_SELECT_TEAM && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        game.Tap("OnConfirmSelectTeam");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 6000));
        Tutorial.AutoBattle(game);
        game.RunUntilIdle();
        if (game.TopDialog is DialogTipsBattleViewModel) game.Tap("OnTapScreen"); // 1-1 cleared before (QuestTests): the win tip
        else
        {
            game.Tap("OnScreenTab"); // the first clear of 1-1: the tutorial's step
            Assert.True(game.RunUntil(g => g.TopDialog is DialogTutorialAViewModel && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 3000));
            game.RunUntilIdle();
            game.Tap("OnOKClick");
        }
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_QUEST_REWARD && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 6000));
        game.RunUntilIdle();
        SceneQuestRewardViewModel reward = (SceneQuestRewardViewModel)game.CurrentScreen;
        for (int i = 0; i < 10 && game.CurrentScreenEnum == ContextEnum.SCENE_QUEST_REWARD; i++)
        {
            TryTap(reward.ShowUserReward ? "monsterRewardController:OnTabScreen" : "OnTabScreen"); // the user reward panel takes the taps once shown
            game.RunUntilIdle();
        }
        Assert.Equal(ContextEnum.SCENE_GOOD_JOB_SINGLE, game.CurrentScreenEnum);

        GoodjobMemberController vote = game.CurrentScreen.GetComponentInChildren<GoodjobMemberController>();
        game.Tap("Helper:OnClickVoteGoodJob");
        Assert.True(game.RunUntil(g => vote.VoteGoodjob && vote.GoodjobNum == 1, 600));
        lock (st.SyncRoot) Assert.Equal(new[] { me.UserId }, dave.GoodJobVoters);

        int mine = users.FindOne().GoodJob;
        Call(dave, "/api/goodjob/go", new JsonObject { ["friend_id"] = me.UserId, ["action"] = "ADD" });
        Assert.True(game.RunUntil(g => users.FindOne().GoodJob == mine + 1, 600));

        game.Tap("OnFinishQuest"); // the game's own way back, which clears the battle's objects
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 3000));
        game.RunUntilIdle();
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
    }

    void TryTap(string path, params object[] args) { try { game.Tap(path, args); } catch (Exception) { } }

    // Bob's client on the rental socket: one RentalPackage a frame.
    static void Send(ClientWebSocket ws, Rentalprotobuf.RentalPackage.MessageCode type, byte[] msg)
    {
        byte[] pack = Rentalprotobuf.RentalPackage.SerializeToBytes(new Rentalprotobuf.RentalPackage { Type = type, Msg = msg, Version = 1 });
        ws.SendAsync(new ArraySegment<byte>(pack), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
    }

    static Rentalprotobuf.RentalPackage Receive(ClientWebSocket ws)
    {
        byte[] buf = new byte[65536];
        WebSocketReceiveResult r = ws.ReceiveAsync(new ArraySegment<byte>(buf), new CancellationTokenSource(10000).Token).Result;
        return Rentalprotobuf.RentalPackage.Deserialize(buf.Take(r.Count).ToArray());
    }

    // The lend screen's box: the player taps the monster's icon.
    void LendFromBox(string monsterId)
    {
        ShopTests.Screen(game, "OnClickMonsterForRelase", ContextEnum.SCENE_MONSTER_RENTAL_FOR_RELEASE);
        while (game.TopDialog != null) ShopTests.Ok(game); // the first-rental location notice
        MonsterBoxViewModel box = ((MonsterRentalSelectForLease)game.CurrentScreen).mainController;
        Assert.True(game.RunUntil(g => box.monsterListMain.Any(i => i.UserMonster.Id == monsterId), 600));
        box.OnClickMonster(box.monsterListMain.First(i => i.UserMonster.Id == monsterId));
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_RENTAL_GPS && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
    }

    [Fact]
    public void RentalLendsToANearbyUserAndBorrowsFromOne()
    {
        GameServer.User bob = Register("Bob", "900000012");
        bob.Token = Guid.NewGuid().ToString("N");
        AppData.UserMonster lent = MonsterService.CreateNewUserMonster(CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindById("1001"));
        MonsterService.SaveNewUserMonsterFromList(new System.Collections.Generic.List<AppData.UserMonster> { lent }, false, false);
        ShopTests.Footer(game, 2, ContextEnum.SCENE_MONSTER_MENU);
        ShopTests.Screen(game, "OnRentalClick", ContextEnum.SCENE_MONSTER_RENTAL);
        if (game.TopDialog is DialogWebViewViewModel) game.Tap("ClickBack"); // the rental help on the first visit
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));

        // Location off: the game's GPS message, back to the hub, nothing lent.
        UnityEngine.Input.location.isEnabledByUser = false;
        LendFromBox(lent.Id);
        ShopTests.Dialog<DialogGPSErrViewModel>(game);
        ShopTests.Ok(game);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_RENTAL && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        Assert.Equal(RentalStatusTypeEnum.NONE, lent.RentalStatusType);

        // Location on: the monster waits in a session; Bob, 50 m away, finds it, joins and accepts.
        UnityEngine.Input.location.isEnabledByUser = true;
        UnityEngine.Input.location.lastData = new UnityEngine.LocationInfo { latitude = 35.6812f, longitude = 139.7671f };
        try
        {
            LendFromBox(lent.Id);
            Assert.True(game.RunUntil(g => ((MonsterRentalGPS)g.CurrentScreen).IsWaiting, 600));
        }
        finally { UnityEngine.Input.location.isEnabledByUser = false; }
        using (ClientWebSocket ws = new ClientWebSocket())
        {
            ws.ConnectAsync(new Uri(game.Server.Url.Replace("http", "ws") + "/ws/protobuf/rental/connect?token=" + bob.Token + "&user_name=Bob"), CancellationToken.None).Wait();
            Send(ws, Rentalprotobuf.RentalPackage.MessageCode.SEARCH_RENTAL, Rentalprotobuf.SearchRentalMsg.SerializeToBytes(new Rentalprotobuf.SearchRentalMsg { Lat = 35.6815, Lng = 139.7675 }));
            Rentalprotobuf.RentalPackage found = Receive(ws);
            Assert.Equal(Rentalprotobuf.RentalPackage.MessageCode.SEARCH_RESULT, found.Type);
            Rentalprotobuf.RentalSession session = Rentalprotobuf.SearchRentalResultMsg.Deserialize(found.Msg).Sessions.Single();
            Assert.Equal(lent.Id, RentalHelper.GetUserMonsterHelperByDes(session.UserMonster.CustomData).Id);

            RentalHelperProto.UserInfoCommon me = new RentalHelperProto.UserInfoCommon { Id = bob.UserId, NickName = "Bob", FriendMonster = new RentalHelperProto.UserMonster { Id = bob.UserId + "-61", MonsterId = "61", Level = 1 } };
            Send(ws, Rentalprotobuf.RentalPackage.MessageCode.JOIN_SESSION, Rentalprotobuf.JoinSessionMsg.SerializeToBytes(new Rentalprotobuf.JoinSessionMsg { SessionId = session.Id, RentUser = new Rentalprotobuf.User { Name = "Bob", CustomData = RentalHelperProto.UserInfoCommon.SerializeToBytes(me) } }));
            Assert.Equal(Rentalprotobuf.RentalPackage.MessageCode.ACCEPT_JOIN, Receive(ws).Type);
            Send(ws, Rentalprotobuf.RentalPackage.MessageCode.ACCEPT_RENTAL, new byte[0]);

            // The player sees Bob on the confirm screen and agrees: the rental is done on both sides.
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_HOST && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
            Assert.Equal("Bob", ((MonsterRentalConfirmHostViewModel)game.CurrentScreen).Host.ClientInfoObj.NickName);
            game.Tap("OnClickButtonAgree");
            Assert.Equal(Rentalprotobuf.RentalPackage.MessageCode.FINISH_SESSION, Receive(ws).Type);
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ANIMATION_RENTAL, 600));
            AppData.UserLease lease = CRUDFactory.GetCRUDByModel<AppData.UserLease>().FindById(session.Id);
            Assert.Equal(bob.UserId, lease.UserRentId);
            Assert.Equal(lent.Id, lease.UserMonsterId);
            Assert.Equal(RentalStatusTypeEnum.BE_RENTAL, lent.RentalStatusType);
            GameServer.RentalRecord record = game.Server.State.Rentals.Single(r => r.SessionId == session.Id);
            Assert.Equal(bob.UserId, record.GuestUserId);
            Assert.Equal(record.RentalAt, lease.RentalDate);
        }
        game.Tap("OnWaitForNextScene"); // the animation's end
        ShopTests.Dialog<DialogMonsterRentalSuccessHostViewModel>(game);
        ShopTests.Ok(game);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_RENTAL && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        Assert.True(game.RunUntil(g => ((MonsterRentalViewModel)g.CurrentScreen).AmoMonsterRental == 1, 300));

        // Borrowing: Bob lends his monster nearby; the player finds it in the search list, joins and agrees.
        RentalHelperProto.UserMonster his = new RentalHelperProto.UserMonster { Id = bob.UserId + "-61", MonsterId = "61", Level = 1 };
        using (ClientWebSocket ws = new ClientWebSocket())
        {
            ws.ConnectAsync(new Uri(game.Server.Url.Replace("http", "ws") + "/ws/protobuf/rental/connect?token=" + bob.Token + "&user_name=Bob"), CancellationToken.None).Wait();
            RentalHelperProto.UserInfoCommon bobInfo = new RentalHelperProto.UserInfoCommon { Id = bob.UserId, NickName = "Bob", FriendMonster = his };
            Send(ws, Rentalprotobuf.RentalPackage.MessageCode.CREATE_SESSION, Rentalprotobuf.CreateSessionMsg.SerializeToBytes(new Rentalprotobuf.CreateSessionMsg
            {
                UserMonster = new Rentalprotobuf.UserMonster { CustomData = RentalHelperProto.UserMonster.SerializeToBytes(his) },
                UserCustomData = RentalHelperProto.UserInfoCommon.SerializeToBytes(bobInfo), MonsterId = "61", Lat = 35.6815, Lng = 139.7675,
            }));
            Assert.Equal(Rentalprotobuf.RentalPackage.MessageCode.SESSION_INFO, Receive(ws).Type);
            UnityEngine.Input.location.isEnabledByUser = true;
            try { ShopTests.Screen(game, "OnClickForRental", ContextEnum.SCENE_MONSTER_SEARCH_RENTAL_LIST_GUEST); }
            finally { UnityEngine.Input.location.isEnabledByUser = false; }
            MonsterSearchRentalListGuestViewModel list = (MonsterSearchRentalListGuestViewModel)game.CurrentScreen;
            Assert.True(game.RunUntil(g => list.listHostInfo.Count == 1, 600));
            Assert.Equal("Bob", list.listHostInfo[0].UserInfoCommon.NickName);
            Foundation.Databinding.View.BindingContext row = new UnityEngine.GameObject("row").AddComponent<Foundation.Databinding.View.BindingContext>();
            row.DataInstance = list.listHostInfo[0];
            game.Tap("OnClickJoint", row);
            Assert.Equal(Rentalprotobuf.RentalPackage.MessageCode.JOIN_SESSION, Receive(ws).Type);
            Send(ws, Rentalprotobuf.RentalPackage.MessageCode.ACCEPT_RENTAL, new byte[0]);
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_GUEST && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
            // The lender's profile, held on the confirm screen, and back to it.
            game.Tap("OnHoldIconUser");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_RENTAL_GUEST_INFO && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
            Assert.Equal("Bob", ((SceneMonsterRentalGuestInfo)game.CurrentScreen).UserName);
            game.Tap("TopHeader:BackClick");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_RENTAL_CONFIRM_GUEST && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
            game.Tap("OnClickButtonAgree");
            Assert.Equal(Rentalprotobuf.RentalPackage.MessageCode.FINISH_SESSION, Receive(ws).Type);
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ANIMATION_RENTAL, 600));
        }
        AppData.UserRental rental = SF.Get<RentalService>().GetUserRetalIsRental();
        Assert.Equal(his.Id, rental.UserMonsterId);
        Assert.Equal(bob.UserId, rental.UserLeaseId);
        Assert.Contains(game.Server.State.Rentals, r => r.SessionId == rental.Id && r.HostUserId == bob.UserId);
        game.Tap("OnWaitForNextScene");
        ShopTests.Dialog<DialogMonsterRentalSuccessGuestViewModel>(game);
        ShopTests.Ok(game);
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_RENTAL && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, 600));
        Assert.True(((MonsterRentalViewModel)game.CurrentScreen).IsRental);

        // Returned by hand: the rental ends, and Bob, its lender, gets his lease back ended.
        game.Tap("OnClickForReturn");
        ShopTests.Dialog<DialogMonsterRentalMonsterReturnViewModel>(game);
        game.Tap("OnClickYes");
        Assert.True(game.RunUntil(g => !((MonsterRentalViewModel)g.CurrentScreen).IsRental, 600));
        lock (game.Server.State.SyncRoot) Assert.Contains(bob.ServerRecords, r => r.Type == "UserLease" && r.Id == rental.Id && r.Data.Contains("\"RELEASE\""));

        // Bob gives the player's monster back: the game's 15-second sync, while she stays on the rental screen, ends her
        // lease (her lent count drops); My Page shows the player, its lender, the return.
        string lentSession;
        lock (game.Server.State.SyncRoot) lentSession = game.Server.State.Rentals.Single(r => r.GuestUserId == bob.UserId && !r.Released).SessionId;
        Call(bob, "/api/userrental/release", new JsonObject { ["session_id"] = lentSession, ["rental_data"] = "" });
        Assert.True(game.RunUntil(g => ((MonsterRentalViewModel)g.CurrentScreen).AmoMonsterRental == 0, 600));
        ShopTests.Footer(game, 1, ContextEnum.SCENE_MYPAGE);
        Assert.Equal("Bob", ShopTests.Dialog<DialogMonsterRentalMonsterReturnCompleteViewModel>(game).UserName);
        ShopTests.Ok(game);
        Assert.Equal(RentalStatusTypeEnum.NONE, lent.RentalStatusType); // the lease ended: the monster is the player's again
        ShopTests.Home(game);
    }

    // A friend the friend sync brings (as at login) before the game has fetched his profile: his info opens, with the
    // profile empty, and he can be removed.
    [Fact]
    public void FriendInfoOpensBeforeTheProfileIsFetched()
    {
        GameServer.User me = game.Server.State.FindUser(CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id);
        GameServer.User erin = Register("Erin", "900000041");
        lock (game.Server.State.SyncRoot) { erin.Friends.Add(me.UserId); me.Friends.Add(erin.UserId); }
        SyncUserFriend.Sync();
        Assert.True(game.RunUntil(g => Local(erin.UserId) != null && Local(erin.UserId).FriendStatusType == FriendStatusTypeEnum.FRIEND, 600));
        Assert.Null(Local(erin.UserId).UserCommon);

        ShopTests.Footer(game, 5, ContextEnum.SCENE_FRIEND);
        ShopTests.Screen(game, "BtnFriendList:SwitchNow", ContextEnum.SCENE_FRIEND_FULL_LIST);
        Assert.True(game.RunUntil(g => ((FriendListController)g.CurrentScreen).FriendListControl.Exists(r => r.CurFriendInfo.Id == erin.UserId), 600)); // his row shows
        Info(erin.UserId);
        Assert.Equal(erin.UserId, ((SceneFriendInfoViewModel)game.CurrentScreen).userFriend.Id);
        game.Tap("OnRemoveFriend");
        ShopTests.Dialog<DialogConfirmNewTypeViewModel>(game);
        ShopTests.Ok(game);
        Assert.True(game.RunUntil(g => !me.Friends.Contains(erin.UserId), 600));
        while (game.TopDialog != null) ShopTests.Ok(game);
        ShopTests.Home(game);
    }
}
