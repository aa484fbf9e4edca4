//ログの分類
public enum TypeLogEnum
{
    /// <summary>
    /// Implicit values run 0 to 3, so add new kinds after CONSUMPTION.
    /// </summary>
    SINK,//入り口
    SOURCE,//出口
    TRANSACTION,//課金
    CONSUMPTION//消費
}
