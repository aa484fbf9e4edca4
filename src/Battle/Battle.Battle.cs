using System;
using System.Collections.Generic;
using System.Linq;
using AppData;

namespace Battle
{
	/// <summary>
	/// Logic-side state of one battle: the stage and its waves, both teams and every fighter, the
	/// members, the current turn and the running result. BattleLogic advances it turn by turn;
	/// BattleProto.Battle is its wire form.
	/// </summary>
	[Serializable]
	public class Battle
	{
		public MasterStage stage;
		public List<MasterStage.Wave> waves = new List<MasterStage.Wave>();
		public List<MasterStage.Wave> removed_waves = new List<MasterStage.Wave>();
		public List<Team> teams = new List<Team>
		{
			new Team { name = "TeamA", team = TeamEnum.TeamA },
			new Team { name = "TeamB", team = TeamEnum.TeamB },
		};
		public List<Character> characters = new List<Character>();
		public List<CommonObj.Reward> lstDropReward = new List<CommonObj.Reward>();
		// Codes of the fighters still to act in this round, and the full order of the round.
		public List<string> sortTurn = new List<string>();
		public List<string> allSortTurn = new List<string>();
		public Turn curTurn;
		// Code of the fighter whose roulette is running; roulette items marked for a member apply
		// only to that fighter.
		public string curCode;
		public string currentWaveAnimation;
		public bool isLoadingDone;
		public bool isShowStartbattle;
		public bool isPvpArenaRule;

		public BattleType BattleInfo { get; set; }
		// The mode the battle was started in, kept when it is resumed from a check point.
		public BattleType BattleInfoResume { get; set; }
		public BattleResultAction BattleResult { get; set; }
		public List<Player> Players { get; set; }
		public int FeverGold { get; set; }
		public long StartDate { get; set; }
		public long StartAutoDate { get; set; }
		public bool IsContinue { get; set; }
		public int TotalContinue { get; set; }
		public bool IsUpdateStamina { get; set; }
		public bool IsProcessQuestTicket { get; set; }
		public bool IsGachi { get; set; }
		public bool IsTrainingArena { get; set; }
		public bool IsScoreBattle { get; set; }
		public bool IsStartWave { get; set; }
		public bool IsForceFever { get; set; }
		public bool IsShowInfo { get; set; }
		public bool IsSimualtion { get; set; }
		public long TotalHpEffect { get; set; }
		public string SeasonId { get; set; }
		public string HeroChallengeSeasonId { get; set; }
		public List<StageTutorialEnum> TutorialSteps { get; set; }
		public ArenaResult ArenaResult { get; set; }
		public Gameprotobuf.ArenaResultType ArenaResultType { get; set; }
		public bool IsArenaTimeOver { get; set; }
		public HeroChallengeFinalResult FinalResult { get; set; }
		public HeroChallengeWaveResult CurWaveResult { get; set; }

		MasterArea _area;
		string _areaStageId;
		EvrarioConfig _pvpConfig;
		BattleConfig _battleConfig;
		ArenaConfig _arenaConfig;

		public Battle()
		{
			FinalResult = new HeroChallengeFinalResult();
			CurWaveResult = new HeroChallengeWaveResult();
		}

		public bool IsPvP
		{
			get { return BattleInfo == BattleType.PVP; }
		}

		public bool IsTutorial
		{
			get { return TutorialService.IsTutorial(); }
		}

		/// <summary>
		/// The local member, or null before the members are known.
		/// </summary>
		public Player Mine
		{
			get { return Players == null ? null : Players.FirstOrDefault(p => p.IsMine); }
		}

		/// <summary>
		/// The member who hosts the room (the only member outside a room battle).
		/// </summary>
		public Player HostPlayer
		{
			get { return Players == null ? null : Players.FirstOrDefault(p => p.Master); }
		}

		/// <summary>
		/// The area of the stage, looked up once per stage; null in PvP, where the stage is built
		/// from settings and has no area.
		/// </summary>
		public MasterArea Area
		{
			get
			{
				if (stage == null || IsPvP || string.IsNullOrEmpty(stage.Id))
				{
					return null;
				}
				if (_area == null || _areaStageId != stage.Id)
				{
					_area = SF.Get<StageService>().GetArea(stage.Id);
					_areaStageId = stage.Id;
				}
				return _area;
			}
		}

		public EvrarioConfig PvpConfig
		{
			get { return _pvpConfig ?? (_pvpConfig = SF.Get<MasterAppSettingService>().GetConfig<EvrarioConfig>()); }
		}

		public BattleConfig BattleConfig
		{
			get { return _battleConfig ?? (_battleConfig = SF.Get<MasterAppSettingService>().GetConfig<BattleConfig>()); }
		}

		public ArenaConfig ArenaConfig
		{
			get { return _arenaConfig ?? (_arenaConfig = SF.Get<MasterAppSettingService>().GetConfig<ArenaConfig>()); }
		}

		/// <summary>
		/// In a quest, true while the first wave is fought (EnemyMapping has moved only one wave);
		/// in PvP, true until a turn has been finished.
		/// </summary>
		public bool IsFirstWave
		{
			get
			{
				if (IsPvP)
				{
					return BattleResult == null || BattleResult.TotalTurn == 0;
				}
				return removed_waves.Count <= 1;
			}
		}

		/// <summary>
		/// The last turn used the rebirth roulette item, so the next turn revives the team.
		/// </summary>
		public bool IsRebirthItem
		{
			get { return curTurn != null && curTurn.ItemType == ItemTypeEnum.REBIRTH; }
		}

		public bool IsMode(bool iSingle, bool iMulti, bool iPvp)
		{
			switch (BattleInfo)
			{
				case BattleType.SINGLE:
				case BattleType.CHECK_POINT:
					return iSingle;
				case BattleType.MULTI:
				case BattleType.MULTI_BOT:
					return iMulti;
				case BattleType.PVP:
					return iPvp;
			}
			return false;
		}

		public List<Character> Characters(TeamEnum team = TeamEnum.None, bool iLive = true, bool iDie = false)
		{
			return characters.Characters(team, iLive, iDie);
		}

		public Character CharacterByCode(string code)
		{
			return characters.FirstOrDefault(c => c.code == code);
		}

		public int GetRandomSeed(BattleSeed seed = BattleSeed.DEFAULT)
		{
			return BattleLogic.GetRandomSeed(this, seed);
		}

		/// <summary>
		/// A generator seeded from the battle, so every member draws the same values.
		/// </summary>
		public System.Random Random(BattleSeed seed = BattleSeed.DEFAULT)
		{
			return RandomService.GetRandom(GetRandomSeed(seed));
		}

		/// <summary>
		/// Gold dropped so far, fever gold included.
		/// </summary>
		public int TotalDropGold()
		{
			return FeverGold + lstDropReward.Where(r => r.RewardType == RewardTypeEnum.GOLD).Sum(r => r.Num);
		}

		/// <summary>
		/// Dropped monsters below rarity 4.
		/// </summary>
		public int TotalDropMonster3()
		{
			return lstDropReward.Where(r => r.RewardType == RewardTypeEnum.MONSTER && SF.Get<MonsterService>().GetMonsterRarity(r.MonsterId) < 4).Sum(r => r.Num);
		}

		/// <summary>
		/// Dropped monsters of rarity 4 or more.
		/// </summary>
		public int TotalDropMonster4()
		{
			return lstDropReward.Where(r => r.RewardType == RewardTypeEnum.MONSTER && SF.Get<MonsterService>().GetMonsterRarity(r.MonsterId) >= 4).Sum(r => r.Num);
		}

		/// <summary>
		/// Every other drop (not gold, not a monster).
		/// </summary>
		public int TotalDropOther()
		{
			return lstDropReward.Where(r => r.RewardType != RewardTypeEnum.MONSTER && r.RewardType != RewardTypeEnum.GOLD).Sum(r => r.Num);
		}
	}
}
