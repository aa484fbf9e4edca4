using System.Linq;
using Host;
using Xunit;

// The start as the host runs it (GameFixture): the title, registration on the server stand-in, sync, the tutorial,
// the first guide, and My Page showing the registered user's data stored on the device.
[Collection("Game")]
public class StartTests
{
    readonly GameHost game;
    readonly GameFixture fixture;

    public StartTests(GameFixture fixture) { this.fixture = fixture; game = fixture.Game; }

    [Fact]
    public void FirstStartRegistersAndReachesMyPage()
    {
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        // The player is the first user registered (other tests register rivals and guild members later).
        GameServer.User user = game.Server.State.Users.Values.OrderBy(u => u.UserId).First();
        AppData.UserInfo info = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindById(user.UserId);
        Assert.Equal(user.Nickname, info.Nickname);
        Assert.Equal(RealSceneDefine.MY_PAGE, game.SceneName);
        // The tutorial battle was won by the battle's rules (its co-op summon ends the third wave), and the tutorial's
        // steps after it (reward, gacha, new monster, nickname) marked it finished.
        Assert.True(TutorialManager.IsFinishTutorial);
        Assert.Equal(TutorialFinishStep.END, TutorialService.GetFinishStep());
        // The tutorial stage's first clear registered the player with the app's version and gave the master's diamonds
        // (less the tutorial gacha's price), kept in the server's copy; the guides of that version are the player's.
        var copy = System.Text.Json.Nodes.JsonNode.Parse(user.GetRecord("UserInfo", user.UserId));
        Assert.Equal(("3.2.0", 50 - 5), ((string)copy["app_version"], int.Parse((string)copy["diamond_free"])));
        Assert.NotNull(SF.Get<MissionService>().GetUserMission("9301")); // done since by the fixture (MissionTests)
    }

    // The start's resource download (ResourceService.FetchResource): a fetch whose list holds nothing to download ends,
    // and the next fetch is not kept waiting at its entry by it.
    [Fact]
    public void FetchWithNothingToDownloadLetsTheNextFetchEnd()
    {
        int ended = 0;
        System.Collections.IEnumerator Fetch()
        {
            yield return Loom.Current.StartCoroutine(ResourceService.FetchResource(new System.Collections.Generic.List<AppData.MasterResource>(), ResourceService.DownloadStepType.NONE));
            ended++;
        }
        Loom.Current.StartCoroutine(Fetch());
        Assert.True(game.RunUntil(g => ended == 1, 300));
        Loom.Current.StartCoroutine(Fetch());
        Assert.True(game.RunUntil(g => ended == 2, 300));
        game.RunUntilIdle();
    }

    // The master sync asks the server again for every empty master table (StorageManager.GetEmptyMasterDataModels): a
    // table that does not exist yet is asked for too, and the tables after it still are.
    [Fact]
    public void MasterSync_MissingTableAndTheEmptyOnesAfterItAreAskedFor()
    {
        var empty = StorageManager.GetEmptyMasterDataModels();
        Assert.True(empty.Count > 1);
        StorageManager.SqlDB(false).ExecuteNonQuery("DROP TABLE " + empty[0] + ";");
        try
        {
            Assert.Equal(empty, StorageManager.GetEmptyMasterDataModels());
        }
        finally
        {
            StorageManager.CreateTableIfNotExist(empty[0], false);
        }
    }

    // The start's resource list sync (ResourceService.FetchMetaResource): a segment that fails to parse (here one
    // without its data list) reaches the caller's error handler, and its retry fetches the segment again and ends.
    [Fact]
    public void MetaResourceSync_SegmentFailsToParse_CallerHearsTheErrorAndRetries()
    {
        const string path = "/api/data/sync_resource";
        GameServer.ApiHandler served = game.Server.HandlerOf(path);
        game.Server.Map(path, call => GameServer.Envelope.Ok(call, new System.Text.Json.Nodes.JsonObject { ["end_of_data"] = true }), GameServer.Access.Token, alwaysEncrypt: true);
        bool done = false;
        Error? error = null;
        try
        {
            Loom.Current.StartCoroutine(ResourceService.FetchMetaResource(() => done = true, (resume, e, message) =>
            {
                error = e;
                game.Server.Map(path, served, GameServer.Access.Token, alwaysEncrypt: true);
                resume();
            }, (item, total) => { }));
            Assert.True(game.RunUntil(g => done, 600));
        }
        finally { game.Server.Map(path, served, GameServer.Access.Token, alwaysEncrypt: true); }
        Assert.Equal(Error.INVALID_DATA, error);
        game.RunUntilIdle();
    }
}
