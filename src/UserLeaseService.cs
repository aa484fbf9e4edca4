/*
 * Manages stored UserLease records, one per rental session and keyed by session id. Init resolves
 * the store and the other services through CRUDFactory and SF.Get, and the queries then filter and
 * sort what fda holds. The CreateUserLease overloads build a record from a rental session, a
 * multi-rental host record or explicit values, always in RENTAL status with zero points, no
 * rewards and IsReward false. LeaseFinish chains the steps for a new lease: it flags the monster
 * BE_RENTAL, creates the record, raises counters and writes the rental action and log event.
 * UpdateData later changes status, rewards and points, and UpdateReward marks the reward claimed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using AppData;
using MiniJSON;

public class UserLeaseService : DomainService<UserLease>
{
	private UserAchievementWrapper userAchievementWrapper;
	private AchievementService achivementService;
	private UserInfoService userInfoService;
	private CRUD<UserInfo> userInfoCrud;
	private UserMonsterService userMonsterService;
    private UserInfoCommonService userInfoCommonService;

    public UserLeaseService ()
	{
		Init ();
	}

	private void Init ()
	{
		userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo> ();
		userMonsterService = SF.Get<UserMonsterService> ();
		userInfoService = SF.Get<UserInfoService> ();
        userInfoCommonService = SF.Get<UserInfoCommonService>();
		achivementService = SF.Get<AchievementService> ();
		fda = CRUDFactory.GetCRUDByModel<UserLease> ();
	}

	/// <summary>
	/// Returns only records still in RENTAL status, ordered by MonsterReturnTime ascending; returns
	/// null when the store returns null.
	/// </summary>
	public List<UserLease> GetUserLease ()
	{
		var userLeaseList = fda.GetListAll ();
		if (userLeaseList != null) {
			var lst = userLeaseList.Where (user => {
				return user.StatusType == UserRentalStatusEnum.RENTAL;
			});

			return lst.OrderBy (user => user.MonsterReturnTime).ToList ();
		}
		return null;
	}

	/// <summary>
	/// A record qualifies if it is still in RENTAL status or its reward is unclaimed, so released
	/// but unclaimed leases are included.
	/// </summary>
	public List<UserLease> GetUserLeaseNotReward ()
	{
		var userLeaseList = fda.GetListAll ();
		if (userLeaseList != null) {
			var lst = userLeaseList.Where (user => {
				return user.StatusType == UserRentalStatusEnum.RENTAL || user.IsReward == false;
			});
			return lst.OrderBy (user => user.MonsterReturnTime).ToList ();
		}

		return null;
	}

	/// <summary>
	/// Unlike the other queries, this never returns null: with no stored data the result is an
	/// empty list.
	/// </summary>
	public List<UserLease> GetUserLeaseRelease ()
	{
		List<UserLease> userLeaseList = fda.GetListAll ();
		List<UserLease> lstRelease = new List<UserLease> ();
		if (userLeaseList != null) {
            var oldList = userLeaseList.Where(user => user.IsReward == false);
            oldList = oldList.OrderBy(user => user.MonsterReturnTime).ToList();
            if (oldList != null && oldList.Count() > 0)
            {
                foreach (UserLease ul in oldList)
                {
                    // A lease is kept only while its monster still exists in UserMonsterService;
                    // unclaimed leases whose monster is gone are dropped.
                    if (SF.Get<UserMonsterService>().FindById(ul.UserMonsterId) != null)
                    {
                        lstRelease.Add(ul);
                    }
                }
            }
		}
		return lstRelease;
	}

	/// <summary>
	/// This overload does not set ReleaseDate, unlike the other two.
	/// </summary>
	public void CreateUserLease (SessionRental.Rental rentalObj)
	{
		var userLease = new UserLease ();
		userLease.Id = rentalObj.UuidSession;
		userLease.UserRentId = rentalObj.UserRentalId;
		userLease.CreateDate = rentalObj.CreatedDate;
		userLease.RewardList = new List<UserLease.Reward> ();
		userLease.RentalPoint = 0;
		userLease.StatusType = UserRentalStatusEnum.RENTAL;
		userLease.UserMonsterId = rentalObj.Id;
		userLease.MonsterObj = rentalObj.MonsterObj;
		userLease.RentalDate = rentalObj.RentalDate;
		userLease.IsReward = false;

		fda.Insert (userLease);
	}

	public void CreateUserLease (MultiRentalService.HostInfo info)
	{
		var userLease = new UserLease ();
		userLease.Id = info.SessionId;
		userLease.UserRentId = info.ClientInfoObj.Id;
		userLease.CreateDate = info.rental_at;
		userLease.RewardList = new List<UserLease.Reward> ();
		userLease.RentalPoint = 0;
		userLease.StatusType = UserRentalStatusEnum.RENTAL;
		userLease.UserMonsterId = info.UserMonsterObj.Id;
		userLease.MonsterObj = info.UserMonsterObj;
		userLease.RentalDate = info.rental_at;
		userLease.ReleaseDate = info.release_at;
		userLease.IsReward = false;

		fda.Insert (userLease);
	}

	public void CreateUserLease (UserMonster userMonster, string sessionId, long rentalTime, long leaseTime, string userRentalId)
	{
		// The session id is the record key, so a second call for the same session inserts nothing
		// and leaves the first record as it was. The other two overloads insert without this
		// check.
		UserLease userLease = fda.FindById (sessionId);
		if (userLease == null) {
			userLease = new UserLease ();
			userLease.Id = sessionId;
			userLease.UserRentId = userRentalId;
			userLease.CreateDate = rentalTime;
			userLease.RewardList = new List<UserLease.Reward> ();
			userLease.RentalPoint = 0;
			userLease.StatusType = UserRentalStatusEnum.RENTAL;
			userLease.UserMonsterId = userMonster.Id;
			userLease.MonsterObj = userMonster;
			userLease.RentalDate = rentalTime;
			userLease.ReleaseDate = leaseTime;
			userLease.IsReward = false;

			fda.Insert (userLease);
		}
	}

	public UserLease CreateTempUserLeaseFromSyn (Dictionary<string, object> data)
	{
		var userLease = new UserLease ();
		userLease.ParseObject (data);
		return userLease;
	}

	public UserLease UpdateData (UserLease lease, UserRentalStatusEnum type)
	{
		// Expects the record to exist already; only rewards, points and status are copied from
		// lease, other fields keep their stored values.
		UserLease stored = fda.FindById (lease.Id);

		stored.RewardList = lease.RewardList;
		stored.RentalPoint = lease.RentalPoint;
		stored.StatusType = type;
		if (type == UserRentalStatusEnum.RELEASE) {
			// Only the RELEASE transition stamps the return time, which the list queries sort by.
			stored.MonsterReturnTime = TimeHelper.CurrentTimeStamp ();
		}

		fda.Update (stored);
		return stored;
	}

    public void UpdateReward(string userLeaseID)
    {
        var userLease =  FindById(userLeaseID);

        // Marks the reward claimed at most once; an unknown id or an already claimed lease is left
        // untouched.
        if(userLease !=null && userLease.IsReward ==false){
            userLease.IsReward = true;
            fda.Update(userLease);
        }
    }

	public void LeaseFinish (UserMonster userMonster, string sessionId, long rentalTime, long leaseTime, string userRentalId)
	{
		try {
			userAchievementWrapper = achivementService.FindOne ();
            var userInfo = userInfoCrud.FindOne();
            Dictionary<int, string> dimensions = new Dictionary<int, string>();
            dimensions.Add(GADefine.CustomDimemsions.USER_RANK, GADefine.Format.Rank(userInfo.Rank));
			// The order of steps is: monster flagged BE_RENTAL, lease record created, current
			// rental count incremented, achievement counter raised, then the action and log
			// written.
			userMonsterService.UpdateRentalStatus (userMonster.GetId (), RentalStatusTypeEnum.BE_RENTAL);

			//tạo userLease;
			CreateUserLease (userMonster, sessionId, rentalTime, leaseTime, userRentalId);

            userInfoService.IncrementCurrentRental ();

			userAchievementWrapper.TotalBeRetal++;

			if (userMonster != null) {
				string action_userMonsterId = userMonster.GetId ();
				string action_monsterId = string.Empty;
				string action_monsterName = string.Empty;
				action_monsterId = userMonster.MonsterId;
				action_monsterName = userMonster.MasterMonster.Title;

				// The action's second argument, like the "user_lease" log field, carries the local
				// user's id.
				var rentalSessionAction = new RentalAction (sessionId, userInfo.Id, userRentalId, action_userMonsterId, action_monsterId, action_monsterName, rentalTime);
				var actionWriter = ActionWriter.InitWithAction (rentalSessionAction);
				actionWriter.Write ();

				GarveTec.LANBETOLogBuilder logBuilder = new GarveTec.LANBETOLogBuilder ();
				logBuilder.SetName ("RENTAL_ACTION")
				.Append ("session_id", sessionId)
				.Append ("user_lease", userInfo.Id)
				.Append ("user_rental", userRentalId)
				.Append ("user_monster_id", action_userMonsterId)
				.Append ("monster_id", action_monsterId)
				.Append ("monster_name", action_monsterName)
				.Append ("session_time", rentalTime);
				GarveTec.LANBETOLog.LogEvent (logBuilder);
			}
		} catch (Exception e) {
			// Any exception is only logged, so steps completed before the failure stay done and
			// later ones are skipped.
			Debug.LogError ("~~~~~" + e.Message);
		}
	}

	public void DeleteAllData (Action callBack = null)
	{
		List<UserLease> lstData = fda.GetListAll ();
		if (lstData != null && lstData.Count > 0) {
			for (int i = 0; i < lstData.Count; i++) {
				// Each record is removed by Id; the callback runs even when nothing was stored.
				fda.Delete (lstData [i].Id);
			}
		}
		if (callBack != null) {
			callBack.Invoke ();
		}
	}

}
