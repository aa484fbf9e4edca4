/// <summary>
/// NONE at 0, then four mix kinds: SPEED, ECHO, BASS and TREFF.
/// </summary>
public enum MixRefTypeEnum
{
    NONE,
    SPEED,
    ECHO,
    BASS,
    TREFF
}
