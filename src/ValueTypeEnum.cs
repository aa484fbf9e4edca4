/// <summary>
/// タイプ
/// </summary>
public enum ValueTypeEnum
{
    /// <summary>
    /// 固定
    /// </summary>
    FIXED,
    /// <summary>
    /// 増減%
    /// </summary>
    PERCENT
}
