/// <summary>
/// Training arena steps counted from the first tutorial step: the fifth step is tutorial A step 4
/// (STEP_3_1 is the fourth). The values are TrainingArenaTutorialStageEnum members, so they compare
/// directly with TrainingArenaService.CurrentStep.
/// </summary>
public static class TrainingArenaStepEnum
{
    public const TrainingArenaTutorialStageEnum ARENA_STEP_FIVE = TrainingArenaTutorialStageEnum.TRAINING_TUTORIAL_A_STEP_4;
}
