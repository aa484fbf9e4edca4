/// <summary>
/// NONE is 0 and the default, and ENABLE_CHECKSUM_FILE is 1.
/// </summary>
public enum UserPreferenceType
{
    /// <summary>
    /// なし
    /// </summary>
    NONE,
    /// <summary>
    /// チェックサムによるアセットファイル検証が有効にするかどうか
    /// </summary>
    ENABLE_CHECKSUM_FILE
}
