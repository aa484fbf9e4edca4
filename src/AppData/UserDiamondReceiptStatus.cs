/*
 * Lists the states of a diamond receipt; the explicit values 0 to 3 fix each number regardless of
 * member order.
 */
namespace AppData
{
    public enum UserDiamondReceiptStatus
    {
	    /**
	     * 新規作成
	     */
	    UserDiamondReceiptStatusNew = 0,
	    // 作成失敗
	    UserDiamondReceiptStatusFail = 1,
	    /**
	     * ダイヤ付与済み
	     */
	    UserDiamondReceiptStatusAddedCoin = 2,
	    /**
	     * 事後処理完了
	     */
	    UserDiamondReceiptStatusCompleted = 3
    }
}
