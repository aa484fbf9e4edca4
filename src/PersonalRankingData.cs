/// <summary>
/// Holds one ranking row's display values, mostly as ready-made strings.
/// </summary>
public class PersonalRankingData {
    public string Ranking;
    public string GlobalRanking;
    public RankingStatus RankingStaus;
    public string Icon;
    public string Name;
    public string Point;
}
