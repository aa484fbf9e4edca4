/*
 * Applies coin expiry and its rollback to the user's DiamondBought balance, driven by a data
 * dictionary. Each outcome is recorded twice: as an action built from the result object and as a
 * named log event. The dictionary overloads read the amount and transaction id and then delegate
 * to the long overloads. Those overloads update the store and report the requested amount, the
 * applied amount and any error. Init must run before use, and the constructor calls it.
 */
using System;
using System.Collections.Generic;
using GarveTec;

public class ExpireCoinService : BriteLix.IService
{
    CRUD<AppData.UserInfo> userInfoCrud;

    public ExpireCoinService()
    {
        Init();
    }

    public void Init()
    {
        userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
    }

    public void ExpireCoin(Dictionary<string, object> data)
    {
        if (data != null)
        {
            // A missing key gives 0 and an empty id. The sign is dropped below, so -50 and 50 both
            // expire 50.
            long coinExpire = JsonParser.GetLong(data, "coinExpire", 0);
            string transId = JsonParser.GetString(data, "transactionId", string.Empty);
            // sink coin
            coinExpire = Math.Abs(coinExpire);
            var resultCoin = ExpireCoin(coinExpire);
            // -- log action
            ExpireCoinAction action = new ExpireCoinAction(transId,
                resultCoin.coinServer,
                resultCoin.coinApp,
                resultCoin.result, resultCoin.errorMessage);
            // The action and the event are written even when the result reports failure. The event
            // carries the requested amount, not the applied one.
            ActionWriter.InitWithAction(action).Write();
            // -- log event
            LANBETOLogBuilder builder = new LANBETOLogBuilder();
            builder.Name = ActionLogType.EXPIRE_COIN.ToString();
            builder.Append("expire_id", transId);
            builder.Append("expire_coin", coinExpire);
            LANBETOLog.LogEvent(builder);
        }
    }

    public void RollbackExpireCoin(Dictionary<string, object> data)
    {
        if (data != null)
        {
            long coinExpire = JsonParser.GetLong(data, "coinExpire", 0);
            string transId = JsonParser.GetString(data, "transactionId", string.Empty);
            // restore coin
            coinExpire = Math.Abs(coinExpire);
            var resultCoin = RollbackExpireCoin(coinExpire);
            // -- log action
            RollbackExpireCoinAction action = new RollbackExpireCoinAction(transId,
                resultCoin.coinServer,
                resultCoin.result, resultCoin.errorMessage);
            ActionWriter.InitWithAction(action).Write();
            // -- log event
            LANBETOLogBuilder builder = new LANBETOLogBuilder();
            builder.Name = ActionLogType.ROLLBACK_EXPIRE_COIN.ToString();
            builder.Append("rollback_id", transId);
            builder.Append("rollback_coin", coinExpire);
            LANBETOLog.LogEvent(builder);
        }
    }

    /// <summary>
    /// Removes up to coinExpire from DiamondBought without going below zero. coinServer keeps the
    /// requested amount and coinApp the amount actually removed. With a balance of 30 and 50
    /// requested, the balance becomes 0 and coinApp is 30. A missing user record or any exception
    /// sets result to false with a message.
    /// </summary>
    public ExpireCoinResult ExpireCoin(long coinExpire)
    {
        ExpireCoinResult result = new ExpireCoinResult();
        result.coinServer = coinExpire;
        try
        {
            var userInfo = userInfoCrud.FindOne();
            if (userInfo != null)
            {
                // coin
                Int64 oldCoin = userInfo.DiamondBought;
                if (coinExpire <= oldCoin)
                {
                    userInfo.SetDiamondBought(oldCoin - coinExpire);
                    result.coinApp = coinExpire;
                }
                else
                {
                    userInfo.SetDiamondBought(0);
                    result.coinApp = oldCoin;
                }
                result.result = true;
                userInfoCrud.Update(userInfo);
            }
            else
            {
                result.result = false;
                result.errorMessage = "Null user info";
            }
        }
        catch (Exception e)
        {
            result.result = false;
            result.errorMessage = e.Message;
        }
        return result;
    }

    /// <summary>
    /// Adds the full amount back with no upper bound, so on success coinApp equals the request.
    /// </summary>
    public ExpireCoinResult RollbackExpireCoin(long coinExpire)
    {
        ExpireCoinResult result = new ExpireCoinResult();
        result.coinServer = coinExpire;
        try
        {
            var userInfo = userInfoCrud.FindOne();
            if (userInfo != null)
            {
                // coin
                Int64 oldCoin = userInfo.DiamondBought;
                userInfo.SetDiamondBought(oldCoin + coinExpire);
                result.coinApp = coinExpire;
                result.result = true;
                userInfoCrud.Update(userInfo);
            }
            else
            {
                result.result = false;
                result.errorMessage = "Null user info";
            }
        }
        catch (Exception e)
        {
            result.result = false;
            result.errorMessage = e.Message;
        }
        return result;
    }

    #region Structs
    /// <summary>
    /// coinServer is the amount asked for and coinApp the amount applied to the balance. result
    /// stays false unless the update path sets it.
    /// </summary>
    public class ExpireCoinResult
    {
        public long coinServer;
        public long coinApp;
        public bool result = false;
        public string errorMessage;
    }
    #endregion
}
