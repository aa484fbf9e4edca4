/*
 * Checks and applies a fusion transform: a max-level user monster plus a list of material monsters
 * become the monster named by its fusion target, for a gold price set by a monster pattern. Submit
 * fetches the CRUD objects, runs ProcessLogic and then Persist, so Persist depends on Submit
 * having set those fields. ProcessLogic writes nothing to storage but lowers userInfo.Gold in
 * memory on success.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class TransformFusionMonsterBL : IBusinessLogic
{
	private CRUD<AppData.UserMonster> crudUserMonster;
	private CRUD<AppData.UserInfo> crudUserInfo;
	private AppData.UserInfo userInfo;
	private AppData.UserMonster fusionMonster;
	private List<AppData.UserMonster> eatMonsters;
	private AppData.MasterMonsterPattern fusionPattern;


	public TransformFusionMonsterBL (AppData.UserInfo userInfo, AppData.UserMonster fusionMonster, List<AppData.UserMonster> eatMonsters, AppData.MasterMonsterPattern fusionPattern)
	{
		this.userInfo = userInfo;
		this.fusionMonster = fusionMonster;
		this.fusionPattern = fusionPattern;
		this.eatMonsters = eatMonsters;
	}
		
	/// <summary>
	/// Checks in order: fusion target exists and its pattern id matches, Level exactly equals
	/// MaxLevel, enough gold, no material in a team, and every pattern entry matched. Each failure
	/// sets FAIL and its own errorCode.
	/// </summary>
	public TransformFusionMonsterBLResult ProcessLogic (AppData.UserInfo userInfo, AppData.UserMonster mainMonster, List<AppData.UserMonster> materialMonsters,AppData.MasterMonsterPattern fusionPattern)
	{
		var result = new TransformFusionMonsterBLResult();
		result.UserMonsterOld = mainMonster;
		result.UserMonsterMaterials = materialMonsters;
		result.FusionMonsterPattern = fusionPattern;
		// Conditions to fusion transform
		if(mainMonster.MasterMonster.TransformFusionObj == null || mainMonster.MasterMonster.TransformFusionObj.MonsterPatternId != fusionPattern.Id){
			result.result = BusinessResult.FAIL;
			result.errorCode = TransformFusionMonsterBLResult.ERROR_CODE_CAN_NOT_FUSION_OR_PATTERN_WRONG;
		}else if(mainMonster.Level != mainMonster.MasterMonster.MaxLevel){
			result.result = BusinessResult.FAIL;
			result.errorCode = TransformFusionMonsterBLResult.ERROR_CODE_MONSTER_NOT_MAX_LEVEL;
		}else if((long)userInfo.Gold < fusionPattern.Price){
			result.result = BusinessResult.FAIL;
			result.errorCode = TransformFusionMonsterBLResult.ERROR_CODE_NOT_ENOUGHT_GOLD;
		}else{
			// Check material monster is in team or not
			int countInTeam = materialMonsters.Where (o => (o.IsInTeam == true)).Count();
			if(countInTeam > 0)
			{
				result.result = BusinessResult.FAIL;
				result.errorCode = TransformFusionMonsterBLResult.ERROR_CODE_MATERIAL_MONSTER_IS_IN_TEAM;
			}
			else
			{
				foreach(var itemPattern in fusionPattern.MonsterList){
					// A material matches an entry by MonsterId with OverLimitLevel at least the
					// entry's OverLimit; an entry with OverLimit 2 accepts a material at 3 but not
					// at 1. Entries are checked independently and the loop stops at the first
					// unmatched one.
					var material = (materialMonsters.Where (o => ((o.MonsterId == itemPattern.Id) && (o.OverLimitLevel >= itemPattern.OverLimit))).FirstOrDefault());
					if(material==null)
					{
						result.result = BusinessResult.FAIL;
						result.errorCode = TransformFusionMonsterBLResult.ERROR_CODE_MONSTER_MATERIAL_WRONG;
						break;
					}
				}
			}
		}
		// The new monster is built only if result.result is still SUCCESS here, so no check above
		// may have set FAIL.
		if(result.result == BusinessResult.SUCCESS){
			
			//Generate the new monster
			var newMonster = new AppData.UserMonster()
			{
				Id = GuidService.GetGUID(),
				MonsterId = mainMonster.MasterMonster.TransformFusionObj.MonsterId,
				Level = 1
			};
			// MaxLevel is read after MonsterId is set, so the new monster starts at its own
			// maximum level.
			newMonster.Level = newMonster.MasterMonster.MaxLevel;
			result.UserMonsterNew = newMonster;
			result.GoldCost = fusionPattern.Price;   
			// Gold is lowered in memory by Price; the same cost is kept in GoldCost for the
			// caller.
			userInfo.Gold -= fusionPattern.Price;
		}
		result.UserInfoResult = userInfo;
		return result;
	}
		
	private void Persist(TransformFusionMonsterBLResult result)
	{
		if(result.result == BusinessResult.SUCCESS)
		{
			crudUserMonster.Delete(result.UserMonsterOld);
			crudUserMonster.Insert(result.UserMonsterNew);
			// Every monster in the material list is deleted, including any not needed to match the
			// pattern.
			crudUserMonster.DeleteList(result.UserMonsterMaterials);
			crudUserInfo.Update (result.UserInfoResult);
		}
	}

	public BusinessResult Submit ()
	{
		crudUserMonster = CRUDFactory.GetCRUDByModel<AppData.UserMonster> ();
		crudUserInfo = CRUDFactory.GetCRUDByModel<AppData.UserInfo> ();
		var result = ProcessLogic (userInfo, fusionMonster, eatMonsters, fusionPattern);
		Persist (result);
		return result;
	}

	public class TransformFusionMonsterBLResult : BusinessResult
	{
		public static readonly int ERROR_CODE_MONSTER_MATERIAL_WRONG;
		public AppData.UserInfo UserInfoResult { get; set; }
		public AppData.UserMonster UserMonsterOld{get;set;}
		public AppData.UserMonster UserMonsterNew{get;set;}
		public List<AppData.UserMonster> UserMonsterMaterials{get;set;}
		public AppData.MasterMonsterPattern FusionMonsterPattern{get;set;}
		public int GoldCost {get;set;}
		public static readonly int ERROR_CODE_MATERIAL_MONSTER_IS_IN_TEAM = 2;
		public static readonly int ERROR_CODE_CAN_NOT_FUSION_OR_PATTERN_WRONG = 3;
		public static readonly int ERROR_CODE_MONSTER_NOT_MAX_LEVEL = 4;
		public static readonly int ERROR_CODE_NOT_ENOUGHT_GOLD = 5;
	}

}
