/// <summary>
/// Two logic operators; AND is 0 and so the default.
/// </summary>
public enum LogicTypeEnum
{
	AND, OR
}
