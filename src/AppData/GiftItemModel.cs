/*
 * Turns one UserGift into the text and image choices that a gift list row binds to, raising change
 * notifications through ObservableObject. The UserGift setter swaps the gift, drops the cached
 * description and notifies IsNew, Title and Description, and bindings then read the computed
 * getters. Title, ImageId and isLoadSprite each first ask RewardImageId. It looks up a
 * MasterGameReward named in the gift's TraceInfo and returns that reward's image only when
 * NumberOfGameReward counts exactly one reward category. Reading Title also writes
 * IsShowFrameSkill and, for jewel gifts without such an image, MasterSkill, so those two bindings
 * follow the most recent Title read.
 */
using UnityEngine;
using BriteLix;
using System.Text;
using WebSocketSharp;
using Foundation.Databinding.Model;

namespace AppData
{
    /// <summary>
    /// Gift item model.
    /// - UserGift: the gift shown by this item.
    /// - MasterSkill: <Optional>
    /// - IsShowFrameSkill: <Check> In case gift item is a jewel gift without a reward image.
    /// </summary>
    public class GiftItemModel : ObservableObject
    {

        /// <summary>
        /// Gift that every getter reads; none of them checks it for null, so a gift must be set
        /// through the constructor or the UserGift setter before any binding reads the model.
        /// </summary>
        private UserGift _userGift;

        /// <summary>
        /// Skill shown inside the skill frame; within this class it is assigned only by the Title
        /// getter's jewel branch, and it is not cleared when the gift changes.
        /// </summary>
        private MasterSkill _masterSkill;

        /// <summary>
        /// True only when the latest Title read hit a jewel gift with no single-reward image; Title
        /// resets it to false at the start of every read.
        /// </summary>
        private bool _isShowFrameSkill;

        private string _title;

        /// <summary>
        /// Cached TraceInfo description, used only for gacha-ticket gifts; null means it has not
        /// been parsed yet for the current gift.
        /// </summary>
        private string _description;

        private string _imageId;

        /// <summary>
        /// Gift item model.
        /// </summary>
        public GiftItemModel(UserGift userGift)
        {
            // Nothing is notified here; bindings attached later read the getters directly.
            _userGift = userGift;
        }

        public UserGift UserGift
        {
            get { return _userGift; }
            set
            {
                _userGift = value;
                // Clearing the cache makes Description parse the new gift's TraceInfo instead of
                // returning the previous gift's gacha-ticket text.
                _description = null;

                // 新規取得フラグ
                NotifyProperty("IsNew", value);

                // Bind properties depenp UserGift model
                NotifyProperty("Title", value);
                NotifyProperty("Description", value);
            }
        }

        public MasterSkill MasterSkill
        {
            get
            {
                return _masterSkill;
            }
            set
            {
                _masterSkill = value;
                NotifyProperty("MasterSkill", _masterSkill);
            }
        }

        public bool IsShowFrameSkill
        {
            get
            {
                return _isShowFrameSkill;
            }
            set
            {
                _isShowFrameSkill = value;
                NotifyProperty("IsShowFrameSkill", _isShowFrameSkill);
            }
        }

        public string Title
        {
            get
            {
                string title = string.Empty;

                // Reset before the type checks so that a gift which is not a frame-shown jewel
                // never keeps a true value left by an earlier read; only the JEWEL branch can turn
                // it back on. Because the setter notifies, every Title read raises
                // IsShowFrameSkill.
                IsShowFrameSkill = false;

                // Types are tested in order and the first match wins. Master-backed types
                // (monster, material, jewel, ticket, title, stamp) also need their master record,
                // otherwise they fall through and the title stays empty, as it does for any type
                // not listed.
                if (_userGift.PresentType == RewardTypeEnum.DIAMOND)
                {
                    title = string.Format(GameDefine.DIAMOND, _userGift.Diamond);
                }
                else if (_userGift.PresentType == RewardTypeEnum.GOLD)
                {
                    title = string.Format(GameDefine.GOLD_NEW_TYPE, _userGift.Gold);
                }
                else if (_userGift.PresentType == RewardTypeEnum.FRIEND_POINT)
                {
                    title = string.Format(GameDefine.FRIEND_POINT, _userGift.FriendPoint);
                }
                else if (_userGift.PresentType == RewardTypeEnum.WAI_WAI_POINT)
                {
                    title = string.Format(GameDefine.WAI_WAI_POINT, _userGift.EvraRioPoint);
                }
                else if (_userGift.PresentType == RewardTypeEnum.RARE_MEDAL)
                {
                    title = string.Format(GameDefine.RARE_MEDAL, _userGift.RareMedal);
                }
                else if (_userGift.PresentType == RewardTypeEnum.MONSTER && _userGift.MasterMonster != null)
                {
                    // Format arguments are the master title and the count from the gift's monster
                    // object.
                    title = string.Format(GameDefine.MONSTER, _userGift.MasterMonster.Title, _userGift.MonsterObj.Num);
                }
                else if (_userGift.PresentType == RewardTypeEnum.MATERIAL && _userGift.MasterMaterial != null)
                {
                    title = string.Format(GameDefine.JEWEL, _userGift.MasterMaterial.Title, _userGift.MaterialObj.Num);
                }
                else if (_userGift.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM)
                {
                    // Built by concatenation rather than a format string: for ArenaBoostItem 3 the
                    // result is GIFT_ITEM_BOOST, then " × 3", then DIAMOND_UNIT.
                    title = GameDefine.GIFT_ITEM_BOOST + " × " + _userGift.ArenaBoostItem + GameDefine.DIAMOND_UNIT;
                }
                else if (_userGift.PresentType == RewardTypeEnum.STAMINA)
                {
                    title = GameDefine.GIFT_STAMINA + " × " + _userGift.StaminaAdd;
                }
                else if (_userGift.PresentType == RewardTypeEnum.HEROES_CHALLENGE_MEDAL)
                {
                    title = GameDefine.GIFT_HEROES_CHALLENGE_MEDAL + " × " + _userGift.HeroesChallengeMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
                }
                else if(_userGift.PresentType == RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE)
                {
                    title = GameDefine.GIFT_HEROES_CHALLENGE_RESET_MEDICINE + " × " + _userGift.HeroesChallengeResetMedicine + GameDefine.DIAMOND_UNIT;
                }
                else if (_userGift.PresentType == RewardTypeEnum.ARENA_MEDAL)
                {
                    title = GameDefine.GIFT_MEDAL_ARENA + " × " + _userGift.ArenaMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
                }
                else if (_userGift.PresentType == RewardTypeEnum.JEWEL && _userGift.MasterSkillJewel != null)
                {
                    title = string.Format(GameDefine.JEWEL, _userGift.MasterSkillJewel.Title, _userGift.JewelObj.Num);
                    // A non-empty id means a single-category game reward supplies its own picture,
                    // so the skill frame stays hidden.
                    var imageIdSkill = RewardImageId(_userGift);
                    if (string.IsNullOrEmpty(imageIdSkill))
                    {
                        IsShowFrameSkill = true;
                        // Hands the jewel's skill to the frame binding; the setter notifies
                        // MasterSkill.
                        MasterSkill = _userGift.MasterSkillJewel.MasterSkill;
                    }
                }
                else if (_userGift.PresentType == RewardTypeEnum.TICKET && _userGift.MasterQuestTicket != null)
                {
                    title = string.Format(GameDefine.TICKET, _userGift.MasterQuestTicket.Title, _userGift.QuestTicketObj.Num);
                }
                else if (_userGift.PresentType == RewardTypeEnum.SHOUGO && _userGift.MasterShougou != null)
                {
                    // Joins the master's before and after messages with a single space.
                    title = _userGift.MasterShougou.BeforeMessage + " " + _userGift.MasterShougou.AfterMessage;
                }
                else if (_userGift.PresentType == RewardTypeEnum.STAMP && _userGift.MasterStamp != null)
                {
                    title = _userGift.MasterStamp.Title;
                }
                else if (_userGift.PresentType == RewardTypeEnum.GACHA_TICKET)
                {
                    MasterTicketGacha gachaTicket = _userGift.MasterTicketGacha;
                    // Without a master record the title stays empty.
                    if (gachaTicket != null) title = gachaTicket.Title;
                }
                else if (_userGift.PresentType == RewardTypeEnum.MONSTER_TICKET)
                {
                    MasterSelectTicket selectTicket = _userGift.MasterSelectTicket;
                    if (selectTicket != null) title = selectTicket.Title;
                }

                return title;
            }
        }

        public string Description
        {
            get
            {
                // Only gacha-ticket gifts take their text from TraceInfo and cache it; every other
                // type is rebuilt from SourceType on each read.
                if (_userGift.PresentType == RewardTypeEnum.GACHA_TICKET)
                {
                    // An empty parse result does not count as cached, so a gift without
                    // gamereward_description is parsed again on each read.
                    if (!string.IsNullOrEmpty(_description))
                        return _description;
                    // Falls back to an empty string when the key is absent.
                    _description = JsonParser.GetString(_userGift.TraceInfo, "gamereward_description", string.Empty);
                    return _description;
                }
                else
                {
                    switch (_userGift.SourceType)
                    {
                        case SourceTypeEnum.LOGIN_BONUS:
                            // ReceiveDate holds ticks; the converted date supplies month and day,
                            // so a gift received on the 5th of March fills the login bonus format
                            // with 3 and 5.
                            var dt = TimeHelper.ConvertTickToDayTime(_userGift.ReceiveDate);
                            return string.Format(GameDefine.GIFT_LOGIN_BONUS_TYPE, dt.Month, dt.Day);
                        case SourceTypeEnum.LOGIN_STAMP:
                            return GameDefine.GIFT_LOGIN_STAMP_TYPE_2;
                        case SourceTypeEnum.INVITE_FRIEND:
                            return string.Format(GameDefine.GIFT_INVITED_FRIEND_TYPE, _userGift.Description);
                        case SourceTypeEnum.BE_INVITE_FRIEND:
                            // Formatted with no arguments.
                            return string.Format(GameDefine.GIFT_INVITED_FRIEND_TYPE2);
                        case SourceTypeEnum.FIRST_CLEAR_STAGE:
                            return string.Format(GameDefine.GIFT_FIRST_CLEAR_STAGE, _userGift.Description);
                        case SourceTypeEnum.NO_CONTINUE_STAGE:
                            return string.Format(GameDefine.GIFT_FIRST_NO_CONTINUE, _userGift.Description);
                        case SourceTypeEnum.SINGLE_STAGE:
                            return string.Format(GameDefine.GIFT_FIRST_SINGLE, _userGift.Description);
                        case SourceTypeEnum.FIRST_CLEAR_AREA:
                            return string.Format(GameDefine.GIFT_FIRST_CLEAR_AREA, _userGift.Description);
                        case SourceTypeEnum.SHOP_BONUS:
                            return GameDefine.GIFT_SHOP_BONUS_TYPE;
                        case SourceTypeEnum.FIRST_MEET_MULTI:
                            // Reads the UserGift's own Title field, not this model's computed
                            // Title, so it does not touch IsShowFrameSkill.
                            return string.Format(GameDefine.GIFT_FIRST_MEET_MULTI, UserGift.Title);
                        case SourceTypeEnum.FRIST_REWARD_RENTAL:
                            return string.Format(GameDefine.GIFT_FIRST_MEET_RENTAL, UserGift.Title);
                        case SourceTypeEnum.GACHI_REWARD:
                            return GameDefine.GIFT_GACHI_MODE;
                        case SourceTypeEnum.ARENA_MVP_WIN_TIMES:
                            return GameDefine.GIFT_MVP_WIN_TIMES;
                        case SourceTypeEnum.ARENA_MVP_BATTLE_TIMES:
                            return GameDefine.GIFT_MVP_BATTLE_TIMES;
                        case SourceTypeEnum.ARENA_MVP_MAX_DAMAGE:
                            return GameDefine.GIFT_MVP_MAX_DAMAGE;
                        default:
                            // Unlisted sources show the gift's own description unchanged.
                            return _userGift.Description;
                    }
                }
            }
        }

        public string ImageId
        {
            get
            {
                // A single-category game reward image overrides every type-specific image below.
                var imageId = RewardImageId(_userGift);
                if (!string.IsNullOrEmpty(imageId))
                {
                    return imageId;
                }

                // These types have no image id of their own, so an empty string is returned before
                // any master-record check.
                if (_userGift.PresentType == RewardTypeEnum.DIAMOND ||
                    _userGift.PresentType == RewardTypeEnum.BATTLE_POINT ||
                    _userGift.PresentType == RewardTypeEnum.FRIEND_POINT ||
                    _userGift.PresentType == RewardTypeEnum.GOLD ||
                    _userGift.PresentType == RewardTypeEnum.RARE_MEDAL ||
                    _userGift.PresentType == RewardTypeEnum.SHOUGO ||
                    _userGift.PresentType == RewardTypeEnum.STAMP ||
                    _userGift.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM ||
                    _userGift.PresentType == RewardTypeEnum.ARENA_MEDAL ||
                    _userGift.PresentType == RewardTypeEnum.STAMINA ||
                    _userGift.PresentType == RewardTypeEnum.HEROES_CHALLENGE_MEDAL||
                    _userGift.PresentType == RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE
                )
                {
                    return string.Empty;
                }

                if (_userGift.PresentType == RewardTypeEnum.TICKET && _userGift.MasterQuestTicket != null)
                {
                    return _userGift.MasterQuestTicket.ImageId;
                }

                if (_userGift.PresentType == RewardTypeEnum.MONSTER && _userGift.MasterMonster != null)
                {
                    return _userGift.MasterMonster.ThumbnailImageId;
                }

                if (_userGift.PresentType == RewardTypeEnum.MATERIAL && _userGift.MasterMaterial != null)
                {
                    return _userGift.MasterMaterial.IconId;
                }

                if (_userGift.PresentType == RewardTypeEnum.JEWEL && _userGift.MasterSkillJewel != null)
                {
                    // Jewels show the image of the skill the jewel carries.
                    return _userGift.MasterSkillJewel.MasterSkill.ImageId;
                }

                if (_userGift.PresentType == RewardTypeEnum.GACHA_TICKET && _userGift.MasterTicketGacha != null)
                {
                    // Like the other types, a missing master record falls through to an empty id.
                    return _userGift.MasterTicketGacha.ImageId;
                }

                if (_userGift.PresentType == RewardTypeEnum.MONSTER_TICKET && _userGift.MasterSelectTicket != null)
                {
                    return _userGift.MasterSelectTicket.ImageId;
                }

                // Unknown types, and master-backed types whose master record is missing, end here.
                return string.Empty;
            }
        }

        /// <summary>
        /// Tells the view whether to load a sprite: true when a game reward image exists, false for
        /// the listed types, and true for every other type, including unknown ones and
        /// master-backed ones without a record.
        /// </summary>
        public bool isLoadSprite
        {
            get
            {
                var imageId = RewardImageId(_userGift);
                if (!string.IsNullOrEmpty(imageId))
                {
                    return true;
                }
                if (_userGift.PresentType == RewardTypeEnum.DIAMOND ||
                    _userGift.PresentType == RewardTypeEnum.WAI_WAI_POINT ||
                    _userGift.PresentType == RewardTypeEnum.FRIEND_POINT ||
                    _userGift.PresentType == RewardTypeEnum.GOLD ||
                    _userGift.PresentType == RewardTypeEnum.RARE_MEDAL ||
                    _userGift.PresentType == RewardTypeEnum.SHOUGO ||
                    _userGift.PresentType == RewardTypeEnum.STAMP ||
                    _userGift.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM ||
                    _userGift.PresentType == RewardTypeEnum.ARENA_MEDAL ||
                    _userGift.PresentType == RewardTypeEnum.STAMINA ||
                    _userGift.PresentType == RewardTypeEnum.HEROES_CHALLENGE_MEDAL ||
                    _userGift.PresentType == RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE
                )
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns a game reward's image id only when TraceInfo has a gamereward_id whose value
        /// finds a MasterGameReward, that reward grants exactly one category and its ImageId is
        /// non-empty; every other path returns an empty string.
        /// </summary>
        private string RewardImageId(UserGift uGift)
        {
            if (_userGift.TraceInfo != null && _userGift.TraceInfo.ContainsKey("gamereward_id"))
            {
                string gameRewardPrefix = _userGift.TraceInfo["gamereward_id"] as string;
                var reward = CRUDFactory.GetCRUDByModel<MasterGameReward>().FindById(gameRewardPrefix);
                // Example: a reward with Diamond 100 and Gold 500 counts 2, so its image is
                // skipped and the caller falls back to the image for the gift's type.
                if (reward != null && NumberOfGameReward(reward) == 1)
                {
                    if (!string.IsNullOrEmpty(reward.ImageId))  return reward.ImageId;
                }
            }

            return string.Empty;
        }    

        /// <summary>
        /// Counts reward categories, not quantities: each positive currency field adds one and each
        /// non-empty list adds one, so a MonsterList of three monsters adds only one. Null lists
        /// count as empty, which keeps the result between 0 and 12.
        /// </summary>
        private int NumberOfGameReward(MasterGameReward gameReward)
        {
            var count = 0;
            if (gameReward.Diamond > 0)
            {
                count = count + 1;
            }
            if (gameReward.Gold > 0)
            {
                count = count + 1;
            }
            if (gameReward.FriendPoint > 0)
            {
                count = count + 1;
            }
            if (gameReward.RareMedal > 0)
            {
                count = count + 1;
            }
            if (gameReward.BattlePoint > 0)
            {
                count = count + 1;
            }
            if (gameReward.EvraRioPoint > 0)
            {
                count = count + 1;
            }
            if (gameReward.MonsterList != null && gameReward.MonsterList.Count > 0)
            {
                count = count + 1;
            }
            if (gameReward.JewelList != null && gameReward.JewelList.Count > 0)
            {
                count = count + 1;
            }
            if (gameReward.QuestTicketList != null && gameReward.QuestTicketList.Count > 0)
            {
                count = count + 1;
            }
            if (gameReward.MaterialList != null && gameReward.MaterialList.Count > 0)
            {
                count = count + 1;
            }
            if (gameReward.GachaTicketList != null && gameReward.GachaTicketList.Count > 0)
            {
                count = count + 1;
            }
            if (gameReward.SelectTicketList != null && gameReward.SelectTicketList.Count > 0)
            {
                count = count + 1;
            }
            return count;
        }
    }
}
