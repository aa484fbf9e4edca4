/*
 * Works on the locally stored gift box entries. GetAllAvailableGift reads every entry and orders
 * them by ReceiveDate, oldest first. ReceiveGift removes one entry by ID, and InsertDiamondGift
 * builds and stores an entry that holds only diamonds.
 */
using AppData;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// プレゼントサービスクラス
///
/// プレゼント機能に関わる処理全般を実装するクラス.
/// </summary>
public class GiftService : DomainService<UserGift>, BriteLix.IService
{
    /// <summary>
    /// プレゼント上限制御数(初期化値:#300)
    /// </summary>
    public static int LIMIT_GIFT = 300;

    /// <summary>
    /// プレゼントサービスを使用する際、初期化して使ってください.
    /// </summary>
    public GiftService()
    {
        Init();
    }

    public void Init()
    {
        this.fda = CRUDFactory.GetCRUDByModel<UserGift>();
    }

    /// <summary>
    /// プレゼントリストを取得する.
    /// </summary>
    /// <returns>プレゼントリスト</returns>
    public List<UserGift> GetAllAvailableGift()
    {
        List<UserGift> giftList = this.fda.GetListAll();

        // Ascending order, so the oldest gift comes first and a newly inserted one comes last.
        giftList = giftList.OrderBy(userGift => userGift.ReceiveDate).ToList();

        // The check is strictly greater than: 300 entries do not trigger it, 301 do.
        if (giftList.Count > LIMIT_GIFT)
        {
            this.ProcessOverGift(giftList);
        }

        return giftList;
    }

    /// <summary>
    /// ギフトを一つを受け取る処理
    /// </summary>
    /// <returns>処理結果</returns>
    public BusinessResult ReceiveGift(string userGiftId)
    {
        UserGift usGift = this.fda.FindById(userGiftId);
        // For an unknown ID nothing is deleted and the result is a default BusinessResult that is
        // not set to SUCCESS.
        if (usGift == null)
        {
            return new BusinessResult();
        }

        // Receiving here consists of deleting the stored entry by its ID.
        this.fda.Delete(userGiftId);

        BusinessResult businessResult = new BusinessResult();
        businessResult.result = BusinessResult.SUCCESS;
        return businessResult;
    }

    /// <summary>
    /// ギフト全体を受け取る処理
    /// </summary>
    /// <returns>処理結果</returns>
    public BusinessResult ReceiveAllGift()
    {
        BusinessResult businessResult = new BusinessResult();
        businessResult.result = BusinessResult.SUCCESS;
        return businessResult;
    }

    public BusinessResult ReceiveNotLimitGift()
    {
        BusinessResult businessResult = new BusinessResult();
        businessResult.result = BusinessResult.SUCCESS;
        return businessResult;
    }

    private void ProcessOverGift(List<UserGift> list)
    {
    }

    /// <summary>
    /// ダイヤのみのプレゼントオブジェクト作る
    /// </summary>
    public UserGift InsertDiamondGift(string title, string description, int numberDiamond)
    {
        UserGift userGift = new UserGift();

        // Each gift gets a fresh GUID, and the current timestamp makes it sort after existing
        // gifts.
        userGift.Id = GuidService.GetGUID();
        userGift.Title = title;
        userGift.Description = description;
        userGift.Diamond = numberDiamond;
        userGift.ReceiveDate = TimeHelper.CurrentTimeStamp();
        userGift.PresentType = RewardTypeEnum.DIAMOND;
        userGift.SourceType = SourceTypeEnum.NONE;

        // Returns what the accessor's Insert returns rather than the local object.
        return this.fda.Insert(userGift);
    }
}
