using UnityEngine;

/// <summary>
/// UserDataServiceで返すエラーコード
/// </summary>
public enum UserDataServiceError
{
    /// <summary>
    /// ネットワークのエラー
    /// </summary>
    NETWORK_ERROR,

    /// <summary>
    /// その他のエラー
    /// </summary>
    ERROR
}
