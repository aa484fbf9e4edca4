/*
 * Lists the rare-medal exchange offers and trades medals for a material, a skill jewel or a
 * monster. ExchangeConfirm reads the offer and user from the database and checks the medal balance
 * and box capacity. ProcessExchange runs that check again and deducts the medals. It then grants
 * the reward through Gamerewardservice, runs the mission check, builds sink and source logs,
 * writes the action log and commits, then emits the logs and syncs. MedalResult carries the
 * balance and cost between these steps and derives the balance after the exchange.
 */
using System.Collections.Generic;
using System.Linq;
using AppData;
using static CommonObj;

public class MedalExchangeService : DomainService<MasterMedalExchange>, BriteLix.IService
{
    CRUD<UserInfo> userInfoCrud;
    /// <summary>
    /// Resolved once in Init, unlike the services that other methods look up on each call.
    /// </summary>
    MissionService missionService;

    public MedalExchangeService()
    {
        Init();
    }

    public void Init()
    {
        _crud = CRUDFactory.GetCRUDByModel<MasterMedalExchange>();
        userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        missionService = SF.Get<MissionService>();
    }

    /// <summary>
    /// Sorted by Ordering ascending, with equal Ordering values listed by Id in descending order.
    /// </summary>
    public List<MasterMedalExchange> GetListItem()
    {
        return _crud.GetListAll().OrderBy(i=>i.Ordering).ThenByDescending(i=>i.Id).ToList();
    }

    //Kiểm tra xử lý trạng thái đổi
    public virtual MedalResult ExchangeConfirm(string exchangeId)
    {
        MedalResult result = new MedalResult();
        var exchangeData = _crud.FindByIdFromDB(exchangeId);
        UserInfo userInfo = userInfoCrud.FindOneFromDB();
        if (exchangeData == null || userInfo == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            result.result = BusinessResult.FAIL;
            return result;
        }
        // Fails only when the balance is below the cost; an equal balance passes and leaves 0.
        if (userInfo.RareMedal < exchangeData.MedalValue)
        {
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_MEDAL;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_MEDAL;
            result.result = BusinessResult.FAIL;
            return result;
        }
        CRUD<UserMonster> userMonsterCrud = CRUDFactory.GetCRUDByModel<UserMonster>();
        CRUD<UserSkillJewel> userJewelCrud = CRUDFactory.GetCRUDByModel<UserSkillJewel>();

        // A box counts as full when the owned count has reached its capacity. For example,
        // SkillBox 100 with 100 jewels fails. MATERIAL and any other type have no capacity check.
        switch (exchangeData.ExchangeType)
        {
            case ExchangeTypeEnum.JEWEL:
                if (userJewelCrud.Count() >= userInfo.SkillBox)
                {
                    result.result = BusinessResult.FAIL;
                    result.errorCode = BusinessResult.ERROR_CODE_JEWEL_BOX_IS_FULL;
                    result.errorMessage = BusinessResult.ERROR_MESSAGE_JEWEL_BOX_IS_FULL;
                    return result;
                }
                break;
            case ExchangeTypeEnum.MONSTER:
                if (userMonsterCrud.Count() >= userInfo.MonterBox)
                {
                    result.result = BusinessResult.FAIL;
                    result.errorCode = BusinessResult.ERROR_CODE_MONSTER_BOX_IS_FULL;
                    result.errorMessage = BusinessResult.ERROR_MESSAGE_MONSTER_BOX_IS_FULL;
                    return result;
                }
                break;
        }
        result.ExchangeMedal = exchangeData.MedalValue;
        result.CurrentMedal = userInfo.RareMedal;
        result.ExchangeItem = exchangeData;
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    //Thực hiện việc đổi
    public MedalResult ProcessExchange(string exchangeId)
    {
        // Proceeds only when the confirm step succeeds, and takes the offer and medal amounts from
        // its result.
        MedalResult result = ExchangeConfirm(exchangeId);
        if (result.result == BusinessResult.SUCCESS)
        {
            //save new userMedal
            StorageHelper.Begin();

            UserInfo userInfo = userInfoCrud.FindOneFromDB();
            // AfterExchangeMedal is CurrentMedal minus ExchangeMedal. For example, 50 - 30 leaves
            // 20.
            userInfo.RareMedal = result.AfterExchangeMedal;
            userInfoCrud.Update(userInfo);

            var exchangeData = result.ExchangeItem;

            Gamerewardservice rewardService = SF.Get<Gamerewardservice>();
            // For an exchange type not covered by the switch, this default result is what gets
            // copied into the response.
            var rewardResult = new BusinessResult();
            //Xử lý nhận thưởng
            switch (exchangeData.ExchangeType)
            {
                case ExchangeTypeEnum.MATERIAL:
                    rewardResult = rewardService.ReceiveMaterial(new Dictionary<string, int> { { exchangeData.MaterialId, (int)exchangeData.Quantity } });
                    break;
                case ExchangeTypeEnum.JEWEL:
                    rewardResult = rewardService.ReceiveJewel(new Dictionary<string, int> { { exchangeData.SkillJewelId, (int)exchangeData.Quantity } });
                    break;
                case ExchangeTypeEnum.MONSTER:
                    List<Reward> pendingReward = new List<Reward>();
                    // Adds one Reward per unit of Quantity, so a quantity of 3 gives three monster
                    // entries.
                    for (int i = 0; i < exchangeData.Quantity; i++)
                    {
                        // One Reward entry is added per unit, each with Num set to 1.
                        pendingReward.Add(new Reward { RewardType = RewardTypeEnum.MONSTER, MonsterId = exchangeData.MonsterId, Num = 1 });
                    }
                    rewardResult = rewardService.ReceiveMonster(pendingReward);
                    break;
            }
            missionService.CheckCompleteMission(MissionConditionTypeEnum.EXCHANGE_RARE_MEDAL);

            // The response now reflects the reward call, while the medal deduction above is
            // already in the same storage block.
            result.result = rewardResult.result;
            result.errorCode = rewardResult.errorCode;
            result.errorMessage = rewardResult.errorMessage;

            //Log
            GarveTec.SinkBuilder sink = new GarveTec.SinkBuilder();

            // Records the medal cost as a sink, with a negative amount and the balance read before
            // the exchange.
            GarveTec.SinkBuilder.SinkEntity entity = new GarveTec.SinkBuilder.SinkEntity("medal", EntityTypeEnum.MEDAL.ToString(), result.ExchangeMedal, ActionLogType.MEDAL_EXCHANGE.ToString());
            sink.AppendEntity(entity);
            sink.Append("medal_num", -result.ExchangeMedal);
            sink.Append("medal_before_balance", result.CurrentMedal);

            GarveTec.SourceBuilder source = new GarveTec.SourceBuilder();
            if (exchangeData.ExchangeType == ExchangeTypeEnum.MATERIAL)
            {
                GarveTec.SourceBuilder.SourceEntity materialEntity = new GarveTec.SourceBuilder.SourceEntity(exchangeData.MaterialId, EntityTypeEnum.MATERIAL.ToString(), exchangeData.Quantity, ActionLogType.MEDAL_EXCHANGE.ToString());
                source.AppendEntity(materialEntity);
                // For material "12" the source log also carries the granted count and a before
                // balance, taken from MaterialService's current count through NumberBeforeEvent.
                if (exchangeData.MaterialId.Equals("12"))
                {
                    int beforeUniversalKey = SF.Get<MaterialService>().GetUserMaterialCount("12");
                    source.Append("mat12_num", exchangeData.Quantity);
                    source.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(beforeUniversalKey, exchangeData.Quantity, TypeLogEnum.SOURCE));
                }
            }
            else if (exchangeData.ExchangeType == ExchangeTypeEnum.JEWEL)
            {
                GarveTec.SourceBuilder.SourceEntity materialEntity = new GarveTec.SourceBuilder.SourceEntity(exchangeData.SkillJewelId, EntityTypeEnum.SKILL_JEWEL.ToString(), exchangeData.Quantity, ActionLogType.MEDAL_EXCHANGE.ToString());
                source.AppendEntity(materialEntity);
            }
            else if (exchangeData.ExchangeType == ExchangeTypeEnum.MONSTER)
            {
                // A monster reward is logged as one MonsterLog source with the full quantity, plus
                // the custom monster parameters.
                var sourceLog = new MonsterLog(TypeLogEnum.SOURCE, exchangeData.MasterMonster, exchangeData.Quantity, ActionLogType.MEDAL_EXCHANGE.ToString());
                source.AppendEntity(sourceLog.GetSource());
                Dictionary<string, object> dicCustom = EntityUtil.ListDictMonsterSourceCustomParams(new List<GarveTec.SourceBuilder.SourceEntity> { sourceLog.GetSource() });
                foreach (var cus in dicCustom)
                {
                    source.Append(cus.Key, cus.Value);
                }
            }
            //Log Analytics
            WriteLogExchange(result);
            StorageHelper.Commit();
            GarveTec.LANBETOLog.LogEvent(sink);
            GarveTec.LANBETOLog.LogEvent(source);
            //Sync Log = Pack
            UserDataSyncService.SyncForLogic(DataLogicType.EXCHANGE_WAI_WAI_POINT);
        }
        return result;
    }

    /// <summary>
    /// Builds a SPENT action for the three known exchange types; any other type leaves the action
    /// null and nothing is written. Exceptions are caught and logged, so a logging failure never
    /// stops ProcessExchange from reaching its commit.
    /// </summary>
    private void WriteLogExchange(MedalResult result)
    {
        try
        {
            MasterMedalExchange masterExchangeItem = result.ExchangeItem;
            MedalExchangeAction action = null;
            switch (masterExchangeItem.ExchangeType)
            {
                case ExchangeTypeEnum.MATERIAL:
                    action = new MedalExchangeAction(MedalExchangeAction.ActionType.SPENT, MedalExchangeAction.SourceType.MATERIAL, masterExchangeItem.MaterialId, masterExchangeItem.Quantity, result.ExchangeMedal);
                    break;
                case ExchangeTypeEnum.JEWEL:
                    action = new MedalExchangeAction(MedalExchangeAction.ActionType.SPENT, MedalExchangeAction.SourceType.SKILL_JEWEL, masterExchangeItem.SkillJewelId, masterExchangeItem.Quantity, result.ExchangeMedal);
                    break;
                case ExchangeTypeEnum.MONSTER:
                    action = new MedalExchangeAction(MedalExchangeAction.ActionType.SPENT, MedalExchangeAction.SourceType.MONSTER, masterExchangeItem.MonsterId, masterExchangeItem.Quantity, result.ExchangeMedal);
                    break;
            }

            UserInfo user = userInfoCrud.FindOne();

            if (action != null)
            {
                ActionWriter writer = ActionWriter.InitWithAction(action);
                writer.SetUserInfo(user);
                writer.Write();
            }

        }
        catch (System.Exception e)
        {
            Logger.LogMe("~~~~~" + e.Message);
        }
    }

    public class MedalResult : BusinessResult
    {
        public MedalResult() { }
        public int CurrentMedal { get; set; }
        public int ExchangeMedal { get; set; }
        /// <summary>
        /// Computed on each read from the two stored values, so it follows any change made to them.
        /// </summary>
        public int AfterExchangeMedal { get { return CurrentMedal - ExchangeMedal; } }
        public MasterMedalExchange ExchangeItem { get; set; }
    }

}
