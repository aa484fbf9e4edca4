// Stand-in for the device's billing service (the game's native in-app billing plug-in, IAPBinding): a plain stand-in
// that answers unpaid. Setup reports success at once so the game does not wait; every purchase is refused unless a
// test's own call sets PurchaseAcceptedForTests. There is no key, no store and no licence check here, and nothing
// in the game's own checks (receipt verification by the server) is bypassed. Answers go by UnitySendMessage:
// GameObject.Find(name).SendMessage(method, arg) of the engine stand-in (NativeMessage).
using System;
using System.Collections.Generic;
using System.Text;

public static class IAPBinding
{
    // Result messages. The consume answer is "<idOfPurchase>_<message>" and is split on '_', so no message holds one.
    public const string IAPSuccess = "Success";
    public const string IAPErrorNotSupport = "ErrorNotSupport";
    public const string IAPErrorPendingPurchase = "ErrorPendingPurchase";
    public const string IAPErrorConsumeNotFound = "ErrorConsumeNotFound";
    public const string IAPErrorConsumeTimeout = "ErrorConsumeTimeout";
    public const string IAPErrorPurchaseRefused = "ErrorPurchaseRefused";

    /// <summary>
    /// Only tests set this: when true a purchase goes through and gives a receipt (which the game still sends to its
    /// server for verification). False (the default): every purchase is refused with IAPErrorPurchaseRefused.
    /// </summary>
    public static bool PurchaseAcceptedForTests;

    private static readonly object _lock = new object();
    private static bool _isSetup;
    private static int _orderCount;
    // purchases made and not consumed yet, by idOfPurchase (the payload), in order
    private static readonly List<KeyValuePair<string, string>> _pending = new List<KeyValuePair<string, string>>();

    /// <summary>Product codes asked for, in order (refused ones included).</summary>
    public static readonly List<string> PurchaseRequests = new List<string>();

    public static bool IsSetup
    {
        get { lock (_lock) { return _isSetup; } }
    }

    /// <summary>Connects to the billing service; the answer (IAPSuccess) is sent at once.</summary>
    public static void SetupInappBilling(string gameObjectName, string callbackMethod)
    {
        lock (_lock)
        {
            _isSetup = true;
        }
        NativeMessage.Send(gameObjectName, callbackMethod, IAPSuccess);
    }

    public static bool CanMakePurchase()
    {
        return IsSetup;
    }

    /// <summary>
    /// Starts a purchase. False when billing is not set up. Otherwise true, and later the success method gets the
    /// receipt "Base64(originalJson)_payload_productCode_purchaseToken", or the error method gets a message.
    /// </summary>
    public static bool PurchaseProduct(string productCode, string payload, string gameObjectName, string successMethod,
        string errorMethod)
    {
        string receipt = null;
        lock (_lock)
        {
            if (!_isSetup)
            {
                return false;
            }
            PurchaseRequests.Add(productCode);
            if (PurchaseAcceptedForTests)
            {
                _orderCount++;
                string token = "standin-token-" + _orderCount;
                string originalJson = MiniJSON.Json.Serialize(new Dictionary<string, object> {
                    { "orderId", "STANDIN." + _orderCount },
                    { "productId", productCode },
                    { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
                    { "purchaseState", 0 },
                    { "developerPayload", payload },
                    { "purchaseToken", token }
                });
                receipt = Convert.ToBase64String(Encoding.UTF8.GetBytes(originalJson)) + "_" + payload + "_" + productCode + "_" + token;
                _pending.Add(new KeyValuePair<string, string>(payload, receipt));
            }
        }
        if (receipt != null)
        {
            NativeMessage.Send(gameObjectName, successMethod, receipt);
        }
        else
        {
            NativeMessage.Send(gameObjectName, errorMethod, IAPErrorPurchaseRefused);
        }
        return true;
    }

    /// <summary>Each purchase not consumed yet goes to resultMethod (its receipt), then finishMethod gets IAPSuccess.</summary>
    public static bool GetAllPendingListPurchases(string gameObjectName, string resultMethod, string finishMethod)
    {
        List<string> receipts = new List<string>();
        lock (_lock)
        {
            if (!_isSetup)
            {
                return false;
            }
            foreach (KeyValuePair<string, string> p in _pending)
            {
                receipts.Add(p.Value);
            }
        }
        foreach (string r in receipts)
        {
            NativeMessage.Send(gameObjectName, resultMethod, r);
        }
        NativeMessage.Send(gameObjectName, finishMethod, IAPSuccess);
        return true;
    }

    /// <summary>Consumes a purchase; the answer is "idOfPurchase_IAPSuccess" or "idOfPurchase_IAPErrorConsumeNotFound".</summary>
    public static bool ConsumePurchase(string idOfPurchase, string originalJson, string receipt, string gameObjectName,
        string callbackMethod)
    {
        bool found = false;
        lock (_lock)
        {
            if (!_isSetup)
            {
                return false;
            }
            for (int i = 0; i < _pending.Count; i++)
            {
                if (_pending[i].Key == idOfPurchase)
                {
                    _pending.RemoveAt(i);
                    found = true;
                    break;
                }
            }
        }
        NativeMessage.Send(gameObjectName, callbackMethod, idOfPurchase + "_" + (found ? IAPSuccess : IAPErrorConsumeNotFound));
        return true;
    }

    /// <summary>Back to a fresh device (tests).</summary>
    public static void ResetForTests()
    {
        lock (_lock)
        {
            _isSetup = false;
            _pending.Clear();
            PurchaseRequests.Clear();
            PurchaseAcceptedForTests = false;
        }
    }
}
