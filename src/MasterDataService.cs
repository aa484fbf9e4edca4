/*
 * Downloads master data from the server in segments and writes it into local storage, and can also
 * seed the database from a bundled SQL text asset. FetchDataFromServer runs as a coroutine that
 * posts an encrypted request carrying the stored segment key and then hands a successful reply to
 * ParseData. ParseData queues the record writes to a thread pool worker, _ParseData, and polls the
 * static wait flag once per frame until the worker finishes. The worker applies each record
 * through StoreData and ParseMasterModel inside one storage transaction, saves the next segment
 * key, and posts completion back to the main thread through Loom. The static wait, error and
 * errorReason fields are the only channel between worker and coroutine, so concurrent runs would
 * share them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Text;
using System.Threading;
using MiniJSON;

public class MasterDataService
{
	/// <summary>
	/// Set true before work is queued to a worker thread and cleared when that work ends; ParseData
	/// and InitMasterForFirstTime yield once per frame until it drops. On a successful parse it is
	/// cleared inside the main-thread callback, after onDone has run.
	/// </summary>
	public static bool wait = false;

	/// <summary>
	/// Raised by _ParseData when a segment fails to apply; FetchDataFromServer resets it after
	/// ParseData returns and raises the error GUI with errorReason.
	/// </summary>
	public static bool error = false;
	
    public static bool isRunning = false;
    
	/// <summary>
	/// Cleared at the start of every segment parse; on failure it holds the model and record id
	/// being applied, e.g. "Parse MasterSkill-42".
	/// </summary>
	public static string errorReason = string.Empty;
	
	public static Action nextAction = null;

	/// <summary>
	/// Running count of records applied, used as the progress numerator against data_total. Nothing
	/// in this class resets it, so it keeps counting across segments.
	/// </summary>
	public static long total_downloaded = 0;

	/// <summary>
	/// Receives the final segment key once the server reports end_of_data.
	/// </summary>
	private static Action<long> onComplete;
	/// <summary>
	/// Receives a resume action. Calling it clears the GUI wait and the retry counter so the fetch
	/// loop sends another request.
	/// </summary>
	private static Action<Action, Error, string> onErrorGUI;
	/// <summary>
	/// Called as (downloaded so far, data_total) once per record from the worker thread, not the
	/// main thread.
	/// </summary>
	private static Action<long, long> onUpdate;

	/// <summary>
	/// Only non-null arguments replace the stored callbacks, so passing null keeps whatever was set
	/// before; nothing here sets a callback back to null.
	/// </summary>
	public static void SetCallback(Action<long> _onComplete = null, Action<Action, Error, string> _onErrorGUI = null, Action<long, long> _onUpdate = null)
	{
		if (_onComplete != null)
		{
			onComplete = _onComplete;
		}
		if (_onErrorGUI != null)
		{
			onErrorGUI = _onErrorGUI;
		}
		if (_onUpdate != null)
		{
			onUpdate = _onUpdate;
		}
	}

	private const string SCHEMA_CARD = "card";
	private const string SCHEMA_AREA = "area";
	private const string SCHEMA_SKILL = "skill";
	private const string SCHEMA_GACHA = "gacha";
	private const string SCHEMA_GACHATYPE = "gacha_type";
	private const string SCHEMA_STATE = "state";
	private const string SCHEMA_ACTOR = "actor";
	private const string SCHEMA_ENEMY = "enemy";
	private const string SCHEMA_TEAM_ENEMY = "team_enemy";
	private const string SCHEMA_PLAYLIST = "playlist";
	private const string SCHEMA_RESOURCE = "resource";
	private const string SCHEMA_CONVERSATION = "conversation";
	private const string SCHEMA_REFERENCE = "reference";


	/// <summary>
	/// Repeats request, then parse, until a segment arrives with end_of_data or the scene manager
	/// claims an error. The HTTPRequest lives on a new GameObject kept across scene loads and is
	/// released through DestroyWhenDone after the loop.
	/// </summary>
	public static IEnumerator FetchDataFromServer()
	{
        Logger.SyncDebug("Start FetchDataFromServer");
		GameObject go = new GameObject();
		go.name = "MasterDataAPIObject";
		HTTPRequest com = go.AddComponent<HTTPRequest>();
		UnityEngine.Object.DontDestroyOnLoad(com);
        // Read again at the top of every pass, so this first value is only a starting point.
        long segment = StorageManager.GetMasterVersion();
        bool guiError = false;
		int countRetry = 0;
		bool retry = true;
        int fetchNo = 1;
        Dictionary<string, object> dictToParse = null;
		// Handed to onErrorGUI. Clearing guiError releases the wait at the end of the loop, and
		// zeroing countRetry restores the silent retry for the next failure.
		Action resume = delegate
		{
			guiError = false;
            countRetry = 0;
        };

		// A network failure is retried silently once. The GUI appears on the second consecutive
		// failure. If the scene manager claims the error code, the fetch ends and it takes over.
		Action<Error, string> errorCallback = delegate(Error errorAPI, string errorString)
        {
            Logger.Log(string.Format("Error in calling api reason {0}, {1}", errorAPI, errorString));
            if (SceneManager.Instance.HandleErrorCode((int)errorAPI, null, errorString))
			{
				retry = false;
				return;
			}
			countRetry++;
			if (countRetry < 2)
			{
				return;
			}
			guiError = true;
			if (onErrorGUI != null)
			{
				onErrorGUI(resume, errorAPI, errorString);
			}

		};
		// The reply is decrypted before JSON parsing. Status 0 or any 2xx counts as success (e.g.
		// 201 / 100 == 2). The body then goes to the scene manager, and the whole response is kept
		// for parsing after the request ends. A status the scene manager claims stops the loop.
		// Any other status goes to IsUnHandleError, and the loop requests again.
		Action<string> successCallback = delegate(string content)
		{
            content = SecurityService.DecryptStringFromBase64(content);
            Logger.Log("Decrypt API: " + content);

			Dictionary<string, object> response = MiniJSON.Json.Deserialize(content) as Dictionary<string, object>;
			int status = JsonParser.GetInt(response, "status", 0);
			if (status / 100 == 2 || status == 0)
			{
				Dictionary<string, object> dict = JsonParser.GetDict(response, "body", null);
				SceneManager.Instance.HandleResponse(dict);
                dictToParse = response;
			}
			else if (SceneManager.Instance.HandleErrorCode(status, response, null))
			{
				retry = false;
			}
			else
			{
				SceneManager.Instance.IsUnHandleError(status, response);
			}
		};

		while (retry)
		{
            // The URL and segment key are reread every pass, so a key committed by the previous
            // segment becomes this request's segment_key.
            string url = SettingHelper.FetchMasterDataApi();
            segment = StorageManager.GetMasterVersion();
            // The request payload is the segment key plus the model list from
            // GetEmptyMasterDataModels, serialized to JSON and then encrypted to Base64.
            string param = MiniJSON.Json.Serialize(new Dictionary<string, object>() {
                {"segment_key", segment},
                {"empty_models", StorageManager.GetEmptyMasterDataModels()}
            });
            param = SecurityService.EncryptStringToBase64(param);
			// Exactly one of the two callbacks above runs while this request completes.
			yield return com.StartCoroutine(com.WWWPOST(url, param, HeaderHelper.AfterLogin(), successCallback, errorCallback));

			// Non-null only after a success reply. Failed or claimed replies skip parsing and fall
			// through to the retry and GUI checks.
			if (dictToParse != null)
			{
                // This callback runs on the main thread through Loom. On end of data it stops the
                // loop and reports the final key; otherwise the loop continues with the newly
                // saved key.
                yield return com.StartCoroutine(ParseData(dictToParse, fetchNo, onUpdate, delegate (long vs, bool isEndOfData)
				{
					if (isEndOfData)
					{
						retry = false;
						if (onComplete != null)
						{
							onComplete(vs);
						}
					}
                    dictToParse = null;
                }));
				// A failed parse rolled the transaction back, including the segment key. After the
				// user resumes, the next request asks for the same segment again.
				if (error)
				{
					error = false;
					guiError = true;
					if (onErrorGUI != null)
					{
						onErrorGUI(resume, Error.INVALID_DATA, errorReason);
					}
				}

                dictToParse = null; 		//Clear memory
            }
			// Holds the loop until resume clears guiError; without it the loop would post again
			// immediately after an error.
			while (guiError)
			{
				yield return null;
			}
		}
        Logger.SyncDebug("FetchDataFromServer FINISHED");
        com.DestroyWhenDone();

        yield break;
	}

    /// <summary>
    /// Runs on a thread pool thread. The argument array layout is set by ParseData: response
    /// dictionary, completion callback, progress callback.
    /// </summary>
    private static void _ParseData(object s)
    {
        object[] objs = s as object[];
        Dictionary<string, object> content = (Dictionary<string, object>)objs[0];
        Action<long, bool> onDone = objs[1] as Action<long, bool>;
        Action<long, long> onUpdate = objs[2] as Action<long, long>;
        // Declared outside the try so the catch block can name the model and id of the record that
        // was being applied.
        MasterModelEnum masterModel = MasterModelEnum.MasterArea;
        long tmpId = 0;
        try
        {
            Dictionary<string, object> response = content;
            Dictionary<string, object> body = JsonParser.GetDict(response, "body", null);
            List<object> data = JsonParser.GetListDict(body, "data", null);
            long dataTotal = JsonParser.GetLong(body, "data_total", 0);
            long nextSegment = JsonParser.GetLong(body, "next_segment", 0);
            bool endOfData = JsonParser.GetBool(body, "end_of_data", false);
            errorReason = string.Empty;
            // Every record of the segment and the new segment key are written in one transaction.
            // An exception anywhere rolls back all of them, and the old key stays stored.
            StorageHelper.Begin(false);

            foreach (object obj in data)
            {
                Dictionary<string, object> dictData = obj as Dictionary<string, object>;
                // Each entry carries a type and action string, parsed to enums, plus an id and a
                // data dictionary that StoreData routes to the matching model.
                masterModel = JsonParser.ParseEnumDefault<MasterModelEnum>(JsonParser.GetString(dictData, "type", string.Empty));
                Dictionary<string, object> dict = JsonParser.GetDict(dictData, "data", null);
                ActionTypeEnum action = JsonParser.ParseEnumDefault<ActionTypeEnum>(JsonParser.GetString(dictData, "action", string.Empty));
                tmpId = JsonParser.GetLong(dictData, "id", 0);
                StoreData(tmpId, masterModel, action, dict);
                total_downloaded++;
                // Called on the worker thread once per record. For example, with the counter at 2
                // and data_total 10, the third record reports (3, 10).
                onUpdate(total_downloaded, dataTotal);
            }
            // Saved inside the transaction, so the key only advances when the segment's records
            // commit with it.
            StorageManager.SetMasterVersion(nextSegment);
            StorageHelper.Commit(false);

            // Completion is posted to the main thread because it reads SceneManager and runs
            // onDone. wait is cleared only after onDone, so the coroutine sees retry and
            // dictToParse already updated.
            Loom.QueueOnMainThread(() =>
            {
                // An end_of_data whose next_segment is below the server's master version is logged
                // as an exception but still reported as completion.
                if (endOfData && nextSegment < SceneManager.Instance.ServerMasterVersion)
                {
                    string message = string.Format("SyncMasterData Error. endOfData: {0}, nextSegment: {1}, force update version: {2}", endOfData, nextSegment, SceneManager.Instance.ServerMasterVersion);
                    GoogleAnalyticHelper.Instance.LogException(message);
                }
                onDone(nextSegment, endOfData);
                wait = false;
            });
        }
        catch (Exception e)
        {
            StorageHelper.Rollback(false);
            GoogleAnalyticHelper.Instance.LogExceptionMainThread("FetchDataFromServer Error :" + tmpId + "-" + e.ToString());
            errorReason = "Parse " + masterModel + "-" + tmpId;
            error = true;
            wait = false;
        }
    }

    /// <summary>
    /// Bridges the coroutine and the worker thread. wait is set before queueing so the poll loop
    /// cannot see a stale false, and one more frame is yielded after the worker finishes.
    /// </summary>
    public static IEnumerator ParseData(Dictionary<string, object> content, int fetchNo, Action<long, long> updateUI, Action<long, bool> onDone)
	{
		wait = true;
        System.Threading.ThreadPool.QueueUserWorkItem(_ParseData, new object[] {content, onDone, updateUI, fetchNo });
        while (wait)
        {
            yield return null;
        }
        yield return null;

	}
	
	/// <summary>
	/// Routes one record to ParseMasterModel with the storage type matching its model enum. An
	/// unlisted type only logs an error and skips the record, so the rest of the segment still
	/// commits.
	/// </summary>
	public static void StoreData(long id, MasterModelEnum type, ActionTypeEnum action, Dictionary<string, object> data)
	{
		switch (type)
			{
				case MasterModelEnum.MasterAppSetting:
					ParseMasterModel<AppData.MasterAppSetting>(id, action, data);
					break;
				case MasterModelEnum.MasterBanner:
					ParseMasterModel<AppData.MasterBanner>(id, action, data);
					break;
				case MasterModelEnum.MasterBannerItem:
					ParseMasterModel<AppData.MasterBannerItem>(id, action, data);
					break;
				case MasterModelEnum.MasterDiamondPackage:
					ParseMasterModel<AppData.MasterDiamondPackage>(id, action, data);
					break;
				case MasterModelEnum.MasterEnemy:
					ParseMasterModel<AppData.MasterEnemy>(id, action, data);
					break;
				case MasterModelEnum.MasterFilterCondition:
					ParseMasterModel<AppData.MasterFilterCondition>(id, action, data);
					break;
				case MasterModelEnum.MasterGacha:
					ParseMasterModel<AppData.MasterGacha>(id, action, data);
					break;
				case MasterModelEnum.MasterGachaBox:
					ParseMasterModel<AppData.MasterGachaBox>(id, action, data);
					break;
				case MasterModelEnum.MasterGameReward:
					ParseMasterModel<AppData.MasterGameReward>(id, action, data);
					break;
				case MasterModelEnum.MasterMaterial:
					ParseMasterModel<AppData.MasterMaterial>(id, action, data);
					break;
				case MasterModelEnum.MasterMaterialPattern:
					ParseMasterModel<AppData.MasterMaterialPattern>(id, action, data);
					break;
				case MasterModelEnum.MasterMission:
					ParseMasterModel<AppData.MasterMission>(id, action, data);
					// Deleting a mission also deletes the UserMission row with the same id.
					if (action == ActionTypeEnum.DELETE)
						CRUDFactory.GetCRUDByModel<AppData.UserMission>().Delete(id.ToString());
					break;
				case MasterModelEnum.MasterMissionGroup:
					ParseMasterModel<AppData.MasterMissionGroup>(id, action, data);
					break;
				case MasterModelEnum.MasterMonster:
					ParseMasterModel<AppData.MasterMonster>(id, action, data);
					break;
				case MasterModelEnum.MasterMonsterClass:
					ParseMasterModel<AppData.MasterMonsterClass>(id, action, data);
					break;
				case MasterModelEnum.MasterMonsterFamily:
					ParseMasterModel<AppData.MasterMonsterFamily>(id, action, data);
					break;
				case MasterModelEnum.MasterMonsterPattern:
					ParseMasterModel<AppData.MasterMonsterPattern>(id, action, data);
					break;
				case MasterModelEnum.MasterNews:
					ParseMasterModel<AppData.MasterNews>(id, action, data);
					break;
				case MasterModelEnum.MasterPassiveEffect:
					ParseMasterModel<AppData.MasterPassiveEffect>(id, action, data);
					break;
				case MasterModelEnum.MasterPassiveSkill:
					ParseMasterModel<AppData.MasterPassiveSkill>(id, action, data);
					break;
				case MasterModelEnum.MasterRebirth:
					ParseMasterModel<AppData.MasterRebirth>(id, action, data);
					break;
				case MasterModelEnum.MasterResource:
					ParseMasterModel<AppData.MasterResource>(id, action, data);
					break;
				case MasterModelEnum.MasterSerialCode:
					ParseMasterModel<AppData.MasterSerialCode>(id, action, data);
					break;
				case MasterModelEnum.MasterSerialCodeForOtherApp:
					ParseMasterModel<AppData.MasterSerialCodeForOtherApp>(id, action, data);
					break;
				case MasterModelEnum.MasterSkill:
					ParseMasterModel<AppData.MasterSkill>(id, action, data);
					break;
				case MasterModelEnum.MasterSkillCondition:
					ParseMasterModel<AppData.MasterSkillCondition>(id, action, data);
					break;
				case MasterModelEnum.MasterSkillEffect:
					ParseMasterModel<AppData.MasterSkillEffect>(id, action, data);
					break;
				case MasterModelEnum.MasterSkillJewel:
					ParseMasterModel<AppData.MasterSkillJewel>(id, action, data);
					break;
				case MasterModelEnum.MasterTip:
					ParseMasterModel<AppData.MasterTip>(id, action, data);
					break;
				case MasterModelEnum.MasterUserFilter:
					ParseMasterModel<AppData.MasterUserFilter>(id, action, data);
					break;
				case MasterModelEnum.MasterQuestTicket:
					ParseMasterModel<AppData.MasterQuestTicket>(id, action, data);
					break;
				case MasterModelEnum.MasterArea:
					ParseMasterModel<AppData.MasterArea>(id, action, data);
                    // Deleting an area also deletes the UserArea row with the same id.
                    if (action == ActionTypeEnum.DELETE)
                        CRUDFactory.GetCRUDByModel<AppData.UserArea>().Delete(id.ToString());
					break;
				case MasterModelEnum.MasterAreaCampaign:
					ParseMasterModel<AppData.MasterAreaCampaign>(id, action, data);
					break;
				case MasterModelEnum.MasterStage:
					ParseMasterModel<AppData.MasterStage>(id, action, data);
					break;
				case MasterModelEnum.MasterStageCondition:
					ParseMasterModel<AppData.MasterStageCondition>(id, action, data);
					break;
				case MasterModelEnum.MasterGuerrillaQuest:
					ParseMasterModel<AppData.MasterGuerrillaQuest>(id, action, data);
					break;
				case MasterModelEnum.MasterStateEffect:
					ParseMasterModel<AppData.MasterStateEffect>(id, action, data);
					break;
				case MasterModelEnum.MasterMedalExchange:
					ParseMasterModel<AppData.MasterMedalExchange>(id, action, data);
					break;
				case MasterModelEnum.MasterSound:
					ParseMasterModel<AppData.MasterSound>(id, action, data);
					break;
				case MasterModelEnum.MasterMonsterItem:
					ParseMasterModel<AppData.MasterMonsterItem>(id, action, data);
					break;
				case MasterModelEnum.MasterTeamEnemy:
					ParseMasterModel<AppData.MasterTeamEnemy>(id, action, data);
					break;
				case MasterModelEnum.MasterLoginBonus:
					ParseMasterModel<AppData.MasterLoginBonus>(id, action, data);
					break;
				case MasterModelEnum.MasterLoginBonusStamp:
					ParseMasterModel<AppData.MasterLoginBonusStamp>(id, action, data);
					break;
				case MasterModelEnum.MasterSummonComment:
					ParseMasterModel<AppData.MasterSummonComment>(id, action, data);
					break;
				case MasterModelEnum.MasterSummonMonster:
					ParseMasterModel<AppData.MasterSummonMonster>(id, action, data);
					break;
				case MasterModelEnum.MasterSummonPool:
					ParseMasterModel<AppData.MasterSummonPool>(id, action, data);
					break;
				case MasterModelEnum.MasterShougou:
					ParseMasterModel<AppData.MasterShougou>(id, action, data);
					break;
				case MasterModelEnum.MasterBackgroundSound:
					ParseMasterModel<AppData.MasterBackgroundSound>(id, action, data);
					break;
				case MasterModelEnum.MasterGachaBackground:
					ParseMasterModel<AppData.MasterGachaBackground>(id, action, data);
					break;
				case MasterModelEnum.MasterCustomTutorial:
					ParseMasterModel<AppData.MasterCustomTutorial>(id, action, data);
					break;
				case MasterModelEnum.MasterPage:
					ParseMasterModel<AppData.MasterPage>(id, action, data);
					break;
				case MasterModelEnum.MasterOneTimeShop:
					ParseMasterModel<AppData.MasterOneTimeShop>(id, action, data);
					break;
				case MasterModelEnum.MasterOneTimeShopGroup:
					ParseMasterModel<AppData.MasterOneTimeShopGroup>(id, action, data);
					break;
				case MasterModelEnum.MasterItemExchange:
					ParseMasterModel<AppData.MasterItemExchange>(id, action, data);
					break;
				case MasterModelEnum.MasterGachiSeason:
					ParseMasterModel<AppData.MasterGachiSeason>(id, action, data);
					break;
				case MasterModelEnum.MasterBadgeSetting:
					ParseMasterModel<AppData.MasterBadgeSetting>(id, action, data);
					break;
				case MasterModelEnum.MasterConfig:
					ParseMasterModel<AppData.MasterConfig>(id, action, data);
					break;
				case MasterModelEnum.MasterSpecialReward:
					ParseMasterModel<AppData.MasterSpecialReward>(id, action, data);
					break;
				case MasterModelEnum.MasterStamp:
					ParseMasterModel<AppData.MasterStamp>(id, action, data);
					break;
				case MasterModelEnum.MasterPassBonus:
					ParseMasterModel<AppData.MasterPassBonus>(id, action, data);
					break;
				case MasterModelEnum.MasterSpecialShop:
					ParseMasterModel<AppData.MasterSpecialShop>(id, action, data);
					break;
				case MasterModelEnum.MasterArenaSeason:
					ParseMasterModel<AppData.MasterArenaSeason>(id, action, data);
					break;
				case MasterModelEnum.MasterArenaRankingReward:
					ParseMasterModel<AppData.MasterArenaRankingReward>(id, action, data);
					break;
				case MasterModelEnum.MasterArenaClassReward:
					ParseMasterModel<AppData.MasterArenaClassReward>(id, action, data);
					break;
				case MasterModelEnum.MasterArenaPointReward:
					ParseMasterModel<AppData.MasterArenaPointReward>(id, action, data);
					break;
				case MasterModelEnum.MasterGachaCampaign:
					ParseMasterModel<AppData.MasterGachaCampaign>(id, action, data);
					break;
				case MasterModelEnum.MasterGuildMission:
					ParseMasterModel<AppData.MasterGuildMission>(id, action, data);
					break;
				case MasterModelEnum.MasterGuildStamp:
					ParseMasterModel<AppData.MasterGuildStamp>(id, action, data);
					break;
				case MasterModelEnum.MasterGuildMark:
					ParseMasterModel<AppData.MasterGuildMark>(id, action, data);
					break;
                 case MasterModelEnum.MasterGroupChallengeMission:
                    ParseMasterModel<AppData.MasterGroupChallengeMission>(id, action, data);
                    break;
                case MasterModelEnum.MasterChallengeMission:
                    ParseMasterModel<AppData.MasterChallengeMission>(id, action, data);
                    break;
                case MasterModelEnum.MasterCollectionReward:
                    ParseMasterModel<AppData.MasterCollectionReward>(id, action, data);
                    break;
                case MasterModelEnum.MasterCollectionConfig:
                    ParseMasterModel<AppData.MasterCollectionConfig>(id, action, data);
                    break;
                case MasterModelEnum.MasterBotMonster:
                    ParseMasterModel<AppData.MasterBotMonster>(id, action, data);
                    break;
                case MasterModelEnum.MasterBotTeam:
                    ParseMasterModel<AppData.MasterBotTeam>(id, action, data);
                    break;
                case MasterModelEnum.MasterGroupBotTeam:
                    ParseMasterModel<AppData.MasterGroupBotTeam>(id, action, data);
                    break;
                case MasterModelEnum.MasterHeroesChallenge:
                    ParseMasterModel<AppData.MasterHeroesChallenge>(id, action, data);
                    break;
                case MasterModelEnum.MasterArenaTip:
                    ParseMasterModel<AppData.MasterArenaTip>(id, action, data);
                    break;
                case MasterModelEnum.MasterGroupArenaTip:
                    ParseMasterModel<AppData.MasterGroupArenaTip>(id, action, data);
                    break;
                case MasterModelEnum.MasterGrowthPack:
                    ParseMasterModel<AppData.MasterGrowthPack>(id, action, data);
                    break;
                case MasterModelEnum.MasterGachaStepUp:
                    ParseMasterModel<AppData.MasterGachaStepUp>(id, action, data);
                    break;
                case MasterModelEnum.MasterMonsterItemCategory:
                    ParseMasterModel<AppData.MasterMonsterItemCategory>(id, action, data);
                    break;
                case MasterModelEnum.MasterMonsterAwake:
		            ParseMasterModel<MasterMonsterAwake>(id, action, data);
                    break;
                case MasterModelEnum.MasterArenaCondition:
                    ParseMasterModel<AppData.MasterArenaCondition>(id, action, data);
                    break;
                case MasterModelEnum.MasterArenaBotsCondition:
                    ParseMasterModel<MasterArenaBotsCondition>(id, action, data);
                    break;
                case MasterModelEnum.MasterArenaSeasonOffline:
                    ParseMasterModel<AppData.MasterArenaSeasonOffline>(id, action, data);
                    break;
                case MasterModelEnum.MasterAdminMessage:
                    ParseMasterModel<AppData.MasterAdminMessage>(id, action, data);
                    break;
                case MasterModelEnum.MasterCRMConfig:
                    ParseMasterModel<AppData.MasterCRMConfig>(id, action, data);
                    break;
                case MasterModelEnum.MasterTicketGacha:
                    ParseMasterModel<AppData.MasterTicketGacha>(id, action, data);
                    break;
                case MasterModelEnum.MasterCRMPartner:
                    ParseMasterModel<AppData.MasterCRMPartner>(id, action, data);
                    break;
                case MasterModelEnum.MasterCRMPartnerTrigger:
                    ParseMasterModel<AppData.MasterCRMPartnerTrigger>(id, action, data);
                    break;
                case MasterModelEnum.MasterCRMAppTrigger:
                    ParseMasterModel<AppData.MasterCRMAppTrigger>(id, action, data);
                    break;
                case MasterModelEnum.MasterCRMEvent:
                    ParseMasterModel<AppData.MasterCRMEvent>(id, action, data);
                    break;
                case MasterModelEnum.MasterSelectTicket:
                    ParseMasterModel<AppData.MasterSelectTicket>(id, action, data);
                    break;
                default:
					Debug.LogError(string.Format("Missing process for model {0}", type));
					break;
			}
	}

	/// <summary>
	/// Any action other than INSERT deletes the row by id. INSERT loads the existing row or creates
	/// a new one, deserializes the data over it, and stores it along with the raw dictionary. For
	/// example, an INSERT for id 42 calls FindById("42"), fills the found or new item from data,
	/// and writes it under "42".
	/// </summary>
	public static void ParseMasterModel<T>(long id, ActionTypeEnum action, Dictionary<string, object> data) where T : class, JsonSerializer, new()
	{
		if (action != ActionTypeEnum.INSERT)
		{
			CRUDFactory.GetCRUDByModel<T>().Delete(id.ToString());
		}
		else {
			T item = CRUDFactory.GetCRUDByModel<T>().FindById(id.ToString());
			if (item == null)
			{
				item = new T();
			}

			item.Deserialize(data);
			CRUDFactory.GetCRUDByModel<T>().InsertByDrawData(id.ToString(), data, item);
		}
	}

	/// <summary>
	/// The path resolves to "Tutorial/adr/pro/master". If that asset is missing, wait is not set
	/// here and the loop ends at once.
	/// </summary>
	public static IEnumerator InitMasterForFirstTime(System.Action<long, long> onUpdate)
	{
		string ivn = "pro";
		string platform = "ios";
		platform = "adr";
        string masterPath = "Tutorial/" + platform + "/" + ivn + "/master";
		Logger.Log(masterPath);

		TextAsset file = Resources.Load<TextAsset>(masterPath);
		if (file != null) {
			wait = true;
			Logger.Log("Did load text asset " + DateTime.Now);
			// The text is passed as a string, so QueryInitMaster takes its InsertFromString
			// branch.
			System.Threading.ThreadPool.QueueUserWorkItem(QueryInitMaster, file.text);
		}

		while(wait)
		{
			yield return null;
		}
	}
		
	/// <summary>
	/// Runs on a worker thread. Inside one transaction it drops all tables and replays the SQL
	/// lines, then commits before the meta table and CRUD data are initialized. Any exception rolls
	/// back, logs, and clears wait so the waiting coroutine ends.
	/// </summary>
	public static void QueryInitMaster(object ob)
	{
		try
		{
			Logger.Log("Start QueryInitMaster");
			StorageHelper.Begin(false);
			StorageManager.DropAllTable(false);
            // Accepts a StreamReader, or any object whose ToString yields the SQL text.
            if (ob is System.IO.StreamReader)
			    InsertFromStream(ob as System.IO.StreamReader);
            else InsertFromString(ob.ToString());
			StorageHelper.Commit(false);
			Logger.Log("Batch insert finish " + DateTime.Now);
			MetaTableService.ForceFullTable();
			CRUDFactory.InitData();
			wait = false;
			Logger.Log("QueryInitMaster Done");
		}
		catch (Exception e)
		{
			StorageHelper.Rollback(false);
			Logger.Log(e.ToString());
			GoogleAnalyticHelper.getInstance().LogExceptionMainThread("Init Db exception: "+e.ToString());
			wait = false;
		}
	}
		
	/// <summary>
	/// Each line is executed as one complete statement, so a statement must not span lines.
	/// </summary>
	private static void InsertFromStream (System.IO.StreamReader reader)
	{
		string line;
        while ((line = reader.ReadLine()) != null)
        {
        	StorageManager.Execute(line, false);
        }
	}

    private static void InsertFromString(string querys)
    {
        // Splits only on Environment.NewLine and drops blank lines; each remaining line is
        // executed as one statement.
        string[] lines = querys.Split(new string[] { Environment.NewLine },
                       StringSplitOptions.RemoveEmptyEntries);

        foreach (var line in lines)
        {
            StorageManager.Execute(line, false);
        }
    }
	
	/// <summary>
	/// SQLite lets sqlite_master be edited only while writable_schema is on. This turns it on,
	/// deletes the table entries, and turns it off again, in that order.
	/// </summary>
	private static void DeleteMasterData()
	{
		string query = "PRAGMA writable_schema = 1;";
		StorageManager.Execute(query, false);
		
		query = "delete from sqlite_master where type = 'table';";
		StorageManager.Execute(query, false);
		
		query = "PRAGMA writable_schema = 0;";
		StorageManager.Execute(query, false);
	}
}
