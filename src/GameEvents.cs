/// <summary>
/// Holds constant event-name strings, grouped by the source that raises them.
/// </summary>
public static class GameEvents
{
	//SceneManager Event
	public static class SceneManagerEvent
	{
		public static readonly string OnSwitchState = "OnSwitchState";
	}
}
