namespace Battle
{
    /// <summary>
    /// Names differ from ParameterEnum, with SPEED here and SPD there.
    /// </summary>
    public enum SkillEffectParam
    {
        ATK,//攻撃力変化
        DEF,//防御力変化
        SPEED,//スピード変化
    }
}
