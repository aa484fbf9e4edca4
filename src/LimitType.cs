/// <summary>
/// Three limit kinds; NONE is 0, then SINGLE and MULTI.
/// </summary>
public enum LimitType
{
    NONE, SINGLE, MULTI
}
