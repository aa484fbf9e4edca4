/// <summary>
/// Tip dialog that binds a MasterTip passed as its single argument; OK and Yes both report 0 and No
/// reports 1, and any other argument count keeps the previous tip.
/// </summary>
public class DialogTipViewModel : DialogContext
{
	private AppData.MasterTip _masterTip;

	public AppData.MasterTip MasterTip
	{
		get
		{
			return _masterTip;
		}
		set
		{
			_masterTip = value;
			NotifyProperty("MasterTip", value);
		}
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		if (args != null && args.Length == 1)
		{
			MasterTip = (AppData.MasterTip)args[0];
		}
	}

	public void OnClickOK()
	{
		DialogCallBack(0);
	}

	public void OnClickYes()
	{
		DialogCallBack(0);
	}

	public void OnClickNo()
	{
		DialogCallBack(1);
	}
}
