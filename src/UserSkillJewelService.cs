/*
 * Keeps the player's skill jewels. It lists, filters and sorts them, checks which monsters a jewel
 * fits, builds and applies skill replacements on monsters, sells jewels for gold and medals, and
 * saves new jewels. A replacement runs in two steps. LearnSkillJewel, LearnSkill or
 * LearnSkillAfterBattle first validate the request and return a SkillJewelResult that holds an
 * edited copy of the monster next to the unedited one. Nothing is stored until ProcessLearnSkill
 * writes the new monster, deletes a used jewel, writes the action and event logs and syncs.
 * Selling has the same shape: SellSkillResult only totals the prices, and ProcessSellSkill applies
 * them to UserInfo, deletes the jewels and logs the sale.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using AppData;
using static CommonObj;
/// <summary>
/// Service over the stored UserSkillJewel rows. The inherited crud field and the other repositories
/// are set once in the constructor, and the instance methods reuse them.
/// </summary>
public class UserSkillJewelService : DomainService<UserSkillJewel>
{
    private CRUD<UserMonster> userMonsterCrud;
    private CRUD<UserInfo> userInfoCrud;
    private CRUD<MasterSkill> masterSkillCrud;
    private CRUD<MasterSkillJewel> masterSkillJewelCrud;
    private AchievementService achievementService;

    public UserSkillJewelService()
    {
        // The base-class crud is the UserSkillJewel repository; every crud call below runs against
        // jewel rows.
        crud = CRUDFactory.GetCRUDByModel<UserSkillJewel>();
        userMonsterCrud = CRUDFactory.GetCRUDByModel<UserMonster>();
        userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        masterSkillCrud = CRUDFactory.GetCRUDByModel<MasterSkill>();
        masterSkillJewelCrud = CRUDFactory.GetCRUDByModel<MasterSkillJewel>();
        achievementService = SF.Get<AchievementService>();
    }

    public int GetCurrentUserSkillJewel()
    {
        // Number of jewels stored now. Compare it with GetMaxUserSkillJewel for the box capacity.
        return crud.Count();
    }


    public int GetMaxUserSkillJewel()
    {
        // The capacity comes from the single UserInfo row's SkillBox. When no row exists the
        // method returns 0.
        UserInfo userInfo = userInfoCrud.FindOne();
        if (userInfo != null)
        {
            return (int)userInfo.SkillBox;
        }
        return 0;
    }

    public List<UserSkillJewel> GetListSkillJewel()
    {
        return crud.GetListAll();
    }

    public List<UserSkillJewel> GetListFilter(List<AttributeTypeEnum> lstAttribute = null, SkillJewelSortEnum sort = SkillJewelSortEnum.NONE, bool favorite = false)
    {
        // Where(o => true) only turns the list into an IEnumerable, so the later filters and the
        // sort chain lazily. Nothing is evaluated until ToList at the end.
        IEnumerable<UserSkillJewel> lstJewelSkill = GetListSkillJewel().Where(o => true);

        if (favorite)
        {
            lstJewelSkill = lstJewelSkill.Where(o => o.IsFavorite == true);
        }
        if (lstAttribute != null && lstAttribute.Count > 0)
        {
            // The attribute filter reads the attribute through MasterSkillJewel.MasterSkill, while
            // the sorts below use the jewel's own AttributeType.
            lstJewelSkill = lstJewelSkill.Where(s => lstAttribute.Contains(s.MasterSkillJewel.MasterSkill.AttributeType));
        }

        // Every sort breaks ties the same way: favorites first (true sorts above false when
        // descending), then IdLongType from high to low, then new before not-new. For example, two
        // jewels with the same attribute where only one is a favorite put the favorite first.
        switch (sort)
        {
            case SkillJewelSortEnum.ATTRIBUTE:
                lstJewelSkill = lstJewelSkill.OrderBy(o => o.AttributeType).ThenByDescending(o => o.IsFavorite).ThenByDescending(o => o.IdLongType).ThenByDescending(o => o.IsNew);
                break;
            case SkillJewelSortEnum.RARITY:
                lstJewelSkill = lstJewelSkill.OrderByDescending(o => o.RarityType).ThenByDescending(o => o.IsFavorite).ThenByDescending(o => o.IdLongType).ThenByDescending(o => o.IsNew);
                break;
            case SkillJewelSortEnum.RECEIVED_DATE:
                lstJewelSkill = lstJewelSkill.OrderByDescending(o => o.ReceiveDate).ThenByDescending(o => o.IsFavorite).ThenByDescending(o => o.IdLongType).ThenByDescending(o => o.IsNew);
                break;

            // NONE and FAVOURITE both reach this branch and so get the same order as ATTRIBUTE.
            default:
                lstJewelSkill = lstJewelSkill.OrderBy(o => o.AttributeType).ThenByDescending(o => o.IsFavorite).ThenByDescending(o => o.IdLongType).ThenByDescending(o => o.IsNew);
                break;
        }
        return lstJewelSkill.ToList();
    }




    /// <summary>
    /// Builds, but does not store, the replacement of the skill in slot position (1-based) with the
    /// jewel's skill. The caller passes the result to ProcessLearnSkill with SKILL_JEWEL to apply
    /// it.
    /// </summary>
    public SkillJewelResult LearnSkillJewel(string userMonsterId, string userSkillJewelId, int position)
    {

        SkillJewelResult result = new SkillJewelResult();

        // The validator's bool return is ignored. It writes result.result, errorCode and
        // errorMessage, and the check below reads result.result.
        ValidateLearnSkillJewel(userMonsterId, userSkillJewelId, position, result);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }

        // The monster is fetched again because the validator keeps its lookup in a local.
        UserMonster currentMonster = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId, false);
        UserSkillJewel userSkillJewelInfo = crud.FindById(userSkillJewelId);

        // The clone is edited so that OldMonster keeps the pre-change state for the action log. A
        // plain MemberClone would share the ActiveSkillList items with currentMonster, so the write
        // below would also land on the old monster. Copy() avoids that by copying each
        // item.
        UserMonster userMonster = Copy(currentMonster);
        // Slots are 1-based, so position 2 reads and writes ActiveSkillList[1].
        result.OldSkillId = userMonster.ActiveSkillList[position - 1].Id;
        // NewSkillId is taken from MasterSkillJewel.SkillId, while the slot itself is written with
        // MasterSkillJewel.MasterSkill.Id.
        result.NewSkillId = userSkillJewelInfo.MasterSkillJewel.SkillId;
        userMonster.ActiveSkillList[position - 1].Id = userSkillJewelInfo.MasterSkillJewel.MasterSkill.Id;
        //Refresh lai cac Active Skill
        userMonster.RefreshActiveSkills();
        result.NewMonster = userMonster;
        result.userSkillJewelObj = userSkillJewelInfo;

        // OldMonster is the fetched instance itself, not the edited copy, so its slot still holds
        // the previous skill.
        result.OldMonster = currentMonster;
        result.SkillSlot = position;

        MasterSkill masterSkillRemove = masterSkillCrud.FindById(result.OldSkillId);
        // As in the validator, an old skill id with no master row is skipped
        // at this point.
        if (masterSkillRemove != null && masterSkillRemove.IsMiss)
        {
            // Mission progress is recorded now, while the monster change is only stored later by
            // ProcessLearnSkill.
            SF.Get<MissionService>().CompleteListMission(MissionConditionTypeEnum.REPLACE_SKILL_MISS);
        }
        return result;
    }

    /// <summary>
    /// Checks the request in a fixed order: monster id, monster type, jewel id, slot range, jewel
    /// master row, rarity, attribute, monster and class conditions, and finally the miss-skill
    /// rule. The first failing check sets the error code and message and returns false.
    /// </summary>
    private bool ValidateLearnSkillJewel(string userMonsterId, string userSkillJewelId, int position, SkillJewelResult result)
    {
        // FAIL is set up front so every early return leaves the result failed. Only the last step
        // turns it into SUCCESS.
        result.result = BusinessResult.FAIL;
        //Validate thong tin truyen tu client len
        UserMonster userMonster = null;
        UserSkillJewel userSkillJewelInfo = null;
        MasterSkillJewel currentMasterSkillJewel = null;
        MasterSkill currentMasterSkillRemove = null;

        // The assignment sits inside the condition. Short-circuiting means the lookup runs only
        // for a non-empty id, and a null monster gives the same error as an empty id.
        if (string.IsNullOrEmpty(userMonsterId) || (userMonster = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId, false)) == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_USER_MONSTER_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_MONSTER_INVALID;
            return false;
        }
        // MATERIAL_FUSION monsters can never take a jewel and are rejected with the general data
        // error.
        if (userMonster.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return false;
        }
        if (string.IsNullOrEmpty(userSkillJewelId) || (userSkillJewelInfo = crud.FindById(userSkillJewelId)) == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_SKILL_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_SKILL_INVALID;
            return false;
        }
        // Accepts 1 to Count. With four active skills, 0 and 5 are rejected and 1 to 4 pass.
        if (position < 1 || position > userMonster.ActiveSkillList.Count)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return false;
        }
        //Validate dieu kien thay the skill
        currentMasterSkillJewel = userSkillJewelInfo.MasterSkillJewel;
        if (currentMasterSkillJewel == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_SKILL_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_SKILL_INVALID;
            return false;
        }
        // Each condition list restricts only when it is non-null and non-empty. A missing or empty
        // list lets every monster through for that check.
        if (currentMasterSkillJewel.ConditionAcceptRarityTypeList != null && currentMasterSkillJewel.ConditionAcceptRarityTypeList.Count > 0 && !currentMasterSkillJewel.ConditionAcceptRarityTypeList.Contains(userMonster.MasterMonster.RarityType))
        {
            result.errorCode = SkillJewelResult.ERROR_CODE_CONDITION_RARITY_INVALID;
            result.errorMessage = SkillJewelResult.ERROR_MESSAGE_CONDITION_RARITY_INVALID;
            return false;
        }
        if (currentMasterSkillJewel.ConditionAcceptAttributeTypeList != null && currentMasterSkillJewel.ConditionAcceptAttributeTypeList.Count > 0 && !currentMasterSkillJewel.ConditionAcceptAttributeTypeList.Contains(userMonster.AttributeType))
        {
            result.errorCode = SkillJewelResult.ERROR_CODE_CONDITION_ATTRIBUTE_INVALID;
            result.errorMessage = SkillJewelResult.ERROR_MESSAGE_CONDITION_ATTRIBUTE_INVALID;
            return false;
        }
        if (currentMasterSkillJewel.ConditionAcceptMonsterList != null && currentMasterSkillJewel.ConditionAcceptMonsterList.Count > 0)
        {
            // Monster ids are compared as strings: each Id in the condition list is converted with
            // ToString and matched against the monster's MonsterId.
            if (!currentMasterSkillJewel.ConditionAcceptMonsterList.Select(s => s.Id.ToString()).Contains(userMonster.MonsterId))
            {
                result.errorCode = SkillJewelResult.ERROR_CODE_CONDITION_MONSTER_INVALID;
                result.errorMessage = SkillJewelResult.ERROR_MESSAGE_CONDITION_MONSTER_INVALID;
                return false;
            }
        }
        if (currentMasterSkillJewel.ConditionAcceptClassList != null && currentMasterSkillJewel.ConditionAcceptClassList.Count > 0)
        {
            // Class ids are matched as strings too, against MasterMonster.ClassId.
            if (!currentMasterSkillJewel.ConditionAcceptClassList.Select(s => s.Id.ToString()).Contains(userMonster.MasterMonster.ClassId))
            {
                result.errorCode = SkillJewelResult.ERROR_CODE_CONDITION_CLASS_INVALID;
                result.errorMessage = SkillJewelResult.ERROR_MESSAGE_CONDITION_CLASS_INVALID;
                return false;
            }
        }

        // The miss-skill rule is checked only when the monster has both raw and master
        // active-skill lists that are non-empty.
        if (userMonster.ActiveSkillList != null && userMonster.ActiveSkillList.Count > 0
            && userMonster.MasterActiveSkills != null && userMonster.MasterActiveSkills.Count > 0)
        {
            string activeSkillRemoveId = ((IEnumerable<ItemNum>)userMonster.ActiveSkillList).ElementAt(position - 1).Id;
            currentMasterSkillRemove = masterSkillCrud.FindById(activeSkillRemoveId);
            // A slot holding a miss skill may be overwritten only by a jewel with IsAcceptMiss. A
            // slot id with no master row is not blocked.
            if (currentMasterSkillRemove != null && currentMasterSkillRemove.IsMiss && !currentMasterSkillJewel.IsAcceptMiss)
            {
                result.errorCode = BusinessResult.ERROR_CODE_SKILL_MISS_INVALID;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_SKILL_MISS_INVALID;
                return false;
            }
        }

        result.result = BusinessResult.SUCCESS;
        return true;
    }

    /// <summary>
    /// Teaches a master skill directly, with no jewel. isRebirth lets the call overwrite a miss
    /// skill. As with the jewel path, the result is applied by ProcessLearnSkill.
    /// </summary>
    public virtual SkillJewelResult LearnSkill(string userMonsterId, string masterSkillId, int position, bool isRebirth = false)
    {
        SkillJewelResult result = new SkillJewelResult();

        ValidateLearnSkill(userMonsterId, masterSkillId, position, isRebirth, result);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }
        // The monster is looked up with true here, while the validator uses false.
        UserMonster currentMonster = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId, true);
        UserMonster newMonster = Copy(currentMonster);
        // Copy gives newMonster its own skill items, so this write leaves currentMonster's slot
        // unchanged.
        newMonster.ActiveSkillList[position - 1].Id = masterSkillId;
        //Refresh lai cac Active Skill
        newMonster.RefreshActiveSkills();

        result.OldMonster = currentMonster;
        result.NewMonster = newMonster;
        result.SkillSlot = position;

        // OldSkillId can be read after the edit because currentMonster kept its own items.
        result.OldSkillId = currentMonster.ActiveSkillList[position - 1].Id;
        result.NewSkillId = masterSkillId;

        // The STRENGTHEN mission is checked when the result is built, whether or not
        // ProcessLearnSkill runs later.
        SF.Get<MissionService>().CheckCompleteMission(MissionConditionTypeEnum.STRENGTHEN, null, null);
        return result;
    }

    /// <summary>
    /// Same as LearnSkill, except the caller supplies the monster object and there is no mission
    /// check. The validator still looks the monster up by its Id.
    /// </summary>
    public SkillJewelResult LearnSkillAfterBattle(UserMonster userMonster, string masterSkillId, int position, bool isRebirth = false)
    {
        SkillJewelResult result = new SkillJewelResult();

        ValidateLearnSkill(userMonster.Id, masterSkillId, position, isRebirth, result);
        if (result.result == BusinessResult.FAIL)
        {
            return result;
        }
        UserMonster newMonster = Copy(userMonster);
        newMonster.ActiveSkillList[position - 1].Id = masterSkillId;
        //Refresh lai cac Active Skill
        newMonster.RefreshActiveSkills();

        result.NewMonster = newMonster;
        result.OldMonster = userMonster;
        result.SkillSlot = position;

        result.OldSkillId = userMonster.ActiveSkillList[position - 1].Id;
        result.NewSkillId = masterSkillId;

        return result;
    }

    private UserMonster Copy(UserMonster userMonsterSrc)
    {
        // A null source yields null.
        if (userMonsterSrc == null)
        {
            return null;
        }

        // Only ActiveSkillList is rebuilt with copied items. Any other member comes from
        // MemberClone as it is.
        UserMonster result = (UserMonster)userMonsterSrc.MemberClone();
        List<ItemNum> lstSkill = new List<ItemNum>();

        foreach (ItemNum skill in userMonsterSrc.ActiveSkillList)
        {
            lstSkill.Add(skill.Copy());
        }
        result.ActiveSkillList = lstSkill;

        return result;
    }


    /// <summary>
    /// Validate thong tin cua skill truoc khi thuc hien thay the
    /// </summary>
    public virtual bool ValidateLearnSkill(string userMonsterId, string masterSkillId, int position, bool isRebirth, SkillJewelResult result)
    {
        // Same fail-first pattern as the jewel validator, but with fewer checks: there are no
        // monster-type, rarity, attribute, monster or class conditions.
        result.result = BusinessResult.FAIL;

        UserMonster userMonster = null;
        MasterSkill currentMasterSkillRemove = null;

        if (string.IsNullOrEmpty(userMonsterId) || (userMonster = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId, false)) == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_USER_MONSTER_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_MONSTER_INVALID;
            return false;
        }
        // The new skill must exist as a master skill row. Its id is not checked further.
        if (string.IsNullOrEmpty(masterSkillId) || masterSkillCrud.FindById(masterSkillId) == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_SKILL_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_SKILL_INVALID;
            return false;
        }
        if (position < 1 || position > userMonster.ActiveSkillList.Count)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return false;
        }

        if (userMonster.ActiveSkillList != null && userMonster.ActiveSkillList.Count > 0
            && userMonster.MasterActiveSkills != null && userMonster.MasterActiveSkills.Count > 0)
        {
            string activeSkillRemoveId = ((IEnumerable<ItemNum>)userMonster.ActiveSkillList).ElementAt(position - 1).Id;
            currentMasterSkillRemove = masterSkillCrud.FindById(activeSkillRemoveId);
            // Outside rebirth, a slot holding a miss skill cannot be replaced. Slots whose id has
            // no master row pass.
            if (currentMasterSkillRemove != null && currentMasterSkillRemove.IsMiss && !isRebirth)
            {
                result.errorCode = BusinessResult.ERROR_CODE_SKILL_MISS_INVALID;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_SKILL_MISS_INVALID;
                return false;
            }
        }

        result.result = BusinessResult.SUCCESS;
        return true;
    }


    /// <summary>
    /// lấy danh sách những con monster có thể thay skill từ chiếc SKILL_JEWEL
    /// </summary>
    public List<UserMonster> GetUserMonsterBySkillJewel(string userSkillJewelId)
    {
        // Rented monsters are dropped first, and only monsters with RentalStatusType NONE are
        // checked against the jewel.
        List<UserMonster> lstUserMonster = SF.Get<MonsterService>().GetAllUserMonster().Where(userMonster => userMonster.RentalStatusType == RentalStatusTypeEnum.NONE).ToList();
        if (lstUserMonster != null && lstUserMonster.Count > 0)
        {
            // The jewel is looked up once and reused for every monster.
            UserSkillJewel userSkillJewelInfo = crud.FindById(userSkillJewelId);
            for (int i = 0; i < lstUserMonster.Count; i++)
            {
                UserMonster monsterInfo = lstUserMonster[i];
                if (!ValidateSkillJewel(monsterInfo, userSkillJewelInfo))
                {
                    // After RemoveAt the next element shifts into index i, so i is stepped back.
                    // Otherwise that element would be skipped. For example, after removing index 2
                    // of [a,b,c,d], d moves to index 2 and is checked next.
                    lstUserMonster.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }
        return lstUserMonster;
    }

    /// <summary>
    /// lấy danh sách ID những con monster bị disabled khi sử dụng SKILL_JEWEL
    /// </summary>
    public List<string> GetListDisableMonster(string userSkillJewelId)
    {
        // Collects MonsterId values, not user monster ids, for monsters the jewel cannot be used
        // on. These are rented monsters plus those failing the jewel's conditions.
        List<string> lstUserMonsterDisable = new List<string>();
        List<UserMonster> lstUserMonster = SF.Get<MonsterService>().GetAllUserMonster();
        if (lstUserMonster != null && lstUserMonster.Count > 0)
        {
            UserSkillJewel userSkillJewelInfo = crud.FindById(userSkillJewelId);
            for (int i = 0; i < lstUserMonster.Count; i++)
            {
                if (lstUserMonster[i].RentalStatusType != RentalStatusTypeEnum.NONE)
                {
                    lstUserMonsterDisable.Add(lstUserMonster[i].MonsterId);
                    continue;
                }
                else if (!ValidateSkillJewel(lstUserMonster[i], userSkillJewelInfo))
                {
                    lstUserMonsterDisable.Add(lstUserMonster[i].MonsterId);
                    continue;
                }
            }
        }
        return lstUserMonsterDisable;
    }

    /// <summary>
    /// lay danh sách SKILL_JEWEL mà monster có thể học
    /// </summary>
    public List<UserSkillJewel> GetSkillJewelCanLearnByMonster(string userMonsterId)
    {
        // Keeps only the jewels whose conditions the given monster meets, removing the others from
        // the returned list in place.
        List<UserSkillJewel> lstUserSkillJewel = crud.GetListAll();
        if (lstUserSkillJewel != null && lstUserSkillJewel.Count > 0)
        {
            UserMonster monsterInfo = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId, false);
            for (int i = 0; i < lstUserSkillJewel.Count; i++)
            {
                UserSkillJewel userSkillJewelInfo = lstUserSkillJewel[i];
                // The same remove-and-step-back pattern as in GetUserMonsterBySkillJewel.
                if (!ValidateSkillJewel(monsterInfo, userSkillJewelInfo))
                {
                    lstUserSkillJewel.RemoveAt(i);
                    i--;
                    continue;
                }
            }
        }
        return lstUserSkillJewel;
    }

    /// <summary>
    /// Applies only the jewel's condition lists (rarity, attribute, monster, class), in the same
    /// order and with the same empty-list rule as ValidateLearnSkillJewel. It returns a bool with
    /// no error codes and skips the slot and miss checks.
    /// </summary>
    private bool ValidateSkillJewel(UserMonster monsterInfo, UserSkillJewel userSkillJewelInfo)
    {
        MasterSkillJewel skillJewel = null;
        skillJewel = userSkillJewelInfo.MasterSkillJewel;
        // A jewel without a master row fits no monster.
        if (skillJewel == null)
        {
            return false;
        }

        if (skillJewel.ConditionAcceptRarityTypeList != null && skillJewel.ConditionAcceptRarityTypeList.Count > 0 && !skillJewel.ConditionAcceptRarityTypeList.Contains(monsterInfo.MasterMonster.RarityType))
        {
            return false;
        }
        if (skillJewel.ConditionAcceptAttributeTypeList != null && skillJewel.ConditionAcceptAttributeTypeList.Count > 0 && !skillJewel.ConditionAcceptAttributeTypeList.Contains(monsterInfo.AttributeType))
        {
            return false;
        }
        if (skillJewel.ConditionAcceptMonsterList != null && skillJewel.ConditionAcceptMonsterList.Count > 0)
        {
            if (!skillJewel.ConditionAcceptMonsterList.Select(s => s.Id.ToString()).Contains(monsterInfo.MonsterId))
            {
                return false;
            }
        }
        if (skillJewel.ConditionAcceptClassList != null && skillJewel.ConditionAcceptClassList.Count > 0)
        {
            if (!skillJewel.ConditionAcceptClassList.Select(s => s.Id.ToString()).Contains(monsterInfo.MasterMonster.ClassId))
            {
                return false;
            }
        }
        return true;
    }


    /// <summary>
    /// Applies a SkillJewelResult produced by one of the Learn methods. Failed results have a null
    /// NewMonster and are ignored.
    /// </summary>
    public void ProcessLearnSkill(SkillJewelResult result, LearnSkillAction.LearnSkillEnum learnSkillType = LearnSkillAction.LearnSkillEnum.LEVEL_UP)
    {

        if (result.NewMonster != null)
        {
            if (result.NewMonster.UnlockSkillList != null && result.NewMonster.UnlockSkillList.Count > 0)
            {
                // Each stored learn removes the first pending entry from UnlockSkillList and from
                // UnlockSkillAwakeList, when those lists are non-empty.
                result.NewMonster.UnlockSkillList.RemoveAt(0);
            }
            if (result.NewMonster.UnlockSkillAwakeList != null && result.NewMonster.UnlockSkillAwakeList.Count > 0)
            {
                result.NewMonster.UnlockSkillAwakeList.RemoveAt(0);
            }

            // The edited copy replaces the stored monster. OldMonster is kept only for the logs
            // below.
            userMonsterCrud.Update(result.NewMonster);

            // The jewel path runs only when the type is SKILL_JEWEL and a jewel is attached. Any
            // other combination takes the else branch and logs without a jewel.
            if (learnSkillType == LearnSkillAction.LearnSkillEnum.SKILL_JEWEL && result.userSkillJewelObj != null)
            {
                // The ids are read before the jewel is deleted so the actions and event log can
                // still use them.
                string guid = result.userSkillJewelObj.GetId();
                string entityId = result.userSkillJewelObj.SkillJewelId;
                string skillId = result.userSkillJewelObj.MasterSkillJewel.MasterSkill.Id;
                SF.Get<MissionService>().CompleteSkillJewelMission(result.userSkillJewelObj.MasterSkillJewel.Id);
                // The used jewel is removed from storage, so it cannot be used twice.
                crud.Delete(result.userSkillJewelObj);
                SkillJewelUsedAction skillJewelUsedAction = new SkillJewelUsedAction(guid, entityId, skillId, result.NewMonster, result.OldSkillId);
                ActionWriter.InitWithAction(skillJewelUsedAction).Write();
                {
                    GarveTec.SinkBuilder actionLog = new GarveTec.SinkBuilder();
                    // Logged as a sink of one SKILL_JEWEL under USED_SKILL_JEWEL, with skill_id
                    // and monster_id added below.
                    GarveTec.SinkBuilder.SinkEntity sinkEntity = new GarveTec.SinkBuilder.SinkEntity(entityId, EntityTypeEnum.SKILL_JEWEL.ToString(), 1, ActionLogType.USED_SKILL_JEWEL.ToString());
                    actionLog.AppendEntity(sinkEntity);

                    actionLog.Append("skill_id", skillId);
                    actionLog.Append("monster_id", result.NewMonster.MonsterId);

                    GarveTec.LANBETOLog.LogEvent(actionLog);
                }
                // The learn action records the unedited OldMonster, the slot and both skill ids.
                LearnSkillAction action = new LearnSkillAction(LearnSkillAction.LearnSkillEnum.SKILL_JEWEL, result.OldMonster, result.OldSkillId, result.SkillSlot, result.NewSkillId, result.userSkillJewelObj);
                ActionWriter.InitWithAction(action).Write();
            }
            else
            {
                ActionWriter.InitWithAction(new LearnSkillAction(learnSkillType, result.OldMonster, result.OldSkillId, result.SkillSlot, result.NewSkillId, null)).Write();
            }
            // Runs for both branches, after the monster is stored.
            UserDataSyncService.SyncForLogic(DataLogicType.APPLY_SKILL);

        }
    }
    /// <summary>
    /// Totals the sale of the jewels whose Id is in lstSkillId and stores nothing. For example, two
    /// jewels priced at 100 and 250 gold and 1 and 0 medals give TotalSellGold 350 and
    /// TotalSellMedal 1. Ids that match no jewel add nothing.
    /// </summary>
    public SkillJewelResult SellSkillResult(List<string> lstSkillId)
    {
        SkillJewelResult result = new SkillJewelResult();

        List<UserSkillJewel> userSkillJewelLst = crud.GetListAll();
        if (userSkillJewelLst != null)
        {
            // soldJewels is a deferred query. It is enumerated again by Count() and ToList(), each time
            // against the list in memory.
            IEnumerable<UserSkillJewel> soldJewels = userSkillJewelLst.Where(s => lstSkillId.Contains(s.Id));
            foreach (UserSkillJewel info in soldJewels)
            {
                // Prices come from FindByIdFromDB. A jewel without a master row still counts in
                // TotalSellSkill but adds no gold or medals.
                MasterSkillJewel masterSkillJewel = masterSkillJewelCrud.FindByIdFromDB(info.SkillJewelId);
                if (masterSkillJewel != null)
                {
                    // The ObscuredInt totals are cast to int for the addition and then stored
                    // back.
                    result.TotalSellGold = (int)result.TotalSellGold + masterSkillJewel.GoldPrice;
                    result.TotalSellMedal = (int)result.TotalSellMedal + masterSkillJewel.MedalPrice;
                }
            }

            result.TotalSellSkill = soldJewels.Count();
            // TotalSkill counts every stored jewel before any deletion.
            result.TotalSkill = crud.Count();
            // ListSellSkill is the id list exactly as given. ProcessSellSkill later deletes by it.
            result.ListSellSkill = lstSkillId;
            result.UserSkillJewelSoldLst = soldJewels.ToList();

            result.result = BusinessResult.SUCCESS;
        }
        else
        {
            result.result = BusinessResult.FAIL;
        }

        return result;
    }

    public SkillJewelResult ProcessSellSkill(List<string> lstSkillId)
    {
        // Applies a successful SellSkillResult. Failures are returned unchanged.
        SkillJewelResult result = SellSkillResult(lstSkillId);
        if (result.result == BusinessResult.SUCCESS)
        {
            //edit Info
            UserInfo userInfo = userInfoCrud.FindOneFromDB();
            // A missing UserInfo row or a null id list turns the result into a data error before
            // anything is written.
            if (userInfo == null || result.ListSellSkill == null)
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
                return result;
            }
            // Gold is added as long and medals as int, and the row is stored before the jewels are
            // deleted.
            userInfo.Gold = (long)userInfo.Gold + (int)result.TotalSellGold;
            userInfo.RareMedal = (int)userInfo.RareMedal + (int)result.TotalSellMedal;
            userInfoCrud.Update(userInfo);

            UserAchievementWrapper userAchievementWrapper = achievementService.FindOne();
            // The sold gold is also added to the achievement wrapper's TotalGoldAcquired.
            userAchievementWrapper.TotalGoldAcquired += (int)result.TotalSellGold;

            //xóa bỏ các skill bị xóa ra khỏi list skill user
            crud.DeleteList(result.ListSellSkill);

            //LOG
            GarveTec.SourceBuilder actionLog = new GarveTec.SourceBuilder();
            IList<GarveTec.SourceBuilder.SourceEntity> sourceEnities = new List<GarveTec.SourceBuilder.SourceEntity>();

            // A gold source entity is always added, even for zero gold. A medal entity is added
            // only when medals were earned.
            DiamondGoldLog sourceLog = new DiamondGoldLog(TypeLogEnum.SOURCE, EntityTypeEnum.GOLD, (int)result.TotalSellGold, ActionLogType.SELL_SKILL_JEWEL.ToString());
            sourceEnities.Add(sourceLog.GetSource());

            if ((int)result.TotalSellMedal > 0)
            {
                GarveTec.SourceBuilder.SourceEntity medalSource = new GarveTec.SourceBuilder.SourceEntity("medal", EntityTypeEnum.MEDAL.ToString(), (int)result.TotalSellMedal, ActionLogType.SELL_SKILL_JEWEL.ToString());
                medalSource.SetEntityName("Medal");
                sourceEnities.Add(medalSource);
            }

            IList<GarveTec.SinkBuilder.SinkEntity> sinkEntities = new List<GarveTec.SinkBuilder.SinkEntity>();
            for (int i = 0; i < result.ListSellSkill.Count; i++)
            {
                // One sink entity of count 1 for each requested id.
                GarveTec.SinkBuilder.SinkEntity sinkEntity = new GarveTec.SinkBuilder.SinkEntity(result.ListSellSkill[i], EntityTypeEnum.SKILL_JEWEL.ToString(), 1, ActionLogType.SELL_SKILL_JEWEL.ToString());
                sinkEntities.Add(sinkEntity);
            }

            //gold beforeSource
            int goldNumSource = EntityUtil.NumberChange(EntityTypeEnum.GOLD, sourceEnities);
            if (goldNumSource > 0)
            {
                actionLog.Append("gold_num", goldNumSource);
                actionLog.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)(long)userInfo.Gold, goldNumSource, TypeLogEnum.SOURCE));
            }

            //medal beforeSource
            int medalNumSource = EntityUtil.NumberChange(EntityTypeEnum.MEDAL, sourceEnities);
            if (medalNumSource > 0)
            {
                actionLog.Append("medal_num", medalNumSource);
                actionLog.Append("medal_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.RareMedal, medalNumSource, TypeLogEnum.SOURCE));
            }
            // MinimizeList is applied to the source and the sink lists before each is logged as
            // its own event.
            actionLog.AppendEntities(EntityUtil.MinimizeList(sourceEnities));
            GarveTec.LANBETOLog.LogEvent(actionLog);

            GarveTec.SinkBuilder actionLogEntity = new GarveTec.SinkBuilder();
            actionLogEntity.AppendEntities(EntityUtil.MinimizeList(sinkEntities));
            GarveTec.LANBETOLog.LogEvent(actionLogEntity);
            //END LOG

            WriteLogSellSkill(result);

            UserDataSyncService.SyncForLogic(DataLogicType.SELL_SKILL);
        }
        return result;
    }

    private void WriteLogSellSkill(SkillJewelResult result)
    {
        List<UserSkillJewel> lstUserSkillSold = result.UserSkillJewelSoldLst;
        if (lstUserSkillSold != null && lstUserSkillSold.Count > 0)
        {
            foreach (UserSkillJewel skillSold in lstUserSkillSold)
            {
                MedalExchangeAction medalExchangeAction = new MedalExchangeAction(MedalExchangeAction.ActionType.ADD,
                                            MedalExchangeAction.SourceType.SKILL_JEWEL,
                                            skillSold.MasterSkillJewel.GetId(), 1, skillSold.MasterSkillJewel.MedalPrice);

                ActionWriter.InitWithAction(medalExchangeAction).Write();

                SkillJewelSoldAction actionSpecial = new SkillJewelSoldAction(skillSold.Id, skillSold.MasterSkillJewel.GetId(), skillSold.MasterSkillJewel.MedalPrice, skillSold.MasterSkillJewel.GoldPrice);
                ActionWriter.InitWithAction(actionSpecial).Write();
            }
        }
    }
    public static UserSkillJewel CreateNewUserSkillJewel(MasterSkillJewel masterSkillJewel)
    {
        // Builds a new jewel in memory with a fresh GUID, the current timestamp and IsNew set.
        // Storing it is left to the caller, for example through SaveNewUserSkillJewelFromList.
        UserSkillJewel userSkillJewel = new UserSkillJewel()
        {
            Id = GuidService.GetGUID(),
            SkillJewelId = masterSkillJewel.Id,
            ReceiveDate = TimeHelper.CurrentTimeStamp(),
            IsFavorite = false,
            IsLocked = false,
            IsNew = true
        };
        return userSkillJewel;
    }

    public void UnlockNewSkillJewel(string skillId)
    {
        // Clears IsNew on a stored jewel and does nothing for an unknown id.
        UserSkillJewel skillJewel = crud.FindById(skillId);
        if (skillJewel != null)
        {
            skillJewel.IsNew = false;
            crud.Update(skillJewel);
        }
    }

    public void LockSKillJewel(string jewelId, bool lockMonster)
    {
        // Sets IsFavorite to lockMonster. Empty ids and unknown jewels are ignored.
        if (string.IsNullOrEmpty(jewelId))
        {
            return;
        }
        var monsterEntity = crud.FindById(jewelId);
        // The jewel is written only when the flag actually changes.
        if (monsterEntity != null && monsterEntity.IsFavorite != lockMonster)
        {
            monsterEntity.IsFavorite = lockMonster;
            crud.Update(monsterEntity);
        }

    }

    /// <summary>
    ///  Lưu một list SkillJewel vào bảng userSkillJewel
    /// </summary>
    public static BusinessResult SaveNewUserSkillJewelFromList(List<UserSkillJewel> userSkillJewelLst, bool isCheckFull = false)
    {
        // Inserts the given jewels. When isCheckFull is set, it first fails with the box-full
        // error if UserInfoService reports the box cannot take this many more.
        BusinessResult result = new BusinessResult();
        CRUD<UserSkillJewel> crud = CRUDFactory.GetCRUDByModel<UserSkillJewel>();

        // The full check uses userSkillJewelLst.Count, so it runs before the null check below.
        if (isCheckFull && SF.Get<UserInfoService>().isSkillBoxFull(userSkillJewelLst.Count))
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_JEWEL_BOX_IS_FULL;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_JEWEL_BOX_IS_FULL;
            return result;
        }
        if (userSkillJewelLst != null && userSkillJewelLst.Count > 0)
        {
            crud.InsertList(userSkillJewelLst);
            // The NEW_SKILL_BOX preference is raised only when at least one jewel was inserted.
            SF.Get<UserPreferenceService>().SetBool(GameDefine.NEW_SKILL_BOX, true);
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public MasterSkillJewel FindMasterJewel(string jewelId)
    {
        // Uses its own MasterSkillJewel repository, not the masterSkillJewelCrud field. Returns
        // null when the id is not found.
        CRUD<MasterSkillJewel> jewelCrud = CRUDFactory.GetCRUDByModel<MasterSkillJewel>();

        MasterSkillJewel jewel = jewelCrud.FindById(jewelId);
        if (jewel != null)
        {
            return jewel;
        }

        return null;
    }

    public UserSkillJewel Update(UserSkillJewel skillJewel)
    {
        // Writes the given jewel through the jewel repository and returns what Update returns.
        return crud.Update(skillJewel);
    }
    /// <summary>
    /// Sort keys for GetListFilter. FAVOURITE has no case of its own there and sorts like
    /// ATTRIBUTE.
    /// </summary>
    public enum SkillJewelSortEnum
    {
        NONE = 0,
        ATTRIBUTE = 1,
        RARITY = 2,
        RECEIVED_DATE = 3,
        FAVOURITE = 4
    }
    /// <summary>
    /// Class chứa kết quả của logic learnSkill và bán skill
    /// </summary>
    public class SkillJewelResult : BusinessResult
    {
        /// <summary>
        /// Condition errors reported only by the jewel validator, one code per condition list.
        /// </summary>
        public static readonly int ERROR_CODE_CONDITION_RARITY_INVALID = 10000;
        public static readonly string ERROR_MESSAGE_CONDITION_RARITY_INVALID = "Invalid rarity!";

        public static readonly int ERROR_CODE_CONDITION_ATTRIBUTE_INVALID = 10001;
        public static readonly string ERROR_MESSAGE_CONDITION_ATTRIBUTE_INVALID = "Invalid attribute condition!";

        public static readonly int ERROR_CODE_CONDITION_MONSTER_INVALID = 10002;
        public static readonly string ERROR_MESSAGE_CONDITION_MONSTER_INVALID = "Invalid monster condition!";

        public static readonly int ERROR_CODE_CONDITION_CLASS_INVALID = 10003;
        public static readonly string ERROR_MESSAGE_CONDITION_CLASS_INVALID = "Invalid class condition!";

        public SkillJewelResult()
        {
        }

        /// <summary>
        /// OldMonster is the unedited monster and NewMonster the edited copy that ProcessLearnSkill
        /// stores.
        /// </summary>
        public UserMonster OldMonster { get; set; }
        public UserMonster NewMonster { get; set; }
        /// <summary>
        /// The 1-based slot that was replaced.
        /// </summary>
        public int SkillSlot { get; set; }
        public string NewSkillId { get; set; }
        public string OldSkillId { get; set; }
        /// <summary>
        /// Set only by LearnSkillJewel. ProcessLearnSkill deletes it when applying with
        /// SKILL_JEWEL.
        /// </summary>
        public UserSkillJewel userSkillJewelObj { get; set; }
        public List<string> ListSellSkill { get; set; }
        /// <summary>
        /// The sale totals are ObscuredInt and are cast to int wherever they are used.
        /// </summary>
        public ObscuredInt TotalSellGold { get; set; }
        public ObscuredInt TotalSellMedal { get; set; }
        public ObscuredInt TotalSellSkill { get; set; }
        public int TotalSkill { get; set; }
        /// <summary>
        /// The matched jewels that WriteLogSellSkill writes actions for.
        /// </summary>
        public List<UserSkillJewel> UserSkillJewelSoldLst { get; set; }
    }
}
