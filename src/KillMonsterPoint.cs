/// <summary>
/// The arena bonus points one of the player's monsters earned by defeating opponents.
/// </summary>
[System.Serializable]
public class KillMonsterPoint
{
    public string UserMonsterId { get; set; }
    public int KillMonsterPt { get; set; }
}
