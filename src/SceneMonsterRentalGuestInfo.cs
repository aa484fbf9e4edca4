using AppData;

/// <summary>
/// The other player of a rental session, opened from the confirm screens (host or guest) by a hold
/// on the player's icon: the name and level of the player's profile. The header's back returns to
/// the confirm screen, which kept its session open while this one shows.
/// </summary>
public class SceneMonsterRentalGuestInfo : SceneContext
{
	private UserInfoCommon _userInfoCommon;

	private string _userName;

	private int _rank;

	public UserInfoCommon UserInfoCommon
	{
		get
		{
			return this._userInfoCommon;
		}
		set
		{
			this._userInfoCommon = value;
			this.NotifyProperty("UserInfoCommon", value);
		}
	}

	public string UserName
	{
		get
		{
			return this._userName;
		}
		set
		{
			this._userName = value;
			this.NotifyProperty("UserName", value);
		}
	}

	public int Rank
	{
		get
		{
			return this._rank;
		}
		set
		{
			this._rank = value;
			this.NotifyProperty("Rank", value);
		}
	}

	protected override FooterButtonType ActiveFooterButton
	{
		get
		{
			return FooterButtonType.MONSTER;
		}
	}

	/// <summary>
	/// Expects the other player's profile; a back step to this screen passes nothing and keeps it.
	/// </summary>
	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		if (args != null && args.Length == 1)
		{
			this.UserInfoCommon = args[0] as UserInfoCommon;
			this.UserName = this.UserInfoCommon != null ? this.UserInfoCommon.Nickname : string.Empty;
			this.Rank = this.UserInfoCommon != null ? this.UserInfoCommon.Rank : 0;
		}
	}
}
