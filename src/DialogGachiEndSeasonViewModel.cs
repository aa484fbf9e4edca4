/*
 * Shows the arena end-of-season result and rewards. BeforeShow reads the pending season record
 * from the arena service and closes at once when there is none; otherwise it starts CreateReward,
 * which fills the bound reward list, sizes the layout and only then reports the dialog ready.
 * AfterShow fades the intro in and enables clicks. OnTabScreen fades the intro out and starts the
 * reward animation. OnCloseDialog marks the reward as handled, moves to the ranking scene and
 * closes, and AfterHide destroys the object, so each showing builds a fresh instance.
 */
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class DialogGachiEndSeasonViewModel : DialogContext
{
    /// <summary>
    /// The services are resolved once, in field initializers, when the component is created rather
    /// than on each show.
    /// </summary>
    GiftboxService GiftboxService = SF.Get<GiftboxService>();
    ArenaService arenaService = SF.Get<ArenaService>();
    Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();

    string _startImage1 = string.Empty;
    public string StartImage1
    {
        set
        {
            this._startImage1 = value;
            this.NotifyProperty(nameof(this.StartImage1), value);
        }

        get
        {
            return this._startImage1;
        }
    }

    string _startImage2 = string.Empty;
    public string StartImage2
    {
        set
        {
            this._startImage2 = value;
            this.NotifyProperty(nameof(this.StartImage2), value);
        }

        get
        {
            return this._startImage2;
        }
    }

    string _startImage3 = string.Empty;
    public string StartImage3
    {
        set
        {
            this._startImage3 = value;
            this.NotifyProperty(nameof(this.StartImage3), value);
        }

        get
        {
            return this._startImage3;
        }
    }

    string _currentRanking = string.Empty;
    public string CurrentRanking
    {
        set
        {
            this._currentRanking = value;
            this.NotifyProperty(nameof(this.CurrentRanking), value);
        }

        get
        {
            return this._currentRanking;
        }
    }

    string _seasonName = string.Empty;
    public string SeasonName
    {
        set
        {
            this._seasonName = value;
            this.NotifyProperty(nameof(this.SeasonName), value);
        }

        get
        {
            return this._seasonName;
        }
    }
    string _classIcon = string.Empty;
    public string ClassIcon
    {
        set
        {
            this._classIcon = value;
            this.NotifyProperty(nameof(this.ClassIcon), value);
        }

        get
        {
            return this._classIcon;
        }
    }

    string _classInfo = string.Empty;
    public string ClassInfo
    {
        set
        {
            this._classInfo = value;
            this.NotifyProperty(nameof(this.ClassInfo), value);
        }

        get
        {
            return this._classInfo;
        }
    }

    bool _isShowPanelReward;
    public bool IsShowPanelReward
    {
        set
        {
            this._isShowPanelReward = value;
            this.NotifyProperty(nameof(this.IsShowPanelReward), value);
        }

        get
        {
            return this._isShowPanelReward;
        }
    }

    bool _isShowClassReward;
    public bool IsShowClassReward
    {
        set
        {
            this._isShowClassReward = value;
            this.NotifyProperty(nameof(this.IsShowClassReward), value);
        }

        get
        {
            return this._isShowClassReward;
        }
    }

    bool _isStartAnim;
    public bool IsStartAnim
    {
        set
        {
            this._isStartAnim = value;
            this.NotifyProperty(nameof(this.IsStartAnim), value);
        }

        get
        {
            return this._isStartAnim;
        }
    }

    bool _canClick;
    public bool CanClick
    {
        set
        {
            this._canClick = value;
            this.NotifyProperty(nameof(this.CanClick), value);
        }

        get
        {
            return this._canClick;
        }
    }

    /// <summary>
    /// This is the bound source of reward rows. AddRewardItem only ever appends to it, one row per
    /// frame, and its Count later decides panel visibility and layout sizes.
    /// </summary>
    public ObservableCollection<RewardModelController> ListRewardEndSeason = new ObservableCollection<RewardModelController>();

    public ListPoolBinder listPool;
    public CanvasGroup alphaCanvas;
    public TMPro.TextMeshPro Text1;
    public TMPro.TextMeshPro Text2;
    public Animator MainAnim;


    /// <summary>
    /// Returning false here goes with AfterHide destroying the game object, so no earlier reward
    /// rows or layout changes carry over into the next showing.
    /// </summary>
    public override bool IsCache
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// This is the bottom padding in pixels kept free for the class-reward block. OnCompleteFade
    /// also uses it as the scroll view height when the only reward is the class reward.
    /// </summary>
    const int SIZE_CLASS = 145;
    public RectTransform ScrollView;
    bool isReadyShow = false;
    /// <summary>
    /// This stays false until the final step of CreateReward sets it, after every reward row has
    /// been added.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return isReadyShow;
        }
    }

    AppData.UserArenaSeason curUser;

    #region State

    public AREANATYPE AREANATYPE;

    public override void BeforeShow()
    {
        base.BeforeShow();

        IsStartAnim = true;
        var configArena = SF.Get<MasterAppSettingService>().GetConfig<AppData.ArenaConfig>();
        if (configArena != null) {
            this.StartImage1 = configArena.StartImage1Id;
            this.StartImage2 = configArena.StartImage2Id;
            this.StartImage3 = configArena.ImageAnimStartEnd2Id;
        }

        // Clicks stay disabled until the fade-in tween started in AfterShow completes and
        // OnCompletedTween turns them back on.
        CanClick = false;
        CurrentRanking = GameDefine.NONE_FIELD;
        SeasonName = string.Empty;

        // This first value only matters until CreateReward recomputes it from the rows and the
        // class reward. A positive rank hides the panel in the meantime.
        IsShowPanelReward = true;

        curUser = arenaService.GetSeasonReward();
        if (curUser != null)
        {
            // A rank of 0 or below keeps the NONE_FIELD placeholder in place of a number.
            if (curUser.ArenaRank > 0)
            {
                CurrentRanking = curUser.ArenaRank.ToString();
                IsShowPanelReward = false;
            }

            if(curUser.MasterArenaSeason != null)
            {
                SeasonName = curUser.MasterArenaSeason.Title;
            }
            // The list is filled by a coroutine, so BeforeShow returns before any rows exist;
            // IsReadyShow reports when the list is finished.
            StartCoroutine(CreateReward(curUser));
        }
        else
        {
            // When there is no pending season reward, the dialog closes at once with result 0.
            this.DialogCallBack(0);
        }
    }

    IEnumerator CreateReward(AppData.UserArenaSeason curUser)
    {
        // The loading overlay is hidden again by the last line of this coroutine.
        SceneManager.Instance.ShowLoading(true);
        ClassIcon = arenaService.GetIconClass(curUser.SeasonId, curUser.ArenaClass);
        if (curUser.ArenaClass != ArenaClassType.NONE)
        {
            IsShowClassReward = true;
            ClassInfo = string.Format(GameDefine.REWARD_CLASS_TITLE, curUser.ArenaClass);
        }
        else
        {
            IsShowClassReward = false;
        }
        // The padding keeps room below the list for the class block only when that block is shown.
        if (IsShowClassReward)
        {
            listPool.PadingBot = SIZE_CLASS;
        }
        else
        {
            listPool.PadingBot = 0;
        }

        // A master-league record adds four rewards in this order: ranking, MVP win, MVP play and
        // MVP damage. Any other record shows the point text instead and adds 95 to the padding.
        // For example, with a class shown and no master league the padding is 145 + 95 = 240.
        if(curUser.IsMasterLeague)
        { 
            yield return CreateRewardItem(curUser.RankingRewardId, GameDefine.REWARD_RANKING_END_SEASON);
            yield return CreateRewardItem(curUser.MvpWinRewardId, GameDefine.REWARD_MVP_END_SEASON);
            yield return CreateRewardItem(curUser.MvpPlayRewardId, GameDefine.REWARD_MVP_END_SEASON);
            yield return CreateRewardItem(curUser.MvpDamageRewardId, GameDefine.REWARD_MVP_END_SEASON);
        }
        else
        {
            UpdateArenaText(curUser.ArenaPoint.ToString(), curUser.PlayOffTimes.ToString());
            listPool.PadingBot += 95;
        }

        // The panel is shown whenever there is at least one reward row or a class reward to
        // display.
        if (ListRewardEndSeason.Count > 0 || IsShowClassReward)
        {
            IsShowPanelReward = true;
        }
        else
        {
            IsShowPanelReward = false;
        }
        // When the class reward is the only thing to show, the list height shrinks to 155 and its
        // current width is kept.
        if(ListRewardEndSeason.Count == 0 && IsShowClassReward)
        {
            listPool.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2 (listPool.gameObject.GetComponent<RectTransform>().sizeDelta.x, 155);
        }
        isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // The tween runs from 0 to 1 over one second, driving the alpha of the canvas and both
        // texts. When it completes, clicks are enabled.
        LeanTween.value(gameObject, 0f, 1f, 1f).setOnUpdate((alpha) => 
        {
            OnUpdateValue(alpha); 
        }).setOnComplete(()=> {
            OnCompletedTween();
        });
    }

    void OnCompletedTween()
    {
        CanClick = true;
    }

    void OnUpdateValue(float alpha)
    {
        alphaCanvas.alpha = alpha;
        // Both texts are forced to white, and only their alpha follows the tween.
        Text1.color = new Color(1, 1, 1, alpha);
        Text2.color = new Color(1, 1, 1, alpha);
    }

    public void OnTabScreen()
    {
        // Clicks are disabled first, so a second tap cannot start another fade while this one
        // runs.
        CanClick = false;
        LeanTween.value(gameObject, 1f, 0f, 1f).setOnUpdate((alpha) =>
        {
            OnUpdateValue(alpha);
        }).setOnComplete(() => {
            OnCompleteFade();
        });
        IsStartAnim = false;
        MainAnim.SetTrigger("Reward");
    }

    void OnCompleteFade()
    {
        // When the panel is shown but holds no rows, which means only the class reward, the scroll
        // view is sized to a height of SIZE_CLASS.
        if (ListRewardEndSeason.Count == 0 && IsShowPanelReward)
        {
            ScrollView.sizeDelta = new Vector2(0, SIZE_CLASS);
        }
    }

    public void OnCloseDialog()
    {
        // The record is marked as handled only if one was loaded, and then the ranking scene opens
        // for its season. The dialog closes with result 0 in either case.
        if(curUser != null)
        {
            arenaService.UpdateSeasonReward(curUser.Id);
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RANKING, curUser.SeasonId);
        }
        DialogCallBack(0);
    }

    IEnumerator CreateRewardItem(string rewardId, string sortKey)
    {
        // If no reward is found for the id, nothing is added. Each gift in the reward becomes one
        // row.
        AppData.MasterGameReward gameReward = gamerewardservice.FindById(rewardId);
        if (gameReward != null)
        {
            List<AppData.UserGift> listReward = GiftboxService.GameRewardToGift(gameReward, SourceTypeEnum.NONE);

            int totalReward = listReward.Count;
            // Every row of one reward shares the same key, made from sortKey, the separator and
            // the digit 0.
            string Sortkey = sortKey + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + 0;
            for (int i = 0; i < totalReward; i++)
            {
                // The separator line shows on every row except the last of the reward; for three
                // gifts the values are true, true, false.
                yield return AddRewardItem(Sortkey, listReward[i], i == totalReward - 1 ? false : true);
            }
        }
    }

    IEnumerator AddRewardItem(string Sortkey, AppData.UserGift reward, bool isShowLine)
    {
        // Waiting one frame before each row spreads the list building over frames.
        yield return null;
        RewardModelController item = new RewardModelController();
        item.SortKey = Sortkey;
        item.IsShowLine = isShowLine;
        item.IsSkillJewel = false;
        // The default icon is built from the gift type name. Branches that have their own master
        // image overwrite it.
        item.IconReward = TextureManager.PREFIX + "GIFT_" + reward.PresentType;
        if(reward.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM)
        {
            item.RewardName = GameDefine.GIFT_ITEM_BOOST;
            item.RewardQuantity = reward.ArenaBoostItem + GameDefine.DIAMOND_UNIT;
        }
        else if(reward.PresentType == RewardTypeEnum.ARENA_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_MEDAL_ARENA;
            item.RewardQuantity = reward.ArenaMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if(reward.PresentType == RewardTypeEnum.DIAMOND)
        {
            item.RewardName = GameDefine.GIFT_DIAMOND;
            item.RewardQuantity = reward.Diamond + GameDefine.DIAMOND_UNIT;
        }
        else if(reward.PresentType == RewardTypeEnum.FRIEND_POINT)
        {
            item.RewardName = GameDefine.GIFT_FRIEND_POINT;
            item.RewardQuantity = reward.FriendPoint + "FP";
        }
        else if(reward.PresentType == RewardTypeEnum.GOLD)
        {
            item.RewardName = GameDefine.GIFT_GOLD;
            item.RewardQuantity = reward.Gold + "G";
        }
        else if(reward.PresentType == RewardTypeEnum.JEWEL)
        {
            // When the master record is missing, the row keeps the default icon, and the name and
            // quantity are left unset.
            AppData.MasterSkillJewel skill = reward.MasterSkillJewel;
            if (skill != null)
            {
                item.IsSkillJewel = true;
                item.MasterData = skill.MasterSkill;
                item.RewardName = skill.Title;
                item.IconReward = skill.MasterSkill.ImageId;
                item.RewardQuantity = reward.JewelObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if(reward.PresentType == RewardTypeEnum.MATERIAL)
        {
            AppData.MasterMaterial material = reward.MasterMaterial;
            if (material != null)
            {
                item.IconReward = material.IconId;
                item.RewardName = material.Title;
                item.RewardQuantity = reward.MaterialObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if(reward.PresentType == RewardTypeEnum.MONSTER)
        {
            AppData.MasterMonster monster = reward.MasterMonster;
            if (monster != null)
            {
                item.IconReward = monster.ThumbnailImageId;
                item.RewardName = monster.Title;
                item.RewardQuantity = reward.MonsterObj.Num + GameDefine.REWARD_UNIT_MONSTER;
            }
        }
        else if(reward.PresentType == RewardTypeEnum.RARE_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_RARE_MEDAL;
            item.RewardQuantity = reward.RareMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if(reward.PresentType == RewardTypeEnum.SHOUGO)
        {
            AppData.MasterShougou shougou = reward.MasterShougou;
            if (shougou != null)
            {
                item.RewardName = shougou.Name;
                item.RewardQuantity = string.Empty;
            }
        }
        else if(reward.PresentType == RewardTypeEnum.STAMP)
        {
            AppData.MasterStamp stamp = reward.MasterStamp;
            if (stamp != null)
            {
                item.RewardName = stamp.Title;
                item.RewardQuantity = string.Empty;
            }
        }
        else if(reward.PresentType == RewardTypeEnum.TICKET)
        {
            AppData.MasterQuestTicket ticket = reward.MasterQuestTicket;
            if (ticket != null)
            {
                if(!string.IsNullOrEmpty(ticket.ImageId))
                {
                    item.IconReward = ticket.ImageId;
                }
                item.RewardName = ticket.Title;
                item.RewardQuantity = reward.QuestTicketObj.Num + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if(reward.PresentType == RewardTypeEnum.WAI_WAI_POINT || reward.PresentType == RewardTypeEnum.BATTLE_POINT)
        {
            // Both point types use the BATTLE_POINT icon and show their amount from EvraRioPoint.
            item.IconReward = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.BATTLE_POINT;
            item.RewardName = GameDefine.GIFT_EVRARIO_MODE;
            item.RewardQuantity = reward.EvraRioPoint + "WP";
        }
        else if(reward.PresentType == RewardTypeEnum.GACHA_TICKET)
        {
            AppData.MasterTicketGacha ticket = reward.MasterTicketGacha;
            if (ticket != null)
            {
                if (!string.IsNullOrEmpty(ticket.ImageId))
                {
                    item.IconReward = ticket.ImageId;
                }
                item.RewardName = ticket.Title;
                // The quantity for a gacha ticket is always shown as 1.
                item.RewardQuantity = 1 + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if(reward.PresentType == RewardTypeEnum.MONSTER_TICKET)
        {
            AppData.MasterSelectTicket ticket = reward.MasterSelectTicket;
            if (ticket != null)
            {
                item.IconReward = ticket.ImageId;
                item.RewardName = ticket.Title;
            }
            // The quantity is set to 1 even when the master ticket is missing, unlike the other
            // branches.
            item.RewardQuantity = 1 + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
        }

        ListRewardEndSeason.Add(item);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Destroying the object after hide goes with IsCache returning false.
        Destroy(gameObject);
    }

    #endregion

    string _arenaMainText;
    public string ArenaMainText {
        get {
            return _arenaMainText;
        }
        set {
            this._arenaMainText = value;
            this.NotifyProperty(nameof(ArenaMainText), this._arenaMainText);
        }
    }
    /// <summary>
    /// The main arena text is filled with the two values in the order given, which CreateReward
    /// passes as the arena points and the play-off count.
    /// </summary>
    public void UpdateArenaText(string point1, string point2) {
        ArenaMainText = string.Format(GameDefine.ARENA_MAIN_END_SEASON, point1, point2);
    }
}
