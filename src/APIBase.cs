/*
 * Base for server calls, where subclasses supply the URL, headers, retry and GUI flags, and the
 * PreProcess step. Request() stamps Body with a fresh api_id, serializes it and may encrypt it,
 * then attaches an HTTP or WebSocket APIRequest component to a persistent GameObject. It then
 * builds a transport closure chosen by apiType and stores it so retries can replay it. On success
 * the reply is decrypted and parsed, and its status and api_id are checked through SceneManager
 * before PreProcess and OnComplete run. On failure, retries are counted and the closure is either
 * replayed or the error is reported to OnErrorGUI. Finished requests call DestroyWhenDone, and the
 * status of each call is mirrored into APIRequest's shared statics.
 */
using System;
using System.Collections.Generic;
using MiniJSON;


public abstract class APIBase<TData>
{
	/// <summary>
	/// GetUrlWS cuts the URL at this marker to get the path sent over WebSocket.
	/// </summary>
	private const string PREFIX_API_URL = "/api/";
	/// <summary>
	/// Compared after countRetry is incremented, so at most one automatic resend happens per round.
	/// </summary>
	private const int MAX_RETRY = 2;

	public enum API_TYPE {
		API_TYPE_GET,
		API_TYPE_POST_JSON,
		API_TYPE_UPLOAD_FILE,
		API_TYPE_DOWNLOAD_FILE
	};
	
	public enum API_GROUP_TYPE {
		API_NORMAL,
		API_GUILD
	}

	private int _statusCode;

	private APIRequest apiRequest;

	private UnityEngine.GameObject apiObj;

	/// <summary>
	/// Only OnOKRetry resets this counter; calling Request again does not.
	/// </summary>
	private int countRetry;

	/// <summary>
	/// Holds the closure built by the latest Request. Retries, OnResume and OnOKRetry replay it, so
	/// it is null until Request has run.
	/// </summary>
	private Action request_holder;
	
	/// <summary>
	/// Chosen once in the constructor and never reassigned, so one object always uses a single
	/// transport.
	/// </summary>
	private APIRequest.API_PROTOCOL_TYPE fixProtocol;

	private bool isUseSocket;

	public abstract bool IsRetry ();
	
	public abstract bool IsGUI ();
	
	public abstract string GetUrl ();

	public abstract Dictionary<string, string> GetHeader();

	public abstract TData PreProcess (Dictionary<string, object> data);

	public APIBase ()
	{
		apiType = API_TYPE.API_TYPE_POST_JSON;
		Body = new Dictionary<string, object>();
		// apiType must be set before this line because IsUseGuildSW checks it. A subclass
		// constructor runs afterwards, so changing apiType there does not change the protocol
		// picked here.
		fixProtocol = IsUseGuildSW()? APIRequest.API_PROTOCOL_TYPE.WEBSOCKET : APIRequest.API_PROTOCOL_TYPE.HTTP;
	}

	protected API_TYPE apiType { get; set; }

	/// <summary>
	/// Only subclasses that override this with API_GUILD can be routed over WebSocket.
	/// </summary>
	protected virtual API_GROUP_TYPE apiGroupType { get { return API_GROUP_TYPE.API_NORMAL; } }

	public int StatusCode {
		get {
			return _statusCode;
		}
		private set {
			this._statusCode = value;
			// Also copies the code into APIRequest's statics, which IsUseGuildSW reads to drop
			// back to HTTP after a failed WebSocket call.
			APIRequest.LastStatusCode = value;
			// Falls back to HTTP when no transport component exists yet.
			APIRequest.LastProtocol = apiRequest != null? apiRequest.APIProtocol : APIRequest.API_PROTOCOL_TYPE.HTTP;
		}
	}

	public string ServerMsg{ get; private set;}
	public string RedirectScreen{ get; private set;}
	public string RedirectParam{ get; private set;}

	public Action<TData> OnComplete { get; set; }
	
	public Action<APIBase<TData>, string> OnErrorGUI { get; set; }
	
	public Action OnResume { get; private set; }
	
	public Dictionary<string, object> Body { get; set; }
	
	/// <summary>
	/// Used only by API_TYPE_DOWNLOAD_FILE. The default returns default(TData), so download
	/// subclasses override it.
	/// </summary>
	public virtual TData PreProcessData(byte[] data)
	{
		return default(TData);
	}

	public virtual bool IsEncrypt()
	{
		return SecurityService.IsCipher;
	}

	public virtual bool AddApiID()
	{
		return true;
	}
	
	public byte[] fileData { get; set; }
	
	public string fileName { get; set; }

	/// <summary>
	/// APIBackupData overrides this. The value reaches APIRequest.TimeOut in InitHTTP.
	/// </summary>
	public virtual float GetTimeOut()
	{
		return AppData.GameSetting.APITimeout();
	}

	public void Request()
	{
		InitHTTP ();

		var url = GetUrl ();
		var headers = GetHeader ();
		var body = string.Empty;
		
		string api_id = null;
		if (AddApiID())
		{
			// A new id is made for each Request call. Remove comes before Add because
			// Dictionary.Add throws on an existing key, which happens when the same object's
			// Request runs again.
			api_id = GuidService.GetGUID();
			if (Body.ContainsKey("api_id"))
			{
				Body.Remove("api_id");
			}
			Body.Add("api_id", api_id);
		}
		
		var rawData = Json.Serialize(Body);

		Logger.Log(url + "->" + rawData);

		// The encrypted text is computed once here, so replays of the closure resend the same body
		// and api_id.
		if (IsEncrypt())
		{
			body = SecurityService.EncryptStringToBase64(rawData);
		}
		else
		{
			body = rawData;
		}

		// Exposed so outside code can resend after an interruption, but only if the subclass
		// allows retries.
		OnResume = () => 
		{
			if (IsRetry ()) {
				request_holder ();
			}
		};
		
		Action<Error, string> errorCallback = (errorAPI, errorString) => {

			Logger.LogAPIError(url, ((int)errorAPI) + "(" + errorAPI + "):" + errorString);

			// When the scene manager claims the code, the request is torn down without counting a
			// retry or calling OnErrorGUI.
			if (SceneManager.Instance.HandleErrorCode ((int)errorAPI, null, errorString)) {
				DestroyWhenDone ();
			} else {
		
				// Trace with MAX_RETRY 2: the first failure sets countRetry to 1 and may resend. A
				// second failure sets it to 2 and is reported.
				countRetry ++;
				if (countRetry >= MAX_RETRY) {
					if (IsGUI () && OnErrorGUI != null) {
						StatusCode = (int)errorAPI;
						OnErrorGUI.Invoke(this, errorAPI.ToString());
						DestroyWhenDone ();
					}
				} else if (((errorAPI == Error.CONNECTION) || (errorAPI == Error.TIME_OUT)) && IsRetry ()) {
					request_holder ();
				} else if (errorAPI == Error.ERROR_PROCESSING) {
					request_holder ();
				} else {
					if (IsGUI () && OnErrorGUI != null) {
						StatusCode = (int)errorAPI;
						OnErrorGUI.Invoke(this, errorAPI.ToString());
					}
					DestroyWhenDone ();
				}
			}
		};
		
		var successCallback = new Action<string>((content) => 
		{
			if (IsEncrypt())
			{
				content = SecurityService.DecryptStringFromBase64(content);

				Logger.Log("Decrypt API: " + content);
			}

			// A reply that is not a JSON object, such as an array or plain text, gives null here.
			var dict = Json.Deserialize(content) as Dictionary<string, object>;
			
			if (dict == null)
			{
				if (OnErrorGUI != null) {
					OnErrorGUI.Invoke(this, "data not Json");
				}
				DestroyWhenDone ();
				return;
			}
			
			// IsAPIError treats 0 and any 2xx as success, so only a positive non-2xx status takes
			// the error branch.
			StatusCode = JsonParser.GetInt (dict, "status");
			
			if (!IsAPIError ())
			{
				SceneManager.Instance.MaintenanceNeedShow = null;

				var body =  JsonParser.GetDict (dict, "body");
				// HandleResponse receives the body together with this call's api_id. A false
				// result is reported as an api_id error, and OnComplete is skipped.
				var isValid = SceneManager.Instance.HandleResponse(body, api_id);
				
				if (isValid)
				{
					// PreProcess gets the whole reply, not just body, so each subclass decides
					// which part OnComplete sees.
					TData preProcessData = PreProcess(dict);
				
					if (OnComplete != null)
					{
						OnComplete (preProcessData);
					}
				}
				else
				{
					if (OnErrorGUI != null) {
						OnErrorGUI.Invoke(this, "api_id error");
					}
				}
			}
			else
			{
				if (!SceneManager.Instance.HandleErrorCode (StatusCode, dict)) {
					// These are filled only when the scene manager did not handle the status, so
					// OnErrorGUI can read them from the passed object.
					ServerMsg = JsonParser.GetString (dict, "server_msg");
					RedirectScreen = JsonParser.GetString (dict, "redirect_screen");
					RedirectParam = JsonParser.GetString (dict, "redirect_param");
				
					// If IsUnHandleError returns true, the message is left to the callback handed
					// to it and the method returns early, so the direct report below does not also
					// run.
					if (SceneManager.Instance.IsUnHandleError (StatusCode, dict, (callBack)=> 
				                                          {
							
						if (OnErrorGUI != null) {
							var message = JsonParser.GetString (dict, "message");
							OnErrorGUI.Invoke (this, message);
						}
				})) {
						DestroyWhenDone ();	
						return;
					}

					if (OnErrorGUI != null) {
						var message = JsonParser.GetString (dict, "message");
						OnErrorGUI.Invoke (this, message);
					}
				}
			}
			
			DestroyWhenDone ();
		});

		Action request;

		// Picks the transport closure by apiType. It captures url and headers, so each replay goes
		// to the same endpoint.
		if (apiType == API_TYPE.API_TYPE_UPLOAD_FILE)
		{
			request = () => {
				apiRequest.StartCoroutine (apiRequest.WWWPOSTFile (url, fileName, fileData, Body, headers, successCallback, errorCallback));
			};
			
		} else if (apiType == API_TYPE.API_TYPE_DOWNLOAD_FILE) {
			
			// Download replies skip decryption, JSON parsing and status checks. The raw bytes go
			// to PreProcessData, and null is reported as a download failure.
			Action<byte[]> successDownload = (data) => 
			{
				if (data != null)
				{
					var preProcessData = PreProcessData(data);
					
					if (OnComplete != null)
					{
						OnComplete (preProcessData);
					}
				}
				else
				{
					if (OnErrorGUI != null) {
						OnErrorGUI.Invoke(this, "Download fail!");
					}
				}
				DestroyWhenDone ();
			};
			
			request = () => {
				apiRequest.StartCoroutine(apiRequest.WWWPOSTDownload(url, null, headers, successDownload, errorCallback));
			};

		} else if (apiType == API_TYPE.API_TYPE_POST_JSON) {

			request = () => {
				PostRequest(url, body, headers, successCallback, errorCallback);
			};
			
		} else {

			// Any other apiType, that is API_TYPE_GET, sends a plain GET without the headers or
			// Body.
			request = () => {
				apiRequest.StartCoroutine(apiRequest.WWWGET(url, successCallback, errorCallback));
			};
		}

		request_holder = request;

		request_holder();
	}

	private void InitHTTP()
	{
		apiObj = new UnityEngine.GameObject ();
		apiObj.name = "API-" + GetType ().Name;
		// Keeps the request alive across scene loads so a scene change does not cut it off
		// mid-flight.
		UnityEngine.Object.DontDestroyOnLoad (apiObj);

		// The transport component is created once per object according to fixProtocol; later
		// Request calls reuse it.
		if (apiRequest == null)
		{
			if (fixProtocol == APIRequest.API_PROTOCOL_TYPE.HTTP)
			{
				apiRequest = apiObj.AddComponent<HTTPRequest>();
			}
			else
			{
				apiRequest = apiObj.AddComponent<WSRequest>();
			}
		}

		// The setter ignores 0 or less, so the component then falls back to the general API
		// timeout.
		apiRequest.TimeOut = GetTimeOut ();
	}
	
	private void PostRequest(string url, string body, Dictionary<string, string> headers, Action<string> successCallback, Action<Error, string> errorCallback)
	{
		string fixUrl;
		// HTTP sends the full URL, while WebSocket sends only the path from GetUrlWS. The protocol
		// is stored so the StatusCode setter can record it.
		if (fixProtocol == APIRequest.API_PROTOCOL_TYPE.HTTP)
		{
			fixUrl = url;
			apiRequest.APIProtocol = APIRequest.API_PROTOCOL_TYPE.HTTP;
		}
		else
		{
			fixUrl = GetUrlWS();
			apiRequest.APIProtocol = APIRequest.API_PROTOCOL_TYPE.WEBSOCKET;
		}

		apiRequest.StartCoroutine(apiRequest.WWWPOST(fixUrl, body, headers, successCallback, errorCallback));
	}
	
	protected virtual bool IsUseGuildSW()
	{
		// Each condition must hold for WebSocket to be used. The last one forces HTTP when the
		// most recent WebSocket call ended with status 400 or higher.
		return apiGroupType == API_GROUP_TYPE.API_GUILD  // 警団のみ
			&& apiType == API_TYPE.API_TYPE_POST_JSON  // JSONのみ
			&& AppData.GameSetting.IsAPIGuildSocket()  // アプリ設定のON/OFF
			&& SceneManager.Instance.LoadedLevelName() == RealSceneDefine.MY_PAGE  // マイページからだけは特別にOK
			&& MultiGuildService._Instance.isReadyToSend() // 警団通信できる状況か
			&& !(APIRequest.LastProtocol == APIRequest.API_PROTOCOL_TYPE.WEBSOCKET && APIRequest.LastStatusCode >= 400)
			;  
	}

	public string GetUrlWS()
	{
		// Keeps the URL from "/api/" onward, so the server URL plus "/api/arena/start_battle"
		// becomes "/api/arena/start_battle". A URL without "/api/" makes IndexOf return -1 and
		// Substring throw.
		return GetUrl().Substring(GetUrl().IndexOf(PREFIX_API_URL));
	}

	public void OnOKRetry(params object[] args)
	{
		// Resetting the counter gives the resend a full retry round again. The args are ignored,
		// and Request must have run first so request_holder is set.
		countRetry = 0;
		request_holder ();
	}
	
	public void OnCalcelRetry(params object[] args)
	{
		DestroyWhenDone ();
	}
	
	public void DestroyWhenDone()
	{
		// Only sets a flag; the GameObject is removed on its next Update.
		if (apiRequest != null) {
			apiRequest.DestroyWhenDone ();
		}
	}
	
	public bool IsAPIError()
	{
		// Example: 200 / 100 = 2 is success, while 404 gives 4 and counts as an error. A code of 0
		// or below never counts as an error.
		if (StatusCode > 0 && (StatusCode / 100) != 2)
		{
			return true;
		}
		return false;
	}

}
