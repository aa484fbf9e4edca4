/// <summary>
/// Steps of the training (gachi dojo) tutorial, numbered by the training wins before them, which is
/// the index TutorialAction(int winTime) takes: the first step is the training start.
/// </summary>
public enum TutorialStep
{
	TRAINING_STEP_1 = 0
}
