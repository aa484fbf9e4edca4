/*
 * Drives one party member's card on the multiplayer good-job screen: SetData binds a user, then
 * either fills NPC cards locally or starts server lookups whose callbacks fill in the good-job
 * count, rank, title and scout state. Property setters raise NotifyProperty so the bound view
 * refreshes. Button clicks for adding a friend and scouting go to mainController. Voting keeps two
 * flags: isVoted holds the last state the server confirmed, and VoteGoodjob is flipped on click
 * before the reply arrives. A finished vote updates the cached good-job count and the shared user
 * info.
 */
using System;
using System.Collections.Generic; // List
using Foundation.Databinding.View;         // BindingContext

public class GoodjobMemberController : ModuleContext
{
    public UnityEngine.UI.Button btnAddFriend;
    public UnityEngine.UI.Button btnAddFriend2;
    public UnityEngine.UI.Button btnScout;
    public UnityEngine.UI.Button btnGoodjob;
    public UnityEngine.UI.Button btnGoodjob2;
    public BindingContext dataBinder;
    public SceneGoodJobMultiViewModel mainController;
    public MonsterOverLimitController monsterLimitController;

    AppData.UserInfoCommon _curInfoCommon;
    public AppData.UserInfoCommon CurInfoCommon
    {
        get
        {
            return _curInfoCommon;
        }
        set
        {
            _curInfoCommon = value;
            NotifyProperty("CurInfoCommon", value);
        }
    }

    /// <summary>
    /// Filled only by OnGetGoodjobCallback; the scout button sends this object, so it stays null
    /// until that lookup succeeds.
    /// </summary>
    AppData.UserInfoCommon secondaryUserInfoCommon;

    /// <summary>
    /// ユーザーを初めて会ったことがあるのか
    /// </summary>
    private bool _showFirstMeet;
    public bool ShowFirstMeet
    {
        get
        {
            return _showFirstMeet;
        }
        set
        {
            _showFirstMeet = value;
            NotifyProperty("ShowFirstMeet", value);
        }
    }

    private bool _voteGoodjob;
    public bool VoteGoodjob
    {
        get
        {
            return _voteGoodjob;
        }
        set
        {
            _voteGoodjob = value;
            NotifyProperty("VoteGoodjob", _voteGoodjob);
        }
    }

    private int _goodJobNum;
    public int GoodjobNum
    {
        get
        {
            return _goodJobNum;
        }
        set
        {
            _goodJobNum = value;
            NotifyProperty("GoodjobNum", _goodJobNum);
        }
    }

    private int _rank;
    public int Rank
    {
        get
        {
            return _rank;
        }
        set
        {
            _rank = value;
            NotifyProperty("Rank", _rank);
        }
    }

    string _shougo = string.Empty;
    public string CurShougo
    {
        get
        {
            return _shougo;
        }
        set
        {
            _shougo = value;
            NotifyProperty("CurShougo", _shougo);
        }
    }

    private int _firstMeetReward;
    public int FirstMeetReward
    {
        get
        {
            return _firstMeetReward;
        }
        set
        {
            _firstMeetReward = value;
            NotifyProperty("FirstMeetReward", _firstMeetReward);
        }
    }

    private bool _canAddFriend;
    public bool CanAddFriend
    {
        get
        {
            return _canAddFriend;
        }
        set
        {
            _canAddFriend = value;
            NotifyProperty("CanAddFriend", _canAddFriend);
        }
    }

    string _classIcon = string.Empty;
    public string ClassIcon
    {
        get
        {
            return _classIcon;
        }
        set
        {
            _classIcon = value;
            NotifyProperty("ClassIcon", _classIcon);
        }
    }

    private bool _canScout;
    public bool CanScout
    {
        get
        {
            return _canScout;
        }
        set
        {
            _canScout = value;
            NotifyProperty("CanScout", _canScout);
        }
    }

    private bool _hasScoutBtn;
    public bool HasScoutBtn
    {
        get
        {
            return _hasScoutBtn;
        }
        set
        {
            _hasScoutBtn = value;
            NotifyProperty("HasScoutBtn", _hasScoutBtn);
        }
    }

    /// <summary>
    /// The first-meet bonus shows only when the user's Id is in the quest reward scene's
    /// userMultiFirstMeetId list; otherwise FirstMeetReward keeps its previous value but is hidden.
    /// </summary>
    public void SetData(AppData.UserInfoCommon u, int firstMeetReward)
    {
        CurInfoCommon = u;
        SceneQuestRewardViewModel sqrvm = (SceneQuestRewardViewModel)SceneManager.Instance.GetRef(ContextEnum.SCENE_QUEST_REWARD);
        if (sqrvm.userMultiFirstMeetId.Contains(CurInfoCommon.Id))
        {
            ShowFirstMeet = true;
            FirstMeetReward = firstMeetReward;
        }
        else
        {
            ShowFirstMeet = false;
        }

        GuildService guildService = SF.Get<GuildService>();
        HasScoutBtn = guildService.CanScout();


        // Any Id containing the text "NPC" takes this branch, which makes no server calls and
        // leaves voting, friending and scouting off.
        if (CurInfoCommon.Id.Contains("NPC"))
        {
            VoteGoodjob = true;
            CanAddFriend = false;
            // The seed is the sum of the friend monster's Exp and four rebirth stats, cut to int;
            // the same seed feeds both the Rank (1 to 20) and GoodjobNum (1 to 100) draws.
            long seed = CurInfoCommon.FriendMonster.Exp + CurInfoCommon.FriendMonster.RebirthAtk + CurInfoCommon.FriendMonster.RebirthDef + CurInfoCommon.FriendMonster.RebirthHp + CurInfoCommon.FriendMonster.RebirthSpeed;
            //NPCはランダムで値を更新する
            Rank = RandomService.RandomRange(1, 20, (int)seed);
            GoodjobNum = RandomService.RandomRange(1, 100, (int)seed);
            CurShougo = string.Empty;
            btnGoodjob.interactable = false;
            btnGoodjob2.interactable = false;
            CanScout = false;
        }
        else
        {
            // Real users get the friend button only if no request or friendship exists yet; the
            // two friend buttons share one handler that raises IsRequestOrFriend at once, before
            // mainController handles the request.
            CanAddFriend = !CurInfoCommon.IsRequestOrFriend;
            CurShougo = CurInfoCommon.Shougo;
            btnAddFriend.onClick.AddListener(() =>
            {
                NotifyProperty("IsRequestOrFriend", true);
                mainController.OnAddFriend(CurInfoCommon, this);
            });
            btnAddFriend2.onClick.AddListener(() =>
            {
                NotifyProperty("IsRequestOrFriend", true);
                mainController.OnAddFriend(CurInfoCommon, this);
            });

            btnScout.onClick.AddListener(() =>
            {
                mainController.OnScoutUser(secondaryUserInfoCommon, this, OnScoutSuccess, OnScoutError, OnCancelConfirmScout);
            });

            // Two lookups run here: IsVoted sets both vote flags through UpdateGoodjobButton, and
            // GetUserInfoCommon fills count, rank and title through OnGetGoodjobComplete and then
            // OnGetGoodjobCallback.
            GoodJobService.IsVoted(CurInfoCommon.Id, UpdateGoodjobButton);

            UserInfoServiceAsync.GetUserInfoCommon(CurInfoCommon.Id, OnGetGoodjobComplete, OnGetGoodjobError, OnGetGoodjobCallback);
        }

        // The over-limit display is optional and runs for NPCs and real users alike.
        if (monsterLimitController != null)
        {
            monsterLimitController.InitContentOverLimit(u.FriendMonster, true, false);
        }

        ClassIcon = u.ClassIcon;
    }

    public void OnScoutSuccess(params object[] args)
    {
        UnityEngine.Debug.Log("OnScout success callback");
        CanScout = false;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_CENTER, null, GameDefine.SCOUT_SUCCESS);
    }

    /// <summary>
    /// CanScout is turned off first on every reply. A dialog appears only when args has at least
    /// two entries, with args[0] read as an int result code. A code equal to
    /// GUILD_SCOUT_CLIENT_EXISTS or 1016 shows the success message; any other code logs and shows
    /// the failure message.
    /// </summary>
    public void OnScoutError(params object[] args)
    {
        CanScout = false;
        if (args.Length >= 2)
        {
            if ((int)args[0] == BusinessResult.GUILD_SCOUT_CLIENT_EXISTS || (int)args[0] == 1016)
            {
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_CENTER, null, GameDefine.SCOUT_SUCCESS);
            }
            else
            {
                UnityEngine.Debug.Log("OnScout fail callback: " + (args.Length >= 1 ? args[0].ToString() : "No") + (args.Length >= 2 ? args[1].ToString() : "No"));
                SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_CENTER, null, GameDefine.SCOUT_FAIL);
            }
        }
    }

    /// <summary>
    /// Cancelling the confirm dialog makes the scout button usable again.
    /// </summary>
    public void OnCancelConfirmScout(params object[] args)
    {
        CanScout = true;
    }

    /// <summary>
    /// Passes the raw response to UserInfoService for parsing, with OnGetGoodjobCallback as the
    /// result handler; the res argument is not used.
    /// </summary>
    public void OnGetGoodjobComplete(string str, Dictionary<string, object> dict, Action<UserInfoService.UserInfoResult> res)
    {
        UserInfoService.OnGetUserInfoCommon(str, dict, OnGetGoodjobCallback);
    }

    public void OnGetGoodjobCallback(UserInfoService.UserInfoResult u)
    {
        // Only the first entry of the result list is used; a null or empty result leaves every
        // field as it was.
        if (u != null && u.userInfoCommonLst != null && u.userInfoCommonLst.Count > 0)
        {
            GoodjobNum = u.userInfoCommonLst[0].GoodJob;
            Rank = u.userInfoCommonLst[0].Rank;
            CurShougo = u.userInfoCommonLst[0].Shougo;
            secondaryUserInfoCommon = u.userInfoCommonLst[0];
            // CanScout is worked out per user only when the guild service allowed scouting in
            // SetData.
            if (HasScoutBtn)
            {
                GuildService guildService = SF.Get<GuildService>();
                CanScout = guildService.CanScoutUser(u.userInfoCommonLst[0]);
            }
        }
    }

    public void OnGetGoodjobError(APIBase<Dictionary<string, object>> api, string str, Action<UserInfoService.UserInfoResult> res)
    {
        // Maintenance and force-update codes get no dialog here. Any other status shows the API
        // error, and closing it runs Goback, which ends the quest through mainController.
        if (api.StatusCode != (int)Error.MAINTENANCE && api.StatusCode != (int)Error.FORCE_UPDATE_APP)
        {
            SceneManager.Instance.ShowApiError(api.StatusCode, Goback);
        }
    }

    public void Goback(params object[] args)
    {
        mainController.OnFinishQuest();
    }

    /// <summary>
    /// The last vote state the server confirmed, or the one IsVoted returned; it chooses the
    /// direction of the next vote request.
    /// </summary>
    private bool isVoted;
    public void UpdateGoodjobButton(bool voted)
    {
        isVoted = voted;
        VoteGoodjob = voted;
    }

    /// <summary>
    /// SkipShowSystemDialog is reset before the maintenance check, so it is cleared even when the
    /// click is ignored.
    /// </summary>
    public void OnClickVoteGoodJob()
    {
        bool maintenance = SceneManager.Instance.MaintenanceNeedShow != null;
        SceneManager.Instance.SkipShowSystemDialog = false;

        if (maintenance || SceneManager.Instance._isShowingDialogMaintenance)
        {
            return;
        }

        // The view flips at once. The request sends the opposite of isVoted: if isVoted is false,
        // vote is true, and OnGoodjobComplete later sets both flags to true. The user is taken
        // from dataBinder rather than CurInfoCommon.
        VoteGoodjob = !VoteGoodjob;
        AppData.UserInfoCommon u = dataBinder.DataInstance as AppData.UserInfoCommon;

        bool vote = false;
        if (isVoted)
            vote = false;
        else
            vote = true;

        OnVoteGoodjob(u, vote);
    }

    /// <summary>
    /// Runs with the parsed vote result: it shows the server's new good-job total, caches it in
    /// MultiManager under the user's Id, and pushes the returned user info into
    /// UserInfoCommonService.
    /// </summary>
    private void CallbackFunc(UserGoodJobService.GoodJobResult g)
    {
        if (g != null && g.userInfoCommon != null)
        {
            GoodjobNum = g.userInfoCommon.GoodJob;
            // Cache data to temporary
            MultiManager._Instance.CacheGoodjob(g.userInfoCommon.Id, this.GoodjobNum);

            UserInfoCommonService infoCommonService = SF.Get<UserInfoCommonService>();
            infoCommonService.UpdateUserInfoCommon(g.userInfoCommon);
        }
    }

    public void OnVoteGoodjob(AppData.UserInfoCommon u, bool vote)
    {
        GoodJobService.Vote(u.Id, vote, OnGoodjobComplete, OnGoodjobError, CallbackFunc);
    }

    public void OnGoodjobComplete(string msg, Dictionary<string, object> dict, bool vote, Action<UserGoodJobService.GoodJobResult> r)
    {
        Logger.Log(msg);
        Logger.Log("Vote:" + vote);
        this.UpdateGoodjobButton(vote);
    }

    /// <summary>
    /// Only logs, so neither vote flag changes when the vote fails.
    /// </summary>
    public void OnGoodjobError(string msg, Action<UserGoodJobService.GoodJobResult> r)
    {
        Logger.Log(msg);
        Logger.Log(r);
    }

}
