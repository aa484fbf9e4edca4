/*
 * Tracks one player's pass bonus purchase. It holds when rewards were received, which reward is
 * current, purchase and expiry flags, a stamina window, and which package type and monsters the
 * player chose. Fields round-trip through MiniJSON, and the master pass bonus is fetched by
 * MasterPassBonusId and cached until ResetRef. The master's per-day schedules drive MonsterReceive
 * and ListMonsterReward, while GetEndTime and GetEndBuyContinue derive time limits from the
 * received time, the master's effect length and the shop package's buy-continue window.
 */
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

namespace AppData
{
    public class UserPassBonus : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// Cache for the MasterPassBonus property, cleared by ResetRef.
        /// </summary>
        private MasterPassBonus _masterPassBonus;

        public UserPassBonus()
        {
        }

        /// <summary>
        /// Written and read under the key received_date, not received_time.
        /// </summary>
        public long ReceivedTime { get; set; }

        public int CurrentReward { get; set; }

        public string CurrentRewardId { get; set; }

        public string MasterPassBonusId { get; set; }

        public bool NotifyExpired { get; set; }

        public bool IsEnd { get; set; }

        public long ShowDialogBuyTime { get; set; }

        public bool IsBought { get; set; }

        public int ReceiveRewardDay { get; set; }

        public long LastReceivedReward { get; set; }
        
        /// <summary>
        /// The stamina start and end are only stored and round-tripped; nothing in this class reads
        /// them.
        /// </summary>
        public long StaminaStart { get; set; }

        public long StaminaEnd { get; set; }

        public MonpassPackageChoice PackageChoiceType { get; set; }

        /// <summary>
        /// MonsterChoiceOne and MonsterChoiceTwo are the monster ids that ListMonsterReward uses as
        /// dictionary keys.
        /// </summary>
        public string MonsterChoiceOne { get; set; }

        public string MonsterChoiceTwo { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("received_date", ReceivedTime);
            dict.Add("current_reward", CurrentReward);
            dict.Add("current_reward_id", CurrentRewardId);
            dict.Add("master_pass_bonus_id", MasterPassBonusId);
            dict.Add("notify_expired", NotifyExpired);
            dict.Add("is_end", IsEnd);
            dict.Add("show_dialog_buy_time", ShowDialogBuyTime);
            dict.Add("is_bought", IsBought);
            dict.Add("receive_reward_day", ReceiveRewardDay);
            dict.Add("stamina_start", StaminaStart);
            dict.Add("stamina_end", StaminaEnd);
            // The enum value is added as is, while ParseObject reads this key back as a string
            // through ParseEnumDefault.
            dict.Add("package_choice_type", PackageChoiceType);
            dict.Add("monster_choice_one", MonsterChoiceOne);
            dict.Add("monster_choice_two", MonsterChoiceTwo);
            dict.Add("last_received_reward", LastReceivedReward);
            return dict;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            Dictionary<string, object> dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                ParseDefaultData(data);
                Id = JsonParser.GetString(data, "id", string.Empty);
                ReceivedTime = JsonParser.GetLong(data, "received_date");
                CurrentReward = JsonParser.GetInt(data, "current_reward");
                CurrentRewardId = JsonParser.GetString(data, "current_reward_id", string.Empty);
                MasterPassBonusId = JsonParser.GetString(data, "master_pass_bonus_id", string.Empty);
                NotifyExpired = JsonParser.GetBool(data, "notify_expired");
                IsEnd = JsonParser.GetBool(data, "is_end");
                ShowDialogBuyTime = JsonParser.GetLong(data, "show_dialog_buy_time");
                IsBought = JsonParser.GetBool(data, "is_bought");
                ReceiveRewardDay = JsonParser.GetInt(data, "receive_reward_day");
                StaminaStart = JsonParser.GetLong(data, "stamina_start");
                StaminaEnd = JsonParser.GetLong(data, "stamina_end");
                // A missing key passes an empty string to ParseEnumDefault, which decides the
                // fallback choice.
                PackageChoiceType = JsonParser.ParseEnumDefault<MonpassPackageChoice>(JsonParser.GetString(data, "package_choice_type", string.Empty));
                MonsterChoiceOne = JsonParser.GetString(data, "monster_choice_one", string.Empty);
                MonsterChoiceTwo = JsonParser.GetString(data, "monster_choice_two", string.Empty);
                LastReceivedReward = JsonParser.GetLong(data, "last_received_reward");
            }
        }

        public MasterPassBonus MasterPassBonus
        {
            get
            {
                // MasterPassBonusId, not Id, selects the master record. A null result is retried
                // on every read.
                if (_masterPassBonus == null)
                {
                    _masterPassBonus = CRUDFactory.GetCRUDByModel<MasterPassBonus>().FindById(this.MasterPassBonusId);
                }
                return _masterPassBonus;
            }
        }

        /// <summary>
        /// Returns the scheduled quantities for a day. The list is empty when there is no master,
        /// the master is not TYPE_TWO, or no schedule row has that day. SINGLE reads the single
        /// list and yields one number; any other choice reads the double list and yields two. Only
        /// the first matching row is used. Example: a double row for day 3 with quantities 2 and 1
        /// gives [2, 1].
        /// </summary>
        public List<int> MonsterReceive(int day)
        {
            var monsterReceiveNumber = new List<int>();
            if (this.MasterPassBonus != null && this.MasterPassBonus.PassBonusType == MonpassTypeEnum.TYPE_TWO)
            {
                if (PackageChoiceType == MonpassPackageChoice.SINGLE)
                {
                    var monsterReceiveSchedules = MasterPassBonus.ReceiveMonsterSingleList;
                    for (var i = 0; i < monsterReceiveSchedules.Count; i++)
                    {
                        if (monsterReceiveSchedules[i].Day == day)
                        {
                            monsterReceiveNumber.Add(monsterReceiveSchedules[i].MonsterFirstQuantity);
                            break;
                        }
                    }
                }
                else
                {
                    var monsterReceiveSchedules = MasterPassBonus.ReceiveMonsterDoubleList;
                    for (var i = 0; i < monsterReceiveSchedules.Count; i++)
                    {
                        if (monsterReceiveSchedules[i].Day == day)
                        {
                            monsterReceiveNumber.Add(monsterReceiveSchedules[i].MonsterFirstQuantity);
                            monsterReceiveNumber.Add(monsterReceiveSchedules[i].MonsterSecondQuantity);
                            break;
                        }
                    }
                }
            }

            return monsterReceiveNumber;
        }
        /// <summary>
        /// Builds per-slot reward dictionaries for one day, mapping the chosen monster ids to
        /// quantities. Only TYPE_TWO masters with the SINGLE or DOUBLE choice produce entries;
        /// other choices return an empty list. Slots with a quantity of 0 or less add nothing.
        /// </summary>
        public List<Dictionary<string,int>> ListMonsterReward(int day)
        {
            var monsterReceiveSchedule = new List<Dictionary<string, int>>();
            var monsterReward = new Dictionary<string, int>();
            if (this.MasterPassBonus != null && this.MasterPassBonus.PassBonusType == MonpassTypeEnum.TYPE_TWO)
            {
                if (PackageChoiceType == MonpassPackageChoice.SINGLE)
                {
                    var monsterReceiveSchedules = MasterPassBonus.ReceiveMonsterSingleList;
                    for (var i = 0; i < monsterReceiveSchedules.Count; i++)
                    {
                        if (monsterReceiveSchedules[i].Day == day)
                        {
                            // If two rows match the day and both have positive quantities, the
                            // second Dictionary.Add on the same MonsterChoiceOne key throws
                            // ArgumentException.
                            var monsterFirstQuantity = monsterReceiveSchedules[i].MonsterFirstQuantity;
                            if (monsterFirstQuantity > 0)
                            {
                                // In SINGLE mode the count is the scheduled quantity, and the
                                // same dictionary is reused for every matching row.
                                monsterReward.Add(MonsterChoiceOne, monsterFirstQuantity);
                                monsterReceiveSchedule.Add(monsterReward);
                            }
                        }
                    }
                }
                else if(PackageChoiceType == MonpassPackageChoice.DOUBLE)
                {
                    var monsterReceiveSchedules = MasterPassBonus.ReceiveMonsterDoubleList;
                    for (var i = 0; i < monsterReceiveSchedules.Count; i++)
                    {
                        if (monsterReceiveSchedules[i].Day == day)
                        {
                            var monsterFirstQuantity = monsterReceiveSchedules[i].MonsterFirstQuantity;
                            if (monsterFirstQuantity > 0)
                            {
                                // The schedule's MonsterFirst says which chosen monster receives
                                // the first-slot quantity. A value other than MONSTER_ONE or
                                // MONSTER_TWO still adds the dictionary, just with no entry from
                                // this step.
                                if (monsterReceiveSchedules[i].MonsterFirst == MonsterTypeEnum.MONSTER_ONE)
                                {
                                    RandomService.AddValueToDict(ref monsterReward, this.MonsterChoiceOne, monsterFirstQuantity);
                                }
                                else if (monsterReceiveSchedules[i].MonsterFirst == MonsterTypeEnum.MONSTER_TWO)
                                {
                                    RandomService.AddValueToDict(ref monsterReward, this.MonsterChoiceTwo, monsterFirstQuantity);
                                }
                                monsterReceiveSchedule.Add(monsterReward);
                            }
                            // A fresh dictionary separates the second slot from the first, so a
                            // row with quantities 3 and 1 yields two list entries rather than one.
                            monsterReward = new Dictionary<string, int>();
                            var monsterSecondQuantity = monsterReceiveSchedules[i].MonsterSecondQuantity;
                            if (monsterSecondQuantity > 0)
                            {
                                // Example: if the first slot is MONSTER_TWO with quantity 3, it
                                // went under MonsterChoiceTwo. A second slot of MONSTER_ONE with
                                // quantity 1 then goes under MonsterChoiceOne.
                                if (monsterReceiveSchedules[i].MonsterSecond == MonsterTypeEnum.MONSTER_ONE)
                                {
                                    RandomService.AddValueToDict(ref monsterReward, this.MonsterChoiceOne, monsterSecondQuantity);
                                }
                                else if (monsterReceiveSchedules[i].MonsterSecond == MonsterTypeEnum.MONSTER_TWO)
                                {
                                    RandomService.AddValueToDict(ref monsterReward, this.MonsterChoiceTwo, monsterSecondQuantity);
                                }
                                monsterReceiveSchedule.Add(monsterReward);
                            }
                        }
                    }
                }
            }
            return monsterReceiveSchedule;
        }

        public long GetEndTime()
        {
            // The end time is ReceivedTime plus EffectDay times TimeHelper.MILISECOND_IN_DAY; with
            // EffectDay 30, that is 30 of those day units after receipt. MasterPassBonus is
            // dereferenced without a null check, so a missing master throws
            // NullReferenceException.
            return ReceivedTime + MasterPassBonus.EffectDay * TimeHelper.MILISECOND_IN_DAY;
        }

        public long GetEndBuyContinue()
        {
            // The buy-continue window comes from the shop package's pass bonus supplied by
            // PassBonusService, not from this record's own master.
            MasterPassBonus packageMasterPassBonus = SF.Get<PassBonusService>().GetShopPackagePassBonus();
            if (packageMasterPassBonus != null)
            {
                // Takes one day off the end time and adds HourEffectBuyContinue hours; with 48
                // hours, the result lands one day after GetEndTime. Returns 0 when there is no
                // shop package.
                return GetEndTime() - TimeHelper.MILISECOND_IN_DAY + packageMasterPassBonus.HourEffectBuyContinue * TimeHelper.MILISECOND_IN_HOUR;
            }
            return 0;
        }

        public void ResetRef()
        {
            // Clears the cached master so that a changed MasterPassBonusId takes effect on the
            // next read.
            this._masterPassBonus = null;
        }
    }
}
