/*
 * Loads monster awakening requirements from the inherited Config dictionary: the required rarity
 * types, counts of rare and other monsters, and a gold fee.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class MonsterAwakeConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// Rare monster required
        /// </summary>
        public int LimitRareRequire = 0;

        /// <summary>
        /// Other monster required
        /// </summary>
        public int LimitOtherRequire = 0;

        /// <summary>
        /// Fee awake
        /// </summary>
        public int GoldRequire = 0;
        /// <summary>
        /// アイテム取得データリストのプロパティ
        /// </summary>
        public List<RarityTypeEnum> RarityRequireTypeList { get; private set; }

        #region ConfigSerialzer members
        public void Deserialize()
        {
            ParseObject(Config);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // The enum list gets null as its fallback, so RarityRequireTypeList may be null
                // after parsing.
                this.RarityRequireTypeList = JsonParser.GetListEnum<RarityTypeEnum>(data, "rarity_require", null);
                // The three counts are public fields, not properties, so other code can overwrite
                // them after parsing. Their initializers of 0 match the 0 fallbacks here.
                this.LimitRareRequire = JsonParser.GetInt(data, "limit_rare_require", 0);
                this.LimitOtherRequire = JsonParser.GetInt(data, "limit_other_require", 0);
                this.GoldRequire = JsonParser.GetInt(data, "gold_require", 0);
            }
        }
        #endregion

        public void ResetRef()
        {
        }
    }
}
