/*
 * Builds and shows the arena reward screen with three tabs: ranking rewards for the season end,
 * rewards unlocked by arena points, and class rewards. BeforeLoad starts CreateListReward. It
 * reads the user and master season, fills ClassRanking and runs the ranking list as a separate
 * coroutine. It then waits for the arena point list, and both lists add items through
 * AddRewardItem, spread over frames. While the point list builds, TempWidthSize accumulates the
 * height down to the player's next unreached point reward. BeforeShow waits in DelaySwitchScreen
 * until isReadyShow is set, then selects the tab passed to PassParams; on the arena point tab it
 * scrolls to that height before UnlockScreen hides loading.
 */
using System.Collections;
using System.Collections.Generic;
using Foundation.Databinding.Components;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using AppData;
using UI;
using UnityEngine;
using static CommonObj;
using Foundation.Databinding;
using UnityEngine.UI;

public class SceneRewardArenaViewModel : SceneContext {

    /// <summary>
    /// Pool whose SortDatas receive one sorting entry per arena point reward, using the same key as
    /// the items built for that reward.
    /// </summary>
    public ListPoolBinder ArenaPointListPool;
    /// <summary>
    /// Shortest duration, in seconds, of the tween that scrolls the arena point list; longer
    /// offsets take offset / 2000 seconds instead.
    /// </summary>
    private const float TweenTime = .5f;
    [SerializeField]
    private bool _isShowRewardTab;
    [SerializeField]
    private bool _isShowArenaRewardTab;
    [SerializeField]
    private bool _isShowClassTab;
    /// <summary>
    /// Copied from the master season's ReceiveRewardCondition in CreateListReward and exposed
    /// through RewardCondition for binding.
    /// </summary>
    [SerializeField]
    private int _rewardCondition;
    /// <summary>
    /// Tab highlight moved along x: -210 for the ranking tab, 0 for the arena point tab, 210 for
    /// the class tab.
    /// </summary>
    public RectTransform SelectImg;
    private int tempBlockDelay = 0;
    /// <summary>
    /// Set when the first arena point reward above the player's points is found; from then on
    /// TempWidthSize stops growing.
    /// </summary>
    private bool isShowNextReward = false;
    private UserArenaSeason curUserArenaSeason = null;
    public ListPoolBinder ArenaReward;
    public ScrollRect ArenaRewardScrollRect;
    /// <summary>
    /// Vertical offset that SetPosArenaReward tweens the arena point list to; it starts at
    /// ArenaReward.PadingTop and grows as point rewards are built.
    /// </summary>
    private int TempWidthSize = 0;
    private int totalReward = 0;
    /// <summary>
    /// Tab to open, taken from PassParams: 0 ranking, 1 arena points, 2 class rewards.
    /// </summary>
    private int preIndexScreen = 0;
    /// <summary>
    /// Gates DelaySwitchScreen and IsReadyShow; set at the end of CreateListReward, or by
    /// UnlockScreen when the arena point tab was requested.
    /// </summary>
    private bool isReadyShow = false;
    [SerializeField]
    private bool _isShowArenaNoClassReward;
    private ArenaService arenaService = SF.Get<ArenaService>();
    private Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();
    private GiftboxService GiftboxService = SF.Get<GiftboxService>();
    /// <summary>
    /// -1 means no tab is chosen yet, so the first SelectTab call always applies its tab.
    /// </summary>
    private int _currentTypeMode = -1;
   
    public int BlockDelay = 5;
    /// <summary>
    /// Counts items passed through AddRewardItem across both lists; compared with numberOfFirstInit
    /// to decide which items wait a frame.
    /// </summary>
    private int prenumberOfFirstInit = 0;
    private bool isFirstTime = true;
    /// <summary>
    /// Bound lists for the ranking, arena point and class tabs; CreateListReward clears all three
    /// before rebuilding them.
    /// </summary>
    public ObservableCollection<RewardModelController> CurrentRewardList = new ObservableCollection<RewardModelController>();
    public ObservableCollection<RewardModelController> ArenaPointReward = new ObservableCollection<RewardModelController>();
    public ObservableCollection<ClassRankingController> ClassRanking = new ObservableCollection<ClassRankingController>();
    private int numberOfFirstInit = 17;
    /// <summary>
    /// Values match the tab indexes used by SelectTab and preIndexScreen; the class tab uses index
    /// 2, which has no member here.
    /// </summary>
    private enum RewardArenaTab
    {
        Normal,
        ArenaPoint
    }
    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.HOME; }
    }
    #region Properties

    public bool IsShowRewardTab {
        get { return _isShowRewardTab; }
        set
        {
            _isShowRewardTab = value;
            NotifyProperty("IsShowRewardTab", value);
        }
    }

    public bool IsShowArenaRewardTab {
        get { return _isShowArenaRewardTab; }
        set
        {
            _isShowArenaRewardTab = value;
            NotifyProperty("IsShowArenaRewardTab", value);
        }
    }

    public bool IsShowClassTab {
        get { return _isShowClassTab; }
        set
        {
            _isShowClassTab = value;
            NotifyProperty("IsShowClassTab", value);
        }
    }

    public int RewardCondition {
        get { return _rewardCondition; }
        set
        {
            _rewardCondition = value;
            NotifyProperty("RewardCondition", value);
        }
    }

    public override bool IsReadyShow {
        get { return isReadyShow; }
    }

    public bool IsShowArenaNoClassReward {
        get { return _isShowArenaNoClassReward; }
        set
        {
            _isShowArenaNoClassReward = value;
            NotifyProperty("IsShowArenaNoClassReward", value);
        }
    }

    #endregion Properties
    #region Functions

    /// <summary>
    /// Starts building every list before the screen is shown; DelaySwitchScreen later waits for
    /// that build to report ready.
    /// </summary>
    public override void BeforeLoad() {
        base.BeforeLoad();
        StartCoroutine(CreateListReward());
    }

    public override void PassParams(params object[] args) {
        base.PassParams(args);
        if (args != null && args.Length > 0) {
            // The first argument is parsed from its text as the tab index, so a value whose text
            // is not an integer throws.
            preIndexScreen = int.Parse(args[0].ToString());
        } else {
            preIndexScreen = 0;
        }
        // Kept hidden until UnlockScreen, OnUpdate or a repeat SelectTab shows it.
        IsShowArenaRewardTab = false;
    }

    public override void BeforeShow() {
        // The master league background is used only for an online season in the master league;
        // with no user season loaded the normal arena background is used.
        if (curUserArenaSeason != null && !curUserArenaSeason.isOfflineSeason() && curUserArenaSeason.IsMasterLeague) {
            BackGround = ContextBackgroundType.IMG_BG_MASTER_ARENA_LEAGUE;
        } else {
            BackGround = ContextBackgroundType.IMG_ARENA;
        }
        base.BeforeShow();
        StartCoroutine(DelaySwitchScreen());
    }

    /// <summary>
    /// Keeps the header blocked, checking once per frame, until the reward lists report ready.
    /// </summary>
    IEnumerator DelaySwitchScreen() {
        SceneManager.Instance.HeaderViewModel.BlockScreen = true;
        while (!isReadyShow) {
            yield return new WaitForEndOfFrame();
        }
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        // Loading is hidden here for the rank and class tabs. On the arena point tab UnlockScreen
        // hides it once the arena point scroll is done.
        if (preIndexScreen != (int)RewardArenaTab.ArenaPoint) {
            SceneManager.Instance.HideLoading();
        }
        // If the arena point tab is already selected, SelectTab would return without doing
        // anything, so the list is only repositioned.
        if (_currentTypeMode != (int)RewardArenaTab.ArenaPoint) {
            SelectTab(preIndexScreen);
        } else {
            SetPosArenaReward();
        }
    }

    #region Button Operators

    /// <summary>
    /// Does nothing when the tab is already selected. Each case sets which panels are visible,
    /// moves SelectImg and sets the title; an unknown index only reapplies the current title to the
    /// header.
    /// </summary>
    public void SelectTab(int tabIndex) {
        if (_currentTypeMode != tabIndex) {
            this._currentTypeMode = tabIndex;
            switch (tabIndex) {
                case (int)RewardArenaTab.Normal:
                    IsShowRewardTab = true;
                    IsShowClassTab = false;
                    IsShowArenaRewardTab = false;
                    SelectImg.localPosition = new Vector3(-210f, 0);
                    title = GameDefine.REWARD_RANKING_END_SEASON;
                    break;
                case (int)RewardArenaTab.ArenaPoint:
                    // While isFirstTime holds, the panel stays hidden behind the loading screen
                    // until SetPosArenaReward ends in UnlockScreen; otherwise it is shown right
                    // away.
                    if (isFirstTime) {
                        SceneManager.Instance.ShowLoading();
                    } else {
                        IsShowArenaRewardTab = true;
                    }
                    SelectImg.localPosition = new Vector3(0f, 0);
                    IsShowRewardTab = false;
                    IsShowClassTab = false;
                    title = GameDefine.REWARD_ARENA_POINT_TITLE;
                    SetPosArenaReward();
                    break;
                case 2:
                    IsShowRewardTab = false;
                    IsShowClassTab = true;
                    IsShowArenaRewardTab = false;
                    SelectImg.localPosition = new Vector3(210f, 0f);
                    title = GameDefine.REWARD_CLASS_SCENE_TITLE;
                    break;
                default:
                    break;
            }
            ChangeHeaderName(title);
        }

    }

    #endregion Button Operators

    /// <summary>
    /// Chooses how to reveal the arena point list from its current height; a zero height skips any
    /// scrolling and unlocks at once.
    /// </summary>
    public void SetPosArenaReward() {
        float Height = ArenaReward.gameObject.GetComponent<RectTransform>().sizeDelta.y;
        if (Height != 0) {
            // Only a list taller than five header-plus-item rows is tweened. Example:
            // SegmentHeight 60 and ItemHeight 120 give a 900 threshold.
            if (Height > (ArenaReward.SegmentHeight + ArenaReward.ItemHeight) * 5) {
                SceneManager.Instance.HeaderViewModel.BlockScreen = true;
                // The offset is the top of the next unreached reward's header. Example: PadingTop
                // 10, two reached rewards of two items each, then the next one: 10 + 60 + 240 + 60
                // + 240 + 60 = 670, so OffSet is 610 and the tween lasts max(0.305, 0.5) = 0.5 s.
                int OffSet = TempWidthSize - ArenaReward.SegmentHeight;
                LeanTween.moveLocalY(ArenaReward.gameObject, OffSet, Mathf.Max(OffSet / 2000f, TweenTime))
                    .setOnComplete(UnlockScreen);
            } else {
                // A short list is scrolled to its bottom instead, since 0 is the bottom of a
                // ScrollRect.
                ArenaRewardScrollRect.verticalNormalizedPosition = 0f;
                UnlockScreen();
            }
        }
        else {
            UnlockScreen();
        }
    }

    /// <summary>
    /// Shows the arena point panel as soon as a non-negative value arrives while the screen is not
    /// yet ready.
    /// </summary>
    public void OnUpdate(float value) {
        if (!isReadyShow && value >= 0) {
            IsShowArenaRewardTab = true;
        }
    }
    
    /// <summary>
    /// Mở khóa screen
    /// </summary>
    public void UnlockScreen() {
        // Setting this lets DelaySwitchScreen finish when the arena point tab was requested,
        // because CreateListReward leaves readiness to this method in that case.
        isReadyShow = true;
        IsShowArenaRewardTab = true;
        SceneManager.Instance.HeaderViewModel.BlockScreen = false;
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// Shows loading and resets all three collections and TempWidthSize, so a rebuild starts from
    /// nothing.
    /// </summary>
    private IEnumerator CreateListReward() {
        SceneManager.Instance.ShowLoading();
        curUserArenaSeason = arenaService.GetCurrentUserSeason();
        IsShowClassTab = true;
        IsShowRewardTab = true;
        CurrentRewardList.Clear();
        ClassRanking.Clear();
        ArenaPointReward.Clear();
        TempWidthSize = ArenaReward.PadingTop;
        MasterArenaSeason masterSeason = arenaService.GetCurrentSeason();
        if (masterSeason != null) {
            RewardCondition = masterSeason.ReceiveRewardCondition;
            // The ranking list runs as its own coroutine and is not awaited, so it may still be
            // filling when the screen becomes ready.
            StartCoroutine(CreateListNormalReward(masterSeason));
            List<ArenaClassReward> classArena = new List<ArenaClassReward>();
            // Class rewards are read only for an online season; the back target follows the same
            // online or offline split.
            if (!curUserArenaSeason.isOfflineSeason()) {
                classArena = arenaService.GetClassReward(masterSeason.Id);
                backTo = ContextEnum.SCENE_GACHI_MODE;
            }
            else {
                backTo = ContextEnum.SCENE_GACHI_MODE_OFFLINE;
            }
            IsShowArenaNoClassReward = curUserArenaSeason.isOfflineSeason();
            foreach (ArenaClassReward item in classArena) {
                // Adds one class entry per frame.
                yield return null;
                ClassRankingController newItem = new ClassRankingController();
                newItem.IconImage = item.IconId;
                // A single rank shows as the rank followed by RANK_FIELD; a range uses the master
                // league or main format filled with FromRank and ToRank.
                if (item.FromRank == item.ToRank) {
                    newItem.Title = item.FromRank + GameDefine.RANK_FIELD;
                }
                else {
                    newItem.Title = string.Format(curUserArenaSeason.IsMasterLeague ? GameDefine.REWARD_ARENA_FORMAT :  GameDefine.REWARD_ARENA_MAIN_FORMAT, item.FromRank, item.ToRank);
                }
                ClassRanking.Add(newItem);
            }
            yield return null;
            // The arena point list is awaited because SetPosArenaReward below needs the finished
            // TempWidthSize.
            yield return StartCoroutine(CreateListArenaPointReward(masterSeason));
        }
        // On the arena point tab readiness comes from SetPosArenaReward through UnlockScreen; on
        // other tabs the screen is ready now. With no master season the lists stay empty and this
        // branch still runs.
        if (preIndexScreen == (int)RewardArenaTab.ArenaPoint) {
            SetPosArenaReward();
        }
        else {
            isReadyShow = true;
        }
    }

    private IEnumerator CreateListArenaPointReward(MasterArenaSeason masterSeason) {
        string rewardId = masterSeason.PointRewardId;
        List<ItemNum> lstReward = arenaService.GetListRewardArenaPoint(rewardId);

        foreach (ItemNum item in lstReward) {
            if (!isShowNextReward) {
                // The header height is added before each reward is built, so the header of the
                // first unreached reward is counted too: isShowNextReward only turns true inside
                // CreateRewarArenaPointItem.
                TempWidthSize += ArenaReward.SegmentHeight;
            }
            yield return CreateRewarArenaPointItem(item);
        }
    }

    private IEnumerator CreateListNormalReward(MasterArenaSeason masterSeason) {
        string rewardId = masterSeason.RankingRewardId;
        List<RewardRange> lstReward = arenaService.GetListReward(rewardId);
        foreach (RewardRange item in lstReward) {
            
            yield return CreateRewardItem(item);
        }
    }


    /// <summary>
    /// Skips ranges whose reward id has no master reward. Every gift of a range gets the same sort
    /// key: the rank text, CHARACTER_SPLIT_ARENA_HEADER and the gift count.
    /// </summary>
    private IEnumerator CreateRewardItem(RewardRange item) {
        MasterGameReward gameReward = gamerewardservice.FindById(item.RewardId);
        if (gameReward != null) {
            List<UserGift> listReward = this.GiftboxService.GameRewardToGift(gameReward, SourceTypeEnum.NONE);
            int totalReward = listReward.Count;
            string Sortkey = string.Empty;
            if (item.From != item.To) {
                Sortkey = string.Format(GameDefine.REWARD_ARENA_FORMAT, item.From, item.To) + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + totalReward;
            } else {
                Sortkey = item.From + GameDefine.RANK_FIELD + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + totalReward;
            }

            // Every gift but the last in the range shows a separator line; for three gifts the
            // flags are true, true, false.
            for (int i = 0; i < totalReward; i++) {
                
                yield return AddRewardItem(Sortkey, listReward[i], (i != totalReward - 1));
            }
        }
    }

    /// <summary>
    /// Rates the reward against the player's arena points: 1 once reached, 2 for the first
    /// unreached reward in list order, 0 for each later one. The state is appended to the sort key
    /// after the gift count.
    /// </summary>
    private IEnumerator CreateRewarArenaPointItem(ItemNum item) {
        MasterGameReward gameReward = gamerewardservice.FindById(item.Id);
        if (gameReward != null) {
            List<UserGift> listReward = this.GiftboxService.GameRewardToGift(gameReward, SourceTypeEnum.NONE);
            totalReward = listReward.Count;
            int CurrentPoint = 0;
            // With no user season the player's points count as 0.
            if (curUserArenaSeason != null) {
                CurrentPoint = curUserArenaSeason.ArenaPoint;
            }
            int stateReward = 0;
            if (CurrentPoint >= item.Num) {
                stateReward = 1;
            }
            else if (!isShowNextReward) {
                stateReward = 2;
                isShowNextReward = true;
            }

            string Sortkey = string.Format(GameDefine.REWARD_ARENA_POINT, item.Num) + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + totalReward + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + stateReward;
            ArenaPointListPool.SortDatas.Add(new ListPoolBinder.SortingData(Sortkey));
            for (int i = 0; i < totalReward; i++) {
                // Item heights count only for reached rewards; a reward rated 2 has already set
                // isShowNextReward before this loop.
                if (!isShowNextReward) {
                    TempWidthSize += ArenaReward.ItemHeight;
                }
                yield return AddRewardItem(Sortkey, listReward[i], (i != totalReward - 1), RewardArenaTab.ArenaPoint);
            }
        }
    }

    /// <summary>
    /// Builds one display item from a gift, choosing icon, name and quantity by gift type, and adds
    /// it to the ranking or arena point collection according to type.
    /// </summary>
    private IEnumerator AddRewardItem(string Sortkey, UserGift reward, bool isShowLine, RewardArenaTab type = RewardArenaTab.Normal) {
        // The counter is shared by both lists; with numberOfFirstInit 17 the first 16 items each
        // wait one frame and later ones are added without waiting.
        prenumberOfFirstInit++;
        //Tạo mẫu để Chống khung hình
        if (prenumberOfFirstInit < numberOfFirstInit) {
            yield return null;
        }
        if (tempBlockDelay == BlockDelay) {
            tempBlockDelay = 0;
            yield return null;
        }        
        RewardModelController item = new RewardModelController();
        item.SortKey = Sortkey;
        item.IsShowLine = isShowLine;
        item.IsSkillJewel = false;
        // Default icon from the gift type; master-backed types below replace it when their master
        // data exists and otherwise keep it with no name.
        item.IconReward = TextureManager.PREFIX + "GIFT_" + reward.PresentType;
        // Gift types with no case here keep only the default icon, the sort key and the line flag.
        switch (reward.PresentType) {
            case RewardTypeEnum.HEROES_CHALLENGE_MEDAL:
                item.RewardQuantity = reward.HeroesChallengeMedal.ToString();
                break;
            case RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE:
                item.RewardQuantity = reward.HeroesChallengeResetMedicine.ToString();
                break;
            case RewardTypeEnum.ARENA_BOOST_ITEM:
                item.RewardName = GameDefine.GIFT_ITEM_BOOST + "\n" + reward.ArenaBoostItem + GameDefine.DIAMOND_UNIT;
                break;
            case RewardTypeEnum.ARENA_MEDAL:
                item.RewardName = GameDefine.GIFT_MEDAL_ARENA + "\n" + reward.ArenaMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
                break;
            case RewardTypeEnum.DIAMOND:
                item.RewardName = GameDefine.GIFT_DIAMOND + "\n" + reward.Diamond + GameDefine.DIAMOND_UNIT;
                break;
            case RewardTypeEnum.FRIEND_POINT:
                item.RewardName = GameDefine.GIFT_FRIEND_POINT + "\n" + reward.FriendPoint + "FP";
                break;
            case RewardTypeEnum.GOLD:
                item.RewardName = GameDefine.GIFT_GOLD + "\n" + reward.Gold + "G";
                break;
            case RewardTypeEnum.JEWEL:
                MasterSkillJewel masterDetail = reward.MasterSkillJewel;
                if (masterDetail != null) {
                    item.IsSkillJewel = true;
                    item.MasterData = masterDetail.MasterSkill;
                    item.RewardName = masterDetail.Title + "\n" + reward.JewelObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
                }
                break;
            case RewardTypeEnum.MATERIAL:
                MasterMaterial masterMaterial = reward.MasterMaterial;
                if (masterMaterial != null) {
                    item.IconReward = masterMaterial.IconId;
                    item.RewardName = masterMaterial.Title + "\n" + reward.MaterialObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
                }
                break;
            case RewardTypeEnum.MONSTER:
                MasterMonster masterCharacter = reward.MasterMonster;
                if (masterCharacter != null) {
                    item.IconReward = masterCharacter.ThumbnailImageId;
                    item.RewardName = masterCharacter.Title + "\n" + reward.MonsterObj.Num + GameDefine.REWARD_UNIT_MONSTER;
                }
                break;
            case RewardTypeEnum.RARE_MEDAL:
                item.RewardName = GameDefine.GIFT_RARE_MEDAL + "\n" + reward.RareMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
                break;
            case RewardTypeEnum.SHOUGO:
                MasterShougou masterShougou = reward.MasterShougou;
                if (masterShougou != null) {
                    item.RewardName = masterShougou.Name + "\n";
                }
                break;
            case RewardTypeEnum.STAMP:
                MasterStamp masterStamp = reward.MasterStamp;
                if (masterStamp != null) {
                    item.RewardName = masterStamp.Title + "\n";
                }
                break;
            case RewardTypeEnum.TICKET:
                MasterQuestTicket masterQuestTicket = reward.MasterQuestTicket;
                if (masterQuestTicket != null) {
                    if (!string.IsNullOrEmpty(masterQuestTicket.ImageId)) {
                        item.IconReward = masterQuestTicket.ImageId;
                    }
                    item.RewardName = masterQuestTicket.Title + "\n" + reward.QuestTicketObj.Num + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
                }
                break;
            case RewardTypeEnum.WAI_WAI_POINT:
            // Wai-wai and battle points share the battle point icon and both show the EvraRioPoint
            // amount.
            case RewardTypeEnum.BATTLE_POINT:
                item.IconReward = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.BATTLE_POINT;
                item.RewardName = GameDefine.GIFT_EVRARIO_MODE + "\n" + reward.EvraRioPoint + "WP";
                break;
            case RewardTypeEnum.GACHA_TICKET:
                MasterTicketGacha ticketGacha = reward.MasterTicketGacha;
                if (ticketGacha != null) {
                    if (!string.IsNullOrEmpty(ticketGacha.ImageId)) {
                        item.IconReward = ticketGacha.ImageId;
                    }
                    item.RewardName = ticketGacha.Title;
                    // A gacha ticket with master data shows a quantity of one.
                    item.RewardQuantity = "1" + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
                }
                break;
            case RewardTypeEnum.MONSTER_TICKET:
                MasterSelectTicket selectTicket = reward.MasterSelectTicket;
                if (selectTicket != null) {
                    item.IconReward = selectTicket.ImageId;
                    item.RewardName = selectTicket.Title;
                }
                // The select ticket quantity of one is set even when its master data is missing.
                item.RewardQuantity = "1" + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
                break;
        }

        // Normal items feed the ranking tab, ArenaPoint items the arena point tab.
        if (type == RewardArenaTab.Normal) {
            CurrentRewardList.Add(item);
        }
        else {
            ArenaPointReward.Add(item);
        }
    }

    #endregion Functions
}
