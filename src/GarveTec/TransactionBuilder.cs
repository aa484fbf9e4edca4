/*
 * Builds the TRANSACTION log event for one purchase. Scalar fields such as the transaction id,
 * receipt, store, real-currency price and package id each go in through one Append call under a
 * fixed key. Bought items and granted virtual currencies are exported to dictionaries and
 * collected into the "items" and "virtual_currencies" lists by the shared AddToList helper, so any
 * number of each can be logged. Every public method returns the builder, so one purchase can be
 * described in a single chained expression.
 */
using System.Collections.Generic;

namespace GarveTec
{
    /// <summary>
    /// Event of a real-money purchase: the store transaction, the price paid, the items bought and
    /// the virtual currency it brought.
    /// </summary>
    public class TransactionBuilder : LANBETOLogBuilder
    {
        const string TRANSACTION_EVENT_NAME = "TRANSACTION";

        /// <summary>
        /// Members are logged by name through SetTransactionServer. Renaming one changes the string
        /// written to the log.
        /// </summary>
        public enum TransactionServer
        {
            APPLE,
            GOOGLE,
            // Neither store: the editor and desktop builds.
            DUMMY
        }

        /// <summary>
        /// One thing bought: its id, type, name and count.
        /// </summary>
        public class Item
        {
            public Item(string id, string type, string name, int num)
            {
                Id = id;
                Type = type;
                Name = name;
                Num = num;
            }

            public string Id { get; set; }
            public string Type { get; set; }
            public string Name { get; set; }
            public int Num { get; set; }

            public Dictionary<string, object> Export()
            {
                // All four keys are written even when their values are null, so every exported
                // item has the same shape.
                return new Dictionary<string, object>
                {
                    { "item_id", Id },
                    { "item_type", Type },
                    { "item_name", Name },
                    { "item_num", Num }
                };
            }
        }

        /// <summary>
        /// Virtual currency the purchase gave: its type, the balance and the cumulative amount before
        /// the purchase, and the amount added.
        /// </summary>
        public class Currency
        {
            public Currency(string type, long lastBalance, long lastCumulativeNum, long num)
            {
                Type = type;
                LastBalance = lastBalance;
                LastCumulativeNum = lastCumulativeNum;
                Num = num;
            }

            public string Type { get; set; }
            public long LastBalance { get; set; }
            public long LastCumulativeNum { get; set; }
            public long Num { get; set; }

            /// <summary>
            /// The currency is exported with the same fixed set of four keys, nulls included.
            /// </summary>
            public Dictionary<string, object> Export()
            {
                return new Dictionary<string, object>
                {
                    { "vc_type", Type },
                    { "vc_last_balance", LastBalance },
                    { "vc_last_cumulative_num", LastCumulativeNum },
                    { "vc_num", Num }
                };
            }
        }

        public TransactionBuilder(Dictionary<string, object> data) : base(data)
        {
            // Set after the base constructor, so the event is named TRANSACTION even when data is
            // passed in.
            Name = TRANSACTION_EVENT_NAME;
        }

        public TransactionBuilder()
        {
            Name = TRANSACTION_EVENT_NAME;
        }

        public TransactionBuilder SetTransactionId(string transactionId)
        {
            // The cast succeeds only if Append returns a TransactionBuilder. That lets chained
            // calls keep using the setters declared here.
            return (TransactionBuilder)Append("transaction_id", transactionId);
        }

        public TransactionBuilder SetTransactionReceipt(string receipt)
        {
            return (TransactionBuilder)Append("transaction_receipt", receipt);
        }

        public TransactionBuilder SetTransactionServer(TransactionServer server)
        {
            // ToString gives the member name, so GOOGLE is logged as the text "GOOGLE", not as its
            // number.
            return (TransactionBuilder)Append("transaction_server", server.ToString());
        }

        public TransactionBuilder SetRealCurrencyType(string currencyType)
        {
            return (TransactionBuilder)Append("rc_type", currencyType);
        }

        public TransactionBuilder SetRealCurrencyNum(long num)
        {
            return (TransactionBuilder)Append("rc_num", num);
        }

        public TransactionBuilder SetRealCurrencyLastCumulativeNum(long cumulativeNum)
        {
            return (TransactionBuilder)Append("rc_last_cumulative_num", cumulativeNum);
        }

        public TransactionBuilder SetAffiliation(string affiliation)
        {
            return (TransactionBuilder)Append("affiliation", affiliation);
        }

        public TransactionBuilder SetPackageId(string packageId)
        {
            return (TransactionBuilder)Append("package_id", packageId);
        }

        public TransactionBuilder SetVerifySuccessTime(long time)
        {
            return (TransactionBuilder)Append("verify_success_time", time);
        }

        public TransactionBuilder AppendItem(Item item)
        {
            // A null item is turned into a null value, which AddToList ignores. In that case the
            // "items" list is neither created nor changed.
            AddToList("items", item == null ? null : item.Export());
            return this;
        }

        public TransactionBuilder AppendVirtualCurrency(Currency currency)
        {
            // Like AppendItem, a null currency leaves "virtual_currencies" untouched.
            AddToList("virtual_currencies", currency == null ? null : currency.Export());
            return this;
        }

        private void AddToList(string key, Dictionary<string, object> value)
        {
            if (value == null)
            {
                return;
            }
            List<object> list;
            // An existing List<object> under the key is extended. A missing key, or a value of
            // another type, gets a new list that replaces it.
            if (dict.ContainsKey(key) && dict[key] is List<object>)
            {
                list = (List<object>)dict[key];
            }
            else
            {
                list = new List<object>();
                dict[key] = list;
            }
            // Each call adds a new dictionary. Appending the same Item twice gives two entries,
            // because duplicates are not merged.
            list.Add(value);
        }
    }
}
