/*
 * Serves read-only master settings: effect animation ids, invite messages, the rental limit, and
 * typed configuration objects. Simple settings come from FindOne() and fall back to 0, null or an
 * empty string when absent. GetConfig<T> maps the config class name to a ConfigTypeEnum and loads
 * the matching MasterConfig row once. It deserializes that row into T and caches the result under
 * a lock until Reset clears the cache.
 */
using AppData;
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using BriteLix;

public class MasterAppSettingService : DomainService<MasterAppSetting>
{
    #region Cache

    /// <summary>
    /// Keyed by the config class's short name; holds only configs whose row was found, so a missing
    /// row is looked up again on every call.
    /// </summary>
    private readonly Dictionary<string, object> _configDict = new Dictionary<string, object>();
    private static readonly System.Object LockConfigDict = new System.Object();

    #endregion

    /// <summary>
    /// Selects which list GetAnimation searches: POW uses PowEffectList, COMMON_UI uses
    /// SkillEffectList and FEVER uses FeverEffectList.
    /// </summary>
    public enum AnimationType
    {
        POW,
        COMMON_UI,
        FEVER
    }

    public MasterAppSettingService()
    {
        Crud = CRUDFactory.GetCRUDByModel<MasterAppSetting>();
    }

    public int GetMaxRentalLimit()
    {
        
        // 0 when no setting record exists.
        return FindOne() != null ? FindOne().MonsterLeaseLimit : 0; 
    }

    public string GetAnimation(AnimationTypeEnum ani, AttributeTypeEnum att, AnimationType type)
    {
        try
        {
            var powEffectList = FindOne().PowEffectList;
            var animationId = string.Empty;

            switch (type)
            {
                case AnimationType.POW:
                    powEffectList = FindOne().PowEffectList;
                    break;

                case AnimationType.COMMON_UI:
                    powEffectList = FindOne().SkillEffectList;
                    break;

                case AnimationType.FEVER:
                    powEffectList = FindOne().FeverEffectList;
                    break;
            }

            if (powEffectList != null)
            {
                // The first entry matching both attribute and category wins; no match leaves the
                // empty string.
                var eff = powEffectList.FirstOrDefault(a => a.AttributeType == att && a.CategoryType == ani);
                if (eff != null)
                {
                    animationId = eff.AnimationId;
                }
            }

            return animationId;
        }
        catch (Exception ex)
        {
            // If FindOne() returns null, the member access above throws and ends up here, so
            // callers get an empty string instead of an exception.
            Logger.Log(ex.ToString());
            return string.Empty;
        }
    }

    public string InviteFriendMessageARD()
    {
        // The ARD and IOS variants read Message and IosMessage; both give null without a setting
        // record.
        return FindOne() != null ? FindOne().Message : null;
    }

    public string InviteFriendMessageIOS()
    {
        return FindOne() != null ? FindOne().IosMessage : null;
    }

    public T GetConfig<T>() where T : AppData.MasterConfig, ConfigSerialzer, new()
    {
        lock (LockConfigDict)
        {
            // Example: AppData.CommonResource yields key "CommonResource", which maps to
            // COMMON_RESOURCE.
            var key = typeof(T).ToString().Split('.').Last();
            // A class name not listed below keeps this EVRARIO default and is therefore loaded
            // from the EVRARIO row.
            var configType = ConfigTypeEnum.EVRARIO ;
            switch (key)
            {
                case "EvrarioConfig":
                    configType = ConfigTypeEnum.EVRARIO;
                    break;
                case "SupportReward":
                    configType = ConfigTypeEnum.SUPPORT_REWARD;
                    break;
                case "MultiReward":
                    configType = ConfigTypeEnum.MULTI_REWARD;
                    break;
                case "DefaultUserInfo":
                    configType = ConfigTypeEnum.DEFAULT_USER_INFO;
                    break;
                case "PushMissionResource":
                    configType = ConfigTypeEnum.PUSH_MISSION_RESOURCE;
                    break;
                case "BotConfig":
                    configType = ConfigTypeEnum.BOT_CONFIG;
                    break;
                case "MultiSkillConfig":
                    configType = ConfigTypeEnum.MULTI_SKILL_CONFIG;
                    break;
                case "CommonResource":
                    configType = ConfigTypeEnum.COMMON_RESOURCE;
                    break;
                case "MonsterConfig":
                    configType = ConfigTypeEnum.MONSTER_CONFIG;
                    break;
                case "ArenaConfig":
                    configType = ConfigTypeEnum.ARENA_CONFIG;
                    break;
                case "GuildConfig":
                    configType = ConfigTypeEnum.GUILD_CONFIG;
                    break;
                case "IntroGameConfig":
                    configType = ConfigTypeEnum.INTRO_CONFIG;
                    break;
                case "CollectionConfig":
                    configType = ConfigTypeEnum.COLLECTION_CONFIG;
                    break;
                case "LoginResourceConfig":
                    configType = ConfigTypeEnum.LOGIN_RESOURCE_CONFIG;
                    break;
                case "ChallengeMissionConfig":
                    configType = ConfigTypeEnum.CHALLENGE_MISSION_CONFIG;
                    break;
                case "MissionConfig":
                    configType = ConfigTypeEnum.MISSION_CONFIG;
                    break;
                case "TrainingArenaConfig":
                    configType = ConfigTypeEnum.TRAINING_ARENA_CONFIG;
                    break;
                case "HeroesChallengeConfig":
                    configType = ConfigTypeEnum.HEROES_CHALLENGE_CONFIG;
                    break;
                case "MonsterAwakeConfig":
                    configType = ConfigTypeEnum.MONSTER_AWAKE_CONFIG;
                    break;
                case "ArenaOfflineConfig":
                    configType = ConfigTypeEnum.ARENA_OFFLINE_CONFIG;
                    break;
                case "BattleConfig":
                    configType = ConfigTypeEnum.BATTLE_CONFIG;
                    break;
            }
            
            if (!_configDict.ContainsKey(key) )
            {
                var config = new T();
                // Reads all MasterConfig rows and takes the first with the mapped type; later rows
                // of the same type are ignored.
                var data = CRUDFactory.GetCRUDByModel<MasterConfig>().GetListAll().FirstOrDefault(s => s.ConfigType == configType);
                if (data != null)
                {
                    // The row is handed to the config before Deserialize is called on it.
                    config.SetConfig(data);
                    config.Deserialize();
                    _configDict.Add(key, config);
                }

            }

            if (_configDict.ContainsKey(key))
            {
                return _configDict[key] as T;
            }
        }
        // Reached when no row of the mapped type exists; callers such as GetDefaultFont must
        // handle null.
        return null;
    }

    public string GetDefaultFont()
    {
        string ret = String.Empty;
        
        AppData.CommonResource cnf = GetConfig<AppData.CommonResource>();
        if (cnf!=null)
        {
            // Stays an empty string when the CommonResource config is absent; the result is logged
            // either way.
            ret = cnf.DefaultFontId;
        }

        Logger.Log("GetDefaultFont " + ret);

        return ret;
    }

    public void Reset()
    {
        lock (LockConfigDict)
        {
            // After clearing, the next GetConfig call rebuilds each config from storage.
            _configDict.Clear();
        }
    }
}
