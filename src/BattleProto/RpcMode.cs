namespace BattleProto
{
    /// <summary>
    /// Same numbers as GameProto.RPCMode: None 0, Others 1, All 2.
    /// </summary>
    public enum RpcMode
    {
        // RPCメソッドを呼ばない
        None,
        // 他人のオブジェクトにだけ送信, これが通常の使い方
        Others,
        // すべてのクライアントへ送信、 主にボスの召喚など特殊な場合
        All
    }
}
