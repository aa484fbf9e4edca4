using System;
using System.IO;
using Host;
using Xunit;

// One game for all the job tests, started as the host starts it: START_GAME, the title, terms accepted, registration,
// sync, the first-run tutorial played by the player's taps (Tutorial.Play: its battle, reward, gacha and nickname,
// the first guide), the guided evolution mission (MissionTests.GuidedEvolution), and My Page. Each job test starts from My Page and goes back to it.
public sealed class GameFixture : IDisposable
{
    public GameHost Game { get; private set; }
    public string DataDir { get; private set; }

    public GameFixture()
    {
        DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
        Game = GameHost.Start(DataDir, null, line => { });
        Assert.True(Game.RunUntil(g => g.SceneName == RealSceneDefine.TITLE, 600));
        Game.RunUntilIdle();
        Game.Tap("TitleContentHandle:OnConfirmTnc", "true");
        Tutorial.Play(Game);
        Game.RunUntilIdle();
        new MissionTests(this).GuidedEvolution();
    }

    public void Dispose()
    {
        Game.Dispose();
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
