/*
 * Records a free gacha as an action log entry with its id, title and the monsters it gave.
 */
using System.Collections.Generic;

/// <summary>
/// Logs a free gacha and the monsters it gave.
/// </summary>
public class FreeGachaAction : ActionBase
{
    private string gachaId;
    private string title;
    private List<string> monsterList;

    public FreeGachaAction(string gachaId, string title, List<string> monsterList)
    {
        actionType = ActionLogType.FREE_GACHA;
        this.gachaId = gachaId;
        this.title = title;
        this.monsterList = monsterList;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> log = new Dictionary<string, object>();
        log.Add("gacha_id", gachaId);
        log.Add("title", title);
        // monster_list is left out for a null or empty list; otherwise the caller's own list is
        // logged, not a copy.
        if (monsterList != null && monsterList.Count > 0)
        {
            log.Add("monster_list", monsterList);
        }
        return log;
    }
}
