/*
 * Shows the rental duration from the app setting on Start. RentalExpireTime is divided by 60 and
 * shown with the minutes stamp below 60, otherwise as hours: 7200 gives 120, which shows 2 hours.
 */
using AppData;
using Foundation.Databinding.View;
using UnityEngine;

public class MonsterRentalTimeReturn : ModuleContext
{
	string _timeReturn;

	long expireTime;

	public string TimeReturn { get { return _timeReturn; } set { _timeReturn = value; NotifyProperty ("TimeReturn", value); } }

	public void Start()
  {
		expireTime=CRUDFactory.GetCRUDByModel<MasterAppSetting>().FindOne().RentalExpireTime;
			long timeNow= expireTime/60;
			if (timeNow < 60) {
				TimeReturn = timeNow.ToString () + GameDefine.STAMP_MINUTES;
			} else {
				TimeReturn = (timeNow/60).ToString() + GameDefine.STAMP_HOUR;

			}

    }

}
