/*
 * Sets a TextMeshPro label to a stat name followed by an up or down arrow, coloured differently
 * for buffs and debuffs.
 */
using UnityEngine;

public class BuffDebuff : MonoBehaviour
{
    public TMPro.TextMeshPro text;

    /// <summary>
    /// {0} takes the stat name; the tags set the colour, pull the arrow slightly closer, and draw
    /// it smaller and bold.
    /// </summary>
    const string BUFF = "<#E31212>{0}<space=-0.04><size=2><b>↑</b></size>";
    const string DEBUFF = "<#0F1FF8>{0}<space=-0.04><size=2><b>↓</b></size>";

    public void Buff(Battle.BuffType param)
    {
        text.text = string.Format(BUFF, TextParam(param));
        // The mesh is rebuilt now rather than at the next render, so text bounds are current in
        // this frame.
        text.ForceMeshUpdate();
    }

    public void Debuff(Battle.BuffType param)
    {
        text.text = string.Format(DEBUFF, TextParam(param));
        text.ForceMeshUpdate();
    }

    string TextParam(Battle.BuffType param)
    {
        var res = string.Empty;
        // Any BuffType not listed leaves an empty name, so only the arrow shows.
        switch (param)
        {
            case Battle.BuffType.ATK:
                res = "こうげき";
                break;
            case Battle.BuffType.DEF:
                res = "ぼうぎょ";
                break;
            case Battle.BuffType.SPD:
                res = "すばやさ";
                break;
            case Battle.BuffType.CRIT:
                res = "クリティカル";
                break;
        }
        return res;
    }

}
