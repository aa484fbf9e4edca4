/*
 * Holds the game's server-sent settings in static fields that the rest of the program reads
 * through getters. Deserialize stores the input text and hands the decoded dictionary to
 * ParseObject, which assigns nearly every field from its key or a fallback and then passes host
 * links to the Android interface. Until the first parse, the getters return the field
 * initializers, and for several fields these differ from the parse fallbacks. Because all state is
 * static, each parse replaces what every caller sees. Serialize returns the last input rather than
 * re-encoding the fields. The nested SDKConfig converts SDK entries between dictionaries and
 * objects.
 */
#define LOGGER

using System.Collections.Generic;
using MiniJSON;

namespace AppData
{
	public class GameSetting
	{
		/// <summary>
		/// IsShowCheatMonster is true only when value_show_cheat_monster equals exactly this
		/// constant; the parse fallback 0, and any other number, gives false.
		/// </summary>
		public const int DEFAULT_SHOW_CHEAT_VALUE = 9999;

		/// <summary>
		/// Holds the last text given to Deserialize, or the re-encoded dictionary; it starts empty,
		/// so Serialize and RawData return an empty string before any load.
		/// </summary>
		static string _rawData = string.Empty;

		static long _deltaTimeLimit = GameDefine.DEFAULT_DELTA_TIME_LIMIT;

		/// <summary>
		/// Replaced as a whole on each parse; SDKSettings hands out this same list instance, so a
		/// caller that changes it affects every other reader until the next parse.
		/// </summary>
		static List<SDKConfig> _sdkSettings = new List<SDKConfig>();

		static long _masterVersion = 0;

		static bool _writeSQLiteAsync = false;

		static long _serverTime = 0;

		static long _resourceVersion = 0;

		static bool _isApplyApp = false;

		static bool _isAlpha = false;

		/// <summary>
		/// ParseObject never assigns this, so a settings load leaves it as callers last set it.
		/// </summary>
		public static bool ShowNewsAfterForceUpdate { get; set; }

		public static bool IsShowCheatMonster()
		{
			return _valueShowCheatMonster == DEFAULT_SHOW_CHEAT_VALUE;
		}

		static int _valueShowCheatMonster = 0;

		static bool _isForcePushMissionToMyPage = false;

		public static bool IsForcePushMissionToMyPage
		{
			get { return _isForcePushMissionToMyPage; }
		}

		/// <summary>
		/// Starts at -1, but ParseObject falls back to 0 when download_thread is absent, so a
		/// missing key reads as -1 before the first parse and 0 after it.
		/// </summary>
		static int _downloadThread = -1;

		static int _optimizeCheckRestore = 30;

		static bool _searchRoomRealTime = true;

		static bool _isCheckLockStage = true;

		static bool _checkPendingPackageBeforeBuy = true;

		static int _GameSettingVersion = 0;

		static bool _asyncLoadResource = true;

		static int _vsync_count = 0;

		static float _apiTimeout = GameDefine.DEFAULT_API_TIMEOUT;

		/// <summary>
		/// Starts at 5.0, but a parse without local_file_timeout uses
		/// GameDefine.DEFAULT_LOCAL_FILE_TIMEOUT instead of this initializer.
		/// </summary>
		static float _localFileTimeout = 5.0f;

		static string _lineScheme = string.Empty; //Line
		static string _lineUrl = string.Empty; //Line
		static string _linePackageAndroid = string.Empty; //Jp.naver.gp
        static string _googlePlayUrl = string.Empty;
        static string _appleStoreUrl = string.Empty;

		static bool _isVariationDataProcess = false;

		static int _maxSyncPendingLogic = 50;

		static bool _isBackupInStartGame = false;

		static float _apiBackupTimeout = GameDefine.DEFAULT_API_BACKUP_TIMEOUT;

		static bool _isForceBackupAllData = GameDefine.DEFAULT_IS_FORCE_BACKUP_ALL_DATA;

		static bool _isShowBackupData = GameDefine.DEFAULT_IS_SHOW_BACKUP_DATA;

		static int _minFreeSpaceRequirement = GameDefine.DEFAULT_MIN_FREE_SPACE_REQUEST;

		static int _minFreeSpaceForUpdate = GameDefine.DEFAULT_MIN_FREE_SPACE_FOR_UPDATE;

		static int _criticalFreeSpaceRequest = GameDefine.DEFAULT_CRITICAL_FREE_SPACE_REQUEST;

		static int _maxWorkerThread = GameDefine.DEFAULT_MAX_WORKER_THREAD;

		static int _maxCompletePortThread = GameDefine.DEFAULT_MAX_COMPLETE_PORT_THREAD;

		static float _timeForSyncBattle = GameDefine.DEFAULT_TIME_FOR_SYNCE_BATTLE;

		static int _gameTimeout = GameDefine.DEFAULT_GAME_TIMEOUT;

		static bool _enableChecksumFile = GameDefine.DEFAULT_ENABLE_CHECKSUM_FILE;

		public static bool EnableChecksumFile()
		{
			// Both switches must be on: the locally stored user preference (false when never
			// stored) and the server's enable_checksum_file. Example: preference true and server
			// false gives false; preference false gives false whatever the server sends.
			return SF.Get<UserPreferenceService>().GetBool(UserPreferenceType.ENABLE_CHECKSUM_FILE.ToString(), false) ? _enableChecksumFile : false;
		}

		static string _serverUrl = "https://api.game.example";
		static string _actionLogUrl = "https://log.game.example";
		static string _s3ResourceUrl = "https://s3.game.example";
		static string _backupResourceUrl = "https://cdn.game.example";

		static string _wsRentalUrl = "wss://ws.game.example/ws/protobuf/rental";
		static string _wsGuildUrl = "wss://ws.game.example/ws/guild";
		static string _wsConnectionUrl = "wss://ws.game.example/ws/protobuf";

		static string _gameOfficialUrl = "http://official.game.example";
		static string _wikiUrl = "http://official.game.example/wiki";

		/// <summary>
		/// This field and _text_local_push_comeback_user have no initializer, so their getters
		/// return null until ParseObject assigns them.
		/// </summary>
		static string _howToPlayUrl;
		static int _number_days_not_login_to_become_comeback_user = 10;
		static string _text_local_push_comeback_user;

		static bool _isAPIGuildWS = false;
		static bool _isChatInBattle = true;
		static bool _isCantForceHideMenuBattle = true;
		static bool _isShowIntroGame = true;
		static bool _isLogBattleAsyn = true;
		static bool _isEndBattleMultiAsyn = true;
		static int _numberDestroyDependenceResourceOneFrame = 100;
		static bool _isNotifyInBattle = false;
		static bool _isUseImproveCodeBattleCritical = true;
		static bool _isUseImproveCodeBattleCriticalShowReport = false;
		static bool _isShowCollectionReward = false;

		/// <summary>
		/// ParseObject passes null as the fallback for feature_off, and IsFeatureEnable treats a
		/// null list differently from an empty one.
		/// </summary>
		static List<FEATURE> _listBlockFeature = null;

		/// <summary>
		/// ParseObject never assigns this property, so it keeps whatever callers store in it.
		/// </summary>
		public static NewVersionInfo NewVerion { get; set; }

		/// <summary>
		/// Before parsing, low is 270 and high is 600. After parsing, missing keys give 0 for low
		/// and medium, and high falls back to the medium value that was just read.
		/// </summary>
		static int _batteryAlert = 0;
		static int _ramWarningLow = 270;
		static int _ramWarningMedium = 0;
		static int _ramWarningHeight = 600;

		static bool _isCheckCacheHeroChallenge = true;

		//Feature Block
		public static bool IsFeatureEnable(FEATURE feature, bool defaultValue = true)
		{
			// defaultValue is used only while no block list exists. Once a list is stored, a
			// feature is enabled exactly when it is absent from the list, so an empty list enables
			// every feature even when the caller passes false.
			if (_listBlockFeature == null)
				return defaultValue;

			return !_listBlockFeature.Contains(feature);
		}
		
		static bool _isDownloadAll = false;

		static bool _reinitDbOnError = true;
		static int _masterDBVersion = 0;
		static string _ignoreMonser = string.Empty;
		static int _initDiamond = 0;
		static int _bufferArea = 5;

		static float _battleSpeed = 1.0f;
		static float _skillSpeed = 1.0f;
		static int _timeOutNextTurn = 90;
		static int _timeOutMessage = 20;
		static float _timeOutQueue = 5;

		/// <summary>
		/// No key in ParseObject assigns this field, so RoomTimeOut returns 5.
		/// </summary>
		static int _roomTimeOut = 5;
		static float _timePing = 2.0f;
		static float _timeShowWarningStuckArena = 20f;
		
		static float _connectTimeOut = 5f;

		//QA
		static bool _isPreview = false;
		static int _daySkipServerCommandLog = 3;

		static bool _isDebugGASLog = true;

		static bool _isOptimizeCheckCRM = true;

		/// <summary>
		/// Public and writable directly. ParseObject replaces it only when db_file_path is
		/// non-empty, so an earlier value survives a later load that omits the key.
		/// </summary>
		public static string _dbFilePath = "/resource/master/adr_encrypt";

		public static string Serialize()
		{
			// Returns the stored input, not a fresh encoding of the current fields, so changes
			// made after loading (for example to _dbFilePath) do not appear here.
			return _rawData;
		}

		public static void Deserialize(Dictionary<string, object> dict)
		{
			// The dictionary is re-encoded first, so callers that loaded from an already decoded
			// object still get text back from Serialize and RawData.
			_rawData = Json.Serialize(dict);
			ParseObject(dict);
		}

		public static void Deserialize(string json)
		{
			// The text is stored before decoding, so input that does not decode to a JSON object
			// still replaces _rawData while every field keeps its earlier value.
			_rawData = json;
			var dictionary = Json.Deserialize(json) as Dictionary<string, object>;
			if (dictionary != null)
				ParseObject(dictionary);
		}

		//Game Setting
		public static int MasterDBVersion()
		{
			return _masterDBVersion;
		}

		public static string IgnoreMonster
		{
			get { return _ignoreMonser; }
		}

		public static int InitDiamond
		{
			get { return _initDiamond; }
		}

		public static bool ReinitDbOnError()
		{
			return _reinitDbOnError;
		}

		public static int BufferArea()
		{
			return _bufferArea;
		}

		public static float BattleSpeed
		{
			get { return _battleSpeed; }
		}

		public static float SkillSpeed
		{
			get { return _skillSpeed; }
		}

		public static int TimeOutNextTurn
		{
			get { return _timeOutNextTurn; }
		}

		public static float TimeOutQueue
		{
			get { return _timeOutQueue; }
		}

		public static int TimeOutMessage
		{
			get { return _timeOutMessage; }
		}

		public static int RoomTimeOut
		{
			get { return _roomTimeOut; }
		}

		public static float TimePing
		{
			get { return _timePing; }
		}

		public static float TimeShowWarningStuckArena
		{
			get { return _timeShowWarningStuckArena; }
		}
		
		public static float ConnectTimeOut
		{
			get { return _connectTimeOut; }
		}

		public static bool IsPreview
		{
			get { return _isPreview; }
		}

		public static int DaySkipServerCommandLog()
		{
			return _daySkipServerCommandLog;
		}

		public static bool IsDebugGASLog()
		{
			return _isDebugGASLog;
		}

		public static bool IsOptimizeCheckCRM()
		{
			return _isOptimizeCheckCRM;
		}

		public static string DbFilePath()
		{
			return _dbFilePath;
		}

		/// <summary>
		/// Null data changes nothing. Otherwise every read assigns its field from JsonParser with
		/// the last argument as fallback, so a key missing from a later load does not keep the
		/// earlier value (db_file_path aside). Some keys differ from the field names:
		/// ram_warning_normal, ram_warning_hight, time_show_sync_message_arena and
		/// is_log_battle_async. It also sets TimeHelper.IsCheatGetDeviceTime.
		/// </summary>
		public static void  ParseObject(Dictionary<string, object> data)
		{
			if (data != null)
			{
				_deltaTimeLimit = JsonParser.GetLong(data, "delta_time_limit", GameDefine.DEFAULT_DELTA_TIME_LIMIT);
				// ParseList turns a null list into an empty one and always returns a new list, so
				// SDKSettings never returns null.
				_sdkSettings = SDKConfig.ParseList(JsonParser.GetListDict(data, "sdk_settings", null));
				_masterVersion = JsonParser.GetLong(data, "master_version", 0);
				_writeSQLiteAsync = JsonParser.GetBool(data, "write_sqlite_async", false);
				_serverTime = JsonParser.GetLong(data, "server_time", 0);
				_resourceVersion = JsonParser.GetLong(data, "resource_version", 0);
				_isApplyApp = JsonParser.GetBool(data, "is_apply_app", false);
				_isAlpha = JsonParser.GetBool(data, "is_alpha", false);
				_listBlockFeature = JsonParser.GetListEnum<FEATURE>(data, "feature_off", null);
				_downloadThread = JsonParser.GetInt(data, "download_thread", 0);
				_asyncLoadResource = JsonParser.GetBool(data, "async_load_resource", true);  
				_searchRoomRealTime = JsonParser.GetBool(data, "search_room_real_time", true);
				_vsync_count = JsonParser.GetInt(data, "vsync_count", 0);
				
				_apiTimeout = JsonParser.GetFloat(data, "api_timeout", GameDefine.DEFAULT_API_TIMEOUT);
				_localFileTimeout = JsonParser.GetFloat(data, "local_file_timeout", GameDefine.DEFAULT_LOCAL_FILE_TIMEOUT);
				_lineScheme = JsonParser.GetString(data, "line_scheme", GameDefine.LINE_SCHEME);
				_lineUrl = JsonParser.GetString(data, "line_url", GameDefine.LINE_URL);
				_linePackageAndroid = JsonParser.GetString(data, "line_package_android", GameDefine.LINE_PACKAGE_ANDROID);
				_googlePlayUrl = JsonParser.GetString(data, "google_play_url", GameDefine.GOOGLE_PLAY_URL);
				_appleStoreUrl = JsonParser.GetString(data, "apple_store_url", GameDefine.APPLE_STORE_URL);
				_isVariationDataProcess = JsonParser.GetBool(data, "is_variation_data_process", GameDefine.DEFAULT_VARIATION_DATA_PROCESS);
				_maxSyncPendingLogic = JsonParser.GetInt(data, "max_sync_pending_logic", GameDefine.DEFAULT_MAX_SYNC_PENDING_LOGIC);
				_isBackupInStartGame = JsonParser.GetBool(data, "is_backup_in_start_game", GameDefine.DEFAULT_BACKUP_IN_START_GAME);
				_apiBackupTimeout = JsonParser.GetFloat(data, "api_backup_time_out", GameDefine.DEFAULT_API_BACKUP_TIMEOUT);
				_isForceBackupAllData = JsonParser.GetBool(data, "is_force_backup_all_data", GameDefine.DEFAULT_IS_FORCE_BACKUP_ALL_DATA);
				_isShowBackupData = JsonParser.GetBool(data, "is_show_backup_data", GameDefine.DEFAULT_IS_SHOW_BACKUP_DATA);
				
				_minFreeSpaceRequirement = JsonParser.GetInt(data, "min_free_space_request", GameDefine.DEFAULT_MIN_FREE_SPACE_REQUEST);
				_minFreeSpaceForUpdate = JsonParser.GetInt(data, "min_free_space_for_update", GameDefine.DEFAULT_MIN_FREE_SPACE_FOR_UPDATE);
				_criticalFreeSpaceRequest = JsonParser.GetInt(data, "critical_free_space_request", GameDefine.DEFAULT_CRITICAL_FREE_SPACE_REQUEST);
				_maxWorkerThread = JsonParser.GetInt(data, "max_worker_thread", GameDefine.DEFAULT_MAX_WORKER_THREAD);
				_maxCompletePortThread = JsonParser.GetInt(data, "max_complete_port_thread", GameDefine.DEFAULT_MAX_COMPLETE_PORT_THREAD);
				_batteryAlert = JsonParser.GetInt(data, "battery_alert", 0);
				_ramWarningLow = JsonParser.GetInt(data, "ram_warning_low", 0);
				_ramWarningMedium = JsonParser.GetInt(data, "ram_warning_normal", 0);
				// Order matters: medium must be read first because it is the fallback for high.
				// Example: ram_warning_normal 400 with no ram_warning_hight gives high 400; with
				// neither key, both are 0.
				_ramWarningHeight = JsonParser.GetInt(data, "ram_warning_hight", _ramWarningMedium);
				
				_isCheckCacheHeroChallenge =  JsonParser.GetBool(data, "is_check_cache_hero_challenge", true);
				_isOptimizeCheckCRM = JsonParser.GetBool(data, "is_optimize_check_crm", true);
				_ignoreMonser = JsonParser.GetString(data, "ignore_monster", string.Empty);
				_initDiamond = JsonParser.GetInt(data, "init_diamond", 0);
				
				//Game Update
				_serverUrl = JsonParser.GetString(data, "server_url", "https://api.game.example");
				// Each endpoint is read with its hard-coded default and then checked again,
				// because a key that is present but empty or null would otherwise be kept. The
				// nine endpoint getters from ServerUrl to WikiUrl therefore never return null or
				// empty.
				if(string.IsNullOrEmpty(_serverUrl))
					_serverUrl = "https://api.game.example";

				_actionLogUrl = JsonParser.GetString(data, "action_log_url", "https://log.game.example");
				if (string.IsNullOrEmpty(_actionLogUrl))
					_actionLogUrl = "https://log.game.example";

				_s3ResourceUrl = JsonParser.GetString(data, "s3_resource_url", "https://s3.game.example");
				if (string.IsNullOrEmpty(_s3ResourceUrl))
					_s3ResourceUrl = "https://s3.game.example";

				_backupResourceUrl = JsonParser.GetString(data, "backup_resource_url", "https://cdn.game.example");
				if (string.IsNullOrEmpty(_backupResourceUrl))
					_backupResourceUrl = "https://cdn.game.example";

				_wsRentalUrl = JsonParser.GetString(data, "ws_rental_url", "wss://ws.game.example/ws/protobuf/rental");
				if (string.IsNullOrEmpty(_wsRentalUrl))
					_wsRentalUrl = "wss://ws.game.example/ws/protobuf/rental";

				_wsGuildUrl = JsonParser.GetString(data, "ws_guild_url", "wss://ws.game.example/ws/guild");
				if (string.IsNullOrEmpty(_wsGuildUrl))
					_wsGuildUrl = "wss://ws.game.example/ws/guild";

				_checkPendingPackageBeforeBuy = JsonParser.GetBool(data, "check_pending_package_before_buy", true);

				//WS Url
				_wsConnectionUrl = JsonParser.GetString(data, "ws_connection_url", "wss://ws.game.example/ws/protobuf");
				if (string.IsNullOrEmpty(_wsConnectionUrl))
					_wsConnectionUrl = "wss://ws.game.example/ws/protobuf";

				_gameOfficialUrl = JsonParser.GetString(data, "game_official_url", "http://official.game.example");
				if (string.IsNullOrEmpty(_gameOfficialUrl))
					_gameOfficialUrl = "http://official.game.example";

				_wikiUrl = JsonParser.GetString(data, "wiki_url", "http://official.game.example/wiki");
				if (string.IsNullOrEmpty(_wikiUrl))
					_wikiUrl = "http://official.game.example/wiki";

				// Unlike the endpoints above, this value gets no empty check afterwards, so
				// HowToPlayUrl may return an empty string.
				_howToPlayUrl = JsonParser.GetString(data, "how_to_play_url", string.Empty);

				_gameTimeout = JsonParser.GetInt(data, "game_timeout", GameDefine.DEFAULT_GAME_TIMEOUT);
				Logger.Log("_gameTimeout: " + _gameTimeout);
				_timeForSyncBattle = JsonParser.GetFloat(data, "time_for_sync_battle", GameDefine.DEFAULT_TIME_FOR_SYNCE_BATTLE);
				_enableChecksumFile = JsonParser.GetBool(data, "enable_checksum_file", GameDefine.DEFAULT_ENABLE_CHECKSUM_FILE);

				// Side effect outside this class: every parse sets
				// TimeHelper.IsCheatGetDeviceTime, with false as the fallback for get_device_time.
				TimeHelper.IsCheatGetDeviceTime = JsonParser.GetBool(data, "get_device_time", false);
				_GameSettingVersion = JsonParser.GetInt(data, "game_setting_version", 0);

				int masterDBVersion = JsonParser.GetInt(data, "master_db_version", 0);
				// A positive master_db_version wins. Zero, a negative value or an absent key falls
				// back to the app version with its dots removed, for example "1.2.3" becomes 123.
				if (masterDBVersion > 0)
				{
					_masterDBVersion = masterDBVersion;
				}
				else
				{
					// int.Parse throws if anything other than an integer remains after the dots
					// are removed. The exception stops ParseObject before the later fields and
					// before the AndroidInterface call.
					int appVersion = int.Parse(NativeHelper.GetAppVersion().Replace(".", string.Empty));
					_masterDBVersion = appVersion;
				}

				_isForcePushMissionToMyPage = JsonParser.GetBool(data, "is_force_push_mission_to_my_page", false);

				_reinitDbOnError = JsonParser.GetBool(data, "reinit_db_on_error", true);

				// default(string) is null, so an absent key leaves _dbFilePath unchanged instead
				// of resetting it.
				string filePath = JsonParser.GetString(data, "db_file_path", default(string));
				if (!string.IsNullOrEmpty(filePath))
					_dbFilePath = filePath;
				
				_bufferArea = JsonParser.GetInt(data, "buffer_area", 5);

				_isDownloadAll = JsonParser.GetBool(data, "is_download_all", false);

				_battleSpeed = JsonParser.GetFloat(data, "battle_speed", 1.0f);
				_skillSpeed = JsonParser.GetFloat(data, "skill_speed", 1.0f);
				_timeOutNextTurn = JsonParser.GetInt(data, "time_out_next_turn", 90);
				_timeOutMessage = JsonParser.GetInt(data, "time_out_message", 20);
				_timeOutQueue = JsonParser.GetFloat(data, "time_out_queue", 5);
				_timePing = JsonParser.GetFloat(data, "time_ping", 2.0f);
				_connectTimeOut = JsonParser.GetFloat(data, "connect_time_out", 5.0f);

				//QA
				_isPreview = JsonParser.GetBool(data, "is_preview", false);

				_daySkipServerCommandLog = JsonParser.GetInt(data, "day_skip_server_command_log", 3);

				_isCheckLockStage = JsonParser.GetBool(data, "is_check_lock_stage", true);

				// The fallback here is true while the field initializer is false, so this reads
				// false before the first parse and after it only when the key says false.
				_isAPIGuildWS = JsonParser.GetBool(data, "is_api_guild_ws", true);

				_isChatInBattle = JsonParser.GetBool(data, "is_chat_in_battle", true);

				_isNotifyInBattle = JsonParser.GetBool(data, "is_notify_in_battle", false);


				_isUseImproveCodeBattleCritical = JsonParser.GetBool(data, "is_use_improve_code_battle_critical", true);

				_isUseImproveCodeBattleCriticalShowReport = JsonParser.GetBool(data, "is_use_improve_code_battle_critical_show_report", false);

				_isCantForceHideMenuBattle = JsonParser.GetBool(data, "is_cant_force_hide_menu_battle", true);

				_isShowCollectionReward = JsonParser.GetBool(data, "is_show_collection_reward", false);

				_optimizeCheckRestore = JsonParser.GetInt(data, "optimize_check_restore", 30);

				_isShowIntroGame = JsonParser.GetBool(data, "is_show_intro_game", true);

				_isLogBattleAsyn = JsonParser.GetBool(data, "is_log_battle_async", true);

				_isEndBattleMultiAsyn = JsonParser.GetBool(data, "is_end_battle_multi_asyn", true);

				_numberDestroyDependenceResourceOneFrame = JsonParser.GetInt(data, "number_destroy_dependence_resource_one_frame", 100);

				// Read from the key time_show_sync_message_arena, whose name does not match the
				// property.
				_timeShowWarningStuckArena = JsonParser.GetFloat(data, "time_show_sync_message_arena", 20.0f);

				//Player data Log
				_isDebugGASLog = JsonParser.GetBool(data, "is_debug_gas_log", true);
				_valueShowCheatMonster = JsonParser.GetInt(data, "value_show_cheat_monster", 0);
				_number_days_not_login_to_become_comeback_user = JsonParser.GetInt(data, "number_days_not_login_to_become_comeback_user", 10);
				_text_local_push_comeback_user = JsonParser.GetString(data, "text_local_push_comeback_user", GameDefine.PUSH_MESSAGE_COMEBACK);
				
				// Runs at the end of every non-null parse, after all URL fields above are
				// assigned. It passes SettingHelper values rather than this class's fields.
				AndroidInterface.Instance.SetHostLink(SettingHelper.SERVER_URL, SettingHelper.S3_RESOUCE_URL);
			}
		}
		/// <summary>
		/// Returns the same stored text as Serialize.
		/// </summary>
		public static string RawData()
		{
			return _rawData;
		}
		public static long DeltaTimeLimit()
		{
			return _deltaTimeLimit;
		}
		public static List<SDKConfig> SDKSettings()
		{
			return _sdkSettings;
		}
		public static long MasterVersion()
		{
			return _masterVersion;
		}
		public static bool WriteSQLiteAsync()
		{
			return _writeSQLiteAsync;
		}
		public static long ServerTime()
		{
			return _serverTime;
		}
		public static long ResourceVersion()
		{
			return _resourceVersion;
		}
		public static bool IsApplyApp()
		{
			return _isApplyApp;
		}
		public static bool IsAlpha()
		{
			return _isAlpha;
		}
		public static int DownloadThread()
		{
			return _downloadThread;
		}
		public static int OptimizeCheckRestore()
		{
			return _optimizeCheckRestore;
		}
		public static bool SearchRoomRealTime()
		{
			return _searchRoomRealTime;
		}
		public static bool IsCheckLockStage
		{
			get { return _isCheckLockStage; }
		}
		public static bool CheckPendingPackageBeforeBuy
		{
			get { return _checkPendingPackageBeforeBuy; }
		}
		public static int GameSettingVersion()
		{
			return _GameSettingVersion;
		}
		public static bool AsyncLoadResource()
		{
			return _asyncLoadResource;
		}
		public static int VSyncCount()
		{
			return _vsync_count;
		}
		public static float APITimeout()
		{
			return _apiTimeout;
		}
		public static float LocalFileTimeout()
		{
			return _localFileTimeout;
		}
		public static string LineScheme()
		{
			return _lineScheme;
		}
		public static string LineURL()
		{
			return _lineUrl;
		}
		public static string LinePackageAndroid()
		{
			return _linePackageAndroid;
		}
        public static string GooglePlayURL()
        {
            return _googlePlayUrl;
        }
        public static string AppleStoreURL()
        {
            return _appleStoreUrl;
        }
        public static bool IsVariationDataProcess()
		{
			return _isVariationDataProcess;
		}
		public static int MaxSyncPendingLogic()
		{
			return _maxSyncPendingLogic;
		}
		public static bool IsBackupInStartGame()
		{
			return _isBackupInStartGame;
		}
		public static float ApiBackupTimeout()
		{
			return _apiBackupTimeout;
		}
		public static bool IsForceBackupAllData()
		{
			return _isForceBackupAllData;
		}
		public static bool IsShowBackupData()
		{
			return _isShowBackupData;
		}
		public static int MinFreeSpaceRequirement()
		{
			return _minFreeSpaceRequirement;
		}
		public static int MinFreeSpaceForUpdate()
		{
			return _minFreeSpaceForUpdate;
		}
		public static int CriticalFreeSpaceRequest()
		{
			return _criticalFreeSpaceRequest;
		}
		public static int MaxWorkerThread()
		{
			return _maxWorkerThread;
		}
		public static int MaxCompletePortThread()
		{
			return _maxCompletePortThread;
		}
		public static float TimeForSyncBattle()
		{
			return _timeForSyncBattle;
		}
		public static int GameTimeout()
		{
			return _gameTimeout;
		}
		public static string ServerUrl()
		{
			return _serverUrl;
		}
		public static string ActionLogUrl()
		{
			return _actionLogUrl;
		}
		public static string S3ResourceUrl()
		{
			return _s3ResourceUrl;
		}
		public static string BackupResourceUrl()
		{
			return _backupResourceUrl;
		}
		public static string WSRentalUrl()
		{
			return _wsRentalUrl;
		}
		public static string WSGuildUrl()
		{
			return _wsGuildUrl;
		}
		public static string WSConnectionUrl()
		{
			return _wsConnectionUrl;
		}
		public static string GameOfficialUrl()
		{
			return _gameOfficialUrl;
		}
		public static string WikiUrl()
		{
			return _wikiUrl;
		}
		public static string HowToPlayUrl()
		{
			return _howToPlayUrl;
		}
		public static int numberDaysNotLoginToBecomeComebackUser()
		{
			return _number_days_not_login_to_become_comeback_user;
		}
		public static string Text_local_push_comeback_user()
		{
			return _text_local_push_comeback_user;
		}
		public static bool IsAPIGuildSocket()
		{
			return _isAPIGuildWS;
		}
		public static bool IsChatInBattle()
		{
			return _isChatInBattle;
		}
		public static bool IsCantForceHideMenuBattle()
		{
			return _isCantForceHideMenuBattle;
		}
		public static bool IsShowIntroGame()
		{
			return _isShowIntroGame;
		}
		public static bool IsLogBattleAsyn()
		{
			return _isLogBattleAsyn;
		}
		public static bool IsEndBattleMultiAsyn()
		{
			return _isEndBattleMultiAsyn;
		}
		public static int NumberDestroyDependenceResourceOneFrame()
		{
			return _numberDestroyDependenceResourceOneFrame;
		}
		public static bool IsNotifyInBattle()
		{
			return _isNotifyInBattle;
		}
		public static bool IsUseImproveCodeBattleCritical()
		{
			return _isUseImproveCodeBattleCritical;
		}
		public static bool IsUseImproveCodeBattleCriticalShowReport()
		{
			return _isUseImproveCodeBattleCriticalShowReport;
		}
		public static bool IsShowCollectionReward()
		{
			return _isShowCollectionReward;
		}
		public static int BatteryAlert()
		{
			return _batteryAlert;
		}
		public static int RamWarningLow()
		{
			return _ramWarningLow;
		}
		public static int RamWarningMedium()
		{
			return _ramWarningMedium;
		}
		public static int RamWarningHeight()
		{
			return _ramWarningHeight;
		}
		public static bool IsCheckCacheHeroChallenge
		{
			get { return _isCheckCacheHeroChallenge; }
		}
		public static bool IsDownloadAll()
		{
			return _isDownloadAll;
		}

		/// <summary>
		/// One sdk_settings entry: an SDK type name and an active flag. The constructor, ParseList,
		/// ToDict and ToList all use the keys sdk_type and active, so a list written by ToList
		/// parses back to the same values.
		/// </summary>
		public class SDKConfig
		{
			public SDKConfig(Dictionary<string, object> data)
			{
				// With null data both properties keep their defaults: SDKType null and Active
				// false.
				if (data != null)
				{
					SDKType = JsonParser.GetString(data, "sdk_type", string.Empty);
					Active = JsonParser.GetBool(data, "active", false);
				}
			}

			public string SDKType { get; private set; }

			public bool Active { get; private set; }

			public static List<SDKConfig> ParseList(List<object> list)
			{
				var result = new List<SDKConfig>();
				// A null input gives an empty list, never null.
				if (list == null)
					return result;

				foreach (object item in list)
				{
					// The cast throws InvalidCastException for an element that is not a
					// string-keyed dictionary, and that ends the whole parse. A null element
					// passes the cast and yields an entry with a null SDKType and Active false.
					var dict = (Dictionary<string, object>)item;
					result.Add(new SDKConfig(dict));
				}
				return result;
			}

			public Dictionary<string, object> ToDict()
			{
				return new Dictionary<string, object>
				{
					{ "sdk_type", SDKType },
					{ "active", Active }
				};
			}

			/// <summary>
			/// The list must not be null; each entry becomes a new dictionary, kept in input order.
			/// </summary>
			public static List<object> ToList(List<SDKConfig> list)
			{
				var result = new List<object>();
				foreach (SDKConfig config in list)
					result.Add(config.ToDict());
				return result;
			}
		}
	}
}
