/*
 * Developer tools that overwrite the local player's stored values and then ask UserDataSyncService
 * to push the change. Each scalar setter clamps its input, loads the single UserInfo record
 * through fda, sets one field, updates it and syncs with CHEAT_USER_INFO; if no record is found,
 * nothing is written or synced. The material and ticket methods walk every master entry between
 * StorageHelper.Begin and Commit, create any missing user row, and write a fixed quantity.
 * CheatGoodJob instead sends its value to a server API and reports the result in a dialog.
 */
using System.Collections.Generic;
using AppData;
using BriteLix;

public class CheatDataService : DomainService<UserInfo>, BriteLix.IService
{
	/// <summary>
	/// CRUD handles assigned in Init. The master tables supply every item id, and the user tables
	/// hold the player's quantities under the same ids.
	/// </summary>
	CRUD<MasterQuestTicket> masterTicketCrud;
	CRUD<UserQuestTicket> userTicketCrud;
	CRUD<MasterMaterial> masterMaterialCrud;
	CRUD<UserMaterial> userMaterialCrud;

	public CheatDataService()
	{
		Init();
	}

	Gamerewardservice gameRewardService
	{
		get
		{
			return SF.Get<Gamerewardservice>();
		}
	}

	/// <summary>
	/// Also assigns the inherited fda handle. Every cheat method uses one of these handles, so Init
	/// must run first, and the constructor calls it.
	/// </summary>
	public void Init()
	{
		fda = CRUDFactory.GetCRUDByModel<UserInfo>();
		masterTicketCrud = CRUDFactory.GetCRUDByModel<MasterQuestTicket>();
		userTicketCrud = CRUDFactory.GetCRUDByModel<UserQuestTicket>();
		masterMaterialCrud = CRUDFactory.GetCRUDByModel<MasterMaterial>();
		userMaterialCrud = CRUDFactory.GetCRUDByModel<UserMaterial>();
	}

	public void AddMonsterWithConfig()
	{
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM);
	}

	public void AddMonsters()
	{
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CHEAT_ADD_MONSTER, null, DialogCheatAddMonster.TypeCheat.ADD_MONSTER);
	}

	public void CheatArenaMedal(int value)
	{
		// Zero and negative input both become 0, and positive input passes through unchanged. For
		// example, -5 gives 0 and 300 gives 300. The other setters repeat this rule.
		int cheatValue = 0;
		if (value > 0)
		{
			cheatValue = value;
		}
		UserInfo data = fda.FindOne();
		if (data != null)
		{
			data.ArenaMedal = cheatValue;
			fda.Update(data);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
		}
	}

	public void CheatDiamond(int value)
	{
		int cheatValue = 0;
		if (value > 0)
		{
			cheatValue = value;
		}
		UserInfo data = fda.FindOne();
		if (data != null)
		{
			// Goes through SetDiamondFree rather than assigning a property, unlike the other
			// setters.
			data.SetDiamondFree(cheatValue);
			fda.Update(data);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
		}
	}

	public void CheatFriendPoint(int value)
	{
		int cheatValue = 0;
		if (value > 0)
		{
			cheatValue = value;
		}
		UserInfo data = fda.FindOne();
		if (data != null)
		{
			data.FriendPoint = cheatValue;
			fda.Update(data);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
		}
	}

	public void CheatGold(int value)
	{
		int cheatValue = 0;
		if (value > 0)
		{
			cheatValue = value;
		}
		UserInfo data = fda.FindOne();
		if (data != null)
		{
			// The clamped int is widened to the long Gold field, so it can never exceed
			// int.MaxValue here.
			data.Gold = (long)cheatValue;
			fda.Update(data);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
		}
	}

	public void CheatHeroesChallengeMedal(int value)
	{
		int cheatValue = 0;
		if (value > 0)
		{
			cheatValue = value;
		}
		UserInfo data = fda.FindOne();
		if (data != null)
		{
			data.HeroesChallengeMedal = cheatValue;
			fda.Update(data);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
		}
	}

	public void CheatStamina(int value)
	{
		int cheatValue = 0;
		if (value > 0)
		{
			cheatValue = value;
		}
		// A second clamp caps stamina at the UI maximum after the zero floor. For example, with a
		// maximum of 999, an input of 5000 stores 999.
		if (cheatValue > GameDefine.MAX_VALUE_STAMINA_FOR_UI)
		{
			cheatValue = GameDefine.MAX_VALUE_STAMINA_FOR_UI;
		}
		UserInfo data = fda.FindOne();
		if (data != null)
		{
			data.Stamina = cheatValue;
			fda.Update(data);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
		}
	}

	public void CheatHelperPoint(int value)
	{
		int cheatValue = 0;
		if (value > 0)
		{
			cheatValue = value;
		}
		UserInfo data = fda.FindOne();
		if (data != null)
		{
			data.HelperPoint = cheatValue;
			fda.Update(data);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
		}
	}

	public void CheatGoodJob(int value)
	{
		int goodjob = 0;
		if (value > 0)
		{
			goodjob = value;
		}
		// The clamped value is sent under the key "goodjob". Local storage is not touched.
		var body = new Dictionary<string, object>()
		{
			{"goodjob", goodjob}
		};
		var api = new APICheatGoodJob(body);
		// Shows a success dialog only when the status code is exactly 200. Any other code shows
		// the fail dialog and returns.
		api.OnComplete = (string result) =>
		{
			if (api.StatusCode != 200)
			{
				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, "CHEAT FAIL", string.Empty);
				return;
			}

			SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, "CHEAT SUCCESS", string.Empty);
		};

		// Shows the fail dialog only if the status is not 200. With a 200 status this handler
		// shows nothing.
		api.OnErrorGUI = (APIBase<string> apiBase, string s) =>
		{
			if (api.StatusCode != 200)
			{
				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_MESSAGE, null, "CHEAT FAIL", string.Empty);
				return;
			}
		};
		api.Request();
	}

	public void AddMaterial()
	{
		// All per-item updates in the loop sit between Begin and Commit. The user-info sync runs
		// only after Commit.
		StorageHelper.Begin(true);
		var masters = masterMaterialCrud.GetListAll();
		foreach (var item in masters)
		{
			// The user row is looked up by the master id. A missing row is created with that id,
			// so every master material ends with a row holding 1000.
			UserMaterial userMaterial = userMaterialCrud.FindById(item.Id);
			if (userMaterial == null)
			{
				userMaterial = new UserMaterial()
				{
					Id = item.Id,
					Quantity = 0
				};
			}
			userMaterial.Quantity = 1000;
			userMaterialCrud.Update(userMaterial);
		}
		StorageHelper.Commit(true);
		UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
	}

	public void ResetMaterial()
	{
		StorageHelper.Begin(true);
		var masters = masterMaterialCrud.GetListAll();
		foreach (var item in masters)
		{
			UserMaterial userMaterial = userMaterialCrud.FindById(item.Id);
			if (userMaterial == null)
			{
				// Missing rows are created here too, so a reset leaves every master material with
				// a row at quantity 0.
				userMaterial = new UserMaterial()
				{
					Id = item.Id,
					Quantity = 0
				};
			}
			userMaterial.Quantity = 0;
			userMaterialCrud.Update(userMaterial);
		}
		StorageHelper.Commit(true);
		UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
	}

	public void AddTicket()
	{
		StorageHelper.Begin(true);
		var masters = masterTicketCrud.GetListAll();
		foreach (var item in masters)
		{
			// Reads go through TicketService, while writes go through userTicketCrud. The ticket
			// sync then runs once per master ticket inside the loop, before Commit.
			var userTicket = SF.Get<TicketService>().FindById(item.Id);
			if (userTicket == null)
			{
				userTicket = new UserQuestTicket()
				{
					Id = item.Id,
					Quantity = 0
				};
			}
			// Every ticket is set to 10 regardless of its current quantity.
			userTicket.Quantity = 10;
			userTicketCrud.Update(userTicket);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_TICKET);
		}
		StorageHelper.Commit(true);
		UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
	}

	public void ResetTicket()
	{
		StorageHelper.Begin(true);
		var masters = masterTicketCrud.GetListAll();
		foreach (var item in masters)
		{
			var userTicket = SF.Get<TicketService>().FindById(item.Id);
			if (userTicket == null)
			{
				userTicket = new UserQuestTicket()
				{
					Id = item.Id,
					Quantity = 0
				};
			}
			userTicket.Quantity = 0;
			userTicketCrud.Update(userTicket);
			UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_TICKET);
		}
		StorageHelper.Commit(true);
		UserDataSyncService.SyncForLogic(DataLogicType.CHEAT_USER_INFO);
	}
}
