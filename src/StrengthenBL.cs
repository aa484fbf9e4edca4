/*
 * Strengthens one monster by consuming material monsters. Materials add experience and gold cost,
 * and same-family materials raise the over-limit level; the monster may then level up and unlock
 * skills. Submit sets the CRUD handles, and ProcessLogic validates the materials and builds an
 * unsaved preview on a clone. ProcessBigSuccess may roll a bonus multiplier and rerun the preview,
 * and Persist charges gold, deletes the materials, saves the monster and updates collections,
 * missions and logs in one transaction. MonsterLevelUp serves both the preview (isSubmit false)
 * and a direct path that reloads and saves the stored monster itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class StrengthenBL : MonsterService
{
	/// <summary>
	/// Carries both the preview and what Persist needs: the monster before and after, the consumed
	/// materials, experience, gold cost and any bonus roll.
	/// </summary>
	public class StrengthenBLResult : BusinessResult
	{
		private List<AppData.MasterSkill> _masterSkillUnlock;

		public List<string> SkillUnlock = new List<string>();

		public AppData.UserMonster UserBusinessResult
		{
			get;
			set;
		}

		public AppData.UserMonster OldDataMainMonster
		{
			get;
			set;
		}

		public List<AppData.UserMonster> UserMonsterMaterial
		{
			get;
			set;
		}

		public long TotalExpCollect
		{
			get;
			set;
		}

		public int GoldCost
		{
			get;
			set;
		}

		public long OverExp
		{
			get;
			set;
		}

		public StrengthenTypeEnum StrengthenType
		{
			get;
			set;
		}

		public bool IsNewbieBonus
		{
			get;
			set;
		}

		/// <summary>
		/// Resolved on first read and cached, so ids added to SkillUnlock afterwards are not
		/// reflected. Each id is looked up with FindById and added as returned, one entry per id in
		/// order.
		/// </summary>
		public List<AppData.MasterSkill> MasterSkillUnlock
		{
			get
			{
				if (_masterSkillUnlock != null)
				{
					return _masterSkillUnlock;
				}
				_masterSkillUnlock = new List<AppData.MasterSkill>();
				CRUD<AppData.MasterSkill> cRUDByModel = CRUDFactory.GetCRUDByModel<AppData.MasterSkill>();
				if (cRUDByModel != null && SkillUnlock != null && SkillUnlock.Count > 0)
				{
					for (int i = 0; i < SkillUnlock.Count; i++)
					{
						_masterSkillUnlock.Add(cRUDByModel.FindById(SkillUnlock[i]));
					}
				}
				return _masterSkillUnlock;
			}
		}
	}

	private CRUD<AppData.UserInfo> crudUserInfo;

	/// <summary>
	/// Over-limit cap; ProcessLogic clamps to it.
	/// </summary>
	public static readonly ushort LIMIT_OVERLIMIT = 99;

	private AppData.UserMonster strengthenMonster;

	private List<AppData.UserMonster> eatMonsters;

	/// <summary>
	/// When true, ProcessLogic sets the gold cost to zero.
	/// </summary>
	private bool _isPushMission;

	/// <summary>
	/// Leaves strengthenMonster and eatMonsters unset; ProcessLogic and Persist rely on the fields
	/// set by the other constructor.
	/// </summary>
	public StrengthenBL()
	{
	}

	public StrengthenBL(AppData.UserMonster strengthenMonster, List<AppData.UserMonster> eatMonsters, bool isPushmission = false)
	{
		this.strengthenMonster = strengthenMonster;
		// Distinct drops repeated entries by the type's equality, so a repeated entry is counted
		// once.
		this.eatMonsters = eatMonsters.Distinct().ToList();
		_isPushMission = isPushmission;
	}

	/// <summary>
	/// Builds the result without saving, and relies on crud having been set, which Submit does.
	/// Each material check that fails sets an error code and message and returns at once.
	/// </summary>
	public StrengthenBLResult ProcessLogic()
	{
		StrengthenBLResult strengthenBLResult = new StrengthenBLResult();
		// The main monster is reloaded and cloned so the preview changes below stay off the stored
		// record.
		AppData.UserMonster userMonster = crud.FindByIdFromDB(strengthenMonster.Id).MonsterClone;
		if (userMonster.UnlockSkillList != null)
		{
			// Copies the skill list so skills appended during the preview go to a new list rather
			// than one the clone may share.
			userMonster.UnlockSkillList = new List<string>(userMonster.UnlockSkillList);
		}
		strengthenBLResult.UserMonsterMaterial = eatMonsters;
		long totalExp = 0L;
		int goldCost = 0;
		// Materials are grouped by MonsterId because the rarity surcharge is added once per group,
		// not per material.
		foreach (IGrouping<string, AppData.UserMonster> monsterGroup in eatMonsters.GroupBy((AppData.UserMonster m) => m.MonsterId).ToList())
		{
			foreach (AppData.UserMonster eatMonster in monsterGroup)
			{
				AppData.UserMonster material = crud.FindByIdFromDB(eatMonster.Id);
				if (material == null)
				{
					continue;
				}
				// Using the main monster as its own material is rejected.
				if (material.Id == userMonster.Id)
				{
					strengthenBLResult.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
					strengthenBLResult.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
					return strengthenBLResult;
				}
				if (material.IsInTeam)
				{
					strengthenBLResult.errorCode = BusinessResult.ERROR_CODE_IS_IN_TEAM;
					strengthenBLResult.errorMessage = BusinessResult.ERROR_MESSAGE_IS_IN_TEAM;
					return strengthenBLResult;
				}
				if (material.RentalStatusType != RentalStatusTypeEnum.NONE)
				{
					strengthenBLResult.errorCode = BusinessResult.ERROR_CODE_IN_RENTAL;
					strengthenBLResult.errorMessage = BusinessResult.ERROR_MESSAGE_IN_RENTAL;
					return strengthenBLResult;
				}
				if (material.IsFavourite)
				{
					strengthenBLResult.errorCode = BusinessResult.ERROR_CODE_IS_IN_LOCK;
					strengthenBLResult.errorMessage = BusinessResult.ERROR_MESSAGE_IS_IN_LOCK;
					return strengthenBLResult;
				}
				AppData.MasterMonster masterMonster = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().FindByIdFromDB(material.MonsterId);
				// Only same-family materials raise over-limit, each by its own over-limit plus
				// one, capped at LIMIT_OVERLIMIT. At 97, a material at 3 adds 4 for 101, which is
				// clamped to 99; once at 99, nothing more is added.
				if (masterMonster.FamiyId == userMonster.MasterMonster.FamiyId && userMonster.OverLimitLevel < LIMIT_OVERLIMIT)
				{
					userMonster.OverLimitLevel += (ushort)(material.OverLimitLevel + 1);
					if (userMonster.OverLimitLevel > LIMIT_OVERLIMIT)
					{
						userMonster.OverLimitLevel = LIMIT_OVERLIMIT;
					}
				}
				// Experience is the master Exp times the material's level, times 1.5 when
				// attributes match: Exp 100, level 5 and a match give 750, truncated to a whole
				// number.
				float attributeRate = (masterMonster.AttributeType == userMonster.AttributeType) ? 1.5f : 1f;
				totalExp += (long)((float)masterMonster.Exp * (float)material.Level * attributeRate);
				// Cost per material scales with the main monster's level, not the material's: at
				// level 10, each material costs 2000.
				goldCost += 200 * userMonster.Level;
			}
			AppData.UserMonster firstOfGroup = monsterGroup.FirstOrDefault();
			if (firstOfGroup != null)
			{
				// Adds the rarity surcharge once per group: three same-id materials at level 10
				// with RarityConstant 500 cost 3 × 2000 + 500 = 6500.
				goldCost += firstOfGroup.MasterMonster.RarityConstant;
			}
		}
		if (_isPushMission)
		{
			goldCost = 0;
		}
		strengthenBLResult.IsNewbieBonus = false;
		AppData.MasterAppSetting masterAppSetting = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting>().FindOne();
		if (masterAppSetting != null && masterAppSetting.IsNewbieBonus)
		{
			strengthenBLResult.IsNewbieBonus = true;
			// BonusExpStrengthen is a percentage: 150 turns 1000 exp into 1500.
			totalExp = (long)((float)totalExp * (masterAppSetting.BonusExpStrengthen / 100f));
		}
		strengthenBLResult.OldDataMainMonster = strengthenMonster;
		// Preview only: the clone is levelled in memory, and the skills it would unlock are
		// collected.
		StrengthenBLResult previewResult = MonsterLevelUp(userMonster, totalExp, isSubmit: false);
		strengthenBLResult.SkillUnlock = previewResult.SkillUnlock;
		// Stores the full experience gained, replacing the leftover value that MonsterLevelUp
		// reports.
		strengthenBLResult.TotalExpCollect = totalExp;
		strengthenBLResult.UserBusinessResult = previewResult.UserBusinessResult;
		strengthenBLResult.GoldCost = goldCost;
		crudUserInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
		AppData.UserInfo userInfo = crudUserInfo.FindOne();
		// Gold is checked against the user read with FindOne here, while Persist re-reads it with
		// FindOneFromDB before charging.
		if ((long)userInfo.Gold < strengthenBLResult.GoldCost)
		{
			strengthenBLResult.result = BusinessResult.FAIL;
			strengthenBLResult.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD;
			strengthenBLResult.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD;
			return strengthenBLResult;
		}
		strengthenBLResult.result = BusinessResult.SUCCESS;
		return strengthenBLResult;
	}

	/// <summary>
	/// Spends totalExp level by level until it runs out or the monster reaches MaxLevel, collecting
	/// each active skill whose level equals a newly reached level. With isSubmit, the monster is
	/// reloaded by Id and saved with mission checks in its own transaction; otherwise the passed
	/// object is changed in place. The starting level is taken from the passed object before any
	/// reload.
	/// </summary>
	public StrengthenBLResult MonsterLevelUp(AppData.UserMonster monster, long totalExp, bool isSubmit = true)
	{
		int level = monster.Level;
		StrengthenBLResult strengthenBLResult = new StrengthenBLResult();
		if (isSubmit)
		{
			monster = crud.FindByIdFromDB(monster.Id);
		}
		List<string> unlockedSkills = new List<string>();
		bool isLevelUp = false;
		while (totalExp > 0)
		{
			// At max level the leftover is reported as OverExp and not applied.
			if (monster.Level == monster.MaxLevel)
			{
				strengthenBLResult.OverExp = totalExp;
				break;
			}
			// Exp smaller than the gap to the next level is added to current Exp and ends the
			// loop; otherwise the gap is consumed, Exp resets to zero and the level rises.
			if (totalExp < monster.ExpLeftForNextLevel)
			{
				monster.Exp += totalExp;
				break;
			}
			totalExp -= monster.ExpLeftForNextLevel;
			monster.Exp = 0L;
			monster.Level++;
			isLevelUp = true;
			List<string> collection = (from s in monster.MasterMonster.ActiveSkillList
				where s.Level == monster.Level
				select s.SkillId).ToList();
			unlockedSkills.AddRange(collection);
		}
		if (monster.UnlockSkillList == null)
		{
			monster.UnlockSkillList = new List<string>();
		}
		monster.UnlockSkillList.AddRange(unlockedSkills);
		// Family skills unlock only when this call raised the level to MaxLevel on a monster with
		// at least one rebirth and awakening. Every family skill at or below the Awake value is
		// added in level order, so Awake 2 adds family skills of levels 1 and 2.
		if (monster.Level != level && monster.Level == monster.MaxLevel && monster.RebirthTime > 0 && monster.Awake > 0 && monster.MasterMonster != null && monster.MasterMonster.MasterMonsterFamily != null && monster.MasterMonster.MasterMonsterFamily.ActiveSkillList != null && monster.MasterMonster.MasterMonsterFamily.ActiveSkillList.Count > 0)
		{
			if (monster.UnlockSkillList == null)
			{
				monster.UnlockSkillList = new List<string>();
			}
			List<string> familySkills = (from s in monster.MasterMonster.MasterMonsterFamily.ActiveSkillList
				where s.Level <= monster.Awake
				orderby s.Level
				select s.SkillId).ToList();
			if (familySkills != null && familySkills.Count > 0)
			{
				monster.UnlockSkillList.AddRange(familySkills);
				unlockedSkills.AddRange(familySkills);
			}
		}
		strengthenBLResult.SkillUnlock = unlockedSkills;
		// This is the value of totalExp when the loop stopped, not the amount given.
		strengthenBLResult.TotalExpCollect = totalExp;
		strengthenBLResult.UserBusinessResult = monster;
		strengthenBLResult.result = BusinessResult.SUCCESS;
		if (isSubmit)
		{
			StorageHelper.Begin();
			crud.Update(strengthenBLResult.UserBusinessResult);
			MissionService missionService = SF.Get<MissionService>();
			missionService.CheckCompleteMission(monster);
			if (isLevelUp && strengthenBLResult.UserBusinessResult.IsMaxLevel)
			{
				SF.Get<ChallengeMissionService>().CheckMaxLevelMonster(strengthenBLResult.UserBusinessResult);
			}
			StorageHelper.Commit();
		}
		return strengthenBLResult;
	}

	/// <summary>
	/// Adds up the weights in turn against a draw from 1 to totalRate - 1 (Random.Next excludes its
	/// upper bound) and returns the first key whose running sum reaches the draw, or NONE past all
	/// weights. With weights 10 and 5, draws 1–10 give the first key, 11–15 the second and higher
	/// draws NONE; dictionary enumeration order decides which key is tested first.
	/// </summary>
	private StrengthenTypeEnum ProcessRandom(Dictionary<StrengthenTypeEnum, int> elements, int totalRate = 100)
	{
		Random random = new Random();
		int draw = random.Next(1, totalRate);
		int rateSum = 0;
		foreach (KeyValuePair<StrengthenTypeEnum, int> element in elements)
		{
			rateSum += element.Value;
			if (draw <= rateSum)
			{
				return element.Key;
			}
		}
		return StrengthenTypeEnum.NONE;
	}

	/// <summary>
	/// Rolls a bonus using the app setting rates as percentages of 100. On a hit, the experience
	/// total is scaled and the unsaved preview is rerun on the monster already held in the result;
	/// NONE leaves everything but StrengthenType as it was.
	/// </summary>
	private void ProcessBigSuccess(StrengthenBLResult result)
	{
		if (result.UserBusinessResult == null)
		{
			return;
		}
		AppData.MasterAppSetting masterAppSetting = CRUDFactory.GetCRUDByModel<AppData.MasterAppSetting>().FindOne();
		Dictionary<StrengthenTypeEnum, int> dictionary = new Dictionary<StrengthenTypeEnum, int>
		{
			{
				StrengthenTypeEnum.BIG_SUCCESS,
				(int)masterAppSetting.BigSuccessRate
			},
			{
				StrengthenTypeEnum.GREAT_SUCCESS,
				(int)masterAppSetting.GreatSuccessRate
			}
		};
		StrengthenBLResult strengthenBLResult = result;
		int totalRate = 100;
		StrengthenTypeEnum strengthenType = (strengthenBLResult.StrengthenType = ProcessRandom(dictionary, totalRate));
		switch (strengthenType)
		{
		case StrengthenTypeEnum.BIG_SUCCESS:
			// BigSuccessExp is a percentage: 200 doubles the total.
			result.TotalExpCollect = (long)((float)result.TotalExpCollect * (masterAppSetting.BigSuccessExp / 100f));
			break;
		case StrengthenTypeEnum.GREAT_SUCCESS:
			result.TotalExpCollect = (long)((float)result.TotalExpCollect * (masterAppSetting.GreatSuccessExp / 100f));
			break;
		case StrengthenTypeEnum.NONE:
			return;
		}
		StrengthenBLResult levelUpResult = MonsterLevelUp(result.UserBusinessResult, result.TotalExpCollect, isSubmit: false);
		result.SkillUnlock = levelUpResult.SkillUnlock;
		result.UserBusinessResult = levelUpResult.UserBusinessResult;
	}

	/// <summary>
	/// Runs only for a successful result. Gold is charged on a fresh database read, and all storage
	/// changes up to Commit share one transaction; analytics logging and the data sync follow the
	/// commit.
	/// </summary>
	private void Persist(StrengthenBLResult result)
	{
		if (result.result != BusinessResult.SUCCESS)
		{
			return;
		}
		StorageHelper.Begin();
		AppData.UserInfo userInfo = crudUserInfo.FindOneFromDB();
		userInfo.Gold -= result.GoldCost;
		crudUserInfo.Update(userInfo);
		MissionService missionService = SF.Get<MissionService>();
		// Reaching the over-limit cap in this strengthen updates the monster's collection entry;
		// otherwise the generic highest-over-limit save runs.
		if (!result.OldDataMainMonster.IsMaxLimit && result.UserBusinessResult.IsMaxLimit)
		{
			AppData.UserMonsterCollection userMonsterCollection = SF.Get<UserMonsterCollectionService>().FindById(result.UserBusinessResult.MasterMonster.Id);
			if (userMonsterCollection != null)
			{
				// The first capped monster of this collection entry triggers the over-limit
				// mission, plus a guild notice when the family count is zero; that count is read
				// before this entry's update below is saved.
				if (userMonsterCollection.OverLimitMaxTimes == 0)
				{
					missionService.CheckCompleteMission(MissionConditionTypeEnum.MONSTER_OVERLIMIT_N);
					int numOverlimitByFamily = SF.Get<UserMonsterCollectionService>().GetNumOverlimitByFamily(result.UserBusinessResult.MasterMonster.FamiyId);
					if (numOverlimitByFamily == 0)
					{
						SF.Get<GuildService>().NotifyLimitMonster(result.UserBusinessResult.MasterMonster.Title);
					}
				}
				userMonsterCollection.OverLimitMaxTimes++;
				if (userMonsterCollection.HighestOverLimit != 99)
				{
					userMonsterCollection.HighestOverLimit = 99;
				}
				// The first-cap timestamp is kept once set.
				if (userMonsterCollection.FirstTimeLimit <= 0)
				{
					userMonsterCollection.FirstTimeLimit = TimeHelper.CurrentTimeStamp();
				}
				CRUDFactory.GetCRUDByModel<AppData.UserMonsterCollection>().Update(userMonsterCollection);
			}
		}
		else
		{
			SF.Get<UserMonsterCollectionService>().SaveHighestOverLimit(result.UserBusinessResult);
		}
		// Collection rewards are checked only when over-limit actually changed.
		if (result.OldDataMainMonster.OverLimitLevel != result.UserBusinessResult.OverLimitLevel)
		{
			SF.Get<CollectionRewardService>().CheckCollectionByMonster(result.UserBusinessResult);
		}
		// Materials are deleted before the upgraded main monster is saved.
		crud.DeleteList(result.UserMonsterMaterial);
		crud.Update(result.UserBusinessResult);
		missionService.CheckCompleteMission(result.UserBusinessResult);
		missionService.CompleteMonsterCondition(MissionConditionTypeEnum.STRENGTHEN_N, result.UserBusinessResult);
		if (result.OldDataMainMonster.OverLimitLevel != result.UserBusinessResult.OverLimitLevel)
		{
			missionService.CheckCompleteMission(MissionConditionTypeEnum.MONSTER_OVERLIMIT_LEVEL, null, result.UserBusinessResult.Id);
			SF.Get<ChallengeMissionService>().CheckOverlimitMonster(result.UserBusinessResult);
		}
		if (!result.OldDataMainMonster.IsMaxLevel && result.UserBusinessResult.IsMaxLevel)
		{
			SF.Get<ChallengeMissionService>().CheckMaxLevelMonster(result.UserBusinessResult);
		}
		// Runs inside the transaction; its own failures are caught, so they do not stop the
		// commit.
		WriteLogStrengthen(result);
		StorageHelper.Commit();
		global::GarveTec.SinkBuilder sinkBuilder = new global::GarveTec.SinkBuilder();
		IList<global::GarveTec.SinkBuilder.SinkEntity> list = new List<global::GarveTec.SinkBuilder.SinkEntity>();
		global::GarveTec.SinkBuilder.SinkEntity sink = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.GOLD, result.GoldCost, ActionLogType.STRENGTHEN.ToString()).GetSink();
		if (sink != null)
		{
			list.Add(sink);
		}
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		for (int i = 0; i < result.UserMonsterMaterial.Count; i++)
		{
			// Counts materials per MonsterId so each species gets one sink entry: three of one id
			// give count 3.
			RandomService.AddValueToDict(ref dictionary, result.UserMonsterMaterial[i].MonsterId, 1);
		}
		foreach (KeyValuePair<string, int> item in dictionary)
		{
			global::GarveTec.SinkBuilder.SinkEntity monsterSink = new MonsterLog(TypeLogEnum.SINK, SF.Get<MonsterService>().FindMasterMonsterById(item.Key), item.Value, ActionLogType.STRENGTHEN.ToString()).GetSink();
			list.Add(monsterSink);
		}
		sinkBuilder.AppendEntities(EntityUtil.MinimizeList(list));
		int goldSpent = EntityUtil.NumberChange(EntityTypeEnum.GOLD, list);
		if (goldSpent > 0)
		{
			// Gold spent is logged as a negative amount; the balance passed with it is the one
			// after the charge.
			sinkBuilder.Append("gold_num", 0 - goldSpent);
			sinkBuilder.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)(long)userInfo.Gold, goldSpent, TypeLogEnum.SINK));
		}
		Dictionary<string, object> customParams = EntityUtil.ListDictMonsterSinkCustomParams(list);
		foreach (KeyValuePair<string, object> param in customParams)
		{
			sinkBuilder.Append(param.Key, param.Value);
		}
		global::GarveTec.LANBETOLog.LogEvent(sinkBuilder);
		UserDataSyncService.SyncForLogic(DataLogicType.STRENG_THEN);
	}

	/// <summary>
	/// Writes the strengthen action. Only when the dimension data is not yet marked as strengthened
	/// does it set that flag and write the tutorial step to both the action log and the analytics
	/// log. Exceptions are logged by message and swallowed.
	/// </summary>
	private void WriteLogStrengthen(StrengthenBLResult result)
	{
		try
		{
			StrengthenAction strengthenAction = new StrengthenAction(strengthenMonster, result);
			ActionWriter actionWriter = ActionWriter.InitWithAction(strengthenAction);
			actionWriter.Write();
			AppData.UserDimension userDimension = SF.Get<DimensionService>().FindOne();
			if (!userDimension.IsStrengthened)
			{
				userDimension.IsStrengthened = true;
				SF.Get<DimensionService>().Update(userDimension);
				ActionWriter tutorialActionWriter = ActionWriter.InitWithAction(new TutorialAction(TutorialAction.TutorialLogPoint.TUTORIAL_MISSION_2_STEP_STRENGTHEN));
				tutorialActionWriter.Write();
				global::GarveTec.LANBETOLogBuilder lanbeToLogBuilder = new global::GarveTec.LANBETOLogBuilder();
				lanbeToLogBuilder.SetName("TUTORIAL");
				lanbeToLogBuilder.Append("tutorial_point", TutorialAction.TutorialLogPoint.TUTORIAL_MISSION_2_STEP_STRENGTHEN.ToString());
				global::GarveTec.LANBETOLog.LogEvent(lanbeToLogBuilder);
			}
		}
		catch (Exception ex)
		{
			Logger.LogMe(ex.Message);
		}
	}

	/// <summary>
	/// Sets crud and crudUserInfo, which ProcessLogic and Persist use, before running them. The
	/// bonus roll and saving happen only when ProcessLogic reports success; otherwise the unsaved
	/// result is returned as is.
	/// </summary>
	public StrengthenBLResult Submit()
	{
		crud = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
		crudUserInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
		StrengthenBLResult strengthenBLResult = ProcessLogic();
		if (strengthenBLResult.result == BusinessResult.SUCCESS)
		{
			ProcessBigSuccess(strengthenBLResult);
			Persist(strengthenBLResult);
		}
		return strengthenBLResult;
	}
}
