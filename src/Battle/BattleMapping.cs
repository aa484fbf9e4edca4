/*
 * Turns a battle view model into the `Battle` model used by the battle control, and fills in each
 * wave of enemies as the battle goes on. `SingleMapping` copies the mode flags and picks a stage.
 * It then builds one `Character` per user monster through `MappingCharacter`, creates the opening
 * result record in `InitBattleResult`, and hands the model to `battleCtrl`. `EnemyMapping` is
 * static and runs once per wave: it pops the first wave, replaces every TeamB character with that
 * wave's enemies, and keeps at most one drop reward. `PreloadData` walks the skill, passive, item,
 * enemy and summon effect data reachable from the model.
 */
namespace Battle
{
    using System.Collections.Generic;
    using static CommonObj;
    using MasterStage = AppData.MasterStage;
    using UnityEngine;
    using AppData;
	using System;
	using System.Linq;
	
	public class BattleMapping : MonoBehaviour
    {
		/// <summary>
		/// Set by `SingleMapping`; `InitBattleResult` reads `isMulti` from it later, so it must be
		/// assigned before that call.
		/// </summary>
		public BattleViewModel battleViewModel;
        /// <summary>
        /// Never created here: it must already be assigned before `SingleMapping` runs, which fills
        /// it and clears its character list.
        /// </summary>
        public Battle battleModels;
		public BattleControl battleCtrl;

		/// <summary>
		/// Becomes team A's fever gauge maximum in non-PvP battles.
		/// </summary>
		public static readonly int FEVER_GAUGE_MAX = 150;
		/// <summary>
		/// Static, so one value is shared by every instance; it scales only player-monster ATK in
		/// `MappingCharacter`, never enemy ATK.
		/// </summary>
		public static float _damageFactor = 1f;
		
		/// <summary>
		/// The flags are copied first because the stage choice and the coop flag depend on
		/// `IsGachi`. The characters are mapped before `InitBattleResult` because the result lists
		/// them.
		/// </summary>
		public void SingleMapping(BattleViewModel _battleViewModel)
		{
			battleViewModel = _battleViewModel;
			
			//mapping initial
			battleModels.BattleInfo = battleViewModel.BattleInfo;

			battleModels.IsGachi = battleViewModel.isGachi;
            battleModels.isPvpArenaRule = battleViewModel.isPvpArenaRule;
            battleModels.HeroChallengeSeasonId = battleViewModel.HeroChallengeSeasonId;
            battleModels.IsScoreBattle = battleViewModel.isScoreBattle;
            
            // Training arena is marked only for gachi battles whose training stage has not reached
            // COMPLETED.
            if (battleModels.IsGachi)
            {
                TrainingArenaStageEnum step = SF.Get<TrainingArenaService>().GetTrainingStage();
                if (step != TrainingArenaStageEnum.COMPLETED)
                {
                    battleModels.IsTrainingArena = true;
                }
            }
			Dictionary<UserMonster, string> characters = battleViewModel.UserMonsters;

			battleModels.StartDate = TimeHelper.CurrentTimeStamp();
			battleModels.IsUpdateStamina = true; // a new battle spends its stamina at its first check point (BattleService.ExportBattle)
			if (battleModels.BattleInfo == BattleType.PVP) {
				// PvP has no waves; the stage only supplies background, sound and item settings.
				battleModels.stage = battleModels.IsGachi ? StageGachi() : StagePvP();
				battleModels.SeasonId = battleViewModel.SeasonId;
				// Every team starts without fever. Coop is true only when the battle is neither
				// gachi nor arena rule: for example, IsGachi false and isPvpArenaRule false gives
				// isCoop true.
				for (int i = 0; i < battleModels.teams.Count; i++) {
					battleModels.teams [i].isFever = false;

                    battleModels.teams [i].isCoop = !(battleModels.IsGachi || battleModels.isPvpArenaRule);
				}
			} else {
				battleModels.stage = _battleViewModel.userStage.MasterStage;
                // A new list, so `EnemyMapping` removing waves from it leaves the view model's
                // `ListWave` untouched.
                battleModels.waves = new List<AppData.MasterStage.Wave>(battleViewModel.ListWave);
                EventNotifier<TutorialEvent>.Inst.Notify("CHANGE_WAVE_LIST",battleModels.waves);
                battleModels.IsProcessQuestTicket = _battleViewModel.IsSubtractTicket;
				System.Random r = new System.Random();
                var teamA = battleModels.TeamOf(TeamEnum.TeamA);
				// `System.Random.Next` excludes its upper bound, so From 10 and To 20 start the
				// gauge at 10 to 19. When From is not below To, the gauge is left as it was.
				if (battleModels.stage.FirstInitFeverObj.From < battleModels.stage.FirstInitFeverObj.To) {
					teamA.feverGauge = (r.Next (battleModels.stage.FirstInitFeverObj.From, battleModels.stage.FirstInitFeverObj.To));
				} else {
					battleModels.teams [0].isFever = false;
				}
				teamA.feverGaugeMax=FEVER_GAUGE_MAX;

			}
			battleModels.characters.Clear();
			battleModels.Players = battleViewModel.Players;

			MappingCharacter(characters, battleViewModel.MasterBotTeam);

			battleModels.BattleResult=InitBattleResult(battleModels);


            battleCtrl.model = battleModels;
		}
		/// <summary>
		/// Each dictionary value must hold at least two '/'-separated parts (owner id, then player
		/// id), or indexing [1] throws. Characters are numbered from 1 in dictionary order. In PvP,
		/// the first three become TeamA M1–M3 and the rest TeamB with priority restarting at 1:
		/// index 5 gives E2. Outside PvP every monster is TeamA, M1, M2 and so on.
		/// </summary>
		public Battle MappingCharacter(Dictionary<UserMonster,string> characters, MasterBotTeam botTeam=null)
		{
			int index = 1;
			foreach (var character in characters) {
				Character c = new Character();
				battleModels.characters.Add (c);
				var userMonter = character.Key;
				c.OwnerId = character.Value.Split ('/') [0];
				c.playerId = character.Value.Split ('/') [1];

                // The part of the monster Id after its last '/' is matched against the bot team's
                // monster Ids. An Id with no '/' is compared whole.
                if (botTeam != null && character.Key.Id.Split('/').LastOrDefault() is var botId && botId != null)
                {
                    var botMonster = botTeam.MasterBotMonsterList.FirstOrDefault(s => s.Id == botId);
                    if (botMonster != null)
                    {
                        c.BotMonster = botMonster;
                    }
                }
                
				if (index > 3 && battleModels.BattleInfo == BattleType.PVP) {
					c.team = TeamEnum.TeamB;
					c.priority = index - 3;
					c.code = string.Format ("E{0}", c.priority);
				} else {
					c.team = TeamEnum.TeamA;
					c.priority = index;
					c.code = string.Format ("M{0}", c.priority);
				}

				index++;

				c.attribute = userMonter.MasterMonster.AttributeType;
				c.classId = userMonter.MasterMonster.ClassId;
				c.activeSkills.Clear ();
				// The turn counter starts full at the special skill's turn condition.
				c.MaxTurnNum = (int)userMonter.SpecialSkill.SpecialSkillTurnCondition;

				c.specialSkill = userMonter.SpecialSkill;
				c.CurrentTurnNum = c.MaxTurnNum;
				int startPoint = 0;
				foreach (ItemNum active in userMonter.ActiveSkillList) {
					Skill skill = new Skill ();
					var act = CRUDFactory.GetCRUDByModel<MasterSkill>().FindById (active.Id);
					skill.name = act.Title;
					skill.attribute = act.AttributeType;
					skill.masterSkill = act;

					// Skills fill a 24-point roulette in list order. A skill with Num > 0 keeps
					// its own width; otherwise it gets 24 divided by the skill count, using
					// integer division, so 5 skills get 4 points each and cover 20 points. Widths
					// 6, 6, 12 give start points 0, 6, 12.
					skill.numPoint = (active.Num > 0) ? active.Num : 24/userMonter.ActiveSkillList.Count;
					skill.startPoint = startPoint;
					startPoint += skill.numPoint;
					c.activeSkills.Add (skill);
				}
				if (userMonter.PassiveSkill != null) {
					c.passiveSkills.Add (userMonter.PassiveSkill);
				}
				c.userMonster = userMonter;
				c.monsterItem = userMonter.MasterMonsterItem;
				c.monsterItem2 = userMonter.MasterMonsterItem2;
                
				// An ArenaLimitFactor of 0 means no scaling. Otherwise it multiplies HP, ATK, DEF
				// and SPEED, truncated by the long cast: HP 1000 with 0.85 gives 850.
				var multiply = userMonter.ArenaLimitFactor;
				if (multiply == 0)
					multiply = 1;

				c.hp = (long)(userMonter.HP * multiply);
				c.maxHp = c.hp;
				c.masterMonster = userMonter.MasterMonster;
				c.Level = userMonter.Level;
				c.Atk = (long)(userMonter.ATK * _damageFactor * multiply);
				c.Def = (long)(userMonter.DEF * multiply);
				c.Spd = (long)(userMonter.SPEED * multiply);
				// The personality multipliers are stored beside the stats, not applied to them
				// here.
				Personality personality = PersonalityValue (userMonter.PersonalityType);
				c.PersonalityAtk = personality.ATK;
				c.PersonalityDef = personality.DEF;
				c.PersonalityHp = personality.HP;
				c.PersonalitySpd = personality.SPD;
			}
			// Logs the summed monster power of each team for PvP battles.
			if (battleModels.IsPvP) {
				Logger.LogMe(string.Format("Team Power {0}-{1}", battleModels.Characters(TeamEnum.TeamA, true).Sum (s => s.userMonster.MonsterPower), battleModels.Characters(TeamEnum.TeamB, true).Sum (s => s.userMonster.MonsterPower)));
			}
			return battleModels;
		}
		/// <summary>
		/// The client list holds each distinct player id other than the local user's. The monster
		/// list follows character order, so it mirrors the M/E numbering from `MappingCharacter`.
		/// </summary>
		private BattleResultAction InitBattleResult(Battle model)
		{
			var result = new BattleResultAction();

			result.actionType = model.IsScoreBattle ? ActionLogType.HERO_CHALLENGE_BATTLE_RESULT_START : ActionLogType.BATTLE_RESULT_START;
			result.HostId = SF.Get<UserInfoService>().FindOne().Id;
			result.ClientList = model.characters.Where(c=>c.playerId!=result.HostId).Select(c=>c.playerId).Distinct().ToList();
			result.MonsterList = model.characters.Select(c=>new MonsterObj(c.OwnerId,c.userMonster)).ToList();

            // A fresh GUID is the room id for single battles and whenever there is no current
            // multiplayer room message.
            result.RoomId = model.BattleInfo == BattleType.SINGLE || MultiManager._Instance == null || MultiManager._Instance.CurRoomMsg==null
                ? GuidService.GetGUID ()
                : MultiManager._Instance.CurRoomMsg.Room.Id;
			// Stage, area, wave and stamina details apply only outside PvP, because PvP has no
			// stage id or waves.
			if (model.BattleInfo != BattleType.PVP)
			{
				result.StageId=model.stage.Id;
				var area = SF.Get<StageService>().GetArea(result.StageId);
				result.AreaId = area.Id;
				result.AreaType = area.AreaType;
				// IsDaily is copied only for EVENT and MATERIAL areas; other area types leave it
				// at its default.
				if(area.AreaType == AreaTypeEnum.EVENT || area.AreaType == AreaTypeEnum.MATERIAL)
				   result.IsDaily = area.IsDaily;
				result.IsMulti = battleViewModel.isMulti;
				result.TeamEnemyList = model.waves.Select(w=>w.Id).ToList();

				// Each case writes four monster entries, so MonsterList must hold at least four.
				// Slots fill up with one MAIN per player present: alone, the host has one MAIN and
				// two SUBs plus the GUEST slot, while with three clients all four are MAIN. A
				// count above 3 leaves positions unset.
				result.GetInfoStaminaCost();
				
				// info positions
				switch(result.ClientList.Count)
				{
				case 0: // only host
					result.MonsterList[0].Position = "MAIN_1"; 
					result.MonsterList[1].Position = "SUB_1_1"; 
					result.MonsterList[2].Position = "SUB_1_2";
					result.MonsterList[3].Position = "GUEST";
					break;
				case 1:
					result.MonsterList[0].Position = "MAIN_1"; 
					result.MonsterList[1].Position = "SUB_1_1"; 
					result.MonsterList[2].Position = "MAIN_2";
					result.MonsterList[3].Position = "SUB_2_1";
					break;
				case 2:
					result.MonsterList[0].Position = "MAIN_1"; 
					result.MonsterList[1].Position = "SUB_1_1"; 
					result.MonsterList[2].Position = "MAIN_2";
					result.MonsterList[3].Position = "MAIN_3";
					break;
				case 3:
					result.MonsterList[0].Position = "MAIN_1"; 
					result.MonsterList[1].Position = "MAIN_2"; 
					result.MonsterList[2].Position = "MAIN_3";
					result.MonsterList[3].Position = "MAIN_4";
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Builds a stage from the app setting's background, sound and item fields only; it has no
		/// waves or enemy teams.
		/// </summary>
		public MasterStage StagePvP()
		{
            var setting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();

			return new MasterStage(){ 
				BackgroundId = setting.BackgroundId, 
				BackgroundSoundId = setting.BgSoundId, 	  
                ItemNum = setting.ItemNum,
                ItemTypeList = setting.ItemTypeList
			};
		}
        
        /// <summary>
        /// `ArenaConfig` is the default. It is swapped for the offline config when the training
        /// tutorial is completed and there is no current season. With no config, an empty stage is
        /// returned.
        /// </summary>
        public MasterStage StageGachi()
        {
            var stage = new MasterStage();
            var arenaService = SF.Get<ArenaService>();
            var trainingArenaService = SF.Get<TrainingArenaService>();
            var config = SF.Get<MasterAppSettingService>().GetConfig<ArenaConfig>();

            if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED && arenaService.GetCurrentSeason(false) == null)
            {
                config = SF.Get<MasterAppSettingService>().GetConfig<ArenaOfflineConfig>();
            }

            if (config != null)
            {
                stage.BackgroundId = config.BackgroundId;
                stage.BackgroundSoundId = config.BattleBgSoundId;
                
                if (trainingArenaService.CurrentStep == TrainingArenaTutorialStageEnum.COMPLETED)
                {
	                var currUser = arenaService.GetCurrentUserSeason(false);
	                if (currUser != null)
	                {
		                // `&&` binds tighter than `||`, so a master-league user always gets the
		                // master-league background and music. A playoff user gets them only when
		                // the season is not on its last day.
		                if (currUser.IsPlayOff && !arenaService.CheckLastDaySeason() || currUser.IsMasterLeague)
		                {
			                //BG and BGM for Master League Playoff and Qualification
			                stage.BackgroundId = config.MasterLeagueBgId;
			                stage.BackgroundSoundId = config.MasterLeagueBattleBgmId;
		                }
	                }
                }

                // Before tutorial step A_STEP_5, the battle music comes from the PvP app setting
                // instead of the arena config.
                if (trainingArenaService.CurrentStep < TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_5)
                {
                    stage.BackgroundSoundId = StagePvP().BackgroundSoundId;
                }
                
                // The item count is narrowed to a byte to fit `MasterStage.ItemNum`.
                stage.ItemNum = (byte)config.ArenaItemNum;
                stage.ItemTypeList = config.ArenaItemTypeList;
            }

            return stage;
        }

		/// <summary>
		/// The constructor order is HP, ATK, DEF, SPD. Each personality raises one stat by 5%, two
		/// stats by 2.5%, or, for OBEDIENT, all four by 1.25%. BRAVERY gives HP 1.025 and ATK
		/// 1.025. Any unlisted value gives no change.
		/// </summary>
		Personality PersonalityValue(PersonalityTypeEnum type){
			switch (type) {
			case PersonalityTypeEnum.CAREFREE:
				return new Personality (1.05f, 1f, 1f, 1f);
			case PersonalityTypeEnum.RECKLESSNESS:
				return new Personality (1f, 1.05f, 1f, 1f);
			case PersonalityTypeEnum.STUBBORNNESS:
				return new Personality (1f, 1f, 1.05f, 1f);
			case PersonalityTypeEnum.AWATENVOU:
				return new Personality (1f, 1f, 1f, 1.05f);
			case PersonalityTypeEnum.BRAVERY:
				return new Personality (1.025f, 1.025f, 1f, 1f);
			case PersonalityTypeEnum.GENTLE:
				return new Personality (1.025f, 1f, 1.025f, 1f);
			case PersonalityTypeEnum.SLY:
				return new Personality (1.025f, 1f, 1f, 1.025f);
			case PersonalityTypeEnum.CALM:
				return new Personality (1f, 1.025f, 1.025f, 1f);
			case PersonalityTypeEnum.IMPATIENT:
				return new Personality (1f, 1.025f, 1f, 1.025f);
			case PersonalityTypeEnum.TIMIDITY:
				return new Personality (1f, 1f, 1.025f, 1.025f);
			case PersonalityTypeEnum.OBEDIENT:
				return new Personality (1.0125f, 1.0125f, 1.0125f, 1.0125f);
			default:
				return new Personality (1, 1, 1, 1);
			}
		}
		/// <summary>
		/// Holds four stat multipliers built by `PersonalityValue`, where 1 means no change.
		/// </summary>
		public class Personality
		{
			public Personality(float _hp,float _atk,float _def,float _spd){
				HP = _hp;
				ATK = _atk;
				DEF = _def;
				SPD = _spd;
			}
			public float HP{ get; set; }

			public float ATK{ get; set; }

			public float DEF{ get; set; }

			public float SPD{ get; set; }
		}

        /// <summary>
        /// With no waves left, the model comes back unchanged. Otherwise the first wave is moved to
        /// `removed_waves`, and every TeamB character is dropped before the wave's enemies are
        /// added.
        /// </summary>
        public static Battle EnemyMapping(Battle model)
        {
            if (model.waves.Count > 0)
            {
                var enemies = model.waves[0].MasterTeamEnemy;
                model.removed_waves.Add(model.waves[0]);
                model.waves.RemoveAt(0);
                model.characters.RemoveAll(m=>m.team==TeamEnum.TeamB);
                // One drop roll covers the whole wave: with DropRate 30, the wave can drop rewards
                // only when the roll is 30 or less.
                var isGetReward = enemies.DropRate >= RandomService.RandomRange(1, 100, model.GetRandomSeed(BattleSeed.DROP_REWARD));
                for (int i = 0; i < 3; i++)
                {
                    MasterEnemy enemy = null;
                    var rewards = new List<CommonObj.Reward>();
                    int priority = 0;
                    string code = string.Empty;
                    bool isBoss = false;
					// A slot priority of 0 falls back to the slot position, 1 to 3. The code ends
					// with the number of waves still queued after removal: a stage with 3 waves
					// gives "_2" codes on its first wave and "_0" on its last.
					switch (i)
					{
					case 0:
						enemy = enemies.EnemyFirst;
						rewards = enemies.RewardFirstList;
						priority = enemies.EnemyFirstPriority;
						priority = priority == 0 ? 1 : priority;
						code = string.Format("E{0}_{1}", priority,model.waves.Count());
                            isBoss = enemies.IsEnemyFirstBoss;
						break;
					case 1:
						enemy = enemies.EnemySecond;
						rewards = enemies.RewardSecondList;
						priority = enemies.EnemySecondPriority;
						priority = priority == 0 ? 2 : priority;
						code = string.Format("E{0}_{1}", priority,model.waves.Count());
                            isBoss = enemies.IsEnemySecondBoss;
						break;
					case 2:
						enemy = enemies.EnemyThird;
						rewards = enemies.RewardThirdList;
						priority = enemies.EnemyThirdPriority;
						priority = priority == 0 ? 3 : priority;
						code = string.Format("E{0}_{1}", priority,model.waves.Count());
                            isBoss = enemies.IsEnemyThirdBoss;
						break;
					}
					// An empty enemy slot adds no character, so a wave can have fewer than three
					// enemies.
					if (enemy != null)
					{
						Character c = new Character();
						c.priority = priority;
						c.code = code;
						c.team = TeamEnum.TeamB;
						c.playerId = string.Empty;
						if (isGetReward && rewards.Count > 0)
						{
							c.DropReward = SF.Get<StageService>().RandomReward(model, rewards);
						}

						c.attribute = enemy.MasterMonster.AttributeType;
						c.classId = enemy.MasterMonster.ClassId;
                        c.specialSkill = enemy.MasterSkillSpecial;
                        // An enemy without a special skill gets a turn condition of -1.
                        c.MaxTurnNum = c.specialSkill?.SpecialSkillTurnCondition ?? -1;
						c.CurrentTurnNum = c.MaxTurnNum;
                        c.IsBoss=isBoss;
						c.activeSkills.Clear();
						int startPoint = 0;
						foreach (var active in enemy.RoulettePointList)
						{
							Skill skill = new Skill();
							var act = active.MasterSkill;

							skill.name = act.Title;
							skill.attribute = act.AttributeType;
							skill.masterSkill = act;
							// Same 24-point roulette layout as player skills, driven by the
							// enemy's roulette points.
							skill.numPoint = (active.Point > 0) ? active.Point : 24/enemy.RoulettePointList.Count;
							skill.startPoint = startPoint;
							startPoint += skill.numPoint;
							c.activeSkills.Add(skill);
						}
						// The enemy's passive list object itself is assigned, so changes to
						// `c.passiveSkills` also change the enemy's list.
						c.passiveSkills = enemy.ListMasterPassive;

						c.hp = enemy.Hp;
						c.maxHp = enemy.Hp;
						c.masterEnemy = enemy;
						c.masterMonster = enemy.MasterMonster;
						c.Level = enemy.Level;
						c.Atk = enemy.Atk;
						c.Def = enemy.Def;
						c.Spd = enemy.Speed;
						// Only enemies set the second and third speed values.
						c.Spd2 = enemy.Speed2;
						c.Spd3 = enemy.Speed3;
						model.characters.Add(c);
					}
                }
                
                // Out of the enemies that drew a reward, one is picked with the drop-reward seed
                // and the rest lose theirs, so each wave yields at most one drop.
                var enemyGetRewardList = model.Characters(TeamEnum.TeamB).Where(c => c.DropReward != null).ToList();
                if(enemyGetRewardList.Count() > 0){
                    int rewardIndex = RandomService.RandomRange(0, enemyGetRewardList.Count() - 1, model.GetRandomSeed(BattleSeed.DROP_REWARD));
                    for (int i = 0; i < enemyGetRewardList.Count(); i++)
                    {
                        if (i != rewardIndex)
                        { 
                            enemyGetRewardList[i].DropReward = null;
                        }
                    }
                }
            }
            return model;
        }
        //PreloadData
        public void PreloadData(Battle model)
        {
            // Every character's active skills, passives, both items and special skill are visited.
            // Enemy teams of every wave are then visited unless the battle is PvP, and so is every
            // summon monster in the master data.
            model.characters.ForEach(character =>
                {
                    character.activeSkills.ForEach(skill =>
                        {
                            PreLoadSkillEffect(skill.masterSkill.ListMasterSkillEffect);
                        });
                    character.passiveSkills.ForEach(passive =>
                        {
                            PreloadPassiveEffect(passive.ListMasterPassiveEffect);
                        });
                    if(character.monsterItem!=null)
                    {
                        PreloadPassiveEffect(character.monsterItem.ListMasterPassiveEffect);
                    }
                    if(character.monsterItem2!=null)
                    {
                        PreloadPassiveEffect(character.monsterItem2.ListMasterPassiveEffect);
                    }
                    if (character.specialSkill != null)
                    {
                        PreLoadSkillEffect(character.specialSkill.ListMasterSkillEffect);
                    }
                });

            // `model.stage.MasterTeamEnemyList` covers every wave of the stage, including waves
            // already removed from `model.waves`.
            if(model.stage != null && !model.IsPvP)
            {
				var waveTeamEnemy=model.stage.MasterTeamEnemyList;

				foreach (var enemies in waveTeamEnemy)
                {
                    if (enemies.EnemyFirst != null)
                    {
                        PreloadEnemy(enemies.EnemyFirst);
                    }
                    if (enemies.EnemySecond != null)
                    {
                        PreloadEnemy(enemies.EnemySecond);
                    }
                    if (enemies.EnemyThird != null)
                    {
                        PreloadEnemy(enemies.EnemyThird);
                    }
                }
            }

            var summonMonsterList = CRUDFactory.GetCRUDByModel<MasterSummonMonster>().GetListAll();
            foreach (var summonMonster in summonMonsterList)
            {
                PreLoadSkillEffect(summonMonster.ListMasterSkillEffect);
            }
        }
        private void PreLoadSkillEffect(List<MasterSkillEffect> skillEffects)
        {
            skillEffects.ForEach(effect =>
                {
                    var state = effect.MasterAddStateEffect;

                    var conditions = effect.ListSkillCondition;
                });
        }
        private void PreloadPassiveEffect(List<MasterPassiveEffect> passiveEffects)
        {
            passiveEffects.ForEach(effect =>
                {
                    var conditions = effect.ListSkillCondition;

                    var state = effect.MasterStateEffect;
                });
        }
        /// <summary>
        /// Visits the special skill, roulette skills, skill list and passives of a single enemy.
        /// </summary>
        private void PreloadEnemy(MasterEnemy enemy)
        {
            var monster = enemy.MasterMonster;

            var specialActive = enemy.MasterSkillSpecial;
            if (specialActive != null)
            {
                PreLoadSkillEffect(specialActive.ListMasterSkillEffect);
            }
            enemy.RoulettePointList.ForEach(s =>
                {
                    PreLoadSkillEffect(s.MasterSkill.ListMasterSkillEffect);
                });
            enemy.ListMasterSkill.ForEach(s =>
                {
                    PreLoadSkillEffect(s.ListMasterSkillEffect);
                });

            enemy.ListMasterPassive.ForEach(s =>
                {
                    PreloadPassiveEffect(s.ListMasterPassiveEffect);
                });
        }
    }
}
