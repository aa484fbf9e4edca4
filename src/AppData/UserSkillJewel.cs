/*
 * Persists one owned skill jewel: its ids, its receive date and three flags. Its display values
 * come from the master jewel, which the MasterSkillJewel property fetches by SkillJewelId once and
 * caches until ResetRef. Every derived property falls back to a fixed value when no master is
 * found, so the jewel can still be listed and sorted.
 */
using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
    /// <summary>
    /// One skill jewel the player owns; SkillJewelId names its master jewel, and the skill values
    /// shown for it come from that master.
    /// </summary>
    public class UserSkillJewel : BaseModel, JsonSerializer, UserModel
    {
        private MasterSkillJewel _masterSkillJewel;

        public UserSkillJewel()
        {
        }

        public string SkillJewelId { get; set; }
        public long ReceiveDate { get; set; }
        /// <summary>
        /// Also used as the lock flag of the jewel.
        /// </summary>
        public bool IsFavorite { get; set; }
        public bool IsLocked { get; set; }
        public bool IsNew { get; set; }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Answers true to the base class's NeedLogTime query for every jewel.
        /// </summary>
        public override bool NeedLogTime()
        {
            return true;
        }

        public Dictionary<string, object> ToDict()
        {
            var dict = GetDefaultDict();
            dict.Add("id", Id);
            dict.Add("skill_jewel_id", SkillJewelId);
            dict.Add("receive_date", ReceiveDate);
            dict.Add("is_favorite", IsFavorite);
            dict.Add("is_locked", IsLocked);
            dict.Add("is_new", IsNew);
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

        /// <summary>
        /// Returns at once on null data, leaving the fields as they were. The flags default to
        /// false when their keys are absent.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data == null) return;
            ParseDefaultData(data);
            Id = JsonParser.GetString(data, "id", string.Empty);
            SkillJewelId = JsonParser.GetString(data, "skill_jewel_id", string.Empty);
            ReceiveDate = JsonParser.GetLong(data, "receive_date", 0);
            IsFavorite = JsonParser.GetBool(data, "is_favorite", false);
            IsLocked = JsonParser.GetBool(data, "is_locked", false);
            IsNew = JsonParser.GetBool(data, "is_new", false);
        }

        public MasterSkillJewel MasterSkillJewel
        {
            get
            {
                // The lookup is keyed by SkillJewelId, not Id. A lookup that finds nothing is not
                // cached and runs again on the next read.
                if (_masterSkillJewel == null && !string.IsNullOrEmpty(SkillJewelId))
                {
                    _masterSkillJewel = CRUDFactory.GetCRUDByModel<MasterSkillJewel>().FindById(SkillJewelId);
                }
                return _masterSkillJewel;
            }
        }

        /// <summary>
        /// Id read as a number, for sorting; 0 when Id is not a number.
        /// </summary>
        public long IdLongType
        {
            get
            {
                long value;
                // TryParse fails for null, empty or non-numeric text. For example, "12" gives 12
                // and "a1" gives 0, so all jewels with such ids sort together at 0.
                return long.TryParse(Id, out value) ? value : 0;
            }
        }

        public string Title
        {
            get { return MasterSkillJewel != null ? MasterSkillJewel.Title : string.Empty; }
        }

        public AttributeTypeEnum AttributeType
        {
            // Without a master, the jewel reads as ALMIGHTY here, as ONE for RarityType and as
            // UNIT for SkillScope, so filters and sorts treat it with these values.
            get { return MasterSkillJewel != null ? MasterSkillJewel.AttributeType : AttributeTypeEnum.ALMIGHTY; }
        }

        public RarityTypeEnum RarityType
        {
            get { return MasterSkillJewel != null ? MasterSkillJewel.RarityType : RarityTypeEnum.ONE; }
        }

        public int RarityTypeInt
        {
            // Gives the numeric value of the RarityType member, so its ordering follows the enum's
            // declared values.
            get { return (int)RarityType; }
        }

        public AnimationTypeEnum SkillScope
        {
            get { return MasterSkillJewel != null ? MasterSkillJewel.SkillScope : AnimationTypeEnum.UNIT; }
        }

        public string Image
        {
            get { return MasterSkillJewel != null ? MasterSkillJewel.Image : string.Empty; }
        }

        public void ResetRef()
        {
            _masterSkillJewel = null;
        }
    }
}
