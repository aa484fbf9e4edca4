/*
 * Drives the menu's profile, option, serial-code and stamp screens through the shared game host
 * the way a player would: it taps footer buttons and named handlers, then runs the host until idle
 * so queued scene changes, dialogs and server replies settle before each assertion. Results are
 * checked on both sides, in the server state the host exposes and in the local records read
 * through CRUDFactory. Each test ends on My Page, so the game shared by the "Game" collection is
 * left where the next test expects it.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// The menu's profile and settings jobs: change nickname and the option screens (sound, notifications,
// frame rate), reached from the footer's menu button as the player taps them.
[Collection("Game")]
public class SettingsTests
{
    readonly GameHost game;

    /// <summary>
    /// All tests in the collection get the same running host from the fixture, so state left by one
    /// test carries into the next.
    /// </summary>
    public SettingsTests(GameFixture fixture) { game = fixture.Game; }

    /// <summary>
    /// Single throws unless exactly one FooterButton has this index, which fails the test; index 0
    /// leads to the home menu and 1 to My Page, as the asserts show.
    /// </summary>
    void Footer(int index)
    {
        Object.FindObjectsOfType<FooterButton>().Single(b => b.IndexButton == index).SwitchScene();
        game.RunUntilIdle();
    }

    /// <summary>
    /// Always starts from the footer, so it works from whatever screen an earlier step left open.
    /// </summary>
    void OpenFromMenu(string button, ContextEnum screen)
    {
        Footer(0);
        Assert.Equal(ContextEnum.SCENE_HOME_MENU, game.CurrentScreenEnum);
        game.Tap(button + ":SwitchNow");
        game.RunUntilIdle();
        Assert.Equal(screen, game.CurrentScreenEnum);
    }

    /// <summary>
    /// Fails with a cast error if the top dialog is another kind, and with a null reference if no
    /// dialog is open.
    /// </summary>
    string DialogTitle() { return ((DialogMessageViewModel)game.TopDialog).Title; }

    [Fact]
    public void ChangeNickNameRejectsEmptyThenRenames()
    {
        OpenFromMenu("btnChangeNickName", ContextEnum.SCENE_CHANGE_NICK_NAME);
        GameServer.User user = game.Server.State.Users.Values.OrderBy(u => u.UserId).First(); // the player: registered first
        // Kept to prove that neither refused attempt touches the server's name.
        string before = user.Nickname;

        // The field is still empty here, so OK submits an empty name and the game answers with
        // NICKNAME_EMPTY without calling the server.
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Assert.Equal(GameDefine.NICKNAME_EMPTY, DialogTitle());
        Assert.Equal(before, user.Nickname);
        // Closes the message so the next taps reach the nickname screen again.
        game.Tap("OnClickOK");
        game.RunUntilIdle();

        // A name holding one of the server's banned words: change_nickname refuses it (1004), the game's message.
        game.Server.State.AddNotGoodWords("dummkopf");
        game.Tap("inputFieldNickName:set_text", "Dummkopf99");
        game.Tap("OnClickOK");
        // Waits up to its limit of 600 because this refusal comes back from the server; RunUntil
        // returns false if no message dialog appears.
        Assert.True(game.RunUntil(g => g.TopDialog is DialogMessageViewModel, 600));
        Assert.Equal(GameDefine.NICKNAME_NOT_GOOD_WORD, DialogTitle());
        Assert.Equal(before, user.Nickname);
        game.Tap("OnClickOK");
        game.RunUntilIdle();

        game.Tap("inputFieldNickName:set_text", "Bobby");
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Assert.Equal(GameDefine.NICKNAME_SUCCESS, DialogTitle());
        Assert.Equal("Bobby", user.Nickname);
        // The new name must also reach the local UserInfo row with the same id.
        Assert.Equal("Bobby", CRUDFactory.GetCRUDByModel<AppData.UserInfo>().FindById(user.UserId).Nickname);
        game.Tap("OnClickOK");
        game.RunUntilIdle();

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        Assert.Null(game.TopDialog);
    }

    [Fact]
    public void OptionScreensStoreSoundNotifyAndFrameRate()
    {
        OpenFromMenu("btnOption", ContextEnum.SCENE_OPTION_MENU_LIST);
        game.Tap("OnClickSound");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_OPTION_SOUND, game.CurrentScreenEnum);
        game.Tap("set_MusicBackground", "3");
        game.Tap("set_SoundEffect", "5");
        // The background volume is applied at once, before anything is stored.
        Assert.Equal(3f, SoundEnum.userBGMVol);

        OpenFromMenu("btnOption", ContextEnum.SCENE_OPTION_MENU_LIST);
        game.Tap("OnClickNotify");
        game.RunUntilIdle();
        // Writing the negation proves a change whatever value earlier tests left.
        bool alertEvent = SF.Get<UserOptionService>().GetUserOption().IsAlertEvent;
        game.Tap("set_IsAlertEvent", (!alertEvent).ToString());

        OpenFromMenu("btnOption", ContextEnum.SCENE_OPTION_MENU_LIST);
        game.Tap("OnClickFPS");
        game.RunUntilIdle();
        // Option 1 gives 30 fps and is saved as index 1 under DefaultFPS; the fallback of 3 makes
        // a missing key fail the check.
        game.Tap("OnSelectFPS", "1");
        Assert.Equal(30, Application.targetFrameRate);
        Assert.Equal(1, PlayerPrefs.GetInt("DefaultFPS", 3));

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
        // Read after leaving the option screens, this one stored row must hold all three values
        // set on different screens.
        AppData.UserOption stored = CRUDFactory.GetCRUDByModel<AppData.UserOption>().FindOne();
        Assert.Equal(3f, stored.MusicBackground);
        Assert.Equal(5f, stored.SoundEffect);
        Assert.Equal(!alertEvent, stored.IsAlertEvent);
    }
    [Fact]
    public void SerialCodeRedeemsOnceAndCampaignResultShowsMessage()
    {
        game.Server.State.AddSerialCode("SPRING-2026");
        var results = new System.Collections.Generic.List<SerialCodeService.SerialCodeResult>();
        SerialCodeService service = SF.Get<SerialCodeService>();
        service.GetSerialCode("SPRING-2026", r => results.Add(r));
        // Waits up to 600 for the server's answer to the first redeem.
        Assert.True(game.RunUntil(g => results.Count == 1, 600));
        Assert.Equal(global::BusinessResult.SUCCESS, results[0].result);
        service.GetSerialCode("SPRING-2026", r => results.Add(r));
        game.RunUntilIdle();
        Assert.Equal(global::BusinessResult.FAIL, results[1].result);
        // The same code a second time fails with 3003, and the server keeps a single redeemer.
        Assert.Equal(3003, results[1].errorCode);
        Assert.Single(game.Server.State.SerialCodes["SPRING-2026"].RedeemedBy);
        // Closes every dialog the two redeems left, however many there are.
        while (game.TopDialog != null) { game.Tap("OnClickOK"); game.RunUntilIdle(); }

        // The campaign page opens from the menu; its result comes back through SceneManager.DidReceiveCampaignCode.
        Footer(0);
        game.Tap("OnCampaignClick");
        // Only the prefix is checked, so whatever the game appends to the campaign URL does not
        // matter.
        Assert.Contains(Application.OpenedUrls, u => u.StartsWith(SettingHelper.GetCampaignWebURL()));
        // Passes in the same error code the second redeem returned, and the game shows
        // TITLE_USED_CODE_CAMPAING.
        SceneManager.Instance.DidReceiveCampaignCode("app://campaign?type=serialcode&error_code=3003");
        game.RunUntilIdle();
        Assert.Equal(GameDefine.TITLE_USED_CODE_CAMPAING, DialogTitle());
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
    // Chat stamps: the seven default stamps fill the slots at sync; a stamp whose period has ended is announced and
    // removed when the editor opens; moving a slotted stamp to an empty slot is stored.
    [Fact]
    public void StampEditorRemovesExpiredAndMovesStamp()
    {
        Footer(0);
        game.Tap("OnClickEditStamp");
        game.RunUntilIdle();
        Assert.Equal("7", ((DialogStampExpireViewModel)game.TopDialog).MasterStamp.Id);
        game.Tap("OnClickOK");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_EDIT_STAMP, game.CurrentScreenEnum);
        var stamps = CRUDFactory.GetCRUDByModel<AppData.UserStamp>();
        // Stamp "7" is gone from the local table once the expiry dialog is confirmed.
        Assert.Null(stamps.FindById("7"));
        SceneEditStampViewModel editor = (SceneEditStampViewModel)game.CurrentScreen;
        // The editor holds one box for each remaining user stamp.
        Assert.Equal(stamps.Count(), editor.listStampIconBoxData.Count);
        Assert.Equal("1", editor.listStampIconControl[0].UserStamp.Id);

        // The first selection picks stamp "1" in slot 0, and the second moves it to slot 7,
        // leaving slot 0 empty.
        editor.OnSelectStamp(editor.listStampIconControl[0]);
        editor.OnSelectStamp(editor.listStampIconControl[7]);
        game.RunUntilIdle();
        Assert.Equal(7, stamps.FindById("1").StampPosition);
        Assert.Null(SF.Get<StampService>().GetStampByPosition(0));

        Footer(1);
        Assert.Equal(ContextEnum.SCENE_MYPAGE, game.CurrentScreenEnum);
    }
}
