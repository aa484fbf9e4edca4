/*
 * Evolves a user's monster that has reached max level into the monster its master data names as
 * its evolution, given a material pattern and the user's materials. Submit runs ProcessLogic,
 * which checks level, pattern, gold and materials in that order and builds an EvoMonsterBLResult.
 * Persist then writes the change, but only when the result is SUCCESS. The gold deduction happens
 * in ProcessLogic on the passed UserInfo object itself, while material quantities are reduced
 * later in Persist. The constructor stores the inputs Submit uses and gets one CRUD per model from
 * CRUDFactory.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using System.Linq;
public class EvoMonsterBL : IBusinessLogic
{
	private CRUD<AppData.UserMonster> crudUserMonster;

	private CRUD<AppData.UserInfo> crudUserInfo;

	private CRUD<AppData.UserMaterial> crudUserMaterial;

	private AppData.UserInfo userInfo;

	private AppData.UserMonster evoMonster;

	private AppData.MasterMaterialPattern materialPattern;

	private List<AppData.UserMaterial> evoMaterials;

	public EvoMonsterBL(AppData.UserInfo userInfo, AppData.UserMonster mainMonster, List<AppData.UserMaterial> evoMaterials, AppData.MasterMaterialPattern materialPattern)
	{
		crudUserMonster = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
		crudUserInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
		crudUserMaterial = CRUDFactory.GetCRUDByModel<AppData.UserMaterial>();
		this.userInfo = userInfo;
		evoMonster = mainMonster;
		this.evoMaterials = evoMaterials;
		this.materialPattern = materialPattern;
	}

	public EvoMonsterBLResult ProcessLogic(AppData.UserInfo userInfo, AppData.UserMonster mainMonster, List<AppData.UserMaterial> evoMaterials, AppData.MasterMaterialPattern materialPattern)
	{
		// mainMonster is replaced by its MemberClone result, and that object becomes
		// UserMonsterOld, which Persist later deletes.
		mainMonster = (mainMonster.MemberClone() as AppData.UserMonster);
		EvoMonsterBLResult evoMonsterBLResult = new EvoMonsterBLResult();
		evoMonsterBLResult.UserMonsterOld = mainMonster;
		evoMonsterBLResult.UserMaterials = evoMaterials;
		evoMonsterBLResult.MaterialPattern = materialPattern;
		// The first failing check sets the error code, and the checks after it are skipped.
		if (mainMonster.Level < mainMonster.MasterMonster.MaxLevel)
		{
			evoMonsterBLResult.result = BusinessResult.FAIL;
			evoMonsterBLResult.errorCode = EvoMonsterBLResult.ERROR_CODE_MONSTER_NOT_MAX_LEVEL;
		}
		else if (mainMonster.MasterMonster.EvolutionObj.MaterialPatternId != materialPattern.Id)
		{
			evoMonsterBLResult.result = BusinessResult.FAIL;
			evoMonsterBLResult.errorCode = EvoMonsterBLResult.ERROR_CODE_MONSTER_WRONG_PATTERN;
		}
		else if (userInfo.Gold < materialPattern.Price)
		{
			evoMonsterBLResult.result = BusinessResult.FAIL;
			evoMonsterBLResult.errorCode = EvoMonsterBLResult.ERROR_CODE_NOT_ENOUGHT_GOLD;
		}
		else
		{
			bool hasAllMaterials = true;
			using (List<AppData.MasterMaterialPattern.Material>.Enumerator enumerator = materialPattern.MaterialList.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					AppData.MasterMaterialPattern.Material current = enumerator.Current;
					// A recipe entry is met when some record has the same Id and at least Num
					// units: Num 3 with Quantity 5 passes, while Quantity 2 fails. The first unmet
					// entry ends the loop.
					AppData.UserMaterial userMaterial = (from o in evoMaterials
					where o.Id == current.Id && o.Quantity >= current.Num
					select o).FirstOrDefault<AppData.UserMaterial>();
					if (userMaterial == null)
					{
						hasAllMaterials = false;
						break;
					}
				}
			}
			if (hasAllMaterials)
			{
				evoMonsterBLResult.result = BusinessResult.SUCCESS;
				// With Gold 1000 and Price 300 the balance becomes 700. The cast stores the result
				// back in the ObscuredLong type.
				userInfo.Gold = (ObscuredLong)((long)userInfo.Gold - materialPattern.Price);
				evoMonsterBLResult.GoldCost = materialPattern.Price;
				// The evolved monster gets a new id and starts at level 1, but it keeps the
				// effort, rebirth, over-limit and active skill values of the old one.
				AppData.UserMonster userMonster = new AppData.UserMonster
				{
					Id = GuidService.GetGUID(),
					MonsterId = mainMonster.MasterMonster.EvolutionObj.MonsterId,
					Level = 1,
					EffortHp = mainMonster.EffortHp,
					EffortAtk = mainMonster.EffortAtk,
					EffortDef = mainMonster.EffortDef,
					EffortSpeed = mainMonster.EffortSpeed,
					ActiveSkillList = mainMonster.ActiveSkillList,
					OverLimitLevel = mainMonster.OverLimitLevel,
					RebirthAtk = mainMonster.RebirthAtk,
					RebirthDef = mainMonster.RebirthDef,
					RebirthHp = mainMonster.RebirthHp,
					RebirthSpeed = mainMonster.RebirthSpeed
				};
				evoMonsterBLResult.UserMonsterNew = userMonster;
			}
			else
			{
				evoMonsterBLResult.result = BusinessResult.FAIL;
				evoMonsterBLResult.errorCode = EvoMonsterBLResult.ERROR_CODE_NOT_ENOUGHT_MATERIAL;
			}
		}
		// UserInfoResult is set on every path, failure included, and it is the same object that
		// was passed in.
		evoMonsterBLResult.UserInfoResult = userInfo;
		return evoMonsterBLResult;
	}

	private void Persist(EvoMonsterBLResult result)
	{
		if (result.result == BusinessResult.SUCCESS)
		{
			// Persisting happens only on success. The old record is deleted and the new one
			// inserted, each recipe entry's Num is taken from its record in evoMaterials, and then
			// the gold balance is saved.
			crudUserMonster.Delete(result.UserMonsterOld, (System.Action)null, (CRUDActionResult)null);
			crudUserMonster.Insert(result.UserMonsterNew, null, null);
			foreach (AppData.MasterMaterialPattern.Material current in result.MaterialPattern.MaterialList)
			{
				// First returns the first record meeting the same rule ProcessLogic checked, so
				// Quantity 5 and Num 3 leave 2. The list updated here is the evoMaterials field
				// rather than result.UserMaterials.
				evoMaterials.First(o => o.Id == current.Id && o.Quantity >= current.Num).Quantity -= current.Num;
			}
			crudUserMaterial.UpdateList(evoMaterials, (CRUDActionResult)null);
			crudUserInfo.Update(result.UserInfoResult, null, null);
		}
	}

	public BusinessResult Submit()
	{
		EvoMonsterBLResult evoMonsterBLResult = ProcessLogic(userInfo, evoMonster, evoMaterials, materialPattern);
		Persist(evoMonsterBLResult);
		return evoMonsterBLResult;
	}

	public class EvoMonsterBLResult : BusinessResult
	{
		/// <summary>
		/// These are the errorCode values that ProcessLogic assigns, one for each failing check.
		/// </summary>
		public static readonly int ERROR_CODE_NOT_ENOUGHT_GOLD = 2;

		public static readonly int ERROR_CODE_NOT_ENOUGHT_MATERIAL = 3;

		public static readonly int ERROR_CODE_MONSTER_NOT_MAX_LEVEL = 4;

		public static readonly int ERROR_CODE_MONSTER_WRONG_PATTERN = 5;

		public EvoMonsterBLResult()
		{
		}

		public AppData.UserInfo UserInfoResult
		{
			get;
			set;
		}

		public AppData.UserMonster UserMonsterOld
		{
			get;
			set;
		}

		public AppData.UserMonster UserMonsterNew
		{
			get;
			set;
		}

		public List<AppData.UserMaterial> UserMaterials
		{
			get;
			set;
		}

		public AppData.MasterMaterialPattern MaterialPattern
		{
			get;
			set;
		}

		public int GoldCost
		{
			get;
			set;
		}
	}
}
