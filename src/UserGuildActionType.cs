/// <summary>
/// Implicit values follow declaration order from 0 to 6, so append new actions after BUY_PASS_BONUS
/// to keep existing numbers.
/// </summary>
public enum UserGuildActionType
{
    /// <summary>
    /// クエスト初クリア
    /// </summary>
    CLEAR_QUEST,
    /// <summary>
    /// PVP
    /// </summary>
    PLAY_PVP,
    /// <summary>
    /// ガチャ
    /// </summary>
    PLAY_GACHA,
    /// <summary>
    /// 特別なお店
    /// </summary>
    PLAY_SPECIAL_SHOP,
    /// <summary>
    /// キャンペーンガチャ
    /// </summary>
    PLAY_CAMPAIGN_GACHA,
    /// <summary>
    /// 期間限定ガチャ
    /// </summary>
    PLAY_ONE_TIME_GACHA,
    /// <summary>
    /// パスボーナス
    /// </summary>
    BUY_PASS_BONUS
}
