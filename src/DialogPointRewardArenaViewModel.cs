/*
 * Shows the arena point reward dialog: the reward just earned and, when one exists, the next
 * reward with the points or wins still needed. PassParams takes a pair whose Key is the current
 * reward and whose Value is the next one or null, plus the current arena point. CreateListReward
 * fills the bound texts and starts one coroutine per reward. Each coroutine converts the master
 * game reward into gifts and builds one display item per gift, a frame apart, in ListRewardCurrent
 * or ListNextReward. When a next reward exists, closing takes two steps: the first close reveals
 * the next-reward panel, and OnCloseDialogReward then returns Yes with CurrentPoint.
 */
using UI;
using System.Collections;

public class DialogPointRewardArenaViewModel : DialogContext
{
    private GiftboxService GiftboxService = SF.Get<GiftboxService>();
    private ArenaService arenaService = SF.Get<ArenaService>();
    private TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();
    private Gamerewardservice gamerewardservice = SF.Get<Gamerewardservice>();

    public Foundation.Databinding.Model.ObservableCollection<RewardModelController> ListRewardCurrent = new Foundation.Databinding.Model.ObservableCollection<RewardModelController>();
    public Foundation.Databinding.Model.ObservableCollection<RewardModelController> ListNextReward = new Foundation.Databinding.Model.ObservableCollection<RewardModelController>();

    private string _currentPointText = string.Empty;
    private string _titleText1 = string.Empty;
    private string _titleText2 = string.Empty;
    [UnityEngine.SerializeField] private int _currentPoint;
    [UnityEngine.SerializeField] private int _nextPoint;
    [UnityEngine.SerializeField] private bool _isShowNextReward;

    /// <summary>
    /// Set by CreateListReward when the pair has a next reward; OnCloseDialog uses it to choose
    /// between showing that panel and closing.
    /// </summary>
    private bool HaveNextReward;
    /// <summary>
    /// Arena point total from args[1]; outside the tutorial it is used to work out how many points
    /// remain to the next reward.
    /// </summary>
    private int CurArenaPoint;

    public string CurrentPointText
    {
        get
        {
            return _currentPointText;
        }
        set
        {
            _currentPointText = value;
            NotifyProperty("CurrentPointText", value);
        }
    }

    public string TitleText1
    {
        get
        {
            return _titleText1;
        }
        set
        {
            _titleText1 = value;
            NotifyProperty("TitleText1", value);
        }
    }

    public string TitleText2
    {
        get
        {
            return _titleText2;
        }
        set
        {
            _titleText2 = value;
            NotifyProperty("TitleText2", value);
        }
    }

    public int CurrentPoint
    {
        get
        {
            return _currentPoint;
        }
        set
        {
            _currentPoint = value;
            NotifyProperty("CurrentPoint", value);
        }
    }

    public int NextPoint
    {
        get
        {
            return _nextPoint;
        }
        set
        {
            _nextPoint = value;
            NotifyProperty("NextPoint", value);
        }
    }

    public bool IsShowNextReward
    {
        get
        {
            return _isShowNextReward;
        }
        set
        {
            _isShowNextReward = value;
            NotifyProperty("IsShowNextReward", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // args[0] must be a KeyValuePair of ItemNum; the cast throws for any other type.
        System.Collections.Generic.KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum> reward = (System.Collections.Generic.KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum>)args[0];
        // args[1] is read through its string form, so it may be an int or a numeric string;
        // int.Parse throws on anything else.
        CurArenaPoint = int.Parse(args[1].ToString());
        // The next-reward panel stays hidden until the first close press.
        IsShowNextReward = false;
        CreateListReward(reward);
    }

    IEnumerator CreateRewardItem(string rewardId, bool isCurrentReward)
    {
        // An unknown reward id yields null and adds no items, leaving that list empty.
        AppData.MasterGameReward gameReward = gamerewardservice.FindById(rewardId);
        if (gameReward != null)
        {
            System.Collections.Generic.List<AppData.UserGift> listReward = GiftboxService.GameRewardToGift(gameReward, SourceTypeEnum.NONE,string.Empty,string.Empty);

            int totalReward = listReward.Count;
            for (int i = 0; i < totalReward; i++)
            {
                // Every item but the last gets a separator line; a single gift gets none.
                bool isShowLine = i == totalReward - 1 ? false : true;
                // Yielding the nested iterator runs AddRewardItem inside this coroutine, so gifts
                // are added in order, one frame apart.
                yield return AddRewardItem(isCurrentReward, listReward[i], isShowLine);
            }
        }
    }

    void CreateListReward(System.Collections.Generic.KeyValuePair<CommonObj.ItemNum, CommonObj.ItemNum> reward)
    {
        // The current and next reward coroutines run side by side, so both lists fill over the
        // following frames rather than before this method returns.
        StartCoroutine(CreateRewardItem(reward.Key.Id, true));
        CurrentPoint = reward.Key.Num;
        TrainingArenaTutorialStageEnum stepEnum = trainingArenaService.CurrentStep;
        // Before the tutorial reaches ARENA_RECOVERY1 the value is shown as a win count, and
        // afterwards as points; the same step test picks every title and count below.
        CurrentPointText = (int)stepEnum < (int)TrainingArenaTutorialStageEnum.ARENA_RECOVERY1 ? string.Format("<size=45>【{0}勝】</size>", CurrentPoint) : string.Format("{0}<size=45>Pt</size>", CurrentPoint);
        TitleText1 = (int)stepEnum < (int)TrainingArenaTutorialStageEnum.ARENA_RECOVERY1 ? "今回の訓練報酬" : "今回のポイント報酬";

        if (reward.Value != null)
        {
            HaveNextReward = true;
            StartCoroutine(CreateRewardItem(reward.Value.Id, false));

            // In the tutorial the remainder is the difference between the two rewards' Num values.
            // Otherwise it is the next reward's Num minus the current arena point, floored at 0.
            // Example: next 500 with current point 420 gives 80, while 520 gives 0.
            NextPoint = (int)stepEnum < (int)TrainingArenaTutorialStageEnum.ARENA_RECOVERY1 ? reward.Value.Num - reward.Key.Num : reward.Value.Num - CurArenaPoint > 0 ? reward.Value.Num - CurArenaPoint : 0;
            TitleText2 = (int)stepEnum < (int)TrainingArenaTutorialStageEnum.ARENA_RECOVERY1 ? string.Format("次回報酬まであと{0}勝", NextPoint) : string.Format("次回報酬まであと{0}Pt", NextPoint);
        }
        else
        {
            IsShowNextReward = false;
            HaveNextReward = false;
        }
    }

    IEnumerator AddRewardItem(bool isCurrentReward, AppData.UserGift reward, bool isShowLine)
    {
        // Waits one frame before building each item, which spreads list growth across frames.
        yield return null;
        UI.RewardModelController item = new UI.RewardModelController();
        item.IsShowLine = isShowLine;
        item.IsSkillJewel = false;
        // The default icon is the GIFT_ texture for the present type. The branches below overwrite
        // it only where master data supplies one, and a type with no branch keeps it with no name
        // or quantity.
        item.IconReward = TextureManager.PREFIX + "GIFT_" + reward.PresentType;

        if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_MEDAL)
        {
            item.RewardQuantity = reward.HeroesChallengeMedal.ToString();
        }
        else if (reward.PresentType == RewardTypeEnum.HEROES_CHALLENGE_RESET_MEDICINE)
        {
            item.RewardQuantity = reward.HeroesChallengeResetMedicine.ToString();
        }
        else if (reward.PresentType == RewardTypeEnum.ARENA_BOOST_ITEM)
        {
            item.RewardName = GameDefine.GIFT_ITEM_BOOST;
            item.RewardQuantity = string.Concat(reward.ArenaBoostItem, GameDefine.DIAMOND_UNIT);
        }
        else if (reward.PresentType == RewardTypeEnum.ARENA_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_MEDAL_ARENA;
            item.RewardQuantity = string.Concat(reward.ArenaMedal, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL);
        }
        else if (reward.PresentType == RewardTypeEnum.DIAMOND)
        {
            item.RewardName = GameDefine.GIFT_DIAMOND;
            item.RewardQuantity = string.Concat(reward.Diamond, GameDefine.DIAMOND_UNIT);
        }
        else if (reward.PresentType == RewardTypeEnum.FRIEND_POINT)
        {
            item.RewardName = GameDefine.GIFT_FRIEND_POINT;
            item.RewardQuantity = string.Format("{0}FP", reward.FriendPoint);
        }
        else if (reward.PresentType == RewardTypeEnum.GOLD)
        {
            item.RewardName = GameDefine.GIFT_GOLD;
            item.RewardQuantity = string.Format("{0}G", reward.Gold);
        }
        else if (reward.PresentType == RewardTypeEnum.JEWEL)
        {
            // When the master record is missing, the item keeps the default icon and gets no name
            // or quantity; the material, monster, title, stamp and ticket branches behave the same
            // way.
            AppData.MasterSkillJewel masterSkillJewel = reward.MasterSkillJewel;
            if (masterSkillJewel != null)
            {
                // Skill jewels also hand their MasterSkill to the item and use the skill image as
                // the icon.
                item.IsSkillJewel = true;
                item.MasterData = masterSkillJewel.MasterSkill;
                item.RewardName = masterSkillJewel.Title;
                item.IconReward = masterSkillJewel.MasterSkill.ImageId;
                item.RewardQuantity = string.Concat(reward.JewelObj.Num, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL);
            }

        }
        else if (reward.PresentType == RewardTypeEnum.MATERIAL)
        {
            AppData.MasterMaterial masterMat = reward.MasterMaterial;
            if (masterMat != null)
            {
                item.IconReward = masterMat.IconId;
                item.RewardName = masterMat.Title;
                item.RewardQuantity = string.Concat(reward.MaterialObj.Num, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL);
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MONSTER)
        {
            AppData.MasterMonster masterMon = reward.MasterMonster;
            if (masterMon != null)
            {
                item.IconReward = masterMon.ThumbnailImageId;
                item.RewardName = masterMon.Title;
                item.RewardQuantity = string.Concat(reward.MonsterObj.Num, GameDefine.REWARD_UNIT_MONSTER);
            }
        }
        else if (reward.PresentType == RewardTypeEnum.RARE_MEDAL)
        {
            item.RewardName = GameDefine.GIFT_RARE_MEDAL;
            item.RewardQuantity = string.Concat(reward.RareMedal, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL);
        }
        else if (reward.PresentType == RewardTypeEnum.SHOUGO)
        {
            AppData.MasterShougou masterTitle = reward.MasterShougou;
            if (masterTitle != null)
            {
                item.RewardName = masterTitle.Name;
                item.RewardQuantity = string.Empty;

            }
        }
        else if (reward.PresentType == RewardTypeEnum.STAMP)
        {
            AppData.MasterStamp masterTempMedal = reward.MasterStamp;
            if (masterTempMedal != null)
            {
                item.RewardName = masterTempMedal.Title;
                item.RewardQuantity = string.Empty;
            }
        }
        else if (reward.PresentType == RewardTypeEnum.TICKET)
        {
            AppData.MasterQuestTicket masterTicket = reward.MasterQuestTicket;
            if (masterTicket != null)
            {
                if (!string.IsNullOrEmpty(masterTicket.ImageId))
                {
                    item.IconReward = masterTicket.ImageId;
                }
                item.RewardName = masterTicket.Title;
                item.RewardQuantity = string.Concat(reward.QuestTicketObj.Num, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL);
            }
        }
        else if (reward.PresentType == RewardTypeEnum.WAI_WAI_POINT || reward.PresentType == RewardTypeEnum.BATTLE_POINT)
        {
            // Both point types share the battle point icon and display EvraRioPoint with a WP
            // suffix.
            item.IconReward = TextureManager.PREFIX + "GIFT_" + RewardTypeEnum.BATTLE_POINT;
            item.RewardName = GameDefine.GIFT_EVRARIO_MODE;
            item.RewardQuantity = string.Format("{0}WP", reward.EvraRioPoint);
        }
        else if (reward.PresentType == RewardTypeEnum.GACHA_TICKET)
        {
            AppData.MasterTicketGacha masterGacha = reward.MasterTicketGacha;
            if (masterGacha != null)
            {
                if (!string.IsNullOrEmpty(masterGacha.ImageId))
                {
                    item.IconReward = masterGacha.ImageId;
                }
                item.RewardName = masterGacha.Title;
                // Gacha tickets always show a quantity of one.
                item.RewardQuantity = string.Concat("1", GameDefine.REWARD_UNIT_TICKET_RAREMEDAL);
            }
        }
        else if (reward.PresentType == RewardTypeEnum.MONSTER_TICKET)
        {
            AppData.MasterSelectTicket masterSelectTicket = reward.MasterSelectTicket;
            if (masterSelectTicket != null)
            {
                item.IconReward = masterSelectTicket.ImageId;
                item.RewardName = masterSelectTicket.Title;
            }
            // This is set outside the null check, so a selection ticket shows a quantity of one
            // even without master data.
            item.RewardQuantity = string.Concat("1", GameDefine.REWARD_SELECT_TICKET_RAREMEDAL);
        }

        
        // Routes the finished item to the list chosen by the flag passed down from
        // CreateListReward.
        if (isCurrentReward)
        {
            ListRewardCurrent.Add(item);
        }
        else
        {
            ListNextReward.Add(item);
        }     
    }

    public void OnCloseDialog()
    {
        // Does nothing while the next-reward panel is already shown; that panel closes through
        // OnCloseDialogReward.
        if (!IsShowNextReward)
        {
            if (!HaveNextReward)
            {
                // With no next reward, the first close ends the dialog and passes CurrentPoint to
                // the caller.
                DialogCallBack((int)DialogBase.ButtonHandle.Yes, CurrentPoint);
            }
            else
            {
                IsShowNextReward = true;
            }
        }
    }

    public void OnCloseDialogReward()
    {
        // Ends the dialog from the next-reward panel with the same Yes result and CurrentPoint.
        DialogCallBack((int)DialogBase.ButtonHandle.Yes, CurrentPoint);
    }


    public override void AfterHide()
    {
        base.AfterHide();
        // The dialog's GameObject is destroyed after hiding, so each showing needs a new instance.
        Destroy(gameObject);
    }
}
