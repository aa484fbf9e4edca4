/*
 * Holds one application-settings record built from a JSON-style dictionary. ParseObject copies
 * each key into a typed property, using a constant or a zero/empty default when the key is absent,
 * and ToDict writes the same keys back out. Four nested record types follow the same pattern: a
 * constructor from a dictionary, ParseList for arrays, and ToDict/ToList for the reverse
 * direction. GachiLevelStar, Message, IosMessage and IsNewbieBonus are derived from the parsed
 * fields; GachiLevelStar caches its table, so call ResetRef after a new Deserialize.
 */
using MiniJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using Battle;

namespace AppData
{
    /// <summary>
    /// After construction every property keeps its language default (null lists, null strings,
    /// zeros), and only _gachiLevelStar starts as an empty dictionary. Values appear only once
    /// Deserialize has run ParseObject, so any code reading lists such as AdrMessageList before
    /// that sees null.
    /// </summary>
    public class MasterAppSetting : JsonSerializer
    {
        /// <summary>
        /// Cache behind GachiLevelStar, filled on its first read from RankLegend and Rank1 to
        /// Rank25. It stays as it is until ResetRef replaces it, because it is filled only while
        /// empty. A later Deserialize on its own therefore leaves the old rank values in it.
        /// </summary>
        private Dictionary<int, int> _gachiLevelStar = new Dictionary<int, int>();
        /// <summary>
        /// One reward entry pairing a string id with a count, read from the "id" and "num" keys.
        /// </summary>
        public class SenderReward
        {
            /// <summary>
            /// A null dictionary assigns nothing, so Id stays null and Num stays 0. A dictionary
            /// without the keys gives an empty string and 0 instead, because the defaults passed to
            /// GetString and GetInt apply only inside the check.
            /// </summary>
            public SenderReward(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    Id = data.GetString(KeyId, string.Empty);
                    Num = data.GetInt(KeyNum, 0);
                }
            }

            public string Id { get; private set; }
            public int Num { get; private set; }

            /// <summary>
            /// Builds one SenderReward per element, keeping input order and length. Each element is
            /// cast to Dictionary&lt;string, object&gt;, so an element of any other type throws
            /// InvalidCastException and stops the whole parse. A null element casts without error
            /// and becomes a reward with null Id and Num 0. The list passed in must not be null,
            /// since foreach on it throws.
            /// </summary>
            public static List<SenderReward> ParseList(List<object> list)
            {
                List<SenderReward> res = new List<SenderReward>();
                foreach (var data in list)
                {
                    Dictionary<string, object> item = (Dictionary<string, object>)data;
                    SenderReward element = new SenderReward(item);
                    res.Add(element);
                }
                return res;
            }
            /// <summary>
            /// Uses the same two key constants the constructor reads, so passing this output back
            /// to the constructor rebuilds an equal record.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>
                {
                    { KeyId, Id },
                    { KeyNum, Num }
                };
            }
            /// <summary>
            /// Converts each reward through ToDict in order. The outer ToDict stores this list of
            /// dictionaries under "sender_reward_list", where ParseObject reads it back through
            /// ParseList.
            /// </summary>
            public static List<object> ToList(List<SenderReward> list)
            {
                List<object> res = new List<object>();
                foreach (var item in list)
                {
                    res.Add(item.ToDict());
                }
                return res;
            }
        }

        /// <summary>
        /// Time-window entry with three values kept as raw strings: start_time, end_time and
        /// image_id. Nothing here parses the times or compares them.
        /// </summary>
        public class PvpTime
        {
            /// <summary>
            /// Leaves StartTime, EndTime and ImageId all null, unlike the dictionary constructor,
            /// which gives empty strings for missing keys.
            /// </summary>
            public PvpTime()
            {
            }
            /// <summary>
            /// With a non-null dictionary, each missing key becomes an empty string. With null, all
            /// three properties stay null.
            /// </summary>
            public PvpTime(Dictionary<string, object> data)
            {
                if(data != null)
                {
                    StartTime = data.GetString(KeyStartTime, string.Empty);
                    EndTime = data.GetString( KeyEndTime, string.Empty);
                    ImageId = data.GetString(KeyImageId, string.Empty);
                }
            }            

            //開始時間
            public string StartTime { get; private set; }
            public string EndTime { get; private set; }

            public string ImageId { get; private set; }

            /// <summary>
            /// Same conversion rule as SenderReward.ParseList: an element that is not a
            /// string-keyed dictionary throws, and a null element yields an entry whose properties
            /// are null.
            /// </summary>
            public static List<PvpTime> ParseList(List<object> list)
            {
                List<PvpTime> res = new List<PvpTime>();
                foreach (var data in list)
                {
                    Dictionary<string, object> item = (Dictionary<string, object>)data;
                    PvpTime element = new PvpTime(item);
                    res.Add(element);
                }
                return res;
            }
            /// <summary>
            /// Emits the raw strings unchanged. If the parameterless constructor was used, all
            /// three values are null.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>
                {
                    { KeyStartTime, StartTime },
                    { KeyEndTime, EndTime },
                    { KeyImageId, ImageId },
                };
            }
            /// <summary>
            /// Maps each entry through ToDict in order. The result is stored under "pvp_time_list"
            /// by the outer ToDict.
            /// </summary>
            public static List<object> ToList(List<PvpTime> list)
            {
                List<object> res = new List<object>();
                foreach (var item in list)
                {
                    res.Add(item.ToDict());
                }
                return res;
            }
        }

        /// <summary>
        /// One rule entry of a roulette condition list, holding two enums, three ints and a flag.
        /// ParseObject fills four lists of these: PvpItemConditionList, ItemConditionList,
        /// Item2ConditionList and GachiItemConditionList.
        /// </summary>
        public class RouletteItemCondition
        {
            /// <summary>
            /// Both enum fields are read as strings and handed to JsonParser.ParseEnumDefault, and
            /// a missing key passes it an empty string. Value, Rate and Priority default to 0 and
            /// IsPersonal to false. With null data nothing is assigned, so the enums keep their
            /// zero value.
            /// </summary>
            public RouletteItemCondition(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    ItemType = JsonParser.ParseEnumDefault<ItemTypeEnum>(data.GetString(KeyItemType, string.Empty));
                    ConditionType = JsonParser.ParseEnumDefault<RouletteItemConditionType>(data.GetString(KeyconditionType, string.Empty));
                    Value = data.GetInt(KeyValue, 0);
                    Rate = data.GetInt(KeyRate, 0);
                    Priority = data.GetInt(KeyPriority, 0);
                    IsPersonal = data.GetBool(KeyIsPersonal, false);
                }
            }

            public ItemTypeEnum ItemType { get; private set; }
            public RouletteItemConditionType ConditionType { get; private set; }
            public int Value { get; private set; }
            public int Rate { get; private set; }
            public int Priority { get; private set; }
            public bool IsPersonal { get; private set; }

            /// <summary>
            /// Same order-preserving, cast-per-element conversion as the other ParseList methods. A
            /// non-dictionary element throws, and a null one yields an entry with all defaults.
            /// </summary>
            public static List<RouletteItemCondition> ParseList(List<object> list)
            {
                List<RouletteItemCondition> res = new List<RouletteItemCondition>();
                foreach (var data in list)
                {
                    Dictionary<string, object> item = (Dictionary<string, object>)data;
                    RouletteItemCondition element = new RouletteItemCondition(item);
                    res.Add(element);
                }
                return res;
            }
            /// <summary>
            /// ItemType and ConditionType are stored as enum values here, while the constructor
            /// reads those keys as strings. Code consuming this dictionary therefore receives enum
            /// objects under "item_type" and "condition_type".
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>
                {
                    { KeyItemType, ItemType },
                    { KeyconditionType, ConditionType },
                    { KeyValue, Value },
                    { KeyRate, Rate },
                    { KeyPriority, Priority },
                    { KeyIsPersonal, IsPersonal }
                };
            }
            /// <summary>
            /// Converts each condition through ToDict in order. The outer ToDict uses it for all
            /// four condition lists.
            /// </summary>
            public static List<object> ToList(List<RouletteItemCondition> list)
            {
                List<object> res = new List<object>();
                foreach (var item in list)
                {
                    res.Add(item.ToDict());
                }
                return res;
            }
        }


        /// <summary>
        /// Effect entry pairing a category enum and an attribute enum with animation and sound id
        /// strings. ParseObject fills four lists of these: pow, skill, fever and default skill
        /// effects.
        /// </summary>
        public class Animation
        {
            /// <summary>
            /// Enum keys go through JsonParser.ParseEnumDefault as strings, and the id strings
            /// default to empty. A null dictionary leaves the enums at zero and both strings null.
            /// </summary>
            public Animation(Dictionary<string, object> data)
            {
                if (data != null)
                {
                    CategoryType = JsonParser.ParseEnumDefault<AnimationTypeEnum>(data.GetString(KeyCategoryType, string.Empty));
                    AttributeType = JsonParser.ParseEnumDefault<AttributeTypeEnum>(data.GetString(KeyAttributeType, string.Empty));
                    AnimationId = data.GetString(KeyAnimationId, string.Empty);
                    SoundId = data.GetString(KeySoundId, string.Empty);
                }
            }

            public AnimationTypeEnum CategoryType { get; private set; }
            public AttributeTypeEnum AttributeType { get; private set; }
            public string AnimationId { get; private set; }
            public string SoundId { get; private set; }

            /// <summary>
            /// Order-preserving conversion with the same per-element cast rule as the other nested
            /// ParseList methods.
            /// </summary>
            public static List<Animation> ParseList(List<object> list)
            {
                List<Animation> res = new List<Animation>();
                foreach (var data in list)
                {
                    Dictionary<string, object> item = (Dictionary<string, object>)data;
                    Animation element = new Animation(item);
                    res.Add(element);
                }
                return res;
            }
            /// <summary>
            /// Like RouletteItemCondition.ToDict, this writes the two enum properties as enum
            /// values rather than as the strings the constructor reads.
            /// </summary>
            public Dictionary<string, object> ToDict()
            {
                return new Dictionary<string, object>
                {
                    { KeyCategoryType, CategoryType },
                    { KeyAttributeType, AttributeType },
                    { KeyAnimationId, AnimationId },
                    { KeySoundId, SoundId },
                };
            }
            /// <summary>
            /// Converts each animation through ToDict in order, for the four effect-list keys in
            /// the outer ToDict.
            /// </summary>
            public static List<object> ToList(List<Animation> list)
            {
                List<object> res = new List<object>();
                foreach (var item in list)
                {
                    res.Add(item.ToDict());
                }
                return res;
            }
        }

        /// <summary>
        /// Sets nothing, so all settings come from a later Deserialize call.
        /// </summary>
        public MasterAppSetting()
            : base()
        {

        }

        /// <summary>
        /// Read from "id" as a string. GetId calls ToString on it, so GetId needs Deserialize to
        /// have run first, or it meets a null Id.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// The count settings MaxUserPresent and MaxFriendInvitation default to 0 when their keys
        /// are absent.
        /// </summary>
        public int MaxUserPresent { get; private set; }

        public int MaxFriendInvitation { get; private set; }

        /// <summary>
        /// Entries read from "adr_message_list". Message picks one of them on each read.
        /// </summary>
        public List<CommonObj.ItemType> AdrMessageList { get; private set; }

        /// <summary>
        /// Entries read from "ios_message_list". IosMessage picks one of them on each read.
        /// </summary>
        public List<CommonObj.ItemType> IosMessageList { get; private set; }

        public string ReceiverRewardId { get; private set; }

        /// <summary>
        /// Parsed from "sender_reward_list". ToDict omits the key entirely when this list is null.
        /// </summary>
        public List<SenderReward> SenderRewardList { get; private set; }

        /// <summary>
        /// Stored as a byte under "default_monster_box", through the constant KeyRewardMonsterType.
        /// Each Default*Box property is a byte, while its Max*Box partner is an int; both default
        /// to 0.
        /// </summary>
        public byte DefaultMonsterBox { get; private set; }

        public int MaxMonsterBox { get; private set; }

        public byte DefaultSkillBox { get; private set; }

        public int MaxSkillBox { get; private set; }

        public byte DefaultItemBox { get; private set; }

        public int MaxItemBox { get; private set; }

        public byte DefaultJewelBox { get; private set; }

        public int MaxJewelBox { get; private set; }

        public byte DefaultMaterialBox { get; private set; }

        public int MaxMaterialBox { get; private set; }

        /// <summary>
        /// The six gacha animation ids and NormalSkillBannerId are plain strings that default to
        /// empty when their keys are absent.
        /// </summary>
        public string FriendGachaSingleAnimationId { get; private set; }

        public string FriendGachaContinuousAnimationId { get; private set; }

        public string MonsterGachaSingleAnimationId { get; private set; }

        public string MonsterGachaContinuousAnimationId { get; private set; }

        public string SkillGachaSingleAnimationId { get; private set; }

        public string SkillGachaContinuousAnimationId { get; private set; }

        public string NormalSkillBannerId { get; private set; }

        /// <summary>
        /// EffortLimit and the success settings below default to 0 or an empty string. Both rates
        /// are bytes, while both exp values are ints.
        /// </summary>
        public int EffortLimit { get; private set; }

        public int BigSuccessExp { get; private set; }

        public byte BigSuccessRate { get; private set; }

        public string BigSuccessAnimationId { get; private set; }

        public int GreatSuccessExp { get; private set; }

        public byte GreatSuccessRate { get; private set; }

        public string GreatSuccessAnimationId { get; private set; }

        /// <summary>
        /// RentalSessionTimeout, RentalExpireTime and MonsterLeaseLimit have public setters. ToDict
        /// writes whatever was last assigned, but the next ParseObject overwrites it.
        /// </summary>
        public int RentalSessionTimeout { get; set; }

        public int RentalExpireTime { get; set; }

        public byte MonsterLeaseLimit { get; set; }

        /// <summary>
        /// The four effect lists are rebuilt as new lists on every ParseObject. A null list is
        /// skipped by ToDict.
        /// </summary>
        public List<Animation> PowEffectList { get; private set; }

        public List<Animation> SkillEffectList { get; private set; }

        public List<Animation> FeverEffectList { get; private set; }

        public List<Animation> DefaultSkillEffectList { get; private set; }

        /// <summary>
        /// Factor1 to Factor4 default to 0.4, 2, 50 and 2 from MasterAppSettingConstant only when
        /// the key is missing. A key that is present with value 0 yields 0.
        /// </summary>
        public float Factor1 { get; private set; }

        public float Factor2 { get; private set; }

        public float Factor3 { get; private set; }

        public float Factor4 { get; private set; }

        /// <summary>
        /// Publicly settable. It falls back to 30 when "pvp_waiting_time" is absent.
        /// </summary>
        public int PvpWaitingTime { get; set; }

        /// <summary>
        /// ItemNum, FirstItemNumFrom and FirstItemNumTo are bytes defaulting to 0. The Gachi group
        /// further down has the same three fields under its own keys.
        /// </summary>
        public byte ItemNum { get; private set; }

        public byte FirstItemNumFrom { get; private set; }

        public byte FirstItemNumTo { get; private set; }

        /// <summary>
        /// Read by GetListEnum from "item_type_list". ToDict writes it back as a list of enum
        /// names.
        /// </summary>
        public List<ItemTypeEnum> ItemTypeList { get; private set; }

        public List<CommonObj.ItemTypeRate> ItemRateList { get; private set; }

        public List<RouletteItemCondition> PvpItemConditionList { get; private set; }

        /// <summary>
        /// Read and written under "pvp_item_limit_list" via CommonObj.ItemTypeNum.
        /// </summary>
        public List<CommonObj.ItemTypeNum> PvpItemLimiList { get; private set; }

        /// <summary>
        /// Publicly settable string read from "background_id".
        /// </summary>
        public string BackgroundId { get; set; }

        /// <summary>
        /// Windows parsed from "pvp_time_list" into PvpTime entries.
        /// </summary>
        public List<PvpTime> PvpTimeList { get; private set; }


        /// <summary>
        /// ItemConditionList and Item2ConditionList come from "item_condition_list" and
        /// "item_2_condition_list" and are written back only when non-null.
        /// </summary>
        public List<RouletteItemCondition> ItemConditionList { get; private set; }

        public List<RouletteItemCondition> Item2ConditionList { get; private set; }

        public string ImageCurrentPvpId { get; private set; }

        public string ImageNextPvpId { get; private set; }

        public string ImageNonePvpId { get; private set; }

        /// <summary>
        /// This Gachi block mirrors the plain item block: byte counts, an enum list, a rate list
        /// and a condition list, each read from its own "gachi_" key.
        /// </summary>
        public byte GachiItemNum { get; private set; }

        public byte GachiFirstItemNumFrom { get; private set; }

        public byte GachiFirstItemNumTo { get; private set; }

        public List<ItemTypeEnum> GachiItemTypeList { get; private set; }

        public List<CommonObj.ItemTypeRate> GachiItemRateList { get; private set; }

        public List<RouletteItemCondition> GachiItemConditionList { get; private set; }

        /// <summary>
        /// Image ids for the 1vs1 and 3vs3 current, next and none cases, plus offline 1vs1
        /// variants. Each defaults to an empty string.
        /// </summary>
        public string ImageCurrentGachi1vs1Id { get; private set; }

        public string ImageCurrentGachi3vs3Id { get; private set; }

        public string ImageNextGachi1vs1Id { get; private set; }

        public string ImageNextGachi3vs3Id { get; private set; }

        public string ImageNoneGachi1vs1Id { get; private set; }

        public string ImageNoneGachi3vs3Id { get; private set; }

        public string ImageCurrentGachi1vs1IdOffline { get; private set; }

        public string ImageNextGachi1vs1IdOffline { get; private set; }

        public string ImageNoneGachi1vs1IdOffline { get; private set; }

        /// <summary>
        /// These 26 ints become entries 0 to 25 of GachiLevelStar. Their defaults fall from 120 for
        /// RankLegend down to 0 for Rank25.
        /// </summary>
        public int RankLegend { get; private set; }

        public int Rank1 { get; private set; }

        public int Rank2 { get; private set; }

        public int Rank3 { get; private set; }

        public int Rank4 { get; private set; }

        public int Rank5 { get; private set; }

        public int Rank6 { get; private set; }

        public int Rank7 { get; private set; }

        public int Rank8 { get; private set; }

        public int Rank9 { get; private set; }

        public int Rank10 { get; private set; }

        public int Rank11 { get; private set; }

        public int Rank12 { get; private set; }

        public int Rank13 { get; private set; }

        public int Rank14 { get; private set; }

        public int Rank15 { get; private set; }

        public int Rank16 { get; private set; }

        public int Rank17 { get; private set; }

        public int Rank18 { get; private set; }

        public int Rank19 { get; private set; }

        public int Rank20 { get; private set; }

        public int Rank21 { get; private set; }

        public int Rank22 { get; private set; }

        public int Rank23 { get; private set; }

        public int Rank24 { get; private set; }

        public int Rank25 { get; private set; }

        /// <summary>
        /// Background sound ids, each defaulting to an empty string when its key is absent.
        /// </summary>
        public string BgSoundId { get; private set; }

        public string BgSoundPvpId { get; private set; }

        public string BgSoundFeverId { get; private set; }

        public string BgSoundCoopId { get; private set; }

        public string BgSoundGachaId { get; private set; }

        /// <summary>
        /// Publicly settable long that defaults to 10 when "during_time_news" is absent. ShowDate,
        /// just below, defaults to 0.
        /// </summary>
        public long DuringTimeNews { get; set; }

        public long ShowDate { get; set; }

        /// <summary>
        /// Publicly settable and defaults to 0.
        /// </summary>
        public int NextWaveRecovery { get; set; }

        /// <summary>
        /// Byte that defaults to 1 when "ticket_diamond_cost" is absent.
        /// </summary>
        public byte TicketDiamondCost { get; private set; }

        /// <summary>
        /// Defaults to false when "is_check_hack_speed" is absent.
        /// </summary>
        public bool IsCheckHackSpeed { get; private set; }

        /// <summary>
        /// Byte that defaults to 100.
        /// </summary>
        public byte LimitHistoryTicket { get; private set; }

        /// <summary>
        /// Threshold used by IsNewbieBonus. Its default of 0 makes IsNewbieBonus return false for
        /// every user.
        /// </summary>
        public int UserRankBonusCondition { get; private set; }

        /// <summary>
        /// BonusExpStrengthen, BonusExpUser and BonusGoldUser each default to 100 when absent.
        /// </summary>
        public int BonusExpStrengthen { get; private set; }

        public int BonusExpUser { get; private set; }

        public int BonusGoldUser { get; private set; }

        /// <summary>
        /// Returns Id through ToString, so it needs Id to be non-null.
        /// </summary>
        public string GetId()
        {
            return Id.ToString();
        }

        /// <summary>
        /// Does not build JSON from the properties here. It returns what the CRUD object for this
        /// model type gives for this Id, so neither ToDict nor the current field values are used in
        /// this method.
        /// </summary>
        public string Serialize()
        {
            return CRUDFactory.GetCRUDByModel<MasterAppSetting>().GetSerializeFromDB(Id);
        }

        /// <summary>
        /// Hands the dictionary straight to ParseObject, which ignores a null dictionary.
        /// </summary>
        public void Deserialize(Dictionary<string, object> dict)
        {
            ParseObject(dict);
        }

        /// <summary>
        /// Parses the text with MiniJSON first; only a top-level JSON object reaches ParseObject.
        /// </summary>
        public void Deserialize(string json)
        {
            // The as-cast yields null when the result is an array, a scalar or null. In that case
            // the record is left exactly as it was.
            var dict = Json.Deserialize(json) as Dictionary<string, object>;
            if (dict != null)
            {
                ParseObject(dict);
            }
        }

        /// <summary>
        /// Builds a new dictionary using the same key constants ParseObject reads. Scalars are
        /// always added, with null strings stored as null. List fields are added only when
        /// non-null, so a null list leaves its key absent rather than null. Dictionary.Add throws
        /// on a repeated key, so every field needs a distinct key constant.
        /// </summary>
        public Dictionary<string, object> ToDict()
        {
            Dictionary<string, object> res = new Dictionary<string, object>();
            res.Add(KeyId, Id);
            res.Add(KeyMaxUserPresent, MaxUserPresent);
            res.Add(KeyMaxFriendInvitation, MaxFriendInvitation);
            if (AdrMessageList != null)
            {
                res.Add(KeyAdrMessageList, CommonObj.ItemType.ToList(AdrMessageList));
            }
            if (IosMessageList != null)
            {
                res.Add(KeyIosMessageList, CommonObj.ItemType.ToList(IosMessageList));
            }
            res.Add(KeyReceiverRewardId, ReceiverRewardId);
            if (SenderRewardList != null)
            {
                res.Add(KeySenderRewardList, SenderReward.ToList(SenderRewardList));
            }
            // The Default*Box bytes go out under the "default_*_box" keys held by the
            // KeyReward*Type constants, matching ParseObject.
            res.Add(KeyRewardMonsterType, DefaultMonsterBox);
            res.Add(KeyMaxMonsterBox, MaxMonsterBox);
            res.Add(KeyRewardSkillType, DefaultSkillBox);
            res.Add(KeyMaxSkillBox, MaxSkillBox);
            res.Add(KeyRewardItemType, DefaultItemBox);
            res.Add(KeyMaxItemBox, MaxItemBox);
            res.Add(KeyRewardJewelType, DefaultJewelBox);
            res.Add(KeyMaxJewelBox, MaxJewelBox);
            res.Add(KeyRewardMaterialType, DefaultMaterialBox);
            res.Add(KeyMaxMaterialBox, MaxMaterialBox);

            res.Add(KeyFriendGachaSingleAnimationId, FriendGachaSingleAnimationId);
            res.Add(KeyFriendGachaContinuousAnimationId, FriendGachaContinuousAnimationId);
            res.Add(KeyMonsterGachaSingleAnimationId, MonsterGachaSingleAnimationId);
            res.Add(KeyMonsterGachaContinuousAnimationId, MonsterGachaContinuousAnimationId);
            res.Add(KeySkillGachaSingleAnimationId, SkillGachaSingleAnimationId);
            res.Add(KeySkillGachaContinuousAnimationId, SkillGachaContinuousAnimationId);
            res.Add(KeyNormalSkillBannerId, NormalSkillBannerId);

            // EffortLimit and the success settings are written here. The rate bytes go in boxed as
            // byte values.
            res.Add(KeyEffortLimit, EffortLimit);
            res.Add(KeyBigSuccessExp, BigSuccessExp);
            res.Add(KeyBigSuccessRate, BigSuccessRate);
            res.Add(KeyBigSuccessAnimationId, BigSuccessAnimationId);
            res.Add(KeyGreatSuccessExp, GreatSuccessExp);
            res.Add(KeyGreatSuccessRate, GreatSuccessRate);
            res.Add(KeyGreatSuccessAnimationId, GreatSuccessAnimationId);

            // These three are publicly settable, so the values written here are whatever was last
            // assigned.
            res.Add(KeyRentalSessionTimeout, RentalSessionTimeout);
            res.Add(KeyRentalExpireTime, RentalExpireTime);
            res.Add(KeyMonsterLeaseLimit, MonsterLeaseLimit);

            if (PowEffectList != null)
            {
                res.Add(KeyPowEffectList, Animation.ToList(PowEffectList));
            }

            if (SkillEffectList != null)
            {
                res.Add(KeySkillEffectList, Animation.ToList(SkillEffectList));
            }
            if (FeverEffectList != null)
            {
                res.Add(KeyFeverEffectList, Animation.ToList(FeverEffectList));
            }
            if (DefaultSkillEffectList != null)
            {
                res.Add(KeyDefaultSkillEffectList, Animation.ToList(DefaultSkillEffectList));
            }

            // The factors, DuringTimeNews and ShowDate are written here. Entry order only affects
            // enumeration order, not key lookup.
            res.Add(KeyFactor1, Factor1);
            res.Add(KeyFactor2, Factor2);
            res.Add(KeyFactor3, Factor3);
            res.Add(KeyFactor4, Factor4);
            res.Add(KeyDuringTimeNews, DuringTimeNews);
            res.Add(KeyShowDate, ShowDate);

            // PvpWaitingTime and the item counts are written here.
            res.Add(KeyPvpWaitingTime, PvpWaitingTime);
            res.Add(KeyItemNum, ItemNum);
            res.Add(KeyFirstItemNumFrom, FirstItemNumFrom);
            res.Add(KeyFirstItemNumTo, FirstItemNumTo);
            if (ItemTypeList != null)
            {
                // Converts each enum to its name with ToString, for example a one-member list
                // gives a one-element list of that member's name string. GetListEnum in
                // ParseObject reads those names back.
                res.Add(KeyItemTypeList, ItemTypeList.ConvertAll<object>(s => { return s.ToString(); } ));
            }
            if (ItemRateList != null)
            {
                res.Add(KeyItemRateList, CommonObj.ItemTypeRate.ToList(ItemRateList));
            }
            if (PvpItemConditionList != null)
            {
                res.Add(KeyPvpItemConditionList, RouletteItemCondition.ToList(PvpItemConditionList));
            }
            if (PvpItemLimiList != null)
            {
                res.Add(KeyPvpItemLimitList, CommonObj.ItemTypeNum.ToList(PvpItemLimiList));
            }
            if(PvpTimeList != null)
            {
                res.Add(KeyPvpTimeList, PvpTime.ToList(PvpTimeList));
            }
            // BackgroundId is written even when null.
            res.Add(KeyBackgroundId, BackgroundId);

            res.Add(KeyImageCurrentPvpId, ImageCurrentPvpId);
            res.Add(KeyImageNextPvpId, ImageNextPvpId);
            res.Add(KeyImageNonePvpId, ImageNonePvpId);

            // The Gachi counts and lists are written here, mirroring the plain item block above.
            res.Add(KeyGachiItemNum, GachiItemNum);
            res.Add(KeyGachiFirstItemNumFrom, GachiFirstItemNumFrom);
            res.Add(KeyGachiFirstItemNumTo, GachiFirstItemNumTo);
            if (GachiItemTypeList != null)
            {
                // Like ItemTypeList, the Gachi enum list is written as name strings.
                res.Add(KeyGachiItemTypeList, GachiItemTypeList.ConvertAll<object>(s => { return s.ToString(); } ));
            }
            if (GachiItemTypeList != null)
            {
                res.Add(KeyGachiItemRateList, CommonObj.ItemTypeRate.ToList(GachiItemRateList));
            }
            // Condition entries go out through RouletteItemCondition.ToList, so their enum fields
            // stay enum values.
            if (GachiItemConditionList != null)
            {
                res.Add(KeyGachiItemConditionList, RouletteItemCondition.ToList(GachiItemConditionList));
            }

            // The 1vs1 and 3vs3 image ids are written here.
            res.Add(KeyImageCurrentGachi1vs1Id, ImageCurrentGachi1vs1Id);
            res.Add(KeyImageCurrentGachi3vs3Id, ImageCurrentGachi3vs3Id);
            res.Add(KeyImageNextGachi1vs1Id, ImageNextGachi1vs1Id);
            res.Add(KeyImageNextGachi3vs3Id, ImageNextGachi3vs3Id);
            res.Add(KeyImageNoneGachi1vs1Id, ImageNoneGachi1vs1Id);
            res.Add(KeyImageNoneGachi3vs3Id, ImageNoneGachi3vs3Id);

            // The offline image ids use keys ending in "_offline_id".
            res.Add(KeyImageCurrentGachi1vs1IdOffline, ImageCurrentGachi1vs1IdOffline);
            res.Add(KeyImageNextGachi1vs1IdOffline, ImageNextGachi1vs1IdOffline);
            res.Add(KeyImageNoneGachi1vs1IdOffline, ImageNoneGachi1vs1IdOffline);

            // All 26 rank values are written under "rank_legend" and "rank_1" to "rank_25", so
            // reading them back restores the same GachiLevelStar once ResetRef is called.
            res.Add(KeyRankLegend, RankLegend);
            res.Add(KeyRank1, Rank1);
            res.Add(KeyRank2, Rank2);
            res.Add(KeyRank3, Rank3);
            res.Add(KeyRank4, Rank4);
            res.Add(KeyRank5, Rank5);
            res.Add(KeyRank6, Rank6);
            res.Add(KeyRank7, Rank7);
            res.Add(KeyRank8, Rank8);
            res.Add(KeyRank9, Rank9);
            res.Add(KeyRank10, Rank10);
            res.Add(KeyRank11, Rank11);
            res.Add(KeyRank12, Rank12);
            res.Add(KeyRank13, Rank13);
            res.Add(KeyRank14, Rank14);
            res.Add(KeyRank15, Rank15);
            res.Add(KeyRank16, Rank16);
            res.Add(KeyRank17, Rank17);
            res.Add(KeyRank18, Rank18);
            res.Add(KeyRank19, Rank19);
            res.Add(KeyRank20, Rank20);
            res.Add(KeyRank21, Rank21);
            res.Add(KeyRank22, Rank22);
            res.Add(KeyRank23, Rank23);
            res.Add(KeyRank24, Rank24);
            res.Add(KeyRank25, Rank25);
            // NextWaveRecovery is written here.
            res.Add(KeyNextWaveRecovery, NextWaveRecovery);

            // Condition lists are written only when present.
            if (ItemConditionList != null)
            {
                res.Add(KeyItemConditionList, RouletteItemCondition.ToList(ItemConditionList));
            }
            if (Item2ConditionList != null)
            {
                res.Add(KeyItem2ConditionList, RouletteItemCondition.ToList(Item2ConditionList));
            }

            // The five background sound ids are written here.
            res.Add(KeyBgSoundCoopId, BgSoundCoopId);
            res.Add(KeyBgSoundFeverId, BgSoundFeverId);
            res.Add(KeyBgSoundGachaId, BgSoundGachaId);
            res.Add(KeyBgSoundId, BgSoundId);
            res.Add(KeyBgSoundPvpId, BgSoundPvpId);

            // The ticket cost and the speed-check flag are written here.
            res.Add(KeyTicketDiamondCost, TicketDiamondCost);
            res.Add(KeyIsCheckHackSpeed, IsCheckHackSpeed);

            // The history limit and the bonus settings are written here.
            res.Add(KeyLimitHistoryTicket, LimitHistoryTicket);
            res.Add(KeyUserRankBonusCondition, UserRankBonusCondition);
            res.Add(KeyBonusExpStrengthen, BonusExpStrengthen);
            res.Add(KeyBonusExpUser, BonusExpUser);
            res.Add(KeyBonusGoldUser, BonusGoldUser);

            return res;
        }

        /// <summary>
        /// Reassigns every property on each call, including the publicly settable ones, so outside
        /// assignments are lost. Every list is replaced by a new one. A null dictionary changes
        /// nothing. _gachiLevelStar is not touched here, which is why ResetRef exists.
        /// </summary>
        private void ParseObject(Dictionary<string, object> data)
        {
            if (data != null)
            {
                // Strings fall back to empty and ints to 0 unless a MasterAppSettingConstant
                // default is named.
                Id = data.GetString(KeyId, string.Empty);
                MaxUserPresent = data.GetInt(KeyMaxUserPresent, 0);
                MaxFriendInvitation = data.GetInt(KeyMaxFriendInvitation, 0);
                // The result of GetListDict goes directly into ParseList, which iterates it.
                AdrMessageList = CommonObj.ItemType.ParseList(data.GetListDict(KeyAdrMessageList));
                IosMessageList = CommonObj.ItemType.ParseList(data.GetListDict(KeyIosMessageList));
                ReceiverRewardId = data.GetString(KeyReceiverRewardId, string.Empty);
                SenderRewardList = SenderReward.ParseList(data.GetListDict(KeySenderRewardList));
                // Each Default*Box byte is read from the "default_*_box" key via its
                // KeyReward*Type constant.
                DefaultMonsterBox = data.GetByte(KeyRewardMonsterType, 0);
                MaxMonsterBox = data.GetInt(KeyMaxMonsterBox, 0);
                DefaultSkillBox = data.GetByte(KeyRewardSkillType, 0);
                MaxSkillBox = data.GetInt(KeyMaxSkillBox, 0);
                DefaultItemBox = data.GetByte(KeyRewardItemType, 0);
                MaxItemBox = data.GetInt(KeyMaxItemBox, 0);
                DefaultJewelBox = data.GetByte(KeyRewardJewelType, 0);
                MaxJewelBox = data.GetInt(KeyMaxJewelBox, 0);
                DefaultMaterialBox = data.GetByte(KeyRewardMaterialType, 0);
                MaxMaterialBox = data.GetInt(KeyMaxMaterialBox, 0);

                // The gacha animation and banner ids are read here.
                FriendGachaSingleAnimationId = data.GetString(KeyFriendGachaSingleAnimationId, string.Empty);
                FriendGachaContinuousAnimationId = data.GetString(KeyFriendGachaContinuousAnimationId, string.Empty);
                MonsterGachaSingleAnimationId = data.GetString(KeyMonsterGachaSingleAnimationId, string.Empty);
                MonsterGachaContinuousAnimationId = data.GetString(KeyMonsterGachaContinuousAnimationId, string.Empty);
                SkillGachaSingleAnimationId = data.GetString(KeySkillGachaSingleAnimationId, string.Empty);
                SkillGachaContinuousAnimationId = data.GetString(KeySkillGachaContinuousAnimationId, string.Empty);
                NormalSkillBannerId = data.GetString(KeyNormalSkillBannerId, string.Empty);
                NormalSkillBannerId = data.GetString(KeyNormalSkillBannerId, string.Empty);

                // EffortLimit and the success exp, rate and animation settings are read here.
                EffortLimit = data.GetInt(KeyEffortLimit, 0);
                BigSuccessExp = data.GetInt(KeyBigSuccessExp, 0);
                BigSuccessRate = data.GetByte(KeyBigSuccessRate, 0);
                BigSuccessAnimationId = data.GetString(KeyBigSuccessAnimationId, string.Empty);
                GreatSuccessExp = data.GetInt(KeyGreatSuccessExp, 0);
                GreatSuccessRate = data.GetByte(KeyGreatSuccessRate, 0);
                GreatSuccessAnimationId = data.GetString(KeyGreatSuccessAnimationId, string.Empty);

                // The rental and lease values are read here; they are the ones with public
                // setters.
                RentalSessionTimeout = data.GetInt(KeyRentalSessionTimeout, 0);
                RentalExpireTime = data.GetInt(KeyRentalExpireTime, 0);
                MonsterLeaseLimit = data.GetByte(KeyMonsterLeaseLimit, 0);

                // Each effect list is rebuilt through Animation.ParseList.
                PowEffectList = Animation.ParseList(data.GetListDict(KeyPowEffectList));
                SkillEffectList = Animation.ParseList(data.GetListDict(KeySkillEffectList));
                FeverEffectList = Animation.ParseList(data.GetListDict(KeyFeverEffectList));
                DefaultSkillEffectList = Animation.ParseList(data.GetListDict(KeyDefaultSkillEffectList));
                // Example: a dictionary without "factor_3" gives Factor3 = 50, while one with
                // "factor_3": 0 gives 0.
                Factor1 = data.GetFloat(KeyFactor1, MasterAppSettingConstant.Factor1Value);
                Factor2 = data.GetFloat(KeyFactor2, MasterAppSettingConstant.Factor2Value);
                Factor3 = data.GetFloat(KeyFactor3, MasterAppSettingConstant.Factor3Value);
                Factor4 = data.GetFloat(KeyFactor4, MasterAppSettingConstant.Factor4Value);
                // DuringTimeNews falls back to 10, and ShowDate to 0.
                DuringTimeNews = data.GetLong(KeyDuringTimeNews, MasterAppSettingConstant.DefaultDuringTimeNews);
                ShowDate = data.GetLong(KeyShowDate, 0);

                // PvpWaitingTime falls back to 30 when absent. The PvP item settings follow.
                PvpWaitingTime = data.GetInt(KeyPvpWaitingTime, MasterAppSettingConstant.PvpWaitingTimeValue);
                ItemNum = data.GetByte(KeyItemNum, 0);
                FirstItemNumFrom = data.GetByte(KeyFirstItemNumFrom, 0);
                FirstItemNumTo = data.GetByte(KeyFirstItemNumTo, 0);
                // GetListEnum turns the name strings written by ToDict back into ItemTypeEnum
                // values.
                ItemTypeList = data.GetListEnum<ItemTypeEnum>(KeyItemTypeList);
                ItemRateList = CommonObj.ItemTypeRate.ParseList(data.GetListDict(KeyItemRateList));
                PvpItemConditionList = RouletteItemCondition.ParseList(data.GetListDict(KeyPvpItemConditionList));
                PvpItemLimiList = CommonObj.ItemTypeNum.ParseList(data.GetListDict(KeyPvpItemLimitList));
                // PvP time windows are parsed into PvpTime entries.
                PvpTimeList = PvpTime.ParseList(data.GetListDict(KeyPvpTimeList));

                BackgroundId = data.GetString(KeyBackgroundId, string.Empty);

                // The PvP image ids default to empty strings.
                ImageCurrentPvpId = data.GetString(KeyImageCurrentPvpId, string.Empty);
                ImageNextPvpId = data.GetString(KeyImageNextPvpId, string.Empty);
                ImageNonePvpId = data.GetString(KeyImageNonePvpId, string.Empty);

                // The Gachi block is read from its own "gachi_" keys with the same converters as
                // the plain block.
                GachiItemNum = data.GetByte(KeyGachiItemNum, 0);
                GachiFirstItemNumFrom = data.GetByte(KeyGachiFirstItemNumFrom, 0);
                GachiFirstItemNumTo = data.GetByte(KeyGachiFirstItemNumTo, 0);
                GachiItemTypeList = data.GetListEnum<ItemTypeEnum>(KeyGachiItemTypeList);
                GachiItemRateList = CommonObj.ItemTypeRate.ParseList(data.GetListDict(KeyGachiItemRateList));
                GachiItemConditionList = RouletteItemCondition.ParseList(data.GetListDict(KeyGachiItemConditionList));

                // The 1vs1 and 3vs3 image ids default to empty strings.
                ImageCurrentGachi1vs1Id = data.GetString(KeyImageCurrentGachi1vs1Id, string.Empty);
                ImageCurrentGachi3vs3Id = data.GetString(KeyImageCurrentGachi3vs3Id, string.Empty);
                ImageNextGachi1vs1Id = data.GetString(KeyImageNextGachi1vs1Id, string.Empty);
                ImageNextGachi3vs3Id = data.GetString(KeyImageNextGachi3vs3Id, string.Empty);
                ImageNoneGachi1vs1Id = data.GetString(KeyImageNoneGachi1vs1Id, string.Empty);
                ImageNoneGachi3vs3Id = data.GetString(KeyImageNoneGachi3vs3Id, string.Empty);

                // The offline image ids are read here.
                ImageCurrentGachi1vs1IdOffline = data.GetString(KeyImageCurrentGachi1vs1IdOffline, string.Empty);
                ImageNextGachi1vs1IdOffline = data.GetString(KeyImageNextGachi1vs1IdOffline, string.Empty);
                ImageNoneGachi1vs1IdOffline = data.GetString(KeyImageNoneGachi1vs1IdOffline, string.Empty);

                // Each rank falls back to its own constant. For example, a dictionary holding only
                // "rank_5": 200 gives Rank5 = 200, Rank6 = 84 and RankLegend = 120.
                RankLegend = data.GetInt(KeyRankLegend, MasterAppSettingConstant.RankValueLegend);
                Rank1 = data.GetInt(KeyRank1, MasterAppSettingConstant.RankValue1);
                Rank2 = data.GetInt(KeyRank2, MasterAppSettingConstant.RankValue2);
                Rank3 = data.GetInt(KeyRank3, MasterAppSettingConstant.RankValue3);
                Rank4 = data.GetInt(KeyRank4, MasterAppSettingConstant.RankValue4);
                Rank5 = data.GetInt(KeyRank5, MasterAppSettingConstant.RankValue5);
                Rank6 = data.GetInt(KeyRank6, MasterAppSettingConstant.RankValue6);
                Rank7 = data.GetInt(KeyRank7, MasterAppSettingConstant.RankValue7);
                Rank8 = data.GetInt(KeyRank8, MasterAppSettingConstant.RankValue8);
                Rank9 = data.GetInt(KeyRank9, MasterAppSettingConstant.RankValue9);
                Rank10 = data.GetInt(KeyRank10, MasterAppSettingConstant.RankValue10);
                Rank11 = data.GetInt(KeyRank11, MasterAppSettingConstant.RankValue11);
                Rank12 = data.GetInt(KeyRank12, MasterAppSettingConstant.RankValue12);
                Rank13 = data.GetInt(KeyRank13, MasterAppSettingConstant.RankValue13);
                Rank14 = data.GetInt(KeyRank14, MasterAppSettingConstant.RankValue14);
                Rank15 = data.GetInt(KeyRank15, MasterAppSettingConstant.RankValue15);
                Rank16 = data.GetInt(KeyRank16, MasterAppSettingConstant.RankValue16);
                Rank17 = data.GetInt(KeyRank17, MasterAppSettingConstant.RankValue17);
                Rank18 = data.GetInt(KeyRank18, MasterAppSettingConstant.RankValue18);
                Rank19 = data.GetInt(KeyRank19, MasterAppSettingConstant.RankValue19);
                Rank20 = data.GetInt(KeyRank20, MasterAppSettingConstant.RankValue20);
                Rank21 = data.GetInt(KeyRank21, MasterAppSettingConstant.RankValue21);
                Rank22 = data.GetInt(KeyRank22, MasterAppSettingConstant.RankValue22);
                Rank23 = data.GetInt(KeyRank23, MasterAppSettingConstant.RankValue23);
                Rank24 = data.GetInt(KeyRank24, MasterAppSettingConstant.RankValue24);
                Rank25 = data.GetInt(KeyRank25, MasterAppSettingConstant.RankValue25);
                // NextWaveRecovery falls back to 0.
                NextWaveRecovery = data.GetInt(KeyNextWaveRecovery, MasterAppSettingConstant.NextWaveRecoveryValue);

                // The two remaining condition lists are parsed here.
                ItemConditionList = RouletteItemCondition.ParseList(data.GetListDict(KeyItemConditionList));
                Item2ConditionList = RouletteItemCondition.ParseList(data.GetListDict(KeyItem2ConditionList));

                // The background sound ids are read here.
                BgSoundCoopId = data.GetString(KeyBgSoundCoopId, string.Empty);
                BgSoundFeverId = data.GetString(KeyBgSoundFeverId, string.Empty);
                BgSoundGachaId = data.GetString(KeyBgSoundGachaId, string.Empty);
                BgSoundId = data.GetString(KeyBgSoundId, string.Empty);
                BgSoundPvpId = data.GetString(KeyBgSoundPvpId, string.Empty);

                // The ticket cost falls back to 1 and the speed check to false.
                TicketDiamondCost = data.GetByte(KeyTicketDiamondCost, MasterAppSettingConstant.TicketDiamondCostValue);
                IsCheckHackSpeed = data.GetBool(KeyIsCheckHackSpeed, MasterAppSettingConstant.IsCheckHackSpeedValue);

                // LimitHistoryTicket falls back to 100, UserRankBonusCondition to 0, and each
                // bonus to 100.
                LimitHistoryTicket = data.GetByte(KeyLimitHistoryTicket, MasterAppSettingConstant.LimitHistoryTicketValue);
                UserRankBonusCondition = data.GetInt(KeyUserRankBonusCondition, MasterAppSettingConstant.UserRankBonusConditionValue);
                BonusExpStrengthen = data.GetInt(KeyBonusExpStrengthen, MasterAppSettingConstant.BonusExpStrengthenValue);
                BonusExpUser = data.GetInt(KeyBonusExpUser, MasterAppSettingConstant.BonusExpUserValue);
                BonusGoldUser = data.GetInt(KeyBonusGoldUser, MasterAppSettingConstant.BonusGoldUserValue);
            }
        }

        /// <summary>
        /// Recomputed on every read, so two reads can return different strings. It returns an empty
        /// string when AdrMessageList has no elements. Otherwise it returns the Type of the element
        /// RandomElement picks. The list must be non-null, because Linq's Any throws
        /// ArgumentNullException on null.
        /// </summary>
        public string Message
        {
            get
            {
                string message = string.Empty;
                if (AdrMessageList.Any())
                {
                    message = AdrMessageList.RandomElement().Type;
                }
                return message;
            }
        }

        /// <summary>
        /// Same rule as Message, but over IosMessageList: an empty string for an empty list,
        /// otherwise the Type of a picked element.
        /// </summary>
        public string IosMessage
        {
            get
            {
                string iosMessage = string.Empty;
                if (IosMessageList.Any())
                {
                    iosMessage = IosMessageList.RandomElement().Type;
                }
                return iosMessage;
            }
        }

        /// <summary>
        /// Re-queries the user record through the service lookup on every read. It returns false
        /// when no record is found, when UserRankBonusCondition is 0 or negative, or when the rank
        /// is not below the threshold. Example with a threshold of 10: rank 9 gives true, rank 10
        /// gives false.
        /// </summary>
        public bool IsNewbieBonus
        {
            get
            {
                UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
                if (userInfo != null)
                {
                    if(UserRankBonusCondition > 0 && userInfo.Rank < UserRankBonusCondition)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Maps 0 to RankLegend and 1 to 25 to Rank1 to Rank25. With all defaults it gives {0:120,
        /// 1:114, ... 10:60, 11:55, ... 25:0}. The same dictionary instance is returned on every
        /// read until ResetRef.
        /// </summary>
        public Dictionary<int, int> GachiLevelStar
        {
            get
            {
                // The table is filled only while empty, that is, on the first read after
                // construction or ResetRef. Without this check a second fill would make Add throw
                // on key 0.
                if (!_gachiLevelStar.Any())
                {
                    _gachiLevelStar.Add(0,RankLegend);
                    _gachiLevelStar.Add(1, Rank1);
                    _gachiLevelStar.Add(2, Rank2);
                    _gachiLevelStar.Add(3, Rank3);
                    _gachiLevelStar.Add(4, Rank4);
                    _gachiLevelStar.Add(5, Rank5);
                    _gachiLevelStar.Add(6, Rank6);
                    _gachiLevelStar.Add(7, Rank7);
                    _gachiLevelStar.Add(8, Rank8);
                    _gachiLevelStar.Add(9, Rank9);
                    _gachiLevelStar.Add(10, Rank10);
                    _gachiLevelStar.Add(11, Rank11);
                    _gachiLevelStar.Add(12, Rank12);
                    _gachiLevelStar.Add(13, Rank13);
                    _gachiLevelStar.Add(14, Rank14);
                    _gachiLevelStar.Add(15, Rank15);
                    _gachiLevelStar.Add(16, Rank16);
                    _gachiLevelStar.Add(17, Rank17);
                    _gachiLevelStar.Add(18, Rank18);
                    _gachiLevelStar.Add(19, Rank19);
                    _gachiLevelStar.Add(20, Rank20);
                    _gachiLevelStar.Add(21, Rank21);
                    _gachiLevelStar.Add(22, Rank22);
                    _gachiLevelStar.Add(23, Rank23);
                    _gachiLevelStar.Add(24, Rank24);
                    _gachiLevelStar.Add(25, Rank25);
                }
                return _gachiLevelStar;
            }
        }

        /// <summary>
        /// Replaces the cache with a new empty dictionary rather than clearing the old one. A
        /// dictionary returned earlier by GachiLevelStar keeps its old entries, and the next read
        /// builds a fresh table from the current Rank values. Call it after Deserialize when ranks
        /// may have changed.
        /// </summary>
        public void ResetRef()
        {
            _gachiLevelStar = new Dictionary<int, int>();
        }

        /// <summary>
        /// The JSON keys shared by ParseObject and ToDict; renaming one changes both reading and
        /// writing.
        /// </summary>
        const string KeyId = "id";
        const string KeyMaxUserPresent = "max_user_present";
        const string KeyMaxFriendInvitation = "max_friend_invitation";
        const string KeyAdrMessageList = "adr_message_list";
        const string KeyIosMessageList = "ios_message_list";
        const string KeyReceiverRewardId = "receiver_reward_id";
        const string KeySenderRewardList = "sender_reward_list";
        /// <summary>
        /// Despite their names, the KeyReward*Type constants hold the "default_*_box" keys for the
        /// Default*Box properties.
        /// </summary>
        const string KeyRewardMonsterType = "default_monster_box";
        const string KeyMaxMonsterBox = "max_monster_box";
        const string KeyRewardSkillType = "default_skill_box";
        const string KeyMaxSkillBox = "max_skill_box";
        const string KeyRewardItemType = "default_item_box";
        const string KeyMaxItemBox = "max_item_box";
        const string KeyRewardJewelType = "default_jewel_box";
        const string KeyMaxJewelBox = "max_jewel_box";
        const string KeyRewardMaterialType = "default_material_box";
        const string KeyMaxMaterialBox = "max_material_box";
        const string KeyFriendGachaSingleAnimationId = "friend_gacha_single_animation_id";
        const string KeyFriendGachaContinuousAnimationId = "friend_gacha_continuous_animation_id";
        const string KeyMonsterGachaSingleAnimationId = "monster_gacha_single_animation_id";
        const string KeyMonsterGachaContinuousAnimationId = "monster_gacha_continuous_animation_id";
        const string KeySkillGachaSingleAnimationId = "skill_gacha_single_animation_id";
        const string KeySkillGachaContinuousAnimationId = "skill_gacha_continuous_animation_id";
        const string KeyNormalSkillBannerId = "normal_skill_banner_id";
        const string KeyEffortLimit = "effort_limit";
        const string KeyBigSuccessExp = "big_success_exp";
        const string KeyBigSuccessRate = "big_success_rate";
        const string KeyBigSuccessAnimationId = "big_success_animation_id";
        const string KeyGreatSuccessExp = "great_success_exp";
        const string KeyGreatSuccessRate = "great_success_rate";
        const string KeyGreatSuccessAnimationId = "great_success_animation_id";
        const string KeyRentalSessionTimeout = "rental_session_timeout";
        const string KeyRentalExpireTime = "rental_expire_time";
        const string KeyMonsterLeaseLimit = "monster_lease_limit";
        const string KeyPowEffectList = "pow_effect_list";
        const string KeySkillEffectList = "skill_effect_list";
        const string KeyFeverEffectList = "fever_effect_list";
        const string KeyDefaultSkillEffectList = "default_skill_effect_list";
        const string KeyFactor1 = "factor_1";
        const string KeyFactor2 = "factor_2";
        const string KeyFactor3  = "factor_3";
        const string KeyFactor4 = "factor_4";
        const string KeyDuringTimeNews = "during_time_news";
        const string KeyShowDate = "show_date";
        const string KeyPvpWaitingTime = "pvp_waiting_time";
        const string KeyItemNum = "item_num";
        const string KeyFirstItemNumFrom = "first_item_num_from";
        const string KeyFirstItemNumTo = "first_item_num_to";
        const string KeyItemTypeList = "item_type_list";
        const string KeyItemRateList = "item_rate_list";
        const string KeyPvpItemConditionList = "pvp_item_condition_list";
        const string KeyPvpItemLimitList = "pvp_item_limit_list";
        const string KeyBackgroundId = "background_id";
        const string KeyItemConditionList = "item_condition_list";
        const string KeyItem2ConditionList = "item_2_condition_list";
        const string KeyGachiItemNum = "gachi_item_num";
        const string KeyGachiFirstItemNumFrom = "gachi_first_item_num_from";
        const string KeyGachiFirstItemNumTo = "gachi_first_item_num_to";
        const string KeyGachiItemTypeList = "gachi_item_type_list";
        const string KeyGachiItemRateList = "gachi_item_rate_list";
        const string KeyGachiItemConditionList = "gachi_item_condition_list";
        const string KeyRankLegend = "rank_legend";
        const string KeyRank1 = "rank_1";
        const string KeyRank2 = "rank_2";
        const string KeyRank3 = "rank_3";
        const string KeyRank4 = "rank_4";
        const string KeyRank5 = "rank_5";
        const string KeyRank6 = "rank_6";
        const string KeyRank7 = "rank_7";
        const string KeyRank8 = "rank_8";
        const string KeyRank9 = "rank_9";
        const string KeyRank10 = "rank_10";
        const string KeyRank11 = "rank_11";
        const string KeyRank12 = "rank_12";
        const string KeyRank13 = "rank_13";
        const string KeyRank14 = "rank_14";
        const string KeyRank15 = "rank_15";
        const string KeyRank16 = "rank_16";
        const string KeyRank17 = "rank_17";
        const string KeyRank18 = "rank_18";
        const string KeyRank19 = "rank_19";
        const string KeyRank20 = "rank_20";
        const string KeyRank21 = "rank_21";
        const string KeyRank22 = "rank_22";
        const string KeyRank23 = "rank_23";
        const string KeyRank24 = "rank_24";
        const string KeyRank25 = "rank_25";
        const string KeyNextWaveRecovery = "next_wave_recovery";

        const string KeyBgSoundCoopId = "bg_sound_coop_id";
        const string KeyBgSoundFeverId = "bg_sound_fever_id";
        const string KeyBgSoundGachaId = "bg_sound_gacha_id";
        const string KeyBgSoundId = "bg_sound_id";
        const string KeyBgSoundPvpId = "bg_sound_pvp_id";
        const string KeyImageCurrentPvpId = "image_current_pvp_id";
        const string KeyImageNextPvpId = "image_next_pvp_id";
        const string KeyImageNonePvpId = "image_none_pvp_id";
        const string KeyImageCurrentGachi1vs1Id = "image_current_gachi_1vs1_id";
        const string KeyImageCurrentGachi3vs3Id = "image_current_gachi_3vs3_id";
        const string KeyImageNextGachi1vs1Id = "image_next_gachi_1vs1_id";
        const string KeyImageNextGachi3vs3Id = "image_next_gachi_3vs3_id";
        const string KeyImageNoneGachi1vs1Id = "image_none_gachi_1vs1_id";
        const string KeyImageNoneGachi3vs3Id = "image_none_gachi_3vs3_id";

        const string KeyImageCurrentGachi1vs1IdOffline = "image_current_gachi_1vs1_offline_id";
        const string KeyImageNextGachi1vs1IdOffline = "image_next_gachi_1vs1_offline_id";
        const string KeyImageNoneGachi1vs1IdOffline = "image_none_gachi_1vs1_offline_id";
        const string KeyTicketDiamondCost = "ticket_diamond_cost";

        const string KeyPvpTimeList = "pvp_time_list";

        const string KeyIsCheckHackSpeed = "is_check_hack_speed";
        const string KeyLimitHistoryTicket = "limit_history_ticket";

        const string KeyUserRankBonusCondition = "user_rank_bonus_condition";
        const string KeyBonusExpStrengthen = "bonus_exp_strengthen";
        const string KeyBonusExpUser = "bonus_exp_user";
        const string KeyBonusGoldUser = "bonus_gold_user";

        /// <summary>
        /// Keys read by the nested RouletteItemCondition. Nested classes may use the enclosing
        /// class's private constants.
        /// </summary>
        const string KeyItemType = "item_type";
        const string KeyconditionType = "condition_type";
        const string KeyValue = "value";
        const string KeyRate = "rate";
        const string KeyPriority = "priority";
        const string KeyIsPersonal = "is_personal";

        /// <summary>
        /// Keys for the nested Animation entries.
        /// </summary>
        const string KeyCategoryType = "category_type";
        const string KeyAttributeType = "attribute_type";
        const string KeyAnimationId = "animation_id";
        const string KeySoundId = "sound_id";

        /// <summary>
        /// KeyNum belongs to SenderReward, which also shares KeyId with the outer record; the other
        /// three keys belong to PvpTime.
        /// </summary>
        const string KeyNum = "num";
        const string KeyStartTime = "start_time";
        const string KeyImageId = "image_id";
        const string KeyEndTime = "end_time";

        /// <summary>
        /// Fallback values passed to the dictionary getters, used only when a key is absent. It is
        /// private, so only this class reads them.
        /// </summary>
        private class MasterAppSettingConstant
        {
            public const float Factor1Value = 0.4f;
            public const float Factor2Value = 2;
            public const float Factor3Value = 50;
            public const float Factor4Value = 2;
            public const long DefaultDuringTimeNews = 10;
            public const int PvpWaitingTimeValue = 30;
            /// <summary>
            /// The rank defaults descend from 120 to 0: by 6 down to 60 for Rank10, by 5 down to
            /// 35, by 4 down to 15, then by 3 down to 0 for Rank25.
            /// </summary>
            public const int RankValueLegend = 120;
            public const int RankValue1 = 114;
            public const int RankValue2 = 108;
            public const int RankValue3 = 102;
            public const int RankValue4 = 96;
            public const int RankValue5 = 90;
            public const int RankValue6 = 84;
            public const int RankValue7 = 78;
            public const int RankValue8 = 72;
            public const int RankValue9 = 66;
            public const int RankValue10 = 60;
            public const int RankValue11 = 55;
            public const int RankValue12 = 50;
            public const int RankValue13 = 45;
            public const int RankValue14 = 40;
            public const int RankValue15 = 35;
            public const int RankValue16 = 31;
            public const int RankValue17 = 27;
            public const int RankValue18 = 23;
            public const int RankValue19 = 19;
            public const int RankValue20 = 15;
            public const int RankValue21 = 12;
            public const int RankValue22 = 9;
            public const int RankValue23 = 6;
            public const int RankValue24 = 3;
            public const int RankValue25 = 0;
            public const int NextWaveRecoveryValue = 0;
            /// <summary>
            /// The byte defaults of 1 and 100 fit the byte range of their properties.
            /// </summary>
            public const byte TicketDiamondCostValue = 1;
            public const bool IsCheckHackSpeedValue = false;
            public const byte LimitHistoryTicketValue = 100;
            /// <summary>
            /// A threshold of 0 makes IsNewbieBonus always false unless the setting supplies a
            /// positive value.
            /// </summary>
            public const int UserRankBonusConditionValue = 0;
            public const int BonusExpStrengthenValue = 100;
            public const int BonusExpUserValue = 100;
            public const int BonusGoldUserValue = 100;
        }
    }
}
