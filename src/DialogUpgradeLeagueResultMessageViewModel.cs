/*
 * Shows the league upgrade result. PassParams sets IsUpMaster from the first argument and, when it
 * is false, sets the points still needed from the second. The two sound methods are each meant for
 * an animation event, and each plays only for its own outcome.
 */
using UnityEngine;
using AppData;

public class DialogUpgradeLeagueResultMessageViewModel : DialogContext
{
	private bool _isUpMaster;
	private int _pointToUpgradeLeagueTour;
	public AttachSound SoundSuccess;
	public AttachSound SoundFail;

	private string _g531_title_text;

	#region PROPERTIES
	public bool IsUpMaster {
		get { 
			return _isUpMaster;
		}
		set{ 
			_isUpMaster = value;
			NotifyProperty ("IsUpMaster", value);
		}
	}

	public int PointToUpgradeLeagueTour {
		get { 
			return _pointToUpgradeLeagueTour;
		}
		set{ 
			_pointToUpgradeLeagueTour = value;
			NotifyProperty ("PointToUpgradeLeagueTour", value);
		}
	}

	public string G531_title_text{
		get { 
			return _g531_title_text;
		}
		set{ 
			_g531_title_text = value;
			NotifyProperty ("G531_title_text", _g531_title_text);
		}
	}
	#endregion
	public override void BeforeLoad ()
	{
		base.BeforeLoad ();
		G531_title_text = "8369";
	}
	public override void PassParams (params object[] args)
	{
		base.PassParams (args);
		if (args != null && args.Length >= 1)
		{
			IsUpMaster = (bool)args [0];
            if (!IsUpMaster)
            {
                // The point count is set only on failure, so after a promotion it keeps its
                // earlier value.
                PointToUpgradeLeagueTour = (int)args[1];
            }
		}
	}

	public void OnClickOk(){
		DialogCallBack ((int)DialogButtonTypeEnum.OK);
	}

	public void PlaySoundSuccess()
	{
		if(IsUpMaster)
			SoundSuccess.PlayAnimationEvent();
	}

	public void playSoundFail()
	{
		if( !IsUpMaster )
			SoundFail.PlayAnimationEvent();
	}

}
