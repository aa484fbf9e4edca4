/*
 * Backs one stamp row: assigning a MasterStamp through DataInstance fills the bound price and
 * remaining-time texts. While the stamp's end time is still ahead, the remaining time is
 * recomputed every 30 seconds. Once it reads as zero minutes, the row stops updating and asks its
 * SceneStampExchangeViewModel to refresh the whole list.
 */
using UnityEngine;
using Foundation.Databinding.View;
using AppData;

public class StampItemController : ModuleContext, IBinding
{
    public SceneStampExchangeViewModel mainController;
    private string _price;
    private string _remainTime;
    private bool _isNotExpireTime;
    [SerializeField] private MasterStamp _curMasterStamp;
    public object DataInstance
    {
        get
        {
            return this._curMasterStamp;
        }
        set
        {
            // The cast throws for a value that is not a MasterStamp; null is stored without
            // filling the texts.
            this.CurMasterStamp = (MasterStamp)value;
            if (this.CurMasterStamp != null)
            {
                this.InitDataMasterStamp();
            }
        }
    }

    public MasterStamp CurMasterStamp
    {
        get{ return _curMasterStamp; }
        set
        {
            _curMasterStamp = value;
            NotifyProperty("CurMasterStamp", value);
        }
    }

    public string Price 
    { 
        get { return _price; }
        set
        {
            _price = value;
            NotifyProperty("Price", value);
        }
    }

    public string RemainTime 
    { 
        get { return _remainTime; }
        set
        {
            _remainTime = value;
            NotifyProperty("RemainTime", value);
        }
    }

    public bool IsNotExpireTime 
    { 
        get { return _isNotExpireTime; }
        set
        {
            _isNotExpireTime = value;
            if(value == true)
            {
                // Setting true schedules UpdateExpireTime after 30 s and then every 30 s; setting
                // false cancels it.
                InvokeRepeating("UpdateExpireTime", 30, 30);
            }
            else
            {
                CancelInvoke("UpdateExpireTime");
            }
            NotifyProperty("IsNotExpireTime", value);
        }
    }

    public void InitDataMasterStamp()
    {
        if(CurMasterStamp.PriceType == PriceTypeEnum.DIAMOND)
        {
            Price = string.Format("{0}{1}", "<sprite=1>", CurMasterStamp.Price);
        }
        else
        {
            string priceFormat;
            // Prices under 10 skip the grouped format because "0,0" pads to at least two digits,
            // so 5 would become "05"; 12500 becomes "12,500", using the current culture's group
            // separator.
            if(CurMasterStamp.Price < 10)
            {
                priceFormat = CurMasterStamp.Price.ToString();
            }
            else
            {
                priceFormat = string.Format("{0:0,0}", CurMasterStamp.Price);
            }
            Price = string.Format("{0}{1}", "<sprite=0>", priceFormat);
        }

        if(CurMasterStamp.EndDate > 0)
        {
            RemainTime = TimeRemain;
        }
        else
        {
            RemainTime = string.Empty;
        }

        // True only while the current time stamp is before EndDate, which also starts or stops the
        // 30-second updates.
        IsNotExpireTime = TimeHelper.CurrentTimeStamp() < CurMasterStamp.EndDate;
    }

    /// <summary>
    /// Picks the largest unit, with 1440 minutes to a day: 3000 minutes gives 2 days, 150 gives 2
    /// hours, and 60 gives 60 minutes; zero minutes shows 0 minutes whether or not the end time has
    /// passed.
    /// </summary>
    public string TimeRemain
    {
        get
        {
            string levelUpTime = string.Empty;
            int remainMinus = TimeHelper.RemainFullMinutesRental(this.CurMasterStamp.EndDate);
            int day = remainMinus/1440;
            if (remainMinus == 0 && TimeHelper.CurrentTimeStamp() < CurMasterStamp.EndDate)
            {
                levelUpTime = string.Format(GameDefine.STAMP_SHOP_TIME, 0, GameDefine.STAMP_MINUTES);
            }
            else if(day > 0)
            {
                levelUpTime = string.Format(GameDefine.STAMP_SHOP_TIME, day, GameDefine.STAMP_DAY);
            }
            else if(remainMinus > 60)
            {
                levelUpTime = string.Format(GameDefine.STAMP_SHOP_TIME, remainMinus/60, GameDefine.STAMP_HOUR);
            }
            else
            {
                levelUpTime = string.Format(GameDefine.STAMP_SHOP_TIME, remainMinus, GameDefine.STAMP_MINUTES);
            }
            return levelUpTime;
        }
    }

    private void UpdateExpireTime()
    {
        if (this.CurMasterStamp == null)
        {
            RemainTime = string.Empty;
            return;
        }

        if (this.CurMasterStamp.EndDate > 0)
        {
            RemainTime = TimeRemain;
        }
        else
        {
            RemainTime = string.Empty;
        }

        // The check compares text with the zero-minutes string, so updating stops only when
        // TimeRemain produces exactly that; mainController must be assigned for the list to
        // refresh.
        string zeroTimeText = string.Format(GameDefine.STAMP_SHOP_TIME, 0, GameDefine.STAMP_MINUTES);
        if (RemainTime.Equals(zeroTimeText))
        {
            CancelInvoke("UpdateExpireTime");
            if (mainController != null)
            {
                this.mainController.Refresh();
            }
        }
    }
}
