/*
 * Tracks a player's progress through collection series and turns it into series status, pending
 * badges and animations, and claimable rewards; each series lists monster families and each family
 * lists monsters. Progress enters through UpdateCollectionLogin, which re-evaluates every series,
 * and through CheckCollectionByMonster, which re-evaluates only the series that hold one monster's
 * family. Both update family records first, derive series status from them via
 * UpdateStatusSeriesCollection, and save between StorageHelper.Begin and Commit before a sync
 * call. The dictionaries _seriesUpdate and _familyUpdate are reset at the start of each pass and
 * carry dirty flags from the helpers back to the pass, so only changed records are written.
 * RemoveBadgeMonster later moves pending badges into already-shown lists, while EndAnimComplete
 * and ReceiveNormalComplete step the animation state forward.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using static CommonObj;
using System.Runtime.CompilerServices;
using MiniJSON;
using AppData;
using BriteLix;

public class CollectionRewardService : DomainService<UserCollectionReward>, IService
{
    /// <summary>
    /// Result of a reward claim: the base BusinessResult fields carry success or failure, and
    /// CollectionResult carries the user series record, which may be null when the series was not
    /// found.
    /// </summary>
    public class ReceiveCollectionResult : BusinessResult
    {
        public ReceiveCollectionResult(UserCollectionReward collectionReward)
        {
            CollectionResult = collectionReward;
        }
        public UserCollectionReward CollectionResult { get; set; }
    }

    #region private member
    private CRUD<MasterCollectionReward> _masterCollectionCrud;
    private CRUD<UserCollectionFamily> _userCollectionFamilyCrud;
    /// <summary>
    /// Key prefixes that keep the cache dictionaries' keys distinct; each is joined with a family
    /// id.
    /// </summary>
    private const string DEFAULT_LIST_SERIES_HAVE_FAMILY = "FAMILY_";
    private const string FAMILY_UPDATE = "FAMILY_UPDATE_";
    private const string CACHE_MONSTER = "CACHE_MONSTER_IN_FAMILY_";
    /// <summary>
    /// Lazily filled caches that, once set, are kept for the life of the service instance.
    /// </summary>
    private List<MasterCollectionReward> _lstCollectionRewards;
    private List<MasterMonster> _lstAllMasterMonsters;
    private MasterCollectionConfig _collectionConfig;
    /// <summary>
    /// Keyed by DEFAULT_LIST_SERIES_HAVE_FAMILY plus a family id; holds the ids of the series whose
    /// family list includes that family.
    /// </summary>
    private Dictionary<string, List<string>> _cacheListSeriesHaveFamily = new Dictionary<string, List<string>>();
    /// <summary>
    /// Keyed by CACHE_MONSTER plus a family id; holds the master monsters of that family.
    /// </summary>
    private Dictionary<string, List<MasterMonster>> _cacheListMonsterInFamily = new Dictionary<string, List<MasterMonster>>();
    /// <summary>
    /// Maps a monster id to its family id, filled only for monsters whose master record was found.
    /// </summary>
    private Dictionary<string, string> _cacheGetFamilyByMonster = new Dictionary<string, string>();
    /// <summary>
    /// Dirty flags per series id for the current pass: true means the record changed and must be
    /// written. AddBadgeMonster and the pass methods set them.
    /// </summary>
    private Dictionary<string, bool> _seriesUpdate = new Dictionary<string, bool>();
    /// <summary>
    /// Keyed by FAMILY_UPDATE plus a family id; true once a family has been fully evaluated in the
    /// current login pass, so series sharing the family don't evaluate it again.
    /// </summary>
    private Dictionary<string, bool> _cacheCheckFamily = new Dictionary<string, bool>();
    /// <summary>
    /// Dirty flags per family id for the current pass, set by UpdateOverLimitMonster,
    /// AddMonsterToFamily and UpdateStatusFamily when they change a family.
    /// </summary>
    private Dictionary<string, bool> _familyUpdate = new Dictionary<string, bool>();
    #endregion
    public CollectionRewardService()
    {
        // The CRUD handles must exist before any lookup, so they are created here and not on first
        // use.
        Init();
    }

    /// <summary>
    /// Sibling services are fetched from the SF locator on every access and are not stored.
    /// </summary>
    private UserMonsterCollectionService userMonsterCollectionService
    {
        get
        {
            return SF.Get<UserMonsterCollectionService>();
        }
    }

    private UserInfoService userInfoService
    {
        get
        {
            return SF.Get<UserInfoService>();
        }
    }

    private MonsterService monsterService
    {
        get
        {
            return SF.Get<MonsterService>();
        }
    }

    public void Init()
    {
        // _crud is the inherited handle used by Update, GetUserCollectionReward and the list
        // methods for user series records.
        _crud = CRUDFactory.GetCRUDByModel<UserCollectionReward>();
        _masterCollectionCrud = CRUDFactory.GetCRUDByModel<MasterCollectionReward>();
        _userCollectionFamilyCrud = CRUDFactory.GetCRUDByModel<UserCollectionFamily>();
    }

    /// <summary>
    /// Returns the master series list sorted by Priority, ties broken by numeric Id. For example,
    /// series "10" and "2" with equal priority come out as "2" then "10".
    /// </summary>
    public List<MasterCollectionReward> ListCollectionRewards()
    {
        // When the game setting hides collection rewards, a fresh empty list is returned and
        // nothing is cached, so a later call with the setting on still loads the master data.
        if (!GameSetting.IsShowCollectionReward())
        {
            return new List<MasterCollectionReward>();
        }

        if (_lstCollectionRewards == null)
        {
            _lstCollectionRewards = _masterCollectionCrud.GetListAll().OrderBy(s => s.Priority).ThenBy(s => PrimitiveHelper.StringToInt(s.Id)).ToList();
        }
        return _lstCollectionRewards;
    }

    /// <summary>
    /// Returns the ids of the master series whose ListFamily contains familyId. The result for each
    /// family is computed once and then reused, and it is empty when no series holds the family.
    /// </summary>
    private List<string> SeriesCollectionId(String familyId)
    {
        var key = DEFAULT_LIST_SERIES_HAVE_FAMILY + familyId;
        if (!_cacheListSeriesHaveFamily.ContainsKey(key))
        {
            var collectionIds = new List<string>();
            var lstCollection = ListCollectionRewards();
            for (int i = 0; i < lstCollection.Count; i++)
            {
                if (lstCollection[i].ListFamily.Contains(familyId)){
                    collectionIds.Add(lstCollection[i].Id);
                }
            }
            _cacheListSeriesHaveFamily.Add(key, collectionIds);
        }
        return _cacheListSeriesHaveFamily[key];
    }

    /// <summary>
    /// Loads every master monster once and returns that same list on every later access.
    /// </summary>
    public List<MasterMonster> LstAllMasterMonsters
    {
        get
        {
            if (_lstAllMasterMonsters == null)
            {
                _lstAllMasterMonsters = new List<MasterMonster>();
                _lstAllMasterMonsters = CRUDFactory.GetCRUDByModel<MasterMonster>().GetListAll();
            }
            return _lstAllMasterMonsters;
        }

    }
    /// <summary>
    /// Returns the master monsters of one family. A cache miss fills the buckets for all families
    /// in a single scan of every master monster and skips monsters already bucketed, so a later
    /// call for another family is served from the cache.
    /// </summary>
    public List<MasterMonster> CacheListMonsterInFamily(string familyId)
    {
        var key = CACHE_MONSTER + familyId;
        if (!_cacheListMonsterInFamily.ContainsKey(key))
        {
            var lstMonsters = SF.Get<CollectionRewardService>().LstAllMasterMonsters;
            for (int i = 0; i < lstMonsters.Count; i++)
            {
                var keyFamilly = CACHE_MONSTER + lstMonsters[i].FamiyId;
                if (!_cacheListMonsterInFamily.ContainsKey(keyFamilly))
                {
                    _cacheListMonsterInFamily.Add(keyFamilly, new List<MasterMonster>());
                    _cacheListMonsterInFamily[keyFamilly].Add(lstMonsters[i]);
                }
                else if(!_cacheListMonsterInFamily[keyFamilly].Contains(lstMonsters[i]))
                {
                    _cacheListMonsterInFamily[keyFamilly].Add(lstMonsters[i]);
                }
            }
        }

        // A family that no master monster belongs to gets an empty list stored, so repeated calls
        // for it don't rescan.
        if (!_cacheListMonsterInFamily.ContainsKey(key))
        {
            _cacheListMonsterInFamily.Add(key, new List<MasterMonster>());
        }
        return _cacheListMonsterInFamily[key];
    }

    /// <summary>
    /// Loads the single master config record on first access; when none is stored, a default
    /// instance is cached in its place, so callers never get null.
    /// </summary>
    public MasterCollectionConfig CollectionConfig
    {
        get{
            if (_collectionConfig == null)
            {
                _collectionConfig = CRUDFactory.GetCRUDByModel<MasterCollectionConfig>().FindOne();
                if (_collectionConfig == null)
                {
                    _collectionConfig = new MasterCollectionConfig();
                }
            }
            return _collectionConfig;
        }
    }

    /// <summary>
    /// True while the collection feature is locked for the player. With IsApplyPushMissionV2 on,
    /// the lock follows AreaService's special-area check; otherwise the collection is locked until
    /// mission MISSION_4 is unlocked.
    /// </summary>
    public bool IsLock
    {
        get
        {
            if (VersionControl.IsApplyPushMissionV2)
            {
				if(SF.Get<AreaService>().CheckStartInitSpecialArea()){
                    return true;
                }
            }
            else
            {
				if (!SF.Get<MissionService>().CheckUnlockState(GameDefine.MISSION_4, false))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Re-evaluates every master series for the player at login and creates missing user records.
    /// The three dirty and check dictionaries are replaced first, so flags from an earlier pass
    /// can't cause writes or skip family checks.
    /// </summary>
    public void UpdateCollectionLogin()
    {
        var lstCollections = ListCollectionRewards();
        _cacheCheckFamily = new Dictionary<string, bool>();
        _seriesUpdate = new Dictionary<string, bool>();
        _familyUpdate = new Dictionary<string, bool>();

        StorageHelper.Begin(isUser: true);
        for (var i = 0; i < lstCollections.Count; i++)
        {
            // A missing user series record is created in memory and always saved, even when
            // nothing else changed, so every master series ends up with a user record after login.
            var userCollection = GetUserCollectionReward(lstCollections[i].Id);
            var isNewRecord = false;
            var key = lstCollections[i].Id;
            // The flag is seeded with false so the read after CheckAndUpdateSeries finds a key;
            // AddBadgeMonster may raise it to true during the check.
            if (!_seriesUpdate.ContainsKey(key)){
                _seriesUpdate.Add(key, false);
            }
            else{
                _seriesUpdate[key] = false;
            }
            if(userCollection == null){
                userCollection = new UserCollectionReward();
                userCollection.Id = lstCollections[i].Id;
                isNewRecord = true;
            }

            // The status before the check lets WriteActionLog tell which completion steps this
            // pass crossed.
            var beforeStatus = userCollection.SeriesCollectedResult;
            // A series already FULL_COMPLETE is not re-checked; it is only saved when it is new.
            if (userCollection.SeriesCollectedResult != CollectedTypeEnum.FULL_COMPLETE)
            {
                var result = CheckAndUpdateSeries(userCollection);
                if (!_seriesUpdate[key])
                {
                    _seriesUpdate[key] = result;
                }
            }
            if (isNewRecord || _seriesUpdate[key]){
                Update(userCollection);
                WriteActionLog(userCollection, beforeStatus);
            }
        }
        // Runs after the series loop, still inside the storage bracket, so the view flag is
        // updated together with the series records.
        CheckViewCollection(true);

        StorageHelper.Commit(isUser: true);
        UserDataSyncService.SyncForLogic(DataLogicType.COLLECTION_REWARD);
    }
    
    /// <summary>
    /// Check and update data user collection reward
    /// Param userCollection
    /// return true if the series changed
    /// </summary>
    private bool CheckAndUpdateSeries(UserCollectionReward userCollection)
    {
        // Evaluates every family of one series through CheckAndUpdateFamily, in master list order,
        // and then derives the series status from the returned family records. Returns false
        // without any work when the series or its master record is missing or the series has no
        // families.
        if (userCollection == null || userCollection.MasterCollectionReward == null)
        {
            return false;
        }
        var lstFamilys = userCollection.MasterCollectionReward.ListFamily;
        if (lstFamilys.Count < 1)
        {
            return false;
        }
        var lstCheck = new List<UserCollectionFamily>();
        for (int i = 0; i < lstFamilys.Count; i++)
        {
            lstCheck.Add(CheckAndUpdateFamily(lstFamilys[i], userCollection));
        }

        return UpdateStatusSeriesCollection(userCollection, lstCheck);
    }

    /// <summary>
    /// Check and get data user collection family
    /// Param familyId
    /// </summary>
    private UserCollectionFamily CheckAndUpdateFamily(string familyId, UserCollectionReward uCollection)
    {
        // Brings one family record up to date for a login pass and adds badges to uCollection. The
        // first time a family is seen in the pass, every monster in it is checked against the user
        // monster collection. When another series sharing the family reaches it later in the same
        // pass, only the stored collected lists are replayed as badges for that series.
        var userFamily = GetUserCollectionFamily(familyId);
        var isNewRecord = false;
        if (userFamily == null)
        {
            userFamily = new UserCollectionFamily();
            userFamily.Id = familyId;
            isNewRecord = true;
        }
        // Seeded with false so the read before the save finds a key; the helper methods called
        // below set it to true when they change the family.
        if (!_familyUpdate.ContainsKey(userFamily.Id)){
            _familyUpdate.Add(userFamily.Id, false);
        }
        else{
            _familyUpdate[userFamily.Id] = false;
        }

        var keyCacheCheck = FAMILY_UPDATE + userFamily.Id;
        if (!_cacheCheckFamily.ContainsKey(keyCacheCheck) || !_cacheCheckFamily[keyCacheCheck])
        {
            var lstMonstersInFamily = userFamily.ListMonsterInFamily;
            // Only monsters whose collection entry has State equal to 1 count. Each one first has
            // its highest over-limit recorded, and it counts as a limit monster when
            // OverLimitMaxTimes is above 0.
            for (int i = 0; i < lstMonstersInFamily.Count; i++)
            {
                var monsterId = lstMonstersInFamily[i];
                var collection = userMonsterCollectionService.FindById(monsterId);
                if (collection != null && collection.State == 1)
                {
                    userFamily = UpdateOverLimitMonster(userFamily, monsterId, collection.HighestOverLimit, false);
                    if (collection.OverLimitMaxTimes > 0)
                    {
                        userFamily = AddMonsterToFamily(true, userFamily, monsterId, uCollection);
                    }
                    else
                    {
                        userFamily = AddMonsterToFamily(false, userFamily, monsterId, uCollection);
                    }
                }
            }
            // The family's size is taken from its own ListMonsterInFamily, so a family with 4
            // listed monsters needs 4 collected monsters to reach FULL_COMPLETE.
            userFamily = UpdateStatusFamily(userFamily, lstMonstersInFamily.Count);
        }
        else
        {
            // When the series' over-limit condition is already met by this family, every collected
            // monster is badged as a limit monster; monsters in the limit list are badged as limit
            // in either case.
            var isLimit = IsClearOverLimitType(uCollection.MasterCollectionReward, userFamily);
            for (int i = 0; i < userFamily.ListMonsterCollected.Count; i++)
            {
                uCollection = AddBadgeMonster(isLimit, uCollection, userFamily.ListMonsterCollected[i]);
            }
            for (int i = 0; i < userFamily.ListMonsterLimitCollected.Count; i++)
            {
                uCollection = AddBadgeMonster(true, uCollection, userFamily.ListMonsterLimitCollected[i]);
            }
        }
            
        // New families are always written, so a record exists after the first check even when no
        // monster is collected.
        if (isNewRecord || _familyUpdate[userFamily.Id]){
            _userCollectionFamilyCrud.Update(userFamily);
        }
        // Marks the family as fully evaluated for the rest of this login pass;
        // UpdateCollectionLogin clears the marks at its next start.
        if (!_cacheCheckFamily.ContainsKey(keyCacheCheck))
        {
            _cacheCheckFamily.Add(keyCacheCheck, true);
        }
        else if(!_cacheCheckFamily[keyCacheCheck])
        {
            _cacheCheckFamily[keyCacheCheck] = true;
        }
        return userFamily;
    }
  
    /// <summary>
    /// Run check collecation when monster collect, lv, evo or power_up
    /// </summary>
    public void CheckCollectionByMonster(UserMonster monster)
    {
        if (TutorialService.IsTutorial())
        {
            return;
        }
        if (monster == null || monster.MasterMonster == null)
        {
            return;
        }
        var familyId = monster.MasterMonster.FamiyId;

        var lstCollectionId = SeriesCollectionId(familyId);
        if (lstCollectionId.Count < 1)
        {
            return;
        }

        StorageHelper.Begin(isUser: true);

        // Only the dirty flags are reset here; the marks in _cacheCheckFamily are left for the
        // login pass to manage.
        _seriesUpdate = new Dictionary<string, bool>();
        _familyUpdate = new Dictionary<string, bool>();

        #region Family only check in family that monster belong = family_has_monster
        // The monster's own family is updated once, before any series, with no series record
        // passed in, so AddMonsterToFamily adds no badges here; badges are added per series in the
        // loop below.
        var userFamily = GetUserCollectionFamily(familyId);
        var isNewRecord = false;
        if (userFamily == null)
        {
            userFamily = new UserCollectionFamily();
            userFamily.Id = familyId;
            isNewRecord = true;
        }
        if (!_familyUpdate.ContainsKey(userFamily.Id))
        {
            _familyUpdate.Add(userFamily.Id, false);
        }
        else
        {
            _familyUpdate[userFamily.Id] = false;
        }
        // Called without a limit, so the monster's highest over-limit is looked up in the user
        // monster collection and stored only if it is higher than the value already recorded.
        userFamily = UpdateOverLimitMonster(userFamily, monster.MonsterId);
        // IsMaxLimit decides whether the monster enters the limit list; entering it can also pull
        // the family's other collected monsters into that list.
        if (monster.IsMaxLimit)
        {
            userFamily = AddMonsterToFamily(true, userFamily, monster.MonsterId, null);
        }
        else
        {
            userFamily = AddMonsterToFamily(false, userFamily, monster.MonsterId, null);
        }
        userFamily = UpdateStatusFamily(userFamily, userFamily.ListMonsterInFamily.Count);
        if (isNewRecord || _familyUpdate[userFamily.Id])
        {
            _userCollectionFamilyCrud.Update(userFamily);
        }
        #endregion

        // Each series that contains this family is re-evaluated, using the updated family record
        // plus the stored records of its other families; series already FULL_COMPLETE are skipped.
        for (int j = 0; j < lstCollectionId.Count; j++)
        {
            var lstCheckUFamily = new List<UserCollectionFamily>();
            lstCheckUFamily.Add(userFamily);

            var userCollection = GetUserCollectionReward(lstCollectionId[j]);
            if (!_seriesUpdate.ContainsKey(userCollection.Id))
            {
                _seriesUpdate.Add(userCollection.Id, false);
            }
            else
            {
                _seriesUpdate[userCollection.Id] = false;
            }

            if (userCollection.SeriesCollectedResult != CollectedTypeEnum.FULL_COMPLETE)
            {
                var beforeResult = userCollection.SeriesCollectedResult;
                var isLimit = false;
                var lstLimit = userFamily.ListMonsterLimitCollected;
                // If this family meets the series' over-limit condition, every collected monster
                // of the family is badged as a limit monster; otherwise only this monster is, and
                // only when it is already in the family's limit list.
                if (IsClearOverLimitType(userCollection.MasterCollectionReward, userFamily))
                {
                    isLimit = true;
                    lstLimit = userFamily.ListMonsterCollected;
                }
                else
                {
                    isLimit = userFamily.ListMonsterLimitCollected.Contains(monster.MonsterId);
                }

                #region add badge
                userCollection = AddBadgeMonster(isLimit , userCollection, monster.MonsterId);
                if (isLimit)
                {
                    foreach (string monsId in lstLimit)
                    {
                        // The triggering monster is skipped here because it was badged just above.
                        if (!monsId.Equals(monster.MonsterId))
                        {
                            userCollection = AddBadgeMonster(true, userCollection, monsId);
                        }
                    }
                }
                #endregion

                for (int i = 0; i < userCollection.MasterCollectionReward.ListFamily.Count; i++)
                {
                    // The updated family is already first in the list, so only the series' other
                    // families are fetched from storage.
                    if (!userFamily.Id.Equals(userCollection.MasterCollectionReward.ListFamily[i]))
                    {
                        lstCheckUFamily.Add(GetUserCollectionFamily(userCollection.MasterCollectionReward.ListFamily[i]));
                    }
                }

                var result = UpdateStatusSeriesCollection(userCollection, lstCheckUFamily);
                if (!_seriesUpdate[userCollection.Id])
                {
                    _seriesUpdate[userCollection.Id] = result;
                }

                // Saving and logging happen only when badges or status changed, so an unchanged
                // series costs no write.
                if (_seriesUpdate[userCollection.Id])
                {
                    Update(userCollection);
                    WriteActionLog(userCollection, beforeResult);
                    
                }
            }

        }

        StorageHelper.Commit(isUser: true);
        UserDataSyncService.SyncForLogic(DataLogicType.COLLECTION_REWARD);
    }

    /// <summary>
    /// Remove badge monster in user collection
    /// </summary>
    public UserCollectionReward RemoveBadgeMonster(UserCollectionReward userCollection)
    {
        if (userCollection == null)
        {
            return userCollection;
        }
        var lstNew = userCollection.ListNewMonster;
        var lstLimit = userCollection.ListLimitFamily;
        var lstAnim = userCollection.ListMonsterLimitAnim;
        if (lstNew.Count < 1 && lstLimit.Count < 1 && lstAnim.Count < 1)
        {
            return userCollection;
        }

        for (int i = 0; i < lstNew.Count; i++)
        {
            if (!userCollection.ListBadgeNewAlreadyShow.Contains(lstNew[i]))
            {
                userCollection.ListBadgeNewAlreadyShow.Add(lstNew[i]);
            }
        }
        userCollection.ListNewMonster = new List<String>();

        for (int i = 0; i < lstLimit.Count; i++)
        {
            // Null or empty family ids in the pending list are dropped without being recorded as
            // shown.
            if(!String.IsNullOrEmpty(lstLimit[i])){
                if (!userCollection.ListFamilyLimitAnimAlreadyShow.Contains(lstLimit[i]))
                {
                    userCollection.ListFamilyLimitAnimAlreadyShow.Add(lstLimit[i]);
                }
                if (!userCollection.ListBadgeLimitAlreadyShow.Contains(lstLimit[i]))
                {
                    userCollection.ListBadgeLimitAlreadyShow.Add(lstLimit[i]);
                }
            }
        }
        userCollection.ListLimitFamily = new List<String>();

        userCollection.ListMonsterLimitAnim = new List<String>();

        // Saved and synced on its own, outside any storage bracket.
        Update(userCollection);
        UserDataSyncService.SyncForLogic(DataLogicType.COLLECTION_REWARD);
        return userCollection;
    }

    /// <summary>
    /// Receive reward get normal complete
    /// param: 
    ///  String collectionId
    /// return ReceiveCollectionResult
    /// </summary>
    public ReceiveCollectionResult ReceiveNormalComplete(String collectionId)
    {
        var userCollection = GetUserCollectionReward(collectionId);
        var result = new ReceiveCollectionResult(userCollection);

        if (userCollection == null
            || userCollection.MasterCollectionReward == null
            || userCollection.SeriesCollectedResult == CollectedTypeEnum.NONE)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return result;
        }
        if (userCollection.ReceivedNormalCompleteTime > 0)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_COLLECTION_ALREADY_RECEIVED;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_COLLECTION_ALREADY_RECEIVED;
            return result;
        }

        // The grant is skipped when no reward id or reward record is configured; the claim is then
        // still recorded and logged. If the grant fails, its error is passed through and nothing
        // is stored.
        if (!String.IsNullOrEmpty(userCollection.MasterCollectionReward.NormalCompleteRewardId)
            && userCollection.MasterCollectionReward.NormalCompleteReward != null)
        {
            var receiveResult = SF.Get<Gamerewardservice>().ReceiveReward(userCollection.MasterCollectionReward.NormalCompleteRewardId,
                false,
                ActionLogType.COLLECTION_REWARD);
            if (receiveResult.result == BusinessResult.FAIL)
            {
                result.result = receiveResult.result;
                result.errorCode = receiveResult.errorCode;
                result.errorMessage = receiveResult.errorMessage;
                return result;
            }
        }
        #region update reward child service
        // A claim time above 0 marks the reward as received, which blocks any later claim through
        // the check above.
        userCollection.ReceivedNormalCompleteTime = TimeHelper.CurrentTimeStamp();
        // Receiving the reward also counts as the end of the normal-complete animation;
        // EndAnimComplete saves and logs on its own, and the record is saved again after it.
        userCollection = EndAnimComplete(CollectedTypeEnum.NORMAL_COMPLETE, userCollection);

        Update(userCollection);
        #endregion

        result.CollectionResult = userCollection;

        var actionLogData = new CollectionRewardAction(userCollection.Id, CollectionRewardActionEnum.RECEIVE_NORMAL_REWARD, userCollection.MasterCollectionReward.NormalCompleteReward);
        ActionWriter.InitWithAction(actionLogData).Write();
        UserDataSyncService.SyncForLogic(DataLogicType.COLLECTION_REWARD);

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// Picks the single badge to show on the home screen, checked in priority order: a pending
    /// full-complete animation, then a normal-complete one, then a pending limit badge on a plain
    /// limit series, then one on an over-limit series, then any new-monster badge, else NONE.
    /// </summary>
    public BadgeCollectionReward ShowBadgeAtHome()
    {
        var lstCollections = _crud.GetListAll();
        if ((lstCollections.Any(s => s.AnimCollectedResult == AnimCollectedResultEnum.ALL
                || s.AnimCollectedResult == AnimCollectedResultEnum.FULL_COMPLETE)))
        {
            return BadgeCollectionReward.FULL_COMPLETE;
        }
        if (lstCollections.Any(m => m.AnimCollectedResult == AnimCollectedResultEnum.NORMAL_COMPLETE))
        {
            return BadgeCollectionReward.NORMAL_COMPLETE;
        }
        if(lstCollections.Any(m => m.IsShowBadgeLimitMonster() && !IsOverLimitTypeCollection(m.MasterCollectionReward))){
            return BadgeCollectionReward.LIMIT;
        }
        if (lstCollections.Any(m => m.IsShowBadgeLimitMonster() && IsOverLimitTypeCollection(m.MasterCollectionReward)))
        {
            return BadgeCollectionReward.OVER_LIMIT;
        }

        if (lstCollections.Any(m => m.IsShowBadgeNewMonster()))
        {
            return BadgeCollectionReward.NEW;
        }
        return BadgeCollectionReward.NONE;
    }

    /// <summary>
    /// Returns the highest OverLimitCondition among over-limit series that have a pending limit
    /// badge, or 0 when there is none. For example, pending series with conditions 3 and 5 give 5.
    /// </summary>
    public int GetHighestBadgeOverLimit()
    {
        var lstCollections = _crud.GetListAll();
        var overLimitMax = 0;
        foreach (UserCollectionReward collection in lstCollections)
        {
            if (collection.IsShowBadgeLimitMonster()
                && IsOverLimitTypeCollection(collection.MasterCollectionReward) && collection.MasterCollectionReward.OverLimitCondition > overLimitMax)
            {
                overLimitMax = collection.MasterCollectionReward.OverLimitCondition;
            }
        }

        return overLimitMax;
    }

    /// <summary>
    /// Counts the series in the given list whose status equals type exactly, so NORMAL_COMPLETE
    /// does not include FULL_COMPLETE records.
    /// </summary>
    public int TotalCompleteCount(List<UserCollectionReward> lstCollection, CollectedTypeEnum type)
    {
        return lstCollection.Count(s => s.SeriesCollectedResult == type);
    }

    /// <summary>
    /// Records, for each family, the monster id last shown as a family's default for a fully
    /// completed series. It only acts once the full-complete animation has ended, which means
    /// AnimCollectedResult is NONE.
    /// </summary>
    public void SaveDefaultMonster(List<MasterMonster> lstMonster, string collectionId)
    {
        var userCollection = GetUserCollectionReward(collectionId);
        if (userCollection == null || userCollection.SeriesCollectedResult != CollectedTypeEnum.FULL_COMPLETE || userCollection.AnimCollectedResult != AnimCollectedResultEnum.NONE)
        {
            return;
        }
        StorageHelper.Begin(isUser: true);

        foreach (MasterMonster monster in lstMonster)
        {
            var checkAdd = false;
            // LastDefaultMonster holds one entry per family id, keyed by Id, with the monster id
            // in Content; an existing entry is overwritten only when its monster differs.
            for(int i = 0; i < userCollection.LastDefaultMonster.Count; i++)
            {
                if(userCollection.LastDefaultMonster[i].Id.Equals(monster.FamiyId))
                {
                    checkAdd = true;
                    if(!userCollection.LastDefaultMonster[i].Content.Equals(monster.Id))
                    {
                        userCollection.LastDefaultMonster[i].Content = monster.Id;
                        Update(userCollection);
                    }
                }
            }
            if(!checkAdd)
            {
                userCollection.LastDefaultMonster.Add(new ItemHintMonster() {Id = monster.FamiyId, Content = monster.Id});
                Update(userCollection);
            }
        }
        StorageHelper.Commit(isUser: true);

        UserDataSyncService.SyncForLogic(DataLogicType.COLLECTION_REWARD);
    }

    /// <summary>
    /// Stores the highest over-limit reached by a monster in the family's ListOverLimitMonsterUI,
    /// and only ever raises it. A negative limit means it is read from the user monster collection,
    /// or 0 when there is no entry. With isUpdate true the family is saved at once; otherwise it is
    /// only flagged in _familyUpdate for the caller to save.
    /// </summary>
    public UserCollectionFamily UpdateOverLimitMonster(UserCollectionFamily family, string monsterId, int limit = -1, bool isUpdate = false)
    {
        var isMonsterUpdated = false;
        var updateLimit = limit;
        if (family == null)
        {
            return null;
        }

        if(updateLimit < 0)
        {
            var collection = SF.Get<UserMonsterCollectionService>().FindById(monsterId);
            updateLimit = collection != null ? collection.HighestOverLimit : 0;
        }
        for (int i = 0; i < family.ListOverLimitMonsterUI.Count; i++)
        {
            if (family.ListOverLimitMonsterUI[i].Id.Equals(monsterId))
            {
                isMonsterUpdated = true;
                // The stored value is only raised. For example, a stored 3 with an incoming 5
                // becomes 5, while an incoming 2 leaves 3 and sets no flag.
                if (family.ListOverLimitMonsterUI[i].Num < updateLimit)
                {
                    family.ListOverLimitMonsterUI[i].Num = updateLimit;
                    if (isUpdate)
                    {
                        _userCollectionFamilyCrud.Update(family);
                    }
                    else
                    {
                        _familyUpdate[family.Id] = true;
                    }
                    break;
                }
            }
        }
        // A monster not yet listed is added with the resolved limit, which may be 0.
        if (!isMonsterUpdated)
        {
            family.ListOverLimitMonsterUI.Add(new ItemNum(monsterId, updateLimit));
            if (isUpdate)
            {
                _userCollectionFamilyCrud.Update(family);
            }
            else
            {
                _familyUpdate[family.Id] = true;
            }
        }
        return family;
    }

    #region End anim
    /// <summary>
    /// Update status after anim normal_complete play
    /// </summary>
    public UserCollectionReward EndAnimComplete(CollectedTypeEnum endType, UserCollectionReward collection)
    {
        if(collection != null)
        {
            if(endType == CollectedTypeEnum.NORMAL_COMPLETE)
            {
                if(collection.AnimCollectedResult == AnimCollectedResultEnum.ALL)
                {
                    collection.AnimCollectedResult = AnimCollectedResultEnum.FULL_COMPLETE;
                }
                else if(collection.AnimCollectedResult == AnimCollectedResultEnum.NORMAL_COMPLETE)
                {
                    collection.AnimCollectedResult = AnimCollectedResultEnum.NONE;
                }

                Update(collection);
                var actionLogData = new CollectionRewardAction(collection.Id, CollectionRewardActionEnum.END_ANIM_NORMAL_COMPLETE);
                ActionWriter.InitWithAction(actionLogData).Write();
            }
            else if(endType == CollectedTypeEnum.FULL_COMPLETE)
            {
                collection.AnimCollectedResult = AnimCollectedResultEnum.NONE;

                Update(collection);
                var actionLogData = new CollectionRewardAction(collection.Id, CollectionRewardActionEnum.END_ANIM_FULL_COMPLETE);
                ActionWriter.InitWithAction(actionLogData).Write();
            }
        }
        return collection;
    }

    /// <summary>
    /// Random anim_type == full_complete = new
    /// </summary>
    public MasterMonster IsPlayAnimFullComplete(UserCollectionReward collection)
    {
        if (collection != null && collection.MasterCollectionReward != null && collection.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE
            && collection.AnimCollectedResult == AnimCollectedResultEnum.NONE){

            int randPercent = UnityEngine.Random.Range(1, 101);
            if(randPercent <= GameDefine.DEFAULT_RANDOM_ANIM_FULL_COMPLETE){
                //Random Monster default
                var lstDefault = new List<MasterMonster>();
                // One default monster is taken from each family that has a user record, and one of
                // them is picked at random. The upper bound of Unity's integer Random.Range is
                // exclusive, so every index can come up. Null is returned when no family has a
                // record.
                for(int i = 0; i < collection.MasterCollectionReward.ListFamily.Count; i++)
                {
                    var uFamily = GetUserCollectionFamily(collection.MasterCollectionReward.ListFamily[i]);
                    if (uFamily != null)
                    {
                        lstDefault.Add(uFamily.MonsterDefault(collection));
                    }
                }
                if (lstDefault.Count > 0){
                    return lstDefault[UnityEngine.Random.Range(0, lstDefault.Count)];
                }
            }
        }
        return null;
    }
    #endregion

    #region over limit
    /// <summary>
    /// An over-limit series is a LIMIT series whose OverLimitCondition lies from 1 to 98; a
    /// condition of 0 or of 99 and above leaves it a plain limit series.
    /// </summary>
    public bool IsOverLimitTypeCollection(MasterCollectionReward collection)
    {
        if (collection != null && collection.SeriesType == CollectionSeriesTypeEnum.LIMIT
            && collection.OverLimitCondition > 0 && collection.OverLimitCondition < 99 )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// True when the series is over-limit type and the family's highest recorded over-limit reaches
    /// the condition. For example, with condition 3, a family whose best is 4 clears it and one
    /// whose best is 2 does not.
    /// </summary>
    public bool IsClearOverLimitType(MasterCollectionReward collection, UserCollectionFamily familyCheck)
    {
        if (collection != null && familyCheck != null
            && collection.SeriesType == CollectionSeriesTypeEnum.LIMIT
            && collection.OverLimitCondition > 0 && collection.OverLimitCondition < 99
            && collection.OverLimitCondition <= familyCheck.GetHighestOverLimitMonster()
            )
        {
            return true;
        }
        return false;
    }
    #endregion
    #region API and support check api
    /// <summary>
    /// Fetches another user's series records from the server by user id and passes the parsed list
    /// to callBack. On a connection error a dialog with no retry is shown first, and onError
    /// receives the status code and reason for every error.
    /// </summary>
    public void GetCustomerCollectionReward(string userId
        , Action<List<UserCollectionReward>> callBack
        , Action<int, string> onError = null)
    {
        APIGetCollectionReward api = new APIGetCollectionReward();
        api.OnComplete = (body) =>
        {
            OnCompleteGetCustomerCollectionReward(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                ShowMessage(null);
            }
            if (onError != null) onError(apiRef.StatusCode, reason);
        };
        var requestBody = new Dictionary<string, object>
        {
            {"user_id", userId},
        };
        api.Body = requestBody;
        api.Request();
    }

    /// <summary>
    /// Parses the "rewards" array of the response; callBack is optional.
    /// </summary>
    private void OnCompleteGetCustomerCollectionReward(Dictionary<string, object> data, Action<List<UserCollectionReward>> callBack)
    {
        List<UserCollectionReward> userCollectionRewards = new List<UserCollectionReward>();
        userCollectionRewards = JsonParser.GetList<UserCollectionReward>(data, "rewards");

        if (callBack != null)
            callBack(userCollectionRewards);
    }

    /// <summary>
    /// Same flow as GetCustomerCollectionReward, but it requests the listed family ids of a user
    /// and parses the "family" array.
    /// </summary>
    public void GetCustomerCollectionFamily(string userId
        , List<string> familyIds
        , Action<List<UserCollectionFamily>> callBack
        , Action<int, string> onError = null)
    {
        APIGetCollectionFamily api = new APIGetCollectionFamily();
        api.OnComplete = (body) =>
        {
            OnCompleteGetCustomerCollectionFamily(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                ShowMessage(null);
            }
            if (onError != null) onError(apiRef.StatusCode, reason);
        };
        var requestBody = new Dictionary<string, object>
        {
            {"user_id", userId},
			{"ids",familyIds}
        };
        api.Body = requestBody;
        api.Request();
    }

    private void OnCompleteGetCustomerCollectionFamily(Dictionary<string, object> data, Action<List<UserCollectionFamily>> callBack)
    {
        List<UserCollectionFamily> lstFamilys = new List<UserCollectionFamily>();
        lstFamilys = JsonParser.GetList<UserCollectionFamily>(data, "family");

        if (callBack != null)
            callBack(lstFamilys);
    }
    #endregion
    #region CRUD
    public void Update(UserCollectionReward userCollection)
    {
        _crud.Update(userCollection);
    }
    public UserCollectionReward GetUserCollectionReward(String Id)
    {
        return _crud.FindById(Id, true);
    }
    public MasterCollectionReward GetMasterCollectionReward(String Id)
    {
        return _masterCollectionCrud.FindById(Id);
    }
    /// <summary>
    /// Loads every stored user series record and returns it sorted by SortListCollection.
    /// </summary>
    public List<UserCollectionReward> GetListMyUserCollection(SortCollectionTypeEnum sortType = SortCollectionTypeEnum.NORMAL)
    {
        var lstCollections = _crud.GetListAll();
        return SortListCollection(lstCollections, sortType);
    }

    /// <summary>
    /// COMPLETE sorts by status and then progress, both descending. TYPE sorts by series type
    /// descending, then puts plain series before over-limit ones. Otherwise series with a pending
    /// animation come first, ordered by animation state. Every branch ends with master Priority and
    /// numeric Id as tie-breakers, and a null list is returned as is.
    /// </summary>
    public List<UserCollectionReward> SortListCollection(List<UserCollectionReward> lstSort, SortCollectionTypeEnum sortType = SortCollectionTypeEnum.NORMAL)
    {
        if (lstSort == null)
        {
            return lstSort;
        }
        if (sortType == SortCollectionTypeEnum.COMPLETE)
        {
            return lstSort.OrderByDescending(s => s.SeriesCollectedResult)
                        .ThenByDescending(m => m.PercentProgress)
                        .ThenBy(k => k.MasterCollectionReward.Priority)
                        .ThenBy(m => PrimitiveHelper.StringToInt(m.Id))
                        .ToList();
        }
        if (sortType == SortCollectionTypeEnum.TYPE)
        {
            return lstSort.OrderByDescending(s => s.MasterCollectionReward.SeriesType)
                        .ThenBy(m => IsOverLimitTypeCollection(m.MasterCollectionReward))
                        .ThenByDescending(m => m.MasterCollectionReward.GetOverLimitSetting)
                        .ThenByDescending(s => s.SeriesCollectedResult)
                        .ThenByDescending(m => m.PercentProgress)
                        .ThenBy(k => k.MasterCollectionReward.Priority)
                        .ThenBy(m => PrimitiveHelper.StringToInt(m.Id))
                        .ToList();
        }
        // The animation-first order is used only when at least one series has an animation
        // pending; otherwise the plain priority order below applies.
        if (lstSort.Any(s => s.AnimCollectedResult != AnimCollectedResultEnum.NONE))
        {
            return lstSort.OrderByDescending(s => s.AnimCollectedResult)
                       .ThenByDescending(s => s.IsHaveNormalCompleteReward())
                       .ThenBy(s => s.MasterCollectionReward.Priority)
                       .ThenBy(m => PrimitiveHelper.StringToInt(m.Id))
                       .ToList();
        }
        return lstSort.OrderBy(s => s.MasterCollectionReward.Priority)
                .ThenBy(m => PrimitiveHelper.StringToInt(m.Id))
                .ToList();
    }

    /// <summary>
    /// Returns one entry per family listed by the series, in master order; an entry is null where
    /// the player has no record for that family. The list is empty when the series or its master
    /// record is missing.
    /// </summary>
    public List<UserCollectionFamily> GetListUserFamily(string collectionId)
    {
        var lstUFamily = new List<UserCollectionFamily>();
        var uCollection = GetUserCollectionReward(collectionId);
        if(uCollection != null && uCollection.MasterCollectionReward != null)
        {
            for (int i = 0; i < uCollection.MasterCollectionReward.ListFamily.Count; i++)
            {
                lstUFamily.Add(GetUserCollectionFamily(uCollection.MasterCollectionReward.ListFamily[i]));
            }
        }
        return lstUFamily;
    }
    public UserCollectionFamily GetUserCollectionFamily(String familyId)
    {
        return _userCollectionFamilyCrud.FindById(familyId);
    }

    /// <summary>
    /// Add monster to family
    /// is_limit true or false
    /// Badge limit for normal series if over limit (limit true)
    /// </summary>
    private UserCollectionFamily AddMonsterToFamily(Boolean isLimit, UserCollectionFamily uFamily, String monsterId, UserCollectionReward uCollectionReward)
    {
        if (uFamily == null)
        {
            return null;
        }

        if (!uFamily.ListMonsterCollected.Contains(monsterId))
        {
            uFamily.ListMonsterCollected.Add(monsterId);
            _familyUpdate[uFamily.Id] = true;
        }

        if (!uFamily.ListMonsterLimitCollected.Contains(monsterId))
        {
            var lstMonsCollec = uFamily.ListMonsterCollected;
            if (isLimit)
            {
                uFamily.ListMonsterLimitCollected.Add(monsterId);
                _familyUpdate[uFamily.Id] = true;
                // For example, with members A, B and C and A and B collected, adding C as a limit
                // monster makes the limit list C, A, B, and A and B are badged as limit for the
                // series.
                for (int i = 0; i < lstMonsCollec.Count; i++)
                {
                    if (!lstMonsCollec[i].Equals(monsterId) && uFamily.ListMonsterInFamily.Contains(lstMonsCollec[i]) && !uFamily.ListMonsterLimitCollected.Contains(lstMonsCollec[i]))
                    {
                        uFamily.ListMonsterLimitCollected.Add(lstMonsCollec[i]);
                        _familyUpdate[uFamily.Id] = true;
                        if (uCollectionReward != null)
                        {
                            uCollectionReward = AddBadgeMonster(true, uCollectionReward, lstMonsCollec[i]);
                        }
                    }
                }
            }
            else if (uFamily.ListMonsterLimitCollected.Count > 0)
            {
                uFamily.ListMonsterLimitCollected.Add(monsterId);
                _familyUpdate[uFamily.Id] = true;
                isLimit = true;
            }
        }

        if (uCollectionReward != null)
        {
            // A family that meets the series' over-limit condition badges the monster as limit
            // whatever isLimit says.
            if (IsClearOverLimitType(uCollectionReward.MasterCollectionReward, uFamily))
            {
                uCollectionReward = AddBadgeMonster(true, uCollectionReward, monsterId);
            }else
            {
                uCollectionReward = AddBadgeMonster(isLimit, uCollectionReward, monsterId);
            }
        }
        return uFamily;
    }

    /// <summary>
    /// Update status of normal_complete and limit_complete series
    /// </summary>
    private UserCollectionFamily UpdateStatusFamily(UserCollectionFamily uFamily, int totalMonsterInFamily)
    {
        if (uFamily == null)
        {
            return null;
        }
        #region normal
        if (uFamily.ListMonsterCollected.Count >= totalMonsterInFamily
            && uFamily.NormalCollectedResult != CollectedTypeEnum.FULL_COMPLETE)
        {
            uFamily.NormalCollectedResult = CollectedTypeEnum.FULL_COMPLETE;
            _familyUpdate[uFamily.Id] = true;
        }
        else if (uFamily.ListMonsterCollected.Count > 0
                && uFamily.NormalCollectedResult == CollectedTypeEnum.NONE)
        {
            uFamily.NormalCollectedResult = CollectedTypeEnum.NORMAL_COMPLETE;
            _familyUpdate[uFamily.Id] = true;
        }
        #endregion

        #region limit
        if (uFamily.ListMonsterLimitCollected.Count >= totalMonsterInFamily
            && uFamily.LimitCollectedResult != CollectedTypeEnum.FULL_COMPLETE)
        {
            uFamily.LimitCollectedResult = CollectedTypeEnum.FULL_COMPLETE;
            _familyUpdate[uFamily.Id] = true;
        }
        else if (uFamily.ListMonsterLimitCollected.Count > 0
                && uFamily.LimitCollectedResult == CollectedTypeEnum.NONE)
        {
            uFamily.LimitCollectedResult = CollectedTypeEnum.NORMAL_COMPLETE;
            _familyUpdate[uFamily.Id] = true;
        }
        #endregion
        return uFamily;
    }

    /// <summary>
    /// Check and update status of user collection reward in after add monster to collection
    /// </summary>
    private Boolean UpdateStatusSeriesCollection(UserCollectionReward userCollection, List<UserCollectionFamily> lstCheck)
    {
        var isChange = false;//Check for only update collection
        var beforeStatus = userCollection.SeriesCollectedResult;
        if (userCollection.ListFamilyCompleteTime == null)
        {
            userCollection.ListFamilyCompleteTime = new List<ItemTime>();
            isChange = true;
        }
        
        #region  Check for overlimit type (over_limit_for_complete != 0)
        // For over-limit series, records the first time each family meets the condition in
        // ListFamilyCompleteTime, at most once per family id.
        if (beforeStatus != CollectedTypeEnum.FULL_COMPLETE
            && IsOverLimitTypeCollection(userCollection.MasterCollectionReward))
        {
            for (int i = 0; i < lstCheck.Count; i++)
            {
                if (IsClearOverLimitType(userCollection.MasterCollectionReward, lstCheck[i])
                    && !userCollection.ListFamilyCompleteTime.Any(s => s.Id.Equals(lstCheck[i].Id))
                    )
                {
                    userCollection.ListFamilyCompleteTime.Add(new ItemTime() { Id = lstCheck[i].Id, Time = TimeHelper.CurrentTimeStamp() });
                    isChange = true;
                }
            }
        }
        #endregion

        #region Check for normal type
        if (userCollection.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.NORMAL)
        {
            // A normal series counts families with any collected monster. For example, with 3
            // families where 2 have progress, Progress becomes 2. With all 3 started it becomes
            // NORMAL_COMPLETE if it was NONE, and FULL_COMPLETE once every family is fully
            // collected.
            var totalCompleteNormal = lstCheck.Count(s => s.NormalCollectedResult != CollectedTypeEnum.NONE);
            if (totalCompleteNormal >= userCollection.MasterCollectionReward.ListFamily.Count)
            {
                if (lstCheck.All(m => m.NormalCollectedResult == CollectedTypeEnum.FULL_COMPLETE))
                {
                    // FULL_COMPLETE is applied again here even if the status already matches,
                    // which refreshes the completion time and animation state; callers only reach
                    // this for series not yet FULL_COMPLETE.
                    userCollection = LogicStatusCollectionReward(userCollection, CollectedTypeEnum.FULL_COMPLETE, beforeStatus);
                    isChange = true;
                }
                else if (userCollection.SeriesCollectedResult == CollectedTypeEnum.NONE)
                {
                    userCollection = LogicStatusCollectionReward(userCollection, CollectedTypeEnum.NORMAL_COMPLETE, beforeStatus);
                    isChange = true;
                }
            }
            else
            {
                if (userCollection.Progress != totalCompleteNormal)
                {
                    userCollection.Progress = totalCompleteNormal;
                    isChange = true;
                }
            }
        }
        #endregion

        #region Limit type Or Normal overlimit
        else if(userCollection.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.LIMIT){

            var masterCollection = userCollection.MasterCollectionReward;
            var totalFamilyComplete = 0;
            bool isFullCompleteSeries = false;
            if (IsOverLimitTypeCollection(masterCollection))
            {
                // An over-limit series counts families whose best over-limit reaches the
                // condition, but full completion still requires every family to be fully collected
                // in the normal sense.
                totalFamilyComplete = lstCheck.Count(s => masterCollection.OverLimitCondition <= s.GetHighestOverLimitMonster());
                isFullCompleteSeries = lstCheck.All(m => m.NormalCollectedResult == CollectedTypeEnum.FULL_COMPLETE);
            }
            else
            {
                // A plain limit series measures progress by the families' limit status instead of
                // their normal status.
                totalFamilyComplete = lstCheck.Count(s => s.LimitCollectedResult != CollectedTypeEnum.NONE);
                isFullCompleteSeries = lstCheck.All(m => m.LimitCollectedResult == CollectedTypeEnum.FULL_COMPLETE);
            }

            if (totalFamilyComplete >= userCollection.MasterCollectionReward.ListFamily.Count)
            {
                if (isFullCompleteSeries)
                {
                    userCollection = LogicStatusCollectionReward(userCollection, CollectedTypeEnum.FULL_COMPLETE, beforeStatus);
                    isChange = true;
                }
                else if (userCollection.SeriesCollectedResult == CollectedTypeEnum.NONE)
                {
                    userCollection = LogicStatusCollectionReward(userCollection, CollectedTypeEnum.NORMAL_COMPLETE, beforeStatus);
                    isChange = true;
                }
            }
            else
            {
                if (userCollection.Progress != totalFamilyComplete)
                {
                    userCollection.Progress = totalFamilyComplete;
                    isChange = true;
                }
            }
        }
        #endregion
        return isChange;
    }

    /// <summary>
    /// Sets the new status, stamps the completion time and sets Progress to the family count.
    /// Reaching full completion straight from NONE, or while the normal animation is still pending,
    /// queues both animations (ALL); otherwise only the full animation is queued. Reaching normal
    /// completion queues the normal animation.
    /// </summary>
    private UserCollectionReward LogicStatusCollectionReward(UserCollectionReward uCollection, CollectedTypeEnum statusChange, CollectedTypeEnum beforeStatus)
    {
        uCollection.SeriesCollectedResult = statusChange;
        uCollection.SeriesCompleteTime = TimeHelper.CurrentTimeStamp();
        uCollection.Progress = uCollection.MasterCollectionReward.ListFamily.Count;

        if (statusChange == CollectedTypeEnum.FULL_COMPLETE)
        {
            if (beforeStatus == CollectedTypeEnum.NONE)
            {
                uCollection.AnimCollectedResult = AnimCollectedResultEnum.ALL;
            }
            else if(beforeStatus == CollectedTypeEnum.NORMAL_COMPLETE && uCollection.AnimCollectedResult == AnimCollectedResultEnum.NORMAL_COMPLETE)
            {
                uCollection.AnimCollectedResult = AnimCollectedResultEnum.ALL;
            }
            else
            {
                uCollection.AnimCollectedResult = AnimCollectedResultEnum.FULL_COMPLETE;
            }
        }
        else if (statusChange == CollectedTypeEnum.NORMAL_COMPLETE)
        {
            uCollection.AnimCollectedResult = AnimCollectedResultEnum.NORMAL_COMPLETE;
        }
        return uCollection;
    }
    /// <summary>
    /// Add badge monster in collection_reward
    /// isOverLimitClear TRUE - series OVER_LIMIT_TYPE - all monster in series > overlimit setting
    /// </summary>
    private UserCollectionReward AddBadgeMonster(Boolean isOverLimitClear, UserCollectionReward uCollection, String monsId)
    {
        if (!uCollection.ListBadgeNewAlreadyShow.Contains(monsId) && !uCollection.ListNewMonster.Contains(monsId))
        {
            uCollection.ListNewMonster.Add(monsId);
            _seriesUpdate[uCollection.Id] = true;
        }
        if (isOverLimitClear
            && uCollection.MasterCollectionReward.SeriesType == CollectionSeriesTypeEnum.LIMIT)
        {
            var familyId = GetFamilyByMonster(monsId);
            if (!String.IsNullOrEmpty(familyId))
            {
                if (!uCollection.ListFamilyLimitAnimAlreadyShow.Contains(familyId) && !uCollection.ListMonsterLimitAnim.Contains(monsId))
                {
                    // The family is marked in ListFamilyLimitAnimAlreadyShow at the same time the
                    // animation is queued, so only the first monster of a family queues an
                    // animation.
                    uCollection.ListMonsterLimitAnim.Add(monsId);
                    uCollection.ListFamilyLimitAnimAlreadyShow.Add(familyId);
                    _seriesUpdate[uCollection.Id] = true;
                }
                if (!uCollection.ListBadgeLimitAlreadyShow.Contains(familyId) && !uCollection.ListLimitFamily.Contains(familyId))
                {
                    uCollection.ListLimitFamily.Add(familyId);
                    _seriesUpdate[uCollection.Id] = true;
                }
            }
        }
        
        return uCollection;
    }

    /// <summary>
    /// Writes one log entry for each completion step crossed since beforeResult. NONE to
    /// FULL_COMPLETE logs both NORMAL_COMPLETE and FULL_COMPLETE, NONE to NORMAL_COMPLETE logs
    /// NORMAL_COMPLETE, and NORMAL_COMPLETE to FULL_COMPLETE logs FULL_COMPLETE; anything else
    /// writes nothing.
    /// </summary>
    private void WriteActionLog(UserCollectionReward collection, CollectedTypeEnum beforeResult)
    {
        if(collection == null)
        {
            return;
        }
        if (beforeResult == CollectedTypeEnum.NONE)
        {
            if(collection.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE)
            {
                var actionLogDataNormal = new CollectionRewardAction(collection.Id, CollectionRewardActionEnum.NORMAL_COMPLETE);
                ActionWriter.InitWithAction(actionLogDataNormal).Write();

                var actionLogData = new CollectionRewardAction(collection.Id, CollectionRewardActionEnum.FULL_COMPLETE);
                ActionWriter.InitWithAction(actionLogData).Write();
            }else if(collection.SeriesCollectedResult == CollectedTypeEnum.NORMAL_COMPLETE)
            {
                var actionLogData = new CollectionRewardAction(collection.Id, CollectionRewardActionEnum.NORMAL_COMPLETE);
                ActionWriter.InitWithAction(actionLogData).Write();
            }
        }
        else if(beforeResult == CollectedTypeEnum.NORMAL_COMPLETE && collection.SeriesCollectedResult == CollectedTypeEnum.FULL_COMPLETE)
        {
            var actionLogData = new CollectionRewardAction(collection.Id, CollectionRewardActionEnum.FULL_COMPLETE);
            ActionWriter.InitWithAction(actionLogData).Write();
        }
    }
    #endregion

    #region private support
    /// <summary>
    /// Hides the loading overlay and shows the connection error; closing it shows loading again and
    /// runs retry only when a retry action was given.
    /// </summary>
    private void ShowMessage(System.Action retry = null)
    {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowApiError((int)Error.CONNECTION, (object[] args) =>
        {
            if (retry != null)
            {
                SceneManager.Instance.ShowLoading(true, true);
                retry();
            }
        });
    }

    /// <summary>
    /// Looks up a monster's family id through the master monster record and caches it. An unknown
    /// monster returns "0" and is not cached, so it is looked up again on each call.
    /// </summary>
    private String GetFamilyByMonster(String monsterId)
    {
        if (_cacheGetFamilyByMonster.ContainsKey(monsterId))
        {
            return _cacheGetFamilyByMonster[monsterId];
        }
        var masterMons = monsterService.FindMasterMonsterById(monsterId);
        if(masterMons != null)
        {
            _cacheGetFamilyByMonster.Add(monsterId, masterMons.FamiyId);
            return masterMons.FamiyId;
        }
        return "0";
    }
    /// <summary>
    /// Resolve bug install lastest client and login by old user
    /// Default check view = false on first login
    /// </summary>
    /// <param name="isRecheck">recheck if isNull</param>
    public void CheckViewCollection(bool isRecheck)
    {
        var user = userInfoService.FindOne();
        if(user != null && !user.CanViewCollection)
        {
            if (!isRecheck)
            {
                user.CanViewCollection = true;
                userInfoService.UpdateUserInfo(user);
            }
            else if (!IsLock)
            {
                user.CanViewCollection = true;
                userInfoService.UpdateUserInfo(user);
            }
        }
    }

    /// <summary>
    /// Orders monster ids so they are grouped by family, with families in numeric order and
    /// monsters in numeric order inside each family. For example, "12" in family 1 and "5" and "30"
    /// in family 2 give "12", "5", "30". Lists of zero or one id are returned unchanged.
    /// </summary>
    public List<string> SortAnimLimit(List<string> lstLimit)
    {
        if (lstLimit.Count > 1)
        {
            var lstFamilyOrder = new List<string>();
            var lstOrderByFamily = new List<string>();
            lstLimit = lstLimit.OrderBy(PrimitiveHelper.StringToInt).ToList();
            for (int i = 0; i < lstLimit.Count; i++)
            {
                var familyId = GetFamilyByMonster(lstLimit[i]);
                if (!lstFamilyOrder.Contains(familyId))
                {
                    lstFamilyOrder.Add(familyId);
                }
            }
            var lstFamilyOrderSort = lstFamilyOrder.OrderBy(PrimitiveHelper.StringToInt).ToList();
            foreach (string family in lstFamilyOrderSort)
            {
                for (int i = 0; i < lstLimit.Count; i++)
                {
                    if (GetFamilyByMonster(lstLimit[i]).Equals(family))
                    {
                        lstOrderByFamily.Add(lstLimit[i]);
                    }
                }
            }
            return lstOrderByFamily;
        }
        return lstLimit;
    }
    #endregion
}
