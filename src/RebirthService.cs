/*
 * Validates and performs a monster rebirth, which resets a max-level monster to level 1 in
 * exchange for gold and materials. GetListMonsterRebirth and CheckRebirthCondition decide
 * eligibility. GetRebirthConfirm builds a preview: a clone with reset level, raised rebirth stats
 * and, optionally, a newly learned skill. ProcessRebirth takes such a preview, re-checks the
 * monster and rebuilds the preview from stored data. It then charges costs, saves the clone and
 * records missions and actions in one storage transaction, and only afterwards logs sink events
 * and syncs data.
 */
using System.Collections.Generic;
using AppData;
using static CommonObj;

using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using GarveTec;

public class RebirthService : DomainService<MasterRebirth>
{
	/// <summary>
	/// Upper bound for each of the four rebirth stat bonuses; GetRebirthConfirm stops incrementing
	/// a stat once it reaches this value.
	/// </summary>
	public static readonly int LIMIT_REBIRTH_VALUE = 11;

	private CRUD<UserInfo>                 userInfoCrud;
	private CRUD<UserMonster>              userMonsterCrud;
	private CRUD<UserMaterial>             userMaterialCrud;
	private CRUD<MasterSkill>              masterSkillCrud;

	public RebirthService()
	{
		this.fda = CRUDFactory.GetCRUDByModel<MasterRebirth>();
		this.userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
		this.userMonsterCrud = CRUDFactory.GetCRUDByModel<UserMonster>();
		this.userMaterialCrud = CRUDFactory.GetCRUDByModel<UserMaterial>();
		this.masterSkillCrud = CRUDFactory.GetCRUDByModel<MasterSkill>();
	}


	public List<UserMonster> GetListMonsterRebirth()
	{
		List<UserMonster> userMonsters = SF.Get<MonsterService>().GetAllUserMonster();

		// A monster qualifies only at max level, while not rented out, and when its master data
		// defines a rebirth entry.
		return userMonsters.Where(m => m.Level == m.MaxLevel
		                               && m.RentalStatusType == RentalStatusTypeEnum.NONE
		                               && m.MasterMonster.MasterRebirth != null).ToList();
	}

	public UserMonster GetMonsterInfo(string monsterId)
	{
		return SF.Get<MonsterService>().GetUserMonsterById(monsterId, false);
	}

	/// <summary>
	/// Runs the checks in a fixed order and returns at the first one that fails, so the reported
	/// error is the earliest failing rule: monster type, then rental, then level, then materials,
	/// then gold.
	/// </summary>
	public virtual RebirthResult CheckRebirthCondition(string userMonsterId)
	{
		RebirthResult result = new RebirthResult();
		
		UserInfo userInfo = userInfoCrud.FindOne();
		UserMonster userMonster = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId, false);
		
		// A missing monster or user info is the only case here that sets result to FAIL; the other
		// branches set only an error code and message.
		if (userMonster == null || userInfo == null)
		{
			result.result = BusinessResult.FAIL;
			return result;
		}

		if (userMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
		{
			result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
			result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
			return result;
		}
		
		if (userMonster.RentalStatusType != RentalStatusTypeEnum.NONE)
		{
			result.errorCode = BusinessResult.ERROR_CODE_IN_RENTAL;
			result.errorMessage = BusinessResult.ERROR_MESSAGE_IN_RENTAL;
			return result;
		}
		
		if (userMonster.Level != userMonster.MaxLevel)
		{
			result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_LEVEL;
			result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_LEVEL;
			return result;
		}
		
		// Every required material must report IsOK; one short material is enough to reject the
		// rebirth.
		foreach (DataMaterial m in userMonster.DataMaterialRebirths)
		{
			if (!m.IsOK)
			{
				result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_MATERIAL;
				result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_MATERIAL;
				return result;
			}
		}
		
		if (userMonster.RebirthCost > userInfo.Gold)
		{
			result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD;
			result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD;
			return result;
		}
		
		result.result = BusinessResult.SUCCESS;
		return result;
	}
	
	/// <summary>
	/// Builds the post-rebirth state without saving the monster; OldMonster is the stored row,
	/// NewMonster is a modified clone of it.
	/// </summary>
	public RebirthResult GetRebirthConfirm(string userMonsterId, string masterSkillId, int position)
	{
		RebirthResult result = new RebirthResult();
		
		UserMonster userMonster = userMonsterCrud.FindByIdFromDB(userMonsterId);

		UserMonster newUserMonster = userMonster.MonsterClone;
		
		newUserMonster.ActionHistoryList.Add(MonsterActionType.REBIRTH);

		// Positions above 8 skip skill learning, so the rebirth keeps the existing skill list.
		if (position <= 8)
		{
			UserSkillJewelService s = new UserSkillJewelService();
			UserSkillJewelService.SkillJewelResult learnSkillResult = s.LearnSkill(userMonster.Id, masterSkillId, position, true);
			if (learnSkillResult.result == BusinessResult.FAIL)
			{
				result.result = BusinessResult.FAIL;
				result.errorCode = learnSkillResult.errorCode;
				result.errorMessage = learnSkillResult.errorMessage;
				return result;
			}
			
			newUserMonster.ActiveSkillList = learnSkillResult.NewMonster.ActiveSkillList;
			
			newUserMonster.RefreshActiveSkills();
		}

		newUserMonster.Level = 1;
		newUserMonster.Exp = 0L;
		// Each stat bonus rises by one per rebirth until the cap: 10 becomes 11, and 11 stays 11.
		newUserMonster.RebirthHp = newUserMonster.RebirthHp < LIMIT_REBIRTH_VALUE ? newUserMonster.RebirthHp + 1 : newUserMonster.RebirthHp;
		newUserMonster.RebirthAtk = newUserMonster.RebirthAtk < LIMIT_REBIRTH_VALUE ? newUserMonster.RebirthAtk + 1 : newUserMonster.RebirthAtk;
		newUserMonster.RebirthDef = newUserMonster.RebirthDef < LIMIT_REBIRTH_VALUE ? newUserMonster.RebirthDef + 1 : newUserMonster.RebirthDef;
		newUserMonster.RebirthSpeed = newUserMonster.RebirthSpeed < LIMIT_REBIRTH_VALUE ? newUserMonster.RebirthSpeed + 1 : newUserMonster.RebirthSpeed;
		newUserMonster.RebirthTime++;

		result.NewMonster = newUserMonster;
		result.OldMonster = userMonster;

		result.Position = position;
		result.NewSkillId = masterSkillId;

		result.result = BusinessResult.SUCCESS;
		return result;
	}

	/// <summary>
	/// Turns a confirmed preview into stored changes; the caller's preview is replaced by a fresh
	/// GetRebirthConfirm built from the stored monster, so only its ids, skill id and position are
	/// used.
	/// </summary>
	public RebirthResult ProcessRebirth(RebirthResult result)
	{
		if (result.result == BusinessResult.FAIL)
		{
			return result;
		}

		RebirthResult validationResult = this.CheckRebirthCondition(result.NewMonster.Id);
		if (validationResult.result == BusinessResult.FAIL)
		{
			result.result = validationResult.result;
			result.errorCode = validationResult.errorCode;
			result.errorMessage = validationResult.errorMessage;
			return result;
		}

		// Rebuilding from stored data means the NewMonster passed in by the caller is never saved
		// directly.
		result = this.GetRebirthConfirm(result.OldMonster.Id, result.NewSkillId, result.Position);
		if (result.result == BusinessResult.FAIL)
		{
			return result;
		}
		
		// Gold, materials, the monster, missions and action records are written between Begin and
		// Commit as one unit.
		StorageHelper.Begin(true);
		
		UserMonster userMonster = result.NewMonster;
		UserInfo userInfo = userInfoCrud.FindOne();
		
		userInfo.Gold = (ObscuredLong)(userInfo.Gold - userMonster.RebirthCost);
		userInfoCrud.Update(userInfo, null, null);

		SinkBuilder sinkBuilder = new SinkBuilder();
		
		if (userMonster.RebirthCost > 0)
		{
			sinkBuilder.AppendEntity(new SinkBuilder.SinkEntity("gold",  EntityTypeEnum.GOLD.ToString(), userMonster.RebirthCost, ActionLogType.REBIRTH.ToString()));
			if (userMonster.RebirthCost > 0)
			{
				sinkBuilder.Append("gold_num", -userMonster.RebirthCost);
				// The balance passed here has already been reduced above, together with the cost,
				// for NumberBeforeEvent to derive the earlier balance.
				sinkBuilder.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int) userInfo.Gold, userMonster.RebirthCost, TypeLogEnum.SINK));
			}
		}
		
		// Each required material row is reduced by its required quantity and a sink entry is added
		// for it.
		foreach (DataMaterial m in userMonster.DataMaterialRebirths)
		{
			UserMaterial userMaterial = userMaterialCrud.FindById(m.MasterMaterialId);
			userMaterial.Quantity -= m.RequireQuantity;
			userMaterialCrud.Update(userMaterial, null, null);
			
			sinkBuilder.AppendEntity(new SinkBuilder.SinkEntity(m.MasterMaterialId, EntityTypeEnum.MATERIAL.ToString(), m.RequireQuantity, ActionLogType.REBIRTH.ToString()));
			if (m.MasterMaterialId.Equals("12"))
			{
				// This count is read after the material row was reduced above.
				int mat12Count = SF.Get<MaterialService>().GetUserMaterialCount("12");
				sinkBuilder.Append("mat12_num", -m.RequireQuantity);
				sinkBuilder.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(mat12Count, m.RequireQuantity, TypeLogEnum.SINK));
			}
		}
		
		userMonsterCrud.Update(userMonster, null, null);

		// mission rebirth
		SF.Get<MissionService>().CheckCompleteMission(MissionConditionTypeEnum.REBIRTH, null, null);


		SF.Get<MissionService>().CompleteMonsterCondition(MissionConditionTypeEnum.REBIRTH_N, userMonster);


		// SKILL
		if (result.Position <= 8)
		{
			// Position is used one-based here: the replaced skill is read from the old monster's
			// list at Position - 1.
			MasterSkill masterSkill = masterSkillCrud.FindById(result.OldMonster.ActiveSkillList[result.Position - 1].Id);
			if (masterSkill.IsMiss)
			{
				SF.Get<MissionService>().CompleteListMission(MissionConditionTypeEnum.REPLACE_SKILL_MISS);
			}

			LearnSkillAction learnSkillAction = new LearnSkillAction(
				LearnSkillAction.LearnSkillEnum.REBIRTH,
				result.OldMonster,
				masterSkill.Id,
				result.Position,
				result.NewSkillId,
				null);

			ActionWriter.InitWithAction(learnSkillAction).Write();
		}
		
		// evolve action
		ActionWriter.InitWithAction(new EvolutionAction(userMonster.Id,
			userMonster.MonsterId,
			userMonster.DataMaterialRebirths.ConvertAll(m => new ItemNum(m.MasterMaterialId, m.RequireQuantity)),
			userMonster.MonsterId,
			userMonster.RebirthCost,
			ActionLogType.REBIRTH)).Write();
		
		SF.Get<ChallengeMissionService>().CheckRebirthInitMonster(userMonster);
		
		// Sink logging and data sync run only after the commit.
		StorageHelper.Commit(true);
		
		LANBETOLog.LogEvent(sinkBuilder);
		
		UserDataSyncService.SyncForLogic(DataLogicType.REBIRTH);

		return result;
	}

	/// <summary>
	/// Carries the rebirth preview between GetRebirthConfirm and ProcessRebirth: both monster
	/// states plus the chosen skill slot and skill id.
	/// </summary>
	public class RebirthResult : BusinessResult
	{
		public RebirthResult()
		{
		}
		
		public UserMonster NewMonster { get; set; }
		
		public UserMonster OldMonster { get; set; }
		
		public int Position { get; set; }
		
		public string NewSkillId { get; set; }
	}
}
