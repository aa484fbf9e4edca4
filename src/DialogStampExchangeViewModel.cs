/*
 * Confirmation dialog for exchanging a stamp. PassParams takes exactly one MasterStamp and builds
 * the title and message from its price type, either diamond or gold. It also sets a remaining-time
 * line, which appears only when the stamp has a positive EndDate. YES answers only when the
 * network check passes; otherwise the dialog just hides.
 */
using UnityEngine;
using AppData;
public class DialogStampExchangeViewModel : DialogContext
{
    #region Binding Properties

    // Path: root/MasterStampExchange
    private MasterStamp _masterStampExchange;
    public MasterStamp MasterStampExchange
    {
        get
        {
            return _masterStampExchange;
        }
        set
        {
            _masterStampExchange = value;
            NotifyProperty("MasterStampExchange", value);
        }
    }

    // Path: root/Title
    private string _title;
    public string Title
    {
        get
        {
            return _title;
        }
        set
        {
            _title = value;
            NotifyProperty("Title", value);
        }
    }

    // Path: root/Message
    private string _message;
    public string Message
    {
        get
        {
            return _message;
        }
        set
        {
            _message = value;
            NotifyProperty("Message", value);
        }
    }

    // Path: root/RemainTime
    private string _remainTime;
    public string RemainTime
    {
        get
        {
            return _remainTime;
        }
        set
        {
            _remainTime = value;
            NotifyProperty("RemainTime", value);
        }
    }
    // Index Time
    private bool _isShowTime;
    public bool IsShowTime
    {
        get
        {
            return _isShowTime;
        }
        set
        {
            _isShowTime = value;
            NotifyProperty("IsShowTime", value);
        }
    }

    #endregion Binding Properties

    #region Constructor Event
    #endregion Constructor Event

    #region Method Binding
    /// <summary>
    /// This function will be call every time the screen which has attached this view model file is active (went through PassParams phase and data binding phase) "update bind"
    /// </summary>
    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        if (args != null)
        {
            if (args.Length == 1)
            {
                // Any other argument count leaves the previous values bound.
                MasterStampExchange = args[0] as MasterStamp;
                if (MasterStampExchange.PriceType == PriceTypeEnum.DIAMOND)
                {
                    Title = GameDefine.TITLE_EXCHANGE_TICKET_DIAMOND_CONFIRM;
                    Message = string.Format(GameDefine.MESSAGE_EXCHANGE_TICKET_DIAMOND_CONFIRM, MasterStampExchange.Price);
                }
                else if (MasterStampExchange.PriceType == PriceTypeEnum.GOLD)
                {
                    string priceText = "";
                    // The "{0:0,0}" format adds thousands separators (12345 gives "12,345") but
                    // would pad values below 10 to two digits (5 would give "05"), so small prices
                    // use plain ToString.
                    if (MasterStampExchange.Price < 10)
                    {
                        priceText = MasterStampExchange.Price.ToString();
                    }
                    else
                    {
                        priceText = string.Format("{0:0,0}", MasterStampExchange.Price);
                    }

                    Title = GameDefine.TITLE_EXCHANGE_TICKET_GOLD_CONFIRM;
                    Message = string.Format(GameDefine.MESSAGE_EXCHANGE_TICKET_GOLD_CONFIRM, priceText);
                }
                // An EndDate of zero or less means no end, so the time text stays empty and
                // IsShowTime becomes false.
                if(MasterStampExchange.EndDate > 0)
                {
                    RemainTime = TimeRemain;
                }
                else
                {
                    RemainTime = string.Empty;
                }
                if(!string.IsNullOrEmpty(RemainTime))
                {
                    IsShowTime = true;
                }
                else
                {
                    IsShowTime = false;
                }
            }
        }
    }
    /// <summary>
    /// Picks the largest whole unit of the minutes remaining. For example, 3000 minutes gives day =
    /// 2 and shows days, 90 shows 1 hour, and 45 shows 45 minutes. Exactly 60 shows as 60 minutes
    /// because the hour branch needs more than 60. Zero minutes before EndDate is reached shows 0
    /// minutes.
    /// </summary>
    public string TimeRemain
    {
        get
        {
            var textRemainTime = "";
            var time = TimeHelper.RemainFullMinutesRental(MasterStampExchange.EndDate);
            var day = time / 60 / 24;
            if (time == 0 && TimeHelper.CurrentTimeStamp() < MasterStampExchange.EndDate)
            {
                textRemainTime = string.Format(GameDefine.STAMP_SHOP_TIME_DIALOG_CONFIRM, 0, GameDefine.STAMP_MINUTES);
            }
            else if (day > 0)
            {
                textRemainTime = string.Format(GameDefine.STAMP_SHOP_TIME_DIALOG_CONFIRM, day, GameDefine.STAMP_DAY);
            }
            else if (time > 60)
            {
                textRemainTime = string.Format(GameDefine.STAMP_SHOP_TIME_DIALOG_CONFIRM, time / 60, GameDefine.STAMP_HOUR);
            }
            else
            {
                textRemainTime = string.Format(GameDefine.STAMP_SHOP_TIME_DIALOG_CONFIRM, time, GameDefine.STAMP_MINUTES);
            }
            return textRemainTime;
        }
    }
    /// <summary>
    /// Called when [click NO].
    /// </summary>
    public void OnClickNO()
    {
        DialogCallBack((int)(DialogEnum.NO));
    }


    /// <summary>
    /// Called when [click Y e s].
    /// </summary>
    public void OnClickYES()
    {
        // Without network the dialog hides without sending any callback.
        if (!SceneManager.Instance.CheckNetworkOk())
        {
            Hide();
            return;
        }
        DialogCallBack((int)(DialogEnum.YES));
    }
    #endregion Method Binding


}
