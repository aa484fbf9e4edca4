/*
 * Stores user settings as string values keyed by name in UserPreference records, with typed
 * getters and setters on top. Every setter converts its value with ToString and passes it to
 * SetRawValue, which updates the record for the key or creates one. The typed getters read the raw
 * string and parse it, returning the caller's default when the key is missing, empty or
 * unparsable. FixDomainCrud creates the CRUD lazily once CRUDFactory has initialized, so before
 * that the typed accessors return defaults and drop writes instead of failing. ClearTempHelper
 * moves pending friend points into UserInfo.
 */
using UnityEngine;
using GarveTec;
using AppData;
using System;
using BriteLix;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// 【ドメインなクラス】ユーザーの設定などを保持するクラス
/// </summary>
public class UserPreferenceService :  DomainService<UserPreference>,IService {

	/// <summary>
	/// Checked on every access: fda stays null until CRUDFactory.HasInitialized is true, and then
	/// the first access stores the CRUD for later calls.
	/// </summary>
	private CRUD<UserPreference> FixDomainCrud{ get { 
			if (fda == null && CRUDFactory.HasInitialized) {
				fda = CRUDFactory.GetCRUDByModel<UserPreference> ();
			}
			return fda; 
		} }

    public bool InitOK {
        get {
            // Reading FixDomainCrud may itself perform the lazy creation, so this can turn true
            // without Init being called.
            if(FixDomainCrud != null) {
                return true;
            }
            return false;
        }
    }

    // ドメインから
    public new void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<UserPreference>();
    }

    //-------------------------------------------------------------------------
    //	Get
    //-------------------------------------------------------------------------
	public bool GetBool(string key, bool defaultValue = false){
		string val = GetRawValue(key);
		try{
			if(!string.IsNullOrEmpty(val)){
				// bool.Parse accepts any casing, so the "True" and "False" written by SetBool read
				// back. Any other text yields defaultValue.
				return bool.Parse(val);
			}
		}catch(Exception exception){
		}
		return defaultValue;
	}
    public void SetBool(string key,bool val, Action finishCallback = null)
    {
        SetRawValue(key, val.ToString(), finishCallback);
	}

	public string GetString(string key, string defaultValue = ""){
		string val = GetRawValue(key);
		if(string.IsNullOrEmpty(val)){
			return defaultValue;
		}
		return val;
	}

    public void SetString(string key,string val, Action finishCallback = null)
    {
        SetRawValue(key, val, finishCallback);
	}

	public int GetInt(string key, int defaultValue = 0){
		string val = GetRawValue(key);
		try{
			if(!string.IsNullOrEmpty(val)){
				return int.Parse(val);
			}
		}catch(Exception exception){
		}
		return defaultValue;
	}
    public void SetInt(string key,int val, Action finishCallback = null)
    {
        SetRawValue(key, val.ToString(),finishCallback);
	}

	public long GetLong(string key, long defaultValue = 0L){
		string val = GetRawValue(key);
		try{
			if(!string.IsNullOrEmpty(val)){
				return long.Parse(val);
			}
		}catch(Exception exception){
		}
		return defaultValue;
	}
    public void SetLong(string key,long val, Action finishCallback = null)
    {
        SetRawValue(key, val.ToString(),finishCallback);
	}

	public float GetFloat(string key, float defaultValue = 0f){
		string val = GetRawValue(key);
		try{
			if(!string.IsNullOrEmpty(val)){
				return float.Parse(val);
			}
		}catch(Exception exception){
		}
		return defaultValue;
	}
    public void SetFloat(string key,float val, Action finishCallback = null)
    {
        SetRawValue(key, val.ToString(),finishCallback);
	}

	public T GetEnum<T>(string key){
		// default(T) for an enum is its zero value.
		return GetEnum<T>(key, default(T));
	}
	public T GetEnum<T>(string key, T defaultValue){
		string val = GetRawValue(key);
		try{
			if(!string.IsNullOrEmpty(val)){
				// Parsing ignores case and accepts the names SetEnum writes. An unknown name
				// returns defaultValue.
				return (T)Enum.Parse(typeof(T), val, true);
			}
		}catch(Exception exception){
		}
		return defaultValue;
	}
    public void SetEnum<T>(string key,T val, Action finishCallback = null)
    {
        SetRawValue(key, val.ToString(),finishCallback);
	}

    public void DeleteKey(string key) {
        // These three methods use fda directly rather than FixDomainCrud, so Init or an earlier
        // lazy access must have set it.
        fda.Delete(key);
    }

    public List<UserPreference> GetAllKey() {
        return fda.GetListAll();
    }

    public UserPreference FindKey(string key) {
        return fda.FindById(key);
    }

    /// <summary>
    /// Returns an empty string both when the store is unavailable and when the key has no record.
    /// </summary>
    private string GetRawValue(string key){
		string val = string.Empty;
        // nullが来ることがあった
		if(FixDomainCrud == null){
			return val;
		}
		var setting = FixDomainCrud.FindById (key);
		if (setting != null) {
			return setting.Val;
		}
		return val;
	}

	/// <summary>
	/// Static, so it serializes ClearTempHelper across all instances. No other method takes it.
	/// </summary>
	private static readonly object _lock = new object();

    /// <summary>
    /// Creates the record on the first write for a key and otherwise replaces its value. When the
    /// store is unavailable, the call returns without invoking finishCallback.
    /// </summary>
    private void SetRawValue(string key, string val, Action finishCallback = null) {
		// nullの可能性がある
		if(FixDomainCrud == null){
			return;
		}
        var setting = FixDomainCrud.FindById(key);
        if (setting == null) {
            setting = new UserPreference(key, val.ToString());
        } else {
            setting.Val = val.ToString();
        }
        FixDomainCrud.Update(setting, finishCallback);
    }

	public const string MONSTER_5_RARITY_EVOLUTION = "MONSTER_5_RARITY_EVOLUTION";
    public const string DELETED_INVALID_STAGE = "DELETED_STAGE";
	public const string PENDING_CHALLENGE_MISSION_SHOW_ANI = "PENDING_CHALLENGE_MISSION_SHOW_ANI";
	public const string PENDING_GROUP_CHALLENGE_MISSION_SHOW_ANI = "PENDING_GROUP_CHALLENGE_MISSION_SHOW_ANI";
	public const string CLEAR_PUSH_MISSION_OLD_USER = "CLEAR_PUSH_MISSION_OLD_USER";
    public const string RESET_EXP = "RESET_EXP";
	public const string TRAINING_ARENA_WIN_TIME = "TRAINING_ARENA_WIN_TIME";
	public const string TRAINING_ARENA_TUTORIAL_STEP = "TRAINING_ARENA_TUTORIAL_STEP";

	// 現在ミッションの「星5進化」の挙動をチェック
	public bool Monster5RarityEvolution(){
		// The first call works out the flag from completed MONSTER_5_RARITY_EVOLUTION missions and
		// stores it, so later calls read the stored value without scanning missions. A stored
		// value is parsed with bool.Parse directly, with no fallback.
		string val = GetRawValue (MONSTER_5_RARITY_EVOLUTION);
		if (string.IsNullOrEmpty(val)) {
			var ms = CRUDFactory.GetCRUDByModel<UserMission> ();
            var anyTejited = ms.GetListAll().Any(x=>x.MasterMission.ConditionType == MissionConditionTypeEnum.MONSTER_5_RARITY_EVOLUTION && x.IsCompleted);
			SetBool(MONSTER_5_RARITY_EVOLUTION, anyTejited);
			return anyTejited;
		} else {
			return bool.Parse(val);
		}
	}

    // 存在しないステージを削除したフラグ
    public void SetDeletedInvalidStage() {
        SetBool(DELETED_INVALID_STAGE, true);
    }

    public bool CheckDeletedInvalidStage() {
        return GetBool(DELETED_INVALID_STAGE);
    }

	public void InitMonster5RarityEvolution() {
		// Writing false stores a value, so Monster5RarityEvolution stops working it out from
		// missions.
		SetBool (MONSTER_5_RARITY_EVOLUTION, false);
	}


    //-------------------------------------------------------------------------
    //	ヘルプ機能
    //-------------------------------------------------------------------------

    public bool CheckResetExp(){
		return GetBool (RESET_EXP, false);
	}

    public void SetResetExp() {
        SetBool(RESET_EXP, true);
    }

    public void SetClearPushMissionOldUser(){
		SetBool (CLEAR_PUSH_MISSION_OLD_USER, true);
	}

	public bool CheckClearPushMissionOldUser(){
		return GetBool (CLEAR_PUSH_MISSION_OLD_USER, false);
	}

    public int GetNumFriendPoint() {
        int NumFriendPoint = GetInt("NUM_FRIEND_POINT", 0);
        return NumFriendPoint;
    }

    public int GetHelpedTime() {
        int HelpedCount = GetInt("HELPED_TIME", 0);
        return HelpedCount;
    }

    //サーバー側にいいね数を保存して表示？→一旦表示するだけにしておく　いいねしてuserInfoから持ってくる
    public int GetNumGoodJob() {
        // Read from UserInfo.CountGoodJob, not from the preference store.
        var crud = CRUDFactory.GetCRUDByModel<UserInfo>();
        var user = crud.FindOne();
        return user.CountGoodJob;
    }

    // クリアしそうだけど微妙に取りこぼしてたので外部化した
    // SQLiteは排他があるので同時に触るとエラーになる、止まらないように注意
    public void ClearTempHelper() {
        // The static lock keeps concurrent callers apart. The point total is read here, before the
        // write, so the action log records the same amount that is credited.
        lock (_lock) {
            var userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
            var userInfo = userInfoCrud.FindOne();
            int numFriendPointRaw = GetNumFriendPoint();
            {
				// The credit and both counter resets sit between Begin and Commit so they are
				// stored together. Example: FriendPoint 200 with 35 pending becomes 235, both
				// counters become 0, and the log records 35.
				StorageHelper.Begin(true);
				userInfo.FriendPoint += numFriendPointRaw;
				userInfoCrud.Update(userInfo);
				SetInt("HELPED_TIME", 0);
				SetInt("NUM_FRIEND_POINT", 0);
				StorageHelper.Commit(true);
            }

            //アクションログの記載
            GameRewardAction rewardAction = new GameRewardAction(GuidService.GetGUID(), ActionLogType.HELP_FRIEND_REWARD);
            rewardAction.SetParameter(RewardTypeEnum.FRIEND_POINT,numFriendPointRaw);
            rewardAction.Write ();
            GoodJobService.Reset(userInfo);
        }
        // 終わったときにサーバーとの状態を確認する
        UserDataSyncService.InvokeIfNeeded();
    }

    public ResourceService.DownloadStepType DownloadStep {
        get {
            // Stored under "DOWNLOAD_STEP" as the enum name. With no stored value it reads as the
            // enum's zero value.
            return GetEnum<ResourceService.DownloadStepType>("DOWNLOAD_STEP");
        }
        set {
            this.SetEnum("DOWNLOAD_STEP", value);
        }
    }
}
