using System;
using System.Collections.Generic;
using AppData;
using static CommonObj;

/// <summary>
/// The part of HeroesChallengeService that works on a battle (Battle.Battle): whether its area is
/// still open, and sending its score when it ends.
/// </summary>
public partial class HeroesChallengeService
{
    /// <summary>
    /// True when the battle can no longer count: its season is over or changed, battles are closed,
    /// or the area of the battle is no longer the one open now.
    /// </summary>
    public bool IsExpiredArea(Battle.Battle model)
    {
        MasterHeroesChallenge season = GetCurrentSeason();
        if (season == null || GetHeroesChallengeSeasonTime() != ArenaSeasonTime.BATTLE_TIME)
        {
            return true;
        }
        if (model == null)
        {
            return true;
        }
        if (!string.IsNullOrEmpty(model.HeroChallengeSeasonId) && model.HeroChallengeSeasonId != season.Id)
        {
            return true;
        }
        ItemDateTime slot = GetCurrentDateTime();
        MasterArea area = model.Area;
        return slot == null || area == null || slot.AreaInfo.Id != area.Id;
    }

    /// <summary>
    /// Sends the score of a finished battle; the callback gets the player's earlier best score of
    /// the season (-1 when unknown), and the season info returned is cached.
    /// </summary>
    public void GetEndBattleResult(ResultTypeEnum win, Battle.Battle model, Action<int> callBack)
    {
        MasterHeroesChallenge season = GetCurrentSeason();
        string seasonId = model != null && !string.IsNullOrEmpty(model.HeroChallengeSeasonId) ? model.HeroChallengeSeasonId : (season != null ? season.Id : string.Empty);
        APIEndBattleHeroesChallenge api = new APIEndBattleHeroesChallenge();
        api.OnComplete = (body) =>
        {
            int oldScore = -1;
            if (body != null)
            {
                oldScore = JsonParser.GetInt(body, "old_score", -1);
                SaveSeasonInfo(seasonId, new UserHeroesChallengeSeasonInfo(body));
            }
            if (callBack != null)
            {
                callBack(oldScore);
            }
        };
        api.OnErrorGUI = (apiRef, reason) =>
        {
            if (callBack != null)
            {
                callBack(-1);
            }
        };
        UserGuild guild = SF.Get<GuildService>().GetMyGuildInData();
        Dictionary<string, object> requestBody = new Dictionary<string, object>
        {
            {"season_id", SeasonIdValue(seasonId)},
            {"guild_id", guild != null ? guild.GuildId : string.Empty},
            {"win_type", win.ToString()},
        };
        if (model != null)
        {
            requestBody.Add("area_id", model.Area != null ? model.Area.Id : string.Empty);
            requestBody.Add("stage_id", model.stage != null ? model.stage.Id : string.Empty);
            if (model.FinalResult != null)
            {
                requestBody.Add("final_result", model.FinalResult.ToDict());
                requestBody.Add("score", model.FinalResult.TotalScore);
            }
        }
        api.Body = requestBody;
        api.Request();
    }
}
