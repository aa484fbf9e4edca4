// Stand-in of the game's server: in-app purchases (ShopService.LaunchIAP, ShopService.VerifyPurchase).
//   /api/purchase/getpayload        {product_id} -> body {payload}: a new payload the user's purchase of that product
//                                   must carry (kept until a verify uses it)
//   /api/purchase/verifypurchaseadr {data (the store's original JSON), signature, current_diamond} -> body
//                                   {total_diamond, verify_success_time}: the purchase's developerPayload must be one
//                                   this user got for that productId (else status 2001, payload not found); the
//                                   bought total is current_diamond plus the diamonds of the master
//                                   MasterDiamondPackage whose package_code is the product (unknown product: 2002).
// The billing stand-in refuses every purchase unless a test sets it to paid, so verify is reached only then.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>A purchase payload handed out by getpayload.</summary>
    public sealed class PurchasePayload
    {
        public string Payload { get; set; }
        public string ProductId { get; set; }
        public long Created { get; set; }
        public long Verified { get; set; }
    }

    public sealed partial class User
    {
        public List<PurchasePayload> Payloads { get; set; } = new List<PurchasePayload>();
    }

    internal static class Shop
    {
        public const int PAYLOAD_NOT_FOUND = 2001;
        public const int VERIFY_FAIL = 2002;

        public static void Map(Server s)
        {
            s.Map("/api/purchase/getpayload", GetPayload, Access.Token, false, true);
            s.Map("/api/purchase/verifypurchaseadr", VerifyPurchase, Access.Token, false, true);
        }

        private static ApiReply GetPayload(ApiCall call)
        {
            string product = call.Str("product_id", string.Empty).Trim();
            if (product.Length == 0) return Envelope.Error(Envelope.INVALID_DATA, "product_id is empty");
            PurchasePayload p = new PurchasePayload
            {
                Payload = Guid.NewGuid().ToString("N"),
                ProductId = product,
                Created = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
            call.User.Payloads.Add(p);
            return Envelope.Ok(call, new JsonObject { ["payload"] = p.Payload });
        }

        private static ApiReply VerifyPurchase(ApiCall call)
        {
            JsonObject data = Envelope.ParseObject(call.Str("data", string.Empty));
            if (data == null) return Envelope.Error(VERIFY_FAIL, "purchase data is not JSON");
            string payload = Envelope.Str(data, "developerPayload") ?? string.Empty;
            string product = (Envelope.Str(data, "productId") ?? string.Empty).Trim();
            PurchasePayload p = call.User.Payloads.FirstOrDefault(x => x.Payload == payload && x.Verified == 0);
            if (p == null || p.ProductId != product) return Envelope.Error(PAYLOAD_NOT_FOUND, "payload not found");
            JsonObject package = call.Server.Master.Rows("MasterDiamondPackage")
                .Select(r => Envelope.ParseObject(r.Value))
                .FirstOrDefault(o => o != null && (Envelope.Str(o, "package_code") ?? string.Empty).Trim() == product);
            if (package == null) return Envelope.Error(VERIFY_FAIL, "unknown product " + product);
            long diamonds = Num(package, "diamond");
            p.Verified = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            return Envelope.Ok(call, new JsonObject
            {
                ["total_diamond"] = call.Long("current_diamond", 0) + diamonds,
                ["verify_success_time"] = p.Verified,
            });
        }

        private static long Num(JsonObject o, string key)
        {
            JsonNode n;
            if (!o.TryGetPropertyValue(key, out n) || n == null) return 0;
            long v;
            return long.TryParse(n.ToString(), out v) ? v : 0;
        }
    }
}
