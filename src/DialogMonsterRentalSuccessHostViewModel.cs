/*
 * Shows the host the monster that was rented out. PassParams binds exactly one UserMonster, and
 * OnClickOK closes the dialog with YES through DialogCallBack.
 */
using AppData;
using Foundation.Databinding.Model;

public class DialogMonsterRentalSuccessHostViewModel : DialogContext
{

	private UserMonster _userMonster;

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

	

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);

		if (args != null && args.Length == 1)
		{
			this.UserMonster = (UserMonster)args[0];
		}
	}

	public void OnClickOK()
	{
		DialogCallBack((int)BaseContext.ResultType.YES);
	}
}
