/*
 * Records a campaign gacha play as an action log entry. The constructor tags the action as
 * PLAY_GACHA_CAMPAIGN and stores the values it is given. Serialize turns them into a flat
 * key-value map, in which the scalar fields always appear and the two result lists appear only
 * when they hold at least one entry.
 */
using System.Collections.Generic;

/// <summary>
/// Logs a campaign gacha: the purchase (empty for a free play), the campaign, the gacha played
/// and what came out.
/// </summary>
public class GachaCampaignAction : ActionBase
{
    private string TransactionId;
    private string PackageId;
    private string CampaignTitle;
    private string CampaignId;
    private string CampaignType;
    private string GachaId;
    private int Price;
    private List<string> MonsterList;
    private List<string> SkillJewelList;

    public GachaCampaignAction(string transactionId, string packageId, string campaignTitle, string campaignId, string campaignType, string gachaId, int price, List<string> monsterList, List<string> skillJewelList)
    {
        actionType = ActionLogType.PLAY_GACHA_CAMPAIGN;
        TransactionId = transactionId;
        PackageId = packageId;
        CampaignTitle = campaignTitle;
        CampaignId = campaignId;
        CampaignType = campaignType;
        GachaId = gachaId;
        Price = price;
        // The lists are kept by reference, so anything the caller adds to them before Serialize
        // runs shows up in the log.
        MonsterList = monsterList;
        SkillJewelList = skillJewelList;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> log = new Dictionary<string, object>();
        log.Add("transaction_id", TransactionId);
        log.Add("package_id", PackageId);
        log.Add("campaign_title", CampaignTitle);
        log.Add("campaign_id", CampaignId);
        log.Add("campaign_type", CampaignType);
        log.Add("gacha_id", GachaId);
        log.Add("price", Price);
        // A null or empty list leaves its key out altogether rather than writing an empty value.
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
