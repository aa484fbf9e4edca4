using System.Collections.Generic;
using AppData;
using Gameprotobuf;
using Foundation.Databinding.Model;

/// <summary>
/// The Evrario (versus) room: the host creates it and picks the match type (1 vs 1 ... 1 vs 3)
/// in the PvP setting scene; guests join it from the auto-join (already joined), a room list, a
/// QR code or an invite (with the passcode). The slots run 1 to MaxPlayerA + MaxPlayerB, the
/// first MaxPlayerA on team A (slot 1 is the host), the rest on team B; a member takes an empty
/// slot by tapping it. While the room is open to search the empty slots spin. Once every slot is
/// filled the host sends the team layout (UpdateSlot); when the server confirms it every member
/// goes on to the monster selection. The host may kick a member (who is told so and sent back),
/// set the room's passcode, show the room as a QR code or invite through LINE; leaving asks first.
/// Arguments: a PvPRoomAction, then for SELECT_MODE the arena-rule flag, for JOIN_ROOM and
/// JOIN_ROOM_PRIVATE the room id, the RoomSetting and the arena-rule flag; coming back from the
/// PvP setting: MultiRole.HOST, a flag and "unblock_join".
/// </summary>
public class SceneEvrarioRoom : SceneContext
{
    private const string UNBLOCK_JOIN = "unblock_join";

    public ObservableCollection<PvPData.PvPRoomMember> ListSlot = new ObservableCollection<PvPData.PvPRoomMember>();
    public ObservableCollection<PvPData.EvrarioMemberInfo> ListMember = new ObservableCollection<PvPData.EvrarioMemberInfo>();

    private PvPRoomAction action;
    private string roomId;
    private RoomSetting roomSetting;
    private bool isPvpArenaRule;
    private UserTeam team;

    /// <summary>
    /// True once the server accepted this client into the room.
    /// </summary>
    private bool isInRoom;
    /// <summary>
    /// Set when the room is left for a screen that keeps it (the PvP setting, the monster
    /// selection), so hiding does not quit it.
    /// </summary>
    private bool isKeepRoom;
    private bool isTeamSent;

    private bool _isHost;
    private bool _isSearching;
    private bool _isSelectedSlot;
    private bool _isFull;
    private string _roomName = string.Empty;
    private string _pvpTypeText = string.Empty;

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
    /// The room is open to searching players and not yet full.
    /// </summary>
    public bool IsSearching
    {
        get { return _isSearching; }
        set
        {
            _isSearching = value;
            NotifyProperty("IsSearching", value);
        }
    }

    /// <summary>
    /// This player holds a slot of the room.
    /// </summary>
    public bool IsSelectedSlot
    {
        get { return _isSelectedSlot; }
        set
        {
            _isSelectedSlot = value;
            NotifyProperty("IsSelectedSlot", value);
        }
    }

    public bool IsFull
    {
        get { return _isFull; }
        set
        {
            _isFull = value;
            NotifyProperty("IsFull", value);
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

    /// <summary>
    /// The match type, e.g. "2vs2".
    /// </summary>
    public string PvPTypeText
    {
        get { return _pvpTypeText; }
        set
        {
            _pvpTypeText = value;
            NotifyProperty("PvPTypeText", value);
        }
    }

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.NONE; }
    }

    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum> { ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER };
    }

    public override void BeforeLoad()
    {
        base.BeforeLoad();
        OnBtnBackClick = OnLeaveClick;
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        isKeepRoom = false;
        if (args == null || args.Length == 0)
        {
            return;
        }

        // Back from the PvP setting: the room is kept, joins are opened again.
        if (args[0] is MultiRole)
        {
            IsHost = (MultiRole)args[0] == MultiRole.HOST;
            isInRoom = MultiManager._Instance.CurRoomMsg != null;
            if (team == null)
            {
                team = SF.Get<TeamService>().GetCurrentTeam();
            }
            if (args.Length > 2 && UNBLOCK_JOIN.Equals(args[2]) && IsHost && isInRoom)
            {
                MultiManager._Instance.UnblockJoin();
                MultiManager._Instance.AllowSearch(true);
            }
            return;
        }

        if (!(args[0] is PvPRoomAction))
        {
            return;
        }
        action = (PvPRoomAction)args[0];
        roomId = null;
        roomSetting = null;
        isPvpArenaRule = false;
        isTeamSent = false;
        team = SF.Get<TeamService>().GetCurrentTeam();
        if (action == PvPRoomAction.SELECT_MODE || action == PvPRoomAction.CREATE_ROOM || action == PvPRoomAction.AUTO_CREATE_ROOM)
        {
            isPvpArenaRule = args.Length > 1 && args[1] is bool && (bool)args[1];
            IsHost = true;
            isInRoom = false;
        }
        else
        {
            roomId = args.Length > 1 ? args[1] as string : null;
            roomSetting = args.Length > 2 ? args[2] as RoomSetting : null;
            isPvpArenaRule = args.Length > 3 && args[3] is bool && (bool)args[3];
            IsHost = false;
            // The auto-join has already joined the room it opens.
            var curRoom = MultiManager._Instance.CurRoomMsg;
            isInRoom = action == PvPRoomAction.JOIN_ROOM && curRoom != null && curRoom.Room != null && curRoom.Room.Id == roomId;
        }
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        isKeepRoom = false;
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

    public override void BeforeHide()
    {
        base.BeforeHide();
        RemoveCallbacks();
        if (!isKeepRoom && isInRoom)
        {
            isInRoom = false;
            MultiManager._Instance.QuitRoom();
        }
    }

    #region Buttons

    /// <summary>
    /// Takes an empty slot (a member slot controller's tap).
    /// </summary>
    public void OnSelectSlot(PvPData.PvPRoomMember member)
    {
        if (!isInRoom || member == null || !member.IsEmpty || isTeamSent)
        {
            return;
        }
        MultiManager._Instance.ChangeSlot(MultiManager._Instance.Me.Id, member.Slot, member.Team);
    }

    /// <summary>
    /// The host opens the match type choice; joins are blocked meanwhile, so the room cannot
    /// outgrow the chosen type.
    /// </summary>
    public void OnSettingClick()
    {
        if (!IsHost || !isInRoom || isTeamSent)
        {
            return;
        }
        var members = MultiManager._Instance.RoomMembers ?? new List<PlayerDto>();
        var ids = new List<string>();
        foreach (var member in members)
        {
            ids.Add(member.Id);
        }
        MultiManager._Instance.BlockJoin(ids);
        isKeepRoom = true;
        SceneManager.Instance.ForSwitchState(ContextEnum.SCENE_PVP_SETTING, GetAvailableTypes(members.Count));
    }

    public void OnKick(PvPData.PvPRoomMember member)
    {
        if (!IsHost || member == null || member.IsEmpty || member.Id == MultiManager._Instance.Me.Id)
        {
            return;
        }
        MultiManager._Instance.KickUser(MultiManager._Instance.Me.Id, member.Id);
    }

    /// <summary>
    /// Shows the room as a QR code, in the form the scan is read in (MultiManager.GetRoomInfoFromURL).
    /// </summary>
    public void OnShowQRCode()
    {
        var curRoom = MultiManager._Instance.CurRoomMsg;
        if (curRoom != null && curRoom.Room != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_QR_CODE, null, "room_id=" + curRoom.Room.Id + "&point_type=" + curRoom.Room.PointType
                + "&type=" + Battle.BattleType.PVP + "&arena=" + isPvpArenaRule);
        }
    }

    /// <summary>
    /// The host sets or clears the room's passcode (DialogPvPPasscode); a passcode search then finds the room.
    /// </summary>
    public void OnPasscodeClick()
    {
        var curRoom = MultiManager._Instance.CurRoomMsg;
        if (!IsHost || !isInRoom || curRoom == null || curRoom.Room == null)
        {
            return;
        }
        var setting = new RoomSetting("EVRARIO_PLAY_TIMES");
        setting.PassCode = curRoom.Room.Passcode;
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_PVP_PASSCODE, DialogContext.CreateCallBacks(new Callback(OnPasscodeSet)), setting);
    }

    public void OnPasscodeSet(params object[] args)
    {
        var setting = args != null && args.Length > 0 ? args[0] as RoomSetting : null;
        var curRoom = MultiManager._Instance.CurRoomMsg;
        if (setting == null || !isInRoom || curRoom == null || curRoom.Room == null)
        {
            return;
        }
        curRoom.Room.Passcode = setting.PassCode;
        MultiManager._Instance.ChangePasscode(setting.PassCode);
    }

    public void OnInviteLine()
    {
        var curRoom = MultiManager._Instance.CurRoomMsg;
        if (curRoom != null && curRoom.Room != null)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_INVITE_PVP_VIA_LINE, null, curRoom.Room.Name ?? RoomName, curRoom.Room.Passcode ?? string.Empty);
        }
    }

    public void OnLeaveClick()
    {
        SceneManager.Instance.ShowConfirmNewDialog(GameDefine.CONFIRM_QUIT_ROOM_PVP_HEADER, GameDefine.CONFIRM_QUIT_ROOM_PVP_TITLE,
            GameDefine.CONFIRM_QUIT_ROOM_PVP_MSG, OnConfirmLeave);
    }

    public void OnConfirmLeave(params object[] args)
    {
        LeaveRoom();
    }

    /// <summary>
    /// Counts the members against the room's size; a full room stops the search, and the host then
    /// sends the team layout, which starts the monster selection for everyone.
    /// </summary>
    public void CheckFull()
    {
        var manager = MultiManager._Instance;
        int maxA = manager.GetMaxMemberNum(PlayerTeam.TeamA);
        int maxB = manager.GetMaxMemberNum(PlayerTeam.TeamB);
        int count = manager.RoomMembers != null ? manager.RoomMembers.Count : 0;
        IsFull = isInRoom && maxA + maxB > 0 && count >= maxA + maxB;
        IsSearching = isInRoom && !IsFull && manager.CurRoomMsg != null && manager.CurRoomMsg.Room.AllowSearch;
        if (!IsFull || !IsHost || isTeamSent)
        {
            return;
        }

        isTeamSent = true;
        manager.AllowSearch(false);
        var teamInfos = new List<TeamInfo>();
        foreach (var slot in ListSlot)
        {
            if (!slot.IsEmpty)
            {
                teamInfos.Add(new TeamInfo { UserId = slot.Id, Slot = (uint)slot.Slot, Team = slot.Team });
            }
        }
        // Members not yet in a slot take the free ones in order.
        int nextSlot = 1;
        foreach (var member in manager.RoomMembers)
        {
            if (teamInfos.Exists(t => t.UserId == member.Id))
            {
                continue;
            }
            while (teamInfos.Exists(t => t.Slot == nextSlot))
            {
                nextSlot++;
            }
            teamInfos.Add(new TeamInfo { UserId = member.Id, Slot = (uint)nextSlot, Team = TeamOfSlot(nextSlot, maxA) });
        }
        manager.UpdateSlot(teamInfos);
    }

    #endregion

    #region Room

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
        if (team == null)
        {
            return;
        }
        SceneManager.Instance.ShowLoading(true, true);
        if (IsHost)
        {
            manager.CreateRoomPvP(RoomType.PVP_NORMAL, manager.Me.Nickname, null, team.UserMonsterList, 1, 1, false, false,
                isPvpArenaRule: isPvpArenaRule);
        }
        else
        {
            string passCode = roomSetting != null ? roomSetting.PassCode : null;
            manager.JoinRoomPvP(RoomType.PVP_NORMAL, roomId, passCode, team.UserMonsterList, action == PvPRoomAction.JOIN_ROOM, false);
        }
    }

    private void RegisterCallbacks()
    {
        MultiManager manager = MultiManager._Instance;
        manager.OnAcceptRoomCallback = OnAcceptRoom;
        manager.OnMemberUpdateCallback = RefreshMembers;
        manager.OnChangeSlotCallback = OnChangeSlot;
        manager.OnChangeMaxPlayerCallback = OnChangeMaxPlayer;
        manager.OnServerUpdateTeamCallback = OnServerUpdateTeam;
        manager.OnKickCallback = OnKicked;
        manager.OnCloseRoomCallback = OnCloseRoom;
        manager.OnErrorCallBack = OnRoomError;
    }

    private void RemoveCallbacks()
    {
        MultiManager manager = MultiManager._Instance;
        manager.OnAcceptRoomCallback = null;
        manager.OnMemberUpdateCallback = null;
        manager.OnChangeSlotCallback = null;
        manager.OnChangeMaxPlayerCallback = null;
        manager.OnServerUpdateTeamCallback = null;
        manager.OnKickCallback = null;
        manager.OnCloseRoomCallback = null;
        manager.OnErrorCallBack = null;
        manager.OnWebsoketOpen = null;
    }

    private void OnAcceptRoom()
    {
        isInRoom = true;
        SceneManager.Instance.HideLoading();
        var manager = MultiManager._Instance;
        if (IsHost)
        {
            // The host sits in slot 1 and opens the room to searches, then chooses the match type.
            manager.SelectSlot1();
            manager.AllowSearch(true);
            RefreshMembers(manager.RoomMembers);
            if (action == PvPRoomAction.SELECT_MODE)
            {
                action = PvPRoomAction.NONE;
                OnSettingClick();
            }
            return;
        }
        RefreshMembers(manager.RoomMembers);
    }

    private void OnRoomError(uint code)
    {
        if (isInRoom)
        {
            return;
        }
        SceneManager.Instance.HideLoading();
        RemoveCallbacks();
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_CANNOT_JOIN_ROOM, DialogContext.CreateCallBacks(new Callback(OnBackToMode)), code);
    }

    private void OnChangeSlot(ChangeSlotMsg msg)
    {
        var members = MultiManager._Instance.RoomMembers;
        if (msg == null || members == null)
        {
            return;
        }
        for (int i = 0; i < members.Count; i++)
        {
            if (members[i].Id == msg.UserId)
            {
                PlayerDto member = members[i];
                member.Slot = msg.Slot;
                member.Team = msg.Team;
                members[i] = member;
            }
        }
        RefreshMembers(members);
    }

    private void OnChangeMaxPlayer(ChangeMaxPlayer msg)
    {
        RefreshMembers(MultiManager._Instance.RoomMembers);
    }

    /// <summary>
    /// The server confirmed the teams: every member goes on to choose monsters.
    /// </summary>
    private void OnServerUpdateTeam(List<TeamInfo> infos)
    {
        var members = MultiManager._Instance.RoomMembers;
        if (infos != null && members != null)
        {
            for (int i = 0; i < members.Count; i++)
            {
                TeamInfo info = infos.Find(t => t.UserId == members[i].Id);
                if (info != null)
                {
                    PlayerDto member = members[i];
                    member.Slot = info.Slot;
                    member.Team = info.Team;
                    members[i] = member;
                }
            }
        }
        // In 1 vs 1 the monster selection has nothing to choose: each player plays his first three
        // monsters, as in the auto-match's 1 vs 1 rooms.
        if (MultiManager._Instance.GetMaxMemberNum(PlayerTeam.TeamA) == 1 && MultiManager._Instance.GetMaxMemberNum(PlayerTeam.TeamB) == 1)
        {
            MultiManager._Instance.UserSelectMonster(MultiManager._Instance.Me.Id, new List<int> { 0, 1, 2 });
        }
        isKeepRoom = true;
        RemoveCallbacks();
        SceneManager.Instance.ForSwitchState(ContextEnum.SCENE_EVRARIO_SELECT_MONSTER, IsHost, true, isPvpArenaRule);
    }

    private void OnKicked(KickRoomMsg msg)
    {
        if (msg == null || msg.UserId != MultiManager._Instance.Me.Id)
        {
            return;
        }
        isInRoom = false;
        RemoveCallbacks();
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_KICK_PVP, DialogContext.CreateCallBacks(new Callback(OnBackToMode)));
    }

    private void OnCloseRoom()
    {
        isInRoom = false;
        RemoveCallbacks();
        if (Status == ContextStatus.SHOW)
        {
            OnBackToMode();
        }
    }

    private void LeaveRoom()
    {
        RemoveCallbacks();
        if (isInRoom)
        {
            isInRoom = false;
            MultiManager._Instance.QuitRoom();
        }
        OnBackToMode();
    }

    private void OnBackToMode(params object[] args)
    {
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE);
    }

    /// <summary>
    /// One slot entry a position, 1 to MaxPlayerA + MaxPlayerB, and one member entry a player in
    /// the room, in the order they are listed.
    /// </summary>
    private void RefreshMembers(List<PlayerDto> players)
    {
        var manager = MultiManager._Instance;
        int maxA = manager.GetMaxMemberNum(PlayerTeam.TeamA);
        int maxB = manager.GetMaxMemberNum(PlayerTeam.TeamB);
        if (maxA + maxB == 0)
        {
            maxA = 1;
            maxB = 1;
        }
        PvPTypeText = string.Format("{0}vs{1}", maxA, maxB);
        var curRoom = manager.CurRoomMsg;
        RoomName = curRoom != null && curRoom.Room != null ? curRoom.Room.Name : string.Empty;

        string myId = manager.Me != null ? manager.Me.Id : null;
        bool selected = false;
        ListSlot.Clear();
        for (int slot = 1; slot <= maxA + maxB; slot++)
        {
            PlayerDto player = players != null ? players.Find(p => p != null && p.Slot == slot && p.Team != PlayerTeam.None) : null;
            if (player != null)
            {
                var member = new PvPData.PvPRoomMember(player);
                member.Team = TeamOfSlot(slot, maxA);
                member.IsLeader = player.Master;
                ListSlot.Add(member);
                if (player.Id == myId)
                {
                    selected = true;
                }
            }
            else
            {
                ListSlot.Add(new PvPData.PvPRoomMember(slot, TeamOfSlot(slot, maxA)));
            }
        }
        IsSelectedSlot = selected;

        ListMember.Clear();
        if (players != null)
        {
            for (int i = 0; i < players.Count; i++)
            {
                ListMember.Add(new PvPData.EvrarioMemberInfo(players[i], i + 1));
            }
        }
        for (int i = ListMember.Count; i < maxA + maxB; i++)
        {
            ListMember.Add(new PvPData.EvrarioMemberInfo(i + 1));
        }

        CheckFull();
    }

    private static PlayerTeam TeamOfSlot(int slot, int maxA)
    {
        return slot <= maxA ? PlayerTeam.TeamA : PlayerTeam.TeamB;
    }

    /// <summary>
    /// The match types the room can still take: those with at least as many places as members.
    /// </summary>
    private static List<PvPType> GetAvailableTypes(int memberCount)
    {
        var types = new List<PvPType>();
        if (memberCount <= 2) types.Add(PvPType.ONE_VS_ONE);
        if (memberCount <= 4) types.Add(PvPType.TWO_VS_TWO);
        if (memberCount <= 6) types.Add(PvPType.THREE_VS_THREE);
        if (memberCount <= 4) types.Add(PvPType.ONE_VS_THREE);
        return types;
    }

    #endregion
}
