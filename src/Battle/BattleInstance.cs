/*
 * Builds the battle scene's objects and wires them onto one shared BattleControl. InstanceRef
 * creates the game controller, both roulettes, the monster panel and the fever gauge. It then
 * fills team 0 with four copies of monsterPre and team 1 with three enemies from the
 * GameController, gives each character without a roulette a cloned one, and registers a network
 * view. The dialog properties build their dialogs on first read. Each Load method creates an
 * optional part asynchronously and stores it on battleCtr, and its UnLoad partner destroys it,
 * clears the reference and unloads unused assets.
 */
using UnityEngine;

using System.Collections.Generic;



namespace Battle
{
    [BasicView()]
	public class BattleInstance : BetterBehaviour {

		/// <summary>
		/// Shared target: every method here reads or fills fields on this control, its battleUI,
		/// skillControl and teams.
		/// </summary>
		public BattleControl battleCtr;
		public AttachPrefab monsterPanle;
		public AttachPrefab playerRouletteRoot;
		public AttachPrefab enemyRouletteRoot;
		public AttachPrefab feverGauge;
		public AttachPrefab timeOut;
		public AttachPrefab playerSpecialSkill;
		public AttachPrefab enemySpecialSkill;
		public AttachPrefab turnBattle;
		public AttachPrefab MonsterInfo;
		public AttachPrefab BatlleScoreDetail;
		public AttachPrefab fever;
		public AttachPrefab coop;
		public AttachPrefab gameCtr;

		public CharacterControl monsterPre;
		private DialogTurnBattleViewModel dialogTurnBattle;
		private bool dialogTurnBattleCreated;
		
		public DialogTurnBattleViewModel DialogTurnBattle {
			get {
				// The flag is set before Create runs, so the prefab is instantiated at most once,
				// even if GetComponent finds nothing and the cached value stays null.
				if( !dialogTurnBattleCreated ) {
					dialogTurnBattleCreated = true;
					dialogTurnBattle = turnBattle.Create(true).GetComponent<DialogTurnBattleViewModel>(); 
				}
				return dialogTurnBattle;
			}
		}

		private DialogMonsterInfoBattleViewmodel dialogMonsterInfo;
		private bool dialogMonsterInfoCreated;
		
		public DialogMonsterInfoBattleViewmodel DialogMonsterInfo {
			get {
				if( !dialogMonsterInfoCreated ) {
					dialogMonsterInfoCreated = true;
					dialogMonsterInfo = MonsterInfo.Create(true).GetComponent<DialogMonsterInfoBattleViewmodel>(); 
					// The new dialog starts at local position (3000, 3000) rather than at the
					// position the prefab gives it.
					dialogMonsterInfo.transform.localPosition = new Vector2(3000, 3000);
				}
				return dialogMonsterInfo;
			}
		}

		private DialogBattleScoreDetailViewModel dialogBattleScoreDetail;
		private bool dialogBattleScoreDetailCreated;

		public DialogBattleScoreDetailViewModel DialogBattleScoreDetail {
			get {
				if( !dialogBattleScoreDetailCreated ) {
					dialogBattleScoreDetailCreated = true;
					dialogBattleScoreDetail = BatlleScoreDetail.Create(true).GetComponent<DialogBattleScoreDetailViewModel>(); 
					dialogBattleScoreDetail.transform.localPosition = new Vector2(3000, 3000);
				} 
				return dialogBattleScoreDetail;
			}
		}

		//Special Skill Player
		public void LoadPlayerSpecialSkill( System.Action final )
		{
			// The first callback receives the created object and registers it on skillControl and
			// the network. The caller's final callback is handed to CreateAsyncFinal as a separate
			// argument.
			playerSpecialSkill.CreateAsyncFinal(go => {
				battleCtr.skillControl.playerSpecialSkill = go.GetComponent<PlayerSpecialSkill>();
				battleCtr.multi.network.AddNetworkView( go );
			}, final);
		}
		public void UnLoadPlayerSpecialSkill()
		{
			if(battleCtr.skillControl.playerSpecialSkill != null)
			{
				GameUtil.DestroyObj(battleCtr.skillControl.playerSpecialSkill);
				battleCtr.skillControl.playerSpecialSkill = null;
				// Runs only after the reference has been nulled, so the destroyed object's assets
				// are no longer held by this control.
				Resources.UnloadUnusedAssets();
			}
		}

		//Special Skill Enemy
		public void LoadEnemySpecialSkill( System.Action final )
		{
			enemySpecialSkill.CreateAsyncFinal(go => {
				EnemySpecialSkill sk = go.GetComponent<EnemySpecialSkill>();
				battleCtr.skillControl.enemySpecialSkill = sk;
				// The enemy skill's anti-choice roulette is built at once and hidden. Its attach
				// prefab is then cleared, so the prefab reference is dropped after this single
				// instance is made.
				sk.choseAnti = sk.rouChoseAnti.Create(true).GetComponent<Roulette>();
				sk.choseAnti.gameObject.SetActive(false);
				battleCtr.multi.network.AddNetworkView(go);
				sk.rouChoseAnti.m_AttachPrefab = null;
			}, final);
		}
		public void UnLoadEnemySpecialSkill()
		{
			if(battleCtr.skillControl.enemySpecialSkill != null)
			{
				GameUtil.DestroyObj(battleCtr.skillControl.enemySpecialSkill);
				battleCtr.skillControl.enemySpecialSkill = null;
				Resources.UnloadUnusedAssets();
			}
		}

		//Fever Control
		public void LoadFeverControl(System.Action action = null)
		{
			fever.CreateAsyncFinal(go => {
				battleCtr.feverControl = go.GetComponent<FeverControl>();
				battleCtr.feverControl.battle = battleCtr;
				battleCtr.feverControl.gameObject.SetActive(true);
				battleCtr.multi.network.AddNetworkView(go);
			}, action);
		}

		public void UnLoadFeverControl()
		{
			if(battleCtr.feverControl != null)
			{
				GameUtil.DestroyObj(battleCtr.feverControl);
				battleCtr.feverControl = null;
				Resources.UnloadUnusedAssets();
			}
		}

		//Coop
		public void LoadCoop(System.Action action = null)
		{
			coop.CreateAsyncFinal(go => {
				battleCtr.coop = go.GetComponent<CoopControl>();
				battleCtr.coop.battleCtr = battleCtr;
				battleCtr.coop.gameObject.SetActive(true);
				battleCtr.multi.network.AddNetworkView(go);
				// The coop roulette is built from team 0's prefabRoulette, which OnDestroy later
				// clears, so this must run while that prefab is still set.
				battleCtr.coop.InstanceRou( battleCtr.teams[0].prefabRoulette );
				// This nested load has no final callback, so coop.timeOut is assigned by its own
				// callback, apart from the action passed in.
				battleCtr.coop.timeOutPrefab.CreateAsync(gobj => {
					battleCtr.coop.timeOut = gobj.GetComponent<RouletteTimeout>();
				});
			}, action);
		}
		
		public void UnLoadCoop()
		{
			if(battleCtr.coop != null)
			{
				GameUtil.DestroyObj(battleCtr.coop);
				battleCtr.coop = null;
				Resources.UnloadUnusedAssets();
			}
		}
		
		//TimeOut
		public void LoadTimeOut(System.Action final)
		{
			timeOut.CreateAsyncFinal(go => {
				battleCtr.skillControl.timeOut = go.GetComponent<RouletteTimeout>();
			}, final);
		}

		public void OnDestroy()
		{
			// Drops each team's roulette prefab reference when this component is destroyed.
			foreach(TeamControl team in battleCtr.teams)
				team.prefabRoulette = null;
		}
		
		public bool IsFinished()
		{
			// Returns true once InstanceRef has assigned the player roulette, and false before
			// that.
			return battleCtr.battleUI.playerRoulette != null;
		}

		[Show()]
		public void InstanceRef()
		{
			EventNotifier<TutorialEvent>.Inst.Notify("AFTER_CREATE_BATTLE_CONTROL");
			GameObject go = gameCtr.Create(false);
			GameController game = go.GetComponent<GameController>();
			// InitEnemies is called before the enemy loop below reads three entries from the
			// GameController singleton's enemies list.
			game.InitEnemies();

			battleCtr.battleUI.playerRoulette = playerRouletteRoot.Create(true).GetComponent<PlayerRouletteControl>();
			battleCtr.battleUI.playerRoulette.Battle = battleCtr; 
			// The root's prefab reference is cleared once its single instance exists, and the
			// enemy root gets the same treatment.
			playerRouletteRoot.m_AttachPrefab = null;

			battleCtr.battleUI.enemyRoulette = enemyRouletteRoot.Create(true).GetComponent<EnemyRouletteControl>();
			enemyRouletteRoot.m_AttachPrefab = null;
			battleCtr.battleUI.enemyRoulette.Battle = battleCtr;

			battleCtr.battleUI.monsterPanel = monsterPanle.Create(true).GetComponent<MonsterPanel>();
			battleCtr.battleUI.feverGauge = feverGauge.Create(true).GetComponent<FeverGaugeUI>();
			// The gauge is made a child of the monster panel at local y 458 and starts hidden. Its
			// blue and red objects join the panel's lists.
			battleCtr.battleUI.feverGauge.transform.parent = battleCtr.battleUI.monsterPanel.transform;
			battleCtr.battleUI.feverGauge.transform.localPosition = new Vector3(0, 458, 0);
			battleCtr.battleUI.feverGauge.gameObject.SetActive(false);
			battleCtr.battleUI.monsterPanel.blueObjects.AddRange(battleCtr.battleUI.feverGauge.goBlues);
			battleCtr.battleUI.monsterPanel.redObjects.AddRange(battleCtr.battleUI.feverGauge.goReds);
			battleCtr.battleUI.SetBattleManager(battleCtr);
			battleCtr.skillControl.battle = battleCtr;

			//Monsters
			TeamControl team = battleCtr.teams[0];
			team.rouleteRoot = battleCtr.battleUI.playerRoulette.rouleteRoot;
            team.characters.Clear();
			battleCtr.battleUI.monsterPanel.monsterItems.Clear();
			// Four player slots, one for each monsterItemsPos index from 0 to 3, named M1 to M4.
			// The panel and the team both hold the same characters.
			for( int i = 0; i < 4; ++i )
			{
				CharacterControl character = Instantiate( monsterPre ) as CharacterControl;
				character.name = string.Format("M{0}", i + 1);
				(character).transform.SetParent( battleCtr.battleUI.monsterPanel.monsterItemsPos[i].transform, false );
				battleCtr.battleUI.monsterPanel.monsterItems.Add(character);
				team.characters.Add(character);
			}
			// After the four copies are made, the monster template is released.
			monsterPre = null;

			//Enemies
			TeamControl enemyTeam = battleCtr.teams[1];
			enemyTeam.rouleteRoot = battleCtr.battleUI.enemyRoulette.rouleteRoot;
			enemyTeam.characters.Clear();
			// Indexes 0 to 2 are read from the enemies list, so it must hold at least three
			// entries. A CharacterControl is added to each existing GameMonster, named E1 to E3.
			for( int i = 0; i < 3; ++i )
			{
				GameMonster gmonster = ReferSingleton<GameController>.Instance.enemies[i];
				CharacterControl character = gmonster.gameObject.AddComponent<CharacterControl>();
				character.name = string.Format("E{0}", i + 1);
				character.isEnemy = true;
				character.gameMonster = gmonster;
				enemyTeam.characters.Add(character);
			}
            
			foreach(TeamControl tc in battleCtr.teams) {
                // The coop power object is moved under the team's roulette root at z = 400 before
                // its gauge is created and Gen is called.
                tc.coopPower.transform.SetParent( tc.rouleteRoot, false );
                tc.coopPower.transform.localPosition = new Vector3(0, 0, 400);
				tc.coopPower.goCoopGauge.Create(true);
				tc.coopPower.Gen();
				foreach(CharacterControl cc in tc.characters)
				{
					// Only characters without a roulette get one. It is cloned from the team
					// prefab under the team root, with six skills.
					if(cc.roulette == null)
					{
						Roulette rou = GameUtil.Clone(tc.prefabRoulette, tc.rouleteRoot);
						rou.CloneSkills(6);
						cc.SetRoulette(rou);
					}
				}
			}
			// Resets the battle UI's scale to one after every part has been attached under it.
			battleCtr.battleUI.transform.localScale = Vector3.one;
			
			//Inital Multiplayer
			battleCtr.multi.network.AddNetworkView();
		}
	}
}
