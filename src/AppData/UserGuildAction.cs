/*
 * Records one guild-related player action, carrying stage, arena, PvP and gacha details, as a
 * sync-only model that round-trips through a flat JSON dictionary. A new instance gets a fresh
 * GUID and, when a UserInfo record exists, that user's Id as MemberId; Deserialize overwrites both
 * if it is used afterwards. ToDict adds seventeen keys on top of the base dictionary from
 * GetDefaultDict. ParseObject first restores the base fields with ParseDefaultData and then reads
 * the same seventeen keys back, so a key added to one method must also be added to the other.
 */
using UnityEngine;
using MiniJSON;
using System.Collections.Generic;
using System.Text;

namespace AppData
{
    public class UserGuildAction : BaseModel, JsonSerializer, UserModel
    {
        public UserGuildAction()
        {
            Id = GuidService.GetGUID();
            // FindOne is called without a filter, so whichever single UserInfo record it returns
            // is taken as the acting member; when it returns null, MemberId stays null until
            // something sets it.
            var userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
            if (userInfo != null)
            {
                MemberId = userInfo.Id;
            }
        }

        public UserGuildActionType UserActionType { set; get; }
        public string StageId { set; get; }
        public string GachaId { set; get; }
        public string SpecialShopId { set; get; }
        public string CampaignGachaId { set; get; }
        public string OneTimeGachaId { set; get; }
        public string PassBonusId { set; get; }
        public int GachaNum { set; get; }
        public string ArenaSeasonId { set; get; }
        public int ArenaPoint { set; get; }
        public ResultTypeEnum BattleResultType { set; get; }
        public PvpModeType PvpModeType { set; get; }
        public PvPType PvpType { set; get; }
        public bool IsNewbieAction { set; get; }
        public string GuildId { set; get; }
        public string MemberId { set; get; }
        public override bool NeedLogTime()
        {
            return true;
        }

        public override StorageTypeEnum StorageType()
        {
            // SyncOnly selects this model's storage mode in the base storage layer. It contrasts
            // with the CacheOnly mode of the guild member and history models.
            return StorageTypeEnum.SyncOnly;
        }

        public string GetId()
        {
            return Id;
        }

        public string Serialize()
        {
            return Json.Serialize(ToDict());
        }

        /// <summary>
        /// Replaces the GUID assigned in the constructor; Deserialize also overwrites Id from the
        /// id key.
        /// </summary>
        public void setID(string Id)
        {
            this.Id = Id;
        }

        public Dictionary<string, object> ToDict()
        {
            // GetDefaultDict supplies the base-model keys, so Dictionary.Add would throw
            // ArgumentException if that dictionary already held any key added below.
            var dictionary = GetDefaultDict();
            dictionary.Add("id", Id);
            // Enum properties go in as enum values, not strings; ParseObject reads these keys back
            // with GetString and converts them through ParseEnumDefault.
            dictionary.Add("user_action_type", UserActionType);
            dictionary.Add("stage_id", StageId);
            dictionary.Add("arena_season_id", ArenaSeasonId);
            dictionary.Add("arena_point", ArenaPoint);
            dictionary.Add("battle_result_type", BattleResultType);
            dictionary.Add("pvp_mode_type", PvpModeType);
            dictionary.Add("pvp_type", PvpType);
            dictionary.Add("is_newbie_action",IsNewbieAction);
            dictionary.Add("guild_id", GuildId);
            dictionary.Add("member_id", MemberId);
            dictionary.Add("gacha_id", GachaId);
            dictionary.Add("gacha_num", GachaNum);
            dictionary.Add("special_shop_id", SpecialShopId);
            dictionary.Add("campaign_gacha_id", CampaignGachaId);
            dictionary.Add("one_time_gacha_id", OneTimeGachaId);
            dictionary.Add("pass_bonus_id", PassBonusId);
            return dictionary;
        }

        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        public void Deserialize(string json)
        {
            // Text that does not parse to a JSON object gives null from the cast and leaves every
            // property unchanged.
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
                // Restores the base-model fields that GetDefaultDict wrote before this type's own
                // keys are read.
                ParseDefaultData(data);
                this.Id = JsonParser.GetString(data, "id", string.Empty);
                // A missing user_action_type reaches ParseEnumDefault as an empty string, so the
                // resulting value is whatever that helper falls back to.
                this.UserActionType = JsonParser.ParseEnumDefault<UserGuildActionType>(JsonParser.GetString(data, "user_action_type", string.Empty));
                this.StageId = JsonParser.GetString(data, "stage_id", string.Empty);
                this.ArenaSeasonId = JsonParser.GetString(data, "arena_season_id", string.Empty);
                this.ArenaPoint = JsonParser.GetInt(data, "arena_point", 0);
                this.BattleResultType = JsonParser.ParseEnumDefault<ResultTypeEnum>(JsonParser.GetString(data, "battle_result_type", string.Empty));
                this.PvpModeType = JsonParser.ParseEnumDefault<PvpModeType>(JsonParser.GetString(data, "pvp_mode_type", string.Empty));
                this.PvpType = JsonParser.ParseEnumDefault<PvPType>(JsonParser.GetString(data, "pvp_type", string.Empty));
                this.IsNewbieAction = JsonParser.GetBool(data, "is_newbie_action", false);
                this.GuildId = JsonParser.GetString(data, "guild_id", string.Empty);
                this.MemberId = JsonParser.GetString(data, "member_id", string.Empty);
                this.GachaId = JsonParser.GetString(data, "gacha_id", string.Empty);
                this.GachaNum = JsonParser.GetInt(data, "gacha_num", 0);
                this.SpecialShopId = JsonParser.GetString(data, "special_shop_id", "");
                this.CampaignGachaId = JsonParser.GetString(data, "campaign_gacha_id", "");
                this.OneTimeGachaId = JsonParser.GetString(data, "one_time_gacha_id", "");
                this.PassBonusId = JsonParser.GetString(data, "pass_bonus_id", "");
            }
        }

        /// <summary>
        /// Nothing to clear, since this model keeps no cached derived values, unlike
        /// UserGuildHistory.
        /// </summary>
        public void ResetRef()
        {
        }
    }
}
