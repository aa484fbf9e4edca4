/*
 * Records the server's rollback of expired coins as a persistent action log entry, including
 * whether the app could apply it and any error message.
 */
using System.Collections.Generic;

/// <summary>
/// Logs expired coins given back by the server, and whether the app could apply it.
/// </summary>
public class RollbackExpireCoinAction : ActionBase
{
    private string TransactionId;
    private long CoinServer;
    private bool Result;
    private string ErrorMessage;

    public RollbackExpireCoinAction(string transactionId, long coinServer, bool result, string errorMessage)
    {
        actionType = ActionLogType.ROLLBACK_EXPIRE_COIN;
        TransactionId = transactionId;
        CoinServer = coinServer;
        Result = result;
        ErrorMessage = errorMessage;
    }

    /// <summary>
    /// The only action type in this group that returns true here; the others keep ActionBase's
    /// behaviour.
    /// </summary>
    public override bool IsPersistent()
    {
        return true;
    }

    public override Dictionary<string, object> Serialize()
    {
        // A null error message is stored as a null value; the key is always present.
        Dictionary<string, object> dictRet = new Dictionary<string, object>() {
            { "transaction_id", TransactionId },
            { "coin_server", CoinServer },
            { "result", Result },
            { "error_message", ErrorMessage },
        };
        return dictRet;
    }
}
