/*
 * Draws random monsters, skill jewels and materials from master gacha data, charges the player,
 * stores the rewards and writes analytics and action logs. The public entry points PlayGacha,
 * PlayFreeGacha, PlayDiscountGacha and PlayGachaTutorial check the request first, then hand off to
 * TurnFriendGacha or TurnRareGacha. These pick items in two weighted steps: a box from the gacha's
 * box list, then an item from that box. Rare draws may swap in a first-time or guaranteed item and
 * update guarantee points; all results are then saved between StorageHelper.Begin and Commit, with
 * UpdateUserInfo spending currency and logging at the end. Listing helpers decide which gachas the
 * shop shows, when the next free slot opens and what a discounted draw costs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using AppData;
using BriteLix;
using UnityEngine;

/// <summary>
/// Holds the master gacha repository in DB, inherited from the base class, plus the repositories
/// and services resolved in Init. Apart from these, the only per-instance state is the mission
/// captured by Validate.
/// </summary>
public class GachaService : DomainService<MasterGacha>, IService
{

	#region property
	/// <summary>
	/// Lower bound of every weighted draw. Draws run from 1 up to the cumulative total, so the
	/// first entry covers 1 to its own weight. Example: weights 30 and 70 give keys 30 and 100;
	/// draws 1-30 pick the first item and 31-100 the second.
	/// </summary>
	public static readonly int MIN_BOX = 1;
	public static readonly int MAX_BOX_EXCLUDE = 101;
    /// <summary>
    /// Repositories and services below are filled once in Init and shared by every draw this
    /// instance runs.
    /// </summary>
    private CRUD<UserInfo> userInfoCrud;
    private CRUD<MasterGachaBox> gachaBoxCrud;
    private CRUD<UserMonster> userMonsterCrud;
    private CRUD<MasterMonster> masterMonsterCrud;
    private CRUD<MasterSkillJewel> masterSkillJewelCrud;
    private CRUD<MasterMaterial> masterMaterialCrud;
    private UserMonsterCollectionService userMonsterCollectionService;
    private UserSkillJewelCollectionService userSkillJewelCollectionService;
    private DimensionService dimensionService;
    /// <summary>
    /// Looked up through SF on every access instead of being stored in Init like the other
    /// services.
    /// </summary>
    private GachaStepUpService gachaStepUpService
    {
        get
        {
            return SF.Get<GachaStepUpService>();
        }
    }
    /// <summary>
    /// Ten-pull threshold. It gates recording of the one-time five-star flag in TurnRareGacha and
    /// the first-time five-star swap in Process5StarMonster, and caps the third value GetMinMaxTurn
    /// returns for friend gachas.
    /// </summary>
    private const int BATCH_10 = 10;
    /// <summary>
    /// Set by Validate from the mission pushed for the gacha scene; Validate reads it to let
    /// mission 10 play without enough diamonds.
    /// </summary>
    private MasterMission mission;
    public static bool isFirstReceived5Star;
    #endregion //property

    /// <summary>
    /// Resolves all dependencies right away, so the service can draw as soon as it is constructed.
    /// </summary>
    public GachaService()
    {
        Init();
    }


    /// <summary>
    /// Looks up every repository and service the draws use. After this runs, the fields keep these
    /// objects until Init is called again.
    /// </summary>
    public void Init()
	{
		DB = CRUDFactory.GetCRUDByModel<MasterGacha>();
        userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        gachaBoxCrud = CRUDFactory.GetCRUDByModel<MasterGachaBox>();
        userMonsterCrud = CRUDFactory.GetCRUDByModel<UserMonster>();
        masterMonsterCrud = CRUDFactory.GetCRUDByModel<MasterMonster>();
        masterSkillJewelCrud = CRUDFactory.GetCRUDByModel<MasterSkillJewel>();
        masterMaterialCrud = CRUDFactory.GetCRUDByModel<MasterMaterial>();
        userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
        userSkillJewelCollectionService = SF.Get<UserSkillJewelCollectionService>();
        dimensionService = SF.Get<DimensionService>();
    }

    /// <summary>
    /// Returns the discounted single-draw price, or -1 when no discount applies. Only
    /// RARE_MONSTER_GACHA entries with a discount type other than NONE qualify. A player with no
    /// UserGacha record for this gacha gets the discount price. With a record, FIRST_TIME_ONLY
    /// gives -1 and DAILY gives the discount once ResetDay whole days have passed. Any other
    /// discount type falls through to -1. A currentTime of 0 means the current time.
    /// </summary>
    public int GetDiscountPrice(string masterGachaId, long currentTime = 0)
    {
        int discountPrice = -1;
        var gacha = DB.FindByIdFromDB(masterGachaId);
        if(gacha != null && gacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA && gacha.DiscountType != DiscountTypeEnum.NONE)
        {
            // UpdateUserInfo creates this record when a discounted monster draw is made, which is
            // why FIRST_TIME_ONLY returns -1 from then on.
            var userGacha = CRUDFactory.GetCRUDByModel<UserGacha>().FindById(masterGachaId);
            if(userGacha == null)
            {
                //new user
                return gacha.DiscountPrice;
            }
            switch(gacha.DiscountType)
            {
            case DiscountTypeEnum.FIRST_TIME_ONLY:
                return discountPrice;
            case DiscountTypeEnum.DAILY:
                if(currentTime == 0)
                {
                    currentTime = TimeHelper.CurrentTimeStamp();
                }
                // Both timestamps are cut to the start of their day, so this counts calendar days
                // rather than 24-hour spans. Example: last play at 23:00 yesterday, now 01:00
                // today, ResetDay 1: the difference is one day, so the discount is offered again.
                long currentDate = TimeHelper.BeginDayTimeStamp(currentTime);
                long lastGachaDate = TimeHelper.BeginDayTimeStamp(userGacha.LastPlayGacha);
                if((currentDate - lastGachaDate) / TimeHelper.MILISECOND_IN_DAY >= gacha.ResetDay)
                {
                    discountPrice = gacha.DiscountPrice;
                }
                return discountPrice;
            }
        }
        return discountPrice;
    }

    /// <summary>
    /// Multi-skill gachas inside their time window, lowest Priority first.
    /// </summary>
    public List<MasterGacha> GetMultiSkillGacha()
    {
        return DB.GetListAll().Where(s => s.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA && TimeFilter(s.StartDate, s.EndDate)).OrderBy(s => s.Priority).ToList();
    }

    /// <summary>
    /// Builds the list of gacha cards for the shop. In tutorial mode it returns three copies of the
    /// tutorial gacha. Otherwise it filters master data by user and time, adds synthetic
    /// multi-skill and campaign entries, sorts them and moves a card with a background to the
    /// front. Returns null when no gacha passes IsValidateOk.
    /// </summary>
    public List<MasterGacha> GetAllGachaAvailable(bool tutorial = false, bool isSceneGacha = false)
    {
        if (tutorial)
        {
            List<MasterGacha> result = new List<MasterGacha>();

            var crud = CRUDFactory.GetCRUDByModel<MasterGacha>();
            // Fixed id 99999 is the tutorial gacha; TurnRareGacha checks the same id to put the
            // drawn monster into the team.
            var tutorialGacha = crud.FindById("99999");

            result.Add(tutorialGacha);

            // The copies come from a Serialize/Deserialize round trip and get image-off ids 1 and
            // 2, so three cards are shown from one master record.
            MasterGacha tutorialGacha1 = new MasterGacha();
            tutorialGacha1.Deserialize(tutorialGacha.Serialize());
            tutorialGacha1.SetImageOffId("1");
            result.Add(tutorialGacha1);

            MasterGacha tutorialGacha2 = new MasterGacha();
            tutorialGacha2.Deserialize(tutorialGacha.Serialize());
            tutorialGacha2.SetImageOffId("2");
            result.Add(tutorialGacha2);

            return result;
        }
        else
        {
            // IsValidateOk drops gachas the user filter rejects, gachas bought up to their limit
            // and step-up gachas that fail validation. If none survive, listGachaAvailable stays
            // null and null is returned.
            var allGacha = DB.GetListAll().Where(s => IsValidateOk(s)  ).ToList();
            List<MasterGacha> listGachaAvailable = null;
            if (allGacha.Any())
            {
                // Gachas shown through other routes are left out here: rare medal, multi-skill,
                // special shop, campaign, ticket, popup and step-up, plus any gacha outside its
                // time window.
                var availableGachaList = allGacha.Where(masterGacha => masterGacha.GachaType != GachaTypeEnum.RARE_MEDAL && masterGacha.GachaType != GachaTypeEnum.MULTI_SKILL_GACHA &&
                                                                       masterGacha.IsForSpecialShop == false && masterGacha.IsForGachaCampaign == false &&
                                                                       masterGacha.IsForTicket == false && TimeFilter(masterGacha.StartDate, masterGacha.EndDate) && masterGacha.IsPopupGacha == false && masterGacha.FeatureType != FeatureTypeEnum.STEP_UP).ToList();

                // Multi-skill gachas excluded above come back as one combined entry filled by
                // GetMutliSkillGacha. It is added only while in its time window and when both
                // image ids are set.
                MasterGacha multiSkillGacha = new MasterGacha();
                multiSkillGacha.GetMutliSkillGacha();
                if (TimeFilter(multiSkillGacha.StartDate, multiSkillGacha.EndDate) && !string.IsNullOrEmpty(multiSkillGacha.ImageId) && !string.IsNullOrEmpty(multiSkillGacha.ImageOffId))
                {
                    availableGachaList.Add(multiSkillGacha);
                }

                UserGachaCampaign userMonsterGachaCampaign = null;
                UserGachaCampaign userSkillGachaCampaign = null;
                // Campaign cards are built only for the gacha scene. Otherwise both campaigns stay
                // null and no campaign card is added.
                if (isSceneGacha)
                {
                    userMonsterGachaCampaign = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_MONSTER_BATCH, GachaShowTypeEnum.GACHA);
                    userSkillGachaCampaign = SF.Get<GachaCampaignService>().GetActiveGachaCampaign(GachaCampaignTypeEnum.GACHA_SKILL_BATCH, GachaShowTypeEnum.GACHA);
                }

                MasterGacha monsterMasterGacha = new MasterGacha();
                if (userMonsterGachaCampaign != null && userMonsterGachaCampaign.MasterGachaCampaign != null)
                {
                    monsterMasterGacha.GetCampaignGacha(userMonsterGachaCampaign.MasterGachaCampaign);
                    availableGachaList.Add(monsterMasterGacha);
                }

                MasterGacha skillMasterGacha = new MasterGacha();
                if (userSkillGachaCampaign != null && userSkillGachaCampaign.MasterGachaCampaign != null)
                {
                    skillMasterGacha.GetCampaignGacha(userSkillGachaCampaign.MasterGachaCampaign);
                    availableGachaList.Add(skillMasterGacha);
                }

                // Sorted by Priority ascending, then by numeric id descending. Example: two gachas
                // with equal priority and ids 12 and 7 are ordered 12, then 7.
                listGachaAvailable = availableGachaList.OrderBy(masterGacha => masterGacha.Priority).ThenByDescending(masterGacha => PrimitiveHelper.StringToInt(masterGacha.GetId())).ToList();
            }

            // Errors raised while reordering are logged, and the list is returned as it stands at
            // that point.
            try
            {
                // When the first card has no background, the first card that has one moves to the
                // front and the others keep their order. Example: [A, B with background, C]
                // becomes [B, A, C].
                if (listGachaAvailable != null && listGachaAvailable.Count > 0 && listGachaAvailable[0].MasterGachaBackground == null)
                {
                    MasterGacha masterGachaBG = null;
                    for (int i = 0; i < listGachaAvailable.Count; i++)
                    {
                        if (listGachaAvailable[i].MasterGachaBackground != null)
                        {
                            masterGachaBG = listGachaAvailable[i];
                            listGachaAvailable.RemoveAt(i);
                            break;
                        }
                    }

                    if (masterGachaBG != null)
                    {
                        listGachaAvailable.Insert(0, masterGachaBG);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Log(e.Message);
            }
            return listGachaAvailable;
        }
    }

    /// <summary>
    /// Decides whether the current user may see a gacha. It checks the user filter, then the
    /// purchase limit (skipped for INFINITY), then step-up validation for GACHA_STEPUP gachas.
    /// </summary>
    private bool IsValidateOk(MasterGacha gacha)
    {
        var userFilterService = SF.Get<UserFilterService>();

        if (userFilterService.CheckValidUser(gacha.UserFilterList) == false)
        {
            return false;
        }
        else
        {
            if (gacha.LimitBuyType != LimitBuyTypeEnum.INFINITY)
            {
                var crud = CRUDFactory.GetCRUDByModel<UserGacha>();
                var userGacha = crud.FindById(gacha.Id);
                // Having no UserGacha record counts as never bought. Example: LimitBuyTime 1 and
                // BuyTime 1 hides the gacha.
                if (userGacha != null && userGacha.BuyTime >= gacha.LimitBuyTime)
                {
                    return false;
                }
            }
        }
        if (gacha.GachaType == GachaTypeEnum.GACHA_STEPUP && SF.Get<GachaStepUpService>().ValidateGachaStepUp(gacha.UserGachaStepUp).result == BusinessResult.FAIL)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A start or end of zero or less means the gacha has no window and always passes; otherwise
    /// TimeHelper.InDate decides.
    /// </summary>
    private bool TimeFilter(long startTime, long endTime)
    {
        if (startTime <= 0 || endTime <= 0)
        {
            return true;
        }
        return TimeHelper.InDate(startTime, endTime);
    }

    #region playGacha discount
    /// <summary>
    /// Plays a discounted single draw of a RARE_MONSTER_GACHA without going through Validate. It
    /// checks the type, the time window, that a discount applies now and that the user has enough
    /// diamonds, then runs TurnRareGacha with the same currentTime. Only one turn is handled; any
    /// other count returns the FAIL result without an error code.
    /// </summary>
    public PlayGachaResult PlayDiscountGacha(string masterGachaId, int numberOfTurnGacha = 1, long currentTime = 0)
    {
        var result = new PlayGachaResult();
        result.result = BusinessResult.FAIL;
        
        var masterGacha = DB.FindByIdFromDB(masterGachaId);
        if(masterGacha == null || masterGacha.GachaType != GachaTypeEnum.RARE_MONSTER_GACHA || masterGacha.DiscountType == DiscountTypeEnum.NONE)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return result;
        }
        // The time is fixed once here, so the window check, the discount lookup and the charge in
        // UpdateUserInfo all use one timestamp; a draw near midnight can't be checked on one day
        // and charged on another.
        if(currentTime == 0)
        {
            currentTime = TimeHelper.CurrentTimeStamp();
        }
        if(!TimeHelper.InDate(masterGacha.StartDate, masterGacha.EndDate, null, currentTime))
        {
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_INVALID;
            result.errorMessage = GameDefine.GACHA_ERR_NOT_AVAILABLE;
            return result;
        }
        if(numberOfTurnGacha == 1){
            int discountPrice = GetDiscountPrice(masterGachaId, currentTime);
            // -1 means no discount applies now, for example a FIRST_TIME_ONLY discount that has
            // already been used.
            if(discountPrice < 0)
            {
                result.errorCode = BusinessResult.ERROR_CODE_GACHA_INVALID;
                result.errorMessage = GameDefine.GACHA_ERR_NOT_AVAILABLE;
                return result;
            }
            // The diamond check happens here because this path skips Validate.
            var userInfo = userInfoCrud.FindOneFromDB();
            if(userInfo == null || userInfo.Diamond < discountPrice)
            {
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
                result.errorMessage = GameDefine.GACHA_ERR;
                return result;
            }
            //turn gacha
            TurnRareGacha(masterGacha, numberOfTurnGacha, result, false, string.Empty, string.Empty, false, false, null, currentTime);
            result.result = BusinessResult.SUCCESS;
        }
        return result;
    }
    #endregion

    #region "Play Gacha"

    /// <summary>
    /// Plays one FREE_GACHA draw when the current time slot is open for this user. Free gachas use
    /// the same box-type draw as friend gachas. UpdateUserInfo's FREE_GACHA branch then stamps
    /// LastPlayGacha with currentTime, which IsAvailableFreeGacha reads to close the slot.
    /// </summary>
    public PlayGachaResult PlayFreeGacha(string masterGachaId, long currentTime = 0)
    {
        PlayGachaResult result = new PlayGachaResult();
        result.result = BusinessResult.FAIL;
        var masterGacha = DB.FindByIdFromDB(masterGachaId);
        if (masterGacha == null || masterGacha.GachaType != GachaTypeEnum.FREE_GACHA)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return result;
        }
        if (currentTime == 0)
        {
            currentTime = TimeHelper.CurrentTimeStamp();
        }
        if (!IsAvailableFreeGacha(masterGachaId, currentTime))
        {
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_INVALID;
            result.errorMessage = GameDefine.GACHA_ERR_NOT_AVAILABLE;
            return result;
        }
        //turn gacha
        TurnFriendGacha(masterGacha, 1, result, currentTime);

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// True when any FREE_GACHA in master data can be played now.
    /// </summary>
    public bool IsAvailableFreeGacha()
    {
        var lstGachaFree = DB.GetListAll().Where(s => s.GachaType == GachaTypeEnum.FREE_GACHA);
        return lstGachaFree.Any(s => IsAvailableFreeGacha(s.Id));
    }

    /// <summary>
    /// Returns the StartTime string of the next free slot that begins before the gacha's EndDate,
    /// or an empty string. Slots are times of day; when no slot remains today, the earliest slot is
    /// taken as tomorrow's.
    /// </summary>
    public string NextTimeFreeGacha(string masterGachaId)
    {
        var masterGacha = DB.FindById(masterGachaId);
        if (masterGacha != null && masterGacha.GachaType == GachaTypeEnum.FREE_GACHA)
        {
            if (masterGacha.TimeList != null)
            {
                // Sorted by start time of day so the first match below is the earliest upcoming
                // slot. TimeSpan.Parse needs StartTime in a form it accepts, such as 18:00; other
                // text makes it throw FormatException.
                var sortedTimeList = masterGacha.TimeList.OrderBy(s => TimeSpan.Parse(s.StartTime).TotalSeconds).ToList();
                long currentTimeStamp = TimeHelper.CurrentTimeStamp();
                long beginDateStamp = TimeHelper.BeginDayTimeStamp(currentTimeStamp);
                // First slot starting now or later today; when none remains, the earliest slot of
                // the day is used instead.
                MasterAppSetting.PvpTime pvpTime = sortedTimeList.FirstOrDefault(s => beginDateStamp + TimeSpan.Parse(s.StartTime).TotalMilliseconds >= currentTimeStamp);
                if (pvpTime == null)
                {
                    pvpTime = sortedTimeList.FirstOrDefault();
                }
                if (pvpTime != null)
                {
                    long startTimeStamp = beginDateStamp + (long)TimeSpan.Parse(pvpTime.StartTime).TotalMilliseconds;
                    // Example: slots 12:00 and 18:00 with the time now 19:00. No slot remains
                    // today, so 12:00 is chosen; its timestamp for today is already past, so a day
                    // is added and tomorrow at 12:00 is compared with EndDate.
                    if (startTimeStamp >= currentTimeStamp)
                    {
                        // A slot at or after EndDate is not reported; an EndDate of 0 means the
                        // gacha never ends.
                        if(startTimeStamp < masterGacha.EndDate || masterGacha.EndDate == 0)
                        {
                            return pvpTime.StartTime;
                        }
                    }
                    else
                    {
                        startTimeStamp += TimeHelper.MILISECOND_IN_DAY;
                        if(startTimeStamp < masterGacha.EndDate || masterGacha.EndDate == 0)
                        {
                            return pvpTime.StartTime;
                        }
                    }
                }
            }
        }
        // Reached for unknown or non-free gachas, a null slot list, or a next slot beyond EndDate.
        return string.Empty;
    }

    /// <summary>
    /// True when the gacha is a FREE_GACHA that passes IsValidateOk and its date window,
    /// currentTime falls inside one of its daily slots, and this user has not already played in
    /// that slot today.
    /// </summary>
    public bool IsAvailableFreeGacha(string masterGachaId, long currentTime = 0)
    {
        var masterGacha = DB.FindById(masterGachaId);
        if (masterGacha == null || masterGacha.GachaType != GachaTypeEnum.FREE_GACHA)
        {
            return false;
        }
        if (currentTime == 0)
        {
            currentTime = TimeHelper.CurrentTimeStamp();
        }
        if (!IsValidateOk(masterGacha))
        {
            return false;
        }
        if (!TimeHelper.InDate(masterGacha.StartDate, masterGacha.EndDate, null, currentTime))
        {
            return false;
        }
        if (masterGacha.TimeList == null)
        {
            return false;
        }
        // Slot containing currentTime; outside every slot the free draw is closed.
        MasterAppSetting.PvpTime pvpTime = masterGacha.TimeList.FirstOrDefault(s => TimeHelper.InTime(s.StartTime, s.EndTime, currentTime));
        if (pvpTime == null)
        {
            return false;
        }
        else
        {
            var crud = CRUDFactory.GetCRUDByModel<UserGacha>();
            var gacha = crud.FindById(masterGachaId);
            // No record or no recorded play means the slot is open.
            if (gacha != null && gacha.LastPlayGacha > 0)
            {
                // Example: slots 12:00-13:00 and 18:00-19:00. Played 12:30 today and now 12:50:
                // same day, last play in this slot, so false. Now 18:10: last play is not in the
                // 18:00 slot, so true. Played yesterday: new day, so true.
                long curdate = TimeHelper.BeginDayTimeStamp(currentTime);
                long lastGachaDate = TimeHelper.BeginDayTimeStamp(gacha.LastPlayGacha);
                if (curdate > lastGachaDate)
                {
                    //new day
                    return true;
                }
                if (TimeHelper.InTime(pvpTime.StartTime, pvpTime.EndTime, gacha.LastPlayGacha))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Main entry point for paid and friend draws. Validate writes its verdict into result.result,
    /// and that field is what is checked here; its bool return value is not used.
    /// UserDataSyncService.InvokeIfNeeded runs once after the draw.
    /// </summary>
    public PlayGachaResult PlayGacha(string masterGachaId, int numberOfTurnGacha, bool isMission10 = false, string popupId = "", string packageId = "", bool isFromPurchase = false, bool isGachaSkillFree = false, MasterGachaCampaign masterGachaCampaign = null)
    {
        MasterGacha masterGacha = DB.FindByIdFromDB(masterGachaId);
        PlayGachaResult result = new PlayGachaResult();
        result.result = BusinessResult.FAIL;

        Validate(masterGacha, numberOfTurnGacha, result, isGachaSkillFree);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }

        ProcessGacha(masterGacha, numberOfTurnGacha, result, isMission10, popupId, packageId, isFromPurchase, isGachaSkillFree, masterGachaCampaign);

        UserDataSyncService.InvokeIfNeeded();
        return result;
    }

    /// <summary>
    /// Runs a draw without validation. FRIEND_GACHA goes to TurnFriendGacha; every other type goes
    /// to TurnRareGacha.
    /// </summary>
    public void ProcessGacha(MasterGacha masterGacha, int numberOfTurnGacha, PlayGachaResult result, bool isMission10 = false, string popupId = "", string packageId = "", bool isFromPurchase = false, bool isGachaSkillFree = false, MasterGachaCampaign masterGachaCampaign = null)
    {
        if (masterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
        {
            TurnFriendGacha(masterGacha, numberOfTurnGacha, result);
        }
        else
        {
            TurnRareGacha(masterGacha, numberOfTurnGacha, result, isMission10, popupId, packageId, isFromPurchase, isGachaSkillFree, masterGachaCampaign);
        }
    }

    #region "TurnFriendGacha"

    /// <summary>
    /// Draws numberOfTurnGacha items. Each turn picks a box by weight, then one item from that box
    /// according to its BoxType. Everything is collected first and then stored in one
    /// StorageHelper.Begin/Commit block. If no box has a positive rate, nothing is drawn, saved or
    /// charged. Returns true in every case.
    /// </summary>
    private bool TurnFriendGacha(MasterGacha masterGacha, int numberOfTurnGacha, PlayGachaResult result, long currentTime = 0)
    {
        SceneManager.Instance.ShowLoading(true, true);

        //rate box
        int gachaBoxRate = 0;
        // gachaBoxRate receives the sum of the positive box rates, which is the top of the draw
        // range below.
        SortedDictionary<int, string> gachaBoxDictionary = GetNewGachaBox(masterGacha.GachaBoxList, ref gachaBoxRate);

        List<UserMonster> newUserMonsterLst = new List<UserMonster>();
        List<UserSkillJewel> newUserSkillJewelLst = new List<UserSkillJewel>();
        List<string> userMaterialIdLst = new List<string>();
        if (gachaBoxDictionary != null && gachaBoxDictionary.Count > 0)
        {
            for (int i = 0; i < numberOfTurnGacha; i++)
            {
                // Draws 1 to gachaBoxRate inclusive: Random.Range with ints leaves out its upper
                // bound, hence the + 1.
                string gachaBoxId = GetItemIdInRandom(MIN_BOX,gachaBoxRate + 1, gachaBoxDictionary);
                var gachaBox = gachaBoxCrud.FindById(gachaBoxId);
                // A box whose BoxType matches none of the cases yields nothing for that turn.
                switch (gachaBox.BoxType)
                {
                    case BoxTypeEnum.MONSTER:
                        int monsterRate = 0;
                        var monsterDictionary = GetMonsterList(gachaBox.MonsterList, ref monsterRate);
                        string monsterId = GetItemIdInRandom(MIN_BOX, monsterRate + 1, monsterDictionary);
                        var monster = masterMonsterCrud.FindById(monsterId);
                        //take monster
                        if (monster != null)
                        {
                            // The monster is created here but stored only in the save block after
                            // the loop.
                            newUserMonsterLst.Add(MonsterService.CreateNewUserMonster(monster));

                        }
                        break;
                    case BoxTypeEnum.SKILL:
                        int skillJewelRate = 0;
                        var skillDictionary = GetSkillList(gachaBox.SkillJewelList, ref skillJewelRate);
                        string skillJewelId = GetItemIdInRandom(MIN_BOX, skillJewelRate + 1, skillDictionary);
                        var skillJewel = masterSkillJewelCrud.FindById(skillJewelId);
                        //take skill
                        if (skillJewel != null)
                        {
                            newUserSkillJewelLst.Add(UserSkillJewelService.CreateNewUserSkillJewel(skillJewel));

                        }
                        break;
                    case BoxTypeEnum.MATERIAL:
                        int materialRate = 0;
                        var materialDictionary = GetMaterialDictionary(gachaBox.MaterialList, ref materialRate);
                        string materialId = GetItemIdInRandom(MIN_BOX, materialRate + 1, materialDictionary);
                        var masterMaterial = masterMaterialCrud.FindById(materialId);
                        if (masterMaterial != null)
                        {
                            // Only the id is kept, and MaterialService saves materials from this
                            // list; an id drawn twice appears twice.
                            userMaterialIdLst.Add(materialId);
                        }
                        break;
                }
            }
            //save monster
            StorageHelper.Begin();
            // Monsters, skill jewels and materials are saved before the sync. The collection
            // services' SaveList results become the result lists, which UpdateUserInfo reads for
            // its logs, so these assignments must come before it.
            MonsterService.SaveNewUserMonsterFromList(newUserMonsterLst, false, true);
            UserSkillJewelService.SaveNewUserSkillJewelFromList(newUserSkillJewelLst);
            SF.Get<MaterialService>().SaveFromList(userMaterialIdLst);

            UserDataSyncService.SyncForLogic(DataLogicType.GACHA);
            result.userMonsterLst = userMonsterCollectionService.SaveList(newUserMonsterLst);
            result.userSkillJewelLst = userSkillJewelCollectionService.SaveList(newUserSkillJewelLst);
            result.userMaterialIdLst = userMaterialIdLst;
            newUserMonsterLst.ForEach(m =>
            {
                // Each new monster is checked against collection rewards after the collections are
                // saved.
                SF.Get<CollectionRewardService>().CheckCollectionByMonster(m);
            });
            // isFromPurchase is false here, so UpdateUserInfo always charges and logs for friend
            // and free draws.
            UpdateUserInfo(masterGacha, numberOfTurnGacha, result, newUserMonsterLst.Count, newUserSkillJewelLst.Count, false, false, string.Empty, string.Empty, false, false, null, currentTime);

            StorageHelper.Commit();
        }
        return true;
    }
    #endregion

    #region "TurnRareGacha"
    /// <summary>
    /// Draws for monster, skill and multi-skill gachas. Batches combine ExtraNumber draws from the
    /// extra boxes with the remaining draws from the main boxes. Then come first-time or forced
    /// swaps, guarantee points, saving, the charge in UpdateUserInfo, missions, guild notices,
    /// popup unlocks and, for the tutorial gacha, placing the monster in the team. Everything from
    /// saving onward runs inside one StorageHelper.Begin/Commit block. Returns true in every case.
    /// </summary>
    private bool TurnRareGacha(MasterGacha masterGacha, int numberOfTurnGacha, PlayGachaResult result, bool isMission10 = false, string popupId = "", string packageId = "", bool isFromPurchase = false, bool isGachaSkillFree = false, MasterGachaCampaign masterGachaCampaign = null, long currentTime = 0)
    {
        SceneManager.Instance.ShowLoading(true, true);
        int gachaBoxRate = 0;
        //rate box
        SortedDictionary<int, string> gachaBoxDictionary = GetNewGachaBox(masterGacha.GachaBoxList, ref gachaBoxRate);

        //extra box
        int extraBoxRate = 0;
        // Extra boxes supply the ExtraNumber bonus draws of a batch.
        SortedDictionary<int, string> extraBoxDictionary = GetNewExtraBox(masterGacha.ExtraBoxList, ref extraBoxRate);
        
        List <UserMonster> newUserMonsterLst = new List<UserMonster>();
        List<UserSkillJewel> newUserSkillJewelLst = new List<UserSkillJewel>();
        UserMonster monsterToSpawn = null;
        bool isCreated5StarMonster = false;
        int numberToCreateNew = 0;
        if (!isFromPurchase)
        {
            // Number of draws from the main boxes. Example: BatchQuantity 10 and ExtraNumber 1
            // give 9 main draws plus 1 extra for a ten-pull. For a purchase, the turn count
            // replaces BatchQuantity, so 11 turns give 10 plus 1. A single turn is always one main
            // draw with no extra.
            numberToCreateNew = numberOfTurnGacha > 1 ? masterGacha.BatchQuantity - masterGacha.ExtraNumber : numberOfTurnGacha;
        }
        else
        {
            numberToCreateNew = numberOfTurnGacha > 1 ? numberOfTurnGacha - masterGacha.ExtraNumber : numberOfTurnGacha;
        }
        if (masterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
        {
            // Monsters already in result.userMonsterLst are taken as the draw. New monsters are
            // drawn only when it is empty, which is the usual case since PlayGachaResult starts
            // with an empty list.
            newUserMonsterLst =
                result.userMonsterLst.Select(s => s.userMonster).ToList();
            if (newUserMonsterLst.Count == 0)
            {
                //take new monster extra
                if (numberOfTurnGacha > 1)
                {
                    // Extra draws come first, so a batch list starts with the ExtraNumber monsters
                    // from the extra boxes.
                    for (int i = 0; i < masterGacha.ExtraNumber; i++)
                    {
                        UserMonster newMonster = CreateNewMonster(extraBoxDictionary, extraBoxRate);
                        if (newMonster != null)
                        {
                            newUserMonsterLst.Add(newMonster);
                        }

                    }
                }

                //take new monster
                for (int i = 0; i < numberToCreateNew; i++)
                {
                    // CreateNewMonster returns null when the drawn master monster is missing, so
                    // the list can end up shorter than the batch.
                    UserMonster newMonster = CreateNewMonster(gachaBoxDictionary, gachaBoxRate);
                    if (newMonster != null)
                    {
                        newUserMonsterLst.Add(newMonster);
                    }
                }
            }
            // Runs before guarantee points are counted, so CheckGachaGuaranteePoint sees any
            // swapped-in monster.
            isCreated5StarMonster = Process5StarMonster(masterGacha, newUserMonsterLst, masterGachaCampaign, numberOfTurnGacha);

            // For the tutorial gacha, the last monster in the list is later put into team 1 and
            // locked.
            if (masterGacha.Id == "99999")
            {
                int lastMonster = newUserMonsterLst.Count - 1;
                if (lastMonster >= 0)
                {
                    monsterToSpawn = newUserMonsterLst[lastMonster];
                }
            }
        }
        else if(masterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA)
        {
            // Same layout as monsters: extra draws first for batches, then the main draws.
            if (numberOfTurnGacha > 1)
            {
                for (int i = 0; i < masterGacha.ExtraNumber; i++)
                {
                    UserSkillJewel newSkill = CreateNewSkill(extraBoxDictionary, extraBoxRate);
                    if (newSkill != null)
                    {
                        newUserSkillJewelLst.Add(newSkill);
                    }
                }
            }
            for (int i = 0; i < numberToCreateNew; i++)
            {
                UserSkillJewel newSkill = CreateNewSkill(gachaBoxDictionary, gachaBoxRate);
                if (newSkill != null)
                {
                    newUserSkillJewelLst.Add(newSkill);
                }
            }
            // Process6StarSkill only replaces a skill for step-up gachas forced to use the
            // first-time box; its result is not used here.
            Process6StarSkill(masterGacha, newUserSkillJewelLst);
        }
        else if(masterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
        {
            // Multi-skill has no extra or first-time logic: exactly numberOfTurnGacha draws from
            // the main boxes.
            for (int i = 0; i < numberOfTurnGacha; i++)
            {
                UserSkillJewel newSkill = CreateNewSkill(gachaBoxDictionary, gachaBoxRate);
                if (newSkill != null)
                {
                    newUserSkillJewelLst.Add(newSkill);
                }
            }
        }

        //save monster
        StorageHelper.Begin();
        // Points are updated before saving and use the final lists, including any swapped entries.
        CheckGachaGuaranteePoint(masterGacha, newUserMonsterLst, newUserSkillJewelLst, numberOfTurnGacha);

        MonsterService.SaveNewUserMonsterFromList(newUserMonsterLst, false, true);
        UserSkillJewelService.SaveNewUserSkillJewelFromList(newUserSkillJewelLst);

        UserDataSyncService.SyncForLogic(DataLogicType.GACHA);
        // Result lists are filled before UpdateUserInfo because it builds its logs from them.
        result.userMonsterLst = userMonsterCollectionService.SaveList(newUserMonsterLst);
        result.userSkillJewelLst = userSkillJewelCollectionService.SaveList(newUserSkillJewelLst);
        newUserMonsterLst.ForEach(m => 
        {
            SF.Get<CollectionRewardService>().CheckCollectionByMonster(m);
        });
        UpdateUserInfo(masterGacha, numberOfTurnGacha, result, newUserMonsterLst.Count, newUserSkillJewelLst.Count, isMission10, isCreated5StarMonster, popupId, packageId, isFromPurchase, isGachaSkillFree, masterGachaCampaign, currentTime);
        // The one-time five-star flag is recorded only for ordinary ten-pulls or larger: not for
        // campaign draws and not for step-up gachas.
        if (masterGachaCampaign == null && masterGacha.FeatureType != FeatureTypeEnum.STEP_UP && numberOfTurnGacha >= GachaService.BATCH_10)
        {
            setReceivedGachaMonster(isCreated5StarMonster);
        }

        var missionService = SF.Get<MissionService>();
        // Skill gachas always count toward the RUN_SKILL_GACHA mission. Guild notices for six-star
        // skills and five-star monsters are skipped for purchase-granted draws, and for the
        // tutorial monster gacha.
        if (masterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA || masterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
        {
            missionService.CheckCompleteMission(MissionConditionTypeEnum.RUN_SKILL_GACHA);
            if (!isFromPurchase)
            {
                if (newUserSkillJewelLst.Any(s => s.MasterSkillJewel.RarityType == RarityTypeEnum.SIX))
                {
                    SF.Get<GuildService>().NotifyGetRareSkill();
                }
            }
        }
        else if (masterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA && masterGacha.Id != "99999" && !isFromPurchase)
        {
            if (newUserMonsterLst.Any(s => s.MasterMonster.RarityType == RarityTypeEnum.FIVE))
            {
                SF.Get<GuildService>().NotifyGetRareMonster();
            }
        }
        // Drawn monster ids are passed to the popup shop, which may unlock popups tied to this
        // gacha.
        SF.Get<PopupShopService>().UnlockPopup(masterGacha.Id, newUserMonsterLst.Select(s => s.MonsterId).ToList());
        // Only set for the tutorial gacha 99999.
        if (monsterToSpawn != null)
        {
            TeamService teamService = SF.Get<TeamService>();
            teamService.EditTeam("1", monsterToSpawn.Id, 1);
            SF.Get<MonsterService>().LockMonsterInitForever(monsterToSpawn);
        }
        StorageHelper.Commit();
        return true;
    }

    /// <summary>
    /// Makes sure a qualifying monster draw holds a first-time extra monster and returns whether a
    /// five-star was counted. It returns false at once for ticket gachas and gachas without a
    /// FirstTimeExtraBoxList. Replacements overwrite a random slot, so the list length never
    /// changes.
    /// </summary>
    private bool Process5StarMonster(MasterGacha masterGacha, List<UserMonster> newUserMonsterLst, MasterGachaCampaign masterGachaCampaign = null, int numberOfTurnGacha = 0)
    {
        //nếu không có dữ liệu FirstTimeExtraBoxList thì bỏ qua
        if (masterGacha.IsForTicket || masterGacha.FirstTimeExtraBoxList == null || masterGacha.FirstTimeExtraBoxList.Count == 0)
        {
            return false;
        }
        bool isCreated5StarMonster = false;
        UserInfo userInfo = userInfoCrud.FindOneFromDB();
        // Guarantee reached means the stored points plus this draw's turns meet the configured
        // threshold.
        bool isCheckGachaGuarantee = CheckPlayGachaGuarantee(masterGacha, userInfo, numberOfTurnGacha);
        // Forcing applies only to step-up gachas flagged IsForceFirstTimeExtraBox.
        bool isForceFirstTimeExtraBox = masterGacha.IsForceFirstTimeExtraBox && masterGacha.FeatureType == FeatureTypeEnum.STEP_UP;
        // A swap is considered when any of three holds: the user has not yet had the one-time
        // five-star and at least BATCH_10 monsters were drawn; a campaign is given; or the
        // guarantee threshold is reached.
        if ((userInfo != null && !userInfo.IsReceivedGachaMonster && masterGacha != null && newUserMonsterLst != null && newUserMonsterLst.Count >= GachaService.BATCH_10) || masterGachaCampaign != null || isCheckGachaGuarantee)
        {
            //check nếu trong tmp result có con 5 sao thì ngon r
            var list5StarMonsters = newUserMonsterLst.Where(userMonster => userMonster.Rarity == 5).ToList();
            // If the draw already holds a rarity-5 monster, nothing is swapped and the flag is
            // set.
            if (list5StarMonsters != null && list5StarMonsters.Count > 0)
            {
                isCreated5StarMonster = true;
            }
            else
            {
                //rate box
                int firstTimeRate = 0;
                // firstTimeRate receives the total weight of the first-time extra boxes, which
                // CreateNewMonster draws against.
                SortedDictionary<int, string> firstTimeExtraBoxDictionary = GetNewFirstTimeExtraBox(masterGacha.FirstTimeExtraBoxList, ref firstTimeRate);
                if (firstTimeExtraBoxDictionary != null && firstTimeExtraBoxDictionary.Count > 0)
                {
                    UserMonster newMonster = CreateNewMonster(firstTimeExtraBoxDictionary, firstTimeRate);
                    if (newMonster != null)
                    {
                        // Random.Range(0, n) returns an index from 0 to n-1. With an empty list it
                        // returns 0, the check below fails and nothing is replaced.
                        int rd = UnityEngine.Random.Range(0, newUserMonsterLst.Count);
                        if (rd < newUserMonsterLst.Count)
                        {
                            newUserMonsterLst[rd] = newMonster;
                            isCreated5StarMonster = true;
                        }
                    }
                }
            }
        }
        // Runs separately from the block above, so a second slot can be replaced. Whenever it
        // replaces one, the returned flag becomes false.
        if (isForceFirstTimeExtraBox)
        {
            int firstTimeRate = 0;
            SortedDictionary<int, string> firstTimeExtraBoxDictionary = GetNewFirstTimeExtraBox(masterGacha.FirstTimeExtraBoxList, ref firstTimeRate);
            if (firstTimeExtraBoxDictionary != null && firstTimeExtraBoxDictionary.Count > 0)
            {
                UserMonster newMonster = CreateNewMonster(firstTimeExtraBoxDictionary, firstTimeRate);
                if (newMonster != null)
                {
                    int rd = UnityEngine.Random.Range(0, newUserMonsterLst.Count);
                    if (rd < newUserMonsterLst.Count)
                    {
                        newUserMonsterLst[rd] = newMonster;
                        isCreated5StarMonster = false;
                    }
                }
            }
        }
        
        return isCreated5StarMonster;
    }

    /// <summary>
    /// Saves IsReceivedGachaMonster as true only when a five-star was produced. Once it is true,
    /// the first condition in Process5StarMonster no longer applies to this user.
    /// </summary>
    private void setReceivedGachaMonster(bool isCreated5StarMonster)
    {
        if (isCreated5StarMonster)
        {
            UserInfo userInfo = userInfoCrud.FindOneFromDB();
            if (userInfo != null)
            {
                userInfo.IsReceivedGachaMonster = true;
                userInfoCrud.Update(userInfo);
            }
        }
    }

    /// <summary>
    /// Two-level draw: a box by weight from box, then a skill jewel by weight from that box.
    /// maxExclude receives the cumulative total from the builder methods, and + 1 makes that total
    /// itself drawable. The drawn box id is used without a null check, so it must exist in
    /// MasterGachaBox. Returns null when the drawn skill jewel is not in master data.
    /// </summary>
    private UserSkillJewel CreateNewSkill(SortedDictionary<int, string> box, int maxExclude)
    {
        string gachaBoxId = GetItemIdInRandom(MIN_BOX, maxExclude + 1, box);
        var gachaBox = gachaBoxCrud.FindById(gachaBoxId);
        int skillJewelRate = 0;
        var skillDictionary = GetSkillList(gachaBox.SkillJewelList, ref skillJewelRate);
        string skillJewelId = GetItemIdInRandom(MIN_BOX, skillJewelRate + 1, skillDictionary);
        var skillJewel = masterSkillJewelCrud.FindById(skillJewelId);
        //take skill
        if (skillJewel != null)
        {
            return UserSkillJewelService.CreateNewUserSkillJewel(skillJewel);
        }
        return null;
    }

    /// <summary>
    /// Same two-level draw as CreateNewSkill, ending in a monster; returns null when the drawn
    /// monster is not in master data.
    /// </summary>
    private UserMonster CreateNewMonster(SortedDictionary<int, string> box, int maxExclude)
    {
        string gachaBoxId = GetItemIdInRandom(MIN_BOX, maxExclude + 1, box);
        var gachaBox = gachaBoxCrud.FindById(gachaBoxId);
        int monsterRate = 0;
        var monsterDictionary = GetMonsterList(gachaBox.MonsterList, ref monsterRate);
        string monsterId = GetItemIdInRandom(MIN_BOX, monsterRate + 1, monsterDictionary);
        var monster = masterMonsterCrud.FindById(monsterId);
        //take monster
        if (monster != null)
        {
            return MonsterService.CreateNewUserMonster(monster);
        }

        return null;
    }

    /// <summary>
    /// Charges the user, counts the gacha toward missions, and writes sink/source logs, gacha
    /// analytics and one action record for the draw. Purchase-granted draws skip charging and all
    /// logging. The user info is saved and synced in every case.
    /// </summary>
    private void UpdateUserInfo(MasterGacha masterGacha, int numberOfTurnGacha, PlayGachaResult result, int monsterBox, int skillBox, bool isMission10 = false, bool isReceive5Star = false, string popupId = "", string packageId = "", bool isFromPurchase = false, bool isGachaSkillFree = false, MasterGachaCampaign masterGachaCampaign = null, long currentTime = 0)
    {
        UserInfo userInfo = userInfoCrud.FindOneFromDB();
        ActionBase action = null;
        // Ids are read from the saved result lists, not the raw draw lists, so result must be
        // filled before this call.
        List<string> newUserMonsterLst = getListMonsterId(result);
        List<string> newUserSkillJewelLst = getListSkillId(result);
        List<string> userMaterialIdLst = result != null ? result.userMaterialIdLst : new List<string>();
        if (currentTime == 0)
        {
            currentTime = TimeHelper.CurrentTimeStamp();
        }

        // Special shop and ticket gachas do not count toward gacha missions.
        if (masterGacha != null && masterGacha.IsForSpecialShop == false && masterGacha.IsForTicket == false)
        {
            SF.Get<MissionService>().CheckMissionGacha(masterGacha.Id, numberOfTurnGacha);
            SF.Get<MissionService>().SendGachaAction(masterGacha.Id, numberOfTurnGacha);
        }

        // Purchase-granted draws skip this whole block, so action stays null and no action record
        // is written below.
        if (!isFromPurchase)
        {
            string actionName = ActionLogType.ONE_TIME_SHOP.ToString();
            bool isShop = true;
            // A non-empty popupId marks a draw from the one-time shop; actionName then stays
            // ONE_TIME_SHOP, and otherwise each branch sets its own name.
            if (string.IsNullOrEmpty(popupId))
            {
                isShop = false;
            }

            GachaLogAnalytic gachaLogAnalytic = new GachaLogAnalytic();
            GarveTec.SinkBuilder sinkLog = new GarveTec.SinkBuilder();
            IList<GarveTec.SinkBuilder.SinkEntity> sinkLogEntity = new List<GarveTec.SinkBuilder.SinkEntity>();
            GarveTec.SourceBuilder sourceLog = new GarveTec.SourceBuilder();
            IList<GarveTec.SourceBuilder.SourceEntity> sourceLogEntity = new List<GarveTec.SourceBuilder.SourceEntity>();

            if (masterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
            {
                // Same product Validate checked. Example: Price 200 and 5 turns deduct 1000 friend
                // points.
                int decreaseFriendRankPointNumber = masterGacha.Price * numberOfTurnGacha;
                userInfo.FriendPoint -= decreaseFriendRankPointNumber;
                action = new FriendGachaAction(masterGacha.GetId(), masterGacha.Title, decreaseFriendRankPointNumber, numberOfTurnGacha, newUserMonsterLst, newUserSkillJewelLst, userMaterialIdLst);

                gachaLogAnalytic.AddGachaItem(masterGacha, isShop, numberOfTurnGacha, false);
                gachaLogAnalytic.AddEntityInfo(EntityTypeEnum.FRIEND_POINT, decreaseFriendRankPointNumber, null);

                if (!isShop)
                {
                    actionName = ActionLogType.FRIEND_GACHA.ToString();
                }

                GarveTec.SinkBuilder.SinkEntity sinkLogEntityM = new GarveTec.SinkBuilder.SinkEntity("fp", EntityTypeEnum.FRIEND_POINT.ToString(), decreaseFriendRankPointNumber, actionName);
                sinkLogEntityM.SetEntityName("FriendPoint");
                sinkLogEntity.Add(sinkLogEntityM);
            }
            else if (masterGacha.GachaType == GachaTypeEnum.FREE_GACHA)
            {
                action = new FreeGachaAction(masterGacha.GetId(), masterGacha.Title, newUserMonsterLst);
                gachaLogAnalytic.AddGachaItem(masterGacha, isShop, numberOfTurnGacha, false);
                gachaLogAnalytic.AddEntityInfo(EntityTypeEnum.FOR_FREE, 0, null);

                // Records the play time and purchase count that IsAvailableFreeGacha and
                // IsValidateOk read back.
                var crud = CRUDFactory.GetCRUDByModel<UserGacha>();
                var gacha = crud.FindById(masterGacha.Id, true);
                if (gacha == null)
                {
                    gacha = new UserGacha(masterGacha.Id);
                }
                gacha.LastPlayGacha = currentTime;
                gacha.BuyTime++;
                crud.Update(gacha);
                if (!isShop)
                {
                    actionName = ActionLogType.FREE_GACHA.ToString();
                }
            }
            else
            {
                if (numberOfTurnGacha == 1)
                {
                    DiamondSendInfo diamondSendInfoOne = new DiamondSendInfo();
                    int price = masterGacha.Price;
                    // Called before LastPlayGacha is updated below, so it sees the state from
                    // before this draw; in the other order a DAILY discount would look already
                    // used. Example: Price 300 and discount 150 charge 150 and mark the log as
                    // discounted.
                    int dicountPrice = GetDiscountPrice(masterGacha.Id, currentTime);
                    bool isUseDiscount = dicountPrice >= 0;
                    if (isUseDiscount)
                    {
                        price = dicountPrice;
                    }


                    if (masterGacha.GachaType == GachaTypeEnum.RARE_SKILL_GACHA || masterGacha.GachaType == GachaTypeEnum.MULTI_SKILL_GACHA)
                    {
                        if (!isShop)
                        {
                            actionName = ActionLogType.SKILL_GACHA.ToString();
                        }
                        if (!isMission10 && !isGachaSkillFree)
                        {
                            // GetDiscountPrice returns -1 for every type except
                            // RARE_MONSTER_GACHA, so for skill gachas masterGacha.Price equals
                            // price. Mission 10 and free skill draws charge nothing.
                            userInfo.SpendDiamond(masterGacha.Price, diamondSendInfoOne);
                            DiamondGoldLog diamondGoldLogOne = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE, masterGacha.Price, actionName, diamondSendInfoOne, DiamondTypeEnum.FREE, true);
                            if (diamondGoldLogOne.GetSink() != null)
                            {
                                sinkLogEntity.Add(diamondGoldLogOne.GetSink());
                            }
                            gachaLogAnalytic.AddGachaItem(masterGacha, isShop, numberOfTurnGacha, false);
                            gachaLogAnalytic.AddEntityInfo(EntityTypeEnum.DIAMOND_FREE, masterGacha.Price, diamondSendInfoOne);
                        }
                        else if (isMission10)
                        {
                            gachaLogAnalytic.AddGachaItem(masterGacha, isShop, numberOfTurnGacha, false);
                            gachaLogAnalytic.AddEntityInfo(EntityTypeEnum.FOR_FREE, 0, null);
                        }
                        else if (isGachaSkillFree && masterGachaCampaign != null)
                        {
                            gachaLogAnalytic.AddGachaItem(masterGacha, isShop, numberOfTurnGacha, false);
                            gachaLogAnalytic.AddEntityInfo(EntityTypeEnum.FOR_FREE, 0, null);
                            gachaLogAnalytic.SetGachaMode(masterGachaCampaign);
                        }
                    }
                    else
                    {
                        if (!isShop)
                        {
                            actionName = ActionLogType.MONSTER_GACHA.ToString();
                        }
                        // Monster single draws charge price, which already holds the discount when
                        // one applies.
                        userInfo.SpendDiamond(price, diamondSendInfoOne);
                        DiamondGoldLog diamondGoldLogOne = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE, price, actionName, diamondSendInfoOne, DiamondTypeEnum.FREE, true);
                        if (diamondGoldLogOne.GetSink() != null)
                        {
                            sinkLogEntity.Add(diamondGoldLogOne.GetSink());
                        }
                        gachaLogAnalytic.AddGachaItem(masterGacha, isShop, numberOfTurnGacha, isUseDiscount);
                        gachaLogAnalytic.AddEntityInfo(EntityTypeEnum.DIAMOND_FREE, price, diamondSendInfoOne);
                    }
                    if (masterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
                    {
                        action = new MonsterGachaAction(masterGacha.GetId(), masterGacha.Title, price, 1, diamondSendInfoOne, newUserMonsterLst, false, popupId, packageId, isUseDiscount);
                        // Stamping LastPlayGacha after a discounted draw starts the DAILY wait and
                        // makes FIRST_TIME_ONLY unavailable from now on.
                        if (isUseDiscount)
                        {
                            var crud = CRUDFactory.GetCRUDByModel<UserGacha>();
                            var gacha = crud.FindById(masterGacha.Id, true);
                            if (gacha == null)
                            {
                                gacha = new UserGacha(masterGacha.Id);
                            }
                            gacha.LastPlayGacha = currentTime;
                            crud.Update(gacha);
                        }
                    }
                    else if (!isGachaSkillFree)
                    {
                        // Mission 10 draws are recorded at price 0; free skill draws write no
                        // action.
                        action = new SkillGachaAction(masterGacha.GetId(), masterGacha.Title, isMission10 ? 0 : price, 1, diamondSendInfoOne, newUserSkillJewelLst, popupId, packageId);
                    }
                }
                else if (numberOfTurnGacha > 1)
                {
                    DiamondSendInfo diamondSendInfoTen = new DiamondSendInfo();
                    // Batches always charge BatchPrice, with no discount. Only here is
                    // isReceive5Star passed into the monster action.
                    userInfo.SpendDiamond(masterGacha.BatchPrice, diamondSendInfoTen);
                    if (masterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
                    {
                        if (!isShop)
                        {
                            actionName = ActionLogType.MONSTER_GACHA.ToString();
                        }
                        action = new MonsterGachaAction(masterGacha.GetId(), masterGacha.Title, masterGacha.BatchPrice, numberOfTurnGacha, diamondSendInfoTen, newUserMonsterLst, isReceive5Star, popupId, packageId, false);
                    }
                    else
                    {
                        if (!isShop)
                        {
                            actionName = ActionLogType.SKILL_GACHA.ToString();
                        }
                        action = new SkillGachaAction(masterGacha.GetId(), masterGacha.Title, masterGacha.BatchPrice, numberOfTurnGacha, diamondSendInfoTen, newUserSkillJewelLst, popupId, packageId);
                    }

                    // Log label for the batch charge: ONE_TIME_SHOP for shop draws, otherwise the
                    // monster or skill gacha label.
                    string typeOld = ActionLogType.ONE_TIME_SHOP.ToString();
                    if (!isShop)
                    {
                        if (masterGacha.GachaType == GachaTypeEnum.RARE_MONSTER_GACHA)
                        {
                            typeOld = ActionLogType.MONSTER_GACHA.ToString();
                        }
                        else
                        {
                            typeOld = ActionLogType.SKILL_GACHA.ToString();
                        }
                    }
                    DiamondGoldLog diamondGoldLogTen = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE, masterGacha.BatchPrice, typeOld, diamondSendInfoTen, DiamondTypeEnum.FREE, true);
                    if (diamondGoldLogTen.GetSink() != null)
                    {
                        sinkLogEntity.Add(diamondGoldLogTen.GetSink());
                    }
                    gachaLogAnalytic.AddGachaItem(masterGacha, isShop, numberOfTurnGacha, false);
                    gachaLogAnalytic.AddEntityInfo(EntityTypeEnum.DIAMOND_FREE, masterGacha.BatchPrice, diamondSendInfoTen);
                }
                // Reached for every diamond gacha, including mission 10 and free skill draws where
                // nothing was charged.
                if (!dimensionService.IsUsedDiamond())
                {
                    dimensionService.SetUsedDiamond();
                }
            }
            // One source entry with quantity 1 for each drawn monster, material and skill jewel,
            // all under the action name chosen above.
            for (int i = 0; i < newUserMonsterLst.Count; i++)
            {
                MonsterLog monsterLogOne = new MonsterLog(TypeLogEnum.SOURCE, masterMonsterCrud.FindById(newUserMonsterLst[i]), 1, actionName);
                sourceLogEntity.Add(monsterLogOne.GetSource());
            }
            for (int i = 0; i < userMaterialIdLst.Count; i++)
            {
                GarveTec.SourceBuilder.SourceEntity source = new GarveTec.SourceBuilder.SourceEntity(userMaterialIdLst[i], EntityTypeEnum.MATERIAL.ToString(), 1, actionName);
                sourceLogEntity.Add(source);
            }
            for (int i = 0; i < newUserSkillJewelLst.Count; i++)
            {
                GarveTec.SourceBuilder.SourceEntity source = new GarveTec.SourceBuilder.SourceEntity(newUserSkillJewelLst[i], EntityTypeEnum.SKILL_JEWEL.ToString(), 1, actionName);
                sourceLogEntity.Add(source);
            }

            // The sink log is written only when diamonds were charged, and only if at least one
            // sink entry was built.
            if (!isMission10 && !isGachaSkillFree)
            {
                if (sinkLogEntity.Count > 0)
                {
                    sinkLog.AppendEntities(EntityUtil.MinimizeList(sinkLogEntity));
                    int diamondFree = EntityUtil.NumberChange(EntityTypeEnum.DIAMOND_FREE, sinkLogEntity);
                    if (diamondFree > 0)
                    {
                        // diaF_num is logged as a negative number. userInfo.DiamondFree already
                        // reflects SpendDiamond here, so NumberBeforeEvent is given the balance
                        // after spending together with the amount.
                        sinkLog.Append("diaF_num", -diamondFree);
                        sinkLog.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, diamondFree, TypeLogEnum.SINK));
                    }
                    GarveTec.LANBETOLog.LogEvent(sinkLog);
                }
            }
            sourceLog.AppendEntities(EntityUtil.MinimizeList(sourceLogEntity));
            // Material 12 balance is read after TurnFriendGacha has saved the drawn materials. For
            // rare gachas the material list is empty.
            int material12 = EntityUtil.NumberChangeMaterial12(sourceLogEntity);
            if (material12 > 0)
            {
                int material12Balance = SF.Get<MaterialService>().GetUserMaterialCount("12");
                sourceLog.Append("mat12_num", material12);
                sourceLog.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(material12Balance, material12, TypeLogEnum.SOURCE));

            }

            Dictionary<string, object> customParam = EntityUtil.ListDictMonsterSourceCustomParams(sourceLogEntity);
            foreach (var entry in customParam)
            {
                sourceLog.Append(entry.Key, entry.Value);
            }

            GarveTec.LANBETOLog.LogEvent(sourceLog);
            // Shop draws tied to a diamond package also log that package's price as real currency.
            if (isShop && !string.IsNullOrEmpty(packageId))
            {
                var masterDiamondPackage = CRUDFactory.GetCRUDByModel<MasterDiamondPackage>().FindById(packageId);
                if (masterDiamondPackage != null)
                {
                    gachaLogAnalytic.AddEntityInfo(EntityTypeEnum.REAL_CURRENCY, masterDiamondPackage.Price);
                }
            }
            gachaLogAnalytic.WriteLog();
        }

        // The user info is saved and synced for purchase-granted draws too.
        userInfoCrud.Update(userInfo);
        UserDataSyncService.SyncForLogic(DataLogicType.GACHA);
        if (action != null)
        {
            var actionWriter = ActionWriter.InitWithAction(action);
            actionWriter.SetUserInfo(userInfo);
            actionWriter.Write();
        }
    }

    /// <summary>
    /// Collects MonsterId from each saved result entry, skipping entries without a monster. An
    /// exception while reading one is logged and that entry is skipped. Returns an empty list for a
    /// null result.
    /// </summary>
    private List<string> getListMonsterId(PlayGachaResult result)
    {
        List<string> newUserMonsterLst = new List<string>();
        if (result != null && result.userMonsterLst != null && result.userMonsterLst.Count > 0)
        {
            foreach (UserMonsterNew userMonster in result.userMonsterLst)
            {
                if (userMonster.userMonster != null)
                {
                    try
                    {
                        newUserMonsterLst.Add(userMonster.userMonster.MonsterId);
                    }
                    catch (Exception e)
                    {
                        Logger.Log(e.ToString());
                    }

                }
            }
        }
        return newUserMonsterLst;
    }
    /// <summary>
    /// Same as getListMonsterId for skill jewels, reading SkillJewelId.
    /// </summary>
    private List<string> getListSkillId(PlayGachaResult result)
    {
        List<string> newUserSkillJewelLst = new List<string>();
        if (result != null && result.userSkillJewelLst != null && result.userSkillJewelLst.Count > 0)
        {
            foreach (UserSkillJewelNew userSkillJewel in result.userSkillJewelLst)
            {
                if (userSkillJewel.userSkillJewel != null)
                {
                    try
                    {
                        newUserSkillJewelLst.Add(userSkillJewel.userSkillJewel.SkillJewelId);
                    }
                    catch (Exception e)
                    {
                        Logger.Log(e.ToString());
                    }

                }
            }
        }
        return newUserSkillJewelLst;
    }

    /// <summary>
    /// Builds a cumulative weight table: each key is the running total of Num, mapped to that
    /// monster id. Example: Num 5, 0, 15 gives {5: first, 20: third}. Skipping Num 0 or less keeps
    /// keys strictly increasing, so Add never meets a duplicate. sumMonster is added to, not reset,
    /// so callers pass 0.
    /// </summary>
    private SortedDictionary<int, string> GetMonsterList(List<MasterGachaBox.Monster> monsterLst, ref int sumMonster)
    {
        SortedDictionary<int, string> monsterDicionary = new SortedDictionary<int, string>();
        if (monsterLst != null && monsterLst.Count > 0)
        {
            foreach (var monster in monsterLst)
            {
                if (monster.Num <= 0)
                {
                    continue;
                }
                sumMonster += monster.Num;
                monsterDicionary.Add(sumMonster, monster.Id);
            }
        }
        return monsterDicionary;
    }

    /// <summary>
    /// Cumulative weight table for skill jewels, built like GetMonsterList.
    /// </summary>
    private SortedDictionary<int, string> GetSkillList(List<MasterGachaBox.SkillJewel> skillLst, ref int sumSkill)
    {
        SortedDictionary<int, string> skillDicionary = new SortedDictionary<int, string>();
        if (skillLst != null && skillLst.Count > 0)
        {
            foreach (var skill in skillLst)
            {
                if (skill.Num <= 0)
                {
                    continue;
                }
                sumSkill += skill.Num;
                skillDicionary.Add(sumSkill, skill.Id);
            }
        }
        return skillDicionary;
    }

    /// <summary>
    /// Cumulative weight table for materials, built like GetMonsterList.
    /// </summary>
    private SortedDictionary<int, string> GetMaterialDictionary(List<MasterGachaBox.Material> materialLst, ref int sumMaterial)
    {
        SortedDictionary<int, string> materialDictionary = new SortedDictionary<int, string>();
        if (materialLst != null && materialLst.Count > 0)
        {
            foreach (var material in materialLst)
            {
                if (material.Num <= 0)
                {
                    continue;
                }
                sumMaterial += material.Num;
                materialDictionary.Add(sumMaterial, material.Id);
            }
        }
        return materialDictionary;
    }

    /// <summary>
    /// Draws rd from min up to maxExclude - 1, then walks keys in ascending order and returns the
    /// id of the first key at or above rd. Example: keys 30 and 100 with rd 45 return the second
    /// id. An empty or null table returns string.Empty.
    /// </summary>
    private string GetItemIdInRandom(int min, int maxExclude, SortedDictionary<int, string> randomLst)
    {
        
        int rd = UnityEngine.Random.Range(min, maxExclude);
        if (randomLst != null && randomLst.Count > 0)
        {
            foreach (var item in randomLst)
            {
                if (rd <= item.Key)
                {
                    return item.Value;
                }
            }
        }
        return string.Empty;
    }

    /// <summary>
    /// Cumulative weight table from Rate for first-time extra boxes, built like GetMonsterList.
    /// </summary>
    private SortedDictionary<int, string> GetNewFirstTimeExtraBox(List<MasterGacha.ItemBox> firstTimeExtraBoxLst, ref int sumFirstTimeBox)
    {
        SortedDictionary<int, string> firstTimeExtraBoxDictionary = new SortedDictionary<int, string>();
        if (firstTimeExtraBoxLst != null && firstTimeExtraBoxLst.Count > 0)
        {
            foreach (var firstTime in firstTimeExtraBoxLst)
            {
                if (firstTime.Rate <= 0)
                {
                    continue;
                }
                sumFirstTimeBox += firstTime.Rate;
                firstTimeExtraBoxDictionary.Add(sumFirstTimeBox, firstTime.Id);
            }
        }
        return firstTimeExtraBoxDictionary;
    }

    /// <summary>
    /// Cumulative weight table from Rate for the main boxes.
    /// </summary>
    private SortedDictionary<int, string> GetNewGachaBox(List<MasterGacha.GachaBox> gachaBoxLst, ref int sumGachaBox)
    {
        SortedDictionary<int, string> gachaBoxDictionary = new SortedDictionary<int, string>();
        if (gachaBoxLst != null && gachaBoxLst.Count > 0)
        {
            foreach (var gachaBox in gachaBoxLst)
            {
                if (gachaBox.Rate <= 0)
                {
                    continue;
                }
                sumGachaBox += gachaBox.Rate;
                gachaBoxDictionary.Add(sumGachaBox, gachaBox.Id);
            }
        }
        return gachaBoxDictionary;
    }

    /// <summary>
    /// Cumulative weight table from Rate for the extra boxes.
    /// </summary>
    private SortedDictionary<int, string> GetNewExtraBox(List<MasterGacha.ExtraBox> extraBoxLst, ref int sumExtraBox)
    {
        SortedDictionary<int, string> extraBoxDictionary = new SortedDictionary<int, string>();
        if (extraBoxLst != null && extraBoxLst.Count > 0)
        {
            foreach (var extraBox in extraBoxLst)
            {
                if (extraBox.Rate <= 0)
                {
                    continue;
                }
                sumExtraBox += extraBox.Rate;
                extraBoxDictionary.Add(sumExtraBox, extraBox.Id);
            }
        }
        return extraBoxDictionary;
    }



    /// <summary>
    /// Checks a request and writes SUCCESS, or FAIL with an error code, into result.result, which
    /// callers read instead of the return value. Special shop, ticket, campaign and step-up gachas
    /// pass after only the turn-count and user checks.
    /// </summary>
    private bool Validate(MasterGacha masterGacha, int numberOfTurnGacha, PlayGachaResult result, bool isGachaSkillFree = false)
    {
        var userInfo = userInfoCrud.FindOneFromDB();
        // Zero or negative turn counts are rejected before anything else.
        if (numberOfTurnGacha < 1)
        {
            result.errorCode = BusinessResult.ERROR_CODE_TURN_GACHA_INVALID;
            result.errorMessage = GameDefine.GACHA_ERR;
            return false;
        }
        if (userInfo == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_USER_INVALID;
            result.errorMessage = GameDefine.GACHA_ERR;
            return false;
        }

        if (masterGacha != null && (masterGacha.IsForSpecialShop || masterGacha.IsForTicket || masterGacha.IsForGachaCampaign || masterGacha.FeatureType == FeatureTypeEnum.STEP_UP))
        {
            result.result = BusinessResult.SUCCESS;
            return true;
        }

        // Order matters: the bypass above runs before the null check, so a null gacha fails here.
        if (masterGacha == null || !TimeFilter(masterGacha.StartDate, masterGacha.EndDate) || masterGacha.GachaType == GachaTypeEnum.RARE_MEDAL)
        {
            result.errorCode = BusinessResult.ERROR_CODE_GACHA_INVALID;
            result.errorMessage = GameDefine.GACHA_ERR_NOT_AVAILABLE;
            return false;
        }

        if (masterGacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
        {
            //check friend point
            if (userInfo.FriendPoint < masterGacha.Price * numberOfTurnGacha)
            {
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_FRIEND_POINT;
                result.errorMessage = GameDefine.GACHA_ERR;
                return false;
            }
        }
        else
        {
            //check diamond
            if (!isGachaSkillFree)
            {
                // Stored in the mission field; it is fetched only when a diamond charge is
                // expected.
                mission = SF.Get<MissionService>().CheckPushMission(SceneTypeEnum.PLAY_GACHA);
                if ((numberOfTurnGacha == 1 && userInfo.Diamond < masterGacha.Price) || (numberOfTurnGacha > 1 && userInfo.Diamond < masterGacha.BatchPrice))
                {
                    //check for mission10
                    if (mission != null && mission.Id != GameDefine.MISSION_10 || mission == null)
                    {
                        result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
                        result.errorMessage = GameDefine.GACHA_ERR;
                        return false;
                    }
                }
            }
            // Keeps BatchQuantity - ExtraNumber from going negative in TurnRareGacha. Example:
            // BatchQuantity 10 with ExtraNumber 11 is rejected.
            if (masterGacha.BatchQuantity > 1 && masterGacha.BatchQuantity < masterGacha.ExtraNumber)
            {
                result.errorCode = BusinessResult.ERROR_CODE_BATCH_EXTRA_INVALID;
                result.errorMessage = GameDefine.GACHA_ERR;
                return false;
            }
            // A batch with extra draws needs extra boxes to draw from.
            if (masterGacha.BatchQuantity > 1 && masterGacha.ExtraNumber > 0)
            {
                if (masterGacha.ExtraBoxList == null || masterGacha.ExtraBoxList.Count == 0)
                {
                    result.errorCode = BusinessResult.ERROR_CODE_BATCH_INVALID;
                    result.errorMessage = GameDefine.GACHA_ERR;
                    return false;
                }
            }
        }
        result.result = BusinessResult.SUCCESS;
        return true;
    }
    #endregion
    #endregion

    #region Get

    /// <summary>
    /// Maximum friend-gacha turns for the first friend gacha in the available list; 0 when there is
    /// none or no list.
    /// </summary>
    public int GetNumOfFriendGacha()
    {
        int maxFriendTurn = 0;
        // GetAllGachaAvailable can return null, so the loop checks for that before reading
        // Count.
        List<MasterGacha> lstGacha = GetAllGachaAvailable();
        for (int i = 0; lstGacha != null && i < lstGacha.Count; i++)
        {
            if (lstGacha[i].GachaType == GachaTypeEnum.FRIEND_GACHA)
            {
                maxFriendTurn = GetMinMaxTurn(lstGacha[i].Id)[1];
                break;
            }
        }
        return maxFriendTurn;
    }

    public MasterGachaBox GetGachaBox(string id)
    {
        return gachaBoxCrud.FindById(id);
    }

    #region minmaxTurn
    /// <summary>
    /// Returns three values: the minimum turns, the maximum turns and, for friend gachas only, the
    /// maximum capped at BATCH_10. Unaffordable gachas give all zeros. Friend example: 250 points
    /// at Price 100 give [1, 2, 2]; 1500 points give [1, 15, 10]. Diamond gachas give [1, 0, 0]
    /// when only a single draw is affordable, and [1, BatchQuantity, 0] when the batch is.
    /// </summary>
    public int[] GetMinMaxTurn(string masterGachaId)
    {
        var gacha = DB.FindById(masterGachaId);
        UserInfo userInfo = userInfoCrud.FindOne();
        int[] minMaxTurn = new int[3];
        if (gacha != null)
        {
            if (gacha.GachaType == GachaTypeEnum.FRIEND_GACHA)
            {
                int friendPoint = userInfo.FriendPoint;
                if (friendPoint < gacha.Price)
                {
                    return minMaxTurn;
                }
                minMaxTurn[0] = 1;
                minMaxTurn[1] = friendPoint / gacha.Price;
                minMaxTurn[2] = minMaxTurn[1] > BATCH_10 ? BATCH_10 : minMaxTurn[1];
            }
            else
            {
                long currentDiamond = userInfo.Diamond;
                if (currentDiamond < gacha.Price)
                {
                    return minMaxTurn;
                }

                minMaxTurn[0] = 1;
                if (currentDiamond < gacha.BatchPrice)
                {
                    return minMaxTurn;
                }
                minMaxTurn[1] = gacha.BatchQuantity;
            }
        }
        return minMaxTurn;
    }
    #endregion
    #endregion

    #region GachaTutorial

    /// <summary>
    /// Tutorial draw of one monster. Unless monsterId is given, it picks a box by rate and then a
    /// monster that is not on the ignore list, and stores that monster's index in the filtered list
    /// as a preference. The monster is then created, its id passed to TutorialService and the gacha
    /// animation scene opened. Validate must pass first.
    /// </summary>
    public PlayGachaResult PlayGachaTutorial(MasterGacha masterGacha, string monsterId = "")
    {
        PlayGachaResult result = new PlayGachaResult();
        result.result = BusinessResult.FAIL;

        Validate(masterGacha, 1, result);
        if (result.result != BusinessResult.FAIL)
        {
            if (string.IsNullOrEmpty(monsterId))
            {
                // ToDictionary needs unique box ids; a repeated id makes it throw
                // ArgumentException.
                Dictionary<string, int> gachaBoxDic = masterGacha.GachaBoxList.ToDictionary(k => k.Id, v => v.Rate);
                int sumRateGachaBox = masterGacha.GachaBoxList.Sum(s => s.Rate);
                string gachaBoxId = RandomService.ProcessRandom<string>(gachaBoxDic, sumRateGachaBox);
                var gachaBox = CRUDFactory.GetCRUDByModel<MasterGachaBox>().FindById(gachaBoxId);

                if (gachaBox != null)
                {
                    //chọn monster
                    string[] ignoreMonster = AppData.GameSetting.IgnoreMonster.Split(new char[] { ' ', ',', '.' });

                    List<MasterGachaBox.Monster> monsterList = gachaBox.MonsterList.Where(s => !ignoreMonster.Contains(s.Id)).ToList();

                    Dictionary<string, int> monsterDic = monsterList.ToDictionary(k => k.Id, v => v.Num);
                    int sumRateMonster = monsterList.Sum(s => s.Num);
                    monsterId = RandomService.ProcessRandom<string>(monsterDic, sumRateMonster);
                    for (int i = 0; i < monsterList.Count; i++)
                    {
                        if (monsterId == monsterList[i].Id)
                        {
                            // The index refers to the filtered list, not the box's full
                            // MonsterList.
                            SF.Get<UserPreferenceService>().SetInt("TUTORIAL_GACHA_MONSTER_ID_INDEX", i);
                            break;
                        }
                    }
                }
            }

            var monster = CRUDFactory.GetCRUDByModel<MasterMonster>().FindById(monsterId);
            UserMonster userMonster = MonsterService.CreateNewUserMonster(monster);
            result.userMonsterLst = new List<UserMonsterNew>() { new UserMonsterNew(userMonster, true) };

            string tutorialMonsterId = result.userMonsterLst[0].userMonster.Id;
            TutorialService.SetGachaMonsterId(tutorialMonsterId);
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_GACHA, result.userMonsterLst, result.userSkillJewelLst, 1, masterGacha.Id, AniGachaType.MONSTER, masterGacha, result.ListUserMaterialGacha());
        }

        return result;
    }
    #endregion

    #region Get Tutorial Monster
    /// <summary>
    /// All non-ignored monsters across the boxes of the GACHA_TUTORIAL gacha, in box order; a
    /// monster in several boxes appears once per box.
    /// </summary>
    public List<MasterGachaBox.Monster> GetTutorialMonster()
    {
        List<MasterGachaBox.Monster> tutorialMonster = new List<MasterGachaBox.Monster>();
        MasterGacha masterGacha = CRUDFactory.GetCRUDByModel<MasterGacha>().FindById(GameDefine.GACHA_TUTORIAL);
        string[] ignoreMonster = AppData.GameSetting.IgnoreMonster.Split(new char[] { ' ', ',', '.' });
        if (masterGacha != null)
        {
            foreach (var gachaBox in masterGacha.GachaBoxList)
            {
                MasterGachaBox masterGachaBox = CRUDFactory.GetCRUDByModel<MasterGachaBox>().FindById(gachaBox.Id);
                if (masterGachaBox != null)
                {
                    tutorialMonster.AddRange(masterGachaBox.MonsterList.Where(s => !ignoreMonster.Contains(s.Id)).ToList());
                }
            }
        }
        return tutorialMonster;
    }
    #endregion

    #region CheckHaveOneTimeGachaMonster

    /// <summary>
    /// True when the user has not yet received the one-time five-star and any available gacha has a
    /// FirstTimeExtraBoxList.
    /// </summary>
    public bool CheckHaveOneTimeGachaMonster()
    {
        UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
        if (userInfo != null && !userInfo.IsReceivedGachaMonster)
        {
            var availableMasterGacha = GetAllGachaAvailable();
            if (availableMasterGacha != null && availableMasterGacha.Count > 0)
            {
                for (int i = 0; i < availableMasterGacha.Count; i++)
                {
                    if (availableMasterGacha[i].FirstTimeExtraBoxList != null && availableMasterGacha[i].FirstTimeExtraBoxList.Count > 0)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    #endregion

    #region Get Monsters in MasterGachaBackground Page

    /// <summary>
    /// Monsters for a gacha's background page: for each priority entry marked GACHA_RECOMMEND, its
    /// OriginalMonster and then its MasterMonster, whichever are set.
    /// </summary>
    public List<MasterMonster> GetAllMonsterInGachaBackGround(MasterGacha masterGacha)
    {
        var masterGachaBG = masterGacha.MasterGachaBackground;
        List<MasterMonster> lstOriginalMonster = new List<MasterMonster>();
        if (masterGachaBG != null && masterGachaBG.PriorityList != null && masterGachaBG.PriorityList.Count > 0)
        {
            foreach (var priority in masterGachaBG.PriorityList)
            {
                if (priority.LoopType == GameDefine.GACHA_RECOMMEND)
                {
                    if (priority.OriginalMonster != null)
                    {
                        lstOriginalMonster.Add(priority.OriginalMonster);
                    }
                    if (priority.MasterMonster != null)
                    {
                        lstOriginalMonster.Add(priority.MasterMonster);
                    }
                }
            }
        }

        return lstOriginalMonster;
    }
    #endregion

    #region CheckGachaGuaranteePoint

    /// <summary>
    /// True when the gacha has guarantees on and the stored points plus this draw reach the
    /// configured threshold. Example: threshold 50, 42 points, 10 turns gives 52, so true. A
    /// missing config or a threshold of 0 or less gives false, as does any type other than monster
    /// or skill, because the points stay -1.
    /// </summary>
    public bool CheckPlayGachaGuarantee(MasterGacha MasterGacha, UserInfo userInfo, int numberOfTurnGacha)
    {
        bool isCheckGachaGuarantee = false;
        if (MasterGacha != null && MasterGacha.IsGachaGuarantee)
        {
            int gachaMinGuaranteePoint = -1;
            int currentGachaPlayPoint = -1;
            CommonResource commonConfig = SF.Get<MasterAppSettingService>().GetConfig<CommonResource>();
            if (commonConfig != null)
            {
                gachaMinGuaranteePoint = commonConfig.GachaGuaranteePointCondition;
            }
            if (userInfo != null)
            {
                switch (MasterGacha.GachaType)
                {
                    case GachaTypeEnum.RARE_MONSTER_GACHA:
                        currentGachaPlayPoint = userInfo.GachaMonsterGuaranteePoint + numberOfTurnGacha;
                        break;
                    case GachaTypeEnum.RARE_SKILL_GACHA:
                        currentGachaPlayPoint = userInfo.GachaSkillGuaranteePoint + numberOfTurnGacha;
                        break;
                }
            }
            isCheckGachaGuarantee = (currentGachaPlayPoint >= gachaMinGuaranteePoint) && gachaMinGuaranteePoint > 0 && currentGachaPlayPoint > 0;
        }
        return isCheckGachaGuarantee;
    }

    /// <summary>
    /// Sends monster and skill gachas with guarantees on to their point updater; other types are
    /// left alone.
    /// </summary>
    public void CheckGachaGuaranteePoint(MasterGacha masterGacha, List<UserMonster> newUserMonsterLst, List<UserSkillJewel> newUserSkillJewelLst, int numberOfTurnGacha)
    {
        if (masterGacha != null && masterGacha.IsGachaGuarantee)
        {
            switch (masterGacha.GachaType)
            {
                case GachaTypeEnum.RARE_MONSTER_GACHA:
                    ProcessCaculatorGachaMonsterGuaranteePoint(masterGacha, newUserMonsterLst, numberOfTurnGacha);
                    break;
                case GachaTypeEnum.RARE_SKILL_GACHA:
                    ProcessCaculatorGachaSkillGuaranteePoint(masterGacha, newUserSkillJewelLst, numberOfTurnGacha);
                    break;
            }
        }
    }

    /// <summary>
    /// After a skill draw, the skill guarantee points are reset to 0 if any jewel has rarity 6 or
    /// more; otherwise the turn count is added. The user is saved only when the value changed, and
    /// a GachaGuaranteeAction records before, after and the drawn ids. Example: 40 points, 10
    /// turns, no six-star gives 50.
    /// </summary>
    public void ProcessCaculatorGachaSkillGuaranteePoint(MasterGacha masterGacha, List<UserSkillJewel> newUserSkillJewelLst, int numberOfTurnGacha)
    {
        if (masterGacha != null && masterGacha.IsGachaGuarantee && newUserSkillJewelLst != null && newUserSkillJewelLst.Count > 0)
        {
            bool haveSixStarSkillJewel = false;
            for (int i = 0; i < newUserSkillJewelLst.Count; i++)
            {
                if (newUserSkillJewelLst[i].RarityTypeInt >= 6)
                {
                    haveSixStarSkillJewel = true;
                    break;
                }
            }
            UserInfo userInfo = userInfoCrud.FindOneFromDB();
            if (userInfo != null)
            {
                //chi save xuong neu co gia tri thay doi
                int beforeGachaGuaranteePoint = userInfo.GachaSkillGuaranteePoint;
                int afterGachaGuaranteePoint = 0;
                if (haveSixStarSkillJewel)
                {
                    userInfo.GachaSkillGuaranteePoint = 0;
                }
                else
                {
                    // On reset, afterGachaGuaranteePoint stays 0, so a reset from 0 counts as no
                    // change and skips the save.
                    afterGachaGuaranteePoint = userInfo.GachaSkillGuaranteePoint += numberOfTurnGacha;
                }
                if (beforeGachaGuaranteePoint != afterGachaGuaranteePoint)
                {
                    userInfoCrud.Update(userInfo);
                }
                List<string> skillsIds = new List<string>();
                for (int i = 0; i < newUserSkillJewelLst.Count; i++)
                {
                    if (newUserSkillJewelLst[i].MasterSkillJewel != null)
                    {
                        skillsIds.Add(newUserSkillJewelLst[i].MasterSkillJewel.Id);
                    }
                }

                ActionWriter actionWriter = ActionWriter.InitWithAction(new GachaGuaranteeAction(masterGacha.Id, masterGacha.GachaType, beforeGachaGuaranteePoint, afterGachaGuaranteePoint, numberOfTurnGacha, null, skillsIds));
                actionWriter.Write();
            }
        }
    }

    /// <summary>
    /// Monster counterpart of the skill updater: a rarity-5-or-higher monster resets the points to
    /// 0, otherwise the turn count is added, and the user is saved only on change.
    /// </summary>
    public void ProcessCaculatorGachaMonsterGuaranteePoint(MasterGacha masterGacha, List<UserMonster> newUserMonsterLst, int numberOfTurnGacha)
    {
        if (masterGacha != null && masterGacha.IsGachaGuarantee && newUserMonsterLst != null && newUserMonsterLst.Count > 0)
        {
            bool haveFiveStarMonster = false;
            for (int i = 0; i < newUserMonsterLst.Count; i++)
            {
                if (newUserMonsterLst[i].Rarity >= 5)
                {
                    haveFiveStarMonster = true;
                    break;
                }
            }
            UserInfo userInfo = userInfoCrud.FindOneFromDB();
            if (userInfo != null)
            {
                //chi save xuong neu co gia tri thay doi
                int beforeGachaGuaranteePoint = userInfo.GachaMonsterGuaranteePoint;
                int afterGachaGuaranteePoint = 0;
                if (haveFiveStarMonster)
                {
                    userInfo.GachaMonsterGuaranteePoint = 0;
                }
                else
                {
                    afterGachaGuaranteePoint = userInfo.GachaMonsterGuaranteePoint += numberOfTurnGacha;
                }
                if (beforeGachaGuaranteePoint != afterGachaGuaranteePoint)
                {
                    userInfoCrud.Update(userInfo);
                }
                List<string> monsterIds = new List<string>();
                for (int i = 0; i < newUserMonsterLst.Count; i++)
                {
                    if (newUserMonsterLst[i].MasterMonster != null)
                    {
                        monsterIds.Add(newUserMonsterLst[i].MasterMonster.Id);
                    }
                }
                ActionWriter actionWriter = ActionWriter.InitWithAction(new GachaGuaranteeAction(masterGacha.Id, masterGacha.GachaType, beforeGachaGuaranteePoint, afterGachaGuaranteePoint, numberOfTurnGacha, monsterIds, null));
                actionWriter.Write();
            }
        }
    }

    /// <summary>
    /// Current step of a step-up gacha, or null without step-up data.
    /// </summary>
    public MasterGacha GetGachaStep(MasterGacha masterGacha)
    {
        if (masterGacha == null || masterGacha.UserGachaStepUp == null)
        {
            return null;
        }

        return masterGacha.UserGachaStepUp.GetGachaStep(masterGacha.UserGachaStepUp.CurrentStep);
    }

    #endregion

    /// <summary>
    /// For step-up skill gachas forced to use the first-time box, replaces one random skill with a
    /// draw from it and returns true. In every other case, including an empty list, it returns
    /// false without changes.
    /// </summary>
    private bool Process6StarSkill(MasterGacha masterGacha, List<UserSkillJewel> newUserSkillJewelLst)
    {
        //nếu không có dữ liệu FirstTimeExtraBoxList thì bỏ qua
        if (masterGacha.FirstTimeExtraBoxList == null || masterGacha.FirstTimeExtraBoxList.Count == 0)
        {
            return false;
        }
        UserInfo userInfo = userInfoCrud.FindOneFromDB();
        bool isForceFirstTimeExtraBox = masterGacha.IsForceFirstTimeExtraBox && masterGacha.FeatureType == FeatureTypeEnum.STEP_UP;
        if (isForceFirstTimeExtraBox)
        {
            int firstTimeRate = 0;
            SortedDictionary<int, string> firstTimeExtraBoxDictionary = GetNewFirstTimeExtraBox(masterGacha.FirstTimeExtraBoxList, ref firstTimeRate);
            if (firstTimeExtraBoxDictionary != null && firstTimeExtraBoxDictionary.Count > 0)
            {
                UserSkillJewel newSkill = CreateNewSkill(firstTimeExtraBoxDictionary, firstTimeRate);
                if (newSkill != null)
                {
                    int rd = UnityEngine.Random.Range(0, newUserSkillJewelLst.Count);
                    if (rd < newUserSkillJewelLst.Count)
                    {
                        newUserSkillJewelLst[rd] = newSkill;
                        return true;
                    }
                }
            }
        }

        return false;
    }
    #region PlayGachaResult Class

    /// <summary>
    /// Outcome of a draw. The lists start empty rather than null, so TurnRareGacha can read
    /// userMonsterLst before anything is drawn.
    /// </summary>
    public class PlayGachaResult : BusinessResult
    {
        public List<UserMonsterNew> userMonsterLst = new List<UserMonsterNew>();
        public List<UserSkillJewelNew> userSkillJewelLst = new List<UserSkillJewelNew>();
        public List<string> userMaterialIdLst = new List<string>();
        /// <summary>
        /// Looks up the user's material record for each drawn id, skipping ids with no record. Each
        /// id is looked up separately, so an id drawn twice gives two entries.
        /// </summary>
        public List<UserMaterial> ListUserMaterialGacha()
        {
            List<UserMaterial> lstMaterial = new List<UserMaterial>();
            if (userMaterialIdLst != null && userMaterialIdLst.Count > 0)
            {
                UserMaterial material = new UserMaterial();
                for (int i = 0; i < userMaterialIdLst.Count; i++)
                {
                    material = CRUDFactory.GetCRUDByModel<UserMaterial>().FindById(userMaterialIdLst[i]);
                    if (material != null)
                    {
                        lstMaterial.Add(material);
                    }
                }
            }
            return lstMaterial;
        }
    }

    #endregion //PlayGachaResult Class
}
