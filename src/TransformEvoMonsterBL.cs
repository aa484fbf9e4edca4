/*
 * Checks and applies an evolution transform: a max-level user monster is replaced by a new monster
 * of its transform target, paying gold and consuming the materials named by a material pattern.
 * Submit runs ProcessLogic on the constructor's arguments and then Persist, which writes only when
 * the result is SUCCESS. ProcessLogic writes nothing to storage but lowers userInfo.Gold in memory
 * on success, so calling it alone still changes the passed object.
 */
using System.Linq;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TransformEvoMonsterBL : IBusinessLogic
{
	private CRUD<AppData.UserMonster> crudUserMonster;
	private CRUD<AppData.UserInfo> crudUserInfo;
	private CRUD<AppData.UserMaterial> crudUserMaterial;
	private AppData.UserInfo userInfo;
	private AppData.UserMonster evoMonster;
	private AppData.MasterMaterialPattern materialPattern;
	private List<AppData.UserMaterial> evoTransformMaterials;
	public TransformEvoMonsterBL (AppData.UserInfo userInfo, AppData.UserMonster mainMonster, List<AppData.UserMaterial> evoTransformMaterials, AppData.MasterMaterialPattern materialPattern)
	{
		crudUserMonster = CRUDFactory.GetCRUDByModel<AppData.UserMonster> ();
		crudUserInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo> ();
		crudUserMaterial = CRUDFactory.GetCRUDByModel<AppData.UserMaterial> ();
		this.userInfo = userInfo;
		this.evoMonster = mainMonster;
		this.evoTransformMaterials = evoTransformMaterials;
		this.materialPattern =materialPattern;
	}

	public TransformEvoMonsterBLResult ProcessLogic (AppData.UserInfo userInfo, AppData.UserMonster mainMonster, List<AppData.UserMaterial> evoMaterials, AppData.MasterMaterialPattern materialPattern)
	{
		// Checks run in order and the first failing one sets errorCode: transform target present,
		// Level at least MaxLevel, matching pattern id, enough gold, enough materials.
		var result = new TransformEvoMonsterBLResult();
		result.UserMonsterOld = mainMonster;
		result.UserMaterials = evoMaterials;
		result.MaterialPattern = materialPattern;
		// Conditions to evolution transform
		if(mainMonster.MasterMonster.TransformEvolutionObj == null || string.IsNullOrEmpty(mainMonster.MasterMonster.TransformEvolutionObj.MaterialPatternId)){
			result.result = BusinessResult.FAIL;
			result.errorCode = TransformEvoMonsterBLResult.ERROR_CODE_MONSTER_CAN_NOT_EVO_TRANSFORM;
		}else if(mainMonster.Level < mainMonster.MasterMonster.MaxLevel)
		{
			result.result = BusinessResult.FAIL;
			result.errorCode = TransformEvoMonsterBLResult.ERROR_CODE_MONSTER_NOT_MAX_LEVEL;
		}
		else if(mainMonster.MasterMonster.TransformEvolutionObj.MaterialPatternId != materialPattern.Id)
		{
			result.result = BusinessResult.FAIL;
			result.errorCode = TransformEvoMonsterBLResult.ERROR_CODE_MONSTER_WRONG_PATTERN;
		}
		else if((long)userInfo.Gold < materialPattern.Price)
		{
			result.result = BusinessResult.FAIL;
			result.errorCode = TransformEvoMonsterBLResult.ERROR_CODE_NOT_ENOUGHT_GOLD;
		}else{
			var isEnouthMaterial = true;
			foreach(var itemPattern in materialPattern.MaterialList)
			{
				// Each pattern entry needs a material with the same Id and a Quantity of at least
				// Num; entries are checked independently, so one material row can satisfy several
				// entries.
				var material = (evoMaterials.Where (o => ((o.Id == itemPattern.Id) && (o.Quantity>=itemPattern.Num))).FirstOrDefault());
				if(material==null)
				{
					isEnouthMaterial = false;
					break;
				}
			}
			if(isEnouthMaterial)
			{
				result.result = BusinessResult.SUCCESS;
				// Gold is an ObscuredLong, so it is read as long, reduced by Price and wrapped
				// back; 1000 gold with Price 300 leaves 700, and GoldCost records 300.
				userInfo.Gold = (ObscuredLong)((long)userInfo.Gold - materialPattern.Price);
				result.GoldCost = materialPattern.Price;
				var newMonster = new AppData.UserMonster()
				{
					Id = GuidService.GetGUID(),
					MonsterId = mainMonster.MasterMonster.TransformEvolutionObj.MonsterId,
					Level = 1
				};
				// Level is read from newMonster.MasterMonster after the initializer has set
				// MonsterId, so the new monster starts at its own maximum level.
				newMonster.Level = newMonster.MasterMonster.MaxLevel;
				result.UserMonsterNew = newMonster;
			}
			else
			{
				result.result = BusinessResult.FAIL;
				result.errorCode = TransformEvoMonsterBLResult.ERROR_CODE_NOT_ENOUGHT_MATERIAL;
			}
		}
		result.UserInfoResult = userInfo;
		return result;
	}

	private void Persist(TransformEvoMonsterBLResult result)
	{
		if(result.result == BusinessResult.SUCCESS)
		{
			// The old monster row is deleted and the new one is inserted under a fresh GUID.
			crudUserMonster.Delete(result.UserMonsterOld);
			crudUserMonster.Insert(result.UserMonsterNew);
			foreach(var itemPattern in result.MaterialPattern.MaterialList)
			{
				var material = (result.UserMaterials.Where(o => (o.Id == itemPattern.Id))).FirstOrDefault();
				if(material!=null)
				{
					// The earlier check guarantees Quantity is at least Num, so the else branch
					// means they are equal: Quantity 5 with Num 3 is updated to 2, while Quantity
					// 3 with Num 3 deletes the row.
					if(material.Quantity > itemPattern.Num)
					{
						material.Quantity -= itemPattern.Num;
						crudUserMaterial.Update(material);
					}
					else
					{
						crudUserMaterial.Delete(material);
					}

				}
				else
				{
					Logger.LogMe("Some thing wrong here");
				}
			}

			// Also deletes any of the constructor's materials whose quantity is zero or below,
			// then saves the reduced gold.
			crudUserMaterial.DeleteList(evoTransformMaterials.Where(o => o.Quantity <= 0).ToList());
			crudUserInfo.Update (result.UserInfoResult);
		}
	}

	public BusinessResult Submit ()
	{
		var result = ProcessLogic (userInfo, evoMonster, evoTransformMaterials, materialPattern);
		Persist (result);
		return result;
	}

	public class TransformEvoMonsterBLResult : BusinessResult
	{
		public AppData.UserInfo UserInfoResult { get; set; }
		public AppData.UserMonster UserMonsterOld{get;set;}
		public AppData.UserMonster UserMonsterNew{get;set;}
		public List<AppData.UserMaterial> UserMaterials{get;set;}
		public AppData.MasterMaterialPattern  MaterialPattern{get;set;}
		public int GoldCost {get;set;}
		/// <summary>
		/// Failure codes put in errorCode; each failing check in ProcessLogic sets exactly one.
		/// </summary>
		public static readonly int ERROR_CODE_NOT_ENOUGHT_GOLD = 2;
		public static readonly int ERROR_CODE_NOT_ENOUGHT_MATERIAL = 3;
		public static readonly int ERROR_CODE_MONSTER_NOT_MAX_LEVEL = 4;
		public static readonly int ERROR_CODE_MONSTER_WRONG_PATTERN = 5;
		public static readonly int ERROR_CODE_MONSTER_CAN_NOT_EVO_TRANSFORM = 6;
	}

}
