/*
 * Turns rental (UserLease) rewards and friend points into UserGift objects and passes them to
 * GiftboxService. SendGift builds one gift per reward plus an optional friend-point gift, tags
 * every gift with RENTAL as its source and the lease ID as trace info, then sends each one unless
 * isGetInfo is set, in which case it only returns the list. CreateUserGiftFromFirstReward builds a
 * first-rental diamond gift and sends it at once.
 */
using AppData;
using static CommonObj;
using System.Collections.Generic;

/// <summary>
/// プレゼントサービスクラス
///
/// プレゼント機能に関わる処理全般を実装するクラス.
/// </summary>
public class UserGiftService : DomainService<UserGift>
{
    /// <summary>
    /// Resolved once in the constructor and used for every send in this class.
    /// </summary>
    GiftboxService giftBoxService;

    public UserGiftService()
    {
        this.fda = CRUDFactory.GetCRUDByModel<UserGift>();
        this.giftBoxService = SF.Get<GiftboxService>();
    }

    public List<UserGift> SendGift(UserLease userLeaseObj, int friendPoint, bool isGetInfo = false)
    {
        List<UserGift> list = this.MakeUserGiftList(userLeaseObj);

        // Null when friendPoint is zero or negative, so no friend-point gift is added.
        UserGift usrSubGift = this.CreateUserGiftFromFriendPoint(friendPoint);
        if (usrSubGift != null)
        {
            list.Add(usrSubGift);
        }

        if (list != null && list.Count > 0)
        {
            // One dictionary instance is shared by every gift in this call, so all of them point
            // to the same trace info.
            Dictionary<string, object> infoDict = new Dictionary<string, object>();
            infoDict.Add("session", userLeaseObj.GetId());

            foreach (UserGift userGift in list)
            {
                userGift.SourceType = SourceTypeEnum.RENTAL;
                userGift.TraceInfo = infoDict;

                // With isGetInfo the gifts still get their source and trace info but are only
                // returned, not sent.
                if (isGetInfo) continue;
                this.giftBoxService.SendGift(userGift);
            }
        }

        return list;
    }

    /// <summary>
    /// ユーザリース　レスポンスに所持した報酬リストをユーザジェクトを合わせる
    /// </summary>
    /// <param name="userLeaseObj">UserLeaseのレスポンスオブジェクト</param>
    /// <returns>ユーザジェクトのリスト</returns>
    public List<UserGift> MakeUserGiftList(UserLease userLeaseObj)
    {
        List<UserGift> list = new List<UserGift>();

        List<UserLease.Reward> rewardDictList = userLeaseObj.RewardList;
        // A null or empty RewardList yields an empty list, not null.
        if (rewardDictList != null && rewardDictList.Count > 0)
        {
            foreach (UserLease.Reward reward in rewardDictList)
            {
                list.Add(this.CreateUserGiftFromReward(reward));
            }
        }

        return list;
    }

    /// <summary>
    /// 報酬リストを一つ　ユーザギフトオブジェクとして見えるに作る
    /// </summary>
    /// <param name="reward">報酬情報</param>
    /// <returns>返却のユーザギフトオブジェクト</returns>
    public UserGift CreateUserGiftFromReward(UserLease.Reward reward)
    {
        UserGift usrGift = new UserGift();
        usrGift.Id = GuidService.GetGUID();

        // A reward type that matches no branch still yields a gift with an ID and description, but
        // with no PresentType or amount set here.
        if (reward.RewardType == RewardTypeEnum.GOLD)
        {
            usrGift.Gold = reward.Num;
            usrGift.PresentType = RewardTypeEnum.GOLD;
        }
        else if (reward.RewardType == RewardTypeEnum.DIAMOND)
        {
            usrGift.Diamond = reward.Num;
            usrGift.PresentType = RewardTypeEnum.DIAMOND;
        }
        else if (reward.RewardType == RewardTypeEnum.JEWEL)
        {
            ObjNum jewelNum = new ObjNum();
            jewelNum.Id = reward.JewelId;
            jewelNum.Num = reward.Num;
            usrGift.JewelObj = jewelNum;
            usrGift.PresentType = RewardTypeEnum.JEWEL;
        }
        else if (reward.RewardType == RewardTypeEnum.MATERIAL)
        {
            ObjNum materialNum = new ObjNum();
            materialNum.Id = reward.MaterialId;
            materialNum.Num = reward.Num;
            usrGift.MaterialObj = materialNum;
            usrGift.PresentType = RewardTypeEnum.MATERIAL;
        }
        else if (reward.RewardType == RewardTypeEnum.MONSTER)
        {
            ObjNum monsterNum = new ObjNum();
            monsterNum.Id = reward.MonsterId;
            monsterNum.Num = reward.Num;
            usrGift.MonsterObj = monsterNum;
            usrGift.PresentType = RewardTypeEnum.MONSTER;
        }
        else if (reward.RewardType == RewardTypeEnum.TICKET)
        {
            ObjNum ticketNum = new ObjNum();
            ticketNum.Id = reward.TicketId;
            ticketNum.Num = reward.Num;
            usrGift.QuestTicketObj = ticketNum;
            usrGift.PresentType = RewardTypeEnum.TICKET;
        }

        // The same rental description is used for every reward type.
        usrGift.Description = "レンタルのおみやげです。";

        return usrGift;
    }

    /// <summary>
    /// 友情ポイントの値はユーザギフトに報酬リストに入るに作る
    /// </summary>
    /// <param name="friendPoint">友情ポイントの値</param>
    /// <returns>返却のユーザギフトオブジェクト</returns>
    public UserGift CreateUserGiftFromFriendPoint(int friendPoint)
    {
        // Zero or negative points return null, which SendGift skips.
        if (friendPoint > 0)
        {
            UserGift usrGift = new UserGift();
            usrGift.Id = GuidService.GetGUID();
            usrGift.PresentType = RewardTypeEnum.FRIEND_POINT;
            usrGift.FriendPoint = friendPoint;
            usrGift.Description = "レンタルのおみやげです。";

            return usrGift;
        }

        return null;
    }

    public UserGift CreateUserGiftFromFirstReward(RentalFirstReward reward)
    {
        UserGift usrGift = new UserGift();
        usrGift.Id = GuidService.GetGUID();

        // If reward or RewardObj is null, or the type is not DIAMOND, the gift returned holds only
        // an ID and nothing is sent.
        if (reward != null && reward.RewardObj != null)
        {
            if (reward.RewardObj.RewardType == RewardTypeEnum.DIAMOND)
            {
                usrGift.Diamond = reward.RewardObj.Num;
                usrGift.PresentType = RewardTypeEnum.DIAMOND;
                usrGift.Description = "初レンタル報酬です。";
                usrGift.SourceType = SourceTypeEnum.FRIST_REWARD_RENTAL;
                // Title carries the people count as text, e.g. 3 becomes "3".
                usrGift.Title = reward.CountPeople + "";

                this.giftBoxService.SendGift(usrGift);
            }
        }

        return usrGift;
    }
}
