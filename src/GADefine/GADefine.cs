/*
 * Groups string labels and integer indices for analytics into small classes: timing categories and
 * outcomes, user classes, custom dimension and metric slots, event categories, reward types and
 * names, and actions. Every value is a public static field that is neither const nor readonly, so
 * any code in the assembly can reassign it. The classes have no access modifier and so are visible
 * only inside this assembly.
 */
namespace GADefine
{
    /// <summary>
    /// Category labels for timed events, each worded as "Time to" plus the event.
    /// </summary>
    class TimingCategory
    {
        public static string TIME_TO_END_QUEST_NORMAL = "Time to End Quest Normal";
        public static string TIME_TO_END_QUEST_EVENT = "Time to End Quest Event";
        public static string TIME_TO_END_EVRARIO_PVP = "Time to End Evrario PvP";
        public static string TIME_TO_DOWNLOAD_TUTORIAL_RESOURCE = "Time to Download Tutorial Resources";
        public static string TIME_TO_COMPLETE_TUTORIAL = "Time to Complete Tutorial";
        public static string TIME_TO_QUIT_TUTORIAL = "Time to Quit Tutorial";
        public static string TIME_TO_DOWNLOAD_RESOURCE = "Time to Download Resources";
    }

    /// <summary>
    /// Outcome labels for a timed event.
    /// </summary>
    class TimingName
    {
        public static string WIN = "Win";
        public static string LOSE = "Lose";
    }

    /// <summary>
    /// Labels that split users into free and paying.
    /// </summary>
    class UserClass
    {
        public static string FREE_USER = "Free User";
        public static string PAID_USER = "Paid User";
    }

    /// <summary>
    /// Slot numbers, not labels: 1 to 5 and 17 to 21, so slots 6 to 16 have no name here.
    /// </summary>
    class CustomDimemsions
    {
        public static int USER_ID = 1;
        public static int USER_CLASS = 2;
        public static int USER_RANK = 3;
        public static int APPSFLYER_MEDIA_SOURCE = 4;
        public static int APPSFLYER_CAMPAIGN = 5;
        public static int DEVICE_ID = 17;
        public static int RETURN_DAY = 18;
        public static int DEBUG_VALUE = 19;
        public static int DEBUG_STEP = 20;
        public static int TOTAL_EVENT_COUNT = 21;
    }

    /// <summary>
    /// Single metric slot, numbered 1.
    /// </summary>
    class CustomMetrics
    {
        public static int DIAMOND_CHARGED_IN = 1;
    }

    /// <summary>
    /// Event category labels; DIAMOND_OUT holds "Diamond Out Exclude Gacha", so its text differs
    /// from the field name.
    /// </summary>
    class Categories
    {
        public static string INIT_RESOURCES = "Init Resources";
        public static string LOGIN = "Login";
        public static string LEVEL_UP = "Level Up";

        public static string INVITE_FRIEND = "Invite Friend";
        public static string INVITED_FRIEND = "Invited Friend";

        public static string FRIEND_POINT_OUT = "Friend Point Out";
        public static string DIAMOND_REWARD = "Diamond Reward";
        public static string ADMIN_GIFT = "Admin Gift";
        public static string MAGAZINE_REWARD = "Magazine Reward";
        public static string GACHA_FINISH = "Gacha Finish";
        public static string MISSION_REWARD = "Mission Reward";

        public static string GET_RUNE = "Get Rune";
        public static string RUNE_IN = "Rune In";
        public static string RUNE_OUT = "Rune Out";

        public static string USE_SKILL_JEWEL = "Use Skill Jewel";
        public static string MEDAL_IN = "Medal In";
        public static string MEDAL_OUT = "Medal Out";
        public static string DIAMOND_OUT = "Diamond Out Exclude Gacha";
        public static string STRENGTHEN = "Strengthen";
        public static string EVOLUTION = "Evolution";
        public static string FUSION = "Fusion";
        public static string TRANSFORM_EVOLUTION = "Transform Evolution";
        public static string TRANSFORM_FUSION = "Transform Fusion";
        public static string REBIRTH = "Rebirth";
        public static string RECEIVE_PUSH = "Receive Push";
        public static string CLICK_PUSH = "Click Push";

        public static string COLLECT_GIFT = "Collect Gift";
        public static string GIVE_RENTAL = "Give Rental";
        public static string TAKE_RENTAL = "Take Rental";
        public static string RENTAL_REWARD = "Rental Reward";
        public static string HELPER_REWARD = "Get Helper Reward";
        public static string GAS_DEBUG = "GAS DEBUG";
    }

    /// <summary>
    /// Twelve reward type labels; several share their text with entries in Categories.
    /// </summary>
    class RewardType
    {
        public static string LOGIN_BONUS = "Login Bonus";
        public static string LOGIN_STAMP = "Login Stamp";
        public static string INVITE_FRIEND = "Invite Friend";
        public static string INVITED_FRIEND = "Invited Friend";
        public static string MAGAZINE_REWARD = "Magazine Reward";
        public static string GACHA_REWARD = "Gacha Reward";
        public static string ADMIN_GIFT = "Admin Gift";
        public static string MISSION_REWARD = "Mission Reward";
        public static string DIAMOND_BONUS = "Diamond Bonus";
        public static string STAGE_DROP_REWARD = "Stage Drop Reward";
        public static string STAGE_CLEAR_REWARD = "Stage Clear Reward";
        public static string RENTAL_REWARD = "Rental Reward";
    }

    /// <summary>
    /// Repeats the twelve RewardType strings unchanged and adds eleven more for stage clears,
    /// drops, first-time rewards, helpers and rentals.
    /// </summary>
    class RewardName
    {
        public static string LOGIN_BONUS = "Login Bonus";
        public static string LOGIN_STAMP = "Login Stamp";
        public static string INVITE_FRIEND = "Invite Friend";
        public static string INVITED_FRIEND = "Invited Friend";
        public static string MAGAZINE_REWARD = "Magazine Reward";
        public static string GACHA_REWARD = "Gacha Reward";
        public static string ADMIN_GIFT = "Admin Gift";
        public static string MISSION_REWARD = "Mission Reward";
        public static string DIAMOND_BONUS = "Diamond Bonus";
        public static string STAGE_DROP_REWARD = "Stage Drop Reward";
        public static string STAGE_CLEAR_REWARD = "Stage Clear Reward";
        public static string RENTAL_REWARD = "Rental Reward";
        public static string CLEAR_STAGE_NORMAL_REWARD = "Clear Stage Normal Reward";
        public static string CLEAR_STAGE_MULTI_REWARD = "Clear Stage Multi Reward";
        public static string CLEAR_STAGE_PERFECT_REWARD = "Clear Stage Perfect Reward";
        public static string DROP_MONSTER_REWARD = "Drop Monster Reward";
        public static string FIRST_CLEAR_STAGE_REWARD = "First Clear Stage Reward";
        public static string FIRST_CLEAR_AREA_REWARD = "First Clear Area Reward";
        public static string FIRST_MEET_REWARD = "First Meet Reward";
        public static string FIRST_QUEST_MULTI_REWARD = "First Guest Multi Reward";
        public static string FIRST_HOST_MULTI = "First Host Multi";
        public static string HELPER_REWARD = "Helper Reward";
        public static string FIRST_RENTAL_REWARD = "First Rental Reward";
    }

    /// <summary>
    /// Action labels in prefixed groups: LOGIN_ for login results, GACHA_FINISH_ for the three
    /// gacha kinds, DIAMOND_OUT_ for diamond spending.
    /// </summary>
    class Actions
    {
        public static string LOGIN_BONUS = "Login Bonus";
        public static string LOGIN_STAMP = "Login Stamp";
        public static string LOGIN_NO_REWARD = "No Reward";
        public static string GACHA_FINISH_FRIEND = "Friend Point Gacha";
        public static string GACHA_FINISH_MONSTER = "Monster Gacha";
        public static string GACHA_FINISH_SKILL_JEWEL = "Skill Jewel Gacha";
        public static string DIAMOND_OUT_PLAY_GACHA = "Play Gacha";
        public static string DIAMOND_OUT_EXTEND_BOX_MONSTER = "Extend Box Monster";
        public static string DIAMOND_OUT_EXTEND_BOX_SKILL = "Extend Box Skill";

        public static string DIAMOND_OUT_RECOVER_STAMINA = "Recover Stamina";
        public static string DIAMOND_OUT_CONTINUE = "Continue";
    }

    class Labels
    {

    }
}
