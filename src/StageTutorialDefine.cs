/*
 * Holds the fixed strings for the stage tutorials: card titles and descriptions with their image
 * keys, short on-screen prompts, dialog popups written with rich-text tags, stamp identifiers, the
 * reminder-sheet entries, and a few skill identifiers. The class has no methods and no state, so
 * callers read each value by name. Because every member is a const, the compiler copies the value
 * into each place that uses it, and a caller built against an old value keeps it until that caller
 * is rebuilt.
 */
using UnityEngine;

public class StageTutorialDefine
{
    /// <summary>
    /// Tutorial cards are built from three constants that share a prefix: an image key, a title and
    /// a description. The image key is either a word or a numeric string, and it is stored as text
    /// either way.
    /// </summary>
    public const string MATERIAL_IMAGE = "material";
    public const string MATERIAL_TITLE = "ベリー収穫祭とは・・・?";
    public const string MATERIAL_DESC = "ベリーを強化素材に使うとモンスターの\nレベルを大幅に上げることができるよ!";
    /// <summary>
    /// Each attribute card follows the same three-part pattern as MATERIAL_*; the "\n" in each
    /// description forces the two-line layout, so moving it changes where the card wraps.
    /// </summary>
    public const string MONSTER_DARK = "16036";
    public const string MONSTER_DARK_TITLE = "光のモンスターは闇が苦手!";
    public const string MONSTER_DARK_DESC = "光属性のモンスターには\n闇属性の攻撃が効果的だよ!";
    public const string MONSTER_LIGHT = "16038";
    public const string MONSTER_LIGHT_TITLE = "闇のモンスターは光が苦手!";
    public const string MONSTER_LIGHT_DESC = "闇属性のモンスターには\n光属性の攻撃が効果的だよ!";
    public const string MONSTER_TREE = "16039";
    public const string MONSTER_TREE_TITLE = "水のモンスターは木が苦手!";
    public const string MONSTER_TREE_DESC = "水属性のモンスターには\n木属性の攻撃が効果的だよ!";
    public const string MONSTER_FIRE = "16037";
    public const string MONSTER_FIRE_TITLE = "木のモンスターは火が苦手!";
    public const string MONSTER_FIRE_DESC = "木属性のモンスターには\n火属性の攻撃が効果的だよ!";
    /// <summary>
    /// The image key here is a plain word, not digits, so code that reads image keys cannot assume
    /// they parse as integers.
    /// </summary>
    public const string LEFT_RIGHT_IMAGE = "left_right";
    public const string LEFT_RIGHT_TITLE = "ストップボタンの位置が変更可能に!";
    public const string LEFT_RIGHT_DESC = "画面左下の【メニュー】から配置切替で\nストップボタンの位置を左右に変更できるよ!";

    public const string MONSTER_ATTRIBUTE_IMAGE = "16035";
    public const string MONSTER_ATTRIBUTE_TITLE = "火のモンスターは水が苦手!";
    public const string MONSTER_ATTRIBUTE_DESC = "火属性のモンスターには\n水属性の攻撃が効果的だよ!";
    /// <summary>
    /// FEVER_DESC holds the same text as REMIND_DESC_2_3, but the two are separate constants, so an
    /// edit to one leaves the other as it was.
    /// </summary>
    public const string FEVER_IMAGE = "16034";
    public const string FEVER_TITLE = "モンスター覚醒!ドライブモード突入";
    public const string FEVER_DESC = "モンスターが覚醒してドライブモードに\n入ったらひたすら連続攻撃をしよう!";
    public const string HEART_ITEM_IMAGE = "heart_item";
    public const string HEART_ITEM_TITLE = "ハートを取るとどうなる…？";
    public const string HEART_ITEM_DESC = "ハートを取るとHPが回復するよ!\nピンチのときは狙っていこう!";
    /// <summary>
    /// CAPSULE_ITEM_DESC matches REMIND_DESC_2_2 word for word; keep both in step if the wording
    /// changes.
    /// </summary>
    public const string CAPSULE_ITEM_IMAGE = "16044";
    public const string CAPSULE_ITEM_TITLE = "状態異常回復カプセルとは…?";
    public const string CAPSULE_ITEM_DESC = "状態異常回復カプセルを取ると\n全ての状態異常が回復するぞ!";
    public const string CLOCK_ITEM_IMAGE = "clock_item";
    public const string CLOCK_ITEM_TITLE = "砂時計を取るとどうなる…？";
    public const string CLOCK_ITEM_DESC = "砂時計を取ると\nレボスパが早く使えるようになるぞ!";
    /// <summary>
    /// The *_TEXT strings are short prompts with no markup, and the *_POPUP_TEXT strings carry
    /// color and size tags, so they need a text component that parses rich text, or the tags appear
    /// as literal characters.
    /// </summary>
    public const string ITEM_HEART_TEXT = "ハートを狙おう!";
    public const string ITEM_HEART_POPUP_TEXT = "ハートを取ると\n<color=yellow><size=30>HP</size></color>が<color=yellow><size=30>回復</size></color>するぞ!";
    public const string ITEM_CLOCK_TEXT = "砂時計を狙おう!";
    /// <summary>
    /// Adjacent string literals joined with + are folded into one constant at compile time, so
    /// splitting the text across lines adds no cost at run time.
    /// </summary>
    public const string ITEM_CLOCK_POPUP_TEXT = 
        "砂時計を取ると\n" +
        "<color=yellow><size=30>レボスパ</size></color>が" +
        "<color=yellow><size=30>早く使えるぞ!</size></color>";
    /// <summary>
    /// The capsule prompt comes as two separate strings, TOP and BOTTOM, and no single joined
    /// string exists in this class.
    /// </summary>
    public const string ITEM_CAPSULE_TEXT_TOP = "状態異常回復カプセルを";
    public const string ITEM_CAPSULE_TEXT_BOTTOM = "狙おう!";

    /// <summary>
    /// The _2 constants continue the sentence begun by the matching constant without a suffix, so
    /// the two must be shown together to read correctly.
    /// </summary>
    public const string TEXT_FOCUS_ENEMY = "敵モンスターを押すと";
    public const string TEXT_FOCUS_ENEMY_2 = "ターゲット選択!";
    public const string TEXT_DIALOG_FOCUS_ENEMY = "ターゲット選択すると\n"+
        "<color=yellow><size=30>ターゲットしたモンスター</size></color>に\n" +
        "<color=yellow><size=30>攻撃</size></color>してくれるよ!";

    /// <summary>
    /// Size tags wrap the whole string here, so the font size is set by the text itself and
    /// overrides the size on the label showing it.
    /// </summary>
    public const string TEXT_SKILL_INFO = "<size=44>アイコンを</size>";
    public const string TEXT_SKILL_INFO_2 = "<size=37>押してみよう!</size>";
    public const string TEXT_SKILL_POPUP = 
        "これでスキルの" +
        "<color=yellow><size=30>強さ</size></color>と" +
        "\n" +
        "" +
        "<color=yellow><size=30>全体攻撃</size></color>か" +
        "<color=yellow><size=30>単体攻撃</size></color>かがわかるぞ!";
    /// <summary>
    /// Highlights in this string use size 34, while most popups use 30, so enlarging one set does
    /// not resize the other.
    /// </summary>
    public const string TEXT_SPECIAL_SKILL_POPUP = "<color=yellow><size=34>【OK】</size></color>で\n必殺技<color=yellow><size=34>レボリューションスパーク</size></color>\n発動のチャンス！";
    public const string TEXT_SPECIAL_SKILL_TRIGGER = "<size=40>レバーを矢印の方向に</size>";
    public const string TEXT_SPECIAL_SKILL_TRIGGER_2 = "<size=42>スライドさせよう!</size>";
    public const string TEXT_BUTTON_AUTO = "<size=38>AUTO機能を使ってみよう!</size>";
    public const string TEXT_BUTTON_AUTO_2 = "<size=38>自動で攻撃してくれるよ!</size>";
    public const string TEXT_GO_BUTTON = "<size=44>GO!を押す</size>";

    /// <summary>
    /// A size tag closes before each "\n", so every line break sits outside the markup and the tags
    /// stay balanced on every line.
    /// </summary>
    public const string TEXT_ENEMY_SPECIAL_START = "<color=yellow><size=30>敵モンスター</size></color>も\nこの<color=yellow><size=30>数字が0</size></color>になると" +
                                                    "\n<color=yellow><size=30>レボリューションスパーク</size></color>を" + 
                                                    "\n使ってくるぞ!";
    public const string TEXT_ENEMY_SPECIAL_READY = "敵モンスターが\nレボリューションスパークを撃ってきた!\n" + 
                                                   "でも<color=yellow><size=30>競り合い</size></color>に勝てば\n" +
                                                   "<color=yellow><size=30>ダメージ</size></color>を" +
                                                   "<color=yellow><size=30>軽減</size></color>できるぞ!";
    /// <summary>
    /// The three clash texts (TAP, TAP_EXACTLY, SWIPE) differ only in the bracketed action, and
    /// each ends in the same smaller size-23 note.
    /// </summary>
    public const string TEXT_ENEMY_SPECIAL_TAP = "この競り合いでは\n" +
                                                 "<color=yellow><size=30>【たくさん連打する】</size></color>と\n" +
                                                 "<color=yellow><size=30>ダメージ</size></color>が" +
                                                 "<color=yellow><size=30>軽減</size></color>できるぞ!\n" +
                                                 "" +
                                                 "<size=23>競り合いの方法は何種類もあるから注意しよう!</size>";
    public const string TEXT_ENEMY_SPECIAL_TAP_EXACTLY = "この競り合いでは\n" +
                                                 "<color=yellow><size=30>【たくさん赤い点を押す】</size></color>と\n" +
                                                 "<color=yellow><size=30>ダメージ</size></color>が" +
                                                 "<color=yellow><size=30>軽減</size></color>できるぞ!\n" +
                                                 "" +
                                                 "<size=23>競り合いの方法は何種類もあるから注意しよう!</size>";
    public const string TEXT_ENEMY_SPECIAL_SWIPE = "この競り合いでは\n" +
                                                 "<color=yellow><size=30>【たくさんスライドする】</size></color>と\n" +
                                                 "<color=yellow><size=30>ダメージ</size></color>が" +
                                                 "<color=yellow><size=30>軽減</size></color>できるぞ!\n" +
                                                 "" +
                                                 "<size=23>競り合いの方法は何種類もあるから注意しよう!</size>";
    /// <summary>
    /// The leading cspace tag with a single space adjusts character spacing before the first line,
    /// and it is not a color or size tag.
    /// </summary>
    public const string TEXT_BUTTON_ALARM_1 = "<cspace=-45> </cspace>「みんなで!クエスト」では";
    public const string TEXT_BUTTON_ALARM_2 = "自分のターンを";
    public const string TEXT_BUTTON_ALARM_3 = "ベル音で教えてくれるよ!";
    public const string TEXT_SPECIAL_SKILL_COUNT_1 = 
        "この数字は\n" +
        "必殺技<color=yellow><size=34>レボリューションスパーク</size></color>が\n" + 
        "発動できるまでの\n" +
        "残りターン数になっているよ！";
    /// <summary>
    /// This is shown after TEXT_SPECIAL_SKILL_COUNT_1 as its second page.
    /// </summary>
    public const string TEXT_SPECIAL_SKILL_COUNT_2 = "今回はすぐ発動できるように\n特別に残り1ターンからバトル開始！";

    public const string TEXT_DIALOG_TARGET_ENEMY = 
        "敵の中には<color=yellow><size=34>状態異常</size></color>攻撃をしてくる\n" +
        "<color=yellow>危険な敵</color>" +
        "がいるぞ！\nそんな敵には\n" +
        "<color=yellow><size=34>ターゲット選択</size></color>で集中攻撃！";

    public const string TEXT_DIALOG_STAMP = "「みんなで！クエスト」では\n" + 
                                            "このボタンから" + 
                                            "<color=yellow><size=34>スタンプ</size></color>" + 
                                            "を送れるよ!";

    // スタンプ定義
    public const string TEXT_STAMP_HELLO = "1";
    /// <summary>
    /// The stamp identifiers are numeric strings, not in ascending order; compared as strings, "14"
    /// sorts before "7", so parse them before ordering by value.
    /// </summary>
    public const string TEXT_STAMP_MISS = "7";
    public const string TEXT_STAMP_GOOD_JOB = "2";
    public const string TEXT_STAMP_GOD = "14";
    public const string TEXT_STAMP_THANKS = "4";

    //チュートリアル終了後に表示するリマインドシート記載内容
    public const string REMIND_TITLE_1_1 = "スキルの特性を理解しよう!";
    /// <summary>
    /// Each reminder entry is a TITLE/IMAGE/DESC triple named by group and position, so 1_1 to 1_3
    /// form one group and 2_1 to 2_4 another.
    /// </summary>
    public const string REMIND_IMAGE_1_1 = "17002";
    public const string REMIND_DESC_1_1 = "スキルの特性を理解して\n" +
                                          "使い分けよう!";

    public const string REMIND_TITLE_1_2 = "AUTOボタンが便利！";
    public const string REMIND_IMAGE_1_2 = "16996";
    public const string REMIND_DESC_1_2 = "AUTOにすると自動でバトルを\n" +
                                          "進めてくれるよ！";

    public const string REMIND_TITLE_1_3 = "必殺技「レボリューションスパーク」発動！";
    public const string REMIND_IMAGE_1_3 = "16997";
    public const string REMIND_DESC_1_3 = "ここぞというときに使おう!";

    public const string REMIND_TITLE_2_1 = "危険な敵はターゲット選択して倒そう！";
    public const string REMIND_IMAGE_2_1 = "16998";
    public const string REMIND_DESC_2_1 = "危険な敵を発見したら、\n" +
                                          "ターゲット選択してすばやく倒そう！";

    public const string REMIND_TITLE_2_2 = "「カプセル」で状態異常を回復!";
    public const string REMIND_IMAGE_2_2 = "16999";
    public const string REMIND_DESC_2_2 = "状態異常回復カプセルを取ると\n" +
                                          "全ての状態異常が回復するぞ!";

    public const string REMIND_TITLE_2_3 = "ドライブモードに突入したら…!!";
    public const string REMIND_IMAGE_2_3 = "17000";
    public const string REMIND_DESC_2_3 = "モンスターが覚醒してドライブモードに\n" +
                                    "入ったらひたすら連続攻撃をしよう!";

    public const string REMIND_TITLE_2_4 = "「スタンプ」をおくろう!";
    public const string REMIND_IMAGE_2_4 = "17001";
    public const string REMIND_DESC_2_4 = "「みんなで!クエスト」ではスタンプで\n" +
                                          "みんなと楽しくコミュニケーション!";
    /// <summary>
    /// These skill identifiers are strings, so code that compares them with numeric IDs must
    /// convert them first.
    /// </summary>
    public const string SKILL_PARALYSED = "1255";
    public const string SKILL_BURN = "1256";
    public const string SKILL_43 = "43";
}
