/*
 * Records one friend point gacha as an action log entry; Serialize always writes the id, title,
 * points and turn, and adds each result list only when it has items.
 */
using System.Collections.Generic;

/// <summary>
/// Logs a friend point gacha: the points spent, the turns and what came out (monsters, skill
/// jewels, materials).
/// </summary>
public class FriendGachaAction : ActionBase
{
    private string gachaId;
    private string title;
    private int friendPoint;
    private int turn;
    private List<string> monsterList;
    private List<string> skillJewelList;
    private List<string> materialList;

    public FriendGachaAction(string gachaId, string title, int friendPoint, int turn, List<string> monsterList, List<string> skillJewelList, List<string> materialList)
    {
        actionType = ActionLogType.FRIEND_GACHA;
        this.gachaId = gachaId;
        this.title = title;
        this.friendPoint = friendPoint;
        this.turn = turn;
        // The three lists are kept by reference, so changes the caller makes before Serialize show
        // up in the log.
        this.monsterList = monsterList;
        this.skillJewelList = skillJewelList;
        this.materialList = materialList;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> log = new Dictionary<string, object>();
        log.Add("gacha_id", gachaId);
        log.Add("title", title);
        log.Add("friend_point", friendPoint);
        log.Add("turn", turn);
        // A null or empty list gives no key at all rather than an empty list, so a missing list in
        // the log means nothing of that kind came out.
        if (monsterList != null && monsterList.Count > 0)
        {
            log.Add("monster_list", monsterList);
        }
        if (skillJewelList != null && skillJewelList.Count > 0)
        {
            log.Add("skill_jewel_list", skillJewelList);
        }
        if (materialList != null && materialList.Count > 0)
        {
            log.Add("material_list", materialList);
        }
        return log;
    }
}
