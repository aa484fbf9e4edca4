/*
 * Records a skill gacha pull for the action log: the gacha, its title and price, the turns, the
 * bought and free diamonds, and the skill jewels received. It also logs the popup and package ids
 * that led to the pull.
 */
using System.Collections.Generic;

/// <summary>
/// Logs a skill gacha played with diamonds: the gacha, the price, the turns, the diamonds spent
/// (bought and free) and the skill jewels obtained.
/// </summary>
public class SkillGachaAction : ActionBase
{
    private string gachaId;
    private string title;
    private int diamond;
    private int turn;
    private long diamondBought;
    private long diamondFree;
    private List<string> skillJewelList;
    private string popup_id;
    private string package_id;

    /// <summary>
    /// popupId and packageId default to empty strings, so those log keys always hold a string when
    /// the caller leaves them out.
    /// </summary>
    public SkillGachaAction(string gachaId, string title, int diamond, int turn, DiamondSendInfo diamondInfo, List<string> skillJewelList, string popupId = "", string packageId = "")
    {
        actionType = ActionLogType.SKILL_GACHA;
        this.gachaId = gachaId;
        this.title = title;
        this.diamond = diamond;
        this.turn = turn;
        // Null diamond info leaves both diamond counts at 0.
        if (diamondInfo != null)
        {
            diamondBought = diamondInfo.DiamondBought;
            diamondFree = diamondInfo.DiamondFree;
        }
        // Keeps the caller's list itself, so it is read only when Serialize runs.
        this.skillJewelList = skillJewelList;
        this.popup_id = popupId;
        this.package_id = packageId;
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
        // The jewel key is left out when the list is null or empty, so readers of the log must
        // allow for it missing.
        if (skillJewelList != null && skillJewelList.Count > 0)
        {
            log.Add("skill_jewel_list", skillJewelList);
        }
        log.Add("popup_id", popup_id);
        log.Add("package_id", package_id);
        return log;
    }
}
