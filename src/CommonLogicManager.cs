using System.Collections.Generic;
using UnityEngine;
using System;
using BriteLix;
#if FB_EXISTS
#endif

public class CommonLogicManager : BriteLix.Singleton<CommonLogicManager>
{
    #region Property

    public static CommonLogicManager Instance
    {
        get { return (CommonLogicManager)mInstance; }
        set { mInstance = value; }
    }

    public int CurPvPIndex = -1;
    public string PVP_String = string.Empty;
    public int CurGachiIndex = -2;
    public int NextGachiIndex = -2;
    public string Gachi_String = string.Empty;
    public AppData.MasterDiamondPackage _masterDiamondPackage;
    public bool isOneTimeBuyDiamond = false;
    public bool IsPlay5DayGachaSkill = false;
    public bool IsPlayGachaCampaign = false;
    public ContextEnum backScene;
    public AppData.UserArea RecommendArea;
    public bool IsShowWarningPenlty = false;
    public bool IsShowBannedPenlty = false;
    public bool IsShowChallengeMissonDetail = false;
    public bool ShowNextMission = true;
    public bool ShowNextMissionMonsterBox = true;
    public bool ShowPvPMission = true;
    public bool ShowGuerrillaMission = true;
    public bool ShowNextMissionEvolution = true;
    public bool ShowNextMissionFusion = true;
    public bool ShowNextMissionRental = true;
    public bool ShowNextMissionSellMonster = true;
    public bool ShowNextMissionRebirth = true;
    public bool ShowNextMissionInviteFriend = true;
    public bool ShowNextMissionExchangeRareMedal = true;
    public bool ShowPopUpAutoTeamIntro = true;
    public bool IsShowContinuePassBonus = true;
    public bool isShowHelperAndRequest = true;
    public bool isShowNewsDialog = true;
    public bool isShowForceAlready = true;
    public string ResumeTransactionId = string.Empty;
    public string ResumeTransactionReceipt = string.Empty;
    public string Event_Init_Name = string.Empty;

    private PassParamsSingleRetry _passParamsSingleRetry = null;
    private PassParamsMultiRetry _passParamsMultiRetry = null;
    public PassParamsSingleRetry PassParamsSingleRetry
    {
        get
        {
            if (_passParamsSingleRetry == null)
            {
                if (!string.IsNullOrEmpty(SF.Get<UserPreferenceService>().GetString("PassParamsSingleRetry")))
                {
                    _passParamsSingleRetry = new PassParamsSingleRetry();
                    _passParamsSingleRetry.Deserialize(SF.Get<UserPreferenceService>().GetString("PassParamsSingleRetry"));
                }
            }

            return _passParamsSingleRetry;
        }

        set
        {
            if (isRetry)
            {
                return;
            }
            _passParamsSingleRetry = value;
            SF.Get<UserPreferenceService>().SetString("PassParamsSingleRetry", _passParamsSingleRetry != null ? _passParamsSingleRetry.Serialize() : string.Empty);
            if (_passParamsSingleRetry != null)
            {
                PassParamsMultiRetry = null;
            }
        }
    }
    public PassParamsMultiRetry PassParamsMultiRetry
    {
        get
        {
            if (_passParamsMultiRetry == null)
            {
                if (!string.IsNullOrEmpty(SF.Get<UserPreferenceService>().GetString("PassParamsMultiRetry")))
                {
                    _passParamsMultiRetry = new PassParamsMultiRetry();
                    _passParamsMultiRetry.Deserialize(SF.Get<UserPreferenceService>().GetString("PassParamsMultiRetry"));
                }
            }

            return _passParamsMultiRetry;
        }

        set
        {
            if (isRetry)
            {
                return;
            }
            _passParamsMultiRetry = value;
            SF.Get<UserPreferenceService>().SetString("PassParamsMultiRetry", _passParamsMultiRetry != null ? _passParamsMultiRetry.Serialize() : string.Empty);
            if (_passParamsMultiRetry != null)
            {
                PassParamsSingleRetry = null;
            }
        }
    }

    public ContextEnum QuestScene;

    public bool isRetry = false;
    private RoomSetting _roomSetting = null;
    public RoomSetting RoomSetting
    {
        get
        {
            if (_roomSetting == null)
            {
                string roomSettingJson = SF.Get<UserPreferenceService>().GetString("RoomSettingRetry");
                if (!string.IsNullOrEmpty(roomSettingJson))
                {
                    _roomSetting = new RoomSetting("LV");
                    _roomSetting.Deserialize(roomSettingJson);
                }
            }
            return _roomSetting;
        }
        set
        {
            if (isRetry)
            {
                return;
            }
            _roomSetting = value;
            SF.Get<UserPreferenceService>().SetString("RoomSettingRetry", _roomSetting != null ? _roomSetting.Serialize() : string.Empty);
        }
    }
    #endregion

    public bool IsBackToAwakeInResult = false;
    public List<AwakeResultAction> listAwakeResultAction;
    public int ItemChange = 0;
    public ContextEnum BackFromGachaResult;
    public MissionViewModel.MissionPageStatus CurPageStatus;
    void Awake()
    {
    }
    public void CheckNameEventInit()
    {
        
        if (VersionControl.IsApplyPushMissionV2)
        {
            AppData.UserMonster userMonster = SF.Get<UserInfoService>().FindOne().InitUserMonster;
            if (userMonster != null)
            {
                var init_resource = SF.Get<MasterAppSettingService>().GetConfig<AppData.CommonResource>().InitMonsterResourceList;
                for (int i = 0; i < init_resource.Count; i++)
                {
                    if (userMonster.MonsterEvoReceive != null && init_resource[i].MonsterId.Equals(userMonster.MonsterEvoReceive.Id) || init_resource[i].MonsterId.Equals(userMonster.MonsterId))
                    {
                        if (!string.IsNullOrEmpty(init_resource[i].Title))
                        {
                            Event_Init_Name = init_resource[i].Title;
                            break;
                        }
                    }
                }
            }
        }
    }
    public void CheckResumeBuyOneTime(AppData.MasterDiamondPackage _diamondPackage, AppData.UserDiamondReceipt receipt)
    {
        UserPreferenceService _userPreferenceService = SF.Get<UserPreferenceService>();
        PopupShopService _PopupService = SF.Get<PopupShopService>();
        AppData.MasterOneTimeShop masterOneTimeShop;
        string shopId = string.Empty;
        Logger.Log("Retry one time");
        AppData.MasterOneTimeShop data = SF.Get<ShopService>().GetOneTimeByMasterPackage(_diamondPackage.Id);
        if (data != null)
        {
            masterOneTimeShop = data;
        }
        else
        {
            shopId = _userPreferenceService.GetString(GameDefine.ONE_TIME_PACKAGE_ID + _diamondPackage.Id);
            masterOneTimeShop = _PopupService.FindMasterById(shopId);
        }

        if (masterOneTimeShop != null)
        {
            GachaService _gachaService = SF.Get<GachaService>();
            Logger.Log("Retry package one time: " + masterOneTimeShop.Id);
            _PopupService.CompleteOneTimeShop(masterOneTimeShop.Id, _diamondPackage.Id);
            if (masterOneTimeShop.PackageType == PackageType.GACHA)
            {
                string gachaId = _userPreferenceService.GetString(GameDefine.GACHA_PACKAGE_ID + _diamondPackage.Id);
                AppData.MasterGacha masterGacha = _gachaService.FindById(gachaId);
                if (masterGacha != null)
                {
                    GachaService.PlayGachaResult result = _gachaService.PlayGacha(masterGacha.Id, 1, false, masterOneTimeShop.Id, _diamondPackage.Id);
                    AniGachaType animationGachaType = AniGachaType.MONSTER;
                    if (masterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
                    {
                        animationGachaType = AniGachaType.SKILL;
                    }
                    else if (masterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
                    {
                        animationGachaType = AniGachaType.FRIEND;
                    }
                    if (result.result != BusinessResult.FAIL)
                    {
                        isOneTimeBuyDiamond = true;
                        SceneManager.Instance.OnSwitchStateAction = null;
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, result.userMonsterLst, result.userSkillJewelLst, 1, masterGacha.Id, animationGachaType, masterGacha, result.ListUserMaterialGacha());
                        AppData.UserAchievementWrapper Achievement = SF.Get<AchievementService>().FindOne();
                        int DiamondBought = (int)(long)SF.Get<UserInfoService>().FindOne().DiamondBought;
                        //Tracking analytic
                        Int32 transactionDiamondBought = 0;
                        Int32 totalCumulativeReal = 0;
                        if (Achievement != null)
                        {
                            transactionDiamondBought = Achievement.TransactionDiamondBought;
                            totalCumulativeReal = Achievement.TotalCumulativeReal;
                        }

#if UNITY_EDITOR || !(UNITY_IPHONE || UNITY_ANDROID)
                        GarveTec.TransactionBuilder.TransactionServer transactionServer = GarveTec.TransactionBuilder.TransactionServer.DUMMY;
#elif UNITY_IPHONE
                        GarveTec.TransactionBuilder.TransactionServer transactionServer = GarveTec.TransactionBuilder.TransactionServer.APPLE;

#elif UNITY_ANDROID
                        GarveTec.TransactionBuilder.TransactionServer transactionServer = GarveTec.TransactionBuilder.TransactionServer.GOOGLE;
#endif
                        GarveTec.TransactionBuilder transactionLogBuilder = new GarveTec.TransactionBuilder();
                        transactionLogBuilder.SetNeedCount(true);
                        transactionLogBuilder.SetTransactionId(ResumeTransactionId)
                                            .SetTransactionReceipt(ResumeTransactionReceipt)
                                            .SetTransactionServer(transactionServer)
                                            .SetRealCurrencyType("JPY")
                                            .SetAffiliation("POPUP")
                                            .SetRealCurrencyNum(_diamondPackage.Price)
                                            .SetPackageId(_diamondPackage.PackageCode)
                                            .SetRealCurrencyLastCumulativeNum(totalCumulativeReal)
                                            .AppendItem(new GarveTec.TransactionBuilder.Item(_diamondPackage.Id, DiamondPackageTypeEnum.ONE_TIME.ToString(), _diamondPackage.Title, 1))
                                            .AppendItem(new GarveTec.TransactionBuilder.Item(masterGacha.Id, masterGacha.GachaType.ToString(), masterGacha.Title, 1))
                                            .AppendVirtualCurrency(new GarveTec.TransactionBuilder.Currency(EntityTypeEnum.DIAMOND_BOUGHT.ToString(), DiamondBought, transactionDiamondBought, _diamondPackage.Diamond))
                                            .SetVerifySuccessTime(SF.Get<ShopService>().ServerVerifyTime(ResumeTransactionId));
                        GarveTec.LANBETOLog.LogEvent(transactionLogBuilder);
                        if (Achievement != null)
                        {
                            Achievement.TotalCumulativeReal += _diamondPackage.Price;
                            Achievement.TransactionDiamondBought += _diamondPackage.Diamond;
                        }
                    }
                    else
                    {
                        SceneManager.Instance.OnSwitchStateAction = null;
                        Run.ShowMsgError("One Time Gacha --", string.Format("Id: {0} -- Type: {1} -- Error msg: {2}", masterGacha.Id, result.result, result.errorMessage));
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                    }
                }
                else
                {
                    Logger.Log("Back to mypage 1");
                    SceneManager.Instance.OnSwitchStateAction = null;
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                }
            }
            else
            {
                //diamond
                AppData.UserAchievementWrapper Achievement = SF.Get<AchievementService>().FindOne();
                Int32 DiamondBought = ((int)(long)SF.Get<UserInfoService>().FindOne().DiamondBought) - _diamondPackage.Diamond;
                //Tracking analytic
                Int32 transactionDiamondBought = 0;
                Int32 totalCumulativeReal = 0;
                if (Achievement != null)
                {
                    transactionDiamondBought = Achievement.TransactionDiamondBought;
                    totalCumulativeReal = Achievement.TotalCumulativeReal;
                }

#if UNITY_EDITOR || !(UNITY_IPHONE || UNITY_ANDROID)
                GarveTec.TransactionBuilder.TransactionServer transactionServer = GarveTec.TransactionBuilder.TransactionServer.DUMMY;
#elif UNITY_IPHONE
                GarveTec.TransactionBuilder.TransactionServer transactionServer = GarveTec.TransactionBuilder.TransactionServer.APPLE;

#elif UNITY_ANDROID
                GarveTec.TransactionBuilder.TransactionServer transactionServer = GarveTec.TransactionBuilder.TransactionServer.GOOGLE;
#endif
                GarveTec.TransactionBuilder transactionLogBuilder = new GarveTec.TransactionBuilder();
                transactionLogBuilder.SetNeedCount(true);
                transactionLogBuilder.SetTransactionId(ResumeTransactionId)
                                    .SetTransactionReceipt(ResumeTransactionReceipt)
                                    .SetTransactionServer(transactionServer)
                                    .SetRealCurrencyType("JPY")
                                    .SetAffiliation("POPUP")
                                    .SetRealCurrencyNum(_diamondPackage.Price)
                                    .SetPackageId(_diamondPackage.PackageCode)
                                    .SetRealCurrencyLastCumulativeNum(totalCumulativeReal)
                                    .AppendItem(new GarveTec.TransactionBuilder.Item(_diamondPackage.Id, DiamondPackageTypeEnum.ONE_TIME.ToString(), _diamondPackage.Title, 1))
                                    .AppendVirtualCurrency(new GarveTec.TransactionBuilder.Currency(EntityTypeEnum.DIAMOND_BOUGHT.ToString(), DiamondBought, transactionDiamondBought, _diamondPackage.Diamond))
                                    .SetVerifySuccessTime(SF.Get<ShopService>().ServerVerifyTime(ResumeTransactionId));
                GarveTec.LANBETOLog.LogEvent(transactionLogBuilder);
                if (Achievement != null)
                {
                    Achievement.TotalCumulativeReal += _diamondPackage.Price;
                    Achievement.TransactionDiamondBought += _diamondPackage.Diamond;
                }
                Logger.Log("Back to mypage 2");
                SceneManager.Instance.OnSwitchStateAction = null;
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }
        }
        else
        {
            Logger.Log("Back to mypage 3");
            SceneManager.Instance.OnSwitchStateAction = null;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }
        ResumeTransactionId = string.Empty;
        ResumeTransactionReceipt = string.Empty;
        if (receipt != null)
        {
            receipt.Status = AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
            SF.Get<ShopService>().UpdateReceipt(receipt);
        }
    }
    public void CheckResumeBuySpecialShop(AppData.MasterDiamondPackage _diamondPackage, AppData.UserDiamondReceipt receipt)
    {
        UserPreferenceService _userPreferenceService = SF.Get<UserPreferenceService>();
        SpecialShopService _specialShopService = SF.Get<SpecialShopService>();

        string userSpecialShopId = _userPreferenceService.GetString(GameDefine.SPECIAL_SHOP_PACKAGE_ID + _diamondPackage.Id);
        Logger.Log("Retry package special shop: " + userSpecialShopId);
        AppData.UserSpecialShop userSpecialShop = _specialShopService.FindById(userSpecialShopId);

        if (userSpecialShop != null)
        {
            AppData.MasterSpecialShop masterSpecialShop = userSpecialShop.MasterSpecialShop;

            if (masterSpecialShop != null)
            {
                bool isNewbieGacha = false;

                if (masterSpecialShop.GoodsType == GoodsTypeEnum.GACHA_NEWBIE)
                {
                    isNewbieGacha = true;
                }

                SpecialShopService.BuySpecialShopResult buySpecialShopResult = _specialShopService.OnBuySpecialShopSuccess(masterSpecialShop, _diamondPackage, ResumeTransactionId, ResumeTransactionReceipt, isNewbieGacha);
                _userPreferenceService.SetString(GameDefine.SPECIAL_SHOP_PACKAGE_ID + _diamondPackage.Id, string.Empty);

                if (buySpecialShopResult.result == BusinessResult.SUCCESS)
                {
                    SceneManager.Instance.OnSwitchStateAction = null;

                    if (masterSpecialShop.GoodsType == GoodsTypeEnum.ITEM)
                    {
                        SceneManager.Instance.OnSwitchStateAction = null;
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                    }
                    else if (masterSpecialShop.GoodsType == GoodsTypeEnum.GACHA || masterSpecialShop.GoodsType == GoodsTypeEnum.GACHA_NEWBIE)
                    {
                        if (masterSpecialShop.IsSkipAnimeGacha == false)
                        {
                            AniGachaType animationGachaType = AniGachaType.MONSTER;
                            SceneManager.Instance.OnSwitchStateAction = null;
                            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, buySpecialShopResult.lstUserMonster, buySpecialShopResult.lstUserSkillJewel, 0, string.Empty, animationGachaType, null, buySpecialShopResult.ListUserMaterialGacha());
                        }
                        else
                        {
                            AniGachaType animationGachaType = AniGachaType.MONSTER;
                            SceneManager.Instance.OnSwitchStateAction = null;
                            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHA_RESULT, buySpecialShopResult.lstUserMonster, buySpecialShopResult.lstUserSkillJewel, 0, string.Empty, animationGachaType, null, buySpecialShopResult.ListUserMaterialGacha());
                        }
                    }
                    else
                    {
                        SceneManager.Instance.OnSwitchStateAction = null;
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                    }
                }
                else
                {
                    SceneManager.Instance.OnSwitchStateAction = null;
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                }
            }
            else
            {
                SceneManager.Instance.OnSwitchStateAction = null;
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }

        }
        else
        {
            SceneManager.Instance.OnSwitchStateAction = null;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }
        ResumeTransactionId = string.Empty;
        ResumeTransactionReceipt = string.Empty;
        if (receipt != null)
        {
            receipt.Status = AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
            SF.Get<ShopService>().UpdateReceipt(receipt);
        }
    }
    public void ResumeCampaignGacha(AppData.MasterDiamondPackage _diamondPackage, AppData.UserDiamondReceipt receipt)
    {
        string campaignGachaId = SF.Get<UserPreferenceService>().GetString(GameDefine.CAMPAIGN_PACKAGE + _diamondPackage.Id);
        if (string.IsNullOrEmpty(campaignGachaId))
        {
            SceneManager.Instance.OnSwitchStateAction = null;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }
        else
        {
            AppData.UserGachaCampaign originalItem = null;
            if (_diamondPackage != null && _diamondPackage.DiamondPackageType == DiamondPackageTypeEnum.GACHA_CAMPAIGN_MONSTER)
            {
                originalItem = CRUDFactory.GetCRUDByModel<AppData.UserGachaCampaign>().FindById(campaignGachaId) as AppData.UserGachaCampaign;
            }
            else if (_diamondPackage != null && _diamondPackage.DiamondPackageType == DiamondPackageTypeEnum.GACHA_CAMPAIGN_SKILL)
            {
                originalItem = CRUDFactory.GetCRUDByModel<AppData.UserGachaCampaign>().FindById(campaignGachaId) as AppData.UserGachaCampaign;
            }

            if (originalItem != null)
            {
                GachaCampaignService.GachaCampaignResult buyResult = SF.Get<GachaCampaignService>().OnBuyGachaCampaignSuccess(originalItem, originalItem.MasterGachaCampaign.DiamondPackage, ResumeTransactionId, ResumeTransactionReceipt);
                if (buyResult.result == BusinessResult.SUCCESS)
                {
                    Instance.IsPlayGachaCampaign = true;
                    Instance.backScene = ContextEnum.SCENE_MYPAGE;
                    if (originalItem.MasterGachaCampaign.GachaCampaignType == GachaCampaignTypeEnum.GACHA_MONSTER_BATCH)
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, buyResult.lstUserMonster, buyResult.lstUserSkillJewel, 0, string.Empty, AniGachaType.MONSTER, null, buyResult.ListUserMaterialGacha());
                    }
                    if (originalItem.MasterGachaCampaign.GachaCampaignType == GachaCampaignTypeEnum.GACHA_SKILL_BATCH)
                    {
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, buyResult.lstUserMonster, buyResult.lstUserSkillJewel, 0, string.Empty, AniGachaType.SKILL, null, buyResult.ListUserMaterialGacha());
                    }
                }
                else
                {
                    SceneManager.Instance.OnSwitchStateAction = null;
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                }
            }
            else
            {
                SceneManager.Instance.OnSwitchStateAction = null;
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }
        }
        ResumeTransactionId = string.Empty;
        ResumeTransactionReceipt = string.Empty;
        if (receipt != null)
        {
            receipt.Status = AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
            SF.Get<ShopService>().UpdateReceipt(receipt);
        }
    }
    public void CheckResumeBuyPass(AppData.MasterDiamondPackage package, string transactionId, string receptId)
    {
        PassBonusService passService = SF.Get<PassBonusService>();
        AppData.MasterPassBonus masterPass = passService.GetShopPackagePassBonus();
        if (masterPass != null)
        {
            AppData.UserPassBonus userPass = passService.GetUserPassBonus();

            if (userPass != null)
            {
                bool isMultiGacha = passService.IsHaveContinueReward();
                if (package.PackageCode == masterPass.DiamondPackage.PackageCode)
                {
                    passService.BuyPassBonus(transactionId, receptId, MonpassPackageChoice.SINGLE, isMultiGacha,true);
                }else
                {
                    passService.BuyPassBonus(transactionId, receptId, MonpassPackageChoice.DOUBLE, isMultiGacha,true);
                }
            }
        }
    }

    public void ResumeGachaStepUp(AppData.MasterDiamondPackage _diamondPackage, AppData.UserDiamondReceipt receipt)
    {
        string gachaStepId = SF.Get<UserPreferenceService>().GetString(GameDefine.GACHA_STEP_UP + _diamondPackage.Id);
        AppData.UserGachaStepUp userGachaStepUp = SF.Get<GachaStepUpService>().FindById(gachaStepId);
        if (userGachaStepUp != null)
        {
            AppData.MasterGacha gacha = userGachaStepUp.GetGachaStep(userGachaStepUp.CurrentStep);
            string isGachaStepBack = SF.Get<UserPreferenceService>().GetString("GACHA_STEP_UP_BACK");
            if (gacha != null)
            {
                GachaStepUpService.BuyGachaStepUpResult buyGachaStepUpResult = SF.Get<GachaStepUpService>().BuyGachaStepUpSuccess(userGachaStepUp, gacha, null, gacha.DiamondPackage, receipt.IdOfPurchase, receipt.Receipt);

                if (buyGachaStepUpResult.result == BusinessResult.SUCCESS)
                {
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_ANIMATION_GACHA, buyGachaStepUpResult.lstUserMonster, buyGachaStepUpResult.lstUserSkillJewel, gacha.BatchQuantity, isGachaStepBack, gacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA ? AniGachaType.MONSTER : AniGachaType.SKILL, gacha, new List<AppData.UserMaterial>());
                }
                else
                {
                    SceneManager.Instance.OnSwitchStateAction = null;
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
                }
            }
            else
            {
                SceneManager.Instance.OnSwitchStateAction = null;
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
            }
        }
        else
        {
            SceneManager.Instance.OnSwitchStateAction = null;
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        }
        ResumeTransactionId = string.Empty;
        ResumeTransactionReceipt = string.Empty;
        if (receipt != null)
        {
            receipt.Status = AppData.UserDiamondReceiptStatus.UserDiamondReceiptStatusCompleted;
            SF.Get<ShopService>().UpdateReceipt(receipt);
        }
    }
    public void CheckShowAction()
    {
        if (CheckHaveActionAwakeResult())
        {
            listAwakeResultAction[0].IsShowAction = true;
        }
    }

    public void CompleteAction()
    {
        if (CheckHaveActionAwakeResult())
        {
            if (listAwakeResultAction[0].ListUnlockSkill != null && listAwakeResultAction[0].ListUnlockSkill.Count > 0)
            {
                listAwakeResultAction[0].ListUnlockSkill.RemoveAt(0);
            }
            if (listAwakeResultAction[0].ListUnlockSkill == null || listAwakeResultAction[0].ListUnlockSkill.Count == 0)
            {
                listAwakeResultAction.RemoveAt(0);
            }
        }
    }

    public void CreateAction(AwakeResultAction AwakeResultAction)
    {
        if (listAwakeResultAction == null)
        {
            listAwakeResultAction = new List<AwakeResultAction>();
        }
        listAwakeResultAction.Add(AwakeResultAction);
    }

    public bool CheckHaveActionAwakeResult()
    {
        if (listAwakeResultAction != null && listAwakeResultAction.Count > 0)
            return true;
        return false;
    }

    public AwakeResultAction GetCurrentAction()
    {
        return listAwakeResultAction[0];
    }

    public void ClearCacheAwake()
    {
        if (listAwakeResultAction != null && listAwakeResultAction.Count > 0)
        {
            listAwakeResultAction = new List<AwakeResultAction>();
        }
    }

}
