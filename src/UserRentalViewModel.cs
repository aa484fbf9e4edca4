/*
 * Shows the time left before a lease auto-returns, read from the UserLease bound to binding.
 * CallTime runs at Start and then every 60 seconds until AfterHide cancels it, and
 * UserLeaseController calls it directly when its lease changes.
 */
using UnityEngine;
using AppData;
using Foundation.Databinding.View;

public class UserRentalViewModel : ModuleContext 
{
	string _timeAutoReturn;
	long endDate;
	public BindingContext binding;
	long expireTime=CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime;

	public string TimeAutoReturn { get { return _timeAutoReturn; } set { _timeAutoReturn = value; NotifyProperty ("TimeAutoReturn", value); } }
			
	void Start()
	{
		InvokeRepeating ("CallTime", 0, 60);
	}
	public void CallTime()
	{
		if (binding.DataInstance != null) {
			UserLease ul = binding.DataInstance as UserLease;
			// The expiry setting is scaled by 1000 and added to RentalDate. For example, 45
			// minutes left shows 45 minutes and 130 shows 2 hours.
			endDate = (long)ul.RentalDate + (expireTime * 1000);

			int minutes = TimeHelper.RemainFullMinutesRental (endDate);
			if (minutes < 60) {
				TimeAutoReturn = minutes.ToString () + GameDefine.STAMP_MINUTES;

			} else {
				TimeAutoReturn = (minutes/60).ToString() + GameDefine.STAMP_HOUR;

			}

		}

	}

	public override void AfterHide()
	{
		base.AfterHide();
		CancelInvoke ("CallTime");
	}
}
