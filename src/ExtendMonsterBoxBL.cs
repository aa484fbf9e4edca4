/*
 * Runs a diamond-paid monster box extension on a background thread and reports the outcome through
 * callbacks. Submit loads the user and app settings, then calls ProcessLogic, which validates and
 * mutates the user off the main thread. Its callback hands the result to Persist, whose callback
 * triggers the data sync and then the caller's onFinish. The fields are shared between these
 * steps, so Submit must run first.
 */
using System;
using UnityEngine;
using AppData;
using CodeStage.AntiCheat.ObscuredTypes ;

public class ExtendMonsterBoxBL
{
	/// <summary>
	/// Assigned only in Submit. ProcessLogic and Persist both read it, so calling them without
	/// Submit leaves it unset.
	/// </summary>
	private CRUD<UserInfo> userInfoCrud;
	private MasterAppSetting AppSetting;
	private UserInfo userInfo;

	/// <summary>
	/// DiamondCost is filled only on success. Failure results keep its default of zero.
	/// </summary>
	public class ExtendMonsterBoxResult : BusinessResult
	{
		public ExtendMonsterBoxResult ()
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

	public ExtendMonsterBoxBL ()
	{		
	}

	/// <summary>
	/// Results are delivered through resultCallback rather than returned, because the work runs
	/// inside ThreadUtil.Run.
	/// </summary>
	public void ProcessLogic (String userInfoId, Action<ExtendMonsterBoxResult> resultCallback, int extendMonsterBoxStep, int extendMonsterBoxCost)
	{
		var result = new ExtendMonsterBoxResult ();
  
		ThreadUtil.Run (() =>  {
			// Reloads the user from the database by id inside the background work, replacing the
			// copy Submit read with FindOne.
			userInfo = userInfoCrud.FindByIdFromDB (userInfoId);
			if (userInfo.Diamond < extendMonsterBoxCost) {
				result.UserInfoResult = userInfo;
				result.result = BusinessResult.FAIL;
				result.errorCode = BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND;
				result.errorMessage = BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_DIAMOND;
			} else if ((int)userInfo.MonterBox >= AppSetting.MaxMonsterBox) {
				result.UserInfoResult = userInfo;
				result.result = BusinessResult.FAIL;
				result.errorCode = BusinessResult.ERROR_CODE_MONSTER_BOX_IS_FULL;
				result.errorMessage = BusinessResult.ERROR_MESSAGE_MONSTER_BOX_IS_FULL;
			} else {
				int monterBoxBeforeEvent = (int)userInfo.MonterBox;
				// Clamps the increase to the cap. For example, with 95 boxes, a step of 10 and a
				// maximum of 100, 105 exceeds 100, so only 5 are added. The full
				// extendMonsterBoxCost is still spent below.
				if ((int)(monterBoxBeforeEvent + extendMonsterBoxStep) > AppSetting.MaxMonsterBox){
					userInfo.MonterBox += AppSetting.MaxMonsterBox - monterBoxBeforeEvent;
				} else {
					userInfo.MonterBox += extendMonsterBoxStep;				    
                }

				var diamondSendInfo = new DiamondSendInfo ();
				userInfo.SpendDiamond (extendMonsterBoxCost, diamondSendInfo);
				result.UserInfoResult = userInfo;
				result.result = BusinessResult.SUCCESS;
				result.DiamondCost = extendMonsterBoxCost;

			    var dimensionService = SF.Get<DimensionService>();
			    if (!dimensionService.IsUsedDiamond())
			    {
			        dimensionService.SetUsedDiamond();
                }

				ExtraMonsterBoxAction action = new ExtraMonsterBoxAction ((int)userInfo.MonterBox, extendMonsterBoxCost, extendMonsterBoxStep, diamondSendInfo);
				ActionWriter.InitWithAction (action).SetUserInfo (userInfo).Write ();
				GarveTec.SinkBuilder builder = new GarveTec.SinkBuilder ();
				// The sink log is built from diamondSendInfo after SpendDiamond has received it.
				// The free-diamond count and the balance before the event are appended only when
				// GetSink returns a value.
				var log = new DiamondGoldLog (TypeLogEnum.SINK, EntityTypeEnum.DIAMOND_FREE, extendMonsterBoxCost, ActionLogType.EXTRA_MONSTER_BOX.ToString (), diamondSendInfo, DiamondTypeEnum.FREE);
				if (log.GetSink () != null) {
					builder.AppendEntity (log.GetSink ());
					//log dia/gold from given 
					builder.Append ("diaF_num", -diamondSendInfo.DiamondFree);
					builder.Append ("diaF_before_balance", EntityUtil.NumberBeforeEvent ((int)userInfo.DiamondFree, diamondSendInfo.DiamondFree, TypeLogEnum.SINK));
					GarveTec.LANBETOLog.LogEvent (builder);
				}				
			}
            return;
        }, onSuccess: () => {
        	resultCallback.Invoke(result);
		}, onFailed: (err) => {
			// Any exception in the background block overwrites the result as an exception failure
			// with no user. Persist then skips the update, because result is no longer SUCCESS.
			result.UserInfoResult = null;
			result.result = BusinessResult.FAIL;
			result.errorCode = BusinessResult.ERROR_CODE_EXCEPTION;
			result.errorMessage = BusinessResult.ERROR_MESSAGE_EXCEPTION;
			resultCallback.Invoke(result);
		});
	}

	/// <summary>
	/// Writes the user only for successful results. If the update throws, the result becomes an
	/// update-data failure, but onFinish still receives it.
	/// </summary>
	private void Persist (ExtendMonsterBoxResult result, Action<ExtendMonsterBoxResult> onFinish)
	{
		ThreadUtil.Run (() => {
			if (result.result == BusinessResult.SUCCESS)
			{
				userInfoCrud.Update (result.UserInfoResult);
			}
			return;
		}, onSuccess: () => {
			onFinish (result);
		}, onFailed: (err) => {
			result.result = BusinessResult.FAIL;
			result.errorCode = BusinessResult.ERROR_CODE_UPDATE_DATA;
			result.errorMessage = BusinessResult.ERROR_MESSAGE_UPDATE_DATA;
			onFinish (result);
		});
	}

	/// <summary>
	/// The chain runs ProcessLogic, then Persist, then the sync for EXTEND_MONSTER_BOX, then
	/// onFinish. The sync runs even when the purchase or the update failed.
	/// </summary>
	public void Submit (Action<BusinessResult> onFinish, int extendMonsterBoxStep, int extendMonsterBoxCost)
	{
        userInfoCrud = CRUDFactory.GetCRUDByModel<UserInfo>();
        userInfo = userInfoCrud.FindOne();

		AppSetting = CRUDFactory.GetCRUDByModel<MasterAppSetting> ().FindOne ();

		Action<ExtendMonsterBoxResult> resultBLCallback = (ExtendMonsterBoxResult res) => {
			Action<ExtendMonsterBoxResult> finalCallback = (ExtendMonsterBoxResult finalRes) => {
                UserDataSyncService.SyncForLogic(DataLogicType.EXTEND_MONSTER_BOX);
                onFinish((BusinessResult)finalRes);
			};
			Persist (res, finalCallback);
		};
		
		ProcessLogic (userInfo.Id, resultBLCallback, extendMonsterBoxStep, extendMonsterBoxCost);
	}
}
