/// <summary>
/// WebSocketの通信状態を示す
/// </summary>
public enum WebSocketNetworkStatus
{
    /// <summary>
    /// 通信無し
    /// </summary>
    Close,
    /// <summary>
    /// 接続中
    /// </summary>
    Conecting,
    /// <summary>
    /// 良い通信
    /// </summary>
    OpenStrong5,
    /// <summary>
    /// 良い通信
    /// </summary>
    OpenStrong4,
    /// <summary>
    /// 良い通信
    /// </summary>
    OpenStrong3,

    /// <summary>
    /// 悪い通信
    /// </summary>
    OpenStrong2,

    /// <summary>
    /// 悪い通信
    /// </summary>
    OpenStrong1,
}
