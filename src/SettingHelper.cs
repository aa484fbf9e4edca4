/*
 * Builds server, web and websocket addresses by filling path templates with base hosts. The
 * properties read these hosts from AppData.GameSetting on each access, so a changed setting takes
 * effect on the next call. Most endpoints use SERVER_URL; action logs, resource files, help pages
 * and the campaign page use their own hosts. Websocket hosts get a query template appended, which
 * is then filled with the session token and a nickname. A PlayerPrefs flag also records whether
 * first play has been passed.
 */
using MiniJSON;
using UnityEngine;

public class SettingHelper
{
    public const string DEFAULT_SERVER_URL = "https://api.game.example";
    public const string DEFAULT_ACTION_LOG_URL = "https://log.game.example";
    public const string DEFAULT_S3_RESOUCE_URL = "https://s3.game.example";
    public const string DEFAULT_BACKUP_RESOUCE_URL = "https://game.example";
    public const string DEFAULT_WS_RENTAL_URL = "wss://ws.game.example/ws/protobuf/rental";
    public const string DEFAULT_WS_CONNECTION_URL = "wss://ws.game.example/ws/protobuf";
    public const string DEFAULT_WS_GUILD_URL = "wss://ws.game.example/ws/guild";
    public const string DEFAULT_GAME_OFFICIAL_URL = "http://game.example";
    public const string DEFAULT_WIKI_URL = "http://game.example/wiki";
    public static string SERVER_URL
    {
        // Read on every access and never stored in this class, so each formatting method sees the
        // current setting.
        get { return AppData.GameSetting.ServerUrl(); }
    }

    public static string ACTION_LOG_URL
    {
        get { return AppData.GameSetting.ActionLogUrl(); }
    }

    public static string S3_RESOUCE_URL
    {
        get { return AppData.GameSetting.S3ResourceUrl(); }
    }

    public static string BACKUP_RESOUCE_URL
    {
        get { return AppData.GameSetting.BackupResourceUrl(); }
    }

    public static string WS_RENTAL_URL
    {
        // The value still contains {0} and {1} from WEB_SOCKET_PARAM, so it is incomplete until
        // string.Format fills them, as GetRentalWSURL does.
        get { return AppData.GameSetting.WSRentalUrl() + WEB_SOCKET_PARAM; }
    }

    public static string WS_CONNECTION_URL {
        get { return AppData.GameSetting.WSConnectionUrl() + WEB_SOCKET_PARAM; }
    }

    public static string WS_Guild_URL {
        get { return AppData.GameSetting.WSGuildUrl() + WEB_SOCKET_PARAM; }
    }

    public static string GAME_OFFICIAL_URL {
        get { return AppData.GameSetting.GameOfficialUrl(); }
    }

    public static string WIKI_URL {
        get { return AppData.GameSetting.WikiUrl(); }
    }

    public static string DomainUrl()
    {
        // Gives the same base host as SERVER_URL, with no path added.
        return SERVER_URL;
    }

    public const string CHECK_STATUS = "{0}/api/system/checkstatus";

    public const string SETTING_API_SERVER = "{0}/api/system/startup";
    public const string REGISTER_API = "{0}/api/user/register";
    public const string CHANGE_NICKNAME_API = "{0}/api/user/change_nickname";
    public static string CheckStatus()
    {
        // These methods each fill one {0}-path template with the current SERVER_URL; for a host H,
        // this gives H/api/system/checkstatus.
        return string.Format(CHECK_STATUS, SERVER_URL);
    }

    public static string StartupApi()
    {
        return string.Format(SETTING_API_SERVER, SERVER_URL);
    }

    public static string RegisterApi()
    {
        return string.Format(REGISTER_API, SERVER_URL);
    }

    public static string ChangeNicknameApi()
    {
        return string.Format(CHANGE_NICKNAME_API, SERVER_URL);
    }

    public const string UPLOAD_DATA_API = "{0}/api/data/sync_user_data";
    public const string LOGIN_API = "{0}/api/user/login";
    public const string GET_USER_DATA = "{0}/api/data/verify_user_data";
    public const string ADDTOKEN_API = "{0}/api/system/addtoken";
    public const string DOWNLOAD_USERDATA_API = "{0}/api/data/download_user_data";
    public const string BACKUP_DATA_API = "{0}/api/data/backup_data";
    public const string MASTERDATA_SERVER = "{0}/api/data/sync_masterdata";
    public const string RESOURCE_SERVER = "{0}/api/data/sync_resource";
    public const string RESOURCE_FILE_SERVER = "{0}/resource/{1}";
    public const string RESOURCE_FILE_SERVER_RESIZE = "{0}/resource_resize/{1}";
    public const string SYNC_SERVER_DATA = "{0}/api/data/sync_server_data";
    public const string SYNC_RENTAL_DATA = "{0}/api/data/syn_rental_data";
    public const string UPLOAD_ACTION_LOG_API = "{0}/api/data/sync_action_data";
    public const string PUSHONCLICK_API = "{0}/api/push/getinfo";
    public const string SESSION_KEY = "{0}/api/system/session_key";
    public const string LOG_API_ERROR = "{0}/api/log/retry";
    public const string VERIFY_PURCHASE = "{0}/api/purchase/verifypurchaseadr";
    public const string GET_SERVER_TIME = "{0}/api/system/time";
    public const string GET_MULTI_SEARCH_ROOM = "{0}/api/multi/searchroom";
    public const string INVITATION = "{0}/web/verify_invitation";

    public static string UploadDataApi()
    {
        return string.Format(UPLOAD_DATA_API, SERVER_URL);
    }

    public static string UploadActionLogApi()
    {
        // Unlike its neighbours, this one uses ACTION_LOG_URL, a host separate from SERVER_URL.
        return string.Format(UPLOAD_ACTION_LOG_API, ACTION_LOG_URL);
    }

    public static string LoginApi()
    {
        return string.Format(LOGIN_API, SERVER_URL);
    }

    public static string GetUserData()
    {
        return string.Format(GET_USER_DATA, SERVER_URL);
    }

    public static string AddTokenApi()
    {
        return string.Format(ADDTOKEN_API, SERVER_URL);
    }

    public static string PushOnClickApi()
    {
        return string.Format(PUSHONCLICK_API, SERVER_URL);
    }

    ///  user db
    public const string UPLOAD_USER_DB = "{0}/api/data/backup_account";

    /// <summary>
    /// DownloadUserDB formats DOWNLOAD_USERDATA_API, whose path is identical to this one, so both
    /// give the same address.
    /// </summary>
    public const string DOWNLOAD_USER_DB = "{0}/api/data/download_user_data";

    public const string VALIDATE_USER_DB = "{0}/api/data/check_restore_status";

    public const string VERIFY_RESTORED = "{0}/api/data/restore_account";

    public static string UploadUserDB()
    {
        return string.Format(UPLOAD_USER_DB, SERVER_URL);
    }
    public static string DownloadUserDB()
    {
        return string.Format(DOWNLOAD_USERDATA_API, SERVER_URL);
    }
    public static string ValidateBackup()
    {
        return string.Format(VALIDATE_USER_DB, SERVER_URL);
    }

    public static string VerifyRestored()
    {
        return string.Format(VERIFY_RESTORED, SERVER_URL);
    }
    public static string GetSessionKeyApi()
    {
        return string.Format(SESSION_KEY, SERVER_URL);
    }

    public static string DownloadUserDataApi()
    {
        return string.Format(DOWNLOAD_USERDATA_API, SERVER_URL);
    }

    public static string BackupDataApi()
    {
        return string.Format(BACKUP_DATA_API, SERVER_URL);
    }

    public static string FetchMasterDataApi()
    {
        return string.Format(MASTERDATA_SERVER, SERVER_URL);
    }

    public static string FetchResourceDataApi()
    {
        return string.Format(RESOURCE_SERVER, SERVER_URL);
    }

    public static string LogRequestErrorApi()
    {
        return string.Format(LOG_API_ERROR, SERVER_URL);
    }

    public static string DownloadResourceServer(string url){
		// Picks the full-size or resized resource folder by device memory. For url img/a.png on S3
		// host H, this gives H/resource/img/a.png when memory is OK and
		// H/resource_resize/img/a.png otherwise.
		if (DeviceHelper.IsDeviceMemoryOK ()) {
			return string.Format (RESOURCE_FILE_SERVER, S3_RESOUCE_URL, url);
		} else {
			return string.Format (RESOURCE_FILE_SERVER_RESIZE, S3_RESOUCE_URL, url);
		}
    }

    public static string DownloadResourceBackupServer(string url)
    {
        // Same choice as DownloadResourceServer, giving the same path shape on the backup host.
        if (DeviceHelper.IsDeviceMemoryOK()) {
            return string.Format (RESOURCE_FILE_SERVER, BACKUP_RESOUCE_URL, url);
        } else {
            return string.Format (RESOURCE_FILE_SERVER_RESIZE, BACKUP_RESOUCE_URL, url);
        }
    }

    public static string SyncServerData()
    {
        return string.Format(SYNC_SERVER_DATA, SERVER_URL);
    }

    public static string SyncRentalData()
    {
        return string.Format(SYNC_RENTAL_DATA, SERVER_URL);
    }

    public static string InvitationApi()
    {
        return string.Format(INVITATION, SERVER_URL);
    }

    public static string VerifyPurchaseApi()
    {
        return string.Format(VERIFY_PURCHASE, SERVER_URL);
    }

    public static string GetServerTimeApi()
    {
        return string.Format(GET_SERVER_TIME, SERVER_URL);
    }

    public static string GetMultiSearchRoomApi()
    {
        return string.Format(GET_MULTI_SEARCH_ROOM, SERVER_URL);
    }

    public static string DownloadMasterDB()
    {
        // No separator is added, so whatever goes between host and file path must be part of
        // DbFilePath's value.
        return string.Format("{0}{1}", SERVER_URL, AppData.GameSetting.DbFilePath());
    }

    public static string GetUrlWiki()
    {
        // Returns the configured wiki address unchanged, with no path or parameters added.
        return WIKI_URL;
    }

    public const string GET_LAST_UPDATE = "{0}/api/userinfo/get_last_update";
    public static string GetLastUpdateApi()
    {
        return string.Format(GET_LAST_UPDATE, SERVER_URL);
    }

    public const string CRM_GET_EVENT_API = "{0}/api/crm_event/get_event";
    public static string GetCRMGetEventApi()
    {
        return string.Format(CRM_GET_EVENT_API, SERVER_URL);
    }

    public const string CRM_JOIN_EVENT_API = "{0}/api/crm_event/join_event";
    public static string GetCRMJoinEventApi()
    {
        return string.Format(CRM_JOIN_EVENT_API, SERVER_URL);
    }

    public const string CRM_UPDATE_EVENT_API = "{0}/api/crm_event/update_collabo";
    public static string GetCRMEUpdatEventApi()
    {
        return string.Format(CRM_UPDATE_EVENT_API, SERVER_URL);
    }

    public const string CHECK_RESTORE_API = "{0}/api/data/check_restore";
    public static string CheckRestoreApi()
    {
        return string.Format(CHECK_RESTORE_API, SERVER_URL);
    }
    #region Web Url
    public const string HELP_WEB = "{0}/help?customer_id={1}";
    public static string GetHelpWebUrl(string customerId)
    {
        // Uses the official site host instead of SERVER_URL and puts customerId into the query
        // string as given.
        return string.Format(HELP_WEB, GAME_OFFICIAL_URL, customerId);
    }

    public const string INVITE_FRIEND = "{0}/web/campaign/inputinvitefriend?{1}";

    public static string GetInviteFriendWebURL()
    {
        // WebParam supplies the whole query after the question mark: either the session token or
        // the device type.
        return string.Format(INVITE_FRIEND, SERVER_URL, WebParam());
    }

    public const string NOTE_FRIEND = "{0}/web/page?id={1}&{2}";
    public static string GetNoteFriendWebURL()
    {
        // Here WebParam comes after an ampersand, as the second query parameter after the page id
        // from GameDefine.NOTE_FRIEND.
        return string.Format(NOTE_FRIEND, SERVER_URL, GameDefine.NOTE_FRIEND, WebParam());
    }

    public const string CAMPAIGN_WEB = "{0}/?ss={1}";
    public static string GetCampaignWebURL()
    {
        // The token goes in directly, not through WebParam, so with no token the query ends as an
        // empty ss=.
        return string.Format(CAMPAIGN_WEB, GAME_OFFICIAL_URL, HeaderHelper.Token);
    }
    #endregion

    public const string INVITE_FRIEND_URL_MESSAGE = "http://game.example/r/9";

    /// <summary>
    /// Added to each websocket base host; {0} becomes the session token and {1} the nickname when
    /// the Get*WSURL methods format it. Example: base B, token t1 and nickname Ann give
    /// B/connect?token=t1&amp;user_name=Ann.
    /// </summary>
    public const string WEB_SOCKET_PARAM = "/connect?token={0}&user_name={1}";
    
    /// <summary>
    /// Websocket URL for Rental System.
    /// </summary>
    /// <param name="nickname">Nickname.</param>
    public static string GetRentalWSURL (string nickname)
    {
        // Format fills the placeholders that WS_RENTAL_URL got from WEB_SOCKET_PARAM;
        // HeaderHelper.Token is read at call time.
        return string.Format(WS_RENTAL_URL, HeaderHelper.Token, nickname);
    }

    public static string GetMultiWSURL (string nickname)
    {
        return string.Format(WS_CONNECTION_URL, HeaderHelper.Token, nickname);
    }

    public static string GetMultiGuildWSURL (string nickname)
    {
        // The guild socket gets the same token and nickname filling as the rental and multiplayer
        // sockets, on the guild host.
        return string.Format(WS_Guild_URL, HeaderHelper.Token, nickname);
    }

    #region for First Time play URL
    private const string PASS_FIRST_TIME = "PASS_FIRST_TIME";
    public static bool IsFirstTime()
    {
        // A missing key reads as 0, so a fresh install counts as first time until PassFirstTime
        // stores 1.
        return PlayerPrefs.GetInt(PASS_FIRST_TIME, 0) == 0;
    }

    public static void PassFirstTime()
    {
        // Once this is set, IsFirstTime returns false on later runs, since PlayerPrefs persists
        // between sessions.
        PlayerPrefs.SetInt(PASS_FIRST_TIME, 1);
    }
    #endregion

    public static string WebParam()
    {
        // A non-empty token wins and gives ss=token; otherwise the device type is used, so the
        // query always carries one of the two.
        if (!string.IsNullOrEmpty(HeaderHelper.Token)) {
            return string.Format("ss={0}", HeaderHelper.Token);
        }

        return string.Format("deviceType={0}", HeaderHelper.DeviceType());
    }
}
