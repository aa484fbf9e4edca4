/*
 * Runs the networked side of a battle: loading, handing out the battle model, and players who
 * leave. Setup fills the shared member table from the room members and marks every non-NPC as
 * still loading. It then wires the room and gachi listeners, and PostSetup treats connecting
 * members missing from the manager's room list as quitters. Each DoLoaded report removes one id
 * from membersLoading, and when the set empties, networkView.Master receives a closure that
 * serializes and loads the battle, paired with DoMapping, which rebuilds the model from such
 * bytes. Quit ids are queued and drained in LateUpdate, then PlayerQuit routes each quitter to
 * multi, gachi-arena or PvP handling.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using BattleProto;
using Gameprotobuf;

namespace Battle
{
	[BasicView]
	public class MultiControl : BetterBehaviour
	{
		/// <summary>
		/// Bot-mode state: active is set by SetupMultiBot and cleared in Awake, and diconnected
		/// latches once MultiBotDisconnected runs so Update and OnApplicationPause stop firing it.
		/// isEnd blocks the pause check, and isAllowDisconnect gates the reachability check.
		/// </summary>
		[Serializable]
		public class BotHandler {
			public bool active;
			public float minimizeTime;
			public bool diconnected;
			public bool isEnd;
			public bool isAllowDisconnect = true;
		}

		/// <summary>
		/// Reads battleCtr.model on every access, so after DoMapping replaces the model this
		/// returns the new one.
		/// </summary>
		public Battle battle {
			get { return battleCtr.model; }
		}

		public bool IsMulti {
			get
			{
				return battleCtr.mapping.battleViewModel.BattleInfo == BattleType.MULTI;
			}
		}

		/// <summary>
		/// The same dictionary as battleCtr.members, so clearing or adding here changes the
		/// controller's table.
		/// </summary>
		public Dictionary<string, Player> members {
			get { return battleCtr.members; }
		}

		public BattleControl battleCtr;
		public Network network;
		public NetworkView networkView;
		public MultiManager multiManager;
		/// <summary>
		/// Repeating broadcast started by Loaded while others still load; aborted on handoff or
		/// mapping. PlayerQuitPvP reads isDone/abort to tell whether the battle had started.
		/// </summary>
		Run RunLoaded;
		public List<Player> playerLoadeds = new List<Player>();
		/// <summary>
		/// Ids of non-NPC members that have not yet reported loaded; an empty set means loading can
		/// proceed.
		/// </summary>
		public Dictionary<string, Player> membersLoading = new Dictionary<string, Player>();
		public Listener listener = new Listener();
		public RoomDto roomDto;
		public BotHandler botHandler;
		/// <summary>
		/// Quitter ids queued by OnQuitQueue without duplicates and drained once per LateUpdate.
		/// </summary>
		public List<string> lstQuiter;

		public void SetupMultiBot()
		{
			botHandler.active = true;
		}

		public void Setup(MultiManager _multiManager)
		{
			multiManager = _multiManager;
			if (multiManager.CurRoomMsg != null)
			{
				roomDto = multiManager.CurRoomMsg.Room;
			}
			// Rebuilds the table from scratch; a room member whose Id is already present is
			// skipped, so duplicates keep the first entry.
			members.Clear();
			List<PlayerDto> roomMembers = new List<PlayerDto>();
			roomMembers.AddRange(battleCtr.mapping.battleViewModel.RoomMembers);
			var sb = new StringBuilder("Member\n");
			foreach (PlayerDto member in roomMembers)
			{
				Player player = new Player {Dto = member};
				if (members.ContainsKey(player.Id))
				{
					continue;
				}
				members.Add(player.Id, player);
				if (!player.IsNpc)
				{
					membersLoading.Add(player.Id, player);
				}
				// Ordinal comparison, so ids must match exactly, case included, to be marked as
				// the local player.
				player.IsMine = string.Compare(player.Id, _multiManager.Me.Id, StringComparison.Ordinal) == 0;
				player.IsConnecting = true;
				sb.AppendFormat("User: {0} -- ID: {1} -- Slot: {2} -- IsMine {3} -- Master {4}\n", player.Name,
					player.Id, player.Slot, player.IsMine, player.Master);
			}
			// The master, or anyone in a non-multi battle, builds the mapping locally.
			if (battleCtr.Mine.Master || !IsMulti)
			{
				battleCtr.mapping.SingleMapping(battleCtr.mapping.battleViewModel);
			}

			if (IsMulti) {
				// Multi battles get an extra member under the empty key; ChangeToSingle skips that
				// key when reassigning control.
				battleCtr.members.Add(string.Empty, LanbetoProtoBufUltis.CreatePlayer(string.Empty,string.Empty, false, TeamEnum.TeamB, false, false));
			}

			// A player change reported during loading counts that player as loaded, by feeding its
			// id to DoLoaded.
			networkView.ChangePlayer(null, (q, o) => {
					DoLoaded(ProtoUtils.GetBytes(q.Id));
			}, "Loading waiting");

			var changeMasterId = new Action<string>(OnChangeMaster);
			if (IsMulti)
			{
				// Master changes are only handled outside multi battles; in multi the handler
				// passed is null.
				changeMasterId = null;
			}
			listener.Listen(multiManager.dispatcher);
			listener.Reset("Ready Handler", true, true, true);
			listener.EventRoom(null, OnCloseRoom, OnQuitQueue, OnDisconnect, changeMasterId, null);
			listener.EventGachi(OnRecieveGachiResult, OnEndGachi);
			network.Setup(multiManager, this);
			// Runs after the listeners and network are set up, so quits found here go through the
			// full quit handling.
			PostSetup();
		}

		public new void Awake()
		{
			botHandler.active = false;
			// Registered by name so peers can invoke these with a byte payload.
			networkView.AddRpc(DoLoaded, "DoLoaded", false, true, true);
			networkView.AddRpc(DoMapping, "DoMapping", false, true, true);
			networkView.AddRpc(ClearCallBack, "ClearCallBack", false, true, false);
		}

		public new void OnDestroy()
		{
			listener.Detach();
		}

		/// <summary>
		/// Example: members A, B, C are connecting humans and the room list holds A and C, so B is
		/// handed to PlayersQuit.
		/// </summary>
		public void PostSetup()
		{
			List<PlayerDto> playerCallbacks = multiManager.RoomMembers;
			List<Player> playerLackCallbacks = new List<Player>(members.Values);
			playerLackCallbacks.RemoveAll(p => !p.IsConnecting || p.IsNpc);
			foreach (var member in playerCallbacks)
			{
				playerLackCallbacks.RemoveAll(p => string.CompareOrdinal(p.Id, member.Id) == 0);
			}
			PlayersQuit(playerLackCallbacks);
		}

		/// <summary>
		/// With nobody left loading, the master handoff starts at once; otherwise the local id is
		/// re-broadcast to all peers via DoLoaded on a 1f repeat until RunLoaded is aborted.
		/// </summary>
		public void Loaded()
		{
			if (membersLoading.Count <= 0)
			{
				networkView.Master(() =>
				{
					RunUtils.AbortSafe(RunLoaded);
					networkView.ClearChangePlayer();
					var battleDeep = ProtoUtils.GetBytes(battle);
					networkView.network.battleModel = battleDeep;
					StartCoroutine(Loading());
					return battleDeep;
				}, DoMapping);
			}
			else
			{
				RunLoaded = Run.Every(0, 1f, () =>
				{
					networkView.Rpc(DoLoaded, ProtoUtils.GetBytes(battleCtr.Mine.Id), BattleProto.RpcMode.All);
				});
				return;
			}
		}

		public void DoLoaded(byte[] bytes)
		{
			var playerId = ProtoUtils.ToString(bytes);

			// Returns once the set is already empty, so repeated broadcasts after the handoff do
			// not start it again.
			if (membersLoading.Count <= 0)
				return;
			// An unknown id removes nothing, so the count stays above zero and no handoff starts.
			membersLoading.Remove(playerId);

			if (membersLoading.Count == 0)
			{
				networkView.Master(() =>
				{
					RunUtils.AbortSafe(RunLoaded);
					networkView.ClearChangePlayer();
					var battleByte = ProtoUtils.GetBytes(battle);
					networkView.network.battleModel = battleByte;
					StartCoroutine(Loading());
					return battleByte;
				}, DoMapping);
			}
		}

		/// <summary>
		/// Delays battleCtr.Loading until the end of the current frame.
		/// </summary>
		IEnumerator Loading()
		{
			yield return new WaitForEndOfFrame();
			battleCtr.Loading();
		}

		/// <summary>
		/// Stops the loading wait, keeps the raw bytes on the network, then deserializes and
		/// replaces the model. Players come from the view model rather than the bytes, and PvP
		/// picks the gachi or PvP stage by IsGachi.
		/// </summary>
		public void DoMapping(byte[] msg)
		{
			networkView.ClearChangePlayer();
			RunUtils.AbortSafe (RunLoaded);
			networkView.network.battleModel = msg;
			var battleProto = BattleProto.Battle.Deserialize(msg);
			var battle = LanbetoProtoBufUltis.ConvertBattle(battleProto);
			battleCtr.model = battle;
			battleCtr.model.Players = battleCtr.mapping.battleViewModel.Players;
            if (battleCtr.model.BattleInfo == BattleType.PVP)
            {
                if (battleCtr.model.IsGachi)
                {
	                battleCtr.model.stage = battleCtr.mapping.StageGachi();
                }
                else battleCtr.model.stage = battleCtr.mapping.StagePvP();
            }

			battleCtr.Loading();
		}

		/// <summary>
		/// Clears callbacks (and, as master, tells peers to) before leaving the room.
		/// </summary>
		public void QuitRoom()
		{
			StopBattle ();
			if (multiManager != null)
			{
				multiManager.QuitRoom();
			}
		}

		/// <summary>
		/// Leaves, then clears only local callbacks; peers are not told.
		/// </summary>
		public void QuitRoomGiveUpMulti()
		{
			if (multiManager != null)
			{
				multiManager.QuitRoom();
			}

			ClearCallBack(null);
		}

		public void StopBattle()
		{
			if (multiManager != null && battleCtr.Mine.Master)
			{
				// Only a master with a manager tells the other peers to clear; every caller clears
				// itself next.
				this.networkView.RpcOther(ClearCallBack, new byte[0]);
			}
			ClearCallBack(null);
		}

		/// <summary>
		/// Clears and leaves only when a manager exists, unlike StopBattle, which always clears
		/// locally.
		/// </summary>
		public void QuitRoomPvP()
		{
			if (multiManager != null) 
			{
				ClearCallBack (null);
				multiManager.QuitRoom();
			}
		}

		/// <summary>
		/// The payload is ignored; the byte-array signature lets this serve as an RPC.
		/// </summary>
		public void ClearCallBack(byte[] bytes)
		{
			listener.Reset("Clear All", true, true, true);
			network.Clear();
		}

		void Update()
		{
			// In bot mode, losing internet access triggers one disconnect; the diconnected latch
			// stops repeats.
			if (botHandler.active && botHandler.diconnected == false && botHandler.isAllowDisconnect && Application.internetReachability == NetworkReachability.NotReachable) {
				MultiBotDisconnected();
			}
		}

		/// <summary>
		/// Queued ids are resolved to players, and unknown ids or players no longer connecting are
		/// dropped. The queue is cleared before PlayersQuit runs.
		/// </summary>
		void LateUpdate()
		{
			if (lstQuiter.Count == 0) return;
			else {
				List<Player> list = new List<Player>();

				for (int i = 0 ; i < lstQuiter.Count; i++) {
					string playerId = lstQuiter[i];
					Player quitter = battleCtr.Player(playerId);
					if (quitter != null && quitter.IsConnecting)
						list.Add(quitter);
				}

				lstQuiter.Clear();
				PlayersQuit(list);
			}

		}

		void OnQuitQueue(string quitterId) {
			if (!lstQuiter.Contains(quitterId)) lstQuiter.Add(quitterId);
		}

		void OnQuit(string quitterId)
		{
			Player quitter = battleCtr.Player(quitterId);

			PlayerQuit(quitter, true, "OnQuit");
		}

		void OnChangeMaster(string masterId)
		{
			Player master = battleCtr.Player(masterId);
			// Every member's Master flag is rewritten: true only for the matching key, false for
			// all others.
			battleCtr.members.ToList().ForEach(m => m.Value.Master = string.CompareOrdinal(m.Key, masterId) == 0);
			foreach (var nv in network.networkViews.Values)
			{
				nv.OnChangeMaster(battleCtr.Player(masterId));
			}
		}

		void OnDisconnect(string quitterId)
		{
			Player quitter = battleCtr.Player(quitterId);
		}

		/// <summary>
		/// A closed room is handled as the master quitting.
		/// </summary>
		void OnCloseRoom()
		{
			PlayerQuit(battleCtr.Master, true, "OnCloseRoom");
		}

		public void PlayerQuitMine()
		{
			PlayerQuit(battleCtr.Mine, true, "PlayerQuitMine");
			network.MineQuit();
		}
		
		public void ForceInterrupt()
		{
			// Both listeners are reset before leaving, then the local player is processed as a
			// quitter.
			network.listener.Reset("ForceInterrupt", true, true, false);
			listener.Reset("ForceInterrupt", true, true, true);

			if (multiManager != null)
			{
				multiManager.QuitRoom();
			}
			PlayerQuitMine();
		}

		/// <summary>
		/// In multi, if any quitter is master only the master is handled, because that path leaves
		/// the room; otherwise each quitter is handled in list order.
		/// </summary>
		public void PlayersQuit(List<Player> quiters)
		{
			Player master = quiters.FirstOrDefault(q => q.Master);
			if (master != null && IsMulti)
			{
				PlayerQuit(master, true, "PlayersQuitMaster");
			}
			else
			{
				foreach (Player guest in quiters)
				{
					PlayerQuit(guest, true, "PlayersQuitGuest");
				}
			}
		}

		public void PlayerQuit(Player quitter, bool iDisconnect, string reason = "")
		{
			if (quitter == null)
				return;
			if (IsMulti) {
				PlayerQuitMulti(quitter, iDisconnect, reason);
			} else if (battle.IsGachi) {
				PlayerQuitArena (quitter, iDisconnect);
			}
			else {
				PlayerQuitPvP(quitter, iDisconnect);
			}

			// A quitter still in the loading set is counted as loaded so the remaining peers can
			// proceed.
			if (membersLoading.ContainsKey(quitter.Id))
			{
				DoLoaded(ProtoUtils.GetBytes(quitter.Id));
			}
		}
		

		/// <summary>
		/// Three cases: a remote guest leaves and hands its characters to a substitute; the local
		/// master disconnects and takes over every guest; anything else ends the session and
		/// returns to my page after the dialogs.
		/// </summary>
		public void PlayerQuitMulti(Player quitter, bool iDisconnect, string reason = "")
		{
			List<DialogMessage> msgs = new List<DialogMessage>();
			BaseContext.Callback nextScene = null;
			if (!quitter.IsMine && !quitter.Master)
			{
				quitter.IsConnecting = false;
				msgs.Add(new DialogMessage() {Title = string.Format(quitter.IsForceInterrupt ? ConstStr.WarningPlayerLeave : ConstStr.PvPLeaved, quitter.Name)});
				Player sub = SubOf(quitter, IsMulti);
				ChangeControl(quitter, sub);
				// When no non-master member is still connecting, the battle switches to single
				// control.
				if (!members.Any(m => !m.Value.Master && m.Value.IsConnecting))
				{
					ChangeToSingle();
				}

                try
                {
                    // If the local player inherited the characters and no auto handler exists, one
                    // is installed only during a skill turn; the auto button is refreshed either
                    // way.
                    if (sub != null && sub.IsMine && battleCtr.battleUI.onActiveAuto == null)
                    {
                        if (battleCtr.model != null && battleCtr.model.curTurn != null && battleCtr.model.curTurn.info != null && battleCtr.model.curTurn.info.type == TurnEnum.Skill)
                        {
                            battleCtr.battleUI.onActiveAuto =  _ =>
                            {
	                            battleCtr.skillControl.ActiveAuto(_);
                            };
                        }
                        battleCtr.battleUI.UpdateBtnMultyAuto();
                    }
                }
                catch (Exception ex)
                {

                }
			}
			else if (quitter.IsMine && quitter.Master && iDisconnect)
			{
				// Each connecting guest is marked disconnected and gets its own leave message.
				foreach (var m in members.Where(m => !m.Value.Master && m.Value.IsConnecting))
				{
					m.Value.IsConnecting = false;
					msgs.Add(new DialogMessage() {Title = string.Format(quitter.IsForceInterrupt ? ConstStr.WarningPlayerLeave : ConstStr.PvPLeaved, m.Value.Name)});
				}
				ChangeToSingle();
				
				if (battleCtr.battleUI.onActiveAuto == null)
				{
					if (battleCtr.model != null && battleCtr.model.curTurn != null && battleCtr.model.curTurn.info != null && battleCtr.model.curTurn.info.type == TurnEnum.Skill)
					{
						battleCtr.battleUI.onActiveAuto =  _ =>
						{
							battleCtr.skillControl.ActiveAuto(_);
						};
					}

					battleCtr.battleUI.UpdateBtnMultyAuto();
				}
			}
			else
			{
				// Master quitting gives MultiDisHost, anyone else NetworkError; a forced interrupt
				// swaps these for WarningDisHost or WarningPunish.
				var msg = quitter.Master ? ConstStr.MultiDisHost : ConstStr.NetworkError;
				if (quitter.IsForceInterrupt)
				{
					msg = quitter.Master ? ConstStr.WarningDisHost : ConstStr.WarningPunish;
				}
				msgs.Add(new DialogMessage() {Title = msg});
				battleCtr.StopAllRoulette();
				QuitRoom();
				nextScene = MultiGotoMypage;

				try
				{
					BattleForceQuitAction action = new BattleForceQuitAction();
					// Logs the forced quit with the room id, the reason and the host id; with
					// several masters, the last one found wins.
					if (MultiManager._Instance.CurRoomMsg != null && MultiManager._Instance.CurRoomMsg.Room != null) {
						action.RoomId = MultiManager._Instance.CurRoomMsg.Room.Id;
					}
					action.Reason = reason;
					foreach (var m in members)
					{
						if (m.Value != null && m.Value.Master == true) {
							action.UserHostId = m.Key;
						}
					}
					ActionWriter.InitWithAction(action).Write();
				}
				catch (Exception ex)
				{
				}
			}
			ShowMessageBox(msgs, nextScene);
		}

		public void MultiGotoMypage(params object[] args)
		{
			// An unfinished turn is ended with no winning team before leaving.
			if (battle.curTurn != null) {
				battle.curTurn.info.team = TeamEnum.None;
				BattleLogic.EndGame (battle, battle.curTurn);
			}
			
			battleCtr.mapping.battleViewModel.GotoMypage();
		}

		public void PlayerQuitPvP(Player quitter, bool iDisconnect)
		{
			List<DialogMessage> msgs = new List<DialogMessage>();
			BaseContext.Callback nextScene = null;
			// The quitter is marked disconnected before SubOf, so it cannot be chosen as its own
			// substitute.
			if (!quitter.IsMine)
			{
				quitter.IsConnecting = false;
				var sub = SubOf(quitter, IsMulti);
				
				if (sub != null) // there are some Player still connecting!
				{
					msgs.Add(new DialogMessage() {Title = string.Format(ConstStr.PvPLeaved, quitter.Name)});
					ChangeControl(quitter, sub);
				}
				else //quitter is last player => START END GAME = WIN FOR ME!
				{
					battleCtr.StopAllRoulette();
					// RunLoaded missing, or neither done nor aborted, means the battle had not
					// started, so the player leaves with PvPLeavedBeforeStart.
					if (battle != null && battle.curTurn != null && RunLoaded != null)
					{
						if (RunLoaded.isDone || RunLoaded.abort)
						{
							if (!battle.IsGachi)
							{
								StopBattle ();
							}
							// An already ended game returns without any dialog.
							if (battle.curTurn.info.type == TurnEnum.EndGame)
								return;
							var rd = RandomService.RandomRange(0, ConstStr.PvPEnemyLeaveds.Count - 1,
								BattleLogic.GetRandomSeed(battleCtr.model, BattleSeed.SPECIAL_SKILL));
							msgs.Add(new DialogMessage() {Title = ConstStr.PvPEnemyLeaveds[rd]});
							// The local team is made the winner by zeroing every enemy hp and
							// advancing the turn; PvPGotoWin runs after the dialogs.
							battle.curTurn.info.team = battleCtr.Mine.team;
							battle.Characters(battleCtr.Mine.team.EnemyTeam()).ForEach(c => c.hp = 0);
							BattleLogic.NextTurn(battle);
							nextScene = PvPGotoWin;
						}
						else
						{
							msgs.Add(new DialogMessage() {Title = ConstStr.PvPLeavedBeforeStart});
							QuitRoomPvP();
							nextScene = PvPGotoMypage;
						}
					}
					else
					{
						msgs.Add(new DialogMessage() {Title = ConstStr.PvPLeavedBeforeStart});
						QuitRoomPvP();
						nextScene = PvPGotoMypage;
					}
				}
			}
			else
			{
				msgs.Add(new DialogMessage() {Title = ConstStr.PvPNetworkError});
				QuitRoomPvP();
				nextScene = PvPGotoMypage;
			}
			ShowMessageBox(msgs, nextScene);
		}

		public void PlayerQuitArena(Player quitter, bool iDisconnect)
		{
			// Does nothing once the game has ended.
			if (battle.curTurn != null && battle.curTurn.info.type == TurnEnum.EndGame)
				return;
			if (quitter.IsMine && battle.BattleResult != null)
			{
				battle.BattleResult.IsGiveUp = true;
			}
			quitter.IsConnecting = false;
			// Defaults to 10 turns; with a battle result present its TotalTurn is used and loading
			// is marked done.
			var totalTurn = 10;
			if (battle.BattleResult != null)
			{
				totalTurn = battle.BattleResult.TotalTurn;
				battle.isLoadingDone = true;
			}
			else
			{
				battle.isLoadingDone = false;
			}
			battleCtr.ArenaEnd(new ArenaEnd()
			{

				TeamDisconnect = (int)quitter.team,
				TotalTurn = totalTurn,
			});
		}

		public void PvPGotoMypage(params object[] args)
		{
			// Writes the PvP log with false before leaving.
			SF.Get<StageService>().WriteLogPvP(battle, roomDto, false);
			battleCtr.mapping.battleViewModel.GotoMypage();
		}

		public void ObserverGotoMypage(params object[] args)
		{
			battleCtr.mapping.battleViewModel.GotoMypage();
		}

		public void PvPGotoWin(params object[] args)
		{
			battleCtr.OnEnd(battle, battle.curTurn);
		}

		public void MasterControl(Player quitter)
		{
			ChangeControl(quitter, battleCtr.Master);
		}

		public void ChangeToSingle()
		{
			// Every non-master with a non-empty key hands control to the master, whether connected
			// or not.
			var spectatorConnectings = battleCtr.members.Where(m => !string.IsNullOrEmpty(m.Key) && !m.Value.Master)
				.ToList();
			foreach (var spectatorConnecting in spectatorConnectings)
			{
				ChangeControl(spectatorConnecting.Value, battleCtr.Master);
			}
			battleCtr.skillControl.IsTimeOut = false;
		}

		/// <summary>
		/// Reassigns each character whose playerId matches the quitter's id exactly to the owner,
		/// updates its control's Player, then notifies every network view and the UI.
		/// </summary>
		void ChangeControl(Player quitter, Player owner)
		{
			var characterControlChanges = battleCtr.model.characters.Where(c => string.Compare(quitter.Id, c.playerId, StringComparison.Ordinal) == 0).ToList();
			foreach (var characterControlChange in characterControlChanges)
			{
				characterControlChange.playerId = owner.Id;

				CharacterControl control = TeamExt.CharacterByCode(battleCtr.teams, characterControlChange.code, TeamEnum.None,
					true, true);
				
				if (control != null)
				{
					control.Player = owner;
				}
			}
			foreach (var nv in network.networkViews.Values)
			{
				nv.OnChangePlayer(quitter, owner);
			}
			battleCtr.onChangeCtrlUi.Exec();
		}

		[Show]
		public void CloseNetwork()
		{
			multiManager.Service.CloseConnection();
		}

		/// <summary>
		/// Shows the first message and passes a copy of the rest to the dialog's callback, so
		/// dialogs appear one after another. Example: two messages show dialog 1, then dialog 2,
		/// then callBack. An empty list runs callBack at once.
		/// </summary>
		public void ShowMessageBox(List<DialogMessage> msgs,BaseContext.Callback callBack)
		{
			if (msgs.Count > 0)
			{
				var msg = msgs[0];
				List<DialogMessage> newMsgs = new List<DialogMessage>(msgs);
				newMsgs.RemoveAt(0);
				SceneManager.Instance.ShowDialogWithoutHandle(ContextEnum.DIALOG_BATTLE_MESSAGE,
					DialogContext.CreateCallBacks((p) => { ShowMessageBox(newMsgs, callBack); }), msg.Title, msg.Content, msg.BtnOk);
			}
			else
			{
				if (callBack != null)
					callBack();
			}
		}

		/// <summary>
		/// Multi returns the first master found, whatever the team. Otherwise connecting teammates
		/// are sorted by ascending Rank and the last is taken: ranks 3 and 7 give the rank-7
		/// player, and none gives null.
		/// </summary>
		public Player SubOf(Player p,bool isMulti)
		{
			if (isMulti)
			{
				return members.Select(m => m.Value).FirstOrDefault(m => m.Master);
			}
			List<Player> subs = members.Where(m => m.Value.team == p.team && m.Value.IsConnecting).Select(m => m.Value).ToList();
			subs.Sort((p1, p2) => p1.Data.Rank - p2.Data.Rank);
			return subs.LastOrDefault();
		}

		/// <summary>
		/// Example: paused at 100 s and resumed at 116 s, 100 + 15 &lt; 116 holds, so the bot
		/// disconnects; resuming at 115 s does not.
		/// </summary>
		public void OnApplicationPause(bool b)
		{
			if (botHandler.active && !botHandler.diconnected && !botHandler.isEnd)
			{
				if (b)
				{
					botHandler.minimizeTime = Time.realtimeSinceStartup;
				}
				else
				{
					if (botHandler.minimizeTime + 15 < Time.realtimeSinceStartup)
					{
						MultiBotDisconnected();
					}
				}
			}
		}

		[Show]
		public void CloseSocketNoneReconnect()
		{
			// Network event handlers are cleared before the connection closes, then the local
			// player is quit.
			network.listener.EventNetwork(null, null);
			multiManager.Service.CloseConnection();
			PlayerQuitMine();
		}

		public void MultiBotDisconnected()
		{
			// Empties the manager's room list and latches diconnected before the local quit.
			MultiManager._Instance.RoomMembers.Clear();
			botHandler.diconnected = true;
			PlayerQuitMine();
		}

		[Show]
		public void AppPauseTrue()
		{
			OnApplicationPause(true);
		}

		[Show]
		public void AppPauseFalse()
		{
			OnApplicationPause(false);
		}

		private Action<AcceptBattleResultGachiMsg> _onGachiResult;
		/// <summary>
		/// Stores the handler, replays buffered results in arrival order from a copy, then empties
		/// the buffer.
		/// </summary>
		public void OnGachiResult(Action<AcceptBattleResultGachiMsg> rs)
		{
			_onGachiResult = rs;
			var msgs = new List<AcceptBattleResultGachiMsg>(_msgResultGachi);
			foreach (var msg in msgs)
			{
				_onGachiResult.Exec(msg);
			}
			_msgResultGachi.Clear();
		}

		private void OnRecieveGachiResult(AcceptBattleResultGachiMsg gachiMsg)
		{
			// Results arriving before a handler exists are buffered for OnGachiResult.
			if (_onGachiResult == null)
			{
				_msgResultGachi.Add(gachiMsg);
				return;
			}

			_onGachiResult.Exec(gachiMsg);
		}

		private void OnEndGachi(string msg)
		{
		}

		[Show]
		public void ShowMessageTest()
		{
		}

		private List<AcceptBattleResultGachiMsg> _msgResultGachi = new List<AcceptBattleResultGachiMsg>();
	}

	/// <summary>
	/// Texts for one battle dialog; title and content default to empty.
	/// </summary>
	public class DialogMessage
	{
		public string Title = string.Empty;
		public string Content = string.Empty;
		public string BtnOk = "O K";
	}
}
