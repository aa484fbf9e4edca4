/*
 * Keeps per-user step-up gacha progress and lets the player pay for and play one step at a time.
 * UpdateUserGachaStepUp creates a step-1 record for each master step-up that has none.
 * GetListStepUpAvailable keeps only the records that ValidateGachaStepUp accepts and sorts them.
 * ProcessPlayGachaByDiamond checks the user, step-up, turn and diamond balance, deducts the price
 * on the cached UserInfo, then hands off to BuyGachaStepUpSuccess. That method plays the gacha,
 * sends any bonus reward as gifts, advances, resets or ends the step, and writes the action,
 * analytics and source logs. The user info is saved only if the play succeeds; otherwise the spent
 * amounts are added back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;

public class GachaStepUpService : DomainService<UserGachaStepUp>, BriteLix.IService
{
    // Master
    CRUD<MasterGachaStepUp> _masterGachaStepUp;
    CRUD<UserInfo> _userCrud;

    public GachaStepUpService()
    {
        // Init runs in the constructor so every CRUD handle is assigned before any other method
        // can use it.
        Init();
    }

    /// <summary>
    /// Resolved through SF.Get on each access instead of being stored in a field; monsterService
    /// and giftService below work the same way.
    /// </summary>
    private UserInfoService userInfoService
    {
        get
        {
            return SF.Get<UserInfoService>();
        }
    }

    private MonsterService monsterService
    {
        get
        {
            return SF.Get<MonsterService>();
        }
    }

    private GiftboxService giftService
    {
        get
        {
            return SF.Get<GiftboxService>();
        }
    }

    public void Init()
    {
        _masterGachaStepUp = CRUDFactory.GetCRUDByModel<MasterGachaStepUp>();
        // _crud is the inherited handle for the user's UserGachaStepUp records and backs
        // GetUserGachaStepUp, Update and GetListStepUpAvailable.
        _crud = CRUDFactory.GetCRUDByModel<UserGachaStepUp>();
        _userCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
    }

    /// <summary>
    /// Only creates records that are missing, so calling this again never resets progress or clears
    /// IsEnd on existing records. The new record reuses the master's Id, so a later
    /// GetUserGachaStepUp(masterId) finds it.
    /// </summary>
    public void UpdateUserGachaStepUp()
    {
        List<MasterGachaStepUp> lstMaster = _masterGachaStepUp.GetListAll();
        for (int i = 0; i < lstMaster.Count; i++)
        {
            UserGachaStepUp currentUserStepUp = GetUserGachaStepUp(lstMaster[i].Id);
            if (currentUserStepUp == null)
            {
                currentUserStepUp = new UserGachaStepUp { Id = lstMaster[i].Id };
                currentUserStepUp.CurrentStep = 1;
                Update(currentUserStepUp);
            }
        }
    }

    /// <summary>
    /// A record is kept only when ValidateGachaStepUp returns SUCCESS, so records with no master or
    /// with IsEnd set are dropped. Sorting is by Priority ascending, with ties broken by the master
    /// Id parsed as an int. For example, ids "10" and "2" with equal priority come out as "2" then
    /// "10", which a plain string sort would reverse.
    /// </summary>
    public List<UserGachaStepUp> GetListStepUpAvailable()
    {
        List<UserGachaStepUp> lstDB = _crud.GetListAll();
        List<UserGachaStepUp> lstAvail = new List<UserGachaStepUp>();
        for (int i = 0; i < lstDB.Count; i++)
        {
            BusinessResult result = ValidateGachaStepUp(lstDB[i]);
            if (result.result == BusinessResult.SUCCESS)
            {
                lstAvail.Add(lstDB[i]);
            }
        }
        //Sắp xếp theo thứ tự Priority
        return lstAvail.OrderBy(s => s.MasterGachaStepUp.Priority).ThenBy(s => PrimitiveHelper.StringToInt(s.MasterGachaStepUp.Id)).ToList();
    }

    /// <summary>
    /// Checks run in this order: a missing record or master gives the not-found code, then IsEnd
    /// gives the end-step code. Anything else is SUCCESS; price and balance are not checked here.
    /// </summary>
    public BusinessResult ValidateGachaStepUp(UserGachaStepUp userStepUp)
    {
        BusinessResult result = new BusinessResult();
        if (userStepUp == null || userStepUp.MasterGachaStepUp == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_STEP_UP_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GACHA_STEP_UP_NOT_FOUND;
            return result;
        }
        //Step up đã end (đã mua hết số lần quy định
        if (userStepUp.IsEnd)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_STEP_UP_END_STEP;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GACHA_STEP_UP_END_STEP;
            return result;
        }
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public UserGachaStepUp GetUserGachaStepUp(string userGachaStepUpId)
    {
        return _crud.FindById(userGachaStepUpId);
    }

    /// <summary>
    /// Writes the record through the CRUD. BuyGachaStepUpSuccess relies on this to persist the
    /// advanced, reset or ended step.
    /// </summary>
    public void Update(UserGachaStepUp userGachaStepUp)
    {
        _crud.Update(userGachaStepUp);
    }

    /// <summary>
    /// Pays one step with diamonds, then plays it. The diamond spend is saved in its own storage
    /// block only after the draw succeeds, so a draw that returns FAIL leaves the diamonds unspent.
    /// </summary>
    public BuyGachaStepUpResult ProcessPlayGachaByDiamond(UserGachaStepUp userStepUp, MasterGacha gachaTurn)
    {
        // This block is the one committed right after SpendDiamond below.
        StorageHelper.Begin();
        BuyGachaStepUpResult result = new BuyGachaStepUpResult();
        UserInfo userInfo = userInfoService.FindOne();
        if (userInfo == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_USER_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_INVALID;
            return result;
        }

        if (userStepUp == null || userStepUp.MasterGachaStepUp == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_STEP_UP_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GACHA_STEP_UP_NOT_FOUND;
            return result;
        }

        if (gachaTurn == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_STEP_NULL;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GACHA_STEP_NULL;
            return result;
        }

        // An equal balance is enough. For example, Diamond 290 against Price 300 fails with the
        // not-enough code and nothing is deducted.
        if (userInfo.Diamond < gachaTurn.Price)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_DIAMOND;
            return result;
        }

        // SpendDiamond fills this with the bought and free parts it drew. The restore branch and
        // the logs both read those parts.
        DiamondSendInfo spenDiamondInfo = new DiamondSendInfo();
        userInfo.SpendDiamond(gachaTurn.Price, spenDiamondInfo);
        StorageHelper.Commit();
        // Called with no package and empty transaction strings. With diamondPackage null,
        // WriteLogGAS returns at its guard, and the action log records package id "" and price 0.
        result = BuyGachaStepUpSuccess(userStepUp, gachaTurn, spenDiamondInfo, null, string.Empty, string.Empty);
        if (result.result == BusinessResult.SUCCESS)
        {
            // The deducted balance is saved in a separate storage block, and only after the draw
            // reports SUCCESS.
            StorageHelper.Begin();
            userInfoService.UpdateUserInfo(userInfo);
            StorageHelper.Commit();
        }
        else
        {
            // The spend above changed the cached user info; it is given back so no later save keeps it.
            userInfo.SetDiamondBought((long)userInfo.DiamondBought + spenDiamondInfo.DiamondBought);
            userInfo.SetDiamondFree((long)userInfo.DiamondFree + spenDiamondInfo.DiamondFree);
        }
        //Sync Log = Pack
        UserDataSyncService.SyncForLogic(DataLogicType.PLAY_GACHA_STEPUP);
        return result;
    }

    /// <summary>
    /// Plays one step for either payment path; the caller passes a diamond spend or a purchased
    /// package plus transaction data. result.result is set to SUCCESS only at the end of the play
    /// branch. If gachaTurn is null or PlayGacha returns FAIL, the newly built result comes back
    /// without that assignment and without step changes.
    /// </summary>
    public BuyGachaStepUpResult BuyGachaStepUpSuccess(UserGachaStepUp userStepUp, MasterGacha gachaTurn, DiamondSendInfo spendDiamond, MasterDiamondPackage diamondPackage, string transactionId, string transactionReceipt)
    {
        BuyGachaStepUpResult result = new BuyGachaStepUpResult();
        if (userStepUp == null || userStepUp.MasterGachaStepUp == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_STEP_UP_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GACHA_STEP_UP_NOT_FOUND;
            return result;
        }

        if (gachaTurn != null)
        {
            StorageHelper.Begin();
            // Draws BatchQuantity items from this turn's gacha; the remaining arguments are fixed
            // for every step-up play.
            var playGachaSceenario = SF.Get<GachaService>().PlayGacha(gachaTurn.Id, gachaTurn.BatchQuantity, false, string.Empty, string.Empty, true, false);
            // Any result other than FAIL counts as a completed draw.
            if (playGachaSceenario.result != BusinessResult.FAIL)
            {
                result.lstUserMonster.AddRange(playGachaSceenario.userMonsterLst);
                result.lstUserSkillJewel.AddRange(playGachaSceenario.userSkillJewelLst);
                // The turn's step-up bonus, if any, is turned into gifts and each gift is sent to
                // the giftbox.
                MasterGameReward rewardBonus = gachaTurn.RewardStepUp;
                if (rewardBonus != null)
                {
                    List<UserGift> lstGift = SF.Get<GiftboxService>().GameRewardToGift(rewardBonus, SourceTypeEnum.GACHA_STEPUP_REWARD_BONUS,
                                                    string.Empty, GameDefine.GACHA_STEPUP_REWARD_BONUS_MSG);
                    foreach (var gift in lstGift)
                    {
                        giftService.SendGift(gift);
                    }
                }
                // Captured before the step changes so the action log records the step that was
                // actually played.
                int currentStep = userStepUp.CurrentStep;
                //Tang step
                if (userStepUp.CurrentStep >= userStepUp.MasterGachaStepUp.StepInfoList.Count)
                {
                    //Reset Step to first step
                    if (userStepUp.MasterGachaStepUp.EndStepType == EndStepTypeEnum.RESET)
                    {
                        userStepUp.CurrentStep = 1;
                    }
                    //End Step GachaStepUp
                    else
                    {
                        userStepUp.IsEnd = true;
                    }
                }
                else
                {
                    // Step counting is 1-based against StepInfoList.Count. With 3 steps the
                    // counter goes 1→2→3. Playing at 3 sets it back to 1 when EndStepType is
                    // RESET. Otherwise IsEnd is set, after which ValidateGachaStepUp rejects the
                    // record and GetListStepUpAvailable drops it.
                    userStepUp.CurrentStep++;
                }
                //Update
                Update(userStepUp);
                //Log
                string packageId = diamondPackage != null ? diamondPackage.Id : string.Empty;
                // A null package gives an empty package id and price 0 for the action log.
                int price = diamondPackage != null ? diamondPackage.Price : 0;

                // The action log gets the played step, the diamond spend, the transaction id, the
                // package data, the bonus and the drawn monster and skill jewel ids.
                var stepUpAction = new GachaStepUpAction(userStepUp, currentStep, gachaTurn, spendDiamond, transactionId, packageId, price, rewardBonus
                , result.GetListMonsterId(), result.GetListSkillId());
                ActionWriter.InitWithAction(stepUpAction).Write();
                WriteLogGAS(userStepUp, gachaTurn, result, spendDiamond, diamondPackage, transactionId, transactionReceipt);
                //Sync Log = Pack
                UserDataSyncService.SyncForLogic(DataLogicType.PLAY_GACHA_STEPUP);
                result.result = BusinessResult.SUCCESS;
            }
            // Commits the block opened above whether the draw succeeded or returned FAIL.
            StorageHelper.Commit();
        }
        return result;
    }


    /// <summary>
    /// Logging runs only when every argument, diamondPackage included, is non-null, so a diamond
    /// play passing a null package logs nothing here. With a package, the method writes either a
    /// real-currency transaction event or a free-diamond sink event, depending on GachaPriceType.
    /// It then writes the gacha analytics and one source event for the drawn monsters and skill
    /// jewels.
    /// </summary>
    private void WriteLogGAS(UserGachaStepUp userStepUp, MasterGacha gachaTurn, BuyGachaStepUpResult result, DiamondSendInfo spendDiamond, MasterDiamondPackage diamondPackage
    , string transactionId, string transactionReceipt)
    {
        if (userStepUp == null || gachaTurn == null || result == null || spendDiamond == null || diamondPackage == null)
        {
            return;
        }
        //Basic
        var userInfo = userInfoService.FindOne();
        if (gachaTurn.GachaPriceType == GachaPriceTypeEnum.PURCHASE)
        {
            //Medal
            var userAchievement = SF.Get<AchievementService>().FindOne();
            // Treats the current bought balance as already including the package. For example,
            // DiamondBought 1500 with a 1000-diamond package gives a before value of 500.
            int beforeNumber = (int)userInfo.DiamondBought - diamondPackage.Diamond;
            //Diamond Purchase
            int beforeDiamondPurchase = 0;
            int cumulativeBefore = 0;
            // Without an achievement record both before values stay 0.
            if (userAchievement != null)
            {
                beforeDiamondPurchase = userAchievement.TransactionDiamondBought;
                cumulativeBefore = userAchievement.TotalCumulativeReal;
            }
            GarveTec.TransactionBuilder.TransactionServer server = GarveTec.TransactionBuilder.TransactionServer.APPLE;
            server = GarveTec.TransactionBuilder.TransactionServer.GOOGLE;
            GarveTec.TransactionBuilder transaction = new GarveTec.TransactionBuilder();
            transaction.SetNeedCount(true);
            // The transaction lists three items (the diamond package, the step-up and the gacha
            // turn) and the bought-diamond movement with its before values.
            transaction
                .SetTransactionId(transactionId)
                .SetTransactionReceipt(transactionReceipt)
                .SetTransactionServer(server)
                .SetRealCurrencyType("JPY")
                .SetAffiliation("SHOP")
                .SetRealCurrencyNum(diamondPackage.Price) //price
                .SetPackageId(diamondPackage.PackageCode)
                .SetRealCurrencyLastCumulativeNum(cumulativeBefore)
                .AppendItem(new GarveTec.TransactionBuilder.Item(diamondPackage.Id, diamondPackage.DiamondPackageType.ToString(), diamondPackage.Title, 1))
                .AppendItem(new GarveTec.TransactionBuilder.Item(userStepUp.MasterGachaStepUp.Id, "GACHA_STEPUP", userStepUp.MasterGachaStepUp.Title, 1))
                .AppendItem(new GarveTec.TransactionBuilder.Item(gachaTurn.Id, gachaTurn.GachaType.ToString(), gachaTurn.Title, 1))
                .AppendVirtualCurrency(new GarveTec.TransactionBuilder.Currency(EntityTypeEnum.DIAMOND_BOUGHT.ToString(),
                                                                                        beforeNumber,
                                                                                         beforeDiamondPurchase,
                                                                                         diamondPackage.Diamond));
            GarveTec.LANBETOLog.LogEvent(transaction);

            //medal
            if (userAchievement != null)
            {
                // Raised after the event is built, so the next purchase reports these totals as
                // its before values.
                userAchievement.TotalCumulativeReal += diamondPackage.Price;
                userAchievement.TransactionDiamondBought += diamondPackage.Diamond;
            }

        }
        else
        {
            //Log Sink
            GarveTec.SinkBuilder sink = new GarveTec.SinkBuilder();

            // The same custom fields go into the DiamondGoldLog and are also appended to the sink
            // below.
            Dictionary<string, object> customInfo = new Dictionary<string, object>();
            customInfo.Add("gacha_stepup_id", userStepUp.Id);
            customInfo.Add("current_step", userStepUp.CurrentStep);
            customInfo.Add("gacha_id", gachaTurn.Id);

            var sinkLog = new DiamondGoldLog(TypeLogEnum.SINK,
                                            EntityTypeEnum.DIAMOND_FREE,
                                            gachaTurn.Price,
                                            ActionLogType.PLAY_GACHA_STEPUP.ToString(),
                                            spendDiamond,
                                            DiamondTypeEnum.FREE,
                                            false,
                                            customInfo);
            if (sinkLog.GetSink() != null)
            {

                sink.AppendEntity(sinkLog.GetSink());
                // The amount is logged as a negative number. The before balance comes from
                // NumberBeforeEvent applied to the current free balance and the free diamonds
                // spent.
                sink.Append("diaF_num", -spendDiamond.DiamondFree);
                sink.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, (int)spendDiamond.DiamondFree, TypeLogEnum.SINK));
                foreach (var ce in customInfo)
                {
                    sink.Append(ce.Key, ce.Value);
                }

                GarveTec.LANBETOLog.LogEvent(sink);
            }
        }
        //Gacha
        GachaLogAnalytic analyticsInfo = new GachaLogAnalytic();
        analyticsInfo.AddGachaItem(gachaTurn, false, gachaTurn.BatchQuantity);
        // A DIAMOND price type records the free-diamond spend; every other type records the
        // package price as real currency.
        if (gachaTurn.GachaPriceType == GachaPriceTypeEnum.DIAMOND)
        {
            if (spendDiamond != null)
            {
                analyticsInfo.AddEntityInfo(EntityTypeEnum.DIAMOND_FREE, gachaTurn.Price, spendDiamond);
            }
        }
        else
        {
            analyticsInfo.AddEntityInfo(EntityTypeEnum.REAL_CURRENCY, diamondPackage.Price, null);
        }
        analyticsInfo.SetGachaMode(null, null, userStepUp.MasterGachaStepUp);
        analyticsInfo.WriteLog();

        //Log Monster
        var sourceBuilder = new GarveTec.SourceBuilder();

        //Source Monster Get
        IList<GarveTec.SourceBuilder.SourceEntity> sourceMonsters = new List<GarveTec.SourceBuilder.SourceEntity>();

        // Each drawn monster and each skill jewel adds one entity with count 1 to the same list,
        // and MinimizeList is applied before the entities are appended.
        var lstMonster = result.GetListMonsterId();
        for (int i = 0; i < lstMonster.Count; i++)
        {
            var source = new MonsterLog(TypeLogEnum.SOURCE, monsterService.FindMasterMonsterById(lstMonster[i]), 1, ActionLogType.PLAY_GACHA_STEPUP.ToString());
            sourceMonsters.Add(source.GetSource());
        }

        // Log với jewel
        var lstSkill = result.GetListSkillId();
        for (int i = 0; i < lstSkill.Count; i++)
        {
            var skillEntity = new GarveTec.SourceBuilder.SourceEntity(lstSkill[i], EntityTypeEnum.SKILL_JEWEL.ToString(), 1,
                                                                                         ActionLogType.PLAY_GACHA_STEPUP.ToString());
            sourceMonsters.Add(skillEntity);
        }
        sourceBuilder.AppendEntities(EntityUtil.MinimizeList(sourceMonsters));
        foreach (var custom in EntityUtil.ListDictMonsterSourceCustomParams(sourceMonsters))
        {
            sourceBuilder.Append(custom.Key, custom.Value);
        }

        GarveTec.LANBETOLog.LogEvent(sourceBuilder);
    }

    public class BuyGachaStepUpResult : BusinessResult
    {
        public MasterGachaStepUp masterGachaStepUp;
        public MasterGacha masterGacha;
        public int playStep;
        public MasterGameReward rewardBonus;

        /// <summary>
        /// Both lists start empty, so AddRange in BuyGachaStepUpSuccess works and the id getters
        /// return empty lists when nothing was drawn.
        /// </summary>
        public List<UserMonsterNew> lstUserMonster = new List<UserMonsterNew>();
        public List<UserSkillJewelNew> lstUserSkillJewel = new List<UserSkillJewelNew>();

        public BuyGachaStepUpResult() { }

        /// <summary>
        /// Returns ids in list order and skips entries whose userMonster is null. An exception on
        /// one entry is logged and only that entry is left out.
        /// </summary>
        public List<string> GetListMonsterId()
        {
            List<string> lstMonsterIds = new List<string>();

            if (lstUserMonster != null && lstUserMonster.Count > 0)
            {
                foreach (var temp in lstUserMonster)
                {
                    if (temp.userMonster != null)
                    {
                        try
                        {
                            lstMonsterIds.Add(temp.userMonster.MonsterId);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(ex.ToString());
                        }
                    }
                }
            }

            return lstMonsterIds;
        }

        /// <summary>
        /// Works like GetListMonsterId, reading SkillJewelId from each non-null userSkillJewel.
        /// </summary>
        public List<string> GetListSkillId()
        {
            List<string> lstSkillJewels = new List<string>();

            if (lstUserSkillJewel != null && lstUserSkillJewel.Count > 0)
            {
                foreach (var temp in lstUserSkillJewel)
                {
                    if (temp.userSkillJewel != null)
                    {
                        try
                        {
                            lstSkillJewels.Add(temp.userSkillJewel.SkillJewelId);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(ex.ToString());
                        }
                    }
                }
            }

            return lstSkillJewels;
        }
    }
}
