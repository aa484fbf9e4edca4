/*
 * Drives a Unity screen for a guild score battle: it shows a team picker, a season banner, guild
 * and personal rankings, a ladder of score rewards, a battle-count limit and whether joinable
 * rooms exist. BeforeShow shows a loading overlay and starts the work. The season-info request
 * fills the rankings and then runs the LoadReward coroutine, which ends in ReadyShow; ReadyShow
 * hides the overlay, raises IsReadyShow and offers any pending score rewards. While the screen is
 * shown, CheckBanner repeats every 30 seconds, Search repeats every 10 seconds and three tween
 * coroutines restart themselves; BeforeHide stops all of them. The Single, Multi and Room buttons
 * run the same chain of checks before leaving the screen, and each holds BlockScene active while
 * it works.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using System.Collections;
using UI;
using UnityEngine. UI;
using TMPro;
using Gameprotobuf;
using Spine.Unity;
using Foundation.Databinding;
using UnityEngine. EventSystems;

public class GuildScoreBattleViewModel : SceneContext
{
    /// <summary>
    /// Team carousel. Its itemIndex is the selected team, which is saved as the current team on
    /// hide and before any battle, and its isMove flag makes the battle buttons do nothing while it
    /// scrolls.
    /// </summary>
    public LoopScrollTeamGuildScore LoopScrollTeamGuildScore;
    public ScrollRewardPoint ScrollRewardPoint1;
    /// <summary>
    /// Active only while a Single, Multi or Room click is being handled. BeforeHide reads it to
    /// decide whether to save the carousel selection.
    /// </summary>
    public GameObject BlockScene;

    /// <summary>
    /// Bound alpha for the left-hand items: AfterShow sets it to 1 and BeforeHide sets it to 0.
    /// </summary>
    private float _alphaLeftItem;
    public float AlphaLeftItem
    {
        get
        {
            return _alphaLeftItem;
        }
        set
        {
            _alphaLeftItem = value;
            NotifyProperty("AlphaLeftItem", _alphaLeftItem);
        }
    }


    /// <summary>
    /// True only when the season is in STATISTIC_TIME; CheckBattleTime sets it on every banner
    /// refresh.
    /// </summary>
    private bool _isStatisticTime;
    public bool IsStatisticTime
    {
        get
        {
            return _isStatisticTime;
        }
        set
        {
            _isStatisticTime = value;
            NotifyProperty("IsStatisticTime", _isStatisticTime);
        }
    }
    /// <summary>
    /// Set once LoadReward finds the first reward threshold above TotalPt, so only that one reward
    /// gets marked as the current target. BeforeShow clears it.
    /// </summary>
    private bool isShowNextReward;
    /// <summary>
    /// Personal global score from the last season-info reply; LoadReward compares each reward
    /// threshold against it.
    /// </summary>
    private long TotalPt;
    /// <summary>
    /// Play limit from config and plays used in the current reset period, both copied by
    /// CheckLimitBattle. Until it has copied them, both stay 0, and IsLimitBattle then reports the
    /// limit reached.
    /// </summary>
    public int maxPlayBattle;
    public int currentPlayBattle;
    /// <summary>
    /// Position in the reward list of the first unreached reward, used to pick where the reward
    /// scroll jumps.
    /// </summary>
    private int indexShowNext;
    protected override FooterButtonType ActiveFooterButton { get { return FooterButtonType.HOME; } }
    /// <summary>
    /// False from BeforeShow until ReadyShow runs, which happens after the reward list is built,
    /// after a failed season-info request, or right away when there is no user season.
    /// </summary>
    private bool _isReadyShow;
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }

    private string _dateTimeBattle;
    public string DateTimeBattle { get { return _dateTimeBattle; } set { _dateTimeBattle = value; NotifyProperty("DateTimeBattle", _dateTimeBattle); } }

    private string _limitBattle;
    public string LimitBattle { get { return _limitBattle; } set { _limitBattle = value; NotifyProperty("LimitBattle", _limitBattle); } }

    private bool _isHaveBattle;
    public bool IsHaveBattle
    {
        get
        {
            return _isHaveBattle;
        }
        set
        {
            _isHaveBattle = value;
            NotifyProperty("IsHaveBattle", _isHaveBattle);
        }
    }

    private bool _isHaveRoom;
    public bool IsHaveRoom
    {
        get
        {
            return _isHaveRoom;
        }
        set
        {
            _isHaveRoom = value;
            NotifyProperty("IsHaveRoom", _isHaveRoom);
        }
    }

    /// <summary>
    /// Rooms gathered by the current search round. Each Search call, a failed search, StopSearch
    /// and AfterHide replace it with an empty list, and Update derives IsHaveRoom from its count.
    /// </summary>
    private List<MultiData.RoomInfo> RoomList = new List<MultiData.RoomInfo>();
    /// <summary>
    /// Room filter built in BeforeLoad, with guild checking turned on. It is used by the periodic
    /// room search and passed to the stage dialog for multi battles.
    /// </summary>
    RoomSetting curRoomSetting;


    public Image banner;
    /// <summary>
    /// Id of the banner image that is loaded or loading. LoadBanner compares against it to skip
    /// reloading, and ClearCacheBanner uses it to free the cache.
    /// </summary>
    public string ImageId;
    public GameObject BlockBanner;

    public TextMeshProUGUI guildRanking;
    public TextMeshProUGUI pointGuildRanking;
    public Image statusImageGuildRanking; /* sprite status */

    public TextMeshProUGUI peronalRanking;
    public TextMeshProUGUI pointPeronalRanking;
    public Image statusImagePeronalRanking; /* sprite status */

    /// <summary>
    /// Ranking-trend sprites, indexed by CheckShowStatus: index 0 for no change, 1 for up, 2 for
    /// down. It needs at least three entries.
    /// </summary>
    public List<Sprite> listSprite;
    /// <summary>
    /// Tip panel that shows how many points the guild needs to reach first place; CheckShowTip
    /// toggles it.
    /// </summary>
    public GameObject Tip;
    public TextMeshProUGUI pointRankingUp;

    public GuildScoreBattleViewModel()
    {
    }

    /// <summary>
    /// Runs before the screen loads. It creates the room filter that Search and OnClickMulti use,
    /// resets the reward scroll position and opens the multiplayer connection so that room searches
    /// can start once the screen shows.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        curRoomSetting = new RoomSetting(RoomStateTypeValue.LV.ToString());
        curRoomSetting.CheckGuild = true;
        ScrollRewardPoint1.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
        MultiManager._Instance.Connect(true);
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // This runs on every PassParams call. The help handler is removed first, so repeated
        // calls keep a single subscription.
        OnBtnHelpClick -= OnClickHelpBtn;
        OnBtnHelpClick += OnClickHelpBtn;
        // The help page opens by itself only while the stored preference flag is still false; its
        // default is false when no value has been saved.
        if (!SF.Get<UserPreferenceService>().GetBool(GameDefine.HELP_BOX_GUILD_SCORE_BATTLE, false))
        {
            OnClickHelpBtn();
        }

    }
    /// <summary>
    /// Resets the per-show reward state, then starts all the periodic work. CheckHightScoreReward
    /// is asynchronous, so the loading overlay stays up until its chain reaches ReadyShow.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        isShowNextReward = false;
        indexShowNext = 0;
        // Hidden again only by ReadyShow, which every branch of CheckHightScoreReward eventually
        // calls.
        SceneManager.Instance.ShowLoading(true, true);
        _isReadyShow = false;
        InitTeam();
        UserArea userArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
        if (userArea != null && userArea.MasterArea != null)
        {
            SF.Get<HeroesChallengeService>().CheckResetLimitCondition(userArea.MasterArea.Id);
        }
        CheckLimitBattle();
        SoundManager._Instance.PlayBgmHeroesChallenge();
        // Runs CheckBanner now and then every 30 seconds until BeforeHide cancels it. Each run
        // also refreshes the battle limit and the season time text.
        InvokeRepeating("CheckBanner", 0, 30f);
        CheckHightScoreReward();
        StartCoroutine("LocalXExpire");
        StartCoroutine("LocalYExpire");
        // The back handler is cleared before it is added, so OnClickBack is the only back action
        // even after repeated shows.
        OnBtnBackClick = null;
        OnBtnBackClick += OnClickBack;
        SearchRoom();
        StartCoroutine("AlphaExpire");
    }

    /// <summary>
    /// Makes the left items fully visible and releases the click blocker.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        AlphaLeftItem = 1;
        BlockScene.SetActive(false);
        // When returning from a battle, the screen-fade overlay is made transparent and its canvas
        // is turned off, so it no longer covers this screen; the flag is then cleared so this
        // happens only once.
        if (SceneManager.Instance.isBattleBack)
        {
            if (SceneManager.Instance.ScreenFaderImg != null)
            {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0, 0, 0, 0);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
            SceneManager.Instance.isBattleBack = false;
        }
    }


    /// <summary>
    /// Saves the selected team unless a battle button is still being processed, stops the three
    /// tween loops, the room search and the banner refresh, and fades the left items out.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        // BlockScene is active only while a battle button is being handled, and that handler has
        // already set the current team itself.
        if (!BlockScene.activeSelf)
        {
            SF.Get<TeamService>().SetCurrentTeam(LoopScrollTeamGuildScore.itemIndex.ToString());
        }
        StopCoroutine("LocalXExpire");
        StopCoroutine("LocalYExpire");
        AlphaLeftItem = 0;
        StopSearch();
        CancelInvoke("CheckBanner");
        StopCoroutine("AlphaExpire");
    }
    /// <summary>
    /// Runs after the screen is hidden: clears room state, frees the banner sprite from the texture
    /// cache and clears the reward scroll, so the next show starts empty.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        IsHaveRoom = false;
        RoomList = new List<MultiData.RoomInfo>();
        ClearCacheBanner();
        ScrollRewardPoint1.ResetData();
    }

    /// <summary>
    /// handle click
    /// </summary>
    public void OnClickChangeTeam()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }
    public void OnClickExchange()
    {
        SoundManager._Instance.PlayBgmHome();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_MEDAL_EXCHANGE);
    }

    /// <summary>
    /// Fills the team carousel and preselects the current team. The team Id is parsed as an integer
    /// index; if there is no current team or the Id is not numeric, index 0 is used.
    /// </summary>
    public void InitTeam()
    {
        List<UserTeam> allTeam = SF.Get<TeamService>().GetAllTeam();
        int indexCurrentTeam = 0;
        UserTeam currentTeam = SF.Get<TeamService>().GetCurrentTeam();
        if (currentTeam != null)
        {
            int.TryParse(currentTeam.Id, out indexCurrentTeam);
        }
        LoopScrollTeamGuildScore.Init(SF.Get<TeamService>().GetAllTeam(), indexCurrentTeam);
    }

    /// <summary>
    /// Sets the season-time label and IsHaveBattle from the season phase. Only BATTLE_TIME enables
    /// battles; the STATISTIC_TIME and REWARD_TIME phases show fixed labels, and other phases leave
    /// the label empty.
    /// </summary>
    public void CheckBattleTime()
    {
        DateTimeBattle = string.Empty;
        var heroesChallengeSeasonTime = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (heroesChallengeSeasonTime == ArenaSeasonTime.BATTLE_TIME)
        {
            var masterHeroesChallenge = SF.Get<HeroesChallengeService>().GetCurrentSeason();
            if (masterHeroesChallenge != null)
            {
                var RemainFullMinutesVal = TimeHelper.RemainFullMinutesRental(masterHeroesChallenge.EndDate);
                // Example: 1500 remaining minutes give 25 hours, which is over 24, so the label
                // shows the end date as month and day. 1440 minutes give 24 hours, which is not
                // over 24, so the label shows hours. Anything up to 60 minutes shows minutes.
                var RemainFullHoursVal = RemainFullMinutesVal / 60;
                if (RemainFullHoursVal > 24)
                {
                    System.DateTime date = TimeHelper.ConvertTickToDayTimeJP(masterHeroesChallenge.EndDate);
                    DateTimeBattle = string.Format(GameDefine.IN_BATTLE_TIME_MM_DD, date.Month, date.Day);
                }
                else if (RemainFullMinutesVal > 60)
                {
                    DateTimeBattle = string.Format(GameDefine.IN_BATTLE_TIME_HH, RemainFullHoursVal);
                }
                else
                {
                    DateTimeBattle = string.Format(GameDefine.IN_BATTLE_TIME_MINUTES, RemainFullMinutesVal);
                }
            }
            IsHaveBattle = true;
        }
        else if (heroesChallengeSeasonTime == ArenaSeasonTime.STATISTIC_TIME)
        {
            DateTimeBattle = GameDefine.IN_STATISTIC_TIME;
            IsHaveBattle = false;
        }
        else if (heroesChallengeSeasonTime == ArenaSeasonTime.REWARD_TIME)
        {
            DateTimeBattle = GameDefine.IN_REWARD_TIME;
            IsHaveBattle = false;
        }
        else
        {
            IsHaveBattle = false;
        }

        // Set after the branches, so it also becomes false in every non-statistic phase.
        IsStatisticTime = heroesChallengeSeasonTime == ArenaSeasonTime.STATISTIC_TIME;
    }

    /// <summary>
    /// Called every 30 seconds. It refreshes the area's reset-limit state and the play counter,
    /// picks a banner image for the season phase, reloads the banner if that image changed and
    /// updates the time label. BlockBanner is turned on for the phases where the banner is not for
    /// an area.
    /// </summary>
    public void CheckBanner()
    {
        bool isFunctionImage = false;
        string idImage = string.Empty;
        HeroesChallengeConfig config = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
        UserArea userArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
        /// refesh area
        if (userArea != null && userArea.MasterArea != null)
        {
            // Reset check first, then CheckLimitBattle, so the play counter shown reflects any
            // reset that just applied.
            SF.Get<HeroesChallengeService>().CheckResetLimitCondition(userArea.MasterArea.Id);
            CheckLimitBattle();
        }

        if (config != null)
        {
            // Default image. It is kept if the phase matches no case or if no area in the season
            // matches the user's area.
            idImage = config.BannerNoneNextSeasonId;

            switch (SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime())
            {
                case ArenaSeasonTime.NONE:
                    idImage = config.BannerNoneNextSeasonId;
                    break;
                case ArenaSeasonTime.NEXT_SEASON:
                    idImage = config.BannerNextSeasonId;
                    break;
                case ArenaSeasonTime.BATTLE_TIME:
                    if (userArea != null)
                    {
                        var masterHeroesChallenge = SF.Get<HeroesChallengeService>().GetCurrentSeason();
                        if (masterHeroesChallenge != null)
                        {
                            // Looks for the user's area among the season's areas; if more than one
                            // matches, the last match wins.
                            foreach (var arena in masterHeroesChallenge.AreaList)
                            {
                                if (arena.Id.Equals(userArea.Id))
                                {
                                    idImage = arena.ImageId;
                                }
                            }
                        }
                    }
                    else
                    {
                        // In a battle phase without an area, the no-season banner is shown and the
                        // banner is blocked.
                        idImage = config.BannerNoneNextSeasonId;
                        isFunctionImage = true;
                    }
                    break;
                case ArenaSeasonTime.STATISTIC_TIME:
                    idImage = config.BannerStatisticTimeId;
                    isFunctionImage = true;
                    break;
                case ArenaSeasonTime.REWARD_TIME:
                    idImage = config.BannerRewardTimeId;
                    isFunctionImage = true;
                    break;
                default:
                    break;
            }
        }
        LoadBanner(idImage);
        CheckBattleTime();
        // Set after the banner load starts, so taps reach OnClickBanner only when the banner shows
        // an area image.
        BlockBanner.SetActive(isFunctionImage);
    }

    /// <summary>
    /// Starts an async sprite load only when the id is non-empty and differs from the loaded one,
    /// or when no sprite is set yet. An empty id makes the banner transparent. A repeat of the same
    /// id with a sprite present changes nothing.
    /// </summary>
    public void LoadBanner(string imageId, MasterArea masterArea = null)
    {
        if (!string.IsNullOrEmpty(imageId) && (ImageId != imageId || banner.sprite == null))
        {
            ImageId = imageId;
            // The banner stays invisible until LoadImage receives the sprite, so the previous
            // image does not show while the new one loads.
            banner.color = new Color(banner.color.r, banner.color.g, banner.color.b, 0);
            TextureTipManager.Instance.LoadResourceToSprite(ImageId, LoadImage);
        }
        else if (string.IsNullOrEmpty(imageId))
        {
            banner.color = new Color(banner.color.r, banner.color.g, banner.color.b, 0);
        }
    }

    /// <summary>
    /// Callback for the sprite load. A null sprite leaves the banner transparent.
    /// </summary>
    public void LoadImage(Sprite sprite)
    {
        if (sprite != null)
        {
            banner.sprite = sprite;
            banner.color = new Color(banner.color.r, banner.color.g, banner.color.b, 1f);
        }
    }


    /// <summary>
    /// Releases the cached banner texture for the last requested id.
    /// </summary>
    public void ClearCacheBanner()
    {
        TextureTipManager.Instance.ClearCacheById(ImageId);
    }


    /// <summary>
    /// Only in the battle phase does a banner tap open the recommended-monster dialog for the
    /// user's current area.
    /// </summary>
    public void OnClickBanner()
    {
        ArenaSeasonTime arenaTime = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (arenaTime == ArenaSeasonTime.BATTLE_TIME)
        {
            UserArea userArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RECOMMEND_MONSTER_GSB, null, userArea);
        }
    }

    public void OnClickTab1()
    {

    }
    public void OnClickTab2()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_HEROES_CHALLENGE, null, ViewModeRewardHeroesChallenge.GUILD);
    }
    public void OnClickTab3()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_REWARD_HEROES_CHALLENGE, null, ViewModeRewardHeroesChallenge.PERSONAL);
    }

    /// <summary>
    /// Starts the reward and ranking refresh. Without a user season it goes straight to ReadyShow.
    /// Otherwise it reads the reward thresholds now and requests the season info; on success the
    /// callback stores TotalPt, updates the tip and rankings and starts LoadReward, and on error it
    /// calls ReadyShow without building the reward list.
    /// </summary>
    public void CheckHightScoreReward()
    {
        UserHeroesChallenge userHeroesChallenge = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
        List<CommonObj.ItemNum> lstReward = new List<CommonObj.ItemNum>();
        if (userHeroesChallenge != null)
        {
            lstReward = SF.Get<HeroesChallengeService>().GetListRewardChallengeScore(userHeroesChallenge.MasterHeroesChallenge.ScoreRewardId);
            // lstReward is captured by the success delegate and passed to LoadReward once the
            // reply arrives.
            SF.Get<HeroesChallengeService>().GetMySeasonInfo(userHeroesChallenge.Id,
                delegate(UserHeroesChallengeSeasonInfo data)
                {
                    if (data != null)
                    {
                        // Must be stored before LoadReward starts, since the coroutine marks
                        // rewards as reached by comparing against it.
                        TotalPt = data.TotalPersonGlobalScore;
                        // The tip shows only when the guild has a non-zero score below first
                        // place. Example: top 12000 and own 9500 show a gap of 2500.
                        CheckShowTip((data.TotalMyGuildScore != 0 && data.TotalMyGuildScore < data.Top1GuildScore),
                            (data.Top1GuildScore - data.TotalMyGuildScore).ToString());
                        UpdateRanking(
                                data.CurrentGuildRank.ToString(),
                                data.TotalMyGuildScore.ToString(),
                                GetStatus(data.OldGuildRank, data.CurrentGuildRank),
                                data.CurrentPersonalGlobalRank.ToString(),
                                data.TotalPersonGlobalScore.ToString(),
                                GetStatus(data.OldPersonalGlobalRank, data.CurrentPersonalGlobalRank));
                    }
                    // Runs even when the reply is null; TotalPt then keeps its earlier value.
                    StartCoroutine(LoadReward(lstReward));
                },
                delegate(int err, string msg)
                {
                    // On error the reward list is not built, but the overlay is still released.
                    ReadyShow();
                });
        }
        else
        {
            ReadyShow();
        }

    }

    /// <summary>
    /// End of the show sequence: hides the loading overlay, marks the screen ready and offers
    /// pending score rewards.
    /// </summary>
    public void ReadyShow()
    {
        SceneManager.Instance.HideLoading();
        _isReadyShow = true;
        ShowHightScoreReward();
    }

    /// <summary>
    /// Lower rank numbers are better, and 0 means unranked. Old 0 with new 7 is UP, old 0 with new
    /// 0 is NONE, old 5 with new 3 is UP, old 3 with new 5 is DOWN, and equal ranks are NONE.
    /// </summary>
    public RankingStatus GetStatus(int oldRank, int newRank)
    {
        var status = RankingStatus.NONE;
        if (oldRank == 0)
        {
            if (newRank > 0)
            {
                status = RankingStatus.UP;
            }
        }
        else
        {
            if (oldRank > newRank)
            {
                status = RankingStatus.UP;
            }
            else if (oldRank < newRank)
            {
                status = RankingStatus.DOWN;
            }
        }
        return status;
    }


    /// <summary>
    /// Builds one scroll entry per threshold whose master reward exists and yields at least one
    /// gift. Each entry is marked received, current target or plain, and shows the threshold and an
    /// icon and quantity chosen by gift type. It fills the scroll, waits a frame, jumps, waits
    /// another frame, then calls ReadyShow.
    /// </summary>
    public IEnumerator LoadReward(List<CommonObj.ItemNum> list)
    {
        List<RewardArenaPointController> listRewardPointData = new List<RewardArenaPointController>();
        if (list != null && list.Count > 0)
        {
            for (int index = 0; index < list.Count; index++)
            {
                MasterGameReward rewardMaster = SF.Get<Gamerewardservice>().FindById(list[index].Id);
                if (rewardMaster != null)
                {
                    List<UserGift> rewards = SF.Get<GiftboxService>().GameRewardToGift(rewardMaster);
                    if (rewards != null && rewards.Count > 0)
                    {
                        // 0 means not reached, 1 means reached, and 2 means the first unreached
                        // threshold. Example: thresholds 100, 300 and 500 with TotalPt 350 mark
                        // the first two as received and 500 as the current target.
                        int rewardStatusReceive = 0;
                        if (TotalPt >= list[index].Num)
                        {
                            rewardStatusReceive = 1;
                        }
                        else
                        {
                            // Only the first unreached threshold gets status 2; later ones stay 0
                            // because the flag is now set.
                            if (!isShowNextReward)
                            {
                                rewardStatusReceive = 2;
                                isShowNextReward = true;
                                indexShowNext = index;
                            }
                        }
                        UserGift reward = SF.Get<GiftboxService>().SelectPriorityReward(rewards);
                        var rewardArenaPointController = new RewardArenaPointController();
                        // The label is the score threshold, not the gift name.
                        rewardArenaPointController.RewardName = list[index].Num.ToString();
                        rewardArenaPointController.IsSkillJewel = false;
                        // Default icon built from the gift type. Several branches below replace it
                        // with a master image when one is available.
                        rewardArenaPointController.IconReward = TextureManager.PREFIX + "GIFT_" + reward.PresentType;
                        if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_MEDAL)
                        {
                            rewardArenaPointController.RewardQuantity = reward.HeroesChallengeMedal.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE)
                        {
                            rewardArenaPointController.RewardQuantity = reward.HeroesChallengeResetMedicine.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM)
                        {
                            rewardArenaPointController.RewardQuantity = reward.ArenaBoostItem.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.ARENA_MEDAL)
                        {
                            rewardArenaPointController.RewardQuantity = reward.ArenaMedal.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.DIAMOND)
                        {
                            rewardArenaPointController.RewardQuantity = reward.Diamond.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.FRIEND_POINT)
                        {
                            rewardArenaPointController.RewardQuantity = reward.FriendPoint.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.GOLD)
                        {
                            rewardArenaPointController.RewardQuantity = reward.Gold.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.JEWEL)
                        {
                            var masterSkillJewel = reward.MasterSkillJewel;
                            if (masterSkillJewel != null)
                            {
                                rewardArenaPointController.IsSkillJewel = true;
                                rewardArenaPointController.MasterData = masterSkillJewel.MasterSkill;
                                rewardArenaPointController.RewardQuantity = reward.JewelObj.Num.ToString();
                            }
                        }
                        else if (reward.PresentType == RewardTypeEnum.MATERIAL)
                        {
                            var master = reward.MasterMaterial;
                            if (master != null)
                            {
                                rewardArenaPointController.IconReward = master.IconId;
                                rewardArenaPointController.RewardQuantity = reward.MaterialObj.Num.ToString();
                            }
                        }
                        else if (reward.PresentType == RewardTypeEnum.MONSTER)
                        {
                            var masterMonster = reward.MasterMonster;
                            if (masterMonster != null)
                            {
                                rewardArenaPointController.IconReward = masterMonster.ThumbnailImageId;
                                rewardArenaPointController.RewardQuantity = reward.MonsterObj.Num.ToString();
                            }
                        }
                        else if (reward.PresentType == RewardTypeEnum.RARE_MEDAL)
                        {
                            rewardArenaPointController.RewardQuantity = reward.RareMedal.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.TICKET)
                        {
                            var master = reward.MasterQuestTicket;
                            if (master != null)
                            {
                                if (!string.IsNullOrEmpty(master.ImageId))
                                    rewardArenaPointController.IconReward = master.ImageId;
                                rewardArenaPointController.RewardQuantity = reward.QuestTicketObj.Num.ToString();
                            }
                        }
                        else if (reward.PresentType == RewardTypeEnum.WAI_WAI_POINT || reward.PresentType == RewardTypeEnum.BATTLE_POINT)
                        {
                            // WAI_WAI_POINT and BATTLE_POINT share the BATTLE_POINT icon, and both
                            // read the amount from EvraRioPoint.
                            rewardArenaPointController.IconReward = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.BATTLE_POINT;
                            rewardArenaPointController.RewardQuantity = reward.EvraRioPoint.ToString();
                        }
                        else if (reward.PresentType == RewardTypeEnum.GACHA_TICKET)
                        {
                            var master = reward.MasterTicketGacha;
                            if (master != null)
                            {
                                if (!string.IsNullOrEmpty(master.ImageId))
                                    rewardArenaPointController.IconReward = master.ImageId;
                                rewardArenaPointController.RewardQuantity = "1" + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
                            }
                        }
                        else if (reward.PresentType == RewardTypeEnum.MONSTER_TICKET)
                        {
                            var master = reward.MasterSelectTicket;
                            if (master != null)
                            {
                                rewardArenaPointController.IconReward = master.ImageId;
                            }
                            rewardArenaPointController.RewardQuantity = "1" + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
                        }
                        // Quantities that are empty or exactly "1" are cleared, so single items
                        // show no count. Example: a gift of 1 diamond shows none and 50 diamonds
                        // shows "50"; the ticket suffixes do not equal "1", so those labels
                        // remain.
                        if (string.IsNullOrEmpty(rewardArenaPointController.RewardQuantity) || rewardArenaPointController.RewardQuantity == "1")
                        {
                            rewardArenaPointController.RewardQuantity = string.Empty;
                        }
                        if (rewardStatusReceive == 2)
                        {
                            rewardArenaPointController.IsCurrentReward = true;
                        }
                        else if (rewardStatusReceive == 1)
                        {
                            rewardArenaPointController.IsReceiveReward = true;
                        }
                        listRewardPointData.Add(rewardArenaPointController);
                    }
                }
            }
        }
        // Both yields make the jump wait a frame after Init, and ReadyShow wait one more frame
        // after the jump.
        ScrollRewardPoint1.Init(listRewardPointData);
        yield return null;
        // Scrolls to one before the current target, so the last reached reward shows as well; with
        // no target it scrolls to the last entry. In the 100/300/500 example, indexShowNext is 2
        // and the jump goes to 1.
        ScrollRewardPoint1.JumpToIndex(isShowNextReward ? indexShowNext - 1 : listRewardPointData.Count - 1);
        yield return null;
        ReadyShow();
    }

    /// <summary>
    /// Starts a single-player battle. It checks, in this order: the season phase, guild membership,
    /// space in the monster and skill boxes, a stopped carousel, the play limit, a valid team and
    /// no rented monsters. It then opens the stage dialog for the current area; each failed check
    /// shows its own dialog or does nothing.
    /// </summary>
    public void OnClickSingle()
    {
        var check = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        // Battles are not allowed during the statistic and reward phases, so the tap is ignored
        // without a dialog.
        if (check == ArenaSeasonTime.STATISTIC_TIME || check == ArenaSeasonTime.REWARD_TIME)
        {
            return;
        }
        UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (myGuild == null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_HEROES_CHALLENGE,
                DialogContext.CreateCallBacks(new BaseContext.Callback(BackToNoneGuild)), " ", GameDefine.HEROES_CHALLENGE_KICK_GUILD);
            return;
        }
        // The argument passed to both box checks is 0.
        if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX, null);
            return;
        }
        if (SF.Get<UserInfoService>().isSkillBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX, null);
            return;
        }
        // IsLimitBattle opens the recovery-medicine dialog itself when the limit is reached, so
        // the tap needs no extra message.
        if (!LoopScrollTeamGuildScore.isMove && !IsLimitBattle())
        {
            // Blocks other input and tells BeforeHide that the current team is already saved.
            // Every exit below turns it off again.
            BlockScene.SetActive(true);
            SF.Get<TeamService>().SetCurrentTeam(LoopScrollTeamGuildScore.itemIndex.ToString());
            if (SF.Get<TeamService>().IsValidTeam(LoopScrollTeamGuildScore.itemIndex.ToString()).result == BusinessResult.SUCCESS)
            {
                UserArea targetUserArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
                UserTeam userTeam = SF.Get<TeamService>().GetCurrentTeam();
                // Any monster with a rental status other than NONE stops the battle and offers to
                // go to team editing.
                for (int i = 0; i < userTeam.UserMonsterList.Count; i++)
                {
                    if (userTeam.UserMonsterList[i] != null && userTeam.UserMonsterList[i].RentalStatusType != RentalStatusTypeEnum.NONE)
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickToEditTeam)), GameDefine.BLOCK_TEAM_RENTAL_TITLE, GameDefine.BLOCK_TEAM_RENTAL_MESSAGE, GameDefine.BLOCK_TEAM_EDITTEAM, GameDefine.BLOCK_TEAM_CANCEL);
                        BlockScene.SetActive(false);
                        return;
                    }
                }
                // If the area or team is missing, no dialog opens and control falls through to the
                // final unblock.
                if (targetUserArea != null && userTeam != null)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_STAGE, null, targetUserArea, BattleStageType.Single);
                    BlockScene.SetActive(false);
                    return;
                }
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickToEditTeam)), GameDefine.BLOCK_TEAM_TITLE, GameDefine.BLOCK_TEAM_MESSAGE, GameDefine.BLOCK_TEAM_EDITTEAM, GameDefine.BLOCK_TEAM_CANCEL);
            }
            // Reached after an invalid-team dialog or a missing area or team.
            BlockScene.SetActive(false);
        }
    }

    /// <summary>
    /// Same checks as OnClickSingle; differs only in opening the stage dialog in Multi mode with
    /// the room filter.
    /// </summary>
    public void OnClickMulti()
    {
        var check = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (check == ArenaSeasonTime.STATISTIC_TIME || check == ArenaSeasonTime.REWARD_TIME)
        {
            return;
        }
        UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (myGuild == null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_HEROES_CHALLENGE,
                DialogContext.CreateCallBacks(new BaseContext.Callback(BackToNoneGuild)), " ", GameDefine.HEROES_CHALLENGE_KICK_GUILD);
            return;
        }

        if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX, null);
            return;
        }
        if (SF.Get<UserInfoService>().isSkillBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX, null);
            return;
        }
        if (!LoopScrollTeamGuildScore.isMove && !IsLimitBattle())
        {
            BlockScene.SetActive(true);
            SF.Get<TeamService>().SetCurrentTeam(LoopScrollTeamGuildScore.itemIndex.ToString());
            if (SF.Get<TeamService>().IsValidTeam(LoopScrollTeamGuildScore.itemIndex.ToString()).result == BusinessResult.SUCCESS)
            {
                UserArea targetUserArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
                UserTeam userTeam = SF.Get<TeamService>().GetCurrentTeam();
                for (int i = 0; i < userTeam.UserMonsterList.Count; i++)
                {
                    if (userTeam.UserMonsterList[i] != null && userTeam.UserMonsterList[i].RentalStatusType != RentalStatusTypeEnum.NONE)
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickToEditTeam)), GameDefine.BLOCK_TEAM_RENTAL_TITLE, GameDefine.BLOCK_TEAM_RENTAL_MESSAGE, GameDefine.BLOCK_TEAM_EDITTEAM, GameDefine.BLOCK_TEAM_CANCEL);
                        BlockScene.SetActive(false);
                        return;
                    }
                }
                if (targetUserArea != null && userTeam != null)
                {
                    // curRoomSetting is the same filter the periodic room search uses.
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_STAGE, null, targetUserArea, BattleStageType.Multi, curRoomSetting);
                    BlockScene.SetActive(false);
                    return;
                }
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickToEditTeam)), GameDefine.BLOCK_TEAM_TITLE, GameDefine.BLOCK_TEAM_MESSAGE, GameDefine.BLOCK_TEAM_EDITTEAM, GameDefine.BLOCK_TEAM_CANCEL);
            }
            BlockScene.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the guild room list. It uses the same checks as the battle buttons except the play
    /// limit. It also needs the area's first stage and requires the first two team monsters to meet
    /// that stage's condition.
    /// </summary>
    public void OnClickRoom()
    {
        var check = SF.Get<HeroesChallengeService>().GetHeroesChallengeSeasonTime();
        if (check == ArenaSeasonTime.STATISTIC_TIME || check == ArenaSeasonTime.REWARD_TIME)
        {
            return;
        }
        UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
        if (myGuild == null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_HEROES_CHALLENGE,
                DialogContext.CreateCallBacks(new BaseContext.Callback(BackToNoneGuild)), " ", GameDefine.HEROES_CHALLENGE_KICK_GUILD);
            return;
        }
        if (SF.Get<UserInfoService>().isMonsterBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_MONSTER_BOX, null);
            return;
        }
        if (SF.Get<UserInfoService>().isSkillBoxFull(0))
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_FULL_SKILL_BOX, null);
            return;
        }
        // No play-limit check here, unlike Single and Multi.
        if (!LoopScrollTeamGuildScore.isMove)
        {
            BlockScene.SetActive(true);
            SF.Get<TeamService>().SetCurrentTeam(LoopScrollTeamGuildScore.itemIndex.ToString());
            if (SF.Get<TeamService>().IsValidTeam(LoopScrollTeamGuildScore.itemIndex.ToString()).result == BusinessResult.SUCCESS)
            {
                var targetUserArea = SF.Get<HeroesChallengeService>().GetCurrentAreaInSeason();
                UserTeam userTeam = SF.Get<TeamService>().GetCurrentTeam();
                for (int i = 0; i < userTeam.UserMonsterList.Count; i++)
                {
                    if (userTeam.UserMonsterList[i] != null && userTeam.UserMonsterList[i].RentalStatusType != RentalStatusTypeEnum.NONE)
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickToEditTeam)), GameDefine.BLOCK_TEAM_RENTAL_TITLE, GameDefine.BLOCK_TEAM_RENTAL_MESSAGE, GameDefine.BLOCK_TEAM_EDITTEAM, GameDefine.BLOCK_TEAM_CANCEL);
                        BlockScene.SetActive(false);
                        return;
                    }
                }
                if (targetUserArea != null && userTeam != null)
                {
                    // Only the area's first stage is checked. If the area has no stage, nothing
                    // happens apart from the final unblock.
                    UserStage stage = SF.Get<StageService>().GetListStage(targetUserArea.Id).FirstOrDefault();
                    if (stage != null)
                    {
                        // Passing false makes the check use the first two team monsters one by one
                        // instead of the whole-team rule.
                        if (!CheckStageConditionOk(stage.Id, userTeam.UserMonsterList, false))
                        {
                            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QUEST_CONDITION, null, stage.MasterStage, false);
                            BlockScene.SetActive(false);
                            return;
                        }
                        // A fresh filter with the same values as curRoomSetting, handed to the
                        // room-list scene.
                        var roomSetting = new RoomSetting(RoomStateTypeValue.LV.ToString());
                        roomSetting.CheckGuild = true;
                        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ROOM_LIST_GSB, roomSetting);
                    }
                }
            }
            else
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_GUILD_CONFIRM, DialogContext.CreateCallBacks(new BaseContext.Callback(OnClickToEditTeam)), GameDefine.BLOCK_TEAM_TITLE, GameDefine.BLOCK_TEAM_MESSAGE, GameDefine.BLOCK_TEAM_EDITTEAM, GameDefine.BLOCK_TEAM_CANCEL);
            }
            BlockScene.SetActive(false);
        }
    }

    /// <summary>
    /// Returns false when the stage condition fails. With isSingle true it validates the whole team
    /// in one call; with isSingle false it validates only the first two monsters one by one, and
    /// fails if either one fails.
    /// </summary>
    private bool CheckStageConditionOk(string stageId, List<UserMonster> lstMonster, bool isSingle = true)
    {
        if (!isSingle)
        {
            // Needs at least two monsters in the list, each with a MasterMonster.
            MasterMonster monster1 = lstMonster[0].MasterMonster;
            MasterMonster monster2 = lstMonster[1].MasterMonster;
            if (SF.Get<StageService>().ValidateConditionMonster(monster1.Id, stageId).result == BusinessResult.FAIL
                || SF.Get<StageService>().ValidateConditionMonster(monster2.Id, stageId).result == BusinessResult.FAIL)
            {
                return false;
            }
        }
        else
        {
            // The BusinessResult carries its outcome in the result field, which is compared with
            // the FAIL constant.
            BusinessResult result = SF.Get<StageService>().ValidateConditionTeam(lstMonster, stageId);
            if (result.result == BusinessResult.FAIL)
            {
                return false;
            }
        }
        return true;

    }

    public void OnClickToEditTeam(object[] args)
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }

    /// <summary>
    /// Fills the guild and personal ranking rows. gr and pr are ranks, pgr and ppr are scores, and
    /// grs and prs are the trend icons. A value of "0" shows as "-".
    /// </summary>
    public void UpdateRanking(string gr, string pgr, RankingStatus grs, string pr, string ppr, RankingStatus prs)
    {
        guildRanking.text = string.Format(GameDefine.HEROES_CHALLENGE_TOP_GUILD_RANKING, (gr != "0" ? gr : "-"));
        // The TextMeshPro size tag draws the "Pt" suffix smaller than the number.
        pointGuildRanking.text = (pgr != "0" ? pgr : "-") + "<size=23>Pt";
        CheckShowStatus(grs, statusImageGuildRanking);

        peronalRanking.text = string.Format(GameDefine.HEROES_CHALLENGE_TOP_PERSONAL_RANKING, (pr != "0" ? pr : "-"));
        pointPeronalRanking.text = (ppr != "0" ? ppr : "-") + "<size=23>Pt";
        CheckShowStatus(prs, statusImagePeronalRanking);
    }

    /// <summary>
    /// Chooses the trend sprite by index into listSprite. A status outside these three cases leaves
    /// the image unchanged.
    /// </summary>
    private void CheckShowStatus(RankingStatus RankingStaus, Image image)
    {
        switch (RankingStaus)
        {
            case RankingStatus.NONE:
                image.sprite = listSprite[0];
                break;
            case RankingStatus.UP:
                image.sprite = listSprite[1];
                break;
            case RankingStatus.DOWN:
                image.sprite = listSprite[2];
                break;
        }
    }

    public void OnClickGuildRanking()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, string.Empty, ShowRankingTypeEnum.TOP, RankingTabEnum.GUILD);
    }

    public void OnClickPersonalRanking()
    {
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_HEROES_CHALLENGE_RANKING, string.Empty, ShowRankingTypeEnum.TOP, RankingTabEnum.PERSONAL_GLOBAL);
    }

    /// <summary>
    /// Toggles the tip panel; the text is updated only when it is shown, so a hidden tip keeps its
    /// old text.
    /// </summary>
    public void CheckShowTip(bool isShow, string point)
    {
        Tip.SetActive(isShow);
        if (isShow)
        {
            pointRankingUp.text = string.Format(GameDefine.TIP_GUILD_SCORE_BATTLE, point);
        }
    }

    /// <summary>
    /// Copies the play limit and plays used from config and the user season, then rebuilds the
    /// label. If either source is missing, the previous numbers are kept and shown again.
    /// </summary>
    public void CheckLimitBattle()
    {
        HeroesChallengeConfig config = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
        UserHeroesChallenge userHeroesChallenge = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
        // ResetBattleInfo must also be present, because it holds the play count.
        if (config != null && userHeroesChallenge != null && userHeroesChallenge.ResetBattleInfo != null)
        {
            maxPlayBattle = config.LimitPlayBattle;
            currentPlayBattle = userHeroesChallenge.ResetBattleInfo.TotalPlay;
        }
        // Formatted as used plays, then limit. Example: 3 used out of 5 gives format arguments 3
        // and 5.
        LimitBattle = string.Format(GameDefine.LIMIT_BATTLE, currentPlayBattle, maxPlayBattle);
    }

    /// <summary>
    /// Returns true when used plays reach or exceed the limit; at 5 of 5 it is true. It also opens
    /// the recovery-medicine dialog, whose completion callback reruns CheckLimitBattle.
    /// </summary>
    public bool IsLimitBattle()
    {
        bool isLimit = currentPlayBattle >= maxPlayBattle;
        if (isLimit)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_RECOVERY_MEDICINE, DialogContext.CreateCallBacks(new BaseContext.Callback(OnRecoveryComplete)), null);
        }
        return isLimit;
    }

    /// <summary>
    /// Reloads the counter after the recovery dialog, so the label and the next IsLimitBattle check
    /// use the new play count.
    /// </summary>
    public void OnRecoveryComplete(object[] args)
    {
        CheckLimitBattle();
    }

    private float _localXValue;

    public float LocalXValue
    {
        get { return _localXValue; }
        set
        {
            _localXValue = value;
            NotifyProperty("LocalXValue", value);
        }
    }

    /// <summary>
    /// Bounces LocalXValue from 0 to 20 and back, 0.5 s each way. The coroutine restarts itself by
    /// name at the end, so BeforeHide's StopCoroutine by the same name can end the loop.
    /// </summary>
    private IEnumerator LocalXExpire()
    {
        LeanTween.value(this.gameObject, 0f, 20f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(this.gameObject, 20f, 0f, 0.5f).setOnUpdate(UpdateValue);
        yield return new WaitForSeconds(0.5f);
        // A new coroutine is started instead of looping inside this one.
        StartCoroutine("LocalXExpire");
    }

    private void UpdateValue(float val)
    {
        LocalXValue = val;
    }

    private float _alPhaBadge;
    public float AlPhaBadge
    {
        get { return _alPhaBadge; }
        set
        {
            _alPhaBadge = value;
            NotifyProperty("AlPhaBadge", value);
        }
    }


    private void UpdateAlPhaBadge(float val)
    {
        AlPhaBadge = val;
    }

    /// <summary>
    /// Pulses the badge alpha between 0.75 and 1, 0.6 s each way. It restarts by name like
    /// LocalXExpire and is stopped by name in BeforeHide.
    /// </summary>
    private IEnumerator AlphaExpire()
    {

        LeanTween.value(this.gameObject, 0.75f, 1f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.6f);
        LeanTween.value(this.gameObject, 1f, 0.75f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.6f);
        StartCoroutine("AlphaExpire");
    }

    private float _localYValue;

    public float LocalYValue
    {
        get { return _localYValue; }
        set
        {
            _localYValue = value;
            NotifyProperty("LocalYValue", value);
        }
    }
    /// <summary>
    /// Same bounce as LocalXExpire but from 0 to 5 on LocalYValue.
    /// </summary>
    private IEnumerator LocalYExpire()
    {
        LeanTween.value(this.gameObject, 0f, 5f, 0.5f).setOnUpdate(UpdateValueY);
        yield return new WaitForSeconds(0.5f);
        LeanTween.value(this.gameObject, 5f, 0f, 0.5f).setOnUpdate(UpdateValueY);
        yield return new WaitForSeconds(0.5f);
        StartCoroutine("LocalYExpire");
    }

    private void UpdateValueY(float val)
    {
        LocalYValue = val;
    }
    public void OnClickHelpBtn()
    {
        // The help URL is the server address, the page path with the help page id, and the common
        // web parameters appended as extra query text.
        var link = string.Format("{0}/web/page?id={1}&{2}", SettingHelper.SERVER_URL, GameDefine.HELP_GUILD_SCORE_BATTLE, SettingHelper.WebParam());
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_WEB_VIEW, null, HelpViewModel.WebStaticType.HelpGuildScoreBattle, link);
    }

    /// <summary>
    /// Plays the home music and goes to the guild top screen if the user is in a guild, otherwise
    /// to the no-guild screen.
    /// </summary>
    public void OnClickBack()
    {
        UserGuild userGuild = SF.Get<GuildService>().GetMyGuildInData();
        SoundManager._Instance.PlayBgmHome();
        if (userGuild != null)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
        }
    }
    #region SearchRoom
    /// <summary>
    /// Ends room polling: clears the room list, removes the callbacks on the multiplayer manager
    /// and cancels the repeating Search.
    /// </summary>
    public void StopSearch()
    {
        RoomList = new List<MultiData.RoomInfo>();
        MultiManager._Instance.OnWebsoketOpen = null;
        MultiManager._Instance.OnSearchRoomCallback = null;
        CancelInvoke("Search");
    }
    /// <summary>
    /// Clears the room state and starts Search at once, repeating every 10 seconds until StopSearch
    /// cancels it.
    /// </summary>
    public void SearchRoom()
    {
        RoomList = new List<MultiData.RoomInfo>();
        IsHaveRoom = false;
        InvokeRepeating("Search", 0f, 10f);
    }

    /// <summary>
    /// One search round. It clears the list first, so results reflect only the latest round. With
    /// no network it reports no rooms.
    /// </summary>
    public void Search()
    {
        RoomList = new List<MultiData.RoomInfo>();
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // When the connection is closed, this round only reconnects; the next search happens
            // on the following 10-second tick.
            if (MultiManager._Instance.Service != null && !MultiManager._Instance.Service.IsOpenOrConnecting)
            {
                MultiManager._Instance.Connect(true);
                return;
            }
            // Callbacks are set again every round because StopSearch clears them.
            MultiManager._Instance.OnSearchRoomCallback = OnSearchRoomResult;
            MultiManager._Instance.OnSearchRoomNoResult = OnFailSearchRoom;
            MultiManager._Instance.SearchRoom(curRoomSetting, false, null);
        }
        else
        {
            IsHaveRoom = false;
        }
    }

    /// <summary>
    /// While the screen is shown, IsHaveRoom follows the room list every frame, since results
    /// arrive through callbacks at any time.
    /// </summary>
    private void Update()
    {
        if (Status == BaseContext.ContextStatus.SHOW)
            IsHaveRoom = RoomList != null && RoomList.Count > 0;
    }

    /// <summary>
    /// Called once per room found. It keeps only heroes-challenge rooms whose MasterId differs from
    /// the user's own Id; if the user info is missing, the room is dropped.
    /// </summary>
    public void OnSearchRoomResult(ShownRoom room)
    {
        MultiData.RoomInfo roomInfo = new MultiData.RoomInfo(room, false, null);
        if (roomInfo.area.AreaType == AreaTypeEnum.HEROES_CHALLENGE)
        {
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
            if (userInfo != null && userInfo.Id != roomInfo.showRoom.MasterId)
            {
                RoomList.Add(roomInfo);
            }
        }
    }

    /// <summary>
    /// A search with no result empties the list, so Update turns IsHaveRoom off.
    /// </summary>
    public void OnFailSearchRoom()
    {
        RoomList = new List<MultiData.RoomInfo>();
    }

    #endregion

    /// <summary>
    /// Callback of the score-reward dialog. It needs args[0] to be a List&lt;int&gt; of reward ids;
    /// any other type throws InvalidCastException.
    /// </summary>
    public virtual void reciveReward(params object[] args)
    {
        HeroesChallengeService heroesService = SF.Get<HeroesChallengeService>();
        // Passes the ids to the service, which receives those score rewards.
        heroesService.ReceiveScoreRewards((List<int>)args[0]);
    }

    /// <summary>
    /// Opens the score-reward dialog when the service reports pending rewards and a user season
    /// exists, and passes the season's last received score reward. When the list is empty, no
    /// dialog opens.
    /// </summary>
    public void ShowHightScoreReward()
    {
        HeroesChallengeService heroesService = SF.Get<HeroesChallengeService>();
        SortedDictionary<int, KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum>> listChallenge = heroesService.CheckScoreReward();
        UserHeroesChallenge userHeroesChallenge = heroesService.GetCurrentUserSeason();
        if (listChallenge != null && userHeroesChallenge != null)
        {
            List<KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum>> listShow = new List<KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum>>();
            // The dictionary is sorted, so the rewards are listed in ascending key order.
            foreach (KeyValuePair<int, KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum>> item in listChallenge)
            {
                listShow.Add(item.Value);
            }
            if (listShow.Count > 0)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_HEROES_CHALLENGE_SCORE_REWARD, DialogContext.CreateCallBacks(new BaseContext.Callback(reciveReward)), listShow, userHeroesChallenge.LastScoreReward);
            }
        }
    }

    /// <summary>
    /// Dialog callback used when the user is no longer in a guild: plays the home music and opens
    /// the no-guild screen.
    /// </summary>
    public void BackToNoneGuild(object[] args)
    {
        SoundManager._Instance.PlayBgmHome();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
    }
}
