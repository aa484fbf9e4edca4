using System.Collections.Generic;
using AppData;
using Gameprotobuf;
using MultiData;
using Foundation.Databinding.Model;

/// <summary>
/// The co-op room (SceneRoom, and SceneRoomGSB for the guild score battle): the host creates the
/// room for a stage, a guest joins one by id, and both see the four slots fill as members come and
/// go. The host may kick a member and starts the battle; a guest leaves when kicked or when the
/// room closes. Tapping a member's monster (RoomMemberController) hides the buttons, sets
/// isStartZooming and opens the monster detail over the zoomed-in room, which keeps the room and
/// its connection until it is shown again.
/// Arguments: the MultiType, the MultiRole, the RoomSetting, then for a guest the room id, for a
/// host the UserArea, the UserStage, a flag, the UserTeam and whether computer players are allowed.
/// </summary>
public class SceneRoomViewModel : SceneContext
{
    /// <summary>
    /// Slots of a co-op room; slot 1 is the host.
    /// </summary>
    private const int MAX_MEMBER = 4;

    public ObservableCollection<RoomMemberInfo> ListMember = new ObservableCollection<RoomMemberInfo>();

    /// <summary>
    /// Set by a member slot before it opens the monster detail, so hiding the room keeps it open.
    /// </summary>
    public bool isStartZooming = false;

    private MultiType multiType;
    private MultiRole role;
    private RoomSetting roomSetting;
    private string roomId;
    private UserArea userArea;
    private UserStage userStage;
    private UserTeam team;
    private bool isOnCom;

    /// <summary>
    /// True once the server accepted this client into the room.
    /// </summary>
    private bool isInRoom = false;

    private bool _isShowButton = true;
    private bool _isHost = false;
    private bool _isCanStart = false;
    private string _roomName = string.Empty;

    public bool IsShowButton
    {
        get { return _isShowButton; }
        set
        {
            _isShowButton = value;
            NotifyProperty("IsShowButton", value);
        }
    }

    public bool IsHost
    {
        get { return _isHost; }
        set
        {
            _isHost = value;
            NotifyProperty("IsHost", value);
        }
    }

    /// <summary>
    /// Only the host may kick members.
    /// </summary>
    public bool IsAllowKick
    {
        get { return _isHost; }
    }

    /// <summary>
    /// The host can start once the room holds at least two players.
    /// </summary>
    public bool IsCanStart
    {
        get { return _isCanStart; }
        set
        {
            _isCanStart = value;
            NotifyProperty("IsCanStart", value);
        }
    }

    public string RoomName
    {
        get { return _roomName; }
        set
        {
            _roomName = value;
            NotifyProperty("RoomName", value);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        OnBtnBackClick = OnLeaveClick;
    }

    /// <summary>
    /// A new room is taken only from a full argument list; coming back to the room (from the
    /// monster detail) keeps the room it is in.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args == null || args.Length < 4 || !(args[0] is MultiType))
        {
            return;
        }

        multiType = (MultiType)args[0];
        role = (MultiRole)args[1];
        roomSetting = args[2] as RoomSetting;
        roomId = null;
        userArea = null;
        userStage = null;
        team = null;
        isOnCom = false;
        if (role == MultiRole.GUEST)
        {
            roomId = args[3] as string;
            team = SF.Get<TeamService>().GetCurrentTeam();
        }
        else
        {
            userArea = args[3] as UserArea;
            userStage = args.Length > 4 ? args[4] as UserStage : null;
            team = args.Length > 6 ? args[6] as UserTeam : SF.Get<TeamService>().GetCurrentTeam();
            isOnCom = args.Length > 7 && args[7] is bool && (bool)args[7];
        }
        IsHost = role == MultiRole.HOST;
        RoomName = roomSetting != null ? roomSetting.RoomName : string.Empty;
        isInRoom = false;
        isStartZooming = false;
        ResetMembers();
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        IsShowButton = true;
        isStartZooming = false;
        RegisterCallbacks();
        if (!isInRoom)
        {
            EnterRoom();
        }
        else
        {
            RefreshMembers(MultiManager._Instance.RoomMembers);
        }
    }

    /// <summary>
    /// Going to the monster detail or into the started battle keeps the room; any other way out leaves it.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        if (!isStartZooming)
        {
            RemoveCallbacks();
            if (isInRoom)
            {
                isInRoom = false;
                MultiManager._Instance.QuitRoom();
            }
        }
    }

    public void HideButton()
    {
        IsShowButton = false;
    }

    /// <summary>
    /// The host removes a member from the room; the server then sends the new member list.
    /// </summary>
    public void KickUser(RoomMemberInfo memberInfo)
    {
        if (!IsAllowKick || memberInfo == null || string.IsNullOrEmpty(memberInfo.Id))
        {
            return;
        }
        MultiManager._Instance.KickUser(MultiManager._Instance.Me.Id, memberInfo.Id);
    }

    public void OnStartClick()
    {
        if (IsHost && IsCanStart)
        {
            MultiManager._Instance.StartBattle();
        }
    }

    /// <summary>
    /// The host of a QR room shows the room as a QR code, in the form the guest's scan is read in
    /// (MultiManager.GetRoomInfoFromURL).
    /// </summary>
    public void OnShowQRCode()
    {
        var curRoom = MultiManager._Instance.CurRoomMsg;
        if (IsHost && curRoom != null && curRoom.Room != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QR_CODE, null, "room_id=" + curRoom.Room.Id + "&point_type=" + roomSetting.PointType
                + "&from=" + multiType + "&type=" + Battle.BattleType.MULTI + "&stage_id=" + userStage.StageId);
        }
    }

    /// <summary>
    /// The host of a LINE room shares the invite (message, area, stage, passcode).
    /// </summary>
    public void OnInviteLine()
    {
        if (IsHost && MultiManager._Instance.CurRoomMsg != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INVITE_MULTI_VIA_LINE, null, roomSetting.Message ?? string.Empty, userArea.AreaName, userStage.Title, roomSetting.PassCode);
        }
    }

    public void OnLeaveClick()
    {
        RemoveCallbacks();
        if (isInRoom)
        {
            isInRoom = false;
            MultiManager._Instance.QuitRoom();
        }
        SceneManager.Instance.SwitchBackState();
    }

    /// <summary>
    /// Creates the room (host) or joins it (guest); when the socket is not open it is opened first
    /// and the room is entered once it is.
    /// </summary>
    private void EnterRoom()
    {
        MultiManager manager = MultiManager._Instance;
        if (manager.Service == null || !manager.Service.IsOpenOrConnecting)
        {
            manager.OnWebsoketOpen = EnterRoom;
            manager.Connect(true, true);
            return;
        }
        manager.OnWebsoketOpen = null;
        SceneManager.Instance.ShowLoading(true, true);
        if (role == MultiRole.HOST)
        {
            if (roomSetting == null || userStage == null || team == null)
            {
                SceneManager.Instance.HideLoading();
                return;
            }
            manager.CreateRoomMulti(roomSetting.RoomName, roomSetting.PassCode, roomSetting.CheckFriend, roomSetting.MinPoint, roomSetting.MaxPoint,
                userStage.StageId, team.UserMonsterList, roomSetting.Attributes, MAX_MEMBER, 0, roomSetting.Message, roomSetting.CheckGuild,
                CurrentContextEnum == ContextEnum.SCENE_ROOM_GSB);
        }
        else
        {
            if (team == null)
            {
                SceneManager.Instance.HideLoading();
                return;
            }
            manager.JoinRoomMulti(roomId, roomSetting != null ? roomSetting.PassCode : string.Empty, team.UserMonsterList, false);
        }
    }

    private void RegisterCallbacks()
    {
        MultiManager manager = MultiManager._Instance;
        manager.OnAcceptRoomCallback = OnAcceptRoom;
        manager.OnMemberUpdateCallback = RefreshMembers;
        manager.OnKickCallback = OnKick;
        manager.OnCloseRoomCallback = OnCloseRoom;
        manager.OnStartGameCallback = OnStartBattle;
        manager.OnErrorCallBack = OnRoomError;
    }

    private void RemoveCallbacks()
    {
        MultiManager manager = MultiManager._Instance;
        manager.OnAcceptRoomCallback = null;
        manager.OnMemberUpdateCallback = null;
        manager.OnKickCallback = null;
        manager.OnCloseRoomCallback = null;
        manager.OnStartGameCallback = null;
        manager.OnErrorCallBack = null;
        manager.OnWebsoketOpen = null;
    }

    private void OnAcceptRoom()
    {
        isInRoom = true;
        SceneManager.Instance.HideLoading();
        RefreshMembers(MultiManager._Instance.RoomMembers);
    }

    /// <summary>
    /// The room could not be created or joined: back to the screen before.
    /// </summary>
    private void OnRoomError(uint code)
    {
        if (isInRoom)
        {
            return;
        }
        SceneManager.Instance.HideLoading();
        RemoveCallbacks();
        // The dialog shows the server's error code; closing it goes back.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CANNOT_JOIN_ROOM, DialogContext.CreateCallBacks(new Callback(OnJoinFailClose)), code);
    }

    private void OnJoinFailClose(params object[] args)
    {
        SceneManager.Instance.SwitchBackState();
    }

    private void OnKick(KickRoomMsg msg)
    {
        if (msg != null && msg.UserId == MultiManager._Instance.Me.Id)
        {
            LeaveClosedRoom();
        }
    }

    private void OnCloseRoom()
    {
        LeaveClosedRoom();
    }

    /// <summary>
    /// The server took this client out of the room (kicked, or the room closed).
    /// </summary>
    private void LeaveClosedRoom()
    {
        isInRoom = false;
        RemoveCallbacks();
        SceneManager.Instance.HideLoading();
        if (Status == ContextStatus.SHOW)
        {
            SceneManager.Instance.SwitchBackState();
        }
    }

    private void ResetMembers()
    {
        ListMember.Clear();
        for (int slot = 1; slot <= MAX_MEMBER; slot++)
        {
            ListMember.Add(new RoomMemberInfo(slot));
        }
        IsCanStart = false;
    }

    /// <summary>
    /// One entry a slot, 1 to 4: the member in that slot, or an empty placeholder.
    /// </summary>
    private void RefreshMembers(List<PlayerDto> players)
    {
        ListMember.Clear();
        int count = 0;
        for (int slot = 1; slot <= MAX_MEMBER; slot++)
        {
            PlayerDto player = null;
            if (players != null)
            {
                player = players.Find(p => p != null && p.Slot == slot);
            }
            if (player != null)
            {
                ListMember.Add(new RoomMemberInfo(player, slot));
                count++;
            }
            else
            {
                ListMember.Add(new RoomMemberInfo(slot));
            }
        }
        IsCanStart = IsHost && count >= 2;
    }

    /// <summary>
    /// The server started the game: every member's monsters go to the battle with their owner, in
    /// slot order, the host with its area and stage, a guest with the master data of the room's
    /// stage.
    /// </summary>
    private void OnStartBattle()
    {
        MultiManager manager = MultiManager._Instance;
        isStartZooming = false;
        // The room goes on into the battle (its GAMETALK), which leaves it itself.
        isInRoom = false;
        RemoveCallbacks();
        SceneManager.Instance.SkipShowSystemDialog = true;
        manager.ClearQuitRoomCache(false);

        List<PlayerDto> players = new List<PlayerDto>(manager.RoomMembers);
        players.Sort((x, y) => x.Slot.CompareTo(y.Slot));
        Dictionary<AppData.UserMonster, string> monsters = new Dictionary<AppData.UserMonster, string>();
        foreach (PlayerDto player in players)
        {
            foreach (AppData.UserMonster monster in MultiManager.GetUserMonsterList(player))
            {
                monsters.Add(monster, player.Id);
            }
        }

        if (IsHost)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, Battle.BattleType.MULTI, true, monsters, userArea, userStage, players);
        }
        else
        {
            string stageId = manager.CurRoomMsg != null && manager.CurRoomMsg.Room != null ? manager.CurRoomMsg.Room.StageId : null;
            StageService stageService = SF.Get<StageService>();
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, Battle.BattleType.MULTI, false, monsters, stageService.GetArea(stageId), stageService.GetMasterStage(stageId), players);
        }
    }
}
