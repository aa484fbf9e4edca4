//レンタルのステータス 
public enum UserRentalStatusEnum
{
    //貸し出し中
    RENTAL,
    //貸し出し完了（報酬受け取り前）
    RELEASE
}
