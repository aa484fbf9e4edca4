/*
 * Builds the display model for one multiplayer room in a room list. The main constructor takes the
 * host's monster from MultiManager, the host's PlayerData from the room's custom data, and the
 * stage and area from StageService. From these it derives colored names, a badge string and
 * display flags, then finishes by calling ReloadCheckCondition. That method can be called again
 * with another team to recompute lock, condition, rank-limit and message state, and it reads
 * showRoom and UserStage (and area when a user stage exists), which the main constructor sets. The
 * remaining methods are button and dialog callbacks that open dialogs or switch scenes.
 */
using System;
using Battle;
using BattleProto;
using Gameprotobuf;
using AppData;
using UserMonster = AppData.UserMonster;

namespace MultiData
{
    public class RoomInfo
    {
		public MasterArea area;

		/// <summary>
		/// Stays empty unless no difficulty text is shown and the user has a matching area, in
		/// which case it holds that area's badge type name.
		/// </summary>
		public string WarningBadge = string.Empty;

		public ShownRoom showRoom;

		private bool _isShowOverLimit;

		private bool _isShowDifficultText;

		public bool IsPvpArenaRule;

		/// <summary>
		/// Set only by the main constructor; it blocks the support bonus, enables the IsLimitGuest
		/// check and picks the dialog in OnRecommendCharClick.
		/// </summary>
		private bool IsScoreBattle;

		public RoomInfo(ShownRoom room, bool isScoreBattle = false, UserTeam curTeam = null)
		{
			IsScoreBattle = isScoreBattle;
			this.showRoom = room;

			UserMonster userMonster = MultiManager.GetUserMonster(room);
			this.Id = room.RoomId;
			this.Name = room.RoomName;
			this.IconId = userMonster.ThumbnailImageId;
			this.StageId = room.StageId;

			this.IsMaxLevel = userMonster.IsMaxLevel;
			this.MonsterLevel = "Lv." + userMonster.Level;
			this.UserMonster = userMonster;
			_isShowOverLimit = false;
			_isShowDifficultText = false;

			if (this.UserMonster.OverLimitLevel > 0)
			{
				_isShowOverLimit = true;
			}

			// The host's title is read from the room's serialized custom data, not from the
			// monster.
			PlayerData hostData = PlayerData.Deserialize(room.CustomData);
			this.Shougo = hostData.Shougou;

			StageService stageService = SF.Get<StageService>();
			this.MasterStage = stageService.GetMasterStage(this.StageId);

			// The tag wraps the stage title, so a stage titled X of ULTIMATE difficulty gives
			// StageName "<#FF3E3DFF>X</color>"; any difficulty not listed gets the white tag.
			string stageColorTag = string.Empty;

			if(this.MasterStage.DifficultType == DifficultTypeEnum.VERY_HARD)
				stageColorTag = "<#15FF15FF>";
			else if (this.MasterStage.DifficultType == DifficultTypeEnum.ULTIMATE)
				stageColorTag = "<#FF3E3DFF>";
			else if (this.MasterStage.DifficultType == DifficultTypeEnum.EXCELLENT)
				stageColorTag = "<#00FFE4FF>";
			else
				stageColorTag = "<#FFFFFFFF>";

			// Starts false so that rooms that fail their condition never report a rank limit.
			LimitRank = false;

			this.StageName = stageColorTag + this.MasterStage.Title + "</color>";
			area = stageService.GetArea(MasterStage.Id);
			this.AreaName = stageService.GetArea(MasterStage.Id).Title;
			this.AreaImageId = stageService.GetArea(MasterStage.Id).ImageId;
			this.IsShowRecommendChar = area.MonsterList.Count > 0;
			this.UserStage = stageService.FindById(this.MasterStage.Id);

			// Bagde is built by appending tags in a fixed order (SupportBonus, Pair, Condition,
			// SkillDrop); a normal room whose host has 99 multi plays, on a stage with a
			// condition, ends up as "SupportBonusCondition".
			this.Bagde = string.Empty;

			DifficultArea = string.Empty;

			// EXCELLENT and KINGBOSS areas show difficulty text, and that skips the warning badge
			// lookup below.
			if (area.DifficultType == DifficultTypeEnum.EXCELLENT)
			{
				DifficultArea = GameDefine.EXCELLENT_TYPE;
				_isShowDifficultText = true;
			}
			else if (area.DifficultType == DifficultTypeEnum.KINGBOSS)
			{
				DifficultArea = GameDefine.KINGBOSS_TYPE;
				_isShowDifficultText = true;
			}

			IsShowWarningBadge = false;

			if (!_isShowDifficultText)
			{
				UserArea userArea = SF.Get<AreaService>().FindById(area.Id);
				if (userArea != null)
				{
					WarningBadge = userArea.BadgeType.ToString();

					// The badge name is compared as a string, so only DANGER and EASY turn the
					// badge on.
					if (WarningBadge == BadgeTypeEnum.DANGER.ToString() || WarningBadge == BadgeTypeEnum.EASY.ToString())
					{
						IsShowWarningBadge = true;
					}
				}
			}

			// A host with 99 multi plays gives the bonus and one with 100 does not; score battle
			// rooms never get it.
			if(hostData.UserMultiCount < 100 && !isScoreBattle)
			{
				this.SupportBonus = true;
				this.Bagde += "SupportBonus";
			}
			else
				this.SupportBonus = false;
			
			// Pair applies only when the area is limited to multi and allows exactly one guest.
			if(area.LimitType == LimitType.MULTI && area.LimitGuest == 1)
			{
				this.Bagde += "Pair";
				this.MultiPair = true;
			}
			else
				this.MultiPair = false;

			if(MasterStage.MasterStageCondition != null)
			{
				this.Bagde += "Condition";
				this.Condition = true;
			}
			else
				this.Condition = false;

			if (this.MasterStage != null && this.MasterStage.IsDropSkill)
            {
				this.Bagde += "SkillDrop";
            }

			IsContainGuild = false;
			UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
			// Stays false when the user has no guild; otherwise the room's guild id must equal the
			// user's.
			if (guild != null && guild.GuildId.Equals(room.GuildId))
			{
				IsContainGuild = true;
			}
			// Called last because it reads showRoom and UserStage, and possibly area, all of which
			// are set above.
			ReloadCheckCondition(curTeam);
		}

		public RoomInfo()
		{

		}

		/// <summary>
		/// A five-argument call binds to this overload, because C# prefers a candidate that needs
		/// no default arguments; an empty pass code is stored as null.
		/// </summary>
		public RoomInfo(string id, string passCode, string pointType, MultiType type, BattleType battleType)
		{
			this.Id = id;
			this.PassCode = string.IsNullOrEmpty(passCode) ? null : passCode;

			this.PointType = pointType;
			this.Type = type;
			this.BattleType = battleType;
		}

		public RoomInfo(string id, string passCode, string pointType, MultiType type, BattleType battleType, bool isPvpArenaRule = false)
		{
			this.Id = id;
			this.PassCode = string.IsNullOrEmpty(passCode) ? null : passCode;

			this.PointType = pointType;
			this.Type = type;
			this.BattleType = battleType;
			this.IsPvpArenaRule = isPvpArenaRule;
		}

		public string Id {
            get;
            set;
        }

        public string Name { get; private set; }

        public string IconId { get; private set; }

		public string StageId {
			get;
			set;
		}

		public string StageName { get; private set; }

		public string AreaName	{ get; private set; }

		public string PassCode { get; private set; }

		public string PointType { get; private set;	}

		public MultiType Type { get; private set;	}

		public BattleType BattleType { get; private set; }

		public bool IsMaxLevel { get; private set; }

		public string MonsterLevel { get; private set; }

		public string AreaImageId
		{
			get;
			set;
		}

		public bool SupportBonus { get; set;}

		public bool MultiPair { get; set;}

		public bool Condition { get; set; }

		public string Bagde { get; set; }

		public bool IsShowRecommendChar { get; set; }

		public bool IsLockStage { get; set; }

		public string ShortMessage { get; set; }

		public string LongMessage { get; set; }

		public bool ShowMessage { get; set; }

		public bool RequireCondition { get; set; }
		public bool LimitRank { get; set; }
		public string LimitRankText { get; set; }
		public string Shougo { get; set; }

		public UserMonster UserMonster { get; set; }

		public string DifficultArea { get; set; }
		public MasterStage MasterStage { get; set; }
		public UserStage UserStage	{ get; set; }

		public bool IsShowOverLimit { get; set; }
		public bool IsShowDifficultText { get; set; }
		public bool IsShowWarningBadge { get; set; }
		public bool IsShowBlinkObject { get; set; }
		public bool IsContainGuild { get; set; }
		/// <summary>
		/// Computed on every read. For a score battle with LimitGuestJoinStage of 3, if the user's
		/// guild entry lists ids a, b and c, a room with MasterId d gives true and a room with
		/// MasterId b gives false; with fewer than 3 ids it gives false.
		/// </summary>
		public bool IsLimitGuest
		{
			get {
				bool result = false;
				if (IsScoreBattle)
				{
					UserHeroesChallenge curSeason = SF.Get<HeroesChallengeService>().GetCurrentUserSeason();
					UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
					HeroesChallengeConfig config = SF.Get<MasterAppSettingService>().GetConfig<HeroesChallengeConfig>();
					if (curSeason != null && guild != null && config != null && curSeason.ResetBattleInfo.ListJoin != null && curSeason.ResetBattleInfo.ListJoin.Count > 0)
					{
						for (int i = 0; i < curSeason.ResetBattleInfo.ListJoin.Count; i++)
						{
							if (curSeason.ResetBattleInfo.ListJoin[i].Id == guild.GuildId && curSeason.ResetBattleInfo.ListJoin[i].ListIdData != null && curSeason.ResetBattleInfo.ListJoin[i].ListIdData.Count >= config.LimitGuestJoinStage)
							{
								if (!curSeason.ResetBattleInfo.ListJoin[i].ListIdData.Contains(showRoom.MasterId))
								{
									result = true;
									break;
								}
							}
						}
					}
				}
				return result;
			}
		}

		/// <summary>
		/// Recomputes RequireCondition, IsLockStage, LimitRank and the message fields for the given
		/// team; the constructor calls it once with its own team argument.
		/// </summary>
		public void ReloadCheckCondition(UserTeam currentTeam)
		{

			// RequireCondition is true when the room does not match the given team.
			RequireCondition = !MultiManager._Instance.IsMatchingRoom(showRoom, currentTeam);

			if (UserStage != null) {
				IsLockStage = SF.Get<MissionService>().IsLockStage(UserStage);
				// Under push mission v2, a stage in a non-normal area counts as locked while
				// mission MISSION_VER2_13 exists and is not done.
				if (!IsLockStage && VersionControl.IsApplyPushMissionV2 && area.AreaType != AreaTypeEnum.NORMAL)
				{
					UserMission mis = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_13);
					if (mis != null && mis.StatusType != MissionStatusTypeEnum.DONE) 
					{
						IsLockStage = true;
					}
				}
				// A locked stage shows as locked rather than as failing the room's condition.
				if (IsLockStage && RequireCondition)
				{
					RequireCondition = false;
				}
			} else {
				IsLockStage = false;
			}

			// LimitRank and LimitRankText are set only here; if the room fails its condition, the
			// stage is locked or has no user stage, LimitRank keeps its earlier value, which the
			// first constructor sets to false.
			if (UserStage != null && !RequireCondition && !IsLockStage) {
				LimitRank = UserStage.IsLimitRank;
				// The text is built from the stage's required user rank.
				LimitRankText = String.Format (GameDefine.LIMIT_RANK_TEXT, UserStage.MasterStage.LimitUserRank);
			}

			IsShowDifficultText = _isShowDifficultText;
			CheckBlink ();

			// The grey tag marks the message when the room is locked, fails its condition or is
			// rank-limited; otherwise the message has no prefix.
			string tagColor = string.Empty;

			if (IsLockStage || RequireCondition || LimitRank) {
				tagColor = "<#B2B2B2FF>";
			}

			if (string.IsNullOrEmpty (showRoom.Message)){
				ShowMessage = false;
				ShortMessage = string.Empty;
				LongMessage = string.Empty;
			} else {
				ShowMessage = true;
				// The length check ignores the tag: a 9-character message goes to LongMessage, an
				// 8-character one to ShortMessage, and the other field is emptied.
				if (showRoom.Message.Length > 8) {
					ShortMessage = string.Empty;
					LongMessage = tagColor + showRoom.Message;
				} else {
					LongMessage = string.Empty;
					ShortMessage = tagColor + showRoom.Message;
				}
			}
		}

		/// <summary>
		/// Does nothing unless both the master area and the user's area exist. A score battle user
		/// without a guild sees the kick message, and BackToScoreBattle runs as its callback.
		/// </summary>
		public void OnRecommendCharClick()
		{
			if(area != null)
			{
				UserArea userArea = SF.Get<AreaService>().FindById(area.Id);
				if(userArea != null)
				{
					if (IsScoreBattle)
					{
						UserGuild myGuild = SF.Get<GuildService>().GetMyGuildInData();
						if (myGuild == null)
						{
							SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_MESSAGE_HEROES_CHALLENGE, DialogContext.CreateCallBacks(BackToScoreBattle), new object[] { " ", GameDefine.HEROES_CHALLENGE_KICK_GUILD });
						}
						else
						{
							SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RECOMMEND_MONSTER_GSB, null, new object[] { userArea });
						}
					}
					else
					{
						SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_RECOMMEND_MONSTER, DialogContext.CreateCallBacks (OnSwitchEditTeam, OnSwitchGacha), new object[] { userArea });
					}
				}
			}
		}

		/// <summary>
		/// Copies the private flags fixed by the constructor into their public properties;
		/// IsShowBlinkObject is true when the method returns.
		/// </summary>
		public void CheckBlink()
		{
			IsShowBlinkObject = false;

			IsShowDifficultText = _isShowDifficultText;
			IsShowOverLimit = _isShowOverLimit;

			IsShowBlinkObject = true;
		}

		public void OnSwitchEditTeam(params object[] args) 
		{
			SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_EDIT_TEAM_MONSTER);
		}

		public void OnSwitchGacha(params object[] args) 
		{
			SceneManager.Instance.SwitchStateWithRef (ContextEnum.SCENE_GACHA);
		}

		/// <summary>
		/// Routes the user after the kick message: with no guild to the no-guild scene, with a
		/// guild but no current season to the guild top, otherwise back to the previous state.
		/// </summary>
		public void BackToScoreBattle(object[] args)
		{
			MasterHeroesChallenge season = SF.Get<HeroesChallengeService>().GetCurrentSeason();
			UserGuild modelGuild = SF.Get<GuildService>().GetMyGuildInData();

			if (modelGuild == null)
			{
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_NONE_GUILD);
			}
			else if (season == null)
			{
				SceneManager.Instance.SwitchState(ContextEnum.SCENE_GUILD_TOP);
			}
			else
			{
				SceneManager.Instance.SwitchBackState();
			}
		}
	}
}
