using System.Linq;
using Host;
using Xunit;

// Arena rankings from My Page, as the player taps them: the battle button, the arena (no season running, so the game
// opens the last season's ranking). The rows and the player's totals come from the results the server stand-in holds.
[Collection("Game")]
public class ArenaTests
{
    readonly GameHost game;

    public ArenaTests(GameFixture fixture) { game = fixture.Game; }

    [Fact]
    public void LastSeasonRankingFromResults()
    {
        GameServer.State st = game.Server.State;
        string me = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindOne().Id;
        lock (st.SyncRoot)
        {
            GameServer.User rival = st.Users.Values.FirstOrDefault(u => u.Nickname == "Carol") ?? st.Register("Carol", "carol-key", null, "carol-register");
            st.ArenaRecords[me + "/7"] = new GameServer.ArenaSeasonRecord { UserId = me, SeasonId = "7", Point = 45, BestPoint = 60, Win = 3, Lose = 1 };
            st.ArenaRecords[rival.UserId + "/7"] = new GameServer.ArenaSeasonRecord { UserId = rival.UserId, SeasonId = "7", Point = 90, BestPoint = 90, Win = 4 };
        }

        game.Tap("OnPanelBattleClick");
        Assert.True(game.RunUntil(g => g.TopDialog is DialogBattleViewModel, 600));
        game.Tap("OnSelectGachiMode");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_ARENA_RANKING, 3000));
        game.RunUntilIdle();
        while (game.TopDialog is DialogWebViewViewModel) { game.Tap("ClickBack"); game.RunUntilIdle(); }
        SceneArenaRankingViewModel ranking = (SceneArenaRankingViewModel)game.CurrentScreen;
        Assert.Equal("7", ranking.SeasonGetData);
        Assert.True(game.RunUntil(g => ranking.lstUserRanking.Count == 2, 600));
        Assert.Equal(new[] { 1, 2 }, ranking.lstUserRanking.Select(r => r.ArenaRank));
        Assert.Equal(me, ranking.lstUserRanking[1].UserInfo.Id);
        Assert.Equal(45, ranking.lstUserRanking[1].CurrentRankPoint);

        SF.Get<ArenaService>().GetArenaAchievement();
        Assert.True(game.RunUntil(g => SF.Get<AchievementService>().FindOne().ArenaTotalWin == 3, 600));

        game.Tap("OnClickBack");
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 3000));
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.RunUntilIdle();
    }
}
