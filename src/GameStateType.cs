/// <summary>
/// Two game states; PLAY is 0, so unset fields read as PLAY.
/// </summary>
public enum GameStateType
{
    PLAY,
    MAINTENANCE
}
