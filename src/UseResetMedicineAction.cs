/*
 * Holds the season, user and area ids passed in when a reset medicine is used, tags the action
 * USE_RESET_MEDICINE, and serializes the three ids as a dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リセット薬を使用したときに呼ぶアクション
/// </summary>
public class UseResetMedicineAction : ActionBase {
    public UseResetMedicineAction(string seasonId, string userId, string areaId) {
        actionType = ActionLogType.USE_RESET_MEDICINE;
        this.SeasonId = seasonId;
        this.UserId = userId;
        this.AreaId = areaId;
    }

    string SeasonId { get; set; }
    string UserId { get; set; }
    string AreaId { get; set; }

    /// <summary>
    /// Values are passed through exactly as given to the constructor, null included.
    /// </summary>
    public override Dictionary<string, object> Serialize()
    {
        return new Dictionary<string, object>()
        {
            {"user_id", UserId},
            {"season_id", SeasonId},
            {"area_id", AreaId},
        };
    }
}
