/*
 * Recharges the player's stamina over time, or restores it at once for a diamond cost, and saves
 * the changed user record. Submit loads the single UserInfo through a CRUD from CRUDFactory and
 * runs ProcessLogic (time-based) or ProcessLogicRestore (diamond-based) with the current
 * timestamp. Persist then writes the record back, but only when the result is SUCCESS. Stamina
 * gains one point per STAMINA_RECHARGE_MILISECONDS, measured from StaminaUpdateDate, and that
 * anchor is set to 0 whenever stamina is full. Persist reads the userInfoCrud field that Submit
 * assigns, so it depends on Submit having run first.
 */
using UnityEngine;
using GarveTec;

public class UpdateStaminaBL
{
    /// <summary>
    /// One stamina point per 180000 ms, which is three minutes. It is a mutable static, so changing
    /// it alters every calculation in this class at once.
    /// </summary>
    public static int STAMINA_RECHARGE_MILISECONDS = 180000;
    /// <summary>
    /// Assigned by Submit, TimeToFullStamina and TimeToPushFullStamina, and read by Persist.
    /// </summary>
    CRUD<AppData.UserInfo> userInfoCrud;
    AppData.UserInfo userInfoRef;

    /// <summary>
    /// Pairs the BusinessResult outcome fields with the UserInfo object that was checked or
    /// changed, so callers get the updated record back.
    /// </summary>
    public class UpdateStaminaResult : BusinessResult
    {
        public static int ERROR_CODE_CURRENT_STAMINA_IS_FULL = BusinessResult.ERROR_CODE_STAMINA_IS_FULL;

        public AppData.UserInfo UserInfoResult { get; set; }
    }

    public UpdateStaminaBL()
    {
    }

    /// <summary>
    /// Returns seconds to refill, charging one full interval for each missing point and ignoring
    /// time already spent since StaminaUpdateDate. For example, max 50 and stamina 45 gives 5 *
    /// 180000 / 1000 = 900. It returns 0 when stamina is at or above max.
    /// </summary>
    public static long GetElapseTime(AppData.UserInfo userInfo)
    {
        if (userInfo.Stamina >= userInfo.StaminaMax)
        {
            return 0;
        }
        return ((userInfo.StaminaMax - userInfo.Stamina) * STAMINA_RECHARGE_MILISECONDS) / 1000;
    }

    /// <summary>
    /// Processes the logic.
    /// Return userInfo and type of result (SUCCESS or FAIL)
    /// </summary>
    /// <returns>The logic.</returns>
    /// <param name="userInfo">User info.</param>
    /// <param name="currentTime">Current time as milisecond.</param>
    public UpdateStaminaResult ProcessLogic(AppData.UserInfo userInfo, long currentTime)
    {
        // On null input this object is returned without any result or error fields being set.
        UpdateStaminaResult resultObj = new UpdateStaminaResult();
        if(userInfo == null) {
            return resultObj;
        }
        // When stamina is already full, the recharge anchor is cleared and FAIL is returned.
        // Because the result is not SUCCESS, Submit's Persist does not write this reset.
        if (userInfo.Stamina >= userInfo.StaminaMax)
        {
            userInfo.StaminaUpdateDate = 0;
            resultObj.UserInfoResult = userInfo;
            resultObj.result = BusinessResult.FAIL;
            resultObj.errorCode = UpdateStaminaResult.ERROR_CODE_CURRENT_STAMINA_IS_FULL;
            resultObj.errorMessage = BusinessResult.ERROR_MESSAGE_STAMINA_IS_FULL;
            return resultObj;
        }

        // Integer division keeps only whole points. For example, anchor 1,000,000 and current
        // 1,500,000 give a delta of 500,000, which is 2 points; the remaining 140,000 ms count
        // toward the next point.
        long delta = currentTime - userInfo.StaminaUpdateDate;
        long valueStaminaRecharge = delta / STAMINA_RECHARGE_MILISECONDS;

        // If less than one interval has passed, the result is FAIL with no error code and nothing
        // is changed.
        if (valueStaminaRecharge > 0)
        {
            userInfo.Stamina = userInfo.Stamina + (int)valueStaminaRecharge;

            #region update stamina_updateDate

            // Moves the anchor forward only by the intervals actually converted, so leftover time
            // is kept. For example, 1,000,000 + 2 * 180000 = 1,360,000.
            long sincePoint = userInfo.StaminaUpdateDate + (valueStaminaRecharge * STAMINA_RECHARGE_MILISECONDS);
            // Points beyond max are discarded, and an anchor of 0 marks stamina as full with no
            // recharge running.
            if (userInfo.Stamina > userInfo.StaminaMax)
            {
                userInfo.Stamina = userInfo.StaminaMax;
                sincePoint = 0;
            }

            // With an anchor of 0, delta is the whole timestamp, so the point count is large and
            // usually clamped. The anchor then becomes currentTime rather than sincePoint.
            if (userInfo.StaminaUpdateDate == 0)
            {
                //truong hop lan dau login khong tinh dien thoi gian da thoat khoi game, dien thoi gian hien tai luon
                userInfo.StaminaUpdateDate = currentTime;
            }
            else
            {
                userInfo.StaminaUpdateDate = sincePoint;
            }
            #endregion

            resultObj.UserInfoResult = userInfo;
            resultObj.result = BusinessResult.SUCCESS;
            return resultObj;
        }
        else
        {
            resultObj.UserInfoResult = userInfo;
            resultObj.result = BusinessResult.FAIL;
        }

        return resultObj;
    }

    /// <summary>
    /// Spends RESTORE_STAMINA_COST diamonds to add a full StaminaMax on top of the current stamina,
    /// then writes an action log and a diamond sink log. The diamond check runs before the
    /// full-stamina check, so a player who lacks diamonds gets the not-enough-diamond error even
    /// when stamina is full.
    /// </summary>
    public UpdateStaminaResult ProcessLogicRestore(AppData.UserInfo userInfo, long currentTime)
    {
        UpdateStaminaResult resultObj = new UpdateStaminaResult();
        if (userInfo.Diamond < GameDefine.RESTORE_STAMINA_COST)
        {
            resultObj.UserInfoResult = userInfo;
            resultObj.result = BusinessResult.FAIL;
            resultObj.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
            resultObj.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_DIAMOND;
            return resultObj;
        }
        if (userInfo.Stamina >= userInfo.StaminaMax)
        {
            userInfo.StaminaUpdateDate = 0;
            resultObj.UserInfoResult = userInfo;
            resultObj.result = BusinessResult.FAIL;
            resultObj.errorCode = UpdateStaminaResult.ERROR_CODE_CURRENT_STAMINA_IS_FULL;
            resultObj.errorMessage = BusinessResult.ERROR_MESSAGE_STAMINA_IS_FULL;
            return resultObj;
        }
        // Stamina may exceed StaminaMax here. For example, stamina 10 with max 50 becomes 60, and
        // the result is then capped at MAX_VALUE_STAMINA_FOR_UI.
        userInfo.Stamina = userInfo.Stamina + userInfo.StaminaMax;
        //hack for NV-3049
        if (userInfo.Stamina > GameDefine.MAX_VALUE_STAMINA_FOR_UI)
        {
            userInfo.Stamina = GameDefine.MAX_VALUE_STAMINA_FOR_UI;
        }
        // An existing non-zero anchor is kept as it is; only a zero anchor is replaced.
        if (userInfo.StaminaUpdateDate == 0)
        {
            //truong hop lan dau login khong tinh dien thoi gian da thoat khoi game, dien thoi gian hien tai luon
            userInfo.StaminaUpdateDate = currentTime;
        }

        // This object is passed to SpendDiamond and read afterwards by both logs, so the logging
        // must stay after the spend.
        DiamondSendInfo diamondSendInfo = new DiamondSendInfo();
        userInfo.SpendDiamond(GameDefine.RESTORE_STAMINA_COST, diamondSendInfo);
        resultObj.UserInfoResult = userInfo;
        resultObj.result = BusinessResult.SUCCESS;

        // NV-2901
        try
        {
            // Any exception here is caught and logged, so the restore still returns SUCCESS.
            DimensionService service = SF.Get<DimensionService>();
            if (!service.IsUsedDiamond())
            {
                service.SetUsedDiamond();
            }
        }
        catch (System.Exception ex)
        {
            Debug.LogError("~~~~~" + ex.Message);
        }

        #region write action log
        // Logs the stamina value after the restore and cap.
        RestoreStaminaAction action = new RestoreStaminaAction((int)userInfo.Stamina, GameDefine.RESTORE_STAMINA_COST, diamondSendInfo);

        ActionWriter actionWriter = ActionWriter.InitWithAction(action);
        actionWriter.SetUserInfo(userInfo);
        actionWriter.Write();
        #endregion
        
        #region log diamond use stamina
        SinkBuilder sink = new SinkBuilder();
        DiamondGoldLog logDiamond = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE, GameDefine.RESTORE_STAMINA_COST, ActionLogType.RESTORE_STAMINA.ToString(), diamondSendInfo, DiamondTypeEnum.FREE);
        // The sink event is written only when GetSink returns a value. The free-diamond count is
        // logged as a negative number, and the before-balance is derived from the post-spend
        // DiamondFree.
        if (logDiamond.GetSink() != null)
        {
            sink.AppendEntity(logDiamond.GetSink());
            sink.Append("diaF_num", -diamondSendInfo.DiamondFree);
            sink.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, (int)diamondSendInfo.DiamondFree, TypeLogEnum.SINK));
            LANBETOLog.LogEvent(sink);
        }
        #endregion

        return resultObj;
    }

    /// <summary>
    /// Saves the record only for SUCCESS results, using the CRUD that Submit stored in the field.
    /// </summary>
    void Persist(UpdateStaminaResult result)
    {
        if (result.result == BusinessResult.SUCCESS)
        {
            userInfoCrud.Update(result.UserInfoResult);
        }
    }

    /// <summary>
    /// Process update stamina and save it to db. return result of submitting.
    /// </summary>
    /// <returns>The submit.</returns>
    public BusinessResult Submit(bool isRestore = false)
    {
        // The CRUD and the user record are fetched fresh on every call.
        userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
        userInfoRef = userInfoCrud.FindOne();
        UpdateStaminaResult result = new UpdateStaminaResult();
        if (isRestore)
        {
            result = ProcessLogicRestore(userInfoRef, TimeHelper.CurrentTimeStamp());
        }
        else
        {
            result = ProcessLogic(userInfoRef, TimeHelper.CurrentTimeStamp());
        }

        Persist(result);
        return result;
    }

    //thoi gian cho hoi full stamina, tinh bang giay
    public long TimeToFullStamina()
    {
        // Returns 0 when no CRUD is available. Otherwise it returns full-refill seconds minus the
        // whole seconds since the anchor. For example, 900 s needed with the anchor 100 s ago
        // gives 800. When StaminaUpdateDate is 0, the whole current time in seconds is subtracted,
        // so the value becomes negative.
        userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
        if (userInfoCrud == null)
        {
            return 0;
        }
        AppData.UserInfo userInfoRef = userInfoCrud.FindOne();
        long valueTime = ((userInfoRef.StaminaMax - userInfoRef.Stamina) * UpdateStaminaBL.STAMINA_RECHARGE_MILISECONDS) / 1000;
        return valueTime - (TimeHelper.CurrentTimeStamp() / 1000 - userInfoRef.StaminaUpdateDate / 1000);
    }
    public long TimeToPushFullStamina()
    {
        userInfoCrud = CRUDFactory.GetCRUDByModel<AppData.UserInfo>();
        if (userInfoCrud == null)
        {
            return 0;
        }
        AppData.UserInfo userInfoRef = userInfoCrud.FindOne();
        // Returns 0 when stamina is strictly above half of max. For example, 30/50 gives 0, while
        // 25/50 (exactly 0.5) goes on to the calculation.
        if(((float)userInfoRef.Stamina/(float)userInfoRef.StaminaMax) > 0.5f){
            return 0;
        }
        long valueTime = ((userInfoRef.StaminaMax - userInfoRef.Stamina) * UpdateStaminaBL.STAMINA_RECHARGE_MILISECONDS) / 1000;
        return valueTime - (TimeHelper.CurrentTimeStamp() / 1000 - userInfoRef.StaminaUpdateDate / 1000);
    }
}
