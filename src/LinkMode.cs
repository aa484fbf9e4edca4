/// <summary>
/// ALL is 0, then SINGLE and MULTI, the same names LimitType uses after NONE.
/// </summary>
public enum LinkMode {
    ALL, SINGLE, MULTI
}
