/*
 * Fills a detail dialog for a shop package that carries a growth pack. PassParams clears prior
 * state and takes the package from the first argument. When a package is present, SetDataInfo
 * looks up the player's purchase record, copies the title and calls GetRewardList. GetRewardList
 * turns each reward tier of the growth pack into a RewardGrowthPack row with at most
 * LimitRewardShow icons, marks tiers the player has already passed as got, sorts the rows and
 * pushes them into the bound ListReward. It also totals purchased and bonus diamonds across the
 * package and its tiers into the Description text.
 */
using System.Collections.Generic;
using AppData;
using static CommonObj;
using UI;
using GrowthPackUI;
using System.Linq;

public class DialogGrowthPackDetailViewModel : DialogContext
{
    #region Params
    private MasterSpecialShop _specialShopPackage;
    private MasterGrowthPack _growthPack;
    /// <summary>
    /// Player's purchase record for the package, or null when the service has none; it decides both
    /// the bought-diamond count and whether any tier can count as got.
    /// </summary>
    private UserSpecialShop userSpecialShop;

    public DialogGrowthPackDetailViewModel()
    {

    }

    /// <summary>
    /// Rows bound to the view; GetRewardList refills them only when the package has a growth pack.
    /// </summary>
    public Foundation.Databinding.Model.ObservableCollection<RewardGrowthPack> ListReward = new Foundation.Databinding.Model.ObservableCollection<RewardGrowthPack>();

    private string _title = string.Empty;
    private string _description = string.Empty;

    /// <summary>
    /// Diamond totals for the description text. ResetData sets both to zero before each opening, so
    /// the running sum in totalDiamondFree does not carry over between openings.
    /// </summary>
    private int totalDiamondBought = 0;
    private int totalDiamondFree = 0;
    /// <summary>
    /// Cap on icons per tier row. With 1, a tier whose reward has diamonds shows only the diamond
    /// icon, because that icon is added without a check and every later kind tests the count first.
    /// </summary>
    private int LimitRewardShow = 1;

    /// <summary>
    /// Services are resolved through SF.Get on each access rather than held in fields.
    /// </summary>
    private SpecialShopService specialShopService { get { return SF.Get<SpecialShopService>(); } }

    private Gamerewardservice gameRewardService { get { return SF.Get<Gamerewardservice>(); } }

    private GrowthPackService growthPackService { get { return SF.Get<GrowthPackService>(); } }

    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            NotifyProperty("Title", value);
        }
    }

    public string Description
    {
        get { return _description; }
        set
        {
            _description = value;
            NotifyProperty("Description", value);
        }
    }

    public MasterSpecialShop SpecialShopPackage
    {
        get { return _specialShopPackage; }
        set
        {
            _specialShopPackage = value;
            NotifyProperty("SpecialShopPackage", value);
        }
    }

    public MasterGrowthPack GrowthPack
    {
        get { return _growthPack; }
        set
        {
            _growthPack = value;
            NotifyProperty("GrowthPack", value);
        }
    }
    #endregion

    public override void BeforeLoad()
    {
        base.BeforeLoad();
    }

    /// <summary>
    /// Expects the package in args[0]. Any other object leaves SpecialShopPackage null after the
    /// reset, so the texts stay empty and no rewards are rebuilt.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Reset first so values from a previous opening of this dialog do not leak into the new
        // one.
        ResetData();

        SpecialShopPackage = args[0] as AppData.MasterSpecialShop;

        if (SpecialShopPackage != null)
        {
            SetDataInfo();
        }
    }

    public void OnCloseDialog()
    {
        // Closes with the default button index; no other result is reported.
        DialogCallBack((int)XScript.Asset.eDialogButtonIndex.DEFAULT);
    }

    #region Function
    /// <summary>
    /// Clears the package, purchase record, growth pack, texts and diamond totals; the reward
    /// collection itself is cleared only inside GetRewardList.
    /// </summary>
    private void ResetData()
    {
        SpecialShopPackage = null;
        userSpecialShop = null;
        GrowthPack = null;

        Title = string.Empty;
        Description = string.Empty;
        totalDiamondFree = totalDiamondBought = 0;
    }

    private void SetDataInfo()
    {
        // Purchase record is looked up by the package id and is null when the service finds none.
        userSpecialShop = specialShopService.FindById(SpecialShopPackage.Id);
        GrowthPack = SpecialShopPackage.MasterGrowthPack;

        Title = SpecialShopPackage.Title;
        // Title must be set before GetRewardList, which formats it into the description.
        GetRewardList();
    }

    /// <summary>
    /// Builds one row per entry of GrowthPack.RewardList, where each entry's Id names a game reward
    /// and its Num becomes the rank shown on the row.
    /// </summary>
    void GetRewardList()
    {
        //DIAMOND

        if (userSpecialShop != null && userSpecialShop.DiamondPackage != null)
        {
            // Bought diamonds are replaced, while bonus diamonds are added to the running free
            // total, which also collects each tier's diamonds below.
            totalDiamondBought = userSpecialShop.DiamondPackage.Diamond;
            totalDiamondFree = totalDiamondFree + userSpecialShop.DiamondPackage.BonusDiamond;
        }

        if (GrowthPack != null)
        {
            // The user's growth pack record is looked up by the shop package id, not the growth
            // pack id; its GrowthPackId is then compared with the pack.
            UserGrowthPack userGrowthPack = growthPackService.FindUserGrowthPack(_specialShopPackage.Id);

            ListReward.Clear();

            List<RewardGrowthPack> _listReward = new List<RewardGrowthPack>();

            List<ItemNum> _listRewardTest = new List<ItemNum>();

            _listRewardTest = GrowthPack.RewardList;

            for (int i = 0; i < _listRewardTest.Count; i++)
            {
                MasterGameReward masterGameReward = gameRewardService.FindById(_listRewardTest[i].Id);

                bool isGotReward = false;

                // A tier can be marked got only once the package is bought. If the user's record
                // is missing or belongs to another growth pack, every tier is treated as got.
                if (userSpecialShop != null && userSpecialShop.IsAlreadyBuy)
                {
                    if (userGrowthPack != null && userGrowthPack.GrowthPackId.Equals(GrowthPack.Id))
                    {
                        // Ends with the smallest Num in the user's reward list as long as the
                        // values are positive; a value of zero or below is replaced by the next
                        // one. With user Nums 10 and 20, maxLevel is 10.
                        int maxLevel = 0;

                        foreach (var item in userGrowthPack.RewardList)
                        {
                            if (maxLevel <= 0 || maxLevel > item.Num)
                            {
                                maxLevel = item.Num;
                            }
                        }

                        // Tiers below that smallest rank count as got: with maxLevel 10, a tier of
                        // rank 5 is got, while ranks 10 and 15 are not. An empty user list leaves
                        // maxLevel 0, so no tier is got.
                        if (_listRewardTest[i].Num < maxLevel)
                        {
                            isGotReward = true;
                        }
                    }
                    else
                    {
                        isGotReward = true;
                    }
                }

                List<RewardGrowthPackIcon> _reward = new List<RewardGrowthPackIcon>();

                // Diamonds go in first without checking LimitRewardShow. Every later kind is added
                // only while the row is under the cap, in this order: monsters, jewels, materials,
                // quest tickets, items, stamp, gold, EvraRioPoint, friend points, rare medals,
                // challenge medals, reset medicine.
                if (masterGameReward.Diamond > 0)
                {
                    _reward.Add(new RewardGrowthPackIcon(TextureManager.PREFIX + "GIFT_DIAMOND",
                                                     masterGameReward.Diamond, GameDefine.DIAMOND_UNIT, false, null, isGotReward));
                }

                var monsterReward = masterGameReward.MasterMonsterList.Count;

                for (int j = 0; j < monsterReward; j++)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        // MasterMonsterList and MonsterList are read at the same index, so the two
                        // lists must stay aligned; the same holds for the jewel, material, quest
                        // ticket and item pairs below.
                        _reward.Add(new RewardGrowthPackIcon(masterGameReward.MasterMonsterList[j].ThumbnailImageId,
                                                     masterGameReward.MonsterList[j].Num, GameDefine.REWARD_UNIT_MONSTER, false, null, isGotReward));
                    }
                    else
                    {
                        break;
                    }
                }

                var jewelReward = masterGameReward.MasterJewelList.Count;

                for (int j = 0; j < jewelReward; j++)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        // Only jewel icons are flagged as skills and carry the jewel's
                        // MasterSkill.
                        _reward.Add(new RewardGrowthPackIcon(masterGameReward.MasterJewelList[j].Image,
                                                     masterGameReward.JewelList[j].Num, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL, true, masterGameReward.MasterJewelList[j].MasterSkill, isGotReward));
                    }
                    else
                    {
                        break;
                    }
                }

                for (int j = 0; j < masterGameReward.MaterialList.Count; j++)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(masterGameReward.MasterMaterialList[j].IconId,
                                                     masterGameReward.MaterialList[j].Num, GameDefine.REWARD_UNIT_DIAMOND_JEWEL_MATERIAL, false, null, isGotReward));
                    }
                    else
                    {
                        break;
                    }
                }

                for (int j = 0; j < masterGameReward.MasterQuestTicket.Count; j++)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(masterGameReward.MasterQuestTicket[j].ImageId,
                                                     masterGameReward.QuestTicketList[j].Num, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL, false, null, isGotReward));
                    }
                    else
                    {
                        break;
                    }
                }

                for (int j = 0; j < masterGameReward.MasterItemList.Count; j++)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(masterGameReward.MasterItemList[j].IconId,
                                                     masterGameReward.ItemList[j].Num, string.Empty, false, null, isGotReward));
                    }
                    else
                    {
                        break;
                    }
                }

                // A stamp is looked up by StampId and shown with a count of 1 when found.
                MasterStamp masterStamp = SF.Get<StampService>().FindById(masterGameReward.StampId);
                if (masterStamp != null)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(masterStamp.IconId, 1, string.Empty, false, null, isGotReward));
                    }
                }

                if (masterGameReward.Gold > 0)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(TextureManager.PREFIX + "GIFT_GOLD",
                                     masterGameReward.Gold, "G", false, null, isGotReward));
                    }
                }

                if (masterGameReward.EvraRioPoint > 0)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(TextureManager.PREFIX + "GIFT_BATTLE_POINT",
                                     masterGameReward.EvraRioPoint, "WP", false, null, isGotReward));
                    }
                }

                if (masterGameReward.FriendPoint > 0)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(TextureManager.PREFIX + "GIFT_FRIEND_POINT",
                                     masterGameReward.FriendPoint, "FP", false, null, isGotReward));
                    }
                }

                if (masterGameReward.RareMedal > 0)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(TextureManager.PREFIX + "GIFT_RARE_MEDAL",
                                     masterGameReward.RareMedal, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL, false, null, isGotReward));
                    }
                }

                if (masterGameReward.HeroesChallengeMedal > 0)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(TextureManager.PREFIX + "GIFT_HEROES_CHALLENGE_MEDAL",
                                     masterGameReward.HeroesChallengeMedal, GameDefine.REWARD_UNIT_TICKET_RAREMEDAL, false, null, isGotReward));
                    }
                }

                if (masterGameReward.HeroesChallengeResetMedicine > 0)
                {
                    if (_reward.Count < LimitRewardShow)
                    {
                        _reward.Add(new RewardGrowthPackIcon(TextureManager.PREFIX + "GIFT_HEROES_CHALLENGE_RESET_MEDICINE",
                                     masterGameReward.HeroesChallengeResetMedicine, GameDefine.DIAMOND_UNIT, false, null, isGotReward));
                    }
                }

                // The row takes the tier's Num as its rank and stamps its got flag onto every
                // icon.
                _listReward.Add(new RewardGrowthPack(_listRewardTest[i].Num, _reward, isGotReward));

                // Every tier's diamonds count toward the free total, whether or not they were
                // shown or already got.
                totalDiamondFree += masterGameReward.Diamond;
            }

            // Tiers not yet got come first (false sorts before true), and each group is in
            // ascending rank.
            _listReward = _listReward.OrderBy(s => s.IsGotReward).ThenBy(m => m.Rank).ToList();

            ListReward.Add(_listReward);

            // Example: 100 bought diamonds with 20 bonus, and two tiers giving 50 each, yield a
            // free total of 120 and a grand total of 220, formatted after the title.
            Description = string.Format(GameDefine.GROWTH_PACK_DETAIL_DESCRIPTION_1, Title, totalDiamondBought, totalDiamondBought + totalDiamondFree);
        }
    }
    #endregion
}
