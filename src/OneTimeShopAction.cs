/*
 * Records an action on a one-time shop offer. The constructor stores the shop id and action, looks
 * the offer up in MasterOneTimeShop to fill its group id and package type, and keeps any gacha,
 * stage and package ids given. Serialize writes all seven values, nulls included.
 */
using AppData;
using System.Collections.Generic;

public class OneTimeShopAction : ActionBase
{
    public OneTimeShopAction(string oneTimeShopId, ShopActionType action, string gachaId = null, string stageId = null, string packageId = null)
    {
        actionType = ActionLogType.ONE_TIME_SHOP;
        OneTimeShopId = oneTimeShopId;
        // Get package type
        MasterOneTimeShop data = CRUDFactory.GetCRUDByModel<MasterOneTimeShop>().FindById(oneTimeShopId);
        // If the lookup returns null, GroupId stays null and PackageType keeps its default value.
        if (data != null)
        {
            GroupId = data.GroupId;
            PackageType = data.PackageType;
        }
        ActionType = action;
        // Empty strings are treated like null here, so an empty gachaId, stageId or packageId is
        // logged as null.
        if (!string.IsNullOrEmpty(gachaId))
        {
            GachaId = gachaId;
        }
        if (!string.IsNullOrEmpty(stageId))
        {
            StageId = stageId;
        }
        if (!string.IsNullOrEmpty(packageId))
        {
            PackageId = packageId;
        }
    }

    public string OneTimeShopId { get; set; }
    public PackageType PackageType { get; set; }
    public string GroupId { get; set; }
    public ShopActionType ActionType { get; set; }
    public string PackageId { get; set; }
    public string StageId { get; set; }
    public string GachaId { get; set; }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "one_time_shop_id", OneTimeShopId },
            { "group_id", GroupId },
            { "package_type", PackageType },
            { "action_type", ActionType },
            { "package_id", PackageId },
            { "stage_id", StageId },
            { "gacha_id", GachaId }
        };
        return dictRet;
    }
}
