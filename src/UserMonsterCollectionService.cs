/*
 * Keeps the player's monster collection records, keyed by master monster id, and builds and orders
 * the icon list shown for the collection. GetListCollection makes the icons from master data, and
 * SortListCollection narrows them with attribute, class and passive filters and then orders them
 * by a chosen key. The Save overloads and SaveList create or update records, setting State and
 * stamping FirstTimeCollected the first time a record reaches state 1. Once a record is in state 1
 * its State is never changed again. The remaining queries read stored records for overlimit totals
 * and event-monster checks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using AppData;

public class UserMonsterCollectionService : DomainService<UserMonsterCollection>
{
    #region Private Members
    /// <summary>
    /// Master monster data source read by GetListCollection; set in the constructor alongside fda.
    /// </summary>
    private CRUD<MasterMonster> masterMonsterCrud;

    #endregion
    #region Constructors
    public UserMonsterCollectionService()
    {
        // fda is the inherited collection record store; every read and write of records below goes
        // through it.
        this.fda = CRUDFactory.GetCRUDByModel<UserMonsterCollection>();
        this.masterMonsterCrud = CRUDFactory.GetCRUDByModel<MasterMonster>();
    }

    #endregion

    #region Private Method
    public List<UserMonsterCollection> GetListUserCollection()
    {
        return this.fda.GetListAll().OrderBy(o => o.MasterMonsterObj.CollectionNo).ToList();
    }
    #endregion
    /// <summary>
    /// Filters run in the order attribute, class, passive, and each one keeps only icons with
    /// SortPriority 1, so any active filter drops SortPriority 0 entries. The result layout depends
    /// on sortType: stat sorts give owned non-black icons sorted, then black ones, then
    /// SortPriority 0. COLLECTION_NO gives everything by CollectionNo. ATTRIBUTE and RARITY give
    /// sorted SortPriority 1 icons, then SortPriority 0 ones.
    /// </summary>
    public List<MonsterCollectionIconController> SortListCollection(List<MonsterCollectionIconController> listCollection,MonsterService.UserMonsterSortEnum sortType, List<AttributeTypeEnum> filterAtt = null,List<string> filterClass = null,List<StatusTypeEnum> passiveEffect = null)
    {
        // Where(o => true) wraps the input as a lazy sequence, so the filters below chain onto it
        // without changing listCollection.
        IEnumerable<MonsterCollectionIconController> masterList = listCollection.Where(o => true);
        if(filterAtt != null && filterAtt.Count > 0)
        {
            masterList = masterList.Where(o=> filterAtt.Contains(o.userMonster.AttributeType) && o.SortPriority == 1).OrderByDescending(o => o.SortPriority).ThenBy(o => o.MasterMonster.CollectionNo);
        }
        if(filterClass != null && filterClass.Count > 0)
        {
            masterList = masterList.Where(o=> filterClass.Contains(o.MasterMonster.ClassId) && o.SortPriority == 1).OrderByDescending(o => o.SortPriority).ThenBy(o => o.MasterMonster.CollectionNo);
        }
        if(passiveEffect != null && passiveEffect.Count > 0)
        {
            List<MonsterCollectionIconController> listCollectionPassive = new  List<MonsterCollectionIconController>();
            // ToList fixes the sequence built so far before the passive effects of each icon are
            // scanned.
            foreach(MonsterCollectionIconController icon in masterList.ToList())
            {
                if(icon.SortPriority == 1 && icon.userMonster.PassiveSkill.ListMasterPassiveEffect.Count > 0)
                {
                    foreach(MasterPassiveEffect passive in icon.userMonster.PassiveSkill.ListMasterPassiveEffect)
                    {
                        // An icon matches when any of its passive effects is STATE_TOLERANCE with
                        // a StatusType among the requested ones. The break adds each icon at most
                        // once.
                        if(passive.EffectType == PassiveEffectTypeEnum.STATE_TOLERANCE && passiveEffect.Contains(passive.StatusType))
                        {
                            listCollectionPassive.Add(icon);
                            break;
                        }
                    }
                }
            }
            // The passive scan keeps incoming order, so the result is reordered by CollectionNo
            // here.
            masterList = listCollectionPassive.Where(o => true).OrderBy(o => o.MasterMonster.CollectionNo);
        }
        // Every sort type except ATTRIBUTE, COLLECTION_NO and RARITY lands here. A type with no
        // case in the switch below leaves the owned icons in filtered order.
        if(sortType != MonsterService.UserMonsterSortEnum.ATTRIBUTE && sortType != MonsterService.UserMonsterSortEnum.COLLECTION_NO && sortType != MonsterService.UserMonsterSortEnum.RARITY)
        {
            // Icons are split into three groups: SortPriority 1 and not black, SortPriority 1 and
            // black, and SortPriority 0. An icon with any other SortPriority falls into no group
            // and is left out of the result.
            List<MonsterCollectionIconController> havings = masterList.Where(o => o.SortPriority == 1 && o.IsBlack == false).ToList();
            List<MonsterCollectionIconController> discovered = masterList.Where(o => o.SortPriority == 1 && o.IsBlack == true).ToList();
            List<MonsterCollectionIconController> undiscovereds = masterList.Where(o => o.SortPriority == 0).ToList();

            IEnumerable<MonsterCollectionIconController> masterListTemp = havings.Where(o => true);
            switch(sortType)
            {
                case MonsterService.UserMonsterSortEnum.ATK:
                    {
                        // Within havings the SortPriority and IsBlack keys are constant, so the
                        // stat and then CollectionNo decide. For example, ATK 120 (#5), 300 (#9)
                        // and 300 (#2) order as #2, #9, #5.
                        masterListTemp = masterListTemp.OrderByDescending(o => o.SortPriority).ThenBy(o => o.IsBlack).ThenByDescending(o => o.userMonster.ATK).ThenBy(o => o.MasterMonster.CollectionNo);
                    }
                    break;
                case MonsterService.UserMonsterSortEnum.DEF:
                    {
                        masterListTemp = masterListTemp.OrderByDescending(o => o.SortPriority).ThenBy(o => o.IsBlack).ThenByDescending(o => o.userMonster.DEF).ThenBy(o => o.MasterMonster.CollectionNo);
                    }
                    break;
                case MonsterService.UserMonsterSortEnum.HP:
                    {
                        masterListTemp = masterListTemp.OrderByDescending(o => o.SortPriority).ThenBy(o => o.IsBlack).ThenByDescending(o => o.userMonster.HP).ThenBy(o => o.MasterMonster.CollectionNo);
                    }
                    break;
                case MonsterService.UserMonsterSortEnum.SPEED:
                    {
                        masterListTemp = masterListTemp.OrderByDescending(o => o.SortPriority).ThenBy(o => o.IsBlack).ThenByDescending(o => o.userMonster.SPEED).ThenBy(o => o.MasterMonster.CollectionNo);
                    }
                    break;
            }
            // The result is sorted havings, then discovered, then undiscovereds; the last two keep
            // their masterList order.
            List<MonsterCollectionIconController> overLimitedList = new List<MonsterCollectionIconController>();
            foreach(MonsterCollectionIconController o in masterListTemp.ToList())
            {
                overLimitedList.Add(o);
            }
            foreach(MonsterCollectionIconController o in discovered)
            {
                overLimitedList.Add(o);
            }
            foreach(MonsterCollectionIconController o in undiscovereds)
            {
                overLimitedList.Add(o);
            }
            return overLimitedList;
        }
        else if(sortType == MonsterService.UserMonsterSortEnum.COLLECTION_NO)
        {
            // Unlike the other branches, all entries are kept whatever their SortPriority.
            masterList = masterList.OrderBy(o => o.MasterMonster.CollectionNo);
            return masterList.ToList();
        }
        else
        {
            // Here black icons stay in the SortPriority 1 group and are sorted together with owned
            // ones.
            List<MonsterCollectionIconController> havings = masterList.Where(o => o.SortPriority == 1).ToList();
            List<MonsterCollectionIconController> undiscovereds = masterList.Where(o => o.SortPriority == 0).ToList();
            IEnumerable<MonsterCollectionIconController> masterListTemp = havings.Where(o => true);
            switch(sortType)
            {
                case MonsterService.UserMonsterSortEnum.ATTRIBUTE:
                    {
                        // Attribute sorts ascending by enum value, while rarity below sorts
                        // descending; ties in both fall back to ascending CollectionNo.
                        masterListTemp = masterListTemp.OrderByDescending(o => o.SortPriority).ThenBy(o => o.userMonster.AttributeType).ThenBy(o => o.MasterMonster.CollectionNo);
                    }
                    break;
                case MonsterService.UserMonsterSortEnum.RARITY:
                    {
                        masterListTemp = masterListTemp.OrderByDescending(o => o.SortPriority).ThenByDescending(o => o.userMonster.Rarity).ThenBy(o => o.MasterMonster.CollectionNo);
                    }
                    break;
            }
            List<MonsterCollectionIconController> overLimitedList = new List<MonsterCollectionIconController>();
            foreach(MonsterCollectionIconController o in masterListTemp.ToList())
            {
                overLimitedList.Add(o);
            }
            foreach(MonsterCollectionIconController o in undiscovereds)
            {
                overLimitedList.Add(o);
            }
            return overLimitedList;
        }
        
    }
    
    
    /// <summary>
    /// Returns one icon per master monster whose NotShowInCollection is false, in ascending
    /// CollectionNo order. Icons are built from master data only.
    /// </summary>
    public List<MonsterCollectionIconController> GetListCollection()
    {
        List<MonsterCollectionIconController> listCollection = new List<MonsterCollectionIconController>(); 

        //mapping MasterMonter 
        IEnumerable<MasterMonster> listMasterMonster = this.masterMonsterCrud.GetListAll().Where(o => o.NotShowInCollection == false).OrderBy(o => o.CollectionNo);
        List<MasterMonster> masterMonsterList = listMasterMonster.ToList();
        foreach (MasterMonster masterMonster in masterMonsterList) 
        {
            listCollection.Add(new MonsterCollectionIconController(masterMonster));
        }
        
        return listCollection;
    }

    /// <summary>
    /// Each monster's MonsterId is saved with state 1 through the single-id Save, without a
    /// StorageHelper Begin/Commit pair. A null or empty list does nothing.
    /// </summary>
    public void SaveList(List<UserMonster> userMonsterLst,int state)
    {
        if(userMonsterLst != null && userMonsterLst.Count > 0)
        {
            foreach(UserMonster userMonster in userMonsterLst)
            {
                Save(userMonster.MonsterId,1);
            }
        }
    }

    /// <summary>
    /// All saves sit between StorageHelper.Begin and Commit, so the ids are written as one batch.
    /// </summary>
    public void Save(List<string> masterMonsterIdLst, int state)
    {
        StorageHelper.Begin();
        foreach (string masterMonsterId in masterMonsterIdLst)
        {
            Save(masterMonsterId, state);
        }
        StorageHelper.Commit();
    }

    public void Save(string masterMonsterId, int state)
    {
        UserMonsterCollection entity = this.fda.FindById(masterMonsterId);
        if (entity == null)
        {
            entity = new UserMonsterCollection();
            entity.Id = masterMonsterId;
            entity.State = (byte)state;
            // A new record gets a timestamp only when it is created in state 1.
            if (state == 1)
            {
                entity.FirstTimeCollected = TimeHelper.CurrentTimeStamp();
            }
            this.fda.Insert(entity);
        }
        else
        {            
            // State 1 is final: later calls never change it and only fill in a missing timestamp.
            // For example, a state 1 record with FirstTimeCollected 0 given Save(id, 0) gets a
            // timestamp and stays in state 1.
            if (entity.State == 1)
            {
                if (entity.FirstTimeCollected <= 0)
                {
                    entity.FirstTimeCollected = TimeHelper.CurrentTimeStamp();
                    this.fda.Update(entity);
                }
                return;
            }
           
            entity.State = (byte)state;
            // Moving into state 1 stamps the time only if none is stored yet, so an earlier
            // first-collection time is kept.
            if (entity.State == 1 && entity.FirstTimeCollected <= 0)
            {
                entity.FirstTimeCollected = TimeHelper.CurrentTimeStamp();
            }
            this.fda.Update(entity);
        }
    }

    public bool IsUserMonsterExistCollection(string masterMonsterId)
    {
        // True when any record exists for the id, whatever its State.
        return this.fda.GetAll().ContainsKey(masterMonsterId);
    }

    /// <summary>
    /// A monster counts as new unless a record exists with State 1; a record in state 0 is still
    /// new.
    /// </summary>
    public bool isNewMonster(string masterMonsterId)
    {
        UserMonsterCollection entity = this.fda.FindById(masterMonsterId);
        if (entity != null && entity.State == 1)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns one entry per input monster, in input order. The isNew flag for each MonsterId is
    /// computed once, before any save, so two copies of a never-collected monster are both marked
    /// new. Saving only after all flags are set is what keeps the second copy from reading as not
    /// new.
    /// </summary>
    public List<UserMonsterNew> SaveList(List<UserMonster> userMonsterLst)
    {
        List<UserMonsterNew> returnLst = new List<UserMonsterNew>();
        

        Dictionary<string, bool> dicNotExist = new Dictionary<string, bool>();
        if(userMonsterLst != null && userMonsterLst.Count > 0)
        {
            foreach (UserMonster userMonster in userMonsterLst)
            {
                UserMonsterNew userMonsterNew = new UserMonsterNew();
                userMonsterNew.userMonster = userMonster;
                if (dicNotExist.ContainsKey(userMonster.MonsterId))
                {
                    userMonsterNew.isNew = dicNotExist[userMonster.MonsterId];
                }
                else
                {
                    bool isNew = this.isNewMonster(userMonster.MonsterId);        
                    dicNotExist.Add(userMonster.MonsterId, isNew);
                    userMonsterNew.isNew = isNew;
                }
                returnLst.Add(userMonsterNew);
                
            }
        }

        // Each new id is saved once with state 1, however many copies were in the input.
        if (dicNotExist != null && dicNotExist.Count > 0)
        {
            foreach (KeyValuePair<string, bool> kv in dicNotExist)
            {
                if (kv.Value)
                {               
                    this.Save(kv.Key, 1);
                }
            }

        }

        return returnLst;
    }

    public int GetNumOverlimitByFamily(string familyId)
    {
        // Sums OverLimitMaxTimes over records whose master monster has the given FamiyId; the
        // result is 0 when none match.
        return this.GetListAll().Where(s => s.MasterMonsterObj.FamiyId == familyId).Sum(s => s.OverLimitMaxTimes);
    }

    public void SaveHighestOverLimit(UserMonster uMonster)
    {
        if (uMonster == null)
        {
            return;
        }

        // The record is looked up through the service instance that SF returns, by the monster's
        // MonsterId, and is written back through this instance's fda.
        var uMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
        var userMonsterCollection = uMonsterCollectionService.FindById(uMonster.MonsterId);
        if (userMonsterCollection != null)
        {

            // A record with OverLimitMaxTimes above 0 is set to HighestOverLimit 99. Otherwise
            // HighestOverLimit only rises to the monster's OverLimitLevel: a stored 3 becomes 5
            // for level 5, and stays 3 for level 2.
            if (userMonsterCollection.OverLimitMaxTimes > 0 && userMonsterCollection.HighestOverLimit != 99)
            {
                userMonsterCollection.HighestOverLimit = 99;
                this.fda.Update(userMonsterCollection);
            }
            else
            {
                if (uMonster.OverLimitLevel > userMonsterCollection.HighestOverLimit)
                {
                    userMonsterCollection.HighestOverLimit = (byte)uMonster.OverLimitLevel;
                    this.fda.Update(userMonsterCollection);
                }
            }
        }
    }

    /// <summary>
    /// Returns on the first record whose family SourceType is EVENT_QUEST and whose
    /// HighestOverLimit reaches level. Records with a null master monster or family are skipped,
    /// and an empty collection gives false.
    /// </summary>
    public bool IsHasMonsterEventOverlimit(int level)
    {
        var lstUMCollection = GetListAll();
        foreach (var uMonster in lstUMCollection)
        {
            if (uMonster.HighestOverLimit >= level &&
                uMonster.MasterMonsterObj != null &&
                uMonster.MasterMonsterObj.MasterMonsterFamily != null &&
                uMonster.MasterMonsterObj.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.EVENT_QUEST
                )
            {
                return true;
            }        
        }
        return false;
    }

    /// <summary>
    /// Same event-family scan, but a record matches when its OverLimitMaxTimes is above 0.
    /// </summary>
    public bool IsHasMonsterEventLimitOverlimit()
    {
        var lstUMCollection = GetListAll();
        foreach (var uMonster in lstUMCollection)
        {
            if (uMonster.OverLimitMaxTimes > 0 &&
                uMonster.MasterMonsterObj != null &&
                uMonster.MasterMonsterObj.MasterMonsterFamily != null &&
                uMonster.MasterMonsterObj.MasterMonsterFamily.SourceType == MonsterSourceTypeEnum.EVENT_QUEST
                )
            {
                return true;
            }
        }
        return false;
    }

}
