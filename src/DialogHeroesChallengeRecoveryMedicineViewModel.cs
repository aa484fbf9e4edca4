/*
 * A dialog view model that shows how many hero-challenge reset medicines the user holds and how
 * many would remain after one use. It either spends one through HeroesChallengeService or switches
 * to the special shop. Each bound property raises NotifyProperty when it is set.
 */
using AppData;

public class DialogHeroesChallengeRecoveryMedicineViewModel : DialogContext
{

	private string _currentItemAmo;
	private string _afterUsedAmo;
	private bool _isHaveItem;


	public string CurrentItemAmo {
		get{ return _currentItemAmo; }
		set{ _currentItemAmo = value;NotifyProperty ("CurrentItemAmo", _currentItemAmo);}
	}

	public string AfterUsedAmo {
		get{ return _afterUsedAmo; }
		set{ _afterUsedAmo = value;NotifyProperty ("AfterUsedAmo", _afterUsedAmo);}
	}

	public bool IsHaveItem {
		get{ return _isHaveItem; }
		set{ _isHaveItem = value;NotifyProperty ("IsHaveItem", _isHaveItem);}
	}
		
	public override void BeforeShow ()
	{
		base.BeforeShow ();
		// If no user info is found, the properties keep their earlier values.
		UserInfo userInfo = SF.Get<UserInfoService>().FindOne();    
		if(userInfo != null) {
			CurrentItemAmo =" "+ userInfo.HeroesChallengeResetMedicine;
			// The after-use value is the held count minus one plus GameDefine.DIAMOND_UNIT, so 3
			// held shows 2 followed by that unit.
			AfterUsedAmo = (userInfo.HeroesChallengeResetMedicine - 1)+GameDefine.DIAMOND_UNIT;
			IsHaveItem = userInfo.HeroesChallengeResetMedicine > 0;
		}
	}
	public void OnClickUse(){
		// The dialog closes only when the service returns SUCCESS. Any other result leaves it
		// open.
		if (IsHaveItem) {
			BusinessResult businessResult = SF.Get<HeroesChallengeService>().ProcessLogicResetMedicine();
			if (businessResult.result == BusinessResult.SUCCESS) {
				DialogCallBack (0);
			}
		}
	}

	public void OnClickBuy(){
		SceneManager.Instance.SwitchState(ContextEnum.SCENE_SPECIAL_SHOP);
	}

	public void OnClickClose(){
		DialogCallBack (0);
	}

}
