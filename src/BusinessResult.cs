/*
 * Carries the outcome of a business operation: a result flag, an errorCode and errorMessage
 * describing a failure, and a gacha payload. The static fields form a catalogue of numeric codes,
 * most paired with an English message whose name shares the same suffix. Reporting a failure
 * therefore means copying both the code and its matching message. Codes are grouped by numeric
 * range, and names within a range share a theme. All are static readonly rather than const, so
 * they are read at run time, cannot be switch case labels, and are compared with ==.
 */
using UnityEngine;

/// <summary>
/// Instances are plain mutable holders with public fields; nothing here checks that errorCode and
/// errorMessage belong together.
/// </summary>
public class BusinessResult
{
    /// <summary>
    /// There is no initializer, so SUCCESS takes the int default of 0.
    /// </summary>
    public static readonly int SUCCESS;
    /// <summary>
    /// FAIL is the default value of the instance field result below.
    /// </summary>
    public static readonly int FAIL = 1;

    /// <summary>
    /// 101 to 108: a requested record could not be found; each message names the kind of record.
    /// </summary>
    public static readonly int ERROR_CODE_GIFT_NOT_FOUND = 101;
    public static readonly string ERROR_MESSAGE_GIFT_NOT_FOUND = "Gift not found!";

    public static readonly int ERROR_CODE_REWARD_NOT_FOUND = 102;
    public static readonly string ERROR_MESSAGE_REWARD_NOT_FOUND = "Reward not found!";

    public static readonly int ERROR_CODE_MATERIAL_NOT_FOUND = 103;
    public static readonly string ERROR_MESSAGE_MATERIAL_NOT_FOUND = "Material not found!";

    public static readonly int ERROR_CODE_JEWEL_NOT_FOUND = 104;
    public static readonly string ERROR_MESSAGE_JEWEL_NOT_FOUND = "Jewel not found!";

    public static readonly int ERROR_CODE_MISSION_NOT_FOUND = 105;
    public static readonly string ERROR_MESSAGE_MISSION_NOT_FOUND = "Mission not found!";

    public static readonly int ERROR_CODE_AREA_NOT_FOUND = 106;
    public static readonly string ERROR_MESSAGE_AREA_NOT_FOUND = "Area not found!";

    public static readonly int ERROR_CODE_STAGE_NOT_FOUND = 107;
    public static readonly string ERROR_MESSAGE_STAGE_NOT_FOUND = "Stage not found!";

    public static readonly int ERROR_CODE_TICKET_NOT_FOUND = 108;
    public static readonly string ERROR_MESSAGE_TICKET_NOT_FOUND = "Ticket not found!";

    /// <summary>
    /// 201 to 210 and 213 report a shortfall of a resource or requirement. 211 and 212 describe a
    /// ticket that has expired or is not active.
    /// </summary>
    public static readonly int ERROR_CODE_NOT_ENOUGH_MATERIAL = 201;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_MATERIAL = "Not enough evolution material!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_GOLD = 202;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_GOLD = "Not enough gold!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_LEVEL = 203;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_LEVEL = "Not enough level!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_MONSTER_MATERIAL = 204;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_MONSTER_MATERIAL = "Not enough monster material!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_DIAMOND = 205;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_DIAMOND = "Not enough diamnond!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_FRIEND_POINT = 206;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_FRIEND_POINT = "Not enough friend point!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_CONDITIONS = 207;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_CONDITIONS = "Not meet conditions!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_MEDAL = 208;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_MEDAL = "Not enough medal!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_STAMINA = 209;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_STAMINA = "Not enough stamina!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_TICKET = 210;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_TICKET = "Not enough ticket!";

    public static readonly int ERROR_CODE_EXPIRED_TICKET = 211;
    public static readonly string ERROR_MESSAGE_EXPIRED_TICKET = "Expired ticket area!";

    public static readonly int ERROR_CODE_NOT_ACTIVE_TICKET = 212;
    public static readonly string ERROR_MESSAGE_NOT_ACTIVE_TICKET = "Not active ticket!";

    public static readonly int ERROR_CODE_NOT_ENOUGH_ARENA_MEDAL = 213;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGHT_ARENA_MEDAL = "Not enough arena medal!";

    /// <summary>
    /// 301 to 303: a box or stamina is already at its limit, so nothing more can be added.
    /// </summary>
    public static readonly int ERROR_CODE_JEWEL_BOX_IS_FULL = 301;
    public static readonly string ERROR_MESSAGE_JEWEL_BOX_IS_FULL = "Jewel box is full";

    public static readonly int ERROR_CODE_MONSTER_BOX_IS_FULL = 302;
    public static readonly string ERROR_MESSAGE_MONSTER_BOX_IS_FULL = "Monster box is full";

    public static readonly int ERROR_CODE_STAMINA_IS_FULL = 303;
    public static readonly string ERROR_MESSAGE_STAMINA_IS_FULL = "Stamina is full";

    /// <summary>
    /// 401 to 403: the monster is in rental, placed in a team or locked, as the message texts say.
    /// </summary>
    public static readonly int ERROR_CODE_IN_RENTAL = 401;
    public static readonly string ERROR_MESSAGE_IN_RENTAL = "Monster is in rental staus!";

    public static readonly int ERROR_CODE_IS_IN_TEAM = 402;
    public static readonly string ERROR_MESSAGE_IS_IN_TEAM = "Monster is setting in team!";

    public static readonly int ERROR_CODE_IS_IN_LOCK = 403;
    public static readonly string ERROR_MESSAGE_IS_IN_LOCK = "Monster is setting in lock!";

    /// <summary>
    /// 500 to 516 all report input that failed validation, ranging from general data and user
    /// through gacha, batch, team, skill and mission to stamp and rank.
    /// </summary>
    public static readonly int ERROR_CODE_DATA_INVALID = 500;
    public static readonly string ERROR_MESSAGE_DATA_INVALID = "Invalid data!";

    public static readonly int ERROR_CODE_USER_INVALID = 501;
    public static readonly string ERROR_MESSAGE_USER_INVALID = "Invalid user!";

    public static readonly int ERROR_CODE_GACHA_INVALID = 502;
    public static readonly string ERROR_MESSAGE_GACHA_INVALID = "Invalid gacha!";

    public static readonly int ERROR_CODE_TURN_GACHA_INVALID = 503;
    public static readonly string ERROR_MESSAGE_TURN_GACHA_INVALID = "Turn gacha invalid!";

    public static readonly int ERROR_CODE_BATCH_EXTRA_INVALID = 504;
    public static readonly string ERROR_MESSAGE_BATCH_EXTRA_INVALID = "Batch extra invalid";

    public static readonly int ERROR_CODE_BATCH_INVALID = 505;
    public static readonly string ERROR_MESSAGE_BATCH_INVALID = "Batch invalid!";

    public static readonly int ERROR_CODE_EXTRA_INVALID = 506;
    public static readonly string ERROR_MESSAGE_EXTRA_INVALID = "Extra invalid";

    public static readonly int ERROR_CODE_IS_MAX_EVOLUTION = 507;
    public static readonly string ERROR_MESSAGE_IS_MAX_EVOLUTION = "Monster is max evolution/fusion!";

    public static readonly int ERROR_CODE_TEAM_INVALID = 508;
    public static readonly string ERROR_MESSAGE_TEAM_INVALID = "Invalid team!";

    public static readonly int ERROR_CODE_USER_MONSTER_INVALID = 509;
    public static readonly string ERROR_MESSAGE_USER_MONSTER_INVALID = "Invalid user monster!";

    public static readonly int ERROR_CODE_POSITION_INVALID = 510;
    public static readonly string ERROR_MESSAGE_POSITION_INVALID = "Invalid position!";

    public static readonly int ERROR_CODE_SKILL_INVALID = 511;
    public static readonly string ERROR_MESSAGE_SKILL_INVALID = "Invalid skill!";

    public static readonly int ERROR_CODE_SKILL_MISS_INVALID = 512;
    public static readonly string ERROR_MESSAGE_SKILL_MISS_INVALID = "Not overwrite miss skill!";

    public static readonly int ERROR_CODE_MISSION_STATUS_INVALID = 513;
    public static readonly string ERROR_MESSAGE_MISSION_STATUS_INVALID = "Mission status invalid!";

    public static readonly int ERROR_CODE_MONSTER_MAX_LEVEL = 514;
    public static readonly string ERROR_MESSAGE_MONSTER_MAX_LEVEL = "Monster is max level!";

    public static readonly int ERROR_CODE_USER_STAMP_INVALID = 515;
    public static readonly string ERROR_MESSAGE_USER_STAMP_INVALID = "Invalid Stamp!";

    public static readonly int ERROR_CODE_USER_RANK_INVALID = 516;
    public static readonly string ERROR_MESSAGE_USER_RANK_INVALID = "User rank is invalid!";

    //FOR GUILD SCOUT OFF CLIENT
    public static readonly int GUILD_SCOUT_CLIENT_MASTER = 1102;
    /// <summary>
    /// Unlike the codes around them, the guild scout codes have no paired message field in this
    /// class.
    /// </summary>
    public static readonly int GUILD_SCOUT_CLIENT_SUBMASTER = 1106;
    public static readonly int GUILD_SCOUT_CLIENT_EXISTS = 1103;
    public static readonly int GUILD_SCOUT_CLIENT_OFF_SETTING = 1104;


    public static readonly int ERROR_CODE_RENTAL_IN_STAGE_EXCELLENT = 20001;
    public static readonly string ERROR_MESSAGE_RENTAL_IN_STAGE_EXCELLENT = "Rental in stage excellent!";

    /// <summary>
    /// 10001 to 10009 report a mission, area, stage or exchange item that has expired, been cleared
    /// or completed, is locked, or needs a ticket.
    /// </summary>
    public static readonly int ERROR_CODE_MISSION_EXPIRED = 10001;
    public static readonly string ERROR_MESSAGE_MISSION_EXPIRED = "Mission was expired!";

    public static readonly int ERROR_CODE_AREA_EXPIRED = 10002;
    public static readonly string ERROR_MESSAGE_AREA_EXPIRED = "Area was expired!";

    public static readonly int ERROR_CODE_ALL_STAGE_CLEARED = 10003;
    public static readonly string ERROR_MESSAGE_ALL_STAGE_CLEARED = "All stage was cleared!";

    public static readonly int ERROR_CODE_STAGE_COMPLETED = 10004;
    public static readonly string ERROR_MESSAGE_STAGE_COMPLETED = "Stage was completed!";

    public static readonly int ERROR_CODE_NEED_TICKET = 10005;
    public static readonly string ERROR_MESSAGE_NEED_TICKET = "Area need ticket to open!";

    public static readonly int ERROR_CODE_STAGE_IS_LOCKED = 10006;
    public static readonly string ERROR_MESSAGE_STAGE_IS_LOCKED = "Stage is in lock!";

    public static readonly int ERROR_CODE_EXCHANGE_ITEM_EXPIRED = 10007;
    public static readonly string ERROR_MESSAGE_EXCHANGE_ITEM_EXPIRED = "Exchange item was expired!";

    public static readonly int ERROR_CODE_AREA_EXPIRED_PLAY_TIMES = 10009;
    public static readonly string ERROR_MESSAGE_AREA_EXPIRED_PLAY_TIMES = "Area expired play time!";

    /// <summary>
    /// 601 to 604 cover friend actions that repeat an earlier one or exceed a friend limit on
    /// either side.
    /// </summary>
    public static readonly int ERROR_CODE_ALREADY_FRIEND = 601;
    public static readonly string ERROR_MESSAGE_ALREADY_FRIEND = "AlreadyFriend!";

    public static readonly int ERROR_CODE_MAX_FRIEND = 602;
    public static readonly string ERROR_MESSAGE_MAX_FRIEND = "MAX friend!";

    public static readonly int ERROR_CODE_YOUR_FRIEND_MAX = 603;
    public static readonly string ERROR_MESSAGE_YOUR_FRIEND_MAX = "Your friend MAX!";

    public static readonly int ERROR_CODE_ALREADY_REQUEST = 604;
    public static readonly string ERROR_MESSAGE_ALREADY_REQUEST = "Already request";

    /// <summary>
    /// These two are generic failures not tied to one feature, with the exception code and the
    /// data-update code kept next to each other.
    /// </summary>
    public static readonly int ERROR_CODE_EXCEPTION = 20001;
    public static readonly string ERROR_MESSAGE_EXCEPTION = "Unknown exception";

    public static readonly int ERROR_CODE_UPDATE_DATA = 20002;
    public static readonly string ERROR_MESSAGE_UPDATE_DATA = "Update data error!";

    /// <summary>
    /// 701 and 801 each stand alone: a monster failing a stage condition, and a missing special
    /// reward.
    /// </summary>
    public static readonly int ERROR_CODE_CONDITION_STAGE = 701;
    public static readonly string ERROR_MESSAGE_CONDITION_STAGE = "Monster can't pass condition!";

    public static readonly int ERROR_CODE_SPECIAL_REWARD_NOT_FOUND = 801;
    public static readonly string ERROR_MESSAGE_SPECIAL_REWARD_NOT_FOUND = "Special Reward not found!";

    /// <summary>
    /// 901 to 912 cover special shops, gacha campaigns, collections, reset medicine and step-up
    /// gacha. They report a record not found, an invalid time, something already received, a
    /// shortfall, the last step reached, or a step with no gacha.
    /// </summary>
    public static readonly int ERROR_CODE_SPECIAL_SHOP_NOT_FOUND = 901;
    public static readonly string ERROR_MESSAGE_SPECIAL_SHOP_NOT_FOUND = "Special Shop not found!";
    
    public static readonly int ERROR_CODE_SPECIAL_SHOP_INVALID_TIME = 902;
    public static readonly string ERROR_MESSAGE_SPECIAL_SHOP_INVALID_TIME = "Special Shop invalid Time!";
    
    public static readonly int ERROR_CODE_GACHA_CAMPAIGN_NOT_FOUND = 905;
    public static readonly string ERROR_MESSAGE_GACHA_CAMPAIGN_NOT_FOUND = "Gacha Campaign not found!";
    
    public static readonly int ERROR_CODE_GACHA_CAMPAIGN_INVALID_TIME = 906;
    public static readonly string ERROR_MESSAGE_GACHA_CAMPAIGN_INVALID_TIME = "Gacha Campaign invalid Time!";
    
    /// <summary>
    /// This one is named SPECIAL_ rather than ERROR_, yet it sits in the same 9xx range as the
    /// errors. Only its value, 907, sets the campaign-changed state apart when codes are compared.
    /// </summary>
    public static readonly int SPECIAL_CODE_GACHA_CAMPAIGN_IS_HAVE_CHANGE = 907;
    public static readonly string SPECIAL_MESSAGE_GACHA_CAMPAIGN_IS_HAVE_CHANGE = "Gacha Campaign have Change!";
    
    public static readonly int ERROR_CODE_COLLECTION_ALREADY_RECEIVED = 908;
    public static readonly string ERROR_MESSAGE_COLLECTION_ALREADY_RECEIVED = "Normal Complete already received!";
    
    public static readonly int ERROR_CODE_NOT_ENOUGH_RESET_MEDICINE = 909;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_RESET_MEDICINE = "Not Enough Heroes Challenge Reset Medicine!";
    
    public static readonly int ERROR_CODE_GACHA_STEP_UP_NOT_FOUND = 910;
    public static readonly string ERROR_MESSAGE_GACHA_STEP_UP_NOT_FOUND = "Gacha StepUp not found!";
    
    public static readonly int ERROR_CODE_GACHA_STEP_UP_END_STEP = 911;
    public static readonly string ERROR_MESSAGE_GACHA_STEP_UP_END_STEP = "Gacha StepUp already End Step!";
    
    public static readonly int ERROR_CODE_GACHA_STEP_NULL = 912;
    public static readonly string ERROR_MESSAGE_GACHA_STEP_NULL = "Gacha at step have null Gacha";

    /// <summary>
    /// 1001 to 1005 relate to awakening and stamina. 1001 carries the same message text as 202, so
    /// only the code tells the two apart.
    /// </summary>
    public static readonly int ERROR_CODE_NOT_ENOUGH_GOLD_AWAKE = 1001;
    public static readonly string ERROR_MESSAGE_NOT_ENOUGH_GOLD_AWAKE = "Not enough gold!";

    public static readonly int ERROR_CODE_INVALID_USER_MONSTER_TO_AWAKE = 1002;
    public static readonly string ERROR_MESSAGE_INVALID_USER_MONSTER_TO_AWAKE = "Invalid user monster to awake!";
    
    public static readonly int ERROR_CODE_INVALID_MONSTER_MATERIAL_TO_AWAKE = 1003;
    public static readonly string ERROR_MESSAGE_INVALID_MONSTER_MATERIAL_TO_AWAKE = "Not enough monster material to awake!";

    public static readonly int ERROR_CODE_DO_NOT_CHANGE_AWAKE = 1004;
    public static readonly string ERROR_MESSAGE_DO_NOT_CHANGE_AWAKE = "Do not change awake!";
		public static readonly int ERROR_CODE_FULL_STAMINA = 1005;
		public static readonly string ERROR_MESSAGE_FULL_STAMINA = "Full Stamina!";
    /// <summary>
    /// Each new instance starts as FAIL, so an operation must set result to SUCCESS explicitly. Any
    /// path that returns without setting it reports failure. Static fields are initialized before
    /// any instance exists, so FAIL is already 1 when this runs.
    /// </summary>
    public int result = FAIL;
    /// <summary>
    /// Defaults to 0, the same number as SUCCESS, until a failure path assigns one of the codes
    /// above.
    /// </summary>
    public int errorCode;
    /// <summary>
    /// Stays null until a failure path copies in the message that matches errorCode.
    /// </summary>
    public string errorMessage;
    /// <summary>
    /// Left at its default unless a caller assigns it; nothing in this class reads or sets it.
    /// </summary>
    public GachaService.PlayGachaResult playGachaResult;
}
