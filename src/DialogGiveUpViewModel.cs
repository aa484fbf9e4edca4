/*
 * Confirmation dialog for giving up a battle. PassParams formats the gold, exp, ap and stamina
 * from args into Content, and AfterShow pauses the battle time scale. The two buttons report
 * BUTTON_1 for returning to the menu or BUTTON_2 for giving up.
 */
using UnityEngine;

public class DialogGiveUpViewModel : DialogTimeScaleContext
{
	[SerializeField]
	private string _content = string.Empty;

	public string Content {
		get{ return _content;}
		set {
			_content = value;
			NotifyProperty ("Content", value);
		}
	}
    public override void PassParams (params object[] args)
    {
        base.PassParams (args);
        // Arguments must be in the order gold, exp, ap, stamina; each goes through int.Parse,
        // which throws on non-numeric text.
        int gold = int.Parse (args [0].ToString ());
        int exp = int.Parse (args [1].ToString ());
        int ap = int.Parse(args[2].ToString());
        int stamina = int.Parse (args [3].ToString ());
        string goldString = "0";
        // The "0,0" pattern pads single digits (5 would become "05"), so values below 10 use plain
        // ToString. 1234 becomes "1,234" in cultures that group with commas, and any amount at or
        // above MAX_GOLD shows MAX_GOLD instead.
        if (gold < 10) {
            goldString = gold.ToString ();
        } else if (gold < GameDefine.MAX_GOLD) {
            goldString = string.Format ("{0:0,0}", gold);
        } else {
            goldString = string.Format ("{0:0,0}",GameDefine.MAX_GOLD);
        }

        Content = string.Format (GameDefine.GIVE_UP_CONTENT, goldString, exp, ap, stamina);

    }

    public override void AfterShow ()
    {
        base.AfterShow ();
        if (Ref.Battle().model.BattleInfo == Battle.BattleType.NORMAL) {
            // Only normal battles pause, and not when a resumed segment is already at its EndGame
            // turn.
            if (!Ref.Battle().InResumeSegment || Ref.Battle().resume.turn.info.type != Battle.TurnEnum.EndGame) {
                Ref.Battle().PauseTimeScale(true);
            }
        }
    }

	public void OnBackToMenu(){
		this.DialogCallBack (CONTEXT_BUTTON.BUTTON_1);
	}

    public void OnGiveUp()
    {
        this.DialogCallBack(CONTEXT_BUTTON.BUTTON_2);
    }
}
