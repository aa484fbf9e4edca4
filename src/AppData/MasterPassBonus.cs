/*
 * Holds a pass bonus master record: its dates, length in days, per-platform diamond package Ids,
 * reward Ids per day, monster choices and popup assets, all parsed from one JSON object by
 * ParseObject. Related records come from the CRUD store on demand. The diamond package getters and
 * MonsterChoiceSorted compute on every read, while DefaultReward, MonsterInfo and AllRewards are
 * cached until ResetRef. AllRewards expands the sparse OtherRewardList into one reward per day and
 * fills the gaps with DefaultReward, while OtherRewardByDay answers for a single day without that
 * fallback.
 */
using System.Collections.Generic;
using System.Linq;
using static CommonObj;

namespace AppData
{
    public class MasterPassBonus : JsonSerializer, CRUDInterface
    {
        public string Id { get; private set; }
        public string Title { get; private set; }
        public string Description { get; private set; }
        public MonpassTypeEnum PassBonusType { get; private set; }
        public long StartDate { get; private set; }
        public long EndDate { get; private set; }
        /// <summary>
        /// Number of days the pass runs; AllRewards produces exactly this many entries.
        /// </summary>
        public int EffectDay { get; private set; }
        public string DiamondPackageAdrId { get; private set; }
        public string DiamondPackageIosId { get; private set; }
        public string DiamondPackagePcId { get; private set; }
        public string DiamondPackageAdrDoubleId { get; private set; }
        public string DiamondPackageIosDoubleId { get; private set; }
        public string DiamondPackagePcDoubleId { get; private set; }
        public string DefaultRewardId { get; private set; }
        /// <summary>
        /// Sparse per-day overrides keyed by Idx and counted from 1; days without an entry get
        /// DefaultReward in AllRewards.
        /// </summary>
        public List<MasterLoginBonus.Reward> OtherRewardList { get; private set; }
        public List<ItemContentPriority> MonsterChoiceSettingList { get; private set; }
        public List<MonsterReceiveDay> ReceiveMonsterSingleList { get; private set; }
        public List<MonsterReceiveDay> ReceiveMonsterDoubleList { get; private set; }
        public string BuyContinueRewardSingleId { get; private set; }
        public string BuyContinueRewardDoubleId { get; private set; }
        public int HourEffectBuyContinue { get; private set; }
        public string MonsterInfoId { get; private set; }
        public string PopupStartImageId { get; private set; }
        public string PopupEndImageId { get; private set;}
        public string PopupEndContinueImageId { get; private set; }
        public string IconId { get; private set; }
        public string ReceiveRewardAnimationId { get; private set; }
        public int DayShowPopupStart { get; private set; }
        public string RewardPopupTitle { get; private set; }

        #region CRUDInterface implementation
        public string GetId()
        {
            return this.Id.ToString();
        }

        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterPassBonus>().GetSerializeFromDB(this.Id);
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            var data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
            if (data != null) ParseObject(data);
        }

        // Json から各変数に格納する
        private void ParseObject(Dictionary<string, object> data) 
        {
            // A null dictionary leaves every field as it was, including the cached values that
            // ResetRef clears.
            if (data == null) return;
            this.Id = JsonParser.GetString(data, "id", string.Empty);
            this.Title = JsonParser.GetString(data, "title", string.Empty);
            this.Description = JsonParser.GetString(data, "description", string.Empty);
            this.StartDate = JsonParser.GetLong(data, "start_date", 0);
            this.EndDate = JsonParser.GetLong(data, "end_date", 0);
            // The fallback passed here is 30 rather than 0, so when JsonParser falls back,
            // AllRewards still spans 30 days.
            this.EffectDay = JsonParser.GetInt(data, "effect_day", 30);
            this.DiamondPackageAdrId = JsonParser.GetString(data, "diamond_package_adr_id", string.Empty);
            this.DiamondPackageIosId = JsonParser.GetString(data, "diamond_package_ios_id", string.Empty);
            this.DiamondPackagePcId = JsonParser.GetString(data, "diamond_package_pc_id", string.Empty);
            this.DefaultRewardId = JsonParser.GetString(data, "default_reward_id", string.Empty);
            this.OtherRewardList = MasterLoginBonus.Reward.ParseList(JsonParser.GetListDict(data, "other_reward_list", null));
            this.MonsterInfoId = JsonParser.GetString(data, "monster_info_id", string.Empty);
            this.PopupStartImageId = JsonParser.GetString(data, "popup_start_image_id", string.Empty);
            this.PopupEndImageId = JsonParser.GetString(data, "popup_end_image_id", string.Empty);
            this.PopupEndContinueImageId = JsonParser.GetString(data, "popup_end_continue_image_id", string.Empty);
            this.IconId = JsonParser.GetString(data, "icon_id", string.Empty);
            this.ReceiveRewardAnimationId = JsonParser.GetString(data, "receive_reward_animation_id", string.Empty);
            this.DayShowPopupStart = JsonParser.GetInt(data, "day_show_popup_start", 0);
            this.RewardPopupTitle = JsonParser.GetString(data, "reward_popup_title", string.Empty);
            this.PassBonusType = JsonParser.ParseEnumDefault<MonpassTypeEnum>(JsonParser.GetString(data, "pass_bonus_type", string.Empty));
            this.DiamondPackageAdrDoubleId = JsonParser.GetString(data, "diamond_package_adr_double_id", string.Empty);
            this.DiamondPackageIosDoubleId = JsonParser.GetString(data, "diamond_package_ios_double_id", string.Empty);
            this.DiamondPackagePcDoubleId = JsonParser.GetString(data, "diamond_package_pc_double_id", string.Empty);
            // The JSON key is monster_for_choice_list, which differs from the property name.
            this.MonsterChoiceSettingList = ItemContentPriority.ParseList(JsonParser.GetListDict(data, "monster_for_choice_list", null));
            this.ReceiveMonsterSingleList = MonsterReceiveDay.ParseList(JsonParser.GetListDict(data, "receive_monster_single_list", null));
            this.ReceiveMonsterDoubleList = MonsterReceiveDay.ParseList(JsonParser.GetListDict(data, "receive_monster_double_list", null));
            this.HourEffectBuyContinue = JsonParser.GetInt(data, "hour_effect_buy_continue", 0);
            this.BuyContinueRewardSingleId = JsonParser.GetString(data, "buy_continue_reward_single_id", string.Empty);
            this.BuyContinueRewardDoubleId = JsonParser.GetString(data, "buy_continue_reward_double_id", string.Empty);
        }
        #endregion

        public MasterDiamondPackage DiamondPackage
        {
            get
            {
                // Looked up by DiamondPackageAdrId alone on every read; this getter does not
                // consult the Ios and Pc Ids.
                return CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(this.DiamondPackageAdrId);
            }
        }

        public List<ItemContentPriority> MonsterChoiceSorted
        {
            get{
                // Returns a new list sorted by ascending Priority on each read; OrderBy is stable,
                // so entries with equal priority keep their JSON order.
                return MonsterChoiceSettingList.OrderBy(s => s.Priority).ToList();
            }
        }
        public MasterDiamondPackage DiamondPackageDouble
        {
            get
            {
                // Like DiamondPackage, but uses DiamondPackageAdrDoubleId.
                return CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(this.DiamondPackageAdrDoubleId);
            }
        }

        private MasterGameReward _defaultReward = null;
        public MasterGameReward DefaultReward
        {
            get
            {
                // A null lookup result is not cached, so a missing reward is searched for again on
                // the next read.
                if(_defaultReward == null)
                {
                    _defaultReward = CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(DefaultRewardId);
                }

                return _defaultReward;
            }
        }

        public MasterGameReward OtherRewardByDay(int day)
        {
            // Returns the reward for the first entry whose Idx equals day, or null when none
            // matches; unlike AllRewards, it neither falls back to DefaultReward nor caches.
            for (var i = 0; i < OtherRewardList.Count; i++)
            {
                if (OtherRewardList[i].Idx == day) {
                    return CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(OtherRewardList[i].RewardId);
                }
            }
            return null;
        }

        private MasterMonster _monsterInfo = null;
        public MasterMonster MonsterInfo
        {
            get
            {
                if(_monsterInfo == null)
                {
                    _monsterInfo = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(MonsterInfoId);
                }
                return _monsterInfo;
            }
        }

        private List<MasterGameReward> allRewards = null;
        public List<MasterGameReward> AllRewards
        {
            get
            {
                // Built once and reused until ResetRef.
                if(allRewards == null)
                {
                    allRewards = new List<MasterGameReward>();
                    var crud = CRUDFactory.GetCRUDByModel<MasterGameReward>();
                    // Maps a day number to its reward Id; a repeated Idx in OtherRewardList makes
                    // Add throw ArgumentException, whereas OtherRewardByDay just takes the first
                    // match.
                    var dic = new Dictionary<int, string>();
                    foreach (var item in OtherRewardList)
                    {
                        dic.Add(item.Idx, item.RewardId);
                    }
                    // Days run from 1 through EffectDay, so list index 0 is day 1. Overrides with
                    // an Idx outside that range are ignored, and an EffectDay of 0 or less gives
                    // an empty list. Example: EffectDay 3 with one override {Idx 2, RewardId "r"}
                    // gives [DefaultReward, FindById("r"), DefaultReward].
                    for (int i = 1; i <= this.EffectDay; i++)
                    {
                        if (dic.ContainsKey(i))
                        {
                            var id = dic[i];
                            allRewards.Add(crud.FindById(id));
                        }
                        else
                        {
                            // The same cached DefaultReward object fills every day that has no
                            // override.
                            allRewards.Add(DefaultReward);
                        }
                    }

                }
                return allRewards;
            }
        }

        /// <summary>
        /// Clears the three cached values; the diamond package getters and MonsterChoiceSorted need
        /// no reset because they never cache.
        /// </summary>
        public void ResetRef()
        {
            _defaultReward = null;
            _monsterInfo = null;
            allRewards = null;
        }
    }

}
