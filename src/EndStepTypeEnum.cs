/// <summary>
/// Two step endings; RESET is 0, so an unset field reads as RESET, not END.
/// </summary>
public enum EndStepTypeEnum
{
    RESET,
    END
}
