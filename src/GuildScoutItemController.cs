/*
 * Controls one guild entry in a scout list and is bound through DataInstance. Setting the data
 * stores the guild, reads the concurrent-request limit from GuildConfig, and asks GuildService for
 * the user's current request count; join validation and dialog text compare these two numbers.
 * Buttons lead through confirm dialogs to join, cancel-request, deny-scout or guild-info calls.
 * Each server callback turns status codes into messages or scene switches and hides the loading
 * overlay the confirm handlers showed. CurUserGuild is the state every handler reads.
 */
using System.Collections.Generic;
using AppData;
using UnityEngine;
using UnityEngine.UI;


public class GuildScoutItemController : ModuleContext, IBinding
{
	public SceneListGuildScoutViewModel main;
	/// <summary>
	/// The limit on concurrent join requests. It is set from GuildConfig in the DataInstance
	/// setter, and stays 0 if the config is null.
	/// </summary>
	public int RequestSetting;

	/// <summary>
	/// Filled asynchronously by the SearchGuild callback. Until that returns, it holds its earlier
	/// value, starting at 0.
	/// </summary>
	public int UserRequestCount;
	public SceneGuildInfoViewModel GuildInfoView;
	private UserGuild _curUserGuild;

	/// <summary>
	/// Both the service and the config are fetched once, when the controller is constructed.
	/// </summary>
	private GuildService guildService = SF.Get<GuildService> ();
	private GuildConfig guildConfig = SF.Get<MasterAppSettingService>().GetConfig<GuildConfig>();


	public GuildScoutItemController()
	{
	}

	/// <summary>
	/// The setter casts its value to UserGuild, so a value of another type throws
	/// InvalidCastException. A null value is stored and skips the search.
	/// </summary>
	public object DataInstance {
		get{ return _curUserGuild;}
		set {
			CurUserGuild = (UserGuild)value;
			if (guildConfig != null) {
				RequestSetting = guildConfig.ApplyGuildConcurrentNum;
			}
			if (CurUserGuild != null) {
				// Searches by the guild's name and keeps only the request count from the result;
				// the guild list and request list are ignored.
				guildService.SearchGuild (CurUserGuild.Name, (List<UserGuild> lstGuild, int requestCount, List<string> listRequests) => {
					UserRequestCount = requestCount;
				}, OnGetSearchGuildFail);
			}
		}
	}

	public UserGuild CurUserGuild{
		get{ return _curUserGuild;}
		set{
			_curUserGuild = value;
			NotifyProperty ("CurUserGuild", _curUserGuild);
		}
	}

	/// <summary>
	/// A failed search shows the no-result message and hides the loading overlay.
	/// </summary>
	void OnGetSearchGuildFail(int statusCode, string message){
		SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_MESSAGE, null, " ", GameDefine.SEARCH_GUILD_NO_RESULT);
		SceneManager.Instance.HideLoading ();
	}
	public void OnClickGuildInfo(){
		if (CurUserGuild != null) {
			guildService.GetGuildInfo (CurUserGuild.GuildId, GetGuildSuccessCallBack, GetGuildErrorCallBack);
		}
	}

	public void OnClickDenyScout(){
		if (CurUserGuild != null) {
			SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_CONFIRM_CANCEL_DENY_SCOUT, DialogContext.CreateCallBacks (OnConfirmDenyGuild), CurUserGuild.Name +"\n" + GameDefine.GUILD_DENY_ONE_GUILD_SCOUT); 
		}
	}

	/// <summary>
	/// The passed guild is used only when none is bound yet, so a bound guild takes priority over
	/// the argument.
	/// </summary>
	public void OnClickApply(UserGuild guild){
		Debug.Log ("OnClickApply 1");
		if (CurUserGuild == null && guild != null) {
			CurUserGuild = guild;
		}
		// Auto-join guilds go straight to a confirm dialog. Other guilds pass the request-limit
		// check first.
		CheckCallAPIJoin (CurUserGuild, CurUserGuild.IsAutoJoin);

	}

	public void OnClickCancelApply(bool isGuildInfo = false){
		if (CurUserGuild != null) {
			SceneManager.Instance.ShowCustomDialog (
				ContextEnum.DIALOG_GUILD_CONFIRM, 
				DialogContext.CreateCallBacks (CallCancelApplyGuild),
				string.Format(GameDefine.CANCEL_JOIN_GUILD_REQUEST_CONFIRM_TITLE, CurUserGuild.Name),
				string.Empty,
				GameDefine.CANCEL_JOIN_GUILD_REQUEST_CONFIRM_YES,
				GameDefine.CANCEL_JOIN_GUILD_REQUEST_CONFIRM_NO
			);
		}
	}

	/// <summary>
	/// The loading overlay shown here is hidden by either the success or the failure callback.
	/// </summary>
	void CallCancelApplyGuild(params object[] args){
		SceneManager.Instance.ShowLoading (true, true);
		guildService.CancelRequestGuild (CurUserGuild.GuildId, CancelApplyGuildSuccess, CancelApplyGuildFail);
	}

	void CancelApplyGuildSuccess(){
		SceneManager.Instance.ShowMessageDialog (" ", GameDefine.CANCEL_JOIN_GUILD_REQUEST_SUCCESS, (args) => {
			SceneManager.Instance.SwitchState (ContextEnum.SCENE_LIST_GUILD_SCOUT);
		});
		SceneManager.Instance.HideLoading ();
	}

	/// <summary>
	/// Both already-joined codes report a successful join and move to guild top. Status 1023 is
	/// handled the same as a successful cancel, and any other code shows the API error.
	/// </summary>
	void CancelApplyGuildFail(int statusCode, string msg){
		if (statusCode == 1016 || statusCode == GameDefine.GUILD_ALREADY_JOIN) {
			SceneManager.Instance.ShowMessageDialog (" ", string.Format (GameDefine.NOTIFY_JOIN_GUILD_SUCCESS, CurUserGuild.Name), (args) => {
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_GUILD_TOP);
			});
		} else if (statusCode == 1023) {
			CancelApplyGuildSuccess ();
		} else {
			SceneManager.Instance.ShowApiError (statusCode);
		}
		SceneManager.Instance.HideLoading ();
	}

	/// <summary>
	/// The approval dialog shows the remaining request slots, RequestSetting - UserRequestCount: a
	/// limit of 3 with 1 request shows 2. isErrorCall only changes the title, to the
	/// guild-changed-to-approval text. Both branches confirm through CallApplyGuild.
	/// </summary>
	void CheckCallAPIJoin (UserGuild uGuild, bool isAutoJoin, bool isErrorCall = false) {
		Debug.Log ("CheckCallAPIJoin 2");
		string guildName = uGuild.Name;
		if (isAutoJoin) {
			SceneManager.Instance.ShowCustomDialog (
				ContextEnum.DIALOG_GUILD_CONFIRM, 
				DialogContext.CreateCallBacks (CallApplyGuild),
				string.Format(GameDefine.JOIN_GUILD_IMMEDIATELY_CONFIRM_TITLE, guildName),
				GameDefine.JOIN_GUILD_IMMEDIATELY_CONFIRM_MSG,
				GameDefine.JOIN_IMMEDIATELY_CONFIRM_YES,
				GameDefine.JOIN_IMMEDIATELY_CONFIRM_NO
			);
		} else {
			// When validation fails, ApplyErrorCallBack shows the max-request message and no
			// confirm dialog appears.
			if (!ValidateJoinGuild()) {
				return;
			}

			// Falls back to 0 days when no GuildConfig is available.
			int autoCancelApplyDay = 0;
			if (guildConfig != null) {
				autoCancelApplyDay = guildConfig.AutoCancelApplyDay;
			}
			if (!isErrorCall) {
				SceneManager.Instance.ShowCustomDialog (
					ContextEnum.DIALOG_GUILD_CONFIRM, 
					DialogContext.CreateCallBacks (CallApplyGuild),
					string.Format(GameDefine.JOIN_GUILD_APPROVE_CONFIRM_TITLE, guildName, RequestSetting - UserRequestCount),
					string.Format(GameDefine.JOIN_GUILD_APPROVE_CONFIRM_MSG, autoCancelApplyDay),
					GameDefine.JOIN_GUILD_APPROVE_CONFIRM_YES,
					GameDefine.JOIN_GUILD_APPROVE_CONFIRM_NO
				);
			} else {
				SceneManager.Instance.ShowCustomDialog (
					ContextEnum.DIALOG_GUILD_CONFIRM, 
					DialogContext.CreateCallBacks (CallApplyGuild),
					string.Format(GameDefine.JOIN_GUILD_ERROR_GUILD_CHANGE_STATUS_TO_APPROVE, guildName, RequestSetting - UserRequestCount),
					string.Format(GameDefine.JOIN_GUILD_APPROVE_CONFIRM_MSG, autoCancelApplyDay),
					GameDefine.JOIN_GUILD_APPROVE_CONFIRM_YES,
					GameDefine.JOIN_GUILD_APPROVE_CONFIRM_NO
				);
			}
		}

	}

	bool ValidateJoinGuild(){
		// A count that has reached the limit blocks, so a count equal to the limit does not pass.
		if (UserRequestCount >= RequestSetting) {
			ApplyErrorCallBack (GameDefine.GUILD_USER_MAX_REQUEST, string.Empty);
			return false;
		}

		return true;
	}

	/// <summary>
	/// The shared confirm callback for both join dialogs. It passes the guild's IsAutoJoin flag so
	/// the server call matches the join mode.
	/// </summary>
	void CallApplyGuild(params object[] args){
		SceneManager.Instance.ShowLoading (true, true);
		guildService.JoinGuild (CurUserGuild.GuildId, CurUserGuild.IsAutoJoin, ApplySuccessCallBack, ApplyErrorCallBack);
	}

	/// <summary>
	/// An immediate join leads to guild top. A pending request, or a null returned guild, returns
	/// to the previous scene instead.
	/// </summary>
	void ApplySuccessCallBack(UserGuild userGuild, bool autoJoin){
		if (userGuild != null && autoJoin) {
			SceneManager.Instance.ShowMessageDialog (" ", string.Format (GameDefine.JOIN_GUILD_IMMEDIATELY_SUCCESS, userGuild.Name), (args) => {
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_GUILD_TOP);
			});
		} else {
			SceneManager.Instance.ShowMessageDialog (" ", string.Format (GameDefine.JOIN_GUILD_APPROVE_SUCCESS, CurUserGuild.Name), (args) => {
				SceneManager.Instance.SwitchBackState();
			});
		}
		SceneManager.Instance.HideLoading ();
	}

	/// <summary>
	/// Turns join status codes into messages, and any unlisted code is shown as a connection error.
	/// The full-member case reloads the attached guild-info view after the message is dismissed, if
	/// one is set.
	/// </summary>
	void ApplyErrorCallBack(int statusCode, string message){
		if (statusCode == GameDefine.GUILD_MAX_MEMBER) {
			SceneManager.Instance.ShowMessageDialog (string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_FULL_MEMBER, CurUserGuild.Name), (call) => {
				if( GuildInfoView != null ) {
					GuildInfoView.ReloadDataGuild();
				}
			});
		} else if (statusCode == GameDefine.GUILD_USER_MAX_REQUEST) {
			SceneManager.Instance.ShowMessageDialog (string.Empty, string.Format (GameDefine.JOIN_GUILD_ERROR_OVER_USER_MAX_REQUEST, CurUserGuild.Name));
		} else if (statusCode == 1016 || statusCode == GameDefine.GUILD_ALREADY_JOIN) {
			SceneManager.Instance.ShowMessageDialog (string.Empty, string.Format(GameDefine.JOIN_GUILD_ERROR_ALREADY_JOIN, CurUserGuild.Name), (args) => {
				SceneManager.Instance.SwitchState (ContextEnum.SCENE_GUILD_TOP);
			});
		} else if (statusCode == GameDefine.MEMBER_EXIST_REQUEST) {
			SceneManager.Instance.ShowMessageDialog (" ", string.Format (GameDefine.JOIN_GUILD_ERROR_ALREADY_JOIN, CurUserGuild.Name));
		} else if (statusCode == GameDefine.GUILD_NOT_EXISTS) {
			SceneManager.Instance.ShowMessageDialog (" ", string.Format (GameDefine.JOIN_GUILD_ERROR_NOT_EXIST_GUILD, CurUserGuild.Name));
		} else if (statusCode == GameDefine.GUILD_MAX_REQUEST) {
			SceneManager.Instance.ShowMessageDialog (string.Empty, string.Format (GameDefine.JOIN_GUILD_ERROR_OVER_GUILD_MAX_REQUEST, CurUserGuild.Name));
		} else if (statusCode == GameDefine.GUILD_CHANGE_STATUS_APPROVE) {
			SceneManager.Instance.ShowMessageDialog (string.Empty, string.Format (GameDefine.JOIN_GUILD_ERROR_GUILD_CHANGE_STATUS_TO_APPROVE, CurUserGuild.Name));
		} else if (statusCode == GameDefine.GUILD_CHANGE_STATUS_IMMEDIATELY) {
			SceneManager.Instance.ShowMessageDialog (string.Empty, string.Format (GameDefine.JOIN_GUILD_ERROR_GUILD_CHANGE_STATUS_TO_IMMEDIATELY, CurUserGuild.Name));
		} else if (statusCode == GameDefine.GUILD_LIMIT_USER_LEFT_GUILD){
			SceneManager.Instance.ShowCustomDialog (ContextEnum.DIALOG_MESSAGE_GUILD, null, GameDefine.JOIN_GUILD_ERROR_LIMIT_USER_LEFT_GUILD_TITLE, GameDefine.JOIN_GUILD_ERROR_LIMIT_USER_LEFT_GUILD_MSG);
		} else {
			SceneManager.Instance.ShowApiError ((int)Error.CONNECTION);
		}

		SceneManager.Instance.HideLoading ();
	}

	/// <summary>
	/// Opens the guild info scene, passing the guild, the apply flag and this controller as the
	/// last argument. A null guild does nothing.
	/// </summary>
	void GetGuildSuccessCallBack(UserGuild userGuild, bool isApply){
		if (userGuild != null) {
			SceneManager.Instance.SwitchState (ContextEnum.SCENE_GUILD_INFO, userGuild, isApply, null, this);
		}
	}

	/// <summary>
	/// Only the two not-exist codes show a message; other codes just hide the loading overlay.
	/// </summary>
	void GetGuildErrorCallBack(int statusCode, string message){
		if (statusCode == GameDefine.GUILD_INFO_ERROR_NOT_EXIST || statusCode == GameDefine.GUILD_NOT_EXISTS) {
			SceneManager.Instance.ShowMessageDialog (string.Empty, string.Format (GameDefine.JOIN_GUILD_ERROR_NOT_EXIST_GUILD, CurUserGuild.Name));
		}
		SceneManager.Instance.HideLoading ();
	}

	/// <summary>
	/// Wraps the single bound guild in a list for DenyScouts. Success reloads the parent list
	/// through main.LoadData.
	/// </summary>
	void OnConfirmDenyGuild (params object[] args) {
		List<UserGuild> lstDenySelectGuild = new List<UserGuild> ();
		lstDenySelectGuild.Add (CurUserGuild);
		guildService.DenyScouts (lstDenySelectGuild, OnDenySuccessCallback, OnDenyErrorCallback);
	}

	void OnDenySuccessCallback () {
		main.LoadData ();
	}

	void OnDenyErrorCallback (int errorCode, string message) {
		SceneManager.Instance.ShowApiError (errorCode);
		SceneManager.Instance.HideLoading ();
	}
}
