using System.Collections.Generic;
using UnityEngine;
using AppData;
using BattleProto;
using Gameprotobuf;
using Player = BattleProto.Player;
using UserMonster = AppData.UserMonster;

/// <summary>
/// Training arena matching screen. The opponent is always a bot: the one chosen on the enemy
/// selection screen, else one of the current training group. Once the socket is open it hosts an
/// arena room, fills the second slot with the bot and starts the battle, as the ranked arena does
/// for its bot matches (SceneArenaAutojoin.OnCreatedRoomBots). From tutorial A (steps 1 and 2, which the battle button
/// opens it at) the team goes on to the tutorial's match intro (SceneBattleArenaTraningTutorialA) instead, whose guide
/// moves the tutorial to step 3.
/// </summary>
[BasicView]
public class SceneArenaTrainingAutojoin : SceneContext
{
    private string _text;
    private bool _showLoading;

    TrainingArenaService trainingArenaService = SF.Get<TrainingArenaService>();

    private UserTeam userTeam;
    private MasterBotTeam masterBotTeam;
    private Dictionary<UserMonster, string> monsters;

    protected override FooterButtonType ActiveFooterButton
    {
        get { return FooterButtonType.HOME; }
    }

    public override List<ContextEnum> HideModules()
    {
        return new List<ContextEnum>
        {
            ContextEnum.MODULE_HEADER,
            ContextEnum.MODULE_FOOTER
        };
    }

    public string Text
    {
        get { return _text; }
        set
        {
            _text = value;
            NotifyProperty("Text", value);
        }
    }

    public bool ShowLoading
    {
        get { return _showLoading; }
        set
        {
            _showLoading = value;
            NotifyProperty("ShowLoading", value);
        }
    }

    /// <summary>
    /// args: the player's team, and the bot team chosen by hand (absent from the automatic
    /// matching, which takes one of the current training group).
    /// </summary>
    public override void PassParams(params object[] args)
    {
        userTeam = args[0] as UserTeam;
        masterBotTeam = args.Length > 1 ? args[1] as MasterBotTeam : null;
        if (masterBotTeam == null)
        {
            List<MasterBotTeam> botTeams = trainingArenaService.GetMatchingBotTeams(1);
            masterBotTeam = botTeams != null && botTeams.Count > 0 ? botTeams[0] : null;
        }
        trainingArenaService.masterBotTeam = masterBotTeam;
    }

    public override void BeforeShow()
    {
        base.BeforeShow();
        ShowLoading = true;
        Text = GameDefine.PVP_AUTOJOIN_TEXT1;
        MultiManager._Instance.ClearCache();
    }

    public override void AfterShow()
    {
        base.AfterShow();
        if (trainingArenaService.CurrentStep <= TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_2)
        {
            SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE_ARENA_TRANING_TUTORIAL_A, userTeam);
            return;
        }
        MultiManager._Instance.Connect(true, true);
        InvokeRepeating("CreateRoom", 2, 2);
    }

    public override void BeforeHide()
    {
        base.BeforeHide();
        ShowLoading = false;
        CancelInvoke();
    }

    /// <summary>
    /// Repeats every 2 s until the socket is open, then hosts the room once.
    /// </summary>
    void CreateRoom()
    {
        if (MultiManager._Instance.Service == null || !MultiManager._Instance.Service.IsOpen)
        {
            return;
        }
        CancelInvoke("CreateRoom");
        if (masterBotTeam == null)
        {
            Debug.LogError("no training bot team");
            return;
        }

        MultiManager._Instance.OnAcceptRoomGachiCallback = OnCreatedRoomBots;
        MultiManager._Instance.OnStartGameCallback = OnStartBattle;
        MultiManager._Instance.CreateRoomPvP(RoomType.PVP_GACHI, MultiManager._Instance.Me.Nickname, null, userTeam.UserMonsterList, 1, 1, false, true,
            arenaDameFactor: userTeam.LimitDameArena);
    }

    public void OnCreatedRoomBots(AcceptRoomMsg msg)
    {
        MultiManager._Instance.OnAcceptRoomGachiCallback = null;
        MultiManager._Instance.SelectSlot1();

        Player player = trainingArenaService.GeneratePlayer(masterBotTeam);
        MultiManager._Instance.GetBotArenaTraning(player);
        MultiManager._Instance.UpdateBotPvP();
        MultiManager._Instance.SendTime(900);
        MultiManager._Instance.UserSelectMonster(MultiManager._Instance.Me.Id, new List<int> { 0, 1, 2 });
        MultiManager._Instance.ClearBots();
        MultiManager._Instance.StartBattle(-1);
    }

    public void OnStartBattle()
    {
        MultiManager._Instance.OnStartGameCallback = null;
        SceneManager.Instance.SkipShowSystemDialog = true;
        MultiManager._Instance.ClearQuitRoomCache(false);

        // Host (slot 1) first, then the bot, as the ranked arena orders them.
        MultiManager._Instance.RoomMembers.Sort((x, y) => Comparer<uint>.Default.Compare(x.Slot, y.Slot));
        monsters = new Dictionary<UserMonster, string>();
        foreach (var member in MultiManager._Instance.RoomMembers)
        {
            PlayerData playerData = PlayerData.Deserialize(member.CustomData);
            foreach (var monster in playerData.ListUserMonster)
            {
                monsters.Add(LanbetoProtoBufUltis.ConvertUserMonster(monster), member.Id);
            }
        }
        List<PlayerDto> players = new List<PlayerDto>(MultiManager._Instance.RoomMembers);

        SceneManager.Instance.SwitchState(ContextEnum.SCENE_BATTLE, Battle.BattleType.PVP,
            true, monsters, players, true, string.Empty, masterBotTeam);
    }

    public void OnCancelClick()
    {
        if (MultiManager._Instance.CurRoomMsg == null)
        {
            CancelInvoke();
            MultiManager._Instance.OnAcceptRoomGachiCallback = null;
            MultiManager._Instance.OnStartGameCallback = null;
            SceneManager.Instance.SwitchBackState();
        }
    }

    public override Vector3 HideAnchorPosition()
    {
        return new Vector3(-MOVE_DISTANCE, 0, 0);
    }
}
