/// <summary>
/// Stage kinds Single, Multi and Guest; Single is zero and the default.
/// </summary>
public enum BattleStageType
{
	Single,
	Multi,
	Guest
}
