/// <summary>
/// ビジョンクエストのチャレンジ画面での表示モード
/// </summary>
public enum ViewModeRewardHeroesChallenge
{
    /// <summary>
    /// ギルドのランキング
    /// </summary>
    GUILD,
    /// <summary>
    /// 個人のランキング
    /// </summary>
    PERSONAL,
}
