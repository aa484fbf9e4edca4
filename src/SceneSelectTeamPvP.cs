/*
 * Lets the player pick a team for a private PvP room before joining it. PassParams takes the room
 * id, optional room settings and an arena rule flag, and Awake sets up the team scroller. Each
 * page change refreshes the shown stats and may save the team as current and send its monsters to
 * the room. Confirming a valid team switches to the room scene with those parameters. While shown,
 * OnFooterClick is attached to SceneManager's switch-state action so leaving from My Page asks for
 * confirmation; BeforeHide and the confirm paths detach it.
 */
using AppData;


using UI;

using UnityEngine.EventSystems;

using BriteLix;

using UnityEngine;

using static CommonObj;

using System;

public class SceneSelectTeamPvP : SceneContext {
    public LoopScrollViewTeamBattlePvP scrControl;
    [SerializeField]
    private string _nickName = string.Empty;
    [SerializeField]
    private long _hp;
    [SerializeField]
    private long _atk;
    [SerializeField]
    private long _def;
    [SerializeField]
    private long _speed;
    [SerializeField]
    private UserTeam _curTeam;
    [SerializeField]
    private bool _blockStart;
    private int _team;
    [SerializeField]
    private bool _canEditTeam;

    /// <summary>
    /// Passed on to the room scene; set from the third PassParams argument.
    /// </summary>
    public bool isPvpArenaRule = false;
    private TeamService teamService = SF.Get<TeamService>();

    /// <summary>
    /// True after Edit is pressed, so OnPageChange ignores page changes until BeforeShow resets it.
    /// </summary>
    private bool isSwitchState = false;
    /// <summary>
    /// Set when user info changes; the next BeforeShow then scrolls to the current team.
    /// </summary>
    private bool isChangeCurrentTeam = false;
    /// <summary>
    /// Set when Confirm is pressed; BeforeHide then skips saving the scroller's team.
    /// </summary>
    private bool isChangeSetCurrentTeam = false;
    private string curRoomId;
    private RoomSetting roomSetting;
    /// <summary>
    /// Last team id saved by OnPageChange, so the same team is not saved or sent to the room twice
    /// in a row.
    /// </summary>
    private int lastTeam;

    

    #region Properties

    public long HP {
        get { return _hp; }
        set {
            _hp = value;
            NotifyProperty("HP", value);
        }
    }

    public long ATK {
        get { return _atk; }
        set {
            _atk = value;
            NotifyProperty("ATK", value);
        }
    }

    public long DEF {
        get { return _def; }
        set {
            _def = value;
            NotifyProperty("DEF", value);
        }
    }

    public long SPEED {
        get { return _speed; }
        set {
            _speed = value;
            NotifyProperty("SPEED", value);
        }
    }

    public UserTeam CurTeam {
        get { return _curTeam; }
        set {
            _curTeam = value;
            NotifyProperty("CurTeam", value);
        }
    }

    public bool BlockStart {
        	
        get { return _blockStart; }
        set {
            _blockStart = value;
            NotifyProperty("BlockStart", value);
        }
    }

    public string NickName {
        get { return _nickName; }
        set {
            _nickName = value;
            NotifyProperty("NickName", value);
        }
    }

    public int Team {
        get { return _team; }
        set {
            _team = value;
            NotifyProperty("Team", value);
        }
    }

    public bool CanEditTeam {
        get { return _canEditTeam; }
        set {
            _canEditTeam = value;
            NotifyProperty("CanEditTeam", _canEditTeam);
        }
    }

    #endregion

    protected override FooterButtonType ActiveFooterButton {
        get { return FooterButtonType.HOME; }
    }

    #region Functions

    /// <summary>
    /// Argument 0 is the room id, 1 an optional RoomSetting (null if missing or of another type), 2
    /// a bool that is cast directly and throws if it is anything else. With no arguments the screen
    /// switches back.
    /// </summary>
    public override void PassParams(params object[] args) {
        if (args != null && args.Length > 0) {
            curRoomId = args[0].ToString();
            roomSetting = args.Length > 1 ? args[1] as RoomSetting : null;
            CanEditTeam = true;
            if (args.Length > 2) {
                isPvpArenaRule = (bool)args[2];
            }
            
        } else {
            SceneManager.Instance.SwitchBackState();
        }
    }

    public override void AfterShow() {
        base.AfterShow();
        // On return from a battle the fader is cleared and disabled, loading is hidden and the
        // flag is reset so this runs once.
        if (SceneManager.Instance.isBattleBack) {
            //Nếu quay lại từ trận đấu thì tùy chỉnh mờ nhẹ
            if (SceneManager.Instance.ScreenFaderImg != null) {
                SceneManager.Instance.ScreenFaderImg.color = new Color(0, 0, 0, 0);
                SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = false;
            }
            SceneManager.Instance.HideLoading();
            SceneManager.Instance.isBattleBack = false;
        }
        // Attached on every show; BeforeHide, OnConfirmSelectTeam and ConfirmQuitMulti detach it.
        SceneManager.Instance.OnSwitchStateAction += OnFooterClick;
        SceneManager.Instance.SkipShowSystemDialog = false;
    }

    protected override void Awake() {
        base.Awake();
        if (scrControl != null) {
            // The current team id is parsed as an int and used as the scroller's starting page, so
            // team ids must be numeric.
            this.lastTeam = int.Parse(this.teamService.GetCurrentTeam().Id);
            int teamCount = this.teamService.GetAllTeam().Count;
            scrControl.Init(this.lastTeam, teamCount);
        }
        this.RegisterListener<AppData.UserInfo>(OnChangeUserInfo);
        this.RegisterListener<AppData.UserTeam>(OnChangeUserTeam);
        UserInfoCommonService UserInfoCommonServices = SF.Get<UserInfoCommonService>();
        // Requests common user info from the server for the player's own id as held by
        // MultiManager.
        UserInfoCommonServices.GetUserInfoCommonFromServer(new System.Collections.Generic.List<string>() { MultiManager._Instance.Me.Id }, new System.Action<UserInfoService.UserInfoResult>(OnUpdateDone));

    }

    public void OnUpdateDone(UserInfoService.UserInfoResult res) {

    }

    public void OnChangeUserTeam(UserTeam changeTeam) {
        changeTeam = this.teamService.FindById(changeTeam.Id);
    }

    public void OnChangeUserInfo(AppData.UserInfo change) {
        this.isChangeCurrentTeam = true;
    }

    /// <summary>
    /// Reloads the current team and its stats on every show, scrolls only if user info changed,
    /// then clears both flags and enables Start.
    /// </summary>
    public override void BeforeShow() {
        base.BeforeShow();
        isSwitchState = false;
        CurTeam = teamService.GetCurrentTeam();
        Team = int.Parse(CurTeam.Id);        
        SetTotalIndex(CurTeam);
        if (this.isChangeCurrentTeam) {
            int crTeam = int.Parse(this.teamService.GetCurrentTeam().Id);
            this.scrControl.MoveTo(crTeam);
        }
        this.isChangeCurrentTeam = false;
        this.isChangeSetCurrentTeam = false;
        BlockStart = false;

    }

    public void OnPageChange(int a) {
        if (!isSwitchState) {
            // Reads the team from the scroller, not from the argument, and refreshes the bound
            // stats.
            int team = scrControl.CurrentTeam;
            Team = team;
            CurTeam = teamService.FindById(team.ToString());
            SetTotalIndex(CurTeam);
            // The current team is saved only when the page lands on a valid team different from
            // the last one saved. The room is sent the monster list of the newly selected team.
            if (this.teamService.IsValidTeam(CurTeam.Id, false).result == BusinessResult.SUCCESS &&
                this.lastTeam != this.scrControl.CurrentTeam) {
                this.lastTeam = this.scrControl.CurrentTeam;
                MultiManager._Instance.UserUpdateTeam(CurTeam.UserMonsterList);
                this.teamService.SetCurrentTeam(this.scrControl.CurrentTeam.ToString());
            }
            
        }
    }

    public void SetTotalIndex(UserTeam curTeam) {
        HP = curTeam.TotalHP;
        ATK = curTeam.TotalATK;
        DEF = curTeam.TotalDEF;
        SPEED = curTeam.TotalSpeed;
    }

    /// <summary>
    /// Saves the scroller's team as current unless Confirm was pressed.
    /// </summary>
    public override void BeforeHide() {
        
        base.BeforeHide();
        UnRegisterEvent();
        if (!this.isChangeSetCurrentTeam) {
            this.teamService.SetCurrentTeam(this.scrControl.CurrentTeam.ToString());
        }
    }

    #region Button Operators

    public void OnEditTeamClick() {
        isSwitchState = true;
        SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_EDIT_TEAM_MONSTER);
    }

    /// <summary>
    /// Stops if the rental auto-return check returns true or Start is blocked. A valid team
    /// detaches the footer handler and joins the private room with the room id, settings and arena
    /// rule flag; an invalid one only shows a message.
    /// </summary>
    public void OnConfirmSelectTeam() {
        if (SF.Get<RentalService>().CheckAutoReturnRental()) {
            return;
        }
        if (BlockStart) {
            return;
        }
        this.isChangeSetCurrentTeam = true;
        if (teamService.IsValidTeam(CurTeam.Id, false).result == BusinessResult.SUCCESS) {
            UnRegisterEvent();
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_ROOM, PvPRoomAction.JOIN_ROOM_PRIVATE, curRoomId, roomSetting, isPvpArenaRule);
        } else {
            SceneManager.Instance.ShowMessageDialog(GameDefine.NOT_ENOUGH_MONSTER);
        }
    }
    /// <summary>
    /// Clears the room close callback before quitting the room and returning to My Page.
    /// </summary>
    public void OnHostQuitRoomCallback(params object[] args) {
        MultiManager._Instance.OnCloseRoomCallback = null;
        MultiManager._Instance.QuitRoom();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
    }
    /// <summary>
    /// Asks for confirmation only when the loaded Unity scene is My Page, MultiManager exists and
    /// this screen is the current state; otherwise it does nothing.
    /// </summary>
    public void OnFooterClick(ContextEnum scene, params object[] args) {
        Logger.LogMe("Switch to: " + scene.ToString());
        SceneState state = SceneManager.Instance.CurrentState;
        if (Application.loadedLevelName == RealSceneDefine.MY_PAGE 
            && MultiManager._Instance != null 
            && state != null && state.ContextEnum == ContextEnum.SCENE_SELECT_TEAM_PVP) {
            ShowConfirmQuitPvP(scene);
        }
        
    }
    /// <summary>
    /// Passes the target scene as the dialog argument, which ConfirmQuitMulti reads back as
    /// args[0]; nothing is shown if the current context is not this screen type.
    /// </summary>
    public void ShowConfirmQuitPvP(ContextEnum contextEnum) {
        Logger.LogMe(contextEnum.ToString());
        SceneSelectTeamPvP contex = SceneManager.Instance.CurrentState.Context as SceneSelectTeamPvP;
        if (contex != null) {
            SceneManager.Instance.ShowConfirmDialog(GameDefine.PVP_CONFIRM_QUIT_SELECT_TEAM_TITLE, GameDefine.PVP_CONFIRM_QUIT_SELECT_TEAM_MSG, ConfirmQuitMulti, null, new object[] { contextEnum });
        }
    }
    /// <summary>
    /// Detaches the footer handler, then switches to the chosen scene; with no argument it does
    /// nothing.
    /// </summary>
    public void ConfirmQuitMulti(params object[] args) {
        if (args != null && args.Length > 0) {
            if (SceneManager.Instance.OnSwitchStateAction != null) {
                SceneManager.Instance.OnSwitchStateAction -= OnFooterClick;
            }
            SceneManager.Instance.SwitchState((ContextEnum)args[0]);
        }
    }


    #endregion


    /// <summary>
    /// Used by BeforeHide and OnConfirmSelectTeam; removal happens only when the action has
    /// handlers.
    /// </summary>
    public void UnRegisterEvent() {
        if (SceneManager.Instance.OnSwitchStateAction != null) {
            SceneManager.Instance.OnSwitchStateAction -= OnFooterClick;
        }
    }

    #endregion

}
