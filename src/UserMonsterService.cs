/*
 * Queries and edits the player's UserMonster records. Reads go through MonsterService's
 * GetAllUserMonster and GetUserMonsterById, while writes and inserts go through fda. The
 * constructor assigns fda together with monsterClassCrud, which serves the master monster class
 * list.
 */
using System.Collections.Generic;

using System.Linq;
using UnityEngine;
using AppData;
using GarveTec;

public class UserMonsterService : DomainService<AppData.UserMonster>
{
    CRUD<AppData.MasterMonsterClass> monsterClassCrud;

    public UserMonsterService()
    {
        fda = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
        monsterClassCrud = CRUDFactory.GetCRUDByModel<AppData.MasterMonsterClass>();
    }

    /// <summary>
    /// Returns monsters with the given rental status sorted by MonsterName. It returns null when
    /// MonsterService gives no list, and an empty list when nothing matches.
    /// </summary>
    public List<AppData.UserMonster> getUserMonsters(RentalStatusTypeEnum status)
    {
        List<AppData.UserMonster> monsters = SF.Get<MonsterService>().GetAllUserMonster();

       
        if (monsters != null)
        {
            var items = from monster in monsters
                        where monster.RentalStatusType == status
                        orderby monster.MonsterName
                        select monster;

            return items.ToList();
        }
        return null;
    }

    public void UpdateRentalStatus(string userMonsterId, RentalStatusTypeEnum type)
    {
        
    }

    public List<AppData.MasterMonsterClass> GetMonsterClassList()
    {
        return this.monsterClassCrud.GetListAll();
    }

    /// <summary>
    /// Builds a new monster under the rental's Id, copying level, experience, skills, effort and
    /// rebirth stats, flags and item from the rental's MonsterObj, then inserts it.
    /// </summary>
    public void CreateUserMonsterFromRental(AppData.SessionRental.Rental rentalObj, RentalStatusTypeEnum type)
    {
        var userMonster = new AppData.UserMonster();
        userMonster.Id = rentalObj.Id;
        userMonster.MonsterId = rentalObj.MonsterObj.MonsterId;
        userMonster.Level = rentalObj.MonsterObj.Level;
        userMonster.Exp = rentalObj.MonsterObj.Exp;
        userMonster.OverLimitLevel = rentalObj.MonsterObj.OverLimitLevel;
        userMonster.ActiveSkillList = rentalObj.MonsterObj.ActiveSkillList;
        userMonster.UnlockSkillList = rentalObj.MonsterObj.UnlockSkillList;
        userMonster.PersonalityType = rentalObj.MonsterObj.PersonalityType;
        userMonster.EffortHp = rentalObj.MonsterObj.EffortHp;
        userMonster.EffortAtk = rentalObj.MonsterObj.EffortAtk;
        userMonster.EffortDef = rentalObj.MonsterObj.EffortDef;
        userMonster.EffortSpeed = rentalObj.MonsterObj.EffortSpeed;
        userMonster.RebirthTime = rentalObj.MonsterObj.RebirthTime;
        userMonster.RebirthHp = rentalObj.MonsterObj.RebirthHp;
        userMonster.RebirthAtk = rentalObj.MonsterObj.RebirthAtk;
        userMonster.RebirthDef = rentalObj.MonsterObj.RebirthDef;
        userMonster.RebirthSpeed = rentalObj.MonsterObj.RebirthSpeed;
        userMonster.IsFavourite = rentalObj.MonsterObj.IsFavourite;
        userMonster.IsNew = rentalObj.MonsterObj.IsNew;
        userMonster.ItemId = rentalObj.MonsterObj.ItemId;

        fda.Insert(userMonster);
    }

    /// <summary>
    /// Deletes the found object, not the id; an unknown id does nothing.
    /// </summary>
    public void DeleteUserMonster(string userMonsterId)
    {
        AppData.UserMonster userMonster = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId);
        if (userMonster != null)
        {
            fda.Delete(userMonster);
        }
    }

    /// <summary>
    /// Matches on the instance Id, so it answers whether this particular monster is owned.
    /// </summary>
    public bool isExist(string UserMonsterID)
    {
        List<AppData.UserMonster> monsters = SF.Get<MonsterService>().GetAllUserMonster();

        if (monsters != null)
        {
            var items = from monster in monsters
                        where monster.Id == UserMonsterID
                        select monster;

            if (System.Linq.Enumerable.ToList(items).Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Does nothing when no monster has this id; otherwise it stores the new ItemId.
    /// </summary>
    public void SetItem(string userMonsterId, string itemId)
    {
        AppData.UserMonster userMonster = SF.Get<MonsterService>().GetUserMonsterById(userMonsterId);
        if (userMonster != null)
        {
            userMonster.ItemId = itemId;
            fda.Update(userMonster);
        }
    }

    /// <summary>
    /// Matches on the master MonsterId, so it is true when any owned monster is of that kind.
    /// </summary>
    public bool isExistInUserMonster(string MasterMonsterId)
    {
        List<AppData.UserMonster> monsters = SF.Get<MonsterService>().GetAllUserMonster();

        if (monsters != null)
        {

            UserMonster monstersRet = monsters.Where(monster => monster.MonsterId == MasterMonsterId).FirstOrDefault();

            if (monstersRet != null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Uses the same test as isExistInUserMonster: true when any owned monster has this MonsterId.
    /// </summary>
    public bool IsExistFusionMonster(string MasterMonsterId)
    {
        List<AppData.UserMonster> monsters = SF.Get<MonsterService>().GetAllUserMonster();

        if (monsters != null)
        {

            UserMonster monstersRet = monsters.Where(monster => monster.MonsterId == MasterMonsterId).FirstOrDefault();
            if (monstersRet != null)
            {
                return true;
            }
        }
        return false;
    }
}
