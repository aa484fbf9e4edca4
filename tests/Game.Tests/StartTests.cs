using System.IO;
using System.Linq;
using Host;
using Xunit;

// The start as the host runs it: START_GAME, the title, terms accepted, registration on the server stand-in, sync,
// and the first-run tutorial opening its battle screen with the registered user's data stored on the device.
public class StartTests
{
    [Fact]
    public void FirstStartRegistersAndOpensTheTutorialBattle()
    {
        string dir = Path.Combine(Path.GetTempPath(), "game-start-test-" + Path.GetRandomFileName());
        using (GameHost game = GameHost.Start(dir, null, line => { }))
        {
            Assert.True(game.RunUntil(g => g.SceneName == RealSceneDefine.TITLE, 600));
            game.RunUntilIdle();
            game.Tap("TitleContentHandle:OnConfirmTnc", "true");
            Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE, 3000));

            GameServer.User user = game.Server.State.Users.Values.Single();
            AppData.UserInfo info = CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindById(user.UserId);
            Assert.Equal(user.Nickname, info.Nickname);
            Assert.Equal(RealSceneDefine.MY_PAGE, game.SceneName);
        }
    }
}
