/*
 * Requests the legend ranking through APIRankingLegend and passes the success and error callbacks
 * through unchanged. The body holds one key, "user_list", set to the single UserID string.
 */
using System;
using System.Collections.Generic;

public static class RankingInfoService
{
    public static void GetRankingLegendList(string UserID, Action<Dictionary<string, object>> onComplete, Action<APIBase<Dictionary<string, object>>, string> onError)
    {
        APIRankingLegend apiRanking = new APIRankingLegend();
        apiRanking.OnComplete = (body) =>
        {
            onComplete.Invoke(body);
        };

        apiRanking.OnErrorGUI = (apiRef, reason) =>
        {
            onError.Invoke(apiRef, reason);
        };

        Dictionary<string, object> _body = new Dictionary<string, object>() 
        {
            { "user_list", UserID }
        };
        apiRanking.Body = _body;
        apiRanking.Request();
    }
}
