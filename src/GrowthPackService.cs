/*
 * Tracks the growth packs a user owns, where each user record keeps a queue of rank-gated rewards
 * copied from its master pack. InitGrowthPack creates the record, and UpdateReward fills every
 * queue up to the current rank plus one upcoming reward. CheckReward then picks the first pack
 * whose head reward is reached. ReceiveReward pops that reward, sends it to the gift box, deletes
 * the pack when nothing follows, logs and commits in one storage transaction. GetListRecommend
 * separately caches the growth-pack shops to recommend for the user's rank until ClearCache drops
 * the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppData;
using static CommonObj;
using BriteLix;

public class GrowthPackService : DomainService<UserGrowthPack>, IService
{
    private CRUD<MasterGrowthPack> _growthPackCrud;
    private CRUD<UserInfo> _userCrud;
    /// <summary>
    /// Cached recommendation list; null means it has not been computed yet.
    /// </summary>
    private List<UserSpecialShop> _specialShops;

    public GrowthPackService()
    {
        Init();
    }

    SpecialShopService specialShopService { get { return SF.Get<SpecialShopService>(); } }

    public void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<UserGrowthPack>();
        _growthPackCrud = CRUDFactory.GetCRUDByModel<MasterGrowthPack>();
        _userCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
    }

    public void InitGrowthPack(string specialId, string growthPackId)
    {
        var userGrowth = new UserGrowthPack(specialId, growthPackId);
        fda.Update(userGrowth);
        UpdateReward();
    }

    public MasterGrowthPack FindMasterGrowthPack(string growthPackId)
    {
        return _growthPackCrud.FindById(growthPackId);
    }

    public List<UserSpecialShop> GetListRecommend()
    {
        // Computed once and reused until ClearCache sets it back to null, so rank or purchase
        // changes are not reflected until then.
        if (_specialShops == null)
        {
            var userRank = _userCrud.FindOne().Rank;
            // The filter keeps unbought growth-pack shops whose recommend ranks include the user's
            // rank and that were not already recommended at this rank. Results are ordered by
            // ascending Priority.
            _specialShops = specialShopService.GetListAvailableShop();
            //Client fillter rank
            _specialShops = _specialShops.Where(s => 
            !s.IsAlreadyBuy &&
            s.MasterSpecialShop != null &&
            s.MasterSpecialShop.GoodsType == GoodsTypeEnum.GROWTH_PACK &&
            s.MasterSpecialShop.MasterGrowthPack != null &&
           s.MasterSpecialShop.MasterGrowthPack.RecommendRankList.Any(r => r.Id == userRank.ToString())
            && s.LastRecommendRank != userRank.ToString()).OrderBy(s => s.MasterSpecialShop.Priority).ToList();
        }
        return _specialShops;
    }

    public void ClearCache()
    {
        _specialShops = null;
    }

    public UserGrowthPack FindUserGrowthPack(string specialShopId)
    {
        // Matches on SpecialShopId and returns null when the user has no pack for that shop.
        return fda.GetListAll().FirstOrDefault(s => s.SpecialShopId.Equals(specialShopId));
    }

    public void UpdateReward()
    {
        // LastRankReward holds the Num of the last reward copied into a pack's queue; each pass
        // appends master rewards past it.
        var list = fda.GetListAll();
        var userRank = _userCrud.FindOne().Rank;
        foreach (var item in list)
        {
            //If rank not update, continue
            if (item.LastRankReward > userRank)
            {
                continue;
            }
            var master = item.MasterGrowthPack;
            if (master == null)
            {
                // A pack whose master record is missing throws here, which ends the pass before
                // later packs are processed.
                throw new System.ArgumentNullException(item.GetType().Name, item.GrowthPackId);
            }
            int n = master.RewardList.Count;
            // Rewards are taken in list order. Example: master Nums 10, 20, 30, LastRankReward 0,
            // rank 15. Both 10 and 20 are queued, LastRankReward becomes 20, and the loop stops
            // because 20 exceeds the rank.
            for (int i = 0; i < n; i++)
            {
                var reward = master.RewardList[i];
                if (reward.Num > item.LastRankReward)
                {
                    item.RewardList.Add(reward);
                    item.LastRankReward = reward.Num;
                    // One reward above the current rank is queued so that CheckReward can report
                    // it as the next reward.
                    if (reward.Num > userRank)
                    {
                        break;
                    }
                }
            }
            fda.Update(item);
        }
    }

    public RewardResult CheckReward()
    {
        var rank = _userCrud.FindOne().Rank;
        // Returns the first pack whose head reward has a Num at or below the rank; packs with an
        // empty queue or an unreached head are skipped.
        var growthPack = fda.GetListAll().FirstOrDefault(s => s.RewardList.Count > 0 && !(rank < s.RewardList[0].Num));
        if (growthPack != null)
        {
            var reward = new RewardResult();
            reward.GrowthPackId = growthPack.Id;
            reward.CurReward = growthPack.RewardList[0];
            if (growthPack.RewardList.Count > 1)
            {
                // The second queued entry may not be reached yet; its presence only tells
                // ReceiveReward that the pack continues.
                reward.NextReward = growthPack.RewardList[1];
            }
            return reward;
        }
        return null;
    }

    public void ReceiveReward(RewardResult reward)
    {
        if (reward != null && reward.CurReward != null)
        {
            StorageHelper.Begin();
            // Loaded inside the transaction begun above, so the removal, gift, optional deletion
            // and log are committed together.
            var growthPack = fda.FindById(reward.GrowthPackId, true);
            // Removes every entry equal to the claimed reward, as judged by the == operator on
            // ItemNum.
            growthPack.RewardList.RemoveAll(s => s == reward.CurReward);
            fda.Update(growthPack);

            var giftboxService = SF.Get<GiftboxService>();
            giftboxService.SendGift(reward.CurReward.Id, SourceTypeEnum.GROWTH_PACK, reward.GrowthPackId, GameDefine.GROWTH_PACK_GIFT_BOX_DESCRIPTION, true);

            // Nothing followed the claimed reward in the queue, so the pack record is deleted.
            if (reward.NextReward == null)
            {
                fda.Delete(growthPack);
            }

            WriteLog(reward);

            StorageHelper.Commit();
			
			UserDataSyncService.InvokeIfNeeded();
        }
    }

    private void WriteLog(RewardResult reward)
    {
        // Failures while writing the action log are logged and swallowed so they cannot stop the
        // commit in ReceiveReward.
        try
        {
            var rank = _userCrud.FindOne().Rank;
            var action = new GrowthPackAction(reward.GrowthPackId, reward.CurReward.Id, rank);
            action.Write();
        }
        catch (Exception ex)
        {
            Logger.LogMe(ex.Message);
        }
    }

    /// <summary>
    /// Carries the pack id and claimed reward from CheckReward to ReceiveReward; NextReward is null
    /// when the claimed reward was the last one queued.
    /// </summary>
    public class RewardResult
    {
        public string GrowthPackId;

        public ItemNum CurReward;

        public ItemNum NextReward;
    }
}
