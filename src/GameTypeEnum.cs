/// <summary>
/// Declares the integer-backed enumerations shared across the game, plus one delegate type; nothing
/// here runs, so their behaviour lies in the numbers the members take. A member without an
/// initializer gets the previous member's value plus one, starting at 0. Unless an initializer says
/// otherwise, the first member listed is also the value an unset field of that type holds. A few
/// enums set explicit values out of order, skip a number or give two names one value. Several reuse
/// a member name with a different number in another enum, so converting between enums through an
/// int does not keep the name.
/// </summary>
[System.Serializable]
public enum MonsterItemType : int
{
	/// <summary>
	/// None is 0, and implicit numbering then runs HpRecovery 1 through ParameterChangeDef 15;
	/// inserting a member above any of them renumbers the rest, so integers already saved for later
	/// members would then name different ones.
	/// </summary>
	None,
	HpRecovery,
	RemoveBadStatus,
	GoldUp,
	ExpUp,
	SkillDamageUpClass,
	SkillDamageUpAttr,
	ParameterUpClass,
	ParameterUpAttr,
	MonsterItemTypeNoIcon,
	ParameterChange,
	ClassRelief,
	AttributeRelief,
	ChangeSkillDame,
	ParameterChangeAtk,
	ParameterChangeDef
}
public enum MonsterPropertyEnum : int
{
	/// <summary>
	/// HP takes 0, so ATK and DEF here are 1 and 2, the same numbers ATK and DEF carry in
	/// ParameterTypeEnum, where 0 is NONE instead of HP and the fourth member is SPD rather than
	/// SPEED.
	/// </summary>
	HP,
	ATK,
	DEF,
	SPEED
}
public enum MonsterSourceTypeEnum : int
{
	NONE,
	RARE_GACHA,
	FRIEND_GACHA,
	NORMAL_QUEST,
	EVENT_QUEST,
	MATERIAL_QUEST,
	MONPASS
}
public enum MonsterType : int
{
	NORMAL,
	GOLD,
	EXP,
	MATERIAL_FUSION
}
public enum MonsterTypeEnum : int
{
	NONE,
	MONSTER_ONE,
	MONSTER_TWO
}
public enum MultiRoleTypeEnum : int
{
	/// <summary>
	/// ALL is 0 here, so HOST is 1 and GUEST 2, while in MultiRole HOST is 0 and GUEST 1; casting
	/// an int from one of these enums to the other shifts the role by one.
	/// </summary>
	ALL,
	HOST,
	GUEST,
}
public enum MultiRole : int
{
	HOST,
	GUEST,
}
public enum MultiType : int
{
	EVERYONE,
	QRCODE,
	LINE
}
public enum OpenScene : int
{
	NONE,
	GACHA,
	NEWS
}
public enum OpenningStep : int
{
	OPENING_STEP_TRANSITION_SHOW,
	OPENING_STEP_FADE_IN,
	OPENING_STEP_SHOW,
	OPENING_STEP_FADE_OUT,
	OPENING_STEP_TRANSITION_HIDE,
}
public enum PackageType : int
{
	GACHA,
	DIAMOND
}
public enum PageType : int
{
	PAGE_1,
	PAGE_2,
	GUILD,
	ALL
}
public enum ParamaterTypeEnum : int
{
	NONE,
	ATTRIBUTE_ENEMY,
	ATTRIBUTE_ALLY,
	CLASS_ENEMY,
	CLASS_ALLY,
	MONSTER_ENEMY,
	MONSTER_ALLY,
	TURN,
	HP_UNDER,
	HP_OVER,
	STATE,
	ATTACK_BY_STATE,
	DEAD,
	USE_SKILL,
	CLASS_ATTACK_DAMAGE,
	USE_SKILL_ATTRIBUTE,
	DAMAGED_BY_SKILL,
	DAMAGED_BY_ATTRIBUTE,
	DAMAGED_BY_CLASS,
	DAMAGED_BY_MONSTER,
	ATTACK_CLASS,
	ATTACK_ATTRIBUTE,
	START_WAVE,
	KILL_ENEMY
}
public enum ParameterTypeEnum : int
{
	NONE,
	ATK,
	DEF,
	SPD
}
public enum PassBonusBuyStatus : int
{
	NONE,
	AVAILABLE,
	NOT_ANY_BUY,
	CURRENT_NOT_BUY
}
public enum PassiveEffectTypeEnum : int
{
	NONE,
	ATTRIBUTE_RELIEF,
	CLASS_RELIEF,
	MONSTER_RELIEF,
	STATE_TOLERANCE,
	CHANGE_PARAMETER,
	CHANGE_RANK_PARAMETER,
	CHANGE_SKILL_DAMAGE,
	CHANGE_CRITICAL,
	DISABLE_CRITICAL,
	ADD_STATE,
	QUEST_REWARD_UP,
	LIMIT_PARAMETER_RANK,
	ADD_STATE_ALWAYS,
	ADD_STATE_COUNTER,
	LAST_CHANGE_PARAMETER,
	LAST_CHANGE_RANK_PARAMETER,
	HP_DECREASE,
	HP_REGENERATING,
	HP_RECOVERY,
}
public enum PassiveRewardTypeEnum : int
{
	NONE,
	GOLD,
	EXP,
	MONSTER_EXP,
}
public enum PersonalityTypeEnum :int
{
	NONE,
	CAREFREE,
	RECKLESSNESS,
	STUBBORNNESS,
	AWATENVOU,
	BRAVERY,
	GENTLE,
	SLY,
	CALM,
	IMPATIENT,
	TIMIDITY,
	OBEDIENT
}
public enum PointTypeEnum : int
{
	NONE,
	SLEEP,
	AWAKE
}
public enum PoolConditionType : int
{
	NONE,
	BOTTOM_TO_TOP,
	TOP_TO_BOTTOM
}
public enum PriceTypeEnum : int
{
	GOLD,
	DIAMOND,
	ARENA_MEDAL,
	HEROES_CHALLENGE_MEDAL,
}
public enum PvPRoomAction : int
{
	NONE,
	SELECT_MODE,
	CREATE_ROOM,
	AUTO_CREATE_ROOM,
	JOIN_ROOM,
	JOIN_ROOM_PRIVATE,
	UPDATE_MAXPLAYER,
}
public enum PvPRoomSate : int
{
	PRIVATE,
	PUBLIC,
	SELECT_MONSTER
}
public enum PvPType : int
{
	ONE_VS_ONE,
	TWO_VS_TWO,
	THREE_VS_THREE,
	ONE_VS_THREE,
	ALL
}
public enum PvpModeType : int
{
	ALL,
	EVRARIO,
	ARENA
}
public enum QuestStatusTypeEnum : int
{
	/// <summary>
	/// COMPLETED is 0, so an unset field of this type reads as completed, not as NEW.
	/// </summary>
	COMPLETED,
	NEW,
	VIEWED
}
public enum RankTypeEnum : int
{
	RANK_1,
	RANK_2,
	RANK_3,
	RANK_4
}
public enum RankingStatus : int
{
	NONE,
	UP,
	DOWN
}
public enum RankingTabEnum : int
{
	GUILD,
	PERSONAL_GLOBAL,
	PERSONAL_IN_GUILD
}
public enum RarityTypeEnum : int
{
	NONE,
	/// <summary>
	/// ONE through SIX equal 1 through 6, so a rarity number casts directly: (RarityTypeEnum)3 is
	/// THREE, and 0 falls to NONE.
	/// </summary>
	ONE,
	TWO,
	THREE,
	FOUR,
	FIVE,
	SIX
}
public enum RecoveryTypeEnum : int
{
	PERCENT,
	FIXED
}
public enum RefContextPositon : int
{
	FORWARD,
	BACK
}
public enum RentalSessionStatus : int
{
	INIT,
	WAITING_ACCEPT,
	ACCEPT,
	CANCEL
}
public enum RentalStatusTypeEnum : int
{
	NONE,
	RENTAL,
	BE_RENTAL
}
public enum RentalTransisionStatus : int
{
	Init,
	Fail,
	Success
}
public enum ResetTypeEnum : int
{
	RANK_ALL,
	RANK_GREATER_THAN_0,
	RANK_LESS_THAN_0
}
public enum ResourceSubTypeEnum : int
{
	NONE,
	UNDEFINED,
	MONSTER,
	MONSTER_ICON,
	TEAM_MENU_ICON,
	ENEMY,
	CARD_CLASS,
	SKILL,
	STATE,
	GACHA,
	CONVERSATION,
	ACTOR,
	PLAYLIST,
	ZONE,
	LOCAL_NEWS,
	EMOTION,
	BANNER,
	STATE_EFFECT,
	SKILL_EFFECT,
	FULL,
	DEPENDENCY
}
public enum ResourceType : int
{
	BGM,
	SFX,
}
public enum ResourceTypeEnum : int
{
	NONE,
	IMAGE,
	MP3,
	MP4,
	ASSET_BUNDLE
}
public enum RestrictionTypeEnum : int
{
	NONE,
	ACTTACK_AN_ENENMY,
	ATTACK_ANYONE,
	ATTACK_AN_ALLY,
	CANNOT_ATTACK,
	CANNOT_USE_SKILL,
	CANNOT_MOVE
}
public enum ResultTypeEnum : int
{
	/// <summary>
	/// ALL takes 0 and NONE the last value, 7, so an unset ResultTypeEnum field reads as ALL, not
	/// NONE.
	/// </summary>
	ALL,
	WIN,
	LOSE,
	DRAW,
	GIVE_UP,
	DISCONNECT,
	TIME_OUT,
	NONE
}
public enum RewardTypeEnum : int
{
	NONE,
	/// <summary>
	/// GOLD is set to 13 while DIAMOND restarts the count at 1, so MONSTER is 2 and JEWEL 3; values
	/// follow these initializers, not the order of the list.
	/// </summary>
	GOLD = 13,
	DIAMOND = 1,
	MONSTER,
	JEWEL,
	MATERIAL = 5,
	TICKET = 6,
	/// <summary>
	/// From TICKET = 6 the implicit count runs WAI_WAI_POINT 7 up to STAMP 12, which leaves 13 free
	/// for GOLD without a clash.
	/// </summary>
	WAI_WAI_POINT,
	BATTLE_POINT,
	FRIEND_POINT,
	RARE_MEDAL,
	SHOUGO,
	STAMP,
	/// <summary>
	/// ARENA_MEDAL fills 4 and ARENA_BOOST_ITEM restarts at 15, so STAMINA through MONSTER_TICKET
	/// are 16 to 20; no member has the value 14, so casting 14 gives an unnamed value, and
	/// Enum.GetValues lists these members in numeric order, not in this declaration order.
	/// </summary>
	ARENA_MEDAL = 4,
	ARENA_BOOST_ITEM = 15,
	STAMINA,
	HEROES_CHALLENGE_MEDAL,
	HEROES_CHALLENGE_RESET_MEDICINE,
	GACHA_TICKET,
	MONSTER_TICKET,
}
public enum RoleManager : int
{
	MASTER,
	SUBMASTER,
	MEMBER_HAVE_ACCEPT,
	MEMBER,
}
public enum RouletteItemConditionType : int
{
	RANDOM,
	FROM_TURN,
	DAMAGE_UNIT,
	DAMAGE_AOE,
	BAD_STATUS,
	TEAM_HP_UNDER,
	TEAM_MONSTER_DIE,
}
public enum RuleType : int
{
	DEFAULT,
	HIGHEST_ENDURANCE,
	LOWEST_ENDURANCE,
	HIGHEST_DAMAGE,
	IN_STATUS
}
/// <summary>
/// Any void method taking a ContextEnum and then a BaseContext.ContextStatus, in that order, can be
/// assigned to this delegate type, and several such methods can be combined into one multicast
/// instance that calls each in turn.
/// </summary>
public delegate void SceneContextChange(ContextEnum sceneContext, BaseContext.ContextStatus contextStatus);
public enum SceneDefine : int
{
	HOME,
	MYPAGE,
	HOMESFX
}
public enum SceneLinkType : int
{
	NONE,
	NORMAL_QUEST_SINGLE,
	EVOLUTION,
	FUSION,
	SKILL_BOX,
	GACHA,
	AREA,
	EVENT_AREA
}
public enum SceneTypeEnum : int
{
	NONE,
	MY_PAGE,
	ENTER_BATTLE,
	STRENGTHEN,
	EVOLUTION,
	PLAY_GACHA,
	MONSTER_RENTAL,
	MONSTER_REBIRTH,
	MONSTER_SELL,
	EXCHANGE_ITEM,
	MENU_MONSTER,
	INVITE_FRIEND,
	EXCHANGE_RARE_MEDAL,
	AREA_EVENT_LIST,
	HOME,
	GACHA,
	PVP_RESULT,
}
public enum ScheduleTypeEnum : int
{
	NONE,
	DATE_RANGE,
	DATE_OF_WEEK,
	BY_GROUP,
}
public enum ScopeTypeEnum : int
{
	NONE,
	ONE_ENEMY,
	ALL_ENEMIES,
	ONE_ALLY,
	ALL_ALLIES,
	SELF,
	ALL
}
public enum SerialCodeTypeEnum : int
{
	ONECODE_ONEUSER,
	ONECODE_ALLUSER,
	FORMULA,
	ONE_TO_ONE
}
public enum ServerDataActionType : int
{
	/// <summary>
	/// DELETE is 0 and NONE is 4, so a default or zero-initialised value of this type means DELETE
	/// rather than NONE.
	/// </summary>
	DELETE,
	UPDATE,
	INSERT,
	OVERWRITE,
	NONE,
	SYNC_ONLY,
}
public enum ServerDataType : int
{
	USER_GIFT,
	FRIEND,
	REQUEST_FRIEND,
	RESPONSE_FRIEND,
	RELEASE_RENTAL,
	FIRST_REWARD_RENTAL,
	RELEASE_RENTAL_CLIENT,
	CHANGE_NICKNAME,
	USER_TEST_CHANGE_DATA,
	INCREASE_INVITE_FRIEND,
	UPDATE_GOOD_JOB,
	FORCE_BACKUP_DATA,
	GACHI_REWARD,
	EXPIRE_COIN,
	ROLLBACK_EXPIRE_COIN,
	ARENA_REWARD,
	CLEAR_EXCEPTION_BUY_COIN,
	CLEAR_ALL_EXCEPTION_BUY_COIN,
	USER_GUILD_MISSION,
	GUILD_ACCEPT,
	LEFT_AUTO_LOGIN,
	LEFT_AUTO_RANK,
	HERO_CHALLENGE_REWARD,
	SERVER_COMMAND,
	ARENA_OFFLINE_REWARD,
}
public enum ShopActionType : int
{
	BUY,
	SHOW,
	NOTIFY_EXPIRED,
	RECEIVE_REWARD,
}
public enum ShowIntroduceType : int
{
	DayNorman,
	Day30,
}
public enum ShowRankingTypeEnum : int
{
	TOP,
	NEAR_ME,
}
public enum SkillAliasTypeEnum : int
{
	ATTACK,
	BAD_STATE,
	RECOVERY,
	RECOVERY_BAD_STATE,
	BUFF,
	DEBUFF,
	MISS
}
public enum SkillEffectTypeEnum : int
{
	NONE,
	ADD_STATE,
	REMOVE_STATE,
	ADD_BUFF,
	ADD_DEBUFF,
	REMOVE_BUFF,
	REMOVE_DEBUFF,
	RESTRICT_STATE
}
public enum SkillTypeEnum : int
{
	NONE,
	ACTIVE,
	SPECIAL
}
public enum SocialTypeEnum : int
{
	NONE,
	FACEBOOK,
	TWITTER,
	ALL
}
public enum SortCollectionTypeEnum : int
{
	NORMAL,
	COMPLETE,
	TYPE
}
public enum SortGuild : int
{
	LastLogin,
	CheckIn,
	Join,
	Rank,
	Class,
	GooJob,
}
public enum SortStampType : int
{
	NONE,
	LAST_RECEIVE,
	ALPHABET_JP
}
public enum SoundName : int
{
	ITEM_SELECT,
	BACK
}
public enum SoundTypeEnum : int
{
	NONE,
	ROULETTE_START,			//ルーレットスタート
	ROULETTE_STOP,			//ルーレットストップ
	COOP_MODE,				//各人の判断でプレイ
	FEVER_TAP,				//タップ時
	MONSTER_SPECIAL_SKILL,
	SPECIAL_SKILL_TAP,		//スペシャルスキルタップ時
	ENEMY_SPECIAL_SKILL,	//敵スペシャル発動時
	SKILL_CUT_IN,			//スキルカットイン
	DEVICE_ON,				//スロットマシン台座降下
	DEVICE_OFF,				//スロットマシン台座上昇
	STAMP_APPEAR,			//スタンプ登場
	BOSS_APPEAR,			//ボス登場
	STAGE_CLEAR,			//ステージクリア
	PLAYER_RANK_UP,			//プレイヤーランク上昇
	WAVE_MOVEMENT,			//移動WAVE
	ENEMY_APPEAR,			//敵キャラクター登場
	ENEMY_DIE,				//敵キャラクター死亡
	BOSS_DIE,				//ボス死亡
	DROP,					//ドロップ
	SPECIAL_SKILL_GAUGE_INCREASE,//スペシャルスキルゲージ増加
	SPECIAL_SKILL_GAUGE_FULL,	//スペシャルスキルゲージ最大
	SPECIAL_SKILL_BAIRITSUKAKUTEI,	//スペシャルスキル 倍率確定
	SPECIAL_SKILL_DAMAGEHALF,//スペシャルスキル ダメージ半減
	STATUS_MAHI,			//状態変化 痺れ
	STATUS_ICE,				//状態変化 凍傷
	STATUS_SLEEP,			//状態変化 睡眠
	STATUS_POISON,			//状態変化 毒
	STATUS_SLIP,			//状態変化 ツルツル
	STATUS_YAKEDO,			//状態変化 やけど
	ROULETTE_SKILL,			//ルーレット スキル
	SPEC_SKILL,				//スペシャルスキル
	INVOKE_CRITICAL,		//攻撃時クリティカル
	BE_CRITICAL,			//攻撃を受けてクリティカ
	SKILL_EFFECT,			//発動効果
	ROULETTE_HEART_ITEM,	// 右矢印 豪速球
	ROULETTE_CAPSULE_ITEM,	// 左矢印 ビクビクポーチ
	FOOTER_BUTTON,
	SELECT_BUTTON,
	CANCEL_BUTTON,
	GACHA_ANIME,
	STRENGTHEN_ANIME,
	EVO_ANIME,
	FUSION_ANIME,
	GET_NEW_MONSTER,
	MONSTER_LEVEL_UP,
	ATTACH_SKILL,
	SELL_SKILL,
	ARENA_BATTLE_WIN,
	ARENA_BATTLE_LOSE,
	ARENA_BATTLE_LOSE_2,
	ARENA_BATTLE_DRAW,
	ARENA_BATTLE_DRAW_2,
	ARENA_BATTLE_GIVE_UP,
	ARENA_BATTLE_GIVE_UP_2,
	ARENA_BATTLE_START,
	ARENA_BATTLE_END,
	ARENA_BATTLE_START_ANIM,
	ARENA_BATTLE_WIN_299,
	ARENA_BATTLE_WIN_302,
	ARENA_BATTLE_WIN_303,
	ARENA_BATTLE_WIN_300,
	ARENA_BATTLE_LOADING_VS,
	ARENA_TRAINING_FIRST_APPEAR,
	ARENA_TRAINING_ANIM_TUTORIAL_A_SOUND_EFFECT,
	ARENA_TRAINING_FINISH,
	ARENA_TRAINING_FIRST_APPEAR_CHALLENGE_MISSION,
	ARENA_TRAINING_ARROW_CLICK,
	ARENA_TRAINING_CHARLESS_SLIDE_OUT,
	SHOW_GACHA_BG,
	PULL_TRIGGER_GACHA_FRIEND,
	SHOW_EFF_BG_GACHA_FRIEND,
	SHOW_ITEM_GACHA_FRIEND,
	PULL_TRIGGER_GACHA_MONSTER,
	SHOW_EFF_BG_GACHA_SKILL1,
	SHOW_EFF_BG_GACHA_SKILL10,
	SHOW_TITLE_GACHA_RARE,
	SHOW_EFF_BG_GACHA_SKILL_RARE,
	SHOW_EFF_BG_GACHA_MONSTER1,
	SHOW_EFF_BG_GACHA_MONSTER10,
	SHOW_EFF_BG_GACHA_MONSTER_RARE,
	LEVER_ROTATE,
	MONSTERDRIVEREVO_SE_AWAKEANIMATION_MAIN,
	MONSTERDRIVEREVO_SE_AWAKEANIMATION_REDPOINT,
	FIRST_TIME_GACHI,
	RESET_RANK_GACHI,
	GACHI_RESULT,
	START_ARENA,
	START_GACHI_EVENT,
	GACHI_RESULT_ANIM,
	NEW_MONSTER_QUEST,
	MONSTERDRIVEREVO_SE_TAKARABAKO_OPEN_DEMO1,
	MONSTERDRIVEREVO_SE_TAKARABAKO_SHUTSUGEN_DEMO5,
	MONSTERDRIVEREVO_SE_MONSTERCOMPLETE_DEMO1,
	MONSTERDRIVEREVO_SE_MONSTERFULLCOMPLETE_DEMO1,
	MONSTERDRIVEREVO_SE_HEROSCHALLENGE_START_DEMO1,
}
public enum SourceTypeEnum : int
{
	NONE,
	LOGIN_BONUS,
	LOGIN_STAMP,
	INVITE_FRIEND,
	ACCEPT_FRIEND,
	MAGAZINE_REWARD,
	GACHA,
	OPERATION,
	MISSION,
	ADMIN_SEND_GIFT,
	SERIAL_CODE,
	QUESTIONNAIRE,
	FIRST_CLEAR_AREA,
	FIRST_CLEAR_STAGE,
	NO_CONTINUE_STAGE,
	SINGLE_STAGE,
	FIRST_MEET_MULTI,
	FIRST_HOST_MULTI,
	FIRST_PLAY_MULTI,
	CLEAR_STAGE,
	SHOP_BONUS,
	FRIEND_HELPER,
	BE_INVITE_FRIEND,
	FRIST_REWARD_RENTAL,
	RENTAL,
	GACHI_REWARD,
	PASS_BONUS,
	PASS_BONUS_TYPE_TWO_SINGLE,
	PASS_BONUS_TYPE_TWO_DOUBLE,
	PASS_BONUS_BUY_CONTINUE_SINGLE,
	PASS_BONUS_BUY_CONTINUE_DOUBLE,
	ARENA_REWARD,
	ARENA_MVP_WIN_TIMES,
	ARENA_MVP_BATTLE_TIMES,
	ARENA_MVP_MAX_DAMAGE,
	ARENA_REMOVE_BOOST_ITEM,
	GUILD_CHECKIN,
	CHALLENGE_MISSION,
	GROUP_CHALLENGE_MISSION,
	CLEAR_OLD_PUSH_MISSION,
	CLEAR_WAIWAIPOINT,
	HERO_CHALLENGE_GUILD_RANKING,
	HERO_CHALLENGE_PERSONAL_RANKING,
	HERO_CHALLENGE_SCORE_REWARD,
	GROWTH_PACK,
	GACHA_STEPUP_REWARD_BONUS,
	GACHA_TICKET,
	CRM_EVENT,
	MONSTER_TICKET,
}
public enum SpecSkillTypeEnum : int
{
	TYPE1,
	TYPE2
}
public enum SpecialActionEnum : int
{
	NONE,		//１−１でやってるチュートリアルのタップを表示させ続ける
	TAP,		//タップ
	TAP_EXACTLY,//タップ（触ってる感じがしない　許してくれる範囲がせまい　ちゃんと触ってる感じがある）
	SPIRAL,		//スペシャルスキル
	SWIPE_EXACTLY,	//スワイプ（ちゃんと触ってる感じがある）
	TIMING_TAP,	//レベルアップ、ルーレットリーチ
}
public enum SpecialRewardType : int
{
	GOLD,
	SILVER,
	BRONZE,
	RAINBOW
}
public enum StageEnum : int
{
	/// <summary>
	/// STAGE_1_3 here is 2 and STAGE_2_4 is 6, while the members of the same names in
	/// StageTutorialEnum are 25 and 26, so converting between the two enums through the integer
	/// picks a different member than the name suggests.
	/// </summary>
	STAGE_1_1,
	STAGE_1_2,
	STAGE_1_3,
	STAGE_2_1,
	STAGE_2_2,
	STAGE_2_3,
	STAGE_2_4,
}
public enum StageTutorialEnum : int
{
	SKILL_INFO,
	SPECIAL_SKILL,
	AUTO,
	MONSTER_ATTRIBUTE,	//モンスターの属性
	TARGET_ENEMY,
	ITEM_HEART,
	ITEM_CLOCK,
	FEVER,
	BAD_POISONED,
	BAD_PARALYSED,
	BAD_FREEZED,
	BAD_SLEEP,
	BAD_BURNED,
	BAD_DARKNESS,
	BAD_CHAOTIC,
	BAD_SLIP,
	BAD_MERO_MERO,
	ROULETTE_LEFT_RIGHT,
	ENEMY_SPECIAL_SKILL,
	ATTRIBUTE_FIRE,
	ATTRIBUTE_TREE,
	ATTRIBUTE_LIGHT,
	ATTRIBUTE_DARK,
	MATERIAL,
	ALARM,
	STAGE_1_3,
	STAGE_2_4,
}
public enum StageTypeEnum : int
{
	NONE,
	ALL,
	SEQUENCE,
}
public enum StatusTypeEnum : int
{
	NONE,
	/// <summary>
	/// POISONED through MERO_MERO are 1 to 9, in the same order as StageTutorialEnum's BAD_POISONED
	/// through BAD_MERO_MERO, which are 8 to 16.
	/// </summary>
	POISONED,
	PARALYSED,
	FREEZED,
	SLEEP,
	BURNED,
	DARKNESS,
	CHAOTIC,
	SLIP,
	MERO_MERO,
	HASTE,
	SEALED
}
/// <summary>
/// Declared internal, so unlike the other enums here it is visible only inside its own assembly.
/// </summary>
internal enum StorageContent : int
{
	Raw,
	String
}
public enum StorageTypeEnum : int
{
	Normal,
	LocalOnly,
	CacheOnly,
	SyncOnly
}
public enum StrengthenTypeEnum : int
{
	NONE,
	BIG_SUCCESS,
	GREAT_SUCCESS
}
public enum SubTypeEnum : int
{
	NONE,
	MAIN,
	SUB
}
public enum SyncDataSteypType : int
{
	NONE,
	CHECK_DATA,
	DOWNLOAD_USER_DATA,
	DOWNLOAD_MASTER_DATA,
	DOWNLOAD_RESOURCE,
	GET_SERVER_DATA,
}
public enum SyncUserDataStatusType : int
{
	Error,
	Pending,
	OK,
}
public enum TargetConditionTypeEnum : int
{
	NONE,
	TEAM,
	OPPONENT,
	SELF
}
public enum TargetTypeEnum : int
{
	NONE,
	CARD,
	ENEMY,
	USER
}
public enum TimeTypeEnum : int
{
	NONE,
	CURRENT,
	NEXT,
}
public enum TipTypeEnum : int
{
	WIN,
	LOSE,
	AFTER_TUTORIAL,
	AFTER_TUTORIAL_IMAGE,
	DOWNLOAD_PAGE,
	SINGLE,
	PVP,
	MULTI,
}
public enum TrainingArenaStageEnum : int
{
	NONE,
	/// <summary>
	/// The = 1 matches the value this member would get anyway; the stages run NONE 0 to COMPLETED
	/// 6, and SELECTION_MATCHING, RANDOM_MATCHING and COMPLETED here are 2, 4 and 6, whereas in
	/// TrainingArenaTutorialStageEnum the same names are 6, 10 and 13.
	/// </summary>
	TRAINING_TUTORIAL_A = 1,
	SELECTION_MATCHING,
	TRAINING_TUTORIAL_B,
	RANDOM_MATCHING,
	TRAINING_TUTORIAL_C,
	COMPLETED
}
public enum TrainingArenaTutorialStageEnum : int
{
	/// <summary>
	/// After NONE the implicit values run TRAINING_TUTORIAL_A_STEP_1 as 1 up to COMPLETED as 13,
	/// with A_STEP_3_1 taking 4 and so pushing A_STEP_4 to 5.
	/// </summary>
	NONE = 0,
	TRAINING_TUTORIAL_A_STEP_1,
	TRAINING_TUTORIAL_A_STEP_2,
	TRAINING_TUTORIAL_A_STEP_3,
	TRAINING_TUTORIAL_A_STEP_3_1,
	TRAINING_TUTORIAL_A_STEP_4,
	SELECTION_MATCHING,
	TRAINING_TUTORIAL_B,
	TRAINING_TUTORIAL_B_STEP_2,
	TRAINING_TUTORIAL_B_STEP_3,
	RANDOM_MATCHING,
	RANDOM_MATCHING_STEP2,
	TRAINING_TUTORIAL_C,
	COMPLETED,
	/// <summary>
	/// Step 5 of tutorial A ends the hand-picked (selection) matches: below it the player chooses
	/// the enemy, from it on matching is automatic, and tutorial B is the first step there. Each
	/// tutorial's first step is the tutorial itself (B, B_STEP_2...), so C_STEP_1 is C. The arena
	/// proper (counted in points, not wins) starts once training is completed.
	/// </summary>
	TRAINING_TUTORIAL_A_STEP_5 = TRAINING_TUTORIAL_B,
	/// <summary>
	/// These three lines add aliases, not new values: A_STEP_5 is 7 like TRAINING_TUTORIAL_B,
	/// C_STEP_1 is 12 like TRAINING_TUTORIAL_C and ARENA_RECOVERY1 is 13 like COMPLETED, so
	/// equality and ordering treat each pair as one stage and ToString on such a value may return
	/// either name.
	/// </summary>
	TRAINING_TUTORIAL_C_STEP_1 = TRAINING_TUTORIAL_C,
	ARENA_RECOVERY1 = COMPLETED
}
public enum TransitionType : int
{
	MoveLeft,
	MoveRight,
	MoveUp,
	MoveDown,
	FadeIn,
	FadeOut,
}
public enum TutoActiveContext : int
{
	BATTLE,
	MY_PAGE,
}
public enum TutorialFinishStep
{
	/// <summary>
	/// Numbering starts at 1 and runs to END at 10 with no gaps, so 0, the default of an unset
	/// field, matches no member; GACHA, for example, is 6.
	/// </summary>
	NONE = 1,
	TITLE_SCREEN = 2,
	WAVE_1 = 3,
	WAVE_2 = 4,
	BATTLE = 5,
	GACHA = 6,
	GACHA_ANIM = 7,
	MINI_GAME = 8,
	NICK_NAME = 9,
	END = 10,
}
public enum TutoStep
{
	/// <summary>
	/// No explicit values, so NONE is 0 and GACHA 4; unlike TutorialFinishStep, the default here is
	/// a named member.
	/// </summary>
	NONE,
	WAVE_1,
	WAVE_2,
	WAVE_3,
	GACHA,
}
public enum TimeStatus : int
{
  /// <summary>
  /// None is 0, the default, followed by NtpDone 1 and CheckDone 2 in declaration order.
  /// </summary>
  None,
  NtpDone,
  CheckDone,
}
