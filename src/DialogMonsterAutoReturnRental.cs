using AppData;

/// <summary>
/// Tells the player that the borrowed monster went back to its owner by itself when its rental time
/// ran out (RentalService.CheckAutoReturnRental, once for each such return). It shows that monster;
/// OK closes it and, from a team selection that dropped its confirm for it, goes back to My Page.
/// </summary>
public class DialogMonsterAutoReturnRental : DialogContext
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

		// Any argument count other than one leaves the monster unset.
		if (args != null && args.Length == 1)
		{
			this.UserMonster = (UserMonster)args[0];
		}
	}

	public void OnClickOK()
	{
		DialogCallBack((int)BaseContext.ResultType.YES);
		if (SceneManager.Instance.CurrentState != null && SceneManager.Instance.CurrentState.ContextEnum != ContextEnum.SCENE_MYPAGE)
		{
			SceneManager.Instance.SwitchState(ContextEnum.SCENE_MYPAGE);
		}
	}
}
