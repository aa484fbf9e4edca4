/*
 * Lists PvP rooms the player can watch as an observer. BeforeShow connects, registers the observer
 * search callbacks, sets the passcode flag from roomSetting and starts a search. Each result comes
 * through OnObserverSearchRoomResult, which ends the searching state and adds the room unless its
 * id is already listed. Clicking a room joins it as an observer and switches to battle once the
 * join is accepted. The passcode dialog returns a new setting and restarts the search.
 */
using Foundation.Databinding.Model;
using BattleProto;
using System.Collections.Generic;
using Foundation;
using AppData;
using Gameprotobuf;
using Foundation.Databinding.View;
using Foundation.Databinding;
using UnityEngine.UI;

public class SceneObserverRoomListViewModel : SceneContext {

    public ObservableCollection<PvPData.PvPRoomInfo> roomList = new ObservableCollection<PvPData.PvPRoomInfo>();

    private bool isSettingPassCode;

    [UnityEngine.SerializeField]
    private PvPData.PvPRoomInfo _curSelectRoom = new PvPData.PvPRoomInfo();


    TeamService teamService = SF.Get<TeamService>();

    private RoomSetting roomSetting;
	
	private bool isSearching;
	
	public List<ShownRoom> rooms = new List<ShownRoom>();

    public SceneObserverRoomListViewModel() { }

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    public bool IsSettingPassCode
    {
        get { return isSettingPassCode; }
        set
        {
            isSettingPassCode = value;
            NotifyProperty("IsSettingPassCode", value);
        }
    }

    public PvPData.PvPRoomInfo CurSelectRoom
    {
        get { return _curSelectRoom; }
        set
        {
            _curSelectRoom = value;
            NotifyProperty("CurSelectRoom", _curSelectRoom);
        }
    }
	
	public bool IsSearching
    {
        get { return isSearching; }
        set
        {
            isSearching = value;
            NotifyProperty("IsSearching", value);
        }
    }
    
	/// <summary>
	/// With no args, a default room setting is built from the "EVRARIO_PLAY_TIMES" key. A
	/// non-RoomSetting arg gives null, and BeforeShow then throws.
	/// </summary>
	public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length > 0)
        {
            roomSetting = args[0] as RoomSetting;
        }
        else
        { 
            roomSetting = new RoomSetting("EVRARIO_PLAY_TIMES");
        }
    }
    public override void BeforeShow()
    {
        base.BeforeShow();
        MultiManager._Instance.Connect(false, false);
        MultiManager._Instance.OnObserverSearchRoomNoResult = StopSearch;
        MultiManager._Instance.OnObserverSearchRoomCallback = OnObserverSearchRoomResult;
        // An empty passcode is stored as null and the passcode indicator is turned off.
        if (string.IsNullOrEmpty(roomSetting.PassCode))
        {
            roomSetting.PassCode = null;
            IsSettingPassCode = false;
        }
        else
        {
            IsSettingPassCode = true;
        }
        SearchRoom();
    }
    /// <summary>
    /// Reconnects if the connection is neither open nor connecting, clears both lists, sends a new
    /// search and marks the screen as searching.
    /// </summary>
    public void SearchRoom()
    {
        if (!MultiManager._Instance.Service.IsOpenOrConnecting)
        {
            MultiManager._Instance.Connect(false, false);
        }
		StopSearch();
        roomList.Clear();
		rooms.Clear();
        MultiManager._Instance.SearchObserverRoom();
		IsSearching = true;
    }
    public void StopSearch()
    {
		IsSearching = false;
    }
    /// <summary>
    /// Any result ends the searching state, even a duplicate. Example: with room 7 listed, another
    /// result for room 7 is ignored.
    /// </summary>
    public void OnObserverSearchRoomResult(ShownRoom room)
    {

		StopSearch();
		for (int i = 0; i < roomList.Count; i++)
		{
			
			if (roomList[i].Id == room.RoomId)
			{
				return;
			}
		}
        roomList.Add(new PvPData.PvPRoomInfo(room));
    }

    /// <summary>
    /// Adds ATK, HP, DEF and SPEED of every converted monster. Example: two monsters at
    /// 100/200/50/10 give 720; an empty list gives 0.
    /// </summary>
    public long GetPower(List<BattleProto.UserMonster> monsters)
    {
        long power = 0;
        for (int i = 0; i < monsters.Count; i++)
        {
            AppData.UserMonster monster = LanbetoProtoBufUltis.ConvertUserMonster(monsters[i]);
            power += monster.ATK;
            power += monster.HP;
            power += monster.DEF;
            power += monster.SPEED;
        }
        return power;
    }
    /// <summary>
    /// Sums the four stat totals of the current team, the same stats GetPower adds per monster.
    /// </summary>
    public long GetMyPower()
    {
        UserTeam userTeam = teamService.GetCurrentTeam();
        return (userTeam.TotalATK + userTeam.TotalDEF + userTeam.TotalHP + userTeam.TotalSpeed);
    }

    public void OnChangePassCode()
    {
    }

    public void OnThisRoomClick(BindingContext selectRoom)
    {
        CurSelectRoom = selectRoom.DataInstance as PvPData.PvPRoomInfo;
        // The accept callback is registered before the join request so the reply can reach it.
        MultiManager._Instance.OnObserverAcceptRoomCallback = OnObserverJoinRoomResult;
        MultiManager._Instance.JoinObserverRoom(CurSelectRoom.Id, 0);
    }
    
    private void OnObserverJoinRoomResult()
    {
        Logger.Log("join done");
        UnityEngine.Debug.Log(string.Format("{0}", MultiManager._Instance.CurObserverRoomMsg.Room.Id));
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, Battle.BattleType.PVP);
    }
    public override void AfterHide()
    {
        base.AfterHide();
        StopSearch();
        // Remove action stage selection
        MultiManager._Instance.OnSearchRoomCallback = null;
        MultiManager._Instance.OnSearchRoomNoResult = null;
    }

    public void OnSelectPasscodeSetting()
    {
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_PVP_PASSCODE,
            DialogContext.CreateCallBacks(this.OnSettingComplete), roomSetting, GameDefine.PVP_SEARCH_ROOM_PASSCODE);
    }

    /// <summary>
    /// With no args the previous setting is kept; in both cases the passcode flag is recomputed and
    /// a new search starts.
    /// </summary>
    public void OnSettingComplete(params object[] args)
    {
        if (args != null && args.Length > 0)
        {
            roomSetting = args[0] as RoomSetting;
            if (string.IsNullOrEmpty(roomSetting.PassCode))
            {
                roomSetting.PassCode = null;
            }
        }
        IsSettingPassCode = !string.IsNullOrEmpty(roomSetting.PassCode);
        SearchRoom();
    }
    [Show]
    public void Disconnect()
    {
        MultiManager._Instance.Service.WebSocket.Close();
    }

}
