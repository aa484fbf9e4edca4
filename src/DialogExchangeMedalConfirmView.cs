/*
 * Asks the player to confirm a medal exchange. PassParams takes the exchange entry and shows the
 * user's rare medal count next to the count left afterwards, for example 120 held and a cost of 50
 * shows 70. YES answers 1 only when the network is available, NO answers 0.
 */
using AppData;
using Foundation;
using UnityEngine;

public class DialogExchangeMedalConfirmView : DialogContext
{
	#region Property
	private int _amoRareMedal;
	public int AmoRareMedal
	{
		get{ return _amoRareMedal;}
		set{ _amoRareMedal = value; NotifyProperty("AmoRareMedal", _amoRareMedal);}
	}

	private int _rareMedalUser;
	public int RareMedalUser
	{
		get{ return _rareMedalUser;}
		set{ _rareMedalUser = value; NotifyProperty("RareMedalUser", _rareMedalUser);}
	}

	private MasterMedalExchange _masterMedalExchange;
	public MasterMedalExchange MasterMedalExchange
	{
		get{ return _masterMedalExchange;}
		set{ _masterMedalExchange = value; NotifyProperty("MasterMedalExchange", value);}
	}
	#endregion

	public override void PassParams(params object[] args)
	{
		base.PassParams (args);
		// Only a single argument is accepted; any other count leaves the fields unset.
		if (args != null && args.Length == 1) {
			MasterMedalExchange = (MasterMedalExchange)args [0];
			UserInfo user = SF.Get<UserInfoService>().FindOne ();
			RareMedalUser = (int)user.RareMedal;
			AmoRareMedal = (int)user.RareMedal - MasterMedalExchange.MedalValue;
		}
	}

	public void OnClickNO()
	{
		DialogCallBack (0);
	}

	public void OnClickYES()
	{
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            // Without a network the dialog is hidden with no callback result.
            Hide();
        }
        else
        {
            DialogCallBack(1);
        }
	}
}
