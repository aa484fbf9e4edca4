// 覚醒可能判定
public enum ValidateAwake
{
    /// <summary>
    /// Success is 0, so a default value already reads as success.
    /// </summary>
    Success, // 成功!
    Limit, // Max値到達
    Level, // レベル不足
    MaxAwake,    // 空き覚醒数不足
    Rartiry, // レア度が足りない
}
