/*
 * Lists open PvP rooms and lets the player join one. PassParams stores the room setting and the
 * arena-rule flag, and BeforeShow connects the shared MultiManager. AfterShow leaves any current
 * room and starts SearchRoom, which retries every half second through Unity's Invoke until the
 * service is open, then registers OnSearchRoomResult and sends the request. Each result becomes a
 * PvPRoomInfo that is added to the bound roomList unless its id is already listed, and clicking a
 * row switches to the room scene. PvPRoomInfo builds that row data from a search result, a RoomDto
 * or explicit values.
 */
using System;
using System.Collections.Generic;
using AppData;
using BattleProto;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;
using Gameprotobuf;
using UnityEngine;

public class SceneEvrarioRoomListViewModel : SceneContext
{
    /// <summary>
    /// Starts as an empty instance, so bindings read a non-null room before any row is clicked.
    /// </summary>
    [SerializeField]
    private PvPData.PvPRoomInfo _curSelectRoom = new PvPData.PvPRoomInfo();
    private bool isSettingPassCode;
    private RoomSetting roomSetting;
    private bool isSearching;
    public bool isPvpArenaRule;
    /// <summary>
    /// Bound list of rooms shown to the player, rebuilt from scratch on every SearchRoom call.
    /// </summary>
    public ObservableCollection<PvPData.PvPRoomInfo> roomList = new ObservableCollection<PvPData.PvPRoomInfo>();
    public List<ShownRoom> rooms = new List<ShownRoom>();
    /// <summary>
    /// Resolved when the context is created and used for the current team in both the search
    /// request and GetMyPower.
    /// </summary>
    TeamService teamService = SF.Get<TeamService>();

    #region Pros

    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }

    public bool IsSettingPassCode
    {
        get
        {
            return this.isSettingPassCode;
        }
        set
        {
            this.isSettingPassCode = value;
            // Raising the notification is what refreshes any view bound to this property; setting
            // the field alone would not.
            this.NotifyProperty("IsSettingPassCode", value);
        }
    }

    public PvPData.PvPRoomInfo CurSelectRoom
    {
        get
        {
            return this._curSelectRoom;
        }
        set
        {
            this._curSelectRoom = value;
            this.NotifyProperty("CurSelectRoom", this._curSelectRoom);
        }
    }

    public bool IsSearching
    {
        get
        {
            return this.isSearching;
        }
        set
        {
            this.isSearching = value;
            this.NotifyProperty("IsSearching", value);
        }
    }

    #endregion

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);

        if (args != null && args.Length > 0)
        {
            // The first argument is the caller's RoomSetting and the optional second one is the
            // arena-rule flag; with no arguments, a default setting keyed "EVRARIO_PLAY_TIMES" is
            // used.
            this.roomSetting = args[0] as RoomSetting;
            if (args.Length > 1)
            {
                // An unboxing cast, so it throws if the second argument is not a boxed bool.
                this.isPvpArenaRule = (bool)args[1];
            }
        }
        else
            this.roomSetting = new RoomSetting("EVRARIO_PLAY_TIMES");
    }

    public override void BeforeShow()
    {
        base.BeforeShow();

        MultiManager._Instance.Connect(true, true);
        // Routing the no-result event to StopSearch ends the searching state when the server finds
        // nothing.
        MultiManager._Instance.OnSearchRoomNoResult = this.StopSearch;

        // A non-empty passcode turns the passcode flag on, and an empty string becomes null so
        // later checks treat empty and missing alike.
        if (!string.IsNullOrEmpty(roomSetting.PassCode))
        {
            this.IsSettingPassCode = true;
        }
        else
        {
            this.roomSetting.PassCode = null;
            this.IsSettingPassCode = false;
        }
    }

    public override void AfterShow()
    {
        base.AfterShow();
        // Leaving any joined room first keeps the search from running while this client still sits
        // in a room.
        if (MultiManager._Instance.CurRoomMsg != null)
            MultiManager._Instance.QuitRoom();
        SearchRoom();
    }

    public void SearchRoom()
    {
        // A pending retry means a search cycle is already running, so a second call returns
        // without clearing the list or scheduling a duplicate retry.
        if (IsInvoking("SearchRoom"))
            return;

        IsSearching = true;
        roomList.Clear();
        rooms.Clear();

        // The service exists but is neither open nor connecting: it reconnects only when the
        // network is reachable, yet retries every 0.5 s either way.
        if (MultiManager._Instance.Service != null && !MultiManager._Instance.Service.IsOpenOrConnecting)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable)
                MultiManager._Instance.Connect(true, true);
            Invoke("SearchRoom", 0.5f);
            return;
        }

        if ((MultiManager._Instance.Service != null) && MultiManager._Instance.Service.IsOpen)
        {
            // The callback is set before the request, so every result reaches OnSearchRoomResult.
            MultiManager._Instance.OnSearchRoomCallback = OnSearchRoomResult;
            MultiManager._Instance.SearchRoomPvP(RoomType.PVP_NORMAL, this.roomSetting, false, teamService.GetCurrentTeam().UserMonsterList,
                                          1, 1, false, false, this.isPvpArenaRule, false, false);
        }
        else
        {
            // A null service, or one that is still connecting, is polled again after half a
            // second.
            Invoke("SearchRoom", 0.5f);
        }
    }

    public void StopSearch()
    {
        IsSearching = false;
    }

    public void OnSearchRoomResult(ShownRoom room)
    {
        // The first result ends the searching state and cancels any pending retry.
        StopSearch();
        CancelInvoke("SearchRoom");
        // Linear scan by id, so a room with id "A" reported twice is added only once.
        for (int i = 0; i < roomList.Count; i++)
        {
            if (roomList[i].Id == room.RoomId)
                return;
        }

        roomList.Add(new PvPData.PvPRoomInfo(room));
    }

    /// <summary>
    /// Sums ATK, HP, DEF and SPEED of each converted monster, for example stats (10,100,5,3) and
    /// (20,50,5,2) give 118 + 77 = 195; an empty list gives 0.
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

    public long GetMyPower()
    {
        // Uses the same four stats as GetPower, taken from the team's precomputed totals.
        AppData.UserTeam team = teamService.GetCurrentTeam();
        long power = team.TotalATK
                     + team.TotalDEF
                     + team.TotalHP
                     + team.TotalSpeed;
        return power;
    }

    public void OnChangePassCode()
    {

    }

    public void OnThisRoomClick(BindingContext selectRoom)
    {
        this.CurSelectRoom = selectRoom.DataInstance as PvPData.PvPRoomInfo;
        // The room scene receives the JOIN_ROOM action, the room id, the current setting and the
        // arena flag.
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_ROOM, PvPRoomAction.JOIN_ROOM, this.CurSelectRoom.Id, this.roomSetting, this.isPvpArenaRule);
    }

    public override void AfterHide()
    {
        base.AfterHide();
        StopSearch();
        // Detaching both handlers from the shared MultiManager stops a hidden screen from
        // receiving search events.
        MultiManager._Instance.OnSearchRoomCallback = null;
        MultiManager._Instance.OnSearchRoomNoResult = null;
    }

    public void OnSelectPasscodeSetting()
    {
        // The dialog gets the current setting and a search-mode constant, and reports back through
        // OnSettingComplete.
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_PVP_PASSCODE,
              DialogContext.CreateCallBacks(new BaseContext.Callback[] { this.OnSettingComplete }),
              new object[] { this.roomSetting, GameDefine.PVP_SEARCH_ROOM_PASSCODE });
    }

    public void OnSettingComplete(params object[] args)
    {
        // The setting is replaced only when the dialog returns arguments; otherwise the old
        // setting is kept, but the flag is still recomputed and a new search is run.
        if (args != null && args.Length > 0)
        {
            this.roomSetting = args[0] as RoomSetting;

            if (string.IsNullOrEmpty(this.roomSetting.PassCode))
                this.roomSetting.PassCode = null;
        }
        this.IsSettingPassCode = !string.IsNullOrEmpty(this.roomSetting.PassCode);
        this.SearchRoom();
    }

	[Show]
    public void Disconnect()
    {
		// Closes the socket directly; Service must be non-null here.
		MultiManager._Instance.Service.WebSocket.Close();
    }

    public void OnApplicationFocus(bool focus)
    {
        // Regaining focus starts a fresh search, since the list may be stale.
        if (focus)
            this.SearchRoom();
    }
}



namespace PvPData
{
    public class PvPRoomInfo : ModuleContext
    {
        /// <summary>
        /// Player details come from the deserialized CustomData, and GoodjobNum stays 0 until
        /// GetGoodjob calls UpdateGoodjobNum.
        /// </summary>
        public PvPRoomInfo(ShownRoom room, bool isKeyword = false)
        {
            this.Id = room.RoomId;
            this.Name = room.RoomName;
            this.IconId = MultiManager.GetUserMonsterPvP(room).ThumbnailImageId;
            PlayerData playerData = PlayerData.Deserialize(room.CustomData);
            this.Rank = playerData.Rank;
            this.Shogo = playerData.Shougou;
            this.GachiRank = playerData.GachiRank;
            MultiManager._Instance.GetGoodjob(room.MasterId, UpdateGoodjobNum);
            this.IconClassId = playerData.ArenaClassIcon;

            // The type is chosen from the two side capacities, and 3 against 1 in either order is
            // ONE_VS_THREE; any other pair leaves Type at its default.
            if (room.MaxPlayerA == 1 && room.MaxPlayerB == 1)
            {
                this.Type = PvPType.ONE_VS_ONE;
            }
            else if (room.MaxPlayerA == 2 && room.MaxPlayerB == 2)
            {
                this.Type = PvPType.TWO_VS_TWO;
            }
            else if (room.MaxPlayerA == 3 && room.MaxPlayerB == 3)
            {
                this.Type = PvPType.THREE_VS_THREE;
            }
            else if (room.MaxPlayerA == 3 && room.MaxPlayerB == 1 ||
                    room.MaxPlayerA == 1 && room.MaxPlayerB == 3)
                this.Type = PvPType.ONE_VS_THREE;

            this.IsKeyword = isKeyword;
        }

        #region Pros

        public string Id { get; set; }

        public string Name
        {
            get;
            private set;
        }

        public string Shogo
        {
            get;
            private set;
        }

        public string IconId
        {
            get;
            private set;
        }

        public int Rank
        {
            get;
            private set;
        }

        public int GoodjobNum
        {
            get;
            private set;
        }

        public string PassCode
        {
            get;
            private set;
        }

        public string PointType
        {
            get;
            private set;
        }

        public PvPType Type
        {
            get;
            private set;
        }

        public bool IsKeyword
        {
            get;
            private set;
        }

        public string IconClassId
        {
            get;
            private set;
        }

        /// <summary>
        /// Keyword rooms show the undefined label whatever their type; a type outside the four
        /// cases yields an empty string.
        /// </summary>
        public string PvPTypeString
        {
            get
            {
                if (this.IsKeyword)
                    return GameDefine.PVP_MODE_UNDEFINE;

                string resultString = string.Empty;
                switch (Type)
                {
                    case PvPType.ONE_VS_ONE:
                        resultString = GameDefine.PVP_MODE_1vs1;
                        break;
                    case PvPType.TWO_VS_TWO:
                        resultString = GameDefine.PVP_MODE_2vs2;
                        break;
                    case PvPType.THREE_VS_THREE:
                        resultString = GameDefine.PVP_MODE_3vs3;
                        break;
                    case PvPType.ONE_VS_THREE:
                        resultString = GameDefine.PVP_MODE_1vs3;
                        break;
                }
                return resultString;
            }
        }

        public Color TypeColor
        {
            get
            {
                // Keyword rooms are highlighted in yellow, all others white.
                if (this.IsKeyword)
                    return Color.yellow;

                return Color.white;
            }
        }

        public int GachiRank
        {
            get;
            private set;
        }

        #endregion

        /// <summary>
        /// The icon comes from the supplied leader monster; Rank, Type and GoodjobNum are not set
        /// by this constructor.
        /// </summary>
        public PvPRoomInfo(RoomDto room, AppData.UserMonster leaderMonster)
        {
            this.Id = room.Id;
            this.Name = room.Name;
            PlayerData playerData = PlayerData.Deserialize(room.CustomData);
            this.Shogo = playerData.Shougou;
            this.GachiRank = playerData.GachiRank;
            this.GachiStar = playerData.GachiStar;

            this.IconId = leaderMonster.ThumbnailImageId;
            this.IconClassId = playerData.ArenaClassIcon;
        }

        public PvPRoomInfo()
        {

        }

        /// <summary>
        /// Sets only id, passcode, point type and type, so display fields such as Name and IconId
        /// stay null.
        /// </summary>
        public PvPRoomInfo(string id, string passCode, string pointType, PvPType type)
        {
            this.Id = id;
            this.PassCode = passCode;
            this.PointType = pointType;
            this.Type = type;
        }

        public void UpdateGoodjobNum(int num)
        {
            this.GoodjobNum = num;
            // Raises the notification so a bound row shows the count when the asynchronous lookup
            // completes.
            this.NotifyProperty("GoodjobNum", num);
        }

        public int GachiStar
        {
            get;
            private set;
        }
    }
}
