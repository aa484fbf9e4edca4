/// <summary>
/// Members number 0 to 3 in order, and NORMAL is the default value.
/// </summary>
public enum TypeConfirm
{
    NORMAL,
    RARITY,//変更前のレア度確認
    STRENGTHEN,//最大強化値確認
    ALL//一部空き容量が足りないことを許容してLIMIT+同時にAPIを呼び出します
}
