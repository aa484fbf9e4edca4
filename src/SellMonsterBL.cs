/*
 * Sells a batch of the player's monsters for gold and rare medals. Submit loads the stored user,
 * and ProcessLogic prices each listed monster from its master record on a clone of that user.
 * Persist runs only on success: inside one StorageHelper transaction it writes the new balances,
 * deletes the monsters, records action and analytics logs and checks missions, then syncs data
 * after the commit. The list given to the constructor is both the one priced and the one deleted,
 * so selling another set needs a new instance.
 */
using System.Collections.Generic;

public class SellMonsterBL : IBusinessLogic
{
	/// <summary>
	/// Outcome of a sale: the updated user copy, the monsters listed for sale and the totals
	/// credited.
	/// </summary>
	public class SellMonsterResult : BusinessResult
	{
		public AppData.UserInfo UserInfoResult
		{
			get;
			set;
		}

		public List<AppData.UserMonster> ListMonsterIdSold
		{
			get;
			set;
		}

		public int GoldReceive
		{
			get;
			set;
		}

		public int MedalReceive
		{
			get;
			set;
		}
	}

	private CRUD<AppData.UserInfo> userInfoCrud;

	private CRUD<AppData.UserMonster> userMonsterCrud;

	private CRUD<AppData.MasterMonster> masterMonsterCrud;

	/// <summary>
	/// Monsters to sell, fixed at construction; Submit passes it to ProcessLogic and Persist
	/// deletes exactly these entries.
	/// </summary>
	private List<AppData.UserMonster> listMonster;

	private AchievementService achievement;

	public SellMonsterBL(List<AppData.UserMonster> listSellMonster)
	{
		userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
		userMonsterCrud = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
		listMonster = listSellMonster;
		achievement = SF.Get<AchievementService>();
		masterMonsterCrud = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>();
	}

	/// <summary>
	/// Works on a clone so the caller's user object is untouched, and nothing is saved here. Totals
	/// are sums over master records: two monsters priced 100 and 250 with medals 0 and 1 give
	/// GoldReceive 350 and MedalReceive 1.
	/// </summary>
	public SellMonsterResult ProcessLogic(AppData.UserInfo userInfo, List<AppData.UserMonster> listMonsterId)
	{
		userInfo = userInfo.MemberClone() as AppData.UserInfo;
		SellMonsterResult sellMonsterResult = new SellMonsterResult();
		sellMonsterResult.UserInfoResult = userInfo;
		// An empty or missing list fails before any lookup.
		if (userInfo == null || listMonsterId == null || listMonsterId.Count == 0)
		{
			sellMonsterResult.result = BusinessResult.FAIL;
			return sellMonsterResult;
		}
		int goldReceive = 0;
		int medalReceive = 0;
		foreach (AppData.UserMonster item in listMonsterId)
		{
			// Each monster is re-read by id from the database rather than taken from the passed
			// entry.
			AppData.UserMonster userMonster = userMonsterCrud.FindByIdFromDB(item.Id);
			if (userMonster == null)
			{
				// Ids no longer stored add nothing but still remain in ListMonsterIdSold.
				continue;
			}
			// One monster in a team or out on rental fails the whole sale, so nothing is credited
			// or deleted.
			if (userMonster.IsInTeam || userMonster.RentalStatusType != RentalStatusTypeEnum.NONE)
			{
				sellMonsterResult.result = BusinessResult.FAIL;
				return sellMonsterResult;
			}
			AppData.MasterMonster masterMonster = masterMonsterCrud.FindByIdFromDB(userMonster.MonsterId);
			goldReceive += masterMonster.Price;
			medalReceive += masterMonster.RareMedal;
		}
		sellMonsterResult.result = BusinessResult.SUCCESS;
		sellMonsterResult.ListMonsterIdSold = listMonsterId;
		// Balances change only on the clone; Persist saves it.
		userInfo.Gold += goldReceive;
		userInfo.RareMedal += medalReceive;
		sellMonsterResult.GoldReceive = goldReceive;
		sellMonsterResult.MedalReceive = medalReceive;
		return sellMonsterResult;
	}

	/// <summary>
	/// Does nothing unless ProcessLogic succeeded. Everything between Begin and Commit is one
	/// storage transaction, and the data sync runs only after the commit.
	/// </summary>
	private void Persist(SellMonsterResult result)
	{
		if (result.result != BusinessResult.SUCCESS)
		{
			return;
		}
		StorageHelper.Begin();
		userInfoCrud.Update(result.UserInfoResult);
		AppData.UserAchievementWrapper userAchievementWrapper = achievement.FindOne();
		userAchievementWrapper.TotalGoldAcquired += result.GoldReceive;
		global::GarveTec.SourceBuilder sourceBuilder = new global::GarveTec.SourceBuilder();
		IList<global::GarveTec.SourceBuilder.SourceEntity> sources = new List<global::GarveTec.SourceBuilder.SourceEntity>();
		global::GarveTec.SinkBuilder sinkBuilder = new global::GarveTec.SinkBuilder();
		IList<global::GarveTec.SinkBuilder.SinkEntity> sinks = new List<global::GarveTec.SinkBuilder.SinkEntity>();
		// For each monster, the action logs are written first, then it is deleted, then one
		// analytics sink entry with count 1 is added.
		foreach (AppData.UserMonster item in listMonster)
		{
			WritelogSellMonster(item);
			userMonsterCrud.Delete(item.Id);
			global::GarveTec.SinkBuilder.SinkEntity monsterSink = new MonsterLog(TypeLogEnum.SINK, item.MasterMonster, 1L, ActionLogType.SELL_MONSTER.ToString()).GetSink();
			sinks.Add(monsterSink);
		}
		// The gold source is always added, even for a zero total; the medal source only when
		// medals were earned.
		global::GarveTec.SourceBuilder.SourceEntity goldSource = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.GOLD, result.GoldReceive, ActionLogType.SELL_MONSTER.ToString()).GetSource();
		sources.Add(goldSource);
		if (result.MedalReceive > 0)
		{
			global::GarveTec.SourceBuilder.SourceEntity sourceEntity = new global::GarveTec.SourceBuilder.SourceEntity("medal", EntityTypeEnum.MEDAL.ToString(), result.MedalReceive, ActionLogType.SELL_MONSTER.ToString());
			sourceEntity.SetEntityName("Medal");
			sources.Add(sourceEntity);
		}
		sourceBuilder.AppendEntities(EntityUtil.MinimizeList(sources));
		sinkBuilder.AppendEntities(EntityUtil.MinimizeList(sinks));
		int goldNum = EntityUtil.NumberChange(EntityTypeEnum.GOLD, sources);
		if (goldNum > 0)
		{
			sourceBuilder.Append("gold_num", goldNum);
			// The balance passed is the one after the sale was credited, together with the amount
			// gained and the SOURCE type.
			sourceBuilder.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)(long)result.UserInfoResult.Gold, goldNum, TypeLogEnum.SOURCE));
		}
		int medalNum = EntityUtil.NumberChange(EntityTypeEnum.MEDAL, sources);
		if (medalNum > 0)
		{
			sourceBuilder.Append("medal_num", medalNum);
			sourceBuilder.Append("medal_before_balance", EntityUtil.NumberBeforeEvent((int)result.UserInfoResult.RareMedal, medalNum, TypeLogEnum.SOURCE));
		}
		Dictionary<string, object> dictionary = EntityUtil.ListDictMonsterSinkCustomParams(sinks);
		foreach (KeyValuePair<string, object> param in dictionary)
		{
			sinkBuilder.Append(param.Key, param.Value);
		}
		global::GarveTec.LANBETOLog.LogEvent(sourceBuilder);
		global::GarveTec.LANBETOLog.LogEvent(sinkBuilder);
		SF.Get<MissionService>().CheckCompleteMission(MissionConditionTypeEnum.SELL_MONSTER);
		StorageHelper.Commit();
		UserDataSyncService.SyncForLogic(DataLogicType.SELL_MONSTER);
	}

	/// <summary>
	/// Writes nothing for a monster whose MasterMonster is null. Otherwise it records a medal ADD
	/// for one monster at its master rare-medal value, then a sold entry with the monster's id,
	/// rare medal and price.
	/// </summary>
	private void WritelogSellMonster(AppData.UserMonster monster)
	{
		if (monster.MasterMonster != null)
		{
			MedalExchangeAction medalExchangeAction = new MedalExchangeAction(MedalExchangeAction.ActionType.ADD, MedalExchangeAction.SourceType.MONSTER, monster.MasterMonster.GetId(), 1, monster.MasterMonster.RareMedal);
			ActionWriter actionWriter = ActionWriter.InitWithAction(medalExchangeAction);
			actionWriter.Write();
			MonsterSoldAction monsterSoldAction = new MonsterSoldAction(monster.Id, monster.MasterMonster.GetId(), monster.MasterMonster.RareMedal, monster.MasterMonster.Price);
			ActionWriter soldActionWriter = ActionWriter.InitWithAction(monsterSoldAction);
			soldActionWriter.Write();
		}
	}

	/// <summary>
	/// The same constructor list is priced and, on success, deleted.
	/// </summary>
	public BusinessResult Submit()
	{
		SellMonsterResult sellMonsterResult = ProcessLogic(userInfoCrud.FindOneFromDB(), listMonster);
		Persist(sellMonsterResult);
		return sellMonsterResult;
	}
}
