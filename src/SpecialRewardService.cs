/*
 * Draws, stores and redeems one pending special reward per player. RandomSpecialReward rolls
 * against the cleared stage's master data and writes the winning id into a user preference.
 * GetSpecialRewardInfo and IsHaveReward resolve that id through the MasterSpecialReward table.
 * ReceiveSpecialReward checks the price, builds the rewards in memory, writes them between
 * StorageHelper.Begin and Commit, and then clears the id. That preference is the only state the
 * methods share, so a reward stays pending until it is received or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using BriteLix;
using static CommonObj;

/// <summary>
/// The special reward of a cleared stage: with the stage's SpecialRewardRate (percent) one of its
/// SpecialRewardList entries is drawn by rate and kept (its id in the preference
/// GameDefine.STAGE_SPECIAL_REWARD_ID) until the player takes it for its diamond price or passes.
/// </summary>
public class SpecialRewardService : IService
{
    /// <summary>
    /// Shared by every instance and locked during a draw, since System.Random is not safe for
    /// concurrent use.
    /// </summary>
    private static readonly Random random = new Random();

    public void Init()
    {
    }

    private UserPreferenceService Preference
    {
        get { return SF.Get<UserPreferenceService>(); }
    }

    /// <summary>
    /// Draws the special reward of the cleared stage (none when the rate roll fails).
    /// </summary>
    public void RandomSpecialReward(UserStage userStage, Battle.Battle model)
    {
        // The battle's stage wins when present, and the user stage's master stage is the fallback;
        // with neither, the method returns without touching the stored id.
        MasterStage stage = model != null && model.stage != null ? model.stage : (userStage != null ? userStage.MasterStage : null);
        if (stage == null || stage.SpecialRewardRate <= 0 || stage.SpecialRewardList == null || stage.SpecialRewardList.Count == 0)
        {
            return;
        }
        string rewardId = null;
        lock (random)
        {
            // Next(100) gives 0..99, so the rate acts as a percent: a rate of 30 passes for rolls
            // 0..29, and a rate of 100 or more always passes.
            if (random.Next(100) < stage.SpecialRewardRate)
            {
                // Entries with a non-positive rate are left out both here and in the walk below,
                // so the roll always lands on an entry when total is positive.
                int total = stage.SpecialRewardList.Where(r => r.Rate > 0).Sum(r => r.Rate);
                if (total > 0)
                {
                    // Weighted pick: with rates 50, 30 and 20 the total is 100; a roll of 65 skips
                    // the first entry (leaving 15) and takes the second, since 15 < 30.
                    int roll = random.Next(total);
                    foreach (ItemRate item in stage.SpecialRewardList.Where(r => r.Rate > 0))
                    {
                        if (roll < item.Rate)
                        {
                            rewardId = item.Id;
                            break;
                        }
                        roll -= item.Rate;
                    }
                }
            }
        }
        // Only an id with a master row is stored; a failed roll or an unknown id leaves any
        // earlier pending reward in place.
        if (!string.IsNullOrEmpty(rewardId) && CRUDFactory.GetCRUDByModel<MasterSpecialReward>().FindById(rewardId) != null)
        {
            Preference.SetString(GameDefine.STAGE_SPECIAL_REWARD_ID, rewardId);
        }
    }

    /// <summary>
    /// The special reward waiting to be taken, or null.
    /// </summary>
    public MasterSpecialReward GetSpecialRewardInfo()
    {
        string rewardId = Preference.GetString(GameDefine.STAGE_SPECIAL_REWARD_ID, string.Empty);
        // An empty id, as written by RemoveSpecialReward, means no pending reward.
        if (string.IsNullOrEmpty(rewardId))
        {
            return null;
        }
        // A stored id whose master row is gone also yields null.
        return CRUDFactory.GetCRUDByModel<MasterSpecialReward>().FindById(rewardId);
    }

    public bool IsHaveReward()
    {
        return GetSpecialRewardInfo() != null;
    }

    /// <summary>
    /// Forgets the waiting special reward.
    /// </summary>
    public void RemoveSpecialReward(bool isSync)
    {
        Preference.SetString(GameDefine.STAGE_SPECIAL_REWARD_ID, string.Empty);
        // ReceiveSpecialReward passes false because it requests the sync itself.
        if (isSync)
        {
            UserDataSyncService.InvokeIfNeeded();
        }
    }

    /// <summary>
    /// Pays the diamond price of the waiting special reward and gives its rewards; fails when
    /// there is none or diamonds are short.
    /// </summary>
    public SpecialRewardResult ReceiveSpecialReward()
    {
        SpecialRewardResult result = new SpecialRewardResult();
        // Both checks run before anything is written, so a failure leaves the player's data and
        // the pending reward unchanged.
        MasterSpecialReward reward = GetSpecialRewardInfo();
        if (reward == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_SPECIAL_REWARD_NOT_FOUND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_SPECIAL_REWARD_NOT_FOUND;
            return result;
        }
        CRUD<UserInfo> userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        UserInfo userInfo = userInfoCrud.FindOne();
        // A missing user record fails with the same diamond error code, and no message is set for
        // this failure.
        if (userInfo == null || userInfo.Diamond < reward.Diamond)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
            return result;
        }

        List<UserMonster> monsters = new List<UserMonster>();
        List<UserSkillJewel> jewels = new List<UserSkillJewel>();
        Dictionary<string, int> materials = new Dictionary<string, int>();
        Dictionary<string, int> tickets = new Dictionary<string, int>();
        long gold = 0;
        int diamond = 0;
        CRUD<MasterMonster> monsterCrud = CRUDFactory.GetCRUDByModel<MasterMonster>();
        CRUD<MasterSkillJewel> jewelCrud = CRUDFactory.GetCRUDByModel<MasterSkillJewel>();
        // With a null list nothing is given, but the price is still charged; reward types not
        // handled below are ignored.
        foreach (Reward item in reward.RewardList ?? new List<Reward>())
        {
            switch (item.RewardType)
            {
                case RewardTypeEnum.MONSTER:
                    MasterMonster masterMonster = monsterCrud.FindById(item.MonsterId);
                    // Creates Num separate monsters; a monster id with no master row, or a Num of
                    // zero or less, adds none.
                    for (int i = 0; masterMonster != null && i < item.Num; i++)
                    {
                        UserMonster monster = MonsterService.CreateNewUserMonster(masterMonster);
                        // A negative over-limit becomes 0 before the cast to ushort.
                        monster.OverLimitLevel = (ushort)Math.Max(0, item.OverLimit);
                        monsters.Add(monster);
                    }
                    break;
                case RewardTypeEnum.JEWEL:
                    MasterSkillJewel masterJewel = jewelCrud.FindById(item.JewelId);
                    for (int i = 0; masterJewel != null && i < item.Num; i++)
                    {
                        jewels.Add(UserSkillJewelService.CreateNewUserSkillJewel(masterJewel));
                    }
                    break;
                case RewardTypeEnum.MATERIAL:
                    // Repeated material or ticket entries are merged into one count per id.
                    AddCount(materials, item.MaterialId, item.Num);
                    break;
                case RewardTypeEnum.TICKET:
                    AddCount(tickets, item.TicketId, item.Num);
                    break;
                case RewardTypeEnum.GOLD:
                    // Gold and bonus diamonds from several entries are summed, with gold kept as a
                    // long.
                    gold += item.Num;
                    break;
                case RewardTypeEnum.DIAMOND:
                    diamond += item.Num;
                    break;
            }
        }

        StorageHelper.Begin();
        if (reward.Diamond > 0)
        {
            // The price is spent before the rewarded diamonds are added as free diamonds; a price
            // of 0 spends nothing.
            userInfo.SpendDiamond(reward.Diamond);
        }
        if (gold > 0)
        {
            userInfo.Gold = (long)userInfo.Gold + gold;
        }
        if (diamond > 0)
        {
            userInfo.AddDiamondFree(diamond);
        }
        userInfo.IsReceivedSpecialReward = true;
        userInfoCrud.Update(userInfo);
        MonsterService.SaveNewUserMonsterFromList(monsters, false, true);
        UserSkillJewelService.SaveNewUserSkillJewelFromList(jewels);
        Gamerewardservice rewardService = SF.Get<Gamerewardservice>();
        rewardService.ReceiveMaterial(materials);
        rewardService.ReceiveTicket(tickets);
        // The result lists come from the collection services after the monsters and jewels above
        // have been saved.
        result.userMonsterLst = SF.Get<UserMonsterCollectionService>().SaveList(monsters);
        result.userSkillJewelLst = SF.Get<UserSkillJewelCollectionService>().SaveList(jewels);
        result.userMaterialIdLst.AddRange(materials.Keys);
        StorageHelper.Commit();

        // The pending id is cleared only after Commit, and the sync is requested once, here,
        // instead of inside RemoveSpecialReward.
        RemoveSpecialReward(false);
        UserDataSyncService.InvokeIfNeeded();
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    private static void AddCount(Dictionary<string, int> counts, string id, int num)
    {
        // Empty ids and non-positive counts are dropped. TryGetValue leaves old at 0 for a new id,
        // so adding 3 to an absent id gives 3 and adding 3 to an existing 2 gives 5.
        if (string.IsNullOrEmpty(id) || num <= 0)
        {
            return;
        }
        int old;
        counts.TryGetValue(id, out old);
        counts[id] = old + num;
    }

    /// <summary>
    /// What a taken special reward gave.
    /// </summary>
    public class SpecialRewardResult : BusinessResult
    {
        public List<UserMonsterNew> userMonsterLst = new List<UserMonsterNew>();
        public List<UserSkillJewelNew> userSkillJewelLst = new List<UserSkillJewelNew>();
        public List<string> userMaterialIdLst = new List<string>();

        /// <summary>
        /// Reads the player's materials at call time by the recorded ids and skips ids with no
        /// stored record, so the counts reflect the saved state.
        /// </summary>
        public List<UserMaterial> ListUserMaterial()
        {
            List<UserMaterial> list = new List<UserMaterial>();
            CRUD<UserMaterial> materialCrud = CRUDFactory.GetCRUDByModel<UserMaterial>();
            foreach (string id in userMaterialIdLst)
            {
                UserMaterial material = materialCrud.FindById(id);
                if (material != null)
                {
                    list.Add(material);
                }
            }
            return list;
        }
    }
}
