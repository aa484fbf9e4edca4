/*
 * Shows the end-of-season result for offline arena: rank, season name, class icon and a list of
 * reward rows, with an intro fade before the reward view. BeforeShow reads the pending season
 * reward record and starts CreateReward. CreateReward builds one row per frame through
 * CreateRewardItem and AddRewardItem, and only at the end marks the dialog ready. AfterShow fades
 * the intro in and enables taps, and OnTabScreen fades it out and triggers the reward animation.
 * OnCloseDialog reports the record back to the service and opens the offline ranking scene.
 */
using AppData;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;


public class DialogGachiEndSeasonOfflineViewModel : DialogContext
{

    #region Parameters
    /// <summary>
    /// Bottom padding for the reward list, used only while the class reward is shown.
    /// </summary>
    private const int SIZE_CLASS = 145;
    private string _startImage1 = string.Empty;
    private string _startImage2 = string.Empty;
    private string _startImage3 = string.Empty;
    private string _currentRanking = string.Empty;
    private string _seasonName = string.Empty;
    private string _classIcon = string.Empty;
    private string _classInfo = string.Empty;

    private bool _isShowPanelReward;
    private bool _isShowClassReward;
    private bool _isStartAnim = false;
    /// <summary>
    /// False during the fades; set true only when the fade-in completes.
    /// </summary>
    private bool _canClick;

    public ListPoolBinder listPool;

    public CanvasGroup alphaCanvas;

    public TMPro.TextMeshPro Text1;
    public TMPro.TextMeshPro Text2;
    /// <summary>
    /// Rows bound to the reward list, added by AddRewardItem in the order the four reward ids are
    /// processed.
    /// </summary>
    public Foundation.Databinding.Model.ObservableCollection<RewardModelController> ListRewardEndSeason;
    public Animator MainAnim;
    public RectTransform ScrollView;
    /// <summary>
    /// Returned by IsReadyShow; set only at the end of CreateReward.
    /// </summary>
    bool isReadyShow = false;
    /// <summary>
    /// The reward record on display; when null, OnCloseDialog skips the service update and the
    /// scene switch.
    /// </summary>
    private AppData.UserArenaSeasonOffline curUser;

    public AREANATYPE AREANATYPE;

    private string _arenaMainText;
    
    GiftboxService GiftboxService = SF.Get<GiftboxService>();
    ArenaService arenaService = SF.Get<ArenaService>();
    Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();
    ArenaOfflineService arenaOfflineService = SF.Get<ArenaOfflineService>();
    #endregion

    #region Constructor

    public DialogGachiEndSeasonOfflineViewModel()
    {
        ListRewardEndSeason = new ObservableCollection<RewardModelController>();
    }


    #endregion

    #region Properties
    public string StartImage1
    {
        get
        {
            return _startImage1;
        }
        set
        {
            _startImage1 = value;
            NotifyProperty("StartImage1", value);
        }
    }

    public string StartImage2
    {
        get
        {
            return _startImage2;
        }
        set
        {
            _startImage2 = value;
            NotifyProperty("StartImage2", value);
        }
    }

    public string StartImage3
    {
        get
        {
            return _startImage3;
        }
        set
        {
            _startImage3 = value;
            NotifyProperty("StartImage3", value);
        }
    }

    public string CurrentRanking
    {
        get
        {
            return _currentRanking;
        }
        set
        {
            _currentRanking = value;
            NotifyProperty("CurrentRanking", value);
        }
    }

    public string SeasonName
    {
        get
        {
            return _seasonName;
        }
        set
        {
            _seasonName = value;
            NotifyProperty("SeasonName", value);
        }
    }

    public string ClassIcon
    {
        get
        {
            return _classIcon;
        }
        set
        {
            _classIcon = value;
            NotifyProperty("ClassIcon", value);
        }
    }

    public string ClassInfo
    {
        get
        {
            return _classInfo;
        }
        set
        {
            _classInfo = value;
            NotifyProperty("ClassInfo", value);
        }
    }

    public bool IsShowPanelReward
    {
        get
        {
            return _isShowPanelReward;
        }
        set
        {
            _isShowPanelReward = value;
            NotifyProperty("IsShowPanelReward", value);
        }
    }

    public bool IsShowClassReward
    {
        get
        {
            return _isShowClassReward;
        }
        set
        {
            _isShowClassReward = value;
            NotifyProperty("IsShowClassReward", value);
        }
    }

    public bool IsStartAnim
    {
        get
        {
            return _isStartAnim;
        }
        set
        {
            _isStartAnim = value;
            NotifyProperty("IsStartAnim", value);
        }
    }

    public bool CanClick
    {
        get
        {
            return _canClick;
        }
        set
        {
            _canClick = value;
            NotifyProperty("CanClick", value);
        }
    }

    #endregion

    #region methods

    /// <summary>
    /// Not cached, and AfterHide destroys the object, so reward rows and curUser never carry over
    /// to a later showing.
    /// </summary>
    public override bool IsCache
    {
        get
        {
            return false;
        }
    }

    public override bool IsReadyShow
    {
        get
        {
            return isReadyShow;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        IsStartAnim = true;
        ArenaOfflineConfig data = SF.Get<MasterAppSettingService>().GetConfig<ArenaOfflineConfig>();
        // If the config is missing, the three images keep their current values, which are empty on
        // a fresh instance.
        if (data != null)
        {
            StartImage1 = data.StartImage1Id;
            StartImage2 = data.StartImage2Id;
            StartImage3 = data.ImageAnimStartEnd2Id;
        }

        CanClick = false;

        // Defaults before the record is read: no rank, empty season name, panel shown and taps
        // off.
        CurrentRanking = GameDefine.NONE_FIELD;
        SeasonName = string.Empty;

        IsShowPanelReward = true;

        curUser = arenaOfflineService.GetSeasonReward();
        if (curUser != null)
        {
            // A positive rank replaces the placeholder and hides the panel for now; CreateReward
            // sets IsShowPanelReward again once the rows exist.
            if (curUser.ArenaRank > 0)
            {
                CurrentRanking = curUser.ArenaRank.ToString();

                IsShowPanelReward = false;
            }
            if(curUser.MasterArenaSeasonOffline != null)
            {
                SeasonName = curUser.MasterArenaSeasonOffline.Title;
            }
            
            StartCoroutine(CreateReward(curUser));
        }
        else
        {
            // With no record the dialog closes at once and no rows are built.
            DialogCallBack();
        }
    }

    IEnumerator CreateReward(UserArenaSeason curUser)
    {
        // The loading overlay covers the build; HideLoading runs only when the coroutine reaches
        // its end.
        SceneManager.Instance.ShowLoading(true, true);

        ClassIcon = arenaOfflineService.GetIconClass(curUser.SeasonId, curUser.ArenaClass);

        // With IsShowClassReward false, the padding resolves to 0 and the 155-height resize below
        // is skipped.
        IsShowClassReward = false;

        if (IsShowClassReward)
        {
            listPool.PadingBot = SIZE_CLASS;
        }
        else
        {
            listPool.PadingBot = 0;
        }

        // Rows come in this order: ranking reward, then the MVP win, play and damage rewards. An
        // unknown id adds nothing, and the three MVP rewards share REWARD_MVP_END_SEASON as their
        // sort key.
        yield return CreateRewardItem(curUser.RankingRewardId, GameDefine.REWARD_RANKING_END_SEASON);
        yield return CreateRewardItem(curUser.MvpWinRewardId, GameDefine.REWARD_MVP_END_SEASON);
        yield return CreateRewardItem(curUser.MvpPlayRewardId, GameDefine.REWARD_MVP_END_SEASON);
        yield return CreateRewardItem(curUser.MvpDamageRewardId, GameDefine.REWARD_MVP_END_SEASON);

        // The panel shows when at least one row was created or the class reward is shown.
        if (ListRewardEndSeason.Count > 0 || IsShowClassReward)
        {
            IsShowPanelReward = true;
        }
        else
        {
            IsShowPanelReward = false;
        }

        if (ListRewardEndSeason.Count == 0 && IsShowClassReward)
        {
            listPool.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(listPool.gameObject.GetComponent<RectTransform>().sizeDelta.x, 155);
        }

        // Set only after every row exists, so IsReadyShow reports false during the build.
        isReadyShow = true;

        SceneManager.Instance.HideLoading();
    }

    public override void AfterShow()
    {
        base.AfterShow();

        // Fades from 0 to 1 over one second; OnCompletedTween turns taps on only when the tween
        // finishes.
        LeanTween.value(this.gameObject, 0, 1, 1).setOnUpdate(OnUpdateValue).setOnComplete(OnCompletedTween);
    }

    void OnCompletedTween()
    {
        CanClick = true;
    }

    /// <summary>
    /// Applies one alpha to the canvas group and both texts while keeping the texts white; 0.5
    /// makes them half transparent.
    /// </summary>
    void OnUpdateValue(float alpha)
    {
        alphaCanvas.alpha = alpha;
        Text1.color = new Color(1, 1, 1, alpha);
        Text2.color = new Color(1, 1, 1, alpha);
    }

    public void OnTabScreen()
    {
        // Turns taps off for the switch to the reward view; no later code turns them back on,
        // since only the fade-in completion sets CanClick true.
        CanClick = false;

        LeanTween.value(this.gameObject, 1, 0, 1).setOnUpdate(OnUpdateValue).setOnComplete(OnCompleteFade);
        
        IsStartAnim = false;

        MainAnim.SetTrigger("Reward");

    }

    void OnCompleteFade()
    {
        // When the panel is shown but has no reward rows, the scroll view is set to height 145
        // after the fade-out.
        if(ListRewardEndSeason.Count == 0 && IsShowPanelReward)
        {
            ScrollView.sizeDelta = new Vector2(0, 145);
        }
    }

    public void OnCloseDialog()
    {
        if(curUser != null)
        {
            // UpdateSeasonReward gets the record Id before the switch to the offline ranking scene
            // for that season; the dialog callback below runs whether or not curUser is null.
            arenaOfflineService.UpdateSeasonReward(curUser.Id);

            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RANKING_OFFLINE, curUser.SeasonId);
        }
        
        DialogCallBack();
    }

    private IEnumerator CreateRewardItem(String rewardId, String sortKey)
    {
        // A reward id with no master reward ends the coroutine without adding rows.
        MasterGameReward gameReward = gamerewardservice.FindById(rewardId);

        if(gameReward == null)
        {
            yield break;
        }

        List<UserGift> listReward = GiftboxService.GameRewardToGift(gameReward, SourceTypeEnum.NONE, string.Empty, string.Empty);
        int totalReward = listReward.Count;
        // Every gift from one reward shares the key sortKey + separator + 0.
        string Sortkey = sortKey + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + 0;
        for (int i = 0; i < totalReward; i++)
        {
            // The separator line shows under every gift except the last; three gifts give true,
            // true, false.
            yield return AddRewardItem(Sortkey, listReward[i], (i == totalReward - 1) ? false : true);
        }
        yield break;
    }

    IEnumerator AddRewardItem(string Sortkey, UserGift reward, bool isShowLine)
    {
        // Waits one frame before each row, so rows appear one per frame.
        yield return null;

        RewardModelController item = new RewardModelController();
        item.SortKey = Sortkey;
        item.IsShowLine = isShowLine;
        item.IsSkillJewel = false;
        // Default icon, replaced below for types that carry master data; types not listed below
        // keep only this icon and no name or quantity.
        item.IconReward = TextureManager.PREFIX + "GIFT_" + reward.PresentType;
        if (reward.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM )
        {
            item.RewardName = GameDefine.GIFT_ITEM_BOOST;
            // Quantities are the amount plus a unit suffix; 500 gold, for example, becomes "500G".
            item.RewardQuantity = reward.ArenaBoostItem + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType == RewardTypeEnum.ARENA_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_MEDAL_ARENA;
            item.RewardQuantity = reward.ArenaMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL ;
        }
        else if (reward.PresentType == RewardTypeEnum.DIAMOND)
        {
            item.RewardName = GameDefine.GIFT_DIAMOND;
            item.RewardQuantity = reward.Diamond + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType == RewardTypeEnum.FRIEND_POINT)
        {
            item.RewardName = GameDefine.GIFT_FRIEND_POINT;
            item.RewardQuantity = reward.FriendPoint  + "FP";
        }
        else if (reward.PresentType == RewardTypeEnum.GOLD)
        {
            item.RewardName = GameDefine.GIFT_GOLD;
            item.RewardQuantity = reward.Gold + "G";
        }
        else if (reward.PresentType == RewardTypeEnum.JEWEL)
        {
            MasterSkillJewel jewel = reward.MasterSkillJewel;
            if (jewel != null)
            {
                // A jewel row is flagged as a skill jewel and uses the skill's image and master
                // data. If the jewel, material, monster, shougo, stamp, quest ticket or gacha
                // ticket master is null, the row keeps the default icon with no name or quantity.
                item.IsSkillJewel = true;
                item.MasterData = jewel.MasterSkill;
                item.RewardName = jewel.Title;
                item.IconReward = jewel.MasterSkill.ImageId;
                item.RewardQuantity = reward.JewelObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MATERIAL)
        {
            MasterMaterial material = reward.MasterMaterial;
            if (material != null)
            {
                item.IconReward = material.IconId;
                item.RewardName = material.Title;
                item.RewardQuantity = reward.MaterialObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MONSTER)
        {
            MasterMonster monster = reward.MasterMonster;
            if (monster != null)
            {
                item.IconReward = monster.ThumbnailImageId;
                item.RewardName = monster.Title;
                item.RewardQuantity = reward.MonsterObj.Num + GameDefine.REWARD_UNIT_MONSTER;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.RARE_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_RARE_MEDAL;
            item.RewardQuantity = reward.RareMedal  + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if (reward.PresentType == RewardTypeEnum.SHOUGO)
        {
            MasterShougou shougo = reward.MasterShougou;
            if (shougo != null)
            {
                item.RewardName = shougo.Name;
                item.RewardQuantity = string.Empty;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.STAMP)
        {
            MasterStamp masterStamp = reward.MasterStamp;
            if (masterStamp != null)
            {
                item.RewardName = masterStamp.Title;
                item.RewardQuantity = string.Empty;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.TICKET)
        {
            MasterQuestTicket masterTicket = reward.MasterQuestTicket;
            if (masterTicket != null)
            {
                if (!string.IsNullOrEmpty(masterTicket.ImageId))
                {
                    item.IconReward = masterTicket.ImageId;
                }
                item.RewardName = masterTicket.Title;
                item.RewardQuantity = reward.QuestTicketObj.Num + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.WAI_WAI_POINT || reward.PresentType == RewardTypeEnum.BATTLE_POINT)
        {
            // Evrario and battle points share the battle point icon and are both shown with the
            // EvraRioPoint amount.
            item.IconReward = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.BATTLE_POINT;
            item.RewardName = GameDefine.GIFT_EVRARIO_MODE;
            item.RewardQuantity = reward.EvraRioPoint + "WP";
        }
        else if (reward.PresentType == RewardTypeEnum.GACHA_TICKET)
        {
            MasterTicketGacha ticket = reward.MasterTicketGacha;
            if (ticket != null)
            {
                if (!string.IsNullOrEmpty(ticket.ImageId))
                {
                    item.IconReward = ticket.ImageId;
                }
                item.RewardName = ticket.Title;
                // A gacha ticket row always shows a quantity of 1.
                item.RewardQuantity = 1 + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MONSTER_TICKET)
        {
            MasterSelectTicket masterTicket = reward.MasterSelectTicket;
            if (masterTicket != null)
            {
                item.IconReward = masterTicket.ImageId;
                item.RewardName = masterTicket.Title;
            }
            // Set outside the null check, so a missing select-ticket master still gives quantity 1
            // with the default icon.
            item.RewardQuantity = 1 + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
        }

        ListRewardEndSeason.Add(item);
    }

    public override void AfterHide()
    {
        base.AfterHide();

        Destroy(this.gameObject);
    }

    #endregion

    #region arena text

    public string ArenaMainText
    {
        get
        {
            return _arenaMainText;
        }
        set
        {
            _arenaMainText = value;
            NotifyProperty("ArenaMainText", _arenaMainText);
        }
    }

    public void UpdateArenaText(string point1, string point2)
    {
        // Formats point1 and point2 into ARENA_MAIN_END_SEASON and publishes the result through
        // ArenaMainText.
        ArenaMainText = string.Format(GameDefine.ARENA_MAIN_END_SEASON, point1, point2);
    }
    #endregion
}
