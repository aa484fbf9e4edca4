/*
 * Lists and sells exchange-shop items (tickets, runes, jewels, monsters and materials) priced in
 * gold, diamonds, arena medals or heroes-challenge medals, and turns leftover event points into a
 * gold gift. The listing methods read all master rows once per cache key, sort them and store them
 * in _cacheListItem. On each call they filter that cached list by each row's date window and, for
 * some lists, by price type. ExchangeConfirm only checks the user's balance against the price;
 * ProcessExchange repeats that check, then charges, grants through one private exchange method and
 * writes sink and source analytics events, all inside one StorageHelper transaction. Init fills
 * every repository and service field, so it must run before any other member; the constructor
 * calls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AppData;

/// <summary>
/// Exchange catalogue and purchase service over MasterItemExchange rows; _crud comes from the base
/// class and is assigned in Init.
/// </summary>
public class ItemExchangeService : DomainService<MasterItemExchange>, BriteLix.IService
{
    public ItemExchangeService() : base()
    {
        Init();
    }
    /// <summary>
    /// Gold granted per event point in ClearWaiwaipoint, for example 7 points become 7 * 100 = 700
    /// gold.
    /// </summary>
    const int EVRARIO_CONVERT_RATE = 100;

    /// <summary>
    /// Assigns all repositories and services used below. Calling it again replaces them but leaves
    /// _cacheListItem as it is.
    /// </summary>
    public void Init()
    {
        _crud = CRUDFactory.GetCRUDByModel<MasterItemExchange>();
        _userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        monsterCrud = CRUDFactory.GetCRUDByModel<MasterMonster>();
        materialCrud = CRUDFactory.GetCRUDByModel<MasterMaterial>();
        _ticketService = SF.Get<TicketService>();
        _monsterItemService = SF.Get<MasterMonsterItemService>();
        _rewardService = SF.Get<Gamerewardservice>();
    }

    private CRUD<UserInfo> _userInfoCrud;

    CRUD<MasterMonster> monsterCrud;
    CRUD<MasterMaterial> materialCrud;

    /// <summary>
    /// Sorted master rows keyed by "ALL", "ARENA", "HEROES_CHALLENGE_MEDAL" or an ExchangeTypeEnum
    /// name. Entries are only added, never removed in this class, so master rows changed after the
    /// first request for a key are not seen. Date filtering is not cached; it runs on every call.
    /// </summary>
    private Dictionary<string, List<MasterItemExchange>> _cacheListItem = new Dictionary<string, List<MasterItemExchange>>();

    private TicketService _ticketService;
    private MasterMonsterItemService _monsterItemService;
    private Gamerewardservice _rewardService;

    /// <summary>
    /// Returns active rows of every exchange type and price type. Rows sort by Ordering ascending,
    /// and ties go by Id parsed as an int, descending: with Ordering 1 and ids "3" and "10", "10"
    /// comes first. Because the date check runs per call, items appear and expire without
    /// rebuilding the cache.
    /// </summary>
    public List<MasterItemExchange> GetListItem()
    {
        if (!_cacheListItem.ContainsKey("ALL"))
        {
            _cacheListItem.Add("ALL", _crud.GetListAll().OrderBy(i => i.Ordering).ThenByDescending(i => PrimitiveHelper.StringToInt(i.Id)).ToList());
        }
        return _cacheListItem["ALL"].Where(s => TimeHelper.InDate(s.StartDate, s.EndDate)).ToList();
    }
    /// <summary>
    /// Same sorting and date filtering as GetListItem(), limited to rows priced in arena medals.
    /// </summary>
    public List<MasterItemExchange> GetListArenaMedalItem()
    {
        if (!_cacheListItem.ContainsKey("ARENA"))
        {
            _cacheListItem.Add("ARENA", _crud.GetListAll().Where(s => s.PriceType == PriceTypeEnum.ARENA_MEDAL).OrderBy(i => i.Ordering).ThenByDescending(i => PrimitiveHelper.StringToInt(i.Id)).ToList());
        }
        return _cacheListItem["ARENA"].Where(s => TimeHelper.InDate(s.StartDate, s.EndDate)).ToList();
    }

    /// <summary>
    /// Same as the arena list, but for rows priced in heroes-challenge medals.
    /// </summary>
    public List<MasterItemExchange> GetListHeroesChallengeMedalItem()
    {
        if (!_cacheListItem.ContainsKey("HEROES_CHALLENGE_MEDAL"))
        {
            _cacheListItem.Add("HEROES_CHALLENGE_MEDAL", _crud.GetListAll().Where(s => s.PriceType == PriceTypeEnum.HEROES_CHALLENGE_MEDAL).OrderBy(i => i.Ordering).ThenByDescending(i => PrimitiveHelper.StringToInt(i.Id)).ToList());
        }
        return _cacheListItem["HEROES_CHALLENGE_MEDAL"].Where(s => TimeHelper.InDate(s.StartDate, s.EndDate)).ToList();
    }

    /// <summary>
    /// The cached list holds every price type for this exchange type, but only GOLD and DIAMOND
    /// rows are returned. Medal-priced rows of the same type are only reachable through the medal
    /// lists.
    /// </summary>
    public List<MasterItemExchange> GetListItem(ExchangeTypeEnum exchangeType)
    {
        if (!_cacheListItem.ContainsKey(exchangeType.ToString()))
        {
            _cacheListItem.Add(exchangeType.ToString(), _crud.GetListAll().Where(s => s.ExchangeItemType == exchangeType).OrderBy(i => i.Ordering).ThenByDescending(i => PrimitiveHelper.StringToInt(i.Id)).ToList());
        }

        return _cacheListItem[exchangeType.ToString()].Where(s => TimeHelper.InDate(s.StartDate, s.EndDate) && (s.PriceType == PriceTypeEnum.GOLD || s.PriceType == PriceTypeEnum.DIAMOND)).ToList();
    }

    /// <summary>
    /// Builds the same list under the same key as GetListItem(ExchangeTypeEnum.RUNE), so whichever
    /// runs first fills the cache for both.
    /// </summary>
    public List<MasterItemExchange> GetListRuneShop()
    {
        if (!_cacheListItem.ContainsKey(ExchangeTypeEnum.RUNE.ToString()))
        {
            _cacheListItem.Add(ExchangeTypeEnum.RUNE.ToString(),
                _crud.GetListAll().Where(s => s.ExchangeItemType == ExchangeTypeEnum.RUNE).OrderBy(i => i.Ordering).ThenByDescending(i => PrimitiveHelper.StringToInt(i.Id)).ToList());
        }
        return _cacheListItem[ExchangeTypeEnum.RUNE.ToString()].Where(s => TimeHelper.InDate(s.StartDate, s.EndDate) && (s.PriceType == PriceTypeEnum.GOLD || s.PriceType == PriceTypeEnum.DIAMOND)).ToList();
    }

    /// <summary>
    /// Checks affordability only and changes nothing. The item is read with FindByIdFromDB rather
    /// than through the list cache, and no date-window check is made here. A missing item or user
    /// gives the data-invalid failure.
    /// </summary>
    public ExchangeResult ExchangeConfirm(string exchangeId)
    {
        var result = new ExchangeResult();
        var itemExchange = _crud.FindByIdFromDB(exchangeId);
        var userInfo = _userInfoCrud.FindOne();
        if (itemExchange == null || userInfo == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            result.result = BusinessResult.FAIL;
            return result;
        }
        // For a price type outside the four cases, currentValue stays 0 and errorCode stays 0. Any
        // positive price then fails with code 0, while a price of 0 passes.
        int currentValue = 0;
        int errorCode = 0;
        string errorMessage = string.Empty;
        switch (itemExchange.PriceType)
        {
            case PriceTypeEnum.GOLD:
                currentValue = (int)userInfo.Gold;
                errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD;
                errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD;
                break;
            case PriceTypeEnum.DIAMOND:
                currentValue = (int)userInfo.Diamond;
                errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
                errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_DIAMOND;
                break;
            case PriceTypeEnum.ARENA_MEDAL:
                currentValue = userInfo.ArenaMedal;
                errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_ARENA_MEDAL;
                errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGHT_ARENA_MEDAL;
                break;
            case PriceTypeEnum.HEROES_CHALLENGE_MEDAL:
                currentValue = userInfo.HeroesChallengeMedal;
                errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_ARENA_MEDAL;
                errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGHT_ARENA_MEDAL;
                break;
        }

        // The comparison is strict. With Gold 500 and Price 600 the check fails with the
        // not-enough-gold code; with Gold 600 it passes.
        if (currentValue < itemExchange.Price)
        {
            result.errorCode = errorCode;
            result.errorMessage = errorMessage;
            result.result = BusinessResult.FAIL;
            return result;
        }

        // ProcessExchange reads PriceType, ExchangeValue and ExchangeId back from these fields;
        // CurrentValue is the balance at check time.
        result.PriceType = itemExchange.PriceType;
        result.CurrentValue = currentValue;
        result.ExchangeValue = itemExchange.Price;
        result.ExchangeId = exchangeId;
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Re-runs ExchangeConfirm for the affordability check, then charges, grants and logs inside
    /// one storage transaction. The returned result is the grant's result, not the charge's; a
    /// failed grant rolls the charge back and returns early.
    /// </summary>
    public BusinessResult ProcessExchange(string exchangeId, string userMonsterId = "", bool isRuneSlot1 = true)
    {
        // This check runs before the transaction starts, so nothing needs undoing when it fails.
        ExchangeResult exchangeResult = ExchangeConfirm(exchangeId);
        if (exchangeResult.result == BusinessResult.SUCCESS)
        {
            // Everything from here until Commit or Rollback belongs to one storage transaction.
            StorageHelper.Begin();
            // The user is read again with FindOneFromDB, and the charge below is applied to that
            // copy.
            UserInfo userInfo = _userInfoCrud.FindOneFromDB();
            // For diamond prices SpendDiamond fills diamondSend. The same object goes to the grant
            // methods, their action records and the sink log; for other price types it stays as
            // constructed.
            DiamondSendInfo diamondSend = new DiamondSendInfo();
            // Used only by the gold/diamond sink log below; medal prices leave it unused.
            EntityTypeEnum typeLogGoldGem = EntityTypeEnum.GOLD;
            GarveTec.SinkBuilder sink = new GarveTec.SinkBuilder();
            GarveTec.SourceBuilder source = new GarveTec.SourceBuilder();
            switch (exchangeResult.PriceType)
            {
                case PriceTypeEnum.DIAMOND:
                    userInfo.SpendDiamond(exchangeResult.ExchangeValue, diamondSend);//bị trừ tiền

                    typeLogGoldGem = EntityTypeEnum.DIAMOND_FREE;
                    break;
                case PriceTypeEnum.GOLD:
                    userInfo.Gold = userInfo.Gold - exchangeResult.ExchangeValue;
                    typeLogGoldGem = EntityTypeEnum.GOLD;
                    break;
                case PriceTypeEnum.ARENA_MEDAL:
                    userInfo.ArenaMedal = userInfo.ArenaMedal - exchangeResult.ExchangeValue;
                    break;
                case PriceTypeEnum.HEROES_CHALLENGE_MEDAL:
                    userInfo.HeroesChallengeMedal = userInfo.HeroesChallengeMedal - exchangeResult.ExchangeValue;
                    break;
            }
            // The charge is written before the grant, so a failed grant further down depends on
            // the rollback to undo it.
            _userInfoCrud.Update(userInfo);

            // The item is reread here to get its ExchangeItemType and the reward ids the grant
            // methods need.
            MasterItemExchange exchangeItem = _crud.FindByIdFromDB(exchangeResult.ExchangeId);
            if (exchangeItem == null)
            {
                exchangeResult.result = BusinessResult.FAIL;
                exchangeResult.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
                exchangeResult.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
                return exchangeResult;
            }

            ActionLogType actionLogType = ActionLogType.TICKET_EXCHANGE_ACTION;
            BusinessResult exchangeReward = new BusinessResult();
            // An exchange type not listed here grants nothing and is returned as a failure.
            switch (exchangeItem.ExchangeItemType)
            {
                case ExchangeTypeEnum.TICKET:
                    exchangeReward = TicketExchange(exchangeItem, diamondSend);
                    actionLogType = ActionLogType.TICKET_EXCHANGE_ACTION;
                    break;
                case ExchangeTypeEnum.RUNE:
                    exchangeReward = RuneExchange(exchangeItem, userMonsterId, diamondSend, isRuneSlot1);
                    actionLogType = ActionLogType.RUNE_EXCHANGE;
                    break;
                case ExchangeTypeEnum.JEWEL:
                    exchangeReward = JewelExchange(exchangeItem, diamondSend);
                    actionLogType = ActionLogType.JEWEL_EXCHANGE;
                    break;
                case ExchangeTypeEnum.MONSTER:
                    exchangeReward = MonsterExchange(exchangeItem, diamondSend);
                    actionLogType = ActionLogType.MONSTER_EXCHANGE;
                    break;
                case ExchangeTypeEnum.MATERIAL:
                    exchangeReward = MaterialExchange(exchangeItem, diamondSend);
                    actionLogType = ActionLogType.MATERIAL_ITEM_EXCHANGE;
                    break;
                default:
                    exchangeReward.result = BusinessResult.FAIL;
                    exchangeReward.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
                    exchangeReward.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
                    break;
            }
            // Nothing is logged on this path. After Rollback the user row is read from the DB
            // again and passed to Update, and the grant's own failure result is returned.
            if (exchangeReward.result != BusinessResult.SUCCESS)
            {
                StorageHelper.Rollback();
                _userInfoCrud.Update(_userInfoCrud.FindOneFromDB());
                return exchangeReward;
            }
            // Only RUNE (rune_id, monster_id) and TICKET (ticket_id) exchanges get extra analytics
            // parameters.
            var customParamsDictionary = new Dictionary<string, object>();
            if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.RUNE)
            {
                customParamsDictionary.Add("rune_id", exchangeItem.RuneId);
                // Logs the user monster's master MonsterId when it is found, and otherwise the raw
                // userMonsterId as given.
                AppData.UserMonster userMonster = SF.Get<MonsterService>().FindById(userMonsterId);
                if (userMonster != null)
                {
                    customParamsDictionary.Add("monster_id", userMonster.MonsterId);
                }
                else
                {
                    customParamsDictionary.Add("monster_id", userMonsterId);
                }
            }
            else if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.TICKET)
            {
                customParamsDictionary.Add("ticket_id", exchangeItem.TicketId);
            }
            // For gold and diamond prices the sink entry comes from DiamondGoldLog, and logging is
            // skipped entirely when GetSink returns null.
            if (exchangeResult.PriceType == PriceTypeEnum.DIAMOND || exchangeResult.PriceType == PriceTypeEnum.GOLD)
            {
                DiamondGoldLog diamondGoldSink = new DiamondGoldLog(TypeLogEnum.SINK, typeLogGoldGem, exchangeItem.Price, actionLogType.ToString(), diamondSend, DiamondTypeEnum.FREE, false, customParamsDictionary);
                if (diamondGoldSink.GetSink() != null)
                {
                    sink.AppendEntity(diamondGoldSink.GetSink());
                    // userInfo already holds the balance after the charge. NumberBeforeEvent is
                    // given that balance together with the change amount, and the change is logged
                    // as a negative number.
                    int goldChange = EntityUtil.NumberChange(EntityTypeEnum.GOLD, new List<GarveTec.SinkBuilder.SinkEntity>() { diamondGoldSink.GetSink() });
                    if (goldChange > 0)
                    {
                        sink.Append("gold_num", -goldChange);
                        sink.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.Gold, goldChange, TypeLogEnum.SINK));
                    }
                    int diaFreeChange = EntityUtil.NumberChange(EntityTypeEnum.DIAMOND_FREE, new List<GarveTec.SinkBuilder.SinkEntity>() { diamondGoldSink.GetSink() });
                    if (diaFreeChange > 0)
                    {
                        // The logged amount is diamondSend.DiamondFree, the free-diamond part
                        // recorded by SpendDiamond, rather than diaFreeChange.
                        sink.Append("diaF_num", -diamondSend.DiamondFree);
                        sink.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, (int)diamondSend.DiamondFree, TypeLogEnum.SINK));
                    }

                    if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.RUNE || exchangeItem.ExchangeItemType == ExchangeTypeEnum.TICKET)
                    {
                        foreach (var custom in customParamsDictionary)
                        {
                            sink.Append(custom.Key, custom.Value);
                        }
                    }
                    GarveTec.LANBETOLog.LogEvent(sink);
                }
            }
            else if (exchangeResult.PriceType == PriceTypeEnum.ARENA_MEDAL)
            {
                // Arena-medal sinks use a fixed "a_medal" entity, and only RUNE exchanges get
                // custom parameters appended here, not TICKET.
                GarveTec.SinkBuilder.SinkEntity sinkArenaMedalEntity = new GarveTec.SinkBuilder.SinkEntity("a_medal", EntityTypeEnum.ARENA_MEDAL.ToString(), exchangeItem.Price, actionLogType.ToString());
                sinkArenaMedalEntity.SetEntityName("ArenaMedal");
                sink.AppendEntity(sinkArenaMedalEntity);

                if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.RUNE)
                {
                    foreach (var custom in customParamsDictionary)
                    {
                        sink.Append(custom.Key, custom.Value);
                    }
                }
                GarveTec.LANBETOLog.LogEvent(sink);
            }

            else if (exchangeResult.PriceType == PriceTypeEnum.HEROES_CHALLENGE_MEDAL)
            {
                // Same shape as the arena branch under the "h_c_medal" entity, but here both RUNE
                // and TICKET parameters are appended.
                GarveTec.SinkBuilder.SinkEntity sinkArenaMedalEntity = new GarveTec.SinkBuilder.SinkEntity("h_c_medal", EntityTypeEnum.HEROES_CHALLENGE_MEDAL.ToString(), exchangeItem.Price, actionLogType.ToString());
                sinkArenaMedalEntity.SetEntityName("HeroesChallengeMedal");
                sink.AppendEntity(sinkArenaMedalEntity);

                if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.RUNE || exchangeItem.ExchangeItemType == ExchangeTypeEnum.TICKET)
                {
                    foreach (var custom in customParamsDictionary)
                    {
                        sink.Append(custom.Key, custom.Value);
                    }
                }

                GarveTec.LANBETOLog.LogEvent(sink);
            }

            // Source events describe what was granted. RUNE exchanges write no source event, only
            // the sink above.
            if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.TICKET)
            {
                GarveTec.SourceBuilder.SourceEntity sourceTicketEntity = new GarveTec.SourceBuilder.SourceEntity(exchangeItem.TicketId, EntityTypeEnum.TICKET.ToString(), exchangeItem.Quantity, actionLogType.ToString());
                source.AppendEntity(sourceTicketEntity);
                // The count is read after InsertTicket, so it already includes the new tickets.
                // NumberBeforeEvent gets it together with the granted quantity.
                int numBeforeTicket = SF.Get<TicketService>().CountAllTicket();
                source.Append("ticket_num", exchangeItem.Quantity);
                source.Append("ticket_before_balance", EntityUtil.NumberBeforeEvent(numBeforeTicket, exchangeItem.Quantity, TypeLogEnum.SOURCE));
                GarveTec.LANBETOLog.LogEvent(source);
            }
            else if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.JEWEL)
            {
                // The logged quantity is 1, which matches the single jewel JewelExchange grants.
                GarveTec.SourceBuilder.SourceEntity sourceJewelEntity = new GarveTec.SourceBuilder.SourceEntity(exchangeItem.JewelId, EntityTypeEnum.SKILL_JEWEL.ToString(), 1, actionLogType.ToString());
                source.AppendEntity(sourceJewelEntity);
                GarveTec.LANBETOLog.LogEvent(source);
            }
            else if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.MONSTER)
            {
                String monsterId = exchangeItem.MonsterId;
                // The monster and material masters are looked up through their own repositories,
                // so the log entry carries master data and not only an id.
                MonsterLog monsterLog = new MonsterLog(TypeLogEnum.SOURCE, monsterCrud.FindById(monsterId), exchangeItem.Quantity, actionLogType.ToString());
                source.AppendEntity(monsterLog.GetSource());

                var specificParamsMonsterDict = EntityUtil.ListDictMonsterSourceCustomParams(new List<GarveTec.SourceBuilder.SourceEntity>() { monsterLog.GetSource() });
                foreach (var specificParams in specificParamsMonsterDict)
                {
                    source.Append(specificParams.Key, specificParams.Value);
                }
                GarveTec.LANBETOLog.LogEvent(source);
            }
            else if (exchangeItem.ExchangeItemType == ExchangeTypeEnum.MATERIAL)
            {
                string materialId = exchangeItem.MaterialId;
                MaterialLog materialLog = new MaterialLog(TypeLogEnum.SOURCE, materialCrud.FindById(materialId), exchangeItem.Quantity, actionLogType.ToString());
                source.AppendEntity(materialLog.GetSource());

                // Material "12" gets extra count fields only when this grant changed it; its user
                // count is read after the grant.
                int mat12Change = EntityUtil.NumberChangeMaterial12(new List<GarveTec.SourceBuilder.SourceEntity>() { materialLog.GetSource() });
                if (mat12Change > 0)
                {
                    int numBeforeMat12 = SF.Get<MaterialService>().GetUserMaterialCount("12");
                    source.Append("mat12_num", mat12Change);
                    source.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(numBeforeMat12, mat12Change, TypeLogEnum.SOURCE));
                }
                GarveTec.LANBETOLog.LogEvent(source);
            }

            // Commit happens only after the grant and every log event succeed. The sync call runs
            // after the data is stored.
            StorageHelper.Commit();
            UserDataSyncService.InvokeIfNeeded();
            // On success the caller gets the grant's BusinessResult, not the ExchangeResult, so
            // PriceType and the balances are not returned.
            return exchangeReward;
        }
        else
        {
            return exchangeResult;
        }
    }

    /// <summary>
    /// Grants exactly one of the item's jewel and writes a JewelExchangeAction only when the grant
    /// succeeds. That record is written inside the caller's transaction, so a later rollback undoes
    /// it.
    /// </summary>
    private BusinessResult JewelExchange(MasterItemExchange exchangeItem, DiamondSendInfo diamondSend)
    {
        BusinessResult exchangeReward = _rewardService.ReceiveJewel(new Dictionary<string, int>() { { exchangeItem.JewelId, 1 } }, false);
        if (exchangeReward.result == BusinessResult.SUCCESS)
        {
            ActionWriter.InitWithAction(new JewelExchangeAction(exchangeItem, diamondSend)).Write();
        }
        return exchangeReward;
    }

    /// <summary>
    /// Grants Quantity copies of the item's monster as one MONSTER reward, and records the action
    /// only on success.
    /// </summary>
    private BusinessResult MonsterExchange(MasterItemExchange exchangeItem, DiamondSendInfo diamondSend)
    {
        BusinessResult exchangeReward = _rewardService.ReceiveMonster(new List<CommonObj.Reward>() {
            new CommonObj.Reward(){ RewardType = RewardTypeEnum.MONSTER, MonsterId = exchangeItem.MonsterId, Num = exchangeItem.Quantity }   
        }, false);
        if (exchangeReward.result == BusinessResult.SUCCESS)
        {
            ActionWriter.InitWithAction(new MonsterExchangeAction(exchangeItem, diamondSend)).Write();
        }
        return exchangeReward;
    }

    /// <summary>
    /// Quantity is cast to int for the material dictionary, and the action is recorded only on
    /// success.
    /// </summary>
    private BusinessResult MaterialExchange(MasterItemExchange exchangeItem, DiamondSendInfo diamondSend)
    {
        BusinessResult exchangeReward = _rewardService.ReceiveMaterial(new Dictionary<string, int>() { { exchangeItem.MaterialId, (int)exchangeItem.Quantity } });
        if (exchangeReward.result == BusinessResult.SUCCESS)
        {
            ActionWriter.InitWithAction(new MaterialItemExchangeAction(exchangeItem, diamondSend)).Write();
        }

        return exchangeReward;
    }

    /// <summary>
    /// The rune is applied to the given user monster, and isRuneSlot1 is passed through unchanged.
    /// The bool result becomes SUCCESS or FAIL with no error code or message set, so a rune failure
    /// reaches the caller without details.
    /// </summary>
    private BusinessResult RuneExchange(MasterItemExchange exchangeItem, string userMonsterId, DiamondSendInfo diamondSend, bool isRuneSlot1)
    {
        bool result = _monsterItemService.UpdateUserMonsterItem(userMonsterId, exchangeItem.RuneId, isRuneSlot1);
        var exchangeReward = new BusinessResult();
        exchangeReward.result = result ? BusinessResult.SUCCESS : BusinessResult.FAIL;
        if (exchangeReward.result == BusinessResult.SUCCESS)
        {
            ActionWriter.InitWithAction(new RuneExchangeAction(exchangeItem, userMonsterId, diamondSend)).Write();
        }

        return exchangeReward;
    }

    /// <summary>
    /// Inserts Quantity tickets of the item's TicketId. The action record stores price type, price,
    /// ticket and quantity rather than the whole item.
    /// </summary>
    private BusinessResult TicketExchange(MasterItemExchange exchangeItem, DiamondSendInfo diamondSend)
    {
        BusinessResult exchangeReward = _ticketService.InsertTicket(exchangeItem.TicketId, exchangeItem.Quantity);
        if (exchangeReward.result == BusinessResult.SUCCESS)
        {
            ActionWriter.InitWithAction(new TicketExchangeAction(exchangeItem.PriceType, exchangeItem.Price, exchangeItem.TicketId,
            exchangeItem.Quantity, diamondSend)).Write();
        }

        return exchangeReward;
    }

    /// <summary>
    /// First receives every WAI_WAI_POINT gift in the giftbox, one ReceiveGift call at a time and
    /// outside any transaction. It then reads the user and converts any positive EvraRioPoint into
    /// a gold gift.
    /// </summary>
    public void ClearWaiwaipoint()
    {
        GiftboxService giftboxService = SF.Get<GiftboxService>();
        var awardEvrarioGiftList = giftboxService.GetListGift().Where(s => s.PresentType == RewardTypeEnum.WAI_WAI_POINT).ToList();
        foreach (UserGift awardGift in awardEvrarioGiftList)
        {
            giftboxService.ReceiveGift(awardGift.Id);
        }

        UserInfo user = _userInfoCrud.FindOne();
        // A missing user or zero points ends the method after the gifts are received; no gold gift
        // is sent.
        if (user != null && user.EvraRioPoint > 0)
        {
            StorageHelper.Begin();
            // For example, 12 points give 100 * 12 = 1200 gold in the gift.
            int gold = EVRARIO_CONVERT_RATE * user.EvraRioPoint;
            giftboxService.SendGift(new UserGift
            {
                PresentType = RewardTypeEnum.GOLD,
                SourceType = SourceTypeEnum.CLEAR_WAIWAIPOINT,
                Gold = gold,
                Title = GameDefine.GIFT_CLEAR_EVRARIO_POINT,
                Description = GameDefine.GIFT_CLEAR_EVRARIO_POINT
            });
            // Points are zeroed in the same transaction as the gift send, so both are committed
            // together.
            user.EvraRioPoint = 0;
            _userInfoCrud.Update(user);
            StorageHelper.Commit();
            UserDataSyncService.InvokeIfNeeded();
        }
    }

    /// <summary>
    /// Result of ExchangeConfirm, carrying what ProcessExchange needs to charge the user once the
    /// balance check has passed.
    /// </summary>
    public class ExchangeResult : BusinessResult
    {
        public ExchangeResult()
        {
        }
        public PriceTypeEnum PriceType { get; set; }
        public int CurrentValue { get; set; }
        public int ExchangeValue { get; set; }
        public string ExchangeId { get; set; }
    }

}
