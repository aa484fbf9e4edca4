/*
 * Gives each screen, dialog and header module a fixed integer and, through the
 * DescriptionAttribute from System.ComponentModel, the asset name that shows it. The enum holds no
 * logic. The integer is what gets stored or compared, and the attribute text is what gets loaded,
 * and an attribute can only be read at run time through reflection. The values run from 0 to 497
 * with no gaps or repeats, and every entry except NONE carries exactly one Description. The
 * attribute text is a compile-time constant, so renaming an asset means editing the matching
 * string here too.
 */
using System.ComponentModel;

/// <summary>
/// Each entry names one screen, dialog or header module. Its Description attribute holds the name
/// of the prefab or scene loaded to show it, so navigation code can open a screen by entry instead
/// of by string. Every value is set explicitly. Inserting, removing or reordering entries therefore
/// leaves the other numbers unchanged. A new entry should take the next free number, which after
/// the last entry here is 498. Keep both the number and the Description of an existing entry,
/// because code that stores or compares the number, or loads by the name, relies on them.
/// </summary>
public enum ContextEnum
{
	/// <summary>
	/// The only entry with no Description, and the value that default(ContextEnum) produces, so an
	/// enum field that is never assigned holds NONE. Reading the DescriptionAttribute of NONE
	/// through reflection finds no attribute and yields null. The same happens for any integer cast
	/// to ContextEnum that matches no entry, such as (ContextEnum)498. Code that turns an entry
	/// into an asset name has to handle that null before it loads anything.
	/// </summary>
	NONE = 0,
	/// <summary>
	/// ToString on an entry returns its identifier, here SCENE_MYPAGE, and not its Description,
	/// SceneMyPage. Code that needs the asset name has to read the attribute instead of formatting
	/// the value. Code that turns a saved string back into an entry with Enum.Parse has to store
	/// the identifier form, because the Description text does not parse.
	/// </summary>
	[Description("SceneMyPage")]
	SCENE_MYPAGE = 1,
	[Description("SceneMonsterBox")]
	SCENE_MONSTER_BOX = 2,
	[Description("SceneMedalExchange")]
	SCENE_MEDAL_EXCHANGE = 3,
	/// <summary>
	/// The asset name does not always mirror the identifier. SCENE_GACHA loads SceneGachaNew, and
	/// SCENE_NEWS further down loads SceneNewsNew. To find the asset behind an entry, search the
	/// project for the Description text rather than for a name built from the identifier.
	/// </summary>
	[Description("SceneGachaNew")]
	SCENE_GACHA = 4,
	[Description("SceneGachaResult")]
	SCENE_GACHA_RESULT = 5,
	[Description("SceneGachaResultAnimationNew")]
	SCENE_GACHA_RESULT_ANIMATION_NEW = 6,
	[Description("SceneGachaFriend")]
	SCENE_GACHA_FRIEND = 7,
	[Description("SceneGachaFriendAnimation")]
	SCENE_GACHA_FRIEND_ANIMATION = 8,
	[Description("SceneGachaFriendMessage")]
	SCENE_GACHA_FRIEND_MESSAGE = 9,
	[Description("SceneGachaRare")]
	SCENE_GACHA_RARE = 10,
	/// <summary>
	/// In this group the suffixes differ between identifier and asset.
	/// SCENE_GACHA_RARE_SINGLE_MESSAGE loads SceneGachaRareMessage, and SCENE_GACHA_RARE_10BATCH
	/// loads SceneGachaRareBatch10, with the number placed after the word. Copy the Description
	/// literally when adding a related entry.
	/// </summary>
	[Description("SceneGachaRareMessage")]
	SCENE_GACHA_RARE_SINGLE_MESSAGE = 11,
	[Description("SceneGachaRareBatch10")]
	SCENE_GACHA_RARE_10BATCH = 12,
	[Description("SceneGachaRareBatch10Message")]
	SCENE_GACHA_RARE_10BATCH_MESSAGE = 13,
	[Description("SceneGachaRareMonsterAnimation")]
	SCENE_GACHA_RARE_MONSTER_ANIMATION = 14,
	[Description("SceneShop")]
	SCENE_SHOP = 15,
	[Description("SceneFriendList")]
	SCENE_FRIEND = 16,
	[Description("ScenePresent")]
	SCENE_PRESENT = 17,
	[Description("SceneNewsNew")]
	SCENE_NEWS = 18,
	[Description("SceneMenu")]
	SCENE_MENU = 19,
	[Description("SceneMonsterDetail")]
	SCENE_MONSTER_DETAIL = 20,
	[Description("SceneEditTeamMonster")]
	SCENE_EDIT_TEAM_MONSTER = 21,
	[Description("SceneEditTeamMonsterConfirm")]
	SCENE_EDIT_TEAM_MONSTER_CONFIRM = 22,
	[Description("SceneEditTeamSelectMonster")]
	SCENE_EDIT_TEAM_SELECT_MONSTER = 23,
	[Description("SceneRebirth")]
	SCENE_REBIRTH = 24,
	[Description("SceneRebirthInfo")]
	SCENE_REBIRTH_INFO = 25,
	[Description("SceneLearnSkill")]
	SCENE_LEARN_SKILL = 26,
	/// <summary>
	/// Copy Description text exactly, including letter case. This entry uses SceneReBirthConfirm
	/// with a capital B, while its neighbours use Rebirth. A lookup that compares strings exactly
	/// would miss the asset if the text were retyped to match them.
	/// </summary>
	[Description("SceneReBirthConfirm")]
	SCENE_REBIRTH_CONFIRM = 27,
	[Description("SceneRebirthResult")]
	SCENE_REBIRTH_RESULT = 28,
	[Description("SceneFriendFullList")]
	SCENE_FRIEND_FULL_LIST = 29,
	[Description("SceneFriendInfo")]
	SCENE_FRIEND_INFO = 30,
	[Description("SceneMonsterMenu")]
	SCENE_MONSTER_MENU = 31,
	[Description("SceneStrengthen")]
	SCENE_STRENGTHEN = 32,
	[Description("SceneStrengthenInfo")]
	SCENE_STRENGTHEN_INFO = 33,
	[Description("SceneMission")]
	SCENE_MISSION = 34,
	[Description("SceneEvolution")]
	SCENE_EVOLUTION = 35,
	[Description("SceneMaterial")]
	SCENE_MATERIAL = 36,
	[Description("SceneSellMonster")]
	SCENE_SELL_MONSTER = 37,
	/// <summary>
	/// SCENE_MONSTER_BOX_MAIN loads SceneMonsterHolder, and SCENE_MONSTER_BOX above loads
	/// SceneMonsterBox. These are two entries with two distinct assets, so switching a caller from
	/// one to the other changes which prefab appears.
	/// </summary>
	[Description("SceneMonsterHolder")]
	SCENE_MONSTER_BOX_MAIN = 38,
	/// <summary>
	/// This is the first entry that is not a scene. The identifier prefixes SCENE_, DIALOG_ and
	/// MODULE_ usually agree with the Scene, Dialog and Module prefixes of the Description, but not
	/// always. DIALOG_MATERIAL_CONFIRM loads MaterialConfirmDialog, and MODULE_FOOTER loads
	/// ModuleMainMenu. The kind of an entry therefore cannot be derived safely from either string.
	/// </summary>
	[Description("ModuleHeader")]
	MODULE_HEADER = 39,
	[Description("DialogMessage")]
	DIALOG_MESSAGE = 40,
	[Description("DialogConfirm")]
	DIALOG_CONFIRM = 41,
	/// <summary>
	/// DIALOG_TEST loads DialogCustomTest, so the Description carries a word that the identifier
	/// lacks. Search by the Description when locating the asset.
	/// </summary>
	[Description("DialogCustomTest")]
	DIALOG_TEST = 42,
	[Description("DialogPendingFriend")]
	DIALOG_PENDING_FRIEND = 43,
	[Description("DialogStrengthenConfirm")]
	DIALOG_STRENGTHEN_CONFIRM = 44,
	[Description("DialogSellingConfirm")]
	DIALOG_SELLING_CONFIRM = 45,
	[Description("DialogSellingRareConfirm")]
	DIALOG_SELLING_RARE_CONFIRM = 46,
	[Description("DialogFullMonsterBox")]
	DIALOG_FULL_MONSTER_BOX = 47,
	[Description("DialogFullSkillBox")]
	DIALOG_FULL_SKILL_BOX = 48,
	[Description("SceneBuyDiamond")]
	SCENE_BUY_DIAMOND = 49,
	[Description("SceneOptionNotify")]
	SCENE_OPTION_NOTIFY = 50,
	[Description("SceneOptionsList")]
	SCENE_OPTION_MENU_LIST = 51,
	[Description("SceneOptionsSound")]
	SCENE_OPTION_SOUND = 52,
	[Description("SceneHomeMenu")]
	SCENE_HOME_MENU = 53,
	[Description("SceneConstruction")]
	SCENE_CONSTRUCTION = 54,
	[Description("DialogStrengthenRareMonster")]
	DIALOG_STRENGTHEN_RARE_MONSTER = 55,
	[Description("SceneInviteFriend")]
	SCENE_INVITE_FRIEND = 56,
	[Description("SceneSearchFriend")]
	SCENE_SEARCH_FRIEND = 57,
	[Description("ScenePendingList")]
	SCENE_PENDING_LIST = 58,
	[Description("SceneEvolutionAction")]
	SCENE_EVOLUTION_ACTION = 59,
	[Description("SceneSkillJewelBox")]
	SCENE_SKILL_JEWEL_BOX = 60,
	[Description("SceneSellSkillJewel")]
	SCENE_SELL_SKILL_JEWEL = 61,
	[Description("DialogSellingSkillRareConfirm")]
	DIALOG_SELLING_SKILL_RARE_CONFIRM = 62,
	[Description("SceneSkillJewelDetail")]
	SCENE_SKILL_JEWEL_DETAIL = 63,
	[Description("SceneMonsterHolderLearnSkill")]
	SCENE_MONSTER_HOLDER_LEARN_SKILL = 64,
	[Description("SceneSkillJewelBoxHolder")]
	SCENE_SKILL_JEWEL_BOX_HOLDER = 65,
	[Description("SceneStrengthenResult")]
	SCENE_STRENGTHEN_RESULT = 66,
	[Description("SceneAnimation")]
	SCENE_ANIMATION = 67,
	[Description("DialogSellingSkillConfirm")]
	DIALOG_SELLING_SKILL_CONFIRM = 68,
	[Description("SceneMonsterCollection")]
	SCENE_MONSTER_COLLECTION = 69,
	[Description("DialogExchangeMedalConfirm")]
	DIALOG_EXCHANGE_MEDAL_CONFIRM = 70,
	[Description("SceneHiddenDetails")]
	SCENE_HIDDEN_DETAILS = 71,
	[Description("SceneChangeNickName")]
	SCENE_CHANGE_NICK_NAME = 72,
	/// <summary>
	/// The kind word comes at the end of the asset name here, MaterialConfirmDialog, not at the
	/// start. A test such as StartsWith on the Description would class this dialog as something
	/// else.
	/// </summary>
	[Description("MaterialConfirmDialog")]
	DIALOG_MATERIAL_CONFIRM = 73,
	[Description("DialogNGMaterial")]
	DIALOG_MATERIAL_NG = 74,
	[Description("DialogExchangeMaterialDone")]
	DIALOG_MATERIAL_EXCHANGE_SUCCESS = 75,
	[Description("DialogEvolutionConfirm")]
	DIALOG_EVOLUTION_CONFIRM = 76,
	[Description("SceneMonsterRental")]
	SCENE_MONSTER_RENTAL = 77,
	[Description("SceneMonsterRentalConfirmGuest")]
	SCENE_MONSTER_RENTAL_CONFIRM_GUEST = 78,
	[Description("SceneMonsterRentalConfirmHost")]
	SCENE_MONSTER_RENTAL_CONFIRM_HOST = 79,
	[Description("SceneMonsterRentalGuestInfo")]
	SCENE_MONSTER_RENTAL_GUEST_INFO = 80,
	[Description("SceneMonsterRentalList")]
	SCENE_MONSTER_RENTAL_LIST = 81,
	[Description("SceneMonsterSearchRentalListGuest")]
	SCENE_MONSTER_SEARCH_RENTAL_LIST_GUEST = 82,
	[Description("SceneMonsterRentalForLease")]
	SCENE_MONSTER_RENTAL_FOR_RELEASE = 83,
	[Description("DialogMonsterRentalMonsterReturn")]
	DIALOG_MONSTER_RENTAL_MONSTER_RETURN = 84,
	[Description("DialogMonsterRentalMonsterReturnComplete")]
	DIALOG_MONSTER_RENTAL_MONSTER_RETURN_COMPLETE = 85,
	[Description("SceneMissionDetail")]
	SCENE_MISSION_DETAIL = 86,
	/// <summary>
	/// SCENE_MISSION_DONE loads SceneShowMission, while SCENE_MISSION_CLEAR on the next entry loads
	/// SceneMissionClear. The word Done in the identifier has no match in the asset name.
	/// </summary>
	[Description("SceneShowMission")]
	SCENE_MISSION_DONE = 87,
	[Description("SceneMissionClear")]
	SCENE_MISSION_CLEAR = 88,
	[Description("DialogSortMonster")]
	DIALOG_SORT_MONSTER = 89,
	[Description("DialogMonsterRentalSuccessGuest")]
	DIALOG_MONSTER_RENTAL_MONSTER_SUCCESS_GUEST = 90,
	[Description("DialogMonsterRentalSuccessHost")]
	DIALOG_MONSTER_RENTAL_MONSTER_SUCCESS_HOST = 91,
	[Description("DialogSortSkill")]
	DIALOG_SORT_SKILL = 92,
	[Description("DialogSortFriend")]
	DIALOG_SORT_FRIEND = 93,
	/// <summary>
	/// This is the only identifier written in mixed case rather than upper case with underscores,
	/// so ToString returns TopHeader, the same text as its Description. Do not rely on that
	/// equality for other entries. TopHeader and MODULE_HEADER are separate entries that load
	/// separate assets.
	/// </summary>
	[Description("TopHeader")]
	TopHeader = 94,
	[Description("DialogMaterialDetails")]
	DIALOG_MATERIAL_DETAIL = 95,
	[Description("SceneMenuBuyCoinInfo")]
	SCENE_MENU_BUY_COIN_INFO = 96,
	[Description("DialogEnterQuest")]
	DIALOG_ENTER_QUEST = 97,
	/// <summary>
	/// The Description names the asset DialogBattleForAndroid even though the identifier is the
	/// plain DIALOG_BATTLE. Any caller that asks for DIALOG_BATTLE gets that asset.
	/// </summary>
	[Description("DialogBattleForAndroid")]
	DIALOG_BATTLE = 98,
	[Description("DialogRecruit")]
	DIALOG_RECRUIT = 99,
	[Description("SceneSelectQuestType")]
	SCENE_SELECT_QUEST_TYPE = 100,
	[Description("SceneNormalQuestArea")]
	SCENE_NORMAL_QUEST_AREA = 101,
	[Description("SceneEventQuestArea")]
	SCENE_EVENT_QUEST_AREA = 102,
	[Description("SceneHelperSelection")]
	SCENE_HELPER_SELECTION = 103,
	[Description("SceneMonsterItemExchange")]
	SCENE_MONSTER_ITEM_EXCHANGE = 104,
	[Description("SceneMonsterItemSelectMonster")]
	SCENE_MONSTER_ITEM_SELECT_MONSTER = 105,
	[Description("DialogMonsterItemResults")]
	DIALOG_MONSTER_ITEM_RESULTS = 106,
	[Description("SceneSelectTeamBattle")]
	SCENE_SELECT_TEAM = 107,
	[Description("SceneMonsterItemMenu")]
	SCENE_MONSTER_ITEM_MENU = 108,
	[Description("SceneMonsterItemResultAnimation")]
	SCENE_MONSTER_ITEM_MENU_RESULT_ANIMATION = 109,
	[Description("SceneQuestReward")]
	SCENE_QUEST_REWARD = 110,
	[Description("SceneNewMonster")]
	SCENE_NEW_MONSTER = 111,
	[Description("DialogFirstClearStage")]
	DIALOG_FIRST_CLEAR_STAGE = 112,
	[Description("SceneRewardMultiBonus")]
	SCENE_REWARD_MULTI_BONUS = 113,
	[Description("SceneLearnSkillQuest")]
	SCENE_LEARN_SKILL_QUEST = 114,
	[Description("SceneGoodJobSingle")]
	SCENE_GOOD_JOB_SINGLE = 115,
	[Description("DialogAddFriendConfirm")]
	DIALOG_ADD_FRIEND_CONFIRM = 116,
	[Description("SceneTicketQuest")]
	SCENE_TICKET_QUEST = 117,
	[Description("DialogUseTicketConfirm")]
	DIALOG_USE_TICKET_CONFIRM = 118,
	/// <summary>
	/// MODULE_FOOTER loads ModuleMainMenu. The identifier and the asset share no word, so a search
	/// for Footer in the asset names will not find it.
	/// </summary>
	[Description("ModuleMainMenu")]
	MODULE_FOOTER = 119,
	[Description("DialogNewSkill")]
	DIALOG_NEW_SKILL = 120,
	[Description("SceneGuerrillaArea")]
	SCENE_GUERRILLA_AREA = 121,
	[Description("DialogSelectStageReward")]
	DIALOG_SELECT_STAGE_REWARD = 122,
	[Description("DialogSortHelper")]
	DIALOG_SORT_HELPER = 123,
	[Description("SceneAchievement")]
	SCENE_ACHIEVEMENT = 124,
	[Description("DialogFirstClearArea")]
	DIALOG_FIRST_CLEAR_AREA = 125,
	[Description("DialogNewSkillDetails")]
	DIALOG_NEW_SKILL_DETAIL = 126,
	[Description("SceneShare")]
	SCENE_SHARE = 127,
	[Description("DialogConfirmNewType")]
	DIALOG_CONFIRM_NEW_TYPE = 128,
	/// <summary>
	/// SCENE_STAGE loads SceneNormalQuestStage, and its multi counterpart SCENE_STAGE_MULTI at 149
	/// loads SceneNormalQuestStageMulti. Single and multi pairs sit far apart in number, such as
	/// 100 and 146, 101 and 147, 102 and 148, 107 and 150, 115 and 174, 117 and 168, and 121 and
	/// 167. Nothing in the enum links a pair, so adding a new single screen does not create its
	/// multi twin.
	/// </summary>
	[Description("SceneNormalQuestStage")]
	SCENE_STAGE = 129,
	[Description("SceneBattle")]
	SCENE_BATTLE = 130,
	[Description("DialogFusionReceipt")]
	DIALOG_FUSION_RECEIPT = 131,
	[Description("DialogMessageBig")]
	DIALOG_MESSAGE_BIG = 132,
	/// <summary>
	/// The identifiers in this run spell ANIMATION in full, while the Descriptions shorten it to
	/// SceneAni, for example SCENE_ANIMATION_STRENGTHEN loading SceneAniStrengthen. The same
	/// pattern holds later for SCENE_ANIMATION_GACHA at 143, SCENE_ANIMATION_RENTAL at 185 and
	/// SCENE_ANIMATION_AWAKE at 476.
	/// </summary>
	[Description("SceneAniStrengthen")]
	SCENE_ANIMATION_STRENGTHEN = 133,
	[Description("SceneAniEvolution")]
	SCENE_ANIMATION_EVOLUTION = 134,
	[Description("SceneAniFusion")]
	SCENE_ANIMATION_FUSION = 135,
	[Description("SceneAniRebirth")]
	SCENE_ANIMATION_REBIRTH = 136,
	[Description("SceneAniNewMonster")]
	SCENE_ANIMATION_NEW_MONSTER = 137,
	[Description("DialogCheat")]
	DIALOG_CHEAT = 138,
	[Description("DialogGachaFriend")]
	DIALOG_GACHA_FRIEND = 139,
	[Description("DialogGachaFriendNotEnoughFriendPoint")]
	DIALOG_GACHA_FRIEND_NOT_ENOUGH_FRIEND_POINT = 140,
	[Description("DialogGachaRare")]
	DIALOG_GACHA_RARE = 141,
	[Description("DialogGachaRareNotEnoughDiamond")]
	DIALOG_GACHA_RARE_NOT_ENOUGH_DIAMOND = 142,
	[Description("SceneAniNormalGacha")]
	SCENE_ANIMATION_GACHA = 143,
	[Description("DialogMessageNewType")]
	DIALOG_MESSAGE_NEW_TYPE = 144,
	[Description("SceneRankName")]
	SCENE_RANK_NAME = 145,
	[Description("SceneSelectQuestTypeMulti")]
	SCENE_SELECT_QUEST_TYPE_MULTI = 146,
	[Description("SceneNormalQuestAreaMulti")]
	SCENE_NORMAL_QUEST_AREA_MULTI = 147,
	[Description("SceneEventQuestAreaMulti")]
	SCENE_EVENT_QUEST_AREA_MULTI = 148,
	[Description("SceneNormalQuestStageMulti")]
	SCENE_STAGE_MULTI = 149,
	[Description("SceneSelectTeamBattleMulti")]
	SCENE_SELECT_TEAM_MULTI = 150,
	[Description("DialogMultiConditionSetting")]
	DIALOG_MULTI_CONDITION_SETTING = 151,
	[Description("SceneRoom")]
	SCENE_ROOM = 152,
	[Description("SceneRoomList")]
	SCENE_ROOM_LIST = 153,
	[Description("DialogCheatTime")]
	DIALOG_CHEAT_TIME = 154,
	[Description("DialogSortMonsterCollection")]
	DIALOG_SORT_MONSTER_COLLECTION = 155,
	[Description("DialogMonsterItemBattleEngraved")]
	DIALOG_MONSTER_ITEM_BATTLE_ENGRAVED = 156,
	[Description("SceneCampaign")]
	SCENE_CAMPAIGN = 157,
	[Description("SceneCampaignCode")]
	SCENE_CAMPAIGN_CODE = 158,
	[Description("SceneCampaignCodeSelection")]
	SCENE_CAMPAIGN_CODE_SELECTION = 159,
	[Description("SceneCampaignCodeInput")]
	SCENE_CAMPAIGN_CODE_INPUT = 160,
	[Description("DialogLoginBonus")]
	DIALOG_LOGIN_BONUS = 161,
	[Description("DialogConfirmStartBattleMulti")]
	DIALOG_CONFIRM_START_BATTLE_MULTI = 162,
	[Description("DialogRoomSuggest")]
	DIALOG_ROOM_SUGGEST = 163,
	/// <summary>
	/// DIALOG_CANNOT_JOIN_ROOM loads DialogJoinRoomFail. Here, as with DIALOG_FIRST_GAME_ALERT
	/// loading DialogMessageWarning and DIALOG_CHEAT_ADD_MONSTER loading DialogAddMonster just
	/// below, the two names differ completely. The Description alone decides the asset.
	/// </summary>
	[Description("DialogJoinRoomFail")]
	DIALOG_CANNOT_JOIN_ROOM = 164,
	[Description("DialogQRCode")]
	DIALOG_QR_CODE = 165,
	[Description("SceneHelp")]
	SCENE_HELP = 166,
	[Description("SceneGuerrillaAreaMulti")]
	SCENE_GUERRILLA_AREA_MULTI = 167,
	[Description("SceneTicketQuestMulti")]
	SCENE_TICKET_QUEST_MULTI = 168,
	[Description("DialogInviteMultiViaLine")]
	DIALOG_INVITE_MULTI_VIA_LINE = 169,
	[Description("DialogTutorialA")]
	DIALOG_TUTORIAL_A = 170,
	[Description("DialogAddMonster")]
	DIALOG_CHEAT_ADD_MONSTER = 171,
	[Description("DialogMessageWarning")]
	DIALOG_FIRST_GAME_ALERT = 172,
	[Description("DialogTermAndCondition")]
	DIALOG_TERM_AND_CONDITION = 173,
	[Description("SceneGoodJobMulti")]
	SCENE_GOOD_JOB_MULTI = 174,
	[Description("DialogMonsterActiveSkill")]
	DIALOG_MONSTER_ACTIVE_SKILL = 175,
	[Description("ScenePvPMode")]
	SCENE_PVP_MODE = 176,
	[Description("SceneEvrarioMode")]
	SCENE_EVRARIO_MODE = 177,
	[Description("SceneEvrarioRoom")]
	SCENE_EVRARIO_ROOM = 178,
	[Description("SceneShowMonster")]
	SCENE_SHOW_MONSTER = 179,
	[Description("SceneReviewMonster")]
	SCENE_REVIEW_MONSTER = 180,
	/// <summary>
	/// Copy the casing of Autojoin from the Description: ScenePvPAutojoin uses a lower-case j,
	/// while the identifier splits it as AUTO_JOIN. SCENE_ARENA_AUTO_JOIN at 288 and
	/// SCENE_ARENA_TRAINING_AUTO_JOIN at 419 follow the same pattern.
	/// </summary>
	[Description("ScenePvPAutojoin")]
	SCENE_PVP_AUTO_JOIN = 181,
	[Description("DialogMessageException")]
	DIALOG_MESSAGE_EXCEPTION = 182,
	[Description("DialogPvPPasscode")]
	DIALOG_PVP_PASSCODE = 183,
	[Description("SceneEvrarioRoomList")]
	SCENE_EVRARIO_ROOM_LIST = 184,
	[Description("SceneAniRental")]
	SCENE_ANIMATION_RENTAL = 185,
	[Description("DialogMonsterInfoBattle")]
	DIALOG_MONSTER_INFO_BATTLE = 186,
	[Description("DialogTurnBattle")]
	DIALOG_TURN_BATTLE = 187,
	[Description("DialogContinueBattle")]
	DIALOG_CONTINUE_BATTLE = 188,
	[Description("DialogContactUs")]
	DIALOG_CONTACT_US = 189,
	[Description("DialogMenuBattle")]
	DIALOG_MENU_BATTLE = 190,
	[Description("DialogGiveUp")]
	DIALOG_GIVE_UP = 191,
	[Description("DialogBlockJoin")]
	DIALOG_BLOCK_JOIN = 192,
	[Description("ScenePvPSetting")]
	SCENE_PVP_SETTING = 193,
	[Description("DialogTutorialB")]
	DIALOG_TUTORIAL_B = 194,
	[Description("DialogRegister")]
	DIALOG_REGISTER = 195,
	[Description("DialogTSPauseGame")]
	DIALOG_TS_PAUSE_GAME = 196,
	[Description("DialogStampMulti")]
	DIALOG_STAMP_MULTI = 197,
	[Description("DialogLoginStampNew")]
	DIALOG_LOGIN_STAMP = 198,
	[Description("SceneSelectTeamBattlePvP")]
	SCENE_SELECT_TEAM_PVP = 199,
	[Description("DialogInvitePvPViaLine")]
	DIALOG_INVITE_PVP_VIA_LINE = 200,
	[Description("DialogTipsBattle")]
	DIALOG_TIPS_BATTLE = 201,
	[Description("SceneEvrarioResult")]
	SCENE_EVRARIO_RESULT = 202,
	[Description("SceneEvrarioDetailResult")]
	SCENE_EVRARIO_RESULT_DETAIL = 203,
	/// <summary>
	/// This run uses a different asset family for area and quest selection.
	/// SCENE_NORMAL_QUEST_AREA_NEW loads SceneNormalQuestAreaPool, SCENE_EVENT_QUEST loads
	/// SceneEventQuestPool, and SCENE_TICKET_NEW loads SceneTicketPool. The older
	/// SCENE_NORMAL_QUEST_AREA at 101 and SCENE_EVENT_QUEST_AREA at 102 keep their own assets.
	/// Choosing between the two families is up to the caller, since both remain defined.
	/// </summary>
	[Description("SceneNormalQuestAreaPool")]
	SCENE_NORMAL_QUEST_AREA_NEW = 204,
	[Description("SceneEventQuestPool")]
	SCENE_EVENT_QUEST = 205,
	[Description("SceneTicketPool")]
	SCENE_TICKET_NEW = 206,
	[Description("DialogCustomTutorial")]
	DIALOG_CUSTOM_TUTORIAL = 207,
	[Description("DialogSelectTypeBattle")]
	DIALOG_SELECT_TYPE_BATTLE = 208,
	/// <summary>
	/// The multi pool scenes at 209 to 211 mirror the single pool scenes at 204 to 206.
	/// SCENE_MATERIAL_QUEST_POOL at 365 and SCENE_MULTI_MATERIAL_POOL at 366 extend the same
	/// pattern much later. A range check such as 204 to 211 therefore does not cover every pool
	/// scene.
	/// </summary>
	[Description("SceneMultiNormalPool")]
	SCENE_MULTI_NORMAL = 209,
	[Description("SceneMultiEventPool")]
	SCENE_MULTI_EVENT = 210,
	[Description("SceneMultiTicketPool")]
	SCENE_MULTI_TICKET = 211,
	[Description("DialogAddFriendGoodJob")]
	DIALOG_ADD_FRIEND_GOOD_JOB = 212,
	[Description("DialogMiniGame")]
	DIALOG_MINI_GAME = 213,
	[Description("DialogLeaveBattle")]
	DIALOG_LEAVE_BATTLE = 214,
	[Description("DialogBuyCoin")]
	DIALOG_BUY_COIN = 215,
	[Description("DialogWebView")]
	DIALOG_WEB_VIEW = 216,
	[Description("DialogAddFile")]
	DIALOG_ADD_FILE = 217,
	[Description("DialogShowFile")]
	DIALOG_SHOW_FILE = 218,
	[Description("DialogConfirmNewSkill")]
	DIALOG_CONFIRM_NEW_SKILL = 219,
	[Description("DialogNews")]
	DIALOG_NEWS = 220,
	[Description("DialogEnterBattle")]
	DIALOG_ENTER_BATTLE = 221,
	[Description("DialogMessageTMP")]
	DIALOG_MESSAGE_TMP = 222,
	[Description("DialogCustomWebview")]
	DIALOG_CUSTOM_WEBVIEW = 223,
	[Description("DialogCustomMessage")]
	DIALOG_CUSTOM_MESSAGE = 224,
	[Description("SceneMonsterRentalGPS")]
	SCENE_MONSTER_RENTAL_GPS = 225,
	[Description("DialogPvPNotify")]
	DIALOG_PVP_NOTIFY = 226,
	[Description("DialogMonsterRentalGPS")]
	DIALOG_MONSTER_RENTAL_GPS = 227,
	/// <summary>
	/// The backup and restore entries are spread over 228 to 246, mixed with unrelated dialogs such
	/// as DIALOG_GPS_ERR and DIALOG_NEW_MONSTER_TUTORIAL. Code that wants every backup screen has
	/// to list them by name rather than by a numeric range.
	/// </summary>
	[Description("SceneMenuBackupData")]
	SCENE_MENU_BACKUP_DATA = 228,
	[Description("DialogRestoreConfirm")]
	DIALOG_RESTORE_CONFIRM = 229,
	[Description("DialogNewSkillQuest")]
	DIALOG_NEW_SKILL_QUEST = 230,
	[Description("SceneMenuBackupDataFail")]
	SCENE_MENU_BACKUP_FAIL = 231,
	[Description("SceneMenuBackupDataComplete")]
	SCENE_MENU_BACKUP_COMPLETE = 232,
	[Description("SceneMenuBackupDataCancel")]
	SCENE_MENU_BACKUP_CANCEL = 233,
	[Description("DialogGPSErr")]
	DIALOG_GPS_ERR = 234,
	[Description("DialogGPSOff")]
	DIALOG_GPS_OFF = 235,
	[Description("DialogBlockInvited")]
	DIALOG_BLOCK_INVITED = 236,
	[Description("SceneMenuBackupDataNote")]
	SCENE_MENU_BACKUP_NOTE = 237,
	[Description("DialogInputUserID")]
	DIALOG_INPUT_USER_ID = 238,
	[Description("DialogJewelSkillDetail")]
	DIALOG_JEWEL_SKILL_DETAIL = 239,
	[Description("SceneMenuBackupDataConfirmLogin")]
	SCENE_MENU_BACKUP_CONFIRM_LOGIN = 240,
	[Description("DialogRestoreComplete")]
	DIALOG_RESTORE_COMPLETE = 241,
	[Description("DialogNewMonsterTutorial")]
	DIALOG_NEW_MONSTER_TUTORIAL = 242,
	[Description("SceneBattleSimple")]
	SCENE_BATTLE_SIMPLE = 243,
	[Description("DialogRestoreConfirmLogin")]
	DIALOG_RESTORE_CONFIRM_LOGIN = 244,
	[Description("DialogRestoreCancel")]
	DIALOG_RESTORE_CANCEL = 245,
	[Description("DialogRestoreFail")]
	DIALOG_RESTORE_FAIL = 246,
	[Description("DialogTutorialC")]
	DIALOG_TUTORIAL_C = 247,
	[Description("DialogMaintenancePage")]
	DIALOG_MAINTENANCE_PAGE = 248,
	/// <summary>
	/// The identifiers and assets number the mission dialogs differently. DIALOG_START_MISSION
	/// loads DialogStartMission1, DIALOG_START_MISSION_4 loads DialogStartMission4Multi and
	/// DIALOG_START_MISSION_10 loads DialogStartMission10. The digit in the Description is part of
	/// the asset name and has to be kept.
	/// </summary>
	[Description("DialogStartMission1")]
	DIALOG_START_MISSION = 249,
	[Description("DialogEndMission")]
	DIALOG_END_MISSION = 250,
	[Description("DialogRewardMission")]
	DIALOG_REWARD_MISSION = 251,
	[Description("DialogStartMission4Multi")]
	DIALOG_START_MISSION_4 = 252,
	[Description("DialogFirstMeetMulti")]
	DIALOG_FIRST_MEET_MULTI = 253,
	[Description("DialogStartMission10")]
	DIALOG_START_MISSION_10 = 254,
	[Description("DialogImproveTipBattle")]
	DIALOG_IMPROVE_TIP_BATTLE = 255,
	[Description("SceneEvrarioSelectMonster")]
	SCENE_EVRARIO_SELECT_MONSTER = 256,
	[Description("DialogSelectMonsterPvP")]
	DIALOG_SELECT_MONSTER_PVP = 257,
	[Description("DialogUnlockGacha")]
	DIALOG_UNLOCK_GACHA = 258,
	[Description("DialogStageTutorial")]
	DIALOG_STAGE_TUTORIAL = 259,
	[Description("DialogUnlockBattle")]
	DIALOG_UNLOCK_BATTLE = 260,
	[Description("SceneMonsterItemExchangeEndBattle")]
	SCENE_MONSTER_ITEM_EXCHANGE_END_BATTLE = 261,
	[Description("DialogMonsterAutoReturnRental")]
	DIALOG_MONSTER_AUTO_RETURN_RENTAL = 262,
	[Description("DialogInviteFriend")]
	DIALOG_INVITE_FRIEND = 263,
	[Description("DialogShowHelperGJ")]
	DIALOG_SHOW_HELPER_GJ = 264,
	/// <summary>
	/// DIALOG_ONE_TIME_PACKAGE loads DialogOneTimeBuyDiamond. The identifier and the asset describe
	/// the dialog with different words, so searching by either one alone can miss the other.
	/// </summary>
	[Description("DialogOneTimeBuyDiamond")]
	DIALOG_ONE_TIME_PACKAGE = 265,
	[Description("DialogAddMonsterForCheatTeam")]
	DIALOG_ADD_MONSTER_FOR_CHEAT_TEAM = 266,
	[Description("SceneCheatTeamMonster")]
	SCENE_CHEAT_TEAM_MONSTER = 267,
	[Description("DialogSimulationResult")]
	DIALOG_SIMULATION_RESULT = 268,
	[Description("SceneExchangeTicket")]
	SCENE_EXCHANGE_TICKET = 269,
	[Description("DialogTicketExchangeConfirm")]
	DIALOG_TICKET_EXCHANGE_CONFIRM = 270,
	[Description("SceneObserverRoomList")]
	SCENE_OBSERVER_ROOM_LIST = 271,
	[Description("DialogApiError")]
	DIALOG_API_ERROR = 272,
	[Description("SceneGachiMode")]
	SCENE_GACHI_MODE = 273,
	[Description("SceneGachiRoom")]
	SCENE_GACHI_ROOM = 274,
	[Description("SceneGachiRoomList")]
	SCENE_GACHI_ROOM_LIST = 275,
	[Description("SceneGachiSelectMonster")]
	SCENE_GACHI_SELECT_MONSTER = 276,
	[Description("DialogToast")]
	DIALOG_TOAST = 277,
	[Description("SceneArenaResult")]
	SCENE_ARENA_RESULT = 278,
	[Description("SceneListGachiRanking")]
	SCENE_LIST_GACHI_RANKING = 279,
	[Description("DialogQuestConfirm")]
	DIALOG_QUEST_CONFIRM = 280,
	[Description("DialogQuestCondition")]
	DIALOG_QUEST_CONDITION = 281,
	[Description("DialogShowCondition")]
	DIALOG_SHOW_CONDITION = 282,
	[Description("DialogMulti2UserReady")]
	DIALOG_MULTI_2USER_READY = 283,
	[Description("DialogSystemMessage")]
	DIALOG_SYSTEM_MESSAGE = 284,
	[Description("SceneSelectEventTicket")]
	SCENE_SELECT_EVENT_TICKET = 285,
	[Description("DialogMultiWarning")]
	DIALOG_MULTI_WARNING = 286,
	[Description("DialogBattleMessage")]
	DIALOG_BATTLE_MESSAGE = 287,
	[Description("SceneArenaAutojoin")]
	SCENE_ARENA_AUTO_JOIN = 288,
	[Description("SceneEventStageSelection")]
	SCENE_EVENT_STAGE_SELECTION = 289,
	[Description("DialogEventBanner")]
	DIALOG_EVENT_BANNER = 290,
	[Description("SceneGachiTeam")]
	SCENE_GACHI_TEAM = 291,
	[Description("DialogGachiPasscode")]
	DIALOG_GACHI_PASSCODE = 292,
	[Description("DialogRanking")]
	DIALOG_RANKING = 293,
	[Description("DialogGachiTime")]
	DIALOG_GACHI_TIME = 294,
	[Description("DialogGachiStart")]
	DIALOG_GACHI_START = 295,
	/// <summary>
	/// DIALOG_GACHI_END loads DialogGachiEndSeason. Its offline and master league variants,
	/// DIALOG_GACHI_END_OFFLINE at 485 and DIALOG_GACHI_END_MASTER at 496, append Offline and
	/// Master to that asset name. All three are separate values, and the enum itself holds no rule
	/// that picks one.
	/// </summary>
	[Description("DialogGachiEndSeason")]
	DIALOG_GACHI_END = 296,
	[Description("DialogHierarchy")]
	DIALOG_HIERARCHY = 297,
	[Description("DialogFinishGachi")]
	DIALOG_FINISH_GACHI = 298,
	[Description("DialogUpdateApp")]
	DIALOG_UPDATE_APP = 299,
	[Description("DialogSystemCustomWebview")]
	DIALOG_SYSTEM_CUSTOM_WEBVIEW = 300,
	[Description("DialogKickPvP")]
	DIALOG_KICK_PVP = 301,
	[Description("DialogBatteryAlert")]
	DIALOG_BATTERY_ALERT = 302,
	[Description("DialogQuestEventType")]
	DIALOG_QUEST_EVENT_TYPE = 303,
	[Description("DialogMonsterMaxParam")]
	DIALOG_MONSTER_MAX_PARAM = 304,
	[Description("DialogRecommendMonster")]
	DIALOG_RECOMMEND_MONSTER = 305,
	[Description("DialogTicketHistory")]
	DIALOG_TICKET_HISTORY = 306,
	[Description("DialogShowImageMonster")]
	DIALOG_SHOW_IMAGE_MONSTER = 307,
	[Description("DialogCheatUpdateMonsterValue")]
	DIALOG_CHEAT_UPDATE_MONSTER = 308,
	[Description("DialogSpecialReward")]
	DIALOG_SPECIAL_REWARD = 309,
	[Description("DialogAssistOverLimit ")]
	DIALOG_ASSIST_OVER_LIMIT = 310,
	[Description("DialogSelectTypeQuest")]
	DIALOG_SELECT_TYPE_QUEST = 311,
	[Description("DialogPlayEventByDiamond")]
	DIALOG_PLAY_EVENT_BY_DIAMOND = 312,
	[Description("DialogSaveTeamForTest")]
	DIALOG_SAVE_TEAM_FOR_TEST = 313,
	[Description("DialogSkillRebirth")]
	DIALOG_SKILL_REBIRTH = 314,
	[Description("DialogFistTimeSpecialReward")]
	DIALOG_FIST_TIME_SPECIAL_REWARD = 315,
	/// <summary>
	/// DIALOG_SHOW_TEXT loads DialogShowAllText. The word All appears only in the Description, so a
	/// lookup keyed on the identifier would not match the asset name.
	/// </summary>
	[Description("DialogShowAllText")]
	DIALOG_SHOW_TEXT = 316,
	[Description("DialogFusionDetail")]
	DIALOG_FUSION_DETAIL = 317,
	[Description("DialogStampExpire")]
	DIALOG_STAMP_EXPIRE = 318,
	[Description("SceneEditStamp")]
	SCENE_EDIT_STAMP = 319,
	[Description("DialogSortStamp")]
	DIALOG_SORT_STAMP = 320,
	[Description("SceneStampExchange")]
	SCENE_STAMP_EXCHANGE = 321,
	[Description("DialogStampExchangeConfirm")]
	DIALOG_STAMP_EXCHANGE_CONFIRM = 322,
	/// <summary>
	/// The pass bonus dialogs run from 323 to 328, and two more, DIALOG_CONFIRM_BUY_PASS_BONUS at
	/// 363 and DIALOG_STATUS_PASS_BONUS_TYPE_2 at 364, come later. DIALOG_STATUS_PASS_BONUS and its
	/// TYPE_2 variant load different assets.
	/// </summary>
	[Description("DialogPassBonusDetail")]
	DIALOG_PASS_BONUS_DETAIL = 323,
	[Description("DialogInfoPassBonus")]
	DIALOG_INFO_PASS_BONUS = 324,
	[Description("DialogBuyPassBonus")]
	DIALOG_BUY_PASS_BONUS = 325,
	[Description("DialogRewardPassBonus")]
	DIALOG_REWARD_PASS_BONUS = 326,
	[Description("DialogExpiredPassBonus")]
	DIALOG_EXPIRED_PASS_BONUS = 327,
	[Description("DialogStatusPassBonus")]
	DIALOG_STATUS_PASS_BONUS = 328,
	/// <summary>
	/// DIALOG_ROOM_CONDITION_INFO loads DialogRoomCondition, so the Info in the identifier is
	/// absent from the asset name.
	/// </summary>
	[Description("DialogRoomCondition")]
	DIALOG_ROOM_CONDITION_INFO = 329,
	[Description("DialogCheatBackupDB")]
	DIALOG_CHEAT_BACKUP_DB = 330,
	[Description("DialogConfirmMonsterTutorial")]
	DIALOG_CONFIRM_MONSTER_TUTORIAL = 331,
	[Description("DialogIntroduceAreaReward")]
	DIALOG_INTRODUCE_AREA_REWARD = 332,
	[Description("DialogCreateRoom")]
	DIALOG_CREATE_ROOM = 333,
	[Description("SceneSelectTeamBattleMultiHost")]
	SCENE_SELECT_TEAM_MULTI_HOST = 334,
	[Description("DialogIntroducePushMission")]
	DIALOG_INTRODUCE_PUSH_MISSION = 335,
	[Description("DialogMessagePushMission")]
	DIALOG_MESSAGE_PUSH_MISSION = 336,
	[Description("DialogConfirmTextNormal")]
	DIALOG_CONFIRM_TEXT_NORMAL = 337,
	[Description("DialogLockBattleMission")]
	DIALOG_LOCK_BATTLE_MISSION = 338,
	[Description("SceneExtendBox")]
	SCENE_EXTEND_BOX = 339,
	[Description("DialogExchangeJewel")]
	DIALOG_EXCHANGE_JEWEL = 340,
	[Description("SceneArenaMedalExchange")]
	SCENE_ARENA_MEDAL_EXCHANGE = 341,
	[Description("DialogGachaSpecialShop")]
	DIALOG_GACHA_SPECIAL_SHOP = 342,
	[Description("SceneSpecialShop")]
	SCENE_SPECIAL_SHOP = 343,
	[Description("DialogConfirmGachaSpecialShop")]
	DIALOG_CONFIRM_GACHA_SPECIAL_SHOP = 344,
	[Description("DialogCampaignGacha5DayMonster")]
	DIALOG_CAMPAIGN_GACHA_5_DAY_MONSTER = 345,
	[Description("DialogCampaignGacha5DaySkill")]
	DIALOG_CAMPAIGN_GACHA_5_DAY_SKILL = 346,
	[Description("DialogCampaignGacha5DaySkillFree")]
	DIALOG_CAMPAIGN_GACHA_5_DAY_SKILL_FREE = 347,
	[Description("DialogConfirmCampaignGacha5Day")]
	DIALOG_CONFIRM_CAMPAIGN_GACHA_5_DAY = 348,
	[Description("DialogConfirmArena")]
	DIALOG_CONFIRM_ARENA = 349,
	[Description("DialogBuyItemArena")]
	DIALOG_BUY_ITEM_ARENA = 350,
	[Description("SceneRewardArena")]
	SCENE_REWARD_ARENA = 351,
	[Description("DialogArenaAchievement")]
	DIALOG_ARENA_ACHIEVEMENT = 352,
	[Description("SceneArenaMVP")]
	SCENE_ARENA_MVP = 353,
	[Description("SceneTop1Gachi")]
	SCENE_TOP_1_GACHI = 354,
	[Description("SceneArenaRanking")]
	SCENE_ARENA_RANKING = 355,
	[Description("DialogArenaSelectSeasonRanking")]
	DIALOG_ARENA_SELECT_SEASON_RANKING = 356,
	[Description("DialogArenaSelectRanking")]
	DIALOG_ARENA_SELECT_RANKING = 357,
	[Description("SceneArenaDetailResult")]
	SCENE_ARENA_DETAIL_RESULT = 358,
	[Description("DialogCG5DayConfirmShow")]
	DIALOG_CG5DAY_CONFIRMSHOW = 359,
	[Description("DialogCG5DayConfirmShowClose")]
	DIALOG_CG5DAY_CONFIRMSHOW_CLOSE = 360,
	[Description("DialogPushMissionMonsterInit")]
	DIALOG_PUSH_MISSION_MONSTER_INIT = 361,
	[Description("SceneSelectMonsterMonPass")]
	SCENE_SELECT_MONSTER_MON_PASS = 362,
	[Description("DialogConfirmBuyPassBonus")]
	DIALOG_CONFIRM_BUY_PASS_BONUS = 363,
	[Description("DialogStatusPassBonusType2")]
	DIALOG_STATUS_PASS_BONUS_TYPE_2 = 364,
	[Description("SceneMaterialQuestPool")]
	SCENE_MATERIAL_QUEST_POOL = 365,
	[Description("SceneMultiMaterialPool")]
	SCENE_MULTI_MATERIAL_POOL = 366,
	[Description("DialogPointRewardArena")]
	DIALOG_POINT_REWARD_ARENA = 367,
	[Description("DialogArenaPenalty")]
	DIALOG_ARENA_PENALTY = 368,
	[Description("SceneArenaPointHistory")]
	SCENE_ARENA_POINT_HISTORY = 369,
	/// <summary>
	/// DIALOG_PUSH_LOCAL_NOTI loads DialogLocalNotification. The identifier is shorter and ordered
	/// differently from the asset name.
	/// </summary>
	[Description("DialogLocalNotification")]
	DIALOG_PUSH_LOCAL_NOTI = 370,
	/// <summary>
	/// The guild screens and dialogs fill 371 to 396. Further guild entries come later, such as
	/// SCENE_GUILD_SCORE_BATTLE at 423, SCENE_GUILD_SCORE_BATTLE_RESULT at 428 and
	/// SCENE_GUILD_SETTING_NON_MEMBER and SCENE_GUILD_MENU_NON_MEMBER at 435 and 436. A numeric
	/// range cannot stand for every guild screen.
	/// </summary>
	[Description("SceneGuildHome")]
	SCENE_GUILD_HOME = 371,
	[Description("SceneGuildTop")]
	SCENE_GUILD_TOP = 372,
	[Description("SceneGuildCreate")]
	SCENE_GUILD_CREATE = 373,
	[Description("SceneNoGuild")]
	SCENE_NONE_GUILD = 374,
	[Description("DialogInputGuild")]
	DIALOG_INPUT_GUILD = 375,
	[Description("SceneGuildMembers")]
	SCENE_GUILD_MEMBERS = 376,
	[Description("DialogGuildCreatConfirm")]
	DIALOG_GUILD_CREAT_CONFIRM = 377,
	[Description("DialogGuildCheckInReward")]
	DIALOG_GUILD_CHECK_IN_REWARD = 378,
	[Description("SceneGuildMenu")]
	SCENE_GUILD_MENU = 379,
	[Description("SceneGuildSetting")]
	SCENE_GUILD_SETTING = 380,
	[Description("SceneGuildChangeInfo")]
	SCENE_GUILD_CHANGE_INFO = 381,
	[Description("SceneGuildMembersManage")]
	SCENE_GUILD_MEMBERS_MANAGE = 382,
	[Description("SceneGuildRoleManage")]
	SCENE_GUILD_ROLE_MANAGE = 383,
	[Description("DialogSortMembers")]
	DIALOG_SORT_MEMBERS = 384,
	[Description("DialogGuildConfirm")]
	DIALOG_GUILD_CONFIRM = 385,
	[Description("DialogGuildChoseChatIcon")]
	DIALOG_GUILD_CHOSE_CHAT_ICON = 386,
	[Description("SceneGuildHistory")]
	SCENE_GUILD_HISTORY = 387,
	[Description("SceneGuildInfo")]
	SCENE_GUILD_INFO = 388,
	[Description("DialogGuildDeleteConfirm")]
	DIALOG_GUILD_DELETE_CONFIRM = 389,
	[Description("DialogGuildChosseMark")]
	DIALOG_GUILD_CHOSSE_MARK = 390,
	[Description("DialogGuildChangeMarkConfirm")]
	DIALOG_GUILD_CHANGE_MARK_CONFIRM = 391,
	[Description("SceneGuildEditChatIcon")]
	SCENE_GUILD_EDIT_CHAT_ICON = 392,
	/// <summary>
	/// Here the identifier carries GUILD twice: DIALOG_GUILD_SORT_MEMBER_GUILD loads
	/// DialogSortMemberGuild. DIALOG_SORT_MEMBERS at 384 loads a separate asset, DialogSortMembers,
	/// so the two sort dialogs are not interchangeable.
	/// </summary>
	[Description("DialogSortMemberGuild")]
	DIALOG_GUILD_SORT_MEMBER_GUILD = 393,
	[Description("SceneGuildMemberInfo")]
	SCENE_GUILD_MEMBER_INFO = 394,
	[Description("DialogPanelEffort")]
	DIALOG_PANEL_EFFORT = 395,
	[Description("DialogMessageGuild")]
	DIALOG_MESSAGE_GUILD = 396,
	[Description("SceneSeriesList")]
	SCENE_SERIES_LIST = 397,
	[Description("SceneCollectionScreenDetail")]
	SCENE_COLLECTION_SCREEN_DETAIL = 398,
	[Description("DialogIntroLowStamina")]
	DIALOG_INTRO_LOW_STAMINA = 399,
	[Description("DialogLowStamina")]
	DIALOG_LOW_STAMINA = 400,
	[Description("DialogAttributeWarning")]
	DIALOG_ATTRIBUTE_WARNING = 401,
	[Description("DialogFullLimitInfo")]
	DIALOG_FULL_LIMIT_INFO = 402,
	[Description("DialogCollectionReward")]
	DIALOG_COLLECTION_REWARD = 403,
	[Description("SceneRuneShop")]
	SCENE_RUNE_SHOP = 404,
	[Description("DialogChallengeMission")]
	DIALOG_CHALLENGE_MISSION = 405,
	[Description("DialogChallengeMissonClear")]
	DIALOG_CHALLENGE_MISSION_CLEAR = 406,
	[Description("DialogBattleEvraRioRuleConfirm")]
	DIALOG_BATTLE_EVRARIO_RULE_CONFIRM = 407,
	[Description("DialogIntroGame")]
	DIALOG_INTRO_GAME = 408,
	[Description("DialogAnimationCollection")]
	DIALOG_ANIMATION_COLLECTION = 409,
	[Description("DialogIntroGameType2")]
	DIALOG_INTRO_GAME_TYPE_2 = 410,
	[Description("DialogCollectionRewardAnimation")]
	DIALOG_COLLECTION_REWARD_ANIMATION = 411,
	[Description("DialogIntroduceLoginReward")]
	DIALOG_INTRODUCE_LOGIN_REWARD = 412,
	[Description("DialogOneTimeSpecialShop")]
	DIALOG_ONE_TIME_SPECIAL_SHOP = 413,
	[Description("DialogAnimationCollectionComplete")]
	DIALOG_ANIMATION_COLLECTION_COMPLETE = 414,
	[Description("DialogRandomCollectionReward")]
	DIALOG_RANDOM_COLLECTION_REWARD = 415,
	[Description("DialogQuestMonsterEffortHelp")]
	DIALOG_QUEST_MONSTER_EFFORT_HELP = 416,
	[Description("DialogNotEnoughGold")]
	DIALOG_NOT_ENOUGH_GOLD = 417,
	/// <summary>
	/// The arena training entries are 418 to 425, 429, 448 and 449. Their Descriptions mix the
	/// words Gachi and Arena for the same feature, such as SceneGachiTrainingMode next to
	/// SceneArenaTrainingAutojoin. The Description text has to be copied as written rather than
	/// rebuilt from a common stem.
	/// </summary>
	[Description("SceneGachiTrainingMode")]
	SCENE_GACHI_TRAINING_MODE = 418,
	[Description("SceneArenaTrainingAutojoin")]
	SCENE_ARENA_TRAINING_AUTO_JOIN = 419,
	[Description("SceneArenaTrainingResult")]
	SCENE_ARENA_TRAINING_RESULT = 420,
	[Description("DialogArenaOpening")]
	DIALOG_ARENA_OPENING = 421,
	[Description("SceneGachiTraningTutorialAMode")]
	SCENE_GACHI_TRANING_TUTORIAL_A = 422,
	[Description("SceneGuildScoreBattle")]
	SCENE_GUILD_SCORE_BATTLE = 423,
	[Description("SceneBattleArenaTraningTutorialA")]
	SCENE_BATTLE_ARENA_TRANING_TUTORIAL_A = 424,
	[Description("SceneArenaTrainingChoseEnemy")]
	SCENE_ARENA_TRANING_CHOSE_ENEMY = 425,
	[Description("SceneHelperSelectionGSB")]
	SCENE_HELPER_SELECTION_GSB = 426,
	[Description("DialogRecommendMonsterGSB")]
	DIALOG_RECOMMEND_MONSTER_GSB = 427,
	[Description("SceneGuildScoreBattleResult")]
	SCENE_GUILD_SCORE_BATTLE_RESULT = 428,
	[Description("SceneArenaOpening")]
	SCENE_ARENA_OPEN = 429,
	/// <summary>
	/// The heroes challenge entries are 430, 439 to 447, 450, 451, 454, 456, 465 and 466.
	/// SCENE_HEROES_CHALLENGE_MEDAL_EXCHANGE at 445 loads its own asset, separate from
	/// SCENE_MEDAL_EXCHANGE at 3 and SCENE_ARENA_MEDAL_EXCHANGE at 341.
	/// </summary>
	[Description("SceneHeroesChallengeRanking")]
	SCENE_HEROES_CHALLENGE_RANKING = 430,
	[Description("DialogConfirmCancelDenyScout")]
	DIALOG_CONFIRM_CANCEL_DENY_SCOUT = 431,
	[Description("SceneListGuildScout")]
	SCENE_LIST_GUILD_SCOUT = 432,
	[Description("SceneListUserScout")]
	SCENE_LIST_USER_SCOUT = 433,
	[Description("DialogConfirmScout")]
	DIALOG_CONFIRM_SCOUT = 434,
	[Description("SceneGuildSettingNonMember")]
	SCENE_GUILD_SETTING_NON_MEMBER = 435,
	[Description("SceneGuildMenuNonMember")]
	SCENE_GUILD_MENU_NON_MEMBER = 436,
	[Description("SceneRoomGSB")]
	SCENE_ROOM_GSB = 437,
	[Description("SceneRoomListGSB")]
	SCENE_ROOM_LIST_GSB = 438,
	[Description("DialogHeroesChallengeTime")]
	DIALOG_HEROES_CHALLENGE_TIME = 439,
	[Description("DialogMessageCenter")]
	DIALOG_MESSAGE_CENTER = 440,
	[Description("DialogHeroesChallengePersonalAchievement")]
	DIALOG_HEROES_CHALLENGE_PERSONAL_ACHIEVEMENT = 441,
	[Description("DialogHeroesChallengeGuildAchievement")]
	DIALOG_HEROES_CHALLENGE_GUILD_ACHIEVEMENT = 442,
	[Description("DialogRewardHeroesChallenge")]
	DIALOG_REWARD_HEROES_CHALLENGE = 443,
	[Description("DialogHeroesChallengeGuildRankingDetail")]
	DIALOG_HEROES_CHALLENGE_GUILD_RANKING_DETAIL = 444,
	[Description("SceneHeroesChallengeMedalExchange")]
	SCENE_HEROES_CHALLENGE_MEDAL_EXCHANGE = 445,
	[Description("DialogHeroesChallengeRecoveryMedicine")]
	DIALOG_HEROES_CHALLENGE_RECOVERY_MEDICINE = 446,
	[Description("DialogHeroesChallengeStart")]
	DIALOG_HEROES_CHALLENGE_START = 447,
	[Description("DialogArenaTrainingInfo")]
	DIALOG_ARENA_TRAINING_INFO = 448,
	[Description("ArenaTraningPopup")]
	DIALOG_ARENA_TRAINING_CHARLES = 449,
	[Description("DialogHeroesChallengeEndSeason")]
	DIALOG_HEROES_CHALLENGE_END_SEASON = 450,
	[Description("DialogHeroesChallengeScoreReward")]
	DIALOG_HEROES_CHALLENGE_SCORE_REWARD = 451,
	[Description("DialogMasterBotTeamInfo")]
	DIALOG_MASTER_BOT_TEAM_INFO = 452,
	[Description("DialogMonsterExchangeConfirm")]
	DIALOG_MONSTER_EXCHANGE_CONFIRM = 453,
	[Description("DialogMessageHeroesChallenge")]
	DIALOG_MESSAGE_HEROES_CHALLENGE = 454,
	[Description("DialogFirstTimeEnterArenaSeason")]
	DIALOG_FIRST_TIME_ENTER_ARENA_SEASON = 455,
	[Description("DialogSortHelperHeroesChallenge")]
	DIALOG_SORT_HELPER_HEROES_CHALLENGE = 456,
	[Description("SceneArenaResultMain")]
	SCENE_ARENA_MAIN_RESULT = 457,
	[Description("DialogGuerrillaAreaSortFilter")]
	DIALOG_GUERRILLA_AREA_FILTER = 458,
	[Description("DialogUpgradeLeagueResultProcess")]
	DIALOG_UPGRADE_LEAGUE_RESULT_PROCESS = 459,
	[Description("DialogRewardGrowthPack")]
	DIALOG_REWARD_GROWTH_PACK = 460,
	[Description("DialogBuyGrowthPack")]
	DIALOG_BUY_GROWTH_PACK = 461,
	/// <summary>
	/// DIALOG_UP_MASTER_LEAGUE_RESULT loads DialogUpgradeLeagueResultMessage.
	/// DIALOG_UPGRADE_LEAGUE_RESULT_PROCESS two entries above loads a different asset,
	/// DialogUpgradeLeagueResultProcess. The two differ only in their last word.
	/// </summary>
	[Description("DialogUpgradeLeagueResultMessage")]
	DIALOG_UP_MASTER_LEAGUE_RESULT = 462,
	[Description("DialogArenaMainEndSeason")]
	DIALOG_ARENA_MAIN_END_SEASON = 463,
	[Description("DialogGrowthPackDetail")]
	DIALOG_GROWTH_PACK_DETAIL = 464,
	[Description("DialogHeroesChallengeStage")]
	DIALOG_HEROES_CHALLENGE_STAGE = 465,
	[Description("DialogConfirmSingleHeroesChallenge")]
	DIALOG_CONFIRM_SINGLE_HEROES_CHALLENGE = 466,
	[Description("DialogConfirmGachaStepUp")]
	DIALOG_CONFIRM_GACHA_STEPUP = 467,
	/// <summary>
	/// The awake entries fill 468 to 477 without a break. SCENE_ANIMATION_AWAKE at 476 follows the
	/// SceneAni naming of the other animation scenes, and DIALOG_NEW_SKILL_QUEST_AWAKE at 477 sits
	/// beside DIALOG_NEW_SKILL_QUEST at 230 as a separate asset.
	/// </summary>
	[Description("SceneAwake")]
	SCENE_AWAKE = 468,
	[Description("SceneAwakeAction")]
	SCENE_AWAKE_ACTION = 469,
	[Description("DialogAwakeRareConfirm")]
	DIALOG_AWAKE_RARE_CONFIRM = 470,
	[Description("DialogAwakeOtherConfirm")]
	DIALOG_AWAKE_OTHER_CONFIRM = 471,
	[Description("DialogAwakeChangeMaterial")]
	DIALOG_AWAKE_CHANGE_MATERIAL = 472,
	[Description("DialogAwakeResult")]
	DIALOG_AWAKE_RESULT = 473,
	[Description("DialogArenaTotalDameLimit")]
	DIALOG_ARENA_TOTAL_DAME_LIMIT = 474,
	[Description("DialogArenaInvalidTeam")]
	DIALOG_ARENA_INVALID_TEAM = 475,
	[Description("SceneAniAwake")]
	SCENE_ANIMATION_AWAKE = 476,
	[Description("DialogNewSkillQuestAwake")]
	DIALOG_NEW_SKILL_QUEST_AWAKE = 477,
	[Description("DialogCheatForMonster")]
	DIALOG_CHEAT_FOR_MONSTER = 478,
	[Description("SceneExtendMonsterBox")]
	SCENE_EXTEND_MONSTER_BOX = 479,
	[Description("SceneExtendSkillBox")]
	SCENE_EXTEND_SKILL_BOX = 480,
	[Description("DialogAdminMessage")]
	DIALOG_ADMIN_MESSAGE = 481,
	/// <summary>
	/// Each entry from 482 to 487 pairs with an online entry whose Description lacks the Offline
	/// suffix. These are SCENE_GACHI_MODE at 273, SCENE_ARENA_POINT_HISTORY at 369,
	/// SCENE_ARENA_RANKING at 355, DIALOG_GACHI_END at 296, DIALOG_ARENA_ACHIEVEMENT at 352 and
	/// SCENE_ARENA_RESULT at 278. The enum holds no link between the two members of a pair, so the
	/// caller must name the variant it wants.
	/// </summary>
	[Description("SceneGachiModeOffline")]
	SCENE_GACHI_MODE_OFFLINE = 482,
	[Description("SceneArenaPointHistoryOffline")]
	SCENE_ARENA_POINT_HISTORY_OFFLINE = 483,
	[Description("SceneArenaRankingOffline")]
	SCENE_ARENA_RANKING_OFFLINE = 484,
	[Description("DialogGachiEndSeasonOffline")]
	DIALOG_GACHI_END_OFFLINE = 485,
	[Description("DialogArenaAchievementOffline")]
	DIALOG_ARENA_ACHIEVEMENT_OFFLINE = 486,
	[Description("SceneArenaResultOffline")]
	SCENE_ARENA_RESULT_OFFLINE = 487,
	/// <summary>
	/// SCENE_CRM_TOP, SCENE_CRM_RECEPTION and SCENE_CRM_ATTRACING form a group of three consecutive
	/// values, 488 to 490. Their Descriptions keep the CRM letters in upper case, and that casing
	/// has to be copied exactly.
	/// </summary>
	[Description("SceneCRMTop")]
	SCENE_CRM_TOP = 488,
	[Description("SceneCRMReception")]
	SCENE_CRM_RECEPTION = 489,
	[Description("SceneCRMAttracing")]
	SCENE_CRM_ATTRACING = 490,
	[Description("DialogCustomImage")]
	DIALOG_CUSTOM_IMAGE = 491,
	/// <summary>
	/// SCENE_SELECT_TICKET_MONSTER and DIALOG_USE_SELECT_TICKET_MONSTER load separate assets,
	/// SceneSelectTicketMonster and DialogUseSelectTicketMonster. They are unrelated to
	/// DIALOG_USE_TICKET_CONFIRM at 118.
	/// </summary>
	[Description("SceneSelectTicketMonster")]
	SCENE_SELECT_TICKET_MONSTER = 492,
	[Description("DialogUseSelectTicketMonster")]
	DIALOG_USE_SELECT_TICKET_MONSTER = 493,
	/// <summary>
	/// By its Description prefix this entry belongs with the option screens at 50 to 52, yet its
	/// number is 494. Numbers here carry no grouping, so a test such as a range of 50 to 52 does
	/// not catch every option screen.
	/// </summary>
	[Description("SceneOptionFPS")]
	SCENE_OPTION_FPS = 494,
	[Description("DialogKingBossTeamWarning")]
	DIALOG_KINGBOS_TEAM_WARNING = 495,
	/// <summary>
	/// Master league variants of the season end dialog (DIALOG_GACHI_END) and of the arena result
	/// (SCENE_ARENA_RESULT), chosen when the season or result is in the master league.
	/// </summary>
	[Description("DialogGachiEndSeasonMaster")]
	DIALOG_GACHI_END_MASTER = 496,
	/// <summary>
	/// This entry pairs with SCENE_ARENA_RESULT at 278 and SCENE_ARENA_RESULT_OFFLINE at 487,
	/// giving three arena result assets. SCENE_ARENA_MAIN_RESULT at 457 loads yet another,
	/// SceneArenaResultMain, so any lookup that maps a result context to an asset has to handle
	/// each of these values.
	/// </summary>
	[Description("SceneArenaResultMaster")]
	SCENE_ARENA_RESULT_MASTER = 497,
}
