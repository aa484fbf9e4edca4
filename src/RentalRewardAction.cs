/*
 * Holds the details of one rental reward event and turns them into a string-keyed dictionary for
 * the action log. The constructor only stores its arguments and tags the action as RENTAL_REWARD.
 * Serialize reads those stored fields later, so the two calls can happen at any distance apart.
 */
using System.Collections.Generic;
using AppData;

/// <summary>
/// Logs the reward a host gets when a lent monster comes back: the lease, the borrower, the
/// monster, the friend points and the other rewards.
/// </summary>
public class RentalRewardAction : ActionBase
{
    private string LeaseId;
    private string UserRentId;
    private string UserMonsterId;
    private string MonsterId;
    private string MonsterName;
    private long MonsterReturnTime;
    private int FriendPoint;
    private List<UserLease.Reward> RewardList;

    public RentalRewardAction(string leaseId, string userRentId, string userMonsterId, string monsterId, string monsterName, long monsterReturnTime, int friendPoint, List<UserLease.Reward> rewardList)
    {
        actionType = ActionLogType.RENTAL_REWARD;
        LeaseId = leaseId;
        UserRentId = userRentId;
        UserMonsterId = userMonsterId;
        MonsterId = monsterId;
        MonsterName = monsterName;
        MonsterReturnTime = monsterReturnTime;
        FriendPoint = friendPoint;
        // The list is kept by reference, so any change the caller makes to it before Serialize
        // runs shows up in the output.
        RewardList = rewardList;
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        dictRet.Add("lease_id", LeaseId);
        dictRet.Add("user_rent_id", UserRentId);
        dictRet.Add("user_monster_id", UserMonsterId);
        dictRet.Add("monster_id", MonsterId);
        dictRet.Add("monster_name", MonsterName);
        dictRet.Add("monster_return_time", MonsterReturnTime);
        dictRet.Add("friend_point", FriendPoint);
        // reward_list is left out entirely when the list is null or empty, so readers must treat a
        // missing key as no rewards.
        if (RewardList != null && RewardList.Count > 0)
        {
            List<object> rewards = new List<object>();
            foreach (UserLease.Reward item in RewardList)
            {
                rewards.Add(item.ToDict());
            }
            dictRet.Add("reward_list", rewards);
        }
        return dictRet;
    }
}
