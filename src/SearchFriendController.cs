/*
 * Drives the friend search screen. PassParams resets the screen, stores the user's guild id and
 * formats the user's own customer id for display. OnInputTextChange copies the input into InputID,
 * and OnSearchFriend sends an id of exactly nine characters that differs from the user's own to
 * UserFriendService.Search. CallBackSearch either shows the found user with guild and monster
 * details or switches the header to the fail view. OnAddFriend sends a friend request, and every
 * dialog its callback opens closes through ShowResult, which clears the search and returns to the
 * friend scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchFriendController : SceneContext
{
	#region Field
	public InputField InputText;
    public MonsterOverLimitController monsterLimitController;

	#region Datafield Binding
	[SerializeField]
	bool _isActiveSearchBox;
	[SerializeField]
	bool _isBlackBtn;
    [SerializeField]
    bool _isShowGuildObj;
    [SerializeField]
    bool _isShowSameGuild;
	#endregion

	/// <summary>
	/// Both services are fetched when the component instance is created, not per call.
	/// </summary>
	UserFriendService userFriendService = SF.Get<UserFriendService>();
	UserInfoService userInfoService = SF.Get<UserInfoService>();
	#endregion

	#region Datafield Binding
	[SerializeField]
	bool _isRequestSuccess = true;
	[SerializeField]
	AppData.UserInfoCommon _friendInfo = new AppData.UserInfoCommon();
	[SerializeField]
	string _inputID = string.Empty;
	[SerializeField]
	string _userID = string.Empty;
	#endregion

	#region Datafield Binding
	public bool IsRequestSuccess
	{
		get
		{
			return _isRequestSuccess;
		}
		set
		{
			_isRequestSuccess = value;
			NotifyProperty("IsRequestSuccess", value);
		}
	}

	public bool IsActiveSearchBox
	{
		get
		{
			return _isActiveSearchBox;
		}
		set
		{
			_isActiveSearchBox = value;
			NotifyProperty("IsActiveSearchBox", value);
		}
	}

	public AppData.UserInfoCommon FriendInfo
	{
		get
		{
			return _friendInfo;
		}
		set
		{
			_friendInfo = value;
			NotifyProperty("FriendInfo", value);
		}
	}

	public string InputID
	{
		get
		{
			return _inputID;
		}
		set
		{
			_inputID = value;
			NotifyProperty("InputID", value);
		}
	}

	public bool IsBlackBtn
	{
		get
		{
			return _isBlackBtn;
		}
		set
		{
			_isBlackBtn = value;
			NotifyProperty("IsBlackBtn", value);
		}
	}

	public string UserID
	{
		get
		{
			return _userID;
		}
		set
		{
			_userID = value;
			NotifyProperty("UserID", value);
		}
	}

    public bool IsShowGuildObj
    {
        get
        {
            return _isShowGuildObj;
        }
        set
        {
            _isShowGuildObj = value;
            NotifyProperty("IsShowGuildObj", value);
        }
    }
    [SerializeField]
    string _guildInfo = string.Empty;

    public string GuildInfo
    {
        get
        {
            return _guildInfo;
        }
        set
        {
            _guildInfo = value;
            NotifyProperty("GuildInfo", value);
        }
    }

    public bool IsShowSameGuild
    {
        get
        {
            return _isShowSameGuild;
        }
        set
        {
            _isShowSameGuild = value;
            NotifyProperty("IsShowSameGuild", value);
        }
    }

	#endregion
	/// <summary>
	/// The user's own raw customer id. OnSearchFriend compares it with the input so users cannot
	/// search for themselves.
	/// </summary>
	private string userId = string.Empty;

    /// <summary>
    /// Stays empty when the user has no guild. A found user's non-empty GuildId then never matches
    /// it.
    /// </summary>
    private string myGuildId = string.Empty;

    protected override FooterButtonType ActiveFooterButton {
		get {
			return FooterButtonType.FRIEND;
		}
	}

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Cleared before the lookup, so a user who has no guild now does not keep an earlier id.
        myGuildId = string.Empty;
        IsShowGuildObj = false;
        var myUserGuildInData = SF.Get<GuildService>().GetMyGuildInData();
        if (myUserGuildInData != null)
        {
            myGuildId = myUserGuildInData.GuildId;
        }

        RegisterListener<AppData.UserInfoCommon>(OnUserCommonChange);
        IsBlackBtn = false;
        // Runs the change handler on the FriendInfo already held, the same way a data change
        // would.
        OnUserCommonChange(FriendInfo);
        IsActiveSearchBox = true;
		IsRequestSuccess = false;
		InputText.text = string.Empty;
        userId = userInfoService.FindOne().CustomerId;
        try {
            var myID = double.Parse(userId);
            // The custom format groups digits with literal spaces: 123456789 shows as "123 456
            // 789" and 42 as "000 000 042".
            UserID = string.Format("{0:000 000 000}", myID);
        } catch {
            // A string ignores numeric format specifiers, so a non-numeric id is shown unchanged.
            UserID = string.Format("{0:000 000 000}", userId);
        }
	}

	public override void BeforeShow() {
		base.BeforeShow();
		ChangeHeaderName(GameDefine.SCENE_SEARCH_FRIEND);
	}

	public void OnUserCommonChange(AppData.UserInfoCommon userInfoCommon) {
		if (userInfoCommon != null && userInfoCommon.Leader != null) {
			IsRequestSuccess = true;
		}
	}

	#region Events
	public void OnSearchFriend() {
		// The check uses the raw userId, not the spaced UserID. Any other length, or the user's
		// own id, goes straight to the fail view with no server call.
		if (InputID.Length == 9 && InputID != userId) {
            IsBlackBtn = false;
            SceneManager.Instance.ShowLoading(true, true);
            userFriendService.Search(InputID, CallBackSearch);
		} else {
			IsActiveSearchBox = false;
			ChangeHeaderName(GameDefine.SCENE_SEARCH_FRIEND_FAIL);
			IsRequestSuccess = false;
		}
	}

	public void CallBackSearch(UserFriendService.FriendResult result) {
        // Hides the loading overlay opened in OnSearchFriend before any branch runs.
        SceneManager.Instance.HideLoading();
		if (result.result == BusinessResult.SUCCESS) {
			FriendInfo = result.userInfoCommon;
			if (FriendInfo != null) {
				IsRequestSuccess = true;
				IsActiveSearchBox = false;
				ChangeHeaderName(GameDefine.SCENE_SEARCH_FRIEND_RESULT);
                IsShowGuildObj = false;
                // The guild section appears only when the found user has a guild. The same-guild
                // flag then compares that guild with myGuildId.
                if (!string.IsNullOrEmpty(FriendInfo.GuildId)){
                    IsShowGuildObj = true;
                    IsShowSameGuild = (FriendInfo.GuildId == myGuildId);
                }
                if (monsterLimitController != null)
                {
					if (FriendInfo.Leader != null)
					{
						monsterLimitController.InitContentOverLimit(FriendInfo.FriendMonster, true,false);
						// Monster resources are verified only when not all resources are
						// downloaded yet.
						if (FriendInfo.FriendMonster != null && !ResourceHelper.IsDownloadedAllResource())
						{
							VerifyResourceManager.Instance.VerifyMonster(FriendInfo.FriendMonster, null);
						}
					}
					else
					{
						monsterLimitController.ResetText();
					}
                }
			} else {
				// A success result that carries no user info is shown the same way as a failed
				// search.
				IsActiveSearchBox = false;
				IsRequestSuccess = false;
				ChangeHeaderName(GameDefine.SCENE_SEARCH_FRIEND_FAIL);
			}
		} else {
			IsRequestSuccess = false;
			IsActiveSearchBox = false;
			ChangeHeaderName(GameDefine.SCENE_SEARCH_FRIEND_FAIL);
		}
	}

	/// <summary>
	/// Returns to the input view and drops the previous result.
	/// </summary>
	public void OnCancelSearch() {
		ChangeHeaderName(GameDefine.SCENE_SEARCH_FRIEND);
		InputText.text = string.Empty;
		IsActiveSearchBox = true;
		FriendInfo = null;
        IsBlackBtn = false;
    }

	public void OnAddFriend() {
		// Needs a non-null FriendInfo, so it only makes sense after a successful search.
		userFriendService.Add(FriendInfo.Id, CallBackAdd);
	}

	public void CallBackAdd(UserFriendService.FriendResult result) {
		if (result.result == BusinessResult.SUCCESS) {
			SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.ADD_FRIEND_SUCCESS, ShowResult);
		} else {
			// Known error codes each get their own dialog, and any other code falls back to the
			// connection error. Every path closes through ShowResult.
			if (result.errorCode == BusinessResult.ERROR_CODE_MAX_FRIEND) {
				SceneManager.Instance.ShowMessageDialog(GameDefine.MAX_FRIEND_MESSAGE_TITLE, GameDefine.MAX_FRIEND_MESSAGE, ShowResult);
			}
            else if (result.errorCode == BusinessResult.ERROR_CODE_YOUR_FRIEND_MAX)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.YOUR_FRIEND_FULL_MESSAGE, string.Empty, ShowResult);
            }
			else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_FRIEND) {
				SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.ALREADY_FRIEND_MESSAGE, ShowResult);
			} else if (result.errorCode == BusinessResult.ERROR_CODE_ALREADY_REQUEST) {
				SceneManager.Instance.ShowMessageDialog(string.Empty, GameDefine.ALREADY_REQUEST, ShowResult);
			} else {
				SceneManager.Instance.ShowApiError((int)Error.CONNECTION, ShowResult);
			}
		}
	}

	public void ShowResult(params object[] args) {
		OnCancelSearch();
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_FRIEND);
	}

	public void OnInputTextChange() {
		InputID = InputText.text;
		// The button style changes as soon as any text is entered.
		if (InputID.Length > 0) {
			IsBlackBtn = true;
		} else {
			IsBlackBtn = false;
		}
	}
	#endregion
}
