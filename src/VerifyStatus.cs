/// <summary>
/// VerifyDone is 0, so an unset status reads as done.
/// </summary>
public enum VerifyStatus
{
    VerifyDone,//完了
    VerifyFail,//失敗
    VerifyPending//人間による再確認中
}
