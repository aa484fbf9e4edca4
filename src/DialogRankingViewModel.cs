/*
 * Drives a three-tab ranking dialog (rewards, current ranking and past-season history) by filling
 * bindable properties and two observable collections. PassParams records which tab to open and
 * whether ShowRankingOnly is set. BeforeShow then loads that tab's data and slides its panel to x
 * = 0. The tab click handlers do the same at runtime: they park the other two panels at x = -700
 * and fetch rewards or ranking only while the matching collection is still empty. AfterHide
 * empties both collections so that the next showing refetches instead of appending duplicates, and
 * OnCloseClick parks every panel and reports result 0 through DialogCallBack.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using AppData;
using UnityEngine;
using UnityEngine.UI;
using Foundation.Databinding.Model;

using MiniJSON;

public class DialogRankingViewModel : DialogContext
{
    /// <summary>
    /// Services are resolved once through SF.Get when the view model is constructed. ShowHistoryTab
    /// and ParseReward reuse them for master-data lookups; monsterService supplies both
    /// history-slot leader thumbnails and monster reward icons.
    /// </summary>
    private MonsterService monsterService = SF.Get<MonsterService>();
    private UserSkillJewelService skillJewel = SF.Get<UserSkillJewelService>();
    private MaterialService materialService = SF.Get<MaterialService>();
    private TicketService ticketService = SF.Get<TicketService>();
    /// <summary>
    /// Bound row sources for the ranking and reward lists. ShowRankingTab and ShowRewardTab only
    /// ever append, so rows stay unique only because AfterHide clears both lists and the click
    /// handlers check Count &lt; 1.
    /// </summary>
    public ObservableCollection<RankingModel> ListRanking = new ObservableCollection<RankingModel>();
    public ObservableCollection<RewardModelItem> ListReward = new ObservableCollection<RewardModelItem>();
    /// <summary>
    /// ShowRankingTab sets its LayoutElement preferredHeight to 680 whenever the separate own-rank
    /// row is not filled in: either the user appears in the list or the user has a nonzero
    /// GachiRank.
    /// </summary>
    public GameObject ElementRanking;

    public GameObject Panel_Reward;
    public GameObject Panel_Ranking;
    public GameObject Panel_History;

    /// <summary>
    /// Tab chosen by PassParams or by a click handler. BeforeShow switches on it to decide which
    /// data to load.
    /// </summary>
    private DialogRankingTab CurrentTab;

    /// <summary>
    /// One flag per tab. PassParams, the click handlers and OnCloseClick either set exactly one of
    /// them true or clear all three, so at most one is true at a time.
    /// </summary>
    private bool _isRewardTab = false;
    private bool _isRankingTab = false;
    private bool _isHistoryTab = false;
    
    /// <summary>
    /// True when the current user's CustomerId is among the ranking entries, and forced true when
    /// the user's GachiRank is nonzero; see ShowRankingTab.
    /// </summary>
    private bool _isInTop10 = false;
    private bool _isMy = false;
    
    /// <summary>
    /// Empty-state flags that CheckNoRanking and CheckNoReward recompute from the collection
    /// counts.
    /// </summary>
    private bool _isNoRanking = false;
    private bool _isNoReward = false;

    /// <summary>
    /// Copied from the optional second PassParams argument; false when that argument is absent.
    /// </summary>
    private bool _showRankingOnly = false;

    /// <summary>
    /// Level-icon images of the three history slots. ShowHistoryTab assigns their sprite directly
    /// rather than through a bound property.
    /// </summary>
    public Image IconGachiLevel1st;
    public Image IconGachiLevel2st;
    public Image IconGachiLevel3st;
    public Sprite IconStarBlue;
    public Sprite IconStarBlack;
    /// <summary>
    /// Per-slot history flags. NullData marks a slot with no season entry. Legend marks a season
    /// recorded at GachiLevel 0, which shows a legend rank instead of a level icon and stars.
    /// </summary>
    private bool _is1stNullData = false;
    private bool _is2ndNullData = false;
    private bool _is3rdNullData = false;
    private bool _is1stLegend = false;
    private bool _is2ndLegend = false;
    private bool _is3rdLegend = false;
    #region UI Variable

    /// <summary>
    /// Last ranking payload received by ShowRankingTab; it is only used as the source for building
    /// RankingModel rows.
    /// </summary>
    private List<UserInfoCommon> ListUserInfo = new List<UserInfoCommon>();
    private string _myRank = string.Empty;
    private string _myStar = string.Empty;
    private string _myIcon = string.Empty;
    /// <summary>
    /// These placeholder names stay in the own-rank properties until ShowRankingTab overwrites
    /// them. That happens only when the user's GachiRank is 0 and the user is not in the list.
    /// </summary>
    private string _myYellowName = "Test Yellow";
    private string _myWhiteName = "Test White";
    private string _myName = string.Empty;
    private string _myLevel = string.Empty;
    private string _myLike = string.Empty;
    private string _myShogo = string.Empty;
    private string _myShogoIcon = string.Empty;
    /// <summary>
    /// GetIconRankingName indexes this list from 0 to 6, one sprite per level band, so it needs
    /// seven entries; with fewer, the higher bands throw.
    /// </summary>
    public List<Sprite> ListIconGachiLevel = new List<Sprite>();
    /// <summary>
    /// SetStar indexes each star list from 0 to 4, so every list needs at least five images. The
    /// white, black and blue layers of one slot are hidden together.
    /// </summary>
    public List<Image> ListStar1st_White = new List<Image>();
    public List<Image> ListStar1st_Black = new List<Image>();
    public List<Image> ListStar1st_Blue = new List<Image>();
    public List<Image> ListStar2nd_White = new List<Image>();
    public List<Image> ListStar2nd_Black = new List<Image>();
    public List<Image> ListStar2nd_Blue = new List<Image>();
    public List<Image> ListStar3rd_White = new List<Image>();
    public List<Image> ListStar3rd_Black = new List<Image>();
    public List<Image> ListStar3rd_Blue = new List<Image>();
    /// <summary>
    /// Text for the three history slots. Slot 1st takes the first season returned by
    /// GetHistorySeason, 2nd the second and 3rd the third.
    /// </summary>
    private string _pVpType1st = string.Empty;
    private string _pVpType2nd = string.Empty;
    private string _pVpType3rd = string.Empty;
    private string _gachiLevel1st = string.Empty;
    private string _gachiLevel2nd = string.Empty;
    private string _gachiLevel3rd = string.Empty;
    private string _gachiLegendrank1st = string.Empty;
    private string _gachiLegendrank2nd = string.Empty;
    private string _gachiLegendrank3rd = string.Empty;
    private string _iconLeaderMonster1st = string.Empty;
    private string _iconLeaderMonster2nd = string.Empty;
    private string _iconLeaderMonster3rd = string.Empty;

    #endregion

    #region UI Properties

    /// <summary>
    /// Each property in this region stores its backing field and then calls NotifyProperty with its
    /// own name and the new value. The setters never compare old and new values, so assigning an
    /// equal value still raises a notification.
    /// </summary>
    public bool IsNoRanking
    {
        get
        {
            return _isNoRanking;
        }
        set
        {
            _isNoRanking = value;
            NotifyProperty("IsNoRanking", value);
        }
    }
    public bool IsNoReward
    {
        get
        {
            return _isNoReward;
        }
        set
        {
            _isNoReward = value;
            NotifyProperty("IsNoReward", value);
        }
    }
    public string MyShogoIcon
    {
        get
        {
            return _myShogoIcon;
        }

        set
        {
            _myShogoIcon = value;
            NotifyProperty("MyShogoIcon", value);
        }
    }
    public string MyShogo
    {
        get
        {
            return _myShogo;
        }

        set
        {
            _myShogo = value;
            NotifyProperty("MyShogo", value);
        }
    }
    public string MyLike
    {
        get
        {
            return _myLike;
        }

        set
        {
            _myLike = value;
            NotifyProperty("MyLike", value);
        }
    }
    public string MyLevel
    {
        get
        {
            return _myLevel;
        }

        set
        {
            _myLevel = value;
            NotifyProperty("MyLevel", value);
        }
    }
    public string MyWhiteName
    {
        get
        {
            return _myWhiteName;
        }

        set
        {
            _myWhiteName = value;
            NotifyProperty("MyWhiteName", value);
        }
    }
    public string MyYellowName
    {
        get
        {
            return _myYellowName;
        }

        set
        {
            _myYellowName = value;
            NotifyProperty("MyYellowName", value);
        }
    }
    public string MyName
    {
        get
        {
            return _myName;
        }

        set
        {
            _myName = value;
            NotifyProperty("MyName", value);
        }
    }
    public string MyIcon
    {
        get
        {
            return _myIcon;
        }

        set
        {
            _myIcon = value;
            NotifyProperty("MyIcon", value);
        }
    }
    public string MyRank
    {
        get
        {
            return _myRank;
        }

        set
        {
            _myRank = value;
            NotifyProperty("MyRank", value);
        }
    }
    /// <summary>
    /// ShowRankingTab builds MyStar and MyLike as rich-text strings that start with a sprite tag.
    /// </summary>
    public string MyStar
    {
        get
        {
            return _myStar;
        }

        set
        {
            _myStar = value;
            NotifyProperty("MyStar", value);
        }
    }
    /// <summary>
    /// Set in ShowRankingTab. When it ends false, the separate own-rank properties below were
    /// filled in instead of enlarging ElementRanking.
    /// </summary>
    public bool IsInTop10
    {
        get
        {
            return _isInTop10;
        }
        set
        {
            _isInTop10 = value;
            NotifyProperty("IsInTop10", value);
        }
    }
    public bool IsMy
    {
        get
        {
            return _isMy;
        }
        set
        {
            _isMy = value;
            NotifyProperty("IsMy", value);
        }
    }
    public bool IsRewardTab
    {
        get
        {
            return _isRewardTab;
        }
        set
        {
            _isRewardTab = value;
            NotifyProperty("IsRewardTab", value);
        }
    }
    public bool IsRankingTab
    {
        get
        {
            return _isRankingTab;
        }
        set
        {

            _isRankingTab = value;
            NotifyProperty("IsRankingTab", value);
        }
    }
    public bool IsHistoryTab
    {
        get
        {
            return _isHistoryTab;
        }
        set
        {

            _isHistoryTab = value;
            NotifyProperty("IsHistoryTab", value);
        }
    }
    public bool ShowRankingOnly
    {
        get
        {
            return _showRankingOnly;
        }
        set
        {

            _showRankingOnly = value;
            NotifyProperty("ShowRankingOnly", value);
        }
    }
    /// <summary>
    /// ShowHistoryTab sets these true for each slot beyond the number of seasons returned.
    /// </summary>
    public bool Is1stNullData
    {
        get
        {
            return _is1stNullData;
        }
        set
        {

            _is1stNullData = value;
            NotifyProperty("Is1stNullData", value);
        }
    }
    public bool Is2ndNullData
    {
        get
        {
            return _is2ndNullData;
        }
        set
        {

            _is2ndNullData = value;
            NotifyProperty("Is2ndNullData", value);
        }
    }
    public bool Is3rdNullData
    {
        get
        {
            return _is3rdNullData;
        }
        set
        {

            _is3rdNullData = value;
            NotifyProperty("Is3rdNullData", value);
        }
    }
    public bool Is1stLegend
    {
        get
        {
            return _is1stLegend;
        }
        set
        {

            _is1stLegend = value;
            NotifyProperty("Is1stLegend", value);
        }
    }
    public bool Is2ndLegend
    {
        get
        {
            return _is2ndLegend;
        }
        set
        {

            _is2ndLegend = value;
            NotifyProperty("Is2ndLegend", value);
        }
    }
    public bool Is3rdLegend
    {
        get
        {
            return _is3rdLegend;
        }
        set
        {

            _is3rdLegend = value;
            NotifyProperty("Is3rdLegend", value);
        }
    }

    /// <summary>
    /// Every filled history slot gets the fixed label 1vs1 here.
    /// </summary>
    public string PVpType1st
    {
        get
        {
            return _pVpType1st;
        }
        set
        {
            _pVpType1st = value;
            NotifyProperty("PVpType1st", value);
        }
    }
    public string PVpType2nd
    {
        get
        {
            return _pVpType2nd;
        }
        set
        {

            _pVpType2nd = value;
            NotifyProperty("PVpType2nd", value);
        }
    }
    public string PVpType3rd
    {
        get
        {
            return _pVpType3rd;
        }
        set
        {

            _pVpType3rd = value;
            NotifyProperty("PVpType3rd", value);
        }
    }
    public string GachiLevel1st
    {
        get
        {
            return _gachiLevel1st;
        }
        set
        {
            _gachiLevel1st = value;
            NotifyProperty("GachiLevel1st", value);
        }
    }
    public string GachiLevel2nd
    {
        get
        {
            return _gachiLevel2nd;
        }
        set
        {

            _gachiLevel2nd = value;
            NotifyProperty("GachiLevel2nd", value);
        }
    }
    public string GachiLevel3rd
    {
        get
        {
            return _gachiLevel3rd;
        }
        set
        {

            _gachiLevel3rd = value;
            NotifyProperty("GachiLevel3rd", value);
        }
    }
    public string GachiLegendrank1st
    {
        get
        {
            return _gachiLegendrank1st;
        }
        set
        {
            _gachiLegendrank1st = value;
            NotifyProperty("GachiLegendrank1st", value);
        }
    }
    public string GachiLegendrank2nd
    {
        get
        {
            return _gachiLegendrank2nd;
        }
        set
        {

            _gachiLegendrank2nd = value;
            NotifyProperty("GachiLegendrank2nd", value);
        }
    }
    public string GachiLegendrank3rd
    {
        get
        {
            return _gachiLegendrank3rd;
        }
        set
        {
            _gachiLegendrank3rd = value;
            NotifyProperty("GachiLegendrank3rd", value);
        }
    }
    public string IconLeaderMonster1st
    {
        get
        {
            return _iconLeaderMonster1st;
        }
        set
        {

            _iconLeaderMonster1st = value;
            NotifyProperty("IconLeaderMonster1st", value);
        }
    }
    public string IconLeaderMonster2nd
    {
        get
        {
            return _iconLeaderMonster2nd;
        }
        set
        {
            _iconLeaderMonster2nd = value;
            NotifyProperty("IconLeaderMonster2nd", value);
        }
    }
    public string IconLeaderMonster3rd
    {
        get
        {
            return _iconLeaderMonster3rd;
        }
        set
        {
            _iconLeaderMonster3rd = value;
            NotifyProperty("IconLeaderMonster3rd", value);
        }
    }

    #endregion

    /// <summary>
    /// Fills up to three history slots from GetHistorySeason, with index 0 going to slot 1st. Each
    /// slot shows either a legend rank, when that season's GachiLevel is 0, or a level icon, level
    /// text and a star row built by GetShowStar and SetStar. The Count branches differ only in how
    /// many slots they fill and which slots they mark empty.
    /// </summary>
    public void ShowHistoryTab()
    {
        List<UserGachiSeason> listSeason = SF.Get<GachiService>().GetHistorySeason();

        // With no seasons, all three slots are marked empty and nothing else is touched.
        if(listSeason.Count <= 0){
            Is1stNullData = true;
            Is2ndNullData = true;
            Is3rdNullData = true;
            return;
        }
        else if (listSeason.Count == 1)
        {
            Is2ndNullData = true;
            Is3rdNullData = true;
            PVpType1st = "1vs1";
            // The returned master monster's ThumbnailImageId is read without a null check, so the
            // season's MonsterId has to resolve in master data.
            IconLeaderMonster1st = monsterService.FindMasterMonsterById(listSeason[0].MonsterId).ThumbnailImageId;
            // GachiLevel 0 is the legend case. The legend rank number gets a rank suffix, and the
            // level icon, level text and stars are left as they were.
            if (listSeason[0].GachiLevel == 0)
            {
                Is1stLegend = true;
                GachiLegendrank1st = listSeason[0].LegendRank.ToString() + "位";
            }
            else
            {
                Is1stLegend = false;
                // GetIconRankingName takes the level as a string and parses it back to an int.
                IconGachiLevel1st.sprite = GetIconRankingName(listSeason[0].GachiLevel.ToString());
                GachiLevel1st = listSeason[0].GachiLevel.ToString();
                // GetShowStar derives the blue-star count. SetStar then hides the slots beyond the
                // level's cap and lights the first showStar blue stars.
                int showStar = GetShowStar(listSeason[0].GachiLevel, listSeason[0].GachiStar);
                SetStar(ListStar1st_White, ListStar1st_Black, ListStar1st_Blue, showStar, listSeason[0].GachiLevel);
            }
        }
        else if (listSeason.Count == 2)
        {
            // With two seasons, only the third slot is marked empty.
            Is3rdNullData = true;
            PVpType1st = "1vs1";
            PVpType2nd = "1vs1";
            IconLeaderMonster1st = monsterService.FindMasterMonsterById(listSeason[0].MonsterId).ThumbnailImageId;
            IconLeaderMonster2nd = monsterService.FindMasterMonsterById(listSeason[1].MonsterId).ThumbnailImageId;

            if (listSeason[0].GachiLevel == 0)
            {
                Is1stLegend = true;
                GachiLegendrank1st = listSeason[0].LegendRank.ToString() + "位";
            }
            else
            {
                Is1stLegend = false;
                IconGachiLevel1st.sprite = GetIconRankingName(listSeason[0].GachiLevel.ToString());
                GachiLevel1st = listSeason[0].GachiLevel.ToString();
                int showStar = GetShowStar(listSeason[0].GachiLevel, listSeason[0].GachiStar);
                SetStar(ListStar1st_White, ListStar1st_Black, ListStar1st_Blue, showStar, listSeason[0].GachiLevel);
            }

            // The second season fills slot 2nd by the same rule, using IconGachiLevel2st and the
            // 2nd star lists.
            if (listSeason[1].GachiLevel == 0)
            {
                Is2ndLegend = true;
                GachiLegendrank2nd = listSeason[1].LegendRank.ToString() + "位";
            }
            else
            {
                Is2ndLegend = false;
                IconGachiLevel2st.sprite = GetIconRankingName(listSeason[1].GachiLevel.ToString());
                GachiLevel2nd = listSeason[1].GachiLevel.ToString();
                int showStar = GetShowStar(listSeason[1].GachiLevel, listSeason[1].GachiStar);
                SetStar(ListStar2nd_White, ListStar2nd_Black, ListStar2nd_Blue, showStar, listSeason[1].GachiLevel);
            }
        }

        // This is a separate if, not part of the else-if chain. With exactly three seasons none of
        // the earlier branches ran, so all three slots are filled here.
        if (listSeason.Count == 3)
        {
            PVpType1st = "1vs1";
            PVpType2nd = "1vs1";
            PVpType3rd = "1vs1";
            IconLeaderMonster1st = monsterService.FindMasterMonsterById(listSeason[0].MonsterId).ThumbnailImageId;
            IconLeaderMonster2nd = monsterService.FindMasterMonsterById(listSeason[1].MonsterId).ThumbnailImageId;
            IconLeaderMonster3rd = monsterService.FindMasterMonsterById(listSeason[2].MonsterId).ThumbnailImageId;

            if (listSeason[0].GachiLevel == 0)
            {
                Is1stLegend = true;
                GachiLegendrank1st = listSeason[0].LegendRank.ToString() + "位";
            }
            else
            {
                Is1stLegend = false;
                IconGachiLevel1st.sprite = GetIconRankingName(listSeason[0].GachiLevel.ToString());
                GachiLevel1st = listSeason[0].GachiLevel.ToString();
                int showStar = GetShowStar(listSeason[0].GachiLevel, listSeason[0].GachiStar);
                SetStar(ListStar1st_White, ListStar1st_Black, ListStar1st_Blue, showStar, listSeason[0].GachiLevel);
            }

            if (listSeason[1].GachiLevel == 0)
            {
                Is2ndLegend = true;
                GachiLegendrank2nd = listSeason[1].LegendRank.ToString() + "位";
            }
            else
            {
                Is2ndLegend = false;
                IconGachiLevel2st.sprite = GetIconRankingName(listSeason[1].GachiLevel.ToString());
                GachiLevel2nd = listSeason[1].GachiLevel.ToString();
                int showStar = GetShowStar(listSeason[1].GachiLevel, listSeason[1].GachiStar);
                SetStar(ListStar2nd_White, ListStar2nd_Black, ListStar2nd_Blue, showStar, listSeason[1].GachiLevel);
            }

            if (listSeason[2].GachiLevel == 0)
            {
                Is3rdLegend = true;
                GachiLegendrank3rd = listSeason[2].LegendRank.ToString() + "位";
            }
            else
            {
                Is3rdLegend = false;
                IconGachiLevel3st.sprite = GetIconRankingName(listSeason[2].GachiLevel.ToString());
                GachiLevel3rd = listSeason[2].GachiLevel.ToString();
                int showStar = GetShowStar(listSeason[2].GachiLevel, listSeason[2].GachiStar);
                SetStar(ListStar3rd_White, ListStar3rd_Black, ListStar3rd_Blue, showStar, listSeason[2].GachiLevel);
            }
        }
    }

    /// <summary>
    /// Shapes one slot's star row. Stars past the level's cap are hidden on all three layers, then
    /// blue stars are enabled for the first showStar positions. The cap bands match GetShowStar: up
    /// to level 10 gives 5, levels 11 to 15 give 4, levels 16 to 20 give 3, and above 20 gives 2.
    /// </summary>
    public void SetStar(List<Image> listStar_White, List<Image> listStar_Black, List<Image> listStar_Blue, int showStar, int gachiLevel)
    {
        int maxStar = 0;
        if (gachiLevel <= 10)
        {
            maxStar = 5;
        }
        else if (gachiLevel <= 15)
        {
            maxStar = 4;
        }
        else if (gachiLevel <= 20)
        {
            maxStar = 3;
        }
        else
        {
            maxStar = 2;
        }

        // Walks down from index 4 to the cap. Level 12 (cap 4) hides only index 4; level 22 (cap
        // 2) hides indices 4, 3 and 2; with cap 5 the loop body never runs.
        for (int i = 4; i > maxStar - 1; i--)
        {
            listStar_White[i].gameObject.SetActive(false);
            listStar_Black[i].gameObject.SetActive(false);
            listStar_Blue[i].gameObject.SetActive(false);
        }

        // A showStar of zero or less turns off every blue star. Blue visibility uses
        // Image.enabled, which is separate from the GameObject deactivation above, so a
        // deactivated slot stays hidden even if its blue image is enabled.
        if (showStar <= 0)
        {
            for (int i = 0; i < 5; i++)
            {
                listStar_Blue[i].enabled = false;
            }
        }
        else
        {
            // For showStar 3, indices 0 to 2 are enabled and 3 and 4 disabled; any value of 5 or
            // more enables all five.
            for (int i = 0; i < 5; i++)
            {
                if (i < showStar)
                {
                    listStar_Blue[i].enabled = true;
                }
                else
                {
                    listStar_Blue[i].enabled = false;
                }
            }
        }
    }

    /// <summary>
    /// Derives a slot's blue-star count from gachiStar. It subtracts the GachiLevelStar entry for
    /// gachiLevel + 1 from MasterAppSetting, then the level's star cap (same bands as SetStar),
    /// then 1 more.
    /// </summary>
    public int GetShowStar(int gachiLevel, int gachiStar){

        Dictionary<int, int> gachiLevelStar = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().GachiLevelStar;

        int maxStar = 0;
        if (gachiLevel <= 10)
        {
            maxStar = 5;
        }
        else if (gachiLevel <= 15)
        {
            maxStar = 4;
        }
        else if (gachiLevel <= 20)
        {
            maxStar = 3;
        }
        else
        {
            maxStar = 2;
        }

        int star = gachiStar;
        // Levels below 25 look up key gachiLevel + 1, which throws KeyNotFoundException if that
        // key is missing. Level 25 and above subtract nothing here.
        int premoteStar = gachiLevel < 25 ? gachiLevelStar[gachiLevel + 1] : 0;
        // Example: level 12 has cap 4; with gachiStar 30 and an entry of 24 under key 13, the
        // result is 30 - 24 - 4 - 1 = 1. A result of zero or below leaves every blue star off in
        // SetStar.
        int showStar = star - premoteStar - maxStar -1;

        return showStar;
    }

    /// <summary>
    /// Maps a level given as a string to a sprite index in ListIconGachiLevel: below 1 gives 0, 1
    /// to 5 gives 1, 6 to 10 gives 2, 11 to 15 gives 3, 16 to 20 gives 4, 21 to 25 gives 5, and
    /// above 25 gives 6. int.Parse throws FormatException on non-numeric text; the callers here
    /// always pass an int's ToString.
    /// </summary>
    public Sprite GetIconRankingName(string rank)
    {
        int gachiRank = int.Parse(rank);
        if(gachiRank < 1)
        {
            return ListIconGachiLevel[0];
        }
        else if (gachiRank <= 5 && gachiRank > 0)
        {
            return ListIconGachiLevel[1];
        }
        else if ((gachiRank <= 10 && gachiRank > 5))
        {
            return ListIconGachiLevel[2];
        }
        else if ((gachiRank <= 15 && gachiRank > 10))
        {
            return ListIconGachiLevel[3];
        }
        else if ((gachiRank <= 20 && gachiRank > 15))
        {
            return ListIconGachiLevel[4];
        }
        else if ((gachiRank <= 25 && gachiRank > 20))
        {
            return ListIconGachiLevel[5];
        }
        else
        {
            return ListIconGachiLevel[6];
        }
    }

    #region Dialog Events

    /// <summary>
    /// Clears all tab flags and parks all three panels at x = -700 before reporting 0 through
    /// DialogCallBack. A later BeforeShow moves only the chosen panel to 0, so it relies on the
    /// other two already being parked.
    /// </summary>
    public void OnCloseClick()
    {
        IsRewardTab = false;
        IsRankingTab = false;
        IsHistoryTab = false;
        ChangePositionXContentDialog(DialogRankingTab.REWARD, -700);
        ChangePositionXContentDialog(DialogRankingTab.RANKING, -700);
        ChangePositionXContentDialog(DialogRankingTab.HISTORY, -700);
        DialogCallBack(0);
    }

    #endregion

    /// <summary>
    /// Calls the base first, then reads args[0] as a DialogRankingTab to set the tab flags and
    /// CurrentTab; args must hold at least one element. A value outside the three cases leaves the
    /// flags and CurrentTab as they were. An optional args[1] is unboxed as a bool for
    /// ShowRankingOnly.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        switch ((DialogRankingTab)args[0])
        {
            case DialogRankingTab.REWARD:
                IsRewardTab = true;
                IsRankingTab = false;
                IsHistoryTab = false;
                CurrentTab = DialogRankingTab.REWARD;
                break;
            case DialogRankingTab.RANKING:
                IsRewardTab = false;
                IsRankingTab = true;
                IsHistoryTab = false;
                CurrentTab = DialogRankingTab.RANKING;
                break;
            case DialogRankingTab.HISTORY:
                IsHistoryTab = true;
                IsRankingTab = false;
                IsRewardTab = false;
                CurrentTab = DialogRankingTab.HISTORY;
                break;
            default:
                break;
        }

        if (args.Length > 1) { 
            ShowRankingOnly = (bool)args[1];
        }
        else
        {
            ShowRankingOnly = false;
        }
    }

    public override void BeforeLoad() {
        base.BeforeLoad();
    }

    /// <summary>
    /// Loads data only for CurrentTab and moves that panel to x = 0. The other panels keep whatever
    /// x they had, which OnCloseClick left at -700.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();

        switch (CurrentTab)
        {
            case DialogRankingTab.REWARD:
                ShowRewardTab();
                // Checks ListReward as it stands when ShowRewardTab returns; the reward callback
                // also sets IsNoReward itself when it runs.
                CheckNoReward();
                ChangePositionXContentDialog(DialogRankingTab.REWARD, 0);
                break;
            case DialogRankingTab.RANKING:
                ShowRankingTab();
                // ShowRankingTab's success callback calls CheckNoRanking again, so the flag is
                // recomputed once rows exist.
                CheckNoRanking();
                ChangePositionXContentDialog(DialogRankingTab.RANKING, 0);
                break;
            case DialogRankingTab.HISTORY:
                // History needs no empty check here, because ShowHistoryTab marks missing slots
                // through the NullData flags.
                ShowHistoryTab();
                ChangePositionXContentDialog(DialogRankingTab.HISTORY, 0);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Emptying both collections after hiding is what stops the next BeforeShow, which appends
    /// unconditionally, from doubling the rows.
    /// </summary>
    public override void AfterHide() 
    {
        base.AfterHide();
        ListRanking.Clear();
        ListReward.Clear();
    }

    /// <summary>
    /// Requests the reward table from GachiService and, in the callback, appends each reward's
    /// items to ListReward. Nothing is cleared first, so callers rely on the list being empty:
    /// AfterHide has cleared it, or a click handler found it empty.
    /// </summary>
    public void ShowRewardTab()
    {
        SF.Get<GachiService>().GetGachiReward((List<MasterGameReward> data) => {
            List<MasterGameReward> listGameFullReward = data;
            
            for (int i = 0; i < listGameFullReward.Count; i++) {
                // The index i becomes the SortKey string shared by every item of that reward; for
                // example, all items of the third reward get 2.
                List<RewardModelItem> reward = ParseReward(listGameFullReward[i], i.ToString());
                for (int j = 0; j < reward.Count; j++) {
                    ListReward.Add(reward[j]);
                }
            }

          	IsNoReward = false;
        });
    }

    /// <summary>
    /// Expands one MasterGameReward into display items in a fixed order: the five currencies, each
    /// only when positive; the title, when ShougoId is non-empty; then one item per entry of the
    /// monster, jewel, material and ticket lists. Every item gets the same SortKey and the reward's
    /// Title as its name.
    /// </summary>
    public List<RewardModelItem> ParseReward(MasterGameReward fullReward, string sortKey) {
        List<RewardModelItem> rewardItems = new List<RewardModelItem>();
        
        if(fullReward.Gold > 0) {
			RewardModelItem itemGold = new RewardModelItem();
			itemGold.SortKey = sortKey;
			// Concatenating the enum value into a string uses its member name, so the icon key is
			// TextureManager.PREFIX followed by GIFT_ and the member name.
			itemGold.IconReward = TextureManager.PREFIX + "GIFT_"+ RewardTypeEnum.GOLD;
			itemGold.RewardName = fullReward.Title;
			// An int plus a string concatenates, so a Gold of 500 gives 500 followed by the
			// GIFT_GOLD text, not a numeric sum.
			itemGold.RewardNum = fullReward.Gold + GameDefine.GIFT_GOLD;
            rewardItems.Add(itemGold);
		}
        
        if(fullReward.Diamond > 0) {
			RewardModelItem itemDiamond = new RewardModelItem();
			itemDiamond.SortKey = sortKey;
			itemDiamond.IconReward = TextureManager.PREFIX + "GIFT_"+  RewardTypeEnum.DIAMOND;
			itemDiamond.RewardName = fullReward.Title;
			itemDiamond.RewardNum = fullReward.Diamond + GameDefine.INDIVIDUAL;
            rewardItems.Add(itemDiamond);
		}
        
        if(fullReward.FriendPoint > 0) {
			RewardModelItem itemFriendPoint = new RewardModelItem();
			itemFriendPoint.SortKey = sortKey;
			itemFriendPoint.IconReward = TextureManager.PREFIX + "GIFT_"+  RewardTypeEnum.FRIEND_POINT;
			itemFriendPoint.RewardName = fullReward.Title;
			itemFriendPoint.RewardNum = fullReward.FriendPoint+ GameDefine.GIFT_FRIEND_POINT;
            rewardItems.Add(itemFriendPoint);
		}
        
        if(fullReward.RareMedal > 0) {
			RewardModelItem itemRareMedal = new RewardModelItem();
			itemRareMedal.SortKey = sortKey;
			itemRareMedal.IconReward = TextureManager.PREFIX + "GIFT_"+  RewardTypeEnum.RARE_MEDAL;
			itemRareMedal.RewardName = fullReward.Title;
			itemRareMedal.RewardNum = fullReward.RareMedal + GameDefine.SHEET;
            rewardItems.Add(itemRareMedal);
		}

        if(fullReward.BattlePoint > 0) {
			RewardModelItem itemBattlePoint = new RewardModelItem();
			itemBattlePoint.SortKey = sortKey;
			itemBattlePoint.IconReward = TextureManager.PREFIX + "GIFT_"+  RewardTypeEnum.BATTLE_POINT;
			itemBattlePoint.RewardName = fullReward.Title;
			itemBattlePoint.RewardNum = fullReward.BattlePoint + GameDefine.INDIVIDUAL;
            rewardItems.Add(itemBattlePoint);
		}  

        // The title item uses the reward's own ImageId as its icon and the ShougoId itself as
        // RewardNum, rather than a count.
        if(fullReward.ShougoId != null && fullReward.ShougoId != string.Empty) {
			RewardModelItem itemShogo = new RewardModelItem();
			itemShogo.SortKey = sortKey;
			itemShogo.IconReward = fullReward.ImageId;
			itemShogo.RewardName = fullReward.Title;
			itemShogo.RewardNum = fullReward.ShougoId;
            rewardItems.Add(itemShogo);
		}    
        
        // All four lists are read through Count without a null check, so each must be non-null
        // even when empty. Each lookup result (monster, jewel, material, ticket) is also
        // dereferenced without a check.
        if(fullReward.MonsterList.Count > 0) {
            for (int i = 0; i < fullReward.MonsterList.Count; i++)
            {
                RewardModelItem itemMonster = new RewardModelItem();
                itemMonster.SortKey = sortKey;
                string id = fullReward.MonsterList[i].Id;
                MasterMonster masterMonster = monsterService.FindMasterMonsterById(id);
                itemMonster.IconReward = masterMonster.ThumbnailImageId;
                itemMonster.RewardName = fullReward.Title;
                itemMonster.RewardNum = fullReward.MonsterList[i].Num + GameDefine.REWARD_UNIT_MONSTER;
                rewardItems.Add(itemMonster);
            }
		}

        if(fullReward.JewelList.Count > 0) {
            for (int i = 0; i < fullReward.JewelList.Count; i++)
            {
                RewardModelItem itemJewel = new RewardModelItem();
                itemJewel.SortKey = sortKey;
                string id = fullReward.JewelList[i].Id;
                MasterSkillJewel jewel = skillJewel.FindMasterJewel(id);
                itemJewel.IconReward = jewel.Image;
                itemJewel.RewardName = fullReward.Title;
                itemJewel.RewardNum = fullReward.JewelList[i].Num + GameDefine.INDIVIDUAL;
                rewardItems.Add(itemJewel);
            }
		}
        
        if(fullReward.MaterialList.Count > 0) {
            for (int i = 0; i < fullReward.MaterialList.Count; i++)
            {
                RewardModelItem itemMaterial = new RewardModelItem();
                itemMaterial.SortKey = sortKey;
                string id = fullReward.MaterialList[i].Id;
                MasterMaterial material = materialService.FindMasterMaterial(id);
                itemMaterial.IconReward = material.IconId;
                itemMaterial.RewardName = fullReward.Title;
                itemMaterial.RewardNum = fullReward.MaterialList[i].Num + GameDefine.INDIVIDUAL;
                rewardItems.Add(itemMaterial);
            }      
		}
        
        if(fullReward.QuestTicketList.Count > 0) {
            for (int i = 0; i < fullReward.QuestTicketList.Count; i++)
            {
                RewardModelItem itemTicket = new RewardModelItem();
                itemTicket.SortKey = sortKey;
                string id = fullReward.QuestTicketList[i].Id;

                MasterQuestTicket ticket = ticketService.FindMasterTicket(id);
                itemTicket.IconReward = ticket.ImageId;
                itemTicket.RewardName = fullReward.Title;
                itemTicket.RewardNum = fullReward.QuestTicketList[i].Num + GameDefine.SHEET;
                rewardItems.Add(itemTicket);
            }
		}
        return rewardItems;
    }

    /// <summary>
    /// Fetches the current ranking through RefreshGachiRanking and appends one RankingModel per
    /// entry to ListRanking, marking places 1 to 3 and the current user's row. It then decides
    /// whether the user's own rank goes in a separate row or whether ElementRanking is enlarged
    /// instead. Failures are only logged.
    /// </summary>
    public void ShowRankingTab()
    {
        // On failure, the status code and reason are packed into a UserInfoResult and written to
        // the Unity log. The result goes nowhere else, so the ranking lists keep their previous
        // contents.
        Action<APIBase<Dictionary<string, object>>, string> onFailCallback = (APIBase<Dictionary<string, object>> apiRef, string reason) =>
        {
            UserInfoService.UserInfoResult resultUpdateMission = new UserInfoService.UserInfoResult();
            resultUpdateMission.result = BusinessResult.FAIL;
            resultUpdateMission.errorCode = apiRef.StatusCode;
            resultUpdateMission.errorMessage = string.Format(
                    "UserInfoCommon [Error:{0}, Message:{1}]",
                    apiRef.StatusCode,
                    reason
            );
            Debug.Log(resultUpdateMission.errorCode.ToString() + "," + resultUpdateMission.errorMessage.ToString());
        };
        SF.Get<GachiService>().RefreshGachiRanking((List<UserInfoCommon> data) => {
            
            ListUserInfo = data;
            UserInfo userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
            UserInfoCommon userInfoCommon = SF.Get<UserInfoCommonService>().GetCurentUserInfoConmmon();
            // Reset before matching so that a previous fetch's result does not carry over.
            IsInTop10 = false;
            // A value of -1 means the user was not found; no loop index equals it, so no row gets
            // IsMy.
            int current_rank = -1;
            // Matching is by CustomerId. If the id appears more than once the last index wins, and
            // IsInTop10 becomes true on any match whatever the list length.
            for (int i = 0; i < ListUserInfo.Count; i++) 
            {
                Debug.Log(data[i].CustomerId + "," + userInfoCommon.CustomerId);
                if (userInfoCommon.CustomerId == ListUserInfo[i].CustomerId)
                {
                    IsInTop10 = true;
                    current_rank = i;
                }
            }
            for (int i = 0; i < ListUserInfo.Count; i++)
            {
                RankingModel ranking = new RankingModel();
                // Positional flags: indices 0, 1 and 2 get Is1st, Is2nd and Is3rd. Rows are added
                // in the order the service returned them.
                if (i == 0) {
                    ranking.Is1st = true;
                }
                if (i == 1) {
                    ranking.Is2nd = true;
                }
                if (i == 2) {
                    ranking.Is3rd = true;
                }
                if(i == current_rank) { 
                    ranking.IsMy = true;
                }
                // Text fields are built by string concatenation. The sprite prefixes are rich-text
                // sprite tags placed before the star and like counts.
                ranking.MyRank = ListUserInfo[i].LegendRank + GameDefine.RANK_FIELD;
                ranking.MyStar = "<sprite=17>" + ListUserInfo[i].GachiStar;
                ranking.MyIcon = ListUserInfo[i].Leader.ThumbnailImageId;
                ranking.MyYellowName = ListUserInfo[i].HeadTitle + ListUserInfo[i].TailTitle;
                ranking.MyWhiteName = ListUserInfo[i].Nickname;
                ranking.MyLevel = ListUserInfo[i].Rank + "";
                ranking.MyLike = "<sprite=10>" + ListUserInfo[i].CountGoodJob;
                ranking.MyShogo = ListUserInfo[i].GachiRank + "";
                ranking.MyShogoIcon = string.Empty;
                ListRanking.Add(ranking);
            }

            // When the user's GachiRank is 0, ElementRanking is enlarged to 680 if the user is
            // already listed; otherwise the own-rank properties are filled from userInfoCommon. A
            // nonzero GachiRank forces IsInTop10 true and only enlarges the element.
            if (userInfoCommon.GachiRank == 0)
            {
                if (IsInTop10)
                {
                    ElementRanking.GetComponent<LayoutElement>().preferredHeight = 680f;
                }
                else
                {
                    MyRank = userInfoCommon.LegendRank + GameDefine.RANK_FIELD;
                    MyStar = "<sprite=17>" + userInfoCommon.GachiStar;
                    MyIcon = userInfoCommon.Leader.ThumbnailImageId;
                    MyYellowName = userInfoCommon.HeadTitle + userInfoCommon.TailTitle;
                    MyWhiteName = userInfoCommon.Nickname;
                    MyLevel = userInfoCommon.Rank + "";
                    MyLike = "<sprite=10>" + userInfoCommon.CountGoodJob;
                    MyShogo = userInfoCommon.GachiRank + "";
                    MyShogoIcon = string.Empty;

                    // MyName carries the same nickname as MyWhiteName.
                    MyName = userInfoCommon.Nickname;
                }
            }
            else
            {
                IsInTop10 = true;
                ElementRanking.GetComponent<LayoutElement>().preferredHeight = 680f;
            }
            // Recomputed here because the rows were just added inside this callback.
            CheckNoRanking();
        }, onFailCallback);
    }

    /// <summary>
    /// True only when ListRanking has no rows; CheckNoReward applies the same rule to ListReward.
    /// </summary>
    public void CheckNoRanking()
    {
        if (ListRanking.Count < 1)
        {
            IsNoRanking = true;
        }
        else
        {
            IsNoRanking = false;
        }
    }

    public void CheckNoReward()
    {
        if (ListReward.Count < 1)
        {
            IsNoReward = true;
        }
        else
        {
            IsNoReward = false;
        }
    }

    #region MyRegion
    /// <summary>
    /// Sets CurrentTab and the three flags, moves the reward panel to 0 and the other two to -700,
    /// and fetches rewards only while ListReward is empty, so repeated clicks do not duplicate
    /// rows.
    /// </summary>
    public void OnClickReward()
    {
        CurrentTab = DialogRankingTab.REWARD;
        IsRewardTab = true;
        IsRankingTab = false;
        IsHistoryTab = false;
        ChangePositionXContentDialog(DialogRankingTab.REWARD, 0);
        ChangePositionXContentDialog(DialogRankingTab.RANKING, -700);
        ChangePositionXContentDialog(DialogRankingTab.HISTORY, -700);
        if (ListReward.Count < 1)
        {
            ShowRewardTab();
        }
        // Runs right after a possible fetch, with the same timing as the check in BeforeShow.
        CheckNoReward();
    }
    /// <summary>
    /// Same pattern as OnClickReward, applied to the ranking panel and ListRanking.
    /// </summary>
    public void OnClickRanking()
    {
        CurrentTab = DialogRankingTab.RANKING;
        IsRewardTab = false;
        IsRankingTab = true;
        IsHistoryTab = false;
        ChangePositionXContentDialog(DialogRankingTab.REWARD, -700);
        ChangePositionXContentDialog(DialogRankingTab.RANKING, 0);
        ChangePositionXContentDialog(DialogRankingTab.HISTORY, -700);
        if (ListRanking.Count < 1)
        {
            ShowRankingTab();
        }
        CheckNoRanking();
    }
    /// <summary>
    /// History has no collection to guard, so ShowHistoryTab runs on every click; it overwrites the
    /// slot properties instead of appending.
    /// </summary>
    public void OnClickHistory()
    {
        CurrentTab = DialogRankingTab.HISTORY;
        IsRewardTab = false;
        IsRankingTab = false;
        IsHistoryTab = true;
        ChangePositionXContentDialog(DialogRankingTab.REWARD, -700);
        ChangePositionXContentDialog(DialogRankingTab.RANKING, -700);
        ChangePositionXContentDialog(DialogRankingTab.HISTORY, 0);

        ShowHistoryTab();
    }

    /// <summary>
    /// Moves one tab's panel horizontally by rewriting the x of its RectTransform.position, a
    /// world-space position, while keeping y and z. Vector3 is a struct, so the modified copy has
    /// to be assigned back for the move to take effect.
    /// </summary>
    public void ChangePositionXContentDialog(DialogRankingTab tab, int x)
    {
        if (tab == DialogRankingTab.REWARD)
        {
            Vector3 a = Panel_Reward.GetComponent<RectTransform>().position;
            a.Set(x, a.y, a.z);
            Panel_Reward.GetComponent<RectTransform>().position = a;
        }
        if (tab == DialogRankingTab.RANKING)
        {
            Vector3 a = Panel_Ranking.GetComponent<RectTransform>().position;
            a.Set(x, a.y, a.z);
            Panel_Ranking.GetComponent<RectTransform>().position = a;
        }
        if (tab == DialogRankingTab.HISTORY)
        {
            Vector3 a = Panel_History.GetComponent<RectTransform>().position;
            a.Set(x, a.y, a.z);
            Panel_History.GetComponent<RectTransform>().position = a;
        }
    }
    #endregion
}
