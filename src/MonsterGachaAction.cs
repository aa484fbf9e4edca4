/*
 * Records one gacha draw. The constructor stores the gacha id, title, diamond cost, turn, the
 * bought and free diamond split, the monsters obtained, and optional first-five-star, popup,
 * package and discount details. Serialize writes them all into a dictionary; monster_list is the
 * only key that can be missing.
 */
using System.Collections.Generic;

public class MonsterGachaAction : ActionBase
{
    private string gachaId;
    private string title;
    private int diamond;
    private int turn;
    private long diamondBought;
    private long diamondFree;
    private List<string> monsterList;
    private bool isFirst5Star;
    private string popup_id;
    private string package_id;
    private bool isDiscount;

    /// <summary>
    /// The optional parameters default to false and empty strings. A draw logged without them
    /// therefore writes is_first_5_star and is_discount as false, and empty popup_id and
    /// package_id.
    /// </summary>
    public MonsterGachaAction(string gachaId, string title, int diamond, int turn, DiamondSendInfo diamondInfo, List<string> monsterList, bool is5Star = false, string popupId = "", string packageId = "", bool discount =false)
    {
        actionType = ActionLogType.MONSTER_GACHA;
        this.gachaId = gachaId;
        this.title = title;
        this.diamond = diamond;
        this.turn = turn;
        // A null diamondInfo is accepted and leaves both diamond counts at 0.
        if (diamondInfo != null)
        {
            diamondBought = diamondInfo.DiamondBought;
            diamondFree = diamondInfo.DiamondFree;
        }
        this.monsterList = monsterList;
        this.isFirst5Star = is5Star;
        this.popup_id = popupId;
        this.package_id = packageId;
        this.isDiscount = discount;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> log = new Dictionary<string, object>();
        log.Add("gacha_id", gachaId);
        log.Add("title", title);
        log.Add("diamond", diamond);
        log.Add("turn", turn);
        log.Add("diamond_bought", diamondBought);
        log.Add("diamond_free", diamondFree);
        log.Add("is_first_5_star", isFirst5Star);
        // monster_list is written only when at least one monster id is present, and the list
        // itself is put into the dictionary.
        if (monsterList != null && monsterList.Count > 0)
        {
            log.Add("monster_list", monsterList);
        }
        log.Add("popup_id", popup_id);
        log.Add("package_id", package_id);
        log.Add("is_discount", isDiscount);
        return log;
    }
}
