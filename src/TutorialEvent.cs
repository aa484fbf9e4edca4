/// <summary>
/// Declares an empty tutorial event class that passes itself as the type argument to EventNotifier.
/// </summary>
public class TutorialEvent : EventNotifier<TutorialEvent> {
	public TutorialEvent() {}
}
