/*
 * Holds one CRM partner trigger parsed from a JSON object, and resolves its reward lazily.
 * RewardId is read from "reward_id" but kept private, so callers reach the reward only through
 * GameReward. GameReward looks it up once through CRUDFactory and caches it until ResetRef.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{
    public class MasterCRMPartnerTrigger : JsonSerializer
    {
        public MasterCRMPartnerTrigger()
        { }

        public string Id { get; private set; }
        public string TriggerId { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
        /// <summary>
        /// RewardId is private, so it is only read when GameReward resolves it.
        /// </summary>
        private string RewardId { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterCRMPartnerTrigger>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> jsonDict = Json.Deserialize(json) as Dictionary<string, object>;
            if (jsonDict != null)
            {
                ParseObject(jsonDict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id", string.Empty);
                TriggerId = JsonParser.GetString(data, "trigger_id", string.Empty);
                Name = JsonParser.GetString(data, "name", string.Empty);
                Description = JsonParser.GetString(data, "description", string.Empty);
                RewardId = JsonParser.GetString(data, "reward_id", string.Empty);
            }
        }

        #region Manual code

        public MasterGameReward _gameReward;
        /// <summary>
        /// A found reward is cached and kept even if a later parse changes RewardId, until ResetRef
        /// clears it. If the lookup returns null, nothing is cached and the next access tries
        /// again.
        /// </summary>
        public MasterGameReward GameReward
        {
            get
            {
                if (_gameReward == null)
                {
                    _gameReward = CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(RewardId);
                }
                return _gameReward;
            }
        }

        public void ResetRef()
        {
            // Clearing the cache makes the next GameReward access look the reward up again from
            // the current RewardId.
            _gameReward = null;
        }

        #endregion
    } // class: MasterCRMPartnerTrigger

} // namespace: AppData
