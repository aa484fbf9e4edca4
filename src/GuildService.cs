/*
 * Wraps the client's guild server calls, keeps the stored guild, member and history records in
 * step with the responses, and reacts to pushed guild notifications. Most request methods build an
 * API object, send OnComplete into a matching private handler and OnErrorGUI into a connection
 * dialog or onError, then send a body keyed by server field names. Member-only requests are sent
 * only while a guild record is stored; otherwise the player is moved out of guild scenes.
 * ReUpdateGuildInfo is the shared refresh path and goes through GetMyGuildInfo, which lets only
 * one request run at a time. Badge, scout and newbie force-leave state is kept in fields and user
 * preferences.
 */
using AppData;
using CodeStage.AntiCheat.ObscuredTypes;
using GarveTec;
using Guildprotobuf;
using BriteLix;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Action = System.Action;

/// <summary>
/// The constructor wires the CRUD stores at once. Other services and the guild config are looked up
/// through SF each time they are read, so they only need to be registered when first used, not when
/// this service is built.
/// </summary>
public class GuildService : DomainService<UserGuild>, IService
{
    /// <summary>
    /// Stores for the local guild, history and member records and for the master stamp and mark
    /// tables. All are assigned in Init, which the constructor runs, and are reused by every method
    /// below.
    /// </summary>
    private CRUD<UserGuild> _userGuildCrud;
    private CRUD<UserGuildHistory> _userGuildHistoryCrud;
    private CRUD<UserGuildMember> _userMemberCrud;
    private CRUD<MasterGuildStamp> _guildStampCrud;
    private CRUD<MasterGuildMark> _guildMarkCrud;

    /// <summary>
    /// Guilds that have scouted this player, filled by GetUserScout. ResetListUserScoutInCache sets
    /// it back to null, and CacheUserScout then recreates it as an empty list on the next read.
    /// </summary>
    private List<UserGuild> _cacheUserScout;
    /// <summary>
    /// Whether the join-request badge is lit. It is set true when pending requests exist and my
    /// stored role allows me to handle them. CheckBadgeRequest, member list responses and some
    /// pushed notifications clear it again.
    /// </summary>
    public bool BadgeRequestCache = false;

    #region PROPERTIES
    /// <summary>
    /// Lazy accessor so readers never get null. After a reset the next read yields a fresh empty
    /// list, which is why HasUserScoutInCache then reports false.
    /// </summary>
    private List<UserGuild> CacheUserScout
    {
        get
        {
            if (_cacheUserScout == null)
            {
                _cacheUserScout = new List<UserGuild>();
            }
            return _cacheUserScout;
        }
        set
        {
            _cacheUserScout = value;
        }
    }
    /// <summary>
    /// Each of these resolves its service through SF on every access instead of keeping a
    /// reference.
    /// </summary>
    private AreaService areaService { get { return SF.Get<AreaService>(); } }
    private MissionService missionService { get { return SF.Get<MissionService>(); } }
    private UserInfoService userInfoService { get { return SF.Get<UserInfoService>(); } }
    private UserPreferenceService userPreference { get { return SF.Get<UserPreferenceService>(); } }
    /// <summary>
    /// Can be null. Every reader checks for that and either falls back to a hard-coded default (30
    /// members, rank 50, 7 gold, 5 diamonds, 2 for the login notice) or skips the step.
    /// </summary>
    private GuildConfig guildConfig { get { return SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>(); } }

    #endregion PROPERTIES

    public GuildService()
    {
        Init();
    }

    /// <summary>
    /// Init service
    /// </summary>
    public void Init()
    {
        // Each store is fetched once here and kept. GetGuildMark instead fetches its own store on
        // every call.
        _userGuildCrud = CRUDFactory.GetCRUDByModel<UserGuild>();
        _userMemberCrud = CRUDFactory.GetCRUDByModel<UserGuildMember>();
        _userGuildHistoryCrud = CRUDFactory.GetCRUDByModel<UserGuildHistory>();
        _guildStampCrud = CRUDFactory.GetCRUDByModel<MasterGuildStamp>();
        _guildMarkCrud = CRUDFactory.GetCRUDByModel<MasterGuildMark>();
    }

    /// <summary>
    /// Master stamps whose IsInBattle equals the argument, ordered by ascending Priority. The
    /// default false returns only the out-of-battle set, never both sets together.
    /// </summary>
    public List<MasterGuildStamp> GetListGuildStamp(bool isInBattle = false)
    {
        return _guildStampCrud.GetListAll().Where(d => d.IsInBattle == isInBattle).OrderBy(s => s.Priority).ToList();
    }

    /// <summary>
    /// Every master mark, ordered by ascending Priority, with no filter.
    /// </summary>
    public List<MasterGuildMark> GetListGuildMark()
    {
        return _guildMarkCrud.GetListAll().OrderBy(s => s.Priority).ToList();
    }
    public string GetGuildMark(string id)
    {
        // Returns the mark's MarkId, or an empty string when no master mark has this id, so
        // callers never receive null.
        var master = CRUDFactory.GetCRUDByModel<MasterGuildMark>().FindById(id);
        return master != null ? master.MarkId : string.Empty;
    }

    /// <summary>
    /// Check my member is exists
    /// </summary>
    /// <returns></returns>
    public bool IsInGuild()
    {
        // A stored record counts only when its Id is non-empty. The request bodies send GuildId
        // instead, which this check does not look at.
        var guild = _userGuildCrud.FindOne();
        if (guild != null && !string.IsNullOrEmpty(guild.Id))
        {
            return true;
        }
        return false;
    }

    public int MaxGuildMemberUI(bool isNewbie)
    {
        // Member cap shown in the UI: the config's newbie or normal limit by isNewbie, or 30 for
        // both cases when no config is loaded.
        var maxMember = 30;
        if (guildConfig != null)
        {
            if (isNewbie)
            {
                return guildConfig.MaxGuildNewbieMember;
            }
            else
            {
                return guildConfig.MaxGuildMember;
            }
        }
        return maxMember;
    }

    public UserGuild GetMyGuildInData()
    {
        // Returns the stored guild only when its Id is set, so callers read null as "not in a
        // guild". The object returned is the cached record itself, and the scout helpers below
        // change its lists in memory without calling a CRUD Update.
        var guild = _userGuildCrud.FindOne();
        if (guild != null && !string.IsNullOrEmpty(guild.Id))
        {
            return guild;
        }
        return null;
    }

    /// <summary>
    /// Appends the user to my guild's local scout list and creates the list when it is missing.
    /// There is no duplicate check here, and nothing happens when no guild is stored.
    /// </summary>
    public void OnScoutUser(UserInfoCommon user)
    {
        var myGuild = GetMyGuildInData();
        if (myGuild != null)
        {
            if (myGuild.ListScoutUser == null)
            {
                myGuild.ListScoutUser = new List<UserInfoCommon>();
            }
            myGuild.ListScoutUser.Add(user);
        }
    }

    public void OnCancelScoutUser(UserInfoCommon user)
    {
        var myGuild = GetMyGuildInData();
        if (myGuild != null && myGuild.ListScoutUser != null)
        {
            // RemoveAll drops every entry whose Id matches, so repeated entries for one user are
            // removed together.
            myGuild.ListScoutUser.RemoveAll(u => u.Id == user.Id);
        }
    }

    /// <summary>
    /// True when a scout to this user is already recorded locally. Returns false when no guild is
    /// stored or its scout list has not been created yet.
    /// </summary>
    public bool CheckSendScout(string userId)
    {
        var myGuild = GetMyGuildInData();
        if (myGuild == null || myGuild.ListScoutUser == null)
        {
            return false;
        }

        return myGuild.ListScoutUser.Any(u => u.Id == userId);
    }

    public bool CheckIsInMyGuild(string checkId)
    {
        var myGuild = GetMyGuildInData();
        // Requires GuildId, not just Id, before it scans the members. Each member's UserId is
        // compared with checkId by exact string equality.
        if (myGuild != null && !string.IsNullOrEmpty(myGuild.GuildId))
        {
            for (int i = 0; i < myGuild.ListGuildMember.Count; i++)
            {
                if (myGuild.ListGuildMember[i].UserId.Equals(checkId))
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the stored member record as it is. Unlike GetMyGuildInData it checks no id field, so
    /// a record with an empty UserId is still returned.
    /// </summary>
    public UserGuildMember GetMyMemberInfo()
    {
        return _userMemberCrud.FindOne();
    }

    /// <summary>
    /// Hiện thị Newbie Guild ở menu ngoài map
    /// </summary>
    /// <returns></returns>
    public bool IsShowNewbieGuild()
    {
        // The first gate depends on VersionControl.IsApplyPushMissionV2: when it is on, the arena
        // special area banner must be unlocked; when it is off, MISSION_4 must be unlocked. &&
        // binds tighter than ||, so a failed check in either branch returns false.
        if (VersionControl.IsApplyPushMissionV2 && !areaService.CheckBannerUnlockArenaSpecialArea() ||
            !VersionControl.IsApplyPushMissionV2 && !missionService.CheckUnlockState(GameDefine.MISSION_4, false))
            return false;

        // Players who already have a stored guild are not offered the newbie guild.
        if (this.GetMyGuildInData() != null)
            return false;

        // Rank must not exceed NewbieRankCondition, which is 50 without config. With 50, rank 50
        // shows the entry and rank 51 hides it. A missing user record also hides it.
        int maxRank = 50;
        if (guildConfig != null)
        {
            maxRank = guildConfig.NewbieRankCondition;
        }

        var userInfo = userInfoService.FindOne();
        if (userInfo == null || userInfo.Rank > maxRank)
            return false;

        return true;
    }

    public int GetGoldCondition()
    {
        // Gold cost to create a guild: the config's GoldCondition, or 7 without config.
        int gold = 7;
        if (guildConfig != null)
        {
            gold = guildConfig.GoldCondition;
        }
        return gold;
    }
    public int GetDiamondCondition(GuildActionTypeEnum guildAction)
    {
        // Diamond cost starts at 5 for any action. With config, CHANGE_NAME uses
        // DiamondChangeGuildName and every other action type uses DiamondChangeGuildMark.
        int diamond = 0;
        if (guildAction == GuildActionTypeEnum.CHANGE_NAME)
        {
            diamond = 5;
        }
        else
        {
            diamond = 5;
        }
        if (guildConfig != null)
        {
            if (guildAction == GuildActionTypeEnum.CHANGE_NAME)
            {
                diamond = guildConfig.DiamondChangeGuildName;
            }
            else
            {
                diamond = guildConfig.DiamondChangeGuildMark;
            }
        }
        return diamond;
    }

    /// <summary>
    /// Runs from OnCompleteCreateGuild after the server has created the guild. It deducts the gold
    /// locally, activates the guild on the server and writes the resource and sink logs. Nothing
    /// happens when no user record is stored.
    /// </summary>
    public void ConsumeGoldCreateGuild(string guildId)
    {
        int consumedGold = GetGoldCondition();

        //Consumed Gold
        var userInfo = userInfoService.FindOne();
        if (userInfo != null)
        {
            // The balance is floored at zero: 5 gold minus a cost of 7 stores 0, not -2.
            userInfo.Gold = (long)userInfo.Gold - consumedGold;
            if ((long)userInfo.Gold < 0)
                userInfo.Gold = 0L;
            userInfoService.UpdateUserInfo(userInfo);

            // The guild id is saved in preferences before activation and cleared only in
            // ActiveMyGuild's success callback. The error handler passed here does nothing, so
            // after a failed activation the id stays saved.
            userPreference.SetString(GameDefine.GUILD_ALREADY_CONSUME_GOLD_ID, guildId);
            this.ActiveMyGuild(guildId, () =>
            {
                userPreference.SetString(GameDefine.GUILD_ALREADY_CONSUME_GOLD_ID, string.Empty);
            }, (code, mess) => { });

            //Save log consumed Gold
            var goldBefore = EntityUtil.NumberBeforeEvent((int)(long)userInfo.Gold, consumedGold, TypeLogEnum.SINK);
            var createGoldActionLog = new GuildUserResourceAction(guildId, GuildActionTypeEnum.CREATE, PriceTypeEnum.GOLD, consumedGold);
            ActionWriter.InitWithAction(createGoldActionLog).Write();

            SinkBuilder sinkBuilder = new SinkBuilder();
            var sinkGoldLog = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.GOLD, consumedGold, ActionLogType.CREATE_GUILD.ToString());
            // The sink event is logged only when DiamondGoldLog yields a sink entity. gold_num is
            // sent as a negative number, for example -7.
            if (sinkGoldLog.GetSink() != null)
            {
                sinkBuilder.AppendEntity(sinkGoldLog.GetSink());
                sinkBuilder.Append("gold_num", -consumedGold);
                sinkBuilder.Append("gold_before_balance", goldBefore);
                LANBETOLog.LogEvent(sinkBuilder);
            }
        }
    }

    /// <summary>
    /// Charges diamonds for a guild name or mark change and logs the charge. A mark change with
    /// didChange false, or a missing user record, charges nothing and still returns SUCCESS.
    /// </summary>
    public BusinessResult ConsumeDiamondGuildAction(GuildActionTypeEnum actionType, bool didChange)
    {
        BusinessResult businessResult = new BusinessResult();

        int consumedDia = GetDiamondCondition(actionType);

        //Consumed Diamond
        var userInfo = userInfoService.FindOne();
        // The log type starts as a name change and switches only for CHANGE_MARK. CHANGE_NAME
        // always reaches the charge and CHANGE_MARK reaches it only with didChange; any other
        // action type skips it.
        ActionLogType logType = ActionLogType.CHANGE_GUILD_NAME;
        if (userInfo != null)
        {
            if (actionType == GuildActionTypeEnum.CHANGE_MARK)
            {
                logType = ActionLogType.CHANGE_GUILD_MARK;
            }

            if ((actionType == GuildActionTypeEnum.CHANGE_MARK && didChange) || actionType == GuildActionTypeEnum.CHANGE_NAME)
            {
                // An insufficient balance returns FAIL with the not-enough-diamond code and
                // message before anything is deducted. For example, 3 diamonds against a cost of 5
                // fails and leaves the balance unchanged.
                if (userInfo.Diamond < consumedDia)
                {
                    businessResult.result = BusinessResult.FAIL;
                    businessResult.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
                    businessResult.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_DIAMOND;
                    return businessResult;
                }

                // SpendDiamond fills diamondSendInfo. That object goes into the action log, and
                // its DiamondFree part is what the sink event reports.
                DiamondSendInfo diamondSendInfo = new DiamondSendInfo();
                userInfo.SpendDiamond(consumedDia, diamondSendInfo);
                userInfoService.UpdateUserInfo(userInfo);

                //Save log consumed Diamond
                var myGuild = this.GetMyGuildInData();
                // The guild id for the log comes from the stored guild, or is an empty string when
                // none is stored.
                var guildId = myGuild != null ? myGuild.GuildId : string.Empty;
                var actionCreateLog = new GuildUserResourceAction(guildId, actionType, PriceTypeEnum.DIAMOND, consumedDia, diamondSendInfo);
                ActionWriter.InitWithAction(actionCreateLog).Write();

                SinkBuilder sinkBuilder = new SinkBuilder();
                var sinkDiaFreeLog = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE, consumedDia, logType.ToString(), diamondSendInfo);
                if (sinkDiaFreeLog.GetSink() != null)
                {
                    sinkBuilder.AppendEntity(sinkDiaFreeLog.GetSink());
                    sinkBuilder.Append("diaF_num", -diamondSendInfo.DiamondFree);
                    sinkBuilder.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)(long)userInfo.DiamondFree, (int)diamondSendInfo.DiamondFree, TypeLogEnum.SINK));
                    LANBETOLog.LogEvent(sinkBuilder);
                }
            }
        }

        businessResult.result = BusinessResult.SUCCESS;

        return businessResult;
    }

    /// <summary>
    /// Writes a server guild record into the local store. A null record, or one with no GuildId, is
    /// ignored. When no guild is stored yet, the new record is written as it is.
    /// </summary>
    public void UpdateGuildCache(UserGuild newInfo)
    {
        var userCache = this.GetMyGuildInData();
        if (newInfo != null && !string.IsNullOrEmpty(newInfo.GuildId))
        {
            if (userCache == null)
            {
                _userGuildCrud.Update(newInfo);
            }
            else
            {
                // When the new record has no members, the stored member list is carried over so a
                // response without members does not empty it.
                if (newInfo.ListGuildMember == null || newInfo.ListGuildMember.Count <= 0)
                {
                    if (userCache.ListGuildMember.Count > 0)
                    {
                        newInfo.ListGuildMember = userCache.ListGuildMember;
                    }
                }

                if (newInfo.ListScoutUser == null && userCache.ListScoutUser != null) //Luon luon lay ListUserScout tu DB
                {
                    newInfo.ListScoutUser = userCache.ListScoutUser;
                }

                // The old record is deleted before the new one is written, so the two do not sit
                // side by side in the store that FindOne reads.
                _userGuildCrud.Delete(userCache);
                _userGuildCrud.Update(newInfo);
                
            }
        }

    }

    /// <summary>
    /// Replaces the stored member record with newInfo. A null record, or one without UserId, is
    /// ignored; an existing record is deleted before the write.
    /// </summary>
    public void UpdateUserGuildMemberCache(UserGuildMember newInfo)
    {
        var userCache = GetMyMemberInfo();
        if (newInfo != null && !string.IsNullOrEmpty(newInfo.UserId))
        {
            if (userCache == null)
            {
                _userMemberCrud.Update(newInfo);
            }
            else
            {
                _userMemberCrud.Delete(userCache);
                _userMemberCrud.Update(newInfo);
            }
        }
    }

    /// <summary>
    /// Fetches my guild from the server again and applies it locally. updateType picks which
    /// records are written; isOpenWS also passes the guild to MultiGuildService. callBack runs only
    /// on the success path.
    /// </summary>
    public void ReUpdateGuildInfo(bool isOpenWS = false, UpdateGuildDataCacheType updateType = UpdateGuildDataCacheType.UPDATE_ALL, Action callBack = null)
    {
        // GetMyGuildInfo drops the call while an earlier request is in flight. In that case
        // nothing is sent and neither this success path nor the retry dialog runs for this call.
        GetMyGuildInfo(
            (uG, uMember) =>
            {
                // A response with neither a guild nor a member record means the player has no
                // guild, so every local guild record is wiped and MultiGuildService is told the
                // player left.
                if (uG == null && uMember == null)
                {
                    this.DeleteCache();
                }
                else
                {
                    if (updateType == UpdateGuildDataCacheType.UPDATE_USER_GUILD || updateType == UpdateGuildDataCacheType.UPDATE_ALL)
                    {
                        this.UpdateGuildCache(uG);
                    }
                    if (updateType == UpdateGuildDataCacheType.UPDATE_USER_MEMBER || updateType == UpdateGuildDataCacheType.UPDATE_ALL)
                    {
                        this.UpdateUserGuildMemberCache(uMember);
                    }

                    // Only reached when the server returned data, so a wipe never also pushes a
                    // guild update.
                    if (isOpenWS)
                    {
                        MultiGuildService._Instance.updateGuildInfo(uG, true);
                    }
                }

                if (callBack != null)
                {
                    callBack();
                }
            },
            (code, mess) =>
            {
                // Any failure shows the error dialog. The refresh is retried with the same
                // arguments once the player dismisses it, and callBack fires only after a success.
                this.ShowMessage(() =>
                {
                    this.ReUpdateGuildInfo(isOpenWS, updateType, callBack);
                });
            });
    }

    /// <summary>
    /// Clears all local guild state: the scene's guild id, then the history, guild and member
    /// stores, and finally tells MultiGuildService the player left. Leave, delete, kick, close and
    /// an empty refresh all come through here.
    /// </summary>
    public void DeleteCache()
    {
        this.ClearCacheGuildId();
        _userGuildHistoryCrud.DeleteAll();
        _userGuildCrud.DeleteAll();
        _userMemberCrud.DeleteAll();
        // After DeleteAll, a second FindOne removes any guild record the store still returns.
        var cache = _userGuildCrud.FindOne();
        if (cache != null)
        {
            _userGuildCrud.Delete(cache);
        }
        MultiGuildService._Instance.leftGuild();
    }

    /// <summary>
    /// Sends the over-newbie-rank notice only while in a newbie guild and only when the rank
    /// crosses the limit upward. With a limit of 50, 50 to 51 sends it, while 51 to 52 and 49 to 50
    /// do not. The limit is 50 without config.
    /// </summary>
    public void CheckOverNewbieRank(int oldRank, int curRank)
    {
        var userCache = this.GetMyGuildInData();
        if (userCache != null && !string.IsNullOrEmpty(userCache.GuildId))
        {
            if (userCache.IsNewbieGuild)
            {
                int maxRank = 50;
                if (guildConfig != null)
                {
                    maxRank = guildConfig.NewbieRankCondition;
                }
                if (oldRank <= maxRank && maxRank < curRank)
                {
                    // The result of the notice is not used here.
                    this.SendOverNewbieRank(() =>
                    {
                    });
                }
            }
        }
    }

    #region API SERVICE
    /// <summary>
    /// API create guild
    /// </summary>
    /// <param name="guildName" type="String"></param>
    /// <param name="guildIcon" type="String"></param>
    /// <param name="isAutoJoin" type="Boolean"></param>
    /// <param name="description" type="String"></param>
    /// <param name="callBack">UserGuild</param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1007 1011 1015 1016
    /// </exception>
    /// <returns></returns>
    public void CreateGuild(string guildName, string guildIcon, bool isAutoJoin, string description, Action<UserGuild> callBack, Action<int, string> onError = null)
    {
        // Creates a guild. On success OnCompleteCreateGuild stores it, passes it to
        // MultiGuildService and charges the gold. This request is not gated on IsInGuild.
        var api = new APICreateGuild();
        api.OnComplete = (data) =>
        {
            this.OnCompleteCreateGuild(data, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            // Connection errors show the error dialog without a retry action, and onError still
            // runs afterwards.
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }
            // A GUILD_ALREADY_JOIN or 1016 reply while no guild is stored locally starts a refresh
            // with a MultiGuildService update, so the local records catch up with the server.
            if (apiRef.StatusCode == GameDefine.GUILD_ALREADY_JOIN || apiRef.StatusCode == 1016)
            {
                if (!this.IsInGuild())
                {
                    this.ReUpdateGuildInfo(true);
                }
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
            }
        };

        // The description is sent under the key about.
        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"name", guildName},
            {"icon", guildIcon},
            {"is_auto_join", isAutoJoin},
            {"about", description}
        };

        api.Body = body;

        api.Request();
    }

    /// <summary>
    /// API get my guild info
    /// </summary>
    /// <param name="callBack">UserGuild, UserGuildMember</param>
    /// <returns></returns>
    public void GetMyGuildInfo(Action<UserGuild, UserGuildMember> callBack, Action<int, string> onError = null)
    {
        // Fetches my guild and member records and hands them to callBack parsed but not stored;
        // ReUpdateGuildInfo does the storing.
        var api = new APIGetMyGuild();
        api.OnComplete = (data) =>
        {
            // The in-flight flag is released on both success and error, so the next call can send
            // again.
            BlockCallAPI = false;
            if (SceneManager.Instance != null)
            {
                SceneManager.Instance.HideLoading();
            }
            this.OnCompleteGetMyGuildInfo(data, callBack);
        };
        // With onError, only onError runs. Without it, callBack gets (null, null), the same pair a
        // reply meaning "no guild" produces.
        api.OnErrorGUI = (apiRef, reason) =>
        {
            BlockCallAPI = false;
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(null, null);
        };
        // The handlers are attached even when blocked. If an earlier request is still in flight,
        // this one is never sent and neither of its callbacks fires.
        if (!BlockCallAPI)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            api.Body = body;

            api.Request();
            // Marks the request as in flight until OnComplete or OnErrorGUI clears the flag.
            BlockCallAPI = true;
        }
    }

    /// <summary>
    /// In-flight flag used only by GetMyGuildInfo; all other requests can overlap freely.
    /// </summary>
    private bool BlockCallAPI = false;

    /// <summary>
    /// API get guild infoP
    /// </summary>
    /// <param name="guildId"></param>
    /// <param name="callBack">UserGuild, bool=true (isApplied)</param>
    /// <returns></returns>
    public void GetGuildInfo(string guildId, Action<UserGuild, bool> callBack, Action<int, string> onError = null)
    {
        var api = new APIGetGuildInfo();
        api.OnComplete = (data) =>
        {
            this.OnCompleteGetGuildInfo(data, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(null, false);
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"guild_id", guildId}
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API join to guild
    /// </summary>
    /// <param name="guildId"></param>
    /// <param name="autoJoinBefore"></param>
    /// <param name="callBack">UserGuild == NULL (if auto join if false), bool == autoJoin, mean: trường hợp auto join, client tự join vào guild</param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1015 1016
    /// </exception>
    /// <returns></returns>
    public void JoinGuild(string guildId, bool autoJoinBefore, Action<UserGuild, bool> callBack, Action<int, string> onError = null)
    {
        // Asks to join a guild, sending autoJoinBefore as auto_join. OnCompleteJoinGuild reads
        // from the reply whether the join happened at once or awaits approval.
        var api = new APIJoinGuild();
        api.OnComplete = (data) =>
        {
            this.OnCompleteJoinGuild(data, callBack, guildId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            // Same catch-up rule as CreateGuild: an already-in-a-guild reply while nothing is
            // stored starts a refresh.
            if (apiRef.StatusCode == GameDefine.GUILD_ALREADY_JOIN || apiRef.StatusCode == 1016)
            {
                if (!this.IsInGuild())
                {
                    this.ReUpdateGuildInfo(true);
                }
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            // Without onError the callback gets (null, false), the same shape as a join that
            // awaits approval.
            callBack(null, false);
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"guild_id", guildId},
            {"auto_join", autoJoinBefore},
        };

        api.Body = body;

        api.Request();
    }

    /// <summary>
    /// API Search guild new request limit 10 and update list request limit 100
    /// </summary>
    /// <param name="guildName"></param>
    /// <param name="callBack">ListFRGuild, number request left</param>
    /// <returns></returns>
    public void SearchGuild(string guildName, Action<List<UserGuild>, int, List<string>> callBack, Action<int, string> onError = null)
    {
        // Searches guilds by name pattern. The result holds the matching guilds, the server's
        // request count and the ids of guilds already applied to. On error without onError, the
        // caller gets two empty lists and 0.
        var api = new APISearchGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteSearchGuild(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(new List<UserGuild>(), 0, new List<string>());
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"pattern", guildName}
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API get recommend guild
    /// </summary>
    /// <param name="callBack">List user guild, number request left</param>
    /// <returns></returns>
    public void GetRecommendGuild(int indexStart, int size, Action<List<UserGuild>, int> callBack, Action<int, string> onError = null)
    {
        // Pages through recommended guilds, starting at indexStart and taking size entries. Any
        // error shows the connection dialog first, then calls onError, or gives an empty list with
        // count 0 when there is no onError.
        var api = new APIGetRecommendGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteGetRecommendGuild(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            this.ShowMessage();
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(new List<UserGuild>(), 0);
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"index_start", indexStart},
            {"size", size}
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API left guild
    /// </summary>
    /// <param name="callBack"></param>
    /// <returns></returns>
    public void LeftGuild(Action callBack, Action<int, string> onError = null)
    {
        // The guild id is read before the request because OnCompleteLeftGuild wipes the stored
        // guild before it writes its log.
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        var api = new APILeftGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteLeftGuild(body, callBack, guildId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        // Member-only gate used by most requests below: with no stored guild, the request is not
        // sent, neither callback runs, and the player is moved to the no-guild scene if a guild
        // scene is showing. Otherwise the body's guild_id is read from the store when the request
        // is built.
        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };

            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API update guild info
    /// </summary>
    /// <param name="guildName"></param>
    /// <param name="guildIcon"></param>
    /// <param name="isAutoJoin"></param>
    /// <param name="description"></param>
    /// <param name="news"></param>
    /// <param name="callBack">UserGuild</param>
    /// <returns></returns>
    public void UpdateGuildInfo(string guildName, string guildIcon, bool? isAutoJoin, string description, string news, Action<UserGuild> callBack, Action<int, string> onError = null)
    {
        // The completion closure captures this variable. So the value it ends with after the body
        // is built, not this default, is what OnCompleteUpdateGuildInfo receives.
        GuildActionTypeEnum actionType = GuildActionTypeEnum.CHANGE_ABOUT;
        //API update guild info
        var api = new APIUpdateGuildInfo();
        api.OnComplete = (body) =>
        {
            this.OnCompleteUpdateGuildInfo(body, callBack, actionType);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(new UserGuild());
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>();

            body.Add("guild_id", _userGuildCrud.FindOne().GuildId);
            // Each non-null field is added and overwrites actionType. When several are given, the
            // last one in the order name, icon, join option, about, news wins; for example name
            // plus icon is logged and priced as CHANGE_MARK.
            if (guildName != null)
            {
                body.Add("name", guildName);
                actionType = GuildActionTypeEnum.CHANGE_NAME;
            }
            if (guildIcon != null)
            {
                body.Add("icon", guildIcon);
                actionType = GuildActionTypeEnum.CHANGE_MARK;
            }
            if (isAutoJoin != null)
            {
                body.Add("is_auto_join", isAutoJoin);
                //Check type changed
                if (isAutoJoin == true && isAutoJoin != null)
                {
                    actionType = GuildActionTypeEnum.CHANGE_JOIN_OPTION_TO_ON;
                }
                else
                {
                    actionType = GuildActionTypeEnum.CHANGE_JOIN_OPTION_TO_OFF;
                }
            }
            if (description != null)
            {
                body.Add("about", description);
                actionType = GuildActionTypeEnum.CHANGE_ABOUT;
            }
            if (news != null)
            {
                body.Add("news", news);
                actionType = GuildActionTypeEnum.CHANGE_NEWS;
            }

            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API approve request join guild
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1014
    /// </exception>
    /// <returns></returns>
    public void ApproveJoinGuild(string userId, Action callBack, Action<int, string> onError = null)
    {
        // Approves a pending member request for the stored guild. On success the request badge is
        // checked again. An error without onError still runs callBack.
        var api = new APIApproveJoinGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteApproveJoinGuild(body, callBack, userId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"mem_id", userId},
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };

            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API deny request join guild
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1014
    /// </exception>
    /// <returns></returns>
    public void DenyJoinGuild(string userId, Action callBack, Action<int, string> onError = null)
    {
        // Denies a pending member request. It follows the same flow as ApproveJoinGuild, including
        // the badge recheck on success.
        var api = new APIDenyJoinGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteDenyJoinGuild(body, callBack, userId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"mem_id", userId},
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };

            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API delete guild
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1012
    /// </exception>
    /// <returns></returns>
    public void DeleteGuild(string userId, Action callBack, Action<int, string> onError = null)
    {
        // guildId is captured for the analytics log before OnCompleteDeleteGuild wipes the cache.
        // The body sends only the stored guild id.
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        var api = new APIDeleteGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteDeleteGuild(body, callBack, guildId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API remove member guild - kick
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1014
    /// </exception>
    /// <returns></returns>
    public void RemoveMemberGuild(string userId, Action callBack, Action<int, string> onError = null)
    {
        // Kicks mem_id from my guild. Success only writes the KICK log; the stored member list is
        // not changed here.
        var api = new APIRemoveMemberGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteRemoveMemberGuild(body, callBack, userId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"mem_id", userId},
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };

            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Change Master Of Guild
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1014
    /// </exception>
    /// <returns></returns>
    public void ChangeGuildMaster(string userId, Action callBack, Action<int, string> onError = null)
    {
        // Hands the master role to mem_id. Success refreshes both the guild and member records and
        // checks the request badge again.
        var api = new APIChangeGuildMaster();
        api.OnComplete = (body) =>
        {
            this.OnCompleteChangeGuildMaster(body, callBack, userId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"mem_id", userId},
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Add Sub Member Of Guild
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1014
    /// </exception>
    /// <returns></returns>
    public void AddGuildSubMaster(string userId, Action callBack, Action<int, string> onError = null)
    {
        // Promotes mem_id to submaster. Success only writes a log; the stored records are updated
        // later by the pushed PROMOTE_SUB_MASTER notification.
        var api = new APIAddGuildSubMaster();
        api.OnComplete = (body) =>
        {
            this.OnCompleteAddGuildSubMaster(body, callBack, userId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"mem_id", userId},
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Checkin guild
    /// </summary>
    /// <param name="userId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1014 1030 1026
    /// </exception>
    /// <returns></returns>
    public void CheckinGuild(string userId, Action<long, bool> callBack, Action<int, string> onError)
    {
        // Checks in to my guild; the reply gives the check-in time and whether a reward was
        // granted. With no onError, an error reaches no callback.
        var api = new APICheckinGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteCheckinGuild(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Random guild for client join it (auto join = ON)
    /// </summary>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 ...
    /// </exception>
    /// <returns></returns>
    public void RandomAutoGuild(Action<UserGuild> callBack, Action<int, string> onError = null)
    {
        // Asks the server for a guild that has auto join on. The guild is returned without being
        // stored, and errors without onError give null.
        var api = new APIRandomGuildAuto();
        api.OnComplete = (data) =>
        {
            this.OnCompleteRandomAutoGuild(data, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(null);
        };

        Dictionary<string, object> body = new Dictionary<string, object>();

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API List users in guild
    /// </summary>
    /// <param name="guildId"></param>
    /// <param name="callBack">List of User Guild Member, List of User Guild Member Request</param>
    /// <exception cref="APIException">
    /// Exists Guild 1011 1013
    /// </exception>
    /// <returns></returns>
    public void ListGuildMember(string guildId, Action<List<UserGuildMember>, List<UserGuildMemberRequest>> callBack, Action<int, string> onError = null)
    {
        // Lists the members and pending requests of guildId and updates the request badge from the
        // result. The body uses the guildId argument, while the in-guild gate checks the stored
        // record.
        var api = new APIListGuildMember();
        api.OnComplete = (body) =>
        {
            this.OnCompleteListGuildMember(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            // On error the retry dialog is shown and onError is also called at once. Dismissing
            // the dialog sends this call again with the same arguments.
            this.ShowMessage(() =>
            {
                this.ListGuildMember(guildId, callBack, onError);
            });
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"guild_id", guildId}
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Get list user request
    /// </summary>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// 
    /// </exception>
    /// <returns></returns>
    public void ListGuildRequesting(Action<List<UserGuild>> callBack, Action<int, string> onError = null)
    {
        var api = new APIListGuildRequesting();
        api.OnComplete = (guldMemberRequests) =>
        {
            this.OnCompleteListGuildRequesting(guldMemberRequests, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            this.ShowMessage();
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(new List<UserGuild>());
        };

        Dictionary<string, object> body = new Dictionary<string, object>();

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API Get list user request
    /// </summary>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// 
    /// </exception>
    /// <returns></returns>
    public void ListMemberRequesting(Action<List<UserGuildMemberRequest>> callBack, Action<int, string> onError = null)
    {
        // Lists pending join requests to my guild. CheckBadgeRequest uses it to set the badge for
        // masters and submasters.
        var api = new APIListMemberRequesting();
        api.OnComplete = (guldMemberRequests) =>
        {
            this.OnCompleteListMemberRequesting(guldMemberRequests, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(new List<UserGuildMemberRequest>());
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"guild_id", _userGuildCrud.FindOne().GuildId},
            };

            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Cancel Request
    /// </summary>
    /// <param name="guildId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1013
    /// </exception>
    /// <returns></returns>
    public void CancelRequestGuild(string guildId, Action callBack, Action<int, string> onError = null)
    {
        // Withdraws my application to guildId. As with join, an already-in-a-guild reply while
        // nothing is stored starts a refresh.
        var api = new APICancelRequestGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteCancelRequestGuild(body, callBack, guildId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == GameDefine.GUILD_ALREADY_JOIN || apiRef.StatusCode == 1016)
            {
                if (!this.IsInGuild())
                {
                    this.ReUpdateGuildInfo(true);
                }
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"guild_id", guildId},
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API Join to Newbie Guild
    /// </summary>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 ...
    /// </exception>
    /// <returns></returns>
    public void JoinNewbieGuild(Action<UserGuild> callBack, Action<int, string> onError = null)
    {
        // Joins the newbie guild the server picks, with an empty body. On success the guild is
        // stored the same way as an automatic join.
        var api = new APIJoinNewbieGuild();
        api.OnComplete = (data) =>
        {
            this.OnCompleteJoinNewbieGuild(data, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == GameDefine.GUILD_ALREADY_JOIN || apiRef.StatusCode == 1016)
            {
                if (!this.IsInGuild())
                {
                    this.ReUpdateGuildInfo(true);
                }
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack(null);
        };

        Dictionary<string, object> body = new Dictionary<string, object>();

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API Check guild name
    /// </summary>
    /// <param name="guildName"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Certification 1011 1018 1019
    /// </exception>
    /// <returns></returns>
    public void CheckGuildName(string guildName, Action callBack, Action<int, string> onError = null)
    {
        // Asks the server to validate a proposed name. A successful reply carries nothing used
        // here and only runs callBack.
        var api = new APICheckGuildName();
        api.OnComplete = (body) =>
        {
            this.OnCompleteCheckGuildName(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"name", guildName}
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API Check guild about
    /// </summary>
    /// <param name="about"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Certification 1011 1021
    /// </exception>
    /// <returns></returns>
    public void CheckGuildAbout(string about, Action callBack, Action<int, string> onError = null)
    {
        // Asks the server to validate a proposed description. It follows the same flow as
        // CheckGuildName.
        var api = new APICheckGuildAbout();
        api.OnComplete = (body) =>
        {
            this.OnCompleteCheckGuildAbout(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"about", about}
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API Active my guild
    /// </summary>
    /// <param name="guildId"></param>
    /// <param name="callBack"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1012 1026
    /// </exception>
    /// <returns></returns>
    public void ActiveMyGuild(string guildId, Action callBack, Action<int, string> onError = null)
    {
        // Activates a guild by explicit id, with no in-guild gate, as ConsumeGoldCreateGuild does
        // right after creation. Errors without onError still run callBack.
        var api = new APIActiveMyGuild();
        api.OnComplete = (body) =>
        {
            this.OnCompleteActiveMyGuild(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"guild_id", guildId},
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API update member info
    /// </summary>
    /// <param name="guildId"></param>
    /// <param name="isShowGuildChat"></param>
    /// <param name="chatIcon"></param>
    /// <param name="isAcceptPromote"></param>
    /// <param name="about"></param>
    /// <param name="avatarId"></param>
    /// <param name="callback"></param>
    /// <exception cref="APIException">
    /// Exists Guild And Certification 1011 1013 1025 1024
    /// </exception>
    /// <returns></returns>
    public void UpdateMemberInfo(string guildId, bool? isShowGuildChat, string chatIcon, bool? isAcceptPromote, string about, int? avatarId, Action callback, Action<int, string> onError = null)
    {
        // Updates my member settings. Only non-null arguments are placed in the body, and guild_id
        // comes from the argument, not the store, so a null guildId is left out as well.
        var api = new APIUpdateMemberInfo();
        api.OnComplete = (body) =>
        {
            this.OnCompleteUpdateMemberInfo(body, callback);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callback();
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            if (guildId != null)
            {
                body.Add("guild_id", guildId);
            }
            if (isShowGuildChat != null)
            {
                body.Add("is_show_guild_chat_shortcut", isShowGuildChat);
            }
            if (chatIcon != null)
            {
                body.Add("chat_icon", chatIcon);
            }
            if (isAcceptPromote != null)
            {
                body.Add("is_accept_promote", isAcceptPromote);
            }
            if (about != null)
            {
                body.Add("about", about);
            }
            if (avatarId != null)
            {
                body.Add("avatar_id", avatarId);
            }
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Get Guild History
    /// </summary>
    /// <param name="callback"></param>
    public void GetGuildHistory(Action<List<UserGuildHistory>> callback, Action<int, string> onError = null)
    {
        // lastActionTime is never changed, so every request sends last_action_time as 0.
        long lastActionTime = 0;
        var api = new APIGetGuildHistory();
        api.OnComplete = (body) =>
        {
            // On success the local history store is cleared and the parsed list is passed on
            // without being stored. A null parse gives the caller an empty list.
            var listCache = JsonParser.GetList<UserGuildHistory>(body, "history");
            if (listCache != null)
            {
                _userGuildHistoryCrud.DeleteAll();
                callback(listCache);
            }
            else
            {
                callback(new List<UserGuildHistory>());
            }
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"guild_id", _userGuildCrud.FindOne().GuildId},
                {"last_action_time", lastActionTime},
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Dismiss Sub Master
    /// </summary>
    /// <param name="memberId"></param>
    /// <param name="callback"></param>
    public void DissmissSubmaster(string memberId, Action callback, Action<int, string> onError = null)
    {
        // Removes the submaster role from memberId. An error without onError reaches no callback.
        var api = new APIDissmissSubmaster();
        api.OnComplete = (body) =>
        {
            this.OnCompleteDismissSubMaster(body, callback, memberId);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"guild_id", _userGuildCrud.FindOne().GuildId},
                {"mem_id", memberId},
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Retire Subm aster
    /// </summary>
    /// <param name="callback"></param>
    public void RetireSubmaster(Action callback, Action<int, string> onError = null)
    {
        // Steps me down from submaster. On success the request badge is checked again, which
        // clears it once my stored role is no longer master or submaster.
        var api = new APIRetireSubmaster();
        api.OnComplete = (body) =>
        {
            this.OnCompleteRetireSubMaster(body, callback);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
        };

        if (!IsInGuild())
        {
            ForceBackToSceneNoneGuild();
        }
        else
        {
            Dictionary<string, object> body = new Dictionary<string, object>
            {
                {"guild_id", _userGuildCrud.FindOne().GuildId}
            };
            api.Body = body;
            api.Request();
        }
    }

    /// <summary>
    /// API Check Change Guild Name
    /// </summary>
    /// <param name="guildName"></param>
    /// <param name="callBack"></param>
    public void CheckChangeGuildName(string guildName, Action callBack, Action<int, string> onError = null)
    {
        // Validates a new name for an existing guild. It shares CheckGuildName's completion
        // handler, which only runs callBack.
        var api = new APICheckChangeGuildName();
        api.OnComplete = (body) =>
        {
            this.OnCompleteCheckGuildName(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"name", guildName}
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API Check Change Guild About
    /// </summary>
    /// <param name="about"></param>
    /// <param name="callBack"></param>
    public void CheckChangeGuildAbout(string about, Action callBack, Action<int, string> onError = null)
    {
        // Validates a new description for an existing guild through the same plain completion
        // path.
        var api = new APICheckChangeGuildAbout();
        api.OnComplete = (body) =>
        {
            this.OnCompleteCheckGuildAbout(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        Dictionary<string, object> body = new Dictionary<string, object>
        {
            {"about", about}
        };

        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API Check Change Guild Mark
    /// </summary>
    /// <param name="callBack"></param>
    public void CheckChangeGuildMark(Action callBack, Action<int, string> onError = null)
    {
        // Asks whether the mark may be changed, sending an empty body; success only runs callBack.
        var api = new APICheckChangeGuildMark();
        api.OnComplete = (body) =>
        {
            this.OnCompleteCheckGuildName(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (apiRef.StatusCode == (int)Error.CONNECTION)
            {
                this.ShowMessage();
            }

            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        Dictionary<string, object> body = new Dictionary<string, object>();
        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// API Check Over Newbie Rank
    /// </summary>
    /// <param name="callBack"></param>
    public void SendOverNewbieRank(Action callBack, Action<int, string> onError = null)
    {
        var api = new APIOverNewbieRank();
        api.OnComplete = (body) =>
        {
            this.OnCompleteSendOverNewbieRank(body, callBack);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callBack();
        };

        Dictionary<string, object> body = new Dictionary<string, object>();
        api.Body = body;
        api.Request();
    }

    /// <summary>
    /// Loads the scouts my guild has sent. When no guild is stored it sends nothing and reports
    /// code 1020 to onError, or an empty list without it.
    /// </summary>
    public void GetGuildScout(Action<List<UserInfoCommon>> callback, Action<int, string> onError = null)
    {
        if (!IsInGuild())
        {
            if (onError != null)
            {
                onError(1020, "Member not in Guild");
            }
            else
            {
                callback(new List<UserInfoCommon>());
            }
            return;
        }
        var myGuild = GetMyGuildInData();
        var api = new APIGetScout(myGuild.GuildId);
        api.OnComplete = (listData) =>
        {
            this.OnCompleteGetScout((listScout) =>
            {
                // The parsed list replaces the cached guild object's ListScoutUser in memory
                // before it reaches the caller.
                myGuild.ListScoutUser = listScout;
                callback(listScout);
            }, listData);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
            }
            else
            {
                callback(new List<UserInfoCommon>());
            }
        };
        api.Request();
    }

    public void ScoutUser(UserInfoCommon user, Action callback, Action<int, string> onError = null)
    {
        if (!IsInGuild())
        {
            if (onError != null)
            {
                onError(1020, "Member not in Guild");
            }
            else
            {
                callback();
            }
            return;
        }
        var myGuild = GetMyGuildInData();
        // On success the scout is recorded in the local guild list, so CheckSendScout sees it
        // right away.
        var api = new APIScoutUser(myGuild.GuildId, user.Id);
        api.OnComplete = (response) =>
        {
            this.OnScoutUser(user);
            callback();
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            // Rejections write what the server reported back into the passed user and, when
            // present, its cached common record: master or submaster role, scouting turned off, or
            // a scout already sent, which is recorded locally as sent.
            if (apiRef.StatusCode == BusinessResult.GUILD_SCOUT_CLIENT_MASTER)
            {
                user.GuildRole = GuildMemberRoleEnum.MASTER;
                var userInfoCommonService = SF.Get<UserInfoCommonService>();
                var userInCache = userInfoCommonService.FindById(user.Id);
                if (userInCache != null)
                {
                    userInCache.GuildRole = GuildMemberRoleEnum.MASTER;
                    userInfoCommonService.UpdateUserInfoCommon(userInCache);
                }
            }
            else if (apiRef.StatusCode == BusinessResult.GUILD_SCOUT_CLIENT_SUBMASTER)
            {
                user.GuildRole = GuildMemberRoleEnum.SUBMASTER;
                var userInfoCommonService = SF.Get<UserInfoCommonService>();
                var userInCache = userInfoCommonService.FindById(user.Id);
                if (userInCache != null)
                {
                    userInCache.GuildRole = GuildMemberRoleEnum.SUBMASTER;
                    userInfoCommonService.UpdateUserInfoCommon(userInCache);
                }
            }
            else if (apiRef.StatusCode == BusinessResult.GUILD_SCOUT_CLIENT_OFF_SETTING)
            {
                user.EnableScout = false;
                var userInfoCommonService = SF.Get<UserInfoCommonService>();
                var userInCache = userInfoCommonService.FindById(user.Id);
                if (userInCache != null)
                {
                    userInCache.EnableScout = false;
                    userInfoCommonService.UpdateUserInfoCommon(userInCache);
                }
            }
            else if (apiRef.StatusCode == BusinessResult.GUILD_SCOUT_CLIENT_EXISTS)
            {
                this.OnScoutUser(user);
            }

            // After the local updates, onError runs if given, otherwise callback, so the caller
            // hears back either way.
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callback();
        };
        api.Request();
    }

    public void CancelScoutUsers(List<UserInfoCommon> users, Action callback, Action<int, string> onError = null)
    {
        if (!IsInGuild())
        {
            if (onError != null)
            {
                onError(1020, "Member not in Guild");
            }
            else
            {
                callback();
            }
            return;
        }
        var myGuild = GetMyGuildInData();

        // One guild_id and client_id pair per user goes into one request. An empty users list
        // sends an empty batch.
        List<Dictionary<string, string>> scoutInfos = new List<Dictionary<string, string>>();
        foreach (var user in users)
        {
            Dictionary<string, string> scout = new Dictionary<string, string>
            {
                {"guild_id", myGuild.GuildId},
                {"client_id", user.Id}
            };
            scoutInfos.Add(scout);
        }
        var api = new APIRemoveScout(scoutInfos);
        api.OnComplete = (response) =>
        {
            // Local entries are removed only after the server confirms the removal.
            foreach (var user in users)
            {
                this.OnCancelScoutUser(user);
            }
            callback();
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callback();
        };
        api.Request();
    }

    public bool CanScoutUser(UserInfoCommon user)
    {
        if (this.IsInGuild())
        {
            var myGuild = this.GetMyGuildInData();
            var myMemberInfo = this.GetMyMemberInfo();
            bool isMeMaster = myMemberInfo.Role == GuildMemberRoleEnum.MASTER || myMemberInfo.Role == GuildMemberRoleEnum.SUBMASTER;
            return isMeMaster && user.EnableScout && !user.IsGuildManager && !this.CheckIsInMyGuild(user.Id) && !this.CheckSendScout(user.Id);
        }

        return false;
    }

    public bool CanScout()
    {
        if (this.IsInGuild())
        {
            var myMemberInfo = this.GetMyMemberInfo();
            return myMemberInfo.Role == GuildMemberRoleEnum.MASTER || myMemberInfo.Role == GuildMemberRoleEnum.SUBMASTER;
        }

        return false;
    }

    /// <summary>
    /// Loads the guilds that are scouting me into CacheUserScout. On error without onError the
    /// caller gets the previous cache.
    /// </summary>
    public void GetUserScout(Action<List<UserGuild>> callback, Action<int, string> onError = null)
    {
        var userInfo = SF.Get<UserInfoService>().FindOne();
        var api = new APIGetUserScout(userInfo.Id);
        api.OnComplete = (listData) =>
        {
            this.CacheUserScout = listData;
            callback(listData);
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
            }
            else
            {
                callback(this.CacheUserScout);
            }
        };
        api.Request();
    }

    /// <summary>
    /// For masters and submasters the cache is dropped first, so this always reports false for
    /// them. Other players see whether the last GetUserScout found any guild.
    /// </summary>
    public bool HasUserScoutInCache()
    {
        if (this.CanScout())
        {
            this.ResetListUserScoutInCache();
        }

        return CacheUserScout.Count > 0;
    }

    /// <summary>
    /// Same reset as HasUserScoutInCache, so masters and submasters always get an empty list.
    /// </summary>
    public List<UserGuild> ListUserScoutInCache()
    {
        if (this.CanScout())
        {
            this.ResetListUserScoutInCache();
        }

        return CacheUserScout;
    }

    private void ResetListUserScoutInCache()
    {
        this._cacheUserScout = null;
    }

    /// <summary>
    /// Declines scouts by sending one guild_id and client_id pair per guild, each with my id.
    /// CacheUserScout is not changed here.
    /// </summary>
    public void DenyScouts(List<UserGuild> guilds, Action callback, Action<int, string> onError = null)
    {
        var userInfo = SF.Get<UserInfoService>().FindOne();
        List<Dictionary<string, string>> scoutInfos = new List<Dictionary<string, string>>();
        foreach (var guild in guilds)
        {
            Dictionary<string, string> scout = new Dictionary<string, string>
            {
                {"guild_id", guild.GuildId},
                {"client_id", userInfo.Id}
            };
            scoutInfos.Add(scout);
        }

        var api = new APIRemoveScout(scoutInfos);
        api.OnComplete = (response) =>
        {
            callback();
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callback();
        };
        api.Request();
    }

    /// <summary>
    /// Reads my scout setting from the local user record without a request. Missing data goes to
    /// onError with code 0, or yields true when there is no onError.
    /// </summary>
    public void GetScoutSetting(Action<bool> callback, Action<int, string> onError = null)
    {
        var userInfo = this.userInfoService.FindOne();
        if (userInfo != null && userInfo.UserInfoCommon != null)
        {
            callback(userInfo.UserInfoCommon.EnableScout);
        }
        else if (onError != null)
        {
            onError(0, "null exception");
        }
        else
        {
            callback(true);
        }
    }

    /// <summary>
    /// Saves the setting on the server, then in my local common record on success. Errors leave the
    /// local value as it was.
    /// </summary>
    public void SetScoutSetting(bool setting, Action callback, Action<int, string> onError = null)
    {
        var api = new APIScoutSetting(setting);
        api.OnComplete = (response) =>
        {
            var userInfo = this.userInfoService.FindOne();
            if (userInfo != null && userInfo.UserInfoCommon != null)
            {
                var userCommonInfoService = SF.Get<UserInfoCommonService>();
                var userCommon = userInfo.UserInfoCommon;
                userCommon.EnableScout = setting;
                userCommonInfoService.UpdateUserInfoCommon(userCommon);
            }
            callback();
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (onError != null)
            {
                onError(apiRef.StatusCode, reason);
                return;
            }
            callback();
        };
        api.Request();
    }

    #region OnCompleteAPI
    /// <summary>
    /// OnComplete processing
    /// </summary>
    /// <param name="callback"></param>
    /// <param name="data"></param>
    private void OnCompleteGetScout(Action<List<UserInfoCommon>> callback, List<Dictionary<string, object>> data)
    {
        // Turns raw user dictionaries into stored common users and skips entries for which
        // CreateNewOrUpdate returns null. It calls back synchronously, so callers see the list
        // before this method returns.
        var uciSvc = SF.Get<UserInfoCommonService>();
        List<UserInfoCommon> listReturn = new List<UserInfoCommon>();
        foreach (var d in data)
        {
            var user = uciSvc.CreateNewOrUpdate(d);
            if (user != null)
            {
                listReturn.Add(user);
            }
        }
        callback(listReturn);
    }

    /// <summary>
    /// OnComplete Create guild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteCreateGuild(Dictionary<string, object> data, Action<UserGuild> callBack)
    {
        // The creator's member record is added to the guild's member list before storing. Then
        // come both caches, MultiGuildService, the analytics log and the gold charge, in that
        // order, before callBack.
        var guild = JsonParser.Get<UserGuild>(data, "guild_info");
        var member = JsonParser.Get<UserGuildMember>(data, "my_info");
        if (member != null)
        {
            guild.ListGuildMember.Add(member);
        }
        this.UpdateGuildCache(guild);
        this.UpdateUserGuildMemberCache(member);

        MultiGuildService._Instance.updateGuildInfo(guild, true);
        var log = new GuildLogAnalytic(guild.GuildId, string.Empty, GuildActionLogEnum.CREATE_GUILD.ToString());
        log.WriteLog();

        ConsumeGoldCreateGuild(guild.GuildId);

        if (callBack != null)
        {
            callBack(guild);
        }
    }

    /// <summary>
    /// OnComplete GetMyGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteGetMyGuildInfo(Dictionary<string, object> data, Action<UserGuild, UserGuildMember> callBack)
    {
        // When has_guild is false the guild stays null and only my_info is parsed.
        bool hasGuild = JsonParser.GetBool(data, "has_guild");
        UserGuild guild = null;
        if (hasGuild)
        {
            guild = JsonParser.Get<UserGuild>(data, "guild_info");
            guild.ListGuildMember = UserGuildMember.ParseList(JsonParser.GetListDict(data, "members"));

            // Each scout entry wraps the user under client_info_common, and entries without it are
            // skipped. OnCompleteGetScout runs synchronously, so ListScoutUser is set before
            // callBack receives the guild.
            var scoutData = JsonParser.GetListDict(data, "guild_scout");
            if (scoutData != null)
            {
                List<Dictionary<string, object>> scouts = new List<Dictionary<string, object>>();
                foreach (var o in scoutData)
                {
                    var scout = JsonParser.GetDict((Dictionary<string, object>)o, "client_info_common");
                    if (scout != null)
                    {
                        scouts.Add(scout);
                    }
                }

                this.OnCompleteGetScout((list) =>
                {
                    guild.ListScoutUser = list;
                }, scouts);
            }
        }

        // A my_info with no UserId is treated as absent. Together with has_guild false,
        // ReUpdateGuildInfo reads (null, null) as having no guild.
        var userInfoMem = JsonParser.Get<UserGuildMember>(data, "my_info");
        if (string.IsNullOrEmpty(userInfoMem.UserId))
        {
            userInfoMem = null;
        }

        if (callBack != null)
        {
            callBack(guild, userInfoMem);
        }
    }

    /// <summary>
    /// OnComplete GetGuildInfo
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteGetGuildInfo(Dictionary<string, object> data, Action<UserGuild, bool> callBack)
    {
        // Parses the guild, its members and the applied flag; nothing is stored.
        var guild = JsonParser.Get<UserGuild>(data, "guild_info");
        guild.ListGuildMember = UserGuildMember.ParseList(JsonParser.GetListDict(data, "members"));
        bool isApplied = JsonParser.GetBool(data, "applied");

        if (callBack != null)
        {
            callBack(guild, isApplied);
        }
    }

    /// <summary>
    /// OnComplete JoinGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteJoinGuild(Dictionary<string, object> data, Action<UserGuild, bool> callBack, string guildId)
    {
        UserGuild guild = null;
        bool autoJoin = JsonParser.GetBool(data, "auto_join");
        if (autoJoin)
        {
            guild = JsonParser.Get<UserGuild>(data, "guild_info");
            guild.ListGuildMember = UserGuildMember.ParseList(JsonParser.GetListDict(data, "members"));
            var member = JsonParser.Get<UserGuildMember>(data, "my_info");

            this.UpdateGuildCache(guild);
            this.UpdateUserGuildMemberCache(member);

            MultiGuildService._Instance.updateGuildInfo(guild, true);

            var log = new GuildLogAnalytic(guildId, string.Empty, GuildActionLogEnum.JOIN_GUILD.ToString());
            log.WriteLog();
        }
        else
        {
            var log = new GuildLogAnalytic(guildId, string.Empty, GuildActionLogEnum.WAIT_APPROVE_GUILD.ToString());
            log.WriteLog();
        }

        if (callBack != null)
        {
            callBack(guild, autoJoin);
        }
    }

    /// <summary>
    /// OnComplete SearchGuild
    /// </summary>
    /// <param name="body"></param>
    private void OnCompleteSearchGuild(Dictionary<string, object> body, Action<List<UserGuild>, int, List<string>> callBack)
    {
        // Passes guilds, request_count and requested_guilds straight to the caller.
        var guilds = JsonParser.GetList<UserGuild>(body, "guilds");
        int request = JsonParser.GetInt(body, "request_count");
        var listStringGuildRequested = JsonParser.GetListString(body, "requested_guilds");

        if (callBack != null)
        {
            callBack(guilds, request, listStringGuildRequested);
        }
    }

    /// <summary>
    /// OnComplete GetRecommendGuild
    /// </summary>
    /// <param name="body"></param>
    private void OnCompleteGetRecommendGuild(Dictionary<string, object> body, Action<List<UserGuild>, int> callBack)
    {
        var guilds = JsonParser.GetList<UserGuild>(body, "guilds");
        int request = JsonParser.GetInt(body, "request_count");

        if (callBack != null)
        {
            callBack(guilds, request);
        }
    }

    /// <summary>
    /// OnComplete LeftGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteLeftGuild(Dictionary<string, object> data, Action callBack, string guildId)
    {
        // The stored guild is wiped first. The guildId for the log was captured by LeftGuild
        // before the request was sent.
        this.DeleteCache();
        var log = new GuildLogAnalytic(guildId, string.Empty, GuildActionLogEnum.LEAVE_GUILD.ToString());
        log.WriteLog();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete CheckGuildName
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteCheckGuildName(Dictionary<string, object> data, Action callBack)
    {
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete CheckGuildAbout
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteCheckGuildAbout(Dictionary<string, object> data, Action callBack)
    {
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete UpdateGuildInfo
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteUpdateGuildInfo(Dictionary<string, object> data, Action<UserGuild> callBack, GuildActionTypeEnum actionType)
    {
        // The returned guild is stored before any diamonds are charged, so a charge only follows a
        // change the server accepted. is_did_change_mark says whether a mark change actually took
        // place.
        var guild = JsonParser.Get<UserGuild>(data, "guild_info");
        bool didChange = JsonParser.GetBool(data, "is_did_change_mark");
        this.UpdateGuildCache(guild);

        // Only name and mark changes cost diamonds; description, news and join-option changes are
        // only logged.
        if (actionType == GuildActionTypeEnum.CHANGE_MARK || actionType == GuildActionTypeEnum.CHANGE_NAME)
        {
            this.ConsumeDiamondGuildAction(actionType, didChange);
        }

        // Logged under the action type UpdateGuildInfo chose while building the body.
        var log = new GuildLogAnalytic(guild.GuildId, string.Empty, actionType.ToString());
        log.WriteLog();

        if (callBack != null)
        {
            callBack(guild);
        }
    }

    /// <summary>
    /// OnComplete ApproveJoinGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteApproveJoinGuild(Dictionary<string, object> data, Action callBack, string targetId)
    {
        // The guild id for the log is read from the store, or is empty when none is stored.
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        var log = new GuildLogAnalytic(guildId, targetId, GuildActionLogEnum.APPROVE_JOIN_GUILD.ToString());
        log.WriteLog();
        // The badge is checked again after approving so that it reflects the requests still
        // pending on the server.
        this.CheckBadgeRequest();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete RandomAutoGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteRandomAutoGuild(Dictionary<string, object> data, Action<UserGuild> callBack)
    {
        // Parses guild_info only; the caller decides whether to join it.
        var guild = JsonParser.Get<UserGuild>(data, "guild_info");

        if (callBack != null)
        {
            callBack(guild);
        }
    }

    /// <summary>
    /// OnComplete DenyJoinGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteDenyJoinGuild(Dictionary<string, object> data, Action callBack, string targetId)
    {
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        var log = new GuildLogAnalytic(guildId, targetId, GuildActionLogEnum.DENY_JOIN_GUILD.ToString());
        log.WriteLog();
        // As with approval, the badge is checked again after denying.
        this.CheckBadgeRequest();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete DeleteGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteDeleteGuild(Dictionary<string, object> data, Action callBack, string guildId)
    {
        this.DeleteCache();
        var log = new GuildLogAnalytic(guildId, string.Empty, GuildActionLogEnum.DELETE_GUILD.ToString());
        log.WriteLog();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete ActiveMyGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteActiveMyGuild(Dictionary<string, object> data, Action callBack)
    {
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete RemoveMemberGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteRemoveMemberGuild(Dictionary<string, object> data, Action callBack, string targetId)
    {
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        // KICK is logged with the kicked member as the target.
        var log = new GuildLogAnalytic(guildId, targetId, GuildActionLogEnum.KICK.ToString());
        log.WriteLog();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete ChangeGuildMaster
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteChangeGuildMaster(Dictionary<string, object> data, Action callBack, string targetId)
    {
        // Refreshes both the guild and member records after the master changes, then logs
        // PROMOTE_MASTER and checks the badge again.
        this.ReUpdateGuildInfo();
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        var log = new GuildLogAnalytic(guildId, targetId, GuildActionLogEnum.PROMOTE_MASTER.ToString());
        log.WriteLog();
        this.CheckBadgeRequest();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete AddGuildSubMaster
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteAddGuildSubMaster(Dictionary<string, object> data, Action callBack, string targetId)
    {
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        // PROMOTE_SUB_MASTER is logged with the promoted member as the target.
        var log = new GuildLogAnalytic(guildId, targetId, GuildActionLogEnum.PROMOTE_SUB_MASTER.ToString());
        log.WriteLog();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete CheckinGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteCheckinGuild(Dictionary<string, object> data, Action<long, bool> callBack)
    {
        // lastCheckin and reward are held until the refresh finishes, and callBack then receives
        // them. The CHECKIN log is written without waiting for the refresh.
        long lastCheckin = JsonParser.GetLong(data, "last_checkin");
        bool reward = JsonParser.GetBool(data, "reward");
        //UPDATE GUILD CACHE BECAUSE CHANGE LAST CHECKIN
        this.ReUpdateGuildInfo(updateType: UpdateGuildDataCacheType.UPDATE_ALL, callBack: () =>
        {
            callBack(lastCheckin, reward);
        });
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        var log = new GuildLogAnalytic(guildId, string.Empty, GuildActionLogEnum.CHECKIN.ToString());
        log.WriteLog();
    }

    /// <summary>
    /// OnComplete ListGuildMember
    /// </summary>
    /// <param name="body"></param>
    private void OnCompleteListGuildMember(Dictionary<string, object> body, Action<List<UserGuildMember>, List<UserGuildMemberRequest>> callBack)
    {
        // Badge rule: it becomes true only when requests exist and my stored role is not MEMBER,
        // and false when the list is empty. A plain member who sees requests leaves the badge as
        // it was.
        var listMember = JsonParser.GetList<UserGuildMember>(body, "members");
        var listRequest = UserGuildMemberRequest.ParseList(JsonParser.GetListDict(body, "requests"));
        var myMemInfo = this.GetMyMemberInfo();

        if (listRequest.Count > 0 && !BadgeRequestCache && myMemInfo != null && myMemInfo.Role != GuildMemberRoleEnum.MEMBER)
        {
            this.BadgeRequestCache = true;
        }
        else if (listRequest.Count <= 0 && BadgeRequestCache)
        {
            this.BadgeRequestCache = false;
        }

        if (callBack != null)
        {
            callBack(listMember, listRequest);
        }
    }

    /// <summary>
    /// OnComplete ListMemberRequesting
    /// </summary>
    /// <param name="guildMemberRequests"></param>
    private void OnCompleteListMemberRequesting(List<UserGuildMemberRequest> guildMemberRequests, Action<List<UserGuildMemberRequest>> callBack)
    {
        if (callBack != null)
        {
            // The request list is passed through untouched.
            callBack(guildMemberRequests);
        }
    }

    /// <summary>
    /// OnComplete ListGuildRequesting
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteListGuildRequesting(Dictionary<string, object> data, Action<List<UserGuild>> callBack)
    {
        var listGuild = JsonParser.GetList<UserGuild>(data, "guilds");

        if (callBack != null)
        {
            callBack(listGuild);
        }
    }

    /// <summary>
    /// OnComplete CancelRequestGuild
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteCancelRequestGuild(Dictionary<string, object> data, Action callBack, string guildId)
    {
        // Withdrawing only writes the CANCEL_APPLY log; no local record changes.
        var log = new GuildLogAnalytic(guildId, string.Empty, GuildActionLogEnum.CANCEL_APPLY.ToString());
        log.WriteLog();
        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete JoinNewbieGuild
    /// </summary>
    /// <param name="data"></param>
    public void OnCompleteJoinNewbieGuild(Dictionary<string, object> data, Action<UserGuild> callBack)
    {
        // Public, unlike the other handlers. It stores the guild and member the same way as an
        // automatic join and logs JOIN_GUILD_NEWBIE.
        var guild = JsonParser.Get<UserGuild>(data, "guild_info");
        guild.ListGuildMember = UserGuildMember.ParseList(JsonParser.GetListDict(data, "members"));
        var member = JsonParser.Get<UserGuildMember>(data, "my_info");

        this.UpdateGuildCache(guild);
        this.UpdateUserGuildMemberCache(member);

        MultiGuildService._Instance.updateGuildInfo(guild, true);

        var log = new GuildLogAnalytic(guild.GuildId, string.Empty, GuildActionLogEnum.JOIN_GUILD_NEWBIE.ToString());
        log.WriteLog();

        if (callBack != null)
        {
            callBack(guild);
        }
    }

    /// <summary>
    /// OnComplete DismissSubMaster
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteDismissSubMaster(Dictionary<string, object> data, Action callBack, string targetId)
    {
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        // DISMISS_SUB_MASTER is logged with the dismissed member as the target.
        var log = new GuildLogAnalytic(guildId, targetId, GuildActionLogEnum.DISMISS_SUB_MASTER.ToString());
        log.WriteLog();

        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete RetireSubMaster
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteRetireSubMaster(Dictionary<string, object> data, Action callBack)
    {
        var guild = this.GetMyGuildInData();
        string guildId = string.Empty;
        if (guild != null)
        {
            guildId = guild.GuildId;
        }
        var log = new GuildLogAnalytic(guildId, string.Empty, GuildActionLogEnum.RETIRE_SUB_MASTER.ToString());
        log.WriteLog();
        // The badge is checked again because my role changed.
        this.CheckBadgeRequest();

        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete UpdateMemberInfo
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteUpdateMemberInfo(Dictionary<string, object> data, Action callBack)
    {
        // The member record from my_info is stored directly. Then only the guild record is
        // refreshed, so its member list picks up the change.
        var member = JsonParser.Get<UserGuildMember>(data, "my_info");
        this.UpdateUserGuildMemberCache(member);
        this.ReUpdateGuildInfo(updateType: UpdateGuildDataCacheType.UPDATE_USER_GUILD);

        if (callBack != null)
        {
            callBack();
        }
    }

    /// <summary>
    /// OnComplete SendOverNewbieRank
    /// </summary>
    /// <param name="data"></param>
    private void OnCompleteSendOverNewbieRank(Dictionary<string, object> data, Action callBack)
    {
        if (callBack != null)
        {
            // The over-newbie-rank reply carries nothing used here.
            callBack();
        }
    }

    #endregion OnCompleteAPI
    #endregion API SERVICE

    #region CHECK BADGE
    public bool CheckBadgeNewMember()
    {
        var userInfo = SF.Get<UserInfoService>().FindOne();
        var myGuild = SF.Get<GuildService>().GetMyGuildInData();
        var myMemInfo = SF.Get<GuildService>().GetMyMemberInfo();
        if (myGuild != null && userInfo != null && myMemInfo != null)
        {
            // 0 when never recorded, so then every member who joined after me counts.
            long lastTimeSeeNewMember = SF.Get<UserPreferenceService>().GetLong(GameDefine.LAST_TIME_SEE_NEW_MEMBER, 0);
            foreach (var mem in myGuild.ListGuildMember)
            {
                if (mem.JoinedAt > lastTimeSeeNewMember && mem.UserId != userInfo.Id && mem.JoinedAt > myMemInfo.JoinedAt)
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// For masters and submasters the badge is set from the server's list of pending requests, and
    /// an error leaves it unchanged. In every other case it is cleared at once.
    /// </summary>
    public void CheckBadgeRequest()
    {
        var myGuild = GetMyGuildInData();
        if (myGuild != null)
        {
            var myMemInfo = this.GetMyMemberInfo();
            if (myMemInfo != null)
            {
                if (myMemInfo.Role == GuildMemberRoleEnum.MASTER || myMemInfo.Role == GuildMemberRoleEnum.SUBMASTER)
                {
                    this.ListMemberRequesting(this.OnGetListRequestSuccess, (code, msg) => { });
                }
                else
                {
                    this.BadgeRequestCache = false;
                }
            }
            else
            {
                this.BadgeRequestCache = false;
            }
        }
        else
        {
            this.BadgeRequestCache = false;
        }
    }

    private void OnGetListRequestSuccess(List<UserGuildMemberRequest> lstRequest)
    {
        // Any pending request lights the badge; an empty list clears it.
        if (lstRequest.Count > 0)
        {
            this.BadgeRequestCache = true;
        }
        else
        {
            this.BadgeRequestCache = false;
        }
    }

    public void SetLastTimeSeeNewMember()
    {
        // Saves the current local time in milliseconds, which CheckBadgeNewMember compares with
        // JoinedAt.
        SF.Get<UserPreferenceService>().SetLong(GameDefine.LAST_TIME_SEE_NEW_MEMBER, TimeHelper.ConvertDateTimeToMiliseconds(DateTime.Now));
    }

    public void ResetLastTimeSeeNewMember()
    {
        // Writes 0 only when a non-zero value is stored.
        long data = SF.Get<UserPreferenceService>().GetLong(GameDefine.LAST_TIME_SEE_NEW_MEMBER, 0);
        if (data != 0)
        {
            SF.Get<UserPreferenceService>().SetLong(GameDefine.LAST_TIME_SEE_NEW_MEMBER, 0);
        }
    }

    public void SetLastTimeSeeMemberRewquest()
    {
        // Same timestamp scheme as SetLastTimeSeeNewMember, kept under the member-request key.
        SF.Get<UserPreferenceService>().SetLong(GameDefine.LAST_TIME_SEE_MEMBER_REQUEST, TimeHelper.ConvertDateTimeToMiliseconds(DateTime.Now));
    }

    public void ResetLastTimeSeeMemberRewques()
    {
        // Writes 0 only when a non-zero value is stored.
        long data = SF.Get<UserPreferenceService>().GetLong(GameDefine.LAST_TIME_SEE_MEMBER_REQUEST, 0);
        if (data != 0)
        {
            SF.Get<UserPreferenceService>().SetLong(GameDefine.LAST_TIME_SEE_MEMBER_REQUEST, 0);
        }
    }
    #endregion CHECK BADGE

    #region HELPER
    public void OnListenAction(GuildNotifyMessage notifyMessage)
    {
        var actionType = JsonParser.ParseEnum<GuildActionTypeEnum>(notifyMessage.Action);
        var userInfo = userInfoService.FindOne();
        var myMemberInfo = GetMyMemberInfo();
        var isTargetMe = userInfo != null && notifyMessage.TargetId == userInfo.Id;
        var isUserMe = userInfo != null && notifyMessage.UserId == userInfo.Id;

        switch (actionType)
        {
            case GuildActionTypeEnum.CLOSE:
                if (!isUserMe)
                {
                    if (this.IsInGuild())
                    {
                        this.DeleteCache();
                        this.ForceBackToSceneNoneGuild();
                    }
                }
                break;
            // An APPROVE aimed at me loads the guild through a refresh with a MultiGuildService
            // update, but only while nothing is stored yet. Approvals of other players check the
            // badge again and refresh the guild.
            case GuildActionTypeEnum.APPROVE:
                if (isTargetMe)
                {
                    if (this.IsInGuild() == false)
                    {
                        this.ReUpdateGuildInfo(true);
                    }
                }
                else
                {
                    this.CheckBadgeRequest();
                    this.ReUpdateGuildInfo();
                }
                break;
            case GuildActionTypeEnum.LEFT:
                if (!isUserMe)
                {
                    this.ReUpdateGuildInfo();
                }
                break;
            // Automatic newbie removals of me wipe the local data and raise the force-leave notice
            // with the push time. Removals of other players only trigger a refresh.
            case GuildActionTypeEnum.LEFT_AUTO_RANK:
            case GuildActionTypeEnum.LEFT_AUTO_LOGIN:
                if (isUserMe)
                {
                    DeleteCache();
                    ForceLeaveNewbieNotify(actionType, (long)notifyMessage.Time);
                }
                else
                {
                    this.ReUpdateGuildInfo();
                }
                break;
            // Being kicked wipes the local data and leaves guild scenes, but only while a guild is
            // still stored. Kicks of other players trigger a refresh.
            case GuildActionTypeEnum.KICK:
                if (isTargetMe)
                {
                    //Thong bao duoi thue
                    //Remove saved data guild memeber
                    //Move to Scene None guild
                    if (this.IsInGuild())
                    {
                        this.DeleteCache();
                        this.ForceBackToSceneNoneGuild();
                    }
                }
                else
                {
                    this.ReUpdateGuildInfo();
                }
                break;
            case GuildActionTypeEnum.JOIN:
            case GuildActionTypeEnum.CHANGE_NAME:
            case GuildActionTypeEnum.CHANGE_MARK:
            case GuildActionTypeEnum.CHANGE_JOIN_OPTION_TO_OFF:
            case GuildActionTypeEnum.CHANGE_NEWS:
            case GuildActionTypeEnum.CHANGE_ABOUT:
            case GuildActionTypeEnum.CHECKIN:
            case GuildActionTypeEnum.CHANGE_MEMBER_INFO:
                if (!isUserMe)
                {
                    this.ReUpdateGuildInfo(updateType: UpdateGuildDataCacheType.UPDATE_USER_GUILD);
                }
                break;
            // Turning auto join on clears the request badge whoever did it, then refreshes like
            // the cases above.
            case GuildActionTypeEnum.CHANGE_JOIN_OPTION_TO_ON:
                BadgeRequestCache = false;
                if (!isUserMe)
                {
                    this.ReUpdateGuildInfo(updateType: UpdateGuildDataCacheType.UPDATE_USER_GUILD);
                }
                break;
            case GuildActionTypeEnum.PROMOTE_MASTER:
            case GuildActionTypeEnum.PROMOTE_MASTER_AUTO:
            case GuildActionTypeEnum.PROMOTE_SUB_MASTER:
            case GuildActionTypeEnum.DISMISS_SUB_MASTER:
            case GuildActionTypeEnum.RETIRE_SUB_MASTER:
                this.ReUpdateGuildInfo();
                break;
            // A new request lights the badge only when my stored member role is not MEMBER.
            case GuildActionTypeEnum.REQUEST:
                if (myMemberInfo != null && myMemberInfo.Role != GuildMemberRoleEnum.MEMBER)
                {
                    BadgeRequestCache = true;
                }
                else
                {
                    BadgeRequestCache = false;
                }
                break;
            // A withdrawn request is checked with the server only while the badge is lit.
            case GuildActionTypeEnum.CANCEL_REQUEST:
                if (BadgeRequestCache)
                {
                    CheckBadgeRequest();
                }
                break;
            case GuildActionTypeEnum.SCOUT_ADD:
                Logger.Log("SCOUT_ADD " + notifyMessage.UserId);
                if (this.CanScout())
                {
                    var uciSvc = SF.Get<UserInfoCommonService>();
                    var userCommon = uciSvc.FindById(notifyMessage.UserId);
                    if (userCommon == null)
                    {
                        userCommon = new UserInfoCommon
                        {
                            Id = notifyMessage.UserId
                        };
                    }
                    this.OnScoutUser(userCommon);
                }
                break;
            case GuildActionTypeEnum.SCOUT_REMOVE:
                Logger.Log("SCOUT_REMOVE " + notifyMessage.UserId);
                // Removal matches by Id only, so a stub with just the Id is enough.
                if (this.CanScout())
                {
                    this.OnCancelScoutUser(new UserInfoCommon
                    {
                        Id = notifyMessage.UserId
                    });
                }
                break;
            default:
                break;
        }
    }

    private void ClearCacheGuildId()
    {
        // Runs only when the my-page scene and its FlyController exist. It raises HIDE_MAINTAINCE
        // and resets the controller's guild id.
        if (SceneManager.Instance.MyPageRealScene != null && SceneManager.Instance.MyPageRealScene.FlyController != null)
        {
            SceneManager.Instance.NotifyCustomEvent(CustomEventType.HIDE_MAINTAINCE);
            SceneManager.Instance.MyPageRealScene.FlyController.ResetGuildId();
        }
    }

    /// <summary>
    /// Contexts treated as guild screens for forced exits. SCENE_NONE_GUILD is in the list, so
    /// SwitchSceneNoneGuild also handles being there already.
    /// </summary>
    private List<ContextEnum> listForceToNoneGuild = new List<ContextEnum>()
    {
         ContextEnum.SCENE_GUILD_TOP,
         ContextEnum.SCENE_GUILD_MEMBERS,
         ContextEnum.SCENE_GUILD_HISTORY,
         ContextEnum.SCENE_GUILD_MENU,
         ContextEnum.SCENE_GUILD_SETTING,
         ContextEnum.SCENE_GUILD_EDIT_CHAT_ICON,
         ContextEnum.SCENE_GUILD_CHANGE_INFO,
         ContextEnum.SCENE_GUILD_MEMBERS_MANAGE,
         ContextEnum.SCENE_GUILD_ROLE_MANAGE,
         ContextEnum.SCENE_NONE_GUILD,
         ContextEnum.SCENE_GUILD_INFO,
         ContextEnum.SCENE_GUILD_MEMBER_INFO,
         ContextEnum.SCENE_GUILD_SCORE_BATTLE,
    };

    /// <summary>
    /// Show popup force back to scene none guild when current scene is a guild scene
    /// </summary>
    private void ForceBackToSceneNoneGuild()
    {
        // A dialog appears only when one of the listed contexts is currently shown; elsewhere
        // nothing happens. Dismissing the dialog runs SwitchSceneNoneGuild.
        if (SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.Context != null)
        {
            var currentContextEnum = SceneManager.Instance.CurrentState.Context.CurrentContextEnum;
            if (listForceToNoneGuild.Contains(currentContextEnum
               ) && SceneManager.Instance.CurrentState.Context.Status == BaseContext.ContextStatus.SHOW)
            {
                SceneManager.Instance.ShowForceMessageDialog(" ", GameDefine.GUILD_MEMBER_NOT_EXISTS_MESSAGE, SwitchSceneNoneGuild);
            }
        }
    }

    /// <summary>
    /// Reload guild info, show popup join success and switch to scene guild top
    /// Work when context is show
    /// </summary>
    /// <param name="data"></param>
    public void ProcessJoinGuild(Dictionary<string, object> data)
    {
        // The guild name is empty when the data has no guild Id.
        UserGuild guild = new UserGuild(data);
        string guildName = string.IsNullOrEmpty(guild.Id) ? string.Empty : guild.Name;
        // The refresh starts first. The join dialog appears only on a shown no-guild scene that is
        // not already heading to guild top; dismissing it closes the guild confirm dialog and
        // switches to guild top.
        ReUpdateGuildInfo(isOpenWS: true);
        if (SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.Context != null
            && SceneManager.Instance.CurrentState.Context.Status == BaseContext.ContextStatus.SHOW
            && SceneManager.Instance.CurrentState.Context.CurrentContextEnum == ContextEnum.SCENE_NONE_GUILD
            && SceneManager.Instance.NextState != ContextEnum.SCENE_GUILD_TOP)
        {
            SceneManager.Instance.ShowForceMessageDialog(" ", string.Format(GameDefine.NOTIFY_JOIN_GUILD_SUCCESS, guildName), (args) =>
            {
                SceneManager.Instance.HideDialog(ContextEnum.DIALOG_GUILD_CONFIRM);
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
            });
        }
    }

    public void ForceLeaveNewbieNotify(GuildActionTypeEnum type, long time, bool isSyncData = false)
    {
        var timePrefCache = userPreference.GetLong(GameDefine.TIME_NEWBIE_FORCE_LEAVE_GUILD, 0);
        // Each force-leave is handled once, keyed by its timestamp. With 100 stored, a notice at
        // 100 is ignored, while one at 150 is handled and 150 is stored.
        if (time > timePrefCache)
        {
            userPreference.SetLong(GameDefine.TIME_NEWBIE_FORCE_LEAVE_GUILD, time);
            if (SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.Context != null
            && SceneManager.Instance.CurrentState.Context.Status == BaseContext.ContextStatus.SHOW)
            {
                // On my page the dialog shows now. On a guild screen, unless isSyncData, a forced
                // dialog moves the player out and the pending flag is cleared. Otherwise the flag
                // is set so ShowDialogNewbieLeftMypage can show the dialog later.
                if (SceneManager.Instance.CurrentState.Context.CurrentContextEnum == ContextEnum.SCENE_MYPAGE)
                {
                    ShowDialogNewbieForceLeave(type);
                }
                else if (!isSyncData && listForceToNoneGuild.Contains(SceneManager.Instance.CurrentState.Context.CurrentContextEnum))
                {
                    ShowDialogNewbieForceLeave(type, SwitchSceneNoneGuild);
                    SetPrefShowDialogNewbie(type, false);
                }
                else
                {
                    SetPrefShowDialogNewbie(type, true);
                }
            }
            else
            {
                SetPrefShowDialogNewbie(type, true);
            }
        }
    }

    public void ShowDialogNewbieLeftMypage()
    {
        // Shows a deferred force-leave dialog. The login-day flag is checked before the rank flag,
        // so one call shows at most one dialog.
        if (userPreference.GetBool(GameDefine.NEWBIE_FORCE_LEAVE_SHOW_DIALOG_LOGIN_DAY, false))
        {
            ShowDialogNewbieForceLeave(GuildActionTypeEnum.LEFT_AUTO_LOGIN);
        }
        else if (userPreference.GetBool(GameDefine.NEWBIE_FORCE_LEAVE_SHOW_DIALOG_RANK, false))
        {
            ShowDialogNewbieForceLeave(GuildActionTypeEnum.LEFT_AUTO_RANK);
        }
    }

    private void SetPrefShowDialogNewbie(GuildActionTypeEnum type, bool isShow)
    {
        // Sets or deletes the flag for one reason. Setting skips the write when the flag is
        // already true; types other than the two auto-leave ones change nothing.
        if (isShow)
        {
            if (type == GuildActionTypeEnum.LEFT_AUTO_LOGIN)
            {
                if (!userPreference.GetBool(GameDefine.NEWBIE_FORCE_LEAVE_SHOW_DIALOG_LOGIN_DAY, false))
                {
                    userPreference.SetBool(GameDefine.NEWBIE_FORCE_LEAVE_SHOW_DIALOG_LOGIN_DAY, true);
                }
            }
            else if (type == GuildActionTypeEnum.LEFT_AUTO_RANK)
            {
                if (!userPreference.GetBool(GameDefine.NEWBIE_FORCE_LEAVE_SHOW_DIALOG_RANK, false))
                {
                    userPreference.SetBool(GameDefine.NEWBIE_FORCE_LEAVE_SHOW_DIALOG_RANK, true);
                }
            }
        }
        else
        {
            if (type == GuildActionTypeEnum.LEFT_AUTO_LOGIN)
            {
                userPreference.DeleteKey(GameDefine.NEWBIE_FORCE_LEAVE_SHOW_DIALOG_LOGIN_DAY);
            }
            else if (type == GuildActionTypeEnum.LEFT_AUTO_RANK)
            {
                userPreference.DeleteKey(GameDefine.NEWBIE_FORCE_LEAVE_SHOW_DIALOG_RANK);
            }
        }
    }

    private void ShowDialogNewbieForceLeave(GuildActionTypeEnum type, BaseContext.Callback callBack = null)
    {
        // Defaults are 50 and 2 without config. The rank message shows the first rank past the
        // limit, so a limit of 50 shows 51.
        int maxRank = 50;
        int last = 2;
        if (guildConfig != null)
        {
            maxRank = guildConfig.NewbieRankCondition;
            last = guildConfig.NewbieForceLeaveGuild;
        }
        string messgae = string.Format(GameDefine.FORCE_LEAVE_NEWBIE_OVER_LASTLOGIN, last);
        if (type == GuildActionTypeEnum.LEFT_AUTO_RANK)
        {
            messgae = string.Format(GameDefine.FORCE_LEAVE_NEWBIE_OVER_RANK, (maxRank + 1));
        }

        // Without a callback, a plain message dialog is used and closing it clears the pending
        // flag. With a callback, a forced dialog runs it. Types other than the two auto-leave ones
        // show nothing.
        if (callBack == null)
        {
            if (type == GuildActionTypeEnum.LEFT_AUTO_LOGIN || type == GuildActionTypeEnum.LEFT_AUTO_RANK)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE, null, new object[]{
                        " ", messgae, new BaseContext.Callback(p =>
                      {
                            SetPrefShowDialogNewbie(type, false);
                      })
                });
            }
        }
        else
        {
            if (type == GuildActionTypeEnum.LEFT_AUTO_LOGIN || type == GuildActionTypeEnum.LEFT_AUTO_RANK)
            {
                SceneManager.Instance.ShowForceMessageDialog(" ", messgae, callBack);
            }
        }
    }

    private void SwitchSceneNoneGuild(params object[] args)
    {
        // When already on the no-guild scene, it reloads only if that scene was opened from guild
        // top; otherwise it switches to the no-guild scene.
        if (SceneManager.Instance.CurrentState.Context.CurrentContextEnum == ContextEnum.SCENE_NONE_GUILD)
        {
            var noneScene = (SceneNoneGuildViewModel)SceneManager.Instance.CurrentState.Context;
            if (noneScene != null && noneScene.IsFromGuildTop)
            {
                noneScene.ReloadScene();
            }
        }
        else
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
        }
    }
    #region NOTIFY_ACTION
    public void NotifyLimitMonster(string monsterName)
    {
        // Each notify method stores one UserGuildNotify record with a formatted message and type
        // when IsNotifyGuildAction allows it. The nickname comes from the stored user record.
        if (IsNotifyGuildAction())
        {
            var userInfo = SF.Get<UserInfoService>().FindOne();
            var crudGuildNotify = CRUDFactory.GetCRUDByModel<UserGuildNotify>();
            var limitMonsterNotify = new UserGuildNotify();
            limitMonsterNotify.Message = string.Format(GameDefine.GUILD_MESSAGE_OVERLIMIT, userInfo.Nickname, monsterName);
            limitMonsterNotify.MessageType = GuildMessageTypeEnum.LIMIT_MONSTER;
            crudGuildNotify.Update(limitMonsterNotify);
        }
    }

    public void NotifyFirstClearUltimateOrExcellent(string areaName, string stageName)
    {
        if (this.IsNotifyGuildAction())
        {
            var userInfo = SF.Get<UserInfoService>().FindOne();
            var crudGuildNotify = CRUDFactory.GetCRUDByModel<UserGuildNotify>();
            var limitMonsterNotify = new UserGuildNotify();
            limitMonsterNotify.Message = string.Format(GameDefine.GUILD_MESSAGE_FIRST_CLEAR_ULTIMATE_EXCELLENT, userInfo.Nickname, areaName, stageName);
            limitMonsterNotify.MessageType = GuildMessageTypeEnum.CLEAR_ULTIMATE_OR_EXCELLENT;
            crudGuildNotify.Update(limitMonsterNotify);
        }
    }

    public void NotifyRankup(int rankUp)
    {
        if (this.IsNotifyGuildAction())
        {
            var userInfo = SF.Get<UserInfoService>().FindOne();
            // Only ranks listed in the config's NotifyRankList produce a notice, matched as
            // strings, so rankUp 10 matches Id "10". No config or no list means no notice.
            if (this.guildConfig != null && this.guildConfig.NotifyRankList != null && this.guildConfig.NotifyRankList.Any(s => s.Id == rankUp.ToString()))
            {
                var crudGuildNotify = CRUDFactory.GetCRUDByModel<UserGuildNotify>();
                var limitMonsterNotify = new UserGuildNotify();
                limitMonsterNotify.Message = string.Format(GameDefine.GUILD_MESSAGE_RANK_UP, userInfo.Nickname, rankUp);
                limitMonsterNotify.MessageType = GuildMessageTypeEnum.RANK_UP;
                crudGuildNotify.Update(limitMonsterNotify);
            }
        }
    }

    public void NotifyGetRareMonster()
    {
        if (this.IsNotifyGuildAction())
        {
            var userInfo = SF.Get<UserInfoService>().FindOne();
            var crudGuildNotify = CRUDFactory.GetCRUDByModel<UserGuildNotify>();
            var limitMonsterNotify = new UserGuildNotify();
            limitMonsterNotify.Message = string.Format(GameDefine.GUILD_MESSAGE_GET_RARE_MONSTER, userInfo.Nickname);
            limitMonsterNotify.MessageType = GuildMessageTypeEnum.RARE_GACHA;
            crudGuildNotify.Update(limitMonsterNotify);
        }
    }

    public void NotifyGetRareSkill()
    {
        if (this.IsNotifyGuildAction())
        {
            var userInfo = SF.Get<UserInfoService>().FindOne();
            var crudGuildNotify = CRUDFactory.GetCRUDByModel<UserGuildNotify>();
            var limitMonsterNotify = new UserGuildNotify();
            limitMonsterNotify.Message = string.Format(GameDefine.GUILD_MESSAGE_GET_RARE_SKILL, userInfo.Nickname);
            limitMonsterNotify.MessageType = GuildMessageTypeEnum.RARE_SKILL;
            crudGuildNotify.Update(limitMonsterNotify);
        }
    }

    public void NotifyCompleteGroupChallenge(string groupId)
    {
        // Group challenge notices skip the player's notify option and need only a stored guild.
        if (this.IsNotifyGuildAction(false))
        {
            var message = GameDefine.GUILD_MESSAGE_COMPLETE_GROUP_CHALLENGE_1;
            // "2" and "3" choose their own messages; any other groupId, "1" included, uses the
            // first message.
            if ("2".Equals(groupId))
            {
                message = GameDefine.GUILD_MESSAGE_COMPLETE_GROUP_CHALLENGE_2;
            }
            else if ("3".Equals(groupId))
            {
                message = GameDefine.GUILD_MESSAGE_COMPLETE_GROUP_CHALLENGE_3;
            }

            var userInfo = SF.Get<UserInfoService>().FindOne();
            var crudGuildNotify = CRUDFactory.GetCRUDByModel<UserGuildNotify>();
            var limitMonsterNotify = new UserGuildNotify();
            limitMonsterNotify.Message = string.Format(message, userInfo.Nickname);
            limitMonsterNotify.MessageType = GuildMessageTypeEnum.COMPLETE_GROUP_CHALLENGE;
            crudGuildNotify.Update(limitMonsterNotify);
        }
    }

    public void NotifyArenaTraining()
    {
        // Like group challenges, this notice skips the player's notify option.
        if (this.IsNotifyGuildAction(false))
        {
            var message = GameDefine.GUILD_MESSAGE_TRAINING_ARENA;

            var userInfo = SF.Get<UserInfoService>().FindOne();
            var crudGuildNotify = CRUDFactory.GetCRUDByModel<UserGuildNotify>();
            var limitMonsterNotify = new UserGuildNotify();
            limitMonsterNotify.Message = string.Format(message, userInfo.Nickname);
            limitMonsterNotify.MessageType = GuildMessageTypeEnum.TRAINING_ARENA;
            crudGuildNotify.Update(limitMonsterNotify);
        }
    }

    private bool IsNotifyGuildAction(bool isCheckUserOption = true)
    {
        // True only when a guild is stored and, unless isCheckUserOption is false, the user option
        // IsNotifyAction is on. A missing user option counts as off.
        bool userAllowNotify = true;
        if (isCheckUserOption)
        {
            var userOption = SF.Get<UserOptionService>().GetUserOption();
            userAllowNotify = userOption != null && userOption.IsNotifyAction;
        }
        bool isMemberInGuild = this.IsInGuild();
        return userAllowNotify && isMemberInGuild;
    }
    #endregion NOTIFY_ACTION

    public void ShowMessage(System.Action retry = null)
    {
        // Hides the loading overlay and shows the connection error. Dismissing the error runs
        // retry, if one was given, behind a fresh loading overlay; with no retry the dialog only
        // closes.
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.ShowApiError((int)Error.CONNECTION, (args) =>
        {
            if (retry != null)
            {
                SceneManager.Instance.ShowLoading(true, true);
                retry();
            }
        });
    }
    #endregion HELPER
}
