/*
 * Performs the diamond-paid skill box extension synchronously. Submit loads the user and app
 * settings, ProcessLogic validates and mutates the user and writes action and sink logs, Persist
 * saves only on success, and a data sync follows. All of it runs on the calling thread and returns
 * the result directly.
 */
using System.Linq;
using AppData;
using CodeStage.AntiCheat.ObscuredTypes ;

public class ExtendSkillBoxBL
{
    private CRUD<UserInfo> userInfoCrud; 
	/// <summary>
	/// Loaded once when the instance is constructed and reloaded in Submit. A direct ProcessLogic
	/// call uses the construction-time setting.
	/// </summary>
	private MasterAppSetting AppSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne(); 
    private UserInfo userInfo;
  
	public class ExtendSkillBoxBLResult : BusinessResult
	{
		public ExtendSkillBoxBLResult ()
		{}

		public UserInfo UserInfoResult {
			get;
			set;
		}
		
		public int DiamondCost {
		    get;
		    set;
		}    
	}

	public ExtendSkillBoxBL ()
	{
         
	}

	/// <summary>
	/// Mutates the given userInfo in place but does not save it. Saving happens only through
	/// Persist.
	/// </summary>
	public ExtendSkillBoxBLResult ProcessLogic (UserInfo userInfo,int extendSkillBoxStep, int extendSkillBoxCost)
	{
		var result = new ExtendSkillBoxBLResult ();
        // The diamond balance is checked before the box cap, so a user short of diamonds with a
        // full box gets the not-enough-diamond error.
        if (userInfo.Diamond < extendSkillBoxCost)
        {
            result.UserInfoResult = userInfo;
            result.result = BusinessResult.FAIL;
            result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
            result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_DIAMOND;
        }
        else if ((int)userInfo.SkillBox >= AppSetting.MaxSkillBox)
		{
				result.UserInfoResult = userInfo;
				result.result = BusinessResult.FAIL;
				result.errorCode = BusinessResult.ERROR_CODE_JEWEL_BOX_IS_FULL;
				result.errorMessage = BusinessResult.ERROR_MESSAGE_JEWEL_BOX_IS_FULL;
		} 
        else 
		{
            int skillBoxBeforeEvent = (int)userInfo.SkillBox;
            // Caps at MaxSkillBox. With 48 boxes, a step of 5 and a maximum of 50, 53 exceeds 50,
            // so only 2 are added, while extendSkillBoxCost is charged in full.
            if ((int)userInfo.SkillBox + extendSkillBoxStep > AppSetting.MaxSkillBox){
            	userInfo.SkillBox += AppSetting.MaxSkillBox - skillBoxBeforeEvent;
            } else {
                userInfo.SkillBox += extendSkillBoxStep;
            }

			var diamondSendInfo = new DiamondSendInfo ();
            userInfo.SpendDiamond(extendSkillBoxCost, diamondSendInfo);
            result.UserInfoResult = userInfo;
			result.result = BusinessResult.SUCCESS;
            result.DiamondCost = extendSkillBoxCost;

            var dimensionService = SF.Get<DimensionService>();
            if (!dimensionService.IsUsedDiamond())
            {
                dimensionService.SetUsedDiamond();
            }
			ExtraSkillBoxAction action = new ExtraSkillBoxAction ((int)userInfo.SkillBox, extendSkillBoxCost, extendSkillBoxStep, diamondSendInfo);
			ActionWriter.InitWithAction(action).SetUserInfo(userInfo).Write ();
			GarveTec.SinkBuilder builder = new GarveTec.SinkBuilder ();
            var log = new DiamondGoldLog(TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE, extendSkillBoxCost, ActionLogType.EXTRA_SKILL_BOX.ToString(), diamondSendInfo, DiamondTypeEnum.FREE);
            // Only the free-diamond part recorded in diamondSendInfo is logged as a sink, and only
            // when GetSink returns a value.
            if (log.GetSink() != null)
            {
                builder.AppendEntity(log.GetSink());
                //log dia/gold from given 
                builder.Append("diaF_num", -diamondSendInfo.DiamondFree);
                builder.Append("diaF_before_balance", EntityUtil.NumberBeforeEvent((int)userInfo.DiamondFree, diamondSendInfo.DiamondFree, TypeLogEnum.SINK));
                GarveTec.LANBETOLog.LogEvent(builder);
            }
		}
        return result;
	}

	/// <summary>
	/// Relies on userInfoCrud, which is set only in Submit.
	/// </summary>
	private void Persist (ExtendSkillBoxBLResult result)
	{
		if (result.result == BusinessResult.SUCCESS) {
			userInfoCrud.Update(result.UserInfoResult);
		}
	}

	/// <summary>
	/// Reads the user with FindOneFromDB before processing. The sync for EXTEND_SKILL_BOX runs
	/// whether or not the extension succeeded.
	/// </summary>
	public BusinessResult Submit (int extendSkillBoxStep, int extendSkillBoxCost)
	{
        userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
		userInfo = userInfoCrud.FindOneFromDB();
		AppSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne();
        ExtendSkillBoxBLResult result = ProcessLogic(userInfo, extendSkillBoxStep, extendSkillBoxCost);
		Persist (result);
        UserDataSyncService.SyncForLogic(DataLogicType.EXTEND_SKILL_BOX);
        return result;
    }    
}
