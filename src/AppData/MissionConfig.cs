/*
 * Loads the rank used for mission reward notifications from the inherited Config dictionary when
 * Deserialize runs.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class MissionConfig : MasterConfig, ConfigSerialzer
    {
        /// <summary>
        /// rank notify mission reward
        /// </summary>
        /// <value><c>RankNotifyMissionReward</c> property.</value>
        public int RankNotifyMissionReward { get; private set; }

        #region ConfigSerialzer members
        public void Deserialize()
        {
            ParseObject(Config);
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // Falls back to 20; with a null Config the property stays 0.
                this.RankNotifyMissionReward = JsonParser.GetInt(data, "rank_notify_mission_reward", 20);
            }
        }
        #endregion

        public void ResetRef()
        {
        }
    }
}
