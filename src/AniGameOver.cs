/*
 * Plays a game-over animation when enabled, then after a delay decides whether to reveal a retry
 * button and fades it in. The visibility test needs a live battle with a stage and an area that is
 * not HEROES_CHALLENGE, and a COMPLETED stage record. It also needs the right retry parameters:
 * either set for single battles, the multi set plus host role for multi battles. A retry click
 * runs ordered gates (full boxes, locked area, area time window, play-count limit, ticket
 * shortage, stamina). Each gate shows a dialog and stops, most ending the quest through
 * OnFinishQuest; otherwise it clears the battle cache and switches to team selection.
 * CheckGameOverHaveRetry repeats the visibility test without touching the UI.
 */
using UnityEngine;


public class AniGameOver : MonoBehaviour
{
	[SerializeField]
	private Animator animator;
	[SerializeField]
	private GameObject aniGameOverGo;
	public GameObject Retry;
	public GameObject Block;
	public CanvasGroup CanvasGroup;

	/// <summary>
	/// Turns on the game-over object and fires SHOW, then hands CheckShowRetry to Run.After with a
	/// longer delay (3.35 versus 2) when the battle view model reports IsShowTip, or 2 when any
	/// link in that chain is null.
	/// </summary>
	private void OnEnable() {
		GameObject gameOverGo = aniGameOverGo;
		Battle.Utils.ActiveObject(gameOverGo,true);
		animator.SetTrigger("SHOW");

		Battle.BattleControl battleControl = Ref.Battle();
		if(battleControl != null && battleControl.mapping != null && battleControl.mapping.battleViewModel != null && battleControl.mapping.battleViewModel.IsShowTip) {
			Run.After(3.35f, CheckShowRetry);
		} else {
			Run.After(2f, CheckShowRetry);
		}
	}
	/// <summary>
	/// Hides the game-over object and fires IDLE; unlike OnEnable and EndShow, the animator is
	/// null-checked here.
	/// </summary>
	private void OnDisable() {
		GameObject gameOverGo = aniGameOverGo;
		Battle.Utils.ActiveObject(gameOverGo,false);
		if(animator != null)
			animator.SetTrigger("IDLE");
	}

	/// <summary>
	/// Fires HIDE and returns 1.1 for a score battle, or 2.4 otherwise, including when no battle or
	/// model is found.
	/// </summary>
	public float EndShow() {
		animator.SetTrigger("HIDE");

		Battle.BattleControl battleControl = Ref.Battle();
		if(battleControl != null && battleControl.model != null && battleControl.model.IsScoreBattle) {
			return 1.1f;
		}

		return 2.4f;
	}

	/// <summary>
	/// Deactivating this object makes Unity call OnDisable, which hides the game-over object and
	/// resets the animator.
	/// </summary>
	public void OnAnimationComplete() {
		this.gameObject.SetActive(false);
	}

	/// <summary>
	/// Tween callback from CheckShowRetry; writes each value of the 0 to 1 tween straight into the
	/// CanvasGroup alpha.
	/// </summary>
	public void UpdateAlpha(float val) {
		CanvasGroup.alpha = val;
	}

	/// <summary>
	/// Shows Retry only if every condition in the chain holds. CheckGameOverHaveRetry must keep the
	/// same conditions so both agree on whether a retry exists.
	/// </summary>
	public void CheckShowRetry() {
		Battle.BattleControl battleControl = Ref.Battle();
		if(battleControl != null && battleControl.model != null && 
			battleControl.model.stage != null && battleControl.model.Area != null &&
			battleControl.model.Area.AreaType != AreaTypeEnum.HEROES_CHALLENGE) {
			if(battleControl.model.BattleInfo == Battle.BattleType.SINGLE) {
				// Single battles accept either the single or the multi retry parameters.
				if(CommonLogicManager.Instance.PassParamsSingleRetry != null || 
				CommonLogicManager.Instance.PassParamsMultiRetry != null) {
					AppData.UserStage userStage = SF.Get<StageService>().FindById(battleControl.model.stage.Id);
					if(userStage != null && userStage.StatusType == QuestStatusTypeEnum.COMPLETED) {
						DialogTipsBattleViewModel viewmodel = GameObject.FindObjectOfType<DialogTipsBattleViewModel>();
						if(viewmodel != null) {
							viewmodel.ShowButtonRetry();
						}
						
						// Fades the CanvasGroup from 0 to 1 over 0.25 seconds while Retry is
						// switched on.
						LeanTween.value(this.gameObject,0,1,0.25f).setOnUpdate(UpdateAlpha);
						Retry.SetActive(true);
					}
				}
			}else if((battleControl.model.BattleInfo == Battle.BattleType.MULTI) || (battleControl.model.BattleInfo == Battle.BattleType.MULTI_BOT)) {

				// In multi and multi-bot battles only the local player flagged Master gets a
				// retry, and only with multi parameters.
				if(battleControl.model.Mine != null && battleControl.model.Mine.Master &&
				CommonLogicManager.Instance.PassParamsMultiRetry != null) {
					AppData.UserStage userStage = SF.Get<StageService>().FindById(battleControl.model.stage.Id);
					if(userStage != null && userStage.StatusType == QuestStatusTypeEnum.COMPLETED) {
						DialogTipsBattleViewModel viewmodel = GameObject.FindObjectOfType<DialogTipsBattleViewModel>();
						if(viewmodel != null) {
							viewmodel.ShowButtonRetry();
						}

						LeanTween.value(this.gameObject,0,1,0.25f).setOnUpdate(UpdateAlpha);
						Retry.SetActive(true);
					}
				}
			}
		}

		// Block is turned off on every path, whether or not Retry was shown; BlockScreen turns it
		// back on.
		Block.SetActive(false);
	}

	/// <summary>
	/// Gates run in this order and the first failing one shows its dialog and returns. The ticket
	/// and stamina dialogs do not close into OnFinishQuest; every other dialog does.
	/// </summary>
	public void OnClickRetry() {
		Battle.BattleControl battleControl = Ref.Battle();
		if(battleControl != null && battleControl.model != null && 
			battleControl.model.stage != null && battleControl.model.Area != null &&
			battleControl.model.Area.AreaType != AreaTypeEnum.HEROES_CHALLENGE) {
			
			// Later lines dereference userArea and userStage directly, so both lookups must find a
			// record.
			AppData.UserArea userArea = SF.Get<AreaService>().FindById(battleControl.model.Area.Id);
			AppData.UserStage userStage = SF.Get<StageService>().FindById(battleControl.model.stage.Id);

			if(SF.Get<UserInfoService>().isMonsterBoxFull() ||
				SF.Get<UserInfoService>().isSkillBoxFull()) {
				SceneManager.Instance.ShowMessageDialog(GameDefine.FULL_BOX,
					" ",(object[] p)=> { OnFinishQuest(); });
				return;
			}

			if(userArea.MasterArea != null && userArea.MasterArea.IsLockMonpass) {
				SceneManager.Instance.ShowMessageDialog(GameDefine.BLOCK_AREA_FOR_MONPASS_USER,
					" ",(object[] p)=> { OnFinishQuest(); });
				return;
			}

			// Computed up front; only its errorCode is read, in the ticket-shortage checks below.
			BusinessResult checkValidateStage = SF.Get<StageService>().PlayStageValidate(userStage.Id, false, true);

			// True when either retry parameter set is flagged as a ticket event; a ticket event
			// skips the time-window gate below.
			bool isTickerEvent = (CommonLogicManager.Instance.PassParamsMultiRetry != null && CommonLogicManager.Instance.PassParamsMultiRetry.IsTicketEvent) ||
			(CommonLogicManager.Instance.PassParamsSingleRetry != null && CommonLogicManager.Instance.PassParamsSingleRetry.IsTicketEvent);
			BusinessResult validateArea = SF.Get<AreaService>().ValidateArea(userArea.Id);
			// activeArea is the negation of CheckInTimeArea, so the dialog below appears when that
			// check is false for a non-ticket-event retry.
			bool activeArea = !SF.Get<AreaService>().CheckInTimeArea(userArea);
			if (!isTickerEvent && activeArea) {
				string failDesc = SF.Get<AreaService>().GetTextAreaDailyAndGuerrillaQuest(userArea);
				// A non-empty description is formatted into RESET_PER_DAY_AREA; an empty one falls
				// back to the EXPIRED_AREA message.
				if (!string.IsNullOrEmpty(failDesc)) {
					SceneManager.Instance.ShowMessageDialog(" ",
						string.Format(GameDefine.RESET_PER_DAY_AREA, failDesc),(object[] p)=> { OnFinishQuest(); });
				} else {
					SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA,
						string.Empty,(object[] p)=> { OnFinishQuest(); });
				}
				return;	
			}
			
			// A limit of 0 is never enforced here. Example: LimitPlayTimes 3 and CurrentPlayTime 3
			// picks a dialog by ResetType. A reset type outside the four listed falls through and
			// the retry continues.
			if(userArea != null && userArea.MasterArea != null && userArea.CurrentPlayTime == userArea.MasterArea.LimitPlayTimes && userArea.MasterArea.LimitPlayTimes != 0) {
				if(userArea.MasterArea.ResetType == LimitBuyTypeEnum.DAILY) {
					SceneManager.Instance.ShowMessageDialog(" ",
						GameDefine.RESET_DAILY_AREA,(object[] p)=> { OnFinishQuest(); });
					return;
				}else if(userArea.MasterArea.ResetType == LimitBuyTypeEnum.WEEKLY) {
					SceneManager.Instance.ShowMessageDialog(" ",
						GameDefine.RESET_WEEKLY_AREA,(object[] p)=> { OnFinishQuest(); });
					return;
				}else if(userArea.MasterArea.ResetType == LimitBuyTypeEnum.MONTHLY) {
					SceneManager.Instance.ShowMessageDialog(" ",
						GameDefine.RESET_MONTHLY_AREA,(object[] p)=> { OnFinishQuest(); });
					return;
				}else if(userArea.MasterArea.ResetType == LimitBuyTypeEnum.NO_RESET) {
					SceneManager.Instance.ShowMessageDialog(GameDefine.EXPIRED_AREA,
						string.Empty,(object[] p)=> { OnFinishQuest(); });
					return;
				}
			}

			if(battleControl.model.BattleInfo == Battle.BattleType.SINGLE) {
				if(CommonLogicManager.Instance.PassParamsSingleRetry != null ||
				CommonLogicManager.Instance.PassParamsMultiRetry != null) {

					if(CommonLogicManager.Instance.PassParamsSingleRetry != null) {
						// Stops only when the stage check reported a ticket shortage and the retry
						// is a ticket event or the area is a TICKET area; the single and multi
						// parameter sets are checked in turn.
						if((CommonLogicManager.Instance.PassParamsSingleRetry.IsTicketEvent ||
							userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)  &&
							checkValidateStage.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET) {
							SceneManager.Instance.ShowMessageDialog(GameDefine.RETRY_TICKET,
								" ",(object[] p)=> { OnFinishQuest(); });
							return;
						}
					}

					if(CommonLogicManager.Instance.PassParamsMultiRetry != null) {
						if((CommonLogicManager.Instance.PassParamsMultiRetry.IsTicketEvent ||
							userArea.MasterArea.AreaType == AreaTypeEnum.TICKET)  &&
							checkValidateStage.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET) {
							SceneManager.Instance.ShowMessageDialog(GameDefine.RETRY_TICKET,
								" ",(object[] p)=> { OnFinishQuest(); });
							return;
						}
					}
				}
			}else if((battleControl.model.BattleInfo == Battle.BattleType.MULTI) || 
				(battleControl.model.BattleInfo == Battle.BattleType.MULTI_BOT)) {
				if(battleControl.model.Mine != null && battleControl.model.Mine.Master &&
					CommonLogicManager.Instance.PassParamsMultiRetry != null) {

					if((CommonLogicManager.Instance.PassParamsMultiRetry.IsTicketEvent ||
						userArea.MasterArea.AreaType == AreaTypeEnum.TICKET) &&
						checkValidateStage.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_TICKET) {
						SceneManager.Instance.ShowMessageDialog(GameDefine.RETRY_TICKET,
							" ",(object[] p)=> { OnFinishQuest(); });
						return;
					}
				}
			}

			// Only the not-enough-stamina message stops the flow here, compared by errorMessage.
			// Confirming that dialog calls OnRegenStamina, and any other result continues to the
			// scene switch.
			BusinessResult validateResult = SF.Get<StageService>().SelectStage(userArea.Id, userStage.Id);
			if(validateResult.errorMessage == BusinessResult.ERROR_MESSAGE_NOT_ENOUGH_STAMINA) {
				SceneManager.Instance.ShowConfirmNewDialog(GameDefine.HEADER_NOT_ENOUGHT_STAMINA,
					GameDefine.TITLE_NOT_ENOUGH_STAMINA, GameDefine.CONTENT_NOT_ENOUGH_STAMINA,
					OnRegenStamina);
				return;
			}

			if(battleControl.model.BattleInfo == Battle.BattleType.SINGLE) {
				BlockScreen();
				
				// Single parameters take precedence over multi ones; multi parameters lead to the
				// multi-host team selection scene.
				if(CommonLogicManager.Instance.PassParamsSingleRetry != null) {
					SceneManager.Instance.ClearCacheAfterBattle(delegate { 
						SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM,CommonLogicManager.Instance.PassParamsSingleRetry.CovertToPassParams());
					});

					// The scene switch runs inside the ClearCacheAfterBattle callback, while
					// isLockScreenFade is set right after the clear is requested.
					SceneManager.Instance.isLockScreenFade = true;
				}else if(CommonLogicManager.Instance.PassParamsMultiRetry != null) {
					SceneManager.Instance.ClearCacheAfterBattle(delegate {
						SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST,CommonLogicManager.Instance.PassParamsMultiRetry.CovertToPassParams());
					});

					SceneManager.Instance.isLockScreenFade = true;
				}
			}else if((battleControl.model.BattleInfo == Battle.BattleType.MULTI) ||
				(battleControl.model.BattleInfo == Battle.BattleType.MULTI_BOT)) {
				// Non-host players in a multi battle reach this point without any effect, and
				// Block stays off for them.
				if(battleControl.model.Mine != null && battleControl.model.Mine.Master &&
					CommonLogicManager.Instance.PassParamsMultiRetry != null) {
					BlockScreen();
					SceneManager.Instance.ClearCacheAfterBattle(delegate { 
						SceneManager.Instance.SwitchState(ContextEnum.SCENE_SELECT_TEAM_MULTI_HOST,CommonLogicManager.Instance.PassParamsMultiRetry.CovertToPassParams());
					});

					SceneManager.Instance.isLockScreenFade = true;
				}
			}
		}
	}

	public void BlockScreen() {
		Block.SetActive(true);
	}

	/// <summary>
	/// Does nothing when the battle view model is unavailable; otherwise it shows Block before
	/// calling OnScreenTab.
	/// </summary>
	public void OnFinishQuest() {
		Battle.BattleControl battleControl = Ref.Battle();
		if(battleControl != null && battleControl.mapping != null && battleControl.mapping.battleViewModel != null) {
			BlockScreen();
			battleControl.mapping.battleViewModel.OnScreenTab();
		}
	}

	/// <summary>
	/// Submit(true) returns its result directly. On success the whole OnClickRetry gate chain runs
	/// again from the top before the stamina sync is issued.
	/// </summary>
	public void OnRegenStamina(params object[] args) {
		UpdateStaminaBL updateStaminaBL = new UpdateStaminaBL();
		UpdateStaminaBL.UpdateStaminaResult result =
			updateStaminaBL.Submit(true) as UpdateStaminaBL.UpdateStaminaResult;
		if (result.result == BusinessResult.SUCCESS) {
			OnClickRetry();
			UserDataSyncService.SyncForLogic(DataLogicType.RESTORE_STAMINA);
		} else if (result.result == BusinessResult.FAIL) {
			// A diamond shortage offers the shop through OnGoToDiamondShop; a result that is
			// neither SUCCESS nor FAIL shows nothing.
			if (result.errorCode == BusinessResult.ERROR_CODE_NOT_ENOUGH_DIAMOND) {
				SceneManager.Instance.ShowConfirmDialog(GameDefine.NOT_ENOUGH_DIAMOND_TITLE,
					GameDefine.MESSAGE_BUY_DIAMOND,
					OnGoToDiamondShop);
			} else if (result.errorCode == BusinessResult.ERROR_CODE_STAMINA_IS_FULL) {
				SceneManager.Instance.ShowMessageDialog(
					GameDefine.STAMINA_IS_FULL_NOT_RECOVERY_TITLE,
					GameDefine.STAMINA_IS_FULL_NOT_RECOVERY);
			} else {
				SceneManager.Instance.ShowMessageDialog(
					"Error",result.errorMessage);
			}
		}
	}

	/// <summary>
	/// The mission checked depends on VersionControl.IsApplyPushMissionV2. The buy-coin dialog
	/// opens only when that mission is DONE, otherwise a forced BLOCK_SHOP message appears.
	/// </summary>
	public void OnGoToDiamondShop(params object[] args) {
		AppData.UserMission userMissionV1;
		if (!VersionControl.IsApplyPushMissionV2) {
			userMissionV1 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_4);
		} else {
			userMissionV1 = SF.Get<MissionService>().GetUserMission(GameDefine.MISSION_VER2_5);
		}
		
		if (userMissionV1 != null && userMissionV1.StatusType == MissionStatusTypeEnum.DONE) {
			SceneManager.Instance.ShowCustomDialog(ContextEnum.DIALOG_BUY_COIN, null, null);
		} else {
			SceneManager.Instance.ShowForceMessageDialog(GameDefine.BLOCK_SHOP, string.Empty);
		}
	}
}

/// <summary>
/// Same conditions as CheckShowRetry, returning true where that method would show Retry and false
/// in every other case.
/// </summary>
public class CheckGameOverHaveRetry {
	public static bool CheckHaveRetry() {
		Battle.BattleControl battleControl = Ref.Battle();
		if(battleControl != null && battleControl.model != null && 
			battleControl.model.stage != null && battleControl.model.Area != null &&
			battleControl.model.Area.AreaType != AreaTypeEnum.HEROES_CHALLENGE) {
			if(battleControl.model.BattleInfo == Battle.BattleType.SINGLE) {
				if(CommonLogicManager.Instance.PassParamsSingleRetry != null || 
				CommonLogicManager.Instance.PassParamsMultiRetry != null) {
					AppData.UserStage userStage = SF.Get<StageService>().FindById(battleControl.model.stage.Id);
					if(userStage != null && userStage.StatusType == QuestStatusTypeEnum.COMPLETED) {
						return true;
					} else {
						return false;
					}
				}
			}else if((battleControl.model.BattleInfo == Battle.BattleType.MULTI) || (battleControl.model.BattleInfo == Battle.BattleType.MULTI_BOT)) {

				if(battleControl.model.Mine != null && battleControl.model.Mine.Master &&
				CommonLogicManager.Instance.PassParamsMultiRetry != null) {
					AppData.UserStage userStage = SF.Get<StageService>().FindById(battleControl.model.stage.Id);
					if(userStage != null && userStage.StatusType == QuestStatusTypeEnum.COMPLETED) {
						return true;
					}
				}
			}
		}
		return false;
	}
}
