/*
 * Holds plain battle data: a set of multipliers, a record of one character's predicted action with
 * a derived check on its skill, and a class of fixed tuning values shared as static fields.
 */
using System.Linq;

namespace Battle
{
	/// <summary>
	/// Each factor starts at 1, so a new instance leaves values unchanged until a field is set.
	/// </summary>
	public class ContextFactor
	{
		// ダメージ時の係数
		public float DamageFactor = 1f;
		// 被ダメージ時の係数
		public float SurviceFactor = 1f;
		// 三すくみ時の係数
		public float PrepareFactor = 1f;
	}

	public class PredictAction
	{
		public Character Character;
		public Skill PredictSkill;
		public Character Target;
		public bool IsReadySpecialSkill;

		/// <summary>
		/// Returns false when no skill is predicted; otherwise true if any effect listed on the
		/// skill's master data has the RESET_PARAMETER type, and it is recomputed on every read.
		/// </summary>
		public bool IsResetParameterSkill {
			get {
				if (this.PredictSkill != null) {
					return this.PredictSkill.masterSkill.ListMasterSkillEffect.Any (s => s.EffectType == EffectTypeEnum.RESET_PARAMETER);
				}
				return false;
			}
		}
	}

	/// <summary>
	/// All fields are static readonly, so they are fixed once the type is initialised and are read
	/// without an instance.
	/// </summary>
	public class BattleConstant
	{
		public static readonly float FEVER_VALUE = 18f;
		public static readonly float FEVER_MULTI = 4f;

		public static readonly int ROULETTE_ITEM_RATE_SINGLE = 20;
		public static readonly int ROULETTE_ITEM_RATE_PVP1 = 70;
		public static readonly int ROULETTE_ITEM_RATE_PVP2 = 100;

		public static readonly int TURN_LEVEL_UP = 3;
		public static readonly int DIAMOND_CONTINUE = 1;
		public static readonly int BASE_PVP_REWARD = 10;
		public static readonly int WIN_PVP_REWARD = 50;
		public static readonly float HOST_PVP_REWARD = 1.25f;
		public static readonly int EVRARIO_TO_GOLD = 50;

		public static readonly int ROULETTE_ITEM_NUM_PVP = 24;
		public static readonly int ROULETTE_ITEM_NUM_PVP_COOP = 12;
		public static readonly int ROULETTE_ITEM_NUM_PVP_LOW_HP = 2;
		public static readonly int ROULETTE_ITEM_NUM_PVP_MONSTER_DIE = 3;
		public static readonly int ROULETTE_ITEM_WIDTH = 4;
		public static readonly int ROULETTE_ITEM_2_WIDTH = 1;

		/// <summary>
		/// The four chain ranks rise strictly, from 98 to 240.
		/// </summary>
		public static readonly int CHAIN_RANK_1 = 98;
		public static readonly int CHAIN_RANK_2 = 178;
		public static readonly int CHAIN_RANK_3 = 218;
		public static readonly int CHAIN_RANK_4 = 240;

		/// <summary>
		/// Having no initializer, this field holds the int default of 0.
		/// </summary>
		public static readonly int CHAIN_GAUGE_MIN;

		/// <summary>
		/// The six miss values fall by 5 each step, from -5 to -30, while the defaults below rise
		/// by 10, from 10 to 60.
		/// </summary>
		public static readonly int CHAIN_MISS_1 = -5;
		public static readonly int CHAIN_MISS_2 = -10;
		public static readonly int CHAIN_MISS_3 = -15;
		public static readonly int CHAIN_MISS_4 = -20;
		public static readonly int CHAIN_MISS_5 = -25;
		public static readonly int CHAIN_MISS_6 = -30;

		public static readonly int CHAIN_DEFAULT_1 = 10;
		public static readonly int CHAIN_DEFAULT_2 = 20;
		public static readonly int CHAIN_DEFAULT_3 = 30;
		public static readonly int CHAIN_DEFAULT_4 = 40;
		public static readonly int CHAIN_DEFAULT_5 = 50;
		public static readonly int CHAIN_DEFAULT_6 = 60;

		public static readonly int FEVER_DAMAGE_1 = 100;
		public static readonly int FEVER_DAMAGE_2 = 150;
		public static readonly int FEVER_DAMAGE_3 = 250;
		public static readonly int FEVER_DAMAGE_4 = 350;
		public static readonly int FEVER_DAMAGE_5 = 480;
		public static readonly int FEVER_DAMAGE_6 = 600;

		public static readonly int FEVER_GAUGE_MONSTER_DIE_1 = 10;
		public static readonly int FEVER_GAUGE_TEAM_DAMAGED_1 = 2;
		public static readonly int FEVER_GAUGE_TEAM_ATTACK_1 = 1;
		public static readonly int FEVER_GAUGE_MONSTER_DIE_2 = 30;
		public static readonly int FEVER_GAUGE_TEAM_DAMAGED_2 = 6;
		public static readonly int FEVER_GAUGE_TEAM_ATTACK_2 = 3;

		public static readonly int SUICIDE_DAMAGE = 200;

		public static readonly string CHECK_POINT_FILE = "Resume";
	}
}
