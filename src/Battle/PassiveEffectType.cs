namespace Battle
{
    /// <summary>
    /// Implicit values run 0 to 12 by order, so append new effects after HP_RECOVERY to keep
    /// numbers fixed. The default 0 is ATTRIBUTE_RELIEF, not an empty effect.
    /// </summary>
    public enum PassiveEffectType
    {
        /// <summary>
        /// 属性魔法ダメージ緩和
        /// </summary>
        ATTRIBUTE_RELIEF,

        /// <summary>
        /// クラス物理ダメージ緩和
        /// </summary>
        CLASS_RELIEF,

        /// <summary>
        /// 状態異常耐性
        /// </summary>
        STATE_TOLERANCE,

        /// <summary>
        /// 敵パラメータ変化
        /// </summary>
        CHANGE_ENEMY_PARAMETER,

        /// <summary>
        /// 味方パラメータ変化
        /// </summary>
        CHANGE_ALLY_PARAMETER,

        /// <summary>
        /// 敵のランクパラメータ変化
        /// </summary>
        CHANGE_ENEMY_RANK_PARAMETER,

        /// <summary>
        /// 味方のランクパラメータ変化
        /// </summary>
        CHANGE_ALLY_RANK_PARAMETER,

        /// <summary>
        /// スキルダメージ増減
        /// </summary>
        CHANGE_SKILL_DAMAGE,

        /// <summary>
        /// クリティカル増量
        /// </summary>
        CRITICAL_UP,

        /// <summary>
        /// クリティカル無効化
        /// </summary>
        DISABLE_CRITICAL,

        /// <summary>
        /// ステート付加
        /// </summary>
        ADD_STATE,

        /// <summary>
        /// クエスト報酬量増加
        /// </summary>
        QUEST_REWARD_UP,

        /// <summary>
        /// HP_RECOVERY is 12, the last value.
        /// </summary>
        HP_RECOVERY,
    }
}
