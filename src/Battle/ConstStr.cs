/*
 * Holds the battle screen's player-facing strings as public static fields. These include dialog
 * titles and bodies for reviving, PvP and multiplayer exits, inactivity warnings, reward popups
 * and arena matches, plus a few fixed key strings. Several contain {0} placeholders for
 * string.Format, \n line breaks and rich-text tags, so they need a text component that parses
 * those tags. They are static fields rather than const, so any code can reassign them at run time.
 */
using UnityEngine;

using System.Collections.Generic;
namespace Battle
{
    public class ConstStr
    { 
        public static string notEnoughDiamondsTitle = "復活しますか？";
        public static string notEnoughDiamondsContent = "ダイヤが足りません \n ダイヤショップへ移動します。";

		public static string PvPEnemyLeaved= "対戦相手が離脱しました。 \n 対戦を終了します。" ;

	    /// <summary>
	    /// Five messages with the same shape, each putting a different phrase in a red color tag
	    /// before the same closing line, so a caller may pick any index from 0 to 4.
	    /// </summary>
	    public static  List<string> PvPEnemyLeaveds = new List<string>(){"対戦相手が<color=#ff0000ff>恐れをなして</color> \n 逃げて行きました。 \n \n あなたのパーティの勝利です！",
		    "対戦相手が<color=#ff0000ff>しっぽをまいて</color> \n 逃げて行きました。 \n \n あなたのパーティの勝利です！",
		    "<color=#ff0000ff>あろうことか</color>対戦相手が \n 逃げて行きました。 \n \n あなたのパーティの勝利です！",
		    "対戦相手が<color=#ff0000ff>死にものぐるいで</color> \n 逃げて行きました。 \n \n あなたのパーティの勝利です！",
		    "対戦相手が<color=#ff0000ff>戦意を喪失して</color> \n 逃げて行きました。 \n \n あなたのパーティの勝利です！",};
	    /// <summary>
	    /// {0} is filled by the caller through string.Format; the leading space inside the closing
	    /// quote is part of the text.
	    /// </summary>
	    public static string PvPLeaved= "{0}が \n 離脱しました。 ";
		public static string PvPNetworkError= "通信エラーが発生しました。\n 対戦を終了します。";

		public static string PvPLeavedBeforeStart= "通信エラーが発生しました。\n 対戦を終了します。";
		public static string NetworkError= "通信エラーが発生しました。\n バトルを終了します。";
		public static string StuckBattle= "正常にバトルが終了できないため \n 無効試合となります。";
		public static string MultiDisHost = "ホストの通信が切れました。\n クエストを終了します。";
		public static string enemySsMine = "レボリューションスパーク";
		public static string enemySsOther = "敵のレボリューションスパーク";
		public static string DefaultStatus = "あなた";
		public static string FeverTxt = "ドライブ";
		public static string FeverOverTxt = " レボ！";

		/// <summary>
		/// Each span wrapped in the #ffc844ff color tag is highlighted only where rich text is
		/// enabled.
		/// </summary>
		public static string WarningFirst = "自分のターンで時間内に \n <color=#ffc844ff>操作が行われませんでした。</color> \n 操作が行われない場合は<color=#ffc844ff>【強制退出】</color>となります。\n ご注意ください。";
		public static string Warning = " このまま操作が行われない場合は \n まもなく<color=#ffc844ff>【強制退出】</color>となります。";
		public static string WarningPlayerLeave = "{0}が \n 退出しました。";
		public static string WarningDisHost = "ホストの通信が切れました。\n クエストを終了します。";
		public static string WarningPunish = "バトル中、操作がおこなわれなかったため \n <color=#ffc844ff>【強制退出】</color>しました。";

		/// <summary>
		/// The size and sprite tags draw icon 0 at size 24 before the amount in {0}; GachiPoint
		/// uses icon 17 and has no cspace spacer.
		/// </summary>
		public static string EvraRioPoint = "<size=24><sprite=0></size>{0}<cspace=1> </cspace>獲得!";
	    public static string GachiPoint = "<size=24><sprite=17></size>{0}獲得!";
	    public static string KeyIsRight = "iright";
	    public static string GachiSendError = "Sent Result fail";
	    public static string RestoreAPI = "RestoreApi";

        #region Arena
	    public static string ArenaEnemyQuit = "対戦相手が棄権しました。";
	    public static string ArenaNetErrorTitle = "通信エラーが発生しました。";
	    public static string ArenaNetErrorContent = "通信エラーが発生すると棄権になります。\n電波の良い場所で行ってください。";
	    public static string ArenaOKJP = "対戦結果";
	    public static string ArenaOK = "O K";
	    /// <summary>
	    /// {0} takes the remaining time; its format is left to the caller.
	    /// </summary>
	    public static string ArenaTime = "残り時間：{0}";

	    public static string ArenaGiveUpTitle = "現在対戦中です。";
	    public static string ArenaGiveUpContent = "あきらめると棄権になります。\n あきらめますか？";
	    public static string ArenaGiveUpOk = "あきらめない ";
	    public static string ArenaGiveUpCancle = "あきらめる";
        #endregion
    }

    public class iTweenHelper
    {
        /// <summary>
        /// Holds a single option-name string, ignoretimescale.
        /// </summary>
        public static string ignoretimescale = "ignoretimescale";
    }
}
