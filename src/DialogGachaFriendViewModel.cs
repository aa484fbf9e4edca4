/*
 * Confirms a friend-point gacha pull. PassParams needs exactly three arguments (MasterGacha,
 * price, quantity), builds the before/after friend-point text and clears the free skill-campaign
 * flag; OnClickYes then starts PlayGacha, which calls GachaService and either switches to the
 * friend gacha animation scene or shows the error.
 */
using UnityEngine;
using System.Collections;

public class DialogGachaFriendViewModel : DialogContext
{

	private AppData.MasterGacha _masterGacha;
	private int _price;
	private int _quantity;
	private string _friendPointChange;

	private UserInfoService userInfoService = SF.Get<UserInfoService>();
	private bool isProgress = false;

	public DialogGachaFriendViewModel()
	{

	}

	public AppData.MasterGacha MasterGacha
	{
		get { return _masterGacha; }
		set
		{
			_masterGacha = value;
			NotifyProperty("MasterGacha", value);
		}
	}

	public int Price
	{
		get { return _price; }
		set
		{
			_price = value;
			NotifyProperty("Price", value);
		}
	}

	public int Quantity
	{
		get
		{
			return _quantity;
		}
		set
		{
			_quantity = value;
			NotifyProperty("Quantity", _quantity);
		}
	}

	public string FriendPointChange
	{
		get { return _friendPointChange; }
		set
		{
			_friendPointChange = value;
			NotifyProperty("FriendPointChange", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);

		if (args != null && args.Length == 3)
		{
			isProgress = false;
			MasterGacha = (AppData.MasterGacha) args[0];
			Price = (int) args[1];
			Quantity = (int) args[2];
			// đếm điểm bạn bè
			int current = (int) userInfoService.FindOne().FriendPoint;
			int next = current - Price;
			// The current and remaining points are joined by an inline sprite tag; for example 500
			// points and a price of 200 give "500", the tag, then "300".
			FriendPointChange = current + "<sprite=11>" + next;
			
			//Hide skill 5 day
			CommonLogicManager.Instance.IsPlay5DayGachaSkill = false;
		}
	}

	public void OnClickYes()
	{
		if (!isProgress)
		{
			// Set before the network check and reset only by PassParams, so repeated taps start at
			// most one pull.
			isProgress = true;
			if (!SceneManager.Instance.CheckNetworkOk())
			{
				this.Hide();
				return;
			}

			StartCoroutine("PlayGacha");

			this.Hide();
		}
	}

	private IEnumerator PlayGacha()
	{
		SceneManager.Instance.SkipShowSystemDialog = true;

		var playGachaResult = SF.Get<GachaService>().PlayGacha(MasterGacha.Id, Quantity, false, string.Empty,
			string.Empty, false, false, null);

		yield return null;

		// SkipShowSystemDialog, set at the start, is restored only on failure; the error dialog
		// runs InitGacha when it is closed.
		if (playGachaResult.result != BusinessResult.FAIL)
		{
			SceneManager.Instance.SwitchStateWithRef(ContextEnum.SCENE_ANIMATION_GACHA, playGachaResult.userMonsterLst,
				playGachaResult.userSkillJewelLst, Quantity, MasterGacha.Id, AniGachaType.FRIEND, MasterGacha, playGachaResult.ListUserMaterialGacha());
		}
		else
		{
			this.Hide();
			SceneManager.Instance.ShowMessageDialog(" ", playGachaResult.errorMessage,
				(args) => { SceneManager.Instance.InitGacha(); });
			SceneManager.Instance.SkipShowSystemDialog = false;
		}
	}

	public void OnClickCancel()
	{
		this.Hide();
	}
}
