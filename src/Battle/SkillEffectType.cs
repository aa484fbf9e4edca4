namespace Battle
{
    /// <summary>
    /// Implicit values run 0 to 12, and the default 0 is ATTACK_ATTRIBUTE with no none member.
    /// </summary>
    public enum SkillEffectType
    {
        ATTACK_ATTRIBUTE,//庶物攻撃
        KILLER_ATTRIBUTE,//属性キラー
        KILLER_CLASS,//クラスキラー
        CHANGE_PARAMETER,//パラメータ変化
        ADD_STATE_EFFECT,//状態付加
        REMOVE_STATE_EFFECT,//状態を解除する
        REACTION_PREPARATION,//自分の発動が相手スキルの発動に影響を与える
        RECOVERY,//スキルダメージと紐付いた自己回復
        CRITICAL_UP,//致命的な打撃のアップ
        DISABLE_CRITICLE,//致命的な打撃を無効化する
        FIXATION_DAMAGE,//固定値のダメージを与える
        REBIRTH,//復活
        MISS,//確実にミスさせる
    }
}
