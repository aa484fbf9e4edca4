using System;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

// The player's taps through the first-run tutorial after its battle: the quest reward, My Page's tutorial popup, the
// footer's gacha button, the tutorial gacha and its lever, the new monster, the monster's detail, then the download
// (sync) and the nickname, back on My Page with the tutorial finished; then the first guide (FirstGuide).
public static class Tutorial
{
    public static void Play(GameHost game)
    {
        TutorialBattle.Play(game);
        QuestReward(game);
        MyPage(game);
        FirstGuide(game);
    }

    /// <summary>The new player's first guide: the locked guild shows its lock banner; the battle button starts mission 118
    /// (its start dialog), Grassland 1 is won with AUTO (its first clear); back on My Page the mission's reward, the arena's
    /// unlock banner, and on the next visit of My Page the guild's.</summary>
    public static void FirstGuide(GameHost game)
    {
        game.Tap("OnClickGuildButton");
        Assert.Equal(SF.Get<MasterAppSettingService>().GetConfig<AppData.GuildConfig>().LockGuildBannerId, Top<DialogUnlockGachaViewModel>(game).BannerImage);
        game.Tap("OnOkClick");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.Tap("OnClickEnterBattle");
        Top<DialogStartMissionViewModel>(game);
        game.Tap("OnOkClick");
        game.RunUntilIdle();
        game.Tap("EnterBattleControl:OnSingleClick", "false");
        game.Tap("EnterBattleControl:OnNormalClick");
        Shown(game, ContextEnum.SCENE_NORMAL_QUEST_AREA_NEW);
        game.Tap("OnThisAreaClick", "@CurSelectArea");
        game.RunUntilIdle();
        game.Tap("OnThisStageClick", "@ListStageForIndex[0]");
        Shown(game, ContextEnum.SCENE_HELPER_SELECTION);
        game.Tap("OnHelperItemClick", "@HelperListControl[0]");
        Shown(game, ContextEnum.SCENE_SELECT_TEAM);
        game.Tap("OnConfirmSelectTeam");
        Shown(game, ContextEnum.SCENE_BATTLE, 6000);
        AutoBattle(game);
        Assert.True(TutorialService.IsFinish(StageTutorialEnum.SKILL_INFO)); // its skill-info lesson, shown and closed
        game.Tap("OnScreenTab");
        Top<DialogTutorialAViewModel>(game);
        game.Tap("OnOKClick");
        QuestReward(game);
        Shown(game, ContextEnum.SCENE_GOOD_JOB_SINGLE);
        game.Tap("OnFinishQuest");
        Shown(game, ContextEnum.SCENE_MYPAGE);
        Assert.Equal("Clear Grassland 1", Top<DialogRewardMissionViewModel>(game).GetComponentInChildren<AniGetRewardMission>().labelTitle.text);
        game.Tap("OnOkClick");
        Assert.Equal(MissionStatusTypeEnum.DONE, SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_18).StatusType);
        Assert.Equal(SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().UnlockGachiId, Top<DialogUnlockGachaViewModel>(game).BannerImage);
        game.Tap("OnOkClick");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        UnityEngine.Object.FindObjectsOfType<FooterButton>().First(f => f.IndexButton == 0).SwitchScene();
        Shown(game, ContextEnum.SCENE_HOME_MENU);
        UnityEngine.Object.FindObjectsOfType<FooterButton>().First(f => f.IndexButton == 1).SwitchScene();
        Shown(game, ContextEnum.SCENE_MYPAGE);
        Assert.Equal(SF.Get<MasterAppSettingService>().GetConfig<AppData.GuildConfig>().UnlockGuildBannerId, Top<DialogUnlockGachaViewModel>(game).BannerImage);
        game.Tap("OnOkClick");
        Assert.True(game.RunUntil(g => g.TopDialog == null, 600));
        game.RunUntilIdle();
    }

    /// <summary>The battle shown played on AUTO: its skill-info lesson where it shows (the roulette's info icon, then OK),
    /// the auto toggle, then the roulette switch dialog closed (shown at times) until the battle's end animation.</summary>
    public static void AutoBattle(GameHost game)
    {
        BattleViewModel battle = (BattleViewModel)game.CurrentScreen;
        game.RunFrames(60);
        try { game.Tap("PlayerRoulette(Clone)/rouleteRoot/prefabRoulette(Clone)/infoHandler:OnPointerDown", (object)null); } catch (Exception) { }
        try { game.Tap("DialogRoot/TutorialMessageBox(Clone):OnClickOk"); } catch (Exception) { }
        game.Tap("battleUI/autoToggle:ChangeStatus");
        for (int i = 0; i < 40 && !battle.IsEndAnim; i++)
        {
            game.RunFrames(300);
            try { game.Tap("DialogRoot/DialogSwitchRoulette(Clone):OnClickClose"); } catch (Exception) { }
        }
    }

    static T Top<T>(GameHost game) where T : DialogContext
    {
        T top = ShopTests.Dialog<T>(game);
        game.RunUntilIdle();
        return top;
    }

    /// <summary>Taps the reward screen on until the tutorial goes to My Page.</summary>
    public static void QuestReward(GameHost game)
    {
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_QUEST_REWARD || g.CurrentScreenEnum == ContextEnum.SCENE_MYPAGE, 6000));
        for (int i = 0; i < 30 && game.CurrentScreenEnum == ContextEnum.SCENE_QUEST_REWARD; i++)
        {
            QuestRewardMonsterController monsters = game.CurrentScreen.GetComponentInChildren<QuestRewardMonsterController>();
            if (monsters != null && monsters.gameObject.activeInHierarchy) monsters.OnTabScreen();
            else game.Tap("OnTabScreen");
            game.RunUntilIdle();
        }
    }

    /// <summary>From My Page right after the battle (finish step BATTLE) to My Page with the tutorial finished.</summary>
    public static void MyPage(GameHost game)
    {
        Shown(game, ContextEnum.SCENE_MYPAGE);
        // The diamonds popup, then the footer's gacha button the tutorial points at.
        Assert.IsType<DialogTutorialAViewModel>(Dialog(game));
        game.Tap("OnOKClick");
        game.RunUntilIdle();
        Press(Focus("gacha_btn"));
        UnityEngine.Object.FindObjectsOfType<FooterButton>().First(f => f.IndexButton == 3).SwitchScene();
        Shown(game, ContextEnum.SCENE_GACHA);

        // The tutorial gacha: its one-roll button, then the lever pulled down on the animation screen.
        Press(Focus("play_gacha_btn"));
        game.Tap("OnClickOneGacha");
        Shown(game, ContextEnum.SCENE_ANIMATION_GACHA);
        GachaAniViewModel ani = (GachaAniViewModel)game.CurrentScreen;
        Assert.True(game.RunUntil(g => ani.arrowGo.activeSelf, 3000));
        Vector3 p = ani.uiCamera.WorldToScreenPoint(ani.triggerRoot.position);
        Vector2 center = new Vector2(p.x, p.y);
        ani.UpdateDrag(center + new Vector2(0, 100), center + new Vector2(100, 0));
        ani.EndDrag();
        Shown(game, ContextEnum.SCENE_ANIMATION_NEW_MONSTER, 6000);

        // The new monster: kept (not rolled again), its detail, its reveal dialog.
        TapUntil(game, "OnClickMonster", g => g.TopDialog is DialogConfirmMonsterTutorialViewModel);
        game.Tap("OkOnClick");
        Shown(game, ContextEnum.SCENE_MONSTER_DETAIL);
        Assert.IsType<DialogNewMonsterViewModel>(Dialog(game));
        TapUntil(game, "OnClickOnDialog", g => g.SceneName == RealSceneDefine.SYNC);

        // The download after the tutorial, then the nickname.
        Assert.IsType<RegisterViewModel>(Dialog(game, 6000));
        game.Tap("NickName:set_text", "Alice");
        game.Tap("OnValidateText");
        game.Tap("OnClickOK");
        Shown(game, ContextEnum.SCENE_MYPAGE, 6000);
    }

    /// <summary>My Page's once-a-day 5-day campaign gacha offer (from QuestTests' first stage clear on), declined as a
    /// player: open, cancel, confirm.</summary>
    public static void DeclineCampaignOffer(GameHost game)
    {
        if (game.TopDialog is DialogCG5DayConfirmShowViewModel) { game.Tap("OnClickYes"); game.RunUntilIdle(); }
        if (game.TopDialog is DialogCampaignGacha5DayMonsterViewModel) { game.Tap("OnClickCancel"); game.RunUntilIdle(); game.Tap("OnClickYes"); game.RunUntilIdle(); }
    }

    static void Shown(GameHost game, ContextEnum screen, int frames = 3000)
    {
        Assert.True(game.RunUntil(g => g.CurrentScreenEnum == screen && g.CurrentScreen.Status == BaseContext.ContextStatus.SHOW, frames), "not shown: " + screen + " (" + game.CurrentScreenEnum + ")");
        game.RunUntilIdle();
    }

    /// <summary>Taps again each second (a player waiting for the animation) until cond holds.</summary>
    static void TapUntil(GameHost game, string method, Func<GameHost, bool> cond)
    {
        for (int i = 0; i < 20 && !cond(game); i++)
        {
            game.Tap(method);
            game.RunUntil(cond, 60);
        }
        Assert.True(cond(game), "no effect: " + method);
        game.RunUntilIdle();
    }

    static DialogContext Dialog(GameHost game, int frames = 3000)
    {
        Assert.True(game.RunUntil(g => g.TopDialog != null && g.TopDialog.Status == BaseContext.ContextStatus.SHOW, frames), "no dialog");
        return game.TopDialog;
    }

    static TutorialFocus Focus(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<TutorialFocus>().First(f => f.name == name);
    }

    /// <summary>A tap on the button the tutorial points at runs its listeners (the tutorial's own).</summary>
    static void Press(TutorialFocus focus)
    {
        Assert.True(focus.button.enabled);
        focus.button.Press();
    }
}
