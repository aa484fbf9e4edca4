/// <summary>
/// 表示モード
/// </summary>
public enum ViewMode
{
    /// <summary>
    /// 自分の
    /// </summary>
    Myselft,
    /// <summary>
    /// 他ユーザーの
    /// </summary>
    Customer
}
