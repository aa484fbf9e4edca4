/*
 * Records one player's progress on one stage: completion status, lock and active flags, and which
 * first-clear reward variants have been claimed. It round-trips this state through a snake_case
 * JSON dictionary. Most derived properties read the master stage definition, which is loaded by
 * StageId and cached until ResetRef. Many of them use it without a null check, so StageId must
 * resolve before they are read. StaminaCost and BadgeMission also load the player's area by
 * AreaId, and several properties call services from SF.Get. The reward flags to read or write are
 * chosen by the master stage's FirstClearRewardType.
 */
#region

using System;
using System.Collections.Generic;
using MiniJSON;

#endregion

namespace AppData
{
    /// <summary>
    /// Những Quest Đã Được Clear
    /// </summary>
    public class UserStage : BaseModel, JsonSerializer, UserModel
    {
        /// <summary>
        /// Cache keyed by StageId, not by Id. Only ResetRef clears it.
        /// </summary>
        private MasterStage _masterStage;

        public UserStage()
        {
        }

        /// <summary>
        /// Khu vực
        /// </summary>
        public string AreaId { get; internal set; }

        /// <summary>
        /// Màn chơi
        /// </summary>
        public string StageId { get; internal set; }

        /// <summary>
        /// Trạng thái hoàn thành quest
        /// </summary>
        public QuestStatusTypeEnum StatusType { get; internal set; }

        /// <summary>
        /// Thời gian hoàn thành quest
        /// </summary>
        public long CompletedDate { get; internal set; }

        /// <summary>
        /// Đã active hay chưa, áp dụng cho màn tiến hóa
        /// </summary>
        public bool IsActived { get; internal set; }

        /// <summary>
        /// Trạng thái khóa/mở quest
        /// </summary>
        public bool IsLocked { get; internal set; }

        /// <summary>
        /// Trạng thái Nhận quà lần đầu
        /// </summary>
        public bool IsReceivedFirstClear { get; internal set; }

        /// <summary>
        /// Trạng thái Nhận quà lần đầu (No Continue)
        /// </summary>
        public bool IsReceivedNoContinue { get; internal set; }

        /// <summary>
        /// Trạng thái Nhận quà lần đầu (Single)
        /// </summary>
        public bool IsReceivedSingle { get; internal set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Sets the record key only. The master lookup uses StageId, so this does not affect
        /// MasterStage.
        /// </summary>
        public void setID(string Id)
        {
            this.Id = Id;
        }

        public Dictionary<string, object> ToDict()
        {
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("area_id", AreaId);
            dict.Add("stage_id", StageId);
            // Written as the enum value itself. ParseObject reads it back as a string through
            // ParseEnumDefault.
            dict.Add("status_type", StatusType);
            dict.Add("completed_date", CompletedDate);
            dict.Add("is_actived", IsActived);
            dict.Add("is_locked", IsLocked);
            dict.Add("is_received_first_clear", IsReceivedFirstClear);
            dict.Add("is_received_no_continue", IsReceivedNoContinue);
            dict.Add("is_received_single", IsReceivedSingle);
            return dict;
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

        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null) return;
            ParseDefaultData(data);
            Id = JsonParser.GetString(data, "id", string.Empty);
            AreaId = JsonParser.GetString(data, "area_id", string.Empty);
            StageId = JsonParser.GetString(data, "stage_id", string.Empty);
            // When the key is missing, ParseEnumDefault receives an empty string.
            StatusType =
                JsonParser.ParseEnumDefault<QuestStatusTypeEnum>(
                    JsonParser.GetString(data, "status_type", string.Empty));
            CompletedDate = JsonParser.GetLong(data, "completed_date", 0L);
            // Unlike the other flags, this one defaults to true, so a record without the key
            // counts as active.
            IsActived = JsonParser.GetBool(data, "is_actived", true);
            IsLocked = JsonParser.GetBool(data, "is_locked", false);
            IsReceivedFirstClear = JsonParser.GetBool(data, "is_received_first_clear", false);
            IsReceivedNoContinue = JsonParser.GetBool(data, "is_received_no_continue", false);
            IsReceivedSingle = JsonParser.GetBool(data, "is_received_single", false);
        }

        public MasterStage MasterStage
        {
            get
            {
                // Looked up by StageId. A null result is not cached, so the lookup repeats on
                // every access.
                if (_masterStage == null)
                    _masterStage = CRUDFactory.GetCRUDByModel<MasterStage>().FindById(StageId);
                return _masterStage;
            }
        }

        public string Title
        {
            // Throws NullReferenceException if StageId matches no master stage.
            get { return MasterStage.Title; }
        }

        public int StaminaCost
        {
            get
            {
                // The steps run in a fixed order. Example: base cost 15 with the half-stamina
                // campaign active gives (int)(7.5 + 0.5) = 8, and the pass bonus then gives 8 − 5
                // = 3. A base cost of 5 with only the pass bonus falls to 0 and is raised to the
                // floor of 1.
                var stamina = MasterStage.StaminaCost;
                // AreaId must resolve to an area; a null result throws on the next line.
                var userArea = CRUDFactory.GetCRUDByModel<UserArea>().FindById(AreaId);
                // A very hard stage in a special area costs nothing until it is completed. This
                // check comes first, so halving and the pass bonus are skipped.
                if (userArea.MasterArea.AreaType == AreaTypeEnum.SPECIAL &&
                    MasterStage.DifficultType == DifficultTypeEnum.VERY_HARD
                    && StatusType != QuestStatusTypeEnum.COMPLETED) return 0;
                if (userArea.GetCampaignList(0L).ContainsKey(CampaignTypeEnum.HALF_STAMINA_COST))
                    stamina = (int) (stamina / 2.0f + 0.5);
                if (IsPassBonus)
                {
                    stamina -= 5;
                    if (stamina < 1)
                        stamina = 1;
                }

                return stamina;
            }
        }

        public bool IsPassBonus
        {
            get
            {
                // The bonus applies only to these four difficulty types, and only while
                // PassBonusService reports that stamina is available.
                var type = MasterStage.DifficultType;
                if (type == DifficultTypeEnum.HARD || type == DifficultTypeEnum.VERY_HARD ||
                    type == DifficultTypeEnum.ULTIMATE || type == DifficultTypeEnum.EXCELLENT)
                {
                    if (SF.Get<PassBonusService>().IsAvailableStamina()) return true;
                }

                return false;
            }
        }

        public bool IsShowReward
        {
            get
            {
                // True only when a reward object exists and its type is something other than NONE.
                if (MasterStage.FirstClearReward != null && MasterStage.FirstClearRewardType != FirstClearRewardType.NONE
                ) return true;
                return false;
            }
        }

        /// <summary>
        /// đk nhận thưởng
        /// </summary>
        public bool isReceiveReward
        {
            get
            {
                // && binds tighter than ||, so this is three separate type-and-flag pairs.
                // FIRST_CLEAR checks completion status, not IsReceivedFirstClear. Type NONE always
                // gives false.
                if (MasterStage.FirstClearRewardType == FirstClearRewardType.FIRST_CLEAR &&
                    StatusType == QuestStatusTypeEnum.COMPLETED
                    || MasterStage.FirstClearRewardType == FirstClearRewardType.NO_CONTINUE && IsReceivedNoContinue
                    || MasterStage.FirstClearRewardType == FirstClearRewardType.SINGLE && IsReceivedSingle
                )
                    return true;
                return false;
            }
        }

        public string FirstClearReward
        {
            get
            {
                // Unlike most properties here, this one checks for null and returns an empty
                // string when there is no master stage or no reward.
                var name = string.Empty;
                if (MasterStage != null)
                    if (MasterStage.FirstClearReward != null)
                        name = SF.Get<StageService>().GetRewardName(MasterStage.FirstClearReward);

                return name;
            }
        }

        public string StageNameNo
        {
            get
            {
                var name = string.Empty;
                if (MasterStage != null)
                    name = MasterStage.StageNo;
                return name;
            }
        }

        public bool ShowBadgeMission
        {
            get
            {
                // This variable is never changed, so the getter returns true only from one of the
                // two mission checks. Those checks look at MISSION_5 first and then MISSION_ID_65.
                var show = false;
                // check mission
                var userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_5);
                // A mission counts only while it is not DONE and its master mission points at this
                // stage's master Id.
                if (userMission != null)
                    if (userMission.StatusType != MissionStatusTypeEnum.DONE)
                        if (MasterStage != null && MasterStage.Id == userMission.MasterMission.StageId)
                            return true;

                userMission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_ID_65);
                if (userMission != null)
                    if (userMission.StatusType != MissionStatusTypeEnum.DONE)
                        if (MasterStage != null && MasterStage.Id == userMission.MasterMission.StageId)
                            return true;

                return show;
            }
        }

        public string BadgeMission
        {
            get
            {
                // Passes the area's own badge through unchanged. Throws if AreaId matches no area.
                var userArea = CRUDFactory.GetCRUDByModel<UserArea>().FindById(AreaId);
                return userArea.BadgeMission;
            }
        }

        public bool IsHaveCondition
        {
            get { return MasterStage.MasterStageCondition != null; }
        }

        public string IconRewardId
        {
            get { return SF.Get<StageService>().GetRewardImageId(MasterStage.FirstClearReward, true); }
        }

        public void SetReceivedReward(bool isReceived = true)
        {
            // NONE and FIRST_CLEAR both write IsReceivedFirstClear. A type not listed here changes
            // nothing.
            switch (MasterStage.FirstClearRewardType)
            {
                case FirstClearRewardType.FIRST_CLEAR:
                    IsReceivedFirstClear = isReceived;
                    break;
                case FirstClearRewardType.NONE:
                    IsReceivedFirstClear = isReceived;
                    break;
                case FirstClearRewardType.NO_CONTINUE:
                    IsReceivedNoContinue = isReceived;
                    break;
                case FirstClearRewardType.SINGLE:
                    IsReceivedSingle = isReceived;
                    break;
            }
        }

        public bool IsReceivedReward
        {
            get
            {
                // This getter has a side effect. For FIRST_CLEAR on a completed stage, it sets
                // IsReceivedFirstClear to true, and the next ToDict writes that value. NONE
                // returns false even if SetReceivedReward set the flag.
                switch (MasterStage.FirstClearRewardType)
                {
                    case FirstClearRewardType.FIRST_CLEAR:
                        if (StatusType == QuestStatusTypeEnum.COMPLETED) IsReceivedFirstClear = true;

                        return IsReceivedFirstClear;
                    case FirstClearRewardType.NO_CONTINUE:
                        return IsReceivedNoContinue;
                    case FirstClearRewardType.SINGLE:
                        return IsReceivedSingle;
                }

                return false;
            }
        }

        /// <summary>
        /// check xem stage có thuộc quest giới hạn theo thời gian không
        /// </summary>
        public bool IsLimitRank
        {
            get
            {
                // Delegates to StageService using StageId. The ternary passes the result through
                // unchanged.
                return SF.Get<StageService>().IsLimitRankStage(StageId) ? true : false;
            }
        }
        public void ResetRef()
        {
            // The next read of MasterStage loads it again.
            _masterStage = null;
        }
    }
}
