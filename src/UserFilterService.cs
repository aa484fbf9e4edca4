/*
 * Loads each MasterUserFilter named in the list and the single UserInfo record through
 * CRUDFactory, then tests the filter's conditions against the player. Check walks the list and
 * stops at the first filter whose conditions all hold. CheckCondition picks the player value that
 * fits each condition type. Operation or CompareVersion then compare that value with the
 * condition's Param, and Holds turns the comparison's sign into the answer. Numeric text compares
 * as numbers and dotted versions compare part by part; anything else falls back to ordinal text
 * order.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using AppData;
using BriteLix;

/// <summary>
/// Decides whether the player is in the audience of a banner, gacha, mission, event or shop offer.
/// Each entry of a user filter list names a MasterUserFilter; a filter matches when every one of
/// its conditions holds for the player, and a list matches when it is empty or one of its filters
/// matches. A condition compares a value of the player (rank, login count, registration date ...)
/// with its parameter through its constraint.
/// </summary>
public class UserFilterService : IService
{
    /// <summary>
    /// Nothing is prepared here, because every check reads the player and master data from
    /// CRUDFactory when it runs.
    /// </summary>
    public void Init()
    {
    }

    public bool CheckValidUser(List<CommonObj.Item> userFilterList)
    {
        // Passing false makes every condition type count.
        return Check(userFilterList, false);
    }

    /// <summary>
    /// Like CheckValidUser, but only the registration-version conditions are looked at.
    /// </summary>
    public bool CheckFilterResgiterVersion(List<CommonObj.Item> userFilterList)
    {
        // Conditions of other types are skipped rather than failed, so a filter that holds only
        // non-version conditions matches here.
        return Check(userFilterList, true);
    }

    private bool Check(List<CommonObj.Item> userFilterList, bool registerVersionOnly)
    {
        // A null list is treated like an empty one and passes before any data is loaded.
        if (userFilterList == null || userFilterList.Count == 0)
        {
            return true;
        }
        var filterCrud = CRUDFactory.GetCRUDByModel<MasterUserFilter>();
        // If FindOne gives null, every condition fails in CheckCondition, but a filter with no
        // conditions at all still matches.
        UserInfo userInfo = CRUDFactory.GetCRUDByModel<UserInfo>().FindOne();
        foreach (CommonObj.Item item in userFilterList)
        {
            // Entries without an id, and ids with no MasterUserFilter row, are skipped. A list
            // made only of such entries reaches the final return false, unlike an empty list.
            if (item == null || string.IsNullOrEmpty(item.Id))
            {
                continue;
            }
            MasterUserFilter filter = filterCrud.FindById(item.Id);
            if (filter == null)
            {
                continue;
            }
            // Starts true, so a filter whose conditions are all skipped (or that has none)
            // matches.
            bool match = true;
            foreach (MasterFilterCondition condition in filter.MasterFilterConditions)
            {
                if (registerVersionOnly && condition.ConditionType != FilterConditionTypeEnum.REGISTER_VERSION)
                {
                    continue;
                }
                if (!CheckCondition(condition, userInfo))
                {
                    match = false;
                    // The first failing condition settles the filter, and the later ones are not
                    // evaluated.
                    break;
                }
            }
            if (match)
            {
                // One matching filter is enough: conditions are ANDed within a filter and filters
                // are ORed across the list.
                return true;
            }
        }
        return false;
    }

    private bool CheckCondition(MasterFilterCondition condition, UserInfo userInfo)
    {
        // Without a player record, no condition can be met.
        if (userInfo == null)
        {
            return false;
        }
        switch (condition.ConditionType)
        {
            case FilterConditionTypeEnum.REGISTER_VERSION:
                // Version text gets a part-wise comparison when both sides parse as
                // System.Version. For example, 1.10.0 is greater than 1.9.0, while plain text
                // order would put it lower.
                return CompareVersion(userInfo.AppVersion, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.REGISTER_DATE:
                return Operation(userInfo.RegisterDate, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.LAST_LOGIN:
                return Operation(userInfo.LastPlayDate, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.DEVICE_TYPE:
                // The device type comes from VersionControl rather than UserInfo and is compared
                // as its ToString text, so the Param must match that spelling and case.
                return Operation(VersionControl.GetDeviceType().ToString(), condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.BUY_COIN:
                return Operation(userInfo.BuyDiamondCount, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.DIAMOND:
                return Operation(userInfo.Diamond, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.TOTAL_LOGIN:
                return Operation((int)userInfo.TotalLogin, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.USER_RANK:
                return Operation(userInfo.Rank, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.USER_ID:
                return Operation(userInfo.Id, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.CUSTOMER_ID:
                return Operation(userInfo.CustomerId, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.WIN_EVRARIO:
                // The three achievement counts are read from AchievementService's record, which is
                // fetched again for each such condition.
                return Operation(Achievement().TotalWinEvraRioMode, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.WIN_GACHI:
                return Operation(Achievement().TotalWinGachiProMode, condition.ConstraintType, condition.Param);
            case FilterConditionTypeEnum.PLAY_PVP:
                return Operation(Achievement().TotalPVP, condition.ConstraintType, condition.Param);
            default:
                // No count of the player is kept for this condition, so it is not met.
                Logger.Log("UserFilterService: condition " + condition.ConditionType + " cannot be checked");
                return false;
        }
    }

    private static UserAchievementWrapper Achievement()
    {
        return SF.Get<AchievementService>().FindOne();
    }

    /// <summary>
    /// Version.TryParse accepts two to four numeric parts, so "1.2" parses but "1" does not. If
    /// either side fails to parse, both go to Operation: "2" against "10" then compares numerically
    /// as 2 &lt; 10.
    /// </summary>
    private static bool CompareVersion(string left, FilterConstraintTypeEnum constraint, string right)
    {
        Version l;
        Version r;
        if (Version.TryParse(left ?? string.Empty, out l) && Version.TryParse(right ?? string.Empty, out r))
        {
            // Version.CompareTo compares major, minor, build and revision in turn, and a missing
            // part ranks below a present one. So 1.2 compared with 1.2.0 is LESS_THAN.
            return Holds(l.CompareTo(r), constraint);
        }
        return Operation(left, constraint, right);
    }

    /// <summary>
    /// Maps a CompareTo-style sign to the constraint. For example, a comparison of -1 with
    /// LESS_THAN_OR_EQUAL gives true, and with NOT_EQUAL_TO also gives true.
    /// </summary>
    private static bool Holds(int comparison, FilterConstraintTypeEnum constraint)
    {
        switch (constraint)
        {
            case FilterConstraintTypeEnum.NONE:
                return true;
            case FilterConstraintTypeEnum.LESS_THAN:
                return comparison < 0;
            case FilterConstraintTypeEnum.EQUAL_TO:
                return comparison == 0;
            case FilterConstraintTypeEnum.NOT_EQUAL_TO:
                return comparison != 0;
            case FilterConstraintTypeEnum.GREATER_THAN:
                return comparison > 0;
            case FilterConstraintTypeEnum.LESS_THAN_OR_EQUAL:
                return comparison <= 0;
            case FilterConstraintTypeEnum.GREATER_THAN_OR_EQUAL:
                return comparison >= 0;
        }
        // A constraint value not listed above never holds.
        return false;
    }

    /// <summary>
    /// left (constraint) right: numbers compare as numbers, anything else as text. NONE always
    /// holds.
    /// </summary>
    public bool Operation(object left, FilterConstraintTypeEnum constraint, string right)
    {
        // Formatting with the invariant culture keeps a dot as the decimal separator (1.5, not
        // 1,5) on every device locale, so the numeric parse below still works. A null value stays
        // null.
        return Operation(left == null ? null : Convert.ToString(left, CultureInfo.InvariantCulture), constraint, right);
    }

    private static bool Operation(string left, FilterConstraintTypeEnum constraint, string right)
    {
        // Tested before any parsing, so NONE holds even when either side is null or unparsable.
        if (constraint == FilterConstraintTypeEnum.NONE)
        {
            return true;
        }
        double l;
        double r;
        // Both sides must parse for a numeric comparison. With left 9 and right 10 this gives 9 <
        // 10, whereas as text "9" sorts after "10".
        if (double.TryParse(left, NumberStyles.Float, CultureInfo.InvariantCulture, out l)
            && double.TryParse(right, NumberStyles.Float, CultureInfo.InvariantCulture, out r))
        {
            return Holds(l.CompareTo(r), constraint);
        }
        // The fallback is ordinal, case-sensitive character-code order, so "ios" and "IOS" are not
        // EQUAL_TO. A null side is compared as empty text.
        return Holds(string.CompareOrdinal(left ?? string.Empty, right ?? string.Empty), constraint);
    }
}
