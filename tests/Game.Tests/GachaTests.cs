using System;
using System.Linq;
using AppData;
using Host;
using UnityEngine;
using Xunit;

// Draw from the gacha (issue 13): from My Page's footer to the gacha screen, the rare gacha (master row 1301) drawn once
// with diamonds - the price spent and the new monster in the box, drawn from the gacha's box - and once without
// enough diamonds (the game's message, nothing changes), then back to My Page; the free gacha (1303) once a slot with
// no diamonds. The first-run tutorial before the fixture's My Page ran in order and marked itself finished.
[Collection("Game")]
public class GachaTests
{
    readonly GameHost game;

    public GachaTests(GameFixture fixture) { game = fixture.Game; }

    [Fact]
    public void RareGachaSpendsDiamondsAndBoxesTheMonster()
    {
        UserInfoService users = SF.Get<UserInfoService>();
        CRUD<UserMonster> box = CRUDFactory.GetCRUDByModel<UserMonster>();
        SetDiamonds(users, 4);
        int monsters = box.Count();
        Footer(3, ContextEnum.SCENE_GACHA);
        Assert.Equal("1301", ((SceneGachaViewModel)game.CurrentScreen).gachaInfoViewModel.MasterGacha.Id);

        // Not enough diamonds (price 5): the game's message; nothing spent, nothing drawn.
        game.Tap("OnClickOneGacha");
        Assert.IsType<DialogGachaRareNotEnoughDiamondViewModel>(Dialog());
        game.Tap("OnClickCancel");
        game.RunUntilIdle();
        Assert.Equal(4L, users.FindOne().Diamond);
        Assert.Equal(monsters, box.Count());

        // Enough: the confirm dialog, the lever, the new monster, its detail.
        SetDiamonds(users, 9);
        game.Tap("OnClickOneGacha");
        Assert.IsType<DialogGachaRareViewModel>(Dialog());
        game.Tap("OnClickYes");
        UserMonster drawn = DrawnThroughTheLever();

        Assert.Equal(4L, users.FindOne().Diamond);
        Assert.Equal(monsters + 1, box.Count());
        Assert.NotNull(box.FindByIdFromDB(drawn.Id));
        Assert.Contains(drawn.MasterMonster.Id, new[] { "101", "102", "103" });

        Footer(1, ContextEnum.SCENE_MYPAGE);
        Assert.Null(game.TopDialog);
    }

    // The free gacha (master row 1303, FREE_GACHA, one draw in each open time slot a day): chosen by its banner row's
    // button, drawn with no diamonds spent; in the same slot its draw button is then off and a tap on it draws nothing.
    [Fact]
    public void FreeGachaDrawsOncePerSlotWithoutDiamonds()
    {
        UserInfoService users = SF.Get<UserInfoService>();
        CRUD<UserMonster> box = CRUDFactory.GetCRUDByModel<UserMonster>();
        SetDiamonds(users, 3);
        int monsters = box.Count();
        ChooseFree();
        game.Tap("OnClickOneGacha");
        UserMonster drawn = DrawnThroughTheLever();
        Assert.Equal(3L, users.FindOne().Diamond);
        Assert.Equal(monsters + 1, box.Count());
        Assert.Contains(drawn.MasterMonster.Id, new[] { "101", "102", "103" });

        ChooseFree();
        Assert.True(((SceneGachaViewModel)game.CurrentScreen).gachaInfoViewModel.IsDeActiveButtonBuy1);
        game.Tap("OnClickOneGacha");
        game.RunUntilIdle();
        Assert.Equal(ContextEnum.SCENE_GACHA, game.CurrentScreenEnum);
        Assert.Equal(monsters + 1, box.Count());
        Footer(1, ContextEnum.SCENE_MYPAGE);
        Assert.Null(game.TopDialog);
    }

    void ChooseFree()
    {
        Footer(3, ContextEnum.SCENE_GACHA);
        SceneGachaViewModel gacha = (SceneGachaViewModel)game.CurrentScreen;
        gacha.scrollViewGacha.listChoiceGacha.First(c => c.MasterGacha.Id == "1303").GetComponent<UnityEngine.UI.Button>().Press();
        Assert.True(game.RunUntil(g => gacha.gachaInfoViewModel.MasterGacha.Id == "1303", 600));
        game.RunUntilIdle();
    }

    // The animation's lever pulled as a finger would, then the new monster and its detail.
    UserMonster DrawnThroughTheLever()
    {
        Shown(ContextEnum.SCENE_ANIMATION_GACHA);
        GachaAniViewModel ani = (GachaAniViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => ani.arrowGo.activeSelf, 3000));
        Vector3 p = ani.uiCamera.WorldToScreenPoint(ani.triggerRoot.position);
        Vector2 center = new Vector2(p.x, p.y);
        ani.UpdateDrag(center + new Vector2(0, 100), center + new Vector2(100, 0));
        ani.EndDrag();
        Shown(ContextEnum.SCENE_ANIMATION_NEW_MONSTER, 6000);
        for (int i = 0; i < 20 && game.CurrentScreenEnum == ContextEnum.SCENE_ANIMATION_NEW_MONSTER; i++)
        {
            game.Tap("OnClickMonster");
            game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_MONSTER_DETAIL, 60);
        }
        Shown(ContextEnum.SCENE_MONSTER_DETAIL);
        return ((MonsterDetailView)game.CurrentScreen).UserMonster;
    }

    [Fact]
    public void FriendGachaWithoutPointsOrRoomShowsTheGamesMessage()
    {
        UserInfoService users = SF.Get<UserInfoService>();
        CRUD<UserMonster> box = CRUDFactory.GetCRUDByModel<UserMonster>();
        int monsters = box.Count();
        long points = users.FindOne().FriendPoint;
        Assert.True(points < 200);
        bool full = users.isMonsterBoxFull(0);
        Footer(3, ContextEnum.SCENE_GACHA);
        SceneGachaViewModel gacha = (SceneGachaViewModel)game.CurrentScreen;
        ChoiceGachaModel friend = gacha.scrollViewGacha.listChoiceGacha.First(c => c.MasterGacha.Id == "1302");
        gacha.OnClickChoiceGacha(friend.GetComponent<Foundation.Databinding.View.BindingContext>());
        Assert.True(game.RunUntil(g => gacha.gachaInfoViewModel.MasterGacha.Id == "1302", 600));
        game.RunUntilIdle();

        // A full box is checked first, then the friend points (price 200): the game's message, nothing drawn.
        game.Tap("OnClickOneGacha");
        if (full)
        {
            Assert.IsType<DialogFullMonsterBoxViewModel>(Dialog());
            game.Tap("OnCloseDialog");
        }
        else
        {
            Assert.IsType<DialogGachaFriendNotEnoughFriendPointViewModel>(Dialog());
            game.Tap("OnClickOK");
        }
        game.RunUntilIdle();
        Assert.Equal(points, users.FindOne().FriendPoint);
        Assert.Equal(monsters, box.Count());

        Footer(1, ContextEnum.SCENE_MYPAGE);
        Assert.Null(game.TopDialog);
    }

    static void SetDiamonds(UserInfoService users, int diamonds)
    {
        UserInfo info = users.FindOne();
        info.SetDiamondFree(diamonds - (info.Diamond - info.DiamondFree));
        users.UpdateUserInfo(info);
    }

    void Footer(int index, ContextEnum expected)
    {
        UnityEngine.Object.FindObjectsOfType<FooterButton>().First(f => f.IndexButton == index).SwitchScene();
        Shown(expected);
    }

    void Shown(ContextEnum screen, int frames = 3000)
    {
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == screen && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, frames), "not shown: " + screen);
        game.RunUntilIdle();
    }

    DialogContext Dialog()
    {
        Assert.True(game.RunUntil(g => g.TopDialog != null && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, 600), "no dialog");
        return game.TopDialog;
    }
}
