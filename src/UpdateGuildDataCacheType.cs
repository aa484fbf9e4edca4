/// <summary>
/// ギルドキャッシュを取り直すタイプ
/// </summary>
public enum UpdateGuildDataCacheType
{
    /// <summary>
    /// 全てのキャッシュを取り直す
    /// </summary>
    UPDATE_ALL,
    /// <summary>
    /// ユーザーギルドを取り直す
    /// </summary>
    UPDATE_USER_GUILD,
    /// <summary>
    /// ユーザーギルドメンバーを取り直す
    /// </summary>
    UPDATE_USER_MEMBER
}
