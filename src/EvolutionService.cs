/*
 * Checks whether an owned monster may evolve or fuse, then carries out the change in one storage
 * transaction. Each Process method first runs its Check method, then rereads the monster and user
 * from the database and builds the resulting monster with GetConfirm. It then deducts gold and
 * materials, updates missions, collection records and achievements, and emits sink and source log
 * events. CheckCondition holds the tests common to both paths. The fusion check also previews
 * which owned copies would be consumed, using the same query that ProcessFusion later deletes by.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GarveTec;

public class EvolutionService : DomainService<AppData.UserMonster>
{
    private CRUD<AppData.UserInfo> userInfoCrud;
    private CRUD<AppData.UserMaterial> userMaterialCrud;
    private CRUD<AppData.MasterMonster> masterCrud;

    /// <summary>
    /// Adds to the base result the owned monsters a fusion would consume. CheckFusionCondition
    /// fills the list only after every check has passed, so on failure it stays empty.
    /// </summary>
    public class FusionResult : BusinessResult {
        public List<AppData.UserMonster> MonsterMaterialList = new List<AppData.UserMonster>();
    }
    /// <summary>
    /// Gets the store for each record type. userCrud is not declared in this class and is assigned
    /// here because the monster queries below depend on it.
    /// </summary>
    public EvolutionService()
    {
        masterCrud = CRUDFactory.GetCRUDByModel<AppData.MasterMonster>();
        userCrud = CRUDFactory.GetCRUDByModel<AppData.UserMonster>();
        userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();

        userMaterialCrud = CRUDFactory.GetCRUDByModel<AppData.UserMaterial>();
    }

    public List<AppData.UserMonster> GetMonstersEvolutionMax()
    {
        return userCrud.GetListAll().Where(m => m.IsMaxEvoAndFusion).ToList();
    }

    /// <summary>
    /// Lists monsters ready for either upgrade: at max level, not already at the final form, not
    /// rented, not in a team, and with a fusion or evolution target on the master record. The
    /// rental and level tests mirror CheckCondition, which does not test team membership.
    /// </summary>
    public List<AppData.UserMonster> GetMonstersAvailableEvolution()
    {
        return SF.Get<MonsterService>().GetAllUserMonster().Where(m => m.Level == m.MaxLevel &&
            !m.IsMaxEvoAndFusion && m.RentalStatusType == RentalStatusTypeEnum.NONE
            && m.IsInTeam == false && (m.MasterMonster.FusionObj != null || m.MasterMonster.EvolutionObj != null)).ToList();
    }
    
    /// <summary>
    /// Returns false when the user owns no monster whose master id equals monsterId. Otherwise it
    /// totals the over-limit capacity of every copy in the same family that is not rented,
    /// favourite, locked or in a team. Each copy adds its OverLimitLevel plus one, and the total is
    /// then reduced by one. For copies at 0 and 2 this gives 1 + 3 - 1 = 3, so an overlimit of 3
    /// passes and 4 fails.
    /// </summary>
    public bool IsMeetCondition(string monsterId, int overlimit)
    {
        var master = SF.Get<MonsterService>().FindMasterMonsterById(monsterId);
        var monster = userCrud.GetListAll().FirstOrDefault(s => s.MasterMonster.Id == monsterId);
        if (monster == null) return false;
        var comLv = userCrud.GetListAll().Where(s =>
            s.MasterMonster.FamiyId == master.FamiyId && s.RentalStatusType == RentalStatusTypeEnum.NONE
            && !s.IsFavourite && !s.IsLocked && !s.IsInTeam)
            .Sum(s => s.OverLimitLevel + 1) - 1;
        return comLv >= overlimit;
    }

    /// <summary>
    /// Matches on MonsterId, the master id stored on each owned record, so the result counts the
    /// copies of one kind.
    /// </summary>
    public int CountMonster(string monsterId)
    {
        return userCrud.GetListAll().Count(s => s.MonsterId == monsterId);
    }

    /// <summary>
    /// Runs the shared checks, then requires every evolution material to report IsOK, then requires
    /// enough gold. The first failing step sets the error code and returns. isPushMission skips
    /// only the gold test, which matches ProcessEvolution charging no gold in that mode.
    /// </summary>
    public BusinessResult CheckEvolutionCondition(string userMonsterId, bool isPushMission = false)
    {
        var userInfo = userInfoCrud.FindOne();
        var monsterInfo = userCrud.FindById(userMonsterId);

        var result = CheckCondition(monsterInfo, userInfo);
        if (result.result == BusinessResult.FAIL)
            return result;

        foreach (var evolution in monsterInfo.DataMaterialEvolutions)
        {
            if (!evolution.IsOK)
            {
                result.result = BusinessResult.FAIL;
                result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_MATERIAL;
                result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_MATERIAL;
                return result;
            }
        }
        if (monsterInfo.EvolutionCost > (Int64)userInfo.Gold && !isPushMission)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD;
            return result;
        }

        return result;
    }

    /// <summary>
    /// Follows the evolution check's order, but copies the shared result field by field into a
    /// FusionResult and has no gold bypass. On success, for each fusion material it runs the query
    /// ProcessFusion deletes by. That query picks eligible copies with at least the required
    /// over-limit level, lowest over-limit first and then lowest level, and takes at most
    /// RequireQuantity of them.
    /// </summary>
    public FusionResult CheckFusionCondition(string userMonsterId)
    {
        var userInfo = userInfoCrud.FindOne();
        var monsterInfo = userCrud.FindById(userMonsterId);

        var result = new FusionResult();
        var conditionResult = CheckCondition(monsterInfo, userInfo);
        result.result = conditionResult.result;
        result.errorMessage = conditionResult.errorMessage;
        result.errorCode = conditionResult.errorCode;
        if (result.result == BusinessResult.FAIL)
            return result;

        if (monsterInfo.DataMaterialFusions.Any(material => !material.IsOK))
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_MATERIAL;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_MATERIAL;
            return result;
        }

        if (monsterInfo.FusionCost > (Int64)userInfo.Gold)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD;
            return result;
        }

        foreach(var monster in monsterInfo.DataMaterialFusions)
        {
            var li = SF.Get<MonsterService>().GetAllUserMonster().Where(m => m.MonsterId == monster.MasterMonsterId && m.OverLimitLevel >= monster.OverLimitLevel && m.IsDeleteAble).OrderBy(m => m.OverLimitLevel).ThenBy(m => m.Level).Take(monster.RequireQuantity).ToList();
            result.MonsterMaterialList.AddRange(li);
        }

        return result;
    }

    /// <summary>
    /// Tests in a fixed order and stops at the first failure: missing monster or user, a master
    /// type of MATERIAL_FUSION (reported as invalid data), a rental in progress, and a level
    /// different from MaxLevel. The null test comes first, so callers can dereference monsterInfo
    /// once this returns SUCCESS.
    /// </summary>
    public BusinessResult CheckCondition(AppData.UserMonster monsterInfo, AppData.UserInfo userInfo)
    {
        var result = new BusinessResult();
        if (monsterInfo == null || userInfo == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            result.result = BusinessResult.FAIL;
            return result;
        }

        if (monsterInfo.MasterMonster.MonsterType == MonsterType.MATERIAL_FUSION)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            return result;
        }

        if (monsterInfo.RentalStatusType != RentalStatusTypeEnum.NONE)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_IN_RENTAL;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_IN_RENTAL;
            return result;
        }

        if (monsterInfo.Level != monsterInfo.MaxLevel)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_LEVEL;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_LEVEL;
            return result;
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    /// <summary>
    /// The two flags select one of four actions. Each action appends its type to the history and
    /// takes the target id from the matching object on the master record. The four branches cover
    /// every flag pair, so newMonId is always replaced before use.
    /// </summary>
    public virtual AppData.UserMonster GetConfirm(AppData.UserMonster monsterInfo, bool isFusion = false, bool isTransform = false)
    {
        // All changes below go to the object from MonsterClone. The Process methods keep reading
        // costs and materials from the record they passed in.
        var monster = monsterInfo.MonsterClone;
        string newMonId = "0";
        if (isFusion && !isTransform)
        {
            monster.ActionHistoryList.Add(MonsterActionType.FUSION);
            newMonId = monsterInfo.MasterMonster.FusionObj.MonsterId;
        }
        if (isFusion && isTransform)
        {
            monster.ActionHistoryList.Add(MonsterActionType.TRANSFORM_FUSION);
            newMonId = monsterInfo.MasterMonster.TransformFusionObj.MonsterId;
        }
        if (!isFusion && isTransform)
        {
            monster.ActionHistoryList.Add(MonsterActionType.TRANSFORM_EVOLUTION);
            newMonId = monsterInfo.MasterMonster.TransformEvolutionObj.MonsterId;
        }
        if (!isFusion && !isTransform)
        {
            monster.ActionHistoryList.Add(MonsterActionType.EVOLUTION);
            newMonId = monsterInfo.MasterMonster.EvolutionObj.MonsterId;
        }

        // The master id changes before the level is set, so a transform reads MaxLevel after the
        // change.
        monster.ChangeMasterMonsterId(newMonId);

        // A transform lands at MaxLevel and keeps its experience. An ordinary step restarts at
        // level 1 with zero experience. The Process methods and log writers rely on this and treat
        // any new level above 1 as a transform.
        if(isTransform)
        {
            monster.Level = monster.MaxLevel;
            monster.IsTransformMonster = true;
        }
        else
        {
            monster.Level = 1;
            monster.Exp = 0;
        }

        return monster;
    }

    //Process Evolution
    public BusinessResult ProcessEvolution(string userMonsterId, bool isTransform = false, bool isPushMission = false)
    {
        // On failure nothing is changed and the check result is returned as it is.
        var result = CheckEvolutionCondition(userMonsterId, isPushMission);
        if (result.result == BusinessResult.SUCCESS)
        {
            // Rereads the monster from the database instead of the list the check used.
            var userMonster = userCrud.FindByIdFromDB(userMonsterId);
            var newMonster = GetConfirm(userMonster, false, isTransform);

            var sBuilder = new GarveTec.SinkBuilder();
            IList<GarveTec.SinkBuilder.SinkEntity> sinks = new List<GarveTec.SinkBuilder.SinkEntity>();
            var sourceB = new SourceBuilder();
            string logActionEvo = ActionLogType.EVOLUTION.ToString();
            // A level above 1 marks a transform, because of how GetConfirm sets the level.
            if (newMonster.Level > 1)
            {
                logActionEvo = ActionLogType.TRANSFORM_EVOLUTION.ToString();
            }

            // Opens the storage transaction. The gold, material, monster, collection and dimension
            // updates below all come before the Commit at the end, and the sync call runs only
            // after the Commit.
            StorageHelper.Begin(true);
            var userInfo = userInfoCrud.FindOneFromDB();
            // Under isPushMission no gold is taken, and later no gold sink is logged.
            if (!isPushMission)
            {
                userInfo.Gold -= userMonster.EvolutionCost;
                userInfoCrud.Update(userInfo);
            }
           
            // Each required material loses its RequireQuantity from the user's stock, which is
            // looked up by master material id. Each material also gets one sink entry with the
            // same action tag.
            foreach (var material in userMonster.DataMaterialEvolutions)
            {
                var mat = userMaterialCrud.FindById(material.MasterMaterialId);
                mat.Quantity -= material.RequireQuantity;
                userMaterialCrud.Update(mat);

                MaterialLog sinkLmat = new MaterialLog(TypeLogEnum.SINK,
                    mat.MasterMaterial, material.RequireQuantity,
                    logActionEvo
                );

                sinks.Add(sinkLmat.GetSink());
            }

            // Stored with Update rather than added, so the upgraded monster takes the place of the
            // old record.
            userCrud.Update(newMonster);

            var missionService = SF.Get<MissionService>();
            missionService.CheckCompleteMission(MissionConditionTypeEnum.EVOLUTION);
            // A rarity 5 evolution also triggers its own mission check. When the lock feature
            // applies and the preference reports false, it unlocks the feature keyed by the old
            // monster's master id.
            if (userMonster.Rarity == 5)
            {
                missionService.CheckCompleteMission(MissionConditionTypeEnum.MONSTER_5_RARITY_EVOLUTION);

                //check for lock feature
                if (VersionControl.IsApplyLockFeature)
                {
                    if (!SF.Get<UserPreferenceService>().Monster5RarityEvolution())
                    {
                        SF.Get<UnlockService>().UnlockFeature(userMonster.MonsterId);
                    }
                }
            }

            missionService.CompleteMonsterCondition(MissionConditionTypeEnum.EVOLUTION_N, userMonster);
            missionService.CheckCompleteMission(MissionConditionTypeEnum.MONSTER_OVERLIMIT_LEVEL, null, newMonster.Id);
            SF.Get<ChallengeMissionService>().CheckEvoMonster(userMonster);
            SF.Get<UserMonsterCollectionService>().Save(newMonster.MonsterId, 1);
            SF.Get<AchievementService>().FindOne().TotalEvolution++;

            // When both the old and the new form are at the max limit, the new master's collection
            // record counts one more max-limit reach. MONSTER_OVERLIMIT_N is checked only on the
            // first reach, and FirstTimeLimit is stamped only while it is unset. If that record is
            // missing, nothing is written. Otherwise the highest over-limit is saved from the new
            // monster.
            if (userMonster.IsMaxLimit && newMonster.IsMaxLimit)
            {
                var userCollectMax = SF.Get<UserMonsterCollectionService>().FindById(newMonster.MasterMonster.Id);
                if (userCollectMax != null)
                {
                    if (userCollectMax.OverLimitMaxTimes == 0)
                    {
                        missionService.CheckCompleteMission(MissionConditionTypeEnum.MONSTER_OVERLIMIT_N);
                    }

                    userCollectMax.OverLimitMaxTimes++;

                    // save highest as 99 once the max over limit is reached
                    if (userCollectMax.HighestOverLimit != 99)
                    {
                        userCollectMax.HighestOverLimit = 99;
                    }

                    if (userCollectMax.FirstTimeLimit <= 0)
                    {
                        userCollectMax.FirstTimeLimit = TimeHelper.CurrentTimeStamp();
                    }
                    CRUDFactory.GetCRUDByModel<AppData.UserMonsterCollection>().Update(userCollectMax);
                }
            }
            else
            {
                SF.Get<UserMonsterCollectionService>().SaveHighestOverLimit(newMonster);
            }

            SF.Get<CollectionRewardService>().CheckCollectionByMonster(newMonster);

            if (!isPushMission)
            {
                DiamondGoldLog sinkGold = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.GOLD, userMonster.EvolutionCost,
                    logActionEvo);
                sinks.Add(sinkGold.GetSink());
            }

            MonsterLog sinkMon = new MonsterLog(TypeLogEnum.SINK, userMonster.MasterMonster, 1,
                logActionEvo);
            sinks.Add(sinkMon.GetSink());

            MonsterLog sourceMon = new MonsterLog(TypeLogEnum.SOURCE, newMonster.MasterMonster, 1,
                logActionEvo);
            sourceB.AppendEntity(sourceMon.GetSource());

            // Totals the gold sinks gathered above; in push-mission mode no gold sink was added.
            // userInfo.Gold is already the post-deduction balance here and is passed along with
            // the sunk amount and SINK.
            var gold = EntityUtil.NumberChange(EntityTypeEnum.GOLD, sinks);
            if (gold > 0)
            {
                sBuilder.Append("gold_num", -gold);
                sBuilder.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.Gold, gold, TypeLogEnum.SINK));
            }

            // Same pattern for material "12", whose count is read after the deductions above.
            var material12 = EntityUtil.NumberChangeMaterial12(sinks);
            if (material12 > 0)
            {
                var currentMaterial12 = SF.Get<MaterialService>().GetUserMaterialCount("12");
                sBuilder.Append("mat12_num", -material12);
                sBuilder.Append("mat12_before_balance", EntityUtil.NumberBeforeEvent(currentMaterial12, material12, TypeLogEnum.SINK));
            }

            var monParams = EntityUtil.ListDictMonsterSinkCustomParams(sinks);
            foreach (var p in monParams)
            {
                sBuilder.Append(p.Key, p.Value);
            }

            //source mon custom
            var monSourceParams = EntityUtil.ListDictMonsterSourceCustomParams(new List<GarveTec.SourceBuilder.SourceEntity>() { sourceMon.GetSource() });
            foreach (var p in monSourceParams)
            {
                sourceB.Append(p.Key, p.Value);
            }

            // The list is minimized only after the totals and monster parameters above have been
            // taken from the full sink list.
            sBuilder.AppendEntities(EntityUtil.MinimizeList(sinks));
            LANBETOLog.LogEvent(sBuilder);
            LANBETOLog.LogEvent(sourceB);

            // Runs inside the transaction. The writer catches its own exceptions, so a logging
            // failure does not stop the Commit.
            WriteLogEvolution(userMonster, newMonster);
            StorageHelper.Commit(true);

            UserDataSyncService.SyncForLogic(DataLogicType.EVOLUTION);
        }
        return result;
    }

    //Process Fusion
    public BusinessResult ProcessFusion(string userMonsterId, bool isTransform = false)
    {
        // Follows ProcessEvolution with these differences. The transaction opens before the
        // monster is reread, and the action log is written first. Gold is always charged, and
        // consumed monsters are deleted instead of materials being decremented. The sync calls run
        // before Commit.
        var result = CheckFusionCondition(userMonsterId);
        if (result.result == BusinessResult.SUCCESS)
        {
            StorageHelper.Begin(true);

            var userMonster = userCrud.FindByIdFromDB(userMonsterId);
            var newMonster = GetConfirm(userMonster, true, isTransform);
            WriteLogFusion(userMonster, newMonster);

            var userInfo = userInfoCrud.FindOneFromDB();
            userInfo.Gold -= userMonster.FusionCost;
            userInfoCrud.Update(userInfo);

            var sBuilder = new GarveTec.SinkBuilder();
            IList<GarveTec.SinkBuilder.SinkEntity> sinks = new List<GarveTec.SinkBuilder.SinkEntity>();
            var sourceB = new SourceBuilder();

            string logActionEvo = ActionLogType.FUSION.ToString();
            if (newMonster.Level > 1)
            {
                logActionEvo = ActionLogType.TRANSFORM_FUSION.ToString();
            }

            //delete Material
            foreach (var monster in userMonster.DataMaterialFusions)
            {
                // Must stay identical to the selection in CheckFusionCondition, so that the
                // preview shows exactly the copies deleted here. Ids are taken after sorting, so
                // the lowest eligible copies go first.
                var listDel = SF.Get<MonsterService>().GetAllUserMonster().Where(m => m.MonsterId == monster.MasterMonsterId && m.OverLimitLevel >= monster.OverLimitLevel && m.IsDeleteAble).OrderBy(m => m.OverLimitLevel).ThenBy(m => m.Level).Select(s => s.Id).Take(monster.RequireQuantity).ToList();

                userCrud.DeleteList(listDel);

                // Adds one sink per deleted id, so the logged count equals the copies actually
                // removed.
                for(int i = 0; i < listDel.Count; ++i)
                {
                    // A master lookup by the material's master monster id.
                    MonsterLog sinkL = new MonsterLog(TypeLogEnum.SINK, masterCrud.FindById(monster.MasterMonsterId), 1,
                        logActionEvo);
                    sinks.Add(sinkL.GetSink());
                }
            }

            userCrud.Update(newMonster);

            var missionService = SF.Get<MissionService>();
            missionService.CheckCompleteMission(MissionConditionTypeEnum.FUSION);
            missionService.CompleteMonsterCondition(MissionConditionTypeEnum.FUSION_N, userMonster);
            missionService.CheckCompleteMission(MissionConditionTypeEnum.MONSTER_OVERLIMIT_LEVEL, null, newMonster.Id);
            SF.Get<UserMonsterCollectionService>().Save(newMonster.MonsterId, 1);

            //check max time
            if (userMonster.IsMaxLimit && newMonster.IsMaxLimit)
            {
                var userCollectMax = SF.Get<UserMonsterCollectionService>().FindById(newMonster.MasterMonster.Id);
                if (userCollectMax != null)
                {
                    if (userCollectMax.OverLimitMaxTimes == 0)
                    {
                        missionService.CheckCompleteMission(MissionConditionTypeEnum.MONSTER_OVERLIMIT_N);
                    }

                    userCollectMax.OverLimitMaxTimes++;
                    // save highest as 99 once the max over limit is reached
                    if (userCollectMax.HighestOverLimit != 99)
                    {
                        userCollectMax.HighestOverLimit = 99;
                    }

                    if (userCollectMax.FirstTimeLimit <= 0)
                    {
                        userCollectMax.FirstTimeLimit = TimeHelper.CurrentTimeStamp();
                    }
                    CRUDFactory.GetCRUDByModel<AppData.UserMonsterCollection>().Update(userCollectMax);
                }
            }
            else
            {
                SF.Get<UserMonsterCollectionService>().SaveHighestOverLimit(newMonster);
            }

            SF.Get<CollectionRewardService>().CheckCollectionByMonster(newMonster);

            DiamondGoldLog sinkG = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.GOLD, userMonster.FusionCost,
                logActionEvo);
            sinks.Add(sinkG.GetSink());

            MonsterLog sinkM = new MonsterLog(TypeLogEnum.SINK, userMonster.MasterMonster, 1,
                logActionEvo);
            sinks.Add(sinkM.GetSink());
            MonsterLog sourceM = new MonsterLog(TypeLogEnum.SOURCE, newMonster.MasterMonster, 1,
                logActionEvo);
            sourceB.AppendEntity(sourceM.GetSource());

            // Unlike the evolution path, the list is minimized here before the gold and monster
            // parameters are computed from the full sinks.
            sBuilder.AppendEntities(EntityUtil.MinimizeList(sinks));
            var gold = EntityUtil.NumberChange(EntityTypeEnum.GOLD, sinks);
            if (gold > 0)
            {
                sBuilder.Append("gold_num", -gold);
                sBuilder.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.Gold, gold, TypeLogEnum.SINK));
            }

            var monParams = EntityUtil.ListDictMonsterSinkCustomParams(sinks);
            foreach (var p in monParams)
            {
                sBuilder.Append(p.Key, p.Value);
            }

            //source mon custom
            var monSourceParams = EntityUtil.ListDictMonsterSourceCustomParams(new List<GarveTec.SourceBuilder.SourceEntity>() { sourceM.GetSource() });
            foreach (var p in monSourceParams)
            {
                sourceB.Append(p.Key, p.Value);
            }

            LANBETOLog.LogEvent(sBuilder);
            LANBETOLog.LogEvent(sourceB);

            SF.Get<AchievementService>().FindOne().TotalFusion++;
            UserDataSyncService.SyncForLogic(DataLogicType.FUSION);
            UserDataSyncService.InvokeIfNeeded(null);
            StorageHelper.Commit(true);
        }
        return result;
    }

    #region Log Action
    /// <summary>
    /// Picks EVOLUTION or TRANSFORM_EVOLUTION from the new level and sets the matching first-time
    /// flag on the user's dimension record. It then writes an action holding the old ids, each
    /// material with its quantity, the new master id and the cost. Any exception is only logged, so
    /// the caller's transaction continues.
    /// </summary>
    private void WriteLogEvolution(AppData.UserMonster currentMonster, AppData.UserMonster newMonster)
    {
        try
        {
            var actionType = ActionLogType.EVOLUTION;
            var userDimension = SF.Get<DimensionService>().FindOne();

            if (newMonster.Level > 1)
            {
                actionType = ActionLogType.TRANSFORM_EVOLUTION;
                if (!userDimension.IsTransformEvolutioned)
                {
                    userDimension.IsTransformEvolutioned = true;
                }
            }
            else
            {
                if (!userDimension.IsEvolutioned)
                {
                    userDimension.IsEvolutioned = true;
                }
            }
            SF.Get<DimensionService>().Update(userDimension);

            var action = new EvolutionAction(
                       currentMonster.Id, currentMonster.MonsterId,
                       currentMonster.DataMaterialEvolutions.ConvertAll(m => new CommonObj.ItemNum(m.MasterMaterialId, m.RequireQuantity)),
                       newMonster.MonsterId, currentMonster.EvolutionCost, actionType);

            ActionWriter.InitWithAction(action).Write();
        }
        catch (Exception e)
        {
            Logger.LogMe(e.Message);
        }
    }

    /// <summary>
    /// Fusion counterpart of WriteLogEvolution. It passes the fusion material entries to the action
    /// as they are, instead of converting them to item counts.
    /// </summary>
    private void WriteLogFusion(AppData.UserMonster currentMonster, AppData.UserMonster newMonster)
    {
        try
        {
            var actionType = ActionLogType.FUSION;
            var userDimension = SF.Get<DimensionService>().FindOne();

            if (newMonster.Level > 1)
            {
                actionType = ActionLogType.TRANSFORM_FUSION;
                if (!userDimension.IsTransformFusioned)
                {
                    userDimension.IsTransformFusioned = true;
                }
            }
            else
            {
                if (!userDimension.IsFusioned)
                {
                    userDimension.IsFusioned = true;
                }
            }
            SF.Get<DimensionService>().Update(userDimension);

            var action = new FusionAction(
                       currentMonster.Id, currentMonster.MonsterId,
                   currentMonster.DataMaterialFusions,
                       newMonster.MonsterId, currentMonster.FusionCost, actionType);

            ActionWriter.InitWithAction(action).Write();
        }
        catch (Exception e)
        {
            Logger.LogMe(e.Message);
        }
    }
    #endregion
}
