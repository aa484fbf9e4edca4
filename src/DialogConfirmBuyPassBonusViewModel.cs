/*
 * Confirms buying a pass bonus in single or double form. It shows the matching package price, two
 * monster image references and, when requested, a short preview of the reward for buying a
 * continuation. PassParams reads five positional arguments, fills the bound properties and builds
 * the price text, and only then calls GetListReward, which relies on IsSingleMode,
 * PassBonusPackage and IsShowContinue already being set. The Buy and Cancel buttons report Ok or
 * Cancel through DialogCallBack.
 */
using UnityEngine;
using Foundation.Databinding.Model;
using UI;
using AppData;

public class DialogConfirmBuyPassBonusViewModel : DialogContext
{
    /// <summary>
    /// Selects the single or double package for both the price text and the continue reward; it is
    /// set only from args[0].
    /// </summary>
    private bool IsSingleMode;
	[SerializeField]
	private AppData.MasterPassBonus _passBonusPackage;
    private bool _isShowContinue;

    /// <summary>
    /// Holds the preview icons for the continue reward. GetListReward clears and refills it only
    /// while IsShowContinue is true.
    /// </summary>
    public ObservableCollection<RewardPassBonusIcon> ListRewardContinue = new ObservableCollection<RewardPassBonusIcon>();
    private string _description = string.Empty;
  
    [SerializeField]
    private string _monsterFirst = string.Empty;
    [SerializeField]
    private string _monsterSecond = string.Empty;

    public AppData.MasterPassBonus PassBonusPackage
    {
        get { return _passBonusPackage; }
        set
        {
            _passBonusPackage = value;
            this.NotifyProperty("PassBonusPackage", value);
        }
    }

    public string Description
    {
        get { return _description; }
        set { _description = value; NotifyProperty("Description", value); }
    }

    public string MonsterFirst
    {
        get { return _monsterFirst; }
        set
        {
            _monsterFirst = value;
            this.NotifyProperty("MonsterFirst", value);
        }
    }

    public string MonsterSecond
    {
        get { return _monsterSecond; }
        set
        {
            _monsterSecond = value;
            this.NotifyProperty("MonsterSecond", value);
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="DialogConfirmBuyPassBonusViewModel"/> is show continue.
    /// </summary>
    /// <value><c>true</c> if is show continue; otherwise, <c>false</c>.</value>
    public bool IsShowContinue
    {
        get { return this._isShowContinue; }
        set
        {
            this._isShowContinue = value;
            this.NotifyProperty("IsShowContinue", value);
        }
    }

	/// <summary>
	/// args[0] is boolean single/double mode
	/// args[1] is pass bonus
	/// args[2] is monster url
	/// args[3] is monster url
	/// args[4] is boolean show continue
	/// </summary>
	/// <param name="args"></param>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // bool.Parse accepts "True" or "False" in any letter case, so a boxed bool or its text
        // both work; args[4] is read the same way.
        this.IsSingleMode = bool.Parse(args[0].ToString());
        this.PassBonusPackage = args[1] as MasterPassBonus;
        this.MonsterFirst = args[2].ToString();
        this.MonsterSecond = args[3].ToString();
        this.IsShowContinue = bool.Parse(args[4].ToString());
        // Single mode takes the price from DiamondPackage and double mode from
        // DiamondPackageDouble, and that number fills the format slot of the matching text.
        var price = this.IsSingleMode ? this.PassBonusPackage.DiamondPackage.Price : this.PassBonusPackage.DiamondPackageDouble.Price;
        if (this.IsSingleMode)
        {
            this.Description = string.Format(GameDefine.PASS_BONUS_SINGLE_PACKAGE_PRICE, price);
        }
        else
        {
            this.Description = string.Format(GameDefine.PASS_BONUS_DOUBLE_PACKAGE_PRICE, price);
        }
        // Runs last because it reads the values set above and may switch IsShowContinue back off.
        this.GetListReward();
    }

    /// <summary>
    /// Gets the list reward.
    /// </summary>
    private void GetListReward()
    {
        // When IsShowContinue is false the list is not touched, so it keeps whatever it held
        // before.
        if (this.IsShowContinue)
        {
            this.ListRewardContinue.Clear();
            // This new instance is replaced by the lookup result in either branch.
            MasterGameReward reward = new MasterGameReward();
            if (this.IsSingleMode)
            {
                reward = SF.Get<Gamerewardservice>().FindById(this.PassBonusPackage.BuyContinueRewardSingleId);
            }
            else
            {
                reward = SF.Get<Gamerewardservice>().FindById(this.PassBonusPackage.BuyContinueRewardDoubleId);
            }

            // A missing reward hides the continue section instead of showing an empty preview; the
            // list has already been cleared above.
            if (reward == null)
            {
                this.IsShowContinue = false;
                return;
            }

            // Diamonds, when present, always take the first preview slot, ahead of any item.
            if (reward.Diamond > 0)
            {
                this.ListRewardContinue.Add(new RewardPassBonusIcon(global::TextureManager.PREFIX + "GIFT_DIAMOND", reward.Diamond));
            }

            // The loops below fill slots in a fixed order: monsters, jewels, materials, quest
            // tickets, then items, and each loop stops once two icons exist. For example, 50
            // diamonds and three monsters give the diamond icon plus the first monster, and every
            // later loop breaks on its first pass.
            for (int i = 0; i < reward.MasterMonsterList.Count; i++)
            {
                if (this.ListRewardContinue.Count < 2)
                {
                    // The master list supplies the image and the parallel list at the same index
                    // supplies the count, so the two lists must match entry for entry.
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(reward.MasterMonsterList[i].ThumbnailImageId, reward.MonsterList[i].Num));
                }
                else
                {
                    break;
                }
            }

            for (int i = 0; i < reward.MasterJewelList.Count; i++)
            {
                if (this.ListRewardContinue.Count < 2)
                {
                    // Jewel icons also pass a flag and the jewel's master skill, which the other
                    // icons do not carry.
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(reward.MasterJewelList[i].Image, reward.JewelList[i].Num, true, reward.MasterJewelList[i].MasterSkill));
                }
                else
                {
                    break;
                }
            }

            for (int i = 0; i < reward.MaterialList.Count; i++)
            {
                if (this.ListRewardContinue.Count < 2)
                {
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(reward.MasterMaterialList[i].IconId, reward.MaterialList[i].Num));
                }
                else
                {
                    break;
                }
            }

            for (int i = 0; i < reward.MasterQuestTicket.Count; i++)
            {
                if (this.ListRewardContinue.Count < 2)
                {
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(reward.MasterQuestTicket[i].ImageId, reward.QuestTicketList[i].Num));
                }
                else
                {
                    break;
                }
            }

            for (int i = 0; i < reward.MasterItemList.Count; i++)
            {
                if (this.ListRewardContinue.Count < 2)
                {
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(reward.MasterItemList[i].IconId, reward.ItemList[i].Num));
                }
                else
                {
                    break;
                }
            }

            // Stamp, gold and point icons are considered only when the lists above left a slot
            // free.
            if (this.ListRewardContinue.Count < 2)
            {
                // StampId is resolved through StampService; a stamp that is not found adds
                // nothing.
                var stamp = SF.Get<StampService>().FindById(reward.StampId);
                if (stamp != null)
                {
                    // A stamp always counts as one.
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(stamp.IconId, 1));
                }
                if (reward.Gold > 0)
                {
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(global::TextureManager.PREFIX + "GIFT_GOLD", reward.Gold));
                }
                if (reward.EvraRioPoint > 0)
                {
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(global::TextureManager.PREFIX + "GIFT_BATTLE_POINT", reward.EvraRioPoint));
                }
                if (reward.FriendPoint > 0)
                {
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(global::TextureManager.PREFIX + "GIFT_FRIEND_POINT", reward.FriendPoint));
                }
                if (reward.RareMedal > 0)
                {
                    this.ListRewardContinue.Add(new RewardPassBonusIcon(global::TextureManager.PREFIX + "GIFT_RARE_MEDAL", reward.RareMedal));
                }
            }
        }
    }

    public void OnCancelClick()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Cancel);
    }

    public void OnBuyClick()
    {
        DialogCallBack((int)GameDefine.ButtonCallback.Ok);
    }
}
