/*
 * Runs automatic PvP matchmaking. Once shown, it connects through MultiManager, sends a room
 * search every two seconds, and counts a timer down from TIME_OUT each frame. A found room is
 * joined as guest. A server report of an existing match makes this client host its own room, and
 * once botTime seconds pass with bots available, a bot room is created instead. Most steps work by
 * assigning MultiManager callbacks and clearing them again, so StopSearch and BeforeHide must run
 * to keep stale handlers from firing later. Matches end in the monster selection scene, or in the
 * room scene for a joined room that isn't one-versus-one.
 */
using System.Collections.Generic;
using UnityEngine;
using Gameprotobuf;
using Spine.Unity;

[BasicView]
public class ScenePvPAutojoin : SceneContext
{
    private string _text;
    private bool _showLoading;
    private RoomSetting rs;
    /// <summary>
    /// True while Update should count the timer down; StopSearch clears it.
    /// </summary>
    private bool searching = false;
    /// <summary>
    /// Seconds left in the current search, reset to TIME_OUT by StartSearch; -1 marks a stopped
    /// search.
    /// </summary>
    private float timer;
    private const float TIME_OUT = 120;
    private string roomToJoin;
    /// <summary>
    /// Seconds of searching before a bot match is tried, overwritten from app settings in
    /// PassParams; with 30 the bot check starts once timer drops below 90.
    /// </summary>
    private float botTime = 30;
    /// <summary>
    /// Sent with each search request, but Search clears it after the first request made on an open
    /// connection, so only that request asks for a bot.
    /// </summary>
    private bool requireBot = true;
    TeamService teamService = SF.Get<TeamService>();
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }
    public string Text
    {
        get
        {
            return _text;
        }
        set
        {
            _text = value;
            NotifyProperty("Text", value);
        }
    }
    public bool ShowLoading
    {
        get
        {
            return _showLoading;
        }

        set
        {
            _showLoading = value;
            NotifyProperty("ShowLoading", value);
        }
    }
    public override void PassParams(params object[] args)
    {
        requireBot = true;
        MultiManager._Instance.ClearBots();

        // Limits passed to the search; the same "EVRARIO_PLAY_TIMES" key is used when jumping to
        // the room scene.
        rs = new RoomSetting("", null, false, false, 0, 999, "EVRARIO_PLAY_TIMES", null);
        botTime = SF.Get<MasterAppSettingService>().FindOne().PvpWaitingTime;
    }
    public override void BeforeShow()
    {
        base.BeforeShow();
        ShowLoading = true;
        ShowText1();
        MultiManager._Instance.ClearCache();
    }
    public override void AfterShow()
    {
        base.AfterShow();
        StartSearch();
    }
    public override void BeforeHide()
    {
        base.BeforeHide();
        ShowLoading = false;
        StopSearch();
        // Also cancels pending ShowText2, ShowText3 and CheckGuest calls, which would otherwise
        // fire after the scene is hidden.
        CancelInvoke();
        MultiManager._Instance.OnUserUpdateCustomData = null;
        MultiManager._Instance.OnChangeSlotCallback = null;
    }

    /// <summary>
    /// Restarts the whole search. Any earlier repeating Search is cancelled first so two schedules
    /// never run at once, and the timer goes back to TIME_OUT, so calling this again also restarts
    /// the botTime wait.
    /// </summary>
    void StartSearch()
    {
        CancelInvoke("Search");
        requireBot = true;
        MultiManager._Instance.Connect(true, true);
        MultiManager._Instance.OnSearchRoomCallback = OnSearchRoomResult;
        timer = TIME_OUT;
        searching = true;
        // First request after two seconds, then every two seconds until StopSearch cancels it.
        InvokeRepeating("Search", 2, 2);//timer
    }

    /// <summary>
    /// Shows the three waiting texts in turn: text 2 after 7 seconds, then text 3 six seconds
    /// later.
    /// </summary>
    void ShowText1()
    {
        Text = GameDefine.PVP_AUTOJOIN_TEXT1;
        Invoke("ShowText2", 7);
    }

    void ShowText2()
    {
        Text = GameDefine.PVP_AUTOJOIN_TEXT2;
        Invoke("ShowText3", 6);
    }
    void ShowText3()
    {
        Text = GameDefine.PVP_AUTOJOIN_TEXT3;
    }

    /// <summary>
    /// Skips the request while offline; when the socket is neither open nor connecting it
    /// reconnects instead and leaves the next step to OnReconnectOK.
    /// </summary>
    void Search()//timer
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpenOrConnecting)
            {
                MultiManager._Instance.OnExistMatch = OnExistMacth;
                MultiManager._Instance.SearchRoomPvP(RoomType.PVP_NORMAL, rs, true, teamService.GetCurrentTeam().UserMonsterList, 1, 1, requireBot);
                // requireBot is only cleared once the socket is fully open, so a request made
                // while still connecting keeps it true for the next tick.
                if (MultiManager._Instance.Service.IsOpen && requireBot)
                {
                    requireBot = false;
                }
            }
            else
            {
                MultiManager._Instance.OnWebsoketOpen = OnReconnectOK;
                MultiManager._Instance.Connect(true, true);
            }
        }
    }

    /// <summary>
    /// Runs once per reconnect because the handler clears itself. If the botTime wait has passed
    /// (timer below TIME_OUT minus botTime, which includes the stopped value -1), it creates a bot
    /// room when bots exist or else restarts the search; otherwise it only resumes the countdown.
    /// </summary>
    public void OnReconnectOK()
    {
        MultiManager._Instance.OnWebsoketOpen = null;
        if (timer < TIME_OUT - botTime)
        {
            if (MultiManager._Instance.BotCount > 0)
            {
                AutoCreateRoom(true);
            }
            else
            {
                StartSearch();
            }
        }
        else
        {

            searching = true;
        }
    }

    public void ReSearch(params object[] args)
    {
        StartSearch();
    }

    /// <summary>
    /// The search is stopped before joining so the repeating Search and its callbacks can't fire
    /// during the join.
    /// </summary>
    public void OnSearchRoomResult(ShownRoom room)
    {
        StopSearch();
        OnMacthingOK(room.RoomId);
    }

    /// <summary>
    /// Leaves matchmaking: clears the join handlers, stops searching, returns to the previous scene
    /// and quits any room joined or created so far.
    /// </summary>
    public void OnCancel()
    {
        MultiManager._Instance.OnAcceptRoomCallback = null;
        MultiManager._Instance.OnExistMatch = null;
        StopSearch();
        SceneManager.Instance.SwitchBackState();
        MultiManager._Instance.ClearBots();
        MultiManager._Instance.QuitRoom();
    }
    public void CancelSearchCallback(params object[] args)
    {
        OnCancel();
    }
    /// <summary>
    /// The dialog offers to search again through ReSearch or give up through CancelSearchCallback.
    /// </summary>
    public void OnMatchingNG()
    {
        SceneManager.Instance.ShowConfirmNewDialog(GameDefine.AUTO_JOIN_FAIL_HEADER, GameDefine.AUTO_JOIN_FAIL_MSG, string.Empty, new Callback(ReSearch), new Callback(CancelSearchCallback));
    }

    /// <summary>
    /// roomToJoin is kept for OnJoinRoomOK, which passes it on when the room isn't one-versus-one.
    /// </summary>
    public void OnMacthingOK(string roomId)
    {
        MultiManager._Instance.OnErrorCallBack = OnJoinRoomFail;
        MultiManager._Instance.OnAcceptRoomCallback = OnJoinRoomOK;
        roomToJoin = roomId;
        MultiManager._Instance.JoinRoomEvrarioMatching(roomId,teamService.GetCurrentTeam().UserMonsterList);
    }

    /// <summary>
    /// A failed join restarts matchmaking with a full TIME_OUT countdown.
    /// </summary>
    public void OnJoinRoomFail(uint errorCode)
    {
        MultiManager._Instance.OnErrorCallBack = null;
        MultiManager._Instance.OnAcceptRoomCallback = null;
        timer = TIME_OUT;
        ReSearch();
    }

    public void OnJoinRoomOK()
    {
        MultiManager._Instance.OnErrorCallBack = null;
        MultiManager._Instance.OnAcceptRoomCallback = null;
        // One-versus-one rooms are finished here: this guest moves itself to slot 2 on team B,
        // picks monster indices 0 to 2, then waits in OnUpdateCustomDataGuest. Other sizes go to
        // the room scene.
        if (MultiManager._Instance.CurRoomMsg.Room.MaxPlayerA == 1 && MultiManager._Instance.CurRoomMsg.Room.MaxPlayerB == 1)
        {
            MultiManager._Instance.OnChangeSlotCallback = OnMemberChangeSlot;
            MultiManager._Instance.OnUserUpdateCustomData = OnUpdateCustomDataGuest;
            MultiManager._Instance.ChangeSlot(MultiManager._Instance.Me.Id, 2, PlayerTeam.TeamB);
            MultiManager._Instance.UserSelectMonster(MultiManager._Instance.Me.Id, new List<int> { 0, 1, 2 });
        }
        else
        {
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVRARIO_ROOM, PvPRoomAction.JOIN_ROOM, roomToJoin, new RoomSetting("EVRARIO_PLAY_TIMES"), false);
        }
    }

    /// <summary>
    /// Does nothing unless the scene is shown. Each frame it reconnects a dropped socket and drives
    /// the bot fallback. With TIME_OUT 120 and botTime 30, the timer counts down from 120. Once it
    /// is below 90, this either switches to a bot room or, with no bots, calls StartSearch, which
    /// resets the timer to 120 and starts another 30-second wait.
    /// </summary>
    void Update()
    {
        if (Status != ContextStatus.SHOW)
            return;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (MultiManager._Instance.Service == null || !MultiManager._Instance.Service.IsOpenOrConnecting)
            {
                MultiManager._Instance.OnWebsoketOpen = OnReconnectOK;
                MultiManager._Instance.Connect(true, true);
            }
        }
        if (searching)
        {
            // A timer of exactly -1 falls to the else branch instead of triggering the fallback.
            if (timer < TIME_OUT - botTime && timer != -1)
            {
                if (MultiManager._Instance.BotCount > 0)
                {
                    timer = -1;
                    StopSearch();
                    // Ends the server-side matching started by Search before the bot room is
                    // created.
                    MultiManager._Instance.CancelMatching();
                    AutoCreateRoom(true);
                }
                else
                {
                    StartSearch();
                }
            }
            else
            {
                timer -= Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// bot selects which handler runs once the server accepts the new room: OnCreatedRoomBot goes
    /// straight to monster selection, while OnCreatedRoom waits for a human guest.
    /// </summary>
    public void AutoCreateRoom(bool bot)
    {
        if (bot)
        {
            MultiManager._Instance.OnAcceptRoomCallback = OnCreatedRoomBot;
        }
        else
        {
            MultiManager._Instance.OnAcceptRoomCallback = OnCreatedRoom;
        }

        MultiManager._Instance.CreateRoomPvP(RoomType.PVP_NORMAL, MultiManager._Instance.Me.Nickname, null,
             teamService.GetCurrentTeam().UserMonsterList, 1, 1, false, bot);
    }

    /// <summary>
    /// Sets this client up as host: it takes slot 1, picks monsters 0 to 2 and calls
    /// AllowSearch(true). It also registers the host handlers that move on once both members have
    /// selected, and starts the four-second guest check.
    /// </summary>
    public void OnCreatedRoom()//started
    {
        MultiManager._Instance.OnAcceptRoomCallback = null;
        MultiManager._Instance.OnExistMatch = null;
        MultiManager._Instance.OnUserUpdateCustomData = OnUpdateCustomDataHost;
        MultiManager._Instance.OnChangeSlotCallback = OnMemberChangeSlot;
        MultiManager._Instance.SelectSlot1();
        MultiManager._Instance.UserSelectMonster(MultiManager._Instance.Me.Id, new List<int> { 0, 1, 2 });
        MultiManager._Instance.AllowSearch(allow: true);
        MultiManager._Instance.SendTime(900);
        MultiManager._Instance.ClearBots();

        Invoke("CheckGuest", 4);
    }
    /// <summary>
    /// this != null is Unity's check that the component hasn't been destroyed, and the check also
    /// stops once the scene is no longer shown. Without a second member, the room is left and
    /// matchmaking restarts.
    /// </summary>
    void CheckGuest()
    {
        if (this != null && Status == ContextStatus.SHOW)
        {
            if (MultiManager._Instance.RoomMembers.Count < 2)
            {
                MultiManager._Instance.QuitRoom();
                StartSearch();
            }
            else
            {
                // A guest is still in the room; checked again so the host searches again if it leaves.
                Invoke("CheckGuest", 4);
            }
        }
    }

    public void OnCreatedRoomBot()//started
    {
        MultiManager._Instance.OnAcceptRoomCallback = null;
        MultiManager._Instance.OnExistMatch = null;
        MultiManager._Instance.SelectSlot1();
        MultiManager._Instance.UpdateBotPvP();
        MultiManager._Instance.SendTime(900);
        MultiManager._Instance.UserSelectMonster(MultiManager._Instance.Me.Id, new List<int> { 0, 1, 2 });
        MultiManager._Instance.ClearBots();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_SELECT_MONSTER, true, true, false);
    }

    /// <summary>
    /// Clears every callback the search and join steps assign, and sets timer to -1 so Update
    /// treats the search as stopped.
    /// </summary>
    public void StopSearch()
    {
        CancelInvoke("Search");
        MultiManager._Instance.OnSearchRoomCallback = null;
        MultiManager._Instance.OnExistMatch = null;
        MultiManager._Instance.OnErrorCallBack = null;
        MultiManager._Instance.OnAcceptRoomCallback = null;
        searching = false;
        timer = -1;
    }
    /// <summary>
    /// Moves the host on once GetSelectedNum reaches 6 with a second member present. Handlers are
    /// cleared first so later updates can't switch scenes again. The guest version differs only in
    /// passing false as the first argument.
    /// </summary>
    void OnUpdateCustomDataHost(UserCustomDataMsg msg)
    {
        if (MultiManager._Instance.GetSelectedNum() >= 6 && MultiManager._Instance.RoomMembers.Count > 1)
        {
            MultiManager._Instance.OnUserUpdateCustomData = null;
            MultiManager._Instance.OnChangeSlotCallback = null;
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVRARIO_SELECT_MONSTER, true, true, false);
        }
    }
    void OnUpdateCustomDataGuest(UserCustomDataMsg msg)
    {
        if (MultiManager._Instance.GetSelectedNum() >= 6 && MultiManager._Instance.RoomMembers.Count > 1)
        {
            MultiManager._Instance.OnUserUpdateCustomData = null;
            MultiManager._Instance.OnChangeSlotCallback = null;
            SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EVRARIO_SELECT_MONSTER, false, true, false);
        }
    }

    /// <summary>
    /// Applies a slot and team change to the matching member. The element is written back because,
    /// if PlayerDto is a struct, m is only a copy.
    /// </summary>
    public void OnMemberChangeSlot(ChangeSlotMsg msg)
    {
        for (int i = 0; i < MultiManager._Instance.RoomMembers.Count; i++)
        {
            PlayerDto m = MultiManager._Instance.RoomMembers[i];
            if (m.Id == msg.UserId)
            {
                m.Slot = msg.Slot;
                m.Team = msg.Team;
                MultiManager._Instance.RoomMembers[i] = m;
            }
        }
    }

    [Show]
    public void OnExistMacth()
    {
        StopSearch();
        AutoCreateRoom(false);
    }
    [Show]
    public void SimulateDisconnect()
    {
        // Closing the socket lets Update's reconnect path and OnReconnectOK be exercised.
        MultiManager._Instance.Service.CloseConnection();
    }
}
