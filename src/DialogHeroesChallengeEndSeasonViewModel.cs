/*
 * Shows the end-of-season rewards of the heroes challenge in two passes, first the guild ranking
 * reward and then the personal one. BeforeShow reads the season reward record; without one the
 * dialog closes at once, otherwise the season info request's callback runs GetInfo, which starts
 * the CreateReward coroutine. CreateReward fills ListRewardEndSeason one item per frame, sets the
 * texts and current rank, and offsets the animated panel from its starting height before reporting
 * IsReadyShow. Tapping fades the header and triggers the reward animation. Closing rebuilds the
 * list for the personal reward, and either reward button marks the reward handled and opens the
 * ranking scene.
 */
using UnityEngine;
using System.Collections;
using Foundation.Databinding.Components;
using System.Collections.Generic;
using Foundation.Databinding.Model;
using AppData;
using System;
using UI;
using static CommonObj;

public class DialogHeroesChallengeEndSeasonViewModel : DialogContext
{
    /// <summary>
    /// Height given to ScrollView in OnCompleteFade when no reward item exists while the panel is
    /// still flagged as shown.
    /// </summary>
    private const int SIZE_CLASS = 145;

    public ListPoolBinder listPool;
    public RectTransform AnimeTransform;
    public CanvasGroup alphaCanvas;
    public Animator MainAnim;
    public TMPro.TextMeshPro SeasonName;

    /// <summary>
    /// These services are resolved once, when the instance is created.
    /// </summary>
    private GiftboxService GiftboxService = SF.Get<GiftboxService>();
    private HeroesChallengeService heroesChallengeService = SF.Get<HeroesChallengeService>();
    private Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();

    #region Params

    private string _title = string.Empty;

    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            NotifyProperty("Title", value);
        }
    }

    private string _subtitle = string.Empty;

    public string Subtitle
    {
        get { return _subtitle; }
        set
        {
            _subtitle = value;
            NotifyProperty("Subtitle", value);
        }
    }

    private string _startImage1 = string.Empty;

    public string StartImage1
    {
        get { return _startImage1; }
        set
        {
            _startImage1 = value;
            NotifyProperty("StartImage1", value);
        }
    }

    private string _currentRanking = string.Empty;

    public string CurrentRanking
    {
        get { return _currentRanking; }
        set
        {
            _currentRanking = value;
            NotifyProperty("CurrentRanking", value);
        }
    }

    private string _classIcon = string.Empty;

    public string ClassIcon
    {
        get { return _classIcon; }
        set
        {
            _classIcon = value;
            NotifyProperty("ClassIcon", value);
        }
    }

    private string _classInfo = string.Empty;

    public string ClassInfo
    {
        get { return _classInfo; }
        set
        {
            _classInfo = value;
            NotifyProperty("ClassInfo", value);
        }
    }

    /// <summary>
    /// Reward rows bound to the view; each CreateReward run clears and refills them.
    /// </summary>
    public ObservableCollection<RewardModelController> ListRewardEndSeason = new ObservableCollection<RewardModelController>();

    private bool _isShowPanelReward;

    public bool IsShowPanelReward
    {
        get { return _isShowPanelReward; }
        set
        {
            _isShowPanelReward = value;
            NotifyProperty("IsShowPanelReward", value);
        }
    }

    /// <summary>
    /// False on a new instance, so the first pass builds the guild reward; ShowPersionalReward
    /// switches it to true.
    /// </summary>
    private bool _isPersionalReward;

    public bool IsPersionalReward
    {
        get { return _isPersionalReward; }
        set
        {
            _isPersionalReward = value;
            NotifyProperty("IsPersionalReward", value);
        }
    }

    private bool _isStartAnim;

    public bool IsStartAnim
    {
        get { return _isStartAnim; }
        set
        {
            _isStartAnim = value;
            NotifyProperty("IsStartAnim", value);
        }
    }

    private bool _canClick;

    public bool CanClick
    {
        get { return _canClick; }
        set
        {
            _canClick = value;
            NotifyProperty("CanClick", value);
        }
    }
    #endregion

    /// <summary>
    /// Returns false so the dialog is not cached; AfterHide also destroys its GameObject.
    /// </summary>
    public override bool IsCache //false is destroy when close
    {
        get
        {
            return false;
        }
    }

    private bool isReadyShow;

    /// <summary>
    /// Stays false until CreateReward finishes, including when BeforeShow closes the dialog for
    /// lack of a season reward.
    /// </summary>
    public override bool IsReadyShow
    {
        get
        {
            return isReadyShow;
        }
    }

    public DialogHeroesChallengeEndSeasonViewModel()
    {
    }

    /// <summary>
    /// Panel's local y, captured in BeforeShow. Every CreateReward run offsets from this value, so
    /// the second pass does not stack on the first offset.
    /// </summary>
    private float StartY;
    public RectTransform ScrollView;

    public override void BeforeShow()
    {
        base.BeforeShow();
        // Captured before any offset is applied.
        StartY = AnimeTransform.localPosition.y;
        var config = SF.Get<MasterAppSettingService>().GetConfig<AppData.HeroesChallengeConfig>();
        if (config != null)
        {
            StartImage1 = config.ImageEndSeasonId;
        }
        IsStartAnim = false;
        CanClick = false;
        // Values shown until season info arrives: no ranking and a visible panel, with no
        // animation and clicks blocked until AfterShow.
        CurrentRanking = GameDefine.NONE_FIELD;
        IsShowPanelReward = true;
        // Without a season reward record there is nothing to show, so the dialog closes right away
        // with the default index.
        curUser = heroesChallengeService.GetSeasonReward();
        if (curUser != null)
        {
            // Season info arrives through a callback. GetInfo, and with it the reward build, runs
            // only after the data is stored in seasonInfoUser, which CreateReward reads.
            heroesChallengeService.GetMySeasonInfo(curUser.HeroesChallengeSeasonId, (data) =>
            {
                seasonInfoUser = data;
                GetInfo();
            });
        }
        else
        {
            DialogCallBack((int)XScript.Asset.eDialogButtonIndex.DEFAULT);
        }
    }

    private UserHeroesChallengeSeasonInfo seasonInfoUser;

    private UserHeroesChallenge curUser;

    void GetInfo()
    {
        if (curUser.MasterHeroesChallenge != null)
        {
            SeasonName.text = string.Format(GameDefine.SESSION_HEROES_CHALLENGE_DIALOG_END, curUser.MasterHeroesChallenge.Title);
        }
        else
        {
            SeasonName.text = string.Empty;
        }
        // Passes the field curUser as the coroutine argument.
        StartCoroutine(CreateReward(curUser));
    }

    /// <summary>
    /// Rebuilds the list for whichever reward IsPersionalReward selects, with the loading overlay
    /// shown until the end. Yielding on CreateRewardItem waits for every item to be added before
    /// the panel flag, offset and rank are computed from the finished list.
    /// </summary>
    IEnumerator CreateReward(UserHeroesChallenge curUser)
    {
        SceneManager.Instance.ShowLoading(true, true);
        ListRewardEndSeason.Clear();
        listPool.PadingBot = 0;
        if (IsPersionalReward)
        {
            yield return CreateRewardItem(curUser.PersonalRankingRewardId, GameDefine.HEROES_CHALLENGE_REWARD_PERSONAL_RANKING);
            Title = GameDefine.HEROES_CHALLENGE_END_SEASON_PERSIONAL_REWARD_TITLE;
            Subtitle = GameDefine.HEROES_CHALLENGE_END_SEASON_PERSIONAL_REWARD_SUBTITLE;
        }
        else
        {
            yield return CreateRewardItem(curUser.GuildRankingRewardId, GameDefine.HEROES_CHALLENGE_REWARD_GUILD_RANKING);
            Title = GameDefine.HEROES_CHALLENGE_END_SEASON_GUILD_REWARD_TITLE;
            Subtitle = GameDefine.HEROES_CHALLENGE_END_SEASON_GUILD_REWARD_SUBTITLE;
        }

        #region Showpanel
        // Panel visibility follows whether any item was built.
        if (ListRewardEndSeason.Count > 0)
        {
            IsShowPanelReward = true;
        }
        else
        {
            IsShowPanelReward = false;
        }
        // Offset added to StartY, chosen by list state and pass: empty personal -77, empty guild
        // -133, non-empty personal 66, non-empty guild 0. With StartY 200, an empty guild list
        // puts the panel at 67.
        float Value = 0f;
        if (ListRewardEndSeason.Count == 0)
        {
            if (IsPersionalReward)
            {
                Value = -77f;

            }
            else
            {
                Value = -133f;
            }
        }
        else if (IsPersionalReward)
        {
            Value = 66f;
        }
        else
        {
            Value = 0f;
        }
        #endregion
        // Rank comes from the personal global rank or the guild rank; a value of zero or below
        // shows NONE_FIELD instead.
        int ranking = 0;
        if (IsPersionalReward)
        {
            ranking = seasonInfoUser.CurrentPersonalGlobalRank;
        }
        else
        {
            ranking = seasonInfoUser.CurrentGuildRank;
        }
        if (ranking > 0)
        {
            CurrentRanking = ranking.ToString();
        }
        else
        {
            CurrentRanking = GameDefine.NONE_FIELD;
        }
        AnimeTransform.localPosition = new Vector3(AnimeTransform.localPosition.x, StartY + Value, AnimeTransform.localPosition.z);
        // Reported ready only after all values are in place.
        isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    public override void AfterShow()
    {
        base.AfterShow();
        CanClick = true;
    }

    /// <summary>
    /// LeanTween update callback: applies the tweened alpha to the canvas group and to the season
    /// name, whose colour stays white.
    /// </summary>
    void OnUpdateValue(float alpha)
    {
        alphaCanvas.alpha = alpha;
        SeasonName.color = new Color(1f, 1f, 1f, alpha);
    }

    public void OnTabScreen()
    {
        CanClick = false;
        // Fades from 1 to 0 over 0.6 seconds with clicks blocked; OnCompleteFade runs at the end.
        LeanTween.value(gameObject, 1f, 0f, .6f).setOnUpdate(OnUpdateValue).setOnComplete(OnCompleteFade);
    }

    void OnCompleteFade()
    {
        // Applies only while no item exists and the panel flag is still true; the scroll view then
        // gets width 0 and height SIZE_CLASS.
        if (ListRewardEndSeason.Count == 0 && IsShowPanelReward)
        {
            ScrollView.sizeDelta = new Vector2(0, SIZE_CLASS);
        }
        IsStartAnim = true;
        MainAnim.SetTrigger("Reward");
    }

    public void OnCloseDialog()
    {
        // Closing during the guild pass does not close the dialog; it starts the personal pass
        // instead.
        StartCoroutine(ShowPersionalReward());
    }

    public void OnGuildReward()
    {
        // Both reward buttons mark the season reward by the user record's id, open the ranking
        // scene on a tab (guild here, personal global below) and close the dialog.
        heroesChallengeService.UpdateChallengeSeasonReward(curUser.Id);
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, string.Empty, ShowRankingTypeEnum.TOP, RankingTabEnum.GUILD);
        DialogCallBack((int)XScript.Asset.eDialogButtonIndex.DEFAULT);
    }

    public void OnPersionalReward()
    {
        heroesChallengeService.UpdateChallengeSeasonReward(curUser.Id);
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, string.Empty, ShowRankingTypeEnum.TOP, RankingTabEnum.PERSONAL_GLOBAL);
        DialogCallBack((int)XScript.Asset.eDialogButtonIndex.DEFAULT);
    }

    IEnumerator ShowPersionalReward()
    {               
        // Sets the backing field without notifying so that CreateReward builds the personal
        // reward. The property is set after the build, so bindings see the change once the new
        // list and texts are in place.
        _isPersionalReward = true;
        yield return CreateReward(curUser);
        IsStartAnim = true;
        MainAnim.SetTrigger("Reward");
        IsPersionalReward = true;
    }

    /// <summary>
    /// Converts the game reward into gifts through GiftboxService and adds them in order; an
    /// unknown reward id adds nothing.
    /// </summary>
    IEnumerator CreateRewardItem(string rewardId, string sortKey)
    {
        MasterGameReward gameReward = gamerewardservice.FindById(rewardId);
        if (gameReward != null)
        {
            List<UserGift> listReward = GiftboxService.GameRewardToGift(gameReward, SourceTypeEnum.NONE, string.Empty, string.Empty);
            int totalReward = listReward.Count;
            // All items share one sort key built from the given key, the split character and 0.
            string Sortkey=sortKey + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + 0;
            for (int i = 0; i < totalReward; i++)
            {
                // Every item except the last shows a separator line.
                yield return AddRewardItem(Sortkey, listReward[i], i != totalReward - 1);                
            }
        }
    }

    IEnumerator AddRewardItem(string Sortkey, UserGift reward, bool isShowLine)
    {
        // Waits one frame before each item, spreading the list build across frames.
        yield return null;
        RewardModelController item = new RewardModelController();
        item.SortKey = Sortkey;
        item.IsShowLine = isShowLine;
        item.IsSkillJewel = false;
        // Default icon comes from the gift type. Types with their own master data replace it
        // below, and a null master record leaves the default icon and no name.
        item.IconReward = TextureManager.PREFIX + "GIFT_" + reward.PresentType;
        if (reward.PresentType.Equals(RewardTypeEnum.HEROES_CHALLENGE_MEDAL))
        {
            item.RewardName = GameDefine.GIFT_HEROES_CHALLENGE_MEDAL;
            item.RewardQuantity = reward.HeroesChallengeMedal.ToString();
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE))
        {
            item.RewardName = GameDefine.GIFT_HEROES_CHALLENGE_RESET_MEDICINE;
            item.RewardQuantity = reward.HeroesChallengeResetMedicine.ToString();
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.ARENA_BOOST_ITEM))
        {
            item.RewardName = GameDefine.GIFT_ITEM_BOOST;
            item.RewardQuantity = reward.ArenaBoostItem + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.ARENA_MEDAL))
        {
            item.RewardName = GameDefine.GIFT_MEDAL_ARENA;
            item.RewardQuantity = reward.ArenaMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.DIAMOND))
        {
            item.RewardName = GameDefine.GIFT_DIAMOND;
            item.RewardQuantity = reward.Diamond + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.FRIEND_POINT))
        {
            item.RewardName = GameDefine.GIFT_FRIEND_POINT;
            item.RewardQuantity = reward.FriendPoint + "FP";
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.GOLD))
        {
            item.RewardName = GameDefine.GIFT_GOLD;
            item.RewardQuantity = reward.Gold + "G";
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.JEWEL))
        {
            MasterSkillJewel MasterJewel = reward.MasterSkillJewel;
            if (MasterJewel != null)
            {
                item.IsSkillJewel = true;
                item.MasterData = MasterJewel.MasterSkill;
                item.RewardName = MasterJewel.Title;
                item.IconReward = MasterJewel.MasterSkill.ImageId;
                item.RewardQuantity = reward.JewelObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.MATERIAL))
        {
            MasterMaterial MasterMaterial = reward.MasterMaterial;
            if (MasterMaterial != null)
            {
                item.IconReward = MasterMaterial.IconId;
                item.RewardName = MasterMaterial.Title;
                item.RewardQuantity = reward.MaterialObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.MONSTER))
        {
            MasterMonster MasterMonster = reward.MasterMonster;
            if (MasterMonster != null)
            {
                item.IconReward = MasterMonster.ThumbnailImageId;
                item.RewardName = MasterMonster.Title;
                item.RewardQuantity = reward.MonsterObj.Num + GameDefine.REWARD_UNIT_MONSTER;
            }
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.RARE_MEDAL))
        {
            item.RewardName = GameDefine.GIFT_RARE_MEDAL;
            item.RewardQuantity = reward.RareMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.SHOUGO))
        {
            MasterShougou Shougo = reward.MasterShougou;
            if (Shougo != null)
            {
                item.RewardName = Shougo.Name;
                item.RewardQuantity = string.Empty;
            }
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.STAMP))
        {
            MasterStamp masterStamp = reward.MasterStamp;
            if (masterStamp != null)
            {
                item.RewardName = masterStamp.Title;
                item.RewardQuantity = string.Empty;
            }
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.TICKET))
        {
            MasterQuestTicket MasterTicket = reward.MasterQuestTicket;
            if (MasterTicket != null)
            {
                if (!string.IsNullOrEmpty(MasterTicket.ImageId))
                {
                    item.IconReward = MasterTicket.ImageId;
                }
                item.RewardName = MasterTicket.Title;
                item.RewardQuantity = reward.QuestTicketObj.Num + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.WAI_WAI_POINT)
            || reward.PresentType.Equals(RewardTypeEnum.BATTLE_POINT))
        {
            // Both point types use the battle point icon and the same name.
            item.IconReward = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.BATTLE_POINT;
            item.RewardName = GameDefine.GIFT_EVRARIO_MODE;
            item.RewardQuantity = reward.EvraRioPoint + "WP";
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.GACHA_TICKET))
        {
            MasterTicketGacha MasterTicketGacha = reward.MasterTicketGacha;
            if (MasterTicketGacha != null)
            {
                if (!string.IsNullOrEmpty(MasterTicketGacha.ImageId))
                {
                    item.IconReward = MasterTicketGacha.ImageId;
                }
                item.RewardName = MasterTicketGacha.Title;
                // A gacha ticket always shows a quantity of one.
                item.RewardQuantity = 1 + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if (reward.PresentType.Equals(RewardTypeEnum.MONSTER_TICKET))
        {
            MasterSelectTicket Master = reward.MasterSelectTicket;
            if (Master != null)
            {
                item.IconReward = Master.ImageId;
                item.RewardName = Master.Title;
            }
            // Set even when the master record is missing, always as a quantity of one.
            item.RewardQuantity = 1 + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
        }
        ListRewardEndSeason.Add(item);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // Destroyed after hiding, matching IsCache returning false.
        Destroy(gameObject);
    }
}
