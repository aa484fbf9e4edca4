/// <summary>
/// Three stamp filters; ALL is 0 and so the default selection.
/// </summary>
public enum FilterStampType {
    ALL,
    LIMIT,
    UNLIMIT
}
