/*
 * Shows the player's incoming friend requests and lets them accept, reject or clear all of them.
 * BeforeShow asks the server for common user info on the pending request ids and sets isUpdateDone
 * when that finishes, or at once when there are none. IsReadyShow reports that flag, and the
 * coroutine started in PassParams waits on it before ResetScene builds the list. ResetScene keeps
 * only requests whose UserCommon is loaded. Tapping an item stores it in userFriend, which the
 * accept and remove callbacks of the pending-friend dialog then act on. Hiding the box clears the
 * IsNew mark on every listed request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using AppData;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;

public class PendingRequestBoxController : SceneContext
{
	private UserFriendService userFriendService = SF.Get<UserFriendService>();
	private UserInfoCommonService userInfoCommonService = SF.Get<UserInfoCommonService>();
	
	public ObservableCollection<UserFriend> UserFriendList = new ObservableCollection<UserFriend>();
	
	[SerializeField] bool	_isActiveMainBox = false;
	
	public bool IsActiveMainBox {
		get {
			return _isActiveMainBox;
		} set {
			_isActiveMainBox = value;
			NotifyProperty("IsActiveMainBox", value);
		}
	}
	
	[SerializeField] private UserFriend _userFriend;
	
	public UserFriend userFriend {
		get {
			return _userFriend;
		}
		set {
			_userFriend = value;
			NotifyProperty("userFriend", value);
		}
	}
	
	/// <summary>
	/// Count of listed requests, set by ResetScene and lowered by each single removal; it prefixes
	/// the delete-all confirmation text and triggers a rebuild when it reaches zero.
	/// </summary>
	private int tempNum = 0;
	private List<UserFriend> tempList = new List<UserFriend>();
	
	public string myGuildId = string.Empty;
	
	public override bool IsReadyShow 
	{
		get 
		{
			return isUpdateDone;
		}
	}
	
	private bool isUpdateDone = false;
	
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		StartCoroutine(DelayInitListFriend());
	}
	
	/// <summary>
	/// Checks isUpdateDone once per frame and builds the list only after it is true, so requests
	/// whose common info is still loading are not dropped by ResetScene's UserCommon filter.
	/// </summary>
	private IEnumerator DelayInitListFriend()
	{
		while(!isUpdateDone)
		{
			yield return new WaitForEndOfFrame();	
		}
		ResetScene();	
	}
	
	public override void BeforeShow ()
	{
		base.BeforeShow();
		// Cleared on every show so a reopened box waits for a fresh fetch rather than reusing the
		// last result.
		isUpdateDone = false;
		List<string> l = userFriendService.GetListRequestFriendId();
		if (l.Count > 0) {
			SceneManager.Instance.ShowLoading(true,true);
			userInfoCommonService.GetUserInfoCommonFromServer(l,OnUpdateDone);
		}
		else {
			isUpdateDone = true;
		}
	}
	
	/// <summary>
	/// The result is not inspected: success and failure both end the wait and hide the loading
	/// overlay.
	/// </summary>
	public void OnUpdateDone(UserInfoService.UserInfoResult res)
	{
		isUpdateDone = true;
		SceneManager.Instance.HideLoading();
	}
	
	public override void AfterHide ()
	{
		base.AfterHide ();
		
		foreach(var item in UserFriendList) {
			if (item.IsNew){
				userFriendService.UpdateIsNewFriend(item);
			}
		}
	}
	
	public void ResetScene()
	{
		myGuildId = string.Empty;
		AppData.UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
		if(myGuild != null) {
			myGuildId = myGuild.GuildId;
		}
		
		userFriend = null;
		tempList.Clear();
		UserFriendList.Clear();
		// Requests come back newest first. Entries without UserCommon are skipped, so 5 requests
		// with 2 unloaded show 3 rows and tempNum becomes 3.
		tempList = userFriendService.GetAllRequestUser(UserFriendService.DateSorting.DESC);
		foreach(UserFriend item in tempList){
			if (item.UserCommon != null){
				UserFriendList.Add(item);
			}
		}
		
		tempNum = UserFriendList.Count;
		if (UserFriendList.Count > 0) {
			IsActiveMainBox = true;
		}
		else {
			IsActiveMainBox = false;
		}
	}
	
	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.FRIEND;
		}
	}
	
	public void OnDeleteAllRequestClick()
	{
		if (IsActiveMainBox) {
			// The count is prepended to the title constant, so 3 listed requests put "3" in front
			// of that text.
			SceneManager.Instance.ShowConfirmNewDialog(GameDefine.REMOVE_ALL_FRIEND_HEADER, (tempNum +  GameDefine.REMOVE_ALL_FRIEND_TITLE),GameDefine.REMOVE_ALL_FRIEND_MESSAGE,new BaseContext.Callback(RemoveAllFriendConfirm),new BaseContext.Callback(OnCancelRequest));
		}
	}
	
	public void OnAcceptRequest(params object[] args)
	{
		if (userFriend != null) {
			userFriendService.Confirm(userFriend.Id, true, AcceptFriend);
		}
	}
	
	public void AcceptFriend(UserFriendService.FriendResult result)
	{
		if (result.result == BusinessResult.SUCCESS) {
			// The list is rebuilt from the service right after this removal, so it reflects the
			// service state rather than this local edit.
			UserFriendList.Remove(userFriend);
			ResetScene();
		}
		else {
			// Each known error code gets its own message, and any other code is shown as a
			// connection error; every failure path then rebuilds the list.
			if (result.errorCode == BusinessResult.ERROR_CODE_MAX_FRIEND) {
				SceneManager.Instance.ShowMessageDialog(GameDefine.MAX_FRIEND_MESSAGE_TITLE, GameDefine.MAX_FRIEND_MESSAGE, new BaseContext.Callback(OnCancelRequest));
			}
			else if (result.errorCode == BusinessResult.ERROR_CODE_YOUR_FRIEND_MAX) {
				SceneManager.Instance.ShowMessageDialog(GameDefine.YOUR_FRIEND_FULL_MESSAGE, string.Empty, new BaseContext.Callback(OnCancelRequest));
			}
			else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_FRIEND) {
				SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.ALREADY_FRIEND_MESSAGE, new BaseContext.Callback(OnCancelRequest));
			}
			else {
				SceneManager.Instance.ShowApiError((int)Error.CONNECTION,new BaseContext.Callback(OnCancelRequest));
			}
			ResetScene();
		}
	}
	
	public void OnRemoveRequest(params object[] args)
	{
		if (userFriend != null) {
			userFriendService.Confirm(userFriend.Id, false, RemoveFriend);
		}
	}
	
	public void RemoveFriend(UserFriendService.FriendResult result)
	{
		if (result.result == BusinessResult.SUCCESS) {
			UserFriendList.Remove(userFriend);
			// A single rejection only prunes the local list; a full rebuild happens only when the
			// last one is gone, which also turns IsActiveMainBox off.
			tempNum = tempNum -1;
			if (tempNum == 0) {
				ResetScene();
			}
		}
		else {
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION,new BaseContext.Callback(OnCancelRequest));
			ResetScene();
		}
	}
	
	/// <summary>
	/// On failure nothing is refreshed and the current list stays as it is.
	/// </summary>
	public void RemoveAllFriend(UserFriendService.FriendResult result)
	{
		if (result.result == BusinessResult.SUCCESS) {
			ResetScene();
		}
	}
	
	public void RemoveAllFriendConfirm(params object[] args)
	{
		// Joins the listed ids with commas and trims the trailing comma. For example, ids 12 and
		// 34 give "12,34", sent as one Confirm with false. When the joined text is two characters
		// or shorter, as for an empty list, nothing is sent and the list is only rebuilt.
		string s = string.Empty;
		foreach(UserFriend item in UserFriendList) {
			s = s + item.Id + ",";
		}
		if (s.Length-1 > 1) {
			s = s.Substring(0, s.Length-1);
			userFriendService.Confirm(s, false, RemoveAllFriend);
		}
		else {
			ResetScene();
		}
	}
	
	public void OnCancelRequest(params object[] args)
	{
		ResetScene();
	}
	
	/// <summary>
	/// The tapped row becomes the target of the dialog's accept and remove callbacks. A new request
	/// is marked as seen and the menu friend badge is refreshed before the dialog opens.
	/// </summary>
	public void OnFriendItemClick(BindingContext Data)
	{
		userFriend = Data.DataInstance as UserFriend;
		
		if (userFriend.IsNew){
			userFriendService.UpdateIsNewFriend(userFriend);
			SceneManager.Instance.MainMenuViewModel.OnCheckFriendBadge();
		}
		
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_PENDING_FRIEND, DialogContext.CreateCallBacks(OnAcceptRequest, OnRemoveRequest, OnCancelRequest));
	}
	
	public void OnClickBack()
	{
		SceneManager.Instance.SwitchBackState();
	}
}
