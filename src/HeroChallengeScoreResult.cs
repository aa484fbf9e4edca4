using System.Collections.Generic;

/// <summary>
/// Logs the end of a heroes challenge battle: the season, area and stage, the player's guild, how it
/// ended (WinType: win, lose or time-out when the area expired), the battle's own result, and the final
/// score with its parts.
/// </summary>
public class HeroChallengeScoreResult : ActionBase
{
    public ResultTypeEnum WinType;
    public ResultTypeEnum BattleResult;
    public string GuildId;

    private string SeasonId;
    private string AreaId;
    private string StageId;
    private Dictionary<string, object> FinalResult;
    private int Score;

    public HeroChallengeScoreResult(Battle.Battle model)
    {
        actionType = ActionLogType.HERO_CHALLENGE_SCORE_RESULT;
        if (model != null)
        {
            SeasonId = model.HeroChallengeSeasonId;
            AreaId = model.Area != null ? model.Area.Id : string.Empty;
            StageId = model.stage != null ? model.stage.Id : string.Empty;
            if (model.FinalResult != null)
            {
                FinalResult = model.FinalResult.ToDict();
                Score = model.FinalResult.TotalScore;
            }
        }
    }

    public override Dictionary<string, object> Serialize()
    {
        Dictionary<string, object> dictRet = new Dictionary<string, object>();
        dictRet.Add("season_id", SeasonId);
        dictRet.Add("area_id", AreaId);
        dictRet.Add("stage_id", StageId);
        dictRet.Add("guild_id", GuildId);
        dictRet.Add("win_type", WinType.ToString());
        dictRet.Add("battle_result", BattleResult.ToString());
        if (FinalResult != null)
        {
            dictRet.Add("final_result", FinalResult);
            dictRet.Add("score", Score);
        }
        return dictRet;
    }
}
