/// <summary>
/// 進化、合成、転生、進化(退化)、合成(退化)
/// </summary>
public enum MonsterActionType
{
    /// <summary>
    /// Values run 0 to 4 in declared order, so inserting a member shifts the stored integer of
    /// every member after it.
    /// </summary>
    EVOLUTION,
    FUSION,
    REBIRTH,
    TRANSFORM_EVOLUTION,
    TRANSFORM_FUSION
}
