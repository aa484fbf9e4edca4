/*
 * Runs a multiplayer pre-battle room in which two teams of players pick monsters, mark themselves
 * ready and then enter a PvP battle. When shown, it reads both team sizes from MultiManager,
 * rebuilds the team slot lists from the room members, hooks its handlers onto MultiManager
 * callbacks and starts a countdown that the host broadcasts and guests request. Member updates,
 * quits, timer ticks, errors and socket closes arrive through those callbacks and either refresh
 * the teams, show dialogs or send the player back to the mode scene through QuitRoom. When the
 * start callback fires, it gathers each team's chosen monsters, unhooks the callbacks and, once
 * any scene transition has settled, switches to the battle scene. AfterHide, QuitRoom and
 * OnStartBattle each unhook the handlers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PvPData;
using AppData;
using BattleProto;
using Spine.Unity;
using System;
using Gameprotobuf;
using Foundation.Databinding.Model;
using UserMonster = AppData.UserMonster;

public class SceneEvrarioSelectMonster : SceneContext
{
    [SerializeField]
    bool _isHost;

    /// <summary>
    /// Each bindable property here stores its backing field and then calls NotifyProperty with its
    /// own name, so bound UI elements refresh on every assignment.
    /// </summary>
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
    /// Set false in a one-versus-one room and while the local player is ready; otherwise true.
    /// </summary>
    [SerializeField]
    bool _enableSelectMonster;

    public bool EnableSelectMonster
    {
        get { return _enableSelectMonster; }
        set
        {
            _enableSelectMonster = value;
            NotifyProperty("EnableSelectMonster", value);
        }
    }

    [SerializeField]
    string _buttonReadyText;

    public string ButtonReadyText
    {
        get { return _buttonReadyText; }
        set
        {
            _buttonReadyText = value;
            NotifyProperty("ButtonReadyText", value);
        }
    }

    /// <summary>
    /// The local player's ready state. ButtonReady toggles it and sends it to the room, and
    /// RemindSelectReady reads it.
    /// </summary>
    bool isReady;
    /// <summary>
    /// Slot lists for the two teams. UpdateTeam clears and refills them, with one entry per slot
    /// number, whether that slot is filled or empty.
    /// </summary>
    public ObservableCollection<PvPSlot> teamA = new ObservableCollection<PvPSlot>();
    public ObservableCollection<PvPSlot> teamB = new ObservableCollection<PvPSlot>();
    public AttachSound soundRemindReady;
    /// <summary>
    /// Realtime stamp of the last throttled disconnect dialog. It is reset to 0 in PassParams and
    /// BeforeHide so the next disconnect dialog is not held back.
    /// </summary>
    public float timeShowMessage;
    public bool IsReady
    {
        get { return isReady; }
        set
        {
            isReady = value;
            NotifyProperty("IsReady", value);
        }
    }
    /// <summary>
    /// Seconds left in the countdown. Once the start has been handled in Update, it is set to -1 so
    /// that branch does not run again.
    /// </summary>
    float _timer = 60f;
    public float Timer
    {
        get { return _timer; }
        set
        {
            _timer = value;
            NotifyProperty("Timer", value);
        }
    }

    string _curTime;
    public string CurTime
    {
        get { return _curTime; }
        set
        {
            _curTime = value;
            NotifyProperty("CurTime", value);
        }
    }

    bool _showButton;
    public bool ShowButton
    {
        get { return _showButton; }
        set
        {
            _showButton = value;
            NotifyProperty("ShowButton", value);
        }
    }

    /// <summary>
    /// No footer button is highlighted on this scene.
    /// </summary>
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.NONE;
        }
    }

    /// <summary>
    /// The header and footer modules are hidden while this scene is shown.
    /// </summary>
    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum> { ContextEnum.MODULE_HEADER, ContextEnum.MODULE_FOOTER };
    }
   

    /// <summary>
    /// args[0] carries the host flag and args[2] the arena-rule flag that is later passed to the
    /// battle scene. If the socket service is missing or closed, disconnectBeforeShow makes
    /// BeforeShow skip all setup and a forced disconnect dialog is shown instead.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        timeShowMessage = 0;
        disconnectBeforeShow = false;
        if (args != null && args.Length > 0)
        {
            IsHost = (bool)args[0];
            isPvpArenaRule = (bool)args[2];
        }
        Logger.Log("~~~~~~ EvrarioSelectMonster Passparam: " + (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpen));
        if (MultiManager._Instance.Service == null || !MultiManager._Instance.Service.IsOpen)
        {
            disconnectBeforeShow = true;
            OnDisconnectSpecialEvrario();
        }
    }

    /// <summary>
    /// emptySlots holds placeholder objects created from emptySlotObj under gridTeamA. They pad
    /// team A's grid to three cells.
    /// </summary>
    public GameObject emptySlotObj;
    public Transform gridTeamA;
    public List<GameObject> emptySlots = new List<GameObject>();
    /// <summary>
    /// This flag is true while OnMemberUpdate is working, so QueueUpdateMember queues new updates
    /// instead of starting another one.
    /// </summary>
    bool executingUpdateMember;
    int maxTeamA;
    int maxTeamB;
    bool disconnectBeforeShow;
    public bool isPvpArenaRule;
    /// <summary>
    /// maxTeamA and maxTeamB must be read before the member update, because UpdateTeam uses them
    /// for slot numbering. The listeners are then registered and the countdown is set.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();
        if (disconnectBeforeShow)
        {
            return;
        }
        maxTeamA = MultiManager._Instance.GetMaxMemberNum(PlayerTeam.TeamA);
        maxTeamB = MultiManager._Instance.GetMaxMemberNum(PlayerTeam.TeamB);
        
        QueueUpdateMember(null);

        RegisterEventListener();

       
       
        ButtonReadyText = GameDefine.EVRARIO_READY;
        IsReady = false;
        // In a one-versus-one room there is nothing to choose, because AddMonster then takes every
        // monster of each player.
        if (maxTeamA == 1 && maxTeamB == 1)
        {
            EnableSelectMonster = false;
        } else
        {
            EnableSelectMonster = true;
        }
        if (IsHost)
        {
            // The host sets the countdown locally and broadcasts it: 1 second for one-versus-one,
            // 60 otherwise.
            if (maxTeamA == 1 && maxTeamB == 1)
            {
                Timer = 1f;
                MultiManager._Instance.SendTime(1);
            }
            else
            {
                Timer = 60f;
                MultiManager._Instance.SendTime(60);
            }
            
        } else
        {
            // A guest sets the same default locally and then asks for the current tick.
            // OnUpdateTime overwrites Timer when the reply arrives.
            if (maxTeamA == 1 && maxTeamB == 1)
            {
                Timer = 1f;
            }
            else
            {
                Timer = 60f;
            }

            MultiManager._Instance.GetTick();
        }
      
        // Fires RemindSelectReady once after 30 seconds. AfterHide and OnDisconnect cancel it.
        Invoke("RemindSelectReady", 30);
        // The condition reduces to maxTeamB != 1. For example, 3/3 and 1/3 open the room-full
        // dialog, while 3/1 and 1/1 refresh the members again. The dialog's callback decides
        // whether to open monster selection.
        if ((maxTeamA != 1 && maxTeamB != 1) ||(maxTeamA == 1 && maxTeamB != 1))
        {
            if (IsHost)
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.ROOM_IS_FULL_SELECT_MONSTER_TITLE, GameDefine.ROOM_IS_FULL_SELECT_MONSTER_MSG, RoomFullCallback);
            }
            else
            {
                SceneManager.Instance.ShowMessageDialog(GameDefine.ROOM_IS_FULL_SELECT_MONSTER_GUEST_TITLE, GameDefine.ROOM_IS_FULL_SELECT_MONSTER_GUEST_MSG, RoomFullCallback);
            }
        }  else
        {
            QueueUpdateMember(null);
        }
        // This uses the same maxTeamB != 1 test. In those rooms the host stops further joins and
        // the ready button is shown.
        if ((maxTeamA != 1 && maxTeamB != 1) || (maxTeamA == 1 && maxTeamB != 1))
        {
            if (IsHost)
            {
                BlockJoin();
            }
            ShowButton = true;
        }
        else
        {
            ShowButton = false;
        }
    }


    /// <summary>
    /// Hands MultiManager.BlockJoin the ids of everyone currently in the room.
    /// </summary>
    public void BlockJoin()
    {
        List<string> ids = new List<string>();
        foreach(var m in MultiManager._Instance.RoomMembers)
        {
            ids.Add(m.Id);
        }
        MultiManager._Instance.BlockJoin(ids);
    }

    /// <summary>
    /// Stops WaitStartBattle so a pending switch to the battle scene does not run after this scene
    /// starts hiding.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        timeShowMessage = 0;
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_MESSAGE);
        StopCoroutine("WaitStartBattle");
    }

    /// <summary>
    /// The team lists were filled in BeforeShow. Checking the opposing team here warns the player
    /// at once if no opponent is left.
    /// </summary>
    public override void AfterShow()
    {
        base.AfterShow();
        PlayerDto player = MultiManager._Instance.GetMyPlayerDto();
        if (player != null)
        {
            if (player.Team == PlayerTeam.TeamA) {
                IsValidRoom(PlayerTeam.TeamB);
            } else
            {
                IsValidRoom(PlayerTeam.TeamA);
            }
        }
    }

    /// <summary>
    /// Decides whether to open monster selection after the room-full dialog. For example, a host in
    /// a 1/3 room fails the first two tests but passes the third; a guest in the same room passes
    /// the first.
    /// </summary>
    public void RoomFullCallback(params object[] args)
    {
        if((!IsHost && maxTeamB != 1) || (IsHost && maxTeamA != 1) || (maxTeamA == 1 && maxTeamB == 3))
        {
            ShowSelectMonster();
        }
        
    }

    /// <summary>
    /// Plays the reminder sound and shows the reminder only if the player is still not ready when
    /// the 30-second Invoke fires.
    /// </summary>
    public void RemindSelectReady()
    {
       
        if (!isReady)
        {
            soundRemindReady.Play();
            SceneManager.Instance.ShowMessageDialog(GameDefine.REMIND_SELECT_READY_TITLE, GameDefine.REMIND_SELECT_READY_MSG);
        }
    }


    /// <summary>
    /// Passed as the selection dialog's callback. It takes no action here.
    /// </summary>
    public void OnSelectedMonster(params object[] args)
    {
    }

    /// <summary>
    /// Counts the countdown down by frame time while the scene is shown and, when it reaches zero,
    /// handles the start once.
    /// </summary>
    void Update()
    {
        if (Status == ContextStatus.SHOW)
        {
            if (Timer > 0)
            {
                Timer -= Time.deltaTime;
                // TimeSpan ticks turned into a DateTime and formatted "ss" give the seconds field.
                // For example, 59.7 s shows "59".
                TimeSpan _timespan = TimeSpan.FromSeconds(Timer);
                // Timer can drop below zero after the subtraction. Negative ticks would be
                // rejected by DateTime, so formatting is skipped.
                if (Timer >= 0)
                {
                    CurTime = new System.DateTime(_timespan.Ticks).ToString("ss");
                }
            }
            else if (Timer != -1)
            {
                // When the countdown ends, the host starts the battle once six selections exist,
                // and re-checks every frame until then. A guest in a one-versus-one room marks the
                // start handled and waits in CheckStart.
                if (IsHost)
                {
                    if (MultiManager._Instance.GetSelectedNum() >= 6)
                    {
                        Timer = -1;
                        MultiManager._Instance.StartBattle(-1);
                    }
                } else
                {
                    if (maxTeamA == 1 && maxTeamB == 1)
                    {
                        Timer = -1;
                        StartCoroutine("CheckStart");
                    }
                }
            }
        }
    }

    /// <summary>
    /// If the scene is still shown 3 seconds after a guest's one-versus-one countdown ended, the
    /// start is treated as failed and the forced disconnect dialog is shown. The null check uses
    /// Unity's destroyed-object test.
    /// </summary>
    IEnumerator CheckStart()
    {
        yield return new WaitForSeconds(3f);
        if (this != null && Status == ContextStatus.SHOW)
        {
            OnDisconnectSpecialEvrario();
        }
    }

    /// <summary>
    /// Serializes member updates. While one update is running, later ones are queued, and
    /// OnMemberUpdate drains the queue.
    /// </summary>
    void QueueUpdateMember(List<PlayerDto> players)
    {
        if (!executingUpdateMember)
        {

            OnMemberUpdate(players);
        }
        else
        {

            updateMemberQueue.Enqueue(players);
        }
    }
    Queue<List<PlayerDto>> updateMemberQueue = new Queue<List<PlayerDto>>();

    public void OnMemberUpdate(List<PlayerDto> players)
    {

        // A null list means a full rebuild from MultiManager's room members, sorted into the two
        // teams.
        if (players == null)
        {
             players = MultiManager._Instance.RoomMembers;
             teamA.Clear();
             teamB.Clear();
             for (int i = 0; i < players.Count; i++)
             {
                 PvPSlot info = new PvPSlot(players[i], string.Empty, false, false);
                 if (info.Team == PlayerTeam.TeamA)
                 {
                        teamA.Add(info);
                    } else
                 {
                        teamB.Add(info);
                 }
             }
        }
       

        executingUpdateMember = true;
        // Slot numbers run across both teams: team A uses 1..maxTeamA and team B follows on. With
        // 3/3, team A is slots 1-3 and team B is slots 4-6.
        UpdateTeam(teamA, PlayerTeam.TeamA, 1, maxTeamA);
        UpdateTeam(teamB, PlayerTeam.TeamB, maxTeamA + 1, maxTeamB);
        int teamAReadcount = GetReadyCount(teamA);
        int teamBReadcount = GetReadyCount(teamB);
        // Members who have left count toward readiness. With maxTeamA 3, two ready players plus
        // one who left satisfy team A's >= test, while team B's total must equal maxTeamB exactly.
        int lostA = MultiManager._Instance.GetLeftMemberNum(PlayerTeam.TeamA);
        int lostB = MultiManager._Instance.GetLeftMemberNum(PlayerTeam.TeamB);
        if (teamAReadcount + lostA >= maxTeamA && teamBReadcount + lostB == maxTeamB && IsHost)
        {
            MultiManager._Instance.StartBattle(-1);
        }
        else
        {
            // Queued updates run one at a time through recursion, and the flag clears only once
            // the queue is empty. On the start path the flag stays set until AfterHide clears it.
            if (updateMemberQueue.Count > 0)
            {
                OnMemberUpdate(updateMemberQueue.Dequeue());
            }
            else
            {
                executingUpdateMember = false;
            }
        }
    }

    /// <summary>
    /// Counts the slots whose IsReady flag is set. An empty team gives 0.
    /// </summary>
    public int GetReadyCount(ObservableCollection<PvPSlot> team)
    {
        int count = 0;
        for(int i = 0; i < team.Count; i++)
        {
            if (team[i].IsReady)
            {
                count+= 1;
            }
        }
        return count;
    }
    /// <summary>
    /// The error and socket-close hooks are multicast (+=). The other hooks replace a single
    /// callback slot, so this scene becomes their only receiver. Quit notices go through
    /// QueueUpdateMember so they are serialized with other member updates.
    /// </summary>
    void RegisterEventListener()
    {
        MultiManager._Instance.OnErrorCallBack += OnError;
        MultiManager._Instance.OnCloseRoomCallback = OnHostQuitRoom;
        MultiManager._Instance.OnStartGameCallback = OnStartBattle;
        MultiManager._Instance.OnQuitCallback = QueueUpdateMember;
        MultiManager._Instance.OnUserUpdateCustomData = OnUpdateCustomDataCallback;
        MultiManager._Instance.OnMemberNameQuitCallback = OnMemberQuitNotify;
        MultiManager._Instance.OnUpdateTime = OnUpdateTime;
        MultiManager._Instance.OnWebsocketClose += OnWebsocketClose;
        if(MultiManager._Instance.Service != null)
        {
            MultiManager._Instance.Service.OnProcessMessageError = OnSendMessageError;
        }
        
    }

    /// <summary>
    /// The counterpart of RegisterEventListener. It also clears OnWebsoketOpen, which is not set
    /// here.
    /// </summary>
    void RemoveAllEventListener()
    {
        if (MultiManager._Instance.OnErrorCallBack != null)
        {
            MultiManager._Instance.OnErrorCallBack -= OnError;
        }
        MultiManager._Instance.OnCloseRoomCallback = null;
        MultiManager._Instance.OnStartGameCallback = null;
        MultiManager._Instance.OnQuitCallback = null;
        MultiManager._Instance.OnUserUpdateCustomData = null;
        MultiManager._Instance.OnMemberNameQuitCallback = null;
        MultiManager._Instance.OnUpdateTime = null;
        if (MultiManager._Instance.OnWebsocketClose != null)
        {
            MultiManager._Instance.OnWebsocketClose -= OnWebsocketClose;
        }
        if (MultiManager._Instance.OnWebsoketOpen != null)
        {
            MultiManager._Instance.OnWebsoketOpen = null;
        }
        if (MultiManager._Instance.Service != null)
        {
            MultiManager._Instance.Service.OnProcessMessageError = null;
        }
    }

    /// <summary>
    /// The room's time replaces the local countdown, for the host and guests alike.
    /// </summary>
    public void OnUpdateTime(int time)
    {
        Timer = time;
    }

    // Delegate
    public void OnUpdateCustomDataCallback(UserCustomDataMsg msg)
    {
        // A member's custom-data change triggers a member refresh through the serialized queue.
        QueueUpdateMember(MultiManager._Instance.RoomMembers);
    }

    // Delegate
    public void ShowSelectMonster()
    {
        // Callbacks can arrive outside the shown state, so the selection dialog opens only while
        // the scene is shown. IsHost is passed to the dialog.
        if (Status == ContextStatus.SHOW)
        {
            SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_SELECT_MONSTER_PVP, DialogContext.CreateCallBacks(OnSelectedMonster), IsHost);
        }
    }

    // handler của click button Ready
    public void ButtonReady()
    {
        // Un-readying restores the same EnableSelectMonster rule as BeforeShow. Readying locks
        // selection. Both send the new state to the room.
        if(IsReady)
        {
            if (maxTeamA == 1 && maxTeamB == 1)
            {
                EnableSelectMonster = false;
            } else
            {
                EnableSelectMonster = true;
            }
            IsReady = false;
            ButtonReadyText = GameDefine.EVRARIO_READY;
            MultiManager._Instance.SendReady(false);
        } else
        {
            EnableSelectMonster = false;
            IsReady = true;
            ButtonReadyText = GameDefine.EVRARIO_UNREADY;
            MultiManager._Instance.SendReady(true);
        }
        
    }

    /// <summary>
    /// For team A it first keeps 3 - max placeholders in the grid, for example two when max is 1
    /// and none when max is 3. Extras are destroyed from the front; when the remaining count
    /// differs from the target, new ones are instantiated under gridTeamA.
    /// </summary>
    public void UpdateTeam(ObservableCollection<PvPSlot> list, PlayerTeam team, int startIndex, int max)
    {
        list.Clear();
        if (team == PlayerTeam.TeamA)
        {
            int numberEmpty = 3 - max;
            while(emptySlots.Count > numberEmpty)
            {
                GameUtil.DestroyObj(emptySlots[0]);
                emptySlots.RemoveAt(0);
            }
            if (numberEmpty != emptySlots.Count)
            {
                while (numberEmpty > 0)
                {
                    var slot = Instantiate(emptySlotObj);
                    RectTransform rect = slot.GetComponent<RectTransform>();
                    rect.SetParent(gridTeamA);
                    // SetParent keeps the world scale by default, so the local scale is reset to
                    // one.
                    slot.GetComponent<RectTransform>().localScale = Vector3.one;
                    numberEmpty--;
                    emptySlots.Add(slot);
                }
            }
        }
        // For each slot number it looks up the room member with that slot and team. An unfilled
        // slot gets an empty PvPSlot that carries only the slot number and team.
        for (int i = startIndex; i < startIndex + max; i++)
        {
            PlayerDto dto = null;
            foreach (PlayerDto w in MultiManager._Instance.RoomMembers)
            {
                if (w.Slot == i && w.Team == team)
                {
                    dto = w;
                    break;
                }
            }
            if (dto == null)
            {
                list.Add(new PvPSlot(i, team));
            }
            else
            {
                list.Add(new PvPSlot(dto, string.Empty, false, false));
            }
        }
    }

    /// <summary>
    /// Any team other than TeamA returns teamB.
    /// </summary>
    public ObservableCollection<PvPSlot> GetTeam(PlayerTeam team)
    {
        if (team == PlayerTeam.TeamA)
        {
            return teamA;
        }
        return teamB;
    }

    /// <summary>
    /// Acts only while this scene is the current state, so dialog callbacks that fire after leaving
    /// do nothing. Listeners are removed before MultiManager leaves the room.
    /// </summary>
    public void QuitRoom()
    {
        ContextEnum context = SceneManager.Instance.CurrentState.ContextEnum;
        if (context == ContextEnum.SCENE_EVRARIO_SELECT_MONSTER)
        {
            teamA.Clear();
            teamB.Clear();
            RemoveAllEventListener();
            MultiManager._Instance.QuitRoom();
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_MODE);
        }
    }

    public void ConfirmQuit()
    {
        SceneManager.Instance.ShowConfirmNewDialog(GameDefine.CONFIRM_QUIT_ROOM_PVP_HEADER, GameDefine.CONFIRM_QUIT_ROOM_PVP_TITLE, GameDefine.CONFIRM_QUIT_ROOM_PVP_MSG, ConfirmQuitCallback);
    }

    public void ConfirmQuitCallback(params object[] args)
    {
        QuitRoom();
    }

    /// <summary>
    /// Counts slots with a non-empty Id. If the checked team is the opponent's and has nobody left,
    /// it shows a dialog that quits on close and returns false. An empty own team still returns
    /// true.
    /// </summary>
    public bool IsValidRoom(PlayerTeam team)
    {
        ObservableCollection<PvPSlot> slots = GetTeam(team);
        int count = 0;
        for (int i = 0; i < slots.Count; i++)
        {
            if (!string.IsNullOrEmpty(slots[i].Id))
            {
                count++;
            }
        }
        PlayerDto playerDto = MultiManager._Instance.GetMyPlayerDto();
        if (count == 0 && playerDto != null && playerDto.Team != team)
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.ALL_OPPONENT_LEAVE_TITLE, GameDefine.ALL_OPPONENT_LEAVE_MSG, ConfirmQuitCallback);
            return false;
        }
        return true;
    }
    
    /// <summary>
    /// Stops here when the room has become invalid, because IsValidRoom has already shown the leave
    /// dialog.
    /// </summary>
    public void OnMemberQuitNotify(PlayerTeam team, string name)
    {
        if(!IsValidRoom(team))
        {
            return;
        }
        PlayerDto player = MultiManager._Instance.GetMyPlayerDto();
        if(player == null)
            return;

        // The name shown in the messages comes from the member id that GetStrongestMemberInTeam
        // returns for the quitting team. If that member is not found, the name stays null.
        String id = MultiManager._Instance.GetStrongestMemberInTeam(team);
        PlayerDto opponent = MultiManager._Instance.GetMember(id);
        string opponrntName = null;
        if (opponent != null)
        {
            opponrntName = opponent.Name;
        }
        // If the quitter was on the other team, the player is only informed. Otherwise any open
        // selection dialog is closed; if the returned id is the local player's, a message reopens
        // selection on close, and a ready player is un-readied so they can choose again.
        if (player.Team != team && !string.IsNullOrEmpty(opponrntName))
            {
            SceneManager.Instance.ShowMessageDialogBig(string.Format(GameDefine.USER_LEFT_OTHER_CHOICE, name), string.Format(GameDefine.USER_LEFT_OTHER_CHOICE_MSG, opponrntName));
            return;
            }
            else
            {
                if (SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_SELECT_MONSTER_PVP))
                {
                    SceneManager.Instance.HideDialog(ContextEnum.DIALOG_SELECT_MONSTER_PVP);
                }
                if (MultiManager._Instance.Me.Id == id)
                {
                    SceneManager.Instance.ShowMessageDialogBig(string.Format(GameDefine.USER_LEFT_YOU_CHOICE, name), GameDefine.USER_LEFT_YOU_CHOICE_MSG, OnMemberLeftCallback);
                    if (IsReady)
                    {
                        ButtonReady();
                    }
                }
            else if (!string.IsNullOrEmpty(opponrntName))
            {
                SceneManager.Instance.ShowMessageDialogBig(string.Format(GameDefine.USER_LEFT_OTHER_CHOICE, name), string.Format(GameDefine.USER_LEFT_OTHER_CHOICE_MSG, opponrntName));
                }
            }
    

        // Rebuilds both slot lists so the departed member's slot shows as empty.
        UpdateTeam(teamA, PlayerTeam.TeamA, 1, maxTeamA);
        UpdateTeam(teamB, PlayerTeam.TeamB, maxTeamA + 1, maxTeamB);
    }



    public void OnMemberLeftCallback(params object[] args)
    {
        ShowSelectMonster();
    }

    /// <summary>
    /// Undoes BeforeShow's setup: listeners, the update-in-progress flag, the reminder Invoke and
    /// the guest start check.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        RemoveAllEventListener();
        executingUpdateMember = false;
        CancelInvoke("RemindSelectReady");
        StopCoroutine("CheckStart");
    }

    // Tất cả đã sẳn sàng thì bắt đầu trận đấu
    Dictionary<UserMonster, string> monsters;
    public void OnStartBattle()
    {
        MultiManager._Instance.ClearQuitRoomCache(false);
        RemoveAllEventListener();
        // The map is rebuilt on each start. It maps each chosen monster to the id of the player
        // who owns it.
        monsters = new Dictionary<UserMonster, string>();

        AddMonster(teamA, PlayerTeam.TeamA);
        AddMonster(teamB, PlayerTeam.TeamB);
        List<PlayerDto> playerDtos = new List<PlayerDto>(MultiManager._Instance.RoomMembers);
        // Stops if the PvP maintenance check reports maintenance.
        if (SceneManager.Instance.CheckMaintenScene(MaintenanceData.MaintenanMap[MaintenanContextEnum.PVP][0]))
        {
            return;
        }
        // A battle needs more than one member and at least six selections. Otherwise the player
        // leaves the room, unless a message dialog is already showing, whose own callback then
        // applies.
        if (playerDtos.Count <= 1 || MultiManager._Instance.GetSelectedNum() < 6)
        {
            if (!SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_MESSAGE))
            {
                QuitRoom();
            }
            return;
        }
        // The play count and PvP history are recorded only once the start checks have passed.
        AppData.UserAchievementWrapper.Instance().TotalEvraRioPlayTimes = AppData.UserAchievementWrapper.Instance().TotalEvraRioPlayTimes + 1;
        PvpService.InsertHistoryPvp(SF.Get<TeamService>().GetCurrentTeam().UserMonsterList);
        StartCoroutine("WaitStartBattle");
    }

    /// <summary>
    /// Polls every 0.1 s for up to 50 tries, about 5 seconds, for the scene manager to finish a
    /// transition. If it does not finish, the player leaves the room.
    /// </summary>
    IEnumerator WaitStartBattle()
    {
        int timeout = 50;
        while (SceneManager.Instance.IsInStateTransition)
        {
            timeout--;
            if (timeout <= 0)
            {
                Logger.LogErrorFormat(this, "Cannot start battle because if transition problem!");
                QuitRoom();
                yield break;
            }
            yield return new WaitForSeconds(0.1f);
        }

        // Membership is checked again, because players can leave while the coroutine waits.
        List<PlayerDto> playerDtos = new List<PlayerDto>(MultiManager._Instance.RoomMembers);
        if (playerDtos.Count <= 1)
        {
            if (!SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_MESSAGE))
            {
                QuitRoom();
            }
            yield break;
        }

        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, new object[] { Battle.BattleType.PVP, IsHost, monsters, playerDtos, false, null, isPvpArenaRule });
    }

    /// <summary>
    /// Each occupied slot's player data is deserialized from the member's CustomData.
    /// SelectedMonster flags index ListUserMonster, and when the team's size is 1 every index is
    /// taken regardless of the flags.
    /// </summary>
    public void AddMonster(ObservableCollection<PvPSlot> team, PlayerTeam teamType)
    {
        int max = 0;
        if (teamType == PlayerTeam.TeamA)
        {
            max = maxTeamA;
        } else
        {
            max = maxTeamB;
        }
        foreach (PvPSlot w in team)
        {
            PlayerDto playerDto = MultiManager._Instance.GetMember(w.Id);
            if (playerDto != null)
            {
                BattleProto.PlayerData playerData = BattleProto.PlayerData.Deserialize(playerDto.CustomData);
                for (int i = 0; i < w.SelectedMonster.Count; i++)
                {
                    if (w.SelectedMonster[i] || max == 1)
                    {
                        BattleProto.UserMonster userMonster = playerData.ListUserMonster[i];
                        AppData.UserMonster userMonsterData = LanbetoProtoBufUltis.ConvertUserMonster(userMonster);
                        monsters.Add(userMonsterData, playerDto.Id);
                    }
                }
            }
        }
    }

    public void OnHostQuitRoomCallback(params object[] args)
    {
        QuitRoom();
    }

    /// <summary>
    /// A guest is told the host left; the host gets the disconnect title. On both paths the player
    /// leaves the room when the dialog closes.
    /// </summary>
    public void OnHostQuitRoom()
    {
        if (IsHost == false)
        {
            SceneManager.Instance.ShowMessageDialogBig(GameDefine.PVP_HOST_LEAVE_ROOM_TITLE, GameDefine.PVP_HOST_LEAVE_ROOM_MSG, OnHostQuitRoomCallback);
        } else
        {
            SceneManager.Instance.ShowMessageDialog(GameDefine.PVP_ROOM_DISCONNECT_TITLE, string.Empty, OnHostQuitRoomCallback);
        }
        
    }

    // Delegate
    public void OnError(uint errorCode)
    {
        
        // Any error code leads to the forced disconnect dialog; the code itself is not examined.
        OnDisconnectSpecialEvrario();
    }
    /// <summary>
    /// Socket message errors go through OnDisconnect, which honours IsKeepConnection and the
    /// 3-second throttle.
    /// </summary>
    public void OnSendMessageError()
    {
        OnDisconnect();
    }

    void FixedUpdate()
    {
        if (Status != ContextStatus.SHOW)
        {
            return;
        }
        // Polls reachability each physics step while shown. When offline and no message dialog is
        // up, it clears every OnWebsocketClose subscriber so a later close does not raise a second
        // dialog, then calls OnDisconnect.
        bool hasConnection = Application.internetReachability != NetworkReachability.NotReachable;
        if (!hasConnection)
        {
            if (!SceneManager.Instance.CheckShowingDialog(ContextEnum.DIALOG_MESSAGE))
            {
                MultiManager._Instance.OnWebsocketClose = null;
                OnDisconnect();
            }
            return;
        }
    }

    // Delegate
    public void OnDisconnect()
    {
        // Nothing happens while MultiManager keeps the connection. Otherwise it cancels the
        // reminder and the guest start check, and shows the dialog at most once every 3 seconds: a
        // dialog at 100 s suppresses another at 102 s but allows one at 104 s.
        if (!MultiManager._Instance.IsKeepConnection)
        {
            if (Status == ContextStatus.SHOW || Status == ContextStatus.SHOW_TRANSITION)
            {
                CancelInvoke("RemindSelectReady");
                StopCoroutine("CheckStart");
                if (Time.realtimeSinceStartup - timeShowMessage > 3f)
                {
                    timeShowMessage = Time.realtimeSinceStartup;
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.PVP_ROOM_DISCONNECT_TITLE, string.Empty, ConfirmQuitCallback);
                }
            }
        }
        
    }

    public void OnDisconnectSpecialEvrario()
    {
        // Unlike OnDisconnect, this shows the forced dialog at once, with no throttle and no
        // IsKeepConnection check.
        SceneManager.Instance.ShowForceMessageDialog(GameDefine.PVP_ROOM_DISCONNECT_TITLE, string.Empty, ConfirmQuitCallback);
    }

    void OnApplicationPause(bool pause)
    {
        // When the app resumes while this scene is showing, it checks whether the socket service
        // is still open.
        if (Status == ContextStatus.SHOW || Status == ContextStatus.SHOW_TRANSITION)
        {
            if (!pause)
            {
                Logger.Log("~~~~~~ EvrarioSelectMonster OnApplicationPause: " + (MultiManager._Instance.Service != null && MultiManager._Instance.Service.IsOpen));
                if (MultiManager._Instance.Service == null || !MultiManager._Instance.Service.IsOpen)
                {
                    OnDisconnectSpecialEvrario();
                }
            }
        }
    }

    public void OnWebsocketClose()
    {
        Logger.Log("~~~~~~ EvrarioSelectMonster OnWebsocketClose!");
        // The handler unsubscribes itself before handling, so one subscription produces only one
        // disconnect call.
        MultiManager._Instance.OnWebsocketClose -= OnWebsocketClose;
        OnDisconnect();
    }
}
