/// <summary>
/// Two matching modes; CONTAIN is 0 and so the default.
/// </summary>
public enum MatchingType
{
    CONTAIN,
    REGEX
}
