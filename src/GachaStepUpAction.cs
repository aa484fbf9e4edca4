/*
 * Records one step of a step-up gacha as an action log entry. The constructor reduces the user
 * step-up, gacha and reward objects to their ids and copies the diamond split. Serialize writes
 * every value into a flat map.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs one step of a step-up gacha: the step, the gacha played, the purchase that paid for it,
/// the bonus reward and what came out.
/// </summary>
public class GachaStepUpAction : ActionBase
{
    private string UserStepUpId;
    private int CurrentStep;
    private string GachaId;
    private long DiamondBought;
    private long DiamondFree;
    private string TransactionId;
    private string PackageId;
    private int Price;
    private string RewardBonusId;
    private List<string> MonsterList;
    private List<string> SkillJewelList;

    public GachaStepUpAction(UserGachaStepUp userStepUp, int currentStep, MasterGacha gachaTurn, DiamondSendInfo spendDiamond, string transactionId, string packageId, int price, MasterGameReward rewardBonus, List<string> monsterList, List<string> skillJewelList)
    {
        actionType = ActionLogType.PLAY_GACHA_STEPUP;
        // Each object argument may be null; its id then becomes an empty string rather than null.
        UserStepUpId = userStepUp != null ? userStepUp.GetId() : string.Empty;
        CurrentStep = currentStep;
        GachaId = gachaTurn != null ? gachaTurn.Id : string.Empty;
        // Without diamond info, both diamond fields keep their default of 0.
        if (spendDiamond != null)
        {
            DiamondBought = spendDiamond.DiamondBought;
            DiamondFree = spendDiamond.DiamondFree;
        }
        TransactionId = transactionId;
        PackageId = packageId;
        Price = price;
        RewardBonusId = rewardBonus != null ? rewardBonus.Id : string.Empty;
        // The lists are stored by reference, not copied.
        MonsterList = monsterList;
        SkillJewelList = skillJewelList;
    }

    public override Dictionary<string, object> Serialize()
    {
        // Every scalar key is written even at 0 or empty, so consumers always find them; only the
        // result lists are left out when null or empty.
        Dictionary<string, object> log = new Dictionary<string, object>();
        log.Add("user_step_up_id", UserStepUpId);
        log.Add("current_step", CurrentStep);
        log.Add("gacha_id", GachaId);
        log.Add("diamond_bought", DiamondBought);
        log.Add("diamond_free", DiamondFree);
        log.Add("transaction_id", TransactionId);
        log.Add("package_id", PackageId);
        log.Add("price", Price);
        log.Add("reward_bonus_id", RewardBonusId);
        if (MonsterList != null && MonsterList.Count > 0)
        {
            log.Add("monster_list", MonsterList);
        }
        if (SkillJewelList != null && SkillJewelList.Count > 0)
        {
            log.Add("skill_jewel_list", SkillJewelList);
        }
        return log;
    }
}
