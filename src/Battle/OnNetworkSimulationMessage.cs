namespace Battle
{
    // プリミティブ型で処理を取りまとめることで、
    // 可搬性を向上させる
    public delegate void OnRpcBytes(byte[] msg);
}
