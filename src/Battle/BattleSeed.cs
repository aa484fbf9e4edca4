namespace Battle
{
    /// <summary>
    /// バトルで用いるSeed値
    /// </summary>
    public enum BattleSeed
    {
        /// <summary>
        /// NONE is explicitly 0 and every later seed counts up by one in order, so PARALYSED is 1
        /// and SPECIAL_SKILL is 14.
        /// </summary>
        NONE = 0,               // なし
        PARALYSED,              // 麻痺確率
        ROULETTE_ITEM,          // ルーレットアイテム抽選
        MERO_MERO,              // メロメロ抽選
        FEVER_GAUGE,            // フィーバーゲージ計算
        SELECT_TARGET,          // ターゲット選択処理
        DEFAULT,                // デフォルト
        RANDOM_CYCLE,           // ランダムサイクル
        DAMAGE_FORMULA,         // ダメージ算出
        BAD_STATUS,             // 状態異常
        SORT_TURN,              // ターン順序
        SUMMON_MONSTER,         // 召喚モンスター
        REWARD,                 // 報酬
        DROP_REWARD,            // ドロップ報酬
        SPECIAL_SKILL,          // 必殺技ゲージ計算

        /// <summary>
        /// REWARD_BONUS is 15, and inserting a seed here shifts every later number.
        /// </summary>
        REWARD_BONUS,           // 報酬ボーナス
        REWARD_SUPPORT,         // 報酬サポート
        REWARD_MULTI,           // 報酬協力バトル
        REWARD_FIRST_CLEAR,     // 初回クリア報酬
        REWARD_PERFECT,         // パーフェクト報酬
        REWARD_RENTAL,          // レンタル報酬
        RANDOM_AUTO,            // オート乱数

        /// <summary>
        /// 致命的確率
        /// </summary>
        CHAOTIC,

        /// <summary>
        /// スリップ
        /// </summary>
        SLIP,

        /// <summary>
        /// 素早さ上昇に伴うモンスターのならび順変更
        /// </summary>
        SPEED_MONSTER,
    }
}
