/*
 * Information dialog for a first visit to the arena league. BeforeLoad assigns fixed values to the
 * four text properties. PassParams sets whether the player is in the main league and how many
 * points are needed to move up. Ok reports 0.
 */
using UnityEngine;

public class DialogFirstAccessArenaLeague : DialogContext
{
	private bool _isInMainLeague;

	private int _pointToUpgradeLeagueTour;

	private string _mainLeagueText;

	private string _masterLeagueText;

	private string _offLeague;

	private string _onLeague;

	public bool IsInMainLeague
	{
		get
		{
			return this._isInMainLeague;
		}
		set
		{
			this._isInMainLeague = value;
			base.NotifyProperty<bool>("IsInMainLeague", value);
		}
	}

	public int PointToUpgradeLeagueTour
	{
		get
		{
			return this._pointToUpgradeLeagueTour;
		}
		set
		{
			this._pointToUpgradeLeagueTour = value;
			base.NotifyProperty<int>("PointToUpgradeLeagueTour", value);
		}
	}

	public string MainLeagueText
	{
		get
		{
			return this._mainLeagueText;
		}
		set
		{
			this._mainLeagueText = value;
			base.NotifyProperty<string>("MainLeagueText", this._mainLeagueText);
		}
	}

	public string MasterLeagueText
	{
		get
		{
			return this._masterLeagueText;
		}
		set
		{
			this._masterLeagueText = value;
			base.NotifyProperty<string>("MasterLeagueText", this._masterLeagueText);
		}
	}

	public string OffLeague
	{
		get
		{
			return this._offLeague;
		}
		set
		{
			this._offLeague = value;
			base.NotifyProperty<string>("OffLeague", this._offLeague);
		}
	}

	public string OnLeague
	{
		get
		{
			return this._onLeague;
		}
		set
		{
			this._onLeague = value;
			base.NotifyProperty<string>("OnLeague", this._onLeague);
		}
	}

	public override void BeforeLoad()
	{
		base.BeforeLoad();
		// These fixed values are assigned on every load, and nothing else in this class changes
		// them.
		this.MainLeagueText = "8370";
		this.MasterLeagueText = "8371";
		this.OffLeague = "8372";
		this.OnLeague = "8373";
	}

	public override void PassParams(params object[] args)
	{
		base.PassParams(args);
		// With no arguments, IsInMainLeague and PointToUpgradeLeagueTour keep their earlier
		// values.
		if (args.Length >= 1)
		{
			this.IsInMainLeague = (bool)args[0];
			if (this.IsInMainLeague)
			{
				// Defaults to 500 when args[1] is absent, and args[1] must be a boxed int or the
				// cast throws. Outside the main league the point value is left unchanged.
				this.PointToUpgradeLeagueTour = 500;
				if (args.Length >= 2)
				{
					this.PointToUpgradeLeagueTour = (int)args[1];
				}
			}
		}
	}

	public override void BeforeShow()
	{
		base.BeforeShow();
	}

	public void OnClickOk()
	{
		base.DialogCallBack(0, new object[0]);
	}
}
