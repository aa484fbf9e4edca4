/*
 * Binds a UserLease to this module. Every assignment through DataInstance or User_Lease notifies
 * the binding and makes the linked UserRentalViewModel recompute its remaining-time text at once.
 */
using UnityEngine;
using AppData;
using Foundation.Databinding.Model;
using Foundation.Databinding.View;

public class UserLeaseController : ModuleContext, IBinding
{
    [SerializeField]
	UserLease _userLease;
	public UserRentalViewModel _userRentalViewModel;

	public object DataInstance{ get { return _userLease; } set { User_Lease = (UserLease)value; } }

	public UserLease User_Lease
	{
		get {
			return _userLease;
		}
		set {
			_userLease = value;

			NotifyProperty ("User_Lease", value);
			UpdateGachiRank ();
		}
	}

	public void UpdateGachiRank()
	{
		_userRentalViewModel.CallTime ();
	}
}
