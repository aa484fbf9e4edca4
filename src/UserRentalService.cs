/*
 * Manages stored UserRental records, keyed by session id, and applies quest rewards to the active
 * one. The CreateUserRental overloads build a RENTAL-status record from a rental session, a
 * multi-rental client record or explicit values, and UpdateUserRental changes status.
 * SetRewardFromQuest merges rewards into the matching active record, saves it, then forwards them
 * to RentalService through Loom.QueueOnMainThread. TimeReturn supplies the remaining-minutes check
 * that gates this merge. DeleteAllData removes the linked user monsters along with the records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using AppData;
using MiniJSON;

public class UserRentalService : DomainService<UserRental>
{
	private UserAchievementWrapper userAchievementWrapper;
	private AchievementService achivementService;
	private CRUD<UserInfo> userInfoCrud;
	private UserMonsterCollectionService userMonsterCollectionService;

	public UserRentalService ()
	{
		Init ();
	}

	private void Init ()
	{
		achivementService = SF.Get<AchievementService> ();
		userMonsterCollectionService = SF.Get<UserMonsterCollectionService> ();
		userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo> ();
		fda = CRUDFactory.GetCRUDByModel<UserRental> ();
	}

	public void CreateUserRental (SessionRental.Rental rentalObj)
	{
		var userRental = new UserRental ();
		userRental.Id = rentalObj.UuidSession;
		userRental.UserLeaseId = rentalObj.UserLeaseId;
		userRental.UserMonsterId = rentalObj.Id;
		userRental.MonsterObj = rentalObj.MonsterObj;

		userRental.CreateDate = rentalObj.CreatedDate;
		userRental.RewardList = new List<UserRental.RentalReward> ();
		userRental.StatusType = UserRentalStatusEnum.RENTAL;
		userRental.RentalDate = rentalObj.RentalDate;

		fda.Insert (userRental);
	}

	public void CreateUserRental (MultiRentalService.ClientInfo info)
	{
		var userRental = new UserRental ();
		userRental.Id = info.SessionId;
		userRental.UserLeaseId = info.HostInfoObj.Id;
        userRental.UserMonsterId = info.UserMonsterObj.Id;
        // The client's monster is converted with RentalHelper.ConvertUserMonster before being
        // embedded; the other overloads store the given object directly.
        userRental.MonsterObj = RentalHelper.ConvertUserMonster (info.UserMonsterObj);

		userRental.CreateDate = info.rental_at;
		userRental.RewardList = new List<UserRental.RentalReward> ();
		userRental.StatusType = UserRentalStatusEnum.RENTAL;
		userRental.RentalDate = info.rental_at;
		userRental.ReleaseDate = info.release_at;

		fda.Insert (userRental);
	}

	public void CreateUserRental (UserMonster userMonster, string sessionId, long rentalTime, long leaseTime, string userLeaseId)
	{
		// The session id is the record key, so a repeat call for the same session inserts nothing.
		UserRental userRental = fda.FindById (sessionId);
		if (userRental == null) {
			userRental = new UserRental ();
			userRental.Id = sessionId;
			userRental.UserLeaseId = userLeaseId;
			userRental.UserMonsterId = userMonster.Id;
			userRental.MonsterObj = userMonster;

			userRental.CreateDate = rentalTime;
			userRental.RewardList = new List<UserRental.RentalReward> ();
			userRental.StatusType = UserRentalStatusEnum.RENTAL;
			userRental.RentalDate = rentalTime;
			userRental.ReleaseDate = leaseTime;

			fda.Insert (userRental);
		}
	}

	public static UserRental CreateTempUserLeaseFromSyn (Dictionary<string, object> data)
	{
		var userRental = new UserRental ();
		userRental.ParseObject (data);
		return userRental;
	}

	/// <summary>
	/// Unknown ids are ignored; only RELEASE stamps MonsterReturnTime.
	/// </summary>
	public void UpdateUserRental (string uuid, UserRentalStatusEnum type)
	{
		UserRental userRental = fda.FindById (uuid);
		if (userRental != null) {
			userRental.StatusType = type;
			if (type == UserRentalStatusEnum.RELEASE) {
				userRental.MonsterReturnTime = TimeHelper.CurrentTimeStamp ();
			}

			fda.Update (userRental);
		}
	}

	public void SetRewardFromQuest (string userMonsterId, int rentalPoint, List<UserRental.RentalReward> rewardList)
	{
		var lst = fda.GetListAll ();
		UserRental temp = null;
		if (lst != null) {
			// Matches on either the stored UserMonsterId or the embedded monster's Id, and takes
			// the first RENTAL record found.
			var rental = lst.Where (user => {
				return (user.UserMonsterId == userMonsterId || user.MonsterObj.Id == userMonsterId) && user.StatusType == UserRentalStatusEnum.RENTAL;
			});
			temp = rental.FirstOrDefault ();
			if (temp != null) {
				// Nothing is recorded or sent once the remaining rental time is zero or less.
				if (TimeReturn (temp) > 0) {
					// Points only accumulate; zero or negative values are ignored.
					if (rentalPoint > 0) {
						temp.RentalPoint += rentalPoint;
					} 

					if (temp.RewardList == null || temp.RewardList.Count == 0) {
						// With no stored rewards, the incoming list is stored as is.
						temp.RewardList = rewardList;
					} else {
						var test = rewardList.Any ();
						if (test) {
							// Rewards are replaced per type. Stored [A1, B1] merged with incoming
							// [B2, C1] gives [A1, B2, C1]: type B's stored entries are removed
							// before the incoming B entries are added, and type A is kept.
							var group = rewardList.GroupBy (s => s.RentalRewardType);
							foreach (var reward in group) {
								temp.RewardList.RemoveAll (s => s.RentalRewardType == reward.Key);
								temp.RewardList.AddRange (reward);
							}
						}
					}
					fda.Update (temp);

					var passObj = new RewardFromQuest ();
					passObj.SessionId = temp.Id;
					passObj.RewardList = temp.RewardList;
					passObj.RentalPoint = temp.RentalPoint;
					// Call service
					if (passObj != null) {
						// The server call goes through Loom.QueueOnMainThread instead of running
						// on the calling thread; the local update above is already saved by then.
						Loom.QueueOnMainThread (() => {
							SF.Get<RentalService> ().SetRewardFromQuest (passObj, OnSetRewardComplete);
						});
					}
				}
			}
		}
	}


	/// <summary>
	/// The RentalService result is not inspected; the local record is already saved whatever it
	/// reports.
	/// </summary>
	private void OnSetRewardComplete (RentalService.RentalServiceResult result)
	{
	}

	/// <summary>
	/// Remaining rental time
	/// </summary>
	/// <param name="userRental"></param>
	/// <returns>minutes</returns>
	public int TimeReturn (UserRental userRental)
	{
		// minutes
		int mins = 0;
		if (userRental == null) {
			return 0;
		}
		var masterAppSettings = CRUDFactory.GetCRUDByModel<MasterAppSetting> ();
		var setting = masterAppSettings.FindOne ();
		// RentalExpireTime is in seconds while RentalDate is in milliseconds, hence the * 1000.
		// For RentalDate 1,000,000 and 3600 seconds, the deadline is 1,000,000 + 3,600,000 =
		// 4,600,000 ms.
		var rentalTimeInSeconds = setting.RentalExpireTime;
		long timeRent = userRental.RentalDate + rentalTimeInSeconds * 1000; //milisode

		mins = TimeHelper.RemainFullMinutesRental(timeRent);
        
		return mins;
	}

	public void RentalFinish (UserMonster userMonster, string sessionId, long rentalTime, long leaseTime, string userLeaseId)
	{
		try {
			userAchievementWrapper = achivementService.FindOne ();
			var userInfo = userInfoCrud.FindOne ();
            Dictionary<int, string> dimensions = new Dictionary<int, string>();
            dimensions.Add(GADefine.CustomDimemsions.USER_RANK, GADefine.Format.Rank(userInfo.Rank));
            //tạo userRental;
            CreateUserRental (userMonster, sessionId, rentalTime, leaseTime, userLeaseId);

			//Save To GalleryMonster;
			if (userMonster != null) {
				// Records the monster's MonsterId in the collection; skipped when no monster is
				// given.
				userMonsterCollectionService.Save (userMonster.MonsterId, 2);
			}

			userAchievementWrapper.TotalRetal++;
		} catch (Exception e) {
			// Exceptions are only logged, so steps already done stay done and later ones are
			// skipped.
			Debug.LogError ("~~~~~" + e.Message);
		}
	}

	public void DeleteAllData (Action callBack = null)
	{
		List<UserRental> lstData = fda.GetListAll ();
		if (lstData != null && lstData.Count > 0) {
			for (int i = 0; i < lstData.Count; i++) {
				// When it still exists, each rental's monster is deleted through
				// UserMonsterService before the rental record itself. The callback runs even with
				// no data.
				UserMonster userMonster = SF.Get<UserMonsterService> ().FindById (lstData [i].UserMonsterId);
				if (userMonster != null) {
					SF.Get<UserMonsterService> ().DeleteUserMonster (userMonster.Id);
				}
				fda.Delete (lstData [i].Id);
			}
		}
		if (callBack != null) {
			callBack.Invoke ();
		}
	}

	public void CheckUserRental ()
	{
		var userRentalItem = SF.Get<RentalService> ().GetUserRetalIsRental ();
		// Repairs a mismatch: the active rental's embedded monster Id is set to the record's
		// UserMonsterId and saved. This keeps aligned the two ids that SetRewardFromQuest matches
		// on.
		if (userRentalItem != null && userRentalItem.MonsterObj != null && !userRentalItem.UserMonsterId.Equals (userRentalItem.MonsterObj.Id)) {
			userRentalItem.MonsterObj.Id = userRentalItem.UserMonsterId;
			fda.Update (userRentalItem);
		}
	}

	/// <summary>
	/// This is the payload sent to RentalService. ToDict and ParseObject use the same keys
	/// (session_id, reward_list and rental_point), so a serialized object reads back into the same
	/// fields.
	/// </summary>
	public class RewardFromQuest
	{
		public RewardFromQuest ()
		{
		}

		public string SessionId { set; get; }

		public List<UserRental.RentalReward> RewardList { set; get; }

		public int RentalPoint { set; get; }

		public string Serialize ()
		{
			return MiniJSON.Json.Serialize (ToDict ());
		}

		public Dictionary<string, object> ToDict ()
		{
			Dictionary<string, object> data = new Dictionary<string, object> ();
			data.Add ("session_id", SessionId);
			List<object> listData = new List<object> ();
			// RewardList must be non-null here, or serialization throws.
			foreach (var reward in RewardList) {
				listData.Add (reward.ToDict ());
			}
			data.Add ("reward_list", listData);
			data.Add ("rental_point", RentalPoint);
			return data;
		}

		public void Deserialize (Dictionary<string, object> dict)
		{
			this.ParseObject (dict);
		}

		public void Deserialize (string json)
		{
			Dictionary<string, object> dict = Json.Deserialize (json) as Dictionary<string, object>;
			// JSON that does not parse to an object leaves every field unchanged.
			if (dict != null) {
				this.ParseObject (dict);
			}
		}

		public void ParseObject (Dictionary<string, object> data)
		{
			if (data != null) {
				SessionId = JsonParser.GetString (data, "session_id");
				RewardList = UserRental.RentalReward.ParseList (JsonParser.GetListDict (data, "reward_list"));
				RentalPoint = JsonParser.GetInt (data, "rental_point");
			}
		}
	}
}
