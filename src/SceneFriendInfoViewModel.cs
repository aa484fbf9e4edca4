/*
 * Shows one friend's profile and the actions on it. PassParams takes the UserFriend from its first
 * argument, and ResetScene copies that friend's common info into bindable properties: name, rank,
 * title, class icon, formatted ID, guild line and good-job count. ResetScene also decides whether
 * the guild scout and the collection view are open. Remove, favorite, collection and scout
 * handlers send requests through UserFriendService or dialogs. The remove and favorite results
 * return to the previous scene. IsLockCollectionReward and HasScout are coupled in their setters,
 * so the order in which they are assigned matters.
 */
using UnityEngine;
using AppData;
using Foundation.Databinding.View;
using System.Collections.Generic;

public class SceneFriendInfoViewModel :SceneContext
{
	public MonsterOverLimitController monsterLimitController;
	
	[SerializeField] private UserFriend _userFriend;
	[SerializeField] private string _userFriendName = string.Empty;
	[SerializeField] private string _userFriendShogo = string.Empty;
	[SerializeField] private string _classIcon = string.Empty;
	[SerializeField] private string _friendId = string.Empty;
	[SerializeField] private UserMonster _userFriendMonster;
	[SerializeField] private int _goodJob;
	[SerializeField] private string _favoriteText = string.Empty;
	[SerializeField] private int _rank;
	[SerializeField] private bool _isFavorite;
	[SerializeField] private bool _isShowLevelMax;
	[SerializeField] private bool _isShowGuild;
	[SerializeField] private string _guildInfo = string.Empty;
	[SerializeField] private UserInfoCommon _userInfoCommonFriend;
	bool _isLockCollectionReward = false;
	bool _hasScout = false;
	bool _hasCollection = false;
	bool _canScout = false;
	
	private UserFriendService userFriendService = SF.Get<UserFriendService>();
	
	public UserFriend userFriend {
		get {
			return _userFriend;
		}
		set {
			_userFriend = value;
			NotifyProperty("userFriend", value);
		}
	}
	
	public string userFriendName {
		get {
			return _userFriendName;
		}
		set {
			_userFriendName = value;
			NotifyProperty("userFriendName", value);
		}
	}
	
	public string UserFriendShogo {
		get {
			return _userFriendShogo;
		}
		set {
			_userFriendShogo = value;
			NotifyProperty("UserFriendShogo", value);
		}
	}
	
	public string ClassIcon {
		get {
			return _classIcon;
		}
		set {
			_classIcon = value;
			NotifyProperty("ClassIcon", value);
		}
	}
	
	public UserMonster userFriendMonster {
		get {
			return _userFriendMonster;
		}
		set {
			_userFriendMonster = value;
			NotifyProperty("userFriendMonster", value);
		}
	}
	
	public int GoodJob {
		get {
			return _goodJob;
		}
		set {
			_goodJob = value;
			NotifyProperty("GoodJob", value);
		}
	}
	
	public int Rank {
		get {
			return _rank;
		}
		set {
			_rank = value;
			NotifyProperty("Rank", value);
		}	
	}
	
	public string FriendId {
		get {
			return _friendId;
		}
		set {
			_friendId = value;
			NotifyProperty("FriendId", value);
		}	
	}
	
	
	public bool IsFavorite {
		get {
			return _isFavorite;
		}
		set {
			_isFavorite = value;
			NotifyProperty("IsFavorite", value);
		}	
	}
	
	public string FavoriteText {
		get {
			return _favoriteText;
		}
		set {
			_favoriteText = value;
			NotifyProperty("FavoriteText", value);
		}
	}
	
	public bool IsShowLevelMax {
		get {
			return _isShowLevelMax;
		}
		set {
			_isShowLevelMax = value;
			NotifyProperty("IsShowLevelMax", value);
		}
	}
	
	public bool IsShowGuild {
		get {
			return _isShowGuild;
		}
		set {
			_isShowGuild = value;
			NotifyProperty("IsShowGuild", value);
		}
	}
	
	public string GuildInfo {
		get {
			return _guildInfo;
		}
		set {
			_guildInfo = value;
			NotifyProperty("GuildInfo", value);
		}
	}
	
	public UserInfoCommon UserInfoCommonFriend {
		get {
			return _userInfoCommonFriend;
		}
		set {
			_userInfoCommonFriend = value;
			NotifyProperty("UserInfoCommonFriend", value);
		}
	}
	
	
	/// <summary>
	/// Whenever HasScout is true, any assignment stores true, so the lock can only be cleared while
	/// HasScout is false.
	/// </summary>
	public bool IsLockCollectionReward {
		get {
			return _isLockCollectionReward;
		}
		set {
			if (HasScout) {
				_isLockCollectionReward = HasScout;
			}
			else {
				_isLockCollectionReward = value;
			}
			NotifyProperty("IsLockCollectionReward", _isLockCollectionReward);
		}
	}
	
	public bool HasScout {
		get {
			return _hasScout;
		}
		// Setting true also forces IsLockCollectionReward true; setting false leaves the lock as
		// it is.
		set {
			_hasScout = value;
			if(_hasScout){
				IsLockCollectionReward = _hasScout;
			}
			NotifyProperty("HasScout", _hasScout);
		}	
	}
	
	public bool HasCollection {
		get {
			return _hasCollection;
		}
		set {
			_hasCollection = value;
			NotifyProperty("HasCollection", _hasCollection);
		}	
	}
	
	public bool CanScout {
		get {
			return _canScout;
		}
		set {
			_canScout = value;
			NotifyProperty("CanScout", _canScout);
		}	
	}
	
	protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.FRIEND;
		}
	}
	
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// Cleared before loading a new friend, but it stays true if HasScout is still true from an
		// earlier show.
		IsLockCollectionReward = false;
		
		// An argument that is not a UserFriend yields null, and then no profile fields are
		// refreshed.
		userFriend = args[0] as UserFriend;
		if (userFriend != null) {
			// The max-level marker needs both a monster and its IsMaxLevel flag.
			IsShowLevelMax = userFriend.FriendMonster != null && userFriend.FriendMonster.IsMaxLevel;
			ResetScene();
		}
		else {
			IsShowLevelMax = false;
		}
	}
	
	public void ResetScene()
	{
		IsShowGuild = false;
		
		if (userFriend.UserCommon != null) {
			UserInfoCommonFriend = userFriend.UserCommon;
			// The guild line shows only for a non-null, non-empty GuildId. It is built from the
			// member count and the maximum that GuildService computes from GuildNewbie.
			if(UserInfoCommonFriend.GuildId != null && UserInfoCommonFriend.GuildId != string.Empty) {
				IsShowGuild = true;
				GuildInfo = string.Format(GameDefine.GUILD_COUNT_MEMBER,UserInfoCommonFriend.GuildMemberCount,SF.Get<GuildService>().MaxGuildMemberUI(UserInfoCommonFriend.GuildNewbie));
			}
		}
		// Without common info (not fetched yet) the profile fields stay empty.
		userFriendName = userFriend.UserCommon?.Nickname;
		
		userFriendMonster = userFriend.FriendMonster;
		Rank = userFriend.UserCommon?.Rank ?? 0;
		UserFriendShogo = userFriend.UserCommon?.Shougo;
		ClassIcon = userFriend.UserCommon?.ClassIcon;
		
		// The ID is parsed as a number and grouped by the custom format, so 12345678 becomes "012
		// 345 678". A null or non-numeric ID throws and falls to the catch, where the raw string
		// is inserted unchanged because a string ignores numeric format specifiers.
		try{
			double cusId = double.Parse(userFriend.UserCommon?.CustomerId);
			FriendId = string.Format("{0:000 000 000}", cusId);
		}
		catch{
			FriendId = string.Format("{0:000 000 000}", userFriend.UserCommon?.CustomerId);
		}
		
		
			
		IsFavorite = userFriend.IsFavorite;
		GoodJob = userFriend.UserCommon?.GoodJob ?? 0;
		// Keeps the favorite button label in step with IsFavorite.
		OnCheckFavorite();
		
		// HasScout reflects the guild-wide scout ability. CanScout also requires that this
		// particular user can be scouted, and is false without common info.
		HasScout = SF.Get<GuildService>().CanScout();
		CanScout = userFriend.UserCommon != null && SF.Get<GuildService>().CanScoutUser(userFriend.UserCommon);
		
		// A blocked footer locks and hides the collection. Otherwise access follows
		// CanViewCollection, although the lock stays true whenever HasScout was set true just
		// above.
		if (SceneManager.Instance.IsBlockAllFooter()){
			IsLockCollectionReward = true;
			HasCollection = false;
		}
		else {
			IsLockCollectionReward = !(userFriend.UserCommon?.CanViewCollection ?? false);
			HasCollection = userFriend.UserCommon?.CanViewCollection ?? false;
		}
		
		// Opening the profile counts as seeing a new friend.
		if (userFriend.IsNew) {
			userFriendService.UpdateIsNewFriend(userFriend);
		}
		
		// The over-limit controller is optional; when it is set, it shows the friend monster's
		// limit content or clears its text if there is no monster.
		if(monsterLimitController != null)
		{
			if(userFriend.FriendMonster != null)
			{
				monsterLimitController.InitContentOverLimit(userFriend.FriendMonster,true);
			}
			else
			{
				monsterLimitController.ResetText();
			}
		}
	}
	
	public void OnRemoveFriend()
	{
		// Favorites cannot be removed; the player gets an explanatory message instead of a
		// confirmation.
		if (!userFriend.IsFavorite) {
			SceneManager.Instance.ShowConfirmNewDialog(GameDefine.REMOVE_FRIEND_HEADER, GameDefine.REMOVE_FRIEND_TITLE, GameDefine.REMOVE_FRIEND_CONFIRM, new BaseContext.Callback(RemoveFriend));
		} else {
			SceneManager.Instance.ShowMessageDialogNewType(GameDefine.REMOVE_FRIEND_HEADER, GameDefine.LOCK_FRIEND_REMOVE_MESS, "\n\n");
		}
	}
	
	public void RemoveFriend(params object[] args)
	{
		userFriendService.Remove(userFriend.Id, CallBackRemove);
	}
	
	public void CallBackRemove(UserFriendService.FriendResult result)
	{
		// Both success and error code 608 mark the friend REMOVED and go back; 608 also calls
		// UpdateFriend for that id. Any other error shows a connection error, whose callback also
		// goes back.
		if (result.result == BusinessResult.SUCCESS) {
			userFriend.FriendStatusType = FriendStatusTypeEnum.REMOVED;
			SceneManager.Instance.SwitchBackState();
		} else if (result.errorCode == 608) {
			userFriend.FriendStatusType = FriendStatusTypeEnum.REMOVED;
			userFriendService.UpdateFriend(userFriend.Id);
			
			SceneManager.Instance.SwitchBackState();
		} else {
			SceneManager.Instance.ShowApiError((int)Error.CONNECTION,new BaseContext.Callback(ShowResult));
		}
	}
	
	public void ShowResult(params object[] args)
	{
		SceneManager.Instance.SwitchBackState();
	}
	
	public void OnCheckFavorite()
	{
		if (IsFavorite) {
			FavoriteText = GameDefine.REMOVE_FAVORITE_FRIEND;
		}
		else {
			FavoriteText = GameDefine.ADD_FAVORITE_FRIEND;
		}
	}
	
	public void CallBackFavorite(UserFriendService.FriendResult result)
	{
		// The screen block set by OnFavoriteBtnClicK is lifted first; both outcomes then leave the
		// scene.
		SceneManager.Instance.HeaderViewModel.BlockScreen = false;
		if (result.result == BusinessResult.SUCCESS) {
			SceneManager.Instance.SwitchBackState();
		}
		else {
			SceneManager.Instance.SwitchBackState();
		}
	}
	
	public void OnFavoriteBtnClicK()
	{
		// The flag and label flip locally before the request, and the screen stays blocked until
		// CallBackFavorite runs.
		IsFavorite = !IsFavorite;
		OnCheckFavorite();
		SceneManager.Instance.HeaderViewModel.BlockScreen = true;
		userFriendService.Favourite(userFriend.Id, IsFavorite, CallBackFavorite);
	}
	
	public void OnClickCollectionReward()
	{
		// The collection opens only when it is unlocked or HasCollection is true.
		if(IsLockCollectionReward && !HasCollection){
			return;
		}
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_SERIES_LIST,ViewMode.Customer,SortCollectionTypeEnum.NORMAL, userFriend.Id);
	}
	
	public void OnClickScout()
	{
		if (!CanScout) {
			return;
		}
		
		GuildService guildService =  SF.Get<GuildService>();
		// Rechecks the guild scout ability at click time and, if it is gone, turns the button off
		// without opening the dialog.
		if (!guildService.CanScout()) {
			CanScout =  guildService.CanScout();
			return;
		}
		
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CONFIRM_SCOUT, 
			DialogContext.CreateCallBacks(OnScoutSuccess, OnScoutError, OnCancelConfirmScout), userFriend.UserCommon);
		// Disabled while the confirm dialog is open so a second tap does nothing; only cancelling
		// turns it back on.
		CanScout = false;
	}
	
	public void OnScoutSuccess(params object[] args){
		Debug.Log("OnScout success callback");
		CanScout = false;
		SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_CENTER, null, GameDefine.SCOUT_SUCCESS);
	}
	
	public void OnScoutError(params object[] args){
		CanScout = false;
		// Needs at least two arguments, the first an int code. GUILD_SCOUT_CLIENT_EXISTS and 1016
		// show the same message as success, and other codes show the fail message. With fewer
		// arguments no dialog appears.
		if(args.Length >= 2) {
			
			if(((int)args[0]) == BusinessResult.GUILD_SCOUT_CLIENT_EXISTS || ((int)args[0]) == 1016){
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_CENTER, null, GameDefine.SCOUT_SUCCESS);
			}else{
				Debug.Log("OnScout fail callback: " + (args.Length >= 1 ? args[0].ToString() : "No") + (args.Length >= 2 ? args[1].ToString() : "No"));
				SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_CENTER, null, GameDefine.SCOUT_FAIL);
			}
		}
	}
	
	public void OnCancelConfirmScout(params object[] args){
		CanScout = true;
	}
}
