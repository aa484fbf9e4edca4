/// <summary>
/// The kind of arena a screen is set up for in its prefab: the online arena (gachi, against other
/// players) or the offline arena (against saved teams).
/// </summary>
public enum AREANATYPE
{
	ONLINE,
	OFFLINE
}
