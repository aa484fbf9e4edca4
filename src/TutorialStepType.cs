/// <summary>
/// チュートリアルのステータス
/// </summary>
public enum TutorialStepType
{
    /// <summary>
    /// チュートリアル中でない
    /// </summary>
    NONE = 0,

    /// <summary>
    /// モンスターターン開始直後
    /// </summary>
    MONSTER_ATTACK = 1,

    /// <summary>
    /// モンスターがダメージを受けた時
    /// </summary>
    ENEMY_ATTACK = 2,

    /// <summary>
    /// チュートリアル完了時
    /// </summary>
    MONSTER_TURN_OK = 3,

    /// <summary>
    /// 必殺技ゲージ溜り直後
    /// </summary>
    MONSTER_SPECIAL_SKILL_ACTIVE = 4,

    /// <summary>
    /// 必殺技実行直前のなど
    /// </summary>
    MONSTER_SPECIAL_SKILL_TAP = 5,

    /// <summary>
    /// フィーバー直後
    /// </summary>
    FEVER_HELP = 6,

    /// <summary>
    /// フィーバーリトライ指示
    /// </summary>
    FEVER_RETRY = 7,

    /// <summary>
    /// ボス出現警告
    /// </summary>
    BOSS_WARNING = 8,

    /// <summary>
    /// 協力ゲージ解説
    /// </summary>
    COOP_GAUGE_HELP = 9,

    /// <summary>
    /// 協力チャレンジ指示
    /// </summary>
    COOP_RETRY_1 = 10,

    /// <summary>
    /// 協力リトライ指示
    /// </summary>
    COOP_RETRY_2 = 11,

    /// <summary>
    /// ダイヤ獲得解説
    /// </summary>
    GET_DIAMOND = 12,

    /// <summary>
    /// ガチャ開始指示
    /// </summary>
    HOME_GACHA = 13,

    /// <summary>
    /// ガチャボタン指示
    /// </summary>
    PLAY_GACHA = 14,

    /// <summary>
    /// ガチャ結果表示後
    /// </summary>
    GACHA_CONFIRM = 15,

    /// <summary>
    /// 5★獲得
    /// </summary>
    GET_MONSTER_FIVE_STAR = 16,

    /// <summary>
    /// ダウンロードの案内
    /// </summary>
    START_DOWNLOAD = 17,

    /// <summary>
    /// 終わりの説明
    /// </summary>
    FINISH = 18,
}
