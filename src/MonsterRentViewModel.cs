/*
 * Counts down the active rental bound through binding, whose DataInstance must be a UserRental.
 * StartCallTime runs CallTime at once and then every 30 seconds until StopCallTime. Each tick adds
 * the expiry setting, scaled by 1000, to the rental date, shows the whole minutes left as minutes
 * or hours, and asks RentalService to return the rental when none remain.
 */
using UnityEngine;
using AppData;
using Foundation.Databinding.View;

public class MonsterRentViewModel : ModuleContext
{
	string _timeAutoReturn;
	long endDate;
	public MonsterRentalViewModel monsterRentalViewModel;
	public BindingContext binding;
	long expireTime=CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime;

	public string TimeAutoReturn { get { return _timeAutoReturn; } set { _timeAutoReturn = value; NotifyProperty ("TimeAutoReturn", value); } }
			

	void CallTime()
	{
		if (binding.DataInstance != null) {
			UserRental ul = binding.DataInstance as UserRental;
			endDate = (long)ul.RentalDate + (expireTime * 1000);

			int minutes = TimeHelper.RemainFullMinutesRental (endDate);
			// At zero the return and stop are issued, and the text below is still set to 0
			// minutes.
			if (minutes == 0) {
				ReturnRental ();
				StopCallTime ();
			}
			// Example: 59 minutes shows 59 with the minutes stamp, and 150 shows 2 with the hour
			// stamp because integer division truncates.
			if (minutes < 60) {
				TimeAutoReturn = minutes.ToString () + GameDefine.STAMP_MINUTES;

			} else {
				TimeAutoReturn = (minutes/60).ToString() + GameDefine.STAMP_HOUR;
			
			}

		}

	}
	public void ReturnRental()
	{
		ReturnMonster ();
	}
	void ReturnMonster()
	{
		SF.Get<RentalService> ().ReturnRental ();
	}

	public void StartCallTime()
	{
		InvokeRepeating ("CallTime", 0, 30);
	}
	public void StopCallTime()
	{
		CancelInvoke ("CallTime");
	}


}
