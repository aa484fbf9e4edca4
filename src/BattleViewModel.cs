/*
 * Runs the battle screen from entry to exit. PassParams reads positional arguments whose layout
 * depends on the BattleType, then fills the team, wave and monster-owner data. CreateCtr then
 * loads the battle prefab asynchronously and hands control to BattleControl. Showing is gated on
 * isReadyShow, which InternalShow polls and which EndLoading, GotoMypage and DelaysForClearStage
 * set. When a battle ends, Winner, OnLose and OnEndPvp set display flags and arm tap handlers.
 * Taps, timers and tip dialogs lead to SelectBattleDrop or LoserWay, which call BattleEnded and
 * then switch to a result scene or my page, using the result stored by StageClear.
 */
using AppData;
using Battle;
using Gameprotobuf;
using System.Linq;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using Unility;
using TMPro;
using Reward = CommonObj.Reward;

#region BattleViewModel
public partial class BattleViewModel : SceneContext
{
    #region properties
    [SerializeField]
    private UserArea _userArea;
    [SerializeField]
    private UserStage _userStage;
    [SerializeField]
    private bool _isShowBlank;
    [SerializeField]
    private bool _isShowTabScreen;
    [SerializeField]
    private UserInfoCommon _userFriend;
    /// <summary>
    /// Guards BackToMyPage so that LoserWay runs once per battle. PassParams resets it only when
    /// arguments are passed.
    /// </summary>
    private bool _isEnd;

    public BattleControl battleCtr;
    public AttachPrefab BattlePre;
    public CanvasGroup LoadingCanvas;
    public UserTeam userTeam = new UserTeam();
    public List<Reward> ListDropReward = new List<Reward>();
    public List<UserMonster> ListMonster = new List<UserMonster>();
    public List<MasterStage.Wave> ListWave = new List<MasterStage.Wave>();
    /// <summary>
    /// Values are owner strings. PassParams rewrites them to the form "id/id", and StageClear
    /// splits on '/' and reads the second part. UserMonstersBackUp takes the same reference right
    /// after argument parsing. MULTI, MULTI_BOT and PVP then assign newly built dictionaries to
    /// UserMonsters, so the backup keeps the owner values as they were passed in.
    /// </summary>
    public Dictionary<UserMonster, string> UserMonsters = null, UserMonstersBackUp = null;
    /// <summary>
    /// IsShowTipWin tells OnScreenTabNormal whether the win tip was already handled. IsEndAnim
    /// records that the end animation has finished.
    /// </summary>
    public bool IsShowTip = true, IsShowTipWin = false, IsEndAnim = false;
    public string SeasonId = string.Empty;
    public bool isMulti = false;
    /// <summary>
    /// Read from args[1] for the multi and PVP types. Only the host fills ListMonster here, and in
    /// multi modes only the host rolls waves.
    /// </summary>
    bool isHost = false;
    public bool canStartBattle = false;
    public List<PlayerDto> RoomMembers;
    public bool isGachi = false;
    public bool isPvpArenaRule = false;
    public bool isScoreBattle = false;
    public string HeroChallengeSeasonId = string.Empty;
    public MasterBotTeam MasterBotTeam = null;
    /// <summary>
    /// InternalShow waits in a loop until this is true, so every path that must finish showing the
    /// screen sets it.
    /// </summary>
    public bool isReadyShow;
    public bool IsSubtractTicket;
    public GameObject loading;
    /// <summary>
    /// Makes OnScreenTabNormal act on a single tap only. PassParams clears it for the next battle.
    /// </summary>
    private bool blockClick;

    /// <summary>
    /// Filled by StageClear. The non-arena branch of DelaysForClearStage shows loading and waits
    /// until it is non-null.
    /// </summary>
    public StageService.ClearStageResult result = null;
    private string areaTitle = string.Empty;
    private string stageTitle = string.Empty;
    public List<UserInfoCommon> lstPlayer = new List<UserInfoCommon>();
    public List<UserMonster> UserMonsterList = new List<UserMonster>();
    /// <summary>
    /// Built near the end of PassParams and shown by BeginLoading on the loading object's text.
    /// </summary>
    private string loadingTitle = string.Empty;
    /// <summary>
    /// Each of these properties writes its serialized backing field and then raises NotifyProperty
    /// under the property's name. Assigning the field directly would skip that notification.
    /// </summary>
    public UserArea userArea
    {
        get
        {
            return _userArea; ;
        }

        set
        {
            _userArea = value;
            NotifyProperty("userArea", value);
        }
    }
    public UserStage userStage
    {
        get
        {
            return _userStage;
        }

        set
        {
            _userStage = value;
            NotifyProperty("userStage", value);
        }
    }
    public bool IsShowBlank
    {
        get
        {
            return _isShowBlank;
        }

        set
        {
            _isShowBlank = value;
            NotifyProperty("IsShowBlank", value);
        }
    }
    public bool IsShowTabScreen
    {
        get
        {
            return _isShowTabScreen;
        }

        set
        {
            _isShowTabScreen = value;
            NotifyProperty("IsShowTabScreen", value);
        }
    }
    public UserInfoCommon userFriend
    {
        get
        {
            return _userFriend;
        }
        set
        {
            _userFriend = value;
            NotifyProperty("userFriend", value);
        }
    }
    [UnityEngine.HideInInspector]
    public bool isShowBlackScreen = true;
    /// <summary>
    /// These service properties call SF.Get on every access and cache nothing.
    /// </summary>
    private TipsService TipService
    {
        get
        {
            return SF.Get<TipsService>();
        }
    }
    private StageService StageService
    {
        get
        {
            return SF.Get<StageService>();
        }
    }
    private TeamService TeamService
    {
        get
        {
            return SF.Get<TeamService>();
        }
    }
    private UserInfoService UserInfoService
    {
        get
        {
            return SF.Get<UserInfoService>();
        }
    }
    private AreaService AreaService
    {
        get
        {
            return SF.Get<AreaService>();
        }
    }

    public override bool IsCache
    {
        get
        {
            return false;
        }
    }

    public override bool IsClearOldContext
    {
        get
        {
            return true;
        }
    }
    #endregion properties

    #region POPERTIES
    /// <summary>
    /// Set from args[0]. CHECK_POINT is later rewritten to SINGLE and MULTI_BOT to MULTI, so
    /// EndLoading and StageClear see the rewritten value.
    /// </summary>
    public BattleType BattleInfo { get; set; }
    /// <summary>
    /// Builds a new list from battleCtr.members on each call. It needs battleCtr, which is only
    /// assigned inside CreateCtr's callback.
    /// </summary>
    public List<Player> Players
    {
        get
        {
            return battleCtr.members.Select(m => m.Value).ToList();
        }
    }
    public override bool IsReadyShow
    {
        get
        {
            return isReadyShow;
        }
    }
    #endregion

    #region UNITY_CALL_BACKS
    protected override void Awake()
    {
        base.Awake();
    }
    #endregion UNITY_CALL_BACKS
    /// <summary>
    /// Bound to OnEscape in BeforeShow and unbound in BeforeHide. It acts only while the context is
    /// fully shown: it opens the battle menu when the menu dialog is not showing, and otherwise
    /// hides the dialog and turns the menu off.
    /// </summary>
    public void ClickBack()
    {
        if (Status == ContextStatus.SHOW)
        {
            List<ContextEnum> menuContexts = new List<ContextEnum>();
            menuContexts.Add(ContextEnum.DIALOG_MENU_BATTLE);
            if (!SceneManager.Instance.IsShowingContext(menuContexts))
            {
                battleCtr.battleUI.monsterPanel.OnMenu();
            }
            else
            {
                SceneManager.Instance.HideDialog(ContextEnum.DIALOG_MENU_BATTLE);
                battleCtr.battleUI.monsterPanel.MenuOff();
            }

        }
    }

    /// <summary>
    /// Resets per-entry flags first so nothing from an earlier call carries over. It then parses
    /// args and starts the controller for the chosen battle type.
    /// </summary>
    public override void PassParams(params object[] args)
    {
        Logger.Log("PassParams BattleViewModel", "", "");
        base.PassParams(args);
        blockClick = false;
        loadingTitle = string.Empty;
        isReadyShow = false;
        IsShowTabScreen = false;
        IsEndAnim = false;
        UIIndicator.Show();
        IsSubtractTicket = false;
        #region PassParam
        // SINGLE layout: [type, UserArea, UserStage, friend UserInfoCommon, subtract-ticket flag,
        // optional List<UserMonster>]. The flag goes through ToString and bool.Parse, so it must
        // read as "True" or "False" or a FormatException is thrown.
        if (args != null && args.Length > 0)
        {
            _isEnd = false;
            IsShowTip = true;
            IsShowBlank = false;
            BattleInfo = (BattleType)args[0];
            switch (BattleInfo)
            {
                case BattleType.SINGLE:
                    isMulti = false;
                    userArea = args[1] as UserArea;

                    userStage = args[2] as UserStage;
                    userFriend = args[3] as UserInfoCommon;
                    IsSubtractTicket = bool.Parse(args[4].ToString());
                    if (args.Length >= 6)
                    {
                        UserMonsterList = args[5] as List<UserMonster>;
                    }
                    if (userArea != null && userArea.MasterArea != null && userArea.MasterArea.AreaType == AreaTypeEnum.HEROES_CHALLENGE)
                    {
                        SF.Get<HeroesChallengeService>().UpdateResetDataHeroesChallenge(true, userArea.Id, new List<PlayerDto>());
                    }
                    break;
                // MULTI and MULTI_BOT layout: [type, isHost, monster-owner dictionary, area,
                // stage, List<PlayerDto>, optional subtract flag at index 6]. The host passes
                // UserArea and UserStage; other members pass MasterArea and MasterStage.
                case BattleType.MULTI:
                case BattleType.MULTI_BOT:
                    isMulti = true;
                    isHost = (bool)args[1];
                    UserMonsters = args[2] as Dictionary<UserMonster, string>;
                    MasterArea masterArea = null;
                    if (isHost)
                    {
                        userArea = args[3] as UserArea;
                        userStage = args[4] as UserStage;
                        if (args.Length > 6)
                        {
                            IsSubtractTicket = bool.Parse(args[6].ToString());
                        }
                        if (userArea != null)
                        {
                            masterArea = userArea.MasterArea;
                        }

                    }
                    else
                    {
                        // A non-host has no user-side area or stage, so the titles and the
                        // score-battle flag come straight from the master objects, and userArea
                        // and userStage keep whatever they held before.
                        MasterArea masterArea0 = args[3] as MasterArea;
                        MasterStage masterStage0 = args[4] as MasterStage;
                        areaTitle = masterArea0.Title;
                        stageTitle = masterStage0.Title;
                        masterArea = masterArea0;
                        isScoreBattle = masterArea0.AreaType == AreaTypeEnum.HEROES_CHALLENGE;
                    }
                    var roomPlayers = args[5] as List<PlayerDto>;
                    // Copies into a new list, so later changes to RoomMembers do not alter the
                    // caller's list.
                    RoomMembers = new List<PlayerDto>(roomPlayers);
                    if (masterArea != null && masterArea.AreaType == AreaTypeEnum.HEROES_CHALLENGE)
                    {
                        // The host branch passes true with an empty member list in SINGLE, while
                        // here false is passed together with the room members.
                        SF.Get<HeroesChallengeService>().UpdateResetDataHeroesChallenge(false, masterArea.Id, RoomMembers);
                    }
                    break;
                case BattleType.PVP:
                    isMulti = false;
                    isHost = (bool)args[1];
                    UserMonsters = args[2] as Dictionary<UserMonster, string>;
                    roomPlayers = args[3] as List<PlayerDto>;
                    RoomMembers = new List<PlayerDto>(roomPlayers);
                    // Counts monsters per owner team and caps each team at three. For example,
                    // with four monsters whose owners are on TeamA, the first three enumerated are
                    // counted and the fourth is collected for removal. A monster whose owner is
                    // not in the room only logs an error and stays in the dictionary.
                    List<UserMonster> notFoundOwner = new List<UserMonster>();
                    Dictionary<PlayerTeam, int> teamCnt = new Dictionary<PlayerTeam, int>();
                    foreach (var monster in UserMonsters)
                    {
                        PlayerDto ownerPlayer = roomPlayers.FirstOrDefault(m => m.Id.Equals(monster.Value));
                        if (ownerPlayer != null)
                        {
                            if (!teamCnt.ContainsKey(ownerPlayer.Team))
                            {
                                teamCnt.Add(ownerPlayer.Team, 0);
                            }

                            if (teamCnt[ownerPlayer.Team] >= 3)
                            {
                                notFoundOwner.Add(monster.Key);
                                Run.ShowMsgError("PvP PassParam", string.Format("Team {0} NumMonster > 3", ownerPlayer.Team));

                            }
                            else
                            {
                                teamCnt[ownerPlayer.Team] = teamCnt[ownerPlayer.Team] + 1;
                            }
                        }
                        else
                        {
                            Run.ShowMsgError("PvP PassParam", "Not Found Player " + monster.Value);
                        }

                    }
                    // Removal happens after the loop because changing a Dictionary while
                    // enumerating it throws InvalidOperationException.
                    foreach (var monster in notFoundOwner)
                    {
                        UserMonsters.Remove(monster);
                    }
                    // If index 4 is present, index 5 is cast to string as well, so the array must
                    // then have at least six elements.
                    if (args.Length > 4)
                    {
                        isGachi = (bool)args[4];
                        SeasonId = (string)args[5];
                    }
                    // Index 6 has two meanings. When not gachi it is a bool arena-rule flag; when
                    // gachi and isPvpArenaRule is false it is cast to MasterBotTeam.
                    if (args.Length > 6)
                    {
                        if (!isGachi)
                        {
                            isPvpArenaRule = (bool)args[6];
                        }
                    }
                    if (args.Length >= 7)
                    {
                        if (isGachi)
                        {
                            if (!isPvpArenaRule)
                            {
                                MasterBotTeam = (MasterBotTeam)args[6];
                            }
                        }
                    }
                    break;
            }
        }
        else
        {
            // With no arguments: once the tutorial is finished this only logs an error. During the
            // tutorial it activates a fixed stage, takes its area, uses the first entry that
            // UpdateUserStage returns as the stage, and builds a friend with a fixed id.
            if (TutorialManager.IsFinishTutorial)
            {
                Debug.LogError("ERROR params");
            }
            else
            {
                StageService.ActiveStage("99999", "99999");
                MasterArea tutorialArea = AreaService.GetMasterArea("99999");
                userArea = AreaService.GetUserArea("99999");
                userStage = StageService.UpdateUserStage(tutorialArea)[0];
                userFriend = new UserInfoCommon() { Id = "123456" };
                areaTitle = tutorialArea.Title;
                stageTitle = StageService.GetMasterStage("99999").Title;
            }
        }
        // Titles still empty at this point (single battles and the host side) are filled from the
        // user area and stage. A non-host already set them from the master objects.
        if (string.IsNullOrEmpty(areaTitle) || string.IsNullOrEmpty(stageTitle))
        {
            if (userArea != null && userStage != null)
            {
                areaTitle = userArea.MasterArea.Title;
                stageTitle = userStage.MasterStage.Title;
            }
        }

        #endregion PassParam
        // For a heroes-challenge area the battle is scored, and the current season id is stored.
        // The id is empty when GetCurrentSeason returns null.
        if (userArea != null && userArea.MasterArea != null && userArea.MasterArea.AreaType == AreaTypeEnum.HEROES_CHALLENGE)
        {
            isScoreBattle = userArea.MasterArea.AreaType == AreaTypeEnum.HEROES_CHALLENGE;
            MasterHeroesChallenge curSeason = SF.Get<HeroesChallengeService>().GetCurrentSeason();
            HeroChallengeSeasonId = curSeason != null ? curSeason.Id : string.Empty;
        }
        // Example: area "Forest" and stage "Stage 3" give "Forest\nStage 3". In a score battle
        // only "Forest" is kept.
        loadingTitle = string.Format("{0}\n{1}", areaTitle, stageTitle);
        if (isScoreBattle)
        {
            loadingTitle = string.Format("{0}", areaTitle);
        }
        UserMonstersBackUp = UserMonsters;
        // The UI camera is shrunk to orthographic size 1 for the battle. BeforeHide restores it to
        // 5.
        GameObject camObject = GameObject.Find("CameraUI");
        if (camObject != null)
        {
            camObject.GetComponent<Camera>().orthographicSize = 1;
        }

        // Kept hidden until BeginLoading, started from BeforeShow, turns it on again after the end
        // of the frame.
        loading.SetActive(false);
        PowerManager.Instance.DisableCheck();
        // Drops all TutorialEvent subscriptions before StageTutorial.PreActiveTutorial runs. As a
        // result, ShowWinTips' HasEvent check only sees handlers added from this point on.
        EventNotifier<TutorialEvent>.Inst.ClearAll();
        StageTutorial.Instance.PreActiveTutorial(this);
        UserInfo curUserInfo = UserInfoService.FindOne();
        switch (BattleInfo)
        {
            case BattleType.SINGLE:
                // When no team was passed in, ListMonster and UserMonsters both take the current
                // team.
                if (UserMonsterList == null || UserMonsterList.Count == 0)
                {
                    UserMonsterList = TeamService.GetCurrentTeam().UserMonsterList;
                }
                ListMonster.Clear();
                ListMonster.AddRange(UserMonsterList);
                // The friend's monster is appended after the team, so ListMonster holds the team
                // plus one. userFriend must be set here.
                ListMonster.Add(userFriend.FriendMonster);
                // During the tutorial the stage's full wave list is trimmed by the last finished
                // step: WAVE_1 drops the first wave, and WAVE_2 drops the first two, so three
                // waves become one. Outside the tutorial RandomWave picks the waves.
                if (!TutorialManager.IsFinishTutorial)
                {
                    ListWave = StageService.GetWaves(userStage.MasterStage.Id);
                    switch (TutorialService.GetFinishStep())
                    {
                        case TutorialFinishStep.WAVE_1:
                            ListWave.RemoveAt(0);
                            break;
                        case TutorialFinishStep.WAVE_2:
                            ListWave.RemoveAt(0);
                            ListWave.RemoveAt(0);
                            break;
                    }
                }
                else
                {
                    ListWave = StageService.RandomWave(userStage.MasterStage.Id);
                }

                // Own monsters are stored as "myId/myId" and the friend's monster as
                // "friendId/myId". Dictionary.Add throws ArgumentException if the friend's monster
                // is already a key.
                if (UserMonsters == null)
                {
                    UserMonsters = new Dictionary<UserMonster, string>();
                    foreach (UserMonster userMons in UserMonsterList)
                    {
                        UserMonsters.Add(userMons, curUserInfo.Id + "/" + curUserInfo.Id);
                    }
                }
                UserMonsters.Add(userFriend.FriendMonster, userFriend.Id + "/" + curUserInfo.Id);
                // Members are keyed by player id, and the empty-string key is the TeamB bot. Add
                // throws if the friend's id equals the current user's id.
                CreateCtr(() =>
                {
                    battleCtr.members.Add(curUserInfo.Id, LanbetoProtoBufUltis.CreatePlayer(curUserInfo.Id, curUserInfo.Nickname, true, TeamEnum.TeamA, true));
                    battleCtr.members.Add(string.Empty, LanbetoProtoBufUltis.CreatePlayer(string.Empty, string.Empty, false, TeamEnum.TeamB, false)); // bot
                    if (userFriend != null)
                    {
                        battleCtr.members.Add(userFriend.Id, LanbetoProtoBufUltis.CreatePlayer(userFriend.Id, userFriend.Nickname, false, TeamEnum.TeamA, false));
                    }
                    battleCtr.SingleBattle(this);
                });
                break;
            // SortMonster interleaves the monsters by owner, then each value becomes
            // "owner/owner". A non-host leaves ListMonster empty and does not roll waves here.
            case BattleType.MULTI:
                ListMonster.Clear();
                Dictionary<UserMonster, string> monsterOwners = new Dictionary<UserMonster, string>();
                UserMonsters = SortMonster(UserMonsters);
                foreach (KeyValuePair<UserMonster, string> monster in UserMonsters)
                {
                    string owner = string.Format("{0}/{1}", monster.Value, monster.Value);
                    monsterOwners.Add(monster.Key, owner);
                }
                UserMonsters = monsterOwners;
                if (isHost)
                {
                    ListMonster.AddRange(UserMonsters.Keys.ToList());
                    ListWave = StageService.RandomWave(userStage.MasterStage.Id);
                }

                CreateCtr(() =>
                {
                    battleCtr.MultiBattle(this);
                });
                break;
            case BattleType.PVP:
                // PVP keeps the dictionary's order (no SortMonster) and only rewrites owners to
                // "owner/owner". ListMonster is cleared and filled only on the host.
                Dictionary<UserMonster, string> monsterOwnersPvp = new Dictionary<UserMonster, string>();
                foreach (KeyValuePair<UserMonster, string> monster in UserMonsters)
                {
                    string owner = string.Format("{0}/{1}", monster.Value, monster.Value);
                    monsterOwnersPvp.Add(monster.Key, owner);
                }
                UserMonsters = monsterOwnersPvp;
                if (isHost)
                {
                    ListMonster.Clear();
                    ListMonster.AddRange(UserMonsters.Keys.ToList());
                }
                CreateCtr(() =>
                {
                    battleCtr.MultiBattle(this);
                });
                break;
            // args[1] is the path of a saved battle. BattleInfo becomes SINGLE before the
            // controller exists, so the resumed battle then follows single-battle rules.
            case BattleType.CHECK_POINT:
                string path = (string)args[1];
                BattleInfo = BattleType.SINGLE;
                CreateCtr(() =>
                {
                    // Order matters here. InResume must be true for EndLoading to take the resume
                    // path. After the import, every TeamA character is reassigned to the host
                    // before members are rebuilt. Any other non-bot player becomes userFriend,
                    // taking the first TeamA character whose playerId differs from its OwnerId.
                    // The bot key is added only if the saved players lack it.
                    battleCtr.CheckPointMapping(this, path);
                    battleCtr.InResume = true;
                    battleCtr.model = BattleService.ImportBattle(path);
                    var host = battleCtr.model.HostPlayer;
                    battleCtr.model.Characters(TeamEnum.TeamA, true, true).ForEach(s => s.playerId = host.Id);
                    UserInfo info = SF.Get<UserInfoService>().FindOne();
                    foreach (var player in battleCtr.model.Players)
                    {
                        battleCtr.members.Add(player.Id, player);
                        player.IsMine = info.Id == player.Id;
                        if (!player.IsMine && !string.IsNullOrEmpty(player.Id))
                        {
                            var myMonster = battleCtr.model.Characters(TeamEnum.TeamA, true, true).FirstOrDefault(s => s.playerId != s.OwnerId);
                            userFriend = new UserInfoCommon()
                            {
                                Id = player.Id,
                                Nickname = player.Name,
                                FriendMonster = myMonster.userMonster
                            };
                        }
                    }
                    if (!battleCtr.members.ContainsKey(string.Empty))
                    {
                        battleCtr.members.Add(string.Empty, LanbetoProtoBufUltis.CreatePlayer(string.Empty, string.Empty, false, TeamEnum.TeamB, false));
                    }
                    battleCtr.Loading();
                });
                break;
            // Rewritten to MULTI after sorting owners. In the callback, members are cleared and
            // rebuilt from RoomMembers, with the master flag taken from each PlayerDto, plus the
            // empty-key bot.
            case BattleType.MULTI_BOT:
                BattleInfo = BattleType.MULTI;
                ListMonster.Clear();
                Dictionary<UserMonster, string> monsterOwnersBot = new Dictionary<UserMonster, string>();
                UserMonsters = SortMonster(UserMonsters);
                foreach (KeyValuePair<UserMonster, string> monster in UserMonsters)
                {
                    string owner = string.Format("{0}/{1}", monster.Value, monster.Value);
                    monsterOwnersBot.Add(monster.Key, owner);
                }
                UserMonsters = monsterOwnersBot;
                if (isHost)
                {
                    ListMonster.AddRange(UserMonsters.Keys.ToList());
                    ListWave = StageService.RandomWave(userStage.MasterStage.Id);
                }

                CreateCtr(() =>
                {
                    battleCtr.members.Clear();
                    RoomMembers.ForEach(m =>
                    {
                        battleCtr.members.Add(m.Id, Battle.Player.Create(m, m.Master, true, !m.Master));
                    });
                    battleCtr.members.Add(string.Empty, LanbetoProtoBufUltis.CreatePlayer(string.Empty, string.Empty, false, TeamEnum.TeamB, false)); // bot
                    battleCtr.MultiBot(this);
                });
                break;
        }
        // Runs right away, while CreateCtr's callback may still be pending.
        UIIndicator.Hide();
        UILoading.Hide();
    }

    /// <summary>
    /// During the tutorial, pauses the tutorial download thread before loading the prefab.
    /// battleCtr is assigned before onDone runs, so the callback can use it; anything reading
    /// battleCtr earlier still sees the old value.
    /// </summary>
    public void CreateCtr(Action onDone)
    {
        if (!TutorialManager.IsFinishTutorial)
        {
            TutorialManager.Instance.PauseDownloadThread = true;
        }
        BattlePre.CreateAsync(go =>
        {
            battleCtr = go.GetComponent<BattleControl>();
            Battle.ActionUtils.Exec(onDone);
        });
    }

    /// <summary>
    /// Clears the common modules and the my-page background for the battle. AfterHide restores the
    /// common module when no header view model exists.
    /// </summary>
    public override void BeforeLoad()
    {
        base.BeforeLoad();
        IsShowTipWin = false;
        SceneManager.Instance.ClearCommonModule();
        SceneManager.Instance.MyPageRealScene.ClearBgScene();
    }

    /// <summary>
    /// Waits for the end of the frame, then shows the loading object with the title from
    /// PassParams.
    /// </summary>
    public IEnumerator BeginLoading()
    {
        yield return new WaitForEndOfFrame();
        loading.SetActive(true);
        loading.GetComponentInChildren<TextMeshProUGUI>().text = loadingTitle;
    }

    public void HideLoading()
    {
        Battle.GameObjectUltis.SetActiveIfNot(loading, false);
    }

    /// <summary>
    /// A resumed battle becomes ready at once and fades the title after 2 s. Otherwise readiness
    /// waits 0.2 s for PVP, or GameDefine.TIME_WAIT_BLACK_SCREEN for other types, then the title
    /// fades. The null checks cover Unity objects destroyed before the delayed call fires.
    /// </summary>
    public void EndLoading()
    {
        SceneManager.Instance.HideBattleTip();
        if (battleCtr.InResume)
        {
            this.isReadyShow = true;
            OnBeginFadeTitle();
            return;
        }
        float delayTime = BattleInfo == BattleType.PVP ? 0.2f : GameDefine.TIME_WAIT_BLACK_SCREEN;
        RunUtils.AddTo(Run.After(delayTime, () =>
        {
            this.isReadyShow = true;
            if (loading == null || LoadingCanvas == null) return;
            OnFadeLoadingTitle(1, 0);
        }));
    }

    void OnBeginFadeTitle()
    {
        if (loading == null)
        {
            return;
        }
        RunUtils.AddTo(Run.After(2f, () =>
        {
            if (LoadingCanvas == null)
            {
                return;
            }
            OnFadeLoadingTitle(1, 0);
        }));
    }

    /// <summary>
    /// Tweens LoadingCanvas alpha from "from" to "to" over "time" seconds. On completion it hides
    /// the loading object and puts alpha back to 1, so the next show starts opaque.
    /// </summary>
    void OnFadeLoadingTitle(float from, float to, float time = 1)
    {
        LeanTween.value(gameObject, from, to, time)
            .setOnUpdate((float newVal) =>
            {
                LoadingCanvas.alpha = newVal;
            }).setOnComplete(obj =>
            {
                loading.SetActive(false);
                LoadingCanvas.alpha = 1f;
            });
    }
    protected override FooterButtonType ActiveFooterButton
    {
        get
        {
            return FooterButtonType.HOME;
        }
    }
    /// <summary>
    /// Destroys the battle controller's object and clears IsInBattle, undoing AfterShow. It
    /// re-initialises the common module when the header is gone.
    /// </summary>
    public override void AfterHide()
    {
        base.AfterHide();
        SceneManager.Instance.NotifyCustomEvent(CustomEventType.CHECK_IN_BATTLE);
        destroyAfterHide(battleCtr.gameObject);
        if (SceneManager.Instance.HeaderViewModel == null)
        {
            SceneManager.Instance.MyPageRealScene.InitCommonModule();
        }
        MultiGuildService._Instance.IsInBattle = false;
    }

    #region IPopup

    private IEnumerator TestABC()
    {
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        yield return new WaitForSeconds(1);
        SceneManager.Instance.ShowMessageDialog("03", "03 Content", MessageOK, "Test 3", "Test 3 Content");
    }

    /// <summary>
    /// Waits one frame, places the view at its show position, then waits for the black fade-in.
    /// </summary>
    protected override IEnumerator ShowTransition()
    {
        yield return null;
        _rectTransform.anchoredPosition = ShowAnchorPosition();
        yield return StartCoroutine(FadeInBlack(null));
    }

    protected override IEnumerator HideTransition()
    {
        yield return StartCoroutine(FadeOut());
    }

    public void MessageOK(params object[] args)
    {
        foreach (object param in args)
        {
            Debug.LogError(param);
        }
    }

    /// <summary>
    /// Shows a confirm dialog. Confirming ends the battle with TeamA as winner; the other choice
    /// ends it with TeamB.
    /// </summary>
    public void WinOrLose()
    {
        SceneManager.Instance.ShowConfirmDialog("Result Selection", "You're the winner, right?",
            WinnerCheat, OnLoseCheat);
    }
    #endregion IPopup

    /// <summary>
    /// Unbinds the escape handler and puts the UI camera back to size 5 with the fever gauge bound
    /// at -3.25. isShowBlackScreen is set true again so that AfterLoad darkens the fader next time.
    /// </summary>
    public override void BeforeHide()
    {
        base.BeforeHide();
        SceneManager.Instance.MyPageRealScene.FlyController.HideChatLog(false);
        BaseRealScene.Instance.OnEscape -= ClickBack;
        IsShowTabScreen = false;
        GameObject camObject = GameObject.Find("CameraUI");
        if (camObject != null)
        {
            battleCtr.battleUI.feverGauge.SetBound(-3.25f);
            camObject.GetComponent<Camera>().orthographicSize = 5;

        }
        isShowBlackScreen = true;
        SceneManager.Instance.HideDialog(ContextEnum.DIALOG_STAMP_MULTI);
    }

    /// <summary>
    /// Escape is bound before the loading check. When loading is null, the early return also skips
    /// the background camera switch-off.
    /// </summary>
    public override void BeforeShow()
    {
        base.BeforeShow();

        SceneManager.Instance.SkipShowSystemDialog = true;
        BaseRealScene.Instance.OnEscape += ClickBack;
        if (loading == null) return;
        StartCoroutine(BeginLoading());

        if (SceneManager.Instance.BackgroundHanler != null)
        {
            SceneManager.Instance.BackgroundHanler.ActiveCamera = false;
        }
    }

    /// <summary>
    /// When requested, makes the screen fader fully opaque black and enables its canvas.
    /// </summary>
    public override void AfterLoad()
    {
        base.AfterLoad();
        if (SceneManager.Instance.ScreenFaderImg && isShowBlackScreen)
        {
            SceneManager.Instance.ScreenFaderImg.color = new Color(0, 0, 0, 1f);
            SceneManager.Instance.ScreenFaderImg.GetComponent<Canvas>().enabled = true;
        }
    }
    public override void AfterShow()
    {
        base.AfterShow();
        SceneManager.Instance.HideLoading();
        SceneManager.Instance.NotifyCustomEvent(CustomEventType.CHECK_IN_BATTLE);
        MultiGuildService._Instance.IsInBattle = true;
    }

    public override void Hide()
    {
        base.Hide();
    }

    /// <summary>
    /// Own monsters are the characters on my team whose OwnerId is the current user. OrderBy plus
    /// LastOrDefault picks the highest value: damages 120, 450 and 300 give 450, which is stored
    /// only if it beats MaxDamage. The fever record works the same way. Roulette cycles are always
    /// added to the running total.
    /// </summary>
    public void UpdateAchievement()
    {
        AchievementService achievementService = SF.Get<AchievementService>();
        UserInfo userInfo = SF.Get<UserInfoService>().FindOne();
        UserAchievementWrapper userAchievement = achievementService.FindOne();
        List<Character> ownMonsters = battleCtr.model.Characters(battleCtr.Mine.team, true, true).Where(s => s.OwnerId == userInfo.Id).ToList();
        Character maxDamageMonster = ownMonsters.OrderBy(s => s.HighestDamage).LastOrDefault();
        if (maxDamageMonster != null && userAchievement.MaxDamage < maxDamageMonster.HighestDamage)
        {
            userAchievement.MaxDamage = maxDamageMonster.HighestDamage;
            userAchievement.StageName = battleCtr.model.stage.Title;
            userAchievement.UserMonsterMaxDamage = maxDamageMonster.masterMonster.Id;
            userAchievement.AreaName = SF.Get<StageService>().GetArea(battleCtr.model.stage.Id).Title;
        }

        Character feverMonster = ownMonsters.OrderBy(s => s.HighestFeverHit).LastOrDefault();
        if (feverMonster != null && userAchievement.NumberDriverModeMaxSet < feverMonster.HighestFeverHit)
        {
            userAchievement.NumberDriverModeMaxSet = feverMonster.HighestFeverHit;
        }

        int totalRoullete = ownMonsters.Sum(s => s.TotalRouletteCycle);
        userAchievement.TotalRoullete += totalRoullete;
    }
    #region Battle End
    /// <summary>
    /// Both branches arm a 5-second timer that runs the tap handler on its own. In gachi,
    /// OnScreenTabStar is also queued so the first manual tap runs it, and that method aborts the
    /// timer and removes itself from the queue.
    /// </summary>
    public void OnEndPvp(params object[] args)
    {
        SceneManager.Instance.setBattleAtlas();
        IsShowBlank = true;
        IsEndAnim = true;
        IsShowTabScreen = true;
        if (battleCtr.model.IsGachi)
        {
            _onSceenTabRun = RunUtils.AddTo(Run.After(5f, OnScreenTabStar));
            onSceneTabs.Add(OnScreenTabStar);
        }
        else
        {
            _onSceenTabRun = RunUtils.AddTo(Run.After(5f, OnScreenTab));
        }
    }

    /// <summary>
    /// args[0] must be a bool whenever IsShowTipWin is false. Achievements are updated only on the
    /// master client.
    /// </summary>
    public void Winner(params object[] args)
    {
        SceneManager.Instance.setBattleAtlas();
        IsShowBlank = true;
        IsEndAnim = true;
        IsShowTabScreen = true;
        if (battleCtr.Mine.Master)
        {
            UpdateAchievement();
        }
        // Outside the tutorial a blocked tip shows the win tip at once. Without the block, the tap
        // prompt starts blinking.
        if (!IsShowTipWin)
        {
            bool isBlockTip = (bool)args[0];
            if (!TutorialService.IsTutorial() && isBlockTip)
            {
                IsShowBlank = false;
                MasterTip winTip = TipService.GetWinTip();
                ShowWinTips(winTip);
            }
            else
            {
                IsShowBlank = true;
            }
            if (!isBlockTip)
            {
                StartCoroutine(BlinkTap());
            }
        }
    }

    /// <summary>
    /// Toggles the tap prompt every 0.4 s. It loops with no exit, so it runs until the coroutine or
    /// its object stops.
    /// </summary>
    IEnumerator BlinkTap()
    {
        float delay = 0.4f;
        while (true)
        {
            IsShowTabScreen = false;
            yield return new WaitForSeconds(delay);
            IsShowTabScreen = true;
            yield return new WaitForSeconds(delay);
        }
    }

    /// <summary>
    /// When a tutorial handler is registered for the win-tip event, it receives SelectBattleDrop as
    /// its callback and no dialog is shown.
    /// </summary>
    void ShowWinTips(MasterTip tips)
    {
        if (EventNotifier<TutorialEvent>.Inst.HasEvent(TutorialEventDefine.ON_SHOW_WIN_TIP))
        {
            EventNotifier<TutorialEvent>.Inst.Notify(TutorialEventDefine.ON_SHOW_WIN_TIP, (Action)delegate
            {
                SelectBattleDrop();
            });
            return;
        }
        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TIPS_BATTLE,
        DialogContext.CreateCallBacks(SelectBattleDrop), tips);
    }

    /// <summary>
    /// Sets IsShowTipWin first, so a later OnScreenTabNormal goes straight to BackToMyPage. Score
    /// battles wait 2.75 s (0.01 s when args[0] is true) and then the duration returned by
    /// ShowAnimationEndGame. Other battles wait only for that duration, and show the tap prompt and
    /// blank only when no retry is available.
    /// </summary>
    public void OnLose(params object[] args)
    {
        TutorialService.EndGame(false);
        SceneManager.Instance.setBattleAtlas();
        IsShowTipWin = true;
        battleCtr.battleUI.monsterPanel.HideButtons();
        BattleService.RemoveResume();
        if (battleCtr.model.IsScoreBattle)
        {
            float waitShowAnime = 2.75f;
            if (args != null && args.Length > 0)
            {
                bool singleBot = (bool)args[0];
                if (singleBot)
                {
                    waitShowAnime = 0.01f;
                }
            }
            Run.After(waitShowAnime, () =>
            {
                Run.After(battleCtr.battleUI.ShowAnimationEndGame(false), () =>
                {
                    IsEndAnim = true;
                    IsShowTabScreen = true;
                    UpdateAchievement();
                    MasterTip loseTip = TipService.GetLoseTip();
                    if (IsShowTip)
                    {
                        SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TIPS_BATTLE,
                        DialogContext.CreateCallBacks(LoserWay), loseTip);
                    }
                    else
                    {
                        IsShowBlank = true;
                    }
                    battleCtr.showBattleCritReport();
                });
            });
        }
        else
        {
            Run.After(battleCtr.battleUI.ShowAnimationEndGame(false), () =>
            {
                IsEndAnim = true;
                if (!CheckGameOverHaveRetry.CheckHaveRetry())
                {
                    IsShowTabScreen = true;
                }
                UpdateAchievement();
                MasterTip loseTip = TipService.GetLoseTip();
                if (IsShowTip)
                {
                    SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_TIPS_BATTLE,
                    DialogContext.CreateCallBacks(LoserWay), loseTip);
                }
                else if (!CheckGameOverHaveRetry.CheckHaveRetry())
                {
                    IsShowBlank = true;
                }
                battleCtr.showBattleCritReport();
            });
        }
    }

    /// <summary>
    /// Waits 0.5 s, lets the controller finish with BattleEnded, then shows the heroes-challenge
    /// result for score battles or returns to my page.
    /// </summary>
    public void LoserWay(params object[] args)
    {
        RunUtils.AddTo(Run.After(0.5f, () =>
        {
            battleCtr.BattleEnded(() =>
            {
                if (battleCtr.model.IsScoreBattle)
                {
                    ShowResultHeroesChallenge(battleCtr.model);
                }
                else
                {
                    GotoMypage();
                }
            });
        }));
    }

    public void BackToMyPage()
    {
        if (_isEnd) return;
        _isEnd = true;
        LoserWay();
    }

    public void GotoMypageWithBugArena(params object[] args)
    {
        GotoMypage(args);
        if (isGachi)
        {
            SF.Get<ArenaService>().resetPenalTy();
        }
    }
    /// <summary>
    /// Forces readiness so a pending InternalShow can finish. The switch coroutine starts only
    /// while showing or in the show transition; in any other status the call does nothing.
    /// </summary>
    public void GotoMypage(params object[] args)
    {
        if (!isReadyShow)
        {
            this.isReadyShow = true;
        }
        if (Status == ContextStatus.SHOW || Status == ContextStatus.SHOW_TRANSITION)
        {
            StartCoroutine(DelayGoToMyPage());
        }
    }

    public void GotoGachi(params object[] args)
    {
        if (!isReadyShow)
        {
            this.isReadyShow = true;
        }
        if (Status == ContextStatus.SHOW || Status == ContextStatus.SHOW_TRANSITION)
        {
            StartCoroutine(DelayGoToGachi());
        }
    }

    IEnumerator DelayGoToGachi()
    {
        while (Status != ContextStatus.SHOW)
        {
            yield return null;
        }
        SceneManager.Instance.HideBattleTip();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GACHI_MODE);
        if (battleCtr != null)
        {
            battleCtr.gameObject.SetActive(false);
        }
        SceneManager.Instance.ClearCacheAfterBattle();
    }

    /// <summary>
    /// Waits until the context is fully shown, then switches to my page, deactivates the controller
    /// and clears the after-battle cache. DelayGoToGachi follows the same steps for the gachi
    /// scene.
    /// </summary>
    IEnumerator DelayGoToMyPage()
    {
        while (Status != ContextStatus.SHOW)
        {
            yield return null;
        }
        SceneManager.Instance.HideBattleTip();
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
        if (battleCtr != null)
        {
            battleCtr.gameObject.SetActive(false);
        }
        SceneManager.Instance.ClearCacheAfterBattle();
    }

    /// <summary>
    /// Same 0.5 s delay and BattleEnded step as LoserWay, but it continues to DelaysForClearStage.
    /// </summary>
    public void SelectBattleDrop(params object[] args)
    {
        RunUtils.AddTo(Run.After(0.5f, () =>
        {
            battleCtr.BattleEnded(() =>
            {
                StartCoroutine(DelaysForClearStage());
            });
        }));
    }

    /// <summary>
    /// InternalShow waits for isReadyShow before it sets SHOW, while this loop waits for SHOW.
    /// Setting isReadyShow inside the loop keeps the two from waiting on each other. The loop also
    /// waits out any scene switch in progress.
    /// </summary>
    IEnumerator DelaysForClearStage()
    {
        while (Status != ContextStatus.SHOW || SceneManager.Instance.IsInSwitchProcess)
        {
            if (!this.isReadyShow)
            {
                this.isReadyShow = true;
            }
            yield return null;
        }
        if (battleCtr.IsMode(false, false, true))
        {
            if (battleCtr.model.IsGachi)
            {
                TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();
                if (trainingArenaService.GetTrainingStage() == TrainingArenaStageEnum.COMPLETED)
                {
                    if (battleCtr.model.IsArenaTimeOver)
                    {
                        // After an arena time-over it waits 1 s before switching, or 3.09 s when
                        // the result is a draw.
                        float timeWait = 1;
                        if (battleCtr.model.ArenaResult.WinType == ArenaResultType.DRAW)
                        {
                            timeWait = 3.09f;
                        }
                        yield return new WaitForSeconds(timeWait);
                    }
                    if (battleCtr.model.ArenaResult.IsOffseason == true)
                    {
                        Debug.LogError("aaaa");
                        SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_RESULT_OFFLINE, battleCtr.model, battleCtr.mapping.battleViewModel.UserMonstersBackUp, battleCtr.model.ArenaResult);
                    }
                    else
                    {
                        // The master-league result scene is used unless the player has just moved
                        // from playoff to master; in that case the regular arena result is shown.
                        SceneManager.Instance.SwitchState(battleCtr.model.ArenaResult.IsMasterLeague && battleCtr.model.ArenaResult.JustUpStatus != ArenaJustUpEnum.PLAYOFF_TO_MASTER ? ContextEnum.SCENE_ARENA_RESULT_MASTER : ContextEnum.SCENE_ARENA_RESULT, battleCtr.model, battleCtr.mapping.battleViewModel.UserMonstersBackUp, battleCtr.model.ArenaResult);
                    }
                }
                else
                {
                    List<UserMonster> monsters = battleCtr.model.Characters(TeamEnum.TeamA, true, true).Select(s => s.userMonster).ToList();

                    ArenaTipTypeEnum arenaTipType = battleCtr.model.ArenaResult.IsWinner ? ArenaTipTypeEnum.BATTLE_WIN : ArenaTipTypeEnum.BATTLE_LOSE;
                    // A give-up, stuck or disconnect result overrides the win or lose tip type.
                    if (battleCtr.model.ArenaResultType == ArenaResultType.GIVE_UP || battleCtr.model.ArenaResultType == ArenaResultType.STUCK || battleCtr.model.ArenaResultType == ArenaResultType.DISCONNECT)
                    {
                        arenaTipType = ArenaTipTypeEnum.BATTLE_GIVE_UP;
                    }
                    MasterGroupArenaTip winTip = trainingArenaService.GetArenaTip(arenaTipType, monsters, battleCtr.mapping.battleViewModel.MasterBotTeam);
                    SceneManager.Instance.SwitchState(ContextEnum.SCENE_ARENA_TRAINING_RESULT, battleCtr.model, battleCtr.mapping.battleViewModel.UserMonstersBackUp, battleCtr.model.ArenaResult, winTip, battleCtr.mapping.battleViewModel.MasterBotTeam);
                }
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_EVRARIO_RESULT, battleCtr.model, battleCtr.mapping.battleViewModel.UserMonstersBackUp);
            }
        }
        else
        {
            // Keeps loading shown until StageClear has stored a result. A non-master client with
            // warnings goes back to my page instead of the reward scene.
            SceneManager.Instance.ShowLoading();
            while (result == null) yield return null;
            SceneManager.Instance.HideLoading();
            if (!battleCtr.Mine.Master && battleCtr.Mine.nWarning > 0)
            {
                GotoMypage();
            }
            else if (battleCtr.model.IsScoreBattle)
            {
                ShowResultHeroesChallenge(battleCtr.model);
            }
            else
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_QUEST_REWARD, battleCtr.model, ListWave, lstPlayer, result, battleCtr.PassPlayer());
            }
        }
        yield return null;
    }

    /// <summary>
    /// The win type becomes TIME_OUT when the area has expired, while BattleResult always records
    /// WIN or LOSE from the TeamA outcome. The host fetches the score with GetEndBattleResult
    /// before showing it; other players show -1 as the score.
    /// </summary>
    private void ShowResultHeroesChallenge(Battle.Battle model)
    {
        ResultTypeEnum win = ResultTypeEnum.LOSE;
        if (SF.Get<HeroesChallengeService>().IsExpiredArea(model))
        {
            win = ResultTypeEnum.TIME_OUT;
        }
        else
        {
            win = model.BattleResult.TeamWin == TeamEnum.TeamA ? ResultTypeEnum.WIN : ResultTypeEnum.LOSE;
        }
        var guild = SF.Get<GuildService>().GetMyGuildInData();
        string guildId = guild != null ? guild.GuildId : string.Empty;
        ActionWriter.InitWithAction(new HeroChallengeScoreResult(model)
        {
            WinType = win,
            BattleResult = model.BattleResult.TeamWin == TeamEnum.TeamA ? ResultTypeEnum.WIN : ResultTypeEnum.LOSE,
            GuildId = guildId,
        }).Write();

        if (model.HostPlayer.IsMine)
        {
            SF.Get<HeroesChallengeService>().GetEndBattleResult(win, model, (score) =>
            {

                if (win == ResultTypeEnum.TIME_OUT)
                {
                    // expired
                    SceneManager.Instance.ShowForceMessageDialog(GameDefine.OVER_TIME_SYNC_SCORE_HEROES_CHALLENGE, string.Empty, (call) =>
                    {
                        BattleService.RemoveResume();
                        OnBackHereosChallenge();
                    });
                }
                else
                {
                    SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GUILD_SCORE_BATTLE_RESULT, battleCtr.model.FinalResult, battleCtr.model.BattleResult.TeamWin == TeamEnum.TeamA, battleCtr.model.Area.Title, score, model.Characters(TeamEnum.TeamA, true, true));
                }
            });
        }
        else
        {
            if (win == ResultTypeEnum.TIME_OUT)
            {
                // expired
                SceneManager.Instance.ShowForceMessageDialog(GameDefine.OVER_TIME_SYNC_SCORE_HEROES_CHALLENGE, string.Empty, (call) =>
                {
                    BattleService.RemoveResume();
                    OnBackHereosChallenge();
                });
            }
            else
            {
                SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_GUILD_SCORE_BATTLE_RESULT, battleCtr.model.FinalResult, battleCtr.model.BattleResult.TeamWin == TeamEnum.TeamA, battleCtr.model.Area.Title, -1, model.Characters(TeamEnum.TeamA, true, true));
            }
        }
    }

    /// <summary>
    /// With no current season it goes to the guild top or the no-guild scene, depending on guild
    /// membership. Otherwise it goes to the score-battle scene, clearing the after-battle cache in
    /// each case.
    /// </summary>
    void OnBackHereosChallenge()
    {
        MasterHeroesChallenge currentSeason = SF.Get<HeroesChallengeService>().GetCurrentSeason();
        if (currentSeason == null)
        {
            if (SF.Get<GuildService>().GetMyGuildInData() != null)
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
                SceneManager.Instance.ClearCacheAfterBattle();
            }
            else
            {
                SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
                SceneManager.Instance.ClearCacheAfterBattle();
            }
            return;
        }
        SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_SCORE_BATTLE);
        SceneManager.Instance.ClearCacheAfterBattle();
    }

    /// <summary>
    /// Returns null for a loss or PVP without touching result. For MULTI, each non-bot member that
    /// is connecting or force-interrupted is paired with the monster whose owner string has that
    /// member's id after the slash: "abc/abc".Split('/')[1] is "abc". Other types list only the
    /// friend.
    /// </summary>
    public StageService.ClearStageResult StageClear(bool win)
    {
        if (!win || BattleInfo == BattleType.PVP) return null;
        lstPlayer = new List<UserInfoCommon>();
        ListDropReward = battleCtr.model.lstDropReward;
        if (BattleInfo == BattleType.MULTI)
        {
            var customMapping = battleCtr.members.Where(m => !string.IsNullOrEmpty(m.Key) && (m.Value.IsConnecting || m.Value.IsForceInterrupt));
            foreach (var member in customMapping)
            {
                UserInfoCommon common = new UserInfoCommon
                {
                    Id = member.Value.Id,
                    Nickname = member.Value.Name,
                    FriendMonster = UserMonsters.FirstOrDefault(um => um.Value.Split('/')[1].Equals(member.Key)).Key,
                    ClassIconId = member.Value.Data.ArenaClassIcon
                };
                common.IconId = common.FriendMonster.MasterMonster.ThumbnailImageId;
                lstPlayer.Add(common);
            }
        }
        else
        {
            lstPlayer.Add(userFriend);
        }
        result = StageService.ClearStage(battleCtr.model);
        return result;
    }

    IEnumerator AsyncClearStage()
    {
        result = StageService.ClearStage(battleCtr.model);
        yield return null;
    }

    public void WinnerCheat(params object[] args)
    {
        battleCtr.OnEnd(TeamEnum.TeamA);
    }

    public void OnLoseCheat(params object[] args)
    {
        battleCtr.OnEnd(TeamEnum.TeamB);
    }

    public string pos()
    {
        var re = string.Format("Local => X :{0} - Y :{1} - W {2} - H: {3} \n World => X: {4} - Y {5}", RectTransform.localPosition.x,
            RectTransform.localPosition.y, RectTransform.sizeDelta.x, RectTransform.sizeDelta.y, RectTransform.position.x, RectTransform.position.y);
        return re;
    }

    /// <summary>
    /// Order matters here: enter the show transition, run BeforeShow, wait a frame, wait for
    /// IsReadyShow, run ShowTransition, then mark SHOW and run AfterShow. The show position is
    /// reapplied after the yields.
    /// </summary>
    protected override IEnumerator InternalShow()
    {
        Status = ContextStatus.SHOW_TRANSITION;
        canvasGroup.interactable = true;
        RectTransform.anchoredPosition = ShowAnchorPosition();
        BeforeShow();
        yield return null;
        RectTransform.anchoredPosition = ShowAnchorPosition();
        while (!IsReadyShow)
            yield return null;
        yield return StartCoroutine(ShowTransition());
        MainMenuViewModel.ToogltFooterLock(IsLockFooter);
        Status = ContextStatus.SHOW;
        AfterShow();
        RectTransform.anchoredPosition = ShowAnchorPosition();
    }
    #endregion Battle End

    /// <summary>
    /// Interleaves monsters by owner, one per owner per round. GroupBy keeps owners in first-seen
    /// order. Example: owner A with a1, a2, a3 and owner B with b1 gives a1, b1, a2, a3, with
    /// maxRows 3. An empty input returns an empty dictionary.
    /// </summary>
    public static Dictionary<UserMonster, string> SortMonster(Dictionary<UserMonster, string> src)
    {
        Dictionary<UserMonster, string> dst = new Dictionary<UserMonster, string>();
        var ownerGroups = src.GroupBy(p => p.Value);
        if (ownerGroups.Any())
        {
            int maxRows = ownerGroups.Max(x => x.Count());
            for (int i = 0; i < maxRows; i++)
            {
                foreach (var ownerGroup in ownerGroups)
                {
                    if (ownerGroup.Count() > i)
                    {
                        dst.Add(ownerGroup.ToList()[i].Key, ownerGroup.ToList()[i].Value);
                    }
                }
            }
        }
        return dst;
    }

    void destroyAfterHide(GameObject go)
    {
        GameObject.DestroyObject(go);
    }

    void destroyBeforeShow()
    {
        Texture2D[] textureArray = Resources.FindObjectsOfTypeAll<Texture2D>();
        for (int i = 0; i < textureArray.Length; i++)
        {
            Texture2D texture = textureArray[i];
            if (texture.name.Contains("bgui") || texture.name.Contains("mypageUI") || texture.name.Contains("attr_") || texture.name.StartsWith("MP-") || texture.name.StartsWith("DRA-") || texture.name.Contains("monsBoxUI"))
            {
                Resources.UnloadAsset(texture);
            }
        }
    }
    [Show]
    public void DestroyMe()
    {
        GameUtil.DestroyObj(this.gameObject);
    }

    /// <summary>
    /// Hides the footer and header modules while the battle is shown.
    /// </summary>
    public override List<ContextEnum> HideModules()
    {
        List<ContextEnum> modules = new List<ContextEnum>();
        modules.Add(ContextEnum.MODULE_FOOTER);
        modules.Add(ContextEnum.MODULE_HEADER);
        return modules;
    }
    public delegate void OnPass(params object[] param);
}
#endregion BattleViewModel

#region CLICK_EVENT

public partial class BattleViewModel
{
    /// <summary>
    /// Queue of one-shot tap actions. OnScreenTab runs and removes the first one instead of its
    /// normal handling.
    /// </summary>
    private List<Action> onSceneTabs = new List<Action>();
    /// <summary>
    /// Gachi battles ignore taps that have nothing queued. Otherwise the normal handling runs and
    /// any AniGameOver in the scene blocks further screen input.
    /// </summary>
    public void OnScreenTab()
    {
        if (onSceneTabs.Count > 0)
        {
            Action tabAction = onSceneTabs[0];
            onSceneTabs.RemoveAt(0);
            Battle.ActionUtils.Exec(tabAction);
            return;
        }
        if (battleCtr.model.IsGachi)
        {
            return;
        }
        OnScreenTabNormal();
        AniGameOver aniMg = FindObjectOfType<AniGameOver>();
        if (aniMg != null)
        {
            aniMg.BlockScreen();
        }
    }

    /// <summary>
    /// Aborts the 5-second auto tap, then acts only once per battle. Outside the tutorial, when
    /// IsMode(true, true, false) holds, it shows the win tip; if IsShowTipWin is already set, as
    /// after OnLose, it returns to my page. Every other case goes to SelectBattleDrop.
    /// </summary>
    public void OnScreenTabNormal()
    {
        RunUtils.AbortSafe(_onSceenTabRun);
        IsShowBlank = false;
        if (!blockClick)
        {
            blockClick = true;
            if (!TutorialService.IsTutorial() && battleCtr.IsMode(true, true, false))
            {
                if (!IsShowTipWin)
                {
                    if (!IsEndAnim)
                        IsShowTabScreen = false;
                    MasterTip winTip = TipService.GetWinTip();
                    ShowWinTips(winTip);
                    IsShowTipWin = true;
                }
                else
                {
                    BackToMyPage();
                }
            }
            else
            {
                SelectBattleDrop();
            }
        }
    }

    /// <summary>
    /// Handle of the delayed call armed in OnEndPvp, aborted by either tap handler so the end flow
    /// does not run twice.
    /// </summary>
    private Run _onSceenTabRun;
    /// <summary>
    /// Removes itself from the queue, so whichever comes first, the timer or the tap, the other
    /// does not repeat it. It waits for the star-point hide animation, then runs BattleEndedGachi
    /// and DelaysForClearStage.
    /// </summary>
    public void OnScreenTabStar()
    {
        RunUtils.AbortSafe(_onSceenTabRun);
        onSceneTabs.Remove(OnScreenTabStar);
        IsShowBlank = true;
        IsShowTabScreen = false;
        RunUtils.AddTo(Run.After(battleCtr.battleUI.HideAnimStarPoint(), () =>
        {
            battleCtr.BattleEndedGachi(() =>
            {
                StartCoroutine(DelaysForClearStage());
            });
        }));
    }
}
#endregion CLICK_EVENT
