/*
 * Builds a reward dialog that lists the rewards reached for a score and, when there is one, the
 * next reward still ahead. PassParams takes pairs of item entries plus the current point total.
 * CreateListReward starts one coroutine per reward id, and each coroutine turns the id into gifts
 * and then, through AddRewardItem, into bound RewardModelController rows. Keys feed
 * ListRewardCurrent and listRewardPoint, while only the last pair's Value feeds ListNextReward and
 * NextPoint. Closing can take two steps: OnCloseDialog first reveals the next reward if one
 * exists, and the point list goes back through DialogCallBack.
 */
using Foundation.Databinding.Model;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class DialogHeroesChallengeScoreRewardViewModel : DialogContext
{
    /// <summary>
    /// Serialized backing fields for the bound properties below; each setter raises NotifyProperty
    /// so the bound view refreshes.
    /// </summary>
    [SerializeField] int _currentPoint;
    [SerializeField] int _nextPoint;
    [SerializeField] bool _isShowNextReward;

    /// <summary>
    /// Num of each Key in input order; this list is the payload DialogCallBack returns on close.
    /// </summary>
    List<int> listRewardPoint;
    /// <summary>
    /// Written only by CreateListReward and read by OnCloseDialog to decide whether closing reveals
    /// the next reward or ends the dialog.
    /// </summary>
    bool HaveNextReward;
    int CurArenaPoint;

    /// <summary>
    /// Both services are resolved through SF.Get when the instance is constructed, so they must
    /// already be registered at that point.
    /// </summary>
    GiftboxService GiftboxService = SF.Get<GiftboxService>();
    Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();

    /// <summary>
    /// Filled asynchronously. AddRewardItem waits a frame before adding, so both collections are
    /// still empty when PassParams returns. Rows of different reward ids can interleave because
    /// each id runs in its own coroutine.
    /// </summary>
    public ObservableCollection<RewardModelController> ListRewardCurrent = new ObservableCollection<RewardModelController>();
    public ObservableCollection<RewardModelController> ListNextReward = new ObservableCollection<RewardModelController>();

    /// <summary>
    /// 所持ポイント
    /// </summary>
    public int CurrentPoint
    {
        get
        {
            return this._currentPoint;
        }

        set
        {
            this._currentPoint = value;
            NotifyProperty("CurrentPoint", value);
        }
    }

    public int NextPoint
    {
        get
        {
            return this._nextPoint;
        }

        set
        {
            this._nextPoint = value;
            NotifyProperty("NextPoint", value);
        }
    }

    /// <summary>
    /// 次の報酬を表示するか
    /// </summary>
    public bool IsShowNextReward
    {
        get
        {
            return this._isShowNextReward;
        }

        set
        {
            this._isShowNextReward = value;
            NotifyProperty("IsShowNextReward", value);
        }
    }

    #region オーバーライドメソッド

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // args[0] must be exactly this list type or the cast throws. args[1] goes through ToString
        // and int.Parse, so a boxed int or a numeric string works and anything else throws
        // FormatException.
        var dataLogin = (List<KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum>>)args[0];
        CurArenaPoint = int.Parse(args[1].ToString());
        // Reset before building so a reused instance starts on the current-reward view.
        IsShowNextReward = false;
        CreateListReward(dataLogin);
    }

    /// <summary>
    /// 報酬の生成
    /// </summary>
    IEnumerator CreateRewardItem(string rewardId, bool isCurrentReward)
    {
        // An unknown id gives null and contributes no rows, though CreateListReward still records
        // its Num.
        var gameReward = gamerewardservice.FindById(rewardId);
        if (gameReward != null)
        {
            var listGift = this.GiftboxService.GameRewardToGift(gameReward, SourceTypeEnum.NONE);
            int totalGift = listGift.Count;
            for (var i = 0; i < totalGift; i++)
            {
                var item = listGift[i];
                // isShowLine is true for every gift except the last; three gifts give true, true,
                // false. Yielding the nested coroutine keeps one id's gifts in their list order.
                yield return this.AddRewardItem(isCurrentReward, item, i != totalGift - 1);
            }
        }
    }

    void CreateListReward(List<KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum>> listReward)
    {
        listRewardPoint = new List<int>();
        foreach (var reward in listReward)
        {
            // Starts the coroutine and moves on, so rows are built in later frames.
            StartCoroutine(CreateRewardItem(reward.Key.Id, true));
            listRewardPoint.Add(reward.Key.Num);
        }

        // Only the last pair decides the next reward; an empty list throws
        // ArgumentOutOfRangeException here.
        var lastReward = listReward[listReward.Count - 1];
        CurrentPoint = CurArenaPoint;

        // A null Value means the last tier has no next reward, and the dialog then closes in a
        // single step.
        if (lastReward.Value != null)
        {
            HaveNextReward = true;
            StartCoroutine(CreateRewardItem(lastReward.Value.Id, false));
            NextPoint = lastReward.Value.Num;
        }
        else
        {
            IsShowNextReward = false;
            HaveNextReward = false;
        }
    }

    #endregion

    #region コルーチン

    /// <summary>
    /// Turns one gift into a display row. The icon defaults to TextureManager.PREFIX plus "GIFT_"
    /// plus the enum name, so GOLD gives PREFIX + "GIFT_GOLD". Master-backed branches replace that
    /// icon. Quantity text is the amount followed by a unit suffix. A PresentType that matches no
    /// branch, or a master lookup that returns null, leaves RewardName and RewardQuantity unset;
    /// MONSTER_TICKET still gets its quantity.
    /// </summary>
    IEnumerator AddRewardItem(bool isCurrentReward, AppData.UserGift reward, bool isShowLine)
    {
        // Defers the work by one frame, which is why no row appears during PassParams.
        yield return null;
        var item = new RewardModelController();
        item.IsShowLine = isShowLine;
        item.IsSkillJewel = false;
        item.IconReward = TextureManager.PREFIX + "GIFT_" + (reward.PresentType);

        if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_HEROES_CHALLENGE_MEDAL;
            item.RewardQuantity = reward.HeroesChallengeMedal.ToString();
        }
        else if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE)
        {
            item.RewardName = GameDefine.GIFT_HEROES_CHALLENGE_RESET_MEDICINE;
            item.RewardQuantity = reward.HeroesChallengeResetMedicine.ToString();
        }
        else if (reward.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM)
        {
            item.RewardName = GameDefine.GIFT_ITEM_BOOST;
            item.RewardQuantity = reward.ArenaBoostItem + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType == RewardTypeEnum.ARENA_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_MEDAL_ARENA;
            item.RewardQuantity = reward.ArenaMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if (reward.PresentType == RewardTypeEnum.DIAMOND)
        {
            item.RewardName = GameDefine.GIFT_DIAMOND;
            item.RewardQuantity = reward.Diamond + GameDefine.DIAMOND_UNIT;
        }
        else if (reward.PresentType == RewardTypeEnum.FRIEND_POINT)
        {
            item.RewardName = GameDefine.GIFT_FRIEND_POINT;
            item.RewardQuantity = reward.FriendPoint.ToString() + "FP";
        }
        else if (reward.PresentType == RewardTypeEnum.GOLD)
        {
            item.RewardName = GameDefine.GIFT_GOLD;
            item.RewardQuantity = reward.Gold.ToString() + "G";
        }
        else if (reward.PresentType == RewardTypeEnum.JEWEL)
        {
            var jewel = reward.MasterSkillJewel;
            if (jewel != null)
            {
                // Only the jewel branch flags IsSkillJewel and supplies MasterData; every other
                // row keeps the false set above.
                item.IsSkillJewel = true;
                item.MasterData = jewel.MasterSkill;
                item.RewardName = jewel.Title;
                item.IconReward = jewel.MasterSkill.ImageId;
                item.RewardQuantity = reward.JewelObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MATERIAL)
        {
            var material = reward.MasterMaterial;
            if (material != null)
            {
                item.IconReward = material.IconId;
                item.RewardName = material.Title;
                item.RewardQuantity = reward.MaterialObj.Num + GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MONSTER)
        {
            var monster = reward.MasterMonster;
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
            item.RewardQuantity = reward.RareMedal + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
        }
        else if (reward.PresentType == RewardTypeEnum.SHOUGO)
        {
            var shougou = reward.MasterShougou;
            if (shougou != null)
            {
                item.RewardName = shougou.Name;
                item.RewardQuantity = string.Empty;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.STAMP)
        {
            var stamp = reward.MasterStamp;
            if (stamp != null)
            {
                item.RewardName = stamp.Title;
                item.RewardQuantity = string.Empty;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.TICKET)
        {
            var ticket = reward.MasterQuestTicket;
            if (ticket != null)
            {
                if (!string.IsNullOrEmpty(ticket.ImageId))
                {
                    item.IconReward = ticket.ImageId;
                }

                item.RewardName = ticket.Title;
                item.RewardQuantity = reward.QuestTicketObj.Num + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if(reward.PresentType == RewardTypeEnum.WAI_WAI_POINT || reward.PresentType == RewardTypeEnum.BATTLE_POINT)
        {
            // Both point types share the BATTLE_POINT icon and read their amount from
            // EvraRioPoint.
            item.IconReward = TextureManager.PREFIX + "GIFT_" + (RewardTypeEnum.BATTLE_POINT);
            item.RewardName = GameDefine.GIFT_EVRARIO_MODE;
            item.RewardQuantity = reward.EvraRioPoint.ToString() + "WP";
        }
        else if(reward.PresentType == RewardTypeEnum.GACHA_TICKET)
        {
            var ticket = reward.MasterTicketGacha;
            if (ticket != null)
            {
                if (!string.IsNullOrEmpty(ticket.ImageId))
                {
                    item.IconReward = ticket.ImageId;
                }

                item.RewardName = ticket.Title;
                // Gacha tickets always show a quantity of one, whatever the gift holds.
                item.RewardQuantity = "1" + GameDefine.REWARD_UNIT_TICKET_RAREMEDAL;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MONSTER_TICKET)
        {
            var selectTicket = reward.MasterSelectTicket;
            if (selectTicket != null)
            {
                item.IconReward = selectTicket.ImageId;
                item.RewardName = selectTicket.Title;
            }
            item.RewardQuantity = "1" + GameDefine.REWARD_SELECT_TICKET_RAREMEDAL;
        }

        // Sends the row to the current list or to the next-reward list, depending on which
        // CreateRewardItem call produced it.
        if (isCurrentReward)
        {
            ListRewardCurrent.Add(item);
        }
        else
        {
            ListNextReward.Add(item);
        }
    }

    #endregion

    #region UI Event

    /// <summary>
    /// First stage of closing. With no next reward it reports listRewardPoint; with one it only
    /// sets IsShowNextReward to true. Once that flag is true this method does nothing, so the
    /// second view must close through OnCloseDialogReward.
    /// </summary>
    public void OnCloseDialog()
    {
        if (IsShowNextReward == false)
        {
            if (HaveNextReward == false)
            {
                DialogCallBack(0, listRewardPoint);
            }
            else
            {
                IsShowNextReward = true;
            }
        }
    }

    /// <summary>
    /// Reports listRewardPoint at once, whichever view is showing.
    /// </summary>
    public void OnCloseDialogReward()
    {
        DialogCallBack(0, listRewardPoint);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        // The game object is destroyed after every hide, so each show needs a new instance.
        Destroy(gameObject);
    }

    #endregion
}
