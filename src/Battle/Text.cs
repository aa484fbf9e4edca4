/*
 * Holds battle message strings as public static fields, several with {0} placeholders for
 * string.Format and \n line breaks.
 */
using UnityEngine;


namespace Battle
{
  public class Text
  {
     

      public static string HIT="AAAAAA";

      /// <summary>
      /// {0} takes the damage amount; the string has no name slot, so it is appended after text
      /// that names the target.
      /// </summary>
      public static string DMG_TO="に\n{0}ダメージ！";

      public static string ALLY_DEATH = "がやられた！";

      public static string ENEMY_DEATH = "敵の{0}を倒した！";

      public static string CO_OPERATION_ATTACK = "連携攻撃が発動！！";

      public static string CO_OPERATION_DAMAGE = " 敵全体に{0}ダメージ";

	  /// <summary>
	  /// {0} takes the name of the character using the skill; the ally and enemy versions differ
	  /// only in the closing phrase.
	  /// </summary>
	  public static string ALLY_ACTIVE_SKILL = "{0}の\n必殺技攻撃！！　連打しろ！！";
	  public static string ENEMY_ACTIVE_SKILL = "{0}の\n必殺技攻撃！！　ますい！！";

	  public static string ATTACK ="こうげき";
	  public static string MISS="ミス";
	    public static string FIRE="火炎";
	    public static string FREEZING = "れいとう";
	    public static string WHIP_OF_VINE = "つるのムチ";
	    public static string ASPIRATOR = "すいりゅう";
		public static string HASBEENFREEZE = "{0}は\n凍ってしまった！！";
		public static string UNFREEZE = "{0}のこおりは\n弾けとんだ！！";

		public static string COOP = "連携召喚";

  }
}
