using System.Linq;
using Host;
using Xunit;

// The start as the host runs it (GameFixture): the title, registration on the server stand-in, sync, the tutorial,
// and My Page showing the registered user's data stored on the device.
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
    }
}
