/*
 * Manages the stamp catalogue and the stamps a user owns, including a board of up to eight slots
 * where owned stamps are placed. Shop and owned lists filter master and user records by their date
 * window and expiry flag. Expiry checks mark limited stamps that are past their window, and those
 * expired stamps feed the new-or-expired badge. Purchases run ExchangeConfirm for validation;
 * ProcessExchange then deducts gold or diamonds, grants the stamp through InsertStamp and writes
 * action and sink logs inside one storage transaction. AddDefaultStamp and EditStamp fill and
 * rearrange board slots, which are stored zero-based with -1 meaning unplaced.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using UnityEngine;
using AppData;
using BriteLix;
using GarveTec;

public class StampService : DomainService<MasterStamp>, IService
{
    private CRUD<UserInfo> _userInfoCrud;
    private CRUD<UserStamp> _userStampCrud;
    /// <summary>
    /// The number of stamps AddDefaultStamp grants and places; it is also the owned-count threshold
    /// below which that method runs again.
    /// </summary>
    public const int TOTAL_DEFAULT_STAMP = 7;
    /// <summary>
    /// Bounds for the one-based position that EditStamp accepts; stored positions are one less, so
    /// 0 to 7.
    /// </summary>
    public static readonly int MIN_POSITION = 1;
    public static readonly int MAX_POSITION = 8;
    /// <summary>
    /// The master stamp id that AddDefaultStamp skips when granting defaults.
    /// </summary>
    public const string REMOVE_STAMP_ID = "5";

    public StampService()
    {
        Init();
    }

    public void Init()
    {
        fda = CRUDFactory.GetCRUDByModel<MasterStamp>();
        _userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        _userStampCrud = CRUDFactory.GetCRUDByModel<UserStamp>();
    }

    public List<MasterStamp> GetShopStamp()
    {
        // Keeps in-window stamps that are sold in the shop. Ordering by IsOwned puts unowned
        // stamps (false) before owned ones, then orders by Ordering.
        var listShopStamp = fda.GetListAll().Where(s => TimeHelper.InDate(s.StartDate, s.EndDate) && s.IsInShop).
                            OrderBy(m => m.IsOwned).ThenBy(m => m.Ordering).ToList();
        return listShopStamp;
    }

    public List<UserStamp> GetMyStamp()
    {
        // Returns owned stamps whose master window is current and that are not flagged expired.
        // Every board lookup below builds on this list, so an expired stamp drops out of its slot
        // even though its position is never cleared.
        return _userStampCrud.GetListAll().Where(s => TimeHelper.InDate(s.MasterStamp.StartDate, s.MasterStamp.EndDate) && !s.IsExpired).ToList();
    }

    public List<UserStamp> GetEditedStamp()
    {
        // Slots are zero-based and -1 marks an unplaced stamp, so this returns the board in slot
        // order.
        return GetMyStamp().Where(s => s.IsUsing && s.StampPosition > -1).OrderBy(m => m.StampPosition).ToList();
    }

    public UserStamp GetStampByPosition(int position)
    {
        return GetMyStamp().FirstOrDefault(s => s.IsUsing && s.StampPosition == position);
    }

    public void CheckExpiredStamp()
    {
        // An EndDate greater than zero marks a limited stamp, so stamps with no end date are never
        // expired here. Each matched stamp is written back even when it was already flagged.
        var listStamp = _userStampCrud.GetListAll().Where(s => s.MasterStamp.EndDate > 0 && !TimeHelper.InDate(s.MasterStamp.StartDate, s.MasterStamp.EndDate))
                        .ToList();
        for (int i = 0; i < listStamp.Count; i++)
        {
            if (!listStamp[i].IsExpired)
            {
                listStamp[i].IsExpired = true;
            }
            _userStampCrud.Update(listStamp[i]);
        }
    }

    public List<UserStamp> GetExpiredStamp()
    {
        return _userStampCrud.GetListAll().Where(s => s.IsExpired).ToList();
    }

    public void RemoveExpiredStamp(string StampId)
    {
        var stamp = _userStampCrud.FindById(StampId);
        if (stamp != null)
            _userStampCrud.Delete(stamp);
    }

    public bool IsHaveNewOrExpiredStamp()
    {
        // InsertStamp sets this flag whenever it grants or revives a stamp with notification on.
        if (SF.Get<UserPreferenceService>().GetBool(GameDefine.IS_HAVE_NEW_STAMP))
        {
            return true;
        }
        if (GetExpiredStamp().Count > 0)
        {
            return true;
        }
        return false;
    }

    public List<UserStamp> SortFilterStamp(FilterStampType filterType = FilterStampType.ALL, SortStampType sortStampType = SortStampType.NONE)
    {
        var listStamp = GetMyStamp();

        // LIMIT and UNLIMIT split on the same EndDate rule as CheckExpiredStamp: a value above
        // zero means time-limited.
        switch (filterType)
        {
            case FilterStampType.ALL:
                break;
            case FilterStampType.LIMIT:
                listStamp = listStamp.Where(m => m.MasterStamp.EndDate > 0).ToList();
                break;
            case FilterStampType.UNLIMIT:
                listStamp = listStamp.Where(m => m.MasterStamp.EndDate <= 0).ToList();
                break;
        }

        switch (sortStampType)
        {
            case SortStampType.LAST_RECEIVE:
                // Most recently received first.
                listStamp = listStamp.OrderByDescending(o => o.ReceivedDate).ToList();
                break;
            case SortStampType.ALPHABET_JP:
                // A case-insensitive comparer under the Japanese culture orders titles by that
                // culture's collation rules.
                CultureInfo provider = new CultureInfo("ja-JP");
                StringComparer TestSts = StringComparer.Create(provider, true);
                listStamp = listStamp.OrderBy(o => o.MasterStamp.Title, TestSts).ToList();
                break;
        }

        return listStamp.ToList();
    }

    public void AddDefaultStamp()
    {
        UserPreferenceService preferenceService = SF.Get<UserPreferenceService>();
        // Runs on first launch, or whenever the user owns fewer than seven stamps. InsertStamp
        // leaves owned, unexpired stamps untouched, so a rerun only fills gaps.
        if (!preferenceService.GetBool(GameDefine.ALREADY_HAVE_DEFAULT_STAMP)
            || _userStampCrud.GetListAll().Count < TOTAL_DEFAULT_STAMP)
        {
            // Master ids are ordered numerically, and int.Parse throws on any non-numeric id.
            // Example: ids 10, 2, 9 sort as 2, 9, 10, not in text order.
            var stampList = fda.GetListAll().OrderBy(s => int.Parse(s.Id)).ToList();
            int count = 0;
            StorageHelper.Begin();
            for (int i = 0; i < stampList.Count; i++)
            {
                // Ignore this stamp
                if (stampList[i].Id == StampService.REMOVE_STAMP_ID)
                {
                    continue;
                }
                InsertStamp(stampList[i].Id);
                // count is the number of defaults granted so far, so the nth stamp targets slot
                // n-1: the first goes to slot 0 and the seventh to slot 6.
                count++;
                var curStamp = _userStampCrud.FindById(stampList[i].Id);
                var stampInPos = GetStampByPosition(count - 1);
                // A slot the user has already filled is kept; the granted stamp is then owned but
                // stays off the board.
                if (stampInPos == null)
                {
                    curStamp.IsUsing = true;
                    curStamp.StampPosition = count - 1;
                    _userStampCrud.Update(curStamp);
                }

                if (count >= TOTAL_DEFAULT_STAMP)
                {
                    break;
                }
            }
            // The flag and the granted stamps are committed together with the transaction begun
            // above.
            preferenceService.SetBool(GameDefine.ALREADY_HAVE_DEFAULT_STAMP, true);
            StorageHelper.Commit();
        }
    }

    public void ResetStampPosition(string stampId)
    {
        var stamp = _userStampCrud.FindById(stampId);
        if (stamp != null)
        {
            // IsUsing false with position -1 is the unplaced state that the board queries skip.
            stamp.IsUsing = false;
            stamp.StampPosition = -1;
            _userStampCrud.Update(stamp);
        }
    }

    /// <summary>
    /// Edit stamp for position
    /// </summary>
    public EditStampResult EditStamp(string stampSelectId, int basePosition)
    {
        var validateResult = new EditStampResult();
        validateResult.result = BusinessResult.SUCCESS;
        ValidateEditStamp(stampSelectId, basePosition, validateResult);
        if (validateResult.result == BusinessResult.FAIL)
        {
            return validateResult;
        }

        // Callers pass a one-based slot, but storage is zero-based, so basePosition 1 becomes slot
        // 0.
        int position = basePosition - 1;
        var currentStamp = GetStampByPosition(position);
        var stampToEdit = _userStampCrud.FindById(stampSelectId);
        int currentStampPosition = stampToEdit.StampPosition;
        // Placing a stamp in the slot it already holds returns success with no write.
        if (stampToEdit == currentStamp && position == currentStampPosition)
        {
            return validateResult;
        }

        StorageHelper.Begin();
        stampToEdit.StampPosition = position;
        stampToEdit.IsUsing = true;

        // The stamp that held the target slot takes the selected stamp's old slot. Example: A is
        // in slot 1 and B in slot 3, so EditStamp(A, 4) puts A in slot 3 and B in slot 1. If A was
        // unplaced (-1), B is taken off the board instead.
        if (currentStamp != null)
        {
                currentStamp.StampPosition = currentStampPosition;
                if (currentStampPosition == -1)
                {
                    currentStamp.IsUsing = false;
                }
                else
                {
                    currentStamp.IsUsing = true;
                }
            _userStampCrud.Update(currentStamp);
        }
        _userStampCrud.Update(stampToEdit);

        StorageHelper.Commit();

        return validateResult;
    }

    public void ValidateEditStamp(string stampSelectId, int position, EditStampResult result)
    {
        // Checks run in order and the first failure sets the code and message, so an unknown stamp
        // id is reported before a bad position.
        var stamp = _userStampCrud.FindById(stampSelectId);
        if (stamp == null)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_USER_STAMP_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_USER_STAMP_INVALID;
            return;
        }

        if (position < MIN_POSITION || position > MAX_POSITION)
        {
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_POSITION_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_POSITION_INVALID;
            return;
        }
    }

    public class ExchangeResult : BusinessResult
    {
        public PriceTypeEnum PriceType { get; set; }

        public int CurrentValue { get; set; }

        public int ExchangeValue { get; set; }

        public string ExchangeId { get; set; }
    }

    public class EditStampResult : BusinessResult
    {
        public static readonly int ERROR_CODE_CURRENT_EDIT_STAMP = 2000;

        public static readonly string ERROR_MESSAGE_CURRENT_EDIT_STAMP = "you cannot edit current stamp!";
    }

    public virtual ExchangeResult ExchangeConfirm(string stampId)
    {
        var result = new ExchangeResult();
        // Reads the master stamp from the database rather than from the cached listing.
        var masterStamp = fda.FindByIdFromDB(stampId);

        UserInfo userInfo = _userInfoCrud.FindOne();
        if (masterStamp == null || userInfo == null)
        {
            result.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
            result.result = BusinessResult.FAIL;
            return result;
        }

        var currentValue = 0;
        var notEnoughErrorCode = 0;
        var notEnoughErrorMessage = string.Empty;
        // Any price type other than gold or diamond leaves currentValue at 0 and the error code at
        // 0. A positive price then fails with an empty message.
        switch (masterStamp.PriceType)
        {
            case PriceTypeEnum.GOLD:
                // Balances are truncated to int before the comparison.
                currentValue = (int)userInfo.Gold;
                notEnoughErrorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_GOLD;
                notEnoughErrorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_GOLD;
                break;
            case PriceTypeEnum.DIAMOND:
                currentValue = (int)userInfo.Diamond;
                notEnoughErrorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
                notEnoughErrorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_DIAMOND;
                break;
        }

        // Example: a Gold balance of 150 against a price of 200 fails with the not-enough-gold
        // code, while 200 against 200 passes.
        if (currentValue < masterStamp.Price)
        {
            result.errorCode = notEnoughErrorCode;
            result.errorMessage = notEnoughErrorMessage;
            result.result = BusinessResult.FAIL;
            return result;
        }
        result.PriceType = masterStamp.PriceType;
        result.CurrentValue = currentValue;
        result.ExchangeValue = masterStamp.Price;
        result.ExchangeId = stampId;
        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public BusinessResult ProcessExchange(string exchangeId)
    {
        // Validation is rerun here, so the balance check and the deduction use the same rules.
        ExchangeResult validateResult = ExchangeConfirm(exchangeId);
        if (validateResult.result == BusinessResult.SUCCESS)
        {
            StorageHelper.Begin();

            // The user is loaded from the database, so the deduction applies to the stored
            // balance.
            UserInfo userInfo = _userInfoCrud.FindOneFromDB();
            var sendInfo = new DiamondSendInfo();
            switch (validateResult.PriceType)
            {
                case PriceTypeEnum.DIAMOND:
                    // sendInfo is passed to SpendDiamond and later read for its DiamondFree amount
                    // by the action record and the sink log.
                    userInfo.SpendDiamond(validateResult.ExchangeValue, sendInfo);
                    break;
                case PriceTypeEnum.GOLD:
                    userInfo.Gold -= validateResult.ExchangeValue;
                    break;
            }
            _userInfoCrud.Update(userInfo);

            var masterStamp = fda.FindByIdFromDB(validateResult.ExchangeId);
            if (masterStamp == null)
            {
                validateResult.result = BusinessResult.FAIL;
                validateResult.errorCode = BusinessResult.ERROR_CODE_DATA_INVALID;
                validateResult.errorMessage = BusinessResult.ERROR_MESSAGE_DATA_INVALID;
                return validateResult;
            }

            // Grants the stamp with notification on, so the new-stamp flag is set when the stamp
            // is new or revived.
            InsertStamp(exchangeId);
            var writer = ActionWriter.InitWithAction(new StampExchangeAction(
                masterStamp.PriceType, masterStamp.Price,
                masterStamp.Id, sendInfo));
            writer.Write();

            //Log Sink
            var LogEventSink = new SinkBuilder();
            if (validateResult.PriceType == PriceTypeEnum.DIAMOND)
            {
                DiamondGoldLog sinkLogDiamond =
                    new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE,
                        validateResult.ExchangeValue,ActionLogType.STAMP_EXCHANGE_ACTION.ToString(), sendInfo,
                        DiamondTypeEnum.FREE);

                // The free-diamond sink entry is logged only when the log object produces one;
                // amounts are written as negatives because they are a sink.
                if (sinkLogDiamond.GetSink() != null)
                {
                    LogEventSink.AppendEntity(sinkLogDiamond.GetSink());
                    LogEventSink.Append("diaF_num", -sendInfo.DiamondFree);
                    // userInfo already reflects the deduction, so NumberBeforeEvent rebuilds the
                    // balance before the exchange from the current balance and the spent amount.
                    LogEventSink.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, (int)sendInfo.DiamondFree, TypeLogEnum.SINK));
                    LogEventSink.Append("stamp_id", exchangeId);

                    LANBETOLog.LogEvent(LogEventSink);
                }
            }
            else if (validateResult.PriceType == PriceTypeEnum.GOLD)
            {
                var goldLog = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.GOLD,
                    validateResult.ExchangeValue, ActionLogType.STAMP_EXCHANGE_ACTION.ToString());

                LogEventSink.AppendEntity(goldLog.GetSink());
                LogEventSink.Append("gold_num", -validateResult.ExchangeValue);
                LogEventSink.Append("gold_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.Gold, validateResult.ExchangeValue, TypeLogEnum.SINK));
                LogEventSink.Append("stamp_id", exchangeId);

                LANBETOLog.LogEvent(LogEventSink);
            }

            // The balance change, the stamp and the action record are committed together, and the
            // sync runs only after the commit.
            StorageHelper.Commit();

            UserDataSyncService.InvokeIfNeeded();
            return validateResult;
        }
		
        return validateResult;
    }

	public virtual BusinessResult InsertStamp(string stampId, bool needShowNotify = true)
    {
        var result = new BusinessResult();
		// An unknown master id returns a result whose result field was never set to SUCCESS.
		if (fda.FindById(stampId) == null)
		{
			return result;
		}
        var userStamp = _userStampCrud.FindById(stampId);
        var isExpireOrNew = false;

        // A stamp that was never owned gets a new record. An expired stamp is revived with a fresh
        // receive time and placed off the board. An owned, unexpired stamp is left unchanged but
        // still reports success.
        if (userStamp == null)
        {
            isExpireOrNew = true;
            var curStamp = new UserStamp(stampId);
            _userStampCrud.Update(curStamp);
        }
        else if (userStamp.IsExpired)
        {
            isExpireOrNew = true;
            userStamp.ReceivedDate = TimeHelper.CurrentTimeStamp();
            userStamp.StampPosition = -1;
            userStamp.IsExpired = false;
            userStamp.IsUsing = false;
            _userStampCrud.Update(userStamp);
        }

        if (isExpireOrNew && needShowNotify)
        {
            var preferenceService = SF.Get<UserPreferenceService>();
            if (!preferenceService.GetBool(GameDefine.IS_HAVE_NEW_STAMP))
            {
                preferenceService.SetBool(GameDefine.IS_HAVE_NEW_STAMP, true);
            }    
        }

        result.result = BusinessResult.SUCCESS;
        return result;
    }

    public void CheckExpiredStamp(string id)
    {
        var curUserStamp = _userStampCrud.FindById(id);
        if (curUserStamp != null)
        {
            // Single-stamp form of the expiry check: it does not filter on EndDate the way the
            // bulk version does, and it writes only when the flag actually changes.
            if (!TimeHelper.InDate(curUserStamp.MasterStamp.StartDate, curUserStamp.MasterStamp.EndDate) && !curUserStamp.IsExpired)
            {
                curUserStamp.IsExpired = true;
                _userStampCrud.Update(curUserStamp);
            }
        }
    }

    public MasterStamp GetStampByTitle(string title)
    {
        // Both sides are trimmed, but the comparison is otherwise exact and case-sensitive; the
        // first match is returned, or null if none matches.
        string trimedTitle = title.Trim();
        return fda.GetListAll().Where(s => s.Title.Trim() == trimedTitle).FirstOrDefault();
    }
}
