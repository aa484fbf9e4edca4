namespace AppData
{
    /// <summary>
    /// サーバー強制命令実行状態
    /// </summary>
    public enum UserServerCommandStatus
    {
        // デフォルト
        UserServerCommandStatusNone = 0,
        // 完了
        UserServerCommandStatusDone = 1,
        // エラー
        UserServerCommandStatusError = 2,
    }
}
