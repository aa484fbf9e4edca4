using System.Collections.Generic;

/// <summary>
/// Logs coins (diamonds) expired by the server: the server's and the app's amounts and whether the
/// app could apply it.
/// </summary>
public class ExpireCoinAction : ActionBase
{
    private string TransactionId;
    private long CoinServer;
    private long CoinApp;
    private bool Result;
    private string ErrorMessage;

    public ExpireCoinAction(string transactionId, long coinServer, long coinApp, bool result, string errorMessage)
    {
        actionType = ActionLogType.EXPIRE_COIN;
        TransactionId = transactionId;
        CoinServer = coinServer;
        CoinApp = coinApp;
        Result = result;
        ErrorMessage = errorMessage;
    }

    public override bool IsPersistent()
    {
        return true;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "transaction_id", TransactionId },
            { "coin_server", CoinServer },
            { "coin_app", CoinApp },
            { "result", Result },
            { "error_message", ErrorMessage },
        };
        return dictRet;
    }
}
