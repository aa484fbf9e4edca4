/// <summary>
/// Four data operations; INSERT is 0 and so the default of an unset field.
/// </summary>
public enum DataActionType
{
    INSERT,
    UPDATE,
    UPDATE_ALL,
    DELETE
}
