/*
 * Keeps the player's CRM event records in step with the server and decides which master CRM events
 * to show. The sync, update and join calls each send a request. On success they parse the response
 * JSON, write the user events into the local store and then call the callback. On failure they
 * pass the status code and reason to an optional onError. The list methods filter master events,
 * loaded lazily, by their own flags, by the local user-event reward state and by
 * UserFilterService, then sort them. The trigger tracking stores a per-trigger bool in user
 * preferences. Init must run before anything that uses crud.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using AppData;
using BriteLix;
using UnityEngine;

public class CRMService : DomainService<UserCRMEvent>, IService {

    private CRUD<MasterCRMEvent> _crmEventCrud = null;
    /// <summary>
    /// Loaded from CRUDFactory on first access and reused after that; the list methods reach master
    /// events only through this property.
    /// </summary>
    public CRUD<MasterCRMEvent> CrmEventCrud {
        get {
            if (_crmEventCrud == null) {
                _crmEventCrud = CRUDFactory.GetCRUDByModel<MasterCRMEvent>();
            }
            return this._crmEventCrud;
        }
    }

    /// <summary>
    /// Assigns the inherited user-event store. FindById and all the server callbacks dereference
    /// it, so they throw if this has not run.
    /// </summary>
    public void Init()
    {
        crud = CRUDFactory.GetCRUDByModel<UserCRMEvent>();
    }    

    /// <summary>
    /// The response's user events are written with UpdateList before the callback runs, so the
    /// callback sees a store that is already updated. If onError is null, failures are dropped
    /// silently.
    /// </summary>
    public void SyncAllCRMEvent(Action<List<UserCRMEvent>> callback, Action<int, string> onError = null)
    {
        var api = new APICRMGetEvent();
        api.OnComplete = (body) =>
        {
            var listUserCRMEvent = JsonParser.GetList<UserCRMEvent>(body, "user_events");
            crud.UpdateList(listUserCRMEvent);
            callback(listUserCRMEvent);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
            }
        };
        api.Request();
    }

    public void UpdateCRMEvent(MasterCRMEvent masterCRMEvent, Action<UserCRMEvent> callback, Action<int, string> onError = null)
    {
        // With no local user record for this event, the method returns without any request,
        // callback or onError call.
        var userCRMEvent = FindById(masterCRMEvent.GetId());
        if (userCRMEvent == null)
        {
            return;
        }

        var api = new APICRMUpdateEvent(masterCRMEvent.GetId());
        api.OnComplete = (body) =>
        {
            var data = JsonParser.Get<UserCRMEvent>(body, "user_event");
            // The old count is read from the record captured before the request, and before
            // crud.Update stores the response.
            var oldListReward = userCRMEvent.ListReward.Count;
            var newListReward = data.ListReward.Count;
            crud.Update(data);

            // Join tracking is sent here only for Android records whose status is not Done.
            if (data.EventStatus != UserCRMEventStatus.UserCRMEventStatusDone 
                && data.DeviceType == DeviceTypeEnum.ANDROID) 
            {
                AppsFlyerTracking.JoinCRMEvent(masterCRMEvent.Partner.CampaignCode);
            }
            
            // The callback runs before any scene resync. Example: 2 rewards locally and 3 in the
            // response gives 3 > 2, so SyncServerData is called on the RootSceneContext if one is
            // in the scene.
            callback(data);

            if (newListReward > oldListReward)
            {
                var sceneContext = UnityEngine.Object.FindObjectOfType<RootSceneContext>();
                if (sceneContext != null)
                {
                    sceneContext.SyncServerData();
                }
            }
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
            }
        };
        api.Request();
    }

    public void JoinCRMEvent(MasterCRMEvent masterCRMEvent, MasterCRMEventType fromEventType, Action<UserCRMEvent> callback, Action<int, string> onError = null)
    {
        var api = new APICRMJoinEvent(masterCRMEvent.GetId(),fromEventType);
        api.OnComplete = (body) =>
        {
            //! Check Join All Trigger only in App
            TrackingAppTriggerEvent(true);

            AppsFlyerTracking.JoinCRMEvent(masterCRMEvent.Partner.CampaignCode);
            var userCRMEvent = JsonParser.Get<UserCRMEvent>(body, "user_event");
            crud.Update(userCRMEvent);
            callback(userCRMEvent);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            // Sets IsFullMemberReception on the passed object. That flag makes ListAvailableEvent
            // reject the event and lets ListFullEvent accept it. onError is still called
            // afterwards.
            if (apiRef.StatusCode == 10008)
            {
                masterCRMEvent.IsFullMemberReception = true;
            }
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
            }
        };
        api.Request();
    }

    /// <summary>
    /// An event is kept when it is open for reception, in time, passes the user filter and is full
    /// neither by members nor by rewards. Sorting is by Priority descending, then earlier StartDate
    /// first. Two priority-3 events come out by start date, both ahead of any priority-1 event.
    /// </summary>
    public List<MasterCRMEvent> ListAvailableEvent()
    {
        return CrmEventCrud.GetListAll()
                .Where(e => e.IsReception && !e.IsFullMemberReception && e.IsTimeAvailable() && !IsFullReward(e) && IsFilterEvent(e))
                .OrderByDescending(e => e.Priority)
                .ThenBy(e => e.StartDate)
                .ToList();
    }

    public bool IsFullReward (MasterCRMEvent crmEvent) {
        // A user with no record for the event counts as not full.
        var userEvent = FindById(crmEvent.Id);
        if (userEvent == null) {
            return false;
        }
        return userEvent.DidReceiveFullReward();
    }

    /// <summary>
    /// Among events that are open, in time and pass the filter, this list and ListAvailableEvent
    /// never overlap. Together they cover all such events, because one requires a full flag and the
    /// other requires both flags to be false.
    /// </summary>
    public List<MasterCRMEvent> ListFullEvent () {
        return CrmEventCrud.GetListAll()
            .Where(e => e.IsReception && e.IsTimeAvailable() && (e.IsFullMemberReception || IsFullReward(e)) && IsFilterEvent(e))
            .OrderByDescending(e => e.Priority)
            .ThenBy(e => e.StartDate)
            .ToList();
    }

    public List<MasterCRMEvent> ListAttractingEvent () {

        // Uses IsAttracing and TimeHelper.InDate over StartDate and EndDate instead of
        // IsTimeAvailable, and checks neither reception nor fullness.
        var listAttracting = CrmEventCrud.GetListAll().Where(e => e.IsAttracing && TimeHelper.InDate(e.StartDate, e.EndDate) && IsFilterEvent(e))
        .OrderByDescending(e => e.Priority)
        .ThenBy(e => e.StartDate)
        .ToList();

        return listAttracting;
    }

    private bool IsFilterEvent (MasterCRMEvent crmEvent) {
        var filterService = SF.Get<UserFilterService>();
        // Rejects the event when the current user fails CheckValidUser for the event's
        // UserFilterList.
        if (! filterService.CheckValidUser(crmEvent.UserFilterList)) {
            return false;
        }
        return true;
    }

    public void TrackingAppTriggerEvent(bool force = false) {
        var values = Enum.GetValues(typeof(AppTriggerType));
        // Checks each AppTriggerType value in declaration order, skipping only NONE.
        foreach (AppTriggerType type in values) {
            if (type == AppTriggerType.NONE) {
                continue;
            }
            TrackingAppTriggerEvent(type, force);
        }
    }

    /// <summary>
    /// Check Track của tất cả Trigger không phải push.
    /// </summary>
    /// <param name="force"> Check lại liên tục</param>
    public void TrackingAppTriggerEvent(AppTriggerType triggerType, bool force = false) {
        // Any exception from the services below is logged through GoogleAnalyticHelper and not
        // rethrown; the flag stays unset in that case.
        try {
            var key = triggerType.ToString();
            var userPreferenceService = SF.Get<UserPreferenceService>();
            // The key is the enum name. Once its bool is true, non-forced calls return here.
            // Forced calls re-check, but a true flag is never cleared, since only true is ever
            // written.
            if (!force && userPreferenceService.GetBool(key)) {
                return;
            }

            var isComplete = false;
            switch (triggerType) {
                case AppTriggerType.CLEAR_TUTORIAL:
                    {
                        if (TutorialManager.IsFinishTutorial) {
                            isComplete = true;
                        }
                        break;
                    }
                case AppTriggerType.CLEAR_MISSION_1_13: {
                        // When IsApplyPushMissionV2 is off, this trigger counts as complete with
                        // no mission check.
                        if (VersionControl.IsApplyPushMissionV2) {
                            var mission = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
                            if (mission != null && mission.IsCompleted) {
                                isComplete = true;
                            }
                        } else {
                            isComplete = true;
                        }                        
                        break;
                    }
                case AppTriggerType.RANK_20: {
                        var userInfoService = SF.Get<UserInfoService>();
                        var userInfo = userInfoService.FindOne();
                        if (userInfo != null && userInfo.Rank >= 20) {
                            isComplete = true;
                        }
                        break;
                    }
                case AppTriggerType.MONSTER_EVENT_OVER_LIMIT_30:
                    {
                        var userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
                        if (userMonsterCollectionService.IsHasMonsterEventOverlimit(30)) {
                            isComplete = true;
                        }
                        break;
                    }
                case AppTriggerType.MONSTER_EVENT_OVER_LIMIT_60: {
                        var userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
                        if (userMonsterCollectionService.IsHasMonsterEventOverlimit(60)) {
                            isComplete = true;
                        }
                        break;
                    }
                case AppTriggerType.MONSTER_EVENT_OVER_LIMIT_LIMIT: {
                        var userMonsterCollectionService = SF.Get<UserMonsterCollectionService>();
                        if (userMonsterCollectionService.IsHasMonsterEventLimitOverlimit()) {
                            isComplete = true;
                        }
                        break;
                    }
                case AppTriggerType.CLEAR_ALL_CHALLENGE_MISSION: {
                         var nextMission = SF.Get<ChallengeMissionService>().GetNextInCompleteMission();
                         // Complete once no incomplete challenge mission is left.
                         if (nextMission == null) {
                             isComplete = true;
                         }
                         break;
                    }
                case AppTriggerType.CLEAR_ARENA_TRAINING: {
                        var trainingArenaService = SF.Get<TrainingArenaService>();
                        if (trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED) {
                            isComplete = true;
                        }
                        break;
                    }
                // A trigger type with no case here never gets its flag set.
                default: {
                        break;
                    }
            }
            if (isComplete) userPreferenceService.SetBool(key, true);
        } catch (Exception e) {
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("CRM Tracking Exception " + e.ToString());
        }
    }
}
