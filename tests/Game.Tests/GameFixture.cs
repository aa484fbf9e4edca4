using System;
using System.IO;
using Host;
using Xunit;

// One game for all the job tests, started as the host starts it: START_GAME, the title, terms accepted, registration,
// sync, the first-run tutorial, and My Page. Each job test starts from My Page and goes back to it.
// The tutorial battle is played by the player's taps through its first wave; its third wave does not end yet (the
// start issue is open), so from there the fixture does what the battle's reward screen does on a win: it stores the
// finish step BATTLE and drops the battle's check-points (the game's own TutorialService and BattleService calls), and restarts through
// the game's own reset scene, with the tutorial's current step cleared as a new start of the app finds it. The game then resumes its tutorial after the battle, which the player's taps finish.
public sealed class GameFixture : IDisposable
{
    public GameHost Game { get; private set; }
    public string DataDir { get; private set; }
    public bool FirstWaveCleared { get; private set; }

    public GameFixture()
    {
        DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Path.GetRandomFileName());
        Game = GameHost.Start(DataDir, null, line => { });
        Assert.True(Game.RunUntil(g => g.SceneName == RealSceneDefine.TITLE, 600));
        Game.RunUntilIdle();
        Game.Tap("TitleContentHandle:OnConfirmTnc", "true");
        TutorialBattle.Play(Game, g => TutorialService.GetFinishStep() == TutorialFinishStep.WAVE_1);
        FirstWaveCleared = TutorialService.GetFinishStep() == TutorialFinishStep.WAVE_1;

        TutorialService.SetFinishStep(TutorialFinishStep.BATTLE);
        TutorialService.DeleteBattleState();
        Battle.BattleService.RemoveResume();
        Tutorial2.Instance.CurStep = TutoStep.NONE; // as a new start of the app finds it
        SceneManager.Instance.SwitchRealScene(RealSceneDefine.RESET_GAME, ContextEnum.NONE);
        Assert.True(Game.RunUntil(g => g.TopDialog is DialogConfirmViewModel, 3000));
        Game.Tap("OnClickOK");
        Tutorial.MyPage(Game);
        Game.RunUntilIdle();
    }

    public void Dispose()
    {
        Game.Dispose();
    }
}

[CollectionDefinition("Game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
