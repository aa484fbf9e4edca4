/// <summary>
/// Three statuses; NONE is 0, then RECEIVED_REWARD and DONE.
/// </summary>
public enum HeroesChallengeStatus
{
    NONE, RECEIVED_REWARD, DONE
}
