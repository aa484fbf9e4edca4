/// <summary>
/// Holds the constant data for the tutorial: display text marked up with TextMeshPro rich-text
/// tags, step and asset ids kept as strings, resource path templates, a nickname pool and inline
/// JSON tip records. Most members are public constants, so C# copies their values into the code
/// that uses them. The three static helpers at the end only fill a path template with the given id
/// and do not check that the file exists. TutorialDialogResource.InitDialogResource builds its
/// dialogs from literals that repeat the Y-prefixed title, description and image values. It does
/// not read these constants.
/// </summary>
public class TutorialDefine {
	public const string TUTORIAL_GACHA_MONSTER_INDEX = "TUTORIAL_GACHA_MONSTER_ID_INDEX";
	public const string ACCEPTED_GACHA_TUTORIAL_RESULT = "ACCEPTED_GACHA_TUTORIAL_RESULT";

	/// <summary>
	/// Template with one {0} slot for a count, filled through string.Format; calling it with no
	/// argument throws FormatException.
	/// </summary>
	public const string SUGGEST_REMAIN = "あと{0}つだ!";
	public const float TIME_SUGGEST_GAUGE = 5f;

	/// <summary>
	/// A pair such as TEXT_M1_WAVE_1 and TEXT_M1_WAVE_1_2 holds two halves of one message with
	/// different size tags. The size, cspace and color tags only act as markup in a rich-text
	/// enabled TextMeshPro component.
	/// </summary>
	public const string TEXT_M1_WAVE_1 = "<size=44>【ストップ】</size>";
	public const string TEXT_M1_WAVE_1_2 = "<size=37>を<cspace=-15> </cspace>押して攻撃しよう!</size>";
	public const string TEXT_M1_WAVE_2 = "<size=44>【全体こうげき】</size>";
	public const string TEXT_M1_WAVE_2_2 = "<size=37>をしてみよう！</size>";
	public const string TEXT_M4_WAVE_2 = "<size=37>これでトドメだ!</size>";
	public const string TEXT_REMOVED_GAUGE = "<size=40>あ！同じところに止めると</size>";
	public const string TEXT_REMOVED_GAUGE_2 = "<size=33>光が消えてしまうぞ!</size>";
	public const string TEXT_TRY_COOP = "<size=35>ここでストップ!</size>";
	/// <summary>
	/// Each popup text has a literal \n line break and marks its key words with the same color tag,
	/// so changing that color means editing every one of these strings.
	/// </summary>
	public const string TEXT_SELECT_POPUP = "止まったところが\n<color=#fff600><size=34>虹色に光る！</size></color>";
	public const string TEXT_FULL_POPUP = "すべて光らせると\n<color=#fff600><size=34>超強力な必殺技！</size></color>";
	public const string TEXT_REMOVED_POPUP = "同じところに止めると、\n<color=#fff600><size=34>光</size></color>が<color=#fff600><size=34>消えて</size></color>しまうぞ！";
	public const string TEXT_COOP_POPUP = "<color=#fff600><size=34>必殺</size></color>の<color=#fff600><size=34>連携召喚</size></color>の<color=#fff600><size=34>発動！</size></color>\n★の数が多いスキルで止めると\n強力な召喚獣を呼びだせるぞ!";
	public const string TEXT_COOP_SKILL = "ここでストップ!";

	/// <summary>
	/// Wave ids are strings, so they must be compared as text. WAVE_ID_3 has the same value as the
	/// tutorial area, stage and gacha ids below, but each is a separate constant, and changing one
	/// leaves the others as they are.
	/// </summary>
	public const string WAVE_ID_1 = "99997";
	public const string WAVE_ID_2 = "99998";
	public const string WAVE_ID_3 = "99999";

	public const string M1_CODE = "M1";
	public const string M2_CODE = "M2";
	public const string M3_CODE = "M3";
	public const string M4_CODE = "M4";
	public const string E1_CODE = "E1";
	public const string E2_CODE = "E2";
	public const string E3_CODE = "E3";

	public const float DELAY_TURN_TIME = 1.5f;
	public const float PLUS_TURN_TIME = 0.15f;

	public const string RESUME_TEXT_TITLE = "バトル中のデータがあります。";
	public const string RESUME_TEXT_MSG = "バトルの途中から再開しますか？";

	public const string FONT_ID = "13017";
	public const string IMAGE_ROULETTE_ID = "16055";

	//================DATA OWN==============================
	public const int TUTORIAL_FIRST_DIAMOND = 5;
	public const string TUTORIAL_AREA_ID = "99999";
	public const string TUTORIAL_STAGE_ID = "99999";
	public const string TUTORIAL_GACHA_ID = "99999";
	public const string TUTORIAL_MONSTER_1_ID = "61";
	public const string TUTORIAL_MONSTER_2_ID = "65";
	public const string TUTORIAL_MONSTER_3_ID = "69";
	public const string TUTORIAL_FRIEND_MONSTER_ID = "308";
	/// <summary>
	/// Separate from TutorialManager.TUTORIAL_KEY, which holds the finished flag.
	/// </summary>
	public const string TUTORIAL_SUMMON_ID = "13";
	public const string TUTORIAL_STEP_KEY = "TUTORIAL";
	/// <summary>
	/// Two-slot template: string.Format(DATA_ASSET, "root", "M1") gives "root/Tutorial/M1".
	/// </summary>
	public const string DATA_ASSET = "{0}/Tutorial/{1}";

	/// <summary>
	/// Each Y-prefixed group holds a title, a description and an image name for one dialog; the
	/// descriptions mark the control to press with color tags.
	/// </summary>
	public const string Y012_TITLE = "攻撃のしかた";
	public const string Y012_DESCRIPTION = "<color=red>【ストップ!】を押して</color>攻撃しよう!";
	public const string Y012_IMAGE = "Y012";

	public const string Y013_TITLE = "敵の攻撃";
	public const string Y013_DESCRIPTION = "敵が攻撃してきた!\nミスになるように祈ろう...";
	public const string Y013_IMAGE = "Y013";

	public const string Y014_TITLE = "OK状態になると...";
	public const string Y014_DESCRIPTION = "レボリューションスパーク発動のチャンス!\nターンが経過するとOK状態になるよ!";
	public const string Y014_IMAGE = "Y014";

	public const string Y015_TITLE = "レボリューションスパークをしてみよう";
	public const string Y015_DESCRIPTION = "<color=white>レバーを</color><color=red>左から右に動かして、\n【GO!】を押そう!</color>";
	public const string Y015_IMAGE = "Y015";

	public const string Y016_TITLE = "レボリューションスパーク発動!";
	public const string Y016_DESCRIPTION = "<color=red>【PUSH!!】を連打</color>してパワーをためよう!\nゲージを<color=red>100%以上ためる</color>と発動だ!";
	public const string Y016_IMAGE = "Y016";

	public const string Y023_TITLE = "ドライブモード突入";
	public const string Y023_DESCRIPTION = "ドライブモード突入の表示がでたら\n【ストップ!】で連続攻撃をしよう!";
	public const string Y023_IMAGE = "Y023";

	/// <summary>
	/// Y023A reuses the Y023 image and the same description text; only the title differs.
	/// </summary>
	public const string Y023A_TITLE = "ドライブモードで全ての敵を撃破しよう";
	public const string Y023A_DESCRIPTION = "ドライブモード突入の表示がでたら\n【ストップ!】で連続攻撃をしよう!";
	public const string Y023A_IMAGE = "Y023";

	public const string Y031A_TITLE = "ステージクリアまでもう少し！";
	/// <summary>
	/// Empty, matching the string.Empty passed for BOSS_WARNING in InitDialogResource.
	/// </summary>
	public const string Y031A_DESCRIPTION = "";
	public const string Y031A_IMAGE = "16047";

	public const string Y032_TITLE = "連携召喚ゲージがたまった!";
	public const string Y032_DESCRIPTION = "止まったスキルのところが<color=red>虹色に光る!</color>\nゲージを<color=red>全てためると連携召喚</color>ができるぞ!";
	public const string Y032_IMAGE = "Y032";

	public const string Y033_TITLE = "連携召喚をしよう!";
	public const string Y033_DESCRIPTION = "今回は特別に連携召喚ゲージが\nたまっている状態になりました!\n連携召喚ゲージの残りはあと1つ!";
	public const string Y033_IMAGE = "16048";

	public const string Y034_TITLE = "連携召喚をしよう!";
	public const string Y034_DESCRIPTION = "<color=red>連携召喚を狙って</color>【ストップ!】を押そう!";
	public const string Y034_IMAGE = "16049";

	public const string Y042_TITLE = "初クリアボーナス";
	/// <summary>
	/// The text writes the diamond count as a full-width ５ inside the string, so it does not follow
	/// TUTORIAL_FIRST_DIAMOND if that constant changes.
	/// </summary>
	public const string Y042_DESCRIPTION = "<color=red>ダイヤ５個獲得!</color>\nダイヤを使ってガチャをしてみよう!";
	public const string Y042_IMAGE = "16050";

	public const string Y046A_TITLE = "★5モンスター獲得!";
	public const string Y046A_DESCRIPTION = "おめでとうございます!\n<color=red>★5は最高のレア度</color>\nです!";
	public const string Y046A_IMAGE = "Y046A";

	public const string Y047_TITLE = "もう１回ガチャをまわそう！";
	public const string Y047_DESCRIPTION = "早速\n<color=red>★5は最高のレア度</color>\nです!";
	public const string Y047_IMAGE = "Y047";

	private const string ZIP_EXT = ".zip";
	
	//16001~16005
	#region    chatroullete_tip
	private const string IMAGE_PATH_FORMAT = "Tutorial/images/{0}.jpg";
	/// <summary>
	/// The jpg and png templates differ only in extension. Call GetImagePath or GetImagePathPNG to
	/// match the stored file, because neither helper tries the other extension.
	/// </summary>
	private const string IMAGE_PATH_FORMAT_PNG = "Tutorial/images/{0}.png";
	private const string TIP_IMAGE_PATH_FORMAT = "Tutorial/tips/{0}.png";

	/// <summary>
	/// Pool of fifty nicknames. The field is static but not readonly, so the array itself or any
	/// element can be replaced at run time, and every reader sees the change.
	/// </summary>
	public static string[] TUTORIAL_NICKNAMES = new string[]
	{
		"アベル",
		"アメリア",
		"アラン",
		"アリス",
		"アンディ",
		"アンナ",
		"エドガー",
		"エリス",
		"エリック",
		"エレナ",
		"オスカー",
		"カリーナ",
		"カルロス",
		"キャロル",
		"クリス",
		"ケヴィン",
		"ケビン",
		"ジェシカ",
		"シモン",
		"ジャック",
		"ジョージ",
		"スコット",
		"スザンナ",
		"セザール",
		"ソフィア",
		"ダニエル",
		"ディアナ",
		"デイジー",
		"トム",
		"ナディア",
		"ピーター",
		"プリシラ",
		"ヘレナ",
		"ポール",
		"マーク",
		"マイケル",
		"マックス",
		"マリア",
		"マリオン",
		"モーリス",
		"ユリエル",
		"リズ",
		"リリアン",
		"ルチア",
		"レイラ",
		"レックス",
		"レベッカ",
		"ローザ",
		"ローラン",
		"ロベルト"
	};

	// main tips data
	public readonly static string[] TipsData = new string[]{
		"{\"title\":\"属性の相性を理解しよう！\",\"content\":\"モンスターがもつ属性には相性がある！\r\n<#F63017>火<#FFFFFF>は<#12D72E>木<#FFFFFF>に、<#12D72E>木<#FFFFFF>は<#2CAAFF>水<#FFFFFF>に、<#2CAAFF>水<#FFFFFF>は<#F63017>火<#FFFFFF>に強い！\r\n<#FF9A1C>光<#FFFFFF>と<#AF5CFF>闇<#FFFFFF>はお互いに弱点同士だよ。\r\n属性の相性を理解してバトル！\r\nきっと有利に進めることができるよ！\",\"tip_type\":\"DOWNLOAD_PAGE\",\"image_id\":16001,\"id\":1}",
		"{\"title\":\"ベリーたちは強化素材！\",\"content\":\"育成したいモンスターには\r\n<#FF9A1C>ベリー<#FFFFFF>たちを強化素材にしてみよう！\r\n普段より多くの経験値を獲得できるよ！\r\nベリーたちは属性ごとに存在する！\r\n属性をあわせて、効率よく強化だ！\",\"tip_type\":\"DOWNLOAD_PAGE\",\"image_id\":16002,\"id\":2}",
		"{\"title\":\"キンノベファミリーを売却！\",\"content\":\"<#FF9A1C>キンノベ<#FFFFFF>と名前のついたモンスターを\r\n売却すると強化などに必要なゴールドを\r\n大量に獲得することができる！\r\nゴールドが不足したときは、\r\n彼らを<#FF9A1C>金曜日クエスト<#FFFFFF>でゲットだ！\",\"tip_type\":\"DOWNLOAD_PAGE\",\"image_id\":16003,\"id\":3}",
		"{\"title\":\"限界突破してみよう！\",\"content\":\"同じモンスター同士を強化素材にすると\r\nモンスターは<#FF9A1C>限界突破して強くなる！<#FFFFFF>\r\nまずは初期キャラ同士を合成して、\r\n<#FF9A1C>「Limit！」モンスター<#FFFFFF>を目指せ！\",\"tip_type\":\"DOWNLOAD_PAGE\",\"image_id\":16004,\"id\":4}",
		"{\"title\":\"ベリーの果樹園で大量獲得！\",\"content\":\"モンスター育成に欠かせない\r\nベリーたちはゲリラで出現する\r\n<#FF00A0>ベリーの果樹園<#FFFFFF>でゲットできる！\r\nクエストボタンの<#FF00A0>「！」<#FFFFFF>マークを\r\n逃さずクエストにチャレンジしよう！\",\"tip_type\":\"DOWNLOAD_PAGE\",\"image_id\":16005,\"id\":5}"
	};

	// tutorial_before tips data
	public readonly static string[] TipsBeforeTutorialData = new string[]{
		"{\"title\":\"\",\"content\":\"\",\"tip_type\":\"DOWNLOAD_PAGE\",\"image_id\":01,\"id\":1}",
		"{\"title\":\"\",\"content\":\"\",\"tip_type\":\"DOWNLOAD_PAGE\",\"image_id\":02,\"id\":2}",
		"{\"title\":\"\",\"content\":\"\",\"tip_type\":\"DOWNLOAD_PAGE\",\"image_id\":03,\"id\":3}"
	};

	/// <summary>
	/// For example, "16001", the image_id of the first TipsData record, gives
	/// "Tutorial/tips/16001.png". A null id fills the slot with nothing and gives
	/// "Tutorial/tips/.png".
	/// </summary>
	public static string GetTipTutorialImagePath(string id)
	{
		return string.Format(TIP_IMAGE_PATH_FORMAT, id);
	}

	/// <summary>
	/// For example, "Y012" gives "Tutorial/images/Y012.jpg".
	/// </summary>
	public static string GetImagePath(string fileName)
	{
		return string.Format(IMAGE_PATH_FORMAT, fileName);
	}
	/// <summary>
	/// Same as GetImagePath but with .png; for example, "Y046A" gives "Tutorial/images/Y046A.png".
	/// </summary>
	public static string GetImagePathPNG(string fileName)
	{
		return string.Format(IMAGE_PATH_FORMAT_PNG, fileName);
	}

	#endregion ===chatroullete_tip================
}
