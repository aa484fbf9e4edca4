/*
 * Holds the team shown in a confirmation dialog. PassParams takes a user-info object and a monster
 * list. It copies three list entries into slots 1 to 3 and the info's friend monster and nickname
 * into slot 4 and HelperName. Each value goes through a property that raises a change
 * notification. The OK and Cancel handlers report 0 and 1 through DialogCallBack.
 */
using System.Collections.Generic;

public class DialogConfirmSingleHeroesChallengeViewModel : DialogContext
{
	private AppData.UserMonster _userMonster1;
	private AppData.UserMonster _userMonster2;
	private AppData.UserMonster _userMonster3;
	private AppData.UserMonster _userMonster4;
	private string _helperName;

	public DialogConfirmSingleHeroesChallengeViewModel() { }

	public AppData.UserMonster UserMonster1 {
		get { return _userMonster1; }
		set {
			_userMonster1 = value;
			NotifyProperty("UserMonster1", _userMonster1);
		}
	}

	public AppData.UserMonster UserMonster2 {
		get { return _userMonster2; }
		set {
			_userMonster2 = value;
			NotifyProperty("UserMonster2", _userMonster2);
		}
	}

	public AppData.UserMonster UserMonster3 {
		get { return _userMonster3; }
		set {
			_userMonster3 = value;
			NotifyProperty("UserMonster3", _userMonster3);
		}
	}

	public AppData.UserMonster UserMonster4 {
		get { return _userMonster4; }
		set {
			_userMonster4 = value;
			NotifyProperty("UserMonster4", _userMonster4);
		}
	}

	public string HelperName {
		get { return _helperName; }
		set {
			_helperName = value;
			NotifyProperty("HelperName", _helperName);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams (args);

		// Only a two-element argument array is read. Either element may be null, and each is
		// checked separately below.
		if (args != null && args.Length == 2) {
			AppData.UserInfoCommon userInfoCommon = (AppData.UserInfoCommon)args [0];
			List<AppData.UserMonster> userMonsterList = (List<AppData.UserMonster>)args [1];


			// Slots 1 to 3 are filled only when the list has exactly three entries. A list of two
			// or four leaves all three slots holding their earlier values.
			if (userMonsterList != null && userMonsterList.Count == 3) {
				UserMonster1 = userMonsterList [0];
				UserMonster2 = userMonsterList [1];
				UserMonster3 = userMonsterList [2];
			}

			// A null info object leaves slot 4 and the helper name unchanged, even when slots 1 to
			// 3 were just filled.
			if (userInfoCommon != null) { 
				UserMonster4 = userInfoCommon.FriendMonster;
				HelperName = userInfoCommon.Nickname;
			}
		}
	}

	public void OnClickOK()
	{
		// 0 reports confirmation to the dialog's callback, and OnClickCancel reports 1.
		DialogCallBack (0);
	}

	public void OnClickCancel()
	{
		DialogCallBack (1);
	}
}
