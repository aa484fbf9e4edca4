/*
 * Manages a player's gift box. Rewards are stored as UserGift records through the inherited
 * _daCrud, listed newest first up to a capacity, and claimed either one at a time or in a batch.
 * Master reward definitions are split into one gift per reward kind and per list item.
 * GameRewardToGift does this by reflection over a field map, and the SendGift overload taking a
 * MasterGameReward does it with explicit checks. Each gift is then stored through
 * SendGift(UserGift), which deletes one old entry when the box is full. ReceiveGift credits the
 * user info or hands the reward to the reward service, then deletes the gift, writes an action and
 * an analytics event, and triggers a data sync. Storage writes are grouped between
 * StorageHelper.Begin and Commit, and a cached challenge-gift flag is cleared whenever Delete
 * runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AppData;
using CodeStage.AntiCheat.ObscuredTypes;
using static CommonObj;
using GarveTec;
using UnityEngine;

/// <summary>
/// Inherits DomainService&lt;UserGift&gt;. The constructor assigns its _daCrud field, and every
/// gift query and write below goes through that field.
/// </summary>
public class GiftboxService : DomainService<UserGift>
{
    // User info
    private readonly CRUD<UserInfo> _userInfoCrud;

    // User Achievement
    private readonly AchievementService _achievementService;

    /// <summary>
    /// Upper bound on how many gifts one ReceiveBlockGifts call processes. It is applied after that
    /// method's type filter, so excluded types do not use up the block.
    /// </summary>
    public const int BLOCK_REWARD = 200;

    /// <summary>
    /// Preference keys used only by the friend-helper branch of SendGift(UserGift). Instead of
    /// storing a gift, that branch adds the points to the first key and counts each helper event in
    /// the second.
    /// </summary>
    public const string NUM_FRIEND_POINT = "NUM_FRIEND_POINT";
    public const string HELPED_TIME = "HELPED_TIME";

    /// <summary>
    /// Box capacity. It defaults to 200, and the constructor replaces it with MaxUserPresent when a
    /// master app setting row exists. GetListGift returns at most this many gifts, and SendGift
    /// deletes one gift when the listed count has reached it.
    /// </summary>
    public readonly int LIMIT_GIFT_BOX = 200;

    /// <summary>
    /// Whether the gift box holds a challenge gift
    /// </summary>
    private bool? _isHaveChallengeGift;

    /// <summary>
    /// Resolves the gift store, the user-info store and the achievement service once per instance.
    /// The master app setting is read only here, so the capacity stays fixed for the life of this
    /// instance.
    /// </summary>
    public GiftboxService()
    {
        _daCrud = CRUDFactory.GetCRUDByModel<UserGift>();
        _userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();

        _achievementService = SF.Get<AchievementService>();

        // When no setting row is found, the null check below keeps the default capacity.
        var appSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();

        if (appSetting != null)
        {
            LIMIT_GIFT_BOX = appSetting.MaxUserPresent;
        }
    }

    /// <summary>
    /// Computes the flag lazily on the first call and returns the cached value until ResetCache
    /// clears it. A gift counts when its source type is either challenge-mission kind. Only the
    /// gifts inside the capped newest-first list are examined.
    /// </summary>
    public bool IsHaveChallengeGift()
    {
        if (_isHaveChallengeGift == null)
        {
            _isHaveChallengeGift = GetListGift().Any(s => s.SourceType == SourceTypeEnum.CHALLENGE_MISSION || s.SourceType == SourceTypeEnum.GROUP_CHALLENGE_MISSION);
        }

        return (bool)_isHaveChallengeGift;
    }

    /// <summary>
    /// Delete calls this, so the next IsHaveChallengeGift call rescans the box after any removal.
    /// </summary>
    public void ResetCache()
    {
        _isHaveChallengeGift = null;
    }

    /// <summary>
    /// Result returned by ReceiveBlockGifts. It holds the gifts counted as received and two flags
    /// recording whether a diamond or gold gift was attempted, whether or not that claim succeeded.
    /// </summary>
    public class GiftResult : BusinessResult
    {
        /// <summary>
        /// The list starts empty so ReceiveBlockGifts can add to it without a null check.
        /// </summary>
        public GiftResult()
        {
            ReceivedGifts = new List<UserGift>();
            IsHaveDiamond = false;
            IsHaveGold = false;
        }

        public List<UserGift> ReceivedGifts { get; set; }

        public bool IsHaveDiamond { get; set; }

        public bool IsHaveGold { get; set; }
    }

    /// <summary>
    /// Loads every stored gift, sorts it by ReceiveDate newest first and keeps the first
    /// LIMIT_GIFT_BOX. For example, with 250 stored gifts and a capacity of 200, the 50 oldest are
    /// not returned but remain in storage.
    /// </summary>
    public List<UserGift> GetListGift()
    {
        return _daCrud.GetListAll().OrderByDescending(r => r.ReceiveDate).Take(LIMIT_GIFT_BOX).ToList();
    }

    /// <summary>
    /// Deletes stamp gifts whose master stamp period is rejected by TimeHelper.InDate. Stamp gifts
    /// with no MasterStamp are kept. All stored gifts are scanned, not just the capped list.
    /// </summary>
    public void RemoveInvalidGift()
    {
        List<UserGift> giftList = _daCrud.GetListAll();

        foreach (UserGift gift in giftList)
        {
            if (gift.PresentType == RewardTypeEnum.STAMP)
            {
                if (gift.MasterStamp != null && !TimeHelper.InDate(gift.MasterStamp.StartDate, gift.MasterStamp.EndDate))
                {
                    // Goes through Delete so the challenge-gift cache is cleared as well.
                    Delete(gift.Id);
                }
            }
        }
    }

    /// <summary>
    /// Receives the gift.
    /// </summary>
    /// <returns>The gift.</returns>
    /// <param name="giftId">Gift identifier.</param>
    public BusinessResult ReceiveGift(string giftId)
    {
        // Serves as the return value for the simple currency branches. The reward-service branches
        // replace it with the result their call returns.
        var result = new BusinessResult();

        // Loaded before the switch so the gold and friend-point branches can add to its totals.
        var achievement = _achievementService.FindOne();

        // Read directly from the database by id. A missing gift fails with the gift-not-found code
        // before any state is touched or any transaction is opened.
        var giftInfo = _daCrud.FindByIdFromDB(giftId);

        if (giftInfo == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_GIFT_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GIFT_NOT_FOUND;
            result.result = BusinessResult.FAIL;

            return result;
        }

        var userInfo = _userInfoCrud.FindOneFromDB();

        // Rejects a stamina gift that would take stamina above the UI maximum, and the gift stays
        // in the box. For example, with a maximum of 100, stamina 90 and StaminaAdd 20, the sum
        // 110 exceeds 100 and the claim fails with the full-stamina code. Gifts with StaminaAdd of
        // 0 or less never fail here. An exception inside the check is only logged, and the claim
        // then continues.
        try
        {
            if ((int)userInfo.Stamina + giftInfo.StaminaAdd > GameDefine.MAX_VALUE_STAMINA_FOR_UI && giftInfo.StaminaAdd > 0)
            {
                result.errorCode = BusinessResult.ERROR_CODE_FULL_STAMINA;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_FULL_STAMINA;
                result.result = BusinessResult.FAIL;

                return result;
            }
        }
        catch
        {
            Logger.Log("Logic Full Stamina");
        }

        // Resolved before the transaction opens. It handles the monster, material, jewel, ticket,
        // stamp and gacha-ticket rewards, which are not fields of UserInfo.
        var gameRewardService = SF.Get<Gamerewardservice>();

        // Opens a storage transaction. The early returns inside the switch for MONSTER, MATERIAL,
        // JEWEL, TICKET, STAMP and GACHA_TICKET failures commit it before returning, and
        // neither the user info nor the gift is written on those paths.
        StorageHelper.Begin();

        // The currency branches change userInfo only in memory; it is saved after the switch,
        // together with deleting the gift. A present type with no case here, such as BATTLE_POINT,
        // credits nothing, but the gift is still deleted and logged.
        switch (giftInfo.PresentType)
        {
            case RewardTypeEnum.GOLD:
                {
                    // Gold also adds the same amount to the achievement's TotalGoldAcquired.
                    userInfo.Gold += giftInfo.Gold;

                    achievement.TotalGoldAcquired += giftInfo.Gold;
                    break;
                }
            case RewardTypeEnum.DIAMOND:
                {
                    // The new free-diamond total is set through SetDiamondFree instead of direct
                    // assignment.
                    userInfo.SetDiamondFree(userInfo.DiamondFree + giftInfo.Diamond);
                    break;
                }
            case RewardTypeEnum.FRIEND_POINT:
                {
                    userInfo.FriendPoint += giftInfo.FriendPoint;

                    // Friend points are added to the achievement's TotalFriendPoint as well as to
                    // the user.
                    achievement.TotalFriendPoint += giftInfo.FriendPoint;
                    break;
                }
            case RewardTypeEnum.RARE_MEDAL:
                {
                    userInfo.RareMedal += giftInfo.RareMedal;
                    break;
                }
            case RewardTypeEnum.WAI_WAI_POINT:
                {
                    userInfo.EvraRioPoint += giftInfo.EvraRioPoint;
                    break;
                }
            case RewardTypeEnum.ARENA_MEDAL:
                {
                    userInfo.ArenaMedal += giftInfo.ArenaMedal;
                    break;
                }
            case RewardTypeEnum.ARENA_BOOST_ITEM:
                {
                    userInfo.ArenaBoostItem += giftInfo.ArenaBoostItem;
                    break;
                }
            case RewardTypeEnum.STAMINA:
                {
                    // After adding, stamina is clamped to the UI maximum. For example, a maximum
                    // of 100 with stamina 95 and a gift of 10 leaves stamina at 100.
                    userInfo.Stamina += giftInfo.StaminaAdd;

                    if ((int)userInfo.Stamina > GameDefine.MAX_VALUE_STAMINA_FOR_UI)
                    {
                        userInfo.Stamina = GameDefine.MAX_VALUE_STAMINA_FOR_UI;
                    }

                    break;
                }
            case RewardTypeEnum.HEROES_CHALLENGE_MEDAL:
                {
                    userInfo.HeroesChallengeMedal += giftInfo.HeroesChallengeMedal;

                    break;
                }
            case RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE:
                {
                    userInfo.HeroesChallengeResetMedicine += giftInfo.HeroesChallengeResetMedicine;

                    break;
                }
            case RewardTypeEnum.MONSTER:
                {
                    // Wraps MonsterObj's id and count in a single MONSTER Reward, so a MONSTER
                    // gift must have MonsterObj set.
                    result = gameRewardService.ReceiveMonster(new List<Reward> { new Reward { RewardType = RewardTypeEnum.MONSTER, MonsterId = giftInfo.MonsterObj.Id, Num = giftInfo.MonsterObj.Num } });

                    if (result.result == BusinessResult.FAIL)
                    {
                        StorageHelper.Commit();
                        return result;
                    }

                    break;
                }
            case RewardTypeEnum.MATERIAL:
                {
                    // The material id is mapped to its count in a one-entry dictionary. The jewel
                    // and ticket branches below build the same shape from JewelObj and
                    // QuestTicketObj.
                    result = gameRewardService.ReceiveMaterial(new Dictionary<string, int> { { giftInfo.MaterialObj.Id, giftInfo.MaterialObj.Num } });

                    if (result.result == BusinessResult.FAIL)
                    {
                        StorageHelper.Commit();
                        return result;
                    }

                    break;
                }
            case RewardTypeEnum.JEWEL:
                {
                    result = gameRewardService.ReceiveJewel(new Dictionary<string, int> { { giftInfo.JewelObj.Id, giftInfo.JewelObj.Num } });

                    if (result.result == BusinessResult.FAIL)
                    {
                        StorageHelper.Commit();
                        return result;
                    }

                    break;
                }
            case RewardTypeEnum.TICKET:
                {
                    result = gameRewardService.ReceiveTicket(new Dictionary<string, int> { { giftInfo.QuestTicketObj.Id, giftInfo.QuestTicketObj.Num } });

                    if (result.result == BusinessResult.FAIL)
                    {
                        StorageHelper.Commit();
                        return result;
                    }

                    break;
                }
            case RewardTypeEnum.SHOUGO:
                {
                    // The title is saved with a count of 1. This branch has no failure path, so it
                    // marks the result SUCCESS itself.
                    var userShougouSv = SF.Get<UserShougouService>();

                    userShougouSv.Save(giftInfo.ShougoId, 1);

                    result.result = BusinessResult.SUCCESS;

                    break;
                }
            case RewardTypeEnum.STAMP:
                {
                    // A stamp id that is empty or "0" grants nothing. The claim then succeeds, and
                    // the gift is deleted below like any other.
                    if (!string.IsNullOrEmpty(giftInfo.StampId) && !giftInfo.StampId.Equals("0"))
                    {
                        result = gameRewardService.ReceiveStamp(giftInfo.StampId);

                        if (result.result == BusinessResult.FAIL)
                        {
                            StorageHelper.Commit();
                            return result;
                        }
                    }
                    else
                    {
                        result.result = BusinessResult.SUCCESS;
                    }

                    break;
                }

            case RewardTypeEnum.GACHA_TICKET:
                {

                    // The gacha ticket is granted by GachaTicketId alone, with no count.
                    result = gameRewardService.ReceiveGachaTicket(giftInfo.GachaTicketId);

                    if (result.result == BusinessResult.FAIL)
                    {
                        StorageHelper.Commit();
                        return result;
                    }
                    break;
                }

            case RewardTypeEnum.MONSTER_TICKET:
                {
                    // Select tickets are not claimed here. A confirmation dialog is shown, and its
                    // confirm callback later switches to the monster-ticket selection scene,
                    // passing the gift's MasterSelectTicket and id. This call itself returns FAIL
                    // with the gift-not-found code, leaving the gift stored and the user info
                    // unwritten.
                    Debug.LogError("MONSTER_TICKET");
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_ARENA, DialogContext.CreateCallBacks(
                                                           new BaseContext.Callback((args) =>
                                                           {
                                                               Debug.LogError(giftInfo.Description);

                                                               SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_SELECT_TICKET_MONSTER, new object[] { giftInfo.MasterSelectTicket, giftInfo.Id });
                                                           })),
                                                           new object[]
                                                           {
                                                               string.Format(GameDefine.SELECT_TICKET_CONFIRM_TITLE, giftInfo.Title),
                                                               string.Empty,
                                                               GameDefine.SELECT_TICKET_CONFIRM_CONFIRM,
                                                               GameDefine.SELECT_TICKET_CONFIRM_CANCEL,
                                                           });

                    result.errorCode = BusinessResult.ERROR_CODE_GIFT_NOT_FOUND;
                    result.errorMessage = BusinessResult.ERROR_MESSAGE_GIFT_NOT_FOUND;
                    result.result = BusinessResult.FAIL;
                    StorageHelper.Commit();
                    return result;
                }
        }

        // Only branches that did not return reach this point. The user info is saved and the gift
        // deleted inside the same transaction, which is then committed.
        _userInfoCrud.Update(userInfo);

        Delete(giftInfo.Id);

        StorageHelper.Commit();

        // The claim is recorded as an action carrying the updated user info, after the storage
        // commit.
        var action = ActionWriter.InitWithAction(new ReceiveGiftAction(giftInfo));

        action.SetUserInfo(userInfo);
        action.Write();

        // Builds one analytics event listing every currency and item the gift carried. Each entry
        // is tagged with the combined title.
        var builder = new SourceBuilder();

        IList<SourceBuilder.SourceEntity> entities = new List<SourceBuilder.SourceEntity>();
        // Joins the action-log type and the gift's source type with an underscore, using the
        // format "{0}_{1}".
        var combineTitle = string.Format("{0}_{1}", ActionLogType.GIFT_BOX, giftInfo.SourceType);

        // Diamond and gold entries are added whatever their amount, including zero. Each of the
        // other currencies below is added only when its amount is positive.
        var diamondFree = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.DIAMOND_FREE, giftInfo.Diamond, combineTitle,
            null, DiamondTypeEnum.FREE);
        entities.Add(diamondFree.GetSource());

        var gOld = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.GOLD, giftInfo.Gold, combineTitle);
        entities.Add(gOld.GetSource());

        if (giftInfo.FriendPoint > 0)
        {
            var friendPoint = new SourceBuilder.SourceEntity("fp", EntityTypeEnum.FRIEND_POINT.ToString(), giftInfo.FriendPoint, combineTitle);
            friendPoint.SetEntityName("FriendPoint");
            entities.Add(friendPoint);
        }

        if (giftInfo.EvraRioPoint > 0)
        {
            var evraRioPoint = new SourceBuilder.SourceEntity("wwp", EntityTypeEnum.EVRARIO_POINT.ToString(), giftInfo.EvraRioPoint, combineTitle);
            evraRioPoint.SetEntityName("EvrarioPoint");
            entities.Add(evraRioPoint);
        }

        if (giftInfo.RareMedal > 0)
        {
            var medal = new SourceBuilder.SourceEntity("medal", EntityTypeEnum.MEDAL.ToString(), giftInfo.RareMedal, combineTitle);
            medal.SetEntityName("Medal");
            entities.Add(medal);
        }

        if (giftInfo.ArenaMedal > 0)
        {
            var arenaMedal = new SourceBuilder.SourceEntity("a_medal", EntityTypeEnum.ARENA_MEDAL.ToString(), giftInfo.ArenaMedal, combineTitle);
            arenaMedal.SetEntityName("ArenaMedal");
            entities.Add(arenaMedal);
        }

        if (giftInfo.ArenaBoostItem > 0)
        {
            var boostItem = new SourceBuilder.SourceEntity("a_b_item", EntityTypeEnum.BOOST_ITEM.ToString(), giftInfo.ArenaBoostItem, combineTitle);
            boostItem.SetEntityName("BoostItem");
            entities.Add(boostItem);
        }

        if (giftInfo.HeroesChallengeMedal > 0)
        {
            var challengeMedal = new SourceBuilder.SourceEntity("h_c_medal", EntityTypeEnum.HEROES_CHALLENGE_MEDAL.ToString(), giftInfo.HeroesChallengeMedal, combineTitle);
            challengeMedal.SetEntityName("HeroesChallengeMedal");
            entities.Add(challengeMedal);
        }

        if (giftInfo.HeroesChallengeResetMedicine > 0)
        {
            var challengeResetMedicine = new SourceBuilder.SourceEntity("h_c_reset_medicine", EntityTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE.ToString(), giftInfo.HeroesChallengeResetMedicine, combineTitle);
            challengeResetMedicine.SetEntityName("HeroesChallengeResetMedicine");
            entities.Add(challengeResetMedicine);
        }

        // Item entries depend on the present type. Stamp, gacha-ticket, title and currency gifts
        // add no item entry here.
        switch (giftInfo.PresentType)
        {
            case RewardTypeEnum.MATERIAL:
                {
                    var material = new MaterialLog(TypeLogEnum.SOURCE, giftInfo.MasterMaterial, giftInfo.MaterialObj.Num, combineTitle);
                    entities.Add(material.GetSource());
                    break;
                }
            case RewardTypeEnum.MONSTER:
                {
                    var monster = new MonsterLog(TypeLogEnum.SOURCE, giftInfo.MasterMonster, giftInfo.MonsterObj.Num, combineTitle);
                    entities.Add(monster.GetSource());
                    break;
                }
            case RewardTypeEnum.JEWEL:
                {
                    var jewel = new SourceBuilder.SourceEntity(giftInfo.JewelObj.Id, EntityTypeEnum.SKILL_JEWEL.ToString(), giftInfo.JewelObj.Num, combineTitle);
                    entities.Add(jewel);
                    break;
                }
            case RewardTypeEnum.TICKET:
                {
                    var ticket = new SourceBuilder.SourceEntity(giftInfo.QuestTicketObj.Id, EntityTypeEnum.TICKET.ToString(), giftInfo.QuestTicketObj.Num, combineTitle);
                    entities.Add(ticket);
                    break;
                }
        }

        // The merged list from EntityUtil.MinimizeList is what goes into the event. The count and
        // balance fields below read the unmerged entities list.
        builder.AppendEntities(EntityUtil.MinimizeList(entities));

        // Balance fields receive the user info as it is after the claim, with the change amount
        // and TypeLogEnum.SOURCE, so NumberBeforeEvent derives the prior balance from the
        // post-claim value.
        int goldNum = EntityUtil.NumberChange(EntityTypeEnum.GOLD, entities);

        if (goldNum > 0)
        {
            builder.Append("gold_num", goldNum);
            builder.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.Gold, goldNum, TypeLogEnum.SOURCE));
        }

        int diamondFreeNum = EntityUtil.NumberChange(EntityTypeEnum.DIAMOND_FREE, entities);

        if (diamondFreeNum > 0)
        {
            builder.Append("diaF_num", diamondFreeNum);
            builder.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, diamondFreeNum, TypeLogEnum.SOURCE));
        }

        int medalNum = EntityUtil.NumberChange(EntityTypeEnum.MEDAL, entities);

        if (medalNum > 0)
        {
            builder.Append("medal_num", medalNum);
            builder.Append("medal_before_balance", EntityUtil.NumberBeforeEvent(userInfo.RareMedal, medalNum, TypeLogEnum.SOURCE));
        }
        int ticketNum = EntityUtil.NumberChange(EntityTypeEnum.TICKET, entities);

        if (ticketNum > 0)
        {
            // The ticket total is counted from the ticket service after the claim has been
            // committed.
            var ticketService = SF.Get<TicketService>();
            int totalTicket = ticketService.CountAllTicket();

            builder.Append("ticket_num", ticketNum);
            builder.Append("ticket_before_balance", EntityUtil.NumberBeforeEvent(totalTicket, ticketNum, TypeLogEnum.SOURCE));
        }

        // Material "12" gets its own count and balance fields, based on the user's current count
        // of that material.
        int mat12N = EntityUtil.NumberChangeMaterial12(entities);

        if (mat12N > 0)
        {
            var materialService = SF.Get<MaterialService>();
            int totalMaterial = materialService.GetUserMaterialCount("12");

            builder.Append("mat12_num", mat12N);
            builder.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(totalMaterial, mat12N, TypeLogEnum.SOURCE));
        }

        // Each monster custom parameter is added as its own key-value field on the event.
        var monsterCustomParams = EntityUtil.ListDictMonsterSourceCustomParams(entities);

        foreach (var custom in monsterCustomParams)
        {
            builder.Append(custom.Key, custom.Value);
        }

        // The event is sent only if at least one entry is non-null.
        if (!entities.All(s => s == null))
        {
            LANBETOLog.LogEvent(builder);
        }

        // Requests a sync for received gifts after every successful single claim.
        UserDataSyncService.SyncForLogic(DataLogicType.RECEIVED_GIFT);

        result.result = BusinessResult.SUCCESS;

        return result;
    }

    /// <summary>
    /// Receives a block of gifts in the box.
    /// </summary>
    /// <returns>The received gifts.</returns>
    public GiftResult ReceiveBlockGifts(bool isAllGift = false)
    {
        // ReceivedGifts and the two flags are filled while looping. The final result is decided
        // after the loop.
        var result = new GiftResult();

        var giftList = GetListGift();

        // Unless isAllGift is set, jewel and monster gifts are left out. The filter runs before
        // Take, so the block is the first BLOCK_REWARD of the remaining gifts, newest first.
        if (!isAllGift)
        {
            giftList = giftList.Where(m => m.PresentType != RewardTypeEnum.JEWEL && m.PresentType != RewardTypeEnum.MONSTER).ToList();
        }

        giftList = giftList.Take(BLOCK_REWARD).ToList();

        foreach (UserGift element in giftList)
        {
            // Gacha tickets are reported as received without calling ReceiveGift, so they stay in
            // storage.
            if (element.PresentType == RewardTypeEnum.GACHA_TICKET)
            {
                result.ReceivedGifts.Add(element);
                continue;
            }

            // Each ReceiveGift call commits, logs and syncs on its own. Gifts claimed before a
            // later failure therefore stay claimed.
            var receiveResult = ReceiveGift(element.Id);

            // A failure copies that claim's error code and message, overwriting any earlier
            // failure's. A later success does not clear them.
            if (receiveResult.result == BusinessResult.FAIL)
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = receiveResult.errorCode;
                result.errorMessage = receiveResult.errorMessage;
            }

            if (element.PresentType == RewardTypeEnum.DIAMOND)
            {
                result.IsHaveDiamond = true;
            }

            if (element.PresentType == RewardTypeEnum.GOLD)
            {
                result.IsHaveGold = true;
            }


            if (receiveResult.result == BusinessResult.SUCCESS)
            {
                result.ReceivedGifts.Add(element);
            }
        }

        // Returns SUCCESS when no claim failed, when isAllGift is false, or when every gift in the
        // block was counted as received. Only an isAllGift call with a failure and at least one
        // unreceived gift keeps FAIL. For example, 10 gifts with one full-stamina failure end with
        // 9 received and FAIL, and the error code and message stay set in either case.
        if (result.result != BusinessResult.FAIL || !isAllGift || result.ReceivedGifts.Count == giftList.Count)
        {
            result.result = BusinessResult.SUCCESS;
        }

        // One more sync request follows the per-gift syncs issued inside ReceiveGift.
        UserDataSyncService.SyncForLogic(DataLogicType.RECEIVED_GIFT);

        return result;
    }

    /// <summary>
    /// Deletes the gift.
    /// </summary>
    /// <param name="giftId">Gift identifier.</param>
    public void Delete(string giftId)
    {
        // Every deletion in this class goes through here, so the challenge-gift cache is reset
        // after each removal.
        _daCrud.Delete(giftId);
        ResetCache();
    }

    /// <summary>
    /// Gifts a UserGift to user
    /// </summary>
    /// <param name="giftInfo">Gift info.</param>
    public void SendGift(UserGift giftInfo)
    {
        var result = new BusinessResult();

        // Read before the branch; only the capacity check in the else branch uses it.
        var listAllGift = GetListGift();

        var prefCrud = SF.Get<UserPreferenceService>();

        // Friend-helper gifts are never stored. Their points are added to a preference total, the
        // helper counter rises by one, and a friend-point event is logged. For example, a stored
        // total of 30 plus a 10-point gift leaves 40, and a counter of 2 becomes 3.
        if (giftInfo.SourceType == SourceTypeEnum.FRIEND_HELPER)
        {
            prefCrud.SetInt(NUM_FRIEND_POINT, prefCrud.GetInt(NUM_FRIEND_POINT, 0) + giftInfo.FriendPoint);

            int helped_time = prefCrud.GetInt(HELPED_TIME, 0) + 1;

            prefCrud.SetInt(HELPED_TIME, helped_time);

            var sourceBuilder = new SourceBuilder();
            var friendPoint = new SourceBuilder.SourceEntity("fp", EntityTypeEnum.FRIEND_POINT.ToString(), giftInfo.FriendPoint, "FRIEND_HELPER");
            friendPoint.SetEntityName("FriendPoint");
            sourceBuilder.AppendEntity(friendPoint);
            LANBETOLog.LogEvent(sourceBuilder);
        }
        else
        {
            // When the listed count has reached the capacity, the last listed gift is deleted
            // before the insert; that gift is the oldest by ReceiveDate among those listed.
            // Exactly one gift is removed per insert.
            if (listAllGift.Count() >= LIMIT_GIFT_BOX)
            {
                var lastElement = listAllGift.Last();
                Delete(lastElement.Id);
            }

            // A new id and the current timestamp overwrite any values the caller set, so the
            // inserted gift sorts first in GetListGift.
            giftInfo.Id = GuidService.GetGUID();
            giftInfo.ReceiveDate = TimeHelper.CurrentTimeStamp();
            _daCrud.Insert(giftInfo);

            result.result = BusinessResult.SUCCESS;
        }
    }

    /// <summary>
    /// Looks up a master reward by id, expands it through GameRewardToGift and stores each gift in
    /// order. When isIntransaction is false, no Begin/Commit pair is issued here, and grouping the
    /// writes is left to the caller.
    /// </summary>
    public void SendGift(string rewardId, SourceTypeEnum giftSource, string eventId = "", string description = "",
        bool isIntransaction = true)
    {
        var rewardCrud = CRUDFactory.GetCRUDByModel<MasterGameReward>();
        var rewardInfo = rewardCrud.FindById(rewardId);
        // GameRewardToGift returns an empty list for a null reward, so nothing is stored in that
        // case.
        var giftList = GameRewardToGift(rewardInfo, giftSource, eventId, description);

        if (isIntransaction)
        {
            StorageHelper.Begin();
        }

        foreach (UserGift element in giftList)
        {
            SendGift(element);
        }

        if (isIntransaction)
        {
            StorageHelper.Commit();
        }
    }

    /// <summary>
    /// Turns a sync payload into stored gifts. "reward_obj" is deserialized into a
    /// MasterGameReward, "event_id" becomes each gift's EventId, and "gift_source" defaults to
    /// ADMIN_SEND_GIFT. A null payload returns FAIL before anything is written.
    /// </summary>
    public BusinessResult ProcessSyncGift(Dictionary<string, object> data)
    {
        var result = new BusinessResult();

        if (data == null)
        {
            result.result = BusinessResult.FAIL;
            return result;
        }

        var rewardInfo = new MasterGameReward();

        rewardInfo.Deserialize(JsonParser.GetDict(data, "reward_obj"));

        var giftId = JsonParser.GetLong(data, "event_id");
        var giftSource = JsonParser.GetEnum(data, "gift_source", SourceTypeEnum.ADMIN_SEND_GIFT);
        var description = rewardInfo.Description;


        // Every non-admin source first runs InviteFriendGift. The description is then overridden
        // for two sources: invite gifts show the user's InvitedCount, read after InviteFriendGift
        // has run, and guild check-in gifts show a month and day.
        if (giftSource != SourceTypeEnum.ADMIN_SEND_GIFT)
        {
            InviteFriendGift(data, rewardInfo, giftSource);

            if (giftSource == SourceTypeEnum.INVITE_FRIEND)
            {
                description = _userInfoCrud.FindOne().InvitedCount.ToString();
            }
            else if (giftSource == SourceTypeEnum.GUILD_CHECKIN)
            {
                // The check-in text uses the day after the reward date. For example, a reward date
                // of 31 January gives a check-in date of 1 February, which is formatted with month
                // 2 and day 1.
                var rewardDate = TimeHelper.ConvertTickToDayTime(JsonParser.GetLong(data, "reward_date"));

                var checkInDate = rewardDate.AddDays(1);

                description = string.Format(GameDefine.DESCRIPTION_GIFT_BOX_CHECK_IN, checkInDate.Month, checkInDate.Day);
            }
        }

        // If description is empty, GameRewardToGift falls back to rewardInfo.Description.
        var giftList = GameRewardToGift(rewardInfo, giftSource, giftId.ToString(), description);

        // All gifts from one payload are inserted inside a single transaction.
        StorageHelper.Begin();

        foreach (UserGift element in giftList)
        {
            SendGift(element);
        }

        StorageHelper.Commit();

        return result;
    }

    /// <summary>
    /// Builds one unsaved gift from a single Reward, with a fresh id, both type fields, title and
    /// description. Only gold, diamond, friend points and the four id-plus-count kinds copy an
    /// amount. The other listed kinds, and any type not listed, carry no amount.
    /// </summary>
    public UserGift RewardToGift(Reward reward, SourceTypeEnum sourceType, string title, string description)
    {
        var gift = new UserGift();

        gift.Id = GuidService.GetGUID();
        gift.PresentType = reward.RewardType;
        gift.SourceType = sourceType;
        gift.Description = description;
        gift.Title = title;

        // A single ObjNum is created up front and attached only in the id-plus-count cases.
        var objNum = new ObjNum();

        switch (reward.RewardType)
        {
            case RewardTypeEnum.GOLD:
                {
                    gift.Gold = reward.Num;
                    break;
                }
            case RewardTypeEnum.DIAMOND:
                {
                    gift.Diamond = reward.Num;
                    break;
                }
            case RewardTypeEnum.JEWEL:
                {
                    objNum.Id = reward.JewelId;
                    objNum.Num = reward.Num;
                    gift.JewelObj = objNum;
                    break;
                }
            case RewardTypeEnum.MATERIAL:
                {
                    objNum.Id = reward.MaterialId;
                    objNum.Num = reward.Num;
                    gift.MaterialObj = objNum;
                    break;
                }
            case RewardTypeEnum.MONSTER:
                {
                    objNum.Id = reward.MonsterId;
                    objNum.Num = reward.Num;
                    gift.MonsterObj = objNum;
                    break;
                }
            case RewardTypeEnum.TICKET:
                {
                    objNum.Id = reward.TicketId;
                    objNum.Num = reward.Num;
                    gift.QuestTicketObj = objNum;
                    break;
                }
            case RewardTypeEnum.WAI_WAI_POINT:
                break;
            case RewardTypeEnum.BATTLE_POINT:
                break;
            case RewardTypeEnum.FRIEND_POINT:
                gift.FriendPoint = reward.Num;
                break;
            case RewardTypeEnum.ARENA_MEDAL:
                break;
            case RewardTypeEnum.ARENA_BOOST_ITEM:
                break;
            case RewardTypeEnum.RARE_MEDAL:
                break;
            case RewardTypeEnum.SHOUGO:
                break;
            case RewardTypeEnum.STAMP:
                break;
        }

        return gift;
    }

    /// <summary>
    /// Splits a master reward into unsaved gifts. It makes one gift per non-zero scalar field, one
    /// per list item, one per object id and one per gacha or select ticket, and stores nothing. A
    /// null rewardInfo yields an empty list.
    /// </summary>
    public List<UserGift> GameRewardToGift(MasterGameReward rewardInfo, SourceTypeEnum giftSource = SourceTypeEnum.NONE, string eventId = "",
        string description = "")
    {
        var giftList = new List<UserGift>();

        if (rewardInfo != null)
        {
            if (string.IsNullOrEmpty(description))
            {
                description = rewardInfo.Description;
            }

            // Template copied through MemberClone for every mapped gift, so those gifts share
            // EventId, Title and Description. The gacha and select ticket gifts further down are
            // created new and do not take these values from it.
            var giftSample = new UserGift
            {
                EventId = eventId,
                Title = rewardInfo.Title,
                Description = description
            };

            // The same dictionary instance is assigned as TraceInfo to every gift produced by this
            // call.
            var gitTrace = new Dictionary<string, object>();
            gitTrace.Add("gamereward_id", rewardInfo.Id);
            gitTrace.Add("gamereward_title", rewardInfo.Title);
            gitTrace.Add("gamereward_description", description);

            // Each entry pairs a MasterGameReward property name with the UserGift property that
            // receives its value, plus the present type to set. For example, MonsterList items
            // become MONSTER gifts holding MonsterObj, and the object id from ShougoObj goes into
            // ShougoId.
            List<FieldMapper> lstFieldMapper = new List<FieldMapper>
            {
                new FieldMapper("Gold", "Gold", RewardTypeEnum.GOLD),
                new FieldMapper("Diamond", "Diamond", RewardTypeEnum.DIAMOND),
                new FieldMapper("FriendPoint", "FriendPoint", RewardTypeEnum.FRIEND_POINT),
                new FieldMapper("RareMedal", "RareMedal", RewardTypeEnum.RARE_MEDAL),
                new FieldMapper("BattlePoint", "BattlePoint", RewardTypeEnum.BATTLE_POINT),
                new FieldMapper("EvraRioPoint", "EvraRioPoint", RewardTypeEnum.WAI_WAI_POINT),
                new FieldMapper("MonsterList", "MonsterObj", RewardTypeEnum.MONSTER),
                new FieldMapper("MaterialList", "MaterialObj", RewardTypeEnum.MATERIAL),
                new FieldMapper("JewelList", "JewelObj", RewardTypeEnum.JEWEL),
                new FieldMapper("QuestTicketList", "QuestTicketObj", RewardTypeEnum.TICKET),
                new FieldMapper("ShougoObj", "ShougoId", RewardTypeEnum.SHOUGO),
                new FieldMapper("StampObj", "StampId", RewardTypeEnum.STAMP),
                new FieldMapper("ArenaMedal", "ArenaMedal", RewardTypeEnum.ARENA_MEDAL),
                new FieldMapper("ArenaBoostItem", "ArenaBoostItem", RewardTypeEnum.ARENA_BOOST_ITEM),
                new FieldMapper("StaminaAdd", "StaminaAdd", RewardTypeEnum.STAMINA),
                new FieldMapper("HeroesChallengeMedal", "HeroesChallengeMedal", RewardTypeEnum.HEROES_CHALLENGE_MEDAL),
                new FieldMapper("HeroesChallengeResetMedicine", "HeroesChallengeResetMedicine", RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE),
                new FieldMapper("GachaTicket", "GachaTicket", RewardTypeEnum.GACHA_TICKET)
            };

            List<string> lstAcceptField = lstFieldMapper.Select(f => f.RewardField).ToList();

            // Only public properties whose names appear in the map are visited, in the order
            // GetProperties returns them. A map entry with no matching property produces nothing.
            List<PropertyInfo> lstProp = rewardInfo.GetType().GetProperties().Where(p => lstAcceptField.Contains(p.Name)).ToList();

            foreach (PropertyInfo prop in lstProp)
            {
                var value = prop.GetValue(rewardInfo, null);

                var fieldMapper = lstFieldMapper.FirstOrDefault(m => m.RewardField == prop.Name);

                // A list value produces one gift per item, with an ObjNum of the item's id and
                // count set on the mapped property. An exception while building one item's gift is
                // logged, and only that item is skipped.
                if (value is IList)
                {
                    foreach (ItemNum item in value as List<ItemNum>)
                    {
                        try
                        {
                            var newGift = giftSample.MemberClone() as UserGift;
                            var objNum = new ObjNum();
                            objNum.Id = item.Id;
                            objNum.Num = item.Num;
                            newGift.SourceType = giftSource;
                            newGift.TraceInfo = gitTrace;
                            newGift.PresentType = fieldMapper.PresentType;

                            newGift.GetType().GetProperty(fieldMapper.GiftField).SetValue(newGift, objNum, null);

                            giftList.Add(newGift);
                        }
                        catch (Exception e)
                        {
                            GoogleAnalyticHelper.Instance.LogExceptionMainThread("GiftboxService.ProcessSyncGift ParseUserGift List " + e.Message);
                        }
                    }
                }
                else if (value is ItemObj)
                {
                    var itemObj = value as ItemObj;

                    // An empty or "0" ObjectId grants nothing and is skipped. Otherwise the
                    // ObjectId string itself is stored on the mapped property.
                    if (string.IsNullOrEmpty(itemObj.ObjectId) || itemObj.ObjectId == "0")
                    {
                        continue;
                    }

                    var newGift = giftSample.MemberClone() as UserGift;

                    newGift.SourceType = giftSource;
                    newGift.TraceInfo = gitTrace;
                    newGift.PresentType = fieldMapper.PresentType;

                    newGift.GetType().GetProperty(fieldMapper.GiftField).SetValue(newGift, itemObj.ObjectId, null);

                    giftList.Add(newGift);
                }
                else if (value != null && value.ToString() != "0" && !string.IsNullOrEmpty(value.ToString()))
                {
                    try
                    {
                        var newGift = giftSample.MemberClone() as UserGift;

                        newGift.PresentType = fieldMapper.PresentType;

                        newGift.SourceType = giftSource;
                        newGift.TraceInfo = gitTrace;
                        newGift.GetType().GetProperty(fieldMapper.GiftField).SetValue(newGift, value, null);

                        giftList.Add(newGift);
                    }
                    catch (Exception e)
                    {
                        GoogleAnalyticHelper.Instance.LogExceptionMainThread("GiftboxService.ProcessSyncGift ParseUserGift  " + e.Message);
                    }
                }
            }

            // Each gacha ticket becomes its own GACHA_TICKET gift, identified only by the ticket
            // id.
            if (rewardInfo.MasterTicketGacha != null && rewardInfo.MasterTicketGacha.Count > 0)
            {
                foreach (MasterTicketGacha ticket in rewardInfo.MasterTicketGacha)
                {
                    var newGift = new UserGift();
                    newGift.SourceType = giftSource;
                    newGift.PresentType = RewardTypeEnum.GACHA_TICKET;
                    newGift.GachaTicketId = ticket.Id;
                    newGift.TraceInfo = gitTrace;

                    giftList.Add(newGift);
                }
            }
            // Each select ticket becomes a MONSTER_TICKET gift that takes its title and
            // description from the ticket itself.
            if (rewardInfo.MasterSelectTicket != null && rewardInfo.MasterSelectTicket.Count > 0)
            {
                foreach (MasterSelectTicket ticket in rewardInfo.MasterSelectTicket)
                {
                    var newGift = new UserGift();
                    newGift.SourceType = giftSource;
                    newGift.PresentType = RewardTypeEnum.MONSTER_TICKET;
                    newGift.SelectTicketId = ticket.Id;
                    newGift.TraceInfo = gitTrace;
                    newGift.Description = ticket.Description;
                    newGift.Title = ticket.Title;

                    giftList.Add(newGift);
                }
            }
        }

        return giftList;
    }

    /// <summary>
    /// One row of the reward-to-gift map: the source property name, the target property name and
    /// the present type for gifts built from it.
    /// </summary>
    public class FieldMapper
    {
        public FieldMapper(string reward, string gift, RewardTypeEnum present)
        {
            RewardField = reward;
            GiftField = gift;
            PresentType = present;
        }

        public string RewardField { get; set; }

        public string GiftField { get; set; }

        public RewardTypeEnum PresentType { get; set; }
    }

    /// <summary>
    /// Reads "info" then "total_invite" into totalInvite, which stays 0 when either key is missing
    /// or the value cannot be read. For INVITE_FRIEND, that count is saved as InvitedCount, so a
    /// payload without it sets the count to 0. INVITE_FRIEND, BE_INVITE_FRIEND and MAGAZINE_REWARD
    /// each pass the reward to InvitaionFriendService.SetGift, and other sources do nothing here.
    /// </summary>
    private void InviteFriendGift(Dictionary<string, object> data, MasterGameReward rewardInfo, SourceTypeEnum giftSource)
    {
        int totalInvite = 0;
        if (data.ContainsKey("info"))
        {
            var info = JsonParser.GetDict(data, "info");
            if (info != null && info.ContainsKey("total_invite"))
            {
                try
                {
                    totalInvite = JsonParser.GetInt(info, "total_invite");
                }
                catch (Exception e)
                {
                    GoogleAnalyticHelper.Instance.LogExceptionMainThread(e.ToString());
                }
            }
        }

        if (giftSource == SourceTypeEnum.INVITE_FRIEND)
        {
            // A failure to save or sync the invite count is logged, and SetGift still runs
            // afterwards.
            try
            {
                var userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
                var userInfo = userInfoCrud.FindOne();
                userInfo.InvitedCount = totalInvite;
                userInfoCrud.Update(userInfo);
                UserDataSyncService.SyncForLogic(DataLogicType.RECEIVED_GIFT);
            }
            catch (Exception e)
            {
                GoogleAnalyticHelper.Instance.LogExceptionMainThread("Save invite friend user info " + e.Message);
            }

            InvitaionFriendService.SetGift(rewardInfo);
        }

        if (giftSource == SourceTypeEnum.BE_INVITE_FRIEND)
        {
            InvitaionFriendService.SetGift(rewardInfo);
        }

        if (giftSource == SourceTypeEnum.MAGAZINE_REWARD)
        {
            InvitaionFriendService.SetGift(rewardInfo);
        }
    }

    /// <summary>
    /// Expands a master reward with explicit field checks instead of the reflection map. Each gift
    /// goes through SendGift(UserGift), and no transaction is opened here. The gifts carry only
    /// source type, present type, amount or id, and TraceInfo. Returns FAIL for a null reward and
    /// SUCCESS otherwise.
    /// </summary>
    public BusinessResult SendGift(MasterGameReward gameReward, SourceTypeEnum giftSource, Dictionary<string, object> traceInfo)
    {
        var result = new BusinessResult();

        if (gameReward == null)
        {
            result.result = BusinessResult.FAIL;
            return result;
        }

        // A null trace dictionary is replaced with a new one. A dictionary passed by the caller is
        // filled in place with the three reward keys that are missing, and that one instance is
        // shared by every gift sent below.
        if (traceInfo == null)
        {
            traceInfo = new Dictionary<string, object>();
        }

        try
        {
            if (!traceInfo.ContainsKey("gamereward_id"))
            {
                traceInfo.Add("gamereward_id", gameReward.Id);
            }
            if (!traceInfo.ContainsKey("gamereward_title"))
            {
                traceInfo.Add("gamereward_title", gameReward.Title);
            }
            if (!traceInfo.ContainsKey("gamereward_description"))
            {
                traceInfo.Add("gamereward_description", gameReward.Description);
            }
        }
        catch (Exception e)
        {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread(e.Message);
        }

        // Each scalar amount produces a gift only when it is greater than zero. For example,
        // Diamond 0 with Gold 300 yields a single GOLD gift.
        if (gameReward.Diamond > 0)
        {
            var gift = new UserGift();
            gift.Diamond = gameReward.Diamond;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.DIAMOND;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.Gold > 0)
        {
            var gift = new UserGift();
            gift.Gold = gameReward.Gold;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.GOLD;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.FriendPoint > 0)
        {
            var gift = new UserGift();
            gift.FriendPoint = gameReward.FriendPoint;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.FRIEND_POINT;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.RareMedal > 0)
        {
            var gift = new UserGift();
            gift.RareMedal = gameReward.RareMedal;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.RARE_MEDAL;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.BattlePoint > 0)
        {
            var gift = new UserGift();
            gift.BattlePoint = gameReward.BattlePoint;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.BATTLE_POINT;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.EvraRioPoint > 0)
        {
            var gift = new UserGift();
            gift.EvraRioPoint = gameReward.EvraRioPoint;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.WAI_WAI_POINT;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.ArenaMedal > 0)
        {
            var gift = new UserGift();
            gift.ArenaMedal = gameReward.ArenaMedal;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.ARENA_MEDAL;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.ArenaBoostItem > 0)
        {
            var gift = new UserGift();
            gift.ArenaBoostItem = gameReward.ArenaBoostItem;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.ARENA_BOOST_ITEM;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.StaminaAdd > 0)
        {
            var gift = new UserGift();
            gift.StaminaAdd = gameReward.StaminaAdd;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.STAMINA;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.HeroesChallengeMedal > 0)
        {
            var gift = new UserGift();
            gift.HeroesChallengeMedal = gameReward.HeroesChallengeMedal;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.HEROES_CHALLENGE_MEDAL;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        if (gameReward.HeroesChallengeResetMedicine > 0)
        {
            var gift = new UserGift();
            gift.HeroesChallengeResetMedicine = gameReward.HeroesChallengeResetMedicine;
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        // Each list item becomes its own gift carrying an ObjNum of the item's id and count. The
        // jewel, quest-ticket and material lists below follow the same pattern.
        if (gameReward.MonsterList != null && gameReward.MonsterList.Count > 0)
        {
            foreach (ItemNum item in gameReward.MonsterList)
            {
                var objNum = new ObjNum();
                objNum.Id = item.Id;
                objNum.Num = item.Num;

                var gift = new UserGift();
                gift.SourceType = giftSource;
                gift.PresentType = RewardTypeEnum.MONSTER;
                gift.MonsterObj = objNum;
                gift.TraceInfo = traceInfo;

                SendGift(gift);
            }
        }

        if (gameReward.JewelList != null && gameReward.JewelList.Count > 0)
        {
            foreach (ItemNum item in gameReward.JewelList)
            {
                var objNum = new ObjNum();
                objNum.Id = item.Id;
                objNum.Num = item.Num;

                var gift = new UserGift();
                gift.SourceType = giftSource;
                gift.PresentType = RewardTypeEnum.JEWEL;
                gift.JewelObj = objNum;
                gift.TraceInfo = traceInfo;

                SendGift(gift);
            }
        }

        if (gameReward.QuestTicketList != null && gameReward.QuestTicketList.Count > 0)
        {
            foreach (ItemNum item in gameReward.QuestTicketList)
            {
                var objNum = new ObjNum();
                objNum.Id = item.Id;
                objNum.Num = item.Num;

                var gift = new UserGift();
                gift.SourceType = giftSource;
                gift.PresentType = RewardTypeEnum.TICKET;
                gift.QuestTicketObj = objNum;
                gift.TraceInfo = traceInfo;

                SendGift(gift);
            }
        }

        if (gameReward.MaterialList != null && gameReward.MaterialList.Count > 0)
        {
            foreach (ItemNum item in gameReward.MaterialList)
            {
                var objNum = new ObjNum();
                objNum.Id = item.Id;
                objNum.Num = item.Num;

                var gift = new UserGift();
                gift.SourceType = giftSource;
                gift.PresentType = RewardTypeEnum.MATERIAL;
                gift.MaterialObj = objNum;
                gift.TraceInfo = traceInfo;

                SendGift(gift);
            }
        }

        // A title gift needs both the ShougoObj object and a non-empty ShougoId. The stamp check
        // below applies the same rule to StampObj and StampId.
        if (gameReward.ShougoObj != null && !string.IsNullOrEmpty(gameReward.ShougoId))
        {
            var gift = new UserGift();
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.SHOUGO;
            gift.ShougoId = gameReward.ShougoId;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        // Each gacha ticket and each select ticket is sent as a separate gift identified only by
        // its ticket id.
        if (gameReward.MasterTicketGacha != null && gameReward.MasterTicketGacha.Count > 0)
        {
            foreach (MasterTicketGacha ticket in gameReward.MasterTicketGacha)
            {
                var gift = new UserGift();
                gift.SourceType = giftSource;
                gift.PresentType = RewardTypeEnum.GACHA_TICKET;
                gift.GachaTicketId = ticket.Id;
                gift.TraceInfo = traceInfo;

                SendGift(gift);
            }
        }

        if (gameReward.MasterSelectTicket != null && gameReward.MasterSelectTicket.Count > 0)
        {
            foreach (MasterSelectTicket ticket in gameReward.MasterSelectTicket)
            {
                var gift = new UserGift();
                gift.SourceType = giftSource;
                gift.PresentType = RewardTypeEnum.MONSTER_TICKET;
                gift.SelectTicketId = ticket.Id;
                gift.TraceInfo = traceInfo;

                SendGift(gift);
            }
        }

        if (gameReward.StampObj != null && !string.IsNullOrEmpty(gameReward.StampId))
        {
            var gift = new UserGift();
            gift.SourceType = giftSource;
            gift.PresentType = RewardTypeEnum.STAMP;
            gift.StampId = gameReward.StampId;
            gift.TraceInfo = traceInfo;

            SendGift(gift);
        }

        result.result = BusinessResult.SUCCESS;

        return result;
    }

    /// <summary>
    /// Returns the first DIAMOND gift it finds. If there is none, it returns the gift with the
    /// lowest PresentType enum value, keeping the earliest one on ties. For example, a list of
    /// MATERIAL, GOLD, DIAMOND returns the DIAMOND gift as soon as the loop reaches it. The list
    /// must not be empty, because element 0 is read first.
    /// </summary>
    public UserGift SelectPriorityReward(List<UserGift> rewardList)
    {
        //select priority to open and stage mark receive reward
        UserGift selectedUserGift = rewardList[0];

        foreach (UserGift giftItem in rewardList)
        {
            if (giftItem.PresentType == RewardTypeEnum.DIAMOND)
            {
                return giftItem;
            }
            else if (giftItem.PresentType < selectedUserGift.PresentType)
            {
                selectedUserGift = giftItem;
            }
        }

        return selectedUserGift;
    }
}
