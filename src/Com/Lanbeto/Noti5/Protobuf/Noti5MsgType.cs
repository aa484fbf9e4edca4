/*
 * Explicitly numbered message types 0 to 3; these numbers, not member order, define each value.
 */
namespace Com.Lanbeto.Noti5.Protobuf
{
    public enum Noti5MsgType
    {
        // pingを含むすべてのメッセージ
        PING = 0,
        // 辞書型エンコードしているところに見られるように
        // "event"というリテラルを返す要素もあります。
        EVENT = 1,
        
        //　ハンドシェイク完了
        CONNECT_SUCCESS=2,

        TOKEN_INVALID = 3,
    }

}
