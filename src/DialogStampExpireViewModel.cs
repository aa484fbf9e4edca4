/*
 * A dialog that shows the master data of an expiring user stamp and closes with result 0 when OK
 * is pressed.
 */
using UnityEngine;
using Foundation.Databinding;
using UnityEngine.EventSystems;


public class DialogStampExpireViewModel : DialogContext
{
	private AppData.MasterStamp _masterStamp;
    public AppData.MasterStamp MasterStamp{
		get {
			return _masterStamp;
		}
		set {
			_masterStamp = value;
			NotifyProperty("MasterStamp",value);
		}
	}

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null && args.Length == 1) {
			// The single argument must be a user stamp; its master stamp becomes the bound
			// property.
			var userStamp = (AppData.UserStamp)args[0];
			MasterStamp = userStamp.MasterStamp;
        }
    }

	public  void OnClickOK() {
		DialogCallBack(0);
	}
}
