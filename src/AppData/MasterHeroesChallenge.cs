/*
 * Describes one heroes challenge event: its time span, reward dates, three reward ids and a list
 * of participating areas read from area_data_list. The reference properties resolve the reward ids
 * through the CRUD store and cache them. The area properties derive area ids, master areas and
 * clipped date windows from AreaList on first access and keep them for the life of the instance.
 * LstDateTime intersects each area's date windows with the challenge's StartDate to EndDate range,
 * using TimeAvailable.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    public class MasterHeroesChallenge : JsonSerializer
    {
        /// <summary>
        /// Two of the three reward caches share the MasterArenaRankingReward type but are looked up
        /// with different ids.
        /// </summary>
        MasterArenaRankingReward _masterGuildRankingReward;
        MasterArenaRankingReward _masterPersonalRankingReward;
        MasterArenaPointReward _masterScoreReward;

        /// <summary>
        /// Caches derived from AreaList; each is built on first access and nothing in this class
        /// clears it.
        /// </summary>
        List<string> _lstAreaId;
        List<MasterArea> _lstMasterArea;
        List<CommonObj.ItemDateTime> _lstDateTime;

        public MasterHeroesChallenge()
        {
        }

        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public long StartDate { get; private set; }
        public long EndDate { get; private set; }
        public long SendRewardDate { get; private set; }
        public long EndSeasonDate { get; private set; }
        public string ScoreRewardId { get; private set; }
        public string GuildRankingRewardId { get; private set; }
        public string PersonalRankingRewardId { get; private set; }
        public List<CommonObj.ItemImageObj> AreaList { get; private set; }

        public string GetId()
        {
            return Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterHeroesChallenge>().GetSerializeFromDB(Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null) ParseObject(dict);
        }

        void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                Id = JsonParser.GetString(data, "id");
                Title = JsonParser.GetString(data, "title");
                Description = JsonParser.GetString(data, "description");
                StartDate = JsonParser.GetLong(data, "start_date");
                EndDate = JsonParser.GetLong(data, "end_date");
                SendRewardDate = JsonParser.GetLong(data, "send_reward_date");
                EndSeasonDate = JsonParser.GetLong(data, "end_season_date");
                ScoreRewardId = JsonParser.GetString(data, "score_reward_id");
                GuildRankingRewardId = JsonParser.GetString(data, "guild_ranking_reward_id");
                PersonalRankingRewardId = JsonParser.GetString(data, "personal_ranking_reward_id");
                // AreaList comes from the "area_data_list" key, and every area property below
                // iterates it, so it must be set before any of them is read.
                AreaList = CommonObj.ItemImageObj.ParseList(JsonParser.GetListDict(data, "area_data_list"));
            }
        }

        #region REFERENCE

        public MasterArenaRankingReward MasterGuildRankingReward
        {
            get
            {
                if (_masterGuildRankingReward == null)
                {
                    // A missing reward leaves the cache null, and the lookup runs again on the
                    // next access.
                    _masterGuildRankingReward = CRUDFactory.GetCRUDByModel<MasterArenaRankingReward>().FindById(GuildRankingRewardId);
                }
                return _masterGuildRankingReward;
            }
        }

        public MasterArenaRankingReward MasterPersonalRankingReward
        {
            get
            {
                if (_masterPersonalRankingReward == null)
                {
                    _masterPersonalRankingReward = CRUDFactory.GetCRUDByModel<MasterArenaRankingReward>().FindById(PersonalRankingRewardId);
                }
                return _masterPersonalRankingReward;
            }
        }

        public MasterArenaPointReward MasterScoreReward
        {
            get
            {
                if (_masterScoreReward == null)
                {
                    _masterScoreReward = CRUDFactory.GetCRUDByModel<MasterArenaPointReward>().FindById(ScoreRewardId);
                }
                return _masterScoreReward;
            }
        }

        public List<string> LstAreaId
        {
            get
            {
                if (_lstAreaId == null)
                {
                    _lstAreaId = new List<string>();
                    foreach (var item in AreaList)
                    {
                        // Keeps AreaList's order and duplicates; the cached list itself is
                        // returned, so a caller's changes to it persist.
                        _lstAreaId.Add(item.Id);
                    }
                }
                return _lstAreaId;
            }
        }

        public List<MasterArea> LstMasterArea
        {
            get
            {
                if (_lstMasterArea == null)
                {
                    _lstMasterArea = new List<MasterArea>();
                    foreach (var item in AreaList)
                    {
                        // Areas are resolved through AreaService here, while LstDateTime uses the
                        // CRUD store directly; ids with no master area are skipped.
                        var areaMaster = SF.Get<AreaService>().GetMasterArea(item.Id);
                        if (areaMaster != null)
                        {
                            _lstMasterArea.Add(areaMaster);
                        }
                    }
                }
                // The cache keeps AreaList's order. Each call returns a new list sorted by
                // AttributeType, so the sort runs on every access and callers cannot change the
                // cache through the result.
                return _lstMasterArea.OrderBy(s => s.AttributeType).ToList();
            }
        }

        public List<CommonObj.ItemDateTime> LstDateTime
        {
            get
            {
                if (_lstDateTime == null)
                {
                    _lstDateTime = new List<CommonObj.ItemDateTime>();
                    foreach (var item in AreaList)
                    {
                        var areaMaster = CRUDFactory.GetCRUDByModel<MasterArea>().FindById(item.Id);
                        // Areas with no master record or an empty DateList add nothing.
                        if (areaMaster != null && areaMaster.DateList.Count > 0)
                        {
                            foreach (var dateItem in areaMaster.DateList)
                            {
                                // Three cases clip an area window to the challenge span. Example:
                                // with the challenge at 100 to 200, a window of 50 to 150 gives
                                // 100 to 150, 150 to 250 gives 150 to 200, and 120 to 180 is kept
                                // as is. Windows such as 50 to 80 or 250 to 300, which lie wholly
                                // outside the span, match no case and are dropped.
                                if (dateItem.StartDate < StartDate && TimeAvailable(dateItem.EndDate, StartDate, EndDate))
                                {
                                    _lstDateTime.Add(new CommonObj.ItemDateTime { StartDate = StartDate, EndDate = dateItem.EndDate, AreaInfo = areaMaster });
                                }
                                else if(dateItem.EndDate > EndDate && TimeAvailable(dateItem.StartDate, StartDate, EndDate))
                                {
                                    _lstDateTime.Add(new CommonObj.ItemDateTime { StartDate = dateItem.StartDate, EndDate = EndDate, AreaInfo = areaMaster });
                                }
                                else if(TimeAvailable(dateItem.StartDate, StartDate, EndDate) && TimeAvailable(dateItem.EndDate, StartDate, EndDate))
                                {
                                    _lstDateTime.Add(new CommonObj.ItemDateTime { StartDate = dateItem.StartDate, EndDate = dateItem.EndDate, AreaInfo = areaMaster });
                                }
                            }
                        }
                    }
                }
                // Returns a new copy sorted by each window's StartDate; the cached list keeps the
                // order in which windows were added.
                return _lstDateTime.OrderBy(o=>o.StartDate).ToList();
            }
        }

        private bool TimeAvailable(long timeCheck, long start, long end)
        {
            // Both bounds are inclusive: with start 100 and end 200, the values 100 and 200 pass
            // and 201 fails.
            return start <= timeCheck && timeCheck <= end ? true : false;
        }
        #endregion

        #region Action

        /// <summary>
        ///     Reset All Ref
        /// </summary>
        public void ResetRef()
        {
        }

        #endregion
    }
}
