using System;
using Host;
using UnityEngine;

// The player's taps through the first-run tutorial battle (stage 99999): the OK button of each tutorial dialog and
// message box, and otherwise the stop button of the player's roulette (PlayerRoulette's btnStopHandler, a TouchHandler:
// pressed and released as a finger would). The enemies' turns, damage and waves run by the battle's own rules, until
// the game leaves the battle screen.
public static class TutorialBattle
{
    const string StopButton = "PlayerRoulette(Clone)/btnStopHandler";

    /// <summary>Plays until the game leaves the battle screen, or until until holds.</summary>
    public static void Play(GameHost game, Func<GameHost, bool> until = null)
    {
        if (!game.RunUntil(g => g.CurrentScreenEnum == ContextEnum.SCENE_BATTLE, 6000))
            throw new InvalidOperationException("the tutorial battle screen was not shown");
        game.RunUntilIdle();
        for (int taps = 0; taps < 300 && game.CurrentScreenEnum == ContextEnum.SCENE_BATTLE; taps++)
        {
            if (until != null && until(game)) return;
            // The message box sits in the scene's dialog root, outside the screen a typed tap reaches; its Instance
            // is cleared by the box before, after its callback opened the next one, so the shown box is looked up.
            TutorialMessageBox box = UnityEngine.Object.FindObjectOfType<TutorialMessageBox>();
            if (game.TopDialog != null)
                game.Tap("OnOKClick");
            else if (box != null && box.gameObject.activeInHierarchy)
                box.OnClickOk();
            else
            {
                game.Tap(StopButton + ":OnPointerDown", "null");
                game.Tap(StopButton + ":OnPointerUp", "null");
            }
            game.RunUntilIdle();
        }
        if (game.CurrentScreenEnum == ContextEnum.SCENE_BATTLE)
            throw new InvalidOperationException("the tutorial battle did not end");
    }
}
