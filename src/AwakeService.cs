using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

#if LOGGER
#endif	


public class AwakeService : DomainService<AppData.UserMonster>, BriteLix.IService
{
    #region Common

    public void Init()
    {
    }

    /// <summary>
    /// UserMonster Method
    /// Get ATK Bonus at list awake
    /// </summary>
    /// <returns></returns>
    public int GetAttackBonusAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        int atkBonus = 0;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake <= currentAwake && list[i].MasterMonsterAwake != null)
                {
                    atkBonus += list[i].MasterMonsterAwake.Atk;
                }
            }
        }
        return atkBonus;
    }

    /// <summary>
    /// UserMonster Method
    /// Get Defend Bonus at list awake
    /// </summary>
    /// <returns></returns>
    public int GetDefendBonusAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        int defBonus = 0;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake <= currentAwake && list[i].MasterMonsterAwake != null)
                {
                    defBonus += list[i].MasterMonsterAwake.Def;
                }
            }
        }
        return defBonus;
    }

    /// <summary>
    /// UserMonster Method
    /// Get HP Bonus at list awake
    /// </summary>
    /// <returns></returns>
    public int GetHPBonusAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        int hpBonus = 0;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake <= currentAwake && list[i].MasterMonsterAwake != null)
                {
                    hpBonus += list[i].MasterMonsterAwake.Hp;
                }
            }
        }
        return hpBonus;
    }

    /// <summary>
    /// UserMonster Method
    /// Get Speed Bonus at list awake
    /// </summary>
    /// <returns></returns>
    public int GetSpeedBonusAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        int speedBonus = 0;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake <= currentAwake && list[i].MasterMonsterAwake != null)
                {
                    speedBonus += list[i].MasterMonsterAwake.Spd;
                }
            }
        }
        return speedBonus;
    }

    /// <summary>
    /// UserMonster Method
    /// Get Passive Skill at list awake
    /// </summary>
    /// <returns></returns>
    public AppData.MasterPassiveSkill GetPassiveSkillAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        AppData.MasterPassiveSkill passiveSkill = null;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            list = list.OrderBy(s => s.Awake).ToList<AwakeMonsterBonus>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake <= currentAwake && list[i].MasterMonsterAwake != null && list[i].MasterMonsterAwake.MasterPassiveSkill != null)
                {
                    passiveSkill = list[i].MasterMonsterAwake.MasterPassiveSkill;
                }
            }
        }
        return passiveSkill;
    }

    /// <summary>
    /// UserMonster Method
    /// Get Special Skill at list awake
    /// </summary>
    /// <returns></returns>
    public AppData.MasterSkill GetSpcialSkillAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        AppData.MasterSkill skill = null;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            list = list.OrderBy(s => s.Awake).ToList<AwakeMonsterBonus>();
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake <= currentAwake && list[i].MasterMonsterAwake != null && list[i].MasterMonsterAwake.MasterSkillSpecial != null)
                {
                    skill = list[i].MasterMonsterAwake.MasterSkillSpecial;
                }
            }
        }
        return skill;
    }

    /// <summary>
    /// Get All Monster in Family
    /// </summary>
    /// <returns></returns>
    public List<AppData.MasterMonster> GetAllMonsterInFamily(string FamilyId)
    {
        var listMonster = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>().GetListAll();
        if (listMonster != null && listMonster.Count > 0)
        {
            listMonster = listMonster.Where(monster => monster.FamiyId == FamilyId).OrderBy(monster => int.Parse(monster.Id)).ToList<AppData.MasterMonster>();
        }
        return listMonster;
    }

    /// <summary>
    /// Get All Monster Material at list family
    /// </summary>
    /// <returns></returns>
    public List<AppData.UserMonster> GetAllMonsterMaterialInFamily(string FamilyId, string MonsterAwakeId)
    {
        var listUserMonster = SF.Get<MonsterService>().GetAllUserMonster();

        if (listUserMonster != null && listUserMonster.Count > 0)
        {
            listUserMonster = listUserMonster.Where
                                (um => SF.Get<AwakeService>().CheckMaterialAwake(um, FamilyId, MonsterAwakeId) && !(um.RentalStatusType == RentalStatusTypeEnum.RENTAL)).
                                    OrderBy(um => long.Parse(um.MonsterId)).
                                        ThenBy(um => um.Awake).
                                            ThenBy(um => um.Level).ToList<AppData.UserMonster>();
        }
        return listUserMonster;
    }

    /// <summary>
    /// Get monster Auto Material
    /// </summary>
    /// <returns></returns>
    public AppData.UserMonster GetAutoMonsterMaterial(string FamilyId, string MonsterAwakeId)
    {
        AppData.UserMonster userMonster = null;
        var listUserMonster = GetAllMonsterMaterialInFamily(FamilyId, MonsterAwakeId);
        if (listUserMonster != null && listUserMonster.Count > 0)
        {
            for (int i = 0; i < listUserMonster.Count; i++)
            {
                if (listUserMonster[i].IsInTeam || listUserMonster[i].RentalStatusType != RentalStatusTypeEnum.NONE || listUserMonster[i].IsFavourite || listUserMonster[i].IsLocked)
                {
                    continue;
                }
                userMonster = listUserMonster[i];
                break;
            }
        }
        return userMonster;
    }
    #endregion

    #region CHECK

    /// <summary>
    /// Clone userMonster to new Monster
    /// </summary>
    /// <returns></returns>
    public AppData.UserMonster CloneNewMonster(AppData.UserMonster userMonster, string monsterId)
    {
        AppData.UserMonster mosterNew = new AppData.UserMonster();
        mosterNew.Id = userMonster.Id;
        mosterNew.ChangeMasterMonsterId(monsterId);
        mosterNew.Level = userMonster.Level;
        mosterNew.Exp = userMonster.Exp;
        mosterNew.EffortAtk = userMonster.EffortAtk;
        mosterNew.EffortDef = userMonster.EffortDef;
        mosterNew.EffortHp = userMonster.EffortHp;
        mosterNew.EffortSpeed = userMonster.EffortSpeed;
        mosterNew.OverLimitLevel = userMonster.OverLimitLevel;
        mosterNew.RebirthAtk = userMonster.RebirthAtk;
        mosterNew.RebirthDef = userMonster.RebirthDef;
        mosterNew.RebirthHp = userMonster.RebirthHp;
        mosterNew.RebirthSpeed = userMonster.RebirthSpeed;
        mosterNew.PersonalityType = userMonster.PersonalityType;
        mosterNew.ActiveSkillList = userMonster.ActiveSkillList;
        mosterNew.UnlockSkillList = userMonster.UnlockSkillList;
        mosterNew.ActionHistoryList = userMonster.ActionHistoryList;
        mosterNew.IsLockedEffort = userMonster.IsLockedEffort;
        mosterNew.Awake = userMonster.Awake;
        mosterNew.IsUnlockSecondItem = userMonster.IsUnlockSecondItem;
        return mosterNew;
    }

    /// <summary>
    /// Clone UserMonster to new UserMonster
    /// </summary>
    /// <returns></returns>
    public AppData.UserMonster CloneNewMonster(AppData.UserMonster userMonster, string monsterId, int limit, int awake = -1)
    {
        AppData.UserMonster mosterNew = new AppData.UserMonster();
        mosterNew.Id = userMonster.Id;
        mosterNew.ChangeMasterMonsterId(monsterId);
        mosterNew.Level = userMonster.Level;
        mosterNew.Exp = userMonster.Exp;
        mosterNew.EffortAtk = userMonster.EffortAtk;
        mosterNew.EffortDef = userMonster.EffortDef;
        mosterNew.EffortHp = userMonster.EffortHp;
        mosterNew.EffortSpeed = userMonster.EffortSpeed;
        mosterNew.OverLimitLevel = (ushort)(limit > 0 ? limit : 0);
        mosterNew.RebirthAtk = userMonster.RebirthAtk;
        mosterNew.RebirthDef = userMonster.RebirthDef;
        mosterNew.RebirthHp = userMonster.RebirthHp;
        mosterNew.RebirthSpeed = userMonster.RebirthSpeed;
        mosterNew.PersonalityType = userMonster.PersonalityType;
        mosterNew.ActiveSkillList = userMonster.ActiveSkillList;
        mosterNew.UnlockSkillList = userMonster.UnlockSkillList;
        mosterNew.ActionHistoryList = userMonster.ActionHistoryList;
        mosterNew.IsLockedEffort = userMonster.IsLockedEffort;
        mosterNew.Awake = awake != -1 ? awake : userMonster.Awake;
        mosterNew.IsUnlockSecondItem = userMonster.IsUnlockSecondItem;
        return mosterNew;
    }

    /// <summary>
    /// Check Change Bonus ATK, HP, DEF, SPD
    /// </summary>
    /// <returns></returns>
    public bool CheckChangeATK_HP_DEF_SPD(AppData.MasterMonster MasterMonster, int currentAwake)
    {
        bool isChange = false;
        if (MasterMonster.ListAwakeMonsterBonus != null && MasterMonster.ListAwakeMonsterBonus.Count > 0 && currentAwake > 0)
        {
            int valueBonus = 0;
            for (int i = 0; i < MasterMonster.ListAwakeMonsterBonus.Count; i++)
            {
                if (MasterMonster.ListAwakeMonsterBonus[i].Awake == currentAwake && MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake != null)
                {
                    valueBonus += MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake.Atk;
                    valueBonus += MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake.Hp;
                    valueBonus += MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake.Def;
                    valueBonus += MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake.Spd;
                }
            }
            isChange = valueBonus == 0 ? false : true;
        }
        return isChange;
    }

    /// <summary>
    /// Check Change Special Skill
    /// </summary>
    /// <returns></returns>
    public bool CheckChangeSpecialSkill(AppData.MasterMonster MasterMonster, int currentAwake)
    {
        if (MasterMonster.ListAwakeMonsterBonus != null && MasterMonster.ListAwakeMonsterBonus.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < MasterMonster.ListAwakeMonsterBonus.Count; i++)
            {
                if (MasterMonster.ListAwakeMonsterBonus[i].Awake == currentAwake && MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake != null && MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake.MasterSkillSpecial != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Check Change Passive Skill
    /// </summary>
    /// <returns></returns>
    public bool CheckChangePassiveSkill(AppData.MasterMonster MasterMonster, int currentAwake)
    {
        if (MasterMonster.ListAwakeMonsterBonus != null && MasterMonster.ListAwakeMonsterBonus.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < MasterMonster.ListAwakeMonsterBonus.Count; i++)
            {
                if (MasterMonster.ListAwakeMonsterBonus[i].Awake == currentAwake && MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake != null && MasterMonster.ListAwakeMonsterBonus[i].MasterMonsterAwake.MasterPassiveSkill != null)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Check Change Item
    /// </summary>
    /// <returns></returns>
    public bool CheckChangeItem(AppData.MasterMonster MasterMonster, int currentAwake)
    {
        if (MasterMonster.MasterMonsterFamily.AwakeUnlockSecondItem == currentAwake)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Check Change ActiveSkill
    /// </summary>
    /// <returns></returns>
    public List<AppData.MasterSkill> ActiveSkill(AppData.UserMonster userMonster, int currentAwake)
    {
        List<AppData.MasterSkill> listSkill = new List<AppData.MasterSkill>();
        var listSkillMonster = userMonster.MasterMonster.MasterMonsterFamily.ActiveSkillList;
        if (listSkillMonster != null && listSkillMonster.Count > 0)
        {
            for (int i = 0; i < listSkillMonster.Count; i++)
            {
                if (listSkillMonster[i].Level == currentAwake)
                {
                    var skill = CRUDFactory.GetCRUDByModel<AppData.MasterSkill>().FindById(listSkillMonster[i].SkillId);
                    if (skill != null)
                    {
                        listSkill.Add(skill);
                    }
                }
            }
        }
        return listSkill;
    }

    /// <summary>
    /// Get ATK Bonus at awake
    /// </summary>
    /// <returns></returns>
    public int GetAttackBonusAtAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        int atkBonus = 0;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake == currentAwake && list[i].MasterMonsterAwake != null)
                {
                    atkBonus += list[i].MasterMonsterAwake.Atk;
                }
            }
        }
        return atkBonus;
    }

    /// <summary>
    /// Get Defend Bonus at awake
    /// </summary>
    /// <returns></returns>
    public int GetDefendBonusAtAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        int defBonus = 0;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake == currentAwake && list[i].MasterMonsterAwake != null)
                {
                    defBonus += list[i].MasterMonsterAwake.Def;
                }
            }
        }
        return defBonus;
    }

    /// <summary>
    /// Get HP Bonus at awake
    /// </summary>
    /// <returns></returns>
    public int GetHPBonusAtAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        int hpBonus = 0;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake == currentAwake && list[i].MasterMonsterAwake != null)
                {
                    hpBonus += list[i].MasterMonsterAwake.Hp;
                }
            }
        }
        return hpBonus;
    }

    /// <summary>
    /// Get Speed Bonus at awake
    /// </summary>
    /// <returns></returns>
    public int GetSpeedBonusAtAwake(List<AwakeMonsterBonus> list, int currentAwake)
    {
        int speedBonus = 0;
        if (list != null && list.Count > 0 && currentAwake > 0)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Awake == currentAwake && list[i].MasterMonsterAwake != null)
                {
                    speedBonus += list[i].MasterMonsterAwake.Spd;
                }
            }
        }
        return speedBonus;
    }

    /// <summary>
    /// UserMonster Method
    /// Get Effect Monster
    /// </summary>
    /// <returns></returns>
    public string GetEffectAwake(AppData.UserMonster UserMonster, bool isBattle = false)
    {
        string effect = string.Empty;
        if (UserMonster != null && UserMonster.Awake > 0)
        {
            effect = this.GetEffectAwake(UserMonster.AttributeType, isBattle);
        }
        return effect;
    }

    /// <summary>
    /// Get Effect Monster by Attribute
    /// </summary>
    /// <returns></returns>
    public string GetEffectAwake(AttributeTypeEnum AttributeTypeEnum, bool isBattle)
    {
        string effect = string.Empty;
        switch (AttributeTypeEnum)
        {
            case AttributeTypeEnum.WATER:
                if (isBattle)
                {
                    effect = "8328";
                }
                else
                {
                    effect = "8328";
                }
                break;
            case AttributeTypeEnum.FIRE:
                effect = "8325";
                break;
            case AttributeTypeEnum.TREE:
                effect = "8327";
                break;
            case AttributeTypeEnum.LIGHT:
                effect = "8326";
                break;
            case AttributeTypeEnum.DARK:
                effect = "8324";
                break;
            default:
                break;
        }
        return effect;
    }

    /// <summary>
    /// Valiadate for UI
    /// </summary>
    /// <returns></returns>
    public BusinessResult ValidateForUI(string userMonsterID, AwakeType AwakeType, string userMonsterMaterialID = "")
    {
        BusinessResult rs = new BusinessResult();
        var userInfo = SF.Get<UserInfoService>().FindOneFromDB();
        var userMonster = SF.Get<MonsterService>().FindById(userMonsterID, true);
        int oldAwake = userMonster.Awake;
        var config = SF.Get<MasterAppSettingService>().GetConfig<AppData.MonsterAwakeConfig>();
        if (config == null)
        {
            rs.result = BusinessResult.FAIL;
            return rs;
        }
        if(this.CheckConditionAwakeMonster(userMonster, AwakeType) != ValidateAwake.Success)
        {
            rs.result = BusinessResult.FAIL;
            rs.errorCode = BusinessResult.ERROR_CODE_INVALID_USER_MONSTER_TO_AWAKE;
            rs.errorMessage = BusinessResult.ERROR_MESSAGE_INVALID_USER_MONSTER_TO_AWAKE;
            return rs;
        }
        int valueAwake = 0;
        var userMonsterMaterial = SF.Get<MonsterService>().FindById(userMonsterMaterialID, true);
        if (AwakeType == AwakeType.OTHER)
        {
            if (userMonsterMaterial == null || !this.CheckMaterialAwake(userMonsterMaterial, userMonster.MasterMonster.MasterMonsterFamily.Id, userMonster.Id))
            {
                rs.result = BusinessResult.FAIL;
                rs.errorCode = BusinessResult.ERROR_CODE_INVALID_MONSTER_MATERIAL_TO_AWAKE;
                rs.errorMessage = BusinessResult.ERROR_MESSAGE_INVALID_MONSTER_MATERIAL_TO_AWAKE;
                return rs;
            }
            valueAwake = userMonsterMaterial.Awake;
        }

        if (userInfo != null && (long)userInfo.Gold < config.GoldRequire)
        {
            rs.result = BusinessResult.FAIL;
            rs.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD_AWAKE;
            rs.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD_AWAKE;
            return rs;
        }
        return rs;
    }

    /// <summary>
    /// Process Awake Monster
    /// </summary>
    /// <returns></returns>
    public BusinessResult ProcessAwakeMonster(string userMonsterID, AwakeType AwakeType, string userMonsterMaterialID = "")
    {
        BusinessResult rs = new BusinessResult();
        StorageHelper.Begin(true);
        var userInfo = SF.Get<UserInfoService>().FindOneFromDB();
        var userMonster = SF.Get<MonsterService>().FindById(userMonsterID, true);
        int oldAwake = userMonster.Awake;
        var config = SF.Get<MasterAppSettingService>().GetConfig<AppData.MonsterAwakeConfig>();
        if (config == null)
        {
            rs.result = BusinessResult.FAIL;
            return rs;
        }
        if (this.CheckConditionAwakeMonster(userMonster, AwakeType) != ValidateAwake.Success)
        {
            rs.result = BusinessResult.FAIL;
            rs.errorCode = BusinessResult.ERROR_CODE_INVALID_USER_MONSTER_TO_AWAKE;
            rs.errorMessage = BusinessResult.ERROR_MESSAGE_INVALID_USER_MONSTER_TO_AWAKE;
            return rs;
        }
        int valueAwake = 0;
        var userMonsterMaterial = SF.Get<MonsterService>().FindById(userMonsterMaterialID, true);
        if (AwakeType == AwakeType.OTHER)
        {
            if (userMonsterMaterial == null || !this.CheckMaterialAwake(userMonsterMaterial,userMonster.MasterMonster.MasterMonsterFamily.Id,userMonster.Id))
            {
                rs.result = BusinessResult.FAIL;
                rs.errorCode = BusinessResult.ERROR_CODE_INVALID_MONSTER_MATERIAL_TO_AWAKE;
                rs.errorMessage = BusinessResult.ERROR_MESSAGE_INVALID_MONSTER_MATERIAL_TO_AWAKE;
                return rs;
            }
            valueAwake = userMonsterMaterial.Awake;
        }

        if (userInfo != null && (long)userInfo.Gold < config.GoldRequire)
        {
            rs.result = BusinessResult.FAIL;
            rs.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD_AWAKE;
            rs.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD_AWAKE;
            return rs;
        }
        userMonster.Awake = userMonster.Awake + 1 + valueAwake > userMonster.MaxAwake() ? userMonster.MaxAwake() : userMonster.Awake + 1 + valueAwake;
        if (oldAwake != userMonster.Awake)
        {
            // Check Unlock Second Item
            if (CheckUnLockSecondItem(userMonster, userMonster.Awake))
            {
                userMonster.IsUnlockSecondItem = true;
            }

            // Check Unlock Skill
            if (userMonster.MasterMonster != null && userMonster.MasterMonster.MasterMonsterFamily != null)
            {
                var listSkill = userMonster.MasterMonster.MasterMonsterFamily.ActiveSkillList;
                if (userMonster.UnlockSkillList == null)
                {
                    userMonster.UnlockSkillList = new List<string>();
                }
                if (listSkill != null && listSkill.Count > 0)
                {
                    for (int i = 0; i < listSkill.Count; i++)
                    {
                        if (listSkill[i].Level <= userMonster.Awake && listSkill[i].Level > oldAwake)
                        {
                            userMonster.UnlockSkillList.Add(listSkill[i].SkillId);
                        }
                    }
                }
            }

            switch (AwakeType)
            {
                case AwakeType.RARE_GACHA:
                    userMonster.OverLimitLevel -= 1;
                    break;
                case AwakeType.OTHER:
                    SF.Get<MonsterService>().DeleteMonster(userMonsterMaterialID);
                    break;
            }
            // Update UserInfo Gold
            userInfo.Gold = (ObscuredLong)((long)userInfo.Gold - config.GoldRequire);
            SF.Get<UserInfoService>().UpdateUserInfo(userInfo);
            // Update UerMonster Awake
            SF.Get<MonsterService>().Update(userMonster, false);
            // End Commit
            StorageHelper.Commit(true);
            rs.result = BusinessResult.SUCCESS;
        }
        else
        {
            rs.result = BusinessResult.FAIL;
            rs.errorCode = BusinessResult.ERROR_CODE_DO_NOT_CHANGE_AWAKE;
            rs.errorMessage = BusinessResult.ERROR_MESSAGE_DO_NOT_CHANGE_AWAKE;
        }
        // Send Action Log
        if (rs.result == BusinessResult.SUCCESS)
        {
            try
            {
                AwakeAction awakeAction = new AwakeAction(userMonsterID, userMonsterMaterialID, userMonster, userMonsterMaterial, AwakeType, oldAwake, userMonster.Awake, config.GoldRequire);
                ActionWriter jsonActionWriter = ActionWriter.InitWithAction(awakeAction);
                jsonActionWriter.Write();
            }
            catch (Exception actionEx)
            {
                Logger.LogMe(actionEx.Message);
            }
        }
        return rs;
    }

    /// <summary>
    /// Check Unlock Second Item
    /// </summary>
    /// <returns></returns>
    public bool CheckUnLockSecondItem(AppData.UserMonster userMonster, int awake)
    {
        if (userMonster.MasterMonster.MasterMonsterFamily.AwakeUnlockSecondItem != 0 && userMonster.MasterMonster != null && !userMonster.IsUnlockSecondItem && userMonster.MasterMonster.MasterMonsterFamily != null && userMonster.MasterMonster.MasterMonsterFamily.AwakeUnlockSecondItem <= awake)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Check Condition can awake Monster
    /// </summary>
    /// <returns></returns>
    public ValidateAwake CheckConditionAwakeMonster(AppData.UserMonster userMonster, AwakeType awakeType)
    {
        // Get Config
        var config = SF.Get<MasterAppSettingService>().GetConfig<AppData.MonsterAwakeConfig>();
        if (config == null)
        {
            return ValidateAwake.Limit;
        }
        // Check level Rartily
        if (config.RarityRequireTypeList != null && !config.RarityRequireTypeList.Contains(userMonster.MasterMonster.RarityType))
        {
            return ValidateAwake.Rartiry;
        }
        // Check is max level
        if (!userMonster.IsMaxLevel)
        {
            return ValidateAwake.Level;
        }
        // Is max awake
        if (userMonster.IsMaxAwake())
        {
            return ValidateAwake.MaxAwake;
        }
        // Check OverLimitLevel
        switch (awakeType)
        {
            case AwakeType.RARE_GACHA:
                if (userMonster.OverLimitLevel < config.LimitRareRequire)
                {
                    return ValidateAwake.Limit;
                }
                break;
            case AwakeType.OTHER:
                if (userMonster.OverLimitLevel < config.LimitOtherRequire)
                {
                    return ValidateAwake.Limit;
                }
                break;
            default:
                break;
        }
        return ValidateAwake.Success;
    }

    /// <summary>
    /// Check Material Awake
    /// </summary>
    /// <returns></returns>
    public bool CheckMaterialAwake(AppData.UserMonster UserMonster, string FamilyId, string monsterAwakeId)
    {
        if (UserMonster.MasterMonster.FamiyId == FamilyId && UserMonster.Id != monsterAwakeId && UserMonster.IsMaxLimit)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Update Time Show
    /// </summary>
    /// <returns></returns>
    public void UpdateTimeShow(long timeShow, AwakeType AwakeType)
    {
        // Update time awake
        switch (AwakeType)
        {
            case AwakeType.RARE_GACHA:
                // SetUpdateLong
                SF.Get<UserPreferenceService>().SetLong(GameDefine.NEW_MONSTER_AWAKE_RARE, TimeHelper.CurrentTimeStamp()); 
                break;
            case AwakeType.OTHER:
                // SetUpdateLong
                SF.Get<UserPreferenceService>().SetLong(GameDefine.NEW_MONSTER_AWAKE_OTHER, TimeHelper.CurrentTimeStamp());
                break;
        }
    }

    /// <summary>
    /// Check New Awake Monster All
    /// </summary>
    /// <returns></returns>
    public bool CheckNewAwakeMonsterAll()
    {
        bool isShowCheckNew = false;
        long timeRare = SF.Get<UserPreferenceService>().GetLong(GameDefine.NEW_MONSTER_AWAKE_RARE);
        long timeOther = SF.Get<UserPreferenceService>().GetLong(GameDefine.NEW_MONSTER_AWAKE_OTHER);
        StorageHelper.Begin(true);
        var listUserMonsterRare = SF.Get<MonsterService>().GetAllMonsterAwake(AwakeType.RARE_GACHA);
        foreach (var userMonster in listUserMonsterRare)
        {
            if (CheckConditionAwakeMonster(userMonster, AwakeType.RARE_GACHA) == ValidateAwake.Success)
            {
                if (userMonster.NewAwakeTime == 0)
                {
                    userMonster.NewAwakeTime = TimeHelper.CurrentTimeStamp();
                    SF.Get<MonsterService>().Update(userMonster,false);
                }
                if (userMonster.NewAwakeTime > timeRare)
                {
                    // Show New Icon
                    isShowCheckNew = true;
                }
            }
            else
            {
                if (userMonster.NewAwakeTime != 0)
                {
                    userMonster.NewAwakeTime = 0;
                    SF.Get<MonsterService>().Update(userMonster, false);
                }
            }
        }
        var listUserMonsterOther = SF.Get<MonsterService>().GetAllMonsterAwake(AwakeType.OTHER);
        foreach (var userMonster in listUserMonsterOther)
        {
            if (CheckConditionAwakeMonster(userMonster, AwakeType.OTHER) == ValidateAwake.Success)
            {
                if (userMonster.NewAwakeTime == 0)
                {
                    userMonster.NewAwakeTime = TimeHelper.CurrentTimeStamp();
                    SF.Get<MonsterService>().Update(userMonster, false);
                }
                if (userMonster.NewAwakeTime > timeOther)
                {
                    // Show New Icon
                    isShowCheckNew = true;
                }
            }
            else
            {
                if (userMonster.NewAwakeTime != 0)
                {
                    userMonster.NewAwakeTime = 0;
                    SF.Get<MonsterService>().Update(userMonster, false);
                }
            }
        }
        StorageHelper.Commit(true);

        return isShowCheckNew;
    }

    /// <summary>
    /// Check New Awake Monster By Type
    /// </summary>
    /// <returns></returns>
    public bool CheckNewAwakeMonsterByType(AwakeType AwakeType)
    {
        bool isNew = false;
        long time = 0;
        switch (AwakeType)
        {
            case AwakeType.RARE_GACHA:
                time = SF.Get<UserPreferenceService>().GetLong(GameDefine.NEW_MONSTER_AWAKE_RARE);
                break;
            case AwakeType.OTHER:
                time = SF.Get<UserPreferenceService>().GetLong(GameDefine.NEW_MONSTER_AWAKE_OTHER);
                break;
        }

        var listUserMonster = SF.Get<MonsterService>().GetAllMonsterAwake(AwakeType);
        if (listUserMonster != null && listUserMonster.Count > 0)
        {
            for (int i = 0; i < listUserMonster.Count; i++)
            {
                if (listUserMonster[i].NewAwakeTime > time)
                {
                    // Show New Icon
                    isNew = true;
                    break;
                }
            }
        }
        return isNew;
    }

    /// <summary>
    /// Check Get Time Show By Type
    /// </summary>
    /// <returns></returns>
    public long GetTimeShowByType(AwakeType AwakeType)
    {
        long time = 0;
        switch (AwakeType)
        {
            case AwakeType.RARE_GACHA:
                // GetLong
                time = SF.Get<UserPreferenceService>().GetLong(GameDefine.NEW_MONSTER_AWAKE_RARE);
                break;
            case AwakeType.OTHER:
                // GetLong
                time = SF.Get<UserPreferenceService>().GetLong(GameDefine.NEW_MONSTER_AWAKE_OTHER);
                break;
        }
        return time;
    }
    #endregion
}
