using System.Linq;
using AppData;
using Foundation.Databinding.Model;

/// <summary>
/// The arena's play-off progress. Opened with (true, wins needed, matches) when the player has just
/// reached the play-off, and with (false, ArenaPointHistory) after a play-off battle: the play-off
/// battles played so far, oldest first. OK closes it through the caller's callback.
/// </summary>
public class DialogUpgradeLeagueResultProcessViewModel : DialogContext
{
	private bool _isUpPlayOff;
	private int _playOffWin;
	private int _playOffMatch;

	public ObservableCollection<ArenaPointHistory.ItemPointHistory> ListPlayOffHistory = new ObservableCollection<ArenaPointHistory.ItemPointHistory>();

	#region PROPERTIES
	public bool IsUpPlayOff {
		get {
			return _isUpPlayOff;
		}
		set {
			_isUpPlayOff = value;
			NotifyProperty ("IsUpPlayOff", value);
		}
	}

	public int PlayOffWin {
		get {
			return _playOffWin;
		}
		set {
			_playOffWin = value;
			NotifyProperty ("PlayOffWin", value);
		}
	}

	public int PlayOffMatch {
		get {
			return _playOffMatch;
		}
		set {
			_playOffMatch = value;
			NotifyProperty ("PlayOffMatch", value);
		}
	}
	#endregion

	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		ListPlayOffHistory.Clear ();
		if (args != null && args.Length >= 1)
		{
			IsUpPlayOff = (bool)args [0];
			if (IsUpPlayOff)
			{
				PlayOffWin = (int)args [1];
				PlayOffMatch = (int)args [2];
			}
			else
			{
				ArenaPointHistory history = (ArenaPointHistory)args [1];
				if (history.ListPointHistory != null)
				{
					foreach (ArenaPointHistory.ItemPointHistory item in history.ListPointHistory.OrderBy (s => s.BattleTime))
					{
						ListPlayOffHistory.Add (item);
					}
				}
			}
		}
	}

	public void OnClickOk ()
	{
		DialogCallBack ((int)DialogButtonTypeEnum.OK);
	}
}
