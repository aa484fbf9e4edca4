/*
 * Keeps the player's single UserInfo record and answers questions about it: rank and experience,
 * stamina, friend counts, box capacity for monsters and skill jewels, rental counts and purchase
 * counters. Nearly every method reads the record with fda.FindOne, changes fields and writes it
 * back with fda.Update, so each call works on the stored state; this class holds no copy of the
 * record. LevelUp passes the result on to achievement, mission, team, guild and growth pack
 * services once experience has been added. A static coroutine fetches common user info from the
 * server and waits on a static flag that the success and error handlers set.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using AppData;
using GarveTec;
using System.Text;
using BriteLix;

public class UserInfoService : DomainService<UserInfo>,IService
{
	public static bool IsDemo = false;
    public class UserInfoResult : BusinessResult
    {
        /// <summary>
        /// Filled by OnGetUserInfoCommon on a 200 status and left null on failure.
        /// </summary>
        public List<UserInfoCommon> userInfoCommonLst;
    }

    //Member
    CRUD<UserMonster> userMonsterCrud;
    CRUD<UserSkillJewel> userSkillJewelCrud;
	AchievementService achievementService;
	MissionService missionService;
    /// <summary>
    /// Must run before any other instance method, since fda and both CRUD fields are only assigned
    /// here. The new modifier hides the base class's Init rather than overriding it.
    /// </summary>
    public new void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<UserInfo>();

        userMonsterCrud = CRUDFactory.GetCRUDByModel<UserMonster>();
        userSkillJewelCrud = CRUDFactory.GetCRUDByModel<UserSkillJewel>();

        achievementService = SF.Get<AchievementService>();
		missionService = SF.Get<MissionService>();
    }

	
	public string GetId()
	{
		UserInfo user = fda.FindOne ();
		return user.Id;
	}

    public long Diamond()
    {
        UserInfo user = fda.FindOne();
        return user.Diamond;
    }

    public string GetNickname() {
        UserInfo userInfo = fda.FindOne();
        if (userInfo != null) {
            return userInfo.Nickname;
        }
        return string.Empty;
    }

    //ユーザーコード取得
    public string GetUserCode(){
        // Returns the same Id as GetId, but gives an empty string when Init has not run or no
        // record exists instead of reading through a missing record.
        if(fda == null){
            return string.Empty;
        }
        UserInfo user = fda.FindOne();
        if(user != null){
            return user.Id;
        }
        return string.Empty;
    }

    public void SetNickname(string nickname) {
        UserInfo userInfo = fda.FindOne();
        if (userInfo != null) {
            userInfo.Nickname = nickname;
            fda.Update(userInfo);
        }
    }

    //=================================================================
    public void SetNickname(Dictionary<string, object> data) {
        // Takes the nickname from parsed data; missing data or a null or empty "nickname" leaves
        // the stored name unchanged.
        if (data == null) {
            return;
        }
        string nickname = JsonParser.GetString(data, "nickname");
        if (string.IsNullOrEmpty(nickname)) {
            return;
        }
        SetNickname(nickname);
    }

    /// <summary>
    /// Adds experience and turns it into ranks in a loop. NextExp is read on each pass but not
    /// changed here, so every rank in one call costs the same amount. Example: Exp 8, NextExp 10
    /// and totalExp 15 give Exp 23, and two passes leave Exp 3 with Rank two higher.
    /// </summary>
    public void LevelUp(int totalExp) {
        UserInfo userInfo = fda.FindOne();
        // A zero NextExp returns before anything is changed, so no experience, achievement or
        // mission progress is recorded.
        if (userInfo.NextExp == 0) {
            return;
        }
        int oldRank = userInfo.Rank;
		bool rankup = false;
        userInfo.Exp += totalExp;
        while (userInfo.Exp >= userInfo.NextExp) {
            // Without this break a negative NextExp would keep the loop going forever, because
            // subtracting it raises Exp.
            if(userInfo.NextExp <= 0) {
                break;
            }
            userInfo.Exp -= userInfo.NextExp;
            ++userInfo.Rank;
			// The guild service is told about every rank passed through, not only the final one.
			SF.Get<GuildService>().NotifyRankup(userInfo.Rank);
			rankup = true;
        }

		// Any number of ranks gained refills stamina once by StaminaMax, capped at the class's
		// STAMINA_MAX: Stamina 990 with StaminaMax 20 becomes 999, not 1010.
		if(rankup){
			userInfo.Stamina += userInfo.StaminaMax;
			if(userInfo.Stamina > STAMINA_MAX){
				userInfo.Stamina = STAMINA_MAX;
			}
		}

        fda.Update(userInfo);

		UserAchievementWrapper achievement = achievementService.FindOne();
		// Earned experience is added to the achievement total even when no rank is gained.
		achievement.TotalEXPEarned += totalExp;
        missionService.CheckCompleteMission(MissionConditionTypeEnum.USER_LEVEL, null, null);

        //レベルの上昇に合わせたチーム編成制御
        SF.Get<TeamService>().SetTeamByLevel();

		// oldRank was taken before the loop so the guild check can compare the rank before and
		// after this call. That check is sent to the main thread.
		if (rankup) {
            SF.Get<GrowthPackService>().ClearCache();
            SF.Get<GrowthPackService>().UpdateReward();
            LANBETOLogBuilder log = new LANBETOLogBuilder();
			log.SetName("LEVEL_UP").Append("user_rank", userInfo.Rank);
            LANBETOLog.LogEvent(log);

            ThreadUtil.ForceRunMainThread(() => {
                SF.Get<GuildService>().CheckOverNewbieRank(oldRank, userInfo.Rank);
			});
		}
    }

    //モンスターボックスの最大数取得
    public int GetMonsterBoxMaxMonster()
    {
        UserInfo user = fda.FindOne();
        return (int)user.MonterBox;
    }

    //フレンド数のセット
    public void SetFriend(int data) {
        // Stores the live count from UserFriendService clamped into 0..FriendMax, so 55 friends
        // with FriendMax 50 stores 50.
        UserInfo userInfo = fda.FindOne();
        if (userInfo != null) {
            var service = SF.Get<UserFriendService>();
            var userFriendNum = service.GetNumberUserFriend();
            if (userFriendNum < 0) {
                userFriendNum = 0;
            }
            if (userFriendNum > userInfo.FriendMax) {
                userFriendNum = userInfo.FriendMax;
            }
            userInfo.Friend = userFriendNum;
            fda.Update(userInfo);
        }
    }

    //フレンドが最大値に達しているか
    public bool isFriendMax(){
        // Also corrects the stored Friend field when it differs from the live count. Returns true
        // when the count is at or above FriendMax, and also when no record exists.
        UserInfo userInfo = fda.FindOne();
        
        var service = SF.Get<UserFriendService>();
        var userFriendNum = service.GetNumberUserFriend();

        if (userInfo != null && (int)userInfo.Friend != userFriendNum) {
            userInfo.Friend = userFriendNum;
            fda.Update(userInfo);
        }

        if(userInfo != null && userFriendNum < userInfo.FriendMax){
            return false;
        }
        return true;
    }

    //モンスターボックスの空き確認
    public virtual bool isMonsterBoxFull(int newMonster=0){

        // Full only when capacity would be exceeded: with MonterBox 100 and 98 monsters,
        // newMonster 2 gives false and newMonster 3 gives true.
        UserInfo userInfo = fda.FindOne();
        if(userInfo != null && userInfo.MonterBox < userMonsterCrud.Count()+newMonster){
            return true;
        }
        return false;
    }

    //スキル空き枠が満タンの場合
    public bool isSkillBoxFullGachaRare(){

        UserInfo userInfo = fda.FindOne();
        // Compares against MaxSkillBox from MasterAppSetting rather than the player's own
        // SkillBox, and counts no incoming jewels.
        if(userInfo != null && CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().MaxSkillBox < userSkillJewelCrud.Count()){
            return true;
        }
        return false;
    }

    /// <summary>
    /// 顧客IDの取得
    /// </summary>
    public string GetCustomerId() {

        UserInfo userInfo = fda.FindOne();
        if (userInfo != null) {
            return userInfo.CustomerId;
        }
        return string.Empty;
    }

    //モンスター空き枠が満タンの場合
    public bool isMonsterBoxFullGachaRare(){
        
        UserInfo userInfo = fda.FindOne();
        MasterAppSetting masterAppSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        // Uses the MaxMonsterBox limit from MasterAppSetting, not the player's MonterBox; it gives
        // false when that setting cannot be loaded.
        if(userInfo != null && masterAppSetting != null && masterAppSetting.MaxMonsterBox < userMonsterCrud.Count()){
            return true;
        }
        return false;
    }

    //オーバーしているモンス数
    public int AmoMonster(){
        var userInfo = fda.FindOne();
        // Overflow past the player's box, and negative while there is free space: 105 monsters in
        // a box of 100 gives 5, and 90 gives -10.
        return userMonsterCrud.Count() - userInfo.MonterBox;
    }

    //オーバーしているスキル数
    public int AmoSkill(){
        var userInfo = fda.FindOne();
        // The same overflow figure for skill jewels against SkillBox.
        return userSkillJewelCrud.Count() - userInfo.SkillBox;
    }

    //=================================================================
    //スキルボックスの空き確認
    public bool isSkillBoxFull(int newSkill=0){

        UserInfo userInfo = fda.FindOne();
        // The same rule as isMonsterBoxFull, applied to skill jewels and SkillBox.
        if(userInfo != null && userInfo.SkillBox < userSkillJewelCrud.Count()+newSkill){
            return true;
        }
        return false;
    }

    // 現在の貸し出しモンスター数
    public int GetCurrentRental() {
        UserInfo userInfo = fda.FindOne();
        if (userInfo != null) {
            return userInfo.CurrentRental;
        }
        return 0;
    }

    // 貸し出しモンスター数を増やす
    public void IncrementCurrentRental() {
        MasterAppSetting masterAppSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        UserInfo userInfo = fda.FindOne();
        if (userInfo != null) {
            // リミッターを取得、もし読み込めなかったら99体にする
            int limit = 99;
            if(masterAppSetting != null) {
                limit = masterAppSetting.MonsterLeaseLimit;
            }

            // 最大数を超えなければ現在の数を増やして保存する
            if(userInfo.CurrentRental < limit) {
                ++userInfo.CurrentRental;
                fda.Update(userInfo);
            }
        }
    }

    public void UpdateUserInfo(UserInfo userInfo) {
        fda.Update(userInfo);
    }

    // 現在の貸し出しモンスター数が上限に達しているか
    public bool IsMaxRental() {
        MasterAppSetting masterAppSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        UserInfo userInfo = fda.FindOne();
        if(userInfo != null && masterAppSetting != null) {
            if(userInfo.CurrentRental < masterAppSetting.MonsterLeaseLimit) {
                return false;
            }else {
                return true;
            }
        }
        return false;
    }

    // 現在の貸し出しモンスター数をリセットする
    public void ResetCurrentRental() {
        UserInfo userInfo = fda.FindOne();
        if(userInfo != null) {
            userInfo.CurrentRental = 0;
            fda.Update(userInfo);
        }
    }

    // 和威Pのセット
    public void SetEvraRioPoint(int evraRioPoint) {
        var userInfo = fda.FindOne();
        // Negative values are ignored and leave the stored points as they were.
        if(userInfo != null && evraRioPoint >= 0) {
            userInfo.EvraRioPoint = evraRioPoint;
            fda.Update(userInfo);
        }
    }

    /*
     *	次のレベルに上がるための経験値
     */
    public int GetNextExpPerLevel(int rank) {
        // The cost grows linearly with rank: rank 12 needs 60 experience.
        return rank * 5;
    }

    //ユーザー情報取得
    public static IEnumerator GetUserInfoCommon(Action onComplete, Action<Action,Error> onErrorGUI, string userList)
    {

        // Must run through a coroutine runner. It yields each frame until OnGetUserInfoCommon or
        // OnError sets finishUpdateUserInfoCommon, then yields one more frame. Because the flag is
        // static, calls that overlap share it.
        finishUpdateUserInfoCommon = false;

        // Failures reach onErrorGUI with an empty action. Success is left to the async layer,
        // which also receives onComplete.
        Action<UserInfoResult> callBackFunct = res=>{
            if (res.result != BusinessResult.SUCCESS) {
                onErrorGUI(() => { }, (Error)res.errorCode);
            }
        };

        // An empty or null list skips the request: the flag is set and onComplete is called before
        // the first yield.
        if(string.IsNullOrEmpty(userList)){
            finishUpdateUserInfoCommon = true;
            onComplete();
        }else{
            UserInfoServiceAsync.GetUserInfoCommon(userList, OnGetUserInfoCommon, OnError,callBackFunct,onComplete);
        }

		SF.Get<AchievementService>().FindOne ();

        while(!finishUpdateUserInfoCommon){
            yield return null;
        }
        yield return null;
    }

    public static void OnGetUserInfoCommon(string userList, Dictionary<string, object> body, Action<UserInfoResult> callBackFunct)
	{
        UserInfoResult result = new UserInfoResult();
        // A status of 200 counts as success and the body goes to UserInfoCommonService. A missing
        // status reads as 0 and fails. Example: status 404 with message "x" gives errorCode 404
        // and "UserInfoCommon [Error:404, Message:x]".
        int statusCode = JsonParser.GetInt(body, "status", 0);
        if (statusCode == 200) {
            result.result = BusinessResult.SUCCESS;
            var service = SF.Get<UserInfoCommonService>();
            result.userInfoCommonLst = service.UpdateUserInfoCommonServer(body);
		} else {
            string message = JsonParser.GetString(body, "message");
            result.errorCode = statusCode;
            result.result = BusinessResult.FAIL;
            result.errorMessage = string.Format("UserInfoCommon [Error:{0}, Message:{1}]", statusCode, message);
        }
        // The flag is set before the callback runs, so the waiting coroutine ends on its next
        // frame whatever the callback does.
        finishUpdateUserInfoCommon = true;
        callBackFunct(result);
    }

    /// <summary>
    /// Builds the same failure result as a non-200 response, with the code taken from
    /// apiRef.StatusCode.
    /// </summary>
    public static void OnError(APIBase<Dictionary<string, object>> apiRef, string message, Action<UserInfoResult> callBackFunct)
    {
        UserInfoResult result = new UserInfoResult();
        result.result = BusinessResult.FAIL;
        result.errorCode = apiRef.StatusCode;
        result.errorMessage = string.Format("UserInfoCommon [Error:{0}, Message:{1}]", apiRef.StatusCode, message);

        finishUpdateUserInfoCommon = true;
        callBackFunct(result);
    }
		
    /// <summary>
    /// Builds a new dictionary on each call, with a JSON content type and app version, app id,
    /// device type and token entries.
    /// </summary>
    public static Dictionary<string,string> GetHeader()
	{
		string ContentType = "application/json";
		string token ="YOUR_API_TOKEN";
        string appVersion = "1";
        string appId = "YOUR_APP_ID";
        string deviceType = "IOS";

        return new Dictionary<string, string>() {
            { "Content-Type",	ContentType},
            { "x-appversion",  	appVersion},
			{ "x-appid", 		appId},
            { "x-devicetype",  	deviceType},
			{ "x-token",   		token}
        };
	}



    /// <summary>
    /// Shared by GetUserInfoCommon and both handlers, and reset to false at the start of each
    /// fetch.
    /// </summary>
    private static bool finishUpdateUserInfoCommon = false;


    //=================================================================
    // 招待した友達が何人いるか取ってくる
    public void IncreaseInvitedFriend(Dictionary<string, object> d) {
        // Sets InvitedCount to the value from the data rather than adding to it; a parse error is
        // logged and leaves the count unchanged. The invite mission is checked only when the count
        // is exactly 1, and the record is saved even when the key is absent.
        var userInfo = fda.FindOne();
        if (d.ContainsKey("invited")) {
            try {
                int invited = JsonParser.GetInt(d, "invited", 1);
                userInfo.InvitedCount = invited;
            }catch (Exception e) {
                UnityEngine.Debug.LogError("Increase Invited Friend " + e.Message);
            }
        }
        if(userInfo.InvitedCount == 1) {
			SF.Get<MissionService>().CheckCompleteMission(MissionConditionTypeEnum.INVITE_FRIEND, null, null);
        }
        fda.Update(userInfo);
    }

    public void IncreaseBuyDiamondTime() {
        // Any exception is logged and swallowed, so a failed write does not reach the caller.
        try {
            var userInfo = fda.FindOne();
            if (userInfo != null) {
                userInfo.BuyDiamondCount++;
                fda.Update(userInfo);
            }
        }
        catch (Exception e) {
            UnityEngine.Debug.LogError("IncreaseBuyDiamondTime" + e.Message);

        }

    }


    //=================================================================
    public int CountStaminaMax(int Rank) {
        // Looks up the stamina cap by rank. Ranks past the end of GameDefine.STAMINA_MAX use its
        // last entry: with ten entries, rank 15 reads index 9.
        if (GameDefine.STAMINA_MAX.Length > Rank) {
            return GameDefine.STAMINA_MAX[Rank];
        }
        else {
            return GameDefine.STAMINA_MAX[GameDefine.STAMINA_MAX.Length - 1];
        }
    }

    /// <summary>
    /// Cap on current stamina applied in LevelUp. It is a separate value from the
    /// GameDefine.STAMINA_MAX table.
    /// </summary>
    static int STAMINA_MAX = 999;

    public UserInfo FindOneFromDB() {
        return fda.FindOneFromDB();
    }

    public void CheatForOldVersion(string version) {
        // Overwrites RegisterDate with a fixed value and AppVersion with the given string, then
        // saves the record.
        var userInfo = fda.FindOne();
        if (userInfo != null) {
            userInfo.RegisterDate = 1465986178000;
            userInfo.AppVersion = version;
            fda.Update(userInfo);
        }
    }
}
