using System;
using System.Linq;
using System.Collections.Generic;
using AppData;

public class GachaCampaignService : DomainService<UserGachaCampaign>, BriteLix.IService
{
    private CRUD<UserGachaCampaign> domainCrud;
    private CRUD<MasterGachaCampaign> _masterCrud;
    private UserPreferenceService userPreferenceService;
    private MissionService missionService;
    private MonsterService monsterService;
    public GachaCampaignService()
    {
        Init();
    }
    public void Init()
    {
        _masterCrud = CRUDFactory.GetCRUDByModel<MasterGachaCampaign>();
        domainCrud = CRUDFactory.GetCRUDByModel<UserGachaCampaign>();
        userPreferenceService = SF.Get<UserPreferenceService>();
        missionService = SF.Get<MissionService>();
        monsterService = SF.Get<MonsterService>();
    }

    public void UpdaterUserGachaCampaign()
    {
        List<MasterGachaCampaign> lstMaster = _masterCrud.GetListAll();
        for (int i = 0; i < lstMaster.Count; i++)
        {
            UserGachaCampaign userCampaign = GetUserGachaCampaign(lstMaster[i].Id);
            if (userCampaign == null)
            {
                userCampaign = new UserGachaCampaign();
                userCampaign.Id = lstMaster[i].Id;
                Update(userCampaign);
            }
        }
    }

    /// <summary>
    /// Gets the user gacha campaign.
    /// </summary>
    /// <returns>The user gacha campaign.</returns>
    /// <param name="Id">Identifier.</param>
    public UserGachaCampaign GetUserGachaCampaign(string Id)
    {
        return domainCrud.FindById(Id);
    }

    /// <summary>
    /// Update the specified userCampaign.
    /// </summary>
    /// <param name="userCampaign">User campaign.</param>
    public void Update(UserGachaCampaign userCampaign)
    {
        domainCrud.Update(userCampaign, null);
    }

    public UserGachaCampaign GetActiveGachaCampaign(GachaCampaignTypeEnum campaignType, GachaShowTypeEnum campaignShow)
    {
        UserGachaCampaign userCampaign = null;
        if (TutorialService.IsTutorial())
        {
            return null;
        }
        if (VersionControl.IsOverVersion320)
        {
            UserAchievementWrapper achievementUser = SF.Get<AchievementService>().FindOne();
            if (achievementUser == null || achievementUser.TrainingArenaTotalWin < 1)
            {
                return null;
            }
        }
        else if (VersionControl.IsApplyPushMissionV2)
        {
            if(!missionService.CheckUnlockState(GameDefine.MISSION_VER2_5))
            {
                return null;
            }
        }
        else 
        {
            if(!missionService.CheckUnlockState(GameDefine.MISSION_4))
            {
                return null;
            }
        }
        List<UserGachaCampaign> lstChange = new List<UserGachaCampaign>();
        IOrderedEnumerable<UserGachaCampaign> listOrderUserCampaign = domainCrud.GetListAll().OrderBy(m => PrimitiveHelper.StringToInt(m.Id));
        foreach (UserGachaCampaign userGachaCampaign in listOrderUserCampaign)
        {
            //check type
            if (userGachaCampaign.MasterGachaCampaign != null && userGachaCampaign.MasterGachaCampaign.GachaCampaignType == campaignType)
            {
                if (userGachaCampaign.MasterGachaCampaign.GachaShowType == campaignShow 
                    || userGachaCampaign.MasterGachaCampaign.GachaShowType == GachaShowTypeEnum.HOME_GACHA
                    || campaignShow == GachaShowTypeEnum.HOME_GACHA)
                {
                    lstChange.Add(userGachaCampaign);
                }
            }
        }

        for (int i = 0; i < lstChange.Count; i++)
        {
            if (lstChange[i].IsActived && IsExpireGachaCampaign(lstChange[i]).result == BusinessResult.SUCCESS)
            {
                return lstChange[i];
            }
        }

        //side effect
        for (int i = 0; i < lstChange.Count; i++)
        {
            if (!lstChange[i].IsExpired && ValidateMasterGachaCampaign(lstChange[i].MasterGachaCampaign).result == BusinessResult.SUCCESS)
            {
                userCampaign = lstChange[i];
                break;
            }
        }
        //side effect
        ActiveGachaCampaign(userCampaign);
        return userCampaign;
    }

    public BusinessResult ValidateMasterGachaCampaign(MasterGachaCampaign gachaCampaign)
    {
        BusinessResult result = new BusinessResult();
        if (gachaCampaign == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_CAMPAIGN_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GACHA_CAMPAIGN_NOT_FOUND;
            return result;
        }
        //check device
        DeviceTypeEnum device = DeviceTypeEnum.ANDROID;
        #if UNITY_IPHONE || UNITY_IOS
        device = DeviceTypeEnum.IOS;
        #endif
        if (gachaCampaign.DeviceType != device && gachaCampaign.DeviceType != DeviceTypeEnum.ALL)
        {
            result.result = BusinessResult.FAIL;
            return result;
        }
        //check user filter
        UserFilterService userFilterService = SF.Get<UserFilterService>();
        if (!userFilterService.CheckValidUser(gachaCampaign.UserFilterList))
        {
            result.result = BusinessResult.FAIL;
            return result;
        }
        //check time
        if (!TimeAvailable(gachaCampaign.StartDate, gachaCampaign.EndDate))
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_SPECIAL_SHOP_INVALID_TIME;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_SPECIAL_SHOP_INVALID_TIME;
            return result;
        }
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public BusinessResult IsExpireGachaCampaign(UserGachaCampaign userCampaign)
    {
        BusinessResult result = new BusinessResult();
        if (userCampaign == null || userCampaign.MasterGachaCampaign == null)
        {
            return result;
        }
        bool isHaveChange = false;
        int nextCurrentDay = 0;
        List<long> listTimeAvailable = userCampaign.ListTimeAvailable;
        for (int i = 1; i < listTimeAvailable.Count; i++)
        {
            if (TimeAvailable(listTimeAvailable[i - 1], listTimeAvailable[i]))
            {
                nextCurrentDay = i;
            }
        }

        if (nextCurrentDay <= 0)
        {
            userCampaign.IsExpired = true;
            userCampaign.IsActived = false;
            userCampaign.CurrentDay = userCampaign.MasterGachaCampaign.EffectDay;
            Update(userCampaign);
            return result;
        }

        if (nextCurrentDay != userCampaign.CurrentDay)
        {
            userCampaign.CurrentDay = nextCurrentDay;
            isHaveChange = true;
            result.errorCode = BusinessResult.SPECIAL_CODE_GACHA_CAMPAIGN_IS_HAVE_CHANGE;
            result.errorMessage = BusinessResult.SPECIAL_MESSAGE_GACHA_CAMPAIGN_IS_HAVE_CHANGE;
        }

        if (nextCurrentDay > 0)
        {
            List<string> listPackageId = userCampaign.ListExpiredPackageId;
            List<int> listPackageBuy = userCampaign.ListBuyGachaDay;
            List<MasterGacha> listGacha = userCampaign.MasterGachaCampaign.ListGacha;
            for (int i = 0; i < nextCurrentDay; i++)
            {
                if (string.IsNullOrEmpty(listPackageId[i]))
                {
                    if (i == nextCurrentDay - 1)
                    {
                        if (listGacha[i] != null && listPackageBuy.Contains(nextCurrentDay))
                        {
                            listPackageId[i] = listGacha[i].Id;
                            isHaveChange = true;
                        }
                    }
                    else
                    {
                        if (listGacha[i] != null)
                        {
                            listPackageId[i] = listGacha[i].Id;
                        }
                        else
                        {
                            listPackageId[i] = "0";
                        }
                        isHaveChange = true;
                    }
                }
            }

            if (userCampaign.GetExpirePackageCount() == userCampaign.MasterGachaCampaign.EffectDay)
            {
                userCampaign.IsExpired = true;
                userCampaign.IsActived = false;
                userCampaign.CurrentDay = userCampaign.MasterGachaCampaign.EffectDay;
                Update(userCampaign);
                return result;
            }
        }

        if (isHaveChange)
        {
            Update(userCampaign);
        }
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public void ActiveGachaCampaign(UserGachaCampaign userCampaign)
    {
        if (userCampaign == null || userCampaign.MasterGachaCampaign == null)
        {
            return;
        }
        userCampaign.IsActived = true;
        userCampaign.CurrentDay = 1;
        long startDate = TimeHelper.CurrentTimeStamp();
        for (int i = 0; i <= userCampaign.MasterGachaCampaign.EffectDay; i++)
        {
            if (i <= 0)
            {
                userCampaign.ListTimeAvailable.Add(startDate);
            }
            else
            {
                DateTime dateTimeStart = TimeHelper.ConvertTickToDayTime(startDate);
                DateTime nextTime = dateTimeStart.AddMilliseconds(i * TimeHelper.MILISECOND_IN_DAY);
                userCampaign.ListTimeAvailable.Add(TimeHelper.ConvertDateTimeToMiliseconds(nextTime));
            }
        }

        List<MasterGacha> listGacha = userCampaign.MasterGachaCampaign.ListGacha;
        for (int i = 0; i < listGacha.Count; i++)
        {
            if (listGacha[i] != null)
            {
                userCampaign.ListGachaUser.Add(listGacha[i].Id);
            }
        }

        Update(userCampaign);
    }

    public UserGachaCampaign GetResumeGachaCampaign(GachaCampaignTypeEnum campaignType)
    {
        IOrderedEnumerable<UserGachaCampaign> listOrderUserCampaign = domainCrud.GetListAll().OrderBy(m => PrimitiveHelper.StringToInt(m.Id));
        foreach (UserGachaCampaign userGachaCampaign in listOrderUserCampaign)
        {
            if (userGachaCampaign.MasterGachaCampaign != null && userGachaCampaign.MasterGachaCampaign.GachaCampaignType == campaignType && userGachaCampaign.IsActived)
            {
                return userGachaCampaign;
            }
        }
        return null;
    }

    /// <summary>
    /// Ons the buy gacha campaign success.
    /// </summary>
    /// <returns>The buy gacha campaign success.</returns>
    /// <param name="gachaCampaign">Gacha campaign.</param>
    /// <param name="diamondPackage">Diamond package.</param>
    /// <param name="transactionId">Transaction identifier.</param>
    public GachaCampaignResult OnBuyGachaCampaignSuccess(UserGachaCampaign gachaCampaign, MasterDiamondPackage diamondPackage, string transactionId, string transactionReceipt, int currentDay = -1)
    {
        GachaCampaignResult result = new GachaCampaignResult();
        if (gachaCampaign == null || gachaCampaign.MasterGachaCampaign == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_CAMPAIGN_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GACHA_CAMPAIGN_NOT_FOUND;
            return result;
        }
        List<string> listGacha = gachaCampaign.ListGachaUser;
        MasterGacha masterGachaBuy = null;
        if (currentDay > 0 && currentDay <= listGacha.Count)
        {
            masterGachaBuy = SF.Get<GachaService>().FindById(listGacha[currentDay - 1]);
        }
        else if (!gachaCampaign.IsExpired)
        {
            masterGachaBuy = SF.Get<GachaService>().FindById(listGacha[gachaCampaign.CurrentDay - 1]);
        }
        else
        {
            //Fix not IndexOutOfRang
            masterGachaBuy = SF.Get<GachaService>().FindById(listGacha.LastOrDefault());
        }
        string masterGachaId = string.Empty;
        if (masterGachaBuy != null)
        {
            GachaService.PlayGachaResult gachaResult = SF.Get<GachaService>().PlayGacha(masterGachaBuy.Id, masterGachaBuy.BatchQuantity, false, string.Empty, string.Empty, true, false, gachaCampaign.MasterGachaCampaign);
            if (gachaResult.result != BusinessResult.FAIL)
            {
                result.lstUserMonster.AddRange(gachaResult.userMonsterLst);
                result.lstUserSkillJewel.AddRange(gachaResult.userSkillJewelLst);
                result.lstUserMaterialId.AddRange(gachaResult.userMaterialIdLst);
                UpdateListBuyGacha(gachaCampaign, currentDay);

                masterGachaId = masterGachaBuy.Id;
                UserAchievementWrapper achievementUser = SF.Get<AchievementService>().FindOne();
                int totalDiamond = (int)SF.Get<UserInfoService>().FindOne().DiamondBought - diamondPackage.Diamond;
                int beforDiam = 0;
                int totalReal = 0;
                if (achievementUser != null)
                {
                    beforDiam = achievementUser.TransactionDiamondBought;
                    totalReal = achievementUser.TotalCumulativeReal;
                }
                GarveTec.TransactionBuilder.TransactionServer server = GarveTec.TransactionBuilder.TransactionServer.APPLE;
                #if UNITY_ANDROID
                server = GarveTec.TransactionBuilder.TransactionServer.GOOGLE;
                #endif
                GarveTec.TransactionBuilder builder = new GarveTec.TransactionBuilder();
                builder.SetNeedCount(true);
                builder.SetTransactionId(transactionId)
                    .SetTransactionReceipt(transactionReceipt)
                    .SetTransactionServer(server)
                    .SetRealCurrencyType("JPY")
                    .SetAffiliation("POPUP")
                    .SetRealCurrencyNum(diamondPackage.Price)
                    .SetPackageId(diamondPackage.PackageCode)
                    .SetRealCurrencyLastCumulativeNum(totalReal)
                    .AppendItem(new GarveTec.TransactionBuilder.Item(diamondPackage.Id, diamondPackage.DiamondPackageType.ToString(), diamondPackage.Title, 1))
                    .AppendItem(new GarveTec.TransactionBuilder.Item(gachaCampaign.MasterGachaCampaign.Id, gachaCampaign.MasterGachaCampaign.GachaCampaignType.ToString(), gachaCampaign.MasterGachaCampaign.Title, 1))
                    .AppendItem(new GarveTec.TransactionBuilder.Item(masterGachaBuy.Id, masterGachaBuy.GachaType.ToString(), masterGachaBuy.Title, 1))
                    .AppendVirtualCurrency(new GarveTec.TransactionBuilder.Currency(EntityTypeEnum.DIAMOND_BOUGHT.ToString()
                        , totalDiamond
                        , beforDiam
                        , diamondPackage.Diamond)).SetVerifySuccessTime(SF.Get<ShopService>().ServerVerifyTime(transactionId));
                GarveTec.LANBETOLog.LogEvent(builder);
                if (achievementUser != null)
                {
                    achievementUser.TotalCumulativeReal += diamondPackage.Price;
                    achievementUser.TransactionDiamondBought += diamondPackage.Diamond;
                }

                //log event
                GachaLogAnalytic gachaLog = new GachaLogAnalytic();
                gachaLog.AddGachaItem(masterGachaBuy, true, masterGachaBuy.BatchQuantity);
                gachaLog.AddEntityInfo(EntityTypeEnum.REAL_CURRENCY, diamondPackage.Price);
                gachaLog.SetGachaMode(gachaCampaign.MasterGachaCampaign);
                gachaLog.WriteLog();

                //log source
                GarveTec.SourceBuilder sourceBuilder = new GarveTec.SourceBuilder();
                IList<GarveTec.SourceBuilder.SourceEntity> sourceBuilderEntities = new List<GarveTec.SourceBuilder.SourceEntity>();
                List<string> monsterIds = result.getListMonsterId();
                for (int i = 0; i < monsterIds.Count; i++)
                {
                    MonsterLog monsterLog = new MonsterLog(TypeLogEnum.SOURCE, monsterService.FindMasterMonsterById(monsterIds[i]), 1, ActionLogType.PLAY_GACHA_CAMPAIGN.ToString());
                    sourceBuilderEntities.Add(monsterLog.GetSource());
                }
                List<string> materialIds = result.lstUserMaterialId;
                for (int i = 0; i < materialIds.Count; i++)
                {
                    GarveTec.SourceBuilder.SourceEntity materialSource = new GarveTec.SourceBuilder.SourceEntity(materialIds[i], EntityTypeEnum.MATERIAL.ToString(), 1, ActionLogType.PLAY_GACHA_CAMPAIGN.ToString());
                    sourceBuilderEntities.Add(materialSource);
                }
                List<string> skillJewels = result.getListSkillId();
                for (int i = 0; i < skillJewels.Count; i++)
                {
                    GarveTec.SourceBuilder.SourceEntity skillJewelSource = new GarveTec.SourceBuilder.SourceEntity(skillJewels[i], EntityTypeEnum.SKILL_JEWEL.ToString(), 1, ActionLogType.PLAY_GACHA_CAMPAIGN.ToString());
                    sourceBuilderEntities.Add(skillJewelSource);
                }
                sourceBuilder.AppendEntities(EntityUtil.MinimizeList(sourceBuilderEntities));
                int materialAquire = EntityUtil.NumberChangeMaterial12(sourceBuilderEntities);
                if (materialAquire > 0)
                {
                    int currentS = SF.Get<MaterialService>().GetUserMaterialCount("12");
                    sourceBuilder.Append("mat12_num", materialAquire);
                    sourceBuilder.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(currentS, materialAquire, TypeLogEnum.SOURCE));
                }
                Dictionary<string, object> moreArgs = EntityUtil.ListDictMonsterSourceCustomParams(sourceBuilderEntities);
                foreach (KeyValuePair<string, object> pair in moreArgs)
                {
                    sourceBuilder.Append(pair.Key, pair.Value);
                }
                GarveTec.LANBETOLog.LogEvent(sourceBuilder);

                result.gachaCampaign = gachaCampaign.MasterGachaCampaign;
                result.gachaBuy = masterGachaBuy;

                // Gacha CampaingDemo Mission
                SF.Get<MissionService>().CheckMissionCampaignGacha(gachaCampaign.MasterGachaCampaign.Id);
                SF.Get<MissionService>().SendCampaignGachaAction(gachaCampaign.MasterGachaCampaign.Id);

                GachaCampaignAction gachaCampaignAction = new GachaCampaignAction(transactionId, diamondPackage.GetId(),
                                                          gachaCampaign.MasterGachaCampaign.Title, gachaCampaign.MasterGachaCampaign.Id,
                                                          gachaCampaign.MasterGachaCampaign.GachaCampaignType.ToString(),
                                                          masterGachaId, diamondPackage.Price,
                                                          result.getListMonsterId(), result.getListSkillId());

                ActionWriter actionWriter = ActionWriter.InitWithAction(gachaCampaignAction);
                actionWriter.Write();
                UserDataSyncService.SyncForLogic(DataLogicType.PLAY_GACHA_CAMPAIGN);
                result.result = BusinessResult.SUCCESS;
            }
        }

        return result;
    }

    public GachaCampaignResult PlayGachaSkillFree(UserGachaCampaign gachaCampaign)
    {
        GachaCampaignResult result = new GachaCampaignResult();
        if (gachaCampaign == null || gachaCampaign.MasterGachaCampaign == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_CAMPAIGN_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_GACHA_CAMPAIGN_NOT_FOUND;
            return result;
        }
        MasterGacha masterGachaBuy = gachaCampaign.MasterGachaSkillFree();
        string masterGachaId = string.Empty;
        if (masterGachaBuy != null)
        {
            GachaService.PlayGachaResult gachaResult = SF.Get<GachaService>().PlayGacha(masterGachaBuy.Id, 1, false, string.Empty, string.Empty, false, true, gachaCampaign.MasterGachaCampaign);
            if (gachaResult.result != BusinessResult.FAIL)
            {
                result.lstUserMonster.AddRange(gachaResult.userMonsterLst);
                result.lstUserSkillJewel.AddRange(gachaResult.userSkillJewelLst);
                result.lstUserMaterialId.AddRange(gachaResult.userMaterialIdLst);
                UpdateListBuyGacha(gachaCampaign, -1);
                masterGachaId = masterGachaBuy.Id;
                result.gachaCampaign = gachaCampaign.MasterGachaCampaign;
                result.gachaBuy = masterGachaBuy;

                GachaCampaignAction gachaCampaignAction = new GachaCampaignAction(string.Empty, string.Empty, 
                                                          gachaCampaign.MasterGachaCampaign.Title, gachaCampaign.MasterGachaCampaign.Id, 
                                                          gachaCampaign.MasterGachaCampaign.GachaCampaignType.ToString(), 
                                                          masterGachaId, 0, result.getListMonsterId(), result.getListSkillId());
                ActionWriter actionWriter = ActionWriter.InitWithAction(gachaCampaignAction);
                actionWriter.Write();
                UserDataSyncService.SyncForLogic(DataLogicType.PLAY_GACHA_CAMPAIGN);
                result.result = BusinessResult.SUCCESS;
            }
        }
        return result;
    }

    public void UpdateListBuyGacha(UserGachaCampaign userCampaign, int currentDay)
    {
        List<string> listGacha = userCampaign.ListGachaUser;
        if (currentDay > 0 && currentDay <= listGacha.Count)
        {
            userCampaign.ListBuyGachaDay.Add(currentDay);
        }
        else
        {
            userCampaign.ListBuyGachaDay.Add(userCampaign.CurrentDay);
        }
        Update(userCampaign);
    }


    private bool TimeAvailable(long start, long end)
    {
        long current = TimeHelper.CurrentTimeStamp();
        if (end <= 0)
        {
            return start < current;
        }
        else
        {
            return start < current && current < end;
        }
    }

    public class GachaCampaignResult : BusinessResult
    {
        public MasterGachaCampaign gachaCampaign;
        public MasterGacha gachaBuy;
        public List<UserMonsterNew> lstUserMonster = new List<UserMonsterNew>();
        public List<UserSkillJewelNew> lstUserSkillJewel = new List<UserSkillJewelNew>();
        public List<string> lstUserMaterialId = new List<string>();

        public GachaCampaignResult()
        {
        }

        public List<UserMaterial> ListUserMaterialGacha()
        {
            List<UserMaterial> lstUserMaterial = new List<UserMaterial>();
            if (lstUserMaterialId != null && lstUserMaterialId.Count > 0)
            {
                UserMaterial userMaterial = new UserMaterial();
                for (int i = 0; i < lstUserMaterialId.Count; i++)
                {
                    userMaterial = CRUDFactory.GetCRUDByModel<UserMaterial>().FindById(lstUserMaterialId[i]);
                    if (userMaterial != null)
                    {
                        lstUserMaterial.Add(userMaterial);
                    }
                }
            }
            return lstUserMaterial;
        }

        public List<string> getListMonsterId()
        {
            List<string> monsterIdUserLst = new List<string>();
            if (lstUserMonster != null && lstUserMonster.Count > 0)
            {
                foreach (UserMonsterNew userMonstNew in lstUserMonster)
                {
                    if (userMonstNew.userMonster != null)
                    {
                        try
                        {
                            monsterIdUserLst.Add(userMonstNew.userMonster.MonsterId);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(ex.ToString());
                        }
                    }
                }
            }
            return monsterIdUserLst;
        }

        public List<string> getListSkillId()
        {
            List<string> skillIdUserLst = new List<string>();
            if (lstUserSkillJewel != null && lstUserSkillJewel.Count > 0)
            {
                foreach (UserSkillJewelNew userSkillJewNew in lstUserSkillJewel)
                {
                    if (userSkillJewNew.userSkillJewel != null)
                    {
                        try
                        {
                            skillIdUserLst.Add(userSkillJewNew.userSkillJewel.SkillJewelId);
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(ex.ToString());
                        }
                    }
                }
            }
            return skillIdUserLst;
        }
    }

}
