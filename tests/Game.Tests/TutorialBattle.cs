using System;
using System.Linq;
using Host;
using UnityEngine;

// The player's taps through the first-run tutorial battle (stage 99999): the OK button of each tutorial dialog and
// message box, and otherwise the stop button of the player's roulette (PlayerRoulette's btnStopHandler, a TouchHandler:
// pressed and released as a finger would). Where the tutorial points at the wheel (its hint under the player's roulette:
// the co-op parts still to fill, "stop here"), the player waits until the wheel's pointer is on a skill whose part of
// the team's co-op gauge is still empty, then stops it. The enemies' turns, damage and waves run by the battle's own
// rules; once the battle is won, a tap on the screen goes on, until the game leaves the battle screen.
public static class TutorialBattle
{
    const string StopButton = "PlayerRoulette(Clone)/btnStopHandler";

    /// <summary>Plays until the game leaves the battle screen.</summary>
    public static void Play(GameHost game)
    {
        if (!game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE, 6000))
            throw new InvalidOperationException("the tutorial battle screen was not shown");
        game.RunUntilIdle();
        for (int taps = 0; taps < 300 && game.CurrentScreenEnum == ContextEnum.SCENE_BATTLE; taps++)
        {
            // The message box sits in the scene's dialog root, outside the screen a typed tap reaches; its Instance
            // is cleared by the box before, after its callback opened the next one, so the shown box is looked up.
            TutorialMessageBox box = UnityEngine.Object.FindObjectOfType<TutorialMessageBox>();
            Battle.CoopControl coop = Ref.Battle() != null ? Ref.Battle().coop : null;
            if (game.TopDialog != null)
                game.Tap("OnOKClick");
            else if (coop != null && coop.onStop != null && coop.goBtn.activeInHierarchy)
            {
                // The co-op summon: each of the team's roulettes in turn, stopped by the co-op stop button.
                game.Tap(coop.gameObject.name + ":OnStopDown");
                game.Tap(coop.gameObject.name + ":OnStop");
                game.Tap(coop.gameObject.name + ":OnStopUp");
            }
            else if (box != null && box.gameObject.activeInHierarchy)
                box.OnClickOk();
            else if (game.CurrentScreen is BattleViewModel won && won.IsEndAnim)
                game.Tap("OnScreenTab"); // the battle is won: a tap on the screen goes on to the reward
            else if (Ref.Battle() != null && Ref.Battle().model.curTurn != null && Ref.Battle().model.curTurn.character != null)
            {
                // A turn's wheel is shown (before that, the player waits), with its skills around it.
                Battle.CharacterControl turnOf = Battle.TeamExt.CharacterByCode(Ref.Battle().teams, Ref.Battle().model.curTurn.character.code);
                if (turnOf == null || turnOf.roulette == null || game.RunUntil(g => turnOf.roulette.SkillOfPoint(turnOf.roulette.point) != null, 60))
                {
                    WaitForWheel(game);
                    game.Tap(StopButton + ":OnPointerDown", "null");
                    game.Tap(StopButton + ":OnPointerUp", "null");
                }
            }
            game.RunUntilIdle();
        }
        if (game.CurrentScreenEnum == ContextEnum.SCENE_BATTLE)
            throw new InvalidOperationException("the tutorial battle did not end");
    }

    /// <summary>While the tutorial shows its hint on the wheel, runs frames (at most two turns of the wheel) until the
    /// player's spinning roulette points at a skill whose co-op gauge part is still empty.</summary>
    internal static void WaitForWheel(GameHost game)
    {
        Battle.BattleControl battle = Ref.Battle();
        if (battle == null || battle.model == null || battle.model.curTurn == null || battle.model.curTurn.character == null) return;
        Battle.Character character = battle.model.curTurn.character;
        if (character.team != battle.Mine.team) return;
        Transform hints = battle.battleUI.playerRoulette.itemCanvas;
        if (!hints.GetComponentsInChildren<TutorialText>().Any(t => t.gameObject.activeInHierarchy)) return;
        Battle.CharacterControl control = Battle.TeamExt.CharacterByCode(battle.teams, character.code);
        if (control == null || control.roulette == null) return;
        Roulette wheel = control.roulette;
        bool[] filled = Battle.TeamExt.TeamOf(battle.model, character.team).coopFilled;
        game.RunUntil(g =>
        {
            Battle.RouletteSkill skill = wheel.SkillOfPoint(wheel.StopIdx());
            return skill != null && !filled[skill.skill.startPoint];
        }, 60);
    }
}
