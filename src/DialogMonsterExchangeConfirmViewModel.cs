/*
 * A confirmation dialog for an item exchange. PassParams takes exactly one MasterItemExchange.
 * When the price is in Heroes Challenge medals, it builds a title and a message showing the price,
 * the current medals and the medals left. NO answers DIALOG0. YES answers DIALOG1 only when the
 * network check passes, and otherwise hides with no callback.
 */
using System;
using AppData;

public class DialogMonsterExchangeConfirmViewModel : DialogContext
{
    private string _title;
    private string _message;
    private MasterItemExchange _masterItemExchange;
    public DialogMonsterExchangeConfirmViewModel()
    {
    }

    public string Title
    {
        get { return _title; }
        set
        {
            _title = value;
            NotifyProperty("Title", value);
        }
    }

    public string Message
    {
        get { return _message; }
        set
        {
            _message = value;
            NotifyProperty("Message", value);
        }
    }

    public MasterItemExchange MasterItemExchange
    {
        get { return _masterItemExchange; }
        set
        {
            _masterItemExchange = value; 
            NotifyProperty("MasterItemExchange", value);
        }
    }

    public override void PassParams(params object[] args)
    {
        base.PassParams(args);
        // Any other argument count keeps the previously set exchange.
        if (args != null && args.Length == 1)
        {
            MasterItemExchange = (MasterItemExchange) args[0];
        }

        if (MasterItemExchange != null)
        {
            // Looked up even when the price type does not need it.
            UserInfo userInfo = SF.Get<UserInfoService>().FindOne();

            // For example, a price of 30 with 100 medals passes 30, 100 and 70 to the message
            // format. With 20 medals the last value would be -10.
            int number = MasterItemExchange.Price;
            // Other price types leave Title and Message as they were.
            if (MasterItemExchange.PriceType == PriceTypeEnum.HEROES_CHALLENGE_MEDAL)
            {
                Title = GameDefine.TITLE_EXCHANGE_TICKET_HC_MEDAL_CONFIRM;

                if (MasterItemExchange.PriceType == PriceTypeEnum.HEROES_CHALLENGE_MEDAL)
                {
                    Message = String.Format(GameDefine.TITLE_EXCHANGE_JEWEL_BY_HEROES_CHALLENGE_MEDAL, number,
                        userInfo.HeroesChallengeMedal, (int)userInfo.HeroesChallengeMedal - number); 
                }
            }
        }
    }

    public void OnClickNO()
    {
        DialogCallBack((int)DialogMessageEnum.DIALOG0);
    }

    public void OnClickYES()
    {
        // When the network check fails, the dialog closes without telling the caller, so no
        // exchange callback fires.
        if (!SceneManager.Instance.CheckNetworkOk()) {
            Hide();
        } else {
            DialogCallBack((int)DialogMessageEnum.DIALOG1);
        }
    }
}
