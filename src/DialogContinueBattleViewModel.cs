/*
 * Shows a continue-battle prompt priced in diamonds. In normal battles it pauses time, except when
 * resuming an end-game turn. If the current turn is an end-game turn for team A, it unpauses and
 * answers with code 10 by itself. canClick stays false from PassParams until AfterShow finishes,
 * so the buttons cannot send 0 (continue) or 1 (cancel) before the pause logic has run.
 */
using Battle;
using UnityEngine;

public class DialogContinueBattleViewModel : DialogTimeScaleContext
{
    [SerializeField]
    private int _diamond;


    public int Diamond
    {
        get { return _diamond; }
        set
        {
            _diamond = value;
            NotifyProperty("Diamond", value);
        }
    }

    public bool canClick;

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        canClick = false;

        // args[0] must be non-null and its string form must be an integer, or int.Parse throws.
        Diamond = int.Parse(args[0].ToString());
    }
    public override void AfterShow()
    {
        base.AfterShow();

        BattleControl battleControl = Ref.Battle();
        if (battleControl.model.BattleInfo == BattleType.NORMAL)
        {
            if (!(battleControl.InResumeSegment && battleControl.resume.turn.info.type == TurnEnum.EndGame))
            {
                battleControl.PauseTimeScale(true);
            }
        }

        // This check runs for every battle type and after the pause above, so time is unpaused
        // before code 10 is sent.
        if (battleControl.model.curTurn.info.type == TurnEnum.EndGame && battleControl.model.curTurn.info.team == TeamEnum.TeamA)
        {
            battleControl.PauseTimeScale(false);

            DialogCallBack(10);
        }

        canClick = true;

    }

    public void OnContinueClick()
    {
        if (!canClick)
            return;

        DialogCallBack(0);
    }

    public void OnCancelClick()
    {
        if (!canClick)
            return;

        DialogCallBack(1);
    }
}
