/*
 * Records and reads PvP history for a team of exactly three monsters. Both methods build the same
 * request body: three serialized UserPvpHistory entries that share one new session id and the
 * team's summed power. InsertHistoryPvp sends the request and ignores the outcome. GetHistoryPvp
 * turns the returned history entries into UserMonster objects, pads the list to three with
 * monsters from generated temporary users, and passes it to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AppData;

public static class PvpService
{
	public static void InsertHistoryPvp(List<UserMonster> userMonsterList)
	{
		APIInsertHistoryPvp api = new APIInsertHistoryPvp();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{
		};

		api.OnErrorGUI = delegate(APIBase<Dictionary<string, object>> apiRef, string reason)
		{

		};

		// Only a three-monster team is sent. With any other count no request is made and nothing
		// happens.
		if (userMonsterList.Count == 3)
		{
			// All three entries get the same GUID and total so they stay grouped as one team. For
			// example, powers 100, 150 and 200 give sumPower 450 on each entry.
			string cardSessionId = GuidService.GetGUID();
			int sumPower = userMonsterList.Sum(s => s.MonsterPower);

			UserPvpHistory userCard1 = new UserPvpHistory(userMonsterList[0], cardSessionId, sumPower);
			UserPvpHistory userCard2 = new UserPvpHistory(userMonsterList[1], cardSessionId, sumPower);
			UserPvpHistory userCard3 = new UserPvpHistory(userMonsterList[2], cardSessionId, sumPower);

			api.Body = new Dictionary<string, object>()
			{
				{ "monster_1", userCard1.Serialize() },
				{ "monster_2", userCard2.Serialize() },
				{ "monster_3", userCard3.Serialize() },
			};

			api.Request();
		}
	}

	public static void GetHistoryPvp(List<UserMonster> userMonsterList, Action<List<UserMonster>> callBack)
	{
		APIGetHistoryPvp api = new APIGetHistoryPvp();
		api.OnComplete = delegate (Dictionary<string, object> body)
		{
			// Each element of "history_data" is cast to a dictionary, and its "user_monster"
			// sub-dictionary is deserialized into a new UserMonster.
			List<object> lstHistoryData = JsonParser.GetListDict(body, "history_data");
			List<UserMonster> lstUserHistoryMonster = new List<UserMonster>();

			foreach (var history in lstHistoryData)
			{
				Dictionary<string, object> userMonsterData = JsonParser.GetDict((Dictionary<string, object>)history, "user_monster");
				UserMonster cardHistory = new UserMonster();

				cardHistory.Deserialize(userMonsterData);
				lstUserHistoryMonster.Add(cardHistory);
			}

			// Pads the result to three. One history monster gives diffLength 2, so two temporary
			// users are generated and their FriendMonster values are appended after the real
			// entries.
			int diffLength = 3 - lstUserHistoryMonster.Count;
			List<UserInfoCommon> lstTempUser = SF.Get<StageService>().GenerateTempUser(diffLength, AttributeTypeEnum.NONE, AttributeTypeEnum.NONE);

			lstUserHistoryMonster.AddRange(lstTempUser.Select(s => s.FriendMonster));
			callBack(lstUserHistoryMonster);
		};

		// Errors are swallowed, so on failure callBack is never invoked.
		api.OnErrorGUI = delegate (APIBase<Dictionary<string, object>> apiRef, string reason)
		{
		};

		// If the list does not hold exactly three monsters, no request is sent and callBack never
		// runs.
		if (userMonsterList.Count == 3)
		{
			string cardSessionId = GuidService.GetGUID();
			int sumPower = userMonsterList.Sum(s => s.MonsterPower);

			UserPvpHistory userCard1 = new UserPvpHistory(userMonsterList[0], cardSessionId, sumPower);
			UserPvpHistory userCard2 = new UserPvpHistory(userMonsterList[1], cardSessionId, sumPower);
			UserPvpHistory userCard3 = new UserPvpHistory(userMonsterList[2], cardSessionId, sumPower);

			api.Body = new Dictionary<string, object>()
			{
				{ "monster_1", userCard1.Serialize() },
				{ "monster_2", userCard2.Serialize() },
				{ "monster_3", userCard3.Serialize() },
			};

			api.Request();
		}
	}
}
