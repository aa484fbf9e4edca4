/*
 * Explicitly numbered message types: GOODJOB is 0 and RENTAL_RELEASE is 1.
 */
namespace Com.Lanbeto.Noti5.Protobuf
{
    public enum MondraMsgType
    {
        // 感謝
        GOODJOB=0,
        // レンタル解放してくれた
        RENTAL_RELEASE =1,
    }

}
