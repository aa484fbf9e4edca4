/*
 * Loads two explanation resource ids for challenge missions from the inherited Config dictionary.
 * Deserialize must run after Config is set, and a null dictionary leaves both ids null.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class ChallengeMissionConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// comment challenge missiion 1 
        /// </summary>
        public string ExplainChallengeMission1Id { get; private set; }

        /// <summary>
        /// comment challenge missiion 2 
        /// </summary>
        public string ExplainChallengeMission2Id { get; private set; }

        #region ConfigSerialzer members
        public void Deserialize()
        {
            ParseObject(Config);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // A missing key yields the string.Empty fallback instead of null.
                this.ExplainChallengeMission1Id = JsonParser.GetString(data, "explain_challenge_mission_1_id", string.Empty);
                this.ExplainChallengeMission2Id = JsonParser.GetString(data, "explain_challenge_mission_2_id", string.Empty);
            }
        }
        #endregion

        public void ResetRef()
        {
        }
    }
}
