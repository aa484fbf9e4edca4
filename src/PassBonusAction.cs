/*
 * Records a pass-bonus action. The constructor sets only the shop action and an empty monster
 * list. The caller fills the other public properties and may append monsters with
 * CreateDictMonsterOne or CreateDictMonsterTwo before calling Serialize. Scalar values are always
 * written, while the two rewards and the monster list appear only when present.
 */
using AppData;
using System.Collections.Generic;

public class PassBonusAction : ActionBase
{
    public string DiamondPackageId { get; set; }
    public string PassBonusId { get; set; }
    public MonpassPackageChoice PassBonusType { get; set; }
    public ShopActionType ActionType { get; set; }
    public int EffectDay { get; set; }
    public int CurrentDay { get; set; }
    public MasterGameReward ReceiveReward { get; set; }
    public MasterGameReward RewardBuyContinue { get; set; }
    /// <summary>
    /// Each entry is a two-key dictionary built by one of the Create methods. Its id key is either
    /// monster_one_id or monster_two_id, and the other key is quantity.
    /// </summary>
    public List<Dictionary<string, object>> ListMonsterReceive { get; set; }

    public PassBonusAction(ShopActionType shopAction)
    {
        actionType = ActionLogType.PASS_BONUS;
        ActionType = shopAction;
        // The list is created here so the Create methods can append to it without a null check.
        ListMonsterReceive = new List<Dictionary<string, object>>();
    }

    /// <summary>
    /// Create dictionary One Monster
    /// </summary>
    /// <param name="id">id monster</param>
    /// <param name="quantity">quanlity monster add</param>
    public void CreateDictMonsterOne(string id, int quantity)
    {
        // Each call appends a new entry rather than replacing one. For example, calls with ("a",
        // 1) and then ("b", 2) leave two dictionaries in that order.
        Dictionary<string, object> oneItem_ = new Dictionary<string, object>();
        oneItem_.Add("monster_one_id", id);
        oneItem_.Add("quantity", quantity);
        ListMonsterReceive.Add(oneItem_);
    }

    /// <summary>
    /// Create dictionary Two Monster
    /// </summary>
    /// <param name="id">id monster</param>
    /// <param name="quantity">quanlity monster add</param>
    public void CreateDictMonsterTwo(string id, int quantity)
    {
        // This differs from CreateDictMonsterOne only in the id key, which lets readers of the log
        // tell the two kinds of entry apart.
        Dictionary<string, object> oneItem_ = new Dictionary<string, object>();
        oneItem_.Add("monster_two_id", id);
        oneItem_.Add("quantity", quantity);
        ListMonsterReceive.Add(oneItem_);
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        dictRet.Add("diamond_package_id", DiamondPackageId);
        dictRet.Add("pass_bonus_id", PassBonusId);
        dictRet.Add("pass_bonus_choice_type", PassBonusType);
        dictRet.Add("action_type", ActionType);
        dictRet.Add("effect_day", EffectDay);
        dictRet.Add("current_day", CurrentDay);
        // Each reward is nested through MasterGameReward.ToDict. It is left out while unset,
        // because the constructor never assigns either reward.
        if (ReceiveReward != null)
        {
            dictRet.Add("receive_reward", ReceiveReward.ToDict());
        }
        if (RewardBuyContinue != null)
        {
            dictRet.Add("reward_buy_continue", RewardBuyContinue.ToDict());
        }
        // The list is non-null after construction unless a caller replaces it; an empty list omits
        // the key.
        if (ListMonsterReceive != null && ListMonsterReceive.Count > 0)
        {
            dictRet.Add("list_monster_receive", ListMonsterReceive);
        }
        return dictRet;
    }
}
