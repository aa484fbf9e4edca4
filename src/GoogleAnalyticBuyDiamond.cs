/*
 * Reports a diamond package purchase to analytics. It reads the stored user info and, when
 * present, records rank, user id and device id as custom dimensions. If the stored dimension
 * record still marks the user as free, it switches the record to paid, saves it and sends the new
 * class as a dimension too. It then sets the diamond count as a metric and queues, on the main
 * thread, a transaction hit followed by an item hit for the same transaction id.
 */
using UnityEngine;
using System.Collections.Generic;
using AppData;

/// <summary>
/// Google analytic
/// buy diamond
/// </summary>
class GoogleAnalyticBuyDiamond
{
    public static void LogGoogleAnalytic(MasterDiamondPackage diamondPackage, string transactionId, string category)
    {
        try
        {
            //logtransaction
            var cri = CRUDFactory.GetCRUDByModel<UserInfo>();
            UserInfo info = cri.FindOne();

            Dictionary<int, string> customDimension = new Dictionary<int, string>();
            if (info != null)
            {
                customDimension.Add(GADefine.CustomDimemsions.USER_RANK, GADefine.Format.Rank(info.Rank));

                //update user class

                var dim = SF.Get<DimensionService>().FindOne();
                // The class update happens only on the free-to-paid transition. Later purchases by
                // an already paid user add no USER_CLASS dimension, and nothing happens when no
                // dimension record exists.
                if (dim != null && dim.UserClass.Equals(GADefine.UserClass.FREE_USER))
                {
                    customDimension.Add(GADefine.CustomDimemsions.USER_CLASS, GADefine.UserClass.PAID_USER);
                    dim.UserClass = GADefine.UserClass.PAID_USER;
                    SF.Get<DimensionService>().Update(dim);
                }

                //User info id
                customDimension.Add(GADefine.CustomDimemsions.USER_ID, info.Id);

                customDimension.Add(GADefine.CustomDimemsions.DEVICE_ID, ActionBase.DeviceId);

            }

            IDictionary<int, float> customMetrics = new Dictionary<int, float>();

            // Base plus bonus: Diamond 100 and BonusDiamond 20 give 120. A package worth zero
            // diamonds is reported as 1, so the metric and item quantity are never zero.
            int diamond = diamondPackage.BonusDiamond + diamondPackage.Diamond;
            if (diamond == 0)
            {
                diamond = 1;
            }
            customMetrics.Add(GADefine.CustomMetrics.DIAMOND_CHARGED_IN, diamond);

            //on logger
            ThreadUtil.ForceRunMainThread(() =>
            {
                // Revenue is the package price with tax and shipping as 0, affiliation "SHOP" and
                // currency "JPY". The helper sends nothing if its tracker is unset.
                GoogleAnalyticHelper.getInstance().LogTransaction(transactionId, "SHOP"
                                                                  , diamondPackage.Price, 0, 0,
                                                                  "JPY"
                                                                  , customDimension, customMetrics);

                Logger.LogMe("on log GA LogTransaction: " + transactionId + " title: " + diamondPackage.Title + "package code: " + diamondPackage.PackageCode +
                             " category: " + category
                             + " price: " + diamondPackage.Price + " quantity: " + diamond
                             );
                // The item hit shares the transaction id, and its quantity is the diamond count
                // rather than a package count. It reuses the same dimension and metric
                // dictionaries as the transaction.
                GoogleAnalyticHelper.getInstance().LogItem(transactionId,
                                                           diamondPackage.Title, diamondPackage.PackageCode, category,
                                                           diamondPackage.Price, diamond, "JPY",
                                                           customDimension, customMetrics);
            });
        }
        catch (UnityEngine.UnityException ex)
        {
            // Only UnityException is caught here; any other exception type raised above reaches
            // the caller.
            Logger.Log(ex.ToString());
        }

    }
}
