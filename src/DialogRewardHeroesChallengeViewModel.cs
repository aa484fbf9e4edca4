/*
 * Shows the reward table for the current Heroes Challenge season, either the guild or the personal
 * ranking rewards, as a bound ObservableCollection of RewardModelController rows while a badge
 * alpha pulses. PassParams picks the table from its single ViewModeRewardHeroesChallenge argument,
 * shows the loading overlay and starts CreateListReward. That coroutine walks each reward range,
 * expands its game reward into gifts through GiftboxService and adds one row per gift, yielding a
 * frame after each. Once every row is added the scrollbar is set and one more frame passes; only
 * then are IsReadyShow and the overlay released. BeforeLoad fills the footer text from the config,
 * and BeforeShow and BeforeHide start and stop the alpha loop.
 */
using Foundation.Databinding.Model;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class DialogRewardHeroesChallengeViewModel : DialogContext
{
    private string _title;
    /// <summary>
    /// Footer text, formatted in BeforeLoad from the config's score and stage ranking conditions.
    /// </summary>
    private string _endScroll;
    private bool _isReadyShow;
    public Scrollbar Scrollbar;
    private float _alPhaBadge;
    /// <summary>
    /// Both services are fetched through SF.Get when the instance is created, not at each use.
    /// </summary>
    Gamerewardservice GameRewardservice = SF.Get<Gamerewardservice>();
    GiftboxService GiftboxService = SF.Get<GiftboxService>();
    /// <summary>
    /// Bound list of reward rows; it is cleared in PassParams and filled one row per frame by
    /// AddRewardItem.
    /// </summary>
    public ObservableCollection<RewardModelController> ListReward = new ObservableCollection<RewardModelController>();
    public DialogRewardHeroesChallengeViewModel()
    {
    }

    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            NotifyProperty("Title", _title);
        }
    }
    public string EndScroll
    {
        get { return _endScroll; }
        set
        {
            _endScroll = value;
            NotifyProperty("EndScroll", _endScroll);
        }
    }
    public override bool IsReadyShow
    {
        get
        {
            return _isReadyShow;
        }
    }
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        AppData.HeroesChallengeConfig config = SF.Get<MasterAppSettingService>().GetConfig<AppData.HeroesChallengeConfig>();
        if (config != null)
        {
            // Without a config, EndScroll keeps whatever value it already had.
            EndScroll = string.Format(GameDefine.SMALLIST_POINT, config.ScoreConditionRanking, config.StageConditionRanking);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        SceneManager.Instance.ShowLoading(true, true);
        _isReadyShow = false;
        ListReward.Clear();
        // Only a single argument is handled. With any other count the list stays empty,
        // IsReadyShow stays false, and the overlay shown above is not hidden in this method.
        if (args != null && args.Length == 1)
        {
             ViewModeRewardHeroesChallenge type = (ViewModeRewardHeroesChallenge)args[0];
            // GUILD shows the guild reward table and guild title; every other value shows the
            // personal table. Keep both sides together if the enum changes.
            if (type == ViewModeRewardHeroesChallenge.GUILD)
            {
                AppData.MasterHeroesChallenge personalCurrentSeason;
                personalCurrentSeason = SF.Get<HeroesChallengeService>().GetCurrentSeason();
                // Without a current season the dialog is released at once with an empty list, but
                // it still gets its title.
                if (personalCurrentSeason != null)
                {
                    // GuildRankingRewardId selects the guild table; the personal branch below
                    // follows the same flow with PersonalRankingRewardId.
                    List<CommonObj.RewardRange> listReward = SF.Get<HeroesChallengeService>().GetListRewardRanking(personalCurrentSeason.GuildRankingRewardId);
                    StartCoroutine(CreateListReward(listReward));
                }
                else
                {
                    _isReadyShow = true;
                    SceneManager.Instance.HideLoading();
                }

                Title = GameDefine.TITLE_REWARD_HC_GUILD;
            }
            else
            {
                AppData.MasterHeroesChallenge personalCurrentSeason;
                personalCurrentSeason = SF.Get<HeroesChallengeService>().GetCurrentSeason();
                if (personalCurrentSeason != null)
                {
                    List<CommonObj.RewardRange> listReward = SF.Get<HeroesChallengeService>().GetListRewardRanking(personalCurrentSeason.PersonalRankingRewardId);
                    StartCoroutine(CreateListReward(listReward));
                }
                else
                {
                    _isReadyShow = true;
                    SceneManager.Instance.HideLoading();
                }
                Title = GameDefine.TITLE_REWARD_HC_PERSONAL;
            }
        }

    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        StartCoroutine("AlphaExpire");
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        StopCoroutine("AlphaExpire");
    }

    public void OnClickClose()
    {
        DialogCallBack((int)CommonButtonCallBack.CLOSE);
    }

    /// <summary>
    /// Adds rows range by range in list order, and each nested yield finishes before the next
    /// starts. A null or empty list adds nothing, but the scrollbar is still set and the dialog is
    /// still released.
    /// </summary>
    public IEnumerator CreateListReward(List<CommonObj.RewardRange> lstReward)
    {
        if (lstReward != null && lstReward.Count > 0)
        {
            for (int i = 0; i < lstReward.Count; i++)
            {
                yield return CreateRewardItem(lstReward[i]);
            }
        }

        // Set only after every row has been added; the yield that follows delays IsReadyShow by
        // one more frame.
        Scrollbar.value = 1;
        yield return null;
        _isReadyShow = true;
        SceneManager.Instance.HideLoading();
    }

    /// <summary>
    /// Expands one rank range into rows that share a single sort key. From 1 and To 10 with three
    /// gifts gives REWARD_ARENA_FORMAT filled with 1 and 10, then CHARACTER_SPLIT_ARENA_HEADER and
    /// 3. From 5 and To 5 gives 5, RANK_FIELD, the separator and the count. A reward id with no
    /// master entry adds no rows.
    /// </summary>
    public IEnumerator CreateRewardItem(CommonObj.RewardRange item)
    {
        AppData.MasterGameReward gameReward = GameRewardservice.FindById(item.RewardId);
        if (gameReward != null)
        {
            List<AppData.UserGift> listReward = GiftboxService.GameRewardToGift(gameReward, SourceTypeEnum.NONE, string.Empty, string.Empty);
            int totalReward = listReward.Count;
            string Sortkey = string.Empty;
            if (item.From != item.To)
            {
                Sortkey = string.Format(GameDefine.REWARD_ARENA_FORMAT, item.From, item.To) + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + totalReward;
            }
            else
            {
                Sortkey = item.From + GameDefine.RANK_FIELD + GameDefine.CHARACTER_SPLIT_ARENA_HEADER + totalReward;
            }

            for (int i = 0; i < totalReward; i++)
            {
                // Every gift except the last in the range gets a dividing line, so three gifts get
                // the flags true, true, false.
                yield return AddRewardItem(Sortkey, listReward[i], (i == totalReward - 1) ? false : true);
            }
        }
    }

    /// <summary>
    /// Builds one row, appends it to ListReward, then yields a frame. The icon defaults to
    /// TextureManager.PREFIX plus "GIFT_" and the present type; the material, monster, quest
    /// ticket, gacha ticket and select ticket branches replace it with a master image. When a
    /// branch's master record is null, or the type matches no branch, the row keeps the default
    /// icon and gets no name.
    /// </summary>
    public IEnumerator AddRewardItem(string Sortkey, AppData.UserGift reward, bool isShowLine)
    {
        RewardModelController item = new RewardModelController();
        item.SortKey = Sortkey;
        item.IsShowLine = isShowLine;
        item.IsSkillJewel = false;
        item.IconReward = TextureManager.PREFIX + "GIFT_" + reward.PresentType;

        if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_HEROES_CHALLENGE_MEDAL + "\n" + reward.HeroesChallengeMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE)
        {
            item.RewardName = GameDefine.GIFT_HEROES_CHALLENGE_RESET_MEDICINE + "\n" + reward.HeroesChallengeResetMedicine + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM)
        {
            item.RewardName = GameDefine.GIFT_ITEM_BOOST + "\n" + reward.ArenaBoostItem + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType == RewardTypeEnum.ARENA_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_MEDAL_ARENA + "\n" + reward.ArenaMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if (reward.PresentType == RewardTypeEnum.DIAMOND)
        {
            item.RewardName = GameDefine.GIFT_DIAMOND + "\n" + reward.Diamond + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType == RewardTypeEnum.FRIEND_POINT)
        {
            item.RewardName = GameDefine.GIFT_FRIEND_POINT + "\n" + reward.FriendPoint + "FP";
        }
        else if (reward.PresentType == RewardTypeEnum.GOLD)
        {
            item.RewardName = GameDefine.GIFT_GOLD + "\n" + reward.Gold + "G";
        }
        else if (reward.PresentType == RewardTypeEnum.JEWEL)
        {
            // Jewel rows are flagged IsSkillJewel and carry the jewel's MasterSkill as MasterData.
            AppData.MasterSkillJewel jewel = reward.MasterSkillJewel;
            if (jewel != null)
            {
                item.IsSkillJewel = true;
                item.MasterData = jewel.MasterSkill;
                item.RewardName = jewel.Title + "\n" + reward.JewelObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MATERIAL)
        {
            AppData.MasterMaterial element = reward.MasterMaterial;
            if (element != null)
            {
                item.IconReward = element.IconId;
                item.RewardName = element.Title + "\n" + reward.MaterialObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MONSTER)
        {
            AppData.MasterMonster monster = reward.MasterMonster;
            if (monster != null)
            {
                item.IconReward = monster.ThumbnailImageId;
                item.RewardName = monster.Title + "\n" + reward.MonsterObj.Num + GameDefine.REWARD_UNIT_MONSTER;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.RARE_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_RARE_MEDAL + "\n" + reward.RareMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if (reward.PresentType == RewardTypeEnum.SHOUGO)
        {
            AppData.MasterShougou itemData = reward.MasterShougou;
            if (itemData != null)
            {
                item.RewardName = itemData.Name + "\n";
            }
        }
        else if (reward.PresentType == RewardTypeEnum.STAMP)
        {
            AppData.MasterStamp itemData = reward.MasterStamp;
            if (itemData != null)
            {
                item.RewardName = itemData.Title + "\n";
            }
        }
        else if (reward.PresentType == RewardTypeEnum.TICKET)
        {
            AppData.MasterQuestTicket element = reward.MasterQuestTicket;
            if (element != null)
            {
                // The default icon is kept when the quest ticket has no image id.
                if (!string.IsNullOrEmpty(element.ImageId))
                {
                    item.IconReward = element.ImageId;
                }
                item.RewardName = element.Title + "\n" + reward.QuestTicketObj.Num + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.WAI_WAI_POINT || reward.PresentType == RewardTypeEnum.BATTLE_POINT)
        {
            // WAI_WAI_POINT and BATTLE_POINT share the BATTLE_POINT icon, and both show the
            // EvraRioPoint amount.
            item.IconReward = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.BATTLE_POINT;
            item.RewardName = GameDefine.GIFT_EVRARIO_MODE + "\n" + reward.EvraRioPoint + "WP";
        }
        else if (reward.PresentType == RewardTypeEnum.GACHA_TICKET)
        {
            AppData.MasterTicketGacha ticket = reward.MasterTicketGacha;
            if (ticket != null)
            {
                if (!string.IsNullOrEmpty(ticket.ImageId))
                {
                    item.IconReward = ticket.ImageId;
                }
                // Gacha tickets put a fixed count of one into RewardQuantity instead of into the
                // name.
                item.RewardName = ticket.Title;
                item.RewardQuantity = "1" + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MONSTER_TICKET)
        {
            AppData.MasterSelectTicket ticket = reward.MasterSelectTicket;
            if (ticket != null)
            {
                item.IconReward = ticket.ImageId;
                item.RewardName = ticket.Title;
            }
            // Set even when the select ticket master is null, so such a row shows a quantity
            // without a name.
            item.RewardQuantity = "1" + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
        }
        ListReward.Add(item);
        yield return null;
    }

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
    /// Pulses AlPhaBadge between 0.75 and 1 over 0.6 seconds each way, then restarts itself by name
    /// so that BeforeHide can stop it with StopCoroutine("AlphaExpire").
    /// </summary>
    private IEnumerator AlphaExpire()
    {
        LeanTween.value(gameObject, 0.75f, 1f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.6f);
        LeanTween.value(gameObject, 1f, 0.75f, 0.6f).setOnUpdate(UpdateAlPhaBadge);
        yield return new WaitForSeconds(0.6f);
        StartCoroutine("AlphaExpire");
    }
}
