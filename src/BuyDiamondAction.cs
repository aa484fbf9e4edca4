/*
 * Records a diamond package purchase as an action log entry. The purchase values are copied at
 * construction and handed out as a dictionary with snake_case keys.
 */
using System.Collections.Generic;

/// <summary>
/// Logs a diamond package bought: the store transaction, the package, the diamonds and the price.
/// </summary>
public class BuyDiamondAction : ActionBase
{
    private string TransactionId;
    private string PackageId;
    private string Title;
    private int Diamond;
    private int Price;
    private DiamondPackageTypeEnum PackageType;

    public BuyDiamondAction(string transactionId, string packageId, string title, int diamond, int price, DiamondPackageTypeEnum packageType)
    {
        actionType = ActionLogType.BUY_DIAMOND;
        TransactionId = transactionId;
        PackageId = packageId;
        Title = title;
        Diamond = diamond;
        Price = price;
        PackageType = packageType;
    }

    /// <summary>
    /// Always true; the other actions shown do not override this.
    /// </summary>
    public override bool IsPersistent()
    {
        return true;
    }

    public override Dictionary<string, object> Serialize()
    {
        // PackageType is stored by its enum name through ToString. The other values go in
        // unchanged.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "transaction_id", TransactionId },
            { "package_id", PackageId },
            { "title", Title },
            { "diamond", Diamond },
            { "price", Price },
            { "package_type", PackageType.ToString() },
        };
        return dictRet;
    }
}
