using System.Linq;
using System.Text.Json.Nodes;
using Host;
using Xunit;

// Friends from My Page with other users the server stand-in knows (registered on its state; their own calls go
// through the stand-in's API handlers): search by ID and request, a second request refused with the game's message,
// accept a request, favourite, info and remove.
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
        GameServer.User u = new GameServer.User { UserId = System.Guid.NewGuid().ToString("N").Substring(0, 24), Nickname = nickname, RegisterDate = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() };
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
}
