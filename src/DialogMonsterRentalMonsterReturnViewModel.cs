/*
 * Asks the user to confirm returning a rented monster. PassParams takes the UserMonster and a
 * string formatted into TimeAutoReturn through GameDefine.TIME_AUTO_RETURN, and the buttons answer
 * YES or NO through DialogCallBack.
 */
using AppData;
using Foundation.Databinding.Model;

public class DialogMonsterRentalMonsterReturnViewModel : DialogContext
{
	private UserMonster _userMonster;

	private string _timeAutoReturn;

	public UserMonster UserMonster
	{
		get
		{
			return this._userMonster;
		}
		set
		{
			this._userMonster = value;
			this.NotifyProperty("UserMonster", value);
		}
	}

	public string TimeAutoReturn
	{
		get
		{
			return this._timeAutoReturn;
		}
		set
		{
			this._timeAutoReturn = value;
			this.NotifyProperty("TimeAutoReturn", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);

		// Needs exactly two arguments; otherwise the bound values stay unchanged.
		if (args != null && args.Length == 2)
		{
			this.UserMonster = (UserMonster)args[0];
			TimeAutoReturn = string.Format(GameDefine.TIME_AUTO_RETURN, (string)args[1]);
		}
	}

	/// <summary>
	/// Answers NO instead of YES when CheckNetworkOk fails.
	/// </summary>
	public void OnClickYes()
	{
		if (!SceneManager.Instance.CheckNetworkOk())
		{
			DialogCallBack((int)BaseContext.ResultType.NO);
			return;
		}

		DialogCallBack((int)BaseContext.ResultType.YES);
	}

	public void OnClickNo()
	{
		DialogCallBack((int)BaseContext.ResultType.NO);
	}
}
