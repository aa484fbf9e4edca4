namespace AppData
{
    /// <summary>
    /// CRMイベント
    /// </summary>
    public enum UserCRMEventStatus
    {
        /// <summary>
        /// 新規作成
        /// </summary>
        UserCRMEventStatusNew = 0,
        /// <summary>
        /// 連携エラー
        /// </summary>
        UserCRMEventStatusError = 1,
        /// <summary>
        /// 連携成功(未処理)
        /// </summary>
        UserCRMEventStatusSent = 2,
        /// <summary>
        /// 処理完了
        /// </summary>
        UserCRMEventStatusDone = 3
    }
}
